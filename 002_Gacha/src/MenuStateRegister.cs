/*
 * Runs the first-time registration flow as a state machine that advances once per Update call. It
 * waits for three voice sets and a system story to load, fades in, and then plays story segments.
 * Between those segments it runs a name-entry step and a starting-attribute step. Finally it sends
 * the registration request, fetches user status and init data, and hands over to the tutorial
 * gacha state. The two interactive steps are PhaseBase subclasses that share the parent's
 * RegistData and write m_NextPhase before reporting IsFinish. Every object the state creates hangs
 * under m_Root, so Destroy removes the whole tree in one call.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Screen state for registration; the parent MenuSceneMain calls Init, then Update each frame, then
/// StateOut and Destroy.
/// </summary>
public class MenuStateRegister : MenuStateBase {

	private GameObject m_Root = null;
	private const string MAIN_CHARA = "36";

	
	// フェーズ
	private enum Phase {
		/// <summary>
		/// Order matters: a talk phase advances with GetPhase()+1, so TalkPart_1 leads to
		/// InputName, TalkPart_2 to PilotSelect, TalkPart_3 to TalkPart_4, TalkPart_4 to
		/// TalkPart_5, and TalkPart_5 to ConnectRegist.
		/// </summary>
		LoadWait = 0,
		FadeInWait,
		FadeIn,
		TalkPart_1,
		InputName,
		TalkPart_2,
		PilotSelect,
		TalkPart_3,
		TalkPart_4,
		TalkPart_5,
		ConnectRegist,
		ConnectWait,
		RegistComplete,
		FadeOut,
		Error,
		StoryReLoad,
		None,
	};

    private class RegistData
    {
        /// <summary>
        /// Set by the name step when it completes, then sent as "name" in the registration request.
        /// </summary>
        public string Name = string.Empty;
        /// <summary>
        /// Always emptied by the name step, so the request sends an empty invite_user_id.
        /// </summary>
        public string Code = string.Empty;
		/// <summary>
		/// Stays -1 until the attribute step picks 0–2; it indexes StartingAttrID,
		/// StartingAttrName, m_TypeImg and m_TypeBtn.
		/// </summary>
		public int SelectIdx = -1;
    }

	/// <summary>
	/// Written by the running sub-step just before it sets m_IsFinish; the parent switches to it
	/// after destroying the sub-step.
	/// </summary>
	private Phase m_NextPhase;
	/// <summary>
	/// Set to Home once init data arrives; FadeOut only checks whether it equals Title.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState;
	/// <summary>
	/// Sub-step object, alive only while the phase is InputName or PilotSelect.
	/// </summary>
	private PhaseBase m_PhaseObj;

    private RegistData m_RegistData = new RegistData();

	/// <summary>
	/// Parallel to StartingAttrName: index i in both arrays describes the same attribute. The ids
	/// run 1, 3, 2, so index 1 means attribute "3". The id at SelectIdx feeds the request's
	/// attr_id, default_attr_id and the TalkPart_4 start step.
	/// </summary>
	private string[] StartingAttrID = new string[]{ "1", "3", "2" };
	private string[] StartingAttrName = new string[]{ "attr_name_01", "attr_name_03", "attr_name_02" };


	// コンストラクタ
	public MenuStateRegister( MenuSceneMain parent ) : base( parent ) {
	}

	// フェーズを設定
	new void SetPhase( Phase phase ) {
		// Hides the base int version so this class works with Phase values; the base stores the
		// int.
		base.SetPhase( (int)phase );
	}

	// フェーズを取得
	new Phase GetPhase() {
		return (Phase)base.GetPhase();
	}

	// デストラクタ
	~MenuStateRegister() {
	}

    public override void Init()
    {
        // Hides the tips, circle menu, status bar and return button for the whole registration
        // flow.
        TipsManager.Instance.SetVisible(false);
        CircleMenu.Instance.SetVisible( false );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.INVISIBLE );
        m_ParentScene.SetReturnObjRenderEnable(false);

		// Load must run before the story object is made, because it creates m_Root, which is the
		// story object's parent.
		Load();
		SetPhase(Phase.LoadWait);

		m_StoryObj = new GameObject( "_StoryObj" );
		m_StoryObj.transform.parent = m_Root.transform;

		// ストーリービューワの作成
		m_StoryViewer = new StoryViewer( m_StoryObj, StoryTable.TYPE._02_System );

		// Starts a 0.01-second fade-out, which FadeInWait and FadeIn later reverse.
		FadeControl.Instance.FadeOut(0.01f);

		// Marks the stage-0 tutorial flag as cleared and saves it at once, when the state is
		// entered and before registration succeeds.
		PlayerPrefs.SetInt("CLEAR_TUTORIAL_STAGE0", 1);
		PlayerPrefs.Save();
    }

	// 読み込み
	void Load() {
        m_Root = new GameObject("State_Register");
		m_Root.transform.localPosition = new Vector3( 0, 0, 0 );
		// 読み込み中表示が最後尾になるよう他の子オブジェクトの後に呼ぶ
		m_ParentScene.SetActiveLoading( true );

		// Voice sets 1–3 match the numbers PlayVoice uses in the attribute step, where each one
		// equals the attribute id at that index.
		SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(1);
		SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(2);
		SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(3);

	}


	// ストーリー再生用オブジェクト
	GameObject		m_StoryObj;
	// ストーリービューワ
	StoryViewer		m_StoryViewer;
	/// <summary>
	/// Story step at which the current talk phase pauses and moves to the next phase.
	/// </summary>
	int				m_StoryWaitStepID;

	// 更新
	public override void Update() {
		switch ( GetPhase() ) {
		// 読み込み中
		case Phase.LoadWait:

			// LoadWait checks the voice downloads first; the story viewer is only checked once no
			// download is still running.
			if (SingletonMonoBehaviour<SoundPlayer>.Instance.isVoiceDownloading())
			{
				break;
			}

			// On a download error the phase becomes Error, which has no case, so Update does
			// nothing until the retry dialog's callback releases the voices, requests them again
			// and returns to LoadWait.
			if (SoundPlayer.isVoiceDownloadError)
			{ 
				SetPhase(Phase.Error);
				m_ParentScene.MessageDialogUseBG();
				StringTable st = StringTable.Instance;

				m_ParentScene.DispMessageDialog(
					st.GetText("dialog_text_resource_error"),
					MenuMessageDialog.Type.Retry,
					delegate( bool isYes ){
						SingletonMonoBehaviour<SoundPlayer>.Instance.ReleaseDownloadedVoice();

						SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(1);
						SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(2);
						SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(3);

						SetPhase(Phase.LoadWait);
						return;
					},
					0
				);
				break;
			}

			// ロード終了検査
			if ( m_StoryViewer.IsReady() == true ) {

				if (m_StoryViewer.IsLoadError())
				{
					// The failed viewer and its object are dropped here; StoryReLoad builds fresh
					// ones on the next frame.
					Object.Destroy(m_StoryObj);
					m_StoryObj = null;
					m_StoryViewer = null;
					SetPhase(Phase.StoryReLoad);
				}
				else
				{
					// Loading finished: the indicator is hidden and the story object stays
					// inactive until TalkPart_1 shows it.
					m_ParentScene.SetActiveLoading( false );

					// スキップボタンを非表示
					m_StoryViewer.SetOffSkipBtn();

					// オブジェクトを非表示に
					m_StoryObj.SetActive( false );

					// フェーズ遷移
					SetPhase( Phase.FadeInWait );
				}

			}
			break;

		// Repeats Init's creation steps, then returns to LoadWait, which checks the voices again
		// before the new viewer.
		case Phase.StoryReLoad:
			// ストーリー再生用オブジェクト
			m_StoryObj = new GameObject( "_StoryObj" );
			m_StoryObj.transform.parent = m_Root.transform;

			// ストーリービューワの作成
			m_StoryViewer = new StoryViewer( m_StoryObj, StoryTable.TYPE._02_System );

			SetPhase(Phase.LoadWait);
			break;

		// タイトル画面のフェードイン終了待ち
		case Phase.FadeInWait:
			// If the screen is still faded out, this waits until the phase has run longer than
			// StateChangeSec. Otherwise it moves to FadeIn on the same frame.
			if ( FadeControl.Instance.IsFadeOut() ) {
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase(Phase.FadeIn);
                }
			}
			else {
				SetPhase( Phase.FadeIn );
			}
			break;

		// フェードイン
		case Phase.FadeIn:
			// On the entry frame the fade-in animation starts only if the screen is faded out.
			// Later frames wait until no fade is running before starting TalkPart_1.
			if ( IsInitPhase() ) {
				m_ParentScene.SetActiveConnecting( false );

                if ( FadeControl.Instance.IsFadeOut() ) {
					// フェードイン開始
                    FadeControl.Instance.FadeInAnm();
                }
            }
			else {
				// フェード終了待ち
                if ( FadeControl.Instance.IsFade() == false ) {
                    // フェードイン終わり
                    SetPhase( Phase.TalkPart_1 );
                }
			}
            break;		

		// 名前入力
		case Phase.InputName:

		// セレクト
		case Phase.PilotSelect:
			// Shared by both interactive steps. The entry frame picks the matching PhaseBase
			// subclass and calls Init. Later frames call its Update until IsFinish is true, then
			// destroy it and move to the phase it wrote into m_NextPhase.
			if ( IsInitPhase() ) {
				switch( GetPhase() ){
				case Phase.InputName:	m_PhaseObj = new Phase_InputName();		break;
				case Phase.PilotSelect:	m_PhaseObj = new Phase_PilotSelect();	break;
				}
				m_PhaseObj.Init( this );
			}
			else {
				m_PhaseObj.Update();
				if( m_PhaseObj.IsFinish() ){
					m_PhaseObj.Destroy();
					m_PhaseObj = null;
					SetPhase( m_NextPhase );
				}
			}
			break;

		// 会話１
		case Phase.TalkPart_1:
		// 会話２
		case Phase.TalkPart_2:
		// 会話３
		case Phase.TalkPart_3:
		// 会話４
		case Phase.TalkPart_4:
		// 会話５
		case Phase.TalkPart_5:

			// On the entry frame of each talk phase the story object is shown, playback resumes
			// and the start and stop steps are set. TalkPart_1 sets no start step and stops at 6.
			if ( IsInitPhase() ) {
				// 会話オブジェクトを表示
				m_StoryObj.SetActive( true );
				m_StoryViewer.SetStoryName( string.Empty );

				// 会話再生
				m_StoryViewer.Play();

				switch( GetPhase() ) {
				case Phase.TalkPart_1:
					m_StoryWaitStepID = 6;
					break;

				case Phase.TalkPart_2:
					m_StoryWaitStepID = 12;
					// Segments run from their start step to the wait step: 7→12 and 13→14 here,
					// and 17→18 for TalkPart_5.
					m_StoryViewer.SetStepID( 7 );

					break;

				case Phase.TalkPart_3:
					m_StoryWaitStepID = 14;
					m_StoryViewer.SetStepID( 13 );
					break;

				case Phase.TalkPart_4:
					// The start step is 14 plus the attribute id minus 1. For example, SelectIdx 1
					// gives id "3", so the start step is 16 and the wait step is 17; SelectIdx 0
					// gives 14 and 15, and SelectIdx 2 gives 15 and 16.
					int StartingAttrIDIdx = int.Parse( StartingAttrID[m_RegistData.SelectIdx] ) - 1;
					StartingAttrIDIdx += 14;
					m_StoryViewer.SetStepID( StartingAttrIDIdx );
					m_StoryWaitStepID = StartingAttrIDIdx + 1;
					break;

				case Phase.TalkPart_5:
					m_StoryWaitStepID = 18;
					m_StoryViewer.SetStepID( 17 );
					break;
				}
			}
			// 次のフェーズへ
			if( m_StoryViewer.GetStepID() == m_StoryWaitStepID ){
				m_StoryViewer.Pause();
				SetPhase( GetPhase() + 1 );
			}
			break;

		case Phase.ConnectRegist:

			// Moving to ConnectWait first means the request is sent only once; ConnectWait has no
			// case and just waits for the callback.
			SetPhase( Phase.ConnectWait );

			string log = LogFormat.ResultsPointId("1", string.Empty);
			LogManager.AddLog( log );
			LogManager.Save(true, true, true);

			// The request carries the entered name, the chosen attribute id, the always-empty
			// invite code, and a password read from ExternalDataHolder.
			Dictionary<string, string> param = new Dictionary<string,string>();
			param.Add("name",			m_RegistData.Name);
			param.Add("attr_id",		StartingAttrID[m_RegistData.SelectIdx]);
			param.Add("invite_user_id",	m_RegistData.Code);
			param.Add("password",		ExternalDataHolder.GetParam("uuid_password"));

			m_ParentScene.SetActiveConnecting(true);
			new ConnectRegister(
				m_ParentScene,
				param,
				delegate( ConnectBase connect, ResponseData response ){
					// 通信中インジケータを非表示
					m_ParentScene.SetActiveConnecting( false );
					// On success the flow goes to RegistComplete. On failure the error dialog
					// returns to ConnectRegist, which logs again and sends the same parameters
					// again.
					if( response.result ){
						Debug.Log("ConnectRegister Complete !");
						SetPhase( Phase.RegistComplete );
					}
					else {
							m_ParentScene.GetMenuMessageDialog().PlaySE();

							m_ParentScene.DispMessageDialog(
								response.error,
								MenuMessageDialog.Type.Ok,
								delegate( bool isYes ){
									SetPhase( Phase.ConnectRegist );
									return;
								}
							);
						}
					return;
				}
			);
			break;

		case Phase.RegistComplete:

			// Runs once on the entry frame. The status request goes first, and init data is
			// requested only after the status request succeeds. If either fails, its dialog sets
			// RegistComplete again.
			if( IsInitPhase() ){

				// The entered name is written into local user status before the server status is
				// fetched.
				UserStatusManager.Get().name = m_RegistData.Name;
				AdXTracking.SendAdXEvent("zalvivex031014rm", "Target%20UU");

				new ConnectGetUserStatus(
					m_ParentScene,
					delegate( ConnectBase connect, ResponseData response ){

						if( response.result == false ){
							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.DispMessageDialog(
								response.error,
								MenuMessageDialog.Type.Ok,
								delegate( bool isYes ){
									SetPhase( Phase.RegistComplete );
									return;
								}
							);
						}
						else {

						    new ConnectInit(
							    m_ParentScene,
							    delegate( ConnectBase connect2, ResponseData response2 ){

								    if( response2.result == true ) {
									    Debug.Log("ConnectPilotPromote Complete !");

									    // Home is recorded here, but FadeOut sends every state
									    // other than Title to the tutorial gacha screen.
									    m_NextState = MenuSceneMain.MenuState.Home;
										SetPhase(Phase.FadeOut);
								    }
								    else {
									    m_ParentScene.DispMessageDialog(
										    response2.error,
										    MenuMessageDialog.Type.Ok,
										    delegate( bool isYes ){
											    SetPhase( Phase.RegistComplete );
											    return;
										    }
									    );
								    }
								    return;
							    }
						    );
						}
						return;
					}
				);
			}
			break;
		// タイトルフェードアウト
		case Phase.FadeOut:
			if( IsInitPhase() == true ) {

				// The voice sets downloaded in Load are released when the state is left.
				SingletonMonoBehaviour<SoundPlayer>.Instance.ReleaseDownloadedVoice();


				// A full fade is started only on the route back to Title; the other route does not
				// fade here.
				if (m_NextState == MenuSceneMain.MenuState.Title)
				{
					m_ParentScene.FullFadeOut(0.2f);
				}
			}
			// Waits until the menu fade ends, then requests the next state.
			if( m_ParentScene.IsMenuFade() == false ){
                
                if (m_NextState == MenuSceneMain.MenuState.Title)
                {
                    ReqChangeState(m_NextState);
                }
                else
                {
                    
                    // The tutorial route starts the tutorial and passes the "Tutorial" parameter
                    // before requesting TutorialGachaTop.
                    m_ParentScene.StartTutorial();
                   
                    m_ParentScene.SetGiveStateParam("Tutorial", "true");
                    ReqChangeState(MenuSceneMain.MenuState.TutorialGachaTop);
                }
                
				// Marks the state finished and parks in None, so this branch runs only once.
				SetFinishState( true );

				SetPhase( Phase.None );
			}
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Lets the scene force an exit from any phase by jumping to FadeOut.
	/// </summary>
	public override void StateOut() {
		SetPhase( Phase.FadeOut );
	}

	public override void Destroy() {
		// Destroys m_Root, which also removes the story object and any sub-step root still
		// parented under it.
		Object.Destroy( m_Root );
		m_Root = null;
	}

    #region 名前入力
    /// <summary>
    /// 処理全体の親クラス
    /// </summary>
    public abstract class PhaseBase{
        /// <summary>
        /// Set by each subclass's Init. Because the class is nested, it can reach the parent's
        /// private RegistData, m_NextPhase and StartingAttrID.
        /// </summary>
        public MenuStateRegister m_Parent;	// MenuStateRegisterのインスタンスのパラメータを使用
        /// <summary>
        /// Polled by the parent's Update, which destroys the step once this is true.
        /// </summary>
        public bool m_IsFinish;				// 処理が終わったかどうかのフラグ

        /// <summary>
        /// Root of everything the step creates; each Destroy override removes it.
        /// </summary>
        public GameObject m_Root = null;

        // 実装を要求
        public abstract void Init( MenuStateRegister parent );

        // 実装を要求
        public abstract void Update();

        // 実装を要求
        public abstract void Destroy();

        // 終わったかどうか判定する
        public bool IsFinish(){
            return m_IsFinish;
        }

        public GameObject GetObj(){
            return m_Root;
        }
    }
	// 名前入力専用
    public class Phase_InputName : PhaseBase {

		MenuSprite m_Window;

		MenuDialogBtn	m_OkBtn;

		MenuInputTextBox m_InputTextBox;

		/// <summary>
		/// CONFIRM and CONNECT_ERROR have no Update case. They hold while a dialog is open, and the
		/// dialog's callback chooses the next sub-phase.
		/// </summary>
		private enum SubPhase {
			NONE,

			INIT,
			INPUT,
			CONFIRM,
			CONNECT_NAME,
			CONNECT_CODE,
			CONNECT_ERROR,
			COMPLETE,
		};
		
        // 今のシーケンス番号
        private SubPhase m_PhaseSub;
        /// <summary>
        /// Holds the sub-phase seen on the previous Update, so isFirst is true only on the first
        /// frame of a new sub-phase.
        /// </summary>
        private SubPhase m_PhaseSubOld;

		// 背景
		private ColorPlate	m_Bg = null;

        // 実装
        public override void Init( MenuStateRegister parent ){
            m_Parent = parent;
			// Parented under the state's m_Root, so the parent's Destroy also removes this step if
			// it is still alive.
			m_Root = new GameObject("Phase_InputName");
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0,0,0);

			// 背景
			m_Bg = ColorPlate.Create(m_Root, "ColorPlate");
			// A 60%-opaque black plate, placed at z -150 in front of the story.
			m_Bg.SetColor( new Color( 0,0,0,0.6f ) );
			m_Bg.SetPosition( new Vector3( 0, 0, -150.0f) );
			m_Bg.SetSize( 649.0f, 1146.0f );
			m_Bg.SetVisible( true );

			//ダイアログウィンドウ
			m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Window.transform.parent = m_Root.transform;
			m_Window.transform.localPosition = new Vector3( 0, 0, -200 );
			m_Window.ChangeAnime( "ssa/Dialog/assets/dialog_win_M_ssa", 1 );

			// 入力テキストボックス
			m_InputTextBox = new MenuInputTextBox();
			m_InputTextBox.Init( m_Window.gameObject, "textbox_name", 10, false, 11 );

			m_InputTextBox.SetVisible( true );
			m_InputTextBox.SetInputText( m_Parent.m_RegistData.Name, 11 );
			m_InputTextBox.SetPos( new Vector3( 0, 45, -10 ) );
			m_InputTextBox.SetInputText( string.Empty, 11 );
			m_InputTextBox.SetPlaceHolderText("名前を入力してください");

			//テキスト

			string mes = StringTable.Instance.GetText("regist_nameinput")+"\n"+StringTable.Instance.GetText("regist_nameinput2");
			MenuText textObj = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			textObj.transform.parent = m_Window.transform;
			textObj.transform.localPosition = new Vector3( 0, 135, -10 );
			textObj.SetText( mes );
			textObj.SetColor( Color.white);
			textObj.SetCharacterSize(11);
			textObj.SetLineSpacing( 0.9f );
			textObj.SetAnchor( TextAnchor.UpperCenter );
			textObj.SetAlignment( TextAlignment.Center );

			mes = StringTable.Instance.GetText("regist_nameinput3")+"\n"+StringTable.Instance.GetText("regist_nameinput4");
			MenuText textObj2 = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			textObj2.transform.parent = m_Window.transform;
			textObj2.transform.localPosition = new Vector3( 0, 10, -10 );
			textObj2.SetText( mes );
			textObj2.SetColor( Color.white);
			textObj2.SetCharacterSize(10);
			textObj2.SetLineSpacing( 0.9f );
			textObj2.SetAnchor( TextAnchor.UpperCenter );
			textObj2.SetAlignment( TextAlignment.Center );

				//ボタン
			m_OkBtn = new MenuDialogBtn( "OK_Btn", m_Window.gameObject, false, false );
			m_OkBtn.SetPosition( new Vector3( 0, -135, -50 ) );
			// The OK button's decide callback is BtnTouchEnded, which acts only during INPUT.
			m_OkBtn.SetDecideCallbackFunc( BtnTouchEnded );
			m_OkBtn.CreateCollision("name_entry_kettei", string.Empty);
			m_OkBtn.SetText( "決定" );

			// Applied after all children exist, so every object built above moves onto the "Top"
			// layer.
			UtilityFunc.SetLayerRecursively( m_Root, LayerMask.NameToLayer( "Top" ));

			//フラグ
			m_PhaseSub					= SubPhase.INIT;
			// Setting the old value to NONE makes the first Update treat INIT as a new sub-phase.
			m_PhaseSubOld				= SubPhase.NONE;
        }

		// 更新
		public override void Update() {

			bool isFirst = false;
			if ( m_PhaseSub != m_PhaseSubOld ) {
				isFirst = true;
			}
			m_PhaseSubOld = m_PhaseSub;
			switch ( m_PhaseSub ) {

			case SubPhase.INIT:

				// INIT only hands over to INPUT, so INPUT's entry work happens on the next frame.
				m_PhaseSub = SubPhase.INPUT;
				break;

			case SubPhase.INPUT:
				if( isFirst ){
					// Input is enabled again each time INPUT is entered, including returns from
					// dialogs after the button handler disabled it.
					m_InputTextBox.SetInputEnable(true);
				}

				m_InputTextBox.Update();
				// The button is toggled only when its state disagrees with the text, so it stays
				// active exactly while the trimmed text is non-empty. For example, "  " keeps it
				// inactive.
				if( m_InputTextBox.GetInputText().Trim().Length > 0 != m_OkBtn.IsActive() ){
					m_OkBtn.SetActive( !m_OkBtn.IsActive() );
				}
				break;

			case SubPhase.CONNECT_NAME:
				if( isFirst ){
					m_Parent.m_ParentScene.SetActiveConnecting(true);
					// The name check is sent once, on entering CONNECT_NAME. Success moves to
					// CONNECT_CODE; failure parks in CONNECT_ERROR until the error dialog returns
					// to INPUT.
					new ConnectNameCheck( m_Parent.m_ParentScene , m_InputTextBox.GetInputText() , delegate( ConnectBase connect , ResponseData response ){
						m_Parent.m_ParentScene.SetActiveConnecting(false);
						if( response.result == true ) {
							Debug.Log("ConnectNameCheck OK!");
							m_PhaseSub = SubPhase.CONNECT_CODE;
						}
						else {
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_Parent.m_ParentScene.DispMessageDialog(
								response.error,
								MenuMessageDialog.Type.Ok,
								delegate( bool isYes ){
									m_PhaseSub = SubPhase.INPUT;
									return;
								}
							);
						}
						return;
					});
				}
				break;

			case SubPhase.CONNECT_CODE:
				if( isFirst ){
					// No invite-code request is made; this sub-phase goes straight to COMPLETE.
					Debug.Log("inviteCodeCheck Skip!");
					m_PhaseSub = SubPhase.COMPLETE;
				}
				break;

			case SubPhase.COMPLETE:
				// Stores the text exactly as GetInputText returns it, without trimming.
				m_Parent.m_RegistData.Name	= m_InputTextBox.GetInputText();
                m_Parent.m_RegistData.Code = string.Empty;
                UserStatusManager.Get().name = m_Parent.m_RegistData.Name;

				string log = LogFormat.ResultsPointId("18", string.Empty);
				LogManager.AddLogAndSaveAndSend( log, m_Parent.m_ParentScene );

				// The parent moves to TalkPart_2 once it sees m_IsFinish.
				m_Parent.m_NextPhase = Phase.TalkPart_2;
				m_IsFinish = true;
				// Moving to NONE, which has no case, keeps the commit, log and send from repeating
				// if Update is called again.
				m_PhaseSub = SubPhase.NONE;

				break;
			}
		}
		// 実装
        public override void Destroy() {
			Object.Destroy( m_Root );
			m_Root = null;
        }

		// ボタンの追加
		private void BtnTouchEnded( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
			// Only a touch that ends on the button counts.
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}

			switch( sprite.GetCollisionName() ){
			case "name_entry_kettei":
				// Taps are ignored outside INPUT, so a second tap while a dialog is open does
				// nothing.
				if(m_PhaseSub != SubPhase.INPUT){
					break;
				}
				m_InputTextBox.SetInputEnable(false);
				m_PhaseSub = SubPhase.CONFIRM;
				string name = m_InputTextBox.GetInputText();
				// This check does not trim, unlike the button toggle in Update. An empty name
				// shows an error dialog that returns to INPUT.
				if(name == null || name == ""){
					m_Parent.m_ParentScene.DispMessageDialog(
							 StringTable.Instance.GetText("regist_nameinput_error_empty"),
								MenuMessageDialog.Type.Ok,
								delegate( bool isYes ){
									m_PhaseSub = SubPhase.INPUT;
									return;
								}
							);
					return;
				}

				m_OkBtn.SetActive(false);
				string confirm = StringTable.Instance.GetText("regist_nameinput_confirm");
				// The localized confirmation template is formatted with the entered name. Yes goes
				// to CONNECT_NAME; No shows OK again and returns to INPUT.
				confirm = string.Format( confirm, name );
				m_Parent.m_ParentScene.DispMessageDialog(
						 confirm,
							MenuMessageDialog.Type.YesNo,
							delegate( bool isYes ){
								if( isYes == true ){
									m_PhaseSub = SubPhase.CONNECT_NAME;
								}
								else {
									m_OkBtn.SetActive(true);
									m_PhaseSub = SubPhase.INPUT;
								}
								return;
							}
						);

				break;
			}
		}
    }
	#endregion

	// 属性選択専用
	#region パイロット選択
	public class Phase_PilotSelect : PhaseBase {

		/// <summary>
		/// LOAD_ERROR, HELP_MESSAGE and CONFIRM have no work in Update. Callbacks move them on: the
		/// retry dialog, the help OK button, and the confirm dialog.
		/// </summary>
		private enum SubPhase {
			LOAD,
			LOAD_ERROR,
			INIT,
			HELP_MESSAGE,
			SELECT,
			MOVING,
			CONFIRM,
			END,
			NONE
		};

		// 今のシーケンス番号
		private SubPhase m_PhaseSub;
		private SubPhase m_PhaseSubOld;

		private GameObject m_Main = null;

		private MenuText m_Text;

		private MenuSprite m_Window;
		private MenuDialogBtn m_OkBtn;
		
		private MenuSprite m_RightBtn;
		private MenuSprite m_LeftBtn;

		// タイプ選択タッチフラグ
		private bool m_TypeImgTouchFlg = false;

		/// <summary>
		/// Three slots, one per attribute, indexed the same way as StartingAttrID.
		/// </summary>
		private MenuPlane[] m_TypeImg = new MenuPlane[3];
		private MenuSprite[] m_TypeBtn = new MenuSprite[3];
		
		private GameObject	m_AttrSelectObj = null;

		/// <summary>
		/// Each type button's collision name is this prefix plus its index, for example
		/// "TypeSelect_Btn2". BtnTouchBegan relies on that to read the index back.
		/// </summary>
		private const string COL_NAME = "TypeSelect_Btn";
		private const string COL_ENTER  = "col_typeselect_enter";
		private const string COL_SELECT = "col_typeselect_select";
		private const string COL_RIGHTBTN = "col_typesel_right_btn";
		private const string COL_LEFTBTN = "col_typesel_left_btn";
		private const string COL_TYPEIMG = "col_typesel_typeimg";

		// 背景
		private ColorPlate		m_Bg = null;

		// その他
		private float m_StartTime;
		private StatusViewPilot m_PilotData = null;
		/// <summary>
		/// Index of the type button currently pressed, or -1 when the press is ignored or none has
		/// happened.
		/// </summary>
		private int m_TouchId;
		private Vector2 m_TouchStartPos;
		private Vector2 m_TouchLastPos;

		/// <summary>
		/// Counts resource callbacks, including failed ones; loading ends when it reaches IMG_MAX.
		/// </summary>
		private int m_IsLoaded = 0;
		private bool m_IsResourceError = false;

		/// <summary>
		/// How long the MOVING sub-phase blocks input after an arrow press. It is longer than the
		/// 0.15-second tweens it covers.
		/// </summary>
		private const float MOVE_SEC = 0.2f;
		private const int TYPE_NUM = 3;

		private const int TOUCH_OLD_NUM = 3;
		/// <summary>
		/// Last three touch positions, newest at index 0; index 2 gives the movement over recent
		/// frames, used for fling speed.
		/// </summary>
		private Vector2[] m_TouchOldPos = new Vector2[ TOUCH_OLD_NUM ];

		/// <summary>
		/// Used as the z offset of m_Main and button depths, and also as the y position of images
		/// and arrows.
		/// </summary>
		private const float PILOT_TEX_POSY = -50.0f;

		/// <summary>
		/// Normal arrow scale; a press enlarges the arrow to 1.5 until release.
		/// </summary>
		private const float CURSOR_SCALE = 1.3f;

		/// <summary>
		/// Signed horizontal speed of the swipe animation, in units per frame; zero means the
		/// images are at rest and a new swipe can begin.
		/// </summary>
		private float m_MoveTrans = 0.0f;
		/// <summary>
		/// True when the images are sliding back to centre instead of on to a neighbour.
		/// </summary>
		private bool m_MoveTransReturn = false;

		/// <summary>
		/// Two textures per attribute, a colour image and its mask, for three attributes.
		/// </summary>
		private const int		IMG_MAX = 6;
		/// <summary>
		/// Keyed by the loaded asset's name, which CreateSelectState then looks up by file name.
		/// </summary>
		private Dictionary<string, Texture> m_TexList = new Dictionary<string, Texture>();

		public override void Init( MenuStateRegister parent ){
			m_PilotData = null;
			m_StartTime = -1.0f;
			m_TouchId = -1;

			m_Parent = parent;
			
			// Placed at z -100 under the parent's root; m_Main is placed at a further z offset
			// below it.
			m_Root = new GameObject("Phase_TypeSelect");
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0,0,-100);

			// メインオブジェクトを作成
			m_Main = new GameObject( "_Main" );
			m_Main.transform.parent = m_Root.transform;
			m_Main.transform.localPosition = new Vector3( 0, 0, PILOT_TEX_POSY );

			// 背景
			m_Bg = ColorPlate.Create(m_Root, "ColorPlate");
			m_Bg.SetColor( new Color( 0,0,0,0.8f ) );
			m_Bg.SetPosition( new Vector3( 0, 0, -10.0f ) );
			m_Bg.SetSize( 649.0f, 1146.0f );
			m_Bg.SetVisible( true );

			//-------------------------------------------------------------
            UtilityFunc.SetLayerRecursively(m_Root, LayerMask.NameToLayer("Top"));

			//フラグ
			m_PhaseSubOld = SubPhase.NONE;
			// The first Update sees LOAD as new and starts loading.
			m_PhaseSub = SubPhase.LOAD;
		}

		// 更新
		public override void Update() {
		
			bool isFirst = false;
			if ( m_PhaseSub != m_PhaseSubOld ) {
				isFirst = true;
			}
			m_PhaseSubOld = m_PhaseSub;
			switch ( m_PhaseSub ) {

			case SubPhase.LOAD:
				// ロード
				if( isFirst ){
					// LoadStart runs on the first frame of LOAD, including re-entry from the retry
					// dialog, because LOAD_ERROR sat between the two LOAD frames.
					LoadStart();
				}
				else {
					// Once every texture has loaded, the whole selection screen is built, and the
					// sub-phase moves on.
					if( LoadCheck() == true ) {
						CreateSelectState();

						m_PhaseSub = SubPhase.INIT;
					}
				}
				break;

			case SubPhase.INIT:

				// Shows the help text that CreateSelectState built hidden; HELP_MESSAGE then waits
				// for its OK button.
				m_Text.SetRenderEnable(true, false);

				m_PhaseSub = SubPhase.HELP_MESSAGE;
				break;

			case SubPhase.HELP_MESSAGE:
				break;

			case SubPhase.SELECT:

				// Swipe input is ignored while a menu fade is running.
				if ( m_Parent.m_ParentScene.IsMenuFade() ) {
					break;
				}

				UpdateTypeImage();

				break;

			case SubPhase.MOVING:
				// After MOVE_SEC of real time from the last SetMoveTypeIdx call, input is accepted
				// again.
				if( Time.realtimeSinceStartup - m_StartTime > MOVE_SEC ){
					m_PhaseSub = SubPhase.SELECT;
				}
				break;

			case SubPhase.END:
				m_Text.SetRenderEnable(false, false);

                // The chosen attribute id becomes the user's default attribute before the parent
                // resumes at TalkPart_3.
                UserStatusManager.Get().default_attr_id = m_Parent.StartingAttrID[ m_Parent.m_RegistData.SelectIdx ];

				m_Parent.m_NextPhase = Phase.TalkPart_3;
				m_IsFinish = true;
				break;
			}
		}
		// 実装
        public override void Destroy() {
			Object.Destroy( m_Root );
			m_Root = null;
        }

		// ボタンの追加
		private void BtnTouchBegan( MenuSpriteBase sprite ) {
			if ( m_PhaseSub != SubPhase.SELECT ) {
				return;
			}

			// Strips the prefix from the collision name: "TypeSelect_Btn1" gives 1.
			m_TouchId = int.Parse( sprite.GetCollisionName().Replace( COL_NAME, string.Empty ) );
			// Pressing the button that is already selected does nothing.
			if ( m_TouchId == m_Parent.m_RegistData.SelectIdx ) {
				m_TouchId = -1;
				return;
			}
			MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
			// Plays the pressed frames, 10 to 13.
			menuSprite.Play( 10, 13 );
		}
		/// <summary>
		/// Shared by the three type buttons and the big OK button (COL_SELECT); it acts only in
		/// SELECT.
		/// </summary>
		private void BtnTouchEnded( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
			if ( m_PhaseSub != SubPhase.SELECT ) {
				return;
			}
			string collName = sprite.GetCollisionName();
			if( collName != COL_SELECT ){
				if ( m_TouchId == -1 ) {
					return;
				}
				// For a type button with a valid press, the release frames play on any touch end,
				// even one that does not count as Ended.
				MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
				menuSprite.Play( 13, 0 );
			}

			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}

			// The big OK button opens a Yes/No confirmation naming the attribute. Yes moves to
			// END; No shows OK again and returns to SELECT.
			if( collName == COL_SELECT ){

				m_PhaseSub = SubPhase.CONFIRM;
				// m_OkBtn refers to the big OK button at this point, because CreateSelectState
				// assigned it last.
				m_OkBtn.SetActive(false);
				//決定した際の属性のテキストを変更を行う
				string confirm = StringTable.Instance.GetText("regist_select_attr_confirm");
				confirm = string.Format( confirm, StringTable.Instance.GetText( m_Parent.StartingAttrName[m_Parent.m_RegistData.SelectIdx]) );
				m_Parent.m_ParentScene.DispMessageDialog(
					confirm,
						MenuMessageDialog.Type.YesNo,
						delegate( bool isYes ){
							if( isYes == true ){
								m_PhaseSub = SubPhase.END;
							}
							else {
								m_OkBtn.SetActive(true);
								m_PhaseSub = SubPhase.SELECT;
							}
							return;
						}
					);
			}else{

				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

				// Finds which of the three type buttons was released and slides its image in.
				for( int idx = 0; idx < 3; ++idx ) {
					if( collName == COL_NAME + idx ) {
						SetMoveTypeIdx(idx);
					}
				}
			}
		}
		private void BtnTouchEnded_Help( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
			// Only the help window's OK button uses this handler. It hides the help window, shows
			// the selection screen and selects index 0.
			if ( m_PhaseSub != SubPhase.HELP_MESSAGE ) {
				return;
			}
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}

			m_PhaseSub = SubPhase.SELECT;
			m_Window.gameObject.SetActive( false );
			m_AttrSelectObj.SetActive( true );

			// SelectIdx is still -1 here on first entry. SetMoveTypeIdx treats -1→0 as a move to
			// the right, so image 0 slides in from x 640.
			SetMoveTypeIdx(0);
		}

		private void TouchBeganProc_Cursor( MenuSpriteBase sprite ) {
			if( m_PhaseSub != SubPhase.SELECT ){
				return;
			}
			// The arrow is enlarged while held; release restores CURSOR_SCALE.
			sprite.transform.localScale = new Vector3(1.5f,1.5f,1.0f);
		}
		private void TouchEndedProc_Cursor( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
			if( m_PhaseSub != SubPhase.SELECT ){
				return;
			}
			sprite.transform.localScale = new Vector3(CURSOR_SCALE,CURSOR_SCALE,1.0f);

			string collName = sprite.GetCollisionName();
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}

			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			switch( collName ){
				case COL_RIGHTBTN:
				case COL_LEFTBTN:
					// MOVING blocks all of this step's touch handlers until MOVE_SEC has passed.
					m_PhaseSub = SubPhase.MOVING;
					SetMoveTypeIdx( collName == COL_RIGHTBTN );
					break;
			}
		}


		// 選択画面画面の作成
		private void CreateSelectState() {

			//ダイアログウィンドウ
			m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Window.transform.parent = m_Main.transform;
			m_Window.transform.localPosition = new Vector3( 0, 0, -100 );
			m_Window.ChangeAnime( "ssa/Dialog/assets/dialog_win_M2_ssa", 1 );

			//テキスト
			m_Text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_Text.transform.parent = m_Window.transform;
			m_Text.transform.localPosition = new Vector3( 0, 50, -10 );
			m_Text.SetText( StringTable.Instance.GetText("regist_select_attr_help") );
			m_Text.SetColor( Color.white);
			m_Text.SetCharacterSize(11);
			m_Text.SetAnchor( TextAnchor.MiddleCenter );
			m_Text.SetAlignment( TextAlignment.Center );
			m_Text.SetRenderEnable( false, false );

			//ボタン
			m_OkBtn = new MenuDialogBtn( "OK_Btn", m_Window.gameObject, true, false );
			m_OkBtn.SetPosition( new Vector3( 0, -165, PILOT_TEX_POSY ) );
			m_OkBtn.SetDecideCallbackFunc( BtnTouchEnded_Help );
			m_OkBtn.CreateCollision(COL_ENTER, string.Empty);
			m_OkBtn.SetText( "OK" );

			// テキストの上にスプライトを出しているため子要素として作る
			m_AttrSelectObj = new GameObject("AttrSelect");
			m_AttrSelectObj.transform.parent = m_Main.transform;
			m_AttrSelectObj.transform.localPosition = new Vector3( 0, 50, 0 );

			// メッセージウィンドウ枠
			MenuSprite msgFrame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			msgFrame.name = "MessageFrame";
			msgFrame.transform.parent = m_AttrSelectObj.transform;
			msgFrame.transform.localPosition = new Vector3( 0, 420, 0 );
			msgFrame.ChangeAnime( "ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1 );
			MenuText msgTxt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			msgTxt.transform.parent = msgFrame.transform;
			msgTxt.transform.localPosition = new Vector3( 0, 0, -5 );
			msgTxt.SetAlignment( TextAlignment.Center );
			msgTxt.SetAnchor( TextAnchor.MiddleCenter );
			msgTxt.SetText( StringTable.Instance.GetText("regist_select_attr_mes") );
			
			// 詳細ヘルプ枠
			MenuSprite help = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			help.name = "MessageFrame2";
			help.transform.parent = m_AttrSelectObj.transform;
			help.transform.localPosition = new Vector3( 0, 320, 0 );
			help.ChangeAnime( "ssa/Menu/Tutorial/assets/menu_tut_bar_base_flame_ssa", 1 );
			MenuText helpTxt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			helpTxt.transform.parent = help.transform;
			helpTxt.transform.localPosition = new Vector3( 0, 0, -5 );
			helpTxt.SetAlignment( TextAlignment.Left );
			helpTxt.SetAnchor( TextAnchor.MiddleCenter );
			helpTxt.SetCharacterSize( 10 );
			helpTxt.SetLineSpacing( 0.8f );
			helpTxt.SetText( StringTable.Instance.GetText("regist_pilotselect_help") );

			// Reassigns m_OkBtn to the big OK button; the confirm and cancel paths in
			// BtnTouchEnded toggle this one.
			m_OkBtn = new MenuDialogBtn( "OK_Btn", m_AttrSelectObj.gameObject, true, false );
			m_OkBtn.SetPosition( new Vector3( 0, -520, PILOT_TEX_POSY ) );
			m_OkBtn.SetDecideCallbackFunc( BtnTouchEnded );
			m_OkBtn.CreateCollision(COL_SELECT, string.Empty);
			m_OkBtn.SetText( "OK_big" );

			//属性選択枠
			MenuSprite bottomFrame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			bottomFrame.name = "MessageFrame";
			bottomFrame.transform.parent = m_AttrSelectObj.transform;
			bottomFrame.transform.localPosition = new Vector3( 0, -420, 30 );
			bottomFrame.ChangeAnime( "ssa/Menu/Tutorial/assets/menu_tut_bar_base_ssa", 1 );

			string[] typeStr = new string[]{
				 "kinsetu",
				 "syahou",
				 "jugeki"
			};

			for( int i = 0; i < 3; ++i ) {

				// An attribute with no pilot data for id and "1" gets no image or button.
				M_pilot_rarity baseData = PilotTable.Get( m_Parent.StartingAttrID[i], "1" );
				if( baseData == null ){
					continue;
				}

				m_TypeImg[i] = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
				m_TypeImg[i].name = "image_" + typeStr[i];
				m_TypeImg[i].transform.parent = m_AttrSelectObj.transform;
				m_TypeImg[i].transform.localPosition = new Vector3( 0, 0, 0 );
				// Looks up the colour texture and mask that LoadStart stored under their asset
				// names.
				m_TypeImg[i].SetTexture( m_TexList[ "menu_tut_type" + i ], m_TexList[TextureImportDatabase.GetMaskFileName( "menu_tut_type" + i )] );
				m_TypeImg[i].SetSize( 640.0f, 640.0f );
				m_TypeImg[i].gameObject.SetActive( false );

				m_TypeBtn[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_TypeBtn[i].name = "btn_" + typeStr[i];
				m_TypeBtn[i].transform.parent = m_AttrSelectObj.transform;
				// The three buttons sit at x -180, 0 and 180 along the bottom bar.
				m_TypeBtn[i].transform.localPosition = new Vector3( ( i - 1 ) * 180, -420, -10 );
				m_TypeBtn[i].SetPlayAtStart( false );
				m_TypeBtn[i].ChangeAnime( "ssa/Menu/Tutorial/assets/menu_tut_button_" + typeStr[i] + "_ssa", 1 );
				m_TypeBtn[i].Stop( 0 );
				m_TypeBtn[i].CreateCollision(COL_NAME + i);
				m_TypeBtn[i].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( BtnTouchBegan );
				m_TypeBtn[i].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( BtnTouchEnded );
			}

			// 左右ボタン
			float btnPosX = 298.0f;
			m_RightBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_RightBtn.transform.parent = m_AttrSelectObj.transform;
			m_RightBtn.transform.localPosition = new Vector3( btnPosX, PILOT_TEX_POSY, -30 );
			m_RightBtn.transform.localScale = new Vector3(CURSOR_SCALE,CURSOR_SCALE,1.0f);
			m_RightBtn.ChangeAnime("ssa/Dialog/assets/arrow_R_1_ssa", 0);
			m_RightBtn.CreateCollision( COL_RIGHTBTN );
			m_RightBtn.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( TouchBeganProc_Cursor );
			m_RightBtn.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( TouchEndedProc_Cursor );

			m_LeftBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_LeftBtn.transform.parent = m_AttrSelectObj.transform;
			m_LeftBtn.transform.localPosition = new Vector3( -btnPosX, PILOT_TEX_POSY, -30 );
			m_LeftBtn.transform.localScale = new Vector3(CURSOR_SCALE,CURSOR_SCALE,1.0f);
			m_LeftBtn.ChangeAnime("ssa/Dialog/assets/arrow_L_1_ssa", 0);
			m_LeftBtn.CreateCollision( COL_LEFTBTN );
			m_LeftBtn.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( TouchBeganProc_Cursor );
			m_LeftBtn.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( TouchEndedProc_Cursor );

			TouchCollisionManager col = TouchCollisionManager.Instance;
			// Enlarges the arrows' touch areas to 80×100 and adds a 639×568 touch rectangle that
			// UpdateTypeImage watches for swipes.
			col.SetSize( COL_RIGHTBTN, new Vector2(80,100) );
			col.SetSize( COL_LEFTBTN, new Vector2(80,100) );
			TouchCollisionManager.Instance.CreateCollisionRect( m_AttrSelectObj, COL_TYPEIMG, new Vector2( 0.0f, 0.0f ),  new Vector2( 639.0f, 568.0f ));

			// Applied again because every object built here was made after Init's layer pass.
			UtilityFunc.SetLayerRecursively( m_Root, LayerMask.NameToLayer( "Top" ));

			m_AttrSelectObj.SetActive( false );
		}
		
		// 選ばれた属性
		private void SetMoveTypeIdx( bool moveRight ) {
			// Wraps the current index one step. For example, from 0 moving right gives 1, and from
			// 0 moving left gives (0-1+3)%3 = 2.
			int oldIdx = m_Parent.m_RegistData.SelectIdx;
			if( moveRight == true ) {
				SetMoveTypeIdx( (oldIdx+1)%3 );
			}
			else{
				SetMoveTypeIdx( (oldIdx-1+3)%3 );
			}			
		}
		

		private void SetMoveTypeIdx( int idx ) {
			int oldIdx = m_Parent.m_RegistData.SelectIdx;
			int newIdx = idx;
			// Direction counts as right only when the new index is the next one with wrap: 2→0 is
			// right, 0→2 is left, and choosing the same index counts as left.
			bool moveRight = ((oldIdx+1)%3) == newIdx;

			// The time that the MOVING sub-phase measures MOVE_SEC from.
			m_StartTime = Time.realtimeSinceStartup;
			if( oldIdx != -1 ) {
				m_TypeImg[ oldIdx ].gameObject.SetActive( true );
				if( moveRight ) {
					// Moving right slides the old image out to x -640 and brings the new one in
					// from +640; moving left mirrors this. Each tween takes 0.15 seconds.
					iTween.MoveTo( m_TypeImg[oldIdx].gameObject, iTween.Hash(
										"x", -640,
										"islocal", true, "easeType", "easeOutQuad", "time", 0.15f ));
				}
				else {
					iTween.MoveTo( m_TypeImg[oldIdx].gameObject, iTween.Hash(
										"x", 640,
										"islocal", true, "easeType", "easeOutQuad", "time", 0.15f ));
				}
				m_TypeBtn[ oldIdx ].Stop( 0 );
			}
			if( newIdx != -1 ) {
				m_TypeImg[ newIdx ].gameObject.SetActive( true );
				if( moveRight ) {
					m_TypeImg[ newIdx ].transform.localPosition = new Vector3( 640, PILOT_TEX_POSY, 0 );
				}
				else {
					m_TypeImg[ newIdx ].transform.localPosition = new Vector3( -640, PILOT_TEX_POSY, 0 );
				}
				iTween.MoveTo( m_TypeImg[newIdx].gameObject, iTween.Hash(
									"x", 0,
									"islocal", true, "easeType", "easeOutQuad", "time", 0.15f ));

				// Selected buttons play frames 14 to 19; unselected ones are held on frame 0.
				m_TypeBtn[ newIdx ].Play( 14, 19 );
			}
			m_Parent.m_RegistData.SelectIdx = idx;

			// A voice plays only when the selection actually changes, including the first change
			// from -1.
			if( oldIdx != newIdx ){
				PlayVoice();
			}
		}

		// タイプ画像
		private void UpdateTypeImage() {
			// Drives the swipe carousel. A touch that begins on the swipe area, while the images
			// are at rest, lays out all three images. Moving the finger drags them. On release, a
			// speed is chosen that either carries the images on to a neighbour or slides them back
			// to centre; later frames apply that speed until a stop edge is reached, then SetType
			// commits the result.
			TouchCollisionManager tCol = TouchCollisionManager.Instance;

			// 初期
			if( m_TypeImgTouchFlg == false ) {
				
				// A new drag can start only while m_MoveTrans is zero, so a swipe already in
				// motion cannot be grabbed.
				if( TouchCollisionManager.Instance.GetCollisionState( COL_TYPEIMG ) == TouchScreen.TouchState.Began ) {
					if( m_MoveTrans == 0.0f ){	// 移動中はタッチ不可
							
						SetupTouchTypeImg();

						m_TouchStartPos = TouchScreen.Instance.GetTouchPos(0);
						m_TouchLastPos = m_TouchStartPos;
						for( int i = 0 ; i < m_TouchOldPos.Length ; ++i ){
							m_TouchOldPos[ i ] = m_TouchStartPos;
						}

						m_TypeImgTouchFlg = true;

						m_MoveTrans = 0.0f;
					}
				}
			}
			// 移動
			else if( TouchCollisionManager.Instance.GetCollisionState( COL_TYPEIMG ) != TouchScreen.TouchState.Moved ) {
				// Any collision state other than Moved ends the drag. Its speed is the distance
				// covered over the last three recorded frames.
				float move = m_TouchLastPos.x - m_TouchOldPos[2].x;
				Vector3 nowPos = m_TypeImg[ m_Parent.m_RegistData.SelectIdx ].transform.localPosition;
				m_MoveTransReturn = false;
				// A slow release is treated by position. Less than 10 total displacement is a tap
				// and snaps to the current image. Past ±320 it continues at ±60 to the neighbour.
				// Otherwise it returns to centre with speed -0.2×x; for example, x 100 gives -20.
				if( Mathf.Abs( move ) < 60.0f ) {

					// 判定
					if( Mathf.Abs( m_TouchLastPos.x - m_TouchStartPos.x ) < 10.0f ) {
						SetType( m_Parent.m_RegistData.SelectIdx );
					}
					else if( nowPos.x >= 640.0f/2 ){
						m_MoveTrans = 60.0f;
					}
					else if( nowPos.x <= -640.0f/2 ){
						m_MoveTrans = -60.0f;
					}
					else {
						m_MoveTransReturn = true;
						m_MoveTrans = nowPos.x * -0.2f;
					}
				}
				else {
					// A fast release keeps 80% of its recent movement, so a 100-unit fling moves
					// at 80 per frame.
					m_MoveTrans = move * 0.8f;
				}
				// Unless the images are returning, the speed is given at least magnitude 60, so
				// -30 becomes -60.
				if( m_MoveTransReturn == false ){
					if( m_MoveTrans < 0.0f ) {
						if( m_MoveTrans > -60.0f ) {
							m_MoveTrans = -60.0f;
						}
					}
					if( m_MoveTrans > 0.0f ) {
						if( m_MoveTrans < 60.0f ) {
							m_MoveTrans = 60.0f;
						}
					}
				}
				m_TypeImgTouchFlg = false;
			}
			else {
				// While dragging, the position history shifts one slot before the last position is
				// recorded, and all three images move by the finger's horizontal change.
				for( int i = TOUCH_OLD_NUM-1 ; i > 0 ; --i ){
					m_TouchOldPos[ i ] = m_TouchOldPos[ i-1 ];
				}
				m_TouchOldPos[ 0 ] = m_TouchLastPos;

				Vector2 nowTouchPos = TouchScreen.Instance.GetTouchPos(0);

				float moveX = nowTouchPos.x - m_TouchLastPos.x;
				for( int i = 0 ; i < 3 ; ++i ){
					m_TypeImg[ i ].transform.Translate( moveX, 0, 0 );
				}
				m_TouchLastPos = nowTouchPos;
			}
			
			// Each frame the images move by the current speed. Speed decays by 10% only while its
			// magnitude is above 5, so it never reaches zero on its own and the images always
			// arrive at the stop edge.
			if( m_MoveTrans != 0.0f ) {
				bool isStop = false;
				for( int i = 0 ; i < 3 ; ++i ){
					m_TypeImg[ i ].transform.Translate( m_MoveTrans, 0, 0 );
				}

	
				Vector3 nowPos = m_TypeImg[ m_Parent.m_RegistData.SelectIdx ].transform.localPosition;

				// Neighbour moves stop at ±640; a return stops at 0.
				float wide = 640.0f;
				if( m_MoveTransReturn ) {
					wide = 0.0f;
				}

				if( Mathf.Abs( m_MoveTrans ) > 5.0f ) {
					m_MoveTrans *= 0.9f;
				}

				// 終了判定
				if( m_MoveTrans < 0.0f ) {
					if( nowPos.x <= -wide ) {
						isStop = true;
					}
				}
				else if( nowPos.x >= wide ) {
					isStop = true;
				}
	
				// A return keeps the same index. Moving left selects the next index and moving
				// right the previous one; SetType wraps both, so index 2 moving left selects 0.
				if( isStop ) {
					if( m_MoveTransReturn ) {
						SetType( m_Parent.m_RegistData.SelectIdx );
					}
					else {
						if( m_MoveTrans < 0.0f ) {
							SetType( m_Parent.m_RegistData.SelectIdx + 1 );
						}
						else {
							SetType( m_Parent.m_RegistData.SelectIdx - 1 );
						}
					}
					m_MoveTrans = 0.0f;
				}
			}
		}

		// タイプ画像初期化
		private void SetupTouchTypeImg() {

			// Puts the previous image at x -640, the current one at 0 and the next at +640. For
			// example, with SelectIdx 0 the order is 2, 0, 1. SelectIdx must already be 0–2.
			for( int i = 0 ; i < 3 ; ++i ){
				int index=(m_Parent.m_RegistData.SelectIdx + (i-1)+3)%3;
				m_TypeImg[index].gameObject.SetActive( true );
				m_TypeImg[index].transform.localPosition = new Vector3( (i-1)*640, PILOT_TEX_POSY, 0 );
			}
		}

		// タイプセット
		private void SetType( int idx ) {

			int oldIdx = m_Parent.m_RegistData.SelectIdx;
			// Wraps -1 to 2 and 3 to 0.
			m_Parent.m_RegistData.SelectIdx = (idx+3)%3;
			if( oldIdx != m_Parent.m_RegistData.SelectIdx){
				PlayVoice();
			}

			// Resets every image and button, then shows only the selected image at centre, with
			// its button held on frame 19, the last selected frame.
			for( int i = 0 ; i < 3 ; ++i ){
				m_TypeImg[i].gameObject.SetActive( false );
				m_TypeBtn[i].Stop( 0 );
			}
			m_TypeImg[ m_Parent.m_RegistData.SelectIdx ].gameObject.SetActive( true );
			m_TypeImg[ m_Parent.m_RegistData.SelectIdx ].transform.localPosition = new Vector3( 0, PILOT_TEX_POSY, 0 );
			m_TypeBtn[ m_Parent.m_RegistData.SelectIdx ].Stop( 19 );
		}

		// 属性ボイス
		private void PlayVoice(){

			// Each case's voice set number equals the attribute id at that index ("1", "3", "2"),
			// matching the sets downloaded in Load.
			switch( m_Parent.m_RegistData.SelectIdx ){
				case 0: SoundPlayer.PlayVoiceSole( 1, Sound.VOICE.SKL2 );
					break;
				case 1: SoundPlayer.PlayVoiceSole( 3, Sound.VOICE.START );
					break;
				case 2: SoundPlayer.PlayVoiceSole( 2, Sound.VOICE.START );
					break;
			}
		}

		private void LoadStart()
		{
			// Resets the counter, error flag and texture cache so a retry starts clean.
			m_IsLoaded = 0;
			m_IsResourceError = false;
			m_TexList.Clear();

			m_Parent.m_ParentScene.SetActiveLoading( true );

			for( int i=0 ; i < IMG_MAX ; ++i)
			{
				string fileName = "menu_tut_type";
				// i/2 picks the attribute and odd i requests the mask: i 0 and 1 give
				// "menu_tut_type0" and its mask, up to i 5 for type 2's mask.
				fileName += (i/2);
				if( i % 2 != 0)
				{
					fileName = TextureImportDatabase.GetMaskFileName(fileName);
				}

				AssetBundleManager.LoadResource(
					fileName ,
					delegate (Object res) {
						// The counter also rises on failure, so LoadCheck always ends once all six
						// callbacks have arrived.
						m_IsLoaded++;
						if (res == null)
						{
							m_IsResourceError = true;
						}
						else
						{
							// Stored under the asset's own name, so CreateSelectState finds a
							// texture only if that name equals the requested file name; a repeated
							// name overwrites the earlier texture.
							string imgName = res.name;
							if(m_TexList.ContainsKey(imgName) == true)
							{
								m_TexList[imgName] = res as Texture2D;
							}
							else
							{
								m_TexList.Add(imgName, res as Texture2D);
							}
						}
					},
					AssetBundleManager.TYPE.AD_HOC
				);
			}
		}
		
		private bool LoadCheck()
		{
			// Returns false until all IMG_MAX callbacks have arrived.
			if(m_IsLoaded < IMG_MAX)
			{
				return false;
			}

			m_Parent.m_ParentScene.SetActiveLoading(false);
			
			if(m_IsResourceError)
			{
				// If any texture failed, the step parks in LOAD_ERROR and returns false. The retry
				// dialog sets LOAD, which reloads all six textures.
				m_PhaseSub = SubPhase.LOAD_ERROR;
				m_Parent.m_ParentScene.DispMessageDialog(
					StringTable.Instance.GetText("dialog_text_resource_error"),
					MenuMessageDialog.Type.Retry,
					delegate( bool isYes ){
						m_PhaseSub = SubPhase.LOAD;
						return;
					},
					0
				);
				return false;
			}
			return true;
		}
	}

	#endregion

}
