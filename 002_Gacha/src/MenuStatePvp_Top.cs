/*
 * Drives the PVP top menu as a per-frame phase machine. Init builds the screen off screen, and
 * Update then walks it through a one-time caution dialog, team assignment and a slide-in before
 * waiting for button input in WAIT. Button taps store a target menu state in m_NextState and call
 * StateOut, which slides both panels back out; once StateChangeSec has passed, OUT requests that
 * state and marks this one finished. The join button instead compares the battle cost with current
 * stamina and either goes to matching or opens a recovery dialog that can lead to the shop. Two
 * nested MonoBehaviours draw the player status panel and the blue-versus-red win gauge.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MenuStatePvp_Top : MenuStateBase {
	private const string COLNAME_RANKING = "pvp_top_ranking";
	private const string COLNAME_BATTLE = "pvp_top_btl_join";
	private const string COLNAME_REWARD = "pvp_top_reward";
	private const string COLNAME_UNIT = "pvp_top_unit_change";

	private const float OBJ_T_POSY_OUT = 400.0f;
	private const float OBJ_B_POSY_OUT = -400.0f;

	/// <summary>
	/// Horizontal offsets that park the left and right panels off screen; IN tweens their local x
	/// to 0, and OUT_START tweens it back to these values.
	/// </summary>
	private const float OBJ_L_POSX_OUT = -650.0f;
	private const float OBJ_R_POSX_OUT = 650.0f;

	// ダイアログ種類.
	private enum Dialog {
		None = 0,
		RecoverItem,
		RecoverCube,
	}

	// シーン状態.
	private enum Phase {
		FIRST_CAUTION = 0,		// 初回注意
		CHECK_TEAMSET,			// チーム無しならセット.
		CONNECT_TEAMSET,		// チーム無しならセット.
		TEAM_SET,				// チーム無しならセット.
		CONNECT_TOP,			// 通信
		IN,						// 遷移開始
		WAIT,					// 戦歴情報待ち受け.
		OUT_START,				// 遷移終了開始
		OUT,					// 遷移終了待ち.
		ERROR,
		DIALOG,					// ダイアログ表示中.
		CHECK_BATTLE,			// 対戦前チェック.
		RECOVER_CONFIRM,		// 回復確認画面.
		GO_SETTING,				// 部隊編成へ
		END,
	}

	private enum Button {
		Ranking,
		Battle,
		Reward,
		Unit,
	}

	private GameObject	m_Root = null;

	private GameObject	m_ObjLeft = null;
	private GameObject	m_ObjRight = null;

	private MenuDialogBtn[]	m_MenuBtn = null;

	// State.
	private bool m_IsEncount = false;
	/// <summary>
	/// Menu state to request when the slide-out finishes; -1 means none, so OUT only finishes this
	/// state without requesting another.
	/// </summary>
	private int m_NextState;
	private bool m_IsResourceError = false;

	// ロード制御.
	private int m_IsLoaded;
	private float m_LoadingTime;

	/// <summary>
	/// Stamina needed to join a battle, set in Init to a third of max stamina with integer
	/// division, e.g. a max of 100 gives 33.
	/// </summary>
	private int	m_BtlCost;

	private MenuText m_JoinBtnText = null;
	private GameObject m_JoinBtnNoEn = null;
	/// <summary>
	/// Whether the join button currently shows its normal cost look, so UpdateEnergy restyles it
	/// only when the stamina comparison flips.
	/// </summary>
	private bool m_JoinBtnIsEnable = false;

	public MenuStatePvp_Top(MenuSceneMain parent) : base(parent) {
	}

	~MenuStatePvp_Top(){

	}

	/// <summary>
	/// Resets the pending state and builds the screen; buttons stay disabled until the WAIT phase
	/// enables them.
	/// </summary>
	public override void Init(){
		m_NextState = -1;
		m_BtlCost = UserStatusManager.GetUserStaminaMax() / 3;
		m_IsEncount = false;
		m_ParentScene.SetReturnObjRenderEnable(true);

		CircleMenu.Instance.SetVisible(true);

		Load();
	}


	/// <summary>
	/// Creates a root with left and right panels starting off screen and puts all four menu buttons
	/// and the win gauge on the left panel and the player window on the right. It then disables
	/// input and enters FIRST_CAUTION.
	/// </summary>
	private void Load(){
		m_Root = new GameObject("State_PVPTop");
		m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		m_ObjLeft = new GameObject("Obj_Left");
		m_ObjLeft.transform.parent = m_Root.transform;
		m_ObjLeft.transform.localPosition = new Vector3(OBJ_L_POSX_OUT, 0.0f, 0.0f);
		m_ObjRight = new GameObject("Obj_Right");
		m_ObjRight.transform.parent = m_Root.transform;
		m_ObjRight.transform.localPosition = new Vector3(OBJ_R_POSX_OUT, 0.0f, 0.0f);

		string[] BtnName = {
			"ランキング",
			"PVP参加する",
			"スコア報酬",
			"部隊編成",
		};

		// One slot per Button value, indexed by the enum, so BtnName must stay in the same order
		// as Button.
		m_MenuBtn = new MenuDialogBtn[(int)Button.Unit + 1];
		for(int i = 0; i < (int)Button.Unit + 1; i++){
			switch((Button)i){
			case Button.Ranking:
				m_MenuBtn[i] = new MenuDialogBtn(
					COLNAME_RANKING,
					m_ObjLeft,
					true,
					true
				);
				m_MenuBtn[i].SetPosition(new Vector3(-195.0f, 360.0f, 0.0f));
				break;
			case Button.Battle:
				m_MenuBtn[i] = new MenuDialogBtn(
					COLNAME_BATTLE,
					m_ObjLeft,
					true,
					true
				);
				m_MenuBtn[i].SetPosition(new Vector3(0.0f, -310.0f, 0.0f));
				break;
			case Button.Reward:
				m_MenuBtn[i] = new MenuDialogBtn(
					COLNAME_REWARD,
					m_ObjLeft,
					true,
					true
				);
				m_MenuBtn[i].SetPosition(new Vector3(-140.0f, -425.0f, 0));
				break;
			case Button.Unit:
				m_MenuBtn[i] = new MenuDialogBtn(
					COLNAME_UNIT,
					m_ObjLeft,
					true,
					true
				);
				m_MenuBtn[i].SetPosition(new Vector3(140.0f, -425.0f, 0));
				break;
			default:
				continue;
			}
			m_MenuBtn[i].SetText(BtnName[i]);
			m_MenuBtn[i].SetDecideCallbackFunc(TouchEndedProc_Btn);

			// Index 1 is Button.Battle; its cost label and a hidden out-of-energy sprite are
			// attached to the button_sanka part so UpdateEnergy can switch between them.
			if(i == 1)
			{
				Transform jointBtnTex = m_MenuBtn[i].Ssa.GetSsSprite().GetPart("button_sanka").CreateTransform();
				m_JoinBtnText = MenuSceneBase.InstantiateMenuText(jointBtnTex.gameObject).GetComponent<MenuText>();
				m_JoinBtnText.transform.localPosition = new Vector3(0, -25, -5);
				m_JoinBtnText.SetAlignment(TextAlignment.Center);
				m_JoinBtnText.SetAnchor(TextAnchor.MiddleCenter);
				m_JoinBtnText.ChangeFont("font/Custom/font_typeC");
				m_JoinBtnText.SetCharacterSize(7.5f);
				m_JoinBtnText.SetText(StringTable.Instance.GetText("menu_mission_en_cost") + m_BtlCost);

				MenuSprite noEn = MenuSceneBase.InstantiateMenuSsSprite(jointBtnTex.gameObject).GetComponent<MenuSprite>();
				noEn.transform.localPosition = new Vector3(0, 0, -5);
				noEn.SetPlayAtStart( false );
				noEn.ChangeAnime("ssa/Menu/PVP/assets/txt_energy_anime_1_ssa", 1);
				m_JoinBtnNoEn = noEn.gameObject;
				m_JoinBtnNoEn.SetActive(false);
				m_JoinBtnIsEnable = true;
			}
		}

		// m_PlayerDataWindow does not exist yet at this point, so UpdateView's existence check
		// leaves only the join button look to refresh here.
		UpdateView();

		StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.PVP_TOP );

		// ゲージ.
		m_WinGauge = WinCountGauge.Create(m_ObjLeft, 123456789, 98765432);
		// The gauge created just above was given non-negative counts, so it uses them instead of
		// reading PvpStatusManager.TeamInfo.
		m_WinGauge.transform.localPosition = new Vector3(0, 250, 0);

		// プレイヤー情報.
		m_PlayerDataWindow = PlayerDataWindow.Create(m_ObjRight);
		m_PlayerDataWindow.transform.localPosition = new Vector3(0, -35, 0);

		// Input stays off through the caution dialog, team setup and slide-in; WAIT turns it back
		// on.
		SetButtonEnable(false);
		SetPhase( (int)Phase.FIRST_CAUTION );
	}

	/// <summary>
	/// The return button goes to Title through the normal slide-out.
	/// </summary>
	public override void ProcReturnBtn(){
		m_NextState = (int)MenuSceneMain.MenuState.Title;
		StateOut();
	}


	/// <summary>
	/// Called each frame. IsInitPhase gates each phase's setup to its first frame, after which the
	/// phase waits for a timer, a dialog callback or input before moving on.
	/// </summary>
	public override void Update(){
		switch( GetPhase() ){
		// 初回注意.
		case (int)Phase.FIRST_CAUTION:
			if( IsInitPhase() ){
				// m_IsOkFirstCaution is static, so once it is set every later entry into this
				// screen skips the dialog and goes straight to CHECK_TEAMSET.
				if(m_IsOkFirstCaution){
					SetPhase( (int)Phase.CHECK_TEAMSET );
				}else{
					const string MESSAGE = 
						"Wi-Fiもしくは電波状態の\n良いところでプレイしましょう。\n対戦前、対戦中はゲームを閉じたり\nスリープ、電源オフを\n行わないようにしましょう。";
					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialogMideum(
						"オンライン対戦の注意",
						MESSAGE,
						MenuMessageDialog.Type.Ok,
						delegate( bool isYes ) {
							SetPhase( (int)Phase.CHECK_TEAMSET );
						}
					);
					m_IsOkFirstCaution = true;
				}
			}
			break;
		// 部隊チェック.
		case (int)Phase.CHECK_TEAMSET:
			// A player with no team is given one before the top connection; a player who already
			// has a team skips team setup.
			if( PvpStatusManager.Player.m_MyTeam == PvpStatusManager.TEAM.NONE ){
				SetPhase( (int)Phase.CONNECT_TEAMSET );
			}else{
				SetPhase( (int)Phase.CONNECT_TOP );
			}
			break;

		// 部隊設定通信.
		case (int)Phase.CONNECT_TEAMSET:
			if( IsInitPhase() ){
				// The team is set locally to BLUE, and TEAM_SET then tells the player before
				// continuing to CONNECT_TOP.
				PvpStatusManager.Player.m_MyTeam = PvpStatusManager.TEAM.BLUE;
				SetPhase( (int)Phase.TEAM_SET );
			}
			break;

		// 部隊設定.
		case (int)Phase.TEAM_SET:
			if( IsInitPhase() ){
				m_ParentScene.GetMenuMessageDialog().PlaySE();
				m_ParentScene.MessageDialogUseBG();
				m_ParentScene.DispMessageDialog(
					"青軍になりました。",
					MenuMessageDialog.Type.Ok,
					delegate( bool isYes ){
						SetPhase( (int)Phase.CONNECT_TOP );
					}
				);
			}
			break;

		// 通信.
		case (int)Phase.CONNECT_TOP:
			if( IsInitPhase() ){
				// 中断情報があれば削除.
				if( BattleSetting.instance.m_MissionResult != BattleSetting.MISSION_RESULT.VICTORY ){
					// Reached only when the last mission result is not VICTORY, so a victory keeps
					// save slot 0.
					BattleSave.Delete( 0 );
				}
				SetPhase( (int)Phase.IN );
			}
			break;

		// 遷移開始.
		case (int)Phase.IN:
			if( IsInitPhase() ){
				UpdateView();
				iTween.MoveTo(m_ObjLeft, iTween.Hash(
						"x", 0,
						"islocal", true,
						"easeType", "easeOutExpo",
						"loopType", "none",
						"time", StateChangeSec));

				iTween.MoveTo(m_ObjRight, iTween.Hash(
						"x", 0,
						"islocal", true,
						"easeType", "easeOutExpo",
						"loopType", "none",
						"time", StateChangeSec));

				m_ParentScene.MenuFadeIn(0.2f, 0);
			}else{
				// Once the tween time has passed, the panels are in place and WAIT opens input.
				if( GetPhaseSec() > StateChangeSec ){
					SetPhase( (int)Phase.WAIT );
				}
				break;
			}
			break;

		case (int)Phase.WAIT:
			if( IsInitPhase() ){
				SetButtonEnable( true );
				UpdateView();
			}
			// Runs every frame in WAIT so the join button follows stamina changes.
			UpdateEnergy();
			break;

		case (int)Phase.OUT_START:
			// OUT_START lasts one frame: it starts both tweens back to the off-screen x and hands
			// over to OUT, whose phase timer starts now.
			iTween.MoveTo(m_ObjLeft, iTween.Hash(
					"x", OBJ_L_POSX_OUT,
					"islocal", true,
					"easeType", "easeOutExpo",
					"loopType", "none",
					"time", StateChangeSec));

			iTween.MoveTo(m_ObjRight, iTween.Hash(
					"x", OBJ_R_POSX_OUT,
					"islocal", true,
					"easeType", "easeOutExpo",
					"loopType", "none",
					"time", StateChangeSec));
			SetPhase( (int)Phase.OUT );
			break;

		// 遷移終了.
		case (int)Phase.OUT:
			// After the slide-out time, any pending state is requested and this state reports
			// finished; END has no case, so Update does nothing afterwards.
			if( GetPhaseSec() >= StateChangeSec ){
				if( m_NextState != -1 ){
					ReqChangeState((MenuSceneMain.MenuState)m_NextState);
				}
				SetFinishState( true );
				SetPhase( (int)Phase.END );
			}
			break;
		// 戦闘実行.
		case (int)Phase.CHECK_BATTLE:
			{
				// GO_SETTING is chosen first and is replaced by RECOVER_CONFIRM when the cost
				// exceeds stamina, e.g. a cost of 33 with a stamina of 20.
				SetPhase((int)Phase.GO_SETTING);
				// AP不足チェック.
				if (m_BtlCost > UserStatusManager.GetUserStamina())
				{
					// AP不足.
					SetPhase((int)Phase.RECOVER_CONFIRM);
					break;
				}
				break;
			}
		// 回復確認.
		case (int)Phase.RECOVER_CONFIRM:
			// Input is turned off while the recovery dialog is open; returning to WAIT turns it on
			// again through that phase's setup.
			if( IsInitPhase() ){
					SetButtonEnable( false );
 					// The dialog is created under m_Root on the first visit and reused on later
 					// ones.
 					if( null == m_BPRecoverDialog ){
 						m_BPRecoverDialog = RaidInfomation.BPRecoverDialog.Create(m_Root);
 					}
				// Owning at least one energy item opens the item variant of the dialog; otherwise
				// the cube variant opens.
				m_BPRecoverDialog.SetBossData(RaidStatusManager.GetBossData());
				// BP回復アイテムを所持しているかチェック.
				if (UserHasItemManager.GetItemNum(ItemTable.ItemID.ENERGY) > 0)
				{
					// 所持している.
					m_BPRecoverDialog.OpenDialogWindow(RaidInfomation.BPRecoverDialog.Dialog.RecoverItem, 0.2f);
				}else
				{
					// 所持していない.
					m_BPRecoverDialog.OpenDialogWindow(RaidInfomation.BPRecoverDialog.Dialog.RecoverCube, 0.2f);
				}
			}
			// Polled every frame in this phase: a GoShop close leaves for Shop, and any other
			// close event returns to WAIT.
			if( m_BPRecoverDialog.IsClose() ){
				RaidInfomation.BPRecoverDialog.CloseEvent event_id = m_BPRecoverDialog.GetCloseEvent();
				switch( event_id ){
				case RaidInfomation.BPRecoverDialog.CloseEvent.GoShop:
					// BP回復のためにCube購入.
					m_NextState = (int)MenuSceneMain.MenuState.Shop;
					StateOut();
					break;
				default:
					SetPhase( (int)Phase.WAIT );
					break;
				}
			}
			break;

		// The matching state is requested at once rather than through m_NextState, and StateOut
		// then runs the usual slide-out.
		case (int)Phase.GO_SETTING:
			// ゲームシーンに行く
			MenuStatePartySetting.m_AutoBtlEnable = false;
			ReqChangeState(MenuSceneMain.MenuState.Pvp_Matching);
			StateOut();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Every exit routes through OUT_START so the panels slide out before the state finishes.
	/// </summary>
	public override void StateOut() {
		SetPhase((int)Phase.OUT_START);
	}

	/// <summary>
	/// Destroying the root also removes the panels and the gauge and player window parented under
	/// it.
	/// </summary>
	public override void Destroy() {
		GameObject.Destroy( m_Root );
		m_Root = null;
	}

	/// <summary>
	/// Turns input on or off for the parent scene and the circle menu together.
	/// </summary>
	private void SetButtonEnable( bool flg ){
		m_ParentScene.SetButtonEnable( flg );
		CircleMenu.Instance.SetEnable( flg );
	}


	/// ボタン入力.
	private void TouchBeganProc( MenuSpriteBase sprite ){
		if( GetPhase() != (int)Phase.WAIT ){
			return;
		}
		MenuSprite spr = sprite.GetComponent<MenuSprite>();
		spr.Play( 10, 14, false);
	}

	private void TouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ){
		if( GetPhase() != (int)Phase.WAIT ){
			return;
		}
		MenuSprite spr = sprite.GetComponent<MenuSprite>();
		spr.Play( 15, 19, false);

		if( state != TouchScreen.TouchState.Ended ){
			return;
		}

		string name = sprite.GetCollisionName();

		SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
	}

	/// <summary>
	/// Ignores taps outside WAIT and any touch state other than Ended, then branches on the
	/// collision name each button was created with.
	/// </summary>
	private void TouchEndedProc_Btn( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		if(GetPhase() != (int)Phase.WAIT){
			return;
		}

		if( state != TouchScreen.TouchState.Ended ) {
			return;
		}

		string name = sprite.GetCollisionName();

		switch(name){
		case COLNAME_RANKING:
			m_NextState = (int)MenuSceneMain.MenuState.Pvp_Ranking;
			StateOut();
			break;
		case COLNAME_BATTLE:
			// Battle sets the full attack type, and CHECK_BATTLE then chooses between matching and
			// recovery on the next frame.
			RaidStatusManager.SetAttackType(RaidStatusManager.ATK_TYPE.FULL);
			SetPhase((int)Phase.CHECK_BATTLE);
			break;
		case COLNAME_REWARD:
			m_NextState = (int)MenuSceneMain.MenuState.Pvp_ScoreBonusList;
			StateOut();
			break;
		case COLNAME_UNIT:
			// Unit editing is told to come back to this screen.
			m_ParentScene.SetBackState(MenuSceneMain.MenuState.Pvp_Top);
			m_NextState = (int)MenuSceneMain.MenuState.Unit_Party;
			StateOut();
			break;
		}
	}

	/// <summary>
	/// Refreshes the player window when it exists, then the join button look.
	/// </summary>
	private void UpdateView()
	{
		if (m_PlayerDataWindow) {
			m_PlayerDataWindow.UpdateView ();
		}
		UpdateEnergy ();
	}

	/// <summary>
	/// Switches the join button look only when the stamina comparison changes. Short stamina shows
	/// the sprite, moves the cost text to x 125 and uses font E; enough stamina restores x 0 and
	/// font C.
	/// </summary>
	private void UpdateEnergy ()
	{
		if (m_BtlCost > UserStatusManager.GetUserStamina ()) {
			if (m_JoinBtnIsEnable) {
				m_JoinBtnIsEnable = false;
				m_JoinBtnNoEn.gameObject.SetActive (true);
				m_JoinBtnText.transform.localPosition = new Vector3 (125, -25, -5);
				m_JoinBtnText.ChangeFont ("font/Custom/font_typeE");
			}
		} else {
			if (!m_JoinBtnIsEnable) {
				m_JoinBtnIsEnable = true;
				m_JoinBtnNoEn.gameObject.SetActive (false);
				m_JoinBtnText.transform.localPosition = new Vector3 (0, -25, -5);
				m_JoinBtnText.ChangeFont ("font/Custom/font_typeC");
			}
		}
	}

	private static bool m_IsOkFirstCaution = false;
	private WinCountGauge m_WinGauge;
	private PlayerDataWindow m_PlayerDataWindow;

	private RaidInfomation.BPRecoverDialog m_BPRecoverDialog;

	private static Dictionary<string,int> m_LimitCount = null;

	/// <summary>
	/// プレイヤー情報画面
	/// </summary>
	public class PlayerDataWindow : MonoBehaviour
	{
		enum Text{
			VSLevel,
			PlayerName,
			History,
			VSPoint,
			NextLv,
			Score,
			MannerRank,
			Max,
		}
		private MenuSprite m_Window;
		private MenuSprite m_Gauge;
		private MenuSprite m_MyTeamIcon;
		private MenuSprite m_MannerIcon;
		private MenuText[] m_Text;

		/// <summary>
		/// Builds the window as a child of root at the local origin and fills it right away.
		/// </summary>
		public static PlayerDataWindow Create(GameObject root)
		{
			PlayerDataWindow obj = new GameObject("PVPPlayerDataWindow").AddComponent<PlayerDataWindow>();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3( 0, 0, 0 );
			obj.Init();
			return obj;
		}

		private void Init()
		{
			m_Window = MenuSceneBase.InstantiateMenuSsSprite( gameObject ).GetComponent<MenuSprite>();
			m_Window.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			m_Window.ChangeAnime("ssa/Dialog/assets/pvp_status_anime_1_ssa", 1);
			GameObject parent = m_Window.gameObject;
			// Each child gets a z 2 less than the one before, starting at -5 for the gauge.
			int depth = -5;

			// ゲージ.
			m_Gauge = MenuSceneBase.InstantiateMenuSsSprite( parent ).GetComponent<MenuSprite>();
			m_Gauge.transform.localPosition = new Vector3( 0.0f, 0.0f, depth );
			m_Gauge.SetPlayAtStart( false );
			m_Gauge.ChangeAnime("ssa/Dialog/assets/pvp_vspoint_gauge_ssa", 1);
			depth -= 2;

			// アイコン.
			m_MyTeamIcon = MenuSceneBase.InstantiateMenuSsSprite( parent ).GetComponent<MenuSprite>();
			m_MyTeamIcon.transform.localPosition = new Vector3( -210.0f, 150.0f, depth );
			m_MyTeamIcon.SetPlayAtStart( false );
			depth -= 2;
			m_MannerIcon = MenuSceneBase.InstantiateMenuSsSprite( parent ).GetComponent<MenuSprite>();
			m_MannerIcon.transform.localPosition = new Vector3( -5.0f, -137.0f, depth );
			m_MannerIcon.SetPlayAtStart( false );
			m_MannerIcon.ChangeAnime("ssa/Menu/PVP/assets/icon_manner_anime_1_ssa", 1);
			depth -= 2;

			m_Text = new MenuText[(int)Text.Max];
			for( int i = 0; i < (int)Text.Max; i++){
				m_Text[i] = MenuSceneBase.InstantiateMenuText( parent ).GetComponent<MenuText>();
				m_Text[i].SetAlignment( TextAlignment.Left );
				m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
				// Texts after PlayerName use size 13; NextLv later overrides this with size 12 and
				// right alignment.
				if(i > (int)Text.PlayerName)
				{
					m_Text[i].SetCharacterSize(13f);
				}

				switch( i ){
				case (int)Text.VSLevel:
					m_Text[i].transform.localPosition = new Vector3( -100.0f, 145.0f, depth );
					break;
				case (int)Text.PlayerName:
					m_Text[i].transform.localPosition = new Vector3( -100.0f, 120.0f, depth );
					break;
				case (int)Text.History:
					m_Text[i].transform.localPosition = new Vector3( -210.0f, 70.0f, depth );
					break;
				case (int)Text.VSPoint:
					m_Text[i].transform.localPosition = new Vector3( -210.0f, 20.0f, depth );
					break;
				case (int)Text.NextLv:
					m_Text[i].transform.localPosition = new Vector3( 210.0f, -40.0f, depth );
					m_Text[i].SetAlignment( TextAlignment.Right );
					m_Text[i].SetAnchor( TextAnchor.MiddleRight );
					m_Text[i].SetCharacterSize(12f);
					break;
				case (int)Text.Score:
					m_Text[i].transform.localPosition = new Vector3( -210.0f, -90.0f, depth );
					break;
				case (int)Text.MannerRank:
					m_Text[i].transform.localPosition = new Vector3( -210.0f, -140.0f, depth );
					break;
				}
				// Texts start empty and are filled by UpdateView.
				m_Text[i].SetText(string.Empty);
				depth -= 2;
			}
			UpdateView();
		}

		/// <summary>
		/// The gauge uses fixed values: the ratio is (3000 - 1500) / (4000 - 1500) = 0.6, so frame
		/// 60 shows, and leftLv is 4000 - 3000 = 1000 for the next-level text.
		/// </summary>
		public void UpdateView()
		{
			// ゲージ.
			float PVP_MAX_VSPOINT = 3000;
			float PVP_LVDOWN_POINT = 1500;
			float PVP_LVUP_POINT = 4000;
			int leftLv = (int)PVP_LVUP_POINT - (int)PVP_MAX_VSPOINT;
			float lvRage = PVP_LVUP_POINT - (float)PVP_LVDOWN_POINT;
			float ratio = ((float)PVP_MAX_VSPOINT - (float)PVP_LVDOWN_POINT) / lvRage;
			m_Gauge.Stop( (int)(ratio * 100) );

			// 表示文字.
			PvpStatusManager.PlayerData player = PvpStatusManager.Player;
			// With no team, the whole window and its children are hidden and no text is written.
			if( player.m_MyTeam == PvpStatusManager.TEAM.NONE ){
				// チーム未選択.
				m_Window.gameObject.SetActive( false );
			}else{
				m_Window.gameObject.SetActive( true );
				if( player.m_MyTeam == PvpStatusManager.TEAM.RED ){
					m_MyTeamIcon.ChangeAnime("ssa/Menu/PVP/assets/icon_flag_r_M_ssa", 1);
				}else if( player.m_MyTeam == PvpStatusManager.TEAM.BLUE ){
					m_MyTeamIcon.ChangeAnime("ssa/Menu/PVP/assets/icon_flag_b_M_ssa", 1);
				}
				// Manner rank is 1-based while frames are 0-based, so rank 1 shows frame 0.
				m_MannerIcon.Stop( PvpStatusManager.Player.m_MannerRank - 1);
				for( int i = 0; i < (int)Text.Max; i++){
					string str = string.Empty;
					switch( i ){
					case (int)Text.VSLevel:
						str = string.Format( "<color=yellow>VSレベル：{0}</color>", player.m_VSLevel );
						break;
					case (int)Text.PlayerName:
						str = "<color=yellow>" + UserStatusManager.GetUserName() + "</color>";
						break;
					case (int)Text.History:
						str = string.Format( "戦歴 {0}勝{1}敗", player.m_BtlWinCount, player.m_BtlLoseCount );
						break;
					case (int)Text.VSPoint:
						str = string.Format( "VSポイント {0}", player.m_VSPoint );
						break;
					case (int)Text.NextLv:
						str = string.Format( "次のレベルまで {0}", leftLv );
						break;
					case (int)Text.Score:
						str = string.Format( "バトルスコア {0}", player.m_PvpScore );
						break;
					case (int)Text.MannerRank:
						str = "マナーランク";
						break;
					}
					m_Text[i].SetText( str );
				}
			}
		}
	}

	/// <summary>
	/// 戦歴ゲージ.
	/// </summary>
	public class WinCountGauge : MonoBehaviour
	{
		private MenuSprite m_Gauge;
		private MenuText m_WinNumBlue;
		private MenuText m_WinNumRed;

		private int m_BlueWinCount;
		private int m_RedWinCount;

		private bool	m_UpdateFlg;

		/// <summary>
		/// A negative count, the default, makes the gauge read that team's count from
		/// PvpStatusManager.TeamInfo.
		/// </summary>
		public static WinCountGauge Create( GameObject root, int blueNum=-1, int redNum=-1 )
		{
			WinCountGauge obj = new GameObject("PVPWinCountGauge").AddComponent<WinCountGauge>();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3( 0, 0, 0 );
			if(blueNum >=0){
				obj.m_BlueWinCount = blueNum;
			}else{
				obj.m_BlueWinCount = PvpStatusManager.TeamInfo.m_BlueWinCount;
			}
			if(redNum >=0){
				obj.m_RedWinCount = redNum;
			}else{
				obj.m_RedWinCount = PvpStatusManager.TeamInfo.m_RedWinCount;
			}
			obj.Init();
			return obj;
		}

		private void Init()
		{
			// Setting the flag makes the first Update draw the counts.
			m_UpdateFlg = true;
			GameObject parent = gameObject;

			// 20180419 左右反転なくなりました（青が左赤が右）
			// ゲージ.
			m_Gauge = MenuSceneBase.InstantiateMenuSsSprite( parent ).GetComponent<MenuSprite>();
			m_Gauge.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			m_Gauge.SetPlayAtStart( false );
			m_Gauge.ChangeAnime("ssa/Menu/PVP/assets/battle_gauge_anime_1_ssa", 1);

			m_WinNumBlue = MenuSceneBase.InstantiateMenuText( parent ).GetComponent<MenuText>();
			m_WinNumBlue.transform.localPosition = new Vector3( -15, 41, -5 );
			m_WinNumBlue.SetAlignment( TextAlignment.Right );
			m_WinNumBlue.SetAnchor( TextAnchor.MiddleRight );
			m_WinNumBlue.SetCharacterSize( 10.0f );
			m_WinNumBlue.ChangeFont("font/PVPNumberBlue");
			
			m_WinNumRed = MenuSceneBase.InstantiateMenuText( parent ).GetComponent<MenuText>();
			m_WinNumRed.transform.localPosition = new Vector3( 165, -40, -5 );
			m_WinNumRed.SetAlignment( TextAlignment.Right );
			m_WinNumRed.SetAnchor( TextAnchor.MiddleRight );
			m_WinNumRed.SetCharacterSize( 10.0f );
			m_WinNumRed.ChangeFont("font/PVPNumberRed");
		}

		/// <summary>
		/// Redraws once after creation and once after each SetWinCount, then clears the flag.
		/// </summary>
		private void Update()
		{
			if(!m_UpdateFlg){
				return;
			}
			UpdateView();
			m_UpdateFlg = false;
		}
		private void UpdateView()
		{

			m_WinNumBlue.SetNumber( m_BlueWinCount, false );
			m_WinNumRed.SetNumber( m_RedWinCount, false );

			// ★未勝利.
			float sum = m_RedWinCount + m_BlueWinCount;
			// With no wins on either side the gauge shows frame 0, which also avoids dividing by
			// zero.
			if(sum <= 0){
				m_Gauge.Stop(0);
				return;
			}
			// Blue's share as a truncated whole percent, e.g. blue 3 and red 1 give 75.
			int	ratio = (int) ( m_BlueWinCount / (float)sum * 100.0f );
			m_Gauge.Stop(ratio);
		}

		/// <summary>
		/// New values take effect on the next Update, not immediately.
		/// </summary>
		public void SetWinCount(int blue, int red)
		{
			m_UpdateFlg = true;
			m_BlueWinCount = blue;
			m_RedWinCount = red;
		}
	}
}
