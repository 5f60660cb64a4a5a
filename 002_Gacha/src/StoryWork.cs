/*
 * Plays one story scene as a MonoBehaviour state machine. Init starts loading the story data and
 * registers a touch area. Update then polls the data load and the resource preload, and parks in
 * WAIT with IsReady true until SetMode(PLAY) plays the frame-in animation. During PLAY each frame
 * calls StoryPlaying, which takes every step through START, IN, PLAY, OUT and NEXT, loading
 * resources, fading background and characters, typing the message through AutoMessage and choosing
 * BGM. Bracket tags in a message trigger siren, quake, shake, sound or wait effects, held in
 * QuakeParam fields and applied at the end of each StoryPlaying call.
 */
using UnityEngine;

public class StoryWork : MonoBehaviour
{
	///フェードアウト時間
	private const float BG_FADE_INTERVAL = 1.0f;
	///フェードアウト時間
	private const float CHARA_FADE_INTERVAL = 0.5f;
	///メッセージを進めるフレーム単位
	private const int MES_FRAME_INTERVAL = 1;

	public enum MODE
	{
		///再生
		PLAY,
		///一時停止
		PAUSE,
		///スキップ
		SKIP,
	}

	private enum STATE
	{
		///初期化
		INIT,
		///ストーリーロード中
		STORY_LOAD,
		///リソースロード中
		RES_LOAD,
		///待機
		WAIT,
		///再生演出イン
		PLAY_IN,
		///タイトルイン
		TITLE_IN,
		///タイトル待機
		TITLE_WAIT,
		///タイトルアウト
		TITLE_OUT,
		///再生
		PLAY,
		///一時停止
		PAUSE,
		///エラー
		ERROR,
		///終了
		END,
	}

	private enum STORY
	{
		///なし
		NONE,
		///開始待ち
		START,
		///イン演出
		IN,
		///会話中
		PLAY,
		///アウト演出
		OUT,
		///次のステップに移行
		NEXT,
		///終了
		FINISH,
	}

	/// <summary>
	/// Registered in Init, polled during the PLAY sub-state and removed in OnDestroy.
	/// </summary>
	private const string MES_TOUCH_NAME = "MessageTouch";

	private STATE m_State;
	private STORY m_StoryState;
	private int m_PlayStoryId;

	private StoryData m_StoryData;
	private StoryResData m_StoryResData;
	private bool m_Ready;

	private QuakeParam m_QuakeParam;
	private QuakeParam m_ScreenParam;
	private SoundSource m_QuakeSE;
	private SoundSource m_ScreenSE;

	private MenuMessageDialog m_MessageDialog;

	private bool m_SkipOff;

	/// <summary>
	/// Set on a Began touch and consumed on Ended, so a tap counts only if both ends were seen in
	/// the PLAY sub-state.
	/// </summary>
	private bool		m_MessageTouch;
	
	/// <summary>
	/// Also the per-frame power decrement for SIREN_END: starting from 0.2, the filter reaches zero
	/// after 20 updates.
	/// </summary>
	private const float TITLE_FADE_INTERVAL = 0.01f;
	private const float TITLE_WAIT = 120.0f;

	///タイトルアルファ値
	private float m_TitleAlpha;
	///再生フレーム数
	private int m_TitleFrame;
	///ステップインデックス
	private int m_StepIndex;
	///ステップフレーム
	private int m_StepFrame;
	///ステップ会話文字単位
	private int m_StepMessageCnt;
	///ステップ会話文字単位ウエイト
	private int m_StepMessageWaitCnt;
	///ステップ会話文字単位スキップフラグ
	private bool m_StepMessageSkip;
	///入力待ちフラグ
	private bool m_StepInputWait;

	// Use this for initialization
	private void Awake()
	{
		m_State = STATE.INIT;
		m_StoryState = STORY.NONE;
		m_PlayStoryId = -1;
		m_StoryData = new StoryData();
		// m_StoryData must exist first because it is handed by ref to StoryResData.
		m_StoryResData = new StoryResData(this.gameObject, ref m_StoryData);
		m_Ready = false;

		m_StepIndex = 0;
		m_SkipOff = false;

		m_TitleAlpha = 0;
		m_TitleFrame = 0;
		m_StepFrame = MES_FRAME_INTERVAL;
		m_StepMessageCnt = 0;
		m_StepMessageWaitCnt = 0;

		// The dialog is moved to the Top layer so load-error messages show above the scene.
		m_MessageDialog = MenuSceneBase.InstantiateMessageDialog(this.gameObject, "MenuMassageDialog").GetComponent<MenuMessageDialog>();
		UtilityFunc.SetLayerRecursively(m_MessageDialog.gameObject, LayerMask.NameToLayer("Top"));
	}

	// Update is called once per frame
	private void Update()
	{
		switch (m_State)
		{
		// The data load coroutine is started by Init, not here; this state only hands over to
		// polling.
		case STATE.INIT:
			//モード設定してロード開始
			m_State = STATE.STORY_LOAD;
			break;
		case STATE.STORY_LOAD:
			if (m_StoryData.IsLoaded()) {
				m_State = STATE.RES_LOAD;
				Debug.Log("LoadComplete");
			} else if (m_StoryData.IsLoadError()) {
				m_State = STATE.ERROR;
				// The dialog callback sets m_Ready as well as END, so a caller waiting on IsReady
				// proceeds and IsPlayEnd then reports true.
				m_MessageDialog.DispMideum(string.Empty, StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok, (bool isYes)=>{
					m_Ready = true;
					m_State = STATE.END;
				});
			}
			break;
		case STATE.RES_LOAD:
			// Polled every frame until FINISH or ERROR; when not finished, the ERROR branch calls
			// it a second time in the same frame.
			if( m_StoryResData.PreResourceLoad() == StoryResData.LOAD.FINISH ) {
				m_Ready = true;
				m_State = STATE.WAIT;
				Debug.Log("ResLoadComplete");
			} else if( m_StoryResData.PreResourceLoad() == StoryResData.LOAD.ERROR ) {
				m_State = STATE.ERROR;
				m_MessageDialog.DispMideum(string.Empty, StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok, (bool isYes)=>{
					m_Ready = true;
					m_State = STATE.END;
				});
			}
			break;
		// Stays here until SetMode(PLAY) moves to PLAY_IN.
		case STATE.WAIT:
			//SetModeあり待ち
			break;
		case STATE.PLAY_IN:
			MenuSprite frame = m_StoryResData.GetFrame();
			// Waits for the frame-in animation to stop, then loops it and begins loading step 0
			// before playing.
			if( frame != null && frame.IsAnimPlaying() == false ) {
				m_StoryResData.FrameLoop();
				m_StoryState = STORY.START;
				StartCoroutine(m_StoryResData.ChangeLoad(0, m_SkipOff));
				m_State = STATE.PLAY;
			}
			break;
		case STATE.PLAY:
			// StoryPlaying returns true only from its FINISH sub-state.
			if (StoryPlaying()) {
				m_State = STATE.END;
			}
			break;
		case STATE.PAUSE:
			//SetModeあり待ち
			break;
		case STATE.END:
			//終了してたら何もしない
			break;
		}
	}

	public bool IsLoadError()
	{
		if (m_StoryData != null && m_StoryData.IsLoadError()) {
			return true;
		}
		// Resource errors count too, so this can turn true after the story data itself loaded
		// fine.
		if (m_StoryResData != null && m_StoryResData.PreResourceLoad() == StoryResData.LOAD.ERROR) {
			return true;
		}
		return false;
	}

	//破棄
	private void OnDestroy()
	{
		if( m_QuakeParam != null ) {
			m_QuakeParam = null;
		}
		if(m_QuakeSE != null)
		{
			m_QuakeSE.Stop();
			Object.Destroy(m_QuakeSE.gameObject);
			m_QuakeSE = null;
		}
		if(m_ScreenSE != null)
		{
			m_ScreenSE.Stop();
			Object.Destroy(m_ScreenSE.gameObject);
			m_ScreenSE = null;
		}
		// Checked with Unity's object truth test, which is false for a null or destroyed manager
		// during teardown.
		TouchCollisionManager temp = TouchCollisionManager.Instance;
		if (temp && temp.IsExistCollision(MES_TOUCH_NAME)) {
			temp.Remove(MES_TOUCH_NAME);
		}
		
	}

	public void Init(int story_id)
	{
		m_PlayStoryId = story_id;
		StartCoroutine(m_StoryData.Load(m_PlayStoryId));
		// Touch area starts at (0, 200) and is 640 by 460.
		Rect areaTouch = new Rect(0f, 200f, 640f, 460f);
		TouchCollisionManager.Instance.CreateCollisionRect(this.gameObject, MES_TOUCH_NAME, new Vector2 (areaTouch.x, areaTouch.y), new Vector2 (areaTouch.width, areaTouch.height));
	}

	public bool IsReady()
	{
		return m_Ready;
	}

	//終了済み判定
	public bool IsPlayEnd()
	{
		return (m_State == STATE.END);
	}
	//指示モード設定
	public void SetMode(MODE mode)
	{
		// Calls before loading finishes, or before an error dialog is closed, are ignored.
		if( m_Ready == false ) {
			Debug.LogError("SetMode: Not Story Ready");
			return;
		}

		switch (mode) {
		case MODE.PLAY:
			// PLAY resumes from PAUSE only if a step was started; otherwise it starts the frame-in
			// unless the state already lies between PLAY_IN and PLAY, so WAIT, PAUSE, ERROR and
			// END all restart it.
			if( m_State == STATE.PAUSE && m_StoryState != STORY.NONE ) {
				m_State = STATE.PLAY;
			} else {
				if( m_State < STATE.PLAY_IN || STATE.PLAY < m_State ) {
					//演出再生
					m_StoryResData.FrameIn();
					m_State = STATE.PLAY_IN;
				}
			}

			break;
		case MODE.PAUSE:
			m_State = STATE.PAUSE;
			break;
		case MODE.SKIP:
			// SKIP jumps straight to END, so StoryPlaying and its FINISH sub-state no longer run.
			m_State = STATE.END;
			break;
		}
	}

	public int GetStepID()
	{
		return m_StoryData.GetStep (m_StepIndex).id;
	}

	public void SetStepID(int id)
	{
		//保持してるインデックスよりも検索して見つからなかったらインデックスを1つ進めて強制で読み込み
		bool found = false;
		// Steps before the current index are never matched, so asking for an earlier id advances
		// by one instead.
		for( int i = m_StepIndex; i < m_StoryData.GetStepMax(); ++i ) {
			if( m_StoryData.GetStep(i).id == id ) {
				m_StepIndex = i;
				found = true;
				break;
			}
		}
		if( !found ) {
			m_StepIndex += 1;
		}
		// Restarts the chosen step from START, redoing its resource load, fades and message
		// typing.
		m_StoryState = STORY.START;
		StartCoroutine(m_StoryResData.ChangeLoad(m_StepIndex, m_SkipOff));
	}

	public void SetStoryName(string title)
	{
		m_StoryData.SetStoryName (title);
		m_StoryResData.SetStoryName (title);
	}

	public void SetSkipOff()
	{
		m_SkipOff = true;
	}

	//ストーリー再生
	private bool StoryPlaying()
	{
		bool	ret = false;
		// Called every frame in every sub-state, but its result only serves as an advance trigger
		// in PLAY.
		bool	scroll_end = m_StoryResData.ScrollUpdate();

		switch (m_StoryState) {
		case STORY.START:
			//会話だけが終わっていて遷移してないことがあるので
			if (m_StoryResData.IsLoaded()) {
				// Resets typing; the wait count of 30 holds the first character back about 30
				// frames.
				m_StepFrame = MES_FRAME_INTERVAL;
				m_StepMessageCnt = 0;
				m_StepMessageWaitCnt = 30;
				m_StepMessageSkip = false;

				// Elements that OUT faded away because the next step changed them are faded back
				// in after the new resources load.
				if (m_StoryResData.IsBgExist () && m_StoryResData.GetBg().IsFadeOut()) {
					m_StoryResData.GetBg().SetAlphaFadeIn(BG_FADE_INTERVAL, 0.0f);
				}
				for (int i = 0; i < StoryResData.CHARA_MAX; ++i) {
					if (m_StoryResData.IsCharaExist (i) && m_StoryResData.GetChara(i).IsFadeOut()) {
						m_StoryResData.GetChara(i).SetAlphaFadeIn(CHARA_FADE_INTERVAL, 0.0f);
					}
				}

				//先にメッセージタグ解析
				m_StoryData.StoryMessageTagParser(m_StepIndex);

				m_StoryState = STORY.IN;
			}
			break;
		case STORY.IN:
			//スキップ
			if( m_StoryResData.IsSkipTouch() ) {
				m_StoryState = STORY.FINISH;
				break;
			}

			/// Inフェードの待ち
			bool	fade_end = true;
			if (m_StoryResData.IsBgExist () && m_StoryResData.GetBg().IsFade()) {
				fade_end = false;
			}
			for (int i = 0; i < StoryResData.CHARA_MAX; ++i) {
				if (m_StoryResData.IsCharaExist (i) && m_StoryResData.GetChara(i).IsFade()) {
					fade_end = false;
				}
			}
			if (fade_end) {
				StoryData.StepData step = m_StoryData.GetStep (m_StepIndex);
				if( step.bgm != 0 ) {
					SoundPlayer.GetInstance().playBGM(m_StoryData.GetSoundBGM(step.bgm), true);
				} else {
					//全くなってなかったらフェードアウト
					SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(0f, 0.5f);
				}
				m_StoryState = STORY.PLAY;
				// The step's input flag decides whether PLAY waits for a tap after the message or
				// goes straight to OUT.
				m_StepInputWait = step.input;
			}
			break;
		case STORY.PLAY:

			StoryData.StepData step2 = m_StoryData.GetStep (m_StepIndex);
			// メッセージボタンのタッチ判定
			bool	touch_ended = false;
			// A tap that scrolls in from elsewhere gives only Ended without a prior Began, so it
			// is not counted.
			switch (TouchCollisionManager.Instance.GetCollisionState(MES_TOUCH_NAME)) {
			case TouchScreen.TouchState.Began:
				m_MessageTouch = true;
				break;
			case TouchScreen.TouchState.Ended:
				touch_ended = m_MessageTouch;
				m_MessageTouch = false;
				break;
			}

			//メッセージを進める処理(スキップ)
			if (scroll_end || touch_ended) {
				
				//操作だけの場合はスルー
				if (!m_StoryData.IsTagOnlyStep(m_StepIndex)) {
					// Remaining tags are removed before the length is taken, so the jump lands on
					// the end of the visible text; step2 is fetched again to see the stripped
					// message.
					m_StoryData.AllRemoveMessageTag (m_StepIndex);
					step2 = m_StoryData.GetStep (m_StepIndex);
					NextMessage(step2.message.Length);
				}
			}
			//メッセージ表示
			if (AutoMessage(step2.mes_dir, step2.mes_chara, step2.message, m_StepMessageSkip)) {
				//［］つき表示はその時点の情報を一つ削る
				m_StoryData.RemoveMessageTag(m_StepIndex, m_StepMessageCnt);

			} else {
				//スキップ
				if( m_StoryResData.IsSkipTouch() ) {
					// Skipping here sets FINISH, but the lines below still run this frame and can
					// overwrite it with OUT.
					m_StoryState = STORY.FINISH;
				}
				// With MES_FRAME_INTERVAL 1 the counter cycles 1, 0, 1, 0, and AutoMessage only
				// types on the 1 frames, so one character every second frame.
				m_StepFrame++;
				if( m_StepFrame > MES_FRAME_INTERVAL ) {
					m_StepFrame = 0;
				}
				//入力待ちでない場合はOutで戻どす
				if (!m_StepInputWait) {

					//次のデータを参照してアウトフェード
					int next = m_StepIndex+1;
					// Peeks at the next step and fades out only what it changes: background by bg,
					// each character by chara, face or pose.
					if( next < m_StoryData.GetStepMax() ) {
						StoryData.StepData nextData = m_StoryData.GetStep(next);

						if (m_StoryResData.IsBgExist () && m_StoryResData.IsChangeBg(nextData.bg)) {
							m_StoryResData.GetBg().SetAlphaFadeOut(BG_FADE_INTERVAL, 0.0f);
						}
						for (int i = 0; i < StoryResData.CHARA_MAX; ++i) {
							if (!m_StoryResData.IsCharaExist (i)) {
								continue;
							}
							if (m_StoryResData.IsChangeChara(nextData.chara [i], i) || m_StoryResData.IsChangeFace(nextData.face [i], i) || m_StoryResData.IsChangePose(nextData.pose [i], i)) {
								m_StoryResData.GetChara(i).SetAlphaFadeOut(CHARA_FADE_INTERVAL, 0.0f);
							}
						}
					}

					// Without input wait this is reached on the first frame that processes no tag,
					// whatever the typing progress.
					m_StoryState = STORY.OUT;
				}
			}
			break;
		case STORY.OUT:
			/// fadeOutの待ち
			bool fade_end2 = true;
			// OUT lasts until every background and character fade has finished.
			if (m_StoryResData.IsBgExist () && m_StoryResData.GetBg().IsFade()) {
				fade_end2 = false;
			}
			for (int i = 0; i < StoryResData.CHARA_MAX; ++i) {
				if (m_StoryResData.IsCharaExist (i) && m_StoryResData.GetChara(i).IsFade()) {
					fade_end2 = false;
				}
			}
			//ストーリー抜ける前にBGM切るか変更しとく
			if (m_StepIndex + 1 < m_StoryData.GetStepMax ()) {
				// Runs each frame of OUT: the BGM fades when the next step uses different music or
				// none; the last step leaves the BGM alone.
				StoryData.StepData nextStep = m_StoryData.GetStep (m_StepIndex + 1);
				if( nextStep.bgm != 0 ) {
					Sound.BGM playBGM = SoundPlayer.GetInstance().GetPlayBGM();
					Sound.BGM nextBGM = m_StoryData.GetSoundBGM(nextStep.bgm);
					if( playBGM != nextBGM ) {
						SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(0f, 0.5f);
					}
				} else {
					//全くなってなかったらフェードアウト
					SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(0f, 0.5f);
				}
			}

			if (fade_end2) {
				m_StoryState = STORY.NEXT;
			}
			break;
		case STORY.NEXT:
			//次のステップへ
			m_StepIndex++;
			// Past the last step the story finishes; otherwise the next step's resources load and
			// it restarts at START.
			if (m_StepIndex >= m_StoryData.GetStepMax()) {
				m_StoryState = STORY.FINISH;
			} else {
				m_StoryState = STORY.START;
				StartCoroutine(m_StoryResData.ChangeLoad(m_StepIndex, m_SkipOff));
			}
			break;
		case STORY.FINISH:
			//終了
			m_ScreenParam = null;
			ret = true;
			break;
		}

		//地震があったら位置移動
		if( m_QuakeParam != null ) {
			// Only the axis named by Dir gets the offset, and it goes to the background and
			// character 0 alone.
			Vector2 vec = new Vector2(0, 0);
			if( m_QuakeParam.Dir == QuakeParam.DIR.WIDTH ) {
				vec.x = m_QuakeParam.Update();
			}
			if( m_QuakeParam.Dir == QuakeParam.DIR.HEIGHT ) {
				vec.y = m_QuakeParam.Update();
			}
			m_StoryResData.TranslateBg(vec);
			m_StoryResData.TranslateChara(0, vec);
			if( m_QuakeParam.IsEnd() ) {
				m_QuakeParam = null;
				if(m_QuakeSE != null)
				{
					m_QuakeSE.Stop();
					Object.Destroy(m_QuakeSE.gameObject);
					m_QuakeSE = null;
				}
			}
		} else {
			// With no quake the offsets are written back to zero every frame.
			m_StoryResData.TranslateBg(new Vector2(0, 0));
			m_StoryResData.TranslateChara(0, new Vector2(0, 0));
		}

		//画面効果
		if( m_ScreenParam != null ) {
			// The filter is a red tint whose alpha is the absolute sine value; with the siren's
			// cycle 0.05 and power 0.2 it pulses between 0 and 0.2, peaking about every 63 frames.
			float alpha = System.Math.Abs(m_ScreenParam.Update());
			m_StoryResData.SetScreenFilter(true, new Color(1, 0, 0, alpha));
		} else {
			m_StoryResData.SetScreenFilter(false, new Color(0, 0, 0, 0));
		}

		return ret;
	}

	//次のメッセージに移行
	private void NextMessage(int message_length)
	{
		// Example: a 10-character message at count 3 jumps to 9 with skip on, so the next calls
		// write 9 characters, then all 10 with the final flag; a tap after that clears the input
		// wait.
		if (m_StepMessageCnt < message_length) {
			m_StepMessageSkip = true;
			m_StepMessageCnt = message_length-1;
			m_StepMessageWaitCnt = 0;
		} else {
			m_StepInputWait = false;
		}
	}

	//メッセージを進める処理
	private bool AutoMessage(int mes_dir, int mes_chara, string message, bool skip)
	{
		// An empty message returns at once without counting down the wait.
		if (message.Length == 0) {
			return false;
		}
		if (skip == true ||  (m_StepFrame != 0 && (m_StepFrame % MES_FRAME_INTERVAL) == 0)) {
			// The count runs from 0 to the length inclusive; at the length the whole text is
			// written with the final flag set.
			if (m_StepMessageCnt <= message.Length) {

				//制御タグがあるかどうか
				if( m_StepMessageCnt < message.Length && message[m_StepMessageCnt] == '[') {
					//]を探してウエイトで止まるかどうか
					int find_bg = message.IndexOf(']', m_StepMessageCnt);
					// A '[' with no later ']' is neither written nor parsed, and the count simply
					// steps past it. When a tag is handled, true is returned with the count
					// unchanged so the caller can remove the tag.
					if( find_bg >= 0 ) {
						string hukahu = string.Empty;
						//シーレン開始
						if( m_StepMessageCnt+1+"SIREN_START".Length < message.Length ) {
							// The bound check needs text beyond the name, so "[QUAKE]" at position
							// 0 passes because 0 + 1 + 5 = 6 is below 7.
							hukahu = message.Substring(m_StepMessageCnt+1, "SIREN_START".Length);
							if( hukahu == "SIREN_START" ) {
								if( m_ScreenParam != null ) {
									m_ScreenParam = null;
								}
								if( m_ScreenSE != null ) {
									m_ScreenSE.Stop();
									Object.Destroy(m_ScreenSE.gameObject);
									m_ScreenSE = null;
								}
								// Frame count -1 keeps the red pulse going until SIREN_END or
								// FINISH; the looping alert sound object is parented here and
								// destroyed if it has no SoundSource.
								m_ScreenParam = new QuakeParam(-1, 0.05f, 0.2f);
								GameObject o = SoundPlayer.InstantinateSoundObject (Sound.SE.SE081_STORY_ALERT);
								o.transform.parent = gameObject.transform;
								m_ScreenSE = o.GetComponent<SoundSource>();
								if( m_ScreenSE != null ) {
									m_ScreenSE.loop = true;
									m_ScreenSE.Play();
								} else {
									Object.Destroy(o);
									o = null;
								}
								return true;
							}
						}
						//シーレン終了
						if( m_StepMessageCnt+1+"SIREN_END".Length < message.Length ) {
							hukahu = message.Substring(m_StepMessageCnt+1, "SIREN_END".Length);
							if( hukahu == "SIREN_END" ) {
								if( m_ScreenParam != null ) {
									// Only decays the pulse: power 0.2 falls by 0.01 per frame to
									// zero in 20 frames, and the param stays set, so the filter
									// remains on at alpha 0.
									m_ScreenParam.SetDecPower(TITLE_FADE_INTERVAL);
									if(m_ScreenSE != null)
									{
										m_ScreenSE.Stop();
										Object.Destroy(m_ScreenSE.gameObject);
										m_ScreenSE = null;
									}
								}
								return true;
							}
						}
						//地震
						if( m_StepMessageCnt+1+"QUAKE".Length < message.Length ) {
							hukahu = message.Substring(m_StepMessageCnt+1, "QUAKE".Length);
							if (hukahu == "QUAKE") {
								if( m_QuakeParam != null ) {
									m_QuakeParam = null;
								}
								// Lasts 120 frames vertically, but power 15 falls by 0.3 per frame
								// and reaches zero after 50; the sound is stopped when the 120
								// frames end.
								m_QuakeParam = new QuakeParam(120, 1.1f, 15, 0.3f);
								m_QuakeParam.Dir = QuakeParam.DIR.HEIGHT;
								GameObject o = SoundPlayer.InstantinateSoundObject (Sound.SE.SE080_STORY_QUAKE);
								o.transform.parent = gameObject.transform;
								m_QuakeSE = o.GetComponent<SoundSource>();
								if( m_QuakeSE != null ) {
									m_QuakeSE.Play();
								} else {
									Object.Destroy(o);
									o = null;
								}
								return true;
							}
						}
						//シェイク横
						if( m_StepMessageCnt+1+"SHAKE_W".Length < message.Length ) {
							hukahu = message.Substring(m_StepMessageCnt+1, "SHAKE_W".Length);
							if (hukahu == "SHAKE_W") {
								if( m_QuakeParam != null ) {
									m_QuakeParam = null;
								}
								// Power 15 falls by 0.6 per frame, so the horizontal shake fades
								// out in 25 of its 40 frames.
								m_QuakeParam = new QuakeParam(40, 0.8f, 15, 0.6f);
								m_QuakeParam.Dir = QuakeParam.DIR.WIDTH;
								return true;
							}
						}
						//シェイク縦
						if( m_StepMessageCnt+1+"SHAKE_H".Length < message.Length ) {
							hukahu = message.Substring(m_StepMessageCnt+1, "SHAKE_H".Length);
							if (hukahu == "SHAKE_H") {
								if( m_QuakeParam != null ) {
									m_QuakeParam = null;
								}
								// Power 12 falls by 0.6 per frame, so the vertical shake fades out
								// in 20 of its 40 frames.
								m_QuakeParam = new QuakeParam(40, 0.6f, 12, 0.6f);
								m_QuakeParam.Dir = QuakeParam.DIR.HEIGHT;
								return true;
							}
						}
						//SE鳴らす
						if(m_StepMessageCnt+1+"SE".Length < message.Length){
							hukahu = message.Substring(m_StepMessageCnt+1, "SE".Length);
							if(hukahu == "SE"){
								// The digits after "SE" up to ']' are the sound index; int.Parse
								// throws if they are not a whole number.
								int index = m_StepMessageCnt + 1 + "SE".Length;
								int length = find_bg - index;
								string se_index = message.Substring(index, length);
								int i_se_index = int.Parse(se_index);

								// Indices outside 0 to 87 are parsed but play nothing.
								if( i_se_index >= 0 && i_se_index < 88 ) {
									SoundPlayer.PlaySE(m_StoryData.GetSoundSE(i_se_index));
								}
								return true;
							}
						}
						// Any other bracket content is read as a wait in calls, so "[30]" pauses
						// typing for about 30 frames.
						int count = find_bg - (m_StepMessageCnt+1);
						string wait = message.Substring(m_StepMessageCnt+1, count);
						m_StepMessageWaitCnt = int.Parse(wait);
						return true;
					}
				} else {
					//文章書き込み
					m_StoryResData.SetMessage(m_StepIndex, mes_dir, mes_chara, message.Substring(0, m_StepMessageCnt), (m_StepMessageCnt == message.Length) ? true : false);
				}

				//ウエイト処理
				if (m_StepMessageWaitCnt <= 0) {
					// The count advances only when no wait is pending, so a tag's wait holds the
					// text where it is.
					m_StepMessageCnt++;
				}
			}
		}
		// The wait counts down on every call, including frames where typing is gated off.
		if (m_StepMessageWaitCnt > 0) {
			m_StepMessageWaitCnt--;
		}

		return false;
	}
}
