/*
 * Drives the status bar at the top of the menu screens. It shows the player's level, an experience
 * gauge, a stamina gauge with its current/max text and recovery countdown, money, jewels, the user
 * name and a localized page title, all read from UserStatusManager and the level table. Callers
 * pick a VIEW through SetUpdateVisible, which sets the internal STATE. Update then slides the root
 * between y 683 and 568 in MOVE_SPEED steps and, once a slide ends, parks in WAIT, where the
 * stamina gauge and timer refresh every frame. Start relies on the sprites and texts that Init
 * creates, so Init has to run first. Touching the bar while it is open spawns the nested ExpDetail
 * popup, which Update grows, moves and shrinks until it asks to be destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class StatusMenu : SingletonMonoBehaviour<StatusMenu> {

#region private member
	private const int UPDATE_INTERVAL = 300;
	private const int COMMA_WIDTH = 10;
	private const int COMMA_OFFSET = 5;
	private const int XPOS = -319;
	/// <summary>
	/// YPOS is the resting y of the open bar; the closed y, 683, is written inline and equals YPOS
	/// + MOVE_HEIGHT.
	/// </summary>
	private const int YPOS = 568;
	private const int ZPOS = -50;
	private const int MOVE_HEIGHT = 115;
	/// <summary>
	/// With 15 per step, a 115 slide takes 8 steps: 15, 30 … 105, then 120 clamped to 115.
	/// </summary>
	private const int MOVE_SPEED = 15;
	/// <summary>
	/// Names both the collision rect created on the BASE sprite and the rect that ExpDetail polls
	/// for touch state, so the two must stay equal.
	/// </summary>
	private const string STATUS_TOUCH = "StatusCollision";

	//画面のルート
	private GameObject	m_Root = null;

	//状態
	private enum STATE{
		NONE,
		OPEN,
		WAIT,
		CLOSE
	};
	/// <summary>
	/// Stays NONE until a visible view is requested; OPEN and CLOSE mean a slide is running, and
	/// WAIT means it has settled.
	/// </summary>
	private STATE	m_State = STATE.NONE;


	//見え方
	public enum VIEW{
		INVISIBLE,
		OPEN,
		CLOSE,
		OPEN_DONE,
		CLOSE_DONE
	};
	/// <summary>
	/// Last view a caller asked for; besides driving the slide, it gates whether the experience
	/// popup may appear.
	/// </summary>
	private VIEW	m_View = VIEW.INVISIBLE;
	private bool	m_Visible = false;
	private bool	m_Update = false;

	//更新時間
	private int m_UpdateCount = UPDATE_INTERVAL;
	
	//新称号ID
	public enum TITLE_ID{
		BLANK,
		HOME,
		MISSION,
		OTHER,
		OPTION,
		NAME_EDIT,
		PARENTAL,
		MODEL_CHANGE,
		PARTY_SETTING,
		BATTLE_SETTING,
		UNIT_TOP,
		UNIT_PARTY,
		UNIT_PARTY_SELECT_LEADER,
		UNIT_PARTY_SELECT_MEMBER,
		PILOT,
		PILOT_EVOLUTION,
		DOGTAG,
		TRAIL_COMBINE,
		TRAIL_COMBINE_SELECT_SOZAI,
		TRAIL_DEVELOP,
		TRAIL_CHANGE_PARTS,
		TRAIL_EQUIP_CHIP,
		TRAIL_EQUIP_CHIP_SELECT_SOZAI,
		TRAIL_BOX,
		TRAIL_SELL,
		RESULT,
		GACHA,
		SHOP,
		INVITE_INPUT,
		INVITE_FRIEND,
		RAID_TOP,
		RAID_SCORE_BONUS_LIST,
		RAID_HELP_LIST,
		RAID_REPORT_LIST,
		RAID_RESULT,
		PVP_TOP,
		PVP_MATCHING,
		PVP_CHAT,
		PVP_RESULT,
		PVP_RANKING,
		PVP_SCORE_BONUS_LIST,
		FRIEND_TOP,
		FRIEND_LIST,
		FRIEND_REQUEST_LIST,
		FRIEND_SEARCH,
		VS_TOP,
		NUM,
	};
	/// <summary>
	/// Indexed by (int)TITLE_ID, so the order must match the enum: 46 keys for the 46 IDs before
	/// NUM, with both SELECT_SOZAI IDs reusing the key of the entry before them.
	/// </summary>
	private readonly ReadOnlyCollection<string> TITLE_NAME = Array.AsReadOnly(new string[]{
			"menu_title_blank",
			"menu_title_home",
			"menu_title_mission",
			"menu_title_other",
			"menu_title_option",
			"menu_title_name_edit",
			"menu_title_parental",
			"menu_title_model_change",
			"menu_title_party_setting",
			"menu_title_battle_setting",
			"menu_title_party_top",
			"menu_title_party",
			"menu_title_party_leader",
			"menu_title_party_member",
			"menu_title_pilot",
			"menu_title_pilot_evolution",
			"menu_title_dogtag",
			"menu_title_combine",
			"menu_title_combine",
			"menu_title_develop",
			"menu_title_change_parts",
			"menu_title_equip_chip",
			"menu_title_equip_chip",
			"menu_title_trail_box",
			"menu_title_sell",
			"menu_title_result",
			"menu_title_gacha",
			"menu_title_shop",
			"menu_title_invite_input",
			"menu_title_invite_friend",
			"menu_title_raid_top",
			"menu_title_raid_score_bonus_list",
			"menu_title_raid_help_list",
			"menu_title_raid_report_list",
			"menu_title_raid_result",
			"menu_title_pvp_top",
			"menu_title_pvp_matching",
			"menu_title_pvp_chat",
			"menu_title_pvp_result",
			"menu_title_pvp_ranking",
			"menu_title_pvp_score_bonus_list",
			"menu_title_friend_top",
			"menu_title_friend_list",
			"menu_title_friend_request_list",
			"menu_title_friend_search",
			"menu_title_vs_top",
	});

	//状態タイトルタグ
	private TITLE_ID m_TitleID  = TITLE_ID.BLANK;
	
	
	//スプライト
	private enum SPRITE{
		TITLE,
		BASE,
		EN,
		EXP,
		NUM
	}
	/// <summary>
	/// Indexed by (int)SPRITE, so the paths must stay in TITLE, BASE, EN, EXP order.
	/// </summary>
	private readonly ReadOnlyCollection<string> RES_PATH = Array.AsReadOnly(new string[]{
		"ssa/Menu/Common/assets/page_title_bace_ssa",
		"ssa/Menu/Common/assets/top_menu_bace_ssa",
		"ssa/Menu/Common/assets/gauge_en_ssa",
		"ssa/Menu/Common/assets/gauge_exp_ssa",
	});
	private MenuSprite[]	m_SpriteArray = null;

	//レベルマネー
	private enum NUMBER{
		EN_NOW,
		MONEY,
		JEWEL,
		TIME,
		NUM
	}
	private Ssce.TexData[] m_TexDataArray = null;
	private MenuText m_LvNumber = null;
	private MenuText[] m_NumberArray = null;
	private MenuText m_UserName = null;
	private MenuText m_TitleName = null;
	
	//状態バーユニットの数
	private int	m_TitleNumber = 0;
	
	//移動カウント
	private int	m_MoveCnt = 0;
	
	//現在開いてる？
	private bool m_Open = false;
	
	//レベル系テキスト
	private enum CELL{
		NUM_LV,
		NUM_PARAM,
		NUM_SLASH,
		NUM
	};
	
	/// <summary>
	/// Null while no popup exists; TouchBeganProc creates at most one, and Update destroys it.
	/// </summary>
	private ExpDetail m_ExpDetail = null;


	//経験値の詳細
	private class ExpDetail {
		
		/// <summary>
		/// Indexes m_TextArray with the level line, the total experience line and the experience
		/// still needed for the next level.
		/// </summary>
		private enum TEXT{
			LEVEL,
			NOW_EXP,
			NEXT_EXP,
			NUM
		}
		
		private GameObject	m_Root	 = null;
		private MenuSprite m_Window = null;
		private MenuText[] m_TextArray = null;
		private string m_TouchName = null;
		private Vector3 m_WindowPos = new Vector3();
		/// <summary>
		/// Serves as both the scale and the alpha of the popup; it starts at 0, so the window is
		/// invisible until Update grows it.
		/// </summary>
		private float m_WindowScale = 0f;
		
		/// <summary>
		/// Builds the popup under the bar's root and fills the three lines once from the current
		/// user data; the lines are not refreshed while the popup lives.
		/// </summary>
		public ExpDetail(GameObject root, string touch_name) {
			//ルート
			m_Root = new GameObject("ExpDetail");
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3(0, 0, 0);
			m_TouchName = touch_name;
			
			//ウィンドウ
			m_WindowPos = new Vector3(320, -70, -65);
			m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Window.ChangeAnime("ssa/Menu/Common/assets/window_exp_anime_1_ssa");
			m_Window.transform.parent = m_Root.transform;
			m_Window.transform.localPosition = m_WindowPos;
			m_Window.transform.localScale = new Vector3(0, 0, 1);
			
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for(int i = 0; i < (int)TEXT.NUM; i++) {
				m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_Window.gameObject).GetComponent<MenuText>();
				m_TextArray[i].SetAlignment(TextAlignment.Left);
				m_TextArray[i].transform.localScale = new Vector3(0.94f, 0.94f, 1);
			}
			m_TextArray[(int)TEXT.LEVEL].transform.localPosition = new Vector3(-140, 50, -1);
			m_TextArray[(int)TEXT.NOW_EXP].transform.localPosition = new Vector3(-140, 20, -1);
			m_TextArray[(int)TEXT.NEXT_EXP].transform.localPosition = new Vector3(-140, -10, -1);
			
			//レベル
			int level = Math.Min(UserStatusManager.GetUserLevel(), 999);
			m_TextArray[(int)TEXT.LEVEL].SetText("Lv." + level.ToString());
			//経験値
			int exp = Math.Min(int.Parse(UserStatusManager.Get().total_exp), 999999999);
			m_TextArray[(int)TEXT.NOW_EXP].SetText(StringTable.Instance.GetFormat("menu_exp_detail_now", exp.ToString()));
			//次までの経験値
			int level_next = UserStatusManager.GetUserLevel();
			// Below the table's maximum level, the remaining amount is the next level's starting
			// total minus the current total, e.g. 1500 − 1250 = 250. At the maximum level, 0 is
			// shown.
			if(level_next < int.Parse(UserLevelTable.GetParamMaxLevel().level)) {
				int exp_next = int.Parse(UserLevelTable.GetParamToLevel(level_next + 1).total_exp_start);
				exp_next -= exp;
				m_TextArray[(int)TEXT.NEXT_EXP].SetText(StringTable.Instance.GetFormat("menu_exp_detail_next", exp_next.ToString()));
			}
			else {
				m_TextArray[(int)TEXT.NEXT_EXP].SetText(StringTable.Instance.GetFormat("menu_exp_detail_next", 0));
			}
		}
		
		//true: 破棄してください
		public bool Update(bool enable) {
			// True only on the frame when shrinking takes the scale below zero, which tells the
			// owner to call Destroy.
			bool rest = false;
			TouchCollisionManager collision_mgr = TouchCollisionManager.Instance;
			TouchScreen.TouchState state = collision_mgr.GetCollisionState(m_TouchName);
			// While allowed and the bar's rect reports any touch state, the window grows by 0.1
			// per frame, about ten frames to full size.
			if(enable && state != TouchScreen.TouchState.None) {
				if(m_WindowScale < 1) {
					m_WindowScale += 0.1f;
					m_Window.transform.localScale = new Vector3(m_WindowScale, m_WindowScale, 1);
					SetAlpha(m_WindowScale);
				}
				Vector2 dir = TouchScreen.Instance.GetTouchPos(0);
				// The window's x follows the first touch: a touch at x 100 is raised to 155 and
				// one at 300 is kept. For a negative x of −100, min(539, 480) gives 480.
				if(dir.x > 0) {
					m_WindowPos.x = Math.Max(dir.x, 155f);
				}
				else {
					m_WindowPos.x = Math.Min(639f + dir.x, 480f);
				}
				m_Window.transform.localPosition = m_WindowPos;
			}
			else {
				// Otherwise the window shrinks by 0.1 per frame and fades with it.
				if(m_WindowScale > 0) {
					m_WindowScale -= 0.1f;
					if(m_WindowScale < 0) {
						rest = true;
						m_WindowScale = 0;
					}
					m_Window.transform.localScale = new Vector3(m_WindowScale, m_WindowScale, 1);
					SetAlpha(m_WindowScale);
				}
			}
			return rest;
		}
		
		public void Destroy() {
			
			// Destroying the root also removes the window and texts, because they are parented
			// beneath it.
			GameObject.Destroy(m_Root);
			m_Root = null;
		}
		
		private void SetAlpha(float alpha) {
			
			m_Window.SetAlpha(alpha);
			for(int i = 0; i < (int)TEXT.NUM; i++) {
				m_TextArray[i].SetAlpha(alpha);
			}
		}
		
	}

#endregion


#region public function
	//初期化
	protected override void Init () {
		// Creates the sprites and texts that Start later positions; the sprites are left
		// unparented here, and Start attaches them to the root.
		m_Root = this.gameObject;
		
		//初期化
		m_State = STATE.NONE;
		m_Visible = false;
		m_UpdateCount = UPDATE_INTERVAL;
		m_TitleID = TITLE_ID.BLANK;
		m_MoveCnt = 0;
		m_View = VIEW.INVISIBLE;
		
		//スプライトの管理にいれる
		m_SpriteArray = new MenuSprite[(int)SPRITE.NUM];
		for(int i = 0; i < (int)SPRITE.NUM; i++) {
			m_SpriteArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		}
		
		//テキスト管理に記入
		m_LvNumber = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
		m_LvNumber.ChangeFont("font/Custom/font_typeLv");
		m_LvNumber.SetAnchor(TextAnchor.MiddleCenter);
		m_LvNumber.SetAlignment(TextAlignment.Right);
		m_LvNumber.SetCharacterSize(7.0f);
		
		m_NumberArray = new MenuText[(int)NUMBER.NUM];
		for(int i = 0; i < (int)NUMBER.NUM; i++) {
			m_NumberArray[i] = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
			m_NumberArray[i].SetAnchor(TextAnchor.MiddleRight);
			m_NumberArray[i].SetAlignment(TextAlignment.Right);
		}
		
		m_UserName = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
		m_TitleName = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
		m_ExpDetail = null;
	}

	//開始
	void Start () 
	{
		int		i;

		//アニメの読み込みと配置
		for(i = 0; i < (int)SPRITE.NUM; i++) {
			// Each sprite gets z = −i, so every SPRITE entry sits one unit further toward −z than
			// the one before it.
			m_SpriteArray[i].ChangeAnime(RES_PATH[i]);
			m_SpriteArray[i].transform.parent = m_Root.transform;
			m_SpriteArray[i].transform.localPosition = new Vector3(0, 0, -i);
			m_SpriteArray[i].SetPlayAtStart(false);
		}

		//NO.の移動と当たり判定
		m_SpriteArray[(int)SPRITE.BASE].CreateCollisionRect(STATUS_TOUCH, new Rect(319, -63, 639, 130));
		m_SpriteArray[(int)SPRITE.BASE].m_TouchBeganProc = TouchBeganProc;

		//レベルと各数字
		ViewSpriteEXP(UserStatusManager.GetUserLevel(), int.Parse(UserStatusManager.Get().total_exp));
		ViewSpriteEN(UserStatusManager.GetUserStamina(), UserStatusManager.GetUserStaminaMax());

		//現在のレベル
		m_LvNumber.gameObject.transform.localPosition = new Vector3(321, -16, -20);
		
		//スタミナ残量
		m_NumberArray[(int)NUMBER.EN_NOW].gameObject.transform.localPosition = new Vector3(185, -75, -20);
		m_NumberArray[(int)NUMBER.EN_NOW].gameObject.transform.localScale = new Vector3(0.92f, 0.92f, 1);
		
		//マネー
		m_NumberArray[(int)NUMBER.MONEY].gameObject.transform.localPosition = new Vector3(624, -27, -20);
		m_NumberArray[(int)NUMBER.MONEY].gameObject.transform.localScale = new Vector3(0.92f, 0.92f, 1);
		
		//ジュエル
		m_NumberArray[(int)NUMBER.JEWEL].gameObject.transform.localPosition = new Vector3(624, -59, -20);
		m_NumberArray[(int)NUMBER.JEWEL].gameObject.transform.localScale = new Vector3(0.92f, 0.92f, 1);
		
		//回復時間
		m_NumberArray[(int)NUMBER.TIME].gameObject.transform.localPosition = new Vector3(185, -39, -20);
		m_NumberArray[(int)NUMBER.TIME].gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 1);
		
		//ユーザー名
		m_UserName.gameObject.transform.localPosition = new Vector3(320, -60, -20);
		m_UserName.SetCharacterSize(10.5f);
		m_UserName.SetAnchor(TextAnchor.UpperCenter);
		m_UserName.SetAlignment(TextAlignment.Center);
		
		//状態タイトル
		m_TitleName.gameObject.transform.localPosition = new Vector3(320, -128, -20);
		m_TitleName.SetAnchor(TextAnchor.UpperCenter);
		m_TitleName.SetAlignment(TextAlignment.Center);
		
		//表示非表示制御
		switch(m_State) {
		case STATE.OPEN:
			m_Root.transform.position = new Vector3(XPOS, 683 - m_MoveCnt, ZPOS);
			break;
		case STATE.CLOSE:
			m_Root.transform.position = new Vector3(XPOS, YPOS + m_MoveCnt, ZPOS);
			break;
		default:
			m_Root.transform.position = new Vector3(XPOS, 568, ZPOS);
			break;
		}
	}
	
	//通信後のStatusMenu強制表示設定
	public void SetUpdateVisible() {
		//アップデート
		VIEW	view = m_View;
		
		//開く
		if(view == VIEW.OPEN) {
			// Turns a view that was still sliding into its finished form, so re-applying it snaps
			// the bar to the end instead of restarting the slide.
			view = VIEW.OPEN_DONE;
		}
		
		//閉じる
		if(view == VIEW.CLOSE) {
			view = VIEW.CLOSE_DONE;
		}
		
		SetUpdateVisible(view);	
	}
	
	//StatusMenu表示設定
	public void SetUpdateVisible(VIEW view) {
		
		//アップデート
		m_View = view;						
		
		//非表示
		if(view == VIEW.INVISIBLE) {
			// Deactivating the root stops Unity from calling this component's Update, so slides
			// and the popup freeze; m_State is left as it was.
			m_Visible = false;
			m_Root.SetActive(false);
		}
		//表示
		else {
			//フラグ
			m_Visible = true;
			
			//表示状態が開く
			switch(view) {
			// The count restarts at 0 and the first step runs at once, so the bar starts at y 668.
			case VIEW.OPEN:
				m_MoveCnt = 0;
				m_State = STATE.OPEN;
				UpdateOpen();
				break;
			case VIEW.CLOSE:
				m_MoveCnt = 0;
				m_State = STATE.CLOSE;
				UpdateClose();
				break;
			// The count is already full but the state stays OPEN, so the next Update clamps it,
			// lands on 568 and switches to WAIT.
			case VIEW.OPEN_DONE:
				m_MoveCnt = MOVE_HEIGHT;
				m_State = STATE.OPEN;
				break;
			case VIEW.CLOSE_DONE:
				m_MoveCnt = MOVE_HEIGHT;
				m_State = STATE.CLOSE;
				break;
			}
			
			//スタミナの回復時間
			ViewUpdateTime();
			
			//表示更新
			ViewUpdate();
			
			m_Root.SetActive(true);
		}
	}
	
	//状態タイトルのタグセット
	public void SetTitleID(TITLE_ID title_id) {
		m_TitleID = title_id;
		
		//アップデート
		TitleUpdate();
	}
	
	//状態タイトルの数
	public void SetTitleNumber(int number) {
		m_TitleNumber = number;
		
		//アップデート
		TitleUpdate();	
	}
	
	//状態タイトルスペシャルセット
	public void SetTitleSp(TITLE_ID title1, int num1, TITLE_ID title2, int num2 = 0) {
		// The combined text is written directly, but m_TitleID and m_TitleNumber keep only title1
		// and num1. Any later TitleUpdate, such as from ViewUpdate or SetTitleNumber, replaces it
		// with title1 alone. For example, num1 = 2 and num2 = 0 give title1's text, "2", a space,
		// then title2's text.
		m_TitleID = title1;
		m_TitleNumber = num1;

		string text = GetTitleText((int)title1);
		if(num1 != 0) {
			text = text + num1.ToString();
		}
		text = text + " " + GetTitleText((int)title2);
		if(num2 != 0) {
			text = text + num2.ToString();
		}

		m_TitleName.SetText(text);
	}
	
	//ゲージ変更
	public void UpdateGauge(int level, int total_exp, int now_en, int max_en) {
		//レベル
		m_LvNumber.SetText("Lv." + level.ToString());
		
		//経験値
		ViewSpriteEXP(level, total_exp);
		
		//スタミナ
		ViewSpriteEN(now_en, max_en);
		
		//時間
		ViewUpdateTime();
		
		//マネー
		m_NumberArray[(int)NUMBER.MONEY].SetNumber(UserStatusManager.GetUserMoney(), true);
	}

	public VIEW GetView() {
		
		// NONE maps to INVISIBLE. WAIT maps to the finished view remembered in m_Open, so passing
		// the result back to SetUpdateVisible(VIEW) restores the settled position without a slide.
		VIEW view = VIEW.INVISIBLE;
		
		//状態
		switch(m_State) {
		case STATE.OPEN:
			view = VIEW.OPEN;		//開いてる
			break;
		case STATE.CLOSE:
			view = VIEW.CLOSE;		//閉じてる
			break;
		case STATE.WAIT:
			if(m_Open) {
				view = VIEW.OPEN_DONE;	//だめだったのでopen_done
			}
			else {
				view = VIEW.CLOSE_DONE;	//上と同じ
			}
			
			break;
		default:
		   break;
		}
		
		//非表示設定だったら
		if(!m_Visible) {
			view = VIEW.INVISIBLE;			//非表示
		}
		
		return view;
	}


#endregion

#region private function
	//更新
	void Update () {
		// Does nothing while NONE. While sliding or settled it keeps the recovery timer current,
		// and after each finished slide it records which end was reached.
		switch(m_State) {
		case STATE.NONE:
			break;
		case STATE.WAIT:
			// In WAIT the stamina gauge is reread every frame, so regenerated stamina shows
			// without any caller.
			ViewUpdateTime();
			ViewSpriteEN(UserStatusManager.GetUserStamina(), UserStatusManager.GetUserStaminaMax());
			break;
		case STATE.OPEN:
            ViewUpdateTime();
			if(UpdateOpen() == true) {
				m_Open = true;
				m_State = STATE.WAIT;
			}
			break;
		case STATE.CLOSE:
            ViewUpdateTime();
			if(UpdateClose() == true) {
				m_Open = false;
				m_State = STATE.WAIT;
			}
			break;
		}

		if(m_ExpDetail != null) {
			// The enable check is redone every frame, so the popup shrinks away once the bar
			// leaves OPEN/OPEN_DONE or the circle menu is hidden.
			if(m_ExpDetail.Update(IsExpDetailEnable())) {
				m_ExpDetail.Destroy();
				m_ExpDetail = null;
			}
		}
	}
	
	//表示チェック
	private bool UpdateOpen(){
		
		//移動カウント
		m_MoveCnt += MOVE_SPEED;

		//値より大きくなったら終了
		if(m_MoveCnt >= MOVE_HEIGHT){
			
			//移動限界点
			m_MoveCnt = MOVE_HEIGHT;
			
		}

		//位置更新
		m_Root.transform.position = new Vector3(XPOS, 683 - m_MoveCnt, ZPOS);
		
		//目的地に達したか
		return m_Root.transform.position.y == YPOS;
	}
	
	/// <summary>
	/// Mirrors UpdateOpen: y = 568 + count, so the 8th call reaches 683 and returns true.
	/// </summary>
	private bool UpdateClose(){
		
		//移動カウント
		m_MoveCnt += MOVE_SPEED;
		
		//値より大きくなったら終了
		if(m_MoveCnt >= MOVE_HEIGHT){
			
			//移動限界点
			m_MoveCnt = MOVE_HEIGHT;
		}

		//位置更新
		m_Root.transform.position = new Vector3(XPOS, YPOS + m_MoveCnt, ZPOS);
		
		//目的地に達したか
		return m_Root.transform.position.y == 683;
	}
	
	
	private void ViewUpdate(){
		
		// Skipped until a visible view has set a state, since nothing has been positioned or
		// chosen yet.
		if(!m_Visible || m_State == STATE.NONE){
			return;
		}

		//現在のレベル
		int level = System.Math.Min(UserStatusManager.GetUserLevel(), 999);
		m_LvNumber.SetText("Lv." + level.ToString());
		
		// The experience gauge uses the uncapped level, unlike the capped value in the text above.
		int exp = int.Parse(UserStatusManager.Get().total_exp);
		ViewSpriteEXP(UserStatusManager.GetUserLevel(), exp);

		//スタミナ残量
		ViewSpriteEN(UserStatusManager.GetUserStamina(), UserStatusManager.GetUserStaminaMax());

		//マネー更新
		int money = Math.Min(UserStatusManager.GetUserMoney(), 999999999);
		m_NumberArray[(int)NUMBER.MONEY].SetNumber(money, true);
		
		//ジュエル更新
		int jewal = Math.Min(UserStatusManager.GetJewal(), 999999999);
		m_NumberArray[(int)NUMBER.JEWEL].SetNumber(jewal, true);

		//ユーザー名更新
		m_UserName.SetText(UserStatusManager.GetUserName());

		//状態バー更新
		TitleUpdate();
	}

	//タイトル更新
	private void TitleUpdate() {
		// The count is appended only when non-zero, e.g. a count of 3 adds "3" straight after the
		// title text.
		string text = GetTitleText((int)m_TitleID);
		if(m_TitleNumber != 0) {
			text = text + m_TitleNumber.ToString();
		}

		m_TitleName.SetText(text);
	}

	//タイトルの取得
	private string GetTitleText(int title_id) {
		// title_id indexes TITLE_NAME, so a value outside 0–45, including TITLE_ID.NUM, makes the
		// ReadOnlyCollection indexer throw.
		return StringTable.Instance.GetText(TITLE_NAME[title_id]);
	}
	
	//スタミナ回復時間の更新
	private void ViewUpdateTime(){
		
		//ステートが不正
		if(!m_Visible || m_State == STATE.NONE){
			
			//戻る
			return;
		}
		
		// 次に回復するまでにかかる時間を取得する
		long time = UserStatusManager.GetUserStaminaNextTime();
		
		// A next-recovery time of 0 hides the countdown text.
		if( time == 0 ) {
			// 時刻が0だったら回復完了後なので非表示
			m_NumberArray[(int)NUMBER.TIME].SetRenderEnable(false);
		}
		else {
			// 取得した回復時間をもとに時刻(00:00形式)にして表示する
			DateTime date_time = UtilityFunc.ConvertUnixTimeToDateTime(time);
			m_NumberArray[(int)NUMBER.TIME].SetRenderEnable(true);
			// Only the Minute and Second fields of the converted DateTime are shown, each padded
			// to two digits.
			m_NumberArray[(int)NUMBER.TIME].SetText(StringTable.Instance.GetFormat("menu_cmn_status_time", date_time.Minute.ToString("00"), date_time.Second.ToString("00")));
		}
	}
	
	//ゲージスプライト（エネルギー用）
	private void ViewSpriteEN(int now_param, int max_param){
		// Picks a gauge frame from 0 to 100 and writes the "now/max" text.
		int frame_id = 0;
		
		//限界以上
		if(now_param >= max_param) {
			// A full or overfull bar always shows frame 100, and an empty or negative one shows 0.
			// For example, 30 of 120 goes through GetGaugeFrame as (100 / 120) × 30 = 25.
			frame_id = 100;
		}
		//残り少ない
		else if(now_param <= 0) {
			frame_id = 0;
		}
		else {
			frame_id = GetGaugeFrame(now_param, max_param, 0);
		}

		//フレーム更新
		m_SpriteArray[(int)SPRITE.EN].Stop(frame_id);
		
		//現在値/最大値で表示する
		m_NumberArray[(int)NUMBER.EN_NOW].SetText(now_param+"/"+max_param);
	}

	//経験値ゲージ
	private void ViewSpriteEXP(int level, int total_exp) {
		// The gauge measures progress within the current level's band, e.g. band 1000–1500 with
		// total 1250 gives frame 50. At the maximum level it is fixed at 99.
		if(level < int.Parse(UserLevelTable.GetParamMaxLevel().level)) {
			int frame_id = GetGaugeFrame(total_exp, int.Parse(UserLevelTable.GetParamToLevel(level + 1).total_exp_start), int.Parse(UserLevelTable.GetParamToLevel(level).total_exp_start));
			m_SpriteArray[(int)SPRITE.EXP].Stop(frame_id);
		}
		else {
			m_SpriteArray[(int)SPRITE.EXP].Stop(99);
		}
	}

	/// <summary>
	/// Returns (int)(100 / (next − before) × (total − before)); the result is not clamped, so
	/// callers bound the inputs themselves.
	/// </summary>
	private int GetGaugeFrame(int total_param, int next_total_param, int before_total_param) {
		float mul_num = next_total_param - before_total_param;
		float frame_range = 100 / mul_num;
		int frame_id	  = (int)(frame_range * (total_param - before_total_param));
			
		return frame_id;
	}

	//ゲージをさわれるようにするための処理
	protected void TouchBeganProc(MenuSpriteBase sprite) {
		// Opens the popup only when the bar is open and the circle menu is shown, and never
		// creates a second one while one exists.
		if(IsExpDetailEnable() && (m_View == VIEW.OPEN || m_View == VIEW.OPEN_DONE)) {
			if(m_ExpDetail == null) {
				m_ExpDetail = new ExpDetail(m_Root, STATUS_TOUCH);
			}
		}
	}
	
	//経験値ウィンドウ表示判別
	private bool IsExpDetailEnable() {
		if(m_View == VIEW.OPEN || m_View == VIEW.OPEN_DONE) {
			// Requires the circle menu to be both enabled and visible as well as the bar being
			// open or fully open.
			if(CircleMenu.Instance.IsEnable() && CircleMenu.Instance.IsVisible()) {
				return true;
			}
		}
		return false;
	}

#endregion
}
