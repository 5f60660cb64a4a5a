/*
 * Runs the mission-select menu. It asks the server for the mission list and event banner data,
 * loads the banner textures, and builds a story list and an event list of chapters and missions.
 * It checks stamina, item stock and event hours before handing the chosen mission to BattleSetting
 * and asking for the next menu state. The outer Update steps through PHASE values: battle-end
 * report, lose tips, stock-full check, list fetch, loading, IN, CHANGE_LIST and WAIT. In WAIT it
 * calls the nested MissionList.Update each frame, which runs its own phase machine and returns
 * true at END; the outer state then reads its END_TYPE to pick the next state. MissionData holds
 * the chapter (Main) and mission (Sub) rows built by SetMissionData, and MainInfo and SubInfo
 * build the sprites for one row each. Rows are shown in reverse order, so display row i maps to
 * data entry count-1-i through GetMainSelectIndex and GetSubSelectIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using LitJson;

public class MenuStateMission : MenuStateBase
{
	public enum SELECT
	{
		NONE,
		YES,
		NO,
	}

	/// <summary>
	/// GetSelectStoryId maps both prologue kinds to Main.prologue and both epilogue kinds to
	/// Main.epilogue. EVENT_PROLOGUE is set when a chapter's prologue plays on the first tap in
	/// MAIN_WAIT. PUSH_PROLOGUE and PUSH_EPILOGUE are set by the story buttons under the mission
	/// list.
	/// </summary>
	public enum SELECT_STORY_TYPE
	{
		NONE,
		EVENT_PROLOGUE,
		EVENT_EPILOGUE,
		PUSH_PROLOGUE,
		PUSH_EPILOGUE,
	}

	/// <summary>
	/// CreateCommand turns a command string into this enum with Enum.Parse, so the string must
	/// match a member name exactly; any other text throws ArgumentException.
	/// </summary>
	public enum CMD_TYPE
	{
		SELECT_STORY,
		SELECT_MISSION,

		MAX
	}

	// ----------------------------------------------
	enum PHASE
	{
		/// <summary>
		/// Outer phases. IsTouchReady treats every phase whose value is at least WAIT as ready for
		/// touch, so WAIT and all members declared after it count as ready, and the order of
		/// declaration matters.
		/// </summary>
		CONNECT_BTL_END,
		LOSE_TIPS,
		HAVEMAX_CHECK,
		HAVEMAX_TRAIL,
		HAVEMAX_PARTS,
		HAVEMAX_CHIP,
		CONNECT_GET_HELPMES,
		LOAD_START,
		LOAD_WAIT,
		LOAD_ERROR,
		IN,
		OUT,
		WAIT,
		SELECT_LIST,
		SELECT_STORY,
		SELECT_SHOP,
		SELECT_COMBINE,
		SELECT_SELL,
		SELECT_ETC,
		SELECT_DEVELOP,
		SELECT_EQUIPCHIP,
		CHANGE_LIST,
		RAID_HELP_REQUEST,
		/// <summary>
		/// END is set once SetFinishState(true) has been called. Its value of 99 also keeps it
		/// above WAIT for IsTouchReady.
		/// </summary>
		END	= 99,
	}

	/// <summary>
	/// Steps of ChangeList: START slides the old list out, OUT waits and destroys it, TIME and
	/// TIME_WAIT fetch server time for the event list, IN builds the new list, and END waits for
	/// the slide-in. TIME_ERROR also blocks both list-switch buttons while its error dialog is
	/// open.
	/// </summary>
	enum SUB_PHASE
	{
		START,
		OUT,
		TIME,
		TIME_WAIT,
		TIME_ERROR,
		IN,
		END
	}

	/// <summary>
	/// STORY is the first member and so equals 0. InitSprite compares m_ListType with 0, and an
	/// unset field starts as STORY.
	/// </summary>
	public enum LIST_TYPE
	{
		STORY,
		EVENT
	}

	/// <summary>
	/// Default item count for the list slide helpers. UpdateMainList also uses it to size its
	/// visible window: LIST_NUM*30 = 180 and LIST_NUM*170 = 1020 units below the scroll offset.
	/// </summary>
	private const int LIST_NUM = 6;

	/// <summary>
	/// Collision names of the two list-switch buttons. ChangeTouchBeganProc compares the touched
	/// sprite's collision name against them to decide which button comes to the front.
	/// </summary>
	private const string STORY_COL = "StorySelect";
	private const string EVENT_COL = "EventSelect";

	//--------------------------------------------------------------------
	// member...
	// フェーズ
	private SUB_PHASE m_SubPhase;

	// ルート
	private GameObject m_Root;

	// リスト管理オブジェクト
	private MissionList m_MissionList;

	/// <summary>
	/// Story and event rows are kept apart. The event data is cleared and rebuilt each time
	/// ChangeList switches to the event list, while the story data is rebuilt only by InitData.
	/// </summary>
	private MissionData m_StoryMissionData;
	private MissionData m_EventMissionData;

	// 現在のリスト
	private LIST_TYPE m_ListType;

	// ミッション情報
	StoryMissionTable m_StoryTable;
	EventMissionTable m_EventTable;
	/// <summary>
	/// Filled from EventMissionTabData in the mission-list response. Each kept entry becomes an
	/// OTHERS chapter at the front of the event data in SetMissionData.
	/// </summary>
	List<EventOthers> m_EventOthersList = new List<EventOthers>();

	// 選択ロック
	GameObject m_SelectRoot;

	// 切り替えボタン
	MenuSprite m_StorySelect;
	MenuSprite m_EventSelect;
	MenuSprite m_EventOpenIcon;

	// ショートヘルプ
	ShortHelp m_ShortHelp;
	/// <summary>
	/// Keeps InitListIn to a single slide-in of the switch buttons and short help per state
	/// instance.
	/// </summary>
	bool m_SelectIn;

	// 戻るボタン
	bool m_RetButton;

	// ミッション終了時
	int m_MissionEnd_Id;		// ミッションID

	// 最大数確認用ダイアログ
	MissionTrailHaveMax m_TrailHaveMax;
	/// <summary>
	/// These dialogs belong to the outer stock-full check after returning from a battle.
	/// MissionList keeps its own instances for the pre-battle check.
	/// </summary>
	MissionPartsHaveMax m_PartsHaveMax;
	MissionChipHaveMax m_ChipHaveMax;

	/// <summary>
	/// The dimmed plate behind dialogs. CreateBlackBack replaces it, and CloseBlackBack only fades
	/// it out.
	/// </summary>
	ColorPlate m_Back;

	// 回復消費データ
	private T_consume m_RecoveryCostData;

	// 前準備用フラグ
	private bool m_GetEventFailed;			// イベント取得失敗
	/// <summary>
	/// Starts as the string-table text from Init and is replaced by the server's short message for
	/// "mission" when that message is not empty.
	/// </summary>
	private string m_ShortHelpStr;			// ショートヘルプ文字列

	// ローディング用
	int m_LoadedNum;
	/// <summary>
	/// LOAD_START resets both values. Each asset-bundle callback increments the counter, and a null
	/// result sets the error flag; LOAD_WAIT compares the counter with the number of keys in
	/// m_EventChapterBanner.
	/// </summary>
	bool m_IsResourceError;

	// Webビュー
	MenuWebViewWindow m_Webview;

	// 救援依頼ダイアログ
	RaidInfomation.NewHelpRequestDialog m_RaidHelpRequest;
	
	/// <summary>
	/// Banner textures keyed by banner image id. LOAD_START adds keys from the event table, and
	/// LOAD_WAIT adds EventOthers chapter banners. MainInfo uses a banner frame only when the
	/// chapter's image name is a key here.
	/// </summary>
	Dictionary<string, UnityEngine.Texture> m_EventChapterBanner = new Dictionary<string, Texture>();

	/// <summary>
	/// Two-level list of chapters (Main), each holding its missions (Sub). The accessors index the
	/// lists directly, so an index out of range throws ArgumentOutOfRangeException.
	/// </summary>
	class MissionData
	{
		/// <summary>
		/// CHAPTER rows come from a mission table. OTHERS rows come from EventOthers banners and
		/// carry no name, cost or times.
		/// </summary>
		public enum MAIN_TYPE
		{
			CHAPTER,
			OTHERS
		}

		public class Main
		{
			public MAIN_TYPE type;				// セクション・イベント、その他
			public int number;					// 章番号
			public string name;					// 章名称
			public bool new_flag;				// NEWフラグ
			public bool is_event;				// イベントか否か
			/// <summary>
			/// Completion percent from 0 to 100, computed in SetMissionData. MainInfo shows an icon
			/// or a percentage based on it, and InitSubList adds the epilogue button only at
			/// exactly 100.
			/// </summary>
			public int clear;					// 達成度
			public int prologue;				// プロローグ
			public int epilogue;				// エピローグ
			public long start_time;				// 開始時間
			public long end_time;				// 終了時間
			public MenuCommon.BannerObject banner_obj = null;

			/// <summary>
			/// Missions in data order. The list UI reverses them for display.
			/// </summary>
			public List<Sub> list = new List<Sub>();
		}

		public class Sub
		{
			public int number;							// ミッション番号
			public string name;							// ミッション名称
			public int cost;							// 消費体力
			public int clear_type;						// クリア条件
			public int stage;							// ステージID
			public int clear_item;						// クリアアイテムID
			public bool time_limit;						// タイムリミット
			public MissionTableBase.STATUS status;		// 状態
			public MenuCommon.BannerObject banner_obj;				// バナー情報
			public Sub()
			{
				banner_obj = null;
			}
		}

		/// <summary>
		/// Chapters in data order: OTHERS rows first, then table rows. Display row 0 is the last
		/// entry.
		/// </summary>
		public List<Main> list = new List<Main>();


		public int GetMainNum()
		{
			return list.Count;
		}

		/// <summary>
		/// Takes a data index, not a display row. MissionList converts display rows with
		/// GetMainSelectIndex before calling it.
		/// </summary>
		public Main GetMain( int index )
		{
			return list[index];
		}

		public int GetSubNum( int index )
		{
			return list[index].list.Count;
		}

		public Sub GetSub( int main_index, int sub_index )
		{
			return list[main_index].list[sub_index];
		}
	}

	/// <summary>
	/// A server-sent event tab: one chapter banner plus its item banners. Load, IsLoaded and
	/// IsError dereference chapterBanner, and Init only adds entries to m_EventOthersList when they
	/// have one.
	/// </summary>
	class EventOthers
	{
		public MenuCommon.BannerObject chapterBanner;
		public List<MenuCommon.BannerObject> itemList;

		public EventOthers()
		{
			chapterBanner = null;
			itemList = new List<MenuCommon.BannerObject>();
		}

		/// <summary>
		/// Starts loading the chapter banner and every item banner; LOAD_WAIT then polls IsLoaded.
		/// </summary>
		public void Load()
		{
			chapterBanner.Load ();
			for(int i=0;i<itemList.Count;i++)
			{
				itemList[i].Load ();
			}
		}

		/// <summary>
		/// True only when the chapter banner and every item report loaded. With no items, the
		/// chapter banner alone decides.
		/// </summary>
		public bool IsLoaded()
		{
			if(!chapterBanner.isLoaded)return false;
			for(int i=0;i<itemList.Count;i++)
			{
				if(!itemList[i].isLoaded)return false;
			}
			return true;
		}

		/// <summary>
		/// True as soon as any one banner reports an error. LOAD_WAIT then shows a retry dialog
		/// that restarts LOAD_START.
		/// </summary>
		public bool IsError()
		{
			if(chapterBanner.error)return true;
			for(int i=0;i<itemList.Count;i++)
			{
				if(itemList[i].error)return true;
			}
			return false;
		}
	}

	/**
		ミッションリスト
	 */
	class MissionList
	{
		// 定数..
		private const float MAIN_NODE_HEIGHT		= 130f;
		/// <summary>
		/// Row layout. Chapter row i sits at y = -(360 + 130*i) and mission row i at y = -(380 +
		/// 120*i); for example, the third chapter row (i = 2) is at -620.
		/// </summary>
		private const float MAIN_LIST_Y				= 360f;
		private const float SUB_NODE_HEIGHT			= 120f;
		private const float SUB_LIST_Y				= 380f;

		/// <summary>
		/// SelectOutMainList moves each row by 12% of its remaining distance per frame. The
		/// selected row snaps to the centre once that step in y falls below 2.
		/// </summary>
		private const float OUT_MOVE				= 0.12f;
		private const float OUT_MOVE_MIN			= 2f;

		// スクロール限界数
		private const int SCROLL_LIMIT_NUM = 5;

		/// <summary>
		/// Targets for rows sliding off above and below the selected chapter; SelectOutMainList
		/// shifts both by the current scroll offset.
		/// </summary>
		private readonly Vector3 MainListOutTop = new Vector3( 0f, 0f, 0f );
		private readonly Vector3 MainListOutBottom = new Vector3( 0f, -1200f, 0f );

		// 開始位置
		private readonly Vector3 MainListStartPos = new Vector3(0f,GameDefine.SCREEN_ORIGIN_POS.y-60f,GameDefine.SCREEN_ORIGIN_POS.z);
		/// <summary>
		/// List roots are parked at these positions and kept inactive until ListIn activates and
		/// slides them in.
		/// </summary>
		private readonly Vector3 SubListStartPos = new Vector3( -5f, 400f, 0f );		

		
		// 列挙..
		public enum END_TYPE
		{
			/// <summary>
			/// The outer WAIT phase maps each value to the next menu state. SALLY is the value Init
			/// sets, so a mission that passes BattleCheck ends with SALLY and leads to party setup.
			/// </summary>
			STORY,
			SHOP,
			COMBINE,
			SELL,
			ETC,
			DEVELOP,
			EQUIPCHIP,
			SALLY,
			HOME,
			GO_STATE,
		}

		/// <summary>
		/// MissionList's own phase machine, driven by Update. DIALOG_CLOSE is a holding phase that
		/// moves on to m_NextPhase after its frame and dialog wait.
		/// </summary>
		private enum PHASE
		{
			MAIN_START,
			MAIN_EMPTY,
			MAIN_WAIT,
			MAIN_OUT,
			SUB_START,
			SUB_WAIT,
			CONNECT_TIME,
			CONNECT_TIME_WAIT,
			SUB_OUT,
			SUB_OUT_RET,
			STORY_SELECT,
			LACK_LIMIT_ENERGY,
			ENERGY_JWEAL,
			ENERGY_ITEM,
			ENERGY_JEWEL_LACK_OPEN,
			ENERGY_JEWEL_LACK,
			ENERGY_CONFIRM_OPEN,
			ENERGY_CONFIRM,
			ENERGY_CONNECTRECOVERY,
			ENERGY_CONNECTRECOVERY_WAIT,
			ENERGY_MAXRECOVERY_OPEN,
			ENERGY_MAXRECOVERY,
			HAVEMAX_TRAIL,
			HAVEMAX_PARTS,
			HAVEMAX_CHIP,
			HELD_OVERTIME,
			ALREADY_RECOVERY_OPEN,
			ALREADY_RECOVERY,
			BATTLE_CHECK,
			DIALOG_CLOSE,
			CONNECT_GET_COST,
			CONNECT_GET_COST_WAIT,
			COST_DATETIME_ERROR,
			WEBVIEW,
			END
		}
		
		/// <summary>
		/// Steps of SelectOutMainList: INIT animates the rows, MAIN swaps the chapter list for the
		/// single selected row, and END reports completion.
		/// </summary>
		private enum SUB_PHASE
		{
			INIT,
			MAIN,
			END
		}
		

		//--------------------------------------------------------------------
		// member...
		// フェーズ
		private PHASE m_Phase;
		/// <summary>
		/// The phase to enter once DIALOG_CLOSE finishes waiting.
		/// </summary>
		private PHASE m_NextPhase;
		private SUB_PHASE m_SubPhase;

		// 親ステート
		private MenuStateMission m_Parent;

		// メニュースクロール
		private MenuScroll m_MenuScroll;
		/// <summary>
		/// Scroll offset of the chapter list. Init presets it to reopen a chapter in view, and
		/// UpdateMainList refreshes it from MenuScroll every frame.
		/// </summary>
		private float m_ScrollPosY;

		// ルート
		private GameObject	m_Root;
		/// <summary>
		/// Resource path loaded as the row texture and, when masked, as its mask.
		/// </summary>
		private string m_TexName;

		// 情報データ
		private MissionData m_MissionData;

		// 章リストルート
		private GameObject m_MainListRoot;
		private GameObject m_SelectListRoot;
		/// <summary>
		/// The single chapter row shown above the mission list. Its select flag, set on touch
		/// release, sends SUB_WAIT back to the chapter list.
		/// </summary>
		private MainInfo m_SelectMainInfo;

		// ミッションリストルート
		private GameObject m_SubListRoot;

		/// <summary>
		/// Holds the prologue and epilogue buttons. It slides in and out on its own, separate from
		/// the mission rows.
		/// </summary>
		private GameObject m_SubStoryRoot;
		private MenuSprite m_Prologue;
		private MenuSprite m_Epilogue;

		/// <summary>
		/// Tells the outer state which story to play when the list ends with END_TYPE.STORY.
		/// </summary>
		private SELECT_STORY_TYPE m_SelectStory;

		// 章情報
		List<MainInfo> m_MainInfoList = new List<MainInfo>();
		/// <summary>
		/// Display row of the chosen chapter (0 is the top row, which is the last data entry), or
		/// -1 when none is chosen.
		/// </summary>
		private int m_SelectMainIndex;

		// ミッション情報
		List<SubInfo> m_SubInfoList = new List<SubInfo>();
		/// <summary>
		/// Display row of the chosen mission, or -1 when none is chosen; InitSubList resets it.
		/// </summary>
		private int m_SelectSubIndex;

		/// <summary>
		/// Counts frames spent in DIALOG_CLOSE. It is reset only when that phase moves on.
		/// </summary>
		private int m_frame;

		// クローズ用
		MissionDialogBase m_CloseDialog;

		// 終了遷移
		private END_TYPE m_EndType;

		// 体力消費アイテムフラグ
		private bool m_ItemUse;
		/// <summary>
		/// m_ItemUse records whether stamina is being restored with an item or with jewels.
		/// m_UseCost holds 1 for the item path, or the jewel price read in CONNECT_GET_COST.
		/// </summary>
		private int m_UseCost;

		// 背景
		ColorPlate m_Back;

		// ダイアログ
		MissionLimitEnergy m_LimitEnergy;		// エネルギー超過
		MissionEnergyJweal m_EnergyJweal;		//エネルギー回復（ジュエル）
		MissionEnergyItem m_EnergyItem;			//エネルギー回復（アイテム）
		MissionEnergyConfirm m_EnergyConfirm;	//エネルギー回復確認
		MissionEnergyRecovery m_EnergyRecovery;	//エネルギー回復確認
		MissionUpcoming m_Upcoming;				//イベント準備中
		MissionJewelLack m_JewelLack;			//ジュエル不足
		MissionTrailHaveMax m_TrailHaveMax;		// 装備品が最大数
		MissionPartsHaveMax m_PartsHaveMax;		// パーツが最大数
		MissionChipHaveMax m_ChipHaveMax;		// パーツが最大数
		MissionHeldOverTime m_HeldOverTime;		//開催時間外
		MissionAlreadyRecovery m_AlreadyRecovery;	//既に回復している
		/// <summary>
		/// Set by the command path in SetSelectMainList and SetSelectSubList. The next Update then
		/// uses the stored index as the touched row even when MenuScroll reports no touch.
		/// </summary>
		bool m_IsSelect;

		/**
			初期化
		 */
		public void SetUpList( MenuStateMission parent, GameObject root, MissionData data, string tex )
		{
			// Must run before Init. The list keeps these references and never creates or destroys
			// the root or the data itself.
			m_Parent = parent;
			m_Root = root;
			m_MissionData = data;
			m_TexName = tex;
		}

		/**
			リスト初期化
		 */
		public void Init( int main_index = -1 )
		{
			// Resets selection state. m_EndType starts as SALLY, so any path that reaches END
			// without choosing another end type starts a sortie.
			m_ScrollPosY = 0;
			m_SelectSubIndex = -1;
			m_SelectStory = SELECT_STORY_TYPE.NONE;
			m_EndType = END_TYPE.SALLY;
			m_IsSelect = false;
			// -1 opens the chapter list. Any other value is treated as a data index whose mission
			// list opens directly through SUB_START.
			if( main_index == -1 )
			{
				m_SelectMainIndex = main_index;
				m_Phase = PHASE.MAIN_START;
			}
			else
			{
				// 近くにいた章インデックスから開く
				m_SelectMainIndex = m_MissionData.GetMainNum() - 1 - main_index;
				// スクロール位置を決める
				int main_end_index = Mathf.Max( m_MissionData.GetMainNum() - SCROLL_LIMIT_NUM, 0 );
				// Example with 8 chapters and main_index 2: the selected row is 8-1-2 = 5, the
				// last start row is max(8-5, 0) = 3, and since 5 > 3 the scroll is -(3*130) =
				// -390, so the bottom five rows stay in view.
				m_ScrollPosY = m_SelectMainIndex > main_end_index ? -( main_end_index * MAIN_NODE_HEIGHT ) : -( m_SelectMainIndex * MAIN_NODE_HEIGHT );
				m_Phase = PHASE.SUB_START;
			}
		}

		/**
			更新
		 */
		public bool Update()
		{
			// Runs one frame of the list and returns true once the phase is END. The caller then
			// reads GetEndType and the selection getters.
			bool end_flag;
			end_flag = false;

			// An Escape key press this frame acts as cancel on the stamina and jewel dialogs.
			bool step = Input.GetKeyDown( KeyCode.Escape );

			switch( m_Phase )
			{
				// InitMainList returns false when there are no chapters. The list then shows the
				// upcoming-event dialog instead, given the flag that records whether the server
				// time request failed.
				case PHASE.MAIN_START:
					if( InitMainList() )
					{
						// 選択ロックリストをイン
						m_Parent.InitListIn();
						// リストをイン
						ListIn( m_MainListRoot );

						m_Phase = PHASE.MAIN_WAIT;
					}
					else
					{
						// 選択ロックリストをイン
						m_Parent.InitListIn();

						// Destroys any dialog left from an earlier visit before creating a new
						// one, so only one instance exists.
						if( m_Upcoming != null )
						{
							m_Upcoming.Destroy();
							m_Upcoming = null;
						}
						m_Upcoming = MissionDialogBase.InstantiateDialogObject<MissionUpcoming>().GetComponent<MissionUpcoming>();
						m_Upcoming.Init( m_Root, m_Parent.m_GetEventFailed );
						m_Phase = PHASE.MAIN_EMPTY;
					}
				break;

				// With no chapters, the return button is the only way out. It closes the dialog
				// and ends with HOME once DIALOG_CLOSE has waited.
				case PHASE.MAIN_EMPTY:
					if( m_Parent.m_RetButton )
					{
						// ダイアログを閉じる
						m_Upcoming.Close();
						m_CloseDialog = m_Upcoming;

						// 円磐戻る
						m_EndType = END_TYPE.HOME;

						m_Phase = PHASE.DIALOG_CLOSE;
						m_NextPhase = PHASE.END;
					}
				break;

				// Touches are ignored while the parent is fading. UpdateMainList still runs so row
				// visibility follows the scroll.
				case PHASE.MAIN_WAIT:
					if( m_Parent.IsFade() )
					{
						break;
					}

					// 章リストの処理
					UpdateMainList();

					// 戻るボタンが押された
					if( m_Parent.m_RetButton )
					{
						m_EndType = END_TYPE.HOME;
						m_Phase = PHASE.END;
					}
					else
					{
						// スクロール更新
						if( m_IsSelect || m_MenuScroll.UpdateScroll( true ) )
						{
							int touch_index = m_MenuScroll.GetTouchItemIdx();
							// A selection made by command overrides the touch index from
							// MenuScroll, and the flag is consumed here.
							if( m_IsSelect && m_SelectMainIndex != -1 )
							{
								m_IsSelect = false;
								touch_index = m_SelectMainIndex;
							}

							// 章ノードが触れられた
							if( touch_index != -1 )
							{
								m_SelectMainIndex = touch_index;

								// The chapter's number is its story id. It is logged with a code
								// that differs between the story and event lists.
								MissionData.Main info = m_MissionData.GetMain(GetMainSelectIndex());

								int story_id = info.number;

								if(m_Parent.m_ListType == MenuStateMission.LIST_TYPE.STORY)
								{
									LogManager.AddLog(LogFormat.ResultsPointId("51" , story_id.ToString()));
								}
								else
								{
									LogManager.AddLog(LogFormat.ResultsPointId("52" , story_id.ToString()));
								}

								// チュートリアル中はプロローグは再生させない
								if(MenuTutorialManager.IsTutorialNow())
								{
									// しかし、初現場でプロローグ再生完了まで遷移させないと目が死んでるので
									// 初現場時はここでそのIDのプロローグ再生完了をセットする
									MissionTableBase.STORY_STATE state = MissionTableBase.GetStoryState(story_id);
									// During the tutorial the prologue is marked finished without
									// being played, so later checks see it as already watched.
									if(state == MissionTableBase.STORY_STATE.NONE_PROLOGUE)
									{
										MissionTableBase.SetStoryState(story_id , MissionTableBase.STORY_STATE.FINISH_PROLOGUE);
									}
								}
								else
								{
									// ここでプロローグ再生するかのチェック
									MissionTableBase.STORY_STATE state = MissionTableBase.GetStoryState(story_id);
									// A chapter whose prologue has not been played and whose
									// prologue id is above 0 ends the list with EVENT_PROLOGUE.
									// The state is marked finished first, so the prologue plays
									// automatically only once.
									int prologue_id = m_MissionData.GetMain( GetMainSelectIndex() ).prologue;
									if(state == MissionTableBase.STORY_STATE.NONE_PROLOGUE && 0 < prologue_id)
									{
										// プロローグ再生
										MissionTableBase.SetStoryState(story_id , MissionTableBase.STORY_STATE.FINISH_PROLOGUE);
										m_SelectSubIndex = 0;
										m_SelectStory = SELECT_STORY_TYPE.EVENT_PROLOGUE;
										m_MenuScroll.SetScrollEnable( false );//下部リストスクロール禁止
										m_Phase = PHASE.END;
										m_EndType = END_TYPE.STORY;
										break;
									}
								}

								// Banner chapters with a jump target are handled by
								// SelectBannerObj and do not open their missions. A banner without
								// a target, or one the switch cannot act on, falls through to the
								// normal chapter opening.
								if(info.banner_obj != null && SelectBannerObj(info.banner_obj))
								{
									break;
								}

								Debug.Log("SelectMain index ="+m_SelectMainIndex);
								m_MenuScroll.SetScrollEnable( false );	//上部リストスクロール禁止
								m_Phase = PHASE.MAIN_OUT;
							}
						}
					}
				break;

				// Waits for SelectOutMainList to finish moving the rows. It then builds the
				// mission list under m_Root and slides in the mission rows and the two story
				// buttons.
				case PHASE.MAIN_OUT:
					if( SelectOutMainList( m_SelectMainIndex ) )
					{
						// 選択ロック解除
						m_MenuScroll.SetScrollEnable( true );
						m_Parent.SetRetButtonEnable( true );

						// ミッションリスト
						m_SubPhase = SUB_PHASE.INIT;
						InitSubList( m_Root );

						// リストをイン
						ListIn( m_SubListRoot );
						// リストをイン
						ListIn( m_SubStoryRoot, 2 );

						m_Phase = PHASE.SUB_WAIT;
					}
				break;

				// Entered from Init when reopening a known chapter. The chapter-list animation is
				// skipped, and the mission list is built under the select row's root.
				case PHASE.SUB_START:
					// ミッションリスト
					m_SubPhase = SUB_PHASE.INIT;

					if(m_MenuScroll != null)
					{
						m_MenuScroll.SetScrollEnable( true );
					}
					m_Parent.SetRetButtonEnable( true );

					InitSelectList();

					// ミッションリスト
					InitSubList( m_SelectListRoot );
					// InitSubList leaves its root inactive, and the ListIn call below activates
					// only the select root, so the mission root is switched on here.
					m_SubListRoot.SetActive( true );

					// 選択ロックリストをイン
					m_Parent.InitListIn();

					// リストをイン
					ListIn( m_SelectListRoot );
					// リストをイン
					ListIn( m_SubStoryRoot, 2 );

					m_Phase = PHASE.SUB_WAIT;
				break;

				// Each SubInfo refreshes its cost colour and shortage mark against current stamina
				// every frame.
				case PHASE.SUB_WAIT:
					
					for( int i = 0; i < m_SubInfoList.Count; i++ )
					{
						m_SubInfoList[i].Update();
					}

					// 戻るボタンが押された
					if( m_SelectMainInfo.select || m_Parent.m_RetButton )
					{
						// Tapping the selected chapter row or pressing return clears the chapter
						// choice and slides everything out; SUB_OUT_RET then rebuilds the chapter
						// list.
						SoundPlayer.PlaySE( Sound.SE.SE003_SYS_CANCEL );

						m_SelectMainIndex = -1;
						m_MenuScroll.SetScrollEnable( false );
						ListOut();
						m_Parent.SetRetButtonEnable( true );
						m_Phase = PHASE.SUB_OUT_RET;
					}
					else
					{
						// スクロール更新
						if( m_IsSelect || m_MenuScroll.UpdateScroll( true ) )
						{
							int touch_index = m_MenuScroll.GetTouchItemIdx();
							if( m_IsSelect && m_SelectSubIndex != -1 )
							{
								m_IsSelect = false;
								touch_index = m_SelectSubIndex;
							}

							// ミッションノードが触れられた
							if( touch_index != -1 )
							{
								m_SelectSubIndex = touch_index;

								// On the event list, banner missions jump instead of starting a
								// battle, and other missions fetch server time before BattleCheck.
								// Story missions go straight to BattleCheck.
								if(m_Parent.m_ListType == MenuStateMission.LIST_TYPE.EVENT)
								{
									if(m_SubInfoList[m_SelectSubIndex].banner != null)
									{
										SelectBannerObj(m_SubInfoList[m_SelectSubIndex].banner);
									}
									else
									{
										// ここでサブリストのタッチ不可
										SetSubTouchOff( true );

										// 時間取得
										m_Phase = PHASE.CONNECT_TIME;	
									}
								}
								else
								{
									BattleCheck();
								}
							}
						}
					}
					
				break;

				// Waits for the web view opened by SelectBannerObj. It then returns to the mission
				// list if one exists, otherwise to the chapter list.
				case PHASE.WEBVIEW:
					if(m_Parent.m_Webview.IsClose())
					{
						SetSubTouchOff( false );
						if( m_SubListRoot != null )
						{
							m_Phase = PHASE.SUB_WAIT;
						}
						else
						{
							m_Phase = PHASE.MAIN_WAIT;
						}
					}
				break;

				// 時間取得
				case PHASE.CONNECT_TIME:	
					// The phase moves to the waiting state before the request, so it is sent only
					// once. The callback runs BattleCheck whether or not the request succeeded.
					m_Phase = PHASE.CONNECT_TIME_WAIT;
					m_Parent.m_ParentScene.SetActiveConnecting(true);
					new ConnectGetTime( m_Parent.m_ParentScene, ( ConnectBase connect, ResponseData response ) => 
					{
						m_Parent.m_ParentScene.SetActiveConnecting( false );

						BattleCheck();

					} );
				break;

				//--------------------
				// エネルギー回復
				//--------------------
				case PHASE.LACK_LIMIT_ENERGY:
					// The mission costs more than the maximum stamina. The dialog only informs,
					// and any choice returns to the mission list.
					if( m_LimitEnergy.select != MissionDialogBase.SELECT.NONE )
					{
						// ダイアログを閉じる
						m_LimitEnergy.Close();
						m_CloseDialog = m_LimitEnergy;

						// 背景クローズ
						CloseBlackBack();
						SetSubTouchOff( false );

						m_Phase = PHASE.DIALOG_CLOSE;
						m_NextPhase = PHASE.SUB_WAIT;
					}
				break;

				// Item recovery dialog. DECIDE goes to the spend confirmation and CANCEL restores
				// touch and returns to the mission list, each after DIALOG_CLOSE.
				case PHASE.ENERGY_ITEM:
					//体力消費アイテムダイアログ
					//時間更新
					m_EnergyItem.TimeUpdate();
					// Escape is mapped to CANCEL before the selection is read, so the same frame
					// closes the dialog.
					if(step)
					{
						m_EnergyItem.select = MissionDialogBase.SELECT.CANCEL;
					}
					
					//ダイアログ終了
					if(m_EnergyItem.select != MissionDialogBase.SELECT.NONE)
					{
						// ダイアログを閉じる
						m_EnergyItem.Close();
						m_CloseDialog = m_EnergyItem;

						//アイテム使用
						if(m_EnergyItem.select == MissionDialogBase.SELECT.DECIDE)
						{
							//電池の消費確認
							m_Phase = PHASE.DIALOG_CLOSE;
							m_NextPhase = PHASE.ENERGY_CONFIRM_OPEN;
						}
						else if(m_EnergyItem.select == MissionDialogBase.SELECT.CANCEL)
						{
							// 背景クローズ
							CloseBlackBack();
							SetSubTouchOff( false );
							m_Phase = PHASE.DIALOG_CLOSE;
							m_NextPhase = PHASE.SUB_WAIT;
						}
					}
				break;

				// Jewel recovery dialog. On DECIDE, a jewel count below m_UseCost opens the
				// shortage dialog; otherwise the spend confirmation opens.
				case PHASE.ENERGY_JWEAL:
					//ジュエル回復ダイアログ
					//時間更新
					m_EnergyJweal.TimeUpdate();
					if(step)
					{
						m_EnergyJweal.select = MissionDialogBase.SELECT.CANCEL;
					}
					
					//ダイアログ終了
					if(m_EnergyJweal.select != MissionDialogBase.SELECT.NONE)
					{
						// ダイアログを閉じる
						m_EnergyJweal.Close();
						m_CloseDialog = m_EnergyJweal;

						//回復を使用
						if(m_EnergyJweal.select == MissionDialogBase.SELECT.DECIDE)
						{
							//持っているジュエルが回復よりも少ない
							if(m_UseCost > UserStatusManager.GetJewal())
							{
								//不足画面
								m_Phase = PHASE.DIALOG_CLOSE;
								m_NextPhase = PHASE.ENERGY_JEWEL_LACK_OPEN;
							}
							else
							{
								//回復額の消費確認画面
								m_Phase = PHASE.DIALOG_CLOSE;
								m_NextPhase = PHASE.ENERGY_CONFIRM_OPEN;
							}
						}
						else if(m_EnergyJweal.select == MissionDialogBase.SELECT.CANCEL)
						{
							// 背景クローズ
							CloseBlackBack();
							SetSubTouchOff( false );
							m_Phase = PHASE.DIALOG_CLOSE;
							m_NextPhase = PHASE.SUB_WAIT;
						}
					}
					
				break;

				// Each *_OPEN phase destroys any earlier instance of its dialog, creates a new
				// one, and moves to the phase that polls it.
				case PHASE.ENERGY_JEWEL_LACK_OPEN:
					if( m_JewelLack != null )
					{
						m_JewelLack.Destroy();
						m_JewelLack = null;
					}
					m_JewelLack = MissionDialogBase.InstantiateDialogObject<MissionJewelLack>().GetComponent<MissionJewelLack>();
					m_JewelLack.Init( m_Root );
					
					m_Phase = PHASE.ENERGY_JEWEL_LACK;
					
				break;

				// Jewel shortage dialog. DECIDE ends the list with SHOP to buy jewels; CANCEL
				// returns to the mission list.
				case PHASE.ENERGY_JEWEL_LACK:
					if(step)
					{
						m_JewelLack.select = MissionDialogBase.SELECT.CANCEL;
					}

					if(m_JewelLack.select != MissionDialogBase.SELECT.NONE)
					{
						// ダイアログを閉じる
						m_JewelLack.Close();
						m_CloseDialog = m_JewelLack;

						// 背景クローズ
						CloseBlackBack();
						
						if(m_JewelLack.select == MissionDialogBase.SELECT.DECIDE)
						{
							//ジュエル購入ステートに移行
							m_Phase = PHASE.DIALOG_CLOSE;
							m_NextPhase = PHASE.END;
							m_EndType = END_TYPE.SHOP;
						}
						else if(m_JewelLack.select == MissionDialogBase.SELECT.CANCEL) 
						{
							SetSubTouchOff( false );
							m_Phase = PHASE.DIALOG_CLOSE;
							m_NextPhase = PHASE.SUB_WAIT;
						}
					}
				break;

				// m_EnergyConfirm is rebuilt here each time, so its select value starts fresh for
				// ENERGY_CONFIRM.
				case PHASE.ENERGY_CONFIRM_OPEN:
					if(m_EnergyConfirm != null)
					{
						m_EnergyConfirm.Destroy();
						m_EnergyConfirm = null;
					}
					m_EnergyConfirm = MissionDialogBase.InstantiateDialogObject<MissionEnergyConfirm>().GetComponent<MissionEnergyConfirm>();
					m_EnergyConfirm.Init( m_Root );
			
					m_Phase = PHASE.ENERGY_CONFIRM;
			
				break;

				// Final confirmation before recovery. CANCEL fades the back plate and restores
				// touch.
				case PHASE.ENERGY_CONFIRM:
				//体力消費確認ダイアログ
					if(step)
					{
						m_EnergyConfirm.select = MissionDialogBase.SELECT.CANCEL;
					}
				
					//ダイアログ終了
					if(m_EnergyConfirm.select != MissionDialogBase.SELECT.NONE)
					{
						// ダイアログを閉じる
						m_EnergyConfirm.Close();
						m_CloseDialog = m_EnergyConfirm;
						
						//回復を使用
						if(m_EnergyConfirm.select == MissionDialogBase.SELECT.DECIDE)
						{
							//DIALOG_CLOSEじゃないとSEが鳴りだせない
							m_Phase = PHASE.DIALOG_CLOSE;

							//PLAYER_STATUSより時間が取得しなおせるので値取得しなおす時間を終わらせている。
							//よってここでAPIのタイムリミット使用できない
							long remain = UserStatusManager.GetUserStaminaRemainTime();
							// A remaining recovery time of 0 means stamina is already full, so the
							// already-recovered dialog is shown and nothing is sent.
							if(remain == 0)
							{
								//既に体力が回復している
								m_NextPhase = PHASE.ALREADY_RECOVERY_OPEN;
							}
							else if(m_ItemUse)
							{
								m_NextPhase = PHASE.ENERGY_CONNECTRECOVERY;
							}
							else
							{
								// For jewel recovery, the fetched cost data must still be valid at
								// the current local time. If it is not, the recovery request is
								// not sent.
								if(ConsumeData.CheckEnable(m_Parent.m_RecoveryCostData , UtilityFunc.ConvertUnixTimeToDateTime(GameTimer.GetNowTimeLocal())))
								{
									m_NextPhase = PHASE.ENERGY_CONNECTRECOVERY;
								}
								else
								{
									// 消費対象が残り時間が足りなくなってしまった
									m_Phase = PHASE.COST_DATETIME_ERROR;
									// COST_DATETIME_ERROR has no case in the switch, so Update
									// idles until the OK callback sets BATTLE_CHECK, which runs
									// all checks again.
									m_Parent.m_ParentScene.DispMessageDialog( StringTable.Instance.GetText("connect_error_code_147") , MenuMessageDialog.Type.Ok , delegate( bool isYes )
									{
										m_Phase = PHASE.BATTLE_CHECK;
										
									}, 0 );
								}
							}
						}
						else if(m_EnergyConfirm.select == MissionDialogBase.SELECT.CANCEL)
						{
							CloseBlackBack();
							SetSubTouchOff( false );
							m_Phase = PHASE.DIALOG_CLOSE;
							m_NextPhase = PHASE.SUB_WAIT;
						}
					}
				break;

				// Sends the recovery request and waits. Success opens the recovery result dialog,
				// and failure shows the server error.
				case PHASE.ENERGY_CONNECTRECOVERY:

					// The item path sends this fixed id. The jewel path sends the consume_jewel id
					// from the cost data fetched in CONNECT_GET_COST.
					string cost_id = "100";
					if(!m_ItemUse)
					{
						cost_id = m_Parent.m_RecoveryCostData.consume_jewel;
					}

					m_Phase = PHASE.ENERGY_CONNECTRECOVERY_WAIT;
								
					new ConnectEnergyRecovery( m_Parent.m_ParentScene, m_ItemUse, cost_id , ( ConnectBase connect, ResponseData response ) => 
					{
						m_Parent.m_ParentScene.SetActiveConnecting( false );

						if( response.result )
						{
							//通信OK、体力回復
							//回復額は体力の上限値まで回復
							//ダイアログ開く
							m_Phase = PHASE.ENERGY_MAXRECOVERY_OPEN;
						}
						else
						{
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();

							// On this error code the price is fetched again through
							// CONNECT_GET_COST instead of returning to the confirmation with the
							// old value.
							if(response.error_code == "147_CONSUME_JEWEL_IS_DIFFERENT")
							{
								//仕様 体力回復API 147の仕様「消費ジュエルが同値ではない。/古い値表示中でアイテム使用などをしていた」
								//ともに、購入額の確認ダイアログへ戻す
								//値を取得し直さないと無限ループになるので、消費データの取得からやり直す
								m_Parent.m_ParentScene.DispMessageDialog(response.error , MenuMessageDialog.Type.Ok , delegate(bool isYes)
								{
									CloseBlackBack();
									
									m_Phase = PHASE.DIALOG_CLOSE;
									m_NextPhase = PHASE.CONNECT_GET_COST;
								}, 0);
							}
							else
							{
								m_Parent.m_ParentScene.DispMessageDialog(response.error , MenuMessageDialog.Type.Ok , delegate(bool isYes)
								{
									CloseBlackBack();
									
									SetSubTouchOff( false );
									m_Phase = PHASE.DIALOG_CLOSE;
									m_NextPhase = PHASE.SUB_WAIT;
								}, 0);
							}
						}
					} );
				break;

				// Shows the result using the item flag and cost chosen earlier in the flow.
				case PHASE.ENERGY_MAXRECOVERY_OPEN:
					if(m_EnergyRecovery != null)
					{
						m_EnergyRecovery.Destroy();
						m_EnergyRecovery =null;
					}
					m_EnergyRecovery = MissionDialogBase.InstantiateDialogObject<MissionEnergyRecovery>().GetComponent<MissionEnergyRecovery>();
					m_EnergyRecovery.Init( m_Root , m_ItemUse , m_UseCost );
					m_Phase = PHASE.ENERGY_MAXRECOVERY;
				break;

				// After recovery the list goes through BATTLE_CHECK, so the mission is checked
				// again against the new stamina.
				case PHASE.ENERGY_MAXRECOVERY:
					if(m_EnergyRecovery.select != MissionDialogBase.SELECT.NONE)
					{
						// ダイアログを閉じる
						m_EnergyRecovery.Close();
						m_CloseDialog = m_EnergyRecovery;
				
						m_MenuScroll.SetScrollEnable( false );
						CloseBlackBack();

						m_Phase = PHASE.DIALOG_CLOSE;
						// The scroll stays disabled while the checks rerun; it is enabled again on
						// the next return to the chapter list.
						m_NextPhase = PHASE.BATTLE_CHECK;
					}
				break;

				// Stock-full dialogs opened by BattleCheck. Each choice sets an end type that the
				// outer WAIT phase maps to a menu state, and any other choice leaves m_EndType as
				// it was.
				case PHASE.HAVEMAX_TRAIL:
					if( m_TrailHaveMax.select != MissionDialogBase.SELECT.NONE )
					{
						if( m_TrailHaveMax.select == MissionDialogBase.SELECT.COMBINE )
						{
							m_EndType = END_TYPE.COMBINE;
						}
						else if( m_TrailHaveMax.select == MissionDialogBase.SELECT.SELL )
						{
							// The sell screen receives SellMode 0 from the trail dialog, 1 from
							// the parts dialog and 2 from the chip dialog.
							m_Parent.m_ParentScene.SetGiveStateParam<int>( "SellMode", 0 );
							m_EndType = END_TYPE.SELL;
						}
						else if( m_TrailHaveMax.select == MissionDialogBase.SELECT.ETC )
						{
							m_EndType = END_TYPE.ETC;
						}

						m_Phase = PHASE.END;
					}
				break;

				case PHASE.HAVEMAX_PARTS:
					if( m_PartsHaveMax.select != MissionDialogBase.SELECT.NONE )
					{
						if( m_PartsHaveMax.select == MissionDialogBase.SELECT.DEVELOP )
						{
							m_EndType = END_TYPE.DEVELOP;
						}
						else if( m_PartsHaveMax.select == MissionDialogBase.SELECT.SELL )
						{
							m_Parent.m_ParentScene.SetGiveStateParam<int>( "SellMode", 1 );
							m_EndType = END_TYPE.SELL;
						}

						m_Phase = PHASE.END;
					}
				break;

				case PHASE.HAVEMAX_CHIP:
					if( m_ChipHaveMax.select != MissionDialogBase.SELECT.NONE )
					{
						if( m_ChipHaveMax.select == MissionDialogBase.SELECT.EQUIPCHIP )
						{
							m_EndType = END_TYPE.EQUIPCHIP;
						}
						else if( m_ChipHaveMax.select == MissionDialogBase.SELECT.SELL )
						{
							m_Parent.m_ParentScene.SetGiveStateParam<int>( "SellMode", 2 );
							m_EndType = END_TYPE.SELL;
						}
						else if( m_ChipHaveMax.select == MissionDialogBase.SELECT.ETC )
						{
							m_EndType = END_TYPE.ETC;
						}

						m_Phase = PHASE.END;
					}
				break;

				//体力消費（時間延長なし）
				case PHASE.HELD_OVERTIME:
					// Shown when the event is outside its hours. The dialog only informs, and
					// closing it returns to the mission list.
					if( m_HeldOverTime.select != MissionDialogBase.SELECT.NONE )
					{
						// ダイアログを閉じる
						m_HeldOverTime.Close();
						m_CloseDialog = m_HeldOverTime;

						// 背景クローズ
						CloseBlackBack();
						
						SetSubTouchOff( false );
						m_Phase = PHASE.DIALOG_CLOSE;
						m_NextPhase = PHASE.SUB_WAIT;
					}
				break;

				// Reached from ENERGY_CONFIRM when no recovery time remains. It tells the player
				// stamina is already full.
				case PHASE.ALREADY_RECOVERY_OPEN:
					if(m_AlreadyRecovery != null)
					{
						m_AlreadyRecovery.Destroy();
						m_AlreadyRecovery = null;
					}
					m_AlreadyRecovery = MissionDialogBase.InstantiateDialogObject<MissionAlreadyRecovery>().GetComponent<MissionAlreadyRecovery>();
					m_AlreadyRecovery.Init( m_Root );
					m_Phase = PHASE.ALREADY_RECOVERY;
					
				break;

				case PHASE.ALREADY_RECOVERY:
					if( m_AlreadyRecovery.select != MissionDialogBase.SELECT.NONE )
					{
						// ダイアログを閉じる
						m_AlreadyRecovery.Close();
						m_CloseDialog = m_AlreadyRecovery;

						// 背景クローズ
						CloseBlackBack();
						
						SetSubTouchOff( false );
						m_Phase = PHASE.DIALOG_CLOSE;
						m_NextPhase = PHASE.SUB_WAIT;
					}
				break;

				// Every branch of BattleCheck sets a new phase, so this runs once per entry.
				case PHASE.BATTLE_CHECK:
					BattleCheck();
				break;

				case PHASE.DIALOG_CLOSE:
					m_frame += 1;

					// Moves on only after more than 25 frames, and only once m_CloseDialog
					// compares equal to null. Unity's equality operator reports a destroyed
					// component as null, so the wait lasts until the closed dialog is destroyed.
					// At 60 frames per second the floor is just under half a second.
					if(m_frame > 25 && m_CloseDialog == null)
					{
						m_frame = 0;
						m_Phase = m_NextPhase;
					}
				break;

				// Waits until neither story button is still animating. Both are then stopped on
				// frame 0 and the list ends with STORY.
				case PHASE.STORY_SELECT:
					bool anim_flg = true;
			
					if(m_Prologue != null)
					{
						if(m_Prologue.IsAnimPlaying())
						{
							anim_flg = false;
						}
					}

					if(m_Epilogue != null)
					{
						if(m_Epilogue.IsAnimPlaying())
						{
							anim_flg = false;
						}
					}

					// anim_flg stays true when a button is missing or idle, so with no buttons the
					// list ends on the first frame.
					if(anim_flg)
					{
						if(m_Prologue != null)
						{
							m_Prologue.Stop( 0 );
						}
				
						if(m_Epilogue != null)
						{
							m_Epilogue.Stop( 0 );
						}

						m_MenuScroll.SetScrollEnable( false );
						m_Phase = PHASE.END;
						m_EndType = END_TYPE.STORY;
					}
				break;

				// Both phases wait for the parent's slide to finish before destroying the mission
				// list. SUB_OUT ends the list, and SUB_OUT_RET rebuilds the chapter list.
				case PHASE.SUB_OUT:
				case PHASE.SUB_OUT_RET:
					if( !m_Parent.IsListMove() )
					{
						DestroySubList();

						if ( m_Phase == PHASE.SUB_OUT )
						{
							m_Phase = PHASE.END;
						}
						else
						{
							m_MenuScroll.SetScrollEnable( true );
							m_Phase = PHASE.MAIN_START;
						}
					}
				break;

				// 通信でジュエル取得
				case PHASE.CONNECT_GET_COST:
					// The phase moves to the waiting state first, so the price request is sent
					// once per entry. A failed request shows a retry dialog that returns here and
					// sends it again.
					m_Phase = PHASE.CONNECT_GET_COST_WAIT;
					
					// サブリストのタッチ不可
					SetSubTouchOff( true );
									
					m_Parent.m_ParentScene.SetActiveConnecting(true);
					new ConnectGetConsumeData( m_Parent.m_ParentScene, ( ConnectBase connect, ResponseData response ) => 
					{
						m_Parent.m_ParentScene.SetActiveConnecting( false );

						//通信失敗時の送りを工夫
						if( response.result )
						{
							//回復額を取得
							m_Parent.m_RecoveryCostData = ConsumeData.Get(ConsumeData.ID.REFRESH_ENERGY);
							// The jewel price comes from the freshly fetched REFRESH_ENERGY
							// consume data. It is held in m_UseCost for the dialog and the jewel
							// comparison.
							m_UseCost = ConsumeData.GetConsumeNum(m_Parent.m_RecoveryCostData);

							//ダイアログ開きます
							m_EnergyJweal = MissionDialogBase.InstantiateDialogObject<MissionEnergyJweal>().GetComponent<MissionEnergyJweal>();
							m_EnergyJweal.Init( m_Root , m_UseCost );
							m_EnergyJweal.TimeUpdate();
							m_Phase = PHASE.ENERGY_JWEAL;//DIALOG_CLOSEを抜けてる
							m_ItemUse = false;
							SetSubTouchOff( true );
						}
						else
						{
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_Parent.m_ParentScene.DispMessageDialog( response.error , MenuMessageDialog.Type.Retry , delegate(bool isYes)
							{
								m_Phase = PHASE.CONNECT_GET_COST;
							}, 0);
						}
					} );					
				break;

				case PHASE.END:
					end_flag = true;
				break;
			}

			return end_flag;
		}

		/**
			リスト破棄
		 */
		public void Destroy()
		{
			// A GameObject used as a bool is false when it is null or has been destroyed, so each
			// root is torn down only if it still exists.
			if( m_MainListRoot )
			{
				DestroyMainList();
			}
			if( m_SubListRoot )
			{
				DestroySubList();
			}
			if ( m_SelectListRoot )
			{
				m_SelectListRoot.SetActive( false );	//不使用..
				UnityEngine.Object.Destroy( m_SelectListRoot );
				m_SelectListRoot = null;
			}
		}
		
		/**
			リストイン
		 */
		public void ListIn( GameObject root, int num = LIST_NUM )
		{
			// The root is activated before the parent's slide, because roots are kept inactive
			// while they wait off screen.
			root.SetActive( true );
			m_Parent.ListIn( root, num );
		}
		
		/**
			リストアウト
		 */
		public void ListOut()
		{
			// With no chapters only the upcoming dialog is closed. Otherwise the chapter list
			// slides out if it exists, or else the story buttons, mission rows and select row.
			if( m_Phase == PHASE.MAIN_EMPTY )
			{
				m_Upcoming.Close();
			}
			else
			{
				if( m_MainListRoot )
				{
					m_MainListRoot.SetActive( true );
					m_Parent.ListOut( m_MainListRoot );
				}
				else
				{
					if( m_SubStoryRoot != null )
					{
						m_SubStoryRoot.SetActive( true );
						m_Parent.ListOut( m_SubStoryRoot , LIST_NUM );
					}
	
					if( m_SubListRoot != null )
					{
						m_SubListRoot.SetActive( true );
						m_Parent.ListOut( m_SubListRoot );
					}
	
					if ( m_SelectListRoot != null  )
					{
						m_Parent.ListOut( m_SelectListRoot );
					}
				}
			}
		}

		/**
			選択された章インデックス取得
		 */
		public int GetMainSelectIndex()
		{
			// Turns the display row into a data index. With 8 chapters, display row 0 is data
			// entry 7. A value of -1 gives GetMainNum(), which is not a valid index, so callers
			// need a chapter to be selected.
			int index = m_MissionData.GetMainNum() - 1;
			return index - m_SelectMainIndex;
		}

		/**
			選択されたミッションインデックス取得
		 */
		public int GetSubSelectIndex()
		{
			// Same reversal for missions within the selected chapter. With 4 missions, display row
			// 1 is data entry 2.
			int index = m_MissionData.GetSubNum( GetMainSelectIndex() ) - 1;
			return index - m_SelectSubIndex;
		}

		/**
			選択されたミッションIDを取得
		 */
		public int GetSelectMissionId()
		{
			// This getter and the ones below read the selected Sub, so they are valid only after a
			// mission has been chosen in SUB_WAIT.
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).number;
		}

		/**
			選択されたミッションクリア条件を取得
		 */
		public int GetSelectMissionClear()
		{
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).clear_type;
		}

		/**
			選択されたミッションの消費体力を取得
		 */
		public int GetSelectMissionCost()
		{
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).cost;
		}

		/**
			選択された戦国IDを取得
		 */
		public int GetSelectMissionStoryId()
		{
			return m_MissionData.GetMain( GetMainSelectIndex() ).number;
		}

		/**
			選択されたステージIDを取得
		 */ 
		public int GetSelectMissionStageId()
		{
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).stage;
		}
		
		/**
			選択されたミッションのクリアアイテムIDを取得
		 */ 
		public int GetSelectMissionClearItemId()
		{
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).clear_item;
		}

		/**
		 	選択されたミッションのタイムリミットを取得
		 */
		public bool GetSelectMissionTimeLimit()
		{
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).time_limit;
		}
		
		/**
		 	選択されたミッションの状態
		 */
		public MissionTableBase.STATUS GetSelectMissionStatus()
		{
			return m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).status;
		}
		
		/**
			終了タイプ取得
		*/
		public END_TYPE GetEndType()
		{
			return m_EndType;
		}

		/**
			ストーリーが選択された場合、そのタイプを返す
		*/
		public SELECT_STORY_TYPE GetSelectStory()
		{
			return m_SelectStory;
		}

		/**
			ストーリーが選択された場合、そのストーリーIDを返す
		*/
		public int GetSelectStoryId()
		{
			// Both prologue kinds read the chapter's prologue id and both epilogue kinds read its
			// epilogue id.
			switch( m_SelectStory )
			{
				case SELECT_STORY_TYPE.EVENT_PROLOGUE:
				case SELECT_STORY_TYPE.PUSH_PROLOGUE:
					return m_MissionData.GetMain( GetMainSelectIndex() ).prologue;
				
				case SELECT_STORY_TYPE.EVENT_EPILOGUE:
				case SELECT_STORY_TYPE.PUSH_EPILOGUE:
					return m_MissionData.GetMain( GetMainSelectIndex() ).epilogue;
			}

			// No story is selected (NONE).
			return -1;
		}
		// --------------------------------------------------------
		// 以下、コマンドから処理を呼ばれる
		#region コマンドから処理を呼ばれる
		/**
			章リストを選択
		 */
		public bool SetSelectMainList( int index, TouchScreen.TouchState touch )
		{
			// Used by the command path and acts only while the chapter list is waiting for input.
			// Returns true when the touch state was handled.
			if( m_Phase == PHASE.MAIN_WAIT )
			{
				// The index is checked only against the upper bound of the row list.
				if( m_MainInfoList != null && index < m_MainInfoList.Count )
				{
					// 選択されたインデックスを記憶
					m_SelectMainIndex = index;
					index = GetMainSelectIndex();

					// Began plays the press animation. Ended plays the release animation and sets
					// m_IsSelect so the next Update treats this row as tapped.
					if( touch == TouchScreen.TouchState.Began )
					{
						// リストアイテムのタッチ開始
						m_MainInfoList[index].ItemTouchBeganProc( m_MainInfoList[index].sprite, true );

						return true;
					}
					else if( touch == TouchScreen.TouchState.Ended )
					{
						// リストアイテムのタッチ終了
						m_MainInfoList[index].ItemTouchEndedProc( m_MainInfoList[index].sprite, TouchScreen.TouchState.Ended, true );

						// Both the row lookup and the stored selection use the value produced by
						// GetMainSelectIndex.
						m_IsSelect = true;
						m_SelectMainIndex = index;

						return true;
					}
				}
			}

			return false;
		}

		/**
			ミッションリストを選択
		*/
		public bool SetSelectSubList( int index, TouchScreen.TouchState touch )
		{
			// Mission-list counterpart of SetSelectMainList, active only in SUB_WAIT.
			if( m_Phase == PHASE.SUB_WAIT )
			{
				if( m_SubInfoList != null && index < m_SubInfoList.Count )
				{
					// 選択されたインデックスを記憶
					m_SelectSubIndex = index;
					index = GetSubSelectIndex();

					if( touch == TouchScreen.TouchState.Began )
					{
						// リストアイテムのタッチ開始
						m_SubInfoList[index].ItemTouchBeganProc( m_SubInfoList[index].sprite, true );

						return true;
					}
					else if( touch == TouchScreen.TouchState.Ended )
					{
						// リストアイテムのタッチ終了
						m_SubInfoList[index].ItemTouchEndedProc( m_SubInfoList[index].sprite, TouchScreen.TouchState.Ended, true );

						m_IsSelect = true;
						m_SelectSubIndex = index;

						return true;
					}
				}
			}

			return false;
		}
		#endregion
		// --------------------------------------------------------
		/** 
			章リスト初期化
		 */
		private bool InitMainList()
		{
			// Always creates the chapter root, even when empty. It returns whether any chapter
			// rows were built; false sends Update to the upcoming dialog.
			bool listCreated = false;

			// 章リスト
			m_SelectMainIndex = -1;
			int chapterNum = m_MissionData.GetMainNum();
			m_MainListRoot = new GameObject( "ListRoot" );
			m_MainListRoot.transform.parent = m_Root.transform;

			if( 0 < chapterNum )
			{
				// メニュースクロール設定
				m_MenuScroll = m_Root.GetComponentInChildren<MenuScroll>();
				m_MenuScroll.ResetScroll( false );
				m_MenuScroll.SetCameraSetting( m_ScrollPosY, new Vector2( 0f, -120f ), new Vector2( 639f, 660f ) );
				m_MenuScroll.SetScrollEnable( true );
				// The scroll height is one row pitch per chapter: 8 chapters give 8*130 = 1040.
				m_MenuScroll.SetScrollHeight( m_MainListRoot, chapterNum * MAIN_NODE_HEIGHT );

				// The row texture, and its mask when the texture is masked, is loaded once and
				// shared by every row.
				Texture tex = Resources.Load( m_TexName ) as Texture;
				Texture mask = null;
				if( TextureImportDatabase.IsMaskedTexture( tex ) )
				{
					mask = Resources.Load( TextureImportDatabase.GetMaskFileName( m_TexName ) ) as Texture;
				}

				int layer = MenuSceneBase.GetLayerScrollMenu();
				
				m_MainInfoList.Clear();
				m_MainInfoList.Capacity = chapterNum;
				for( int i = 0; i < chapterNum; i++ )
				{
					// Row i shows data entry chapterNum-1-i, so the newest entry is at the top, and rows
					// are spaced MAIN_NODE_HEIGHT apart starting at MAIN_LIST_Y.
					m_MainInfoList.Add( new MainInfo(
						m_MissionData.GetMain( chapterNum - 1 - i ),
						m_MainListRoot,
						tex,
						mask,
						layer,
						chapterNum - i,
						new Vector3( 0f, -( MAIN_LIST_Y + ( i * MAIN_NODE_HEIGHT ) ) ),
						m_ScrollPosY,
						m_MenuScroll,
						m_Parent ) );
				}

				// Collision is rebuilt after all rows exist so the scroll sees every row.
				// UpdateMainList then sets the first visibility.
				m_MenuScroll.UpdateCollision();

				UpdateMainList();

				listCreated = true;
			}

			// 開始位置を画面外に変更
			m_MainListRoot.transform.position = MainListStartPos;

			// 完了するまで非表示
			m_MainListRoot.SetActive( false );

			// The root is placed at the start position and left inactive; ListIn later activates
			// it and slides it in.
			return listCreated;
		}

		/**
			章リスト更新
		 */
		private void UpdateMainList()
		{
			// Keeps active only the rows whose local y lies between scroll-1020 and scroll-180.
			m_ScrollPosY = m_MenuScroll.GetScrollOffset();

			for( int i = 0; i < m_MainInfoList.Count; i++ )
			{
				float posY = m_MainInfoList[i].sprite.transform.localPosition.y;
				// With scroll 0: row 0 at -360 and row 5 at -1010 are active, and row 6 at -1140
				// is hidden.
				if( ( posY <= m_ScrollPosY - LIST_NUM * 30f ) &&
					( posY >= m_ScrollPosY - LIST_NUM * 170f ) )
				{
					m_MainInfoList[i].sprite.gameObject.SetActive( true );
				}
				else
				{	
					m_MainInfoList[i].sprite.gameObject.SetActive( false );
				}
			}
		}

		/**
			章リスト破棄
		 */
		private void DestroyMainList()
		{
			// The root is deactivated before Destroy, so it disappears this frame even though
			// Destroy takes effect later. Clearing the list drops the row references.
			m_MainListRoot.SetActive( false );	//不使用..
			UnityEngine.Object.Destroy( m_MainListRoot );
			m_MainListRoot = null;

			m_MainInfoList.Clear();
		}

		/**
			選択した章をアウトさせる
		*/
		private bool SelectOutMainList( int select )
		{
			// Called every frame from MAIN_OUT until it returns true. INIT moves the rows, MAIN
			// rebuilds the selected row, and END reports done.
			switch( m_SubPhase )
			{
			case SUB_PHASE.INIT:
				// 選択した章以外を画面外に
				for( int i = 0; i < m_MissionData.GetMainNum(); i++ )
				{
					// Rows above the chosen one head for the top target and rows below it for the
					// bottom target. Each moves 12% of its remaining distance per frame.
					Vector3 pos = m_MainInfoList[i].sprite.transform.localPosition;
					Vector3 dest = Vector3.zero;

					if( i < select )
					{
						Vector3 vec = MainListOutTop;
						vec.y += m_ScrollPosY;
						vec -= pos;
						dest = new Vector3( 0, vec.y * OUT_MOVE, 0 );
					}
					else if( i == select )
					{
						// 選択した章を画面中央に
						Vector3 center_pos = new Vector3( 0f, -360f + m_ScrollPosY, 0f );
						// The chosen row is pulled toward y = -360 relative to the scroll. The
						// loop leaves INIT only on the frame its position equals the centre
						// exactly.
						Vector3 center_vec = center_pos - pos;
						if( center_pos == pos )
						{
							m_SubPhase = SUB_PHASE.MAIN;
						}
						else
						{
							dest = center_vec * OUT_MOVE;
							// Example for a row 100 units below centre: it moves 12 units per step
							// until the step would be under 2 (less than about 16.7 left), then
							// jumps the rest. A row above centre has a negative step, which is
							// always under 2, so it jumps at once.
							dest = ( dest.y < OUT_MOVE_MIN ) ? center_vec : dest;
						}
					}
					else if( i > select ) 
					{
						Vector3 vec = MainListOutBottom;
						vec.y += m_ScrollPosY;
						vec -= pos;
						dest = new Vector3( 0, vec.y * OUT_MOVE, 0 );
					}

					m_MainInfoList[i].sprite.transform.localPosition += dest;
				}
				break;
				
			// With the row centred, the whole chapter list is destroyed and replaced by a single
			// copy of the chosen chapter on its own root.
			case SUB_PHASE.MAIN:
				DestroyMainList();
				InitSelectList();

				m_SubPhase = SUB_PHASE.END;
				break;

			case SUB_PHASE.END:
				return true;
			}

			return false;
		}

		/**
			選択リスト初期化
		 */
		private void InitSelectList()
		{
			// Builds the chosen chapter as a standalone row with no scroll and collision name
			// "SelectMain". Its layer is not set, so it stays fixed while the missions scroll.
			Texture tex = Resources.Load( m_TexName ) as Texture;
			int layer = MenuSceneBase.GetLayerScrollMenu();
			Texture mask = null;
			if( TextureImportDatabase.IsMaskedTexture( tex ) )
			{
				mask = Resources.Load( TextureImportDatabase.GetMaskFileName( m_TexName ) ) as Texture;
			}

			m_SelectListRoot = new GameObject("SelectMainListRoot");
			m_SelectListRoot.transform.parent = m_Root.transform;
			m_SelectMainInfo = new MainInfo(
				m_MissionData.GetMain( GetMainSelectIndex() ),
				m_SelectListRoot,
				tex,
				mask,
				layer,
				GetMainSelectIndex(),
				new Vector3( 0f, -360f ),
				0f,
				null,
				m_Parent,
				"SelectMain",
				false );

			m_SelectListRoot.transform.position = MainListStartPos;
		}

		/** 
			ミッションリスト初期化
		 */
		private void InitSubList( GameObject root )
		{
			// ミッションリスト
			m_SelectSubIndex = -1;
			// Rebuilds the mission rows of the selected chapter under the given root and resets
			// the mission selection.
			int missionNum = m_MissionData.GetSubNum( GetMainSelectIndex() );
			m_SubListRoot = new GameObject( "ListRoot" );
			m_SubListRoot.transform.parent = root.transform;

			// メニュースクロール設定
			m_MenuScroll = m_Root.GetComponentInChildren<MenuScroll>();
			// The scroll is reset and given a shorter view than the chapter list. Its height is
			// missions*120.
			m_MenuScroll.ResetScroll( true );
			m_MenuScroll.SetCameraSetting( 0f, new Vector2( 0f, -140f ), new Vector2( 639f, 450f ) );
			m_MenuScroll.SetScrollHeight( m_SubListRoot, missionNum * SUB_NODE_HEIGHT );

			Texture tex = Resources.Load( m_TexName ) as Texture;
			int layer = MenuSceneBase.GetLayerScrollMenu();

			m_SubInfoList.Clear();
			m_SubInfoList.Capacity = missionNum;

			MissionData.Main mainInfo = m_MissionData.GetMain( GetMainSelectIndex() );
			for( int i = 0; i < missionNum; i++ )
			{
				// Row i shows data mission missionNum-1-i and uses that data index in its
				// collision name. With 4 missions, row 0 is data 3 at y = -380 and row 3 is data 0
				// at y = -740.
				int index = missionNum - 1 - i;

				m_SubInfoList.Add( new SubInfo(
					m_MissionData.GetSub( GetMainSelectIndex(), index ),
					m_SubListRoot,
					tex,
					layer,
					index,
					new Vector3( 0f, -( SUB_LIST_Y + ( i * SUB_NODE_HEIGHT ) ) ),
					m_MenuScroll,
					mainInfo.is_event ) );
			}

			// Prologue and epilogue buttons sit on a separate root so they can slide in as a group
			// of 2.
			m_SubStoryRoot = new GameObject( "StoryRoot" );
			m_SubStoryRoot.transform.parent = root.transform      ;
			// The prologue button appears whenever the chapter has a prologue id above 0. Event
			// chapters use a different art variant.
			if( 0< mainInfo.prologue )
			{
				m_Prologue = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				
				// イベントにより色を変更する
				if(mainInfo.is_event)
				{
					m_Prologue.ChangeAnime( "ssa/Dialog/assets/cmn_button_prologue_r_ssa", 0 );
				}
				else
				{
					m_Prologue.ChangeAnime( "ssa/Dialog/assets/cmn_button_prologue_ssa", 0 );
				}
				m_Prologue.transform.localPosition = new Vector3(-130f,-410f,-20f);
				m_Prologue.transform.parent = m_SubStoryRoot.transform;	
				m_Prologue.CreateCollision( "PrologueSelect" );
				m_Prologue.Play( 0, 9, false );
				m_Prologue.m_TouchBeganProc = StoryTouchBeganProc;
				m_Prologue.m_TouchEndedProc = PrologueTouchEndedProc;
			}
			
			if( 0 < mainInfo.epilogue )
			{
				// The epilogue button appears only when the chapter is 100% complete, which
				// includes event chapters whose epilogue has already been watched.
				if( mainInfo.clear == 100 )
				{
					m_Epilogue = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				
					// イベントにより色を変更する
					if(mainInfo.is_event)
					{
						m_Epilogue.ChangeAnime( "ssa/Dialog/assets/cmn_button_epilogue_r_ssa", 0 );
					}
					else
					{
						m_Epilogue.ChangeAnime( "ssa/Dialog/assets/cmn_button_epilogue_ssa", 0 );
					}
					
					m_Epilogue.transform.localPosition= new Vector3(MAIN_NODE_HEIGHT,-410f,-20f);
					m_Epilogue.transform.parent = m_SubStoryRoot.transform;	
					m_Epilogue.CreateCollision( "EpilogueSelect" );
					m_Epilogue.Play( 0, 9, false );
					m_Epilogue.m_TouchBeganProc = StoryTouchBeganProc;
					m_Epilogue.m_TouchEndedProc = EpilogueTouchEndedProc;
				}
				else
				{
					m_Epilogue = null;
				}
			}

			// 開始位置を画面外に変更
			m_SubListRoot.transform.position = SubListStartPos;

			// 完了するまで非表示
			m_SubListRoot.SetActive( false );
		}

		/**
			メインリストとサブリストのクリック判定を切り替える
		 */
		private void SetSubTouchOff( bool flag )
		{
			// true blocks input while a dialog or web view is open: both switch buttons, the story
			// buttons, the select row and every mission row stop taking touches. The circle menu
			// is also disabled, the return buttons are hidden and the help text stops scrolling.
			// Paths back to SUB_WAIT call it with false.
			m_Parent.m_StorySelect.SetCollisionOff( flag );
			m_Parent.m_EventSelect.SetCollisionOff( flag );
			if( m_Prologue != null )
			{
				m_Prologue.SetCollisionOff( flag );
			}
			if( m_Epilogue != null )
			{
				m_Epilogue.SetCollisionOff( flag );
			}
			if( m_SelectMainInfo != null )
			{
				m_SelectMainInfo.sprite.SetCollisionOff( flag );
			}
			for( int i = 0; i < m_SubInfoList.Count; i++ )
			{
				m_SubInfoList[i].sprite.SetCollisionOff( flag );
			}

			//円磐
			CircleMenu.Instance.SetEnable(!flag);

			//戻るボタン,戻るXボタン
			m_Parent.m_ParentScene.SetReturnObjRenderEnable(!flag);

			//ヘルプ
			m_Parent.m_ShortHelp.SetScrollPause(flag);
			
		}

		/**
			ミッションリスト破棄
		 */
		private void DestroySubList()
		{
			// Drops the row references and destroys the story, mission and select roots together.
			// The chapter list, if any, is handled by DestroyMainList.
			m_SubInfoList.Clear();
			m_SubStoryRoot.SetActive( false );	//不使用..
			UnityEngine.Object.Destroy( m_SubStoryRoot );
			m_SubStoryRoot = null;

			m_SubListRoot.SetActive( false);	//不使用..
			UnityEngine.Object.Destroy( m_SubListRoot );
			m_SubListRoot = null;

			UnityEngine.Object.Destroy( m_SelectListRoot );
			m_SelectListRoot.SetActive( false );
			m_SelectListRoot = null;
		}

		/**
			戦闘前に行うチェックを行う
		 */
		private void BattleCheck()
		{
			// Checks in order: cost above maximum stamina, stamina below cost, then full trail,
			// parts and chip stock, then event hours. The first failure opens its dialog and sets
			// the phase; only when all pass does the list slide out toward SUB_OUT.
			int cost = m_MissionData.GetSub( GetMainSelectIndex(), GetSubSelectIndex() ).cost;
			long startTime = m_MissionData.GetMain( GetMainSelectIndex() ).start_time;
			long endTime = m_MissionData.GetMain( GetMainSelectIndex() ).end_time;

			//--------------------
			//	Start : 体力はUserStatusManagerで管理する
			
			// 体力が上限値を超えている
			if( m_Parent.IsCheckLimitEnergy( cost ) == false )
			{				
				// サブリストのタッチ不可
				SetSubTouchOff( true );

				//背景を作成
				CreateBlackBack();
				
				// Example: cost 30, maximum 100 and stamina 20 passes this check (100 is not below
				// 30) but fails the next one, since 20 is below 30.
				if( m_LimitEnergy != null )
				{
					m_LimitEnergy.Destroy();
					m_LimitEnergy = null;
				}
				m_LimitEnergy = MissionDialogBase.InstantiateDialogObject<MissionLimitEnergy>().GetComponent<MissionLimitEnergy>();
				m_LimitEnergy.Init( m_Root );
				m_Phase = PHASE.LACK_LIMIT_ENERGY;//エネルギー超過の消費
			}
			else if( m_Parent.IsCheckEnergy( cost ) == false )
			{
				//体力不足
				
				// サブリストのタッチ不可
				SetSubTouchOff( true );

				//背景を作成
				CreateBlackBack();

				// A held energy item takes precedence over jewels. The item path costs exactly 1
				// item and runs on device time, while the jewel path first fetches the price from
				// the server.
				int itemNum = UserHasItemManager.GetItemNum( ItemTable.ItemID.ENERGY );
								
				// 体力消費アイテムを持っている
				if( 0 < itemNum )
				{
					if( m_EnergyItem != null )
					{
						m_EnergyItem.Destroy();
						m_EnergyItem = null;
					}
					m_UseCost = 1;
					m_EnergyItem = MissionDialogBase.InstantiateDialogObject<MissionEnergyItem>().GetComponent<MissionEnergyItem>();//通信ではないので端末時間を使用
					m_EnergyItem.Init( m_Root, m_UseCost );
					m_EnergyItem.TimeUpdate();//端末の時間を取る
					m_Phase = PHASE.ENERGY_ITEM;
					m_ItemUse = true;
				}
				else
				{
					//ジュエル回復ダイアログを開くのはconnect解析後
					if( m_EnergyJweal != null )
					{
						m_EnergyJweal.Destroy();
						m_EnergyJweal = null;
					}

					//回復するために、回復に必要ジュエル料金を取得必要
					m_Phase = PHASE.CONNECT_GET_COST;
				}
			}
			else if( m_Parent.IsCheckTrailHaveMax() )
			{
				// サブリストのタッチ不可
				SetSubTouchOff( true );

				//背景を作成
				CreateBlackBack();
				
				// The stock checks run only once stamina is enough, so a stamina problem is always
				// reported first.
				if( m_TrailHaveMax != null )
				{
					m_TrailHaveMax.Destroy();
					m_TrailHaveMax = null;
				}
				m_TrailHaveMax = MissionDialogBase.InstantiateDialogObject<MissionTrailHaveMax>().GetComponent<MissionTrailHaveMax>();
				m_TrailHaveMax.Init( m_Root );
				m_Phase = PHASE.HAVEMAX_TRAIL;
			}
			else if( m_Parent.IsCheckPartsHaveMax() )
			{
				// サブリストのタッチ不可
				SetSubTouchOff( true );

				//背景を作成
				CreateBlackBack();
				
				if( m_PartsHaveMax != null )
				{
					m_PartsHaveMax.Destroy();
					m_PartsHaveMax = null;
				}
				m_PartsHaveMax = MissionDialogBase.InstantiateDialogObject<MissionPartsHaveMax>().GetComponent<MissionPartsHaveMax>();
				m_PartsHaveMax.Init( m_Root );
				m_Phase = PHASE.HAVEMAX_PARTS;
			}
			else if( m_Parent.IsCheckChipHaveMax() )
			{
				// サブリストのタッチ不可
				SetSubTouchOff( true );

				//背景を作成
				CreateBlackBack();
				
				if( m_ChipHaveMax != null )
				{
					m_ChipHaveMax.Destroy();
					m_ChipHaveMax = null;
				}
				m_ChipHaveMax = MissionDialogBase.InstantiateDialogObject<MissionChipHaveMax>().GetComponent<MissionChipHaveMax>();
				m_ChipHaveMax.Init( m_Root );
				m_Phase = PHASE.HAVEMAX_CHIP;
			}

			//タイムアウト
			else if( m_Parent.IsHeldOverTime( startTime, endTime ) )
			{
				// サブリストのタッチ不可
				SetSubTouchOff( true );

				//背景を作成
				CreateBlackBack();
				
				//体力消費（時間延長なし）
				if( m_HeldOverTime != null )
				{
					m_HeldOverTime.Destroy();
					m_HeldOverTime = null;
				}
				m_HeldOverTime = MissionDialogBase.InstantiateDialogObject<MissionHeldOverTime>().GetComponent<MissionHeldOverTime>();
				m_HeldOverTime.Init( m_Root );
				m_Phase = PHASE.HELD_OVERTIME;
				
			}

			// End

			else
			{
			// All checks passed: the scroll locks, the switch buttons and the lists slide out, the
			// help text clears, and SUB_OUT ends the list with SALLY.
			Debug.Log("SelectSub index ="+m_SelectSubIndex);
				// 選択ロック
				m_MenuScroll.SetScrollEnable( false );
				m_Parent.EndListOut();
				ListOut();
				m_Parent.m_ShortHelp.SetText( string.Empty );
				m_Phase = PHASE.SUB_OUT;
			}
		}

		/**
			ボタンが押された
		 */
		void StoryTouchBeganProc( MenuSpriteBase sprite )
		{
			// Story buttons ignore touches while the raid help dialog owns the screen.
			if( m_Parent.GetPhase() == (int)MenuStateMission.PHASE.RAID_HELP_REQUEST)
			{
				return;
			}

			MenuSprite ssSprite = (MenuSprite)sprite;
			ssSprite.Play( 10, 13 , false);
		}

		/**
			プロローグボタンが離された
		*/
		void PrologueTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// Any touch end plays the release animation. Only a real release (Ended) selects the
			// prologue; the list then waits in STORY_SELECT for the animation to finish.
			if( m_Parent.GetPhase() == (int)MenuStateMission.PHASE.RAID_HELP_REQUEST)
			{
				return;
			}

			MenuSprite ssSprite = (MenuSprite)sprite;
			ssSprite.Play( 13, 19 , false);
			if( state == TouchScreen.TouchState.Ended )
			{
				m_SelectStory = SELECT_STORY_TYPE.PUSH_PROLOGUE;
				m_Phase = PHASE.STORY_SELECT;

				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			}
		}

		/**
			エピローグボタンが離された
		*/
		void EpilogueTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// Same as the prologue handler, but selects the epilogue.
			if( m_Parent.GetPhase() == (int)MenuStateMission.PHASE.RAID_HELP_REQUEST)
			{
				return;
			}
			
			MenuSprite ssSprite = (MenuSprite)sprite;
			ssSprite.Play( 13, 19 , false);
			if( state == TouchScreen.TouchState.Ended )
			{
				m_SelectStory = SELECT_STORY_TYPE.PUSH_EPILOGUE;
				m_Phase = PHASE.STORY_SELECT;

				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			}
		}

		/**
			背景の生成
		*/
		private void CreateBlackBack()
		{
			m_Parent.CreateBlackBack();
		}

		/**
			背景のクローズ
		*/
		private void CloseBlackBack()
		{
			m_Parent.CloseBlackBack();
		}

		/**
			バナーの遷移先実行
		*/
		private bool SelectBannerObj( MenuCommon.BannerObject obj )
		{
			// Returns true only when it acted on the banner; Update then stays on the current list
			// instead of opening the chapter. A null banner, one without a jump, an empty URL or
			// an unmapped state all return false.
			if( obj == null )
			{
				return false;
			}

			if( !obj.IsJump() )
			{
				return false;
			}

			string next_state = obj.nextState;

			switch ( MenuCommon.BannerObject.GetTouchEvent( next_state ) )
			{
			// An external URL opens outside the app and the list stays in its current phase.
			case MenuCommon.BannerObject.TOUCH_EVENT.OPEN_URL:
				string url = MenuCommon.BannerObject.GetURL( next_state );
				if( url != string.Empty )
				{
					Application.OpenURL( url );
					return true;
				}
				break;
			// The in-app web view blocks list touches, and WEBVIEW waits for it to close.
			case MenuCommon.BannerObject.TOUCH_EVENT.OPEN_WEBVIEW:
				url = MenuCommon.BannerObject.GetURL( next_state );
				if( url != string.Empty )
				{
					SetSubTouchOff( true );
					m_Parent.m_Webview.SetUrl(MenuCommon.BannerObject.GetURL( next_state ));
					m_Parent.m_Webview.Open();					

					m_Phase = PHASE.WEBVIEW;

					return true;
				}
				break;
			// The state change is requested here. GO_STATE then tells the outer state only to
			// slide out.
			case MenuCommon.BannerObject.TOUCH_EVENT.GO_STATE:
				MenuSceneMain.MenuState state = MenuCommon.BannerObject.GetState( next_state , m_Parent.m_ParentScene );
				if( state != MenuSceneMain.MenuState.None )
				{
					m_Parent.ReqChangeState( state );

					m_EndType = END_TYPE.GO_STATE;
					m_Phase = PHASE.END;

					return true;
				}
				break;
			}

			return false;
		}
	}


	/// <summary>
	/// One chapter row. It builds its sprite, title and status marks, and records a completed tap
	/// in select.
	/// </summary>
	class MainInfo
	{
		public MenuSprite		sprite;
		public MenuText			title;
		public MenuSprite		state;
		public MenuText			clear;
		public bool				select;
		/// <summary>
		/// Records that a press began on this row, so a release after scrolling away does not
		/// count.
		/// </summary>
		private bool			touch;

		private MenuScroll menu_scroll;
		private MenuPlane event_banner;
		private MenuStateMission parent_state;

		/// <summary>
		/// Event chapters whose banner texture is in the parent's dictionary get an empty frame
		/// with the banner texture laid on it at 1.25x scale. All other chapters get the base frame
		/// and a title.
		/// </summary>
		public MainInfo( MissionData.Main info, GameObject root, Texture tex, Texture mask, int layer, int index, Vector3 pos, float scroll_y, MenuScroll scroll_obj, MenuStateMission parentstate, string coll_name = null, bool scroll = true )
		{
			select = false;
			touch = false;
			menu_scroll = scroll_obj;
			parent_state = parentstate;

			event_banner = null;

			sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.SetPlayAtStart( false );

			// The key must already be in m_EventChapterBanner, which LOAD_WAIT fills before the
			// lists are built.
			if(info.is_event && info.banner_obj != null && parent_state.m_EventChapterBanner.ContainsKey(info.banner_obj.imageName))
			{
				sprite.ChangeAnime("ssa/Menu/Mission/assets/story_waku_NULL_anime_1_ssa" , 1 );

				// バナー生成
				Transform parent = sprite.GetSsSprite().GetPart(1).CreateTransform();

				event_banner = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
				event_banner.transform.parent = parent;
				event_banner.transform.localPosition = new Vector3( 0.0f,0.0f,-5.0f );
				event_banner.SetTexture( parent_state.m_EventChapterBanner[info.banner_obj.imageName] , null );
				event_banner.SetScale(new Vector2(1.25f,1.25f));
			}

			if(event_banner == null)
			{
				sprite.ChangeAnime( "ssa/Menu/Mission/assets/story_waku_bace_ssa" , 1 );
			}

			sprite.transform.parent = root.transform;
			sprite.transform.localPosition = pos;

			// Without an explicit name the collision is "main_node" plus the index argument. The
			// chapter list passes chapterNum-i, so 3 chapters give main_node3, main_node2 and
			// main_node1 from top to bottom.
			if( coll_name == null )
			{
				coll_name = "main_node" + index.ToString();
			}

			// バナーの時はサイズが違います
			if(event_banner != null)
			{
				// Banner rows use a fixed 512x120 rectangle instead of the sprite's own collision.
				sprite.CreateCollisionRect( coll_name , new Rect(0,0,512,120));
			}
			else
			{
				sprite.CreateCollision( coll_name );
			}

			// The collision is offset by the scroll offset the row was built at, so a list rebuilt
			// while scrolled still hits the right rows.
			sprite.SetCollisionPosOffset( new Vector2( 0f, -scroll_y ) );
			sprite.m_TouchBeganProc = ItemTouchBeganProc;
			sprite.m_TouchEndedProc = ItemTouchEndedProc;

			Transform anm_part1;

			anm_part1 = sprite.GetSsSprite().GetPart( "part_1" ).CreateTransform();

			// 章名称
			if(event_banner == null)
			{
				title = MenuSceneBase.InstantiateMenuText( anm_part1.gameObject ).GetComponent<MenuText>();
				title.transform.localPosition = new Vector3( -230f, 2f, -1f );
				title.SetAnchor( TextAnchor.MiddleLeft );
				title.ChangeFont( "font/Custom/font_typeA" );
				title.SetText( info.name );
				title.SetCharacterSize(11.0f);
			}

			// Event chapters show no status mark.
			if(!info.is_event)
			{
				// 新規
				if( info.new_flag && info.clear == 0 )
				{
					// NEW only while the chapter is flagged new and has 0% completion.
					state = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					state.ChangeAnime( "ssa/Menu/Mission/assets/icon_new_anime_1_ssa", 0 );
				
					state.transform.parent = anm_part1;
					state.transform.localPosition = new Vector3( 225f, 30f, -1f );
				}

				// 達成率
				else if( info.clear != 100 )	//クリア率が100なら出さない
				{
					// Otherwise any chapter below 100% shows its percentage. A chapter flagged new
					// with 40% shows "40", and one not flagged new with 0% shows "0".
					clear = MenuSceneBase.InstantiateMenuText( anm_part1.gameObject ).GetComponent<MenuText>();
					clear.ChangeFont( "font/Custom/font_typeC" );
					clear.SetAnchor( TextAnchor.MiddleRight );
					clear.transform.localPosition = new Vector3( 255f, 30f, -1f );
					clear.SetText( StringTable.Instance.GetFormat( "menu_mission_clear", new object[]{ info.clear.ToString() } ) );
					clear.SetCharacterSize(6f);
				}

				// 達成率100
				else if( info.clear == 100 )
				{
					state = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					state.ChangeAnime( "ssa/Menu/Mission/assets/icon_clear_anime_1_ssa", 0 );
					state.transform.parent = anm_part1;
					state.transform.localPosition = new Vector3( 205f, 30f, -1f );
				}

			}

			// Only scrolling rows move to the scroll menu layer; the fixed select row keeps its
			// default layer.
			if( scroll )
			{
				MenuSceneBase.SetLayer( sprite.gameObject, layer );
			}
		}

		/// <summary>
		/// Touch callback wrapper; a real touch is never a command.
		/// </summary>
		void ItemTouchBeganProc( MenuSpriteBase sprite )
		{
			ItemTouchBeganProc( sprite, false );
		}

		/// <summary>
		/// Ignored while the raid help dialog is open. A press counts when it comes from a command,
		/// when the row has no scroll, or when the scroll reports the touch as just begun.
		/// </summary>
		public void ItemTouchBeganProc( MenuSpriteBase sprite, bool is_command )
		{
			if( parent_state.GetPhase() == (int)MenuStateMission.PHASE.RAID_HELP_REQUEST )
			{
				return;
			}

			if( is_command || menu_scroll == null || menu_scroll.GetTouchState() == TouchScreen.TouchState.Began )
			{
				touch = true;
				MenuSprite ssSprite = sprite.GetComponent<MenuSprite>();
				ssSprite.Play( 10, 13, false );
			}
		}

		void ItemTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			ItemTouchEndedProc( sprite, state, false );
		}

		/// <summary>
		/// The release animation plays only if a press was recorded or the call is a command.
		/// select is set only on a real release, and SUB_WAIT reads it for the select row.
		/// </summary>
		public void ItemTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state, bool is_command )
		{
			if( parent_state.GetPhase() == (int)MenuStateMission.PHASE.RAID_HELP_REQUEST )
			{
				return;
			}
			
			MenuSprite ssSprite = sprite.GetComponent<MenuSprite>();

			if( is_command || touch )
			{
				touch = false;
				ssSprite.Play( 14, 19, false );

				if( state == TouchScreen.TouchState.Ended )
				{
					select = true;
				}
			}
		}
	}

	/// <summary>
	/// One mission row. Banner missions show only their banner image; other missions show their
	/// name, stamina cost, shortage mark and status icon.
	/// </summary>
	class SubInfo
	{
		public MenuSprite		sprite;
		public MenuText			title;
		public MenuText			cost_name;
		public MenuText			cost;
		public MenuSprite		lack_cost;
		public MenuSprite		state;
		public int				param_cost;
		private bool			touch;

		private MenuScroll	menu_scroll;

		public MenuCommon.BannerObject banner;

		/// <summary>
		/// Banner rows get the empty frame and a tiny collision. The SetSize call below then gives
		/// every row the same 540x110 touch area.
		/// </summary>
		public SubInfo( MissionData.Sub info, GameObject root, Texture tex, int layer, int index, Vector3 pos, MenuScroll scroll_obj, bool is_event )
		{
			banner = info.banner_obj;
			menu_scroll = scroll_obj;

			sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.SetPlayAtStart( false );
			if( is_event )
			{
				//バナーが登録されていたら
				if(banner != null)
				{
					sprite.ChangeAnime( "ssa/Menu/Mission/assets/mission_waku_NULL_anime_1_ssa", 1 );
				}
				//バナーなかったら
				else
				{
					sprite.ChangeAnime( "ssa/Menu/Mission/assets/mission_waku_event_ssa", 1 );
				}
			}
			else
			{
				sprite.ChangeAnime( "ssa/Menu/Mission/assets/mission_waku_bace_ssa", 1 );
			}

			sprite.transform.parent = root.transform;
			sprite.transform.localPosition = pos;

			// Normal rows take collision from the sprite's named part, while banner rows start
			// from a 1x1 rectangle.
			if(banner != null)
			{
				sprite.CreateCollisionRect( "sub_node" + index.ToString() , new Rect(0,0,1,1));
			}
			else
			{
				sprite.CreateCollision( "sub_node" + index.ToString(), "misson_waku2" );
			}
			TouchCollisionManager.Instance.SetSize( "sub_node" + index.ToString(), new Vector2( 540f, 110f ) );
			sprite.m_TouchBeganProc = ItemTouchBeganProc;
			sprite.m_TouchEndedProc = ItemTouchEndedProc;

			Transform anm_part1;

			// Text and icons hang off part_1 so they move with the row's animation.
			anm_part1 = sprite.GetSsSprite().GetPart( "part_1" ).CreateTransform();

			//バナーが登録されていたら
			if( banner != null )
			{
				//バナーサイズ変えとく
				banner.SetupImage(640,160);
				// The banner image is resized to 640x160 before being attached to the row's
				// animated part.
				banner.image.transform.parent = anm_part1.transform;
				banner.image.transform.localPosition = new Vector3( 0f, 0f, -2f);
			}
			else
			{
				// ミッション名称
				title = MenuSceneBase.InstantiateMenuText( anm_part1.gameObject ).GetComponent<MenuText>();
				title.transform.localPosition = new Vector3( -240f, 16f, -1f );
				title.SetCharacterSize(10f);
				title.SetAnchor( TextAnchor.UpperLeft );
				title.ChangeFont( "font/Custom/font_typeB" );
				title.SetText( info.name );

				// コスト名称
				param_cost = info.cost;
				// The cost font is chosen once here from stamina at build time; Update keeps it
				// current afterward.
				bool IsLack = IsLackCost();

				// 消費体力
				cost_name = MenuSceneBase.InstantiateMenuText( anm_part1.gameObject ).GetComponent<MenuText>();
				cost_name.SetAnchor( TextAnchor.MiddleCenter );
				cost_name.gameObject.transform.localPosition = new Vector3( 100f, -24f, -1f );
				cost_name.ChangeFont( IsLack ? "font/Custom/font_typeE" : "font/Custom/font_typeD" );
				cost_name.SetText( StringTable.Instance.GetText("menu_mission_en_cost") );
				cost_name.SetCharacterSize(7f);

				// コスト
				cost = MenuSceneBase.InstantiateMenuText( anm_part1.gameObject ).GetComponent<MenuText>();
				cost.ChangeFont( IsLack ? "font/Custom/font_typeE" : "font/Custom/font_typeD" );
				cost.SetAnchor( TextAnchor.MiddleRight );
				cost.gameObject.transform.localPosition = new Vector3( 215f, -18f, -1f );
				cost.SetNumber( info.cost, false );
				cost.SetCharacterSize(10f);

				// 消費体力
				lack_cost = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// The shortage mark starts idle; Update shows or hides it each frame.
				lack_cost.SetPlayAtStart( false );
				lack_cost.ChangeAnime( "ssa/Menu/Mission/assets/txt_EN_alert_anime_1_ssa", 1 );
				lack_cost.transform.parent = anm_part1;
				lack_cost.transform.localPosition = new Vector3( 0f, 0f, -5f );

				//新規NEWやCLEARのアイコン等等
				if( info.status == MissionTableBase.STATUS.NEW || info.status == MissionTableBase.STATUS.CLEAR )
				{
					// NEW and CLEAR statuses get an icon; any other status shows none.
					state = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				
					string ssa_name = ( info.status == MissionTableBase.STATUS.NEW ) ?
						"ssa/Menu/Mission/assets/icon_new_anime_1_ssa" :
						"ssa/Dialog/assets/icon_clear_anime_1_ssa";
						
					state.ChangeAnime( ssa_name, 0 );
				
					state.transform.parent = anm_part1;
					state.transform.localPosition = new Vector3( 195f, 37f, -1f );
				}
			}

			MenuSceneBase.SetLayer( sprite.gameObject, layer );
		}

		/// <summary>
		/// Banner rows have no cost texts, so they return early. Other rows switch font and the
		/// shortage mark to follow current stamina.
		/// </summary>
		public void Update()
		{
			//バナーが登録されていたら変わった文字列は更新必要がないので抜ける
			if( banner != null )
			{
				return;
			}

			bool IsLack = IsLackCost();
			cost_name.ChangeFont( IsLack ? "font/Custom/font_typeE" : "font/Custom/font_typeC" );
			cost.ChangeFont( IsLack ? "font/Custom/font_typeE" : "font/Custom/font_typeC" );
			lack_cost.SetRenderEnable( IsLack );
		}

		/// <summary>
		/// The cost is short only when it is strictly greater than current stamina: a cost of 10
		/// with 10 stamina is playable.
		/// </summary>
		private bool IsLackCost()
		{
			//端末体力値
			//スタミナあったらfalse
			return param_cost > UserStatusManager.GetUserStamina();
		}

		void ItemTouchBeganProc( MenuSpriteBase sprite )
		{
			ItemTouchBeganProc( sprite, false );
		}

		public void ItemTouchBeganProc( MenuSpriteBase sprite, bool is_command )
		{
			// A press counts only from a command or when the scroll reports the touch as just
			// begun, so a drag does not animate the row.
			if( is_command || menu_scroll.GetTouchState() == TouchScreen.TouchState.Began )
			{
				touch = true;
				MenuSprite ssSprite = sprite.GetComponent<MenuSprite>();
				ssSprite.Play( 10, 13, false );
				
			}
		}

		public void ItemTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			ItemTouchEndedProc( sprite, state, false );
		}

		/// <summary>
		/// Only plays the release animation. The mission choice itself comes from MenuScroll's
		/// touch index in SUB_WAIT.
		/// </summary>
		public void ItemTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state, bool is_command )
		{
			if( is_command || touch )
			{
				touch = false;
				MenuSprite ssSprite = sprite.GetComponent<MenuSprite>();
				ssSprite.Play( 14, 19, false );
			}
		}
	}

	// ------------------------------------------------------------------
	// public..
	public MenuStateMission( MenuSceneMain parent ) : base( parent )
	{
		// The circle menu is made visible as the state is created; Init may hide it again after a
		// battle.
		CircleMenu.Instance.SetVisible( true );
	}
	~MenuStateMission()
	{
	}

	/// <summary>
	/// Builds the state's root and web view, sets the title and return button, and picks the first
	/// phase from the battle result and the previous state.
	/// </summary>
	public override void Init()
	{
		m_Root = new GameObject( "State_Mission" );
		m_Root.transform.localPosition = new Vector3( 0, 0, 0 );

		// その他のリンク
		m_Webview = MenuWebViewWindow.CreateObject(m_Root , WebViewCallBack , MenuWebViewWindow.TYPE.FULLMENU);
		// The web view goes on the Top layer so it draws over the lists.
		UtilityFunc.SetLayerRecursively(m_Webview.gameObject,LayerMask.NameToLayer("Top"));

		// Coming back from party setup, the status display finishes opening; from anywhere else it
		// is shown as already open.
		if( m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.PartySetting )
		{
			StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN );		//状態表示、開くが全部終わるまで閉じないほうが良い
		}
		else
		{
			StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );		//状態表示、全て終わっている
		}

		StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.MISSION );

		// 戻るボタン
		m_ParentScene.SetReturnObjRenderEnable( true );
		m_RetButton = false;

		m_ShortHelpStr = StringTable.Instance.GetText("menu_shorthelp_001");

		CircleMenu.Instance.SetCategory( CircleMenu.Category.MISSION );

		// A nonzero mission result means a battle ended, so its end report is sent first and the
		// return button and circle menu stay hidden meanwhile. The SetPhase calls in the switch
		// below override this choice.
		if( BattleSetting.instance.m_MissionResult != 0)
		{
			m_MissionEnd_Id = BattleSetting.instance.m_MissionId;
			
			SetPhase( (int)PHASE.CONNECT_BTL_END );//戦闘終了通信を確認する
			SetRetButtonEnable(false);//戦闘終了報酬ダイアログで、戻るボタンと戻るXボタン表示を隠す
			CircleMenu.Instance.SetVisible(false);
		}else{
			SetPhase( (int)PHASE.CONNECT_GET_HELPMES );
		}

		// 前ステートによって処理を変更する
		MenuSceneMain.MenuState prev = m_ParentScene.GetPrevState();

		switch( prev )
		{
			// 戦国モードから
			case MenuSceneMain.MenuState.Story:

				// Returning from a story that was reached through the result screen runs the
				// stock-full check first.
				if( BattleSetting.instance.m_ResultVia == true )
				{
					BattleSetting.instance.m_ResultVia = false;
					SetPhase( (int)PHASE.HAVEMAX_CHECK );
				}

				SingletonMonoBehaviour<SoundPlayer>.Instance.playBGM( Sound.BGM.BGM_013 , true );

				break;

			// 部隊編成画面から
			case MenuSceneMain.MenuState.PartySetting:
				break;

			// リザルトから
			case MenuSceneMain.MenuState.Result:
				// From the result screen the stock-full check runs before the list, replacing any
				// phase chosen above.
				SetPhase( (int)PHASE.HAVEMAX_CHECK );
				BattleSetting.instance.Clear();
				break;
				
			// 自動出撃から
			case MenuSceneMain.MenuState.AutoBattle:
				BattleSetting.instance.Clear();
				break;

			// 他
			default:
				// チュートリアルからの場合はストーリーをクリアしない
				if(MenuTutorialManager.IsTutorialNow() && (prev == MenuSceneMain.MenuState.DataInit))
				{
				}
				else if(BattleSetting.instance.m_MissionResult == 0)
                {
					// The stored story is cleared unless this is the tutorial arriving from data
					// init or a battle result is pending.
					BattleSetting.instance.StoryClear();
                }

				BattleSetting.instance.Clear();
				break;
		}
		// Cleared on every entry so a stale flag cannot trigger the stock check on a later visit.
		BattleSetting.instance.m_ResultVia = false;

		// A "starting_page" parameter chooses the list; "event" selects the event list and any
		// other value the story list. Without it, the last mission type decides.
		if( m_ParentScene.ContainsTakeStateParam( "starting_page" ) )
		{
			string page = m_ParentScene.GetTakeStateParam( "starting_page" );
			if( page == "event" )
			{
				SetListType(LIST_TYPE.EVENT);
			}
			else
			{
				SetListType(LIST_TYPE.STORY);
			}
		}
		else
		{
			switch( BattleSetting.instance.m_MissionType )
			{
				case BattleSetting.MISSION_TYPE.NONE:
				case BattleSetting.MISSION_TYPE.STORY:
					SetListType(LIST_TYPE.STORY);
					break;

				case BattleSetting.MISSION_TYPE.EVENT:
					SetListType(LIST_TYPE.EVENT);
					break;
			}
		}

		//シーンのrenderQを変えるので画面白くなっちゃうからフェードを黒にしとく
		FadeControl.Instance.SetFadeColor( Color.black, false );
		// The fade-in starts here, while the list phases keep running underneath it.
		m_ParentScene.MenuFadeIn( 0.2f, 0.0f );

		SoundPlayer.GetInstance().playBGM( Sound.BGM.BGM_013 ,true );
	}

	/// <summary>
	/// Only records the press. MissionList polls the flag in MAIN_EMPTY, MAIN_WAIT and SUB_WAIT.
	/// </summary>
	public override void ProcReturnBtn()
	{
		// 戻るボタンが押された
		m_RetButton = true;
	}

	/// <summary>
	/// Outer phase machine. Network phases send their request when IsInitPhase() is true and move
	/// on from their callbacks.
	/// </summary>
	public override void Update()
	{
		switch( (PHASE)GetPhase() )
		{
			case PHASE.CONNECT_BTL_END:
				if( IsInitPhase() )
				{
					m_ParentScene.SetActiveConnecting(true);
					// Reports the end of mission m_MissionEnd_Id. Retry re-enters this phase so
					// the request is sent again.
					new ConnectMissionEnd( m_ParentScene, m_MissionEnd_Id , false, ( ConnectBase connect, ResponseData response ) => 
					{
						m_ParentScene.SetActiveConnecting( false );
						if( response.result )
						{
							// On success, battle save slot 0 is deleted and the lose tips dialog
							// follows.
							BattleSave.Delete(0);
							TipsManager.Instance.SetVisible( false );
							SetPhase( (int)PHASE.LOSE_TIPS );
						}
						else
						{
							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.DispMessageDialog( response.error , MenuMessageDialog.Type.Retry , delegate(bool isYes)
							{
								SetPhase((int)PHASE.CONNECT_BTL_END);
							});
						}
					});
				}
				break;
			// Once the lose dialog closes, the hidden return button and circle menu come back. A
			// state chosen in the dialog is entered with the active team index and Unit as the
			// back state; otherwise the mission list is fetched.
			case PHASE.LOSE_TIPS:
				if( IsInitPhase() )
				{
					TipsManager.Instance.OpenLoseDialog( false );
				}
				if( TipsManager.Instance.IsOpenLoseDialog() == false )
				{
					//戦闘終了報酬ダイアログで隠していた戻るボタンを表示に戻す
					SetRetButtonEnable(true);
					CircleMenu.Instance.SetVisible(true);					

					MenuSceneMain.MenuState state = TipsManager.Instance.CloseLoseDialog();
					if( state != MenuSceneMain.MenuState.None )
					{
						// int.Parse expects PartyUnitManager.active_team_index to hold a plain
						// integer string.
						m_ParentScene.SetGiveStateParam<int>( "SelectParty", int.Parse( PartyUnitManager.active_team_index ) );

						m_ParentScene.SetBackState( MenuSceneMain.MenuState.Unit );
						
						ReqChangeState( state );
						SetFinishState( true );
						SetPhase( (int)PHASE.END );
					}
					else
					{
						SetPhase( (int)PHASE.CONNECT_GET_HELPMES );
					}
				}
				break;

			// Same priority as BattleCheck: trail, then parts, then chip. With none full, it goes
			// on to fetch the mission list.
			case PHASE.HAVEMAX_CHECK:
				if( IsCheckTrailHaveMax() )
				{
					//背景を作成
					CreateBlackBack();

					// Input outside the dialog is blocked until a choice is made.
					CircleMenu.Instance.SetEnable(false);
					m_ParentScene.SetReturnObjRenderEnable( false );
					m_TrailHaveMax = MissionDialogBase.InstantiateDialogObject<MissionTrailHaveMax>().GetComponent<MissionTrailHaveMax>();
					m_TrailHaveMax.Init( m_Root );
					SetPhase( (int)PHASE.HAVEMAX_TRAIL );
				}
				else if( IsCheckPartsHaveMax() )
				{
					//背景を作成
					CreateBlackBack();

					CircleMenu.Instance.SetEnable(false);
					m_ParentScene.SetReturnObjRenderEnable( false );
					m_PartsHaveMax = MissionDialogBase.InstantiateDialogObject<MissionPartsHaveMax>().GetComponent<MissionPartsHaveMax>();
					m_PartsHaveMax.Init( m_Root );
					SetPhase( (int)PHASE.HAVEMAX_PARTS );
				}
				else if( IsCheckChipHaveMax() )
				{
					//背景を作成
					CreateBlackBack();

					CircleMenu.Instance.SetEnable(false);
					m_ParentScene.SetReturnObjRenderEnable( false );
					m_ChipHaveMax = MissionDialogBase.InstantiateDialogObject<MissionChipHaveMax>().GetComponent<MissionChipHaveMax>();
					m_ChipHaveMax.Init( m_Root );
					SetPhase( (int)PHASE.HAVEMAX_CHIP );
				}
				else
				{
					//全て確認が終わったら、ヘルプ要請の通信を行う
					SetPhase( (int)PHASE.CONNECT_GET_HELPMES );
				}
			break;

			// Each choice here requests its state directly and fades out, instead of going through
			// MissionList end types.
			case PHASE.HAVEMAX_TRAIL:
				if( m_TrailHaveMax.select != MissionDialogBase.SELECT.NONE )
				{
					if( m_TrailHaveMax.select == MissionDialogBase.SELECT.COMBINE )
					{
						ReqChangeState( MenuSceneMain.MenuState.Trail_Combine );
					}
					else if( m_TrailHaveMax.select == MissionDialogBase.SELECT.SELL )
					{
						m_ParentScene.SetGiveStateParam<int>( "SellMode", 0 );
						ReqChangeState( MenuSceneMain.MenuState.Trail_Sell );
					}
					else if( m_TrailHaveMax.select == MissionDialogBase.SELECT.ETC )
					{
						ReqChangeState( MenuSceneMain.MenuState.ShopMenu );
					}

					// The circle menu is enabled again before leaving through OUT.
					CircleMenu.Instance.SetEnable(true);
					m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
					SetPhase( (int)PHASE.OUT );
				}
				break;
			case PHASE.HAVEMAX_PARTS:
				if( m_PartsHaveMax.select != MissionDialogBase.SELECT.NONE )
				{
					if( m_PartsHaveMax.select == MissionDialogBase.SELECT.DEVELOP )
					{
						ReqChangeState( MenuSceneMain.MenuState.Trail_Develop );
					}
					else if( m_PartsHaveMax.select == MissionDialogBase.SELECT.SELL )
					{
						m_ParentScene.SetGiveStateParam<int>( "SellMode", 1 );
						ReqChangeState( MenuSceneMain.MenuState.Trail_Sell );
					}
					CircleMenu.Instance.SetEnable(true);
					m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
					SetPhase( (int)PHASE.OUT );
				}
				break;

			case PHASE.HAVEMAX_CHIP:
				if( m_ChipHaveMax.select != MissionDialogBase.SELECT.NONE )
				{
					if( m_ChipHaveMax.select == MissionDialogBase.SELECT.EQUIPCHIP )
					{
						ReqChangeState( MenuSceneMain.MenuState.Trail_EquipChip );
					}
					else if( m_ChipHaveMax.select == MissionDialogBase.SELECT.SELL )
					{
						m_ParentScene.SetGiveStateParam<int>( "SellMode", 2 );
						ReqChangeState( MenuSceneMain.MenuState.Trail_Sell );
					}
					else if( m_ChipHaveMax.select == MissionDialogBase.SELECT.ETC )
					{
						ReqChangeState( MenuSceneMain.MenuState.ShopMenu );
					}

					CircleMenu.Instance.SetEnable(true);
					m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
					SetPhase( (int)PHASE.OUT );
				}
				break;

			case PHASE.CONNECT_GET_HELPMES:
				if( IsInitPhase() )
				{
					//通信中は触れない
					m_ParentScene.SetButtonEnable(false);
					// Buttons and the circle menu stay disabled until the callback, so nothing is
					// touched during the request.
					CircleMenu.Instance.SetEnable(false);

					m_ParentScene.SetActiveConnecting( true );
					// Fetches the mission list. The response's event tab data becomes
					// m_EventOthersList before InitData and the banner load.
					new ConnectGetMissionList( m_ParentScene, ( ConnectBase connect, ResponseData response ) =>
					{
						m_ParentScene.SetButtonEnable(true);
						CircleMenu.Instance.SetEnable(true);
						m_ParentScene.SetActiveConnecting( false );
						
						if( response.result )
						{
							// The server's short message replaces the default help text only when
							// it is not empty.
							string shortmessage = ShortMessageManager.GetMessage( "mission" );
							if( shortmessage != string.Empty )
							{
								m_ShortHelpStr = shortmessage;
							}

							// イベントミッションデータ取得
							// @note データ受け取りはステートに持たせない
							
							JsonData missiondata = JsonDataExtensions.ToObject(response.data);
							// A response without JSON content skips parsing; the tables are still
							// initialised and loading still starts.
							if( missiondata != null && missiondata.GetJsonType() != JsonType.None)
							{
								JsonData EventMissionTabData = JsonDataExtensions.GetField(missiondata, "EventMissionTabData");
								// Each entry of the EventMissionTabData array is one tab: a
								// chapter banner plus its detail banners.
								if(EventMissionTabData != null && EventMissionTabData.GetJsonType() == JsonType.Array)
								{
									for(int i=0;i<EventMissionTabData.Count;i++)
									{
										JsonData data = EventMissionTabData[i];
										if(data.GetJsonType() != JsonType.None)
										{
											EventOthers others = new EventOthers();

											JsonData data2;

											// Missing fields keep "-1", which the checks below
											// treat as no banner.
											string imageId_Chapter = "-1";
											string jumpTo_Chapter = "-1";

											data2 = JsonDataExtensions.GetField(data, "banner_image_id");
											if(data2 !=null)
											{
												imageId_Chapter = data2.ToString();
											}

											data2 = JsonDataExtensions.GetField(data, "jump_to");
											if(data2 !=null)
											{
												jumpTo_Chapter = data2.ToString();
											}

											// Both "-1" and an empty id mean no chapter banner.
											if(imageId_Chapter != "-1" && imageId_Chapter != string.Empty)
											{
												others.chapterBanner = new MenuCommon.BannerObject(imageId_Chapter,jumpTo_Chapter);
											}
											else
											{
												others.chapterBanner = null;
											}

											// その他バナー取得
											JsonData EventMissionTabDetailData = JsonDataExtensions.GetField(data, "EventMissionTabDetailData");
											// Entries without a detail array are skipped entirely,
											// even when they have a chapter banner.
											if(EventMissionTabDetailData == null)continue;

											if(EventMissionTabDetailData.GetJsonType() != JsonType.Array)continue;
											for(int n = 0;n<EventMissionTabDetailData.Count;n++)
											{							
												string imageId = "-1";
												string jumpTo = "-1";

												data2 = JsonDataExtensions.GetField(EventMissionTabDetailData[n], "banner_image_id");
												if(data2 !=null)
												{
													imageId = data2.ToString();
												}

												data2 = JsonDataExtensions.GetField(EventMissionTabDetailData[n], "jump_to");
												if(data2 !=null)
												{
													jumpTo = data2.ToString();
												}

												// Detail banners with no image id are dropped; the
												// others keep their jump target, which may be "-1".
												if(imageId != "-1" && imageId != string.Empty)
												{
													MenuCommon.BannerObject item = new MenuCommon.BannerObject(imageId,jumpTo);
													others.itemList.Add(item);												
												}
											}

											// Only tabs with a chapter banner are kept, which
											// guarantees a non-null chapterBanner for Load,
											// IsLoaded and IsError.
											if(imageId_Chapter != string.Empty && imageId_Chapter != "-1")
											{
												m_EventOthersList.Add(others);
											}
										}
									}
								}
							}

							// Builds the tables now so LOAD_START can read banner ids from
							// m_EventTable.
							InitData();
							
							SetPhase( (int)PHASE.LOAD_START ); // ローディング始め
						}
						else
						{
							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.MessageDialogUseBG();
							m_ParentScene.DispMessageDialog( response.error , MenuMessageDialog.Type.Retry , delegate(bool isYes)
							{
								SetPhase((int)PHASE.CONNECT_GET_HELPMES);
							});
						}

					} );
				}
			break;

			// Collects every event chapter's banner id, skipping null, empty and "-1", and starts
			// one asynchronous load per key. EventOthers banners load through their own objects.
			case PHASE.LOAD_START:
				m_IsResourceError = false;
				m_LoadedNum = 0;

				int count = m_EventTable.GetEventStoryNum();
				for(int i = 0;i<count;i++)
				{
					string name = m_EventTable.Get(i).banner_image_id;
					// A banner id shared by several chapters is added once, so it is loaded once.
					if(name == null)
						continue;
					if(name == string.Empty)
						continue;
					if(name == "-1")
						continue;

					if (!m_EventChapterBanner.ContainsKey(name))
					{
						m_EventChapterBanner.Add(name, null);
					}
				}

				// The loading indicator stays on until LOAD_WAIT sees every load finish.
				m_ParentScene.SetActiveLoading(true);
				foreach (KeyValuePair<string, Texture> pair in m_EventChapterBanner)
				{
					// Each callback counts toward m_LoadedNum whether or not it succeeded. A
					// texture is stored only if the loaded asset's name matches a key.
					AssetBundleManager.LoadResource(pair.Key, (UnityEngine.Object res) => {
						m_LoadedNum++;
						if (res == null) {
							m_IsResourceError = true;
						} else {
							string lod_data_path = res.name;
							if (m_EventChapterBanner.ContainsKey(lod_data_path)) {
								m_EventChapterBanner[lod_data_path] = res as Texture2D;
							}
						}
					}, AssetBundleManager.TYPE.AD_HOC);
				}

				// その他のリンク
				foreach(EventOthers other in m_EventOthersList)
				{
					// Starts the chapter and item banners of every server tab.
					other.Load();
				}

				SetPhase((int)PHASE.LOAD_WAIT);
			break;

			// Waits until the callback count reaches the number of keys and every EventOthers
			// reports loaded. Any failure shows a retry dialog that runs LOAD_START again.
			case PHASE.LOAD_WAIT:
				bool Loadflag = true;
				// With no event banners the count is 0 and this check passes at once.
				if (m_LoadedNum < m_EventChapterBanner.Count)
				{
					Loadflag = false;
				}
				foreach(EventOthers other in m_EventOthersList)
				{
					if(!other.IsLoaded())
					{
						Loadflag = false;
					}
				}

				if(!Loadflag)
					break;

				m_ParentScene.SetActiveLoading(false);
				// Errors from the table banners and from any tab banner are combined into one
				// result.
				bool isError = m_IsResourceError;
				foreach(EventOthers other in m_EventOthersList)
				{
					if(other.IsError())
					{
						isError = true;
					}
				}
				if( isError )
				{
					// リソースエラー
					Debug.Log("MenuStateMission ResourceLoadError...");
					// LOAD_ERROR has no case, so the state idles until the retry callback sets
					// LOAD_START.
					SetPhase((int)PHASE.LOAD_ERROR);
					m_ParentScene.DispMessageDialog( StringTable.Instance.GetText("dialog_text_resource_error") , MenuMessageDialog.Type.Retry , delegate(bool isYes)
					{
						SetPhase((int)PHASE.LOAD_START);
					}, 0 );
				}
				else
				{
					// Tab chapter banners are copied into the dictionary under their image names
					// so MainInfo can find them; existing keys keep their texture.
					count = m_EventOthersList.Count;
					for(int i = 0;i<count;i++)
					{
						string name = m_EventOthersList[i].chapterBanner.imageName;
						if (!m_EventChapterBanner.ContainsKey(name))
						{
							m_EventChapterBanner.Add(name, m_EventOthersList[i].chapterBanner.tex);
						}
					}

					//ダウンロード完了
					SetPhase( (int)PHASE.IN );

					Debug.Log("MenuStateMission LoadComplete!");
				}
			break;
			// Rebuilds the mission data, drops a stored event story that no longer exists, creates
			// the switch buttons and starts CHANGE_LIST.
			case PHASE.IN:
				//ミッションデータを初期化
				InitData();
				// If the last played event is gone, the stored story is cleared so Init does not
				// try to reopen it.
				if( BattleSetting.instance.m_MissionType == BattleSetting.MISSION_TYPE.EVENT )
				{
					if( m_EventTable.IsEventExist( BattleSetting.instance.m_StoryId ) == false )
					{
						BattleSetting.instance.StoryClear();
					}
				}

				// InitSprite runs while m_ListType still holds the wanted list, so the button
				// animations match it before the flip below.
				InitSprite();

				// フェーズ変更
				SetPhase( (int)PHASE.CHANGE_LIST );



				// リストの初期値が変わる点に注意
				if(m_ListType == LIST_TYPE.EVENT)
				{
					//ChangeListで切り替わるので、逆の種類を設定しておく
					m_ListType = LIST_TYPE.STORY;
					// Opening on the event list goes through TIME to fetch server time; opening on
					// the story list builds at once.
					m_SubPhase = SUB_PHASE.TIME;
				}
				else
				{
					m_ListType = LIST_TYPE.EVENT;
					m_SubPhase = SUB_PHASE.IN;
				}
			break;
			// Polls the raid help dialog. GoHelpList moves to the raid help list; any other close
			// returns to WAIT and restores the return button and circle menu.
			case PHASE.RAID_HELP_REQUEST:
				if( m_RaidHelpRequest.IsClose() )
				{
					if( m_RaidHelpRequest.GetCloseEvent() == RaidInfomation.NewHelpRequestDialog.CloseEvent.GoHelpList )
					{
						ReqChangeState( MenuSceneMain.MenuState.Raid_HelpList );
						StateOut();
					}
					else
					{
						SetPhase( (int)PHASE.WAIT );
						SetRetButtonEnable(true);
						CircleMenu.Instance.SetEnable(true);
					}
				}
				break;

			case PHASE.WAIT:
				//救援依頼通知ダイアログ表示
				if(IsInitPhase() && RaidStatusManager.Player.m_IsNewHelpDialog)
				{
					// The flag is cleared first so the notice is shown once. It appears only on
					// entry to WAIT, before the list is updated.
					RaidStatusManager.Player.m_IsNewHelpDialog = false;

					LogManager.AddLog(LogFormat.RaidNewHelpDialog());
					SetPhase((int)PHASE.RAID_HELP_REQUEST);
					m_RaidHelpRequest = RaidInfomation.NewHelpRequestDialog.Create(m_Root);
					m_RaidHelpRequest.OpenDialogWindow(0.2f);
					SetRetButtonEnable(false);
					CircleMenu.Instance.SetEnable(false);
					break;
				}

				// リストの処理
				if( m_MissionList.Update() )
				{
					// The mission type and the chosen chapter's data index are stored, so coming
					// back reopens that chapter through MissionList.Init(m_StoryIndex).
					BattleSetting.instance.m_MissionType = ( m_ListType == LIST_TYPE.STORY ) ? BattleSetting.MISSION_TYPE.STORY : BattleSetting.MISSION_TYPE.EVENT;
					BattleSetting.instance.m_StoryIndex = m_MissionList.GetMainSelectIndex();

					// Maps the list's end type to the next state. Most branches fade out and wait
					// in OUT; SALLY goes to SELECT_LIST to save the mission.
					switch( m_MissionList.GetEndType() )
					{
					case MissionList.END_TYPE.STORY:
						// Passes the story id to play and sets Mission as the back state so the
						// story returns here.
						BattleSetting.instance.m_StoryId = m_MissionList.GetSelectMissionStoryId();
						m_ParentScene.SetGiveStateParam<int>( "PlayStoryId", m_MissionList.GetSelectStoryId() );
						m_ParentScene.SetBackState( MenuSceneMain.MenuState.Mission );
						ReqChangeState( MenuSceneMain.MenuState.Story );
						SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade( 0.0f, 0.5f );

						//ストーリーに飛ぶとシーン自体破棄されて黒くなっちゃうので
						//シーンは戻った時用に生かしておいて配下を透明動画させる
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );

						SetPhase( (int)PHASE.OUT );
					break;
					case MissionList.END_TYPE.SHOP:
						m_ParentScene.SetBackState( MenuSceneMain.MenuState.Mission );
						ReqChangeState( MenuSceneMain.MenuState.Shop );
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
						SetPhase( (int)PHASE.OUT );
					break;
					case MissionList.END_TYPE.COMBINE:
						ReqChangeState( MenuSceneMain.MenuState.Trail_Combine );
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
						SetPhase( (int)PHASE.OUT );
					break;
					
					case MissionList.END_TYPE.SELL:
						ReqChangeState( MenuSceneMain.MenuState.Trail_Sell );
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
						SetPhase( (int)PHASE.OUT );
						break;
						
					case MissionList.END_TYPE.ETC:
						ReqChangeState( MenuSceneMain.MenuState.ShopMenu );
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
						SetPhase( (int)PHASE.OUT );
						break;
						
					case MissionList.END_TYPE.DEVELOP:
						ReqChangeState( MenuSceneMain.MenuState.Trail_Develop );
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
						SetPhase( (int)PHASE.OUT );
						break;
					case MissionList.END_TYPE.EQUIPCHIP:
						ReqChangeState( MenuSceneMain.MenuState.Trail_EquipChip );
						m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
						SetPhase( (int)PHASE.OUT );
						break;
					// StateOut slides everything out and sets OUT before Home is requested.
					case MissionList.END_TYPE.HOME:
						StateOut();
						ReqChangeState( MenuSceneMain.MenuState.Home );
						SetPhase( (int)PHASE.OUT );
					break;	
					
					// BattleCheck passed; SELECT_LIST copies the mission fields next frame.
					case MissionList.END_TYPE.SALLY:
						SetPhase( (int)PHASE.SELECT_LIST );
					break;

					//バナー遷移でステート指定のとき
					case MissionList.END_TYPE.GO_STATE:
						// The target state was already requested in SelectBannerObj, so only the
						// slide-out remains.
						StateOut();
						SetPhase( (int)PHASE.OUT );
					break;

					}
				}
				
				//--------------------
				// 以下アニメ管理
				
				if( m_StorySelect != null)
				{
					// While neither button is pressed, the button for the current list plays
					// frames 0-9 and the other plays 20-29; each restarts only after its animation
					// ends.
					TouchScreen.TouchState state = TouchCollisionManager.Instance.GetCollisionState( m_StorySelect.GetCollisionName() );
					if( state == TouchScreen.TouchState.Began )
					{
						// 制御なし
					}
					else if( state == TouchScreen.TouchState.None )
					{
						// 選択されている
						if( m_ListType == LIST_TYPE.STORY )
						{
							if(!m_StorySelect.IsAnimPlaying())
							{
								m_StorySelect.Play( 0, 9,false );
							}
						}
						else
						{
							// 未選択の場合
							if(!m_StorySelect.IsAnimPlaying())
							{
								m_StorySelect.Play( 20, 29,false );
							}
						}
					}
				}
				if( m_EventSelect != null)
				{
					TouchScreen.TouchState state = TouchCollisionManager.Instance.GetCollisionState( m_EventSelect.GetCollisionName() );
					if( state == TouchScreen.TouchState.Began )
					{
						// 制御なし
					}
					else if( state == TouchScreen.TouchState.None )
					{
						// 非選択状態
						if( m_ListType == LIST_TYPE.EVENT )
						{
							if(!m_EventSelect.IsAnimPlaying())
							{
								m_EventSelect.Play( 0, 9,false );
							}
						}
						else
						{
							if(!m_EventSelect.IsAnimPlaying())
							{
								m_EventSelect.Play( 20, 29,false );
							}
						}
					}
				}
				break;

			case PHASE.SELECT_LIST:
				// 必要なデータを保存
				BattleSetting.instance.m_MissionId = m_MissionList.GetSelectMissionId();
				// These fields describe the mission chosen in SUB_WAIT and are read by party setup
				// and battle.
				BattleSetting.instance.m_MissionClear = m_MissionList.GetSelectMissionClear();
				BattleSetting.instance.m_MissionCost = m_MissionList.GetSelectMissionCost();
				BattleSetting.instance.m_StoryId = m_MissionList.GetSelectMissionStoryId();
				BattleSetting.instance.m_StageId = m_MissionList.GetSelectMissionStageId();
				BattleSetting.instance.m_MissionClearItem = m_MissionList.GetSelectMissionClearItemId();
				BattleSetting.instance.m_IsMissionTimeLimit = m_MissionList.GetSelectMissionTimeLimit();

				//ミッションクリア済みなら自動戦闘だせる
				MenuStatePartySetting.m_AutoBtlEnable = (m_MissionList.GetSelectMissionStatus() == MissionTableBase.STATUS.CLEAR );
				// Auto battle is allowed only for a mission already cleared.
				ReqChangeState( MenuSceneMain.MenuState.PartySetting );
				SetFinishState( true );
				SetPhase( (int)PHASE.END );
			break;

			// ChangeList is called every frame until its END step reports the new list has stopped
			// moving.
			case PHASE.CHANGE_LIST:
				if( ChangeList() )
				{
					m_SubPhase = SUB_PHASE.START;
					SetPhase( (int)PHASE.WAIT );
				}
			break;

			case PHASE.OUT:
				// The state waits StateChangeSec seconds after entering OUT for the slide or fade
				// before finishing.
				if( GetPhaseSec() > StateChangeSec )
				{
					MenuSceneMain.MenuState next_state = GetChangeState();
					// Leaving for anywhere except party setup or a story, and outside the
					// tutorial, resets the stored mission type to STORY and clears the stored
					// story, so the next visit starts fresh.
					if( next_state == MenuSceneMain.MenuState.PartySetting ||
						next_state == MenuSceneMain.MenuState.Story  ||
						MenuTutorialManager.IsTutorialNow() == true )
					{
						// ストーリータイプを変更しない
					}
					else
					{
						// ストーリータイプを変更
						BattleSetting.instance.m_MissionType = BattleSetting.MISSION_TYPE.STORY;
						BattleSetting.instance.StoryClear();
					}

					SetFinishState( true );
					SetPhase( (int)PHASE.END );
				}
			break;
		}
	}

	public override void StateOut()
	{
		// 隠す
		m_ShortHelp.SetText( string.Empty );
		// The switch buttons and the list slide out together; the list may be null during loading.
		EndListOut();

		if( m_MissionList != null )
		{
			m_MissionList.ListOut();
		}

		SetPhase( (int)PHASE.OUT );
	}

	public override void Destroy()
	{
		CircleMenu.Instance.SetEnable(true);

		// Destroying the root also destroys every list, button, dialog and plate built under it.
		UnityEngine.Object.Destroy( m_Root );
		m_Root = null;
	}

	// Webビューのコールバック
	public void WebViewCallBack( string str )
	{
		// A string that maps to no state leaves the web view open and changes nothing.
		MenuSceneMain.MenuState state = MenuSceneMain.GetWebviewNextState( str , m_ParentScene );
		if( state == MenuSceneMain.MenuState.None )
		{
			return;
		}

		//パースして次のステートを取得
		ReqChangeState( state );

		m_Webview.Close();
		StateOut();
	}
	// ------------------------------------------------------------------
	// private...
	/**
		ミッションの情報の初期化
	 */
	private void InitData()
	{
		// Rebuilds both data sets from fresh table objects. It runs after the list fetch and again
		// in IN.
		m_StoryTable = new StoryMissionTable();
		m_StoryMissionData = new MissionData();
		SetMissionData( m_StoryTable, ref m_StoryMissionData, false );
		// Chapter number 1 takes its epilogue from the tutorial setting instead of the table.
		for( int i = 0; i < m_StoryMissionData.GetMainNum(); i++ )
		{
			if( m_StoryMissionData.list[i].number == 1 )
			{
				m_StoryMissionData.list[i].epilogue = StoryMissionTable.GetTutorialEpilogue();
			}
		}

		m_EventTable = new EventMissionTable();
		m_EventMissionData = new MissionData();
		SetMissionData( m_EventTable, ref m_EventMissionData, true );
	}

	/**
		ミッションの情報をセットする
	 */
	private void SetMissionData( MissionTableBase table, ref MissionData mission_data, bool is_event )
	{
		// その他のリンク
		if(is_event && m_EventOthersList.Count > 0)
		{
			// Event data only: each server tab becomes an OTHERS chapter first in the list.
			// Display order is reversed, so these rows appear at the bottom under the table
			// chapters.
			for(int i=0;i<m_EventOthersList.Count;i++)
			{
				EventOthers others = m_EventOthersList[i];

				// Prologue, epilogue and times are -1, so no story button appears and
				// IsHeldOverTime never blocks these rows.
				MissionData.Main new_data = new MissionData.Main();
				new_data.type = MissionData.MAIN_TYPE.OTHERS;
				new_data.number = i;					// 章番号
				new_data.new_flag = false;				// NEWフラグ
				new_data.clear = 0;						// 達成度
				new_data.is_event = is_event;			// イベントか否か
				new_data.prologue = -1;					// プロローグ
				new_data.epilogue = -1;					// エピローグ
				
				new_data.banner_obj = others.chapterBanner;		// バナー（ゲーム仕様なので、あくまでも表示は章）
				new_data.start_time = -1;				// 開始時間
				new_data.end_time = -1;	    			// 終了時間

				for(int n=0;n<others.itemList.Count;n++)
				{
					MissionData.Sub new_data_sub = new MissionData.Sub();
					new_data_sub.number = n;							// ミッション番号
					new_data_sub.banner_obj = others.itemList[n];			// バナー情報

					new_data.list.Add( new_data_sub );
				}

				mission_data.list.Add( new_data );
			}
		}

		// If the table fails to load, only the OTHERS rows, if any, are present.
		if( table.Load() )
		{
			for( int i = 0; i < table.Length(); i++ )
			{
				// 章情報
				StoryMissionData story = table.Get( i );

				MissionData.Main new_data = new MissionData.Main();
				new_data.type = MissionData.MAIN_TYPE.CHAPTER;
				new_data.number = story.id;
				// Name keys use the id padded to four digits: id 12 reads "story_name_0012".
				new_data.name = StringTable.Instance.GetText( "story_name_" + string.Format( "{0:0000}", story.id ) );
				new_data.new_flag = ( story.status == MissionTableBase.STATUS.NEW );
				new_data.clear = 0;
				new_data.is_event = is_event;
				new_data.prologue = story.prologue_id;
				new_data.epilogue = story.epilogue_id;
				new_data.start_time = story.start_time;
				new_data.end_time = story.end_time;

				if( story.banner_image_id != "-1" && story.banner_image_id != string.Empty )
				{
					new_data.banner_obj = new MenuCommon.BannerObject( story.banner_image_id , "-1");
				}
				else
				{
					new_data.banner_obj = null;
				}

				// ミッション情報
				int clear_num = 0;
				for( int j = 0; j < story.mission_list.Count; j++ )
				{
					MissionData.Sub new_data_sub = new MissionData.Sub();
					new_data_sub.number = story.mission_list[j].id;
					new_data_sub.name = StringTable.Instance.GetText( "mission_name_" + string.Format( "{0:0000}", story.mission_list[j].id ) );
					new_data_sub.cost = story.mission_list[j].cost;
					new_data_sub.clear_type = story.mission_list[j].clear;
					new_data_sub.status = story.mission_list[j].status;
					new_data_sub.stage = story.mission_list[j].stage;
					new_data_sub.clear_item = story.mission_list[j].clear_item;
					new_data_sub.time_limit = story.mission_list[j].time_limit;


					if( story.mission_list[j].status == MissionTableBase.STATUS.CLEAR )
					{
						// Each cleared mission adds 100 / all_mission_num in integer division.
						// With 3 missions and 2 cleared this gives 33+33 = 66. A zero
						// all_mission_num throws DivideByZeroException here once any mission is
						// CLEAR.
						new_data.clear += 100 / story.all_mission_num;
						clear_num++;
					}

					new_data.list.Add( new_data_sub );
				}

				// 全てクリアしている場合は100%
				if ( clear_num == story.mission_list.Count )
				{
					// All cleared is forced to 100, because 3*33 would give only 99. A chapter
					// with no missions also counts as 100.
					new_data.clear = 100;
				}

				// An event chapter whose epilogue has been watched counts as complete, which keeps
				// its epilogue button available.
				if( is_event )
				{
					// エピローグを見終わっている場合は100にする
					MissionTableBase.STORY_STATE state = MissionTableBase.GetStoryState( new_data.number );
					if( state == MissionTableBase.STORY_STATE.FINISH_EPILOGUE )
					{
						new_data.clear = 100;
					}
				}

				mission_data.list.Add( new_data );
			}
		}
	}

	/**
		リスト初期化
	 */
	private void InitSprite()
	{
		// リスト表示背景
		GameObject scrollObj = MenuSceneBase.InstantiateMenuScroll();
		// The scroll is created with zero sizes; MissionList sets its camera and height when it
		// builds each list.
		scrollObj.transform.parent = m_Root.transform;
		MenuScroll ms = scrollObj.GetComponent<MenuScroll>();
		ms.Create( MenuSceneBase.GetLayerScrollMenu(), 0.0f, new Vector2( 0, 0 ), new Vector2( 0, 0 ), false );

		// 選択ロック
		m_SelectRoot = new GameObject("SelectRoot");
		m_SelectRoot.transform.parent = m_Root.transform;
		m_SelectIn = false;

		Vector3 pos;

		// ストーリーを選択
		m_StorySelect = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		// Both switch buttons share one local position and overlap. Their touch areas are
		// separated below, and their z order is swapped when touched.
		m_StorySelect.ChangeAnime( "ssa/Menu/Mission/assets/button_story_ssa", 0 );
		pos = m_StorySelect.transform.localPosition;
		pos.x = -250;
		pos.y = 470;
		pos.z = -20;
		m_StorySelect.transform.localPosition = pos;
		m_StorySelect.transform.parent = m_SelectRoot.transform;	
		m_StorySelect.CreateCollision( STORY_COL );
		m_StorySelect.m_TouchBeganProc = ChangeTouchBeganProc;
		m_StorySelect.m_TouchEndedProc = StoryChangeTouchEndedProc;


		// イベントを選択
		m_EventSelect = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_EventSelect.ChangeAnime( "ssa/Menu/Mission/assets/button_event_ssa", 0 );
		pos = m_EventSelect.transform.localPosition;
		pos.x = -250;
		pos.y = 470;
		pos.z = -20;
		m_EventSelect.transform.localPosition = pos;
		m_EventSelect.transform.parent = m_SelectRoot.transform;	
		m_EventSelect.CreateCollision( EVENT_COL );
		m_EventSelect.m_TouchBeganProc = ChangeTouchBeganProc;
		m_EventSelect.m_TouchEndedProc = EventChangeTouchEndedProc;

		// イベント開催アイコン
		m_EventOpenIcon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_EventOpenIcon.ChangeAnime( "ssa/Menu/Mission/assets/icon_event_anime_1_ssa", 0 );
		pos = m_EventOpenIcon.transform.localPosition;
		pos.x = 180;	
		pos.y = 245;	
		pos.z = -30;
		
		
		
		m_EventOpenIcon.transform.localPosition = pos;
		m_EventOpenIcon.transform.parent = m_SelectRoot.transform;

		// The event icon shows whenever the event data has any chapter, OTHERS rows included.
		if(m_EventMissionData.GetMainNum() > 0)
		{
			m_EventOpenIcon.gameObject.SetActive(true);
		}
		else
		{
			m_EventOpenIcon.gameObject.SetActive(false);
		}

		{
			TouchCollisionManager touchMng = TouchCollisionManager.Instance;
			
			//中心からずれているので少しコリジョンを調整する
			string eventId = m_EventSelect.GetCollisionName();
			Vector2 size = touchMng.GetSize( eventId );
			touchMng.SetSize( eventId, new Vector2( size.x -8f, size.y ) );
			// Each collision is narrowed by 8 units and moved to its own spot, so the overlapping
			// sprites get separate touch areas.
			touchMng.SetPosition( eventId, new Vector2( 355f, -212f ) );
			
			//中心からずれているので少しコリジョンを調整する
			string storyId = m_StorySelect.GetCollisionName();
			size = touchMng.GetSize( storyId );
			touchMng.SetSize( storyId, new Vector2( size.x -8f, size.y ) );
			touchMng.SetPosition( storyId, new Vector2( 140f, -212f ) );
		}

		// ショートヘルプ
		m_ShortHelp = ShortHelp.Create( m_SelectRoot );
		m_ShortHelp.SetText( m_ShortHelpStr );
		m_ShortHelp.SetYPos( 340f );
		m_ShortHelp.SetVisible( false );
		m_ShortHelp.SetMovingFlg( true );

		// The select root stays hidden until InitListIn slides it in.
		m_SelectRoot.SetActive( false );

		// The current list's button starts on frames 0-9 and the other on 20-29.
		if( m_ListType == 0 )
		{
			m_StorySelect.Play( 0, 9,false );
			m_EventSelect.Play( 20, 29,false );
		}
		else if( m_ListType == LIST_TYPE.EVENT )
		{
			m_StorySelect.Play( 20, 29 ,false);
			m_EventSelect.Play( 0, 9 ,false);
		}
	}

	/**
		リスト変更
	 */
	private bool ChangeList()
	{
		// Driven each frame from CHANGE_LIST and returns true when the new list is in place.
		// m_ListType holds the list being left, and IN flips it.
		switch( m_SubPhase )
		{
		case SUB_PHASE.START:
			if( m_MissionList != null )
			{
				m_MissionList.ListOut();
			}

			m_SubPhase = SUB_PHASE.OUT;
			break;
		case SUB_PHASE.OUT:
			// The old list is destroyed only after the parent's movement has finished.
			if( !IsListMove() )
			{
				if( m_MissionList != null )
				{
					m_MissionList.Destroy();
					m_MissionList = null;
				}

				if( m_ListType == LIST_TYPE.STORY )
				{
					// Leaving the story list means building the event list, which needs server
					// time; the request is skipped when server time is already usable.
					if(GameTimer.IsUseableServerTime())
					{
						m_SubPhase = SUB_PHASE.IN;
					}
					else
					{
						m_SubPhase = SUB_PHASE.TIME;
					}
				}
				else
				{
					m_SubPhase = SUB_PHASE.IN;
				}
			}
			break;
		case SUB_PHASE.TIME:
			m_SubPhase = SUB_PHASE.TIME_WAIT;
			m_ParentScene.SetActiveConnecting(true);
			new ConnectGetTime( m_ParentScene, ( ConnectBase connect, ResponseData response ) => 
			{
				m_ParentScene.SetActiveConnecting( false );
				
				// The failure flag is passed to the upcoming dialog if the event list turns out
				// empty.
				m_GetEventFailed = !response.result;

				if( response.result )
				{
					m_SubPhase = SUB_PHASE.IN;
				}
				else
				{
					m_SubPhase = SUB_PHASE.TIME_ERROR;
					// After a time error the OK button still goes on to IN, so the event list is
					// built anyway.
					m_ParentScene.DispMessageDialog( response.error , MenuMessageDialog.Type.Ok , delegate(bool isYes)
					{
						m_SubPhase = SUB_PHASE.IN;
					} );
				}
			} );
			break;
		case SUB_PHASE.IN:

			m_MissionList = new MissionList();
			if( m_ListType == LIST_TYPE.STORY )
			{
				// The event data is rebuilt from the table each time it is shown, so entries added
				// earlier are not duplicated.
				m_EventMissionData.list.Clear();
				SetMissionData( m_EventTable, ref m_EventMissionData ,true);
				m_MissionList.SetUpList( this, m_Root, m_EventMissionData,"ssa/Menu/Mission/mission_menu_01" );
				SetListType(LIST_TYPE.EVENT);
			}
			else if( m_ListType == LIST_TYPE.EVENT)
			{
				m_MissionList.SetUpList( this, m_Root, m_StoryMissionData, "ssa/Menu/Mission/mission_menu_01" );
				SetListType(LIST_TYPE.STORY);
			}

			if(m_EventMissionData.GetMainNum() > 0)
			{
				m_EventOpenIcon.gameObject.SetActive(true);
			}
			else
			{
				m_EventOpenIcon.gameObject.SetActive(false);
			}

			// A stored story index of -1 opens the chapter list; any other value reopens that
			// chapter's missions.
			m_MissionList.Init( BattleSetting.instance.m_StoryIndex );
			
			m_SubPhase = SUB_PHASE.END;
			break;
		case SUB_PHASE.END:
			// 動いていない
			if( !IsListMove() )
			{
				return true;
			}
			break;
		}

		return false;
	}

	/**
		リストの種類を変えるとき
	 */
	private void SetListType(LIST_TYPE type)
	{
		// Sets the type and logs a code that differs for story and event.
		m_ListType = type;
		if(m_ListType == LIST_TYPE.STORY)
		{
			LogManager.AddLog(LogFormat.ResultsPointId("49" , string.Empty));
		}
		else if(m_ListType == LIST_TYPE.EVENT)
		{
			LogManager.AddLog(LogFormat.ResultsPointId("50" , string.Empty));
		}
	}

	/**
		戻るボタン表示の設定
	*/
	private void SetRetButtonEnable( bool enable )
	{
		m_ParentScene.SetReturnObjRenderEnable( enable );
		// Clears any return press recorded earlier, so it cannot act after the button is shown
		// again.
		m_RetButton = false;
	}

	/**
		選択ロックリストの開閉
	 */
	private void ListIn( GameObject root, int num = LIST_NUM )
	{
		// Lists slide in from the left with a 0.014 step between items.
		ListItemIn( root, num, MenuStateBase.DIR.LEFT, 0.014f, false, true );
	}

	private void ListOut( GameObject root, int num = LIST_NUM )
	{
		// Lists slide out to the left with a 0.013 step between items, always over LIST_NUM items.
		ListItemOut( root, LIST_NUM, MenuStateBase.DIR.LEFT, 0.013f, false, true );
	}

	/**
		初期リストイン
	 */
	private void InitListIn()
	{
		// Shows the short help and slides in the select root over LIST_NUM+1 items, once per state
		// instance.
		if ( !m_SelectIn )
		{
			// ショートヘルトを表示
			m_ShortHelp.SetMovingFlg( true );
			m_ShortHelp.SetVisible( true );

			m_SelectIn = true;
			m_SelectRoot.SetActive( true );
			ListItemIn( m_SelectRoot, LIST_NUM + 1, MenuStateBase.DIR.LEFT, 0.013f, false, true );
			m_ShortHelp.UpdateView();
		}
	}

	/**
		リストアウト
	 */
	private void EndListOut()
	{
		// Counterpart of InitListIn, over the same LIST_NUM+1 items.
		ListItemOut( m_SelectRoot, LIST_NUM + 1, MenuStateBase.DIR.LEFT, 0.013f, false, true );
	}

	/**
		リスト移動中か
	 */
	private bool IsListMove()
	{
		// List movement is judged by the base state's fade flag, which the slide helpers use.
		return IsFade();
	}

	/**
		リスト変更中か
	 */
	private bool IsListChange()
	{
		// Switching lists is allowed only while in WAIT with nothing moving.
		return ( GetPhase() == (int)PHASE.WAIT && !IsListMove() );
	}

	/**
		エネルギー超過か
	 */
	private bool IsCheckLimitEnergy( int cost )
	{
		//エネルギー超過か
		int energyMax = UserStatusManager.GetUserStaminaMax();

		// Returns false when the cost exceeds maximum stamina: maximum 100 and cost 120 fails,
		// while a cost equal to the maximum passes.
		if(energyMax < cost)
		{
			//エネルギー超過
			return false;
		}
		
		//エネルギー超過してない
		return true;
	}

	/**
		体力が足りているか
	 */
	private bool IsCheckEnergy( int cost )
	{
		//--------------------
		//	Start : 体力はUserStatusManagerで管理する
		
		int energy = UserStatusManager.GetUserStamina();
		// Stamina equal to the cost is enough.
		if ( energy< cost )
		{
			//バトルが出来ない
			return false;
		}
		
		return true;
	}

	/**
		装備数が最大か
	 */
	private bool IsCheckTrailHaveMax()
	{
		// The argument 0 is passed unchanged to each of the three stock checks.
		return UserStatusManager.IsTrailHaveMax( 0 );
	}

	/**
		パーツが最大か
	 */
	private bool IsCheckPartsHaveMax()
	{
		return UserStatusManager.IsPartsHaveMax( 0 );
	}

	/**
		チップが最大か
	 */
	private bool IsCheckChipHaveMax()
	{
		return UserStatusManager.IsChipHaveMax( 0 );
	}

	/**
		開催時間
	*/
	private bool IsHeldOverTime( long start_time, long end_time )
	{
		// The window applies only when both times are positive. OTHERS rows (-1) and chapters with
		// 0 are never out of hours.
		if( start_time > 0 && end_time > 0 )
		{
			return !MissionTableBase.IsHolding( start_time, end_time );
		}

		return false;
	}

	/**
		ストーリー切替ボタンが押された
	 */
	void ChangeTouchBeganProc( MenuSpriteBase sprite )
	{
		// The switch buttons are locked while the time error dialog is open or the raid help
		// dialog is showing.
		if ( m_SubPhase == SUB_PHASE.TIME_ERROR )
		{
			return;
		}

		if( this.GetPhase() == (int)PHASE.RAID_HELP_REQUEST)
		{
			return;
		}

		MenuSprite ssSprite = (MenuSprite)sprite;
		ssSprite.Play( 10, 14, false );

		// The pressed button moves to z -25 and the other to -20, so the pressed one draws in
		// front. Both share x and y, so one position copy serves both.
		if(sprite.GetCollisionName() == STORY_COL)
		{
			//ストーリーが選択された方が前面に(そのままだとエピソードが背後になって見えない)
			Vector3 pos = m_StorySelect.transform.localPosition;
			pos.z = -25f;
			m_StorySelect.transform.localPosition = pos;
			
			pos.z = -20f;
			m_EventSelect.transform.localPosition = pos;
		}else if(sprite.GetCollisionName() == EVENT_COL){
			//エピソードが選択された方が前面に(そのままだとストーリーが背後になって見えない)
			Vector3 pos = m_StorySelect.transform.localPosition;
			pos.z = -20f;
			m_StorySelect.transform.localPosition = pos;
			
			pos.z = -25f;
			m_EventSelect.transform.localPosition = pos;
		}
	}

	/**
		ストリー切替ボタンが離された
	 */
	void StoryChangeTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if ( m_SubPhase == SUB_PHASE.TIME_ERROR )
		{
			return;
		}

		if( this.GetPhase() == (int)PHASE.RAID_HELP_REQUEST)
		{
			return;
		}

		if ( state == TouchScreen.TouchState.Ended )
		{
			// 戦国を選択
			if( IsListChange() && m_ListType == LIST_TYPE.EVENT )
			{
				// Switching happens only from the event list while idle. Pressing the button of
				// the current list does nothing.
				m_StorySelect.Play( 14, 19 , false);
				m_EventSelect.Play( 20, 29 , false);

				SetRetButtonEnable( true );

				// START makes ChangeList slide the current list out, and the stored story is
				// cleared so the new list opens at its chapter list.
				m_SubPhase = SUB_PHASE.START;
				SetPhase( (int)PHASE.CHANGE_LIST );

				BattleSetting.instance.StoryClear();

				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			}
		}
		else
		{
			// A touch that ends other than Ended plays frames 14 back to 10, returning the button
			// to rest.
			m_StorySelect.Play( 14, 10 , false);
		}
	}

	
	void EventChangeTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if ( m_SubPhase == SUB_PHASE.TIME_ERROR )
		{
			return;
		}

		if( this.GetPhase() == (int)PHASE.RAID_HELP_REQUEST)
		{
			return;
		}

		if ( state == TouchScreen.TouchState.Ended )
		{
			//イベントを選択
			if( IsListChange() && m_ListType == LIST_TYPE.STORY )
			{
				// Mirror of StoryChangeTouchEndedProc; it acts only when the story list is
				// current.
				m_EventSelect.Play( 14, 19 , false);
				m_StorySelect.Play( 20, 29 , false);

				SetRetButtonEnable( true );

				m_SubPhase = SUB_PHASE.START;
				SetPhase( (int)PHASE.CHANGE_LIST );

				BattleSetting.instance.StoryClear();

				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			}
		}
		else
		{
			// Returns the event button to rest when the touch ends without a release.
			m_EventSelect.Play( 14, 10 , false);
		}
	}

	/**
		背景の生成
	*/
	private void CreateBlackBack()
	{
		//既に出してたら前に作ったのを消す
		if( m_Back != null )
		{
			// The plate is deactivated before Destroy so the old one vanishes this frame.
			m_Back.gameObject.SetActive( false );
			UnityEngine.Object.Destroy( m_Back.gameObject );
			m_Back = null;
		}

		//ダイアログより前面に出したいので一番後ろから2個めに出します。
		Rect viewArea = new Rect(0,0,639,1136); //拡張X  min(MenuScrollV2上の値と合わせる必要）

		// The plate covers 639x1136 at z -100 on the Top layer.
		m_Back = ColorPlate.Create( m_Root,"ColorPlate");
		m_Back.SetPosition(new Vector3(viewArea.x,viewArea.y,-100f));
		m_Back.SetSize(viewArea.width,viewArea.height);
		// The plate starts fully transparent and iTween fades it to 0.7 alpha over 0.2 seconds.
		m_Back.SetColor(new Color(0f,0f,0f,0f));

		m_Back.SetVisible( true );
		MenuSceneBase.SetLayer( m_Back.gameObject, LayerMask.NameToLayer("Top") , true );
		iTween.FadeTo(m_Back.gameObject , iTween.Hash("alpha" , 0.7f , "time" , 0.2f));
	}

	/**
		背景のクローズ
	*/
	private void CloseBlackBack()
	{
		// Fades the plate to transparent over 0.2 seconds. The object remains until the next
		// CreateBlackBack or until the root is destroyed.
		iTween.FadeTo(m_Back.gameObject , iTween.Hash("alpha" , 0.0f , "time" , 0.2f));		
		//Destroyで消しているのでここでは削除を行わない
	}

	public override MenuStateBase.Command CreateCommand( string type, bool press, int val = 0 )
	{
		// The type string must be a CMD_TYPE member name, and the parsed value is stored as an int
		// in the command.
		CMD_TYPE cmd_type = (CMD_TYPE)Enum.Parse( typeof( CMD_TYPE ), type );

		return new Command( press, (int)cmd_type, val );
	}

	/**
		コマンド実行
	 */
	public override bool ExecCommand( Command command )
	{
		// Commands act only in WAIT. A press maps to Began and a release plays the decide sound
		// and maps to Ended; the result is whatever the list method returns, which is false when
		// the list is not in the matching phase.
		switch( (CMD_TYPE)command.type )
		{
		case CMD_TYPE.SELECT_STORY:
			if( GetPhase() == (int)PHASE.WAIT )
			{
				if(command.press)
				{
					return m_MissionList.SetSelectMainList( command.val, TouchScreen.TouchState.Began );
				}
				else
				{
					SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
					return m_MissionList.SetSelectMainList( command.val, TouchScreen.TouchState.Ended );
					
				}
			}
			break;

		case CMD_TYPE.SELECT_MISSION:
			if( GetPhase() == (int)PHASE.WAIT )
			{
				if(command.press)
				{
					return m_MissionList.SetSelectSubList( command.val, TouchScreen.TouchState.Began );
				}
				else
				{
					SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
					return m_MissionList.SetSelectSubList( command.val, TouchScreen.TouchState.Ended );
					
				}
			}
			break;
		}

		return false;
	}

	public override bool IsTouchReady()
	{
		// Relies on PHASE order: WAIT and every later value count as ready.
		return (GetPhase() >= (int)PHASE.WAIT);
	}
}
