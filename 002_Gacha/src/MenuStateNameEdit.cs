/*
 * Runs the screen where the player renames themselves. Init builds a dialog window, a decide
 * button, a title and a red warning line, a text box filled with the current user name, and a
 * hidden dimming plate, all under one root object. Update drives a phase machine. From WAIT,
 * releasing the decide button moves to DECIDE, which sends a name check. If the check passes,
 * CONNECT_NAME_CHANGE sends the change and stores the name; a completion dialog then leads to
 * CLOSE and the Option state. A banned-word result or any other error returns to WAIT.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuStateNameEdit : MenuStateBase
{
	// ステートフェイズ定義
	private enum PHASE
	{
		/// <summary>
		/// Update leaves IN for WAIT once the phase has run longer than StateChangeSec.
		/// </summary>
		IN,				// イン
		OUT,			// アウト
		WAIT,			// 通常
		DECIDE,			// 決定時演出
		CONNECT_NAME_CHANGE,// 通信
		SUCCESS,		// 完了
		RET_DIALOG,		// 戻る通知用ダイアログ
		
		CLOSE,			// 該当ステートを閉じる

		/// <summary>
		/// Set after the out animation; Update has no case for it, so the state idles there.
		/// </summary>
		END = 99,
	}

	/// <summary>
	/// Indexes m_MenuSprite and RES_PATH alike: InitSprite loads RES_PATH[i] into sprite i, so this
	/// order must match the resource list, and NUM sizes the array.
	/// </summary>
	private enum SPRITE
	{
		WINDOW,
		DECIDE,
		NUM,
	}

	/// <summary>
	/// Indexes m_MenuText; NUM sizes the array.
	/// </summary>
	private enum TEXT
	{
		TITLE,				// タイトル
		MESSAGE,			// 下線付き説明文
		NUM,
	}



	private GameObject m_Root;
	private MenuSprite[] m_MenuSprite;
	private MenuText[] m_MenuText;
	private MenuInputTextBox m_InputTextBox;
	/// <summary>
	/// User name read in InitSprite; input equal to it counts as unchanged, which keeps the decide
	/// button inactive and lets the back button leave without asking.
	/// </summary>
	private string m_BeforeName;
	/// <summary>
	/// Last input the server rejected as a banned word, or null; while the input still equals it,
	/// WAIT leaves the warning and button as they are.
	/// </summary>
	private string m_NGName;
	/// <summary>
	/// True between touch began and touch ended on the decide button, so WAIT does not reset the
	/// button's frame under the finger.
	/// </summary>
	private bool m_TouchDecide;
	/// <summary>
	/// Full-screen plate that OpenBlack and CloseBlack fade behind modal dialogs.
	/// </summary>
	protected ColorPlate m_Back;

	// 使用するリソースのPathを記載
	private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> RES_PATH = Array.AsReadOnly(new string[] {
		"ssa/Dialog/assets/dialog_win_M_ssa",
		"ssa/Dialog/assets/cmn_button_kettei_ssa",
	});

	public MenuStateNameEdit( MenuSceneMain parent ) : base( parent ) {}	// コンストラクタ

	~MenuStateNameEdit()
	{
	}

	//初期化+ステート開始
	public override void Init()
	{
		// Every sprite, text, input box and the plate is parented here, so Destroy removes them
		// all with one call.
		m_Root = new GameObject("State_Name_Edit");
		m_Root.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

		// ヘッダ情報書き換え
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.NAME_EDIT );

		// 戻るボタンを表示する
		m_ParentScene.SetReturnObjRenderEnable(true);

		InitSprite();			// スプライト初期化

	}

	/// <summary>
	/// The back button asks for confirmation (RET_DIALOG) only when the input differs from the
	/// starting name; otherwise it goes straight to Option and plays the out animation.
	/// </summary>
	public override void ProcReturnBtn()
	{
		string input = this.m_InputTextBox.GetInputText();
		if ( input != this.m_BeforeName )
		{
			SetPhase( (int)PHASE.RET_DIALOG );
		}
		else
		{
			ReqChangeState( MenuSceneMain.MenuState.Option );
			StateOut();
		}
	}

	// スプライト初期化
	private void InitSprite()
	{
		// Each sprite is made from the shared template, loaded from its RES_PATH entry, parented
		// to the root and held at frame 0.
		m_MenuSprite = new MenuSprite[(int)SPRITE.NUM];
		for( int i = 0; i < (int)SPRITE.NUM; ++i )
		{
			m_MenuSprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_MenuSprite[i].ChangeAnime( RES_PATH[i], 1 );
			m_MenuSprite[i].gameObject.transform.parent = this.m_Root.transform;
			m_MenuSprite[i].Stop( 0 );
		}
		m_MenuSprite[(int)SPRITE.WINDOW  ].gameObject.transform.localPosition = new Vector3(0,  0f, 5f);
		m_MenuSprite[(int)SPRITE.DECIDE	 ].gameObject.transform.localPosition = new Vector3(0, -120f, 0f);
		m_MenuSprite[(int)SPRITE.DECIDE	 ].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
		// The collision is what lets the two touch handlers below receive touches.
		m_MenuSprite[(int)SPRITE.DECIDE	 ].CreateCollision( "DecideSelect", new Vector2(0, 0));

		m_MenuSprite[(int)SPRITE.DECIDE  ].m_TouchBeganProc			= ItemTouchBeganProc;
		m_MenuSprite[(int)SPRITE.DECIDE  ].m_TouchEndedProc			= DecideTouchEndedProc;

		// Ends at frame 29, where both touch handlers ignore the button (they need frames below 10
		// and 15), so it stays inactive until WAIT stops it at frame 0.
		m_MenuSprite[(int)SPRITE.DECIDE].Play( 20, 29, false );


		m_MenuText = new MenuText[ (int)TEXT.NUM ];
		for( int i = 0; i < (int)TEXT.NUM; ++i )
		{
			m_MenuText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_MenuText[i].gameObject.transform.parent = this.m_Root.transform;
			m_MenuText[i].SetAnchor( TextAnchor.UpperCenter );
			m_MenuText[i].SetAlignment( TextAlignment.Center );
		}
		m_MenuText[(int)TEXT.TITLE].gameObject.transform.localPosition = new Vector3(0f, 125f, -1f);
		m_MenuText[(int)TEXT.TITLE].SetText(StringTable.Instance.GetText("menu_name_edit_top"));
		m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0.0f, 90.0f, -1.0f);
		m_MenuText[(int)TEXT.MESSAGE].SetColor(new Color( 1.0f, 0.0f, 0.0f, 1.0f));
		// 最初は出さない
		m_MenuText[(int)TEXT.MESSAGE].SetRenderEnable( false, false );

		m_InputTextBox = new MenuInputTextBox();
		m_InputTextBox.Init( this.m_Root, "textinput", 10, false, 11 );
		m_InputTextBox.SetVisible( true );
		m_InputTextBox.SetPos( new Vector3( 0, 0, -10 ) );
		m_InputTextBox.SetResultLogID( "158" );


		// The plate covers this rectangle from the origin, far forward in z and on the "Top"
		// layer, so it lies over the menu.
		Rect screen = new Rect( 0, 0, 639, 1136 );
		this.m_Back = ColorPlate.Create( m_Root, "ColorPlate" );
		this.m_Back.SetPosition( new Vector3( screen.x, screen.y, -799f ));
		this.m_Back.SetSize( screen.width, screen.height );
		// ディフォはOff
		this.m_Back.SetVisible( false );
		MenuSceneBase.SetLayer( m_Back.gameObject, LayerMask.NameToLayer( "Top" ), true  );

		// Read before filling the box, so an untouched box compares equal to m_BeforeName.
		m_BeforeName = UserStatusManager.Get().name;
		m_InputTextBox.SetInputText( m_BeforeName, 11 );
		m_NGName = null;


		// ボタンイン
		ListItemIn(this.m_Root, 0, MenuStateBase.DIR.RIGHT, 0.014f, false, true);
	}

	public override void Update()
	{
		switch( (PHASE)GetPhase() )
		{
			case PHASE.IN:
				if( GetPhaseSec() > StateChangeSec )
				{
					SetPhase( (int)PHASE.WAIT );
				}
				break;

			case PHASE.WAIT:
				this.m_ParentScene.SetReturnObjRenderEnable(true);
				this.m_InputTextBox.Update();
				string str = this.m_InputTextBox.GetInputText();
				// Example with starting name "Taro": input "Taro" hides the warning and parks the
				// button at frame 25; input "" shows the empty-name warning and also parks at 25;
				// input "Jiro" hides the warning and stops at frame 0, ready to press. If "Jiro"
				// was rejected as banned, nothing changes until the text differs from it.
				if ( str != this.m_BeforeName && str.Length > 0 )
				{
	
					if( null != m_NGName )
					{
						if( m_NGName != str )
						{
							m_MenuText[(int)TEXT.MESSAGE].SetRenderEnable( false, false );
							// The frame is reset only when no animation is playing and no finger
							// is down, so press and release animations finish first.
							if( m_MenuSprite[(int)SPRITE.DECIDE].IsAnimPlaying() == false )
							{
								if( m_TouchDecide == false )
								{
									m_MenuSprite[(int)SPRITE.DECIDE].Stop( 0 );
								}
							}
						}
					}
					else
					{
						m_MenuText[(int)TEXT.MESSAGE].SetRenderEnable( false, false );
						if( m_MenuSprite[(int)SPRITE.DECIDE].IsAnimPlaying() == false )
						{
							if( m_TouchDecide == false )
							{
								m_MenuSprite[(int)SPRITE.DECIDE].Stop( 0 );
							}
						}
					}
				}
				else
				{
					if( str.Length <= 0 )
					{
						m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_name_edit_name_empty"));
						// 名前入力されていない
						m_MenuText[(int)TEXT.MESSAGE].SetRenderEnable( true, false );
						if( m_MenuSprite[(int)SPRITE.DECIDE].IsAnimPlaying() == false )
						{
							if( m_TouchDecide == false )
							{
								m_MenuSprite[(int)SPRITE.DECIDE].Stop( 25 );
							}
						}
					}
					else
					{
						m_MenuText[(int)TEXT.MESSAGE].SetRenderEnable( false, false );
						if( m_MenuSprite[(int)SPRITE.DECIDE].IsAnimPlaying() == false )
						{
							if( m_TouchDecide == false )
							{
								m_MenuSprite[(int)SPRITE.DECIDE].Stop( 25 );
							}
						}
					}
				}

				break;

			case PHASE.DECIDE:
				this.m_ParentScene.SetReturnObjRenderEnable(false);
				// IsInitPhase limits the request to the phase's first frame; later frames only
				// wait for the callback.
				if( IsInitPhase() == true )
				{
					m_ParentScene.SetActiveConnecting( true );
					//!!ここで名前使用チェック!!
					new ConnectNameCheck( m_ParentScene, m_InputTextBox.GetInputText(), (ConnectBase connect, ResponseData response) => {
						if( response.result == true )
						{
							// A passing name clears any banned-name memory; the connecting
							// indicator stays on into the change request.
							m_NGName = null;
							//!!ここで名前変更!!
							SetPhase( (int)PHASE.CONNECT_NAME_CHANGE );
						}
						else
						{
							m_ParentScene.SetActiveConnecting( false );

							// OKNGワード指摘エラーだったら再開
							if( ResponseData.IsNGWordError( response.error ))
							{
								// Remembers the rejected text, shows the warning and replays 20–29
								// so the button stays inactive until the name is edited.
								m_NGName = m_InputTextBox.GetInputText();;
								m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_name_edit_banned_word"));
								m_MenuText[(int)TEXT.MESSAGE].SetRenderEnable( true, false );
								m_MenuSprite[(int)SPRITE.DECIDE].Play( 20, 29, false );

								SetPhase( (int)PHASE.WAIT );
							}
							else
							{
								// モーダルブロック開始
								OpenBlack();
								m_ParentScene.GetMenuMessageDialog().PlaySE();
								// Other errors dim the screen and show the server's error text; OK
								// undims and returns to WAIT, which resets the button on its next
								// frame.
								m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok, (bool isYes ) => {
									// モーダルブロック解除
									CloseBlack();
									SetPhase( (int)PHASE.WAIT ); // やりなおし
								} );
							}
						}
					});
				}
				break;

			case PHASE.CONNECT_NAME_CHANGE:
				this.m_ParentScene.SetReturnObjRenderEnable(false);
				if( IsInitPhase() == true )
				{
					m_ParentScene.SetActiveConnecting( true );
					// Sends the same input text that passed the check; on success it is stored in
					// UserStatusManager and the header is refreshed.
					new ConnectNameChange( m_ParentScene, m_InputTextBox.GetInputText(), (ConnectBase connect, ResponseData response) => {
						m_ParentScene.SetActiveConnecting( false );

						if( response.result == true )
						{
							UserStatusManager.SetName( m_InputTextBox.GetInputText () );
							SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible();
							SetPhase( (int)PHASE.SUCCESS );
						}
						else
						{
							// モーダルブロック開始
							OpenBlack();
							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok, (bool isYes ) => {
								// モーダルブロック解除
								CloseBlack();
								SetPhase( (int)PHASE.WAIT ); // やりなおし
							} );
						}
					});
				}
				break;

			case PHASE.SUCCESS:
				this.m_ParentScene.SetReturnObjRenderEnable(false);
				if( IsInitPhase() == true )
				{
					// モーダルブロック開始
					OpenBlack();
					// The completion dialog must be dismissed before CLOSE starts leaving for
					// Option.
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_name_edit_complete"), MenuMessageDialog.Type.Ok, (bool isYes ) => {
							// モーダルブロック解除
						CloseBlack();
						SetPhase( (int)PHASE.CLOSE );
					} );
				}
				break;


			case PHASE.RET_DIALOG:
				this.m_ParentScene.SetReturnObjRenderEnable(false);
				if( IsInitPhase() == true )
				{
					// モーダルブロック開始
					OpenBlack();
					// Yes discards the edit and closes; No goes back to editing.
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_name_edit_return"), MenuMessageDialog.Type.YesNo, (bool isYes ) => {
						// モーダルブロック解除
						CloseBlack();
						if( isYes )
						{
							SetPhase( (int)PHASE.CLOSE );
						}
						else
						{
							SetPhase( (int)PHASE.WAIT );
						}
					} );
				}
				break;

			case PHASE.CLOSE:
				// Waits StateChangeSec before requesting Option and starting the out animation.
				if( GetPhaseSec() > StateChangeSec )
				{
					ReqChangeState( MenuSceneMain.MenuState.Option );
					StateOut();
				}
				break;


			case PHASE.OUT:	// アウトアニメ
				// Marks the state finished only after the out animation time, then parks in END.
				if( GetPhaseSec() > StateChangeSec )
				{
					SetFinishState( true );
					SetPhase( (int)PHASE.END );
				}
				break;
		}
	}
	
	public override void StateOut()
	{
		// Slides the root's items out to the right; both the direct back button and CLOSE end up
		// here.
		ListItemOut( this.m_Root, 0, MenuStateBase.DIR.RIGHT, 0.013f, false, true);
		SetPhase( (int)PHASE.OUT );
	}

	public override void Destroy()
	{
		UnityEngine.Object.Destroy (m_Root);
		m_Root = null;
	}

	private void OpenBlack()
	{
		// Shows the plate as fully transparent black, then fades its alpha to 0.7 over 0.2
		// seconds.
		this.m_Back.SetVisible( true );
		this.m_Back.SetColor( new Color( 0, 0, 0, 0) );
		iTween.FadeTo( m_Back.gameObject, iTween.Hash( "alpha", 0.7f, "time", 0.2f) );
	}

	private void CloseBlack()
	{
		// Fades to transparent but leaves the plate visible; the next OpenBlack starts again from
		// alpha 0.
		iTween.FadeTo( m_Back.gameObject, iTween.Hash( "alpha", 0.0f, "time", 0.2f ) );
	}

	// アイテムタッチ
	private void ItemTouchBeganProc( MenuSpriteBase sprite )
	{
		// Touches count only in WAIT.
		if (PHASE.WAIT != (PHASE)GetPhase())
		{	
			return;
		}

		this.m_TouchDecide = true;

		MenuSprite spr = ((MenuSprite)sprite);

		// Plays the press frames 10–13 only from the rest range below 10, so a parked frame 25 or
		// 29 gets no press.
		if( spr.GetFrame() < 10.0f )
		{
			spr.Play( 10, 13, false );
		}
	}

	// アイテム決定
	private void DecideTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if (PHASE.WAIT != (PHASE)GetPhase())
		{	
			return;
		}

		MenuSprite spr = ((MenuSprite)sprite);

		this.m_TouchDecide = false;
		// Frames below 15 are the rest or pressed range; only a touch that ended, not any other
		// end state, plays the decide sound, starts DECIDE and logs.
		if( spr.GetFrame() < 15.0f )
		{
			spr.Play( 13, 19, false );
			
			if( TouchScreen.TouchState.Ended == state)
			{
				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
				SetPhase( (int)PHASE.DECIDE );
				LogManager.AddLog(LogFormat.ResultsPointId("159", string.Empty));
			}
		}
	}

}
