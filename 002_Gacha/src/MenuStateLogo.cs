/*
 * Runs the startup sequence: a black backdrop, an optional caution image, logo screens and an
 * optional purchase restore, then a request for the next menu state. Load decides between two
 * paths by whether PlayerPrefs holds a "uuid" key. Without the key, the caution image is shown and
 * then RegisterAgreement is requested. With it, two logos and the restore check run, and then
 * Opening is requested along with its BGM. Update is a phase machine: most phases do their setup
 * when IsInitPhase is true, use m_SubPhase for the steps inside a phase, and wait on the parent's
 * fade between steps. Restore results arrive through BillingManager callbacks registered in
 * RestoreExec, and these move the phase to RestoreSuccess or RestoreError.
 */
using System;
using UnityEngine;

public class MenuStateLogo : MenuStateBase
{
	// Fields
	private bool m_SkipOk = false;
	/// <summary>
	/// Set by the restore failure callback. The action-complete callback reports success only while
	/// this is empty.
	/// </summary>
	private string m_ErrorStr = string.Empty;
	private bool m_MemSizeLow = false;
	/// <summary>
	/// The order is relied on: Logo1 advances by GetPhase() + 1 to Logo2, and Logo2 + 1 is
	/// RestoreCheck.
	/// </summary>
	private enum Phase
	{
		MemSmall = 0,          // メモリwarningが出てたら
		OSVersionCheck,        // OSバージョンチェック
		Caution,               // 注意画面表示
		Caution_Out,		   // フェード開始
		AppVersionCheck,       // アプリバージョンチェック
		DataUpdateCheck,       // データ更新チェック
		DataUpdateMain,        // データ更新
		StorageCheck,		   // データ書き込みチェック
		StorageError,		   // データ書き込みエラー
		Logo1,                 // ロゴ1（startup）表示
		Logo2,                 // ロゴ2（api link）表示
		RestoreCheck,          // リストア要求チェック
		RestoreGetProductList, // リストアプロダクトリスト取得
		RestoreExec,           // リストア実行
		RestoreSuccess,        // リストア成功
		RestoreError,          // リストア失敗
		NextScene,             // 次のシーンへ
	}

	private GameObject m_Root;
	private GameObject m_PhaseRoot;
	//白いやつ
	private ColorPlate m_Bg;
	//ロゴに出るやつ
	private MenuPlane m_Plane;
	//注意書きに出るやつ
	private MenuPlane m_Caution;
	/// <summary>
	/// Step within the current phase; phases that use it reset it to 0 on their first pass.
	/// </summary>
	private int m_SubPhase;
	/// <summary>
	/// Fade-out length: 0.5 seconds after a timeout, 0.2 seconds after a tap.
	/// </summary>
	private float m_FadeSec;
	private float m_StartSec;
	private bool m_HasUUID;
	//スキップ飛ばしたかどうか
	private bool m_Skip;
	// Methods
	public MenuStateLogo(MenuSceneMain parent) : base(parent)
	{
	}

	~MenuStateLogo()
	{
	}
	
	public override void Destroy()
	{
		UnityEngine.Object.Destroy(m_Root);
		this.m_Root = null;
	}
	
	public override void Init()
	{
		// Load overwrites this from PlayerPrefs straight away.
		m_HasUUID = true;
		m_Skip = false;
		CircleMenu.Instance.SetVisible(false);
		//ステータスを標準
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.INVISIBLE);
		//戻るキーを解除
		m_ParentScene.SetReturnObjRenderEnable(false);
		this.Load();
	}
	
	private void Load()
	{
		m_Root = new GameObject("State_Logo");
		m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);

		// A black plate behind everything, at z 50, fills the screen between images.
		m_Bg = ColorPlate.Create(m_Root, "ColorPlate");
		m_Bg.SetPosition(new Vector3(0f, 0f, 50f));
		m_Bg.SetColor(Color.black);
		m_Bg.SetSize(649f, 1146f);
		m_Bg.SetVisible(true);

		//注意画像作成
		//UUIDがないかで判断する
		m_HasUUID = PlayerPrefs.HasKey("uuid");
		// Without the key, the caution plane is built here; the Caution phase later moves it under
		// its own root.
		if(m_HasUUID == false)
		{
			m_Caution = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			
			m_Caution.transform.parent = m_Root.transform;
			m_Caution.transform.localPosition = new Vector3(0, 0, 0);
			
			m_Caution.SetTexture(Resources.Load("image/other/caution") as Texture);
			m_Caution.SetSize(639, 1136);
		}

		//メモリ足らない警告の判定
		m_MemSizeLow = false;
		if (this.m_MemSizeLow)
		{
			this.SetPhase((int)Phase.MemSmall);
		}
		else
		{
			this.SetPhase((int)Phase.OSVersionCheck);
		}
	}

	/// <summary>
	/// Called when the action-complete callback reports a restore with no failure message.
	/// </summary>
	public void BillingRestoreComplete()
	{
		MenuSceneBase.PrintLog("MenuStateLogo BillingRestoreComplete()");
	}
	
	/// <summary>
	/// Hides the purchase dialog opened in RestoreExec and moves on to RestoreSuccess.
	/// </summary>
	public void BillingRestoreSuccess(string pid)
	{
		MenuSceneBase.PrintLog("MenuStateLogo BillingRestoreSuccess(string pid)");
		
		m_ParentScene.HideMessageDialog();
		SetPhase((int)Phase.RestoreSuccess);
	}
	
	public void BillingRestoreFailed(BillingManager.ERROR_CODE code, string error)
	{
		MenuSceneBase.PrintLog("MenuStateLogo Restore Failed : ERROR " + code + " " + error );
		
		m_ParentScene.HideMessageDialog();
		
		// While the restore flag is still enabled, the failure leads to the Retry dialog.
		// Otherwise it is treated as success and startup continues.
		if(BillingManager.IsEnableRestoreFlag())
		{
			SetPhase((int)Phase.RestoreError);
		}
		else
		{
			// スキップフェーズが渡ったらエラーも出さないようにする
			SetPhase((int)Phase.RestoreSuccess);
		}
	}

	private void SetNextMenuState()
	{
		// Opening and BGM_013 with the key; RegisterAgreement without it.
		if(m_HasUUID == true)
		{
			ReqChangeState(MenuSceneMain.MenuState.Opening);
			SoundPlayer.GetInstance().playBGM(Sound.BGM.BGM_013, true);
		}
		else
		{
			ReqChangeState(MenuSceneMain.MenuState.RegisterAgreement);
		}

		// StateOut raises the finish flag, so this state ends once the next one is requested.
		this.StateOut();
	}
	
	public override void StateOut()
	{
		this.SetFinishState(true);
	}
	
	public override void Update()
	{
		switch (((Phase)this.GetPhase()))
		{
			case Phase.OSVersionCheck:
				if (this.IsInitPhase())
				{
					int requiredOSMinorversion = 0;
					// Devices whose major OS version is below 4 get a dialog whose OK quits the
					// app; the phase stays here in the meantime.
					requiredOSMinorversion = 4;
					// OSチェック
					if (UtilityFunc.GetOSMajorVersion() >= requiredOSMinorversion)
					{
						// OKなら次へ
						if(m_HasUUID == true)
						{
							// With the key, the logos come next; without it, the caution screen
							// does.
							SetPhase((int)Phase.Logo1);
						}
						else
						{
							SetPhase((int)Phase.Caution);
						}
					}
					else
					{
						// NGならダイアログだして終了
						m_ParentScene.DispMessageDialog(
							"この端末のOSバージョンは\n本アプリに対応していません\nアプリを終了します",
							MenuMessageDialog.Type.Ok,
							delegate(bool isYes) {
								Application.Quit();
							}
						);
					}
				}
				break;

			case Phase.Caution:
				//フェーズの初期化
				if (this.IsInitPhase())
				{
					//注意フェーズ初期化
					m_SubPhase = 0;
					//ボタン押したかどうか
					m_SkipOk = false;
					//文字盤のフェードインアウトの速度
					m_FadeSec = 0.5f;
					//ルートオブジェクト作成
					m_PhaseRoot = new GameObject("Phase_Caution");
					// The caution plane is moved under a phase root so that one Destroy removes
					// the whole screen.
					m_PhaseRoot.transform.parent = m_Root.transform;
					
					//動的に作成した注意画像を親に付ける
					m_Caution.transform.parent = m_PhaseRoot.transform;
				}
				
				switch (m_SubPhase)
				{
					// After 4 seconds the fade starts at 0.5 seconds. A tap after 2 seconds starts
					// it at 0.2 seconds. If both hold on the same frame, the tap's 0.2 wins
					// because it is checked second.
					case 0:
						//４秒経過したら勝手にフェードアウトする
						if (GetPhaseSec() > 4.0f)
						{
							m_FadeSec = 0.5f;
							m_SubPhase = 1;
						}
						//ただし２秒以降はタップしたら速くフェードアウトされる
						if (GetPhaseSec() > 2.0f)
						{
							if (TouchScreen.Instance.GetTouchCount() > 0)
							{
								//フェードアウト速く
								m_FadeSec = 0.2f;
								m_SubPhase = 1;
							}
						}
						break;
						
					// Starts the fade-out exactly once, then waits in step 2.
					case 1:
						m_ParentScene.SetMenuFadeColor(MenuSceneMain.MenuFadeColor.Black);
						m_ParentScene.FullFadeOut(m_FadeSec, 0);
						m_SubPhase = 2;
						break;
						
					// Caution ends by requesting the next state directly, so the logo and restore
					// phases never run on this path.
					case 2:
						//完全に黒い絵が出たら注意書きの画面を削除して、次のメニューに移る
						if (!m_ParentScene.IsMenuFade())
						{
							//削除
							if(m_PhaseRoot != null)
							{
								UnityEngine.Object.Destroy(m_PhaseRoot);
								m_PhaseRoot = null;
							}
							//ステート移動
							SetNextMenuState();
						}
						break;
				}
				
				break;
			case Phase.AppVersionCheck:
				if (this.IsInitPhase())
				{
					this.m_SubPhase = 0;
				}

				switch (this.m_SubPhase)
				{
					// Each step takes one frame: 0 moves to 1, and 1 moves on to DataUpdateCheck,
					// which then reaches Logo1 the same way.
					case 0:
					{
						this.m_SubPhase = 1;
						break;
					}

					case 1:
					{
						//バージョンチェック
						this.SetPhase((int)Phase.DataUpdateCheck);
						break;
					}
					case 2:
					{
						m_ParentScene.DispMessageDialog("最新のアプリケーションを\nダウンロードしてください",
							MenuMessageDialog.Type.Ok,
							delegate(bool isYes) {
							this.m_SubPhase = 0;
						});
						break;
					}
				}
				break;

			case Phase.DataUpdateCheck:
			{
				if (this.IsInitPhase())
				{
					this.m_SubPhase = 0;
				}

				switch (this.m_SubPhase)
				{
					case 0:
					{
						//データ更新あるので
						this.m_SubPhase = 1;
						
						break;
					}

					case 1:
					{
						this.SetPhase((int)Phase.Logo1);
						break;
					}

					case 2:
					{
						m_ParentScene.DispMessageDialog("更新データをダウンロードします",
							MenuMessageDialog.Type.Ok,
							delegate(bool isYes) {
							// OK goes to the quit dialog in step 3 when a storage error is
							// reported; otherwise it moves to DataUpdateMain.
							if(this.IsStorageError())
							{
								this.m_SubPhase = 3;
							}
							else
							{
								this.SetPhase((int)Phase.DataUpdateMain);
							}
						});
						break;
					}

					case 3:
					{
						m_ParentScene.DispMessageDialog("端末の容量が不足しています\n十分な空き容量を確保して再度お試しください\nアプリを終了します",
							MenuMessageDialog.Type.Ok,
							delegate(bool isYes) {
							Application.Quit();
						});
						break;
					}
				}
				break;
			}
			case Phase.Logo1:
			case Phase.Logo2:
				if (this.IsInitPhase())
				{
					// One plane is created on the first logo and reused for the second; only its
					// texture changes.
					if (this.m_Plane == null)
					{
						this.m_Plane = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
						this.m_Plane.transform.parent = this.m_Root.transform;
						this.m_Plane.transform.localPosition = new Vector3(0f, 0f, 0f);
					}

					if (this.GetPhase() == (int)Phase.Logo1)
					{
						// Logo1 also sends the app-open and launch tracking events.
						this.m_Plane.SetTexture(Resources.Load("image/other/logo1") as Texture);
						//AdXトラッキング定型イベント
						AdXTracking.reportAppOpen("YOUR_ADX_CLIENT_ID", "YOUR_APP_STORE_ID");
						AdXTracking.SendAdXEvent("YOUR_ADX_CLIENT_ID", "Launch", string.Empty, string.Empty);
					}
					else
					{
						this.m_Plane.SetTexture(Resources.Load("image/other/logo2") as Texture);
					}

					this.m_SubPhase = 0;
				}

				switch (this.m_SubPhase)
				{
					case 0:
					{
						//ロゴのフェード
						this.m_ParentScene.FullFadeIn(0.5f);
						// Step 1 waits while IsMenuFade reports the fade-in still running.
						this.m_SubPhase = 1;
						break;
					}

					case 1:
					{
						//フェードが終わったら待機
						if (this.m_ParentScene.IsMenuFade())
						{
							break;
						}
						// After the fade, a tap after 0.6 phase seconds fades out in 0.2 seconds
						// and sets skip. Otherwise the fade-out starts after 3 seconds, taking
						// 0.5.
						if (this.GetPhaseSec() > 3.0f)
						{
							//3秒経ったら終わり
							m_FadeSec = 0.5f;
							this.m_SubPhase = 2;
						}
						if ( GetPhaseSec() > 0.6f )
						{
							if ( TouchScreen.Instance.GetTouchCount() > 0 )
							{
								//タップが来たらフェード速くしてスキップへ
								m_FadeSec = 0.2f;
								this.m_SubPhase = 2;
								// Passes "skip" = "true" on to the next state.
								this.m_ParentScene.SetGiveStateParam("skip", "true");
								this.m_Skip = true;
							}
						}
						break;
					}

					case 2:
					{
						// 一旦黒でフェードアウト
						if (this.GetPhase() == (int)Phase.Logo1)
						{
							this.m_ParentScene.SetMenuFadeColor(MenuSceneMain.MenuFadeColor.Black);
						}
						if (this.GetPhase() == (int)Phase.Logo2)
						{
							this.m_ParentScene.SetMenuFadeColor(MenuSceneMain.MenuFadeColor.Black);
						}
						this.m_ParentScene.FullFadeOut(m_FadeSec);
						this.m_SubPhase = 3;
						break;
					}

					case 3:
					{
						// 次へ
						if (!this.m_ParentScene.IsMenuFade())
						{
							//スキップの場合は分割させたあとの起動シーンは飛ばしてしまう
							if(this.m_Skip == true)
							{
								// A skip from Logo1 jumps straight to RestoreCheck past Logo2.
								// Without a skip, Logo1 + 1 is Logo2 and Logo2 + 1 is
								// RestoreCheck.
								this.SetPhase((int)Phase.RestoreCheck); 
							}
							else
							{
								this.SetPhase(this.GetPhase() + 1);
							}
						}
						break;
					}
				}
				break;

			case Phase.RestoreCheck:
				// Waits for the fade before checking whether a restore is requested.
				if (!this.m_ParentScene.IsMenuFade())
				{
					if(BillingManager.IsEnableRestoreFlag())
					{
						Debug.Log("Restore Flg On !");
						this.SetPhase((int)Phase.RestoreGetProductList);
					}
					else
					{
						Debug.Log("Not Restore...");
						this.SetPhase((int)Phase.NextScene);
					}
				}
				break;
			
			case Phase.NextScene:
				if (this.IsInitPhase())
				{
					this.SetNextMenuState();
				}
				break;

			case Phase.RestoreGetProductList:
				if( this.IsInitPhase() )
				{
					// The product table is built and handed to BillingManager before any restore
					// request; Retry in RestoreError comes back here.
					BillingItemData.InitBillingDataList();
					BillingManager.SetItemList(BillingItemData.BillingDataTable);
					SetPhase( (int)Phase.RestoreExec );
				}
				break;

			case Phase.RestoreExec:
				if( IsInitPhase() )
				{
					m_ErrorStr = string.Empty;
					// All three callbacks are registered before SendRestoreRequest, so no answer
					// can arrive unhandled.
					BillingManager.SetCallbackFuncOnRestore ( delegate( string purchase ){
							BillingRestoreSuccess(purchase);
							SetPhase( (int)Phase.RestoreSuccess );
					});
					BillingManager.SetCallbackFuncOnActionComplete( delegate() {
						
						// Completion counts as success only if no failure message was recorded and
						// the phase has not already become RestoreError.
						if( m_ErrorStr == string.Empty )
						{
							if( GetPhase() != (int)Phase.RestoreError )
							{
								m_ParentScene.HideMessageDialog();
								BillingRestoreComplete();
								SetPhase( (int)Phase.RestoreSuccess );
							}
						}
					});
					BillingManager.SetCallbackFuncOnFailed( delegate( BillingManager.ERROR_CODE code , string error ){
							m_ErrorStr = error;
							BillingRestoreFailed(code,error);
							SetPhase( (int)Phase.RestoreError );
					});
					
					BillingManager.SendRestoreRequest();
					
					//form大変残しておくので隠す
					m_Root.SetActive(false);
					
					// The purchase dialog stays up while the logo root is hidden; the success and
					// failure handlers close it.
					m_ParentScene.DispMessageDialog("購入情報を確認中です",
						MenuMessageDialog.Type.Purchase,
						delegate( bool isRetry ){
						});
				}
				// If no answer arrives within 15 seconds of entering RestoreExec, the state moves
				// to the error dialog.
				if( GetPhaseSec() > 15.0f )
				{
					SetPhase( (int)Phase.RestoreError );
				}
				break;

			// A successful restore goes straight to NextScene.
			case Phase.RestoreSuccess:
				//とりあえず飛ばす
				SetPhase( (int)Phase.NextScene );
				break;

			case Phase.RestoreError:
				if( IsInitPhase() )
				{
					// Retry reloads the product list and sends the restore request again.
					m_ParentScene.DispMessageDialog("購入情報の確認ができませんでした\n通信環境の良いところでリトライして下さい",
						MenuMessageDialog.Type.Retry,
						delegate( bool isRetry ){
							SetPhase( (int)Phase.RestoreGetProductList );
					});
				}
				break;
				
			case Phase.MemSmall:
				if (this.IsInitPhase())
				{
					// After the low-memory dialog, startup continues with the caution screen.
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_alert_memory_less"),
					                                MenuMessageDialog.Type.Ok,
					                                delegate(bool isYes) { this.SetPhase((int)Phase.Caution);});
				}
				break;
			
			case Phase.StorageError:
				break;
		}
	}
	
	// Private methods
	private bool IsStorageError()
	{
		return false;
	}
}
