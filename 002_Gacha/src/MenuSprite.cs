/*
 * Wraps a child "SsSprite" animation object for menu use: it starts and stops animation playback,
 * reads part resources from the sprite, and builds touch rectangles in TouchCollisionManager from
 * those parts' first keyframe. Each frame, Update makes the sprite's renderer follow the parent's
 * renderer and this object's own render flag. While the sprite is hidden, Update counts down a
 * draw delay and shows the sprite when it runs out. While the sprite is shown, Update refreshes
 * the collision and the fade. DelayDraw, SetRenderEnable and Update share m_DelayDrawSec and the
 * animation speed: a delay freezes the animation at speed 0, and showing the sprite resets the
 * speed to 1.
 */
using UnityEngine;

public class MenuSprite : MenuSpriteBase {
	protected Transform		m_SsSpriteTransform;
	protected float	   m_DelayDrawSec;	// ディレイ表示時間
	private string		m_name;
	private int			m_loop;
	/// <summary>
	/// Cached once, on the first Update that finds a parent; a later change of parent is not picked
	/// up.
	/// </summary>
	private Renderer 	m_ParentRenderer = null;
	private bool		m_IsInitParentRenderer = false;
	private	bool	m_IsCollisionOff = false;
	
	public MenuSprite() {
	}

	public bool IsAnimPlaying() {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		return ss.IsPlaying ();
	}

	// 指定時間後に描画可能になる
	public float GetDelayDrawSec() {
		return m_DelayDrawSec;
	}

	/// <summary>
	/// A nonzero delay hides the sprite and freezes its animation; Update counts the delay down
	/// while the sprite is hidden. Passing 0 shows the sprite at once.
	/// </summary>
	public void DelayDraw(float sec) {
		m_DelayDrawSec = sec;
		if ( sec != 0 ) {
			SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
			ss.Speed = 0;
			SetRenderEnable(false);
		} else {
			SetRenderEnable(true);
		}
	}

	public override void SetRenderEnable(bool enable) {
		base.SetRenderEnable (enable);

		// Update overrides this every frame while a parent renderer is cached, according to the
		// parent's state and m_IsRenderEnable.
		m_SsSpriteTransform.renderer.enabled = enable;

		// 表示時にアニメの再生を再開する
		if ( enable) {
			SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
			// Any speed set through SetSpeed is replaced by 1 each time the sprite is shown.
			ss.Speed = 1;
			m_DelayDrawSec = 0;			
		}
	}

	public void SetVisiblePart(string name, bool flg) {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		SsPart part = ss.GetPart(name);
		if (part != null) {
			part.ForceShow(flg);
		}
	}
	
	// アニメのチェンジ
	public void ChangeAnime(string name, int loop = 1) {
		m_name = name;
		m_loop = loop;
		ChangeAnime(m_SsSpriteTransform.gameObject, name, loop);
	}

	public void ChangeAnimeAssetBundle(string name, int loop = 1) {
		m_name = name;
		m_loop = loop;
		ChangeAnimeAssetBundle(m_SsSpriteTransform.gameObject, name, loop);
	}
	
	/// <summary>
	/// Unlike the name-based overloads, this one leaves m_name unchanged, so GetAnimName still
	/// returns the previous name.
	/// </summary>
	public void ChangeAnime(SsAnimation anm, int loop) {
		m_loop = loop;
		ChangeAnime(m_SsSpriteTransform.gameObject, anm, loop);
	}

	// 現在のアニメの名前を取得する
	public string GetAnimName() {
		return m_name;
	}
	
	// 現在のアニメオブジェクトを取得する
	public SsAnimation GetSsAnimation() {
		return GetSsAnimation(m_SsSpriteTransform.gameObject);
	}

	// 現在のアニメオブジェクトからパーツリソースを取得
	public SsPartRes GetPartsRes(string parts_name) {
		SsPartRes[] parts_list = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>().PartResList;
		foreach( SsPartRes parts in parts_list)
		{
			if ( parts.Name.Equals(parts_name) ) {
				return parts;
			}
		}

		return null;
	}
		
	// ssにアクセス
	public SsSprite GetSsSprite() {
		return m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
	}

	// ヌルアトリビュートのPOS取得
	public void GetNullPos (string name, ref float out_x, ref float out_y) {
		SsPartRes[] parts_list = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>().PartResList;
		foreach( SsPartRes parts in parts_list)
		{
			if ( parts.Name.Equals(name) )
			{
				out_x = parts.PosXKeys[0].Value;
				out_y = -parts.PosYKeys[0].Value;
			    return;
			}
		}
		
		return;
	}

	// 再生速度を調整
	public void SetSpeed(float speed = 1.0f) {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		ss.Speed = speed;
	}

	// 画像の大きさに合わせてコリジョンを作成
	public bool CreateCollision (string collision_name) {
		return CreateCollision (collision_name, new Vector2 (.0f, .0f));
	}

	// 画像の大きさに合わせてコリジョンを作成
	public bool CreateCollision (string collision_name, Vector2 offset) {
		float local_x = -1.0f;
		float local_y = -1.0f;
		float local_right = -1.0f;
		float local_bottom = -1.0f;
		
		int image_width = -1;
		int image_height = -1;
		
		bool default_flg = true;

		SsPartRes[] parts_list = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>().PartResList;
		if (parts_list == null) {
			return false;
		}

		foreach (SsPartRes parts in parts_list) {
			//サブSsのRootパーツの情報はRectにふくめないようにする
			if (parts.IsRoot == true) {
				continue;
			}

			//位置情報が無い
			if (parts.PosXKeys.Count <= 0)
				continue;
			if( parts.PosYKeys.Count <= 0 )
				continue;

			image_width = parts.PicArea.Width;
			image_height = parts.PicArea.Height;
			
			float local_posx = parts.PosXKeys[0].Value - parts.OriginX;
			float local_posy = -parts.PosYKeys[0].Value + parts.OriginY;

			float part_left = local_posx;
			float part_top = local_posy;
			float part_right = local_posx + image_width;
			float part_bottom = local_posy - image_height;
			
			if(true == default_flg)
			{
				default_flg = false;
				local_x = local_posx;
				local_y = local_posy;
				local_right = part_right;
				local_bottom = part_bottom;
			}
			else
			{
				if(local_x > local_posx)local_x = part_left;
				if(local_y < local_posy)local_y = part_top;
				if(local_right < part_right)local_right = part_right;
				if(local_bottom > part_bottom)local_bottom = part_bottom;
			}
		}
		
		// If no part qualified, all four bounds are still -1, so the rectangle is 0×0 at (-1, -1)
		// plus the offset.
		image_width = (int)(local_right - local_x);
		image_height = (int)Mathf.Abs(local_bottom - local_y);
		
		// The halving uses integer division, so an odd size such as 31 shifts the center by 15.
		local_x += (image_width/2);
		local_y -= (image_height/2);

		m_CollisionInitPos = new Vector2 (local_x + offset.x, local_y + offset.y);
		TouchCollisionManager.Instance.CreateCollisionRect(gameObject, collision_name, m_CollisionInitPos,
															new Vector2(image_width, image_height));
		m_CollisionName = collision_name;
		return true;
	}

	public bool CreateCollision(string collision_name, string res_name) {
		return CreateCollision (collision_name, res_name, new Vector2 (.0f, .0f));
	}

	/// <summary>
	/// When res_name is null or empty, the entry at index 1 of the part list is used instead of a
	/// match by name. The rectangle is centered on the part, and the offset is included in the
	/// stored start position. Returns false if nothing matches.
	/// </summary>
	public bool CreateCollision(string collision_name, string res_name, Vector2 offset) {
		float local_x = .0f;
		float local_y = .0f;

		int image_width = -1;
		int image_height = -1;

		SsPartRes[] parts_list = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>().PartResList;
		int tmp = 0;

		if (res_name == null) {
			res_name = string.Empty;
		}
		
		foreach (SsPartRes parts in parts_list) {
			if ( parts.Name.Equals(res_name) || (res_name == string.Empty && tmp == 1) ) {
				local_x = parts.PosXKeys[0].Value - parts.OriginX;
				local_y = -parts.PosYKeys[0].Value + parts.OriginY;

				image_width = parts.PicArea.Width;
				image_height = parts.PicArea.Height;
				
				local_x += image_width / 2;
				local_y += ((-image_height) / 2);
				local_x += offset.x;
				local_y += offset.y;

				TouchCollisionManager.Instance.CreateCollisionRect(gameObject, collision_name, new Vector2(local_x, local_y),
																	new Vector2(image_width, image_height));
				m_CollisionInitPos = new Vector2(local_x, local_y);

				m_CollisionName = collision_name;

				return true;
			}

			++tmp;
		}
		return false;
	}

	/// <summary>
	/// rect.x and rect.y are passed on as the position unchanged, with no centering.
	/// </summary>
	public void CreateCollisionRect(string collision_name, Rect rect) {
		m_CollisionName = collision_name;
		TouchCollisionManager.Instance.CreateCollisionRect(gameObject, collision_name,
															new Vector2(rect.x, rect.y), new Vector2(rect.width, rect.height));
		m_CollisionInitPos = new Vector2 (rect.x, rect.y);
	}
	
	/// <summary>
	/// Only the stored start position changes; nothing is sent to TouchCollisionManager here.
	/// </summary>
	public void TranslateCollisionInitPos(Vector2 ofs) {
		m_CollisionInitPos = new Vector2 (m_CollisionInitPos.x + ofs.x, m_CollisionInitPos.y + ofs.y);
	}

	/// <summary>
	/// With no break in the loop, the last part with a matching name wins. The result is zero if
	/// none match.
	/// </summary>
	public Vector2 GetPartResPos(string res_name) {
		SsPartRes[] parts_list = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>().PartResList;
		Vector2 vec = new Vector2 (.0f, .0f);
		foreach (SsPartRes parts in parts_list) {
			if (parts.Name.Equals(res_name)) {
				vec = new Vector2(parts.PosXKeys[0].Value - parts.OriginX, -parts.PosYKeys[0].Value + parts.OriginY);
			}
		}

		return vec;
	}

	public Transform GetSsSpriteTransform() {
		return m_SsSpriteTransform;
	}

	void Awake () {
		//静的オブジェクトの場合はここで取得している
		m_SsSpriteTransform = gameObject.transform.FindChild("SsSprite");
		m_CollisionName = null;
		m_IsRenderEnable = true;
	}
	
	// Use this for initialization
	void Start () {
	}

	void OnDestroy() {
		RemoveCollision();
	}

	// Update is called once per frame
	protected virtual void Update () {
		// 親Transformが設定されているか調べる
		if (transform.parent != null) {
			// 親のRendererを初手で登録する
			if (m_IsInitParentRenderer == false) {
				m_IsInitParentRenderer = true;
				m_ParentRenderer = transform.parent.renderer;
			}

			// 親のRendererが設定されていたら
			if (m_ParentRenderer != null) {
				// 親オブジェクトの状態を優先して描画状態を決める
				if (m_ParentRenderer.enabled == true) {
					// 自分の状態を尊守して転送しているかを決める
					if (m_IsRenderEnable == true) {
						m_SsSpriteTransform.renderer.enabled = true;
					} else {
						m_SsSpriteTransform.renderer.enabled = false;
					}
				} else {
					// 親オブジェクトが非転送なので一緒に転送を切る
					m_SsSpriteTransform.renderer.enabled = false;
				}
			}
		}

		// The countdown runs only while the sprite is hidden, so a delay set while it is shown
		// does not tick.
		if (m_SsSpriteTransform.renderer.enabled == false) {
			// ディレイ表示
			if (m_DelayDrawSec > 0) {
				m_DelayDrawSec -= Time.deltaTime;
				if (m_DelayDrawSec <= 0) {
					m_DelayDrawSec = 0;	
					SetRenderEnable(true);
				}
			}
		} else {
			// Collision用の子を特定の位置に設定
			if (m_IsCollisionOff == false) {
				UpdateCollision();
			}

			// フェードイン・フェードアウト処理
			UpdateFade ();

		}
	}

	// 外から指定がない場合プログラムで切り替えて演出する.
	protected override void ProcFadeColor() {
		// Fully opaque white when no fade type is active. Example: m_AlphaFadeCnt 0.25 out of
		// m_AlphaFadeSec 1 gives alpha 0.25 for a fade-in and 0.75 for a fade-out.
		Color color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		if (m_FadeType == MenuSpriteBase.FadeType.FadeIn) {
			color = new Color(1.0f, 1.0f, 1.0f, 1.0f * (m_AlphaFadeCnt / m_AlphaFadeSec));
		} else if (m_FadeType == MenuSpriteBase.FadeType.FadeOut) {
			color = new Color(1.0f, 1.0f, 1.0f, 1.0f - 1.0f * (m_AlphaFadeCnt / m_AlphaFadeSec));
		}

		SetVertexColor (color);		

		// その配下に居るアネモンサブパーツにもアルファを伝搬させる
		foreach (Transform child in m_SsSpriteTransform) {
			MenuText menuText = child.GetComponent<MenuText>();
			MenuSpriteBase menuBase = child.GetComponent<MenuSpriteBase>();
			if (menuText != null) {
				menuText.SetColor (color);
			}
			if (menuBase != null) {
				menuBase.SetVertexColor(color);
			}
		}
	}
	// 色変更
	public override void SetVertexColor(Color color) {
		SetVertexColor (color, m_SsSpriteTransform.gameObject);
	}

	// アネモンを任意のFrameから指定のFrameへ動かす
	public void Play(int start = -1, int end = -1, bool loop = false) {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();

		// 現在のフレームを開始フレームに登録
		if (start == -1) {
			start = (int)ss.AnimFrame;
		}
		// アネモンから終速フレームを取得
		if (end == -1) {
			ss.ResetStartEndFrame();
			end = (int)ss.EndFrame;
		}

		if (start > end) {
			ss.SetStartEndFrame(end, start);
			ss.SetPlayDirection(SsAnimePlayDirection.Reverse, false);
		} else {
			ss.SetStartEndFrame(start, end);
			ss.SetPlayDirection(SsAnimePlayDirection.Forward, false);
		}

		// ループON
		if (loop) {
			ss.PlayCount = 0;
		} else {
			ss.PlayCount = 1;
		}

		ss.AnimFrame = start;
		ss.Play ();
	}

	// アネモンを任意のFrameで止める
	public void Stop(int frame = -1) {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		// Any negative frame keeps the current frame.
		if (frame > -1) {
			ss.AnimFrame = frame;
		}
		ss.Pause ();
		ss.UpdateAlways ();
	}

	// PLAYだとディレイ入れたときに、一瞬"PLAY!!"表示の後に強制的にLOOPにスタートするため、回避用にフラグを追加した
	public void SetPlayAtStart(bool isPlay) {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		ss.PlayAtStart = isPlay;
	}

	public void SetCollisionOff(bool flg) {
		m_IsCollisionOff = flg;
	}

	// 現在のフレームを取得
	public float GetFrame() {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		return ss.AnimFrame;
	}

	/// <summary>
	/// Sets the alpha.
	/// このパーツにアルファ値を設定する.Ssiのアネモンを構成しているパーツが対象
	/// </summary>
	/// <param name="alpha">アルファ値</param>
	public override void SetAlpha(float alpha) {
		SsSprite ss = m_SsSpriteTransform.gameObject.GetComponent<SsSprite>();
		foreach(SsPart part in ss.GetParts()) {
			Material mat = part.IndividualizeMaterial(true);
			if(mat != null) {
				mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alpha);
			}
		}
	}

	public void SetAlphaFromBase(float alpha) {
		base.SetAlpha (alpha);
	}

	/// <summary>
	/// Moves the child sprite, not this object, so collisions based on this object's position stay
	/// where they are.
	/// </summary>
	public void SetLocalPos(Vector3 pos) {
		m_SsSpriteTransform.transform.localPosition = pos;
	}
}
