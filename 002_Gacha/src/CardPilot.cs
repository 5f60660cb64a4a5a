/*
 * Builds and drives one pilot card view. Create makes a root object with its own orthographic
 * camera and a hidden tree holding a background, the character art, a frame, an icon, a type
 * label, a name and a dim plate. SetID picks a pilot row by id and rarity, swaps the background
 * and frame by rarity, and starts two asynchronous texture loads, one for the art and one for its
 * mask. Update polls until both loads report, then applies the art and lays it out from the row's
 * UV and position values. While the frame view is toggled off, the art is shown from its whole
 * clip region and two-finger pinches scale it.
 */
using UnityEngine;

public class CardPilot : MonoBehaviour
{
	// 定数
	private const string LAYER_NAME = "MenuRobo";
	private const float BASE_SIZE = 640.0f;		//キャラ設定で基準にしている正方形のサイズ
	private const float CENTER_YPOS = 248.0f;
	private const float CHARA_POSZ = -2.0f;		//キャラのローカル位置Z（キャラの描画順調整は原点位置設定では非常に難しいため固定にしています）
	/// <summary>
	/// Update clamps the pinch scale to the range ZOOM_MIN..ZOOM_MAX.
	/// </summary>
	private const float ZOOM_MAX = 1.7f;		//拡大小の倍率
	private const float ZOOM_MIN = 0.65f;

	public static CardPilot Create( GameObject parent, string name )	// カード作成
	{		
		Debug.Log("CardPilot Create");
		
		//GameObjectはNewで作るとインスペクタ上で表示がMissingになるので、Newで作らない
		CardPilot card = new GameObject( name ).AddComponent<CardPilot>();
		card.transform.parent = parent.transform;
		card.transform.position = new Vector3( 0.0f, 0.0f, 0.0f );
		// The camera must exist before SetVisible, which toggles and moves it. SetVisible also
		// sets the layer, so it comes after Create2D has built the pieces.
		card.CreateCamera();
		card.Create2D();
		card.SetVisible( false );
		
		return card;
	}

	void Awake()
	{
		//インスタンス生成の直後の呼び
		m_2DData = null;
		// m_ID and m_Rarity start at -1, so the first SetID with a valid id never matches them and
		// always loads.
		m_ID = -1;
		m_Rarity = -1;
		m_FrameOff = false;
	}

	void CreateCamera()
	{
		m_Camera = new GameObject( "Camera" ).AddComponent<Camera>();
		m_Camera.transform.parent = this.gameObject.transform;
		// Only depth is cleared, so the card draws over whatever lower-depth cameras already
		// rendered. Depth 30 orders it after them.
		m_Camera.clearFlags = CameraClearFlags.Depth;
		// This one-bit mask makes the camera render only the MenuRobo layer.
		m_Camera.cullingMask = 1 << LayerMask.NameToLayer( LAYER_NAME );
		m_Camera.isOrthoGraphic = true;
		// The negative near plane keeps objects at or behind the camera's z position in view.
		m_Camera.nearClipPlane = -300.0f;
		m_Camera.farClipPlane = 550.0f;
		m_Camera.depth = 30.0f;
		m_Camera.useOcclusionCulling = false;
		
		CCameraControl.SetCameraAspect( m_Camera, 639.0f, 1136.0f );	// 縦長側を定義	
	}

	void Create2D()
	{
		//--- 2Dデータ作成 ---
		
		m_2DData = new GameObject( "_2D" );
		// Every visual is parented to _2D, so SetVisible can show or hide the whole set by
		// activating this one object.
		m_2DData.transform.parent = this.gameObject.transform;
		m_2DData.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		
        // 背景
		m_Bg = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
		m_Bg.name = "Bg";
		m_Bg.transform.parent = m_2DData.transform;
		m_Bg.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		m_Bg.SetTexture(Resources.Load("image/CardBG/card_bg0") as Texture);
		m_Bg.SetSize(BASE_SIZE,BASE_SIZE);

        // キャラクターイラスト
		m_Chara = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
		m_Chara.name = "Chara";
		m_Chara.transform.parent = m_2DData.transform;
		// Z offsets stack the pieces: background at 0, art at -2, frame at -4, icon, type and name
		// at -6, and the dim plate at -20.
		m_Chara.transform.localPosition = new Vector3( 0.0f, 0.0f, CHARA_POSZ );
        
		// フレーム
		m_Frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_Frame.name = "Frame";
		m_Frame.transform.parent = m_2DData.transform;
		m_Frame.transform.localPosition = new Vector3( 0.0f, 0.0f, -4.0f );
		// Autoplay is off and the animation is held with Stop, so the frame stays on a fixed
		// frame. ChangeChara swaps the animation per rarity.
		m_Frame.SetPlayAtStart(false);
		m_Frame.ChangeAnime( "ssa/Menu/status/assets/card_flame_flame_0_ssa", 1);
		m_Frame.Stop(9);
        // 属性アイコン
		m_AttrIcon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_AttrIcon.name = "Icon";
		m_AttrIcon.transform.parent = m_2DData.transform;
		m_AttrIcon.transform.localPosition = new Vector3(230.0f, -255.0f, -6.0f);
		m_AttrIcon.SetPlayAtStart(false);
		m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_B_ssa", 1);
		m_AttrIcon.Stop(0);
        // パイロットタイプ
		m_CardType = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_CardType.name = "Type";
		m_CardType.transform.parent = m_2DData.transform;
		m_CardType.transform.localPosition = new Vector3(-205, -226.0f, -6.0f);
		m_CardType.SetPlayAtStart(false);
		m_CardType.ChangeAnime("ssa/Menu/status/assets/txt_pilot_ssa", 1);
		m_CardType.Stop(0);
        // テキスト
		m_TxtName = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_TxtName.name = "Name";
		m_TxtName.transform.parent = m_2DData.transform;
		m_TxtName.transform.localPosition = new Vector3(0.0f, -258.0f, -6.0f);
		m_TxtName.SetCharacterSize(11.0f);
		m_TxtName.SetAnchor( TextAnchor.MiddleCenter );
		
		// This translucent black plate is shown only while the frame view is off, as a backdrop
		// for the enlarged art.
		m_Plate = ColorPlate.Create( m_2DData, "ColorPlate" );
		m_Plate.SetColor( new Color( 0.0f, 0.0f, 0.0f, 0.7f ) );
		m_Plate.SetSize( 649.0f, 1146.0f );
		m_Plate.SetPosition( new Vector3( 0.0f, -248.0f, -20.0f ) );
		m_Plate.SetVisible( false );
		
		// The tree starts inactive, and only SetVisible(true) turns it on.
		m_2DData.SetActive( false );
	}

	void OnDestroy()
	{
		Debug.Log("RoboData OnDestroy");
	}
	
	/// <summary>
	/// Applies a pilot row. It sets the background and frame from rarity, sets the name and
	/// attribute icon, and starts two asynchronous loads for the art and its mask, which Update
	/// later consumes.
	/// </summary>
	private void ChangeChara( int id, int rarity )
	{
        M_pilot_rarity item = PilotTable.Get(id, rarity);
        // With no row, nothing changes, although SetID has already stored the new id and rarity.
        if(item == null){
            Debug.Log("PilotData NotFound");
            return;
        }
        m_PilotData = item;
		int bgno = 0;
		string anime = "";
		// Rarity is shifted to a 0-based index, and pairs share a background: rarity 1-2 use
		// card_bg0, 3-4 card_bg1, 5-6 card_bg2, 7-8 card_bg3, 9 card_bg4 and 10 card_bg5. Any
		// other value uses card_bg0.
		rarity -= 1;
		switch (rarity) {
		case 0:
		case 1:
			bgno = 0;
			break;
		case 2:
		case 3:
			bgno = 1;
			break;
		case 4:
		case 5:
			bgno = 2;
			break;
		case 6:
		case 7:
			bgno = 3;
			break;
		case 8:
			bgno = 4;
			break;
		case 9:
			bgno = 5;
			break;
		}
		m_Bg.SetTexture (Resources.Load ("image/CardBG/card_bg" + bgno) as Texture);
		m_Bg.SetSize (BASE_SIZE, BASE_SIZE);
		
		// The frame animation name uses the 0-based index, and from index 3 up the second frame
		// set is used. For example, rarity 5 gives card_flame2_flame_4_ssa and rarity 3 gives
		// card_flame_flame_2_ssa.
		anime = "card_flame_flame_";
		if (rarity > 2) {
			anime = "card_flame2_flame_";
		}
		m_Frame.ChangeAnime("ssa/Menu/status/assets/" + anime + rarity + "_ssa", 1);
		m_Frame.Stop(9);
		
        string image_id = item.detail_image_id;
		m_ViewType = item.body_id;

		// Load state is reset so Update waits again. m_LoadSeq is bumped and captured, so
		// callbacks from an earlier ChangeChara see a stale number and are ignored, which keeps
		// old art from overwriting the new one.
		m_CharaTex = null;
		m_CharaTexMask = null;
		m_IsLoaded = 0;
		int loadSeq = ++m_LoadSeq;
		m_IsDownloadError = false;
		m_LoadFinish = false;
		AssetBundleManager.LoadResource("image/CardChr/" + image_id, delegate(Object res) {
			if( loadSeq != m_LoadSeq ) return;
			// Each of the two callbacks counts once, whether it succeeds or not. A null result
			// flags an error instead of storing a texture.
			m_IsLoaded++;
			if( res == null )
			{
				m_IsDownloadError = true;
			}
			else
			{
				m_CharaTex = res as Texture2D;
			}
		}, AssetBundleManager.TYPE.AD_HOC);
		AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("image/CardChr/" + image_id), delegate(Object res) {
			if( loadSeq != m_LoadSeq ) return;
			m_IsLoaded++;
			if( res == null )
			{
				m_IsDownloadError = true;
			}
			else
			{
				m_CharaTexMask = res as Texture2D;
			}
		}, AssetBundleManager.TYPE.AD_HOC);
        // The name text is set at once and does not wait for the art.
        m_TxtName.SetText(StringTable.Instance.GetText(item.name_text_id));

        string attr = item.attr_id;
		if (attr != null) {
            // Attribute 1 shows R, 3 shows G and 2 shows B. Any other value, or null, keeps
            // whatever icon animation was last set.
            switch (attr) {
                case "1":
                    m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_R_ssa", 1);
                    break;
                case "3":
                    m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_G_ssa", 1);
                    break;
                case "2":
                    m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_B_ssa", 1);
                    break;
            }
        }
        // The sprite's animation is reloaded after the swap and stopped on frame 0.
        m_AttrIcon.GetSsSprite().ReloadAnim();
        m_AttrIcon.Stop(0);
        
    }

	//弐寄せをクリックし、切替操作完了後の呼び出し処理　イラスト確認用
	public void TextureReload(){
        // Reruns ChangeChara with the stored id and rarity, skipping SetID's unchanged check, so
        // the same art is fetched again.
        ChangeChara( m_ID, m_Rarity );
	}

	public void UpdateCharaTexture()
	{
		if( m_Chara != null )
		{
			// Art and mask are applied together, then the art is laid out by view type. Before any
			// load completes, both are null.
			m_Chara.SetTexture( m_CharaTex, m_CharaTexMask );
			
			//表示部分の切り替え処理
			SetViewChara( m_ViewType );
		}
	}

	public bool IsLoaded()
	{
		// True once both callbacks have run, even if one of them failed.
		return m_IsLoaded >= 2;
	}

	public bool IsResourceError()
	{
		return m_IsDownloadError;
	}

	void Update()
	{
		// This first phase waits for both loads, then applies the art once. On error m_LoadFinish
		// still becomes true, so the art is never applied and zoom handling starts.
		if( !m_LoadFinish )
		{
			if( IsLoaded() )
			{
				m_LoadFinish = true;
				if( !IsResourceError() )
				{
					//ここでビュー変更の正常操作
					UpdateCharaTexture();
					m_ZoomScale = 1.0f;
				}
			}
		}
		else
		{
			// キャラカード時かつ、フレームが消えているとち
			if( m_FrameOff )
			{
				// ズーム操作
				TouchScreen touch_screen = TouchScreen.Instance;
				if( !m_IsZoomControl )
				{
					// A gesture starts when two touches appear. The starting finger distance and
					// the art's current x scale become the reference.
					if( touch_screen.GetTouchCount() >= 2 )
					{
						m_ZoomPinchLength = Vector2.Distance( touch_screen.GetTouchPos(0), touch_screen.GetTouchPos(1) );
						m_ZoomScale = m_Chara.transform.localScale.x;
						m_ZoomScaleBase = m_ZoomScale;
						m_IsZoomControl = true;
					}
				}
				else
				{
					if( touch_screen.GetTouchCount() >= 2 )
					{
						float pinch_length = Vector2.Distance( touch_screen.GetTouchPos(0), touch_screen.GetTouchPos(1) );
						// Scale moves by half the relative change in distance from the base, then
						// is clamped to 0.65..1.7. For example, base 1.0, start 200 and now 300
						// give (1.5-1)*0.5+1 = 1.25.
						m_ZoomScale = ( pinch_length / m_ZoomPinchLength - 1.0f ) * 0.5f + m_ZoomScaleBase;
						
						if( m_ZoomScale > ZOOM_MAX )
						{
							m_ZoomScale = ZOOM_MAX;
						}
						if( m_ZoomScale < ZOOM_MIN )
						{
							m_ZoomScale = ZOOM_MIN;
						}
						
						m_Chara.transform.localScale = new Vector3( m_ZoomScale, m_ZoomScale, 1.0f );
					}
					else
					{
						// Dropping below two touches ends the gesture. The next gesture re-reads
						// its base from the art's scale, so zoom carries over.
						m_IsZoomControl = false;
					}
				}
			}
		}
	}

	public void ZoomReset()
	{
		m_ZoomScale = 1.0f;
		m_Chara.transform.localScale = new Vector3( m_ZoomScale, m_ZoomScale, 1.0f );
	}

	public bool IsZoomControl()
	{
		return m_IsZoomControl;
	}

	public bool IsVisible()
	{
		return m_Visible;
	}
	
	public void SetID( int id, int rarity )
	{
		// Ids below 1 are ignored, and an unchanged id and rarity pair skips the reload.
		if( id < 1 )
		{
			return;
		}
		if( m_ID != id || m_Rarity != rarity )
		{
			m_ID = id;
			m_Rarity = rarity;

			ChangeChara( id, rarity );
		}
	}

	public void SetVisible( bool flg )
	{
		// 2D表示をON/OFF
		m_Visible = flg;
		
		if( m_2DData )
		{
			m_2DData.SetActive( flg );
		}

		// The camera sits at world x 0, y 0, 100 units below the card's z, and the card's layer is
		// reapplied on every call.
		Vector3 this_pos = this.gameObject.transform.position;
		m_Camera.gameObject.SetActive( m_Visible );	
		m_Camera.transform.position = new Vector3( 0.0f, 0.0f, this_pos.z - 100.0f );	// フォグ対策
		MenuSceneBase.SetLayer( this.gameObject, LayerMask.NameToLayer( LAYER_NAME ), true );
	}
	
	public void SetPosition( float x, float y, float z )
	{
		this.gameObject.transform.localPosition = new Vector3( x, y, z );
	}
	
	public void SetSize( float sizeX, float sizeY = -1 )
	{
		// A sizeY of -1, the default, means a square card: SetSize(320) gives 320x320 and a scale
		// of 0.5 on both axes against BASE_SIZE.
		if(sizeY == -1)
		{
			sizeY = sizeX;
		}
		
		// 元画像に対してのサイズ補正値を取得
		m_Size.x = sizeX;
		m_Size.y = sizeY;
		
		m_Scale.x = sizeX / CardPilot.BASE_SIZE;
		m_Scale.y = sizeY / CardPilot.BASE_SIZE;
		
		this.gameObject.transform.localScale = new Vector3( m_Scale.x, m_Scale.y, 1.0f );
	}

	public void ChangeFrameView()
	{
		// Frame off shows the plate and displays the art from its whole clip region, which enables
		// pinch zoom in Update. Frame on hides the plate, restores the per-pilot layout and resets
		// zoom to 1.
		m_FrameOff = !m_FrameOff;
		if( m_FrameOff )
		{
			m_Plate.SetVisible( true );
			SetViewChara( m_ViewType, true );
		}
		else
		{
			m_Plate.SetVisible( false );
			SetViewChara( m_ViewType );
			ZoomReset();
		}
	}
	/// <summary>
	/// Restores the per-pilot layout and hides the plate without changing m_FrameOff or the zoom
	/// scale.
	/// </summary>
	public void FrameOn()
	{
		m_Plate.SetVisible( false );
		SetViewChara( m_ViewType );
		m_Frame.Stop(9);
	}

	private void SetViewChara( string type, bool big = false )
	{
		// The big view maps the full clip region from GetClipPos and GetClipSize and centres the
		// art at y -248, z -50. Its size stays as SetCharaTexView last set it.
		if( big )
		{
			//キャラUVを画面サイズを容認して設定する
            Vector2 uv_pos = GetClipPos();
            Vector2 uv_size = GetClipSize();
			m_Chara.SetUV( uv_pos, uv_size );
			// 位置を原点位置に
			m_Chara.transform.localPosition = new Vector3( 0.0f, -248.0f, -50.0f );
		}
		else
		{
			// The normal layout needs a loaded row, so nothing moves before one exists.
			if( m_PilotData == null )
				return;
			
			// キャラクター画像位置合わせ
			Vector2 uv_pos     = new Vector2( 0.0f, 0.0f );
			float   uv_baseSize          = 1024.0f;
			Vector2 pos        = new Vector2( 0.0f, 0.0f );
			// float.TryParse writes 0 to its target when a string fails to parse, so an empty
			// field gives 0.
			float.TryParse( m_PilotData.menu_uv_pos_x, out uv_pos.x );
			float.TryParse( m_PilotData.menu_uv_pos_y, out uv_pos.y );
			float.TryParse( m_PilotData.menu_pos_x,    out pos.x );
			float.TryParse( m_PilotData.menu_pos_y,    out pos.y );
			float.TryParse( m_PilotData.menu_uv_size,    out uv_baseSize );

			SetCharaTexView( pos, uv_pos, uv_baseSize );
		}
	}

	public bool IsFrameOn()
	{
		return !m_FrameOff;
	}

	public MenuPlane GetChara()
	{
		return m_Chara;
	}
	
	//表示キャラUVクリップのパラメータ取得
	public Vector2 GetClipSize()
	{
        // View types 1 and 2 use a 512x1024 half of the texture, while type 3 and any other value
        // use the full 1024x1024.
        switch( m_ViewType )
		{
            case "1":
            case "2":
                return new Vector2( 512.0f, 1024.0f );
            case "3":
                    return new Vector2( 1024.0f, 1024.0f );
		}
            return new Vector2( 1024.0f, 1024.0f );
    }
	
	public Vector2 GetClipPos()
	{
		// Type 2 starts its half at x 512, and every other type starts at the origin.
		switch( m_ViewType )
		{
			case "1":
				return new Vector2( 0.0f, 0.0f );
			case "3":
				return new Vector2( 0.0f, 0.0f );
			case "2":
				return new Vector2( 512.0f, 0.0f );
		}
		return new Vector2( 0.0f, 0.0f );
	}

	/// <summary>
	/// texPos is the centre of a texBaseSize square inside the clip region, and pos is its centre
	/// in card space. Each side that overhangs the clip is trimmed: the UV size shrinks by the
	/// overhang, the centre shifts inward by half of it, the displayed size shrinks in the same
	/// ratio, and pos moves by half the lost size.
	/// </summary>
	public void SetCharaTexView( Vector2 pos, Vector2 texPos, float texBaseSize )
	{
		Vector2 clipPos = GetClipPos();
		Vector2 clipSize = GetClipSize();

		Vector2 imageSize = new Vector2( texBaseSize, texBaseSize );
		Vector2 size = new Vector2( CardPilot.BASE_SIZE, CardPilot.BASE_SIZE );
		float   viewPosRate;
		//切り抜いた領域が右にはみ出している場合
		viewPosRate = texPos.x + imageSize.x / 2.0f;
		// Example: with clip width 512, texPos.x 400 and base 400, the right edge is 600, which is
		// 88 over. imageSize.x becomes 312, texPos.x 356, size.x 640*312/400 = 499.2, and pos.x
		// moves by -70.4.
		if( viewPosRate > clipSize.x )
		{
			imageSize.x -= viewPosRate - clipSize.x;
			texPos.x -= (viewPosRate - clipSize.x) / 2.0f;
			size.x = CardPilot.BASE_SIZE * (imageSize.x / texBaseSize);
			pos.x -= (CardPilot.BASE_SIZE - size.x) / 2.0f;
		}
		//切り抜いた領域が左にはみ出している場合
		viewPosRate = texPos.x - imageSize.x / 2.0f;
		if( viewPosRate < 0.0f )
		{
			imageSize.x -= 0.0f - viewPosRate;
			texPos.x += (0.0f - viewPosRate) / 2.0f;
			size.x = CardPilot.BASE_SIZE * (imageSize.x / texBaseSize);
			pos.x += (CardPilot.BASE_SIZE - size.x) / 2.0f;
		}
		//切り抜いた領域が上にはみ出している場合
		viewPosRate = texPos.y + imageSize.y / 2.0f;
		if( viewPosRate > clipSize.y )
		{
			imageSize.y -= viewPosRate - clipSize.y;
			texPos.y -= (viewPosRate - clipSize.y) / 2.0f;
			size.y = CardPilot.BASE_SIZE * (imageSize.y / texBaseSize);
			// The vertical checks mirror the horizontal ones. pos.y is increased for an overhang
			// past the top and decreased for one below zero.
			pos.y += (CardPilot.BASE_SIZE - size.y) / 2.0f;
		}
		//切り抜いた領域が下にはみ出している場合
		viewPosRate = texPos.y - imageSize.y / 2.0f;
		if( viewPosRate < 0.0f )
		{
			imageSize.y -= 0.0f - viewPosRate;
			texPos.y += (0.0f - viewPosRate) / 2.0f;
			size.y = CardPilot.BASE_SIZE * (imageSize.y / texBaseSize);
			pos.y -= (CardPilot.BASE_SIZE - size.y) / 2.0f;
		}

		// The centre becomes the region's corner in full-texture coordinates. Continuing the
		// example, x becomes 356-156+0 = 200.
		texPos.x = texPos.x - imageSize.x / 2.0f + clipPos.x;
		texPos.y = texPos.y - imageSize.y / 2.0f + clipPos.y;

		m_Chara.SetUV( texPos, imageSize );
		m_Chara.SetSize( size.x, size.y );
		m_Chara.transform.localPosition = new Vector3( pos.x, pos.y, CHARA_POSZ );
	}

	// パラメータ
	private UnityEngine.Camera	m_Camera;										// 3Dカメラ
	private GameObject			m_2DData;										// 2Dオブジェクト基点
 
	private Vector2				m_Scale = new Vector2( 0.0f, 0.0f );			// スプライトに対するスケール値
	private Vector2				m_Size = new Vector2( 0.0f, 0.0f );				// スプライトに対するサイズ

	private MenuPlane			m_Bg;
	private MenuPlane			m_Chara;
	private MenuSprite			m_Frame;
	private MenuSprite			m_AttrIcon;
	private MenuSprite			m_CardType;
	private MenuText			m_TxtName;

	private Texture				m_CharaTex;
	private Texture				m_CharaTexMask;

	private ColorPlate			m_Plate;

	private M_pilot_rarity m_PilotData;
		
	/// <summary>
	/// Body id from the pilot row, which selects the clip region in GetClipPos and GetClipSize.
	/// </summary>
	private string				m_ViewType;
	
	private int					m_ID;
	private int					m_Rarity;
	private bool				m_Visible;
	
	/// <summary>
	/// Count of finished art and mask callbacks for the current load, from 0 to 2.
	/// </summary>
	private int					m_IsLoaded;
	/// <summary>
	/// Bumped on each ChangeChara, and load callbacks compare against it.
	/// </summary>
	private int					m_LoadSeq;
	private bool				m_IsDownloadError;
	private bool				m_LoadFinish;	// ロード完了しているか

	/// <summary>
	/// True while the frame view is toggled off, and it gates pinch zoom.
	/// </summary>
	private bool				m_FrameOff;
	private bool				m_IsZoomControl; // ズーム操作中か
	private float				m_ZoomScaleBase; // ズーム操作の途中保存
	private float				m_ZoomScale; // 操作中ズーム値
	private Vector2[]			m_ZoomTouchPos = new Vector2[2];
	private float				m_ZoomPinchLength;
}
