/*
 * Builds and runs the invite-bonus menu screen. It shows the player's display ID over a banner,
 * with a tap area that copies the ID. Below that sits a ten-slot reward grid, stamped up to the
 * server-reported invite count, and three share buttons that open mail, LINE or Twitter with a
 * formatted invite message. Init creates one root object and calls Load to build everything under
 * it, after which Update drives the phases from In through Wait, CodeCopy and Out to End. The
 * share-button touch handlers act only in Wait, and ProcReturnBtn leads through StateOut to the
 * Out phase.
 */
using UnityEngine;

/// <summary>
/// 紹介ボーナス
/// </summary>
public class MenuStateInviteBonus : MenuStateBase
{
	/// <summary>
	/// Order must match the share-button creation order in Load, because the index parsed from a
	/// button's collision name is cast straight to this enum.
	/// </summary>
	private enum PageOpen
	{
		Mail = 0,	//メールページ
		Line,		//Lineページ
		Twitter,	//Twitterページ
		Max,
	};

	/// <summary>
	/// Kept as ints by the base class and switched on in Update. Error is entered by the LINE check
	/// in TouchEndedProc and is left only through that dialog's callback.
	/// </summary>
	public enum Phase
	{
		In = 0,
		Wait,
		Error,				//通信失敗
		Out,
		CodeCopy,			//コードコピー
		End,
	}

	private const string COL_CODECOPY = "invite_code_copy";
	private const string COL_OPENBTN = "friendinvite_page_open";

	private GameObject m_Root;

	/// <summary>
	/// Read once in Load; shown on screen, copied to the clipboard and formatted into every share
	/// message.
	/// </summary>
	private string m_MyCode;
	
	/// <summary>
	/// Target requested once the slide-out finishes; None means the Out phase requests no state
	/// change.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState;

	public MenuStateInviteBonus(MenuSceneMain parent )
		:base( parent )
	{

	}

	~MenuStateInviteBonus()
	{

	}
	public override void Init()
	{
		// Cleared on entry; only ProcReturnBtn sets a target, which is read when the Out phase
		// ends.
		m_NextState = MenuSceneMain.MenuState.None;

		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.INVITE_FRIEND);

		// Everything Load builds is parented under this root, so Destroy removes the whole screen
		// with one call.
		m_Root = new GameObject("State_FriendInvite");
		m_Root.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		
		m_ParentScene.SetReturnObjRenderEnable(true);
		
		Load();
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
			menu.transform.localPosition = new Vector3(0.0f,285.0f, 0.0f);
			menu.SetTexture(Resources.Load("image/other/banner") as Texture,null,false);
			menu.SetSize( 640.0f, 256.0f );

			//IDの枠
			MenuSprite menuSsa = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			menuSsa.transform.parent = m_Root.transform;
			menuSsa.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;

			menuSsa.ChangeAnime("ssa/Menu/Friend/assets/id_waku_anime_1_ssa", 1);

			Vector3 pos = new Vector3(  60.0f, 135.0f, -5.0f );

			MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.transform.parent = m_Root.transform;
			text.transform.localPosition = pos;
			text.SetAlignment(TextAlignment.Center);
			text.SetAnchor(TextAnchor.MiddleCenter) ;
			text.SetCharacterSize(15);
			text.SetText(code);

			// The copy hit area is a 200x80 rect registered by name at the ID text position;
			// Update polls it by that name rather than through a callback.
			TouchCollisionManager.Instance.CreateCollisionRect(COL_CODECOPY, pos, new Vector2(200.0f, 80.0f));
		}

		//ボーナス
		int bonusCount = 0;
		// A missing or non-numeric count leaves bonusCount at 0, so no stamps are drawn.
		int.TryParse(UserStatusManager.Get().invite_count, out bonusCount);
		GameObject bonusParent = new GameObject("_BonusObj");
		bonusParent.transform.parent = m_Root.transform;
		bonusParent.transform.localPosition = new Vector3(0.0f, -150.0f, 0.0f);

		// Lays out two rows of five: x steps by 112 from -230 and the second row drops by 200. For
		// i = 7, x = -230 + 2*112 = -6 and y = 1 * -200 = -200.
		for (int i = 0; i < 10; i++)
		{
			MenuSprite menuSsa = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			menuSsa.transform.parent = bonusParent.transform;
			menuSsa.transform.localPosition = new Vector3(
				-230 + ((i % 5) * 112),
				((i / 5) * -200.0f),
				0.0f) ;
			menuSsa.SetPlayAtStart(false);
			menuSsa.ChangeAnime("ssa/Menu/Friend/assets/item_anime_1_ssa", 1);
			
			//の人を招待
			MenuText menuCount = MenuSceneBase.InstantiateMenuText(menuSsa.gameObject).GetComponent<MenuText>();
			menuCount.transform.localPosition = new Vector3(0.0f, -82.0f, -5.0f);
			menuCount.SetAlignment(TextAlignment.Center);
			menuCount.SetAnchor(TextAnchor.MiddleCenter) ;
			// Labels each slot with its one-based count, so slot 0 reads 1人 and slot 9 reads 10人.
			menuCount.SetText( (i+1) + "人");

			MenuSprite menuWaku = null;

			//既に紹介文してた場合
			if( i < bonusCount )
			{
				//スタンプ
				menuWaku = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				menuWaku.transform.parent = menuSsa.transform;
				menuWaku.transform.localPosition = new Vector3(0.0f ,-10.0f ,-10.0f ) ;
				menuWaku.SetPlayAtStart(false);
				menuWaku.ChangeAnime("ssa/Menu/Friend/assets/stamp_anime_1_ssa", 1);
			}

			//特殊な人たち
			switch( i )
			{
				case 4:
				{
					if( menuWaku != null )
					{
						menuWaku.transform.localPosition = new Vector3(0.0f ,0.0f ,-10.0f ) ;
					}
					menuSsa.transform.Translate( 15.0f , 0.0f, 0.0f ) ;

					//5人目は広い
					menuSsa.Stop(2);
				}	break;

				//折り返し感がある
				case 5:
				case 9:
				case 0:
				{
					menuSsa.Stop(1);
				}	break;

				default:
				{
					menuSsa.Stop(0);
				}	break;
			}
		}
		
		string[] ssFiles = new string[]{
			"icon_mail_ssa",
			"icon_line_ssa",
			"icon_twitter_ssa",
		};
		for (int i = 0; i < ssFiles.Length; i++)
		{
			MenuSprite menuSsa = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			menuSsa.transform.parent = m_Root.transform;
			// Buttons are centred on x = 0: indexes 0, 1 and 2 land at -150, 0 and 150.
			menuSsa.transform.localPosition = new Vector3(150 * (i - 1), 10.0f, 0.0f);
			menuSsa.SetPlayAtStart(false);
			menuSsa.ChangeAnime("ssa/Menu/Friend/assets/" + ssFiles[i], 1);
			// The index is appended to the collision name so TouchEndedProc can tell which button
			// was tapped.
			menuSsa.CreateCollision(COL_OPENBTN + i );
			menuSsa.m_TouchBeganProc = TouchBeganProc;
			menuSsa.m_TouchEndedProc = TouchEndedProc;
		}

		ListItemIn( m_Root, 0, DIR.RIGHT, 0.014f, false, false, -1 );
	}
	
	/// <summary>
	/// Logs the return and sets the exit target, then starts the slide-out; the actual state change
	/// waits for the Out phase in Update.
	/// </summary>
	public override void ProcReturnBtn()
	{
		LogManager.AddLog(LogFormat.ResultsPointId("134", string.Empty));
		
		m_NextState = MenuSceneMain.MenuState.Etc;
		StateOut();
	}
	
	public override void Update()
	{
		switch( GetPhase() )
		{
			case (int)MenuStateInviteBonus.Phase.In:
			{
				// Input stays off until the scene fade finishes.
				if( m_ParentScene.IsMenuFade() == false ) SetPhase( (int)MenuStateInviteBonus.Phase.Wait );
			}	break;

			case (int)MenuStateInviteBonus.Phase.Wait:
			{
				// True on the first frame of Wait, including each return from a dialog callback,
				// so scene buttons are re-enabled then.
				if( IsInitPhase() )
				{
					m_ParentScene.SetButtonEnable( true );
				}

				if (TouchCollisionManager.Instance.GetCollisionState(COL_CODECOPY) == TouchScreen.TouchState.Ended)
				{
					SetPhase((int)(MenuStateInviteBonus.Phase.CodeCopy));
				}
			}   break;

			//コードをコピー
			case (int)MenuStateInviteBonus.Phase.CodeCopy:
			{
				// IsInitPhase limits the copy and dialog to one run; the dialog's callback is the
				// only way back to Wait.
				if( IsInitPhase() )
				{
					ClipBoard.ExportString( m_MyCode );
					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_invite_copy"), MenuMessageDialog.Type.Ok, (bool isYes) => {
						SetPhase((int)(MenuStateInviteBonus.Phase.Wait));
					});
				}

			}   break;
			case (int)MenuStateInviteBonus.Phase.Out:
			{
				// Waits StateChangeSec so the slide-out can play; End has no case, so Update does
				// nothing after this.
				if (GetPhaseSec() > StateChangeSec)
				{
					SetPhase( (int)(MenuStateInviteBonus.Phase.End) );

					if (m_NextState != MenuSceneMain.MenuState.None)
					{
						ReqChangeState(m_NextState);
					}
					SetFinishState(true);
				}
			}	break;
		}

	}

	public override void StateOut()
	{
		ListItemOut( m_Root, 1, DIR.RIGHT, 0.013f, false, false, false, -1 );

		SetPhase( (int)(MenuStateInviteBonus.Phase.Out) );
	}

	public override void Destroy()
	{
		TouchCollisionManager.Instance.Remove(COL_CODECOPY);

		GameObject.Destroy( m_Root );
		m_Root = null;
	}
	
	//タッチ開始time
	private void TouchBeganProc(MenuSpriteBase sprite)
	{
		// Touches outside Wait are ignored, so share buttons do nothing while a dialog is open or
		// the screen is leaving.
		if( GetPhase() != (int)MenuStateInviteBonus.Phase.Wait ) return;
		MenuSprite menu = sprite.GetComponent<MenuSprite>();
		menu.Play( 10, 13, false);
	}
	
	//タッチ終了time
	private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if( GetPhase() != (int)(MenuStateInviteBonus.Phase.Wait) ) return;
		MenuSprite menu = sprite.GetComponent<MenuSprite>();
		// The release animation plays even for a cancelled touch; only a real Ended goes on to
		// open an app.
		menu.Play( 14, 19, false);
		if( state != TouchScreen.TouchState.Ended ) return;	//タッチ終了以外

		// A name such as friendinvite_page_open2 becomes "2", which casts to Twitter.
		int pageindex = int.Parse( menu.GetCollisionName().Replace(COL_OPENBTN, string.Empty ) );
		string adjustCode = string.Empty;

		//アプリ開く
		string message = StringTable.Instance.GetText("menu_invite_send_message");
		// The localized template receives the display ID as argument 0.
		message = string.Format(message, m_MyCode);

		switch( (PageOpen)pageindex )
		{
			case PageOpen.Mail:
			{
				adjustCode = LogFormat.ResultsPointId("10");
				UtilityFunc.OpenMailer("", "", message);
			}   break;
			case PageOpen.Line:
			{
				//アプリがインストールされていない場合
				if (AppInstallInfo.IsInstall(AppInstallInfo.App.Line) == false)
				{
					SetPhase((int)MenuStateInviteBonus.Phase.Error);
					m_ParentScene.SetButtonEnable(false);
					m_ParentScene.GetMenuMessageDialog().PlaySE();
					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_open_app_failed"), MenuMessageDialog.Type.Ok, (bool isYes) => {
						SetPhase((int)(MenuStateInviteBonus.Phase.Wait));
					});
				}
				else
				{
					adjustCode = LogFormat.ResultsPointId("11");
					UtilityFunc.OpenLine(message);
				}
			}   break;
			case PageOpen.Twitter:
			{
				adjustCode = LogFormat.ResultsPointId("12");
				string hashTag = StringTable.Instance.GetText("menu_invite_send_message_hashtag");
				UtilityFunc.OpenTwitter(message + "\n" + hashTag);
			}   break;
		}
		
		// Only share attempts that went ahead set adjustCode, so only those are logged and
		// flushed.
		if (adjustCode != string.Empty)
		{
			LogManager.AddLog(adjustCode);
			//adjust送信処理を行う。
			LogManager.Save(true, true, true);
		}
	}
	
	public override void OnGUI()
	{
	
	}
}
