/*
 * Runs the screen where the player enters the ID of whoever invited them, while also showing their
 * own display ID with a tap-to-copy area. Init builds everything under one root via Load, then
 * reads the server's is_invited flag to lock the form if an ID was already accepted. Update moves
 * from In to Wait, where input is polled and the OK button follows whether text is present.
 * Pressing OK leads to Syoutai_push, which rejects the player's own ID or sends
 * ConnectInputInvitedID. Result dialogs return to Wait through their callbacks, and Out hands off
 * to the next state.
 */
using UnityEngine;

public class MenuStateInviteCodeInput : MenuStateBase
{
	/// <summary>
	/// Kept as ints by the base class and switched on in Update.
	/// </summary>
	public enum Phase
	{
		In = 0,
		Wait,
		Syoutai_push,	//紹介者IDの決定ボタンを押された
		Syoutai_wait,	//紹介者ID送信中
		Syoutai_dialog,	//紹介者ID送信完了ダイアログ
		Syoutai_code,
		ConnectError,	//通信失敗
		Out,
		CodeCopy,		//コードコピー
		End,
	}

	private const string COL_CODECOPY = "invite_code_copy";
	/// <summary>
	/// Passed to the input box as its length limit.
	/// </summary>
	private const int INPUT_MAX = 16;		//紹介者IDの最大文字数

	private GameObject m_Root;

	private MenuInputTextBox m_InputTextBox;
	private MenuSprite m_SsaWindow;
	private MenuDialogBtn m_BtnKettei;		//「紹介者IDをけってい」のボタン
	
	/// <summary>
	/// Set from is_invited in Init or by the success dialog; when true, Wait keeps input and OK
	/// disabled.
	/// </summary>
	private bool m_FlgInvited;
	
	private string m_MyCode;
	private MenuSceneMain.MenuState m_NextState;

	public MenuStateInviteCodeInput(MenuSceneMain parent ) : base(parent){}

	~MenuStateInviteCodeInput(){}
	/// <summary>
	/// Only a completed touch in Wait submits. Input and OK are disabled at once so the same ID
	/// cannot be sent twice while the phase moves on.
	/// </summary>
	void SyoutaiOKTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if( GetPhase() == (int)MenuStateInviteCodeInput.Phase.Wait )
		{
			if( state == TouchScreen.TouchState.Ended )
			{
				SetPhase( (int)(MenuStateInviteCodeInput.Phase.Syoutai_push) );
				m_InputTextBox.SetInputEnable(false );
				m_BtnKettei.SetActive( false );
				
				LogManager.AddLog(LogFormat.ResultsPointId("132"));
			}
		}
	}

	public override void Init()
	{
		m_NextState = MenuSceneMain.MenuState.None;
		
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.INVITE_INPUT);
		
		m_Root = new GameObject("State_InputInviteCode");
		m_Root.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		
		m_ParentScene.SetReturnObjRenderEnable(true);
		
		// Load must run first because it creates m_BtnKettei, used just below.
		Load();

		// bool.Parse throws unless the string is true or false, case-insensitive with surrounding
		// whitespace allowed.
		m_FlgInvited = bool.Parse(UserStatusManager.Get().is_invited);

		if( m_FlgInvited )
		{
			m_BtnKettei.SetActive(false);
		}

		m_ParentScene.MenuFadeInNotUI(0.2f, 0.0f);
	}
	
	private void Load()
	{
		m_MyCode = UserStatusManager.Get().disp_user_id;
		string code = m_MyCode;
 
		//id背景
		{
			//背景
			MenuPlane menu = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			menu.transform.parent = m_Root.transform;
			menu.transform.localPosition = new Vector3(0.0f,255.0f, 0.0f);
			menu.SetTexture(Resources.Load("image/other/banner") as Texture,null,false);
			menu.SetSize( 640.0f, 256.0f );
			
			//IDの枠
			MenuSprite menuSsa = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			menuSsa.transform.parent = m_Root.transform;
			menuSsa.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
			menuSsa.transform.Translate( 0.0f , -40.0f , 0.0f );
			
			menuSsa.ChangeAnime("ssa/Menu/Friend/assets/id_waku_anime_1_ssa", 1);
			
			Vector3 pos = new Vector3( 60.0f, 95.0f, -5.0f );
			
			MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.transform.parent = m_Root.transform;
			text.transform.localPosition = pos;
			text.SetAlignment(TextAlignment.Center);
			text.SetAnchor(TextAnchor.MiddleCenter) ;
			text.SetCharacterSize(15);
			text.SetText(code);

			// Same 200x80 copy rect as the bonus screen, polled by name in Wait.
			TouchCollisionManager.Instance.CreateCollisionRect(COL_CODECOPY, pos, new Vector2(200.0f, 80.0f));
		}

		m_SsaWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_SsaWindow.transform.parent = m_Root.transform;
		m_SsaWindow.transform.localPosition = new Vector3(0.0f ,-150.0f , 0.0f ) ;
		m_SsaWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_S_ssa",1);

		//「紹介者IDをけってい」
		m_BtnKettei = new MenuDialogBtn("btn_1",m_SsaWindow.gameObject,false,false);	
		m_BtnKettei.SetPosition( new Vector3(0.0f, -60.0f, -1.0f ) );
		m_BtnKettei.CreateCollision("kettei",string.Empty);
		m_BtnKettei.SetDecideCallbackFunc( this.SyoutaiOKTouchEndedProc );
		m_BtnKettei.SetText( "OK" );

		MenuText menuMessage = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		menuMessage.transform.parent = m_SsaWindow.transform;
		menuMessage.transform.localPosition = new Vector3(0.0f,70.0f,-3.0f);
		menuMessage.SetAlignment(TextAlignment.Center);
		menuMessage.SetAnchor(TextAnchor.MiddleCenter) ;
		menuMessage.SetCharacterSize(12);
		menuMessage.SetText( StringTable.Instance.GetText("menu_invite_codeinput") );

		//入力ボックス
		m_InputTextBox = new MenuInputTextBox();
		// Created under the window with INPUT_MAX as its limit and cleared to an empty string.
		m_InputTextBox.Init( m_SsaWindow.gameObject , "codeinput_frame" , INPUT_MAX, false, 11 );
		m_InputTextBox.SetVisible( true );
		m_InputTextBox.SetInputText(string.Empty, 11); 
		m_InputTextBox.SetPos( new Vector3( 0.0f , 25.0f , -10 ) );
		m_InputTextBox.SetResultLogID("131");

		ListItemIn( m_Root, 0, DIR.RIGHT, 0.014f, false, false, -1 );
	}
	
	public override void ProcReturnBtn()
	{
		m_NextState = MenuSceneMain.MenuState.Etc;
		
		StateOut();
	}
	
	public override void Update()
	{
		switch( GetPhase() )
		{
			case (int)MenuStateInviteCodeInput.Phase.In:
			{
				if( m_ParentScene.IsMenuFade() == false ) SetPhase( (int)MenuStateInviteCodeInput.Phase.Wait );
			}	break;

			case (int)MenuStateInviteCodeInput.Phase.Wait:		//入力待ち
			{
				if( IsInitPhase() )
				{
					// Every return to Wait resets the form from m_FlgInvited, which is how a
					// successful submission locks it.
					if( m_FlgInvited )
					{
						m_InputTextBox.SetPlaceHolderText("入力済みです");
						m_InputTextBox.SetInputEnable( false );
						m_BtnKettei.SetActive( false );
					}
					else
					{
						m_InputTextBox.SetInputEnable( true );
						m_BtnKettei.SetActive(true);
					}
				}
				
				// A copy tap skips the input update for that frame.
				if (TouchCollisionManager.Instance.GetCollisionState(COL_CODECOPY) == TouchScreen.TouchState.Ended)
				{
					SetPhase((int)(MenuStateInviteCodeInput.Phase.CodeCopy));
				}
				else
				{
					//入力ボックス
					m_InputTextBox.Update();
					// Keeps OK shown only while the trimmed text is non-empty: typing two spaces
					// leaves it hidden, typing A shows it.
					if( (m_InputTextBox.GetInputText().Trim().Length > 0) != m_BtnKettei.IsActive() )
					{
						m_BtnKettei.SetActive( !m_BtnKettei.IsActive() );
					}
				}
			}	break;
			
			case (int)MenuStateInviteCodeInput.Phase.Syoutai_push:			//決定ボタン押された->入力チェック&通信
			{
				if( IsInitPhase() )
				{
					//自分のコードだったらエラー
					if( m_InputTextBox.GetInputText().Trim() == m_MyCode )
					{
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_input_mycode"), MenuMessageDialog.Type.Ok, (bool isYes) => {
							SetPhase((int)(MenuStateInviteCodeInput.Phase.Wait));
						});
						SetPhase((int)MenuStateInviteCodeInput.Phase.Syoutai_wait);
					}
					else
					{
						// The response callback clears the connecting indicator first, on success
						// and on failure. Failure shows the server's error text and returns to
						// Wait.
						m_ParentScene.SetActiveConnecting( true );
						new ConnectInputInvitedID( m_ParentScene , m_InputTextBox.GetInputText() , (ConnectBase connect, ResponseData response) =>
						{
							m_ParentScene.SetActiveConnecting( false );
							
							if( response.result )
							{
								Debug.Log("delegate(string response)");
								SetPhase( (int)MenuStateInviteCodeInput.Phase.Syoutai_dialog );
							}
							else
							{
								m_ParentScene.GetMenuMessageDialog().PlaySE();
								m_ParentScene.MessageDialogUseBG();
								m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, (bool isYes) => {
									SetPhase((int)(MenuStateInviteCodeInput.Phase.Wait));
								});
							}
						} );
					}
				}
			}	break;
			case (int)MenuStateInviteCodeInput.Phase.Syoutai_dialog:	//入力チェック・通信OK
			{
				// Runs outside an init check, so the phase must change to Syoutai_wait in this
				// same frame or the dialog would open again next frame.
				m_ParentScene.MessageDialogUseBG();
				m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_invite_complete"), MenuMessageDialog.Type.Ok, (bool isYes) => {
					// Setting the flag before Wait lets Wait's init branch lock the form and show
					// the placeholder.
					m_FlgInvited = true;
					SetPhase((int)MenuStateInviteCodeInput.Phase.Wait);
					m_InputTextBox.SetInputText(string.Empty, 11);
				});

				SetPhase( (int)(MenuStateInviteCodeInput.Phase.Syoutai_wait) );

			}	break;
			
			// Idles while a dialog or request is pending; dialog callbacks move the phase on.
			case (int)(MenuStateInviteCodeInput.Phase.Syoutai_wait):	//入力チェック・通信送信中
			{
				
			}	break;

			case (int)(MenuStateInviteCodeInput.Phase.Out):
			{
				// Waits StateChangeSec for the slide-out before ending and requesting the next
				// state.
				if ( GetPhaseSec() > StateChangeSec )
				{
					SetPhase((int)MenuStateInviteCodeInput.Phase.End);
					
					if (m_NextState != MenuSceneMain.MenuState.None)
					{
						ReqChangeState(m_NextState);
					}
					SetFinishState(true);
				}
			}	break;
			
			//コードをコピー
			case (int)MenuStateInviteCodeInput.Phase.CodeCopy:
			{
				// Copies the display ID once and shows a confirmation whose callback returns to
				// Wait.
				if( IsInitPhase() )
				{
					ClipBoard.ExportString( m_MyCode );
					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_invite_copy"), MenuMessageDialog.Type.Ok, (bool isYes) => {
						SetPhase((int)(MenuStateInviteCodeInput.Phase.Wait));
					});
				}
			}   break;
		}
	}

	public override void StateOut()
	{
		ListItemOut( m_Root, 1, DIR.RIGHT, 0.013f, false, false, false, -1 );

		SetPhase( (int)(MenuStateInviteCodeInput.Phase.Out) );
	}

	public override void Destroy()
	{
		// Unregisters the named copy rect before the root and its children are destroyed.
		TouchCollisionManager.Instance.Remove(COL_CODECOPY);
		
		GameObject.Destroy( m_Root );
		m_Root = null;
	}
	
	public override void OnGUI()
	{
	
	}
}
