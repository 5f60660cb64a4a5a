/*
 * Runs the PvP result screen as a phase machine that advances once per Update call. Init either
 * resumes from saved result data or runs ConnectingRaidBattleEnd, and both paths end in SetResult.
 * SetResult fills the shared BattleInfo and item list, builds the layout through InitSprite and
 * fades in. After that, a team-result view plays, then a battle-result view, and the state fades
 * out to the PvP top state. The two nested views read the parent's BattleInfo and item list, and
 * they mostly advance when the decide button calls their SkipState. Each view's Update returns
 * true once it reaches GoNext.
 */
using System;
using System.Collections.Generic; // List<>
using System.Collections.ObjectModel;
using UnityEngine;
using LitJson;

public class MenuStatePvp_Result : MenuStateResult
{
	/// <summary>
	/// Phases are stored as ints through the base SetPhase/GetPhase, so every transition casts to
	/// and from this enum; END is pinned at 99.
	/// </summary>
	private enum PHASE_PVP {
		CONNECT_MISSION,	// 通信待ち
		RESUME_RESULT,		// リジュームデータ作成
		IN_START,
		IN,
		MESSAGE_VIEW_SETUP,	// リザルトメッセージ表示セットアップ
		MESSAGE_VIEW,	    // リザルトメッセージ表示
		TEAM_RESULT,		// チーム戦果演出
		BATTLE_RESULT,		// 個人戦果演出
		NEXT,
		OUT,
		END = 99,
	}
	/// <summary>
	/// Filled in SetResult and read later by the views: BattleResultView shows the name, level,
	/// damage, HP and time, and TeamResultView shows the join bonus text.
	/// </summary>
	private struct BattleInfo {
		public string			m_EnemyName;
		public string			m_EnemyLevel;
		public string			m_EnemyRoboId;
		public int				m_TotalDamage;
		public int				m_PlayerHp;
		public int				m_BtlTime;

		public bool	m_IsJoinBonus;
		public string	m_JoinBonusText;
		public int m_BlueWinCount;
		public int m_RedWinCount;
	}

	private BattleInfo m_BattleInfo = new BattleInfo();


	private MenuSprite m_TeamIcon;
	/// <summary>
	/// Phase that IN jumps to once its delay has passed; InitSprite sets it to TEAM_RESULT.
	/// </summary>
	private PHASE_PVP m_StartPhasePvp;
	/// <summary>
	/// Created hidden in InitSprite and activated only when the team view has finished, which is
	/// what TouchEnableCheck tests through activeSelf.
	/// </summary>
	private BattleResultView m_BattleResultView;
	private TeamResultView m_TeamResultView;


//-------------------------------------------------------------------
// 初期化・解除
//-------------------------------------------------------------------
    public MenuStatePvp_Result(MenuSceneMain parent)
	: base(parent)
	{
		// The circle menu stays hidden and disabled for the whole screen; the OUT phase enables it
		// again.
		CircleMenu.Instance.SetVisible(false);
		CircleMenu.Instance.SetEnable(false);
    }

	~MenuStatePvp_Result()
	{
	}

	/// <summary>
	/// Nothing visible is built here, and both views stay null until SetResult calls InitSprite.
	/// The starting phase depends on ResultSave.IsEnableResultSaveData: RESUME_RESULT when it
	/// returns true, CONNECT_MISSION otherwise.
	/// </summary>
	public override void Init()
	{
		// ルートセット
		m_Root = new GameObject("State_Result");
		m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);

		// 上部タイトル部分
		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.PVP_RESULT);

		// 返還の角のボタンは消しておく (※必須ではないので、インスペクタで外した方が良いかも)
		m_ParentScene.SetReturnObjRenderEnable(false);

		InitData();

		BattleSetting.instance.m_ResultVia = true;
		// Cleared so that only SetResult supplies the response for this run.
		m_MissionEndResponse = null;

		m_IsLvMax = false;

		// The screen starts faded out; IN_START fades it in after SetResult has built the layout.
		m_ParentScene.MenuFadeOut(0f, 0f);

		if(ResultSave.IsEnableResultSaveData() == true) {
			SetPhase((int)PHASE_PVP.RESUME_RESULT);
		} else {
			SetPhase((int)PHASE_PVP.CONNECT_MISSION);
		}

    }

	public override void Update()
	{
        // A phase set here is handled on the next call. TEAM_RESULT and BATTLE_RESULT dereference
        // views that exist only after InitSprite, and END has no case, so it does nothing.
        switch((PHASE_PVP)GetPhase()) {
		case PHASE_PVP.CONNECT_MISSION:
			// Runs only while IsInitPhase is true; SetResult then moves the phase on to IN_START.
			if( IsInitPhase() ) {
				//通信開始
				ConnectingRaidBattleEnd();
			}
            break;
		// The resume path parses the saved response string into JSON and passes save=false, so the
		// same data is not written back.
		case PHASE_PVP.RESUME_RESULT:
			// リジュームデータからセットアップ
			LoadResultSaveData();
			JsonData json		= JsonDataExtensions.ToObject(ResultSave.s_ResultSaveData.mission_end_response);
			SetResult(json, ResultSave.s_ResultSaveData.mission_end_response, false);
			break;
		case PHASE_PVP.IN_START:
			m_ParentScene.MenuFadeIn(0.2f, 0f);
			SetPhase((int)PHASE_PVP.IN);
			break;
		case PHASE_PVP.IN:
			// Holds in IN until GetPhaseSec exceeds StateChangeSec, then jumps to the start phase
			// chosen in InitSprite.
			if(GetPhaseSec() > StateChangeSec) {
				SetPhase((int)m_StartPhasePvp);
			}
			break;
		case PHASE_PVP.MESSAGE_VIEW_SETUP:
			if( IsInitPhase() ) {
				// Messages are shown one at a time. With two messages, the order is SETUP,
				// VIEW(0), SETUP, VIEW(1), SETUP, and the last SETUP finds the index equal to the
				// count. It then destroys the lazily created view and goes to TEAM_RESULT.
				if(m_ResultMessageListIdx < m_ResultMessageList.Count) {
					if(m_MessageView == null) {
						m_MessageView = new MessageView(this, m_Root);
					}
					SetPhase((int)PHASE_PVP.MESSAGE_VIEW);
				} else {
					if(m_MessageView != null) {
						m_MessageView.Destroy();
						m_MessageView = null;
					}
					SetPhase((int)PHASE_PVP.TEAM_RESULT);
				}
			}
			break;
		case PHASE_PVP.MESSAGE_VIEW:
			if(IsInitPhase()) {
				m_MessageView.In(m_ResultMessageList[m_ResultMessageListIdx]);
			}
			// When MessageView.Update returns true, the current message has ended. The index
			// advances before returning to setup, which picks the next message or finishes.
			if(m_MessageView.Update()) {
				m_ResultMessageListIdx++;
				SetPhase((int)PHASE_PVP.MESSAGE_VIEW_SETUP);
			}
			break;
		case PHASE_PVP.TEAM_RESULT:
			// Once the team view reports GoNext, it slides out to the left and the battle view is
			// activated and slid in from the right.
			if(m_TeamResultView.Update()) {
				SetPhase((int)PHASE_PVP.BATTLE_RESULT);
				ListItemOut(m_TeamResultView.GetRoot(), 1, DIR.LEFT, 0.013f);
				m_BattleResultView.GetRoot().SetActive(true);
				ListItemIn(m_BattleResultView.GetRoot(), 1, DIR.RIGHT, 0.014f);
			}
			break;
		case PHASE_PVP.BATTLE_RESULT:
			// The battle view is not stepped while IsFade is true.
			if(IsFade()) {
				break;
			}
			if(m_BattleResultView.Update()) {
				SetPhase((int)PHASE_PVP.NEXT);
			}
			break;
		case PHASE_PVP.NEXT:
			// The result save data is removed before leaving. Pvp_Top is then requested, and
			// StateOut switches the phase to OUT.
			ResultSave.Delete();
			ReqChangeState(MenuSceneMain.MenuState.Pvp_Top);
            StateOut();
			break;
		case PHASE_PVP.OUT:
			// After the OUT delay, the state is marked finished and parked in END, BattleSetting
			// is cleared and the circle menu is enabled again.
			if(GetPhaseSec() > StateChangeSec) {
				SetFinishState(true);
				SetPhase((int)PHASE_PVP.END);
				ParseMissionEndResponse();
				BattleSetting.instance.Clear();
				CircleMenu.Instance.SetEnable(true);
			}
			break;
		}
    }

	/// <summary>
	/// Called from NEXT. It starts the fade-out and sets OUT, whose timer decides when the state
	/// finishes.
	/// </summary>
	public override void StateOut()
	{
		// BGMのボリュームだけ下げておく(SEはかからないように専用のフェード関数を使っている)
		SoundPlayer.Instance.SetBGMFade(0f, 0.5f);

		m_ParentScene.MenuFadeOut(0.2f, 0f);
		SetPhase((int)PHASE_PVP.OUT);
    }

	/// <summary>
	/// The views are destroyed first so that their Destroy removes the shared skip-touch rect.
	/// Their GameObjects are children of m_Root, which goes last.
	/// </summary>
	public override void Destroy()
	{
		if(m_BattleResultView != null) {
			m_BattleResultView.Destroy();
			m_BattleResultView = null;
		}
		if(m_TeamResultView != null) {
			m_TeamResultView.Destroy();
			m_TeamResultView = null;
		}

		if(m_PlayerResult != null) {
			m_PlayerResult.Destroy();
			m_PlayerResult = null;
		}


		if(m_UnitResult != null) {
			m_UnitResult.Destroy();
			m_UnitResult = null;
		}

		GameObject.Destroy(m_Root);
		m_Root = null;
	}

	private void InitData()
	{
		m_ResultInfo = new ResultInfo();
	}

	/// <summary>
	/// Reads BattleInfo indirectly, because both view constructors use it. SetResult therefore
	/// fills BattleInfo and m_ItemList before calling this method. The method creates three base
	/// sprites from BASE_RES_PATH, wires the decide button's touch handlers, adds the team flag,
	/// two texts and both views, and sets the start phase.
	/// </summary>
	private void InitSprite()
	{
		m_SpriteBaseArray = new MenuSprite[3];
		for(int i = 0; i < 3; i++) {
			m_SpriteBaseArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_SpriteBaseArray[i].ChangeAnime(BASE_RES_PATH[i], 1);
			m_SpriteBaseArray[i].transform.parent = m_Root.transform;
		}
		// 共通部分のレイアウト調整
		m_SpriteBaseArray[(int)SPRITE_BASE.RESULT_WIN  ].transform.localPosition = new Vector3(0f, 370f, 0f);
		m_SpriteBaseArray[(int)SPRITE_BASE.BASE_WIN    ].transform.localPosition = new Vector3(0f, 280f, 0f);
		m_SpriteBaseArray[(int)SPRITE_BASE.BASE_WIN    ].SetPlayAtStart(false);
		m_SpriteBaseArray[(int)SPRITE_BASE.BASE_WIN    ].Stop(0);
		
		m_SpriteBaseArray[(int)SPRITE_BASE.BTN_YES     ].CreateCollision("NextSelect");
		m_SpriteBaseArray[(int)SPRITE_BASE.BTN_YES     ].m_TouchBeganProc = StartTouchBeganProc;
		m_SpriteBaseArray[(int)SPRITE_BASE.BTN_YES     ].m_TouchEndedProc = DecideStartTouchEndedProc;
		m_SpriteBaseArray[(int)SPRITE_BASE.BTN_YES     ].transform.localPosition = new Vector3(0f, -330f, 0f);
		m_SpriteBaseArray[(int)SPRITE_BASE.BTN_YES     ].Play(0, 9, false);

		// チームアイコン表示
		string teamMark = (PvpStatusManager.Player.m_MyTeam == PvpStatusManager.TEAM.BLUE) ? "b" : "r";
		m_TeamIcon = MenuSceneBase.InstantiateMenuSsSprite(m_SpriteBaseArray[(int)SPRITE_BASE.BASE_WIN].gameObject).GetComponent<MenuSprite>();
		m_TeamIcon.transform.localPosition = new Vector3(190f, 0f, -5f);
			m_TeamIcon.ChangeAnime(("ssa/Menu/PVP/assets/icon_flag_" + teamMark + "_S_ssa"), 1);

		m_TextBaseArray = new MenuText[2];
		for(int i = 0; i < 2; i++) {
			m_TextBaseArray[i] = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
			m_TextBaseArray[i].SetAnchor(TextAnchor.UpperCenter);
		}

		// 決定ボタン
		m_TextBaseArray[(int)TEXT_BASE.DECIDE].SetText(StringTable.Instance.GetText("menu_result_confirm"));

		// プレイヤー名・レベル
		m_TextBaseArray[(int)TEXT_BASE.PLAYER].SetText(UserStatusManager.GetUserName()+"  Lv."+PvpStatusManager.Player.m_VSLevel);
		m_TextBaseArray[(int)TEXT_BASE.PLAYER].SetAnchor(TextAnchor.MiddleLeft);
		m_TextBaseArray[(int)TEXT_BASE.PLAYER].SetCharacterSize(12f);
		m_TextBaseArray[(int)TEXT_BASE.PLAYER].SetColor(Color.black);

		m_TextBaseArray[(int)TEXT_BASE.DECIDE].transform.localPosition = new Vector3(0f, 385f, -1f);
		m_TextBaseArray[(int)TEXT_BASE.PLAYER].transform.localPosition = new Vector3(-240f, 295f, -1f);

		// The getpoint of 555 is positive, so the view animates the points upward by 555.
		m_BattleResultView = new BattleResultView(this, m_Root, 555);
		m_BattleResultView.GetRoot().SetActive(false);

		m_TeamResultView = new TeamResultView(this, m_Root);

		m_StartPhasePvp = PHASE_PVP.TEAM_RESULT;

		CircleMenu.Instance.SetEnable(false);
	}

	/// タッチ開始時.
	private void StartTouchBeganProc(MenuSpriteBase sprite)
	{
		MenuSprite spr = (MenuSprite)sprite;
		// The press animation (frames 10–13) plays only while TouchEnableCheck allows input.
		if( TouchEnableCheck() ) {
			spr.Play(10, 13, false);
		}
	}

	/// タッチ終了時.
	private void DecideStartTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite spr = (MenuSprite)sprite;
		// When input is blocked, a press that is still in frames 10–13 is finished with release
		// frames 14–19 and has no other effect.
		if( !TouchEnableCheck() ) {
			float frame = spr.GetFrame();
			if (spr.IsAnimPlaying() == true && frame >= 10 && frame <= 13) {
				spr.Play(14, 19, false);
			}
			return;
		}
		// Only a touch that ends in the Ended state plays the decide sound and advances a view.
		// Other end states just play the release animation.
		spr.Play(13, 19, false);
		if (state == TouchScreen.TouchState.Ended) {
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

			// ボタンが押された
			switch((PHASE_PVP)GetPhase()) {
			case PHASE_PVP.TEAM_RESULT:
				if(m_TeamResultView != null) {
					m_TeamResultView.SkipState();
				}
				break;
			case PHASE_PVP.BATTLE_RESULT:
				if(m_BattleResultView != null) {
					m_BattleResultView.SkipState();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns false only while the battle view is active and its IsNextBtnEnable is false. During
	/// the team phase the battle root is inactive, so input is always allowed.
	/// </summary>
	private bool TouchEnableCheck()
	{
		bool ret = true;
		PHASE_PVP phase = (PHASE_PVP)GetPhase();
		if(m_BattleResultView != null && m_BattleResultView.GetRoot().activeSelf) {
			if(!m_BattleResultView.IsNextBtnEnable()) {
				ret = false;
			}
		}


		return ret;
	}

	//=========================================================
	// レスポンス処理
	//=========================================================
	/// レイド戦終了処理通信
	private void ConnectingRaidBattleEnd() {
		// Sends no request; it reuses SetResult with null JSON and the saved response string, with
		// saving off.
		SetResult(null, ResultSave.s_ResultSaveData.mission_end_response, false);
	}

	/// 通信後の情報処理
	private void SetResult(JsonData json, string response_data, bool save) {
		// 通常報酬
		m_MissionEndResponse = json;
		if(json != null) {

			JsonData RaidBattleRewardData = JsonDataExtensions.GetField(json, "RaidBattleRewardData");
			ParseItemData(RaidBattleRewardData, m_ResultInfo, m_ItemList);
		}

		m_BonusList.Clear();
		JsonData missionFinishDialogData = JsonDataExtensions.GetField(json, "MissionFinishDialogData");
		ParseJsonMessage(missionFinishDialogData);

		// 成功したのでバトル中断ファイルの削除.
		BattleSave.Delete(0);

		if(save == true) {
			CreateResultSaveData(response_data);
		}


		// リザルトに使用する情報を取得

		m_BattleInfo.m_BtlTime	= 90;
  	    m_BattleInfo.m_EnemyLevel	= "80";
		m_BattleInfo.m_EnemyRoboId	= "90";
		m_BattleInfo.m_EnemyName	= "敵プレイヤー名";
		m_BattleInfo.m_PlayerHp		= 135790;
		m_BattleInfo.m_TotalDamage	= 31689;
        m_BattleInfo.m_BlueWinCount = 10000;
        m_BattleInfo.m_RedWinCount = 5000;

		m_BattleInfo.m_IsJoinBonus	= true;
		m_BattleInfo.m_JoinBonusText = "仮:ナノキューブを10個ゲット!\n(あと4/5回、受け取ることができます)";

        // Three passes of two items each add six entries to m_ItemList, on top of any parsed
        // rewards. The list is not cleared here, so the battle view's item stage is always
        // reached.
        for(int i=0;i<3;i++) {
		ResponseItemDataParse.ItemInfo itemInfo = new ResponseItemDataParse.ItemInfo();
		itemInfo.type = 9;
		itemInfo.num  = 123;
		m_ItemList.Add(itemInfo);
		itemInfo = new ResponseItemDataParse.ItemInfo();
		itemInfo.type  = 1;
		itemInfo.id    = 1;
		itemInfo.rarity= 3;
		itemInfo.level = 10;
		itemInfo.new_get = true;
		itemInfo.num   = 1;
		m_ItemList.Add(itemInfo);
		}
        InitSprite();

		SetPhase((int)PHASE_PVP.IN_START);
	}

	/// <summary>
	/// Static and only logs, so the save flag passed to SetResult has no further effect.
	/// </summary>
	public static void CreateResultSaveData(String data) {
		Debug.Log("PvpResult_CreateResultSaveData()");
	}

	private void LoadResultSaveData() {
	}

	private void ParseMissionEndResponse() {
	}

	//=========================================================
	// viewクラス
	//=========================================================
	protected class BattleResultView {
		private	State m_State;
		private	MenuStatePvp_Result	m_Parent;
		private	GameObject		m_Root;
		private	GameObject		m_Info;
		/// <summary>
		/// Both lists are rebuilt by ObjReset for each stage, so their indexes follow PARAM_RESULT
		/// during the result stage and SPRITE_GAUGE/PARAM_GAUGE during the gauge stage.
		/// </summary>
		private	List<MenuSprite>m_Sprite = new List<MenuSprite>();
		private	List<MenuText>	m_Param  = new List<MenuText>();
		private	MenuSprite		m_Base;
		private	MenuSprite		m_WinAnim;
		/// <summary>
		/// Guards each Set*Complete method so it acts once. Only SkipState resets it, when entering
		/// ItemGet.
		/// </summary>
		private	bool			m_Complete;
		/// <summary>
		/// The gauge spans StartPoint to EndPoint for the current level. NowPoint animates from
		/// BeforePoint by GetPoint.
		/// </summary>
		private	int				m_StartPoint;
		private	int				m_EndPoint;
		private	int				m_NowPoint;
		private	int				m_BeforePoint;
		private	int				m_GetPoint;
		private	bool			m_PointUp;
		private	int				m_NowLv;
		private AcquisitionAnim	m_PointAnim;
		private ItemGetView		m_ItemGetView;
		private	const string	SKIP_TOUCH_NAME			= "SKIP_TOUCH_PVP_BTL_RESULT";

		public enum State {
			ResultView,
			ResultView_Wait,
			GetVSPoint,
			GetVSPoint_Wait,
			ItemGet,
			ItemGet_Wait,
			GoNext,
			Finish
		}
		private enum SPRITE_GAUGE {
			LVUP = 0,
			GAUGE,
			NUM
		}
		private enum PARAM_GAUGE {
			VSPOINT = 0,
			NEXT,
			NUM
		}

		private enum TEXT_RESULT {
			NAME = 0,
			LEVEL,
			DAMAGE,
			HP,
			TIME,
			MAX,
		}
		private enum PARAM_RESULT {
			DAMAGE = 0,
			HP,
			TIME,
			MAX,
		}

		//*********************************************************************
		//*初期化
		//*********************************************************************
		//--------------------------------
		//MissionResult初期化
		//--------------------------------
		public BattleResultView(MenuStatePvp_Result parent, GameObject root, int getpoint) {
			m_Parent = parent;

			m_Root = new GameObject("BattleResultView");
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3(0,0,0);	
			
			m_Base = MenuSceneBase.InstantiateMenuSsSprite(m_Root).GetComponent<MenuSprite>();
			m_Base.transform.localPosition = new Vector3(0f, 0f, 0);
			m_Base.ChangeAnime("ssa/Menu/Mission/assets/btl_result_flame_base_ssa");
			m_WinAnim = MenuSceneBase.InstantiateMenuSsSprite(m_Root).GetComponent<MenuSprite>();
			m_WinAnim.transform.localPosition = new Vector3(0f, -110f, -5f);
			m_WinAnim.ChangeAnime("ssa/Menu/Result/assets/btl_result_player_lv_up_ssa");
			
			m_Complete			= false;
			
			// The sign chooses the direction and the magnitude is the amount; 0 counts as a
			// decrease of zero.
			m_PointUp			= getpoint > 0;
			m_GetPoint			= Mathf.Abs(getpoint);

			m_StartPoint		= 400;
			m_EndPoint			= 700;
			m_BeforePoint		= 500;
			m_NowPoint			= m_BeforePoint;
			m_NowLv				= 5;
			// For 555, 555/200 = 2, and 2 % 10 is not 0, so cnt stays 2. For a getpoint under 200,
			// cnt is 0, which is a multiple of 10, so it becomes 3.
			int cnt				= m_GetPoint/200;

			if(cnt%10 == 0) {
				cnt	+= 3;
			}
			m_PointAnim			= new AcquisitionAnim(m_GetPoint, 0, cnt);

			m_ItemGetView		= new ItemGetView(parent, GetRoot());
			m_ItemGetView.GetRoot().SetActive(false);
			
			// TOUCH
			TouchCollisionManager.Instance.CreateCollisionRect(SKIP_TOUCH_NAME, new Vector2(0,0), new Vector2(639,568));

			// Builds the result stage right away; SetupResult also blocks parent selection until
			// the win animation completes.
			SetupResult();

			m_State				= State.ResultView;
		}

		public GameObject GetRoot() {
			return m_Root;
		}
		
		public bool GetComplete() {
			return m_Complete;
		}

		public void Destroy() {
			if(TouchCollisionManager.Instance != null) {
				TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
			}

			m_PointAnim		= null;
			if(m_ItemGetView != null) {
				m_ItemGetView.Destroy();
			}
			m_ItemGetView	= null;
			if(m_Info != null) {
				GameObject.Destroy(m_Info);
				m_Info			= null;
			}
			GameObject.Destroy(m_Root);
			m_Root			= null;
		}
		/// <summary>
		/// ResultView_Wait and GetVSPoint_Wait do nothing here and wait for SkipState. In both
		/// gauge states, once the level-up intro has stopped while still rendered, frames 40–99
		/// loop.
		/// </summary>
		public bool Update() {
			switch(m_State) {
			case State.ResultView:
				if(ResultUpdate()) {
					m_State		= State.ResultView_Wait;
				}
				break;
			case State.GetVSPoint:
				if(GaugeUpdate()) {
					m_State		= State.GetVSPoint_Wait;
				}
				break;
			case State.ItemGet:
				if(ItemGetUpdate()) {
					m_State		= State.ItemGet_Wait;
				}
				break;
			case State.ItemGet_Wait:
				m_ItemGetView.IsDetail(false);
				break;
			case State.GoNext:
				return true;
			}

			if(m_State == State.GetVSPoint || m_State == State.GetVSPoint_Wait) {
				if(m_Sprite[(int)SPRITE_GAUGE.LVUP].IsRenderEnable() && !m_Sprite[(int)SPRITE_GAUGE.LVUP].IsAnimPlaying() ) {
					m_Sprite[(int)SPRITE_GAUGE.LVUP].Play(40, 99, true);
				}
			}

			return false;
		}

		/// <summary>
		/// Completes on a skip tap or when the win animation stops, whichever happens first;
		/// SetResultComplete is idempotent.
		/// </summary>
		public bool ResultUpdate() {
			bool res = false;
			if(TouchCollisionManager.Instance.GetCollisionState(SKIP_TOUCH_NAME) == TouchScreen.TouchState.Ended) {
				SetResultComplete();
			}
			
			if(!m_WinAnim.IsAnimPlaying()) {
				SetResultComplete();
			}

			res		= m_Complete;

			return res;
		}

		/// <summary>
		/// The step value sa comes from AcquisitionAnim, and 0 means done, at which point NowPoint
		/// snaps to BeforePoint ± GetPoint. The gauge frame is (Now−Start)/(End−Start)·300. At 500
		/// in 400–700, the frame is 100. After +555, Now is 1055 ≥ 700, so the level goes up to the
		/// range 701–1701, and the frame becomes (354/1000)·300 = 106.
		/// </summary>
		public bool GaugeUpdate() {
			bool	res	= false;
			
			if(TouchCollisionManager.Instance.GetCollisionState(SKIP_TOUCH_NAME) == TouchScreen.TouchState.Ended) {
				SetGaugeComplete();
			}
			
			int sa	= m_PointAnim.Update();
			if(sa == 0) {
				res = true;
				
				if(m_PointUp) {
					m_NowPoint	= m_BeforePoint	+ m_GetPoint;
				} else {
					m_NowPoint	= m_BeforePoint	- m_GetPoint;
				}
			}

			if(m_PointUp) {
				m_NowPoint		+= sa;
				if(m_NowPoint >= m_EndPoint) {
					LevelUpDown();
				}
			} else {
				m_NowPoint		-= sa;
				if(m_NowPoint <= m_StartPoint) {
					LevelUpDown();
				}
			}

			int spr	= (int)(((float)(m_NowPoint-m_StartPoint)/(m_EndPoint-m_StartPoint))*300f);
			m_Sprite[(int)SPRITE_GAUGE.GAUGE].Play(spr, spr, false);

			m_Param[(int)PARAM_GAUGE.VSPOINT].SetNumber(m_PointAnim.m_Cnt, false);
			m_Param[(int)PARAM_GAUGE.NEXT].SetNumber(m_EndPoint-m_NowPoint, false);

			return	res;
		}
		
		/// <summary>
		/// Moves at most one level per call, and the next GaugeUpdate rechecks the bounds. Going up
		/// below level 10, the new range starts at EndPoint+1 and is 1000 wide, and the LVUP intro
		/// plays frames 0–39. Going down above level 1, the new range ends at StartPoint−1 and is
		/// 200 wide, so 400 gives 199–399.
		/// </summary>
		private void LevelUpDown() {
			if(m_PointUp) {
				int ly		= 10;
				if(m_NowLv < ly) {
					m_NowLv++;
					m_StartPoint	= m_EndPoint	+ 1;
					m_EndPoint		= m_StartPoint	+ 1000;
					
					m_Sprite[(int)SPRITE_GAUGE.LVUP].SetRenderEnable(true);
					m_Sprite[(int)SPRITE_GAUGE.LVUP].Play(0, 39, false);
				}
			} else {
				if(m_NowLv > 1) {
					m_NowLv--;
					m_EndPoint		= m_StartPoint	- 1;
					m_StartPoint	= m_EndPoint	- 200;
				}
			}
		}

		public bool ItemGetUpdate() {
			bool	res		= false;

			if(m_ItemGetView.GetItemUpdate()) {
				res	= true;
			}
			
			return	res;
		}

		/// <summary>
		/// Labels go under m_Info. The three numbers are parented to m_Root but kept in m_Param, so
		/// ObjReset still destroys them when the stage changes.
		/// </summary>
		private void SetupResult() {
			// 情報を破棄
			ObjReset();

			Vector2 resultPosition = new Vector2(0, 0);

			// 数値セットアップ
			for( int i = 0; i < (int)TEXT_RESULT.MAX; i++ )
			{
				MenuText text = MenuSceneBase.InstantiateMenuText(m_Info).GetComponent<MenuText>();
				text.SetAlignment(TextAlignment.Left);
				text.SetAnchor(TextAnchor.MiddleLeft);
				text.SetCharacterSize(10.0f);

				switch( (TEXT_RESULT)i )
				{
				case TEXT_RESULT.DAMAGE:
					text.transform.localPosition = new Vector3( 50, 180, -5 );
					text.SetText("仮:トータルダメージ");
					break;

				case TEXT_RESULT.HP:
					text.transform.localPosition = new Vector3( 50, 145, -5 );
					text.SetText("仮:残りの総合耐久力");
					break;
					
				case TEXT_RESULT.TIME:
					text.transform.localPosition = new Vector3( 50, 110, -5 );
					text.SetText("仮:戦闘時間");
					break;
					
				case TEXT_RESULT.NAME:
					text.SetAnchor(TextAnchor.MiddleCenter);
					text.transform.localPosition = new Vector3(-150, 100, -5 );
					text.SetText( m_Parent.m_BattleInfo.m_EnemyName );
					break;

				case TEXT_RESULT.LEVEL:
					text.SetAnchor(TextAnchor.MiddleCenter);
					text.transform.localPosition = new Vector3(-150, 70, -5 );
					text.SetText("Lv."+m_Parent.m_BattleInfo.m_EnemyLevel);
					break;
				}
			}

			// Rows step down by 35 units: y = 150, 115, 80 for damage, HP and time.
			for( int i = 0; i < (int)PARAM_RESULT.MAX; i++ ) {

				MenuText text = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
				text.transform.localPosition = new Vector3( 270, 150-(i*35), -5 );
				text.SetAnchor(TextAnchor.MiddleRight);
				text.SetCharacterSize(10.0f);
				m_Param.Add(text);
			}

			m_Param[(int)PARAM_RESULT.DAMAGE].SetNumber(m_Parent.m_BattleInfo.m_TotalDamage, false);
			m_Param[(int)PARAM_RESULT.HP].SetNumber(m_Parent.m_BattleInfo.m_PlayerHp, false);
			m_Param[(int)PARAM_RESULT.TIME].SetNumber(m_Parent.m_BattleInfo.m_BtlTime, false);

			// ResultUpdate completes the stage when this animation stops playing.
			m_WinAnim.Play(0, -1, false);

			// ボタン無効化
			m_Parent.SetNotSelect(true);
		}
		
		/// <summary>
		/// Four sprites are stacked from z −20 upward in steps of 2. Only the first two are kept in
		/// m_Sprite, matching SPRITE_GAUGE; the rest exist only under m_Info. LVUP starts hidden
		/// and raised by 50 until LevelUpDown shows it. The numbers are placed at the gauge
		/// sprite's named null positions.
		/// </summary>
		private void SetupGetVSPoint() {
			// 情報を破棄
			ObjReset();
			
			//バトル経験値取得画像
			float z				= -20;
			string[] spriteName = {
				("ssa/Menu/Result/assets/btl_result_player_lv_up_ssa"),
				("ssa/Menu/Result/assets/btl_result_player_exp_raid_ssa"),
				("ssa/Dialog/assets/BTL_result_1st_line_player_ssa"),
				("ssa/Menu/Mission/assets/btl_result_flame_base_ssa")
			};
			
			for(int ii=0; ii<spriteName.Length; ii++) {
				MenuSprite ifm		= MenuSceneBase.InstantiateMenuSsSprite(m_Info).GetComponent<MenuSprite>();
				ifm.transform.localPosition = new Vector3(0, 0, z);
				ifm.ChangeAnime(spriteName[ii], 0);
				ifm.SetPlayAtStart(false);
				if(ii<2) {
					m_Sprite.Add (ifm);
				}
				z	+= 2;
			}
			m_Sprite[(int)SPRITE_GAUGE.LVUP].transform.Translate(0f, 50f, 0f);
			m_Sprite[(int)SPRITE_GAUGE.LVUP].SetRenderEnable(false);
			
			z	= -22;
			Vector2 posBase		= new Vector2(0,0);
			m_Sprite[(int)SPRITE_GAUGE.GAUGE].GetNullPos("money_name_LC", ref posBase.x, ref posBase.y);
			MenuText label		= MenuSceneBase.InstantiateMenuText(m_Info).GetComponent<MenuText>();
			label.transform.localPosition = new Vector3( posBase.x-28, posBase.y, z );
			label.SetAlignment(TextAlignment.Left);
			label.SetAnchor(TextAnchor.MiddleLeft);
			label.SetCharacterSize(10.0f);
			label.SetText("仮:VSポイント");
			z							-= 2;

			for(int ii=0; ii<2; ii++) {
				MenuText iii			= MenuSceneBase.InstantiateMenuText(m_Info).GetComponent<MenuText>();

				iii.SetAnchor(TextAnchor.MiddleRight);
				m_Param.Add (iii);
			}

			m_Sprite[(int)SPRITE_GAUGE.GAUGE].GetNullPos("exp_no_RC", ref posBase.x, ref posBase.y);
			m_Param[(int)PARAM_GAUGE.VSPOINT].transform.localPosition = new Vector3 ( posBase.x+28, posBase.y, z );
			m_Param[(int)PARAM_GAUGE.VSPOINT].ChangeFont("font/Custom/font_typeA");
			m_Param[(int)PARAM_GAUGE.VSPOINT].SetNumber(m_NowPoint, false);
			m_Param[(int)PARAM_GAUGE.VSPOINT].SetCharacterSize(13.0f);

			m_Sprite[(int)SPRITE_GAUGE.GAUGE].GetNullPos("nextlv_no_RC", ref posBase.x, ref posBase.y);
			m_Param[(int)PARAM_GAUGE.NEXT].transform.localPosition = new Vector3( posBase.x, posBase.y, z );
			m_Param[(int)PARAM_GAUGE.NEXT].ChangeFont("font/ResultLvNumber");
			m_Param[(int)PARAM_GAUGE.NEXT].SetNumber(m_NowPoint, false);
		}
		
		/// <summary>
		/// On the first call both lists are empty and m_Info is null, so the method only creates
		/// the new m_Info container.
		/// </summary>
		private void ObjReset() {
			for(int ii=0; ii<m_Sprite.Count; ii++) {
				GameObject.Destroy((m_Sprite[ii]).gameObject);
				m_Sprite[ii]	= null;
			}
			m_Sprite.Clear();

			for(int ii=0; ii<m_Param.Count; ii++) {
				GameObject.Destroy((m_Param[ii]).gameObject);
				m_Param[ii]		= null;
			}
			m_Param.Clear();
			if(m_Info != null) {
				GameObject.Destroy(m_Info);
				m_Info			= null;
			}

			m_Info	= new GameObject("InfoObj");
			m_Info.transform.parent = m_Root.transform;
			m_Info.transform.localPosition = new Vector3(0, 0, 0);
		}

		/// <summary>
		/// Re-enables parent selection and loops the win animation on frames 40–99.
		/// </summary>
		public void SetResultComplete() {
			if( !m_Complete ) {	// 完了してたらいらないよね
				m_Parent.SetNotSelect(false);
				m_WinAnim.Play(40, 99, true);
				m_Complete = true;
			}
		}

		public void SetGaugeComplete() {
			if( !m_Complete ) {
				m_PointAnim.Complete();
				m_Complete = true;
			}
		}
		
		public void SetItemGetComplete() {
			if( !m_Complete ) {	// 完了してたらいらないよね
				m_ItemGetView.SetUpdateItemComplete();
				m_Complete = true;
			}
		}
		
		/// <summary>
		/// Each skip either completes the current stage or, from a _Wait state, advances to the
		/// next one. From GetVSPoint_Wait, a non-empty item list hides the win animation, shows
		/// ItemGetView and resets m_Complete; otherwise the view goes straight to GoNext.
		/// </summary>
		public void SkipState() {
			switch(m_State) {
			case State.ResultView:
				SetResultComplete();
				break;
			case State.ResultView_Wait:
				SetupGetVSPoint();
				m_State	= State.GetVSPoint;
				break;
			case State.GetVSPoint:
				SetGaugeComplete();
				break;
			case State.GetVSPoint_Wait:
				if(m_Parent.m_ItemList.Count > 0) {
					m_WinAnim.gameObject.SetActive(false);
					m_State	= State.ItemGet;
					m_Complete = false;
					m_ItemGetView.GetRoot().SetActive(true);
					m_ItemGetView.ItemViewStart();
				} else {
					m_State = State.GoNext;
				}
				break;
			case State.ItemGet:
				SetItemGetComplete();
				break;
			case State.ItemGet_Wait:
				m_State	= State.GoNext;
				break;
			}
		}
		public State GetState() {
			return m_State;
		}
		
		/// <summary>
		/// True in the result and gauge wait states, and in ItemGet_Wait only while no item detail
		/// is shown. TouchEnableCheck uses this to gate the decide button.
		/// </summary>
		public bool IsNextBtnEnable() {
			switch(m_State) {
			case State.ResultView_Wait:
			case State.GetVSPoint_Wait:
				return true;
			case State.ItemGet_Wait:
				if(!m_ItemGetView.GetIsDetailNow(true)) {
					return true;
				}
				break;
			}
			return false;
		}
	}

	//*****************************
	// リザルト演出
	//*****************************
	protected class ItemGetView : PlayerResult {
		public 		ItemGetView(MenuStatePvp_Result parent, GameObject root) : base(parent, root, 0, 0) {
		}
		public void ItemViewStart() {
			GetRoot().name = "ItemGetView";
			
			// ItemGetView用にずらす.
			GetRoot().transform.Translate( 0f, 0f, -50f );
			
			ChangeGetItem();
			
			foreach( MenuSprite sprite in m_Sprite ) {
				sprite.gameObject.SetActive(false);
			}
			foreach( MenuText text in m_Text ) {
				text.gameObject.SetActive(false);
			}
			foreach( MenuText text in m_Param ) {
				text.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Team result panel. ResultView finishes on its first Update and goes to JoinBonus, where the
	/// reward icon scales up. FinishWait then waits for SkipState to reach GoNext.
	/// </summary>
	protected class TeamResultView {
		private	State m_State;
		private	MenuStatePvp_Result	m_Parent;
		private	GameObject		m_Root;
		private MenuSprite[]    m_Sprite;
		private MenuText        m_TextBonus;
		private MenuText[]    m_Param;
		private MenuCharacter   m_ItemIcon;
		private float           m_ItemScale;
		private	bool			m_Complete;

		private bool            m_IsBonusGet;


		public enum State {
			ResultView,
			ResultView_Wait,
			JoinBonus,
			FinishWait,
			GoNext,
			Finish
		}
		private enum SPRITE {
			BASE = 0,
			GAUGE,
			NUM
		}
		private enum PARAM {
			EXP = 0,
			HP,
			NUM
		}

		/// <summary>
		/// Same name as BattleResultView's rect, so both views poll and remove one shared collision
		/// entry.
		/// </summary>
		private	const string	SKIP_TOUCH_NAME			= "SKIP_TOUCH_PVP_BTL_RESULT";
		//*********************************************************************
		//*初期化
		//*********************************************************************
		private readonly ReadOnlyCollection<string>	RES_PATH	= Array.AsReadOnly<string>(new string[] {
			"ssa/Menu/Mission/assets/btl_result_flame_base_ssa",
			"ssa/Menu/Result/assets/btl_result_player_exp_raid_ssa",
		});
		//--------------------------------
		//MissionResult初期化
		//--------------------------------
		public TeamResultView(MenuStatePvp_Result parent, GameObject root) {
			m_Parent = parent;
			
			m_Root = new GameObject("TeamResultView");
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3(0,0,0);	

			m_Complete			= false;

            // 画像
            m_Sprite = new MenuSprite[(int)SPRITE.NUM];
            // Index i of RES_PATH must match the SPRITE order: base frame first, gauge second.
            for( int i = 0; i < (int)SPRITE.NUM; i++ ) {
                m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_Sprite[i].ChangeAnime(RES_PATH[i], 0);
				m_Sprite[i].transform.parent = m_Root.transform;
				m_Sprite[i].SetPlayAtStart(false);
            }
            m_Sprite[(int)SPRITE.BASE ].transform.localPosition = new Vector3(0, 0,  0);
            m_Sprite[(int)SPRITE.GAUGE].transform.localPosition = new Vector3(0, 0, -1);

			// 報酬アイテム
			int resulit_exp_lv	= 10;

			m_ItemIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			m_ItemIcon.transform.parent = m_Root.transform;
			m_ItemIcon.transform.localPosition =  new Vector3(0,-100,-5);
			m_ItemIcon.InitResultItem(9, resulit_exp_lv, 1, null);

			MenuText text = MenuSceneBase.InstantiateMenuText(m_ItemIcon.gameObject).GetComponent<MenuText>();
			text.SetAnchor(TextAnchor.MiddleRight);
			text.ChangeFont("font/Custom/font_typeC");
			text.SetNumber(resulit_exp_lv, false);
			text.transform.localPosition = new Vector3(40f, -25f, -2f);
			text.SetCharacterSize(9.0f);
			text.SetRenderEnable(true, false);

			// 初期状態では非表示にしておく.
			m_ItemIcon.transform.localScale	= new Vector3( 0, 0, 1 );
			m_ItemIcon.gameObject.SetActive(false);

                m_TextBonus = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
                m_TextBonus.transform.localPosition = new Vector3(0f, -210f, -5);
                m_TextBonus.SetAlignment(TextAlignment.Center);
                m_TextBonus.SetAnchor(TextAnchor.MiddleCenter);
                m_TextBonus.SetText(m_Parent.m_BattleInfo.m_JoinBonusText);
                m_TextBonus.SetRenderEnable(false, false);

            //*********************
            //Param

            // ポイントを作成するためのアンカー
            Vector2 position = new Vector2(0, 0);
            m_Sprite[(int)SPRITE.GAUGE].GetNullPos("money_name_LC", ref position.x, ref position.y);

			m_Param = new MenuText[(int)PARAM.NUM];

			for( int i = 0; i < (int)PARAM.NUM; i++ )
			{
				m_Param[i] = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
				m_Param[i].SetAnchor(TextAnchor.MiddleRight);
			}

			m_Sprite[(int)SPRITE.GAUGE].GetNullPos("exp_no_RC", ref position.x, ref position.y);
			m_Param[(int)PARAM.EXP].transform.localPosition = new Vector3(position.x+28, position.y, -1);
			m_Param[(int)PARAM.EXP].ChangeFont("font/Custom/font_typeA");
			m_Param[(int)PARAM.EXP].SetNumber(0, false);
			m_Param[(int)PARAM.EXP].SetCharacterSize(13.0f);

			m_Sprite[(int)SPRITE.GAUGE].GetNullPos("nextlv_no_RC", ref position.x, ref position.y);
			m_Param[(int)PARAM.HP ].transform.localPosition = new Vector3(position.x, position.y, -1);
			m_Param[(int)PARAM.HP ].ChangeFont("font/ResultLvNumber");

			TouchCollisionManager.Instance.CreateCollisionRect(SKIP_TOUCH_NAME, new Vector2(0,0), new Vector2(639,568));

			m_IsBonusGet		= true;
			m_ItemScale			= 0.0f;
			m_State = State.ResultView;
			// Selection is enabled immediately for this view, unlike BattleResultView's result
			// stage.
			m_Parent.SetNotSelect(false);
		}

		public GameObject GetRoot() {
			return m_Root;
		}
		
		public bool GetComplete() {
			return m_Complete;
		}
		
		public void Destroy() {
			if(TouchCollisionManager.Instance != null) {
				TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
			}
			
			GameObject.Destroy(m_Root);
			m_Root			= null;
		}

		/// <summary>
		/// Because ResultUpdate always returns true, the first call moves straight to JoinBonus.
		/// JoinBonus runs the scale-up, then FinishWait waits for SkipState.
		/// </summary>
		public bool Update() {
			switch(m_State) {
			case State.ResultView:
				if(ResultUpdate() ) {
					StartJoinBonus();
					m_State = State.JoinBonus;
				}
				break;
			case State.JoinBonus:
				if(JoinBonusUpdate()) {
					m_State = State.FinishWait;
					m_Parent.SetNotSelect(false);
				}
				break;
			case State.GoNext:
				return true;
			}
			return false;
		}

		public bool ResultUpdate() {
			bool	res		= false;
			
			if(TouchCollisionManager.Instance.GetCollisionState(SKIP_TOUCH_NAME) == TouchScreen.TouchState.Ended) {
				SetGaugeComplete();
			}

			res = true;
			return res;
		}

		/// <summary>
		/// The scale grows by 0.1 per call and stops once it reaches 1.2, about twelve calls from
		/// 0. It is then set back to 1.0 and the bonus text appears. A skip tap while m_Complete is
		/// false sets the scale to 1.2, so the same call adds 0.1 and ends.
		/// </summary>
		public bool JoinBonusUpdate() {
			bool res = false;
			
			// 最初はアイコン非表示なので、ここで表示状態に変更しておく.
			if( m_ItemScale == 0.0f ) {
				m_ItemIcon.gameObject.SetActive( true );
			}
			
			if(TouchCollisionManager.Instance.GetCollisionState(SKIP_TOUCH_NAME) == TouchScreen.TouchState.Ended) {
				SetJoinBonusComplete();
			}
			
			m_ItemScale	+= 0.1f;
			if(m_ItemScale >= 1.2f) {
				res = true;
				m_ItemScale				= 1.0f;
				m_TextBonus.SetRenderEnable( true, false );
				
			}
			
			m_ItemIcon.transform.localScale	= new Vector3(m_ItemScale, m_ItemScale, 1.0f);
			
			return res;
		}

		public void SetGaugeComplete() {
			if( !m_Complete ) {
				m_Complete = true;
			}
		}
		
		public void SetJoinBonusComplete() {
			if( !m_Complete ) {
				m_ItemScale = 1.2f;
				m_Complete = true;
			}
		}

		private void StartJoinBonus() {
		}
		
		/// <summary>
		/// From ResultView, the view enters JoinBonus and resets m_Complete when m_IsBonusGet is
		/// true (set in the constructor), and otherwise goes to GoNext. Skips during JoinBonus are
		/// ignored.
		/// </summary>
		public void SkipState() {
			switch(m_State) {
			case State.ResultView:
				SetGaugeComplete();
				if(m_IsBonusGet == true) {
					StartJoinBonus();
					m_State			= State.JoinBonus;
					m_Complete		= false;
				} else {
					m_State			= State.GoNext;
				}
				break;
			case State.JoinBonus:
				break;
			case State.FinishWait:
				m_State			= State.GoNext;
				break;
			}
		}
		
		public State GetState() {
			return m_State;
		}
		
		/// <summary>
		/// Always true, so the team view never blocks the decide button.
		/// </summary>
		public bool IsNextBtnEnable() {
			return true;
		}
	}
}
