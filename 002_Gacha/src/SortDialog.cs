/*
 * Builds and runs a modal picker for sort rules. Init creates a root that carries a
 * MenuMessageDialog and fills it with one SortButton for each rule listed for the given SORT_VIEW,
 * laid out in a three-column grid. It also creates a hidden, half-transparent black backing plate.
 * SetIn shows the plate and the dialog and clears the selection and OK flags; button taps then
 * write the chosen rule into m_SelectSort and m_NowSort, and the dialog's OK callback sets
 * m_PushedOK, so callers poll GetSelectSort and GetOK. SetOut hides the plate, ResetSortWindow
 * rebuilds the buttons for another view, and Destroy removes the buttons, their collisions and
 * both root objects, while the static tables and helpers give each view's rule list and default
 * without an instance.
 */
using UnityEngine;
using System.Collections.Generic;

internal class SortDialog
{
	//===============================================================
	// 内部クラス
	//===============================================================
	#region Internal_Class
	private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> BUTTON_LABEL_NAME = System.Array.AsReadOnly<string>(new string[]
																																  {
																																		  "error",
																																		  "sort_library",
																																		  "sort_get",
																																		  "sort_level",
																																		  "sort_rarity",
																																		  "sort_life",
																																		  "sort_atack",
																																		  "sort_speed",
																																		  "sort_type_combat",
																																		  "sort_type_shot",
																																		  "sort_type_cannon",
																																		  "sort_favorite",
																																		  "sort_technic",
																																		  "sort_slot_size",
																																		  "sort_exp",
																																		  "sort_price",
																																		  "sort_unit_life",
																																		  "sort_unit_attack",
																																		  "sort_unit_speed",
																																		  "sort_robo_type",
																																		  "sort_parts_type",
																																		  "sort_chip_type",
																																		  "sort_all_chip",
																																		  "sort_skill_chip",
																																		  "sort_weak_chip",
																																		  "sort_limit_break",
																																		  "sort_other_chip",
																																		  "sort_name",
																																		  "登録順",
																																		  "最終プレイ",
                                                                                                                                      });
	/// <summary>
	/// Replacement label keys for LIFE, ATACK and SPEED in the pilot views; only these three rules
	/// are keys, and GetSortText checks the rule before indexing, so no other rule reaches this
	/// lookup.
	/// </summary>
	private Dictionary<GameDefine.SORT_RULE, string> BUTTON_LABEL_PILOT = new Dictionary<GameDefine.SORT_RULE, string>
	{
		{ GameDefine.SORT_RULE.LIFE, "sort_life_ratio" },
		{ GameDefine.SORT_RULE.ATACK, "sort_attack_ratio" },
		{ GameDefine.SORT_RULE.SPEED, "sort_speed_ratio" },
	};
	/// <summary>
	/// Same three-rule override as BUTTON_LABEL_PILOT, used for the CHIP and CHIP_SELL views.
	/// </summary>
	private Dictionary<GameDefine.SORT_RULE, string> BUTTON_LABEL_CHIP = new Dictionary<GameDefine.SORT_RULE, string>
	{
		{ GameDefine.SORT_RULE.LIFE, "sort_life_chip" },
		{ GameDefine.SORT_RULE.ATACK, "sort_attack_chip" },
		{ GameDefine.SORT_RULE.SPEED, "sort_speed_chip" },
	};

	/// <summary>
	/// SetSelectableSortで指定する閲覧場所
	/// </summary>
	public enum SORT_VIEW
	{
		PILOT,
		TRAIL,
		TRAIL_CONBINE,
		TRAIL_PLAN,
		PARTS,
		CHIP,
		UNIT_PILOT,
		UNIT_TRAIL,
		TRAIL_SELL,
		PARTS_SELL,
		CHIP_SELL,
		PILOT_ZUKAN,
		TRAIL_ZUKAN,
		FRIEND,
		/// <summary>
		/// Neither GetSortRuleArray nor GetSortRuleDefault has a case for MAX, so the first returns
		/// null for it and the second returns LIBRARY.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// 操作ボタンリスト
	/// </summary>
	private class SortButton
	{
		//===============================================================
		// 内部型
		//==============================================================
		public delegate void SortSelectBeganProc(int idx);					//!< 選択した瞬間
		/// <summary>
		/// Called with the button's grid index and the touch state when a touch ends; the dialog
		/// uses that index to reach the button in its list.
		/// </summary>
		public delegate void SortSelectEndedProc(int idx, TouchScreen.TouchState state);	//!< 選択

		//===============================================================
		// 定数・変数(readonly)
		//===============================================================

		//!< 選択した瞬間の処理
		public SortSelectBeganProc	m_SortSelectBeganProc;
		//!< 選択時の処理
		public SortSelectEndedProc	m_SortSelectEndedProc;

		//===============================================================
		// 変数
		//===============================================================
		private int			m_Idx;			// 格納したインデックス
		/// <summary>
		/// Kept together with m_Idx so that Destroy can rebuild the same collision name that was
		/// passed to CreateCollision.
		/// </summary>
		private GameDefine.SORT_RULE	m_Rule;		// ソート方法
		public GameObject	m_ButtonObj;	// 格納したオブジェクト
		public MenuSprite	m_ButtonSprite;	// 格納したスプライト
		private MenuText	m_ButtonText;	// 格納したテキスト
		/// <summary>
		/// Records whether the button is drawn as selected, so SetBtnAnimActive plays the selecting
		/// frames only when the button changes from unselected.
		/// </summary>
		private bool		m_Active;		// ボタンが押されているかどうか

		//===============================================================
		// メソッド
		//===============================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="root">ルートオブジェクト</param>
		/// <param name="idx">ボタンのインデックス(配置用)</param>
		/// <param name="rule">ソート方法</param>
		/// <param name="name">表示するテキスト</param>
		/// <param name="active">初期時点で選択されているかどうか</param>
		/// <param name="ofs">配置のオフセット</param>
		public SortButton(GameObject root, int idx, GameDefine.SORT_RULE rule, string name, bool active, Vector3 ofs)
		{
			// 格納
			m_Idx		= idx;
			m_Rule	= rule;

			// ボタンオブジェクトを生成
			m_ButtonObj = MenuSceneBase.InstantiateMenuSsSprite();
			m_ButtonObj.transform.parent = root.transform;

			// スプライトにアニメーションを設定
			m_ButtonSprite = m_ButtonObj.GetComponent<MenuSprite>();
			// Autoplay is off so the branch below chooses the starting frames: a button that
			// starts selected stops on frame 15, and the others play frames 0 to 5 once.
			m_ButtonSprite.SetPlayAtStart(false);
			m_ButtonSprite.ChangeAnime("ssa/Dialog/assets/button_bace_ssa", 1);
			// The collision is registered as "Button" + index + "_" + rule name, for example
			// "Button4_LEVEL"; Destroy removes it by rebuilding the same string, so neither part
			// may change after construction.
			m_ButtonSprite.CreateCollision("Button" + m_Idx.ToString() + "_" + rule.ToString());

			// アニメーションの設定
			if(active)		m_ButtonSprite.Stop(15);
			else			m_ButtonSprite.Play(0, 5, false);

			// フラグ格納
			m_Active = active;

			// テキストのオブジェクトを生成
			m_ButtonText = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			// The text is parented under the button object so it moves and scales with the button,
			// and it sits 50 units in front of it on z.
			m_ButtonText.transform.parent = m_ButtonObj.transform;
			m_ButtonText.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
			m_ButtonText.ChangeFont("font/Custom/font_typeB");
			m_ButtonText.SetAnchor(TextAnchor.LowerCenter);
			// Longer labels get smaller glyphs: up to 3 characters gives size 10, 4 or 5
			// characters gives 9, and anything longer gives 7, so a 6-character label ends at 7.
			float chara_size = 7f;
			if( name.Length <= 3 ){
				chara_size = 10f;
			} else if( name.Length <= 5 ){
				chara_size = 9f;
			}
			m_ButtonText.SetCharacterSize(chara_size);
			m_ButtonText.SetShadow(false);
			m_ButtonText.SetText(name);
			// Places the buttons on a grid three wide, 175 apart across and 60 apart down,
			// starting at y 136: index 0 lands at (-175, 136), index 4 at (0, 76) and index 5 at
			// (175, 76); ofs shifts the whole grid, for example down 30 for the small dialog.
			m_ButtonObj.transform.localPosition = new Vector3((float)(((idx) % 3) - 1) * 175, (float)((idx) / 3) * -60 + 136, -20) + ofs;

			// アニメ処理
			m_ButtonSprite.m_TouchBeganProc = delegate(MenuSpriteBase sprite)
			{
				// Reports the press to the owner first, then moves the button one unit forward on
				// z and scales it up by 10% as press feedback.
				m_SortSelectBeganProc(m_Idx);
				Vector3 pos = m_ButtonObj.transform.localPosition;
				pos.z = -21;
				m_ButtonObj.transform.localPosition = pos;
				m_ButtonObj.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
			};
			m_ButtonSprite.m_TouchEndedProc = delegate(MenuSpriteBase sprite, TouchScreen.TouchState state)
			{
				// The decide sound plays only when a touch ends normally; the other end states
				// still reach the owner callback and restore the position and scale.
				if(state == TouchScreen.TouchState.Ended){
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				}
				m_SortSelectEndedProc(m_Idx, state);
				Vector3 pos = m_ButtonObj.transform.localPosition;
				// Undoes the press feedback: z goes back to -20 and scale back to 1.
				pos.z = -20;
				m_ButtonObj.transform.localPosition = pos;
				m_ButtonObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			};
		}

		/// <summary>
		/// ボタンのアニメ設定
		/// </summary>
		public void SetBtnAnimActive(bool active)
		{
			// Selecting plays frames 10 to 15 only when the button was not already selected, so
			// selecting the same button again does not restart it; deselecting always plays frames
			// 0 to 5.
			if(active){
				if(!m_Active){
					m_ButtonSprite.Play(10, 15, false);
				}
			}else{
				m_ButtonSprite.Play(0, 5, false);
			}

			m_Active = active;
		}

		/// <summary>
		/// ボタン削除
		/// </summary>
		public void Destroy()
		{
			// Setting the field to null makes a second Destroy skip the object removal, but the
			// collision removal below still runs each time.
			if(m_ButtonObj != null){
				GameObject.Destroy(m_ButtonObj);
				m_ButtonObj = null;
			}

			TouchCollisionManager.Instance.Remove("Button" + m_Idx.ToString() + "_" + m_Rule.ToString());
		}
	}

	#endregion
	
	const float	FADE_SEC = 0.14f;	//!< フェードにかかる時間

	//通常画面でのパイロットソートルール
	public static GameDefine.SORT_RULE PILOT_DEFAULT = GameDefine.SORT_RULE.LEVEL;
	/// <summary>
	/// Rules offered in the PILOT view. The array order is the button order, so the first rule
	/// takes the top-left cell and each row holds three; every DEFAULT value in this class also
	/// appears in its own view's array.
	/// </summary>
	public static GameDefine.SORT_RULE[] PILOT = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.TECHNIC,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
	};

	//合成画面でのパイロットソートルール
	public static GameDefine.SORT_RULE UNIT_PILOT_DEFAULT = GameDefine.SORT_RULE.LEVEL;
	/// <summary>
	/// Adds UNIT_LIFE, UNIT_ATTACK and UNIT_SPEED to the pilot set, giving 14 buttons; the last, at
	/// index 13, lands in the fifth row at y -104.
	/// </summary>
	public static GameDefine.SORT_RULE[] UNIT_PILOT = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.UNIT_LIFE,
		GameDefine.SORT_RULE.UNIT_ATTACK,
		GameDefine.SORT_RULE.UNIT_SPEED,
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.TECHNIC,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
	};

	//図鑑画面でのパイロットソートルール
	public static GameDefine.SORT_RULE PILOT_ZUKAN_DEFAULT = GameDefine.SORT_RULE.LIBRARY;
	public static GameDefine.SORT_RULE[] PILOT_ZUKAN = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.TECHNIC,
		GameDefine.SORT_RULE.LIBRARY,
		GameDefine.SORT_RULE.AIUEO,
	};

	//通常画面でのトライアルソートルール
	public static GameDefine.SORT_RULE TRAIL_DEFAULT = GameDefine.SORT_RULE.LEVEL;
	public static GameDefine.SORT_RULE[] TRAIL = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
		GameDefine.SORT_RULE.FAVORITE
	};

	//合成画面でのトライアルソートルール
	public static GameDefine.SORT_RULE UNIT_TRAIL_DEFAULT = GameDefine.SORT_RULE.LEVEL;
	public static GameDefine.SORT_RULE[] UNIT_TRAIL = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.UNIT_LIFE,
		GameDefine.SORT_RULE.UNIT_ATTACK,
		GameDefine.SORT_RULE.UNIT_SPEED,
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
		GameDefine.SORT_RULE.FAVORITE,
	};

	//強化合成画面でのトライアルソートルール
	public static GameDefine.SORT_RULE TRAIL_CONBINE_DEFAULT = GameDefine.SORT_RULE.GET_EXP;
	/// <summary>
	/// The only list that holds GET_EXP, which is also this view's default; GetSortRuleArray
	/// returns it for SORT_VIEW.TRAIL_CONBINE.
	/// </summary>
	public static GameDefine.SORT_RULE[] TRAIL_COMBINE = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
		GameDefine.SORT_RULE.FAVORITE,
		GameDefine.SORT_RULE.GET_EXP,
	};

	//売却画面でのトライアルソートルール
	public static GameDefine.SORT_RULE TRAIL_SELL_DEFAULT = GameDefine.SORT_RULE.PRICE;
	public static GameDefine.SORT_RULE[] TRAIL_SELL = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
		GameDefine.SORT_RULE.PRICE,
	};
	
	//図鑑画面でのトライアルソートルール
	public static GameDefine.SORT_RULE TRAIL_ZUKAN_DEFAULT = GameDefine.SORT_RULE.LIBRARY;
	public static GameDefine.SORT_RULE[] TRAIL_ZUKAN = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.LIBRARY,
		GameDefine.SORT_RULE.AIUEO,
	};

	//プランから入るベアソートルール
	public static GameDefine.SORT_RULE TRAIL_PLAN_DEFAULT = GameDefine.SORT_RULE.LIBRARY;
	public static GameDefine.SORT_RULE[] TRAIL_PLAN = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.LIBRARY,
	};

	//通常画面でのパーツソートルール
	public static GameDefine.SORT_RULE PARTS_DEFAULT = GameDefine.SORT_RULE.GET;
	public static GameDefine.SORT_RULE[] PARTS = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.ROBO_TYPE,
		GameDefine.SORT_RULE.PARTS_TYPE,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.GET,
	};
	
	//売却画面からのパーツソートルール
	public static GameDefine.SORT_RULE PARTS_SELL_DEFAULT = GameDefine.SORT_RULE.PRICE;
	public static GameDefine.SORT_RULE[] PARTS_SELL = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.ROBO_TYPE,
		GameDefine.SORT_RULE.PARTS_TYPE,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.TYPE_COMBAT,
		GameDefine.SORT_RULE.TYPE_CANNON,
		GameDefine.SORT_RULE.TYPE_SHOT,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.PRICE,
	};

	//通常画面でのチップソートルール
	public static GameDefine.SORT_RULE CHIP_DEFAULT = GameDefine.SORT_RULE.GET;
	public static GameDefine.SORT_RULE[] CHIP = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.ALL_UP,
		GameDefine.SORT_RULE.SKILL_UP,
		GameDefine.SORT_RULE.WEAK_GARD,
		GameDefine.SORT_RULE.LIMIT_BREAK,
		GameDefine.SORT_RULE.OTHER_CHIP,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.CHIP_TYPE,
		GameDefine.SORT_RULE.FAVORITE
	};
	
	//売却画面でのチップソートルール
	public static GameDefine.SORT_RULE CHIP_SELL_DEFAULT = GameDefine.SORT_RULE.PRICE;
	public static GameDefine.SORT_RULE[] CHIP_SELL = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LIFE,
		GameDefine.SORT_RULE.ATACK,
		GameDefine.SORT_RULE.SPEED,
		GameDefine.SORT_RULE.ALL_UP,
		GameDefine.SORT_RULE.SKILL_UP,
		GameDefine.SORT_RULE.WEAK_GARD,
		GameDefine.SORT_RULE.LIMIT_BREAK,
		GameDefine.SORT_RULE.OTHER_CHIP,
		GameDefine.SORT_RULE.RARITY,
		GameDefine.SORT_RULE.GET,
		GameDefine.SORT_RULE.CHIP_TYPE,
		GameDefine.SORT_RULE.PRICE
	};

	//フレンド画面でのソートルール
	public static GameDefine.SORT_RULE FRIEND_DEFAULT = GameDefine.SORT_RULE.LEVEL;
	/// <summary>
	/// The friend view has three rules, so its buttons fill a single row of the grid.
	/// </summary>
	public static GameDefine.SORT_RULE[] FRIEND = new GameDefine.SORT_RULE[]
	{
		GameDefine.SORT_RULE.LEVEL,
		GameDefine.SORT_RULE.FRIEND_ORDER,
		GameDefine.SORT_RULE.LAST_PLAY,
	};
	
	//===============================================================
	// 変数
	//===============================================================
	private GameObject							m_ObjRoot;		//!< ルートオブジェクト
	/// <summary>
	/// Owns the buttons; each button's position in this list equals the index it was built with,
	/// which its callbacks use to reach it.
	/// </summary>
	private List<SortButton>					m_SortButton;	//!< 選択肢ボタンリスト
	/// <summary>
	/// Rule picked by a completed tap, and NONE until then; SetIn and SetOut reset it.
	/// </summary>
	private GameDefine.SORT_RULE				m_SelectSort;	//!< ソート方法
	/// <summary>
	/// Rule drawn as selected; Init or ResetSortWindow sets it, and each completed tap moves it.
	/// </summary>
	private GameDefine.SORT_RULE				m_NowSort;		//!< ソート方法(今)
	private bool								m_PushedOK;		//!< OKが押されたかどうか
	private SORT_VIEW							m_NowView;		//!< 起動された場所
	private GameObject							m_BlackPlateObj;//!< 背景反転用
	private ColorPlate							m_BlackPlate;	//!< 背景反転用
	/// <summary>
	/// Selects the smaller dialog layout in SetIn and shifts the buttons down 30 in AddButton.
	/// </summary>
	private bool								m_IsSmall;		//!< 小さなダイアログかどうか

	//===============================================================
	// メソッド
	//===============================================================
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(SORT_VIEW win, GameDefine.SORT_RULE now, bool small=false)
	{
		// ルートオブジェクト生成
		m_ObjRoot = new GameObject("SortDialogObjRoot");
		// The root sits at z -550, in front of the backing plate at -500.
		m_ObjRoot.transform.localPosition = new Vector3(0, 0, -550);
		m_ObjRoot.AddComponent<MenuMessageDialog>();

		// 格納
		m_IsSmall = small;
		m_SortButton = new List<SortButton>();
		// These fields must be set before Clear and SetSelectableSort, because Clear uses the list
		// and AddButton reads m_NowSort and m_IsSmall as it builds each button.
		m_SelectSort = GameDefine.SORT_RULE.NONE;
		m_PushedOK = false;
		m_NowSort = now;
		m_NowView = win;

		// 初期化
		Clear();

		/// ボタンを追加
		SetSelectableSort(win);

		// 背景
		m_BlackPlateObj = new GameObject("BlackPlate");
		m_BlackPlate = ColorPlate.Create(m_BlackPlateObj, "ColorPlate");
		m_BlackPlate.SetPosition(new Vector3(0, 0, -500));
		m_BlackPlate.SetSize(649f,1146f);
		m_BlackPlate.SetColor(new Color(0, 0, 0, 0.5f));
		// Hidden here; SetIn shows it and SetOut hides it again.
		m_BlackPlate.SetVisible(false);
		
		int layer_number = LayerMask.NameToLayer("Top");
		// Applied after the buttons exist so the recursive layer change also covers them; the
		// plate is a separate object, so it gets the layer directly.
		MenuSceneBase.SetLayer(m_ObjRoot, layer_number, true);
		m_BlackPlate.gameObject.layer = layer_number;
	}

	/// <summary>
	/// 選択したRULE取得
	/// </summary>
	public GameDefine.SORT_RULE GetSelectSort()
	{
		// Returns NONE until a button tap completes after SetIn.
		return m_SelectSort;
	}

	/// <summary>
	/// 選択したRULEの名前から表示文字列を作成して取得
	/// </summary>
	public string GetSortText(GameDefine.SORT_RULE rule)
	{
		// The pilot and chip views relabel LIFE, ATACK and SPEED through their own key maps; every
		// other view and rule falls through to BUTTON_LABEL_NAME, so LEVEL in the PILOT view and
		// LIFE in the TRAIL view both use the general table.
		switch( m_NowView ){
			case SORT_VIEW.UNIT_PILOT:
			case SORT_VIEW.PILOT_ZUKAN:
			case SORT_VIEW.PILOT:
				if( rule == GameDefine.SORT_RULE.LIFE || rule == GameDefine.SORT_RULE.ATACK || rule == GameDefine.SORT_RULE.SPEED ){
					return StringTable.Instance.GetText(BUTTON_LABEL_PILOT[rule]);
				}
				break;
			case SORT_VIEW.CHIP:
			case SORT_VIEW.CHIP_SELL:
				if( rule == GameDefine.SORT_RULE.LIFE || rule == GameDefine.SORT_RULE.ATACK || rule == GameDefine.SORT_RULE.SPEED ){
					return StringTable.Instance.GetText(BUTTON_LABEL_CHIP[rule]);
				}
				break;
		}
		return StringTable.Instance.GetText(BUTTON_LABEL_NAME[(int)rule]);
    }

	/// <summary>
	/// OKボタンが押されたかどうか
	/// </summary>
	public bool GetOK()
	{
		return m_PushedOK;
	}

	/// <summary>
	/// 指定して初期化し直し
	/// </summary>
	public void ResetSortWindow(SORT_VIEW win, GameDefine.SORT_RULE rule)
	{
		// Restores the dialog root's scale to 1 before the rebuild.
		m_ObjRoot.GetComponent<MenuMessageDialog>().GetDialogRoot().transform.localScale = new Vector3(1,1,1);
		m_NowSort = rule;
		m_NowView = win;
		// Clear runs first so the new buttons are numbered from 0 again, which restarts their grid
		// cells and collision names; the layer is then set again because the new buttons are
		// created after the last SetLayer.
		Clear();
		SetSelectableSort(win);
		// 再配置して一番上へ
		MenuSceneBase.SetLayer(m_ObjRoot, LayerMask.NameToLayer("Top"), true);
	}

	/// <summary>
	/// アニメーション(表示)
	/// </summary>
	public void SetIn(bool gray_out)
	{
		// 背景反転
		m_BlackPlate.SetVisible(true);

		// 選択肢リセット
		m_SelectSort = GameDefine.SORT_RULE.NONE;
		// Both flags are reset so that polling after SetIn sees only choices made while this
		// showing is open.
		m_PushedOK = false;

		MenuMessageDialog dialog = m_ObjRoot.GetComponent<MenuMessageDialog>();
		if( !m_IsSmall) {
			// The callback sets m_PushedOK without checking isYes. The full layout uses
			// DispMideum2 with the OK button at y -180, and the small layout uses DispMideum with
			// it at -152.
			dialog.DispMideum2(StringTable.Instance.GetText("dialog_label_sort_001"), string.Empty, MenuMessageDialog.Type.Ok, (bool isYes) => { m_PushedOK = true; });
			dialog.SetBtnPosition(new Vector3(0, -180));
		}
		else {
			dialog.DispMideum(StringTable.Instance.GetText("dialog_label_sort_001"), string.Empty, MenuMessageDialog.Type.Ok, (bool isYes) => { m_PushedOK = true; });
			dialog.SetBtnPosition(new Vector3(0, -152));
		}
	}

	/// <summary>
	/// アニメーション(非表示)
	/// </summary>
	public void SetOut()
	{
		// 背景戻し
		m_BlackPlate.SetVisible(false);

		// 選択したら消えたいので
		m_SelectSort = GameDefine.SORT_RULE.NONE;
	}

	/// <summary>
	/// 選択したRULEを仮に設定する
	/// </summary>
	public void SetSelectSort(GameDefine.SORT_RULE set)
	{
		// Sets the pick without touching the buttons or m_NowSort.
		m_SelectSort = set;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Destroy()
	{
		// 削除
		Clear();
		// Clear runs first so each button also removes its named collision from
		// TouchCollisionManager before the root and plate objects are destroyed.
		GameObject.Destroy(m_ObjRoot);
		GameObject.Destroy(m_BlackPlateObj);
	}

	//===============================================================
	// メソッド
	//===============================================================
	/// <summary>
	/// アクティブにするボタンを指定
	/// </summary>
	public void SetSelectableSort(SORT_VIEW win)
	{
		// Builds one button for each rule in the view's array, in order, adding to any buttons
		// that already exist; Init and ResetSortWindow call Clear beforehand.
		GameDefine.SORT_RULE[] sortList = GetSortRuleArray(win);

		// 自分の場所のボタンを有効にする
		foreach(GameDefine.SORT_RULE rule in sortList){
			AddButton(rule);
		}
	}

	public static bool CheckEnableSort(SORT_VIEW view, GameDefine.SORT_RULE check)
	{
		// Returns true when the rule appears in the view's array; for example, PRICE is accepted
		// for CHIP_SELL but not for CHIP.
		GameDefine.SORT_RULE[] sortList = GetSortRuleArray(view);

		// 自分の場所のボタンを有効にする
		foreach(GameDefine.SORT_RULE rule in sortList)
		{
			if( rule == check )
				return true;
		}
		return false;
	}

	public static GameDefine.SORT_RULE[] GetSortRuleArray(SORT_VIEW view)
	{
		// Returns the shared static arrays themselves.
		switch(view){
			//通常画面でのパイロットソートルール
			case SORT_VIEW.PILOT:
				return PILOT;
			//通常画面でのトライアルソートルール
			case SORT_VIEW.TRAIL:
				return TRAIL;
			//強化合成画面でのトライアルソートルール
			case SORT_VIEW.TRAIL_CONBINE:
				return TRAIL_COMBINE;
			//プランから入るベアソートルール
			case SORT_VIEW.TRAIL_PLAN:
				return TRAIL_PLAN;
			//通常画面でのパーツソートルール
			case SORT_VIEW.PARTS:
				return PARTS;
			//通常画面でのチップソートルール
			case SORT_VIEW.CHIP:
				return CHIP;
			//合成画面でのパイロットソートルール
			case SORT_VIEW.UNIT_PILOT:
				return UNIT_PILOT;
			//合成画面でのトライアルソートルール
			case SORT_VIEW.UNIT_TRAIL:
				return UNIT_TRAIL;
			//売却画面でのトライアルソートルール
			case SORT_VIEW.TRAIL_SELL:
				return TRAIL_SELL;
			//売却画面でのパーツソートルール
			case SORT_VIEW.PARTS_SELL:
				return PARTS_SELL;
			//売却画面でのチップソートルール
			case SORT_VIEW.CHIP_SELL:
				return CHIP_SELL;
			//図鑑(パイロット)
			case SORT_VIEW.PILOT_ZUKAN:
				return PILOT_ZUKAN;
			case SORT_VIEW.TRAIL_ZUKAN:
				return TRAIL_ZUKAN;
			// フレンド画面
			case SORT_VIEW.FRIEND:
				return FRIEND;
		}
		return null;
	}


	public static GameDefine.SORT_RULE GetSortRuleDefault(SORT_VIEW view)
	{

		// MAX and any other view without a case falls back to LIBRARY.
		switch(view)
		{
			case SORT_VIEW.PILOT:
				return SortDialog.PILOT_DEFAULT;
			case SORT_VIEW.TRAIL:
				return SortDialog.TRAIL_DEFAULT;
			case SORT_VIEW.TRAIL_CONBINE:
				return SortDialog.TRAIL_CONBINE_DEFAULT;
			case SORT_VIEW.TRAIL_PLAN:
				return SortDialog.TRAIL_PLAN_DEFAULT;
			case SORT_VIEW.PARTS:
				return SortDialog.PARTS_DEFAULT;
			case SORT_VIEW.CHIP:
				return SortDialog.CHIP_DEFAULT;
			case SORT_VIEW.UNIT_PILOT:
				return SortDialog.UNIT_PILOT_DEFAULT;
			case SORT_VIEW.UNIT_TRAIL:
				return SortDialog.UNIT_TRAIL_DEFAULT;
			case SORT_VIEW.TRAIL_SELL:
				return SortDialog.TRAIL_SELL_DEFAULT;
			case SORT_VIEW.PARTS_SELL:
				return SortDialog.PARTS_SELL_DEFAULT;
			case SORT_VIEW.CHIP_SELL:
				return SortDialog.CHIP_SELL_DEFAULT;
			case SORT_VIEW.PILOT_ZUKAN:
				return SortDialog.PILOT_ZUKAN_DEFAULT;
			case SORT_VIEW.TRAIL_ZUKAN:
				return SortDialog.TRAIL_ZUKAN_DEFAULT;
			case SORT_VIEW.FRIEND:
				return FRIEND_DEFAULT;
		}
		return GameDefine.SORT_RULE.LIBRARY;
	}

	/// <summary>
	/// 操作ボタンを追加
	/// </summary>
	private void AddButton(GameDefine.SORT_RULE rule)
	{
		// 背景ボードのオブジェクトからボタンを生成
		GameObject roadRoot = m_ObjRoot.GetComponent<MenuMessageDialog>().GetDialogRoot();
		// The index is the list count before this button is added, so it matches the button's
		// position once it is appended; the button for m_NowSort starts in its selected frame.
		SortButton sortButton = new SortButton(roadRoot, m_SortButton.Count, rule, GetSortText(rule), (rule==m_NowSort), m_IsSmall?new Vector3(0,-30):Vector3.zero);	//「今」の物はアニメーションせず
		sortButton.m_SortSelectBeganProc = delegate(int idx)
		{
			// A press starts the selected animation at once.
			m_SortButton[idx].SetBtnAnimActive(true);
		};
		sortButton.m_SortSelectEndedProc = delegate(int idx, TouchScreen.TouchState state)
		{
			// A completed tap makes this rule both the pick and the current rule, then redraws
			// every button so only the tapped one shows as selected.
			if(state == TouchScreen.TouchState.Ended)
			{
				m_SelectSort = rule;
				m_NowSort = rule;
				for(int i=0; i<m_SortButton.Count;++i)
				{
					m_SortButton[i].SetBtnAnimActive( i==idx );
				}
			}else if( m_NowSort != rule )
			{
				// When the touch ends any other way, the press highlight is dropped, unless this
				// button holds the current rule and so stays selected.
				m_SortButton[idx].SetBtnAnimActive(false);
			}
		};

		// いろいろ格納
		m_SortButton.Add(sortButton);
	}

	/// <summary>
	/// クリアー
	/// </summary>
	public void Clear()
	{
		// まずは選択肢のボタンを削除
		if(m_SortButton != null && m_SortButton.Count > 0)
		{
			// Each button destroys its object and removes its collision.
			foreach(SortButton sort in m_SortButton)
			{
				sort.Destroy();
			}
		}
		// Emptying the list makes the next AddButton index start at 0.
		m_SortButton.Clear();
	}

}
