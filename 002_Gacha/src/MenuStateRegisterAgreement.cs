/*
 * Runs the terms-of-use agreement screen that comes before account creation, as a menu state
 * driven by phases. Init hides the other menu UI and builds a dimmed background, then Update fades
 * in, creates a Phase_Terms object and polls it until it reports finished, then fades out to the
 * Logo state. Phase_Terms shows the terms in a web view with a checkbox and two buttons, and it
 * writes m_FlgAgreement, m_NextPhase and m_NextState on the outer state through m_Parent.
 * Confirming with the box checked clears the stored uuid and a mission flag, and cancelling offers
 * to quit the application.
 */
using UnityEngine;

/// <summary>
/// アカウント作成規約確認
/// </summary>
public class MenuStateRegisterAgreement : MenuStateBase
{
	// Loop count of dialog_win_L_ssa (played once, as the other dialogs do).
	private enum eDialogLAnim
	{
		NoButton = 1,
	}

	#region 定義

	private const string MAIN_CHARA = "36";

	// フェーズ進行
	private enum Phase
	{
		/// <summary>
		/// These values go through base.SetPhase as ints and are cast back in GetPhase, so the
		/// outer Update switch reads them as this enum.
		/// </summary>
		FadeIn = 0,
		Terms,
		FadeOut,
		None
	}

	// フェーズ進行
	public abstract class PhaseBase
	{
		//--- データメンバ ---
		public GameObject m_Root;
		/// <summary>
		/// Set in Init; as a nested class, the phase can write the parent's private fields through
		/// it.
		/// </summary>
		public MenuStateRegisterAgreement m_Parent;

		/// <summary>
		/// Only becomes true when the agreement is confirmed; the outer Update checks it after each
		/// Update call and then destroys this phase.
		/// </summary>
		public bool m_IsFinish;

		// 準備初期化
		public abstract void Init( MenuStateRegisterAgreement parent );

		// 更新
		public abstract void Update();

		// 解放
		public abstract void Destroy();

		//--- メソッド ---
		// コンストラクタ
		protected PhaseBase() { }

		// フェーズを切り替えるタイミングの管理
		public bool IsFinish() { return m_IsFinish; }

		// オブジェクトを取得
		public GameObject GetObj() { return m_Root; }
	}

	//------------------------------------------------------
	/// <summary>
	/// 「ルール承認画面」メニューフェーズ
	/// </summary>
	public class Phase_Terms : PhaseBase
	{
		/// <summary>
		/// INIT opens the web view and moves to MAIN; CHECK_ERROR blocks input while a dialog is
		/// open; NONE ends input after agreement.
		/// </summary>
		private enum SubPhase
		{
			INIT = 0,
			MAIN,
			CHECK_ERROR,
			NONE
		};

		// チェックボックスの当たり判定の名前
		private const string COL_CHECKBOX = "register_terms_checkbox";

		// メンバ変数
		private SubPhase		m_PhaseSub;

		private MenuText		m_Text;
		private MenuSprite		m_SsaBase;
		private MenuSprite		m_CheckMark;
		private MenuDialogBtn	m_DouiBtn;
		private MenuDialogBtn	m_CancelBtn;
		private WebView			m_WebView;

		public override void Init( MenuStateRegisterAgreement parent )
		{
			m_Parent = parent;

			// Rootオブジェクト作成
			m_Root = new GameObject( "Phase_Terms" );
			// Parented under the state's root, so the outer Destroy also removes this tree.
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0, 0, 0);

			// ダイアログ
			m_SsaBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_SsaBase.transform.parent = m_Root.transform;
			m_SsaBase.transform.localPosition = new Vector3(0, 0, 40);
			// The other widgets are parented to this dialog sprite, so their positions are in its
			// local space.
			m_SsaBase.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa", (int)eDialogLAnim.NoButton);

			// 利用規約のテキスト
			m_Text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_Text.transform.parent = m_SsaBase.transform;
			m_Text.transform.localPosition = new Vector3(0, 405, -10);
			m_Text.SetText( StringTable.Instance.GetText( "regist_rules" ) );
			m_Text.SetCharacterSize( 10.0f );
			m_Text.SetAnchor(TextAnchor.UpperCenter);
			m_Text.SetAlignment(TextAlignment.Center);

			// 同意するか聞く文章
			MenuText messageText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			messageText.transform.parent = m_SsaBase.transform;
			messageText.transform.localPosition = new Vector3(30, -235, -10);
			messageText.SetText( StringTable.Instance.GetText( "regist_rules_checkbox" ) );
			messageText.SetCharacterSize( 10.0f );
			messageText.SetAnchor( TextAnchor.MiddleCenter );
			messageText.SetAlignment( TextAlignment.Center );

			// チェックマーク
			m_CheckMark = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_CheckMark.transform.parent = m_SsaBase.transform;
			m_CheckMark.transform.localPosition = new Vector3(-120, -235, -10);
			m_CheckMark.SetPlayAtStart( false );
			// Update later calls Stop on this animation with 10 when the flag is set and 0 when it
			// is cleared.
			m_CheckMark.ChangeAnime( "ssa/Menu/Tutorial/assets/menu_tut_check_base_ssa", 1 );

			// 新規登録フォーム確認のチェックボックス
			TouchCollisionManager.Instance.CreateCollisionRect( m_SsaBase.gameObject,
																COL_CHECKBOX,
																new Vector2( -120, -230 ),
																new Vector2( 80, 50 ) );

			// 決定ボタン
			m_DouiBtn = new MenuDialogBtn( "kiyaku_btn", m_SsaBase.gameObject, true, false );
			// Both buttons share one handler, which tells them apart by the collision names given
			// to CreateCollision.
			m_DouiBtn.SetDecideCallbackFunc( BtnTouchEndedProc );
			m_DouiBtn.SetPosition( new Vector3( -120, -340, -30 ) );
			m_DouiBtn.CreateCollision( "doui_btn", "" );
			m_DouiBtn.SetText( "決定" );

			// 規約に同意しないボタン
			m_CancelBtn = new MenuDialogBtn( "kiyaku_btn", m_SsaBase.gameObject, true, false );
			m_CancelBtn.SetDecideCallbackFunc( BtnTouchEndedProc );
			m_CancelBtn.SetPosition( new Vector3(120, -340, -30) );
			m_CancelBtn.CreateCollision( "douishinai_btn", "" );
			m_CancelBtn.SetText( "キャンセル" );

			// WebView表示
			m_WebView = WebView.CreateWebViewObject( 46.0f, 260.0f,
													 540.0f, 500.0f, null );
			m_WebView.name = "_WebViewObject";
			m_WebView.transform.parent = m_SsaBase.transform;
			// The view is only created here; the INIT case of Update opens it on the next frame.
			m_WebView.SetUrl( ConnectDefine.GetURLWebView( "static/kiyaku" ) );

			m_PhaseSub = SubPhase.INIT;
		}
		public override void Update()
		{
			switch( m_PhaseSub )
			{
			case SubPhase.INIT:
				// Dialog callbacks also set INIT, so this branch reopens the web view that was
				// closed before each dialog.
				m_PhaseSub = SubPhase.MAIN;
				m_WebView.OpenView();
				break;
			case SubPhase.MAIN:
				// チェックボックスをタッチしたら
				if( TouchCollisionManager.Instance.GetCollisionState( COL_CHECKBOX ) == TouchScreen.TouchState.Began )
				{
					// チェックフラグをひっくり返す
					m_Parent.m_FlgAgreement = !m_Parent.m_FlgAgreement;
					// Only the Began state is tested, so the flag flips when a touch starts and
					// not on every frame the touch is held.
					m_CheckMark.Stop( m_Parent.m_FlgAgreement ? 10 : 0 );
				}
				break;
			}
		}
		public override void Destroy()
		{
			// Removes the checkbox rect that Init registered under the same name.
			TouchCollisionManager.Instance.Remove( COL_CHECKBOX );
			GameObject.Destroy( m_Root );
			m_Root = null;
		}

		//--- 各ボタン押下時の処理 ---
		private void BtnTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// Touches outside MAIN are ignored, so nothing reacts while a dialog is open or after
			// the agreement is accepted.
			if( m_PhaseSub != SubPhase.MAIN ) return;

			if( state != TouchScreen.TouchState.Ended ) return;

			string name = sprite.GetCollisionName();
			switch( name )
			{
			// 「同意する」ボタンを押した
			case "doui_btn":

				// チェックボックスにチェックを入れていれば
				if( m_Parent.m_FlgAgreement )
				{
					// 次の状態へ
					m_Parent.m_NextPhase = Phase.FadeOut;
					// m_NextPhase is set before m_IsFinish, so the outer Update moves to FadeOut
					// once it sees the finish flag.
					m_IsFinish = true;
					m_PhaseSub = SubPhase.NONE;
					// A value other than None lets the FadeOut phase start the full fade.
					m_Parent.m_NextState = MenuSceneMain.MenuState.Logo;

					// ログをクリアする
					LogManager.AllClear();


					// アカウント情報を初期化する
					PlayerPrefs.SetString("uuid","");

					// 電波ミッションを初期化する
					PlayerPrefs.SetInt("mision_10007_clear",0);
					// Writes the two PlayerPrefs changes above to storage.
					PlayerPrefs.Save();
				}
				else
				{
					// エラーメッセージ表示
					m_WebView.CloseView();
					// The buttons stay disabled while the dialog is open; the OK callback enables
					// them again and returns to INIT.
					m_DouiBtn.SetActive( false );
					m_CancelBtn.SetActive( false );
					m_Parent.m_ParentScene.MessageDialogUseBG();
					m_Parent.m_ParentScene.DispMessageDialogMideum(
						StringTable.Instance.GetText( "regist_rules_error" ),
						MenuMessageDialog.Type.Ok,
						(isYes) =>
						{
							// 有効にする
							m_DouiBtn.SetActive( true );
							m_CancelBtn.SetActive( true );
							m_PhaseSub = SubPhase.INIT;
						}, 0 );
					m_PhaseSub = SubPhase.CHECK_ERROR;
				}
				break;
			// 「規約に同意しない」ボタンを押した
			case "douishinai_btn":
				// 規約に同意しない旨を確認するダイアログを出す
				m_WebView.CloseView();
				m_DouiBtn.SetActive( false );
				m_CancelBtn.SetActive( false );
				m_Parent.m_ParentScene.MessageDialogUseBG();
				// In this YesNo dialog, Yes quits the application and No restores the buttons, as
				// SelectDeleteDataDialog shows.
				m_Parent.m_ParentScene.DispMessageDialogMideum(
					StringTable.Instance.GetText( "regist_rules_error" ) + "\n\n" +
					StringTable.Instance.GetText( "dialog_text_game_exit_confirm" ),
					MenuMessageDialog.Type.YesNo,
					SelectDeleteDataDialog, 0 );
				m_PhaseSub = SubPhase.CHECK_ERROR;
				break;
			}
		}
		
		/// <summary>
		/// Called with the YesNo result of the cancel confirmation dialog.
		/// </summary>
		private void SelectDeleteDataDialog( bool flg_yes )
		{
			if( flg_yes )
			{
				// はい
				Application.Quit();
			}
			else
			{
				// いいえ
				m_DouiBtn.SetActive( true );
				m_CancelBtn.SetActive( true );
				m_PhaseSub = SubPhase.INIT;
			}
		}
	}

	//--- データメンバ ---
	// カラープレート
	private ColorPlate m_BG;
	// ルート
	private GameObject m_Root;

	// フェーズ進行
	private Phase m_NextPhase;

	// 次に遷移する状態
	private MenuSceneMain.MenuState m_NextState;

	// 規約に同意したかどうか
	private bool m_FlgAgreement;

	// ゲームフェーズ用変数
	private PhaseBase m_PhaseObj;
	#endregion

	//--- メソッド ---
	// コンストラクタ
	public MenuStateRegisterAgreement( MenuSceneMain parent )
		: base( parent )
	{
	}
	private void SetPhase( Phase phase )
	{
		// Typed wrapper; the base class stores the phase as an int.
		base.SetPhase( (int)phase );
	}
	private Phase GetPhase()
	{
		return (Phase)base.GetPhase();
	}
	// デストラクタ
	~MenuStateRegisterAgreement()
	{
	}
	// 初期化
	public override void Init()
	{
		// 次画面ステートを初期化
		m_NextState = MenuSceneMain.MenuState.None;

		LogManager.Clear();
		TipsManager.Instance.SetVisible( false );
		CircleMenu.Instance.SetVisible( false );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.INVISIBLE );
		m_ParentScene.SetReturnObjRenderEnable( false );
		
		// 読み込み
		Load();

		// Update's FadeIn case picks this phase up on the next frame.
		SetPhase(Phase.FadeIn);
	}

	// 読込
	private void Load()
	{
		// Rootオブジェクト作成
		m_Root = new GameObject("State_Register");
		m_Root.transform.localPosition = new Vector3(0, 0, 0);

		// 背景
		m_BG = ColorPlate.Create(m_Root, "Regist_bg");
		m_BG.SetSize( 689.0f,
					  1186.0f );
		m_BG.SetColor( new Color( 0, 0, 0, 0.7f ) );
		m_BG.SetPosition( new Vector3( 0, 0, 200 ) );
		m_BG.SetVisible( true );
	}

	// 更新
	public override void Update()
	{
		switch (GetPhase())
		{
		case Phase.FadeIn: // フェードイン
			if (IsInitPhase())
			{
				m_ParentScene.SetActiveConnecting( false );
				
				// フェードイン開始
				if (FadeControl.Instance.IsFadeOut())
				{
					// The fade-in starts only if the screen is currently faded out; in either case
					// the else branch waits until no fade is running.
					FadeControl.Instance.FadeIn(0.3f);
				}
			}
			else
			{
				// フェードイン待ち
				if (FadeControl.Instance.IsFade() == false)
				{
					SetPhase(Phase.Terms);
				}
			}
			break;

		case Phase.Terms: // 規約表示
			if( IsInitPhase() )
			{
				// 規約表示フェーズ
				switch( GetPhase() )
				{
				case Phase.Terms:
					// Terms is the only case, so m_PhaseObj is always a Phase_Terms before Init is
					// called on it.
					m_PhaseObj = new Phase_Terms();
					break;
				}
				m_PhaseObj.Init( this );
			}
			else
			{
				// 規約同意フェーズ更新
				m_PhaseObj.Update();
				if( m_PhaseObj.IsFinish() )
				{
					m_PhaseObj.Destroy();
					m_PhaseObj = null;

					// 次のフェーズへ
					SetPhase( m_NextPhase );
				}
			}
			break;

		// フェードアウト開始
		case Phase.FadeOut:
			// If m_NextState is still None, as when StateOut jumps straight to FadeOut, no fade is
			// started and the code below just waits for IsMenuFade to be false.
			if( IsInitPhase() && m_NextState != MenuSceneMain.MenuState.None )
			{
				m_ParentScene.FullFadeOut( 0.2f, 0 );
			}

			// 暗転が終わったらステート遷移
			if( !m_ParentScene.IsMenuFade() )
			{
				// Always requests Logo, whatever m_NextState holds.
				ReqChangeState( MenuSceneMain.MenuState.Logo );
				SetFinishState( true );
				// None falls into the default case, so later Update calls do nothing.
				SetPhase( Phase.None );
			}
			break;

		default:
			break;
		}
	}
	public override void StateOut()
	{
		// Enters FadeOut directly, without a Phase_Terms having set m_NextState.
		SetPhase(Phase.FadeOut);
	}
	public override void Destroy()
	{
		// Destroying the root also removes the background plate and any phase root still parented
		// under it.
		GameObject.Destroy( m_Root );
		m_Root = null;
	}
}
