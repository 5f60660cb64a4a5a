/*
 * Runs the parental-lock password screen as a phase machine that Update advances each frame. It
 * lets the user set a new password, change one, or clear it. On the first frame it picks the mode
 * from the saved option data and builds the window, texts, input boxes and an inquiry touch area.
 * The decide button moves the flow into local checks and server requests. Success or failure is
 * shown in a dialog over a dimmed background, then the state slides out back to the options menu.
 * m_PassType, m_DialogLabel and the input boxes are shared between phases and the async callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;

public class MenuStateParental : MenuStateBase {
	/// <summary>
	/// The order matches SPRITE: index 0 loads the window animation and index 1 the decide banner,
	/// as InitSprite indexes this list by the enum value.
	/// </summary>
	private readonly ReadOnlyCollection<string> RES_PATH = Array.AsReadOnly(new string[] {
		"ssa/Dialog/assets/dialog_win_M3_ssa",
		"ssa/Menu/Other/assets/banner_normal_ssa"
	});

	/// <summary>
	/// Passed as the length argument to each input box's Init; the placeholder comparisons in
	/// Update use the same count of 4 as a literal.
	/// </summary>
	private const int INPUT_LENGTH = 4;
	/// <summary>
	/// Key of the touch rectangle made in InitSprite, polled in the WAIT phase and removed in
	/// Destroy.
	/// </summary>
	private const string INQUIRY_TOUCH = "InquiryTouch";

	// Sprite
	private enum SPRITE {
		WINDOW,
		DECIDE,
		/// <summary>
		/// NUM is the array size for m_MenuSprite, so new sprites must be added before it and given
		/// a RES_PATH entry at the same index.
		/// </summary>
		NUM
	}

	// Text
	private enum TEXT {
		TITLE,
		MESSAGE,
		LINK,
		PASS,
		PASS_NOTE,
		CONFIRM,
		/// <summary>
		/// Shown only in change mode; InitSprite hides it when no password exists yet.
		/// </summary>
		NEW_PASS,
		DECIDE,
		NUM
	}

	// Input
	private enum INPUT {
		PASS,
		CONFIRM,
		/// <summary>
		/// In new mode this box is hidden and only PASS and CONFIRM are read.
		/// </summary>
		NEW_PASS,
		NUM
	}

	// State
	private enum PHASE {
		PASS_CHECK,
		IN,
		OUT,
		WAIT,
		INQUIRY_OPEN,
		INQUIRY,
		DECIDE,
		CONNECT_PASSCHECK,
		
		ERROR_DIALOG,
		CONNECT_PARENTAL_PASS,
		SUCCESS,
		CLOSE,
		/// <summary>
		/// No case handles END, so once reached Update does nothing further.
		/// </summary>
		END = 99
	}

	/// <summary>
	/// NEW when no parental password is stored and CHANGE when one is. CANCEL is set only in
	/// DECIDE, when both new-password fields are left empty in change mode.
	/// </summary>
	private enum TYPE {
		NEW,
		CHANGE,
		CANCEL
	}

	private GameObject	m_Root;
	private GameObject	m_Decide;

	private MenuSprite[]				m_MenuSprite;
	private MenuText[]				m_MenuText;
	private MenuInputTextBox[]          m_InputTextBox;
	
	private TYPE m_PassType;
	private ColorPlate m_Back;
	/// <summary>
	/// String-table key of the message the ERROR_DIALOG phase shows, set just before switching to
	/// that phase.
	/// </summary>
	private string				m_DialogLabel;
	
	/// <summary>
	/// Created each time the inquiry link is touched; INQUIRY polls it until it reports closed.
	/// </summary>
	private MenuWebViewWindow	m_WebView;

	public MenuStateParental( MenuSceneMain parent ) : base( parent ) { }

	~MenuStateParental() { }
	
	//! 初期化
	public override void Init() {
		m_Root = new GameObject("State_Parental");
		m_Root.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.PARENTAL);
		
		// Only the width and height are used as a full-screen size; x and y are zero and become
		// the plate position.
		var size = new Rect(0, 0, 639,  1136);
		m_Back = ColorPlate.Create(m_Root, "ColorPlate");
		m_Back.SetPosition(new Vector3(size.x, size.y, -799.0f));
		m_Back.SetSize(size.width, size.height);
		// Kept hidden until OpenBlack, which dims everything behind the message dialogs.
		m_Back.SetVisible(false);
		MenuSceneBase.SetLayer(m_Back.gameObject, LayerMask.NameToLayer("Top"), true);
		
		m_ParentScene.SetReturnObjRenderEnable(true);
	}

	//リターンボタン処理
	public override void ProcReturnBtn()
	{
		ReqChangeState(MenuSceneMain.MenuState.Option);
		StateOut();
	}

	//! 更新
	public override void Update() {
		switch((PHASE)GetPhase()) {
		case PHASE.PASS_CHECK:
			// Saved option data decides the mode: an existing parental setting means the user must
			// give the current password first.
			if(LogManager.GetOptionData().Parental) {
				m_PassType = TYPE.CHANGE;
			}
			else {
				m_PassType = TYPE.NEW;
			}
			// The whole UI is built here, not in Init, because the layout and labels depend on the
			// mode just chosen.
			InitSprite(m_PassType == TYPE.CHANGE);
			SetPhase((int)PHASE.IN);
			break;

		case PHASE.IN:
			// Waits for the slide-in started at the end of InitSprite before accepting input.
			if(GetPhaseSec() > StateChangeSec) {
				SetPhase((int)PHASE.WAIT);
			}
			break;
		case PHASE.WAIT:
			// Input boxes are updated only while waiting, so typing is ignored during requests and
			// dialogs.
			for(int i = 0; i < (int)INPUT.NUM; ++i) { m_InputTextBox[i].Update(); }
			if(TouchCollisionManager.Instance.GetCollisionState(INQUIRY_TOUCH) == TouchScreen.TouchState.Began) {
				// The return button and circle menu are turned off so they cannot act while the
				// web view covers the screen.
				m_ParentScene.SetReturnObjRenderEnable(false);
				CircleMenu.Instance.SetEnable(false);
				SetPhase((int)PHASE.INQUIRY_OPEN);
			}
			break;

		case PHASE.INQUIRY_OPEN:
			m_WebView = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU);
			m_WebView.gameObject.name = "Parental_Webview";
			m_WebView.SetUrl(ConnectDefine.GetURLSupport());
			m_WebView.Open();
			// Input is locked under the web view and unlocked again in INQUIRY when it closes.
			SetInputTextEnable(false);
			SetPhase((int)PHASE.INQUIRY);
			break;
		case PHASE.INQUIRY:
			if(m_WebView.IsClose()) {
				m_ParentScene.SetReturnObjRenderEnable(true);
				CircleMenu.Instance.SetEnable(true);
				SetInputTextEnable(true);
				SetPhase((int)PHASE.WAIT);
			}
			break;

		case PHASE.CONNECT_PASSCHECK:
			if(IsInitPhase()) {
				string inputText = m_InputTextBox[(int)INPUT.PASS].GetInputText();
				// A typed value equal to the first four characters of the placeholder counts as
				// empty. The placeholder string must have at least four characters, or Substring
				// throws.
				if(StringTable.Instance.GetText("menu_parental_now_pass_input").Substring(0,4) == inputText) {
					inputText = string.Empty;
				}
				
				if (inputText.Length <= 0) {
					m_DialogLabel = "menu_parental_now_pass_empty";
					SetPhase((int)PHASE.ERROR_DIALOG);
				}
				else {
					// Only the current password is checked with the server here. On success DECIDE
					// runs the local checks on the new fields; on failure the invalid-password
					// message is shown.
					new ConnectParentalPassCheck(m_ParentScene, inputText,
			         (ConnectBase connect, ResponseData response) => {
			            if(response.result) {
							SetPhase((int)PHASE.DECIDE);
						}
			            else {
							SoundPlayer.PlaySE(Sound.SE.SE004_SYS_WINDOW);
							m_DialogLabel = "menu_parental_now_pass_invalid";
							SetPhase((int)PHASE.ERROR_DIALOG);	
			            }
					});
				}
			}
			break;
			
		case PHASE.DECIDE:
			if(IsInitPhase()) {
				if(m_PassType == TYPE.CHANGE) {
					// In change mode the CONFIRM box holds the new password and NEW_PASS holds its
					// confirmation, which is why they are read crosswise into these variables.
					string input_pass = m_InputTextBox[(int)INPUT.PASS].GetInputText();
					string input_new_pass = m_InputTextBox[(int)INPUT.CONFIRM].GetInputText();
					string input_confirm = m_InputTextBox[(int)INPUT.NEW_PASS].GetInputText();
					
					if(StringTable.Instance.GetText("menu_parental_now_pass_input").Substring(0,4) == input_pass) {
						input_pass = string.Empty;
					}
					
					if(StringTable.Instance.GetText("menu_parental_new_pass_input").Substring(0,4) == input_new_pass) {
						input_new_pass = string.Empty;
					}
					
					if(StringTable.Instance.GetText("menu_parental_new_confirm_input").Substring(0,4) == input_confirm) {
						input_confirm = string.Empty;
					}
					
					// Checked in order. If both new fields are empty, the request becomes a cancel
					// that sends only the old password. Example: new 5678 with confirmation 5679
					// falls through to the mismatch message, while new 5678 with both equal
					// reaches CONNECT_PARENTAL_PASS.
					if(input_pass.Length >= 0 && input_new_pass.Length <= 0 && input_confirm.Length <= 0) {
						m_PassType = TYPE.CANCEL;
						SetPhase((int)PHASE.CONNECT_PARENTAL_PASS);

					}
					else if(input_pass.Length > 0 && input_confirm.Length > 0 && input_new_pass.Length <= 0) {
						m_DialogLabel = "menu_parental_new_pass_empty";
						SetPhase((int)PHASE.ERROR_DIALOG);
					}
					else if(input_confirm.Length <= 0) {
						m_DialogLabel = "menu_parental_new_confirm_empty";
						SetPhase((int)PHASE.ERROR_DIALOG);
					}
					else if(input_new_pass != input_confirm) {
						m_DialogLabel = "menu_parental_now_pass_diff";
						SetPhase((int)PHASE.ERROR_DIALOG);
					}
					else {
						SetPhase((int)PHASE.CONNECT_PARENTAL_PASS);
					}
				}
				else {
					string input_pass = m_InputTextBox[(int)INPUT.PASS].GetInputText();
					string input_confirm = m_InputTextBox[(int)INPUT.CONFIRM].GetInputText();
					
					// New mode has no current password, so only the two fields are compared.
					// Examples: an empty first field reports missing, 1234 and 1243 report the
					// mismatch.
					if(StringTable.Instance.GetText("menu_parental_pass_input").Substring(0,4) == input_pass) {
						input_pass = string.Empty;
					}
					
					if(StringTable.Instance.GetText("menu_parental_confirm_input").Substring(0,4) == input_confirm) {
						input_confirm = string.Empty;
					}
					
					if (input_pass.Length <= 0) {
						m_DialogLabel = "menu_modelchange_pass_empty";
						SetPhase((int)PHASE.ERROR_DIALOG);
					}
					else if(input_confirm.Length <= 0) {
						m_DialogLabel = "menu_issuance_repass_empty";
						SetPhase((int)PHASE.ERROR_DIALOG);
					}
					else if(input_pass != input_confirm) {
						m_DialogLabel = "menu_modelchange_passdiff";
						SetPhase((int)PHASE.ERROR_DIALOG);
					}
					else {
						SetPhase((int)PHASE.CONNECT_PARENTAL_PASS);
					}
				}
			}
			break;
			
		case PHASE.ERROR_DIALOG:
			if(IsInitPhase()) {
				OpenBlack();
				// Whatever the button returns, closing the dialog undims, unlocks input and
				// returns to WAIT so the user can retry.
				m_ParentScene.DispMessageDialog(StringTable.Instance.GetText(m_DialogLabel), MenuMessageDialog.Type.Ok,
					(bool isYes) => {
						CloseBlack();
						SetInputTextEnable(true);
						SetPhase((int)PHASE.WAIT);
				}, 0);
			}
			break;
			
		case PHASE.CONNECT_PARENTAL_PASS:
			if(IsInitPhase()) {
				// The connecting indicator stays on until SUCCESS clears it, or until the failure
				// branch below clears it.
				m_ParentScene.SetActiveConnecting(true);
				
				string oldPassword = string.Empty;
				string newPassword = string.Empty;
				switch(m_PassType) {
				case TYPE.NEW:
					newPassword = m_InputTextBox[(int)INPUT.PASS].GetInputText();
					break;
				case TYPE.CHANGE: 
					// After DECIDE has found both new fields equal, reading NEW_PASS gives the
					// same value as the CONFIRM box.
					oldPassword = m_InputTextBox[(int)INPUT.PASS].GetInputText();
					newPassword = m_InputTextBox[(int)INPUT.NEW_PASS].GetInputText();
					break;
				case TYPE.CANCEL:
					oldPassword = m_InputTextBox[(int)INPUT.PASS].GetInputText();
					break;
				}
				// The server gets the old and new passwords, with empty strings for the parts the
				// mode does not use. NEW sends only a new one and CANCEL only the old one.
				new ConnectParental(m_ParentScene, oldPassword, newPassword,
		         (ConnectBase connect, ResponseData response) => {
		            if(response.result) {
		               SetPhase((int)PHASE.SUCCESS);
		            }
		            else {
						OpenBlack();
						m_ParentScene.SetActiveConnecting(false);
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						// A server error shows the response text and then leaves the screen
						// through CLOSE instead of returning to WAIT.
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,
			            	(bool isYes) => {
								CloseBlack();
								SetPhase((int)PHASE.CLOSE);
			           	}, 0);	
		            }
				});
			}
			break;
			
		case PHASE.SUCCESS:
			if(IsInitPhase()) {
				m_ParentScene.SetActiveConnecting(false);
				OpenBlack();
				string message = string.Empty;
				// The message depends on the mode sent, so a cancel reports removal rather than a
				// change.
				switch(m_PassType) {
				case TYPE.NEW:
					message = StringTable.Instance.GetText("menu_parental_pass_complete");
					break;
				case TYPE.CHANGE:
					message = StringTable.Instance.GetText("menu_parental_pass_change");
					break;
				case TYPE.CANCEL:
					message = StringTable.Instance.GetText("menu_parental_now_pass_cancel");
					break;
				}
				
				m_ParentScene.DispMessageDialog(message, MenuMessageDialog.Type.Ok,
	            	(bool isYes) => {
						CloseBlack();
						SetPhase((int)PHASE.CLOSE);
	                }, 0);
			}
			break;
		case PHASE.CLOSE:
			// Waits StateChangeSec after the dialog before sliding out to the options menu.
			if( GetPhaseSec() > StateChangeSec ){
				ReqChangeState(MenuSceneMain.MenuState.Option);
				StateOut();
			}
			break;

		case PHASE.OUT:
			if( GetPhaseSec() > StateChangeSec ){
				// Marks the state finished only after the slide-out has had StateChangeSec to run.
				SetFinishState( true );
				SetPhase( (int)PHASE.END );
			}
			break;
			

		default:
			break;
		}
	}
	
	//! スプライト初期化
    private void InitSprite(bool is_already_pass) {
		// スプライト初期化
		m_MenuSprite = new MenuSprite[(int)SPRITE.NUM];
		// Sprites are made in SPRITE order so each loads the RES_PATH entry at its own index.
		for(int i = 0; i < (int)SPRITE.NUM; ++i) {
			m_MenuSprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_MenuSprite[i].ChangeAnime(RES_PATH[i], 1);
		}
		m_MenuSprite[(int)SPRITE.WINDOW].gameObject.transform.parent = m_Root.transform;
		m_MenuSprite[(int)SPRITE.WINDOW].gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f);
		// The decide button is a child of the window, so it moves with the window during slide-in
		// and slide-out.
		m_MenuSprite[(int)SPRITE.DECIDE].gameObject.transform.parent = m_MenuSprite[(int)SPRITE.WINDOW].gameObject.transform;
		m_MenuSprite[(int)SPRITE.DECIDE].gameObject.transform.localPosition = new Vector3( 0.0f, -245.0f, -1.0f);
		m_MenuSprite[(int)SPRITE.DECIDE].gameObject.transform.localScale = new Vector3( 0.9f, 0.9f, 1.0f);
		m_MenuSprite[(int)SPRITE.DECIDE].CreateCollision("decide");
		m_MenuSprite[(int)SPRITE.DECIDE].m_TouchBeganProc = ItemTouchBeganProc;
		m_MenuSprite[(int)SPRITE.DECIDE].m_TouchEndedProc = DecideTouchEndedProc;
		// Frames 0 to 9 are the idle play. The touch handlers play 10 to 13 on press and 13 to 19
		// on release.
		m_MenuSprite[(int)SPRITE.DECIDE].Play(0, 9, false);
		
		// テキスト初期化
		m_MenuText = new MenuText[(int)TEXT.NUM];
		for(int i = 0; i < (int)TEXT.NUM; ++i) {
			m_MenuText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			if(i == (int)TEXT.DECIDE) {
				// The decide label is attached to a transform made from part 1 of the decide
				// animation, so it follows that part.
				m_MenuText[i].gameObject.transform.parent = m_MenuSprite[(int)SPRITE.DECIDE].GetSsSprite().GetPart(1).CreateTransform();
			} else {
				m_MenuText[i].gameObject.transform.parent = m_MenuSprite[(int)SPRITE.WINDOW].gameObject.transform;
				
			}
			m_MenuText[i].SetAnchor (TextAnchor.UpperCenter);
			m_MenuText[i].SetAlignment (TextAlignment.Center);
		}
		m_MenuText[(int)TEXT.TITLE].gameObject.transform.localPosition = new Vector3(0.0f, 305.0f, -1.0f);
		m_MenuText[(int)TEXT.TITLE].SetCharacterSize(14.0f);
		
		m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0.0f, 250.0f, -1.0f);
		m_MenuText[(int)TEXT.MESSAGE].SetAlignment(TextAlignment.Left);
		m_MenuText[(int)TEXT.MESSAGE].SetCharacterSize(9.0f);
		
		m_MenuText[(int)TEXT.LINK].gameObject.transform.localPosition = new Vector3(32.0f, 161.0f, -1.0f);
		m_MenuText[(int)TEXT.LINK].SetColor(new Color(1f,0f,0f,1f));
		m_MenuText[(int)TEXT.LINK].SetCharacterSize(9.0f);
		
		m_MenuText[(int)TEXT.PASS].gameObject.transform.localPosition = new Vector3(0.0f, 100.0f, -1.0f);
		m_MenuText[(int)TEXT.PASS_NOTE].gameObject.transform.localPosition = new Vector3(0.0f, 89.0f, -1.0f);
		m_MenuText[(int)TEXT.PASS_NOTE].SetColor(new Color(0.8f,0.8f,0.8f,1.0f));
		m_MenuText[(int)TEXT.PASS_NOTE].SetCharacterSize(9.0f);
		m_MenuText[(int)TEXT.PASS_NOTE].SetLineSpacing(0.75f);
		
		m_MenuText[(int)TEXT.CONFIRM].gameObject.transform.localPosition = new Vector3(0.0f, 10.0f, -1.0f);
		
		m_MenuText[(int)TEXT.DECIDE].gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
		m_MenuText[(int)TEXT.DECIDE].ChangeFont("font/Custom/font_typeD");
		m_MenuText[(int)TEXT.DECIDE].SetCharacterSize(9.0f);
		
		m_MenuText[(int)TEXT.TITLE].SetText(StringTable.Instance.GetText("menu_parental_title"));
		
		m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_parental_message"));
		m_MenuText[(int)TEXT.LINK].SetText(StringTable.Instance.GetText("menu_parental_message_link"));
		
		// With a password set, the labels move to fit three fields and a third label is shown. In
		// new mode the note and third label are hidden.
		if(is_already_pass) {
			m_MenuText[(int)TEXT.PASS].gameObject.transform.localPosition = new Vector3(0.0f, 123.0f, -1.0f);
			m_MenuText[(int)TEXT.CONFIRM].gameObject.transform.localPosition = new Vector3(0.0f, -10.0f, -1.0f);
			m_MenuText[(int)TEXT.NEW_PASS].gameObject.transform.localPosition = new Vector3(0.0f, -105.0f, -1.0f);
			
			m_MenuText[(int)TEXT.PASS].SetText(StringTable.Instance.GetText("menu_parental_now_pass"));
			m_MenuText[(int)TEXT.PASS_NOTE].SetText(StringTable.Instance.GetText("menu_parental_now_pass_note"));
			m_MenuText[(int)TEXT.CONFIRM].SetText(StringTable.Instance.GetText("menu_parental_new_pass"));
			m_MenuText[(int)TEXT.NEW_PASS].SetText(StringTable.Instance.GetText("menu_parental_new_confirm"));
			
			m_MenuText[(int)TEXT.DECIDE].SetText(StringTable.Instance.GetText("menu_parental_change"));
		}
		else {
			m_MenuText[(int)TEXT.PASS].SetText(StringTable.Instance.GetText("menu_parental_pass"));
			m_MenuText[(int)TEXT.PASS_NOTE].SetRenderEnable(false, false);
			m_MenuText[(int)TEXT.CONFIRM].SetText(StringTable.Instance.GetText("menu_parental_confirm"));
			m_MenuText[(int)TEXT.NEW_PASS].SetRenderEnable(false, false);
			
			m_MenuText[(int)TEXT.DECIDE].SetText(StringTable.Instance.GetText("menu_parental_decide"));
		}
		m_InputTextBox = new MenuInputTextBox[(int)INPUT.NUM];
		for(int i = 0; i < (int)INPUT.NUM; ++i) {
			m_InputTextBox[i] = new MenuInputTextBox();
			// Each box is attached to the window sprite and named "textinput" plus its index.
			m_InputTextBox[i].Init(m_MenuSprite[(int)SPRITE.WINDOW].gameObject, "textinput"+i.ToString(), INPUT_LENGTH, false);
			m_InputTextBox[i].SetVisible(true);
		}
		
		if(is_already_pass) {
			m_InputTextBox[(int)INPUT.PASS].SetPos(new Vector3(0.0f, 25.0f, -10.0f));
			m_InputTextBox[(int)INPUT.CONFIRM].SetPos(new Vector3(0.0f, -65.0f, -10.0f));
			m_InputTextBox[(int)INPUT.NEW_PASS].SetPos(new Vector3(0.0f, -160.0f, -10.0f));
			
			m_InputTextBox[(int)INPUT.PASS].SetInputText(string.Empty);
			m_InputTextBox[(int)INPUT.CONFIRM].SetInputText(string.Empty);
			m_InputTextBox[(int)INPUT.NEW_PASS].SetInputText(string.Empty);
			
			m_InputTextBox[(int)INPUT.PASS].SetPlaceHolderText(StringTable.Instance.GetText("menu_parental_now_pass_input"));
			m_InputTextBox[(int)INPUT.CONFIRM].SetPlaceHolderText(StringTable.Instance.GetText("menu_parental_new_pass_input"));
			m_InputTextBox[(int)INPUT.NEW_PASS].SetPlaceHolderText(StringTable.Instance.GetText("menu_parental_new_confirm_input"));
			
			// The result log IDs differ by mode: new mode gives PASS the ID that change mode gives
			// NEW_PASS.
			m_InputTextBox[(int)INPUT.PASS].SetResultLogID("153");
			m_InputTextBox[(int)INPUT.NEW_PASS].SetResultLogID("154");
			m_InputTextBox[(int)INPUT.CONFIRM].SetResultLogID("155");
		}
		else {
			m_InputTextBox[(int)INPUT.PASS].SetPos(new Vector3(0.0f, 45.0f, -10.0f));
			m_InputTextBox[(int)INPUT.CONFIRM].SetPos(new Vector3(0.0f, -45.0f, -10.0f));
			m_InputTextBox[(int)INPUT.NEW_PASS].SetPos(new Vector3(0.0f, -140.0f, -10.0f));
			
			m_InputTextBox[(int)INPUT.PASS].SetInputText(string.Empty);
			m_InputTextBox[(int)INPUT.CONFIRM].SetInputText(string.Empty);
			m_InputTextBox[(int)INPUT.PASS].SetPlaceHolderText(StringTable.Instance.GetText("menu_parental_pass_input"));
			m_InputTextBox[(int)INPUT.CONFIRM].SetPlaceHolderText(StringTable.Instance.GetText("menu_parental_confirm_input"));
			
			// New mode needs only a password and its confirmation, so the third box stays hidden.
			m_InputTextBox[(int)INPUT.NEW_PASS].SetVisible(false);
			
			m_InputTextBox[(int)INPUT.PASS].SetResultLogID("154");
			m_InputTextBox[(int)INPUT.CONFIRM].SetResultLogID("155");
		}
		
		var rect = new Rect(35.0f,147.0f, 100.0f, 40.0f);
		// The inquiry touch rectangle is registered on m_Root next to the LINK text and polled by
		// name in WAIT.
		TouchCollisionManager.Instance.CreateCollisionRect(m_Root, INQUIRY_TOUCH, new Vector2(rect.x, rect.y), new Vector2(rect.width, rect.height));
		
        // スライドイン
		ListItemIn( m_Root.gameObject, 0, DIR.RIGHT );
    }
	
	/// <summary>
	/// Shared exit for the return button and CLOSE: it hides the return object, slides the window
	/// out and enters OUT, which ends the state.
	/// </summary>
	public override void StateOut()
	{
		m_ParentScene.SetReturnObjRenderEnable(false);
		ListItemOut( m_Root.gameObject, 0, DIR.RIGHT );
		SetPhase( (int)PHASE.OUT );
	}

	/// <summary>
	/// Removes the inquiry touch rectangle before destroying m_Root. The manager and key are
	/// checked first, since InitSprite may never have created the rectangle.
	/// </summary>
	public override void Destroy()
	{
		TouchCollisionManager collision_manager = TouchCollisionManager.Instance;
		if (collision_manager && collision_manager.IsExistCollision(INQUIRY_TOUCH)) {
			collision_manager.Remove(INQUIRY_TOUCH);
		}
		UnityEngine.GameObject.Destroy(m_Root);
		m_Root = null;
	}
	
	/// <summary>
	/// The color is reset to transparent black each time, so every fade starts from alpha 0 up to
	/// 0.7 over 0.2 seconds.
	/// </summary>
	private void OpenBlack() {
		m_Back.SetVisible(true);
		m_Back.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
		iTween.FadeTo(m_Back.gameObject, iTween.Hash("alpha", 0.7f, "time", 0.2f));  
		m_ParentScene.SetReturnObjRenderEnable(false);
	}
	
	/// <summary>
	/// Fades the plate out but leaves it visible at alpha 0; OpenBlack sets it visible again next
	/// time.
	/// </summary>
	private void CloseBlack() {
		iTween.FadeTo(m_Back.gameObject, iTween.Hash("alpha", 0.0f, "time", 0.2f));  
		m_ParentScene.SetReturnObjRenderEnable(true);
	}
	
	private void SetInputTextEnable(bool enable) {
		// Covers all three boxes, including NEW_PASS even when it is hidden in new mode.
		for(int i = 0; i < (int)INPUT.NUM; ++i) { m_InputTextBox[i].SetInputEnable(enable); }
	}
	
	protected void ItemTouchBeganProc(MenuSpriteBase sprite) {
		// The press animation plays only while waiting, so taps during requests or dialogs are
		// ignored.
		if(GetPhase() == (int)PHASE.WAIT) {
			MenuSprite menu_sprite = (MenuSprite)sprite;
			menu_sprite.Play(10, 13, false);
		}
	}

	protected void DecideTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
		if(GetPhase() == (int)PHASE.WAIT) {
			MenuSprite menu_sprite = (MenuSprite)sprite;
			// The release animation plays for any end state, but only a real Ended touch moves the
			// flow forward.
			menu_sprite.Play(13, 19, false);

			if (state == TouchScreen.TouchState.Ended) {
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				
				// Change mode checks the current password with the server first; new mode goes
				// straight to the local field checks.
				if(m_PassType == TYPE.CHANGE) {
					SetPhase((int)PHASE.CONNECT_PASSCHECK);
				}
				else {
					SetPhase((int)PHASE.DECIDE);
				}
				
				// Input stays locked until an error dialog returns to WAIT, or until the state
				// leaves after success or a server error.
				SetInputTextEnable(false);
				
				LogManager.AddLog(LogFormat.ResultsPointId("156", string.Empty));
			}
		}
	}

}
