/*
 * Drives a rotating ring menu: while closed it shows a small button animation, a tap near it opens
 * the ring, and icons for each Category are laid out on a circle. Dragging, flinging or tapping an
 * icon rotates the ring and finally records a decided category. Update sends each frame to
 * UpdateMenuActive or UpdateMenuNonActive by m_Active; ChangeActive only flips that flag, and the
 * first frame after a flip falls into the default branch of the matching switch, which starts the
 * slide in or out. During use, m_TouchState follows the finger and m_SubState runs the rotation
 * afterwards (inertia, snapping, forced scroll, decision), all through the shared m_AngleOffset
 * that SetCircle turns into icon positions. A caller polls IsDecide and then GetDicideMenuState,
 * which consumes the decision; the tutorial methods can pin a target category or block rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class CircleMenu : MonoBehaviour
{
	/// <summary>
	/// Local y of m_MenuOnTrans while closed; the slide-out tween targets it and the OUT state
	/// waits until the position reaches it.
	/// </summary>
	private const float END_POS				= (-568f + 353f);
	/// <summary>
	/// SetCircle places only this many plus VIEW_CATEGORY_OFFSET icons (8 of the 12 parts); the
	/// rest are hidden.
	/// </summary>
	private const int	VIEW_CATEGORY_MAX	= 6;
	private const int	VIEW_CATEGORY_OFFSET= 2;
	private const int	CATEGORY_MAX	= 6;
	/// <summary>
	/// Degrees between neighbouring icons; AngleToCategory divides by it and SetCircle rebases
	/// m_AngleOffset by it.
	/// </summary>
	private const int	CIRCLE_ANGLE	= 35;
	private const int	CIRCLE_R		= 193;
	/// <summary>
	/// Loop slot that holds the active category in SetCircle: slot 4 gets angle (4-4)*35+90 = 90,
	/// the top of the circle.
	/// </summary>
	private const int   ACTIVE_CATE_OFFSET = 4;
	private const int   ANGLE_OFFSET 	= 20;
	
	// TouchCollisionManager 用
	private const string COLLISION_NAME = "CircleMenu_col";

	public enum Active
	{
		ACTIVE		= 0,
		NON_ACTIVE	,
		NONE		,
	}

	/// <summary>
	/// The order matters: AngleToCategory and the DECIDE branch wrap indices modulo MAX, and each
	/// menu part shows category index % MAX.
	/// </summary>
	public enum Category
	{
		HOME = 0,
		MISSION,
		UNIT,
		GASHA,
		SHOP,
		OTHER,
		MAX,
		NONE,
	}

	public enum ROT_DIR
	{
		NONE	,//回転しない
		LEFT	,
		RIGHT	,
	}

	/// <summary>
	/// In UpdateMenuActive, NONE, OUT and CLOSE fall into the open setup; in UpdateMenuNonActive,
	/// NONE, IN and OPEN fall into the close setup.
	/// </summary>
	public enum State
	{
		NONE	,
		IN		,
		OPEN	,
		OUT		,
		CLOSE	,
	}
	
	/// <summary>
	/// Rotation phases that run in UpdateMenuActive only while no touch is held.
	/// </summary>
	private enum SubState
	{
		CHECK		,
		ADJUST		,
		SCROLL		,
		DECIDE		,
		FORCE_SCROLL,
		NONE		,
	}
	
	private enum TouchState
	{
		NONE	,
		HOLD	,
		RELEASE	,
	}



	
	GameObject		m_Root;

	GameObject      m_MenuOn;
	Transform		m_MenuOnTrans;
	
	MenuSprite		m_MenuOffAnim;
	MenuSprite		m_MenuActiveIcon;
	
	Category        m_ActiveCategory;
	Category        m_DecideCategory;
	Category		m_TouchCategory;
	/// <summary>
	/// Filled by UpdateViewCategory with category indices counting down from the active one plus
	/// ACTIVE_CATE_OFFSET.
	/// </summary>
	private int[] m_ViewCategory = new int[VIEW_CATEGORY_MAX + VIEW_CATEGORY_OFFSET];
	
	TouchState      m_TouchState;
	State           m_State;
	SubState        m_SubState;
	
	/// <summary>
	/// -1 means no wait; otherwise the realtime stamp of a decision, and Update skips all menu
	/// logic until DECIDE_WAIT_SEC has passed.
	/// </summary>
	float 			m_DecideWait;
	
	bool m_Visible;
	bool m_Active;
	bool m_Enable;
	
	Texture m_Tex;
	Texture m_TexMask;
	Material m_Mat;
	
	/// <summary>
	/// Twelve planes, two per category; part i shows category i % 6, which SetCircle relies on when
	/// it picks part j for a slot.
	/// </summary>
	private List<MenuPlane> m_MenuParts;
	private MenuPlane m_MenuBase;
	
	Vector2 m_CircleCenterPos;
	Vector2 m_TouchFirst;
	Vector2 m_TouchLast;
	
	/// <summary>
	/// Ring rotation in degrees relative to m_ActiveCategory; SetCircle pulls it back by 35
	/// whenever it crosses to another category, so it stays near zero.
	/// </summary>
	float m_AngleOffset;
	/// <summary>
	/// Angle of the touch at press time, measured from the +x axis by acos, so always 0 to 180
	/// degrees.
	/// </summary>
	float m_AngleFirst;
	/// <summary>
	/// Angular speed in degrees per frame, used by inertial (SCROLL) and forced (FORCE_SCROLL)
	/// rotation.
	/// </summary>
	float m_AngleTrans;
	
	private readonly Vector2 ANGLEVEC_BASE = new Vector2( 1.0f, 0f );
	private const float ANGLEVEC_LENGTH	 = 1.0f;
	
	/// <summary>
	/// Ring buffer of the last five cumulative drag angles; m_AngleOldIdx is the next slot to
	/// write. ANGLE_OLD_NUM being a const lets it size the array before its declaration.
	/// </summary>
	private float[] m_AngleOld = new float[ANGLE_OLD_NUM];
	private const int ANGLE_OLD_NUM = 5;
	private int m_AngleOldIdx;
	
	/// <summary>
	/// Drag steps smaller than this count as no movement while a category is proposed, and inertia
	/// below it stops.
	/// </summary>
	private const int ANGLE_MIN = 3;
	
	/// <summary>
	/// Slide-in step per frame; starting at 55 and divided by 1.3 each frame, the steps add up to
	/// at most 55*1.3/0.3, about 238, which is more than the 215 from END_POS to 0, so IN does
	/// reach OPEN. A smaller start or a lower END_POS could leave it stuck.
	/// </summary>
	private float m_MoveTrans;
	
	private bool m_IsTouchPlate;

	private int m_MenuPartsMax = 0;
	
	protected static CircleMenu instance;
	
	private Category m_TutorialForceCategory = Category.NONE;
	private bool m_TutorialForceAutoLeft = false;
	private bool m_TutorialForceAutoRight = false;
	private bool m_TutorialForceStop = false;
	
	/// <summary>
	/// These sizes are squared distances, compared against sqrMagnitude: radii 80, 50, 300, 320,
	/// 150 and 250.
	/// </summary>
	private const int MENU_CLOSE_SIZE = 6400;
	private const int MENU_CANSEL_SIZE = 2500;
	private const int MENU_OPEN_SIZE = 90000;
	private const int MENU_OPEN_SIZE_B = 102400;
	private const int MENUICON_DECSIZE_MIN = 22500;
	private const int MENUICON_DECSIZE_MAX = 62500;
	
	private const float DECIDE_WAIT_SEC = 0.5f;
	
	//--------------------
	// カテゴリプレート
	//--------------------
	private const int CATEGORY_PLATE_WR	= 130;
	/// <summary>
	/// The plate is the rectangle x in (-130, 130), y in (-320, -210), bounds exclusive.
	/// </summary>
	private const int CATEGORY_PLATE_Y	= (-568 + 358);
	private const int CATEGORY_PLATE_H	= 110;
	
	private const float FORCE_SCROLL_SPEED = 5f;

	/// <summary>
	/// Finds the component on the object tagged "CircleMenu" on first use and caches it; stays null
	/// while no such object exists.
	/// </summary>
	static public CircleMenu Instance
	{
		get
		{
			if( instance == null )
			{
				GameObject go = GameObject.FindGameObjectWithTag( "CircleMenu" );
				if( go != null )
				{
					instance = go.GetComponent<CircleMenu>();
				}
			}
 	
			return instance;
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		m_DecideWait = -1f;
		
		m_TouchState = TouchState.NONE;
		
		m_Visible = true;
		m_Enable = true;
		m_Active = false;
		
		m_Root = gameObject;
		m_SubState = SubState.NONE;
		
		m_TouchCategory = Category.NONE;
		m_DecideCategory = Category.NONE;
		
		// With a masked texture a mask shader and mask texture are used; otherwise a shared
		// default material.
		m_Tex = Resources.Load("ssa/Menu/Common/cmn_menu_01") as Texture;
		
		if (TextureImportDatabase.IsMaskedTexture(m_Tex))
		{
			m_Mat = new Material(Shader.Find("SsMask/NonColorMixAlpha"));
			m_TexMask = Resources.Load(TextureImportDatabase.GetMaskFileName("ssa/Menu/Common/cmn_menu_01")) as Texture;
		}
		else
		{
			m_Mat = Resources.Load("material/DefaultMaterial") as Material;
		}

		m_MenuParts = new List<MenuPlane>();
		m_AngleTrans = 0;
		
		m_MoveTrans = 10;

		//---------------

		m_MenuOn = new GameObject ("_MenuOn");
		
		m_MenuOn.transform.parent = m_Root.transform;
		m_MenuOn.transform.localPosition = new Vector3 (0, 0, 0);
		m_MenuOnTrans = m_MenuOn.transform;

		// テクスチャのアタッチ
		m_Mat.SetTexture("_MainTex", m_Tex);
		m_Mat.SetTexture("_MaskTex", m_TexMask);
		
		// ベースののセットアップ
		m_MenuBase = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
		m_MenuBase.name = "Menu_Base";
		m_MenuBase.transform.parent = m_MenuOnTrans;
		m_MenuBase.transform.localPosition = new Vector3(0, 137f, 0);
		m_MenuBase.SetMaterial(m_Mat);
		m_MenuBase.SetSsce("ssa/Menu/Common/cmn_menu_01.ssce", "ring_menu_bace");

		// ボタンのセットアップ
		int MENU_PARTS_MAX = (int)Category.MAX * 2;	// ぐるぐるするように二つ並べとく
		// Two copies of each category let SetCircle fill eight slots around the ring with distinct
		// objects even when categories repeat.
		for (int i = 0; i < MENU_PARTS_MAX; i++)
		{
			MenuPlane menuObj = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			menuObj.name = "Menu_Parts" + ((i + 1) % (int)Category.MAX);
			menuObj.transform.parent = m_MenuOnTrans;
			menuObj.SetMaterial(m_Mat);
			menuObj.SetSsce("ssa/Menu/Common/cmn_menu_01.ssce", GetMenuIconPartsName((Category)(i % (int)Category.MAX)));
			m_MenuParts.Add(menuObj);
		}
		m_MenuPartsMax = m_MenuParts.Count;
		
		// アクティブメニューのアイコンのセットアップ
		m_MenuActiveIcon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_MenuActiveIcon.transform.parent = m_MenuOnTrans;
		m_MenuActiveIcon.transform.localPosition = new Vector3(-319f, 1136f, -20);
		// 初期フレームを表示しないように WAIT状態 への入力処理をスキップさせておく
		m_MenuActiveIcon.SetPlayAtStart(false);
		// デフォルトでは非表示にしておく
		m_MenuActiveIcon.gameObject.SetActive(false);

		
		// 閉じてる時のアニメのセットアップ
		m_MenuOffAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_MenuOffAnim.name = "_MenuOff";
		m_MenuOffAnim.transform.parent = m_MenuOnTrans;
		m_MenuOffAnim.transform.localPosition = new Vector3(-319f, 1355f, -30);
		m_MenuOffAnim.ChangeAnime("ssa/Menu/Common/assets/ring_menu_off_anime_1_ssa");
		m_MenuOffAnim.gameObject.SetActive(false);
		
		// タッチ判定
		TouchCollisionManager.Instance.CreateCollisionRect( gameObject, COLLISION_NAME, new Vector2( 0, 300 / 2 ), new Vector2( 600, 300 ) );
		
		m_Root.transform.position = new Vector3(0, -568f, -500);
		// Must match the root's position set just above: every touch angle and distance is
		// measured from this point.
		m_CircleCenterPos = new Vector2(0, -568);
		
		m_ActiveCategory = Category.HOME;
	}

	/// <summary>
	/// Starts closed with the ring slid down to END_POS and only the closed-button animation shown;
	/// SetVisible then calls ChangeActive with the unchanged flag, so no sound plays.
	/// </summary>
	void Start ()
	{
		SetActiveIconAnim (m_ActiveCategory);
		
		SetActiveCategory(m_ActiveCategory);
		m_Active = false;
		m_State = State.CLOSE;
		m_MenuOffAnim.gameObject.SetActive(true);
		
		m_MenuBase.SetRenderEnable(false);
		m_MenuOnTrans.transform.localPosition = new Vector3(0, END_POS, 0);
		
		SetEnable(m_Enable);
		SetVisible(m_Visible);
	}
	
	void OnDestroy()
	{
		if( TouchCollisionManager.Instance != null )
		{
			TouchCollisionManager.Instance.Remove( COLLISION_NAME );
		}
	}
	
	public void Update()
	{
		if( ! m_Visible )
		{
			return;
		}
		
		// A decision just played its animation; all input and state updates pause for half a
		// second.
		if( m_DecideWait != -1f )
		{
			if( Time.realtimeSinceStartup - m_DecideWait > DECIDE_WAIT_SEC )
			{
				m_DecideWait = -1f;
			}
			return;
		}
		
		if( m_Active )
		{
			UpdateMenuActive();
		}
		else
		{
			UpdateMenuNonActive();
		}
	}

	public void UpdateMenuActive()
	{
		switch (m_State)
		{
			case State.IN:
				// Moves up by a shrinking step and snaps to exactly 0 once above it, then switches
				// to OPEN.
				Vector2 pos = m_MenuOnTrans.localPosition;
				pos.y += m_MoveTrans;
				m_MenuOnTrans.localPosition = pos;
				m_MoveTrans /= 1.3f;
				
				if (pos.y > 0)
				{
					m_MenuOnTrans.localPosition = new Vector3(0, 0, 0);
					m_State = State.OPEN;
				}
				return;
			case State.OPEN:
				break;
			// Runs once on the first frame after activation: shows the icons, resets rotation to
			// the active category, hides the closed button and plays the opening frames 0 to 9.
			default:
				if (m_MenuActiveIcon != null)
				{
					m_MenuActiveIcon.gameObject.SetActive(m_Visible && m_Active);
				}
				for (int i = 0; i < m_MenuPartsMax; i++)
				{
					if(m_MenuParts[i] != null)
					{
						m_MenuParts[i].gameObject.SetActive(m_Visible && m_Active);
					}
				}
				
				// オープン直後の初期化
				m_State = State.IN;
				
				SetActiveCategory(m_ActiveCategory);
				
				m_MenuBase.SetRenderEnable(true);
				
				m_MenuOffAnim.SetAlphaFromBase(0f);
				m_MenuOffAnim.gameObject.SetActive(false);
				
				// オープン時のアニメを再生
				m_MenuActiveIcon.Play(0, 9, false);
				m_MoveTrans = 55f;
				return;
		}

		// Disabled menus still finish their slide-in but ignore every touch.
		if( ! m_Enable )
		{
			return;
		}

		// メニューの外をタッチしたら閉じる
		if( TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Began &&
		    ! IsPosTouchMenu( TouchScreen.Instance.GetTouchPos(0) ) &&
		    ! IsTutorialMode() )
		{
			ChangeActive(Active.NON_ACTIVE);
			return;
		}
		
		TouchScreen.TouchState col_state = TouchCollisionManager.Instance.GetCollisionState( COLLISION_NAME );
	
		switch (m_TouchState)
		{
			case TouchState.NONE:
				// 判定エリアクリック、またはカテゴリプレートのクリックで回転開始
				if( ( col_state == TouchScreen.TouchState.Began ) ||
				    (TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Began &&
				     IsPosCategoryPlate( TouchScreen.Instance.GetTouchPos(0) )))
				{
					// チュートリアル中はスクロールできなくする
					if( IsTutorialMode() &&
					    m_SubState != SubState.NONE )
					{
						return;
					}
				
					m_IsTouchPlate = IsPosCategoryPlate( TouchScreen.Instance.GetTouchPos(0) );
					Vector2 toCenter = TouchScreen.Instance.GetTouchPos(0) - m_CircleCenterPos;
				
					// サークルの中央をタッチしたら閉じる
					if( toCenter.sqrMagnitude < MENU_CLOSE_SIZE )
					{
						// インポッシブルモードでは閉じられない
						if( m_TutorialForceStop)
						{
							return;
						}
						
						ChangeActive(Active.NON_ACTIVE);
						return;
					}
				
					// Start of a drag: clears the angle history so inertia uses only this drag.
					m_TouchFirst = TouchScreen.Instance.GetTouchPos( 0 );
					m_TouchLast = m_TouchFirst;
					m_AngleTrans = 0;
					m_TouchCategory = Category.NONE;
					
					m_AngleOldIdx = 0;
					for( int i = 0; i < ANGLE_OLD_NUM; i++ )
					{
						m_AngleOld[i] = 0;
					}
					
					Vector2 toVec = m_TouchFirst - m_CircleCenterPos;
					float dot = Vector2.Dot (ANGLEVEC_BASE, toVec);
					// The close check above guarantees a distance of at least 80, so the division
					// never hits zero length.
					float rad = Mathf.Acos (dot / (ANGLEVEC_LENGTH * toVec.magnitude));
					m_AngleFirst = rad * Mathf.Rad2Deg;

					m_TouchState = TouchState.HOLD;

					Vector2 touchVec = m_TouchFirst - m_CircleCenterPos;
					// タッチしている部分に応じて、一応カテゴリの確定をしておく
					if( ( touchVec.sqrMagnitude < MENUICON_DECSIZE_MAX && touchVec.sqrMagnitude > MENUICON_DECSIZE_MIN ) ||
					    IsPosCategoryPlate( m_TouchFirst ) )
					{
						m_TouchCategory = AngleToCategory( m_AngleOffset + m_AngleFirst - 90 );
					}
				}
				else
				{
					switch (m_SubState)
					{
						case SubState.CHECK:
							// 回転が終わった直後に、所定の位置にずれていれば調査
							//ずれていないなら止める
							if (m_AngleOffset != 0)
							{
								m_ActiveCategory = AngleToCategory (m_AngleOffset);
								m_SubState = SubState.ADJUST;
							}
							else
							{
								m_SubState = SubState.NONE;
							}
							break;
						case SubState.ADJUST:
							// Moves 2 degrees per frame toward zero and clamps at exactly 0, e.g.
							// -5 goes -3, -1, then 0.
							if (m_AngleOffset < 0)
							{
								m_AngleOffset += 2;
								if (m_AngleOffset >= 0)
								{
									m_AngleOffset = 0;
									m_SubState = SubState.NONE;
								}
							}
							else
							{
								m_AngleOffset -= 2;
								if (m_AngleOffset <= 0)
								{
									m_AngleOffset = 0;
									m_SubState = SubState.NONE;
								}
							}
							SetCircle ();
							break;
						case SubState.SCROLL:
							// Inertia: the speed shrinks by 0.82 each frame and stops below 3
							// degrees, then CHECK snaps the ring.
							if( m_AngleTrans == 0 )
							{
								m_SubState = SubState.CHECK;
							}
							else if( Mathf.Abs( m_AngleTrans ) < ANGLE_MIN )
							{
								m_AngleTrans = 0;
								m_SubState = SubState.CHECK;
							}
							else
							{
								m_AngleOffset += m_AngleTrans;
								m_AngleTrans *= 0.82f;
								SetCircle ();
							}
							break;
						case SubState.DECIDE:
							// 止まったら決定した
							m_ActiveCategory = AngleToCategory(m_AngleOffset);
							// チュートリアル中は、内部に記憶した値から三なかったらタッチを無効に
							if( IsTutorialMode() &&
							    m_TutorialForceCategory != m_TouchCategory )
							{
								m_TouchCategory = Category.NONE;
								m_SubState = SubState.CHECK;
							}
							else
							{
								Debug.Log( "CircleMenu Decide touch = " + m_TouchCategory );
								Debug.Log( "                 active = " + m_ActiveCategory );
								if( m_ActiveCategory != m_TouchCategory )
								{
									// ステートが変わらなかったら回る
									int mine = (int)m_ActiveCategory;
									int dest = (int)m_TouchCategory;
									int challe1 = 0;
									int challe2 = 0;
									
									// challe1 and challe2 count steps from the target forward and
									// backward to the current category, picking the shorter way.
									// Example: active MISSION (1), target HOME (0): challe1 = 0,
									// challe2 = 4, so the speed is +5, and positive offsets move
									// toward lower categories. At a distance of 3 the counts tie
									// and the ring turns negative.
									for( int i = 1; i < (int)Category.MAX; i++ )
									{
										if( ( dest + i ) % (int)Category.MAX == mine )
										{
											break;
										}
										challe1 ++;
									}

									for( int i = 1; i < (int)Category.MAX; i++ )
									{
										if( ( dest - i + (int)Category.MAX ) % (int)Category.MAX == mine )
										{
											break;
										}
										challe2 ++;
									}
									
									if( challe1 < challe2 )
									{
										m_AngleTrans = FORCE_SCROLL_SPEED;
									}
									else
									{
										m_AngleTrans = - FORCE_SCROLL_SPEED;
									}
									
									// 強制挙動の指定があったら替える
									if( m_TutorialForceAutoLeft )
									{
										m_AngleTrans = FORCE_SCROLL_SPEED;
									}
									if( m_TutorialForceAutoRight )
									{
										m_AngleTrans = - FORCE_SCROLL_SPEED;
									}
									m_TutorialForceAutoRight = false;
									m_TutorialForceAutoLeft = false;
									
									
									
									m_SubState = SubState.FORCE_SCROLL;
								}
								else
								{
									// Only reached once the ring already shows the touched
									// category; the category is stored, the tutorial pin and
									// rotation block end, and the decide animation starts the
									// half-second pause.
									DecideMenu( m_TouchCategory );
									
									// チュートリアルモードの解除
									m_TutorialForceCategory = Category.NONE;
									m_TutorialForceStop = false;
									
									// 決定できていたら決定アニメを再生
									if( m_TouchCategory == m_ActiveCategory )
									{
										m_MenuActiveIcon.Play( 20, 39, false );
										m_DecideWait = Time.realtimeSinceStartup;
									}
									
									m_TouchCategory = Category.NONE;
									m_SubState = SubState.CHECK;
								}
							}
							break;
						case SubState.FORCE_SCROLL:
							// 止まらず決定するまで動かしっぱなし
							m_AngleOffset += m_AngleTrans * (Time.deltaTime / (1f / 60f));
							SetCircle();
							
							m_ActiveCategory = AngleToCategory(m_AngleOffset);
							if( m_TouchCategory == m_ActiveCategory )
							{
								// ここで必ず現在位置を補足させる（回り過ぎる場合のため）
								SetActiveCategory( m_TouchCategory );
								
								if( IsTutorialMode() )
								{
									m_SubState = SubState.NONE;
								}
								else
								{
									m_SubState = SubState.DECIDE;
								}
							}
							break;
					}
				}
				break;
			case TouchState.HOLD:
				// カテゴリプレートのクリックで回転中
				if( m_IsTouchPlate )
				{
					// プレート上ならドラッグ状態を維持
					if( TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Ended )
					{
						m_TouchState = TouchState.RELEASE;
					}
					else
					{
						m_TouchLast = TouchScreen.Instance.GetTouchPos(0);
						
						if( ! IsPosCategoryPlate( m_TouchLast ) )
						{
							// プレートから指が離れてしまったらその時点で離したとみなす
							m_TouchState = TouchState.RELEASE;
						}
					}
				}
				else
				{
					// 判定エリアクリックで回転中
					if( col_state == TouchScreen.TouchState.None )
					{
						m_TouchState = TouchState.RELEASE;
					}
					else if( col_state == TouchScreen.TouchState.Ended )
					{
						m_TouchState = TouchState.RELEASE;
					}
					else
					{
						// チュートリアル中はスクロールできなくする
						if( m_TutorialForceStop)
						{
							return;
						}
						
						m_TouchLast = TouchScreen.Instance.GetTouchPos( 0 );
						Vector2 vec_base = new Vector2( -1, 0 );
						Vector2 toVec = m_TouchLast - m_CircleCenterPos;
						
						// サークルの中央をタッチしたら閉じる
						if( toVec.sqrMagnitude < MENU_CANSEL_SIZE )
						{
							m_TouchState = TouchState.RELEASE;
						}
						else
						{
							// カテゴリを選択提案中であれば、元位置から離れすぎたらチェンジ
							
							float dot = Vector2.Dot (ANGLEVEC_BASE, toVec);
							float rad = Mathf.Acos (dot / (ANGLEVEC_LENGTH * toVec.magnitude));
							float angle = rad * Mathf.Rad2Deg;
							// Total turn since the press, truncated toward zero; it is positive
							// when the finger moves toward +x, which turns the ring the same way,
							// so icons follow the finger.
							float deg = (int)(m_AngleFirst - angle);
							
							// チュートリアル中、三十五度をでかく回転できないように
							if( IsTutorialMode() )
							{
								deg = Mathf.Min(deg, CIRCLE_ANGLE);
							}
							
							// A proposed category survives only jitter under 3 degrees within the
							// icon band; any real rotation or leaving the band cancels it.
							if( m_TouchCategory != Category.NONE )
							{
								if( deg > 0 && deg < ANGLE_MIN )
								{
									deg = 0;
								}
								if( deg < 0 && deg > -ANGLE_MIN )
								{
									deg = 0;
								}
								// 一定距離以上離れていたら、選択提案キャンセル
								if( deg != 0 ||
								    toVec.sqrMagnitude < MENUICON_DECSIZE_MIN ||
								    toVec.sqrMagnitude > MENUICON_DECSIZE_MAX )
								{
									m_TouchCategory = Category.NONE;
								}
							}
							
							// Positions use the offset from before this frame's change, so the
							// drawn ring trails the finger by one frame.
							SetCircle();
							
							// deg is cumulative, so only the change since the previous sample is
							// added: previous 10, now 14, offset +4. After a press the history is
							// zero, so the first frame adds all of deg.
							m_AngleOffset += deg - m_AngleOld[(m_AngleOldIdx-1+ANGLE_OLD_NUM) % ANGLE_OLD_NUM];
							
							m_AngleOld[m_AngleOldIdx] = deg;
							m_AngleOldIdx ++;
							if( m_AngleOldIdx >= ANGLE_OLD_NUM )
							{
								m_AngleOldIdx = 0;
							}
						}
					}
				}
				break;
			case TouchState.RELEASE:
				// A short downward swipe near the vertical center line (x within ±50, down more
				// than 100) closes the menu instead of rotating.
				if( m_TouchFirst.x > -50f && m_TouchFirst.x < 50f &&
				    m_TouchLast.x > -50f && m_TouchLast.x < 50f &&
				    m_TouchLast.y < m_TouchFirst.y && m_TouchLast.y - m_TouchFirst.y < -100 )
				{
					m_AngleFirst = 0;
					m_TouchState = TouchState.NONE;
					ChangeActive (Active.NON_ACTIVE);
					return;
				}

				// タッチによって回転中
				if( m_TouchCategory != Category.NONE )
				{
					// A plate press decides only if the finger is still on the plate; otherwise
					// the ring snaps back.
					if( m_IsTouchPlate )
					{
						// カテゴリプレートをタッチしていた
						if( IsPosCategoryPlate( m_TouchLast ) )
						{
							// プレート上で離せば決定処理へ
							m_SubState = SubState.DECIDE;
						}
						else
						{
							// 中に戻ってくれば回転もどす
							m_SubState = SubState.CHECK;
						}
					}
					else
					{
						// 判定エリアクリックのタッチだった
						m_SubState = SubState.DECIDE;
					}
				}
				else
				{
					m_AngleTrans = 0;
					
					float sumLength = 0;
					int sumNum = 0;
					
					// Averages up to three consecutive sample differences, stopping at a direction
					// change. Samples 0, 2, 4, 8, 14 give 6, 4 and 2, average 4, times 0.7 = 2.8;
					// SCROLL then finds it under 3 and goes straight to CHECK.
					for( int i = 0; i < 3; i ++ )
					{
						int idx = (m_AngleOldIdx - (1+i) + ANGLE_OLD_NUM) % ANGLE_OLD_NUM;
						int idx2 = (m_AngleOldIdx - (2+i) + ANGLE_OLD_NUM) % ANGLE_OLD_NUM;
						int idx3 = (m_AngleOldIdx - (3+i) + ANGLE_OLD_NUM) % ANGLE_OLD_NUM;
						float val = m_AngleOld[idx] - m_AngleOld[idx2];
						float val2 = m_AngleOld[idx2] - m_AngleOld[idx3];
						if( val > 0 && val2 < 0 )
						{
							break;
						}
						if( val < 0 && val2 > 0 )
						{
							break;
						}
						// 初期化してあるので紛れはないと思うことにする（毎回初期化のほうが計算資源食う）
						sumLength += val;
						sumNum ++;
					}
					if( 0 != sumNum )
					{
						m_AngleTrans = sumLength / (1.0f * sumNum);
						// タッチ速度を慣性に反映させる度合いを調整
						m_AngleTrans *= 0.7f;
					}
					
					Debug.Log("m_AngleTrans="+m_AngleTrans);
					
					// 回転がほぼ止まっていたら調整だけ
					if( m_AngleTrans == 0 )
					{
						m_SubState = SubState.CHECK;
					}
					else
					{
						m_SubState = SubState.SCROLL;
					}
				}
				m_AngleFirst = 0;
				m_TouchState = TouchState.NONE;
				SetCircle();
				break;
		}
	}

	public void UpdateMenuNonActive()
	{
		switch (m_State)
		{
			case State.OUT:
				// Waits for the iTween slide from the default branch to reach END_POS, then hides
				// the icons and shows the closed button.
				if( m_MenuOnTrans.localPosition.y <= END_POS )
				{
					if (m_MenuActiveIcon != null)
					{
						m_MenuActiveIcon.gameObject.SetActive(m_Visible && m_Active);
					}
					for (int i = 0; i < m_MenuPartsMax; i++)
					{
						if(m_MenuParts[i] != null)
						{
							m_MenuParts[i].gameObject.SetActive(m_Visible && m_Active);
						}
					}

					m_State = State.CLOSE;
					
					m_MenuOffAnim.gameObject.SetActive(true);
					
					m_MenuBase.SetRenderEnable(false);
					m_MenuOnTrans.localPosition = new Vector3(0, END_POS, 0);
				}
				break;
			case State.CLOSE:
				if( ! m_Enable )
				{
					return;
				}
			
				// 非アクティブで右上のボタンみたいなとこクリック
				if( TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Began )
				{
					Vector2 pos = m_MenuOnTrans.position;
					Vector2 tpos = TouchScreen.Instance.GetTouchPos( 0 ) - pos;
					
					// Opens on a tap within 300 units of the menu's world position.
					if( tpos.sqrMagnitude < MENU_OPEN_SIZE )
					{
						ChangeActive(Active.ACTIVE);
					}
				}
				break;
			default:
				// Runs once on the first frame after deactivation: fades in the closed button,
				// tweens the ring down in 0.15 s and plays the closing frames 30 to 39 unless the
				// icon is already past frame 30.
				m_MenuOffAnim.gameObject.SetActive(true);
				m_MenuOffAnim.SetAlphaFromBase(0f);
				m_MenuOffAnim.SetAlphaFadeIn(0.15f, 0.03f);
				
				iTween.MoveTo(m_MenuOnTrans.gameObject, iTween.Hash(
					"y", END_POS,
					"islocal", true,
					"easeType", "easeOutQuad",
					"time", 0.15f)
				);

				// 折りたたまれてるアニメの状態であれば、開始アニメを見せない様にする
if (m_MenuActiveIcon.GetFrame() < 30)
{
				m_MenuActiveIcon.Play(30, 39, false);
}
				m_State = State.OUT;
				
				m_MoveTrans = 55f;
				break;
		}
	}
	
	// チュートリアル関係処理
	
	/// <summary>
	/// カテゴリを指定してメニューの大部分を固定する
	/// </summary>
	/// <param name='state'>カテゴリ指定</param>
	public void SetTutorialMode( Category state )
	{
		// Any category other than NONE turns on tutorial mode; a decision in the DECIDE branch
		// turns it off.
		m_TutorialForceCategory = state;
	}
	
	
	/// <summary>
	/// チュートリアルモード中かどうか
	/// </summary>
	public bool IsTutorialMode()
	{
		return m_TutorialForceCategory != Category.NONE;
	}
	
	/// <summary>
	/// 決定したと言う事にしてページ内容を見せかける
	/// </summary>
	/// <param name='catg'>カテゴリ</param>
	/// <param name='dir'>回転方向の決め打ち</param>
	public void ForceSelectCategory( Category catg, ROT_DIR dir = ROT_DIR.NONE )
	{
		// Does nothing if the ring already shows the category, and refuses while a decision or
		// forced scroll runs. Otherwise it queues DECIDE with the target, which UpdateMenuActive
		// handles once the menu is active, enabled and no touch is held.
		if( AngleToCategory( m_AngleOffset ) == catg )
		{
			return ;
		}
	
		// タッチ行動中は拒否
		if( m_SubState == SubState.DECIDE ||
		    m_SubState == SubState.FORCE_SCROLL )
		{
			return;
		}
		m_TouchState = TouchState.NONE;
		m_TouchCategory = catg;
		m_SubState = SubState.DECIDE;
		m_TutorialForceAutoLeft = ( dir == ROT_DIR.LEFT );
		m_TutorialForceAutoRight = ( dir == ROT_DIR.RIGHT );
	}
	
	
	/// <summary>
	/// サークルを回転できないようにする
	/// </summary>
	/// <param name='stop'>true なら回転ダメ</param>
	public void ForceStop( bool stop )
	{
		m_TutorialForceStop = stop;
	}
	
	
	/// <summary>
	/// メニューの表示を切り替える
	/// </summary>
	public void SetVisible(bool flg)
	{
		m_Visible = flg;
		
		// m_MenuOn holds every part, so hiding it hides the whole ring; the closed button stays
		// hidden while the ring is sliding out.
		if (m_MenuOn != null)
		{
			m_MenuOn.gameObject.SetActive(m_Visible);
		}
		if (m_MenuOffAnim != null)
		{
			if (m_State == State.OUT)
			{
				m_MenuOffAnim.gameObject.SetActive(false);
			}
			else
			{
				m_MenuOffAnim.gameObject.SetActive(m_Visible && (! m_Active));
			}
		}
		
		ChangeActive(m_Active ? Active.ACTIVE : Active.NON_ACTIVE);
	}
	
	/// <summary>
	/// アクティブ指定
	/// </summary>
	public void ChangeActive(Active force = Active.NONE, bool NoSound = false)
	{
		bool old_active = m_Active;
	
		switch (force)
		{
			case Active.NONE:
				m_Active = !m_Active;
				break;
			case Active.ACTIVE:
				m_Active = true;
				break;
			case Active.NON_ACTIVE:
				m_Active = false;
				break;
		}
		
		if( ( ! NoSound ) &&
		    ( old_active != m_Active ) )
		{
			SoundPlayer.PlaySE(Sound.SE.SE005_SYS_RING_OPEN);
		}
	}
	
	/// <summary>
	/// Snaps to a category without any slide animation or sound.
	/// </summary>
	public void SetCategory( Category cate )
	{
		SetActiveCategory( cate );
		
		SetActiveIconAnim( cate );
	}
	
	/// <summary>
	/// Zeroes the offset so the ring sits exactly on the category.
	/// </summary>
	private void SetActiveCategory( Category cate )
	{
		// 見せかけの為の回転を終わらせる
		m_AngleOffset = 0;
		
		m_ActiveCategory = cate;
		
		UpdateViewCategory();
		
		SetCircle();
	}
	
	private void DecideMenu( Category cate )
	{
		// The first decision wins until GetDicideMenuState or ResetDicide clears it.
		if( m_DecideCategory == Category.NONE )
		{
			m_DecideCategory = cate;
			
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}
	}
	
	public bool IsDecide()
	{
		if( m_Active && m_Visible && m_Enable &&
		    ( m_DecideCategory != Category.NONE ) )
		{
			return true;
		}
		return false;
	}

	public MenuSceneMain.MenuState GetDicideMenuState()
	{
		// Reading the decision consumes it; GASHA also resets the gacha top scroll, and NONE maps
		// to Home.
		MenuSceneMain.MenuState retval = MenuSceneMain.MenuState.Home;
		
		switch( m_DecideCategory )
		{
			case Category.GASHA:
				MenuStateGachaTop.m_ScrollY = 0f;
				retval = MenuSceneMain.MenuState.GachaTop;
				break;
			case Category.HOME:
				retval = MenuSceneMain.MenuState.Home;
				break;
			case Category.MISSION:
				retval = MenuSceneMain.MenuState.Mission;
				break;
			case Category.OTHER:
				retval = MenuSceneMain.MenuState.Etc;
				break;
			case Category.UNIT:
				retval = MenuSceneMain.MenuState.Unit;
				break;
			case Category.SHOP:
				retval = MenuSceneMain.MenuState.ShopMenu;
				break;
			default:
				retval = MenuSceneMain.MenuState.Home;
				break;
		}
		
		m_DecideCategory = Category.NONE;
		
		return retval;
	}
	
	public void ResetDicide()
	{
		m_DecideCategory = Category.NONE;
	}
	
	/// <summary>
	/// Maps a ring offset in degrees to a category relative to m_ActiveCategory, so the result
	/// shifts whenever the active category changes. The sign is flipped, and 17 (about half of the
	/// 35-degree step) is pushed away from zero so that the integer division rounds to the nearest
	/// slot. Example: offset -20 gives deg 20, then 37, 37/35 = 1, so the result is active+1.
	/// Offset -10 gives 27/35 = 0, so the category stays the same.
	/// </summary>
	private Category AngleToCategory(float ang)
	{
		int deg = (int)ang * -1;
		
		if( deg < 0 )
		{
			deg -= 17;
		}
		if( deg > 0 )
		{
			deg += 17;
		}
		
		int aa = (int)m_ActiveCategory;
		aa = aa + (deg / CIRCLE_ANGLE);
		// Adding MAX once covers results down to -6: active HOME (0) with deg -52 gives -1, then
		// 5, OTHER.
		aa = (aa + (int)Category.MAX) % (int)Category.MAX;
		
		return (Category)aa;
	}
	
	private int CategoryToAngle(Category c)
	{
		int aa = (int)c;
		// HOME gives 0*35+20 = 20; MISSION gives 5*35+20 = 195.
		aa = ((int)Category.MAX - aa) % (int)Category.MAX;
		int nn = aa * CIRCLE_ANGLE;
		
		return nn + ANGLE_OFFSET;
	}

	private void SetCircle()
	{
		Vector3 	basePos = new Vector3 (0, 0, -10);
		
		Category	activeCategory = m_ActiveCategory;
		Category	newCategory = AngleToCategory(m_AngleOffset);
		
		// 見かけ上、カテゴリが変わっていたら新しい表示に差し替える
		if( m_ActiveCategory != newCategory )
		{
			SetActiveIconAnim( newCategory );
			m_MenuActiveIcon.Play(10, 19, false);	// ループしても、もうひと回りするので19で打ち切りにしておく
			SoundPlayer.PlaySE(Sound.SE.SE006_SYS_RING_SLIDE);
			
			m_ActiveCategory = newCategory;
			if( m_AngleOffset < 0 )
			{
				m_AngleOffset = m_AngleOffset + CIRCLE_ANGLE;
			}
			else
			{
				m_AngleOffset = m_AngleOffset - CIRCLE_ANGLE;
			}
			UpdateViewCategory();
		}
		
		for (int i = 0; i < m_MenuPartsMax; i++)
		{
			// Slot i shows part (active + i - 4) mod 12; with HOME active, slot 4 is part 0 (HOME)
			// at the top and slot 3 is part 11 (OTHER) to its left.
			int j = ((int)newCategory + i - ACTIVE_CATE_OFFSET + m_MenuPartsMax) % m_MenuPartsMax;
			if (VIEW_CATEGORY_MAX + VIEW_CATEGORY_OFFSET <= i)
			{
				m_MenuParts[j].SetRenderEnable(false);
			}
			else
			{
			
				Vector3 pos = new Vector3(0, 0, 0);
				float	angle = (i - ACTIVE_CATE_OFFSET) * CIRCLE_ANGLE;	// 最初の角度は上
				angle += 90;	//外側に出してるので、適当に90度ｽﾗしてからoffsetを加える
				angle += m_AngleOffset;
				float	rad = Mathf.Deg2Rad * angle;
				// Negating x mirrors the circle, so higher slots sit to the right and a growing
				// offset turns the icons clockwise.
				pos.x = (CIRCLE_R * Mathf.Cos (rad) + basePos.x) * -1;
				pos.y = (CIRCLE_R * Mathf.Sin (rad) + basePos.y);
				pos.z = basePos.z;
				
				m_MenuParts[j].transform.localPosition = pos;
				m_MenuParts[j].SetRenderEnable(true);
			}
		}
		
	}

	private void UpdateViewCategory()
	{
		for (int i = 0; i < VIEW_CATEGORY_MAX + VIEW_CATEGORY_OFFSET; i++)
		{
			// With HOME active this gives 4, 3, 2, 1, 0, 5, 4, 3.
			int c = (((int)m_ActiveCategory) + ACTIVE_CATE_OFFSET - i + (int)Category.MAX) % (int)Category.MAX;
			m_ViewCategory[i] = c;
		}
	}
	
	private void SetActiveIconAnim(Category cate)
	{
		string anime = "ssa/Menu/Common/assets/ring_menu_title_";
		switch (cate)
		{
			case Category.HOME:
				anime += "home";
				break;
			case Category.MISSION:
				anime += "mission";
				break;
			case Category.OTHER:
				anime += "other";
				break;
			case Category.UNIT:
				anime += "unit";
				break;
			case Category.GASHA:
				anime += "gasha";
				break;
			case Category.SHOP:
				anime += "shop";
				break;
		}
		anime += "_ssa";
		if(m_MenuActiveIcon != null)
		{
			m_MenuActiveIcon.ChangeAnime(anime, 1);
		}
	}
	
	private string GetMenuIconPartsName(Category cate)
	{
		string retvalbase = "1";
		
		switch (cate)
		{
			case Category.HOME:
				retvalbase = "1";
				break;
			case Category.MISSION:
				retvalbase = "2";
				break;
			case Category.UNIT:
				retvalbase = "3";
				break;
			case Category.GASHA:
				retvalbase = "4";
				break;
			case Category.OTHER:
				retvalbase = "6";
				break;
			case Category.SHOP:
				retvalbase = "7";
				break;
			// NONE and MAX fall back to the HOME icon name.
			default:
				break;
		}
		
		return "menu_icon_" + retvalbase + "a";
	}

	/// <summary>
	/// メニューが展開されているか調べる
	/// </summary>
	public bool IsActive()
	{
		return m_Active && m_Visible;
	}

	/// <summary>
	/// 指定された画面位置がメニューの上かどうか
	/// </summary>
	public bool IsPosTouchMenu( Vector2 pos )
	{
		// みえてなかったら非表示
		if( ! m_Visible ) return false;
		// 無効になってたら同様に無視
		if( ! m_Enable ) return false;
		
		Vector2 objPos = m_MenuOnTrans.position;
		Vector2 tvec = pos - objPos;
		
		// ますサークル自体を押下中のばあい
		if( m_TouchState != TouchState.NONE && tvec.sqrMagnitude < MENU_OPEN_SIZE_B )
		{
			return true;
		}
		if( tvec.sqrMagnitude < MENU_OPEN_SIZE )
		{
			return true;
		}
		// 展開中は、カテゴリプレートが有効
		if( m_Active && IsPosCategoryPlate( pos ) )
		{
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// 指定された画面位置がカテゴリプレートの上だったら true
	/// </summary>
	/// <returns><c>true</c> はりついていた！<c>false</c> 位置ちがう</returns>
	public bool IsPosCategoryPlate( Vector2 pos )
	{
		if( pos.x > (-CATEGORY_PLATE_WR) && pos.x < (CATEGORY_PLATE_WR) &&
		    pos.y < (CATEGORY_PLATE_Y) && pos.y > (CATEGORY_PLATE_Y - CATEGORY_PLATE_H) )
		{
			return true;
		}
		return false;
	}

	public void SetEnable( bool enable )
	{
		m_Enable = enable;
	}


	public bool IsEnable()
	{
		return m_Enable;
	}

	public bool IsMove()
	{
		// True only during the slide in or out.
		return ( m_State == State.IN ) || ( m_State == State.OUT );
	}


	public bool IsVisible()
	{
		return m_Visible;
	}
	
	public State GetState()
	{
		return m_State;
	}
	
	public Category GetActiveCategory()
	{
		return m_ActiveCategory;
	}
}
