/*
 * Logs in when the state starts, turns the server's important-notice list into entries, loads each
 * entry's image and mask texture, then shows the entries one window at a time before finishing.
 * Update drives a phase machine: LOGIN polls until the login callback sets m_ConnectFinish and
 * m_NextPhase, LOAD issues one asynchronous load per distinct texture name, LOAD_WAIT counts the
 * callbacks, and CREATE, IN, WAIT and CLOSE move each window in and out. m_Frame is shared by the
 * gap between windows and the open and close timing, so the steps that reset it must run in this
 * order. A failed login shows the server error and hands control to the title state.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class MenuStateLoginBonus : MenuStateBase
{
	//----------------------------------------
	// const.
	//----------------------------------------
	private enum PHASE
	{
		LOGIN,
		LOAD,
		LOAD_WAIT,
		LOAD_ERROR,
		CREATE,
		IN,
		WAIT,
		TIME_WIN,
		EVENT_WIN,
		CLOSE,
		ERROR,
		END = 99,
	};

	private enum TEXT
	{
		TITLE,
		MESSAGE,
		NUM
	};

	/// <summary>
	/// These are frame counts, not seconds; the iTween slides themselves last 0.2 seconds.
	/// </summary>
	private const int OPEN_FRAME = 15;
	private const int CLOSE_FRAME = 25;
	/// <summary>
	/// Gap before a window: a close leaves m_Frame at 25 (CLOSE_FRAME), so CREATE needs 16 more
	/// frames to pass 40.
	/// </summary>
	private const int NEXT_WIN_FRAME = 40;
	private const float VIEW_TEX_SIZE = 640.0f;

	//----------------------------------------
	// member.
	//----------------------------------------
	private PHASE m_NextPhase;

	private GameObject m_Root;
	private MenuPlane m_Window;
	private MenuSprite m_Button;

	private int m_Frame;
	private bool m_Decide;

	private bool m_ConnectFinish = false;

	/// <summary>
	/// One notice entry. image is both the asset name to load and the key into m_TexList; type
	/// "image_only" suppresses the text.
	/// </summary>
	private class InfomationData
	{
		public string type;
		public string image;
		public string text;

		public InfomationData(string ty, string im, string tx)
		{
			type = ty;
			image = im;
			text = tx;
		}
	};
	private List<InfomationData> m_InfoList = new List<InfomationData> ();
	/// <summary>
	/// Index of the next entry to show; advanced as soon as its window is created.
	/// </summary>
	private int m_InfoListIdx = 0;

	/// <summary>
	/// Keys are the asset names to load. Values stay null until a load callback stores the texture
	/// under the loaded object's name.
	/// </summary>
	private Dictionary<string, Texture> m_TexList = new Dictionary<string, Texture>();
	/// <summary>
	/// Counts every load callback, failed ones included, so LOAD_WAIT can tell when all requests
	/// have answered.
	/// </summary>
	private int m_LoadCnt;
	private bool m_IsLoadError;

	public MenuStateLoginBonus(MenuSceneMain parent):
	base(parent)
	{
		CircleMenu.Instance.SetVisible (false);
	}
	~MenuStateLoginBonus()
	{
	}

	/**
	 * 初期化.
	 **/
	public override void Init()
	{
		// ルート作成
		m_Root = new GameObject("State_LoginBonus");
		m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		//ステータスを標準
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.INVISIBLE);
		//戻るキーを解除
		m_ParentScene.SetReturnObjRenderEnable(false);
		//接続アイコン表示.
		m_ParentScene.SetActiveConnecting(true);

		// 初期フェーズ
		this.ReqChangeState(MenuSceneMain.MenuState.DataInit);

		m_InfoListIdx = 0;
		// Starting at NEXT_WIN_FRAME lets the first window open on CREATE's first frame: 40
		// becomes 41, which passes the > 40 test.
		m_Frame = NEXT_WIN_FRAME;
	}

	/**
	 * 更新.
	 **/
	public override void Update()
	{
		switch((PHASE)this.GetPhase())
		{
		// 待機
		case PHASE.LOGIN:
			// The login request is sent only when IsInitPhase is true; later frames only poll
			// m_ConnectFinish, which the response callback sets.
			if (IsInitPhase())
			{
				TipsManager.Instance.SetVisible(false);
				//画面の暗転を解除する
				if(FadeControl.Instance.IsFadeOut())
				{
					FadeControl.Instance.FadeInAnm();
				}

				m_ConnectFinish = false;
				ConnectLogin();
			}
			if(m_ConnectFinish)
			{
				// m_NextPhase is LOAD on success or ERROR on failure; ERROR has no case, so Update
				// idles while the error dialog drives the exit.
				this.SetPhase((int)m_NextPhase);
			}
			break;

		// 情報画像ロード
		case PHASE.LOAD:
			//フェーズ余分に分ける
			SetPhase((int)PHASE.LOAD_WAIT);

			//初期化処理
			m_LoadCnt = 0;
			// Counters and the dictionary are reset here because the Retry button on the resource
			// error dialog comes back to LOAD.
			m_IsLoadError = false;
			m_TexList.Clear();

			//ロードする画像リストを作成
			for(int i = 0; i < m_InfoList.Count; ++i)
			{
				// Each entry adds its image and that image's mask name. AddTexList keeps names
				// distinct, so two notices sharing one image give two keys, not four.
				AddTexList(m_InfoList[i].image);
				AddTexList(TextureImportDatabase.GetMaskFileName(m_InfoList[i].image));
			}

			//接続アイコン表示.
			m_ParentScene.SetActiveConnecting(true);

			// アセットロード
			foreach(KeyValuePair<string,Texture> value in m_TexList)
			{
				// Each callback bumps the counter. A null result marks the whole load as failed;
				// otherwise the texture is stored only if its name matches a requested key.
				AssetBundleManager.LoadResource(value.Key, delegate(Object res) {
					++m_LoadCnt;
					if(res == null)
					{
						m_IsLoadError = true;
					}
					else if(m_TexList.ContainsKey(res.name))
					{
						m_TexList[res.name] = res as Texture;
					}
				}, AssetBundleManager.TYPE.AD_HOC);
			}
			break;

		//ロードの待機
		case PHASE.LOAD_WAIT:
			//読み込み要求数
			int req_num = m_TexList.Count;
			// Waits until every requested name has answered, whether it succeeded or failed.
			if(m_LoadCnt < req_num)
			{
				break;
			}
			//失敗している場合
			if(m_IsLoadError)
			{
				//接続アイコン非表示.
				m_ParentScene.SetActiveConnecting(false);

				SetPhase((int)PHASE.LOAD_ERROR);
				m_ParentScene.GetMenuMessageDialog().PlaySE();
				// Retry returns to LOAD, which rebuilds the list and requests every texture again.
				m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"),
				                                MenuMessageDialog.Type.Retry,
				                                delegate(bool isYes) {
					SetPhase((int)PHASE.LOAD);
					//接続アイコン表示.
					m_ParentScene.SetActiveConnecting(true);
				});
			}
			//問題ない
			else
			{
				m_InfoListIdx = 0;
				SetPhase((int)PHASE.CREATE);
			}
			break;

		// ウィンドウ作成
		case PHASE.CREATE:
			if (IsInitPhase())
			{
				//接続アイコン非表示.
				m_ParentScene.SetActiveConnecting(false);

				// With an empty notice list this ends the state at once. Trace: LOAD requests
				// nothing, LOAD_WAIT sees 0 >= 0, and CREATE reaches END.
				if(m_InfoListIdx >= m_InfoList.Count)
				{
					SetPhase((int)PHASE.END);
				}
			}

			m_Frame ++;
			if(m_Frame > NEXT_WIN_FRAME)
			{
				if(m_InfoListIdx < m_InfoList.Count)
				{
					// The index is advanced before IN. After the last entry closes, CREATE finds
					// the index equal to Count and goes to END.
					InitInfoWindow(m_InfoList[m_InfoListIdx]);
					m_InfoListIdx ++;
					SetPhase((int)PHASE.IN);
				}
				else
				{
					SetPhase((int)PHASE.END);
				}
			}
			break;

		// 開始
		case PHASE.IN:
			// IsOpenEndSprite counts from OpenSprite's reset of m_Frame, so IN lasts 15 frames.
			if (IsOpenEndSprite())
			{
				SetPhase((int)PHASE.WAIT);
			}
			break;

		// 待機
		case PHASE.WAIT:
			// m_Decide comes from the touch callback. Setting m_NextPhase to CREATE sends CLOSE
			// back for the next entry.
			if (m_Decide)
			{
				m_Frame = 0;
				CloseSprite();
				m_NextPhase = PHASE.CREATE;
				SetPhase((int)PHASE.CLOSE);
			}
			break;

			
		// 終了中
		case PHASE.CLOSE:
			if (IsCloseEndSprite())
			{
				// The window is destroyed only after the close frames have been counted, once its
				// slide has had time to finish.
				DestroySprite();
				SetPhase((int)m_NextPhase);
			}
			break;

		// 終了
		case PHASE.END:
			// While the phase stays END, the finish flag is raised again on every frame.
			this.SetFinishState(true);
			SetPhase((int)PHASE.END);
			break;

		default:
			break;
		}
	}

	/**
	 * ステート終了要求.
	 **/
	public override void StateOut()
	{
		// Jumping to END makes the next Update raise the finish flag.
		SetPhase((int)PHASE.END);
	}

	/**
	 * 後始末.
	 **/
	public override void Destroy()
	{
		// Destroying the root also removes any window still parented to it.
		Object.Destroy(m_Root);
		m_Root = null;
	}

	/**
	 * ウィンドウ開く.
	 **/
	private void OpenSprite()
	{
		// Slides the window from local x 639, set in InitInfoWindow, to 0. The m_Frame reset makes
		// IsOpenEndSprite measure from this point.
		iTween.MoveTo(m_Window.gameObject, iTween.Hash("x", 0,
		                                               "islocal", true,
		                                               "easeType", "easeOutExpo",
		                                               "loopType", "none",
		                                               "time", 0.2f ) );
		m_Frame = 0;
	}

	/**
	 * ウィンドウ閉じる.
	 **/
	private void CloseSprite()
	{
		// Slides the window off to the left at -639 and restarts the frame count for
		// IsCloseEndSprite.
		iTween.MoveTo(m_Window.gameObject, iTween.Hash("x", -639,
		                                               "islocal", true,
		                                               "easeType", "easeOutExpo",
		                                               "loopType", "none",
		                                               "time", 0.2f ) );
		m_Frame = 0;
	}
	
	/**
	 * アニメーション終了チェック.
	 **/
	private bool IsOpenEndSprite()
	{
		m_Frame ++;
		// The counter is clamped at OPEN_FRAME, so once the limit is reached later calls keep
		// returning true.
		if(m_Frame >= OPEN_FRAME)
		{
			m_Frame = OPEN_FRAME;
			return true;
		}
		return false;
	}

	/**
	 * 閉じるアニメーション終了チェック.
	 **/
	private bool IsCloseEndSprite()
	{
		m_Frame ++;
		if(m_Frame >= CLOSE_FRAME)
		{
			m_Frame = CLOSE_FRAME;
			return true;
		}
		return false;
	}

	/**
	 * ウィンドウ破棄.
	 **/
	private void DestroySprite()
	{
		Object.Destroy(m_Window.gameObject);
		m_Window = null;
	}

	/**
	 * 情報ウィンドウ作成.
	 **/
	private void InitInfoWindow(InfomationData info)
	{
		// ウィンドウ
		m_Window = MenuSceneMain.InstantiateMenuPlane().GetComponent<MenuPlane>();
		// Both names were added as keys in LOAD, so both lookups find an entry for any notice in
		// m_InfoList.
		m_Window.SetTexture(m_TexList[info.image], m_TexList[TextureImportDatabase.GetMaskFileName(info.image)]);
		m_Window.SetSize(VIEW_TEX_SIZE, VIEW_TEX_SIZE);
		m_Window.transform.parent = m_Root.transform;
		// Starts off-screen to the right so OpenSprite can slide it in.
		m_Window.transform.localPosition = new Vector3(639, 0.0f, -1);
		m_Window.CreateCollision("EventYes");
		// A touch on the window's collision is routed to YesTouchEndedProc.
		m_Window.m_TouchEndedProc = YesTouchEndedProc;

		// "image_only" shows the picture alone; any other type adds centred text.
		if(info.type == "image_only")
		{
		}
		else
		{
			// メッセージ
			MenuText msg = MenuSceneMain.InstantiateMenuText(m_Window.gameObject).GetComponent<MenuText>();
			msg.transform.localPosition = new Vector3(0.0f, -145.0f, -10.0f);
			msg.SetAlignment (TextAlignment.Center);
			msg.SetAnchor (TextAnchor.MiddleCenter);
			msg.SetText (info.text);
		}

		// Cleared here so that the tap which closed the previous window does not close this one at
		// once.
		m_Decide = false;

		OpenSprite();
	}
	

	
	/**
	 * 決定ボタン押した.
	 **/
	private void YesTouchEndedProc(MenuSpriteBase sprite,TouchScreen.TouchState state)
	{
		// Only the Ended touch state counts as a decision.
		if(state == TouchScreen.TouchState.Ended)
		{
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			m_Decide = true;
		}
	}
	
	#region login
	//-----------------------------------
	// ログイン処理
	//-----------------------------------
	private bool ConnectLogin()
	{
		// ログインパケット送信
		new ConnectLogin(m_ParentScene, delegate( ConnectBase connect, ResponseData response ) {
			
			if (response.result)
			{
				JsonData reponseJson = response.data.ToObject ();
				
				// The list is rebuilt from this response. Notices missing template_type or
				// image_id are dropped; an empty text is allowed.
				m_InfoList.Clear();
				
				// お知らせ
				JsonData notice = reponseJson.GetField ("ImportantNoticeData");
				// A missing or None-typed notice field leaves the list empty, and the state then
				// finishes without showing any window.
				if (notice != null && notice.GetJsonType () != JsonType.None) {
					for (int i = 0; i < notice.Count; i++) {
						JsonData info = notice [i];
						string noticeType = string.Empty;
						string noticeTexture = string.Empty;
						string noticeText = string.Empty;
						JsonData field = info.GetField ("template_type");
						if (field != null) {
							noticeType = field.ToString ();
						}
						field = info.GetField ("image_id");
						if (field != null) {
							noticeTexture = field.ToString ();
						}
						field = info.GetField ("text");
						if (field != null) {
							noticeText = field.ToString ();
						}
						
						if (noticeType != string.Empty && noticeTexture != string.Empty) {
							m_InfoList.Add (new InfomationData (noticeType, noticeTexture, noticeText));
						}
					}
				}
				
				m_NextPhase = PHASE.LOAD;
				m_ConnectFinish = true;
			}else{
				if(m_ParentScene.IsTutorialNow())
				{
					// During the tutorial the screen is faded in before the error dialog appears.
					m_ParentScene.FullFadeIn(0.2f, 0.0f);
				}

				m_ParentScene.GetMenuMessageDialog().PlaySE();
				// OK hides the connecting icon, requests the Title state, fades out and calls
				// StateOut to reach END.
				m_ParentScene.DispMessageDialog(response.error,
				                                MenuMessageDialog.Type.Ok,
				                                delegate(bool isYes) {
					//接続アイコン非表示.
					m_ParentScene.SetActiveConnecting(false);
					ReqChangeState(MenuSceneMain.MenuState.Title);
					m_ParentScene.MenuFadeOut(0.2f, 0.0f);
					StateOut();
				});
				m_NextPhase = PHASE.ERROR;
				m_ConnectFinish = true;
			}
		} );
		
		// Update ignores this return value and polls m_ConnectFinish instead.
		return m_ConnectFinish;
	}
	#endregion
	
	/**
	 * テクスチャリスト追加.
	 **/
	private void AddTexList(string filename)
	{
		if(m_TexList == null)
		{
			return;
		}
		// A name already present has its value reset to null instead of being added again, which
		// Dictionary.Add would reject with an exception.
		if(m_TexList.ContainsKey(filename))
		{
			m_TexList[filename] = null;
		}
		else
		{
			m_TexList.Add(filename, null);
		}
	}
}
