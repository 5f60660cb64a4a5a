/*
 * Builds and draws a movement line from the swiped touch position. While attached, UpdatePos
 * raycasts the touch onto the floor each frame, and SavePos records waypoints, spawns a marker for
 * each one and hands the position to the player robot. UpdateMesh then rebuilds one quad per track
 * segment, each running from one waypoint to the next, with the last running to the current
 * position. It skips the segments the player has passed, as counted by OnDequeueRelayPoint.
 * Lock-on swaps the shared line and point textures to red and pins the end to the target;
 * OnRockonExit, DetachAll and OnDestroy restore blue.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スワイプで引いた移動ラインを管理・描写する
/// </summary>
public class MoveTrail2 : MonoBehaviour
{
	public GameObject	EndPoint;						// 終端オブジェクト
	public float		PosSaveItvl;					// 履歴を保存する　間隔
	public float		ReturnDistFromWall;				// 壁から離れた距離　どれくらい帰ってきたら　線を作りなおすか
	public int			MaxPointNum;					// ポイントの最大数
	public int			AddPointDegreeTH;				// ポイントを追加する　曲がり度の角度
	public int			AddPointDistMAX;				// ポイントを追加する　最大距離
	public int			AddPointDistMIN;				// ポイントを追加する　最小距離
	public GameObject	LinePointPrefab;				// ラインの点プレハブ
	public GameObject	LineEndPrefab;					// ラインの先端プレハブ
	public Material		PointMaterial;					// 点マテリアル
	public Texture2D	blueTexLine;					// 青ラインのテクスチャ
	public Texture2D	blueTexLine2;					// 青ラインのテクスチャ２
	public Texture2D	redTexLine;						// 赤ラインのテクスチャ
	public Texture2D	redTexLine2;					// 赤ラインのテクスチャ２

	private List<GameObject> LinePointList;				// 点オブジェクトのリスト
	private GameObject		LineEnd;					// 先端オブジェクト
	private Mesh			lineMesh;					// 線のメッシュ
	private Vector3[]		vertices;					// ラインの頂点
	private Vector2[]		uvs;						// テクスチャ座標
	private int[]			triangles;					// デフォルトのインデックス配列
	private Vector3			m_curPosition;				// 現在位置
	private Vector3			m_wallHitPos;				// 壁にあたった位置
	private List<Vector3>	m_TrackPoint;				// 履歴リスト
	private float			m_lastSqrDist;
	private Vector4			m_lineDefColor = new Vector4( 1f, 0f, 0f, 0f );	// swipe線の元々の色
	private int				m_usedSwipePointNum;		// swipeで進んだ距離
	private bool			m_cameraSpotTrigger;		// カメラスポット時、前よりのハマる問題への対策
	private BattlePlayerRobo m_player;					// プレイヤーロボ
	private MeshRenderer	m_Renderer;					// レンダラー
	private RaycastHit		m_rayHitCash;				// 毎フレームnewしてたのでキャッシュ化

	//	状態遷移用フラグ
	private bool			m_isAttach			= false;	// アタッチされた（次のゴールまでついて回る
	private bool			m_isStart			= false;	// 動きを開始
	private bool			m_isDisp			= false;	// 表示・非表示
	private bool			m_isDispOnPause		= false;	// ポーズ時に表示してるかどうか
	private bool			m_isHitWall			= false;	// 壁にあたってるか
	private bool			m_isRockon			= false;	// ロックオンしてるか
	private Vector3			m_RockOnPos			= new Vector3();

	//	トラブルチェック用変数
	private float		m_attachCnt;					// アタッチ時間のカウント
	private float		m_attachTime;					// アタッチ時間
	private float		m_posSaveCnt;					// 履歴を保存するカウント用
	private int			m_layerPrevPause;


	/// <summary>
	/// 線を初期化
	/// </summary>
	void Awake()
	{
		// The track list, marker list and mesh buffers are all sized from MaxPointNum.
		m_TrackPoint = new List<Vector3>( MaxPointNum );

		// ■バーテックス、ポリゴン等の配列を先に作成
		lineMesh = new Mesh();
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.sharedMesh = lineMesh;
		mf.sharedMesh.name = "lineMesh";

		// Four vertices and six indices per track point. Update finalises before UpdatePos once
		// the count reaches MaxPointNum, and UpdatePos adds at most one point per call, so the
		// track never outgrows these arrays.
		vertices	= new Vector3[MaxPointNum * 4];
		triangles	= new int[MaxPointNum * 6];
		uvs			= new Vector2[MaxPointNum * 4];

		LinePointList = new List<GameObject>( MaxPointNum );
	}

	/// <summary>
	/// ラインのメッシュを生成
	/// </summary>
	void UpdateMesh(bool lineMove)
	{
		// An empty track hides the renderer instead of drawing stale geometry.
		if ( m_TrackPoint.Count <= 0 ) {
			m_Renderer.enabled = false;	//一時的に表示されてしまうバグを回避
			return;
		}

		//テクスチャのオフセットをいじる
		float alpha = Time.time * 1.0f;
		// alpha cycles from 1 down to 0 each second. For example, at Time.time 2.25 it is 0.75. It is
		// written into _Color.w of the shared material.
		alpha -= (int)alpha;
		alpha = 1f - alpha;
		Vector4 col = m_Renderer.sharedMaterial.GetVector("_Color");
		col.w = alpha;
		m_Renderer.sharedMaterial.SetVector( "_Color", col );

		// The first dequeue leaves this at 0, so segment 0 is the one being travelled. After three
		// dequeues it is 2: segments 0 and 1 are skipped and segment 2 is trimmed.
		int usedSwipePointNum = this.m_usedSwipePointNum;
		if ( usedSwipePointNum > 0 ) {
			usedSwipePointNum--;
		}
		float uv = 0f;
		int numVertices		= 0;
		int numtriangles	= 0;
		for ( int i=0 ; i<m_TrackPoint.Count ; i++ ) {

			// Every waypoint starts a segment, so the last waypoint's segment runs to the live
			// position.
			Vector3 l_startPega	= ( i < m_TrackPoint.Count - 1 ) ? m_TrackPoint[i+1] : m_curPosition;		// 直線の　開始点:一つ先のポイント	or	目標点のどちらか
			Vector3 l_line = l_startPega - m_TrackPoint[i];

			// Converts the segment length into texture repeats. For example, a length of 35.2
			// gives exactly 1.
			float dis = l_line.magnitude / 1.1f / 4f / 2f / 4f;					// 正方形一個の大きさで割る

			// 既に進んだ区間はスキップ
			if ( i < usedSwipePointNum ) {
				// Skipped segments still advance U, keeping only the fraction, so the texture
				// stays continuous where drawing resumes.
				uv += dis;
				uv -= (int)uv;
				continue;
			}

			// 現在進んでいる線の場合は調整
			Vector3 orgVertPos = m_TrackPoint[i];
			// liner is the share of the segment still ahead of the player. For a 10-long segment
			// with the player 4 from its end, liner is 0.4: the start vertex moves to 40% back
			// from the end, U advances by 0.6·dis, and dis shrinks to 0.4·dis. A zero-length
			// segment gives liner 0.
			if ( i == usedSwipePointNum ) {
				float segLen = Vector3.Distance( l_startPega, m_TrackPoint[i] );
				float liner = ( segLen > 0f ) ? Vector3.Distance( l_startPega, m_player.gameObject.transform.position ) / segLen : 0f;
				orgVertPos = l_startPega + ( orgVertPos - l_startPega ) * liner;
				uv += ( 1f - liner ) * dis;
				dis *= liner;
			}

			// The cross product with up gives a horizontal side vector. A zero-length segment
			// yields a zero vector and a collapsed quad.
			Vector3	crossRoot = Vector3.Cross( l_line, Vector3.up );							// 固定カメラの表示方法的にはｙは固定で考える
			crossRoot = crossRoot.normalized * 1.1f;

			vertices[numVertices + 0]	= orgVertPos + crossRoot;
			vertices[numVertices + 1]	= l_startPega + crossRoot;
			vertices[numVertices + 2]	= orgVertPos - crossRoot;
			vertices[numVertices + 3]	= l_startPega - crossRoot;

			// U continues from the previous segment. V spans the same fixed band on both edges.
			uvs[numVertices + 0]	= new Vector3( uv,		0.099999994f );
			uvs[numVertices + 1]	= new Vector3( uv + dis,0.099999994f );
			uvs[numVertices + 2]	= new Vector3( uv,		0.4f );
			uvs[numVertices + 3]	= new Vector3( uv + dis,0.4f );
			uv += dis;
			uv -= (int)uv;

			// Two triangles, 0-1-2 and 2-1-3, cover the quad.
			triangles[numtriangles + 0] = numVertices + 0;
			triangles[numtriangles + 1] = numVertices + 1;
			triangles[numtriangles + 2] = numVertices + 2;
			triangles[numtriangles + 3] = numVertices + 2;
			triangles[numtriangles + 4] = numVertices + 1;
			triangles[numtriangles + 5] = numVertices + 3;

			numVertices		+= 4;
			numtriangles	+= 6;
		}

		// 描写する線が無い場合はreturn
		if ( numtriangles == 0 ) {
			m_Renderer.enabled = false;	// 一時的に表示されてしまうバグを回避
			return;
		}
		// 残ったインデックス配列の要素を上書き（レンダラーの描写対象から省かせる）
		for ( int i = numtriangles ; i< triangles.Length ; i++ ) {
			triangles[i] = triangles[numtriangles - 1];
		}

		// The renderer follows m_isDisp, which SetDisp sets without touching this renderer.
		m_Renderer.enabled = m_isDisp;								// updateMesh()時は表示状態に

		// Clear drops the previous index data before the fixed-size arrays are reassigned.
		lineMesh.Clear();
		lineMesh.vertices	= vertices;								// メッシュに頂点配列を割り当て
		lineMesh.uv			= uvs;													// textureの座標
		lineMesh.triangles	= triangles;											// デフォルト配列で描写順を指定
	}


	// Use this for initialization
	void Start()
	{
		m_Renderer = GetComponent<MeshRenderer>();
	}


	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update ()
	{
		// アタッチ中はタッチ位置を追い、終了条件を満たしたら確定する
		if ( m_isAttach ) {
			// The line is finalised when the track is full, the finger is lifted, or a camera spot
			// was flagged since the last frame.
			if ( m_TrackPoint.Count >= MaxPointNum
				 || BattleTouch.IsTouchScreen() == false
				 || m_cameraSpotTrigger
			   ) {
				// Passing false sends the final position to the player without adding a waypoint
				// or marker. It is dropped if the line is on a wall.
				SavePos( m_curPosition, false );
				m_attachCnt = 0f;
				m_isAttach = false;
				// The end marker appears at the live position and is moved onto the target when
				// locked on.
				LineEnd = Spawner.Spawn( LineEndPrefab, m_curPosition, Quaternion.identity );
				if ( m_isRockon ) {
					LineEnd.transform.position =m_RockOnPos;
					m_curPosition = m_RockOnPos;
				}
				SoundPlayer.PlaySE( Sound.SE.SE037_BTL_WAY_DECIDE );
			} else {
				// Still dragging, so follow the touch.
				UpdatePos();
				m_attachCnt += Time.deltaTime;
			}
		}

		// ■ラインのメッシュを更新
		UpdateMesh( m_isAttach );

		// Markers copy this object's layer every frame, so a layer change here carries over to
		// them.
		foreach ( GameObject o in LinePointList ) {
			o.layer = this.gameObject.layer;
		}
		if ( LineEnd != null ) {
			LineEnd.layer = this.gameObject.layer;
		}

		// The camera-spot flag lasts only until this frame has used it.
		m_cameraSpotTrigger = false;
	}


	/// <summary>
	/// The shared materials are changed in place, so they are reset to blue textures and the
	/// original colour, which also undoes the alpha written by UpdateMesh.
	/// </summary>
	void OnDestroy()
	{
		m_Renderer	.sharedMaterial	.SetTexture( "_MainTex" , blueTexLine );
		m_Renderer	.sharedMaterial	.SetTexture( "_LineTex" , blueTexLine2 );
		PointMaterial				.SetTexture( "_MainTex" , blueTexLine );
		m_Renderer	.sharedMaterial	.SetVector(  "_Color"   , m_lineDefColor );	/* カラー値を戻しておく */
	}


	/// <summary>
	/// 線を起動させる
	/// </summary>
	public void Attach( BattlePlayerRobo _player, float _attachTime )
	{
		// Attach starts a new line at the player's position and throws away the previous markers
		// and lock-on.
		m_player				= _player;
		m_curPosition			= _player.gameObject.transform.position;		/* 最後に入った位置を入れる */
		m_attachTime			= _attachTime;
		m_usedSwipePointNum		= 0;
		m_isHitWall				= false;
		m_isStart				= true;
		m_isAttach				= true;
		
	// 溜まったポイント情報を全消し
		Spawner.Destroy( LineEnd );
		LineEnd = null;
		foreach ( GameObject o in LinePointList ) {
			Spawner.Destroy( o );
		}
		LinePointList.Clear();
	
		m_Renderer.enabled = true;
		OnRockonExit();
	
		m_TrackPoint.Clear();
		m_TrackPoint.Add( m_curPosition );
		// Seeding with MIN squared makes the first jump cap min(MAX², 2.25·MIN²).
		m_lastSqrDist = AddPointDistMIN * AddPointDistMIN;
	}
	/// <summary>
	/// 線を終了させる
	/// </summary>
	public void Goal() {
		// Only acts after an Attach that no Goal has ended yet.
		if ( m_isStart ) {
			OnRockonExit();
			DetachAll();
		}
	}

	/// <summary>
	/// 線を全て消去
	/// </summary>
	private void DetachAll()
	{
		// Destroys all markers and the track, hides the line and restores the blue textures.
		foreach ( GameObject o in LinePointList ) {
			Spawner.Destroy( o );
		}
		LinePointList.Clear();
		Spawner.Destroy( LineEnd );
		LineEnd = null;
		m_TrackPoint.Clear();
		m_Renderer.enabled	= false;
		m_Renderer.sharedMaterial.SetTexture( "_MainTex" , blueTexLine );
		m_Renderer.sharedMaterial.SetTexture( "_LineTex" , blueTexLine2 );
		PointMaterial			.SetTexture( "_MainTex" , blueTexLine );
		m_isStart				= false;
		m_isAttach				= false;
	}

	/// <summary>
	/// ■線を表示非表示にする
	/// </summary>
	public void SetDisp( bool isDisp )
	{
		// Only the marker and end renderers switch here; the main renderer picks up m_isDisp at
		// the next UpdateMesh. Textures are reapplied only when showing.
		m_isDisp = isDisp;
		
		foreach ( GameObject o in LinePointList ) {
			Renderer r = o.GetComponent<Renderer>();
			if ( r != null ) {
				r.enabled = m_isDisp;
			}
		}
		if ( LineEnd != null ) {
			Renderer r = LineEnd.GetComponent<Renderer>();
			if ( r != null ) {
				r.enabled = m_isDisp;
			}
		}
		if ( isDisp ) {
			if ( m_isRockon ) {
				m_Renderer.sharedMaterial.SetTexture( "_MainTex" , redTexLine );
				m_Renderer.sharedMaterial.SetTexture( "_LineTex" , redTexLine2 );
				PointMaterial			.SetTexture( "_MainTex" , redTexLine );
			}
			else {
				m_Renderer.sharedMaterial.SetTexture( "_MainTex" , blueTexLine );
				m_Renderer.sharedMaterial.SetTexture( "_LineTex" , blueTexLine2 );
				PointMaterial			.SetTexture( "_MainTex" , blueTexLine );
			}
		}
	}

	/// <summary>
	/// インゲームでの線の状態を取得
	/// </summary>
	public bool IsAttach()
	{
		return m_isAttach;
	}
	public bool IsRockon()
	{
		return m_isRockon;
	}
	public bool IsMove()
	{
		// Stays true from Attach until Goal, including after the line is finalised.
		return m_isStart;
	}

	/// <summary>
	/// 位置の履歴を保存
	/// </summary>
	protected void SavePos( Vector3 _pos, bool addPoint )
	{
		// While on a wall nothing is saved, including the final position from Update.
		if ( m_isHitWall ) {
			return;
		}

		// プレイヤーに座標を送る
		m_player.EnqueueSwipePos( _pos );

		// オブジェクトをスポーン
		if ( addPoint == true ) {
			// Each added waypoint gets a marker, a track entry and a sound.
			GameObject obj = Spawner.Spawn( LinePointPrefab, _pos, Quaternion.identity );
			LinePointList.Add( obj );
			m_TrackPoint.Add( _pos );
			SoundPlayer.PlaySE( Sound.SE.SE036_BTL_WAYPOINT );
		}
	}

	/// <summary>
	/// 座標を更新
	/// </summary>
	protected void UpdatePos()
	{
		// While locked on, the end stays at the target and touch input is ignored.
		if ( m_isRockon ) {
			return;
		}

		Vector3 newPos = m_curPosition;
		Vector3 pos = BattleTouch.GetTouchPos();
		Ray myRay = Camera.main.ScreenPointToRay( pos );
		// Floor, item and camp layers are all raycast. Only a floor hit below 0.2 counts, so items
		// and camps act like walls.
		float dist = 1000f;
		int layerMask = 1 << LayerMask.NameToLayer( "BattleFloor" );
		bool isFloorHit = false;
		layerMask |= 1 << LayerMask.NameToLayer( "BattleItem" );
		layerMask |= 1 << LayerMask.NameToLayer( "BattleCamp" );

		// Camp touch colliders are enabled only around this raycast so that they can block it.
		m_player.BattleManager.PlayerCamp.TouchCol.GetComponent<Collider>().enabled	= true;
		foreach ( BattleCamp bCamp in m_player.BattleManager.EnemyCampList ) {
			bCamp.TouchCol.GetComponent<Collider>().enabled = true;
		}
		if ( Physics.Raycast( myRay, out m_rayHitCash, dist, layerMask ) ) {
			if ( ( m_rayHitCash.point.y < 0.2f )
				 && ( m_rayHitCash.collider.gameObject.layer == LayerMask.NameToLayer( "BattleFloor" ) )
			   ) {
				isFloorHit = true;
			}
		}
		m_player.BattleManager.PlayerCamp.TouchCol.GetComponent<Collider>().enabled	= false;
		foreach( BattleCamp bCamp in m_player.BattleManager.EnemyCampList ) {
			bCamp.TouchCol.GetComponent<Collider>().enabled = false;
		}

		if ( isFloorHit ) {
			newPos = m_rayHitCash.point;
			// Floor hits are flattened to a fixed height.
			newPos.y = 0.5f;
		}

		// 壁着弾にしたら、壁に当たった情報を保持し、戻り着弾で再び作成する
		if ( !isFloorHit ) {
			// On the first off-floor frame, the last floor position becomes a waypoint. Saving
			// then stops until the touch returns to the floor.
			if ( m_isHitWall == false ) {
				SavePos( newPos, true );
				m_wallHitPos = newPos;
				m_isHitWall = true;
			}
		}
		if ( isFloorHit ) {
			m_isHitWall	= false;

			// 距離と曲がり角度からポイントを追加するか判定
			bool addFlag = false;
			// A point is added if the jump exceeds nearMaxDist, or if it exceeds MIN and turns
			// more than the threshold. With MIN 2, MAX 10 and a last squared jump of 16,
			// nearMaxDist is min(100, 36) = 36. A move of 7 (49) adds a point; a move of 3 (9 > 4)
			// adds one only on a sharp enough turn.
			float sqrDist	= ( m_TrackPoint[m_TrackPoint.Count-1] - newPos ).sqrMagnitude;
			float degree	= 0f;
			if ( m_TrackPoint.Count >= 2 ) {
				degree = Vector3.Angle( m_TrackPoint[m_TrackPoint.Count-1] - m_TrackPoint[m_TrackPoint.Count-2], newPos - m_TrackPoint[m_TrackPoint.Count-1] );
			}
			float nearMaxDist	= Mathf.Min( AddPointDistMAX * AddPointDistMAX, m_lastSqrDist * 1.5f * 1.5f );
			if ( sqrDist > nearMaxDist ) {
				addFlag = true;
			} else if ( sqrDist > AddPointDistMIN * AddPointDistMIN && degree > AddPointDegreeTH ) {
				addFlag = true;
			}
			if ( addFlag == true ) {
				SavePos( newPos, true );
				// Remembering this jump caps the next one at 1.5 times its length.
				m_lastSqrDist = sqrDist;
			}
		}
		m_curPosition = newPos;
	}

	/// <summary>
	/// ロックオン開始
	/// </summary>
	/// <param name="pos">敵座標</param>
	public void OnRockonEnter( Vector3 pos )
	{
		// Textures switch only on entering lock-on, but the position updates on every call.
		if ( m_isRockon == false ) {
			m_isRockon = true;
			m_Renderer.sharedMaterial.SetTexture( "_MainTex" , redTexLine );
			m_Renderer.sharedMaterial.SetTexture( "_LineTex" , redTexLine2 );
			PointMaterial			.SetTexture( "_MainTex" , redTexLine );
		}
		m_RockOnPos			= pos;
		m_curPosition		= pos;
	}

	/// <summary>
	/// ロックオン終了
	/// </summary>
	public void OnRockonExit()
	{
		// Restores the blue textures only if lock-on was active.
		if ( m_isRockon ) {
			m_isRockon = false;
			m_Renderer.sharedMaterial.SetTexture( "_MainTex" , blueTexLine );
			m_Renderer.sharedMaterial.SetTexture( "_LineTex" , blueTexLine2 );
			PointMaterial			.SetTexture( "_MainTex" , blueTexLine );
		}
	}

	/// <summary>
	/// ポーズ中に表示する
	/// </summary>
	/// <param name="type">一時停止の種類</param>
	public void OnPause( PauseType type )
	{
		// Only a skill pause hides the line, and only if it was showing. UpdateMesh runs at once
		// so that the main renderer also turns off.
		if ( type == PauseType.Skill ) {
			if ( m_isDisp == true ) {
				m_isDispOnPause = true;
				SetDisp( false );

				// OnPause中に再度Updateする
				UpdateMesh( m_isAttach );
			}
		}
	}

	/// <summary>
	/// ポーズ解除
	/// </summary>
	/// <param name="type">一時停止の種類</param>
	public void OnResume( PauseType type )
	{
		// Shows the line again only if the matching pause hid it.
		if ( type == PauseType.Skill ) {
			if ( m_isDispOnPause == true ) {
				SetDisp( true );
				m_isDispOnPause = false;
			}
		}
	}

	/// <summary>
	/// スポット中に一瞬でカメラが移動するから座標がバグるのを防ぐ
	/// </summary>
	public void OnCameraSpotStart()
	{
		// Sets the flag only while this component is enabled; Update reads it and clears it.
		if ( base.enabled ) {
			m_cameraSpotTrigger = true;
		}
	}

	// プレイヤーが受け取った座標をデキューした時に呼ばれる
	public void OnDequeueRelayPoint()
	{
		// The first call removes no marker; each later call destroys the oldest remaining one. The
		// counter also drives how many segments UpdateMesh skips.
		if ( LinePointList.Count > 0 && m_usedSwipePointNum != 0 ) {
			Spawner.Destroy( LinePointList[0] );
			LinePointList.RemoveAt( 0 );
		}

		m_usedSwipePointNum++;
	}
}
