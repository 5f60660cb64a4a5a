/*
 * Shows a pilot's status: a pilot frame sprite, seven text fields, an evolution button and a
 * CardPilot image, all filled from pilot tables by SetView. Update extends the base state machine
 * with ZOOM, which it enters from NO_CONTROL while the card reports zoom control and leaves when
 * that ends. TouchFrameOut toggles the card frame. With the frame on, the touch rectangle is the
 * card area and the state returns to WAIT; with it off, the rectangle is the full screen and the
 * state becomes NO_CONTROL. LoadCheck waits for the card image, showing a loading indicator after
 * 0.2 seconds, and on a resource error opens a dialog whose callback moves the view to OUT.
 */
using UnityEngine;

public class StatusViewPilot : StatusViewBase {
	
	/// <summary>
	/// Indexes m_Text; Max sizes the array and bounds the creation loop.
	/// </summary>
	private enum Txt
	{
		PilotID,
		Life,
		Atk,
		Speed,
		Control,
		SkillName,
		SkillText,
		
		Max,
	}
	
	private string m_Rarity;
	private string m_Level;
	
	private GameObject 		m_StatusObj;
	
	private CardPilot m_PilotCard;
	
	private MenuSprite[]		m_Status;
	private MenuText[]		m_Text = new MenuText[(int)Txt.Max];
	private MenuSprite 		m_BtnSyoukaku;
	
	/// <summary>
	/// Joined with the object name and matched by substring in TouchEndedProc_Personal.
	/// </summary>
	static private string		COLNAME_SYOUKAKU = "col_status_syoukaku_";
	
	/// <summary>
	/// Unity runs Awake during AddComponent on an active object, so the base sprites already exist
	/// when Create runs; m_SceneMain and the parent are set before the view is used.
	/// </summary>
	public static StatusViewPilot Create( MenuSceneMain main, GameObject parent, string name ) {
		Debug.Log ("StatusViewPilot Create");
		StatusViewPilot obj = new GameObject( name ).AddComponent<StatusViewPilot>();

		obj.m_SceneMain = main;
		obj.transform.parent = parent.transform;
		obj.transform.position = new Vector3 ( 0, 0, -700 );
		
		obj.Create ();
		obj.Init();
		obj.SetVisible(false);
		return obj;
	}
	
	private void Create() {
		//初期化
		m_StatusObj = null;
		
		// "-1" never passes the id check in SetView, so the first valid SetView always loads the
		// card.
		m_ID = "-1";
		
		//-ステータスセットパイロット用
		m_StatusObj = new GameObject ("_StatusObj");
		m_StatusObj.transform.parent = gameObject.transform;
		m_StatusObj.transform.localPosition = new Vector3 ( 0, 0, -10 );
		
		float z = 0;
		
		//-ステータス枠
		string[] paramName = {
			"pilot_bace_anime_1_ssa"
		};
		
		Vector3 pos = GameDefine.SCREEN_ORIGIN_POS;
		// z starts at the origin depth and drops by one for each frame sprite and each text,
		// giving every element its own depth.
		z = pos.z;
		
		m_Status = new MenuSprite [ paramName.Length ];
		for ( int i = 0; i < paramName.Length ; i ++ ) {
			m_Status[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Status[i].name = paramName[i];
			m_Status[i].transform.parent = m_StatusObj.transform;
			m_Status[i].transform.localPosition = pos;
			m_Status[i].ChangeAnime ( "ssa/Menu/status/assets/" + paramName[i],  1);
			m_Status[i].Stop(0);
			
			z -= 1;
			pos.z = z;
		}
		
		//-テキスト
		for ( int i = 0; i < (int)Txt.Max; i++ ) {
			Txt type = (Txt)i;
			m_Text[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_Text[i].name = "Text_" + type.ToString();
			m_Text[i].transform.parent = m_StatusObj.transform;
			m_Text[i].SetCharacterSize ( 10f );
			m_Text[i].SetAlignment ( TextAlignment.Center );
			m_Text[i].SetAnchor ( TextAnchor.MiddleCenter );
			
			switch ( type )	{
			case Txt.PilotID:
				m_Text[i].transform.localPosition = new Vector3(-104,-116,z);
				break;
				
			case Txt.Life:
				m_Text[i].transform.localPosition = new Vector3(-60,-197,z);
				break;
				
			case Txt.Atk:
				m_Text[i].transform.localPosition = new Vector3(-60,-238,z);
				break;
				
			case Txt.Control:
				m_Text[i].transform.localPosition = new Vector3(144,-197,z);
				break;
				
			case Txt.Speed:
				m_Text[i].transform.localPosition = new Vector3(144,-238,z);
				break;
				
			case Txt.SkillName:
				m_Text[i].SetAlignment ( TextAlignment.Left );
				m_Text[i].SetAnchor ( TextAnchor.MiddleLeft );
				m_Text[i].transform.localPosition = new Vector3(-180,-288,z);
				break;
			
			case Txt.SkillText:
				m_Text[i].SetAlignment ( TextAlignment.Left );
				m_Text[i].SetAnchor ( TextAnchor.UpperLeft );
				m_Text[i].transform.localPosition = new Vector3(-280,-310,z);
				m_Text[i].SetLineSpacing ( 0.9f );
				break;
				
			default:
				break;
			}
			
			z -= 1;
		}
		
		//-進化ボタン
		m_BtnSyoukaku = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BtnSyoukaku.transform.parent = m_StatusObj.transform;
		// The evolution button sits at the left button's position; it starts inactive until
		// SetBtnPersonalEnable shows it.
		m_BtnSyoukaku.transform.localPosition = new Vector3 ( -250,	-520,		-10	);
		m_BtnSyoukaku.SetPlayAtStart(false);
		m_BtnSyoukaku.ChangeAnime ( "ssa/Menu/Status/assets/button_shoukaku_ssa", 1 );
		m_BtnSyoukaku.CreateCollision(COLNAME_SYOUKAKU+gameObject.name);
		m_BtnSyoukaku.m_TouchBeganProc =	TouchBeganProc_Personal;
		m_BtnSyoukaku.m_TouchEndedProc =	TouchEndedProc_Personal;
		m_BtnSyoukaku.gameObject.SetActive(false);
		

		//-非表示初期化
		m_StatusObj.SetActive ( false );
			
		
		//-PilotCard
		m_PilotCard = CardPilot.Create ( gameObject, "_CardPilot" );
		
		m_PilotCard.SetPosition ( 0, YPOS_TOP, -50 );
		m_PilotCard.SetSize ( CARD_SIZE, - 1 );
		m_PilotCard.SetVisible ( false );
		
		m_EnableLeftBtn = false;
		// The pilot view hides the base left button; its TouchLeftButton does nothing.
		m_BtnLeft.gameObject.SetActive(false);
	}

	protected override void Update () {
		// The base runs first, so a state queued by TouchFrameOut is applied before the zoom check
		// below.
		base.Update();
		
		//フレームアウト時のステータス更新
		if ( m_State == State.NO_CONTROL ) {
			//パーソナルカード操作不可判定
			if ( m_PilotCard.IsZoomControl () ) {
				// Clearing the tap flag stops a touch that began before zooming from counting as a
				// frame tap after it.
				m_IsFrameTouch = false;
				m_State = State.ZOOM;
			}
			
		} else if ( m_State == State.ZOOM ) {
			if ( !m_PilotCard.IsZoomControl () ) {
				m_State = State.NO_CONTROL;
			}
		}
	}
	
	public void SetView( string id, string rarity, string level = "1", string ownId = "-1") {
		// Ids are parsed with int.Parse, so non-numeric text throws; ids below 1 leave the view
		// unchanged.
		if ( int.Parse(id) < 1 ) {
			return;
		}
		
		//初回、または違うIDが設定された時だけ
		if ( m_ID != id || m_Rarity != rarity) {
			m_ID = id;
			m_Rarity = rarity;
			m_PilotCard.SetID ( int.Parse(id), int.Parse(rarity) );
		}
		
		//見えないフレームを再設定
		m_PilotCard.FrameOn();
		
		m_OwnID = ownId;
		m_Level = level;
		M_pilot_rarity basicParam = PilotTable.Get ( id, rarity );
		// The level is clamped to the table maximum; for example, level "60" with max "50" shows
		// "50".
		if ( int.Parse (m_Level) > int.Parse ( basicParam.max_level ) ) {
			m_Level = basicParam.max_level;
		}
		M_pilot_param paramTbl = PilotParamTable.Get( id, rarity, m_Level );
		M_pilot pilotTbl = PilotTable.GetPilot ( id );
		
		// The dictionary number is zero-padded to four digits, so 7 becomes "No.0007".
		m_Text[ (int)Txt.PilotID ].SetText ( "No." + int.Parse(pilotTbl.dictionary_number).ToString ("0000") );			//No.000
		m_Text[ (int)Txt.Life ].SetText ( PilotTable.GetParcentTxt(paramTbl.vitality_multiple_ratio) );
		m_Text[ (int)Txt.Atk ].SetText ( PilotTable.GetParcentTxt(paramTbl.attack_multiple_ratio) );
		m_Text[ (int)Txt.Control ].SetText ( PilotTable.GetParcentTxt(paramTbl.mobility_multiple_ratio) );
		m_Text[ (int)Txt.Speed ].SetText ( PilotTable.GetParcentTxt(paramTbl.technique) );
		
		// An empty or "-1" skill id shows the no-skill text; if the skill lookup returns null,
		// both skill texts keep their previous content.
		if (basicParam.leader_skill_id == string.Empty || basicParam.leader_skill_id == "-1") {
			m_Text[ (int)Txt.SkillName ].SetText ( "スキルなし" );
			m_Text[ (int)Txt.SkillText ].SetText ( "スキルなし" );
		} else {
			M_leader_skill leaderBasicParam = PilotSkillTable.Get ( basicParam.leader_skill_id );
			if (leaderBasicParam != null) {
				m_Text[ (int)Txt.SkillName ].SetText ( PilotSkillTable.GetSkillName (leaderBasicParam, basicParam.leader_skill_id, basicParam.rarity ) );
				m_Text[ (int)Txt.SkillText ].SetText ( PilotSkillTable.GetSkillText (leaderBasicParam, basicParam.leader_skill_id, basicParam.rarity ) );
			}
		}
		
		M_pilot_level levelTable = PilotLevelTable.Get ( basicParam.rarity, m_Level );
		int maxLevel = int.Parse( basicParam.max_level );
		// The experience span of the current level includes both ends; start 100 and end 199 give
		// 100.
		float accExpMax = int.Parse( levelTable.total_exp_end ) + 1 - int.Parse( levelTable.total_exp_start);
		int nextExp = 0;
		// For an owned pilot with total_exp 150 in that level, accExp is 50, the gauge stops at 50
		// and Next shows 50. At max level the gauge is full and Next is 0. An unowned pilot shows
		// an empty gauge and the whole span as Next.
		if (ownId != "-1") {
			T_user_has_pilot hasPilot = UserHasPilotManager.Get ( m_OwnID );
			float accExp = int.Parse ( hasPilot.total_exp ) - int.Parse( levelTable.total_exp_start);
			
			if ( int.Parse ( m_Level ) >= maxLevel ) {
				m_ExpGauge.Stop ( 100 );
				nextExp = 0;
			} else {
				m_ExpGauge.Stop (( int )(accExp/accExpMax*100));
				nextExp = (int)(accExpMax - accExp);
			}
		} else {
			m_ExpGauge.Stop ( 0 );
			nextExp = (int)accExpMax;
		}
		
		m_TextLv.SetText ( "Lv." + m_Level + "/MAX:" + basicParam.max_level );
		m_TextNextLv.SetText ( "Next:" + nextExp );
		
		SetEnableExpGauge ( m_OwnID != "-1" );
		
		// This is ANDed with the current flag, so this call can only turn the evolution button
		// off; turning it on needs a direct SetBtnPersonalEnable(true).
		SetBtnPersonalEnable (( int.Parse (m_Rarity) < 10 ) && m_BtnPersonalEnable );
		if ( m_OwnID != "-1" ) {
			// Viewing an owned pilot clears its new flag, except from the present box, the pilot
			// catalogue or the result screen.
			switch ( m_SceneMain.GetState () ) {
			case MenuSceneMain.MenuState.PresentBox:
			case MenuSceneMain.MenuState.PilotZukan:
			case MenuSceneMain.MenuState.Result:
				break;
			
			default:
				UserHasPilotManager.SetNewFlag ( int.Parse(m_OwnID), false );
				break;
			}
		}
	}

	/// <summary>
	/// Each object is tested before use; SetVisibleObj handles the card image separately, so
	/// GachaIn can hide the card while showing the rest.
	/// </summary>
	public override void SetVisible(bool flg) {
		m_Visible = flg;
		if ( m_CommonObj ) {
			m_CommonObj.SetActive ( flg );
		}
		if ( m_StatusObj ) {
			m_StatusObj.SetActive ( flg );
		}
		
		SetVisibleObj(flg);
	}
	
	public override void SetVisibleObj(bool flg) {
		if ( m_PilotCard ) {
			m_PilotCard.SetVisible ( flg );
		}
	}
	
	protected override void TouchLeftButton () {
		//無し
	}
	
	/// <summary>
	/// Toggles the card frame; buttons respond only while the frame is on. Frame on restores the
	/// card-area rectangle and queues WAIT. Frame off queues NO_CONTROL and widens the rectangle to
	/// the full 639x1136 area, so a tap anywhere toggles back.
	/// </summary>
	protected override void TouchFrameOut () {
		m_PilotCard.ChangeFrameView();
		
		SetButtonEnable ( m_PilotCard.IsFrameOn() );
		if (m_PilotCard.IsFrameOn () == true) {
			SoundPlayer.PlaySE ( Sound.SE.SE003_SYS_CANCEL );
			m_ChangeState = State.WAIT;
			TouchCollisionManager.Instance.SetPosition( m_ColFrameOutName, new Vector2 (0, YPOS_TOP) );
			TouchCollisionManager.Instance.SetSize( m_ColFrameOutName, new Vector2 (CARD_SIZE, CARD_SIZE) );
		} else {
			SoundPlayer.PlaySE ( Sound.SE.SE002_SYS_DECIDE );
			m_ChangeState = State.NO_CONTROL;
			TouchCollisionManager.Instance.SetPosition( m_ColFrameOutName, new Vector2 ( 0, 0) );
			TouchCollisionManager.Instance.SetSize( m_ColFrameOutName, new Vector2 (639f, 1136f) );
		}
	}
	
	/// <summary>
	/// Covers only the pilot frame sprites and texts; the card image and the evolution button are
	/// not included.
	/// </summary>
	public override void SetRenderEnable ( bool enable ) {
		for (int i = 0; i < m_Status.Length; i++ ) {
			m_Status[i].SetRenderEnable ( enable );
		}
		
		for (int i = 0; i < m_Text.Length; i++ ) {
			m_Text[i].SetRenderEnable ( enable, false );
		}
	}
	public override void SetAlpha ( float alpha ) {
		for (int i = 0; i < m_Status.Length; i++ ) {
			m_Status[i].SetAlpha ( alpha );
		}
		
		for (int i = 0; i < m_Text.Length; i++ ) {
			m_Text[i].SetAlpha ( alpha );
		}
	}
	
	/// <summary>
	/// Same gating as the base button handlers, plus the evolution button's own enable flag.
	/// </summary>
	void TouchBeganProc_Personal ( MenuSpriteBase sprite ) {
		if (m_BtnPersonalEnable == false) {
			return;
		}
		
		if (m_ButtonEnable == false) {
			return;
		}
		if ( m_State != State.WAIT ){
			return;
		}

		MenuSprite button = sprite.GetComponent<MenuSprite>();
		button.Play(10,13, false );
	}

	void TouchEndedProc_Personal ( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		if (m_BtnPersonalEnable == false) {
			return;
		}
		
		if (m_ButtonEnable == false) {
			return;
		}
		if ( m_State != State.WAIT ){
			return;
		}
		
		MenuSprite button = sprite.GetComponent<MenuSprite>();
		
		button.Play ( 14, 19, false );
		
		if ( state != TouchScreen.TouchState.Ended ){
			return;
		}
		
		string name = sprite.GetCollisionName();
		
		// Only the evolution collision sets the next menu state; after Out finishes, callers read
		// it through GetNextState.
		if ( name.IndexOf(COLNAME_SYOUKAKU) != -1 ) {
			m_NextState = MenuSceneMain.MenuState.Pilot_Evolution;
		} else {
			return;
		}
		SoundPlayer.PlaySE ( Sound.SE.SE002_SYS_DECIDE );
		Out ();
	}

	public override void SetBtnPersonalEnable ( bool flg ) {
		m_BtnPersonalEnable = flg;
		m_BtnSyoukaku.gameObject.SetActive ( m_BtnPersonalEnable );
	}
	
	protected override bool LoadCheck () {
		// m_LoadingTime counts up from 0, which Init sets; once it passes 0.2 seconds the loading
		// indicator is shown and -1 stops further counting.
		if (m_LoadingTime != -1) {
			m_LoadingTime += Time.deltaTime;
			if (m_LoadingTime > LOADING_WAIT_SEC) {
				m_LoadingTime = -1;
				m_SceneMain.SetActiveLoading(true);
			}
		}
		
		//イメージ読み込み待機
		if ( m_PilotCard.IsLoaded () == false ) {
			return false;
		}
		
		// The indicator is hidden as soon as the image reports loaded, whether or not loading
		// succeeded.
		m_SceneMain.SetActiveLoading(false);
		
		//読み込み失敗
		if ( m_PilotCard.IsResourceError()) {
			Debug.Log ("StatusViewPilot ResourceLoadError...");
			// ERROR has no case in Update, so the view waits until the dialog callback sets OUT.
			// No fade-out is started, so OUT finishes as soon as no menu fade is running.
			m_State = State.ERROR;
			m_SceneMain.DispMessageDialog ( "イメージエラー\n前の画面に戻ります", MenuMessageDialog.Type.Ok, new MenuMessageDialog.BtnCallback ((bool isYes) =>{
				m_State = State.OUT;
			} ));
		} else {
			Debug.Log ("StatusViewPilot LoadComplete!");
			// The character texture is applied only on success, just before the base moves to IN.
			m_PilotCard.UpdateCharaTexture();
			return true;
		}
		return false;
	}
}
