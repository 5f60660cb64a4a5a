/*
 * Builds and drives the display for a story scene. This covers an orthographic camera for the
 * "StoryWindow" layer, a background plane, two character planes, a frame animation, a skip button,
 * a title, colour plates and a scrolling list of message boxes. PreResourceLoad is polled as a
 * state machine. It collects character texture paths, loads every texture and then every
 * "_AutoMask" texture through AssetBundleManager callbacks, and finally creates the shared
 * sprites. ChangeLoad then runs as a coroutine for each step and rebuilds only the parts whose
 * values changed, taking textures from the preloaded lists. SetMessage and ScrollUpdate manage the
 * message list, and skip-button touches are latched into m_Skip for IsSkipTouch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryResData {
	//-----------------------------------------------
	// Field
	//-----------------------------------------------
	private Camera m_Camera;

	private GameObject m_Root;

	/// <summary>
	/// Indexes m_Obj, and NUM is its length. Character slot i is addressed as CHARA_1 + i, so
	/// CHARA_2 must stay directly after CHARA_1.
	/// </summary>
	public enum SPRITE {
		FRAME = 0,
		BG,
		SKIP,
		LOG,
		CHARA_1,
		CHARA_2,
		NUM,
	}

	/// <summary>
	/// A null slot means the object is absent; IsBgExist and IsCharaExist test exactly that.
	/// </summary>
	private GameObject[] m_Obj;
	private MenuText m_StoryTitle = null;
	private MenuText m_Title = null;
	private StoryData m_StoryData;
	private bool m_Loaded;

	/// <summary>
	/// These hold the last applied background and the per-slot character, face and pose values, and
	/// the IsChange methods compare against them. They start at 0, so a first step whose values are
	/// all 0 creates no background or character.
	/// </summary>
	private int m_Bg;
	private int[] m_Chara;
	private int[] m_Face;
	private int[] m_Pose;

	/// <summary>
	/// Set only by SkipTouchEndedProc and never cleared in this class.
	/// </summary>
	private bool m_Skip;

	//-----------------------------------------------
	// Back pName
	//-----------------------------------------------
	private const int SHOW_POS_Y = 217;
	private const int CHARA_POS_Y = 120;
	public const int CHARA_MAX = 2;

	private ColorPlate	m_BackBase = null;
	private ColorPlate	m_MesBase = null;

	//-----------------------------------------------
	// Message
	//-----------------------------------------------
	public enum MES_DIR {
		LEFT = 0,
		RIGHT,
	}

	public enum MES_STATE {
		NONE = 0,
		APPEAR,
		END,
	}

	/// <summary>
	/// One box per story step in the scroll list. state moves from NONE to APPEAR once the box's
	/// appear animation stops, and from APPEAR to END once end is set.
	/// </summary>
	public class MessageBox {
		public MES_STATE	state;
		public	bool		end;

		public MenuSprite	box;
		public	MenuSprite	icon;
		public	MenuText	name;
		public	MenuText	message;
	}

	private GameObject		m_MesRoot;
	private MenuScroll		m_MenuScroll;
	private ColorPlate		m_MessageMask;

	private List<MessageBox>m_MessageBoxList = new List<MessageBox>();
	/// <summary>
	/// Starts at -1 in InitMessageScroll, so the first SetMessage call always creates a box.
	/// </summary>
	private int				m_MesStepId;
	private int				m_MesIdx;

	private Vector2			m_StartTouchPos;
	/// <summary>
	/// The value -1 marks the current touch as no longer a tap; otherwise this holds the scroll
	/// offset recorded when the touch began.
	/// </summary>
	private float			m_StartTouchOffset;

	private ColorPlate		m_ScreenFilter = null;

	/// <summary>
	/// WAIT is held while an asset callback is pending. FINISH, ERROR and WAIT have no case in
	/// PreResourceLoad, so calls made in those states just return the state unchanged.
	/// </summary>
	public enum LOAD {
		INIT = 0,
		CHARA_START,
		CHARA_MASK_START,
		COMMON_SPRITE,
		WAIT,
		FINISH,
		ERROR,
	}

	private	int						m_CharaIndex;
	private	LOAD					m_CharaLoad;
	private List<Texture>			m_CharaTexList = new List<Texture>();
	private List<Texture>			m_CharaMaskTexList = new List<Texture>();
	private List<string>			m_CharaPathList = new List<string>();

	//-----------------------------------------------
	// Method
	//-----------------------------------------------
	public StoryResData(GameObject root, ref StoryData data) {
		// m_Root must be set before the camera, InitMessageScroll and every later object are
		// parented to it.
		m_Root = root;

		m_Camera = (new GameObject("Camera")).AddComponent<Camera>();
		m_Camera.transform.parent = m_Root.transform;
		m_Camera.transform.localPosition = new Vector3(0.0f, SHOW_POS_Y, 0.0f);
		m_Camera.clearFlags = CameraClearFlags.Nothing;
		// The camera renders only the StoryWindow layer; the background, character planes and
		// screen filter are moved onto that layer.
		m_Camera.cullingMask = (1 << LayerMask.NameToLayer("StoryWindow"));
		m_Camera.isOrthoGraphic = true;
		m_Camera.nearClipPlane = -300.0f;
		m_Camera.farClipPlane = 550.0f;
		m_Camera.depth = 30;
		m_Camera.useOcclusionCulling = false;

		// Same rectangle as the black back plate made in PreResourceLoad (x 0, y 200, 640 x 460).
		CCameraControl.SetCameraClipping(m_Camera, 0.0f, 200.0f, 640.0f, 460.0f);

		m_Obj = new GameObject[(int)SPRITE.NUM];

		for (int i = 0; i < (int)SPRITE.NUM; i++) {
			m_Obj[i] = null;
		}

		m_StoryTitle = null;
		m_Title = null;
		m_StoryData = data;
		m_Loaded = false;

		m_Bg = 0;
		m_Chara = new int[2];
		m_Face = new int[2];
		m_Pose = new int[2];

		for (int j = 0; j < 2; j++) {
			m_Chara[j] = 0;
			m_Face[j] = 0;
			m_Pose[j] = 0;
		}

		m_Skip = false;

		m_BackBase = null;
		m_ScreenFilter = null;

		InitMessageScroll();

		m_CharaLoad = LOAD.INIT;
	}

	/// <summary>
	/// Call repeatedly until FINISH or ERROR is returned. Each call advances by at most one state,
	/// and load states return WAIT until their callback sets the next state.
	/// </summary>
	public LOAD PreResourceLoad() {
		switch (m_CharaLoad) {
		case LOAD.INIT:
			m_CharaIndex = 0;
			m_CharaTexList.Clear();
			m_CharaMaskTexList.Clear();
			m_CharaPathList.Clear();

			// Collects each distinct character file from both slots of every step, in first-seen
			// order; ChangeLoad later finds textures by IndexOf in this list, so texture, mask and
			// path lists must stay index-aligned.
			for (int i = 0; i < m_StoryData.GetStepMax(); i++) {
				StoryData.StepData step = m_StoryData.GetStep(i);

				for (int j = 0; j < 2; j++) {
					// 0 is no character (the "none" entry); it has no file to load.
					if (step.chara[j] == 0) {
						continue;
					}
					string path = m_StoryData.GetCharaFileName(step.chara[j]);

					if (path != string.Empty
					&& false == m_CharaPathList.Contains(path)) {
						m_CharaPathList.Add(path);
					}
				}
			}

			// With no paths collected, character loading is skipped.
			m_CharaLoad = (m_CharaPathList.Count > 0) ? LOAD.CHARA_START : LOAD.COMMON_SPRITE;
			break;
		case LOAD.CHARA_START:
			// On success the texture is appended and the index advances. With three paths, indices
			// 0, 1 and 2 load in turn, then the index resets to 0 and the mask phase begins. A
			// null result stops everything at ERROR.
			AssetBundleManager.LoadResource(m_CharaPathList[m_CharaIndex], delegate(UnityEngine.Object res) {
				if (res == null) {
					m_CharaLoad = LOAD.ERROR;
				} else {
					m_CharaTexList.Add(res as Texture);

					if (m_CharaIndex < (m_CharaPathList.Count - 1)) {
						m_CharaLoad = LOAD.CHARA_START;
						m_CharaIndex++;
					} else {
						m_CharaIndex = 0;
						m_CharaLoad = LOAD.CHARA_MASK_START;
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
			// The callback's state change is what moves the machine out of WAIT.
			m_CharaLoad = LOAD.WAIT;
			break;
		case LOAD.CHARA_MASK_START:
			// Masks load in the same order as the textures, so mask i pairs with texture i and
			// path i.
			AssetBundleManager.LoadResource(m_CharaPathList[m_CharaIndex] + "_AutoMask", delegate(UnityEngine.Object res) {
				if (res == null) {
					m_CharaLoad = LOAD.ERROR;
				} else {
					m_CharaMaskTexList.Add(res as Texture);

					if (m_CharaIndex < (m_CharaPathList.Count - 1)) {
						m_CharaLoad = LOAD.CHARA_MASK_START;
						m_CharaIndex++;
					} else {
						m_CharaIndex = 0;
						m_CharaLoad = LOAD.COMMON_SPRITE;
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
			m_CharaLoad = LOAD.WAIT;
			break;
		// Each object is created only when missing, so repeating this state does not duplicate
		// them.
		case LOAD.COMMON_SPRITE:
			// タイトル
			if ((!(bool)(m_Title))) {
				m_Title = (MenuSceneBase.InstantiateMenuText(m_Root)).GetComponent<MenuText>();
				m_Title.transform.localPosition = new Vector3(0.0f, 553.0f, -51.0f);
				m_Title.SetShadow(false);
				m_Title.SetAnchor(TextAnchor.UpperCenter);
				m_Title.SetText(m_StoryData.GetStoryTitle());
			}

			// 枠
			if (m_BackBase == null) {
				Rect rectBg = new Rect(0.0f, 200.0f, 640.0f, 460.0f);

				m_BackBase = ColorPlate.Create(m_Root, "ColorPlate");
				m_BackBase.SetPosition(new Vector3(rectBg.x, rectBg.y, 10.0f));
				m_BackBase.SetSize(rectBg.width, rectBg.height);
				m_BackBase.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
				// Stays hidden until FrameIn shows it and grows it open.
				m_BackBase.SetVisible(false);

				Rect rectMesBase = new Rect(0.0f, 325.0f, 689.0f, 720.0f);

				m_MesBase = ColorPlate.Create(m_Root, "ColorPlate");
				m_MesBase.SetPosition(new Vector3(rectMesBase.x, rectMesBase.y, 20.0f));
				m_MesBase.SetSize(rectMesBase.width, rectMesBase.height);
				m_MesBase.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
				m_MesBase.SetVisible(true);
			}

			if (m_ScreenFilter == null) {
				Rect rectImage = new Rect(0.0f, 0.0f, 639.0f, 1136.0f);

				m_ScreenFilter = ColorPlate.Create(m_Root, "ColorPlate");
				m_ScreenFilter.SetPosition(new Vector3(rectImage.x, rectImage.y, -100.0f));
				m_ScreenFilter.SetSize(rectImage.width, rectImage.height);
				m_ScreenFilter.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
				m_ScreenFilter.SetVisible(false);
				// Placed on StoryWindow so the story camera renders it; hidden until
				// SetScreenFilter is called.
				MenuSceneBase.SetLayer(m_ScreenFilter.gameObject, LayerMask.NameToLayer("StoryWindow"));
			}

			// エフェクト
			if (m_Obj[(int)SPRITE.FRAME] == null) {
				m_Obj[(int)SPRITE.FRAME] = MenuSceneBase.InstantiateMenuSsSprite();
				MenuSprite frame = m_Obj[(int)SPRITE.FRAME].GetComponent<MenuSprite>();

				// つぶれるのでプレイアトスタートをオフにしておく
				frame.SetPlayAtStart(false);
				frame.ChangeAnime("ssa/Menu/Story/assets/bg_flame_ssa", 0);
				// Held at frame 0 until FrameIn plays frames 0 to 9.
				frame.Stop(0);

				frame.transform.localPosition = new Vector3(0.0f, 200.0f, 90.0f);
				frame.transform.parent = m_Root.transform;

				MenuSceneBase.SetLayer(m_Obj[(int)SPRITE.FRAME], LayerMask.NameToLayer("Top"));
			}

			// The mask is created hidden in InitMessageScroll and is shown only from this point.
			if (m_MessageMask != null) {
				m_MessageMask.SetVisible(true);
			}

			m_CharaLoad = LOAD.FINISH;
			break;
		}

		return m_CharaLoad;
	}

	/// <summary>
	/// Coroutine for one step. IsLoaded reports false from the start until the last line runs, and
	/// one frame is yielded after the skip button setup.
	/// </summary>
	public IEnumerator ChangeLoad(int step_id, bool skip_off = false) {

		m_Loaded = false;

		StoryData.StepData step = m_StoryData.GetStep(step_id);

		// 背景
		if (IsChangeBg(step.bg)) {
			if (m_Obj[(int)SPRITE.BG] == null) {
				m_Obj[(int)SPRITE.BG] = MenuSceneBase.InstantiateMenuPlane();
			}

			if (step.bg == 0) {
				// 0時は背景が無い設定なので削除
				UnityEngine.Object.Destroy(m_Obj[(int)SPRITE.BG]);
				m_Obj[(int)SPRITE.BG] = null;
			} else {
				MenuPlane bg = m_Obj[(int)SPRITE.BG].GetComponent<MenuPlane>();
				bg.SetTexture(Resources.Load(m_StoryData.GetBgFileName(step.bg)) as Texture, null, true);
				bg.SetSize(640.0f, 460.0f);
				bg.SetAlpha(0.0f);
				m_Obj[(int)SPRITE.BG].transform.localPosition = new Vector3(0.0f, SHOW_POS_Y, 0.0f);
				m_Obj[(int)SPRITE.BG].transform.parent = m_Root.transform;
				MenuSceneBase.SetLayer(m_Obj[(int)SPRITE.BG], LayerMask.NameToLayer("StoryWindow"));
			}
			m_Bg = step.bg;
		}

		// スキップにゃんボタン
		if (m_Obj[(int)SPRITE.SKIP] == null) {
			m_Obj[(int)SPRITE.SKIP] = MenuSceneBase.InstantiateMenuSsSprite();
			m_Obj[(int)SPRITE.SKIP].name = "Story_SkipBtn";			// Sprite名はnullで入ることがあるので、ここで強制

			MenuSprite skip = m_Obj[(int)SPRITE.SKIP].GetComponent<MenuSprite>();
			skip.ChangeAnime("ssa/Menu/Common/assets/button_skip_ssa", 1);
			skip.CreateCollision("StorySkip");
			skip.Play(0, 9, false);
			skip.m_TouchBeganProc = SkipTouchBeganProc;
			skip.m_TouchEndedProc = SkipTouchEndedProc;
			m_Obj[(int)SPRITE.SKIP].transform.localPosition = new Vector3(230.0f, 485.0f, 0.0f);
			m_Obj[(int)SPRITE.SKIP].transform.parent = m_Root.transform;

			if(skip_off) {
				m_Obj[(int)SPRITE.SKIP].SetActive(false);
			}
		}

		yield return null;

		// チャラクター
		for (int i = 0; i < 2; i++) {
			// A change in any of the three values reapplies the slot and records all three. face
			// only triggers this; it is not used to choose the texture.
			if (IsChangeChara(step.chara[i], i)
			|| IsChangeFace(step.face[i], i)
			|| IsChangePose(step.pose[i], i)) {

				if (m_Obj[(int)SPRITE.CHARA_1 + i] == null) {
					m_Obj[(int)SPRITE.CHARA_1 + i] = MenuSceneBase.InstantiateMenuPlane();
					m_Obj[(int)SPRITE.CHARA_1 + i].transform.parent = m_Root.transform;
					MenuSceneBase.SetLayer(m_Obj[(int)SPRITE.CHARA_1 + i], LayerMask.NameToLayer("StoryWindow"));
				}

				if (step.chara[i] == 0) {
					// キャラが居ないとき
					UnityEngine.Object.Destroy(m_Obj[(int)SPRITE.CHARA_1 + i]);
					m_Obj[(int)SPRITE.CHARA_1 + i] = null;
				} else {
					MenuPlane chara = m_Obj[(int)SPRITE.CHARA_1 + i].GetComponent<MenuPlane>();

					// A character that was not preloaded gives -1 and its plane is left without a
					// texture.
					int tex_idx = m_CharaPathList.IndexOf(m_StoryData.GetCharaFileName(step.chara[i]));

					if (tex_idx != -1) {
						chara.SetTexture(m_CharaTexList[tex_idx], m_CharaMaskTexList[tex_idx]);

						// Pose 0 takes the 512 x 512 region starting at x 0, and any other pose
						// takes the one starting at x 512.
						int start_x = (step.pose[i] == 0) ? 0 : 512;
						chara.SetUV(new Vector2(start_x, 0), new Vector2(512.0f, 512.0f));
						chara.SetSize(600.0f, 580.0f);
						chara.SetAlpha(0.0f);
					}
				}
				m_Chara[i] = step.chara[i];
				m_Face[i] = step.face[i];
				m_Pose[i] = step.pose[i];
			}

			// Runs even when nothing changed, so each step reapplies pos_x for the slot.
			if (m_Obj[(int)SPRITE.CHARA_1 + i]) {
				m_Obj[(int)SPRITE.CHARA_1 + i].transform.localPosition = new Vector3(step.pos_x[i], CHARA_POS_Y, -5.0f);
			}
		}

		m_Loaded = true;
	}

	/// <summary>
	/// Plays the frame opening once and grows the back plate open. If the frame is animating or
	/// already at frame 9 or later, the method returns before touching the back plate.
	/// </summary>
	public void FrameIn() {
		// エフェクト
		if (m_Obj[(int)SPRITE.FRAME] != null) {
			MenuSprite frame = m_Obj[(int)SPRITE.FRAME].GetComponent<MenuSprite>();

			if (frame.IsAnimPlaying()
			|| (!frame.IsAnimPlaying() && frame.GetFrame() >= 9)) {

				// 再生中、または再生済み済みなら何もしない
				return;
			}

			frame.Play(0, 9, false);
		}

		if (m_BackBase != null) {
			Rect rectBg = new Rect(0.0f, SHOW_POS_Y, 640.0f, 460.0f);
			m_BackBase.SetVisible(true);
			m_BackBase.transform.localScale = new Vector3(rectBg.width, 0.0f, 1.0f);
			// Scales y from 0 to 460 over 0.36 seconds, opening the plate vertically.
			iTween.ScaleTo(m_BackBase.gameObject, iTween.Hash("y", rectBg.height, "time", 0.36f, "easetype", iTween.EaseType.linear));
		}
	}

	public void FrameLoop() {
		if (m_Obj[(int)SPRITE.FRAME] != null) {
			MenuSprite frame = m_Obj[(int)SPRITE.FRAME].GetComponent<MenuSprite>();
			// Loops frames 10 to 59, the range after the opening frames 0 to 9 that FrameIn plays.
			frame.Play(10, 59, true);
		}
	}

	/// <summary>
	/// Clears only the six m_Obj slots. The camera, title, colour plates and message boxes are not
	/// in m_Obj.
	/// </summary>
	public void ResDestroy() {
		for (int i = 0; i < (int)SPRITE.NUM; i++) {
			UnityEngine.Object.Destroy(m_Obj[i]);
			m_Obj[i] = null;
		}
	}

	public bool IsLoaded() {
		return m_Loaded;
	}

	public MenuSprite GetFrame() {
		if (m_Obj[(int)SPRITE.FRAME] != null) {
			return (m_Obj[(int)SPRITE.FRAME].GetComponent<MenuSprite>());
		}

		return null;
	}

	public MenuText GetStoryTitle() {
		return (m_StoryTitle);
	}

	public bool IsBgExist() {
		return (m_Obj[(int)SPRITE.BG] != null);
	}

	public MenuPlane GetBg() {
		if(m_Obj[(int)SPRITE.BG]) {
			return (m_Obj[(int)SPRITE.BG].GetComponent<MenuPlane>());
		}
		return null;
	}

	public bool IsChangeBg(int bg) {
		return (m_Bg != bg);
	}

	public void TranslateBg(Vector2 tlanslate) {
		if (m_Obj[(int)SPRITE.BG]) {
			MenuPlane bg = m_Obj[(int)SPRITE.BG].GetComponent<MenuPlane>();
			// The offset is relative to the resting position: tlanslate (10, -5) gives (10, 212,
			// 0).
			bg.transform.localPosition = new Vector3(0.0f + tlanslate.x, SHOW_POS_Y + tlanslate.y, 0.0f);
		}
	}

	public bool IsCharaExist(int idx){
		return (m_Obj[(int)SPRITE.CHARA_1 + idx] != null);
	}

	public MenuPlane GetChara(int idx) {
		if(m_Obj[(int)SPRITE.CHARA_1 + idx]) {
			return (m_Obj[(int)SPRITE.CHARA_1 + idx].GetComponent<MenuPlane>());
		}
		return null;
	}

	public bool IsChangeChara(int chara, int idx) {
		return (m_Chara[idx] != chara);
	}

	public bool IsChangeFace(int face, int idx) {
		return (m_Face[idx] != face);
	}

	public bool IsChangePose(int pose, int idx) {
		return (m_Pose[idx] != pose);
	}

	public void TranslateChara(int idx, Vector2 tlanslate) {
		if (m_Obj[(int)SPRITE.CHARA_1 + idx] != null) {
			MenuPlane chara = m_Obj[(int)SPRITE.CHARA_1 + idx].GetComponent<MenuPlane>();
			// This overrides the step's pos_x: tlanslate (40, 0) gives (40, 120, -5) whatever
			// pos_x was.
			chara.transform.localPosition = new Vector3(0.0f + tlanslate.x, CHARA_POS_Y + tlanslate.y, -5.0f);
		}
	}

	public void SetScreenFilter(bool visible, Color color)
	{
		if (m_ScreenFilter != null)
		{
			m_ScreenFilter.SetColor(color);
			m_ScreenFilter.SetVisible(visible);
		}
	}

	/// <summary>
	/// A new step_id pushes existing boxes down and adds a new box. Repeated calls with the same
	/// step_id only replace the current box's text and end flag. dir is cast to MES_DIR, where 0 is
	/// left and 1 is right.
	/// </summary>
	public void SetMessage(int step_id, int dir, int mes_chara, string message, bool end) {
		if (m_MesStepId != step_id) {
			for (int i = 0; i < m_MessageBoxList.Count; i++) {
				Vector3 pos = m_MessageBoxList[i].box.transform.localPosition;
				m_MessageBoxList[i].box.transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
				// Each older box moves 250 units lower in local y over 0.6 seconds.
				iTween.MoveTo(m_MessageBoxList[i].box.gameObject, iTween.Hash("y", pos.y + -250.0f, "islocal", true, "time", 0.6f));
				m_MessageBoxList[i].box.Stop(30);
			}

			MessageBox messageBox = CreateMessageBox((MES_DIR)dir, mes_chara);
			m_MessageBoxList.Add(messageBox);
			m_MesIdx = m_MessageBoxList.Count - 1;

			m_MesStepId = step_id;

			float offset = m_MenuScroll.GetScrollOffset();
			m_MenuScroll.SetCameraSetting(offset, new Vector2(0.0f, -270.0f), new Vector2(639.0f, 598.0f), new Vector2(0.0f, 0.0f));
			m_MenuScroll.SetScrollEnable(true);
			// Height grows 250 per box above a base of 200; three boxes give 950.
			m_MenuScroll.SetScrollHeight(m_MesRoot, 200 + m_MessageBoxList.Count * 250);
		}

		// メッセージ設定
		m_MessageBoxList[m_MesIdx].message.SetText(message);
		// ScrollUpdate reads this flag to move an APPEAR box to END.
		m_MessageBoxList[m_MesIdx].end = end;
	}

	public bool IsSkipTouch() {
		return (m_Skip);
	}

	private void SkipTouchBeganProc(MenuSpriteBase sprite) {
		sprite.gameObject.GetComponent<MenuSprite>().Play(10, 15, false);
	}

	/// <summary>
	/// The sound and the release frames 16 to 19 play for any end state, but only a real Ended
	/// state sets m_Skip.
	/// </summary>
	private void SkipTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
		SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

		sprite.gameObject.GetComponent<MenuSprite>().Play(16, 19, false);
		if (state == TouchScreen.TouchState.Ended) {
			m_Skip = true;
		}
	}

	/// <summary>
	/// The scroll starts 400 high with its scroll bar hidden. The mask is hidden until
	/// PreResourceLoad reaches COMMON_SPRITE.
	/// </summary>
	private void InitMessageScroll() {
		m_MesIdx = 0;
		m_MesStepId = -1;
		m_StartTouchOffset = -1.0f;

		m_MesRoot = MenuSceneBase.InstantiateMenuScroll();
		m_MesRoot.transform.parent = m_Root.transform;
		m_MenuScroll = m_MesRoot.GetComponent<MenuScroll>();
		m_MenuScroll.Create(
			MenuSceneBase.GetLayerScrollMenu(), 0,
			new Vector2(0.0f, 0.0f),
			new Vector2(0.0f, 0.0f),
			false, string.Empty, 0
		);

		m_MenuScroll.SetCameraSetting(0, new Vector2(0.0f, -270.0f), new Vector2(639, 598), new Vector2(0.0f, 0.0f));
		m_MenuScroll.SetScrollEnable(true);
		m_MenuScroll.SetScrollHeight(m_MesRoot, 400);
		m_MenuScroll.RenderEnableScrollBar(false);

		Rect rectMessageMask= new Rect(0.0f, -515.0f, 689.0f, 960.0f);

		m_MessageMask = ColorPlate.Create(m_MesRoot, "ColorPlate");
		m_MessageMask.SetPosition(new Vector3(rectMessageMask.x, rectMessageMask.y, -50.0f));
		m_MessageMask.SetSize(rectMessageMask.width, rectMessageMask.height);
		m_MessageMask.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
		m_MessageMask.SetVisible(false);
		MenuSceneBase.SetLayer(m_MessageMask.gameObject, MenuSceneBase.GetLayerScrollMenu());
	}

	/// <summary>
	/// Right boxes sit at x 327 and left boxes at x -323. An icon and a name are added only when
	/// mes_chara is not 0, and the icon shows the single frame numbered mes_chara.
	/// </summary>
	private MessageBox CreateMessageBox(MES_DIR dir, int mes_chara) {
		MessageBox messageBox = new MessageBox();

		messageBox.state = MES_STATE.NONE;
		messageBox.end = false;

		messageBox.box = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		messageBox.box.ChangeAnime("ssa/Menu/Story/assets/mess_plt_" + ((dir == MES_DIR.RIGHT) ? "R" : "L") + "_ssa", 0);
		messageBox.box.transform.localPosition = new Vector3((dir == MES_DIR.RIGHT) ? 327 : -323, -30.0f, -100.0f);
		messageBox.box.Play(0, 9, false);
		messageBox.box.transform.parent = m_MesRoot.transform;

		if (mes_chara != 0) {
			// チャラのアイコン
			messageBox.icon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			messageBox.icon.transform.parent = messageBox.box.transform;
			messageBox.icon.ChangeAnimeAssetBundle("ssa/Menu/Story/assets/icon_face_ssa", 1);

			Vector3 iconPos = new Vector3(0.0f, 0.0f, -1.0f);
			messageBox.box.GetNullPos("icon", ref iconPos.x, ref iconPos.y);
			messageBox.icon.transform.localPosition = iconPos;
			messageBox.icon.Play(mes_chara, mes_chara, false);
		}

		if (mes_chara != 0) {
			// チャラのなまえ
			messageBox.name = MenuSceneBase.InstantiateMenuText(messageBox.box.gameObject).GetComponent<MenuText>();
			Vector3 namePos = new Vector3(0.0f, 0.0f, -1.0f);
			messageBox.box.GetNullPos("name", ref namePos.x, ref namePos.y);
			// The name goes 13 units below the box's "name" null position and is drawn at 0.65
			// scale.
			namePos.y += -13;
			messageBox.name.transform.localPosition = namePos;
			messageBox.name.transform.localScale = new Vector3(0.65f, 0.65f, 1.0f);

			messageBox.name.SetAnchor((dir == MES_DIR.RIGHT) ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
			messageBox.name.SetText(StringTable.Instance.GetText(m_StoryData.GetCharaNameID(mes_chara)));
			messageBox.name.ChangeFont("font/Custom/font_typeC");
		}

		// メッセージ
		messageBox.message = MenuSceneBase.InstantiateMenuText(messageBox.box.gameObject).GetComponent<MenuText>();
		messageBox.message.transform.localPosition = new Vector3((dir == MES_DIR.RIGHT) ? -520 : 20, -75.0f, -1.0f);
		messageBox.message.SetCharacterSize(10.2f);
		messageBox.message.SetAnchor(TextAnchor.UpperLeft);
		messageBox.message.SetText(string.Empty);

		MenuSceneBase.SetLayer(messageBox.box.gameObject, MenuSceneBase.GetLayerScrollMenu());

		return (messageBox);
	}

	/// <summary>
	/// Call once per frame. It advances message states, keeps the mask tied to the scroll offset,
	/// and returns true only for a tap: a touch that ends at offset 0 with the offset unchanged and
	/// no drag past 10 units. A 4-unit touch at offset 0 returns true; any touch while scrolled
	/// returns false.
	/// </summary>
	public bool ScrollUpdate() {
		bool touched = false;

		for (int i = 0; i < m_MessageBoxList.Count; i++) {
			switch (m_MessageBoxList[i].state) {
			case MES_STATE.NONE:
				if (!m_MessageBoxList[i].box.IsAnimPlaying()) {
					m_MessageBoxList[i].state = MES_STATE.APPEAR;
				}
				break;
			case MES_STATE.APPEAR:
				if (m_MessageBoxList[i].end) {
					m_MessageBoxList[i].state = MES_STATE.END;
				}
				break;
			}
		}

		float offset = m_MenuScroll.GetScrollOffset();
		// At offset 0 the mask sits at z -50; once scrolled it moves to z 50.
		m_MessageMask.SetPosition(new Vector3(0.0f, -265.0f + offset, (offset != 0.0f) ? 50.0f : -50.0f));

		if (offset == 0.0f) {
			m_MenuScroll.SetScrollSpeedParam(1.0f, 25.0f);
		} else {
			m_MenuScroll.SetScrollSpeedParam(1.0f, 0.0f);
		}

		m_MenuScroll.UpdateScroll();

		switch (m_MenuScroll.GetTouchState()) {
		case TouchScreen.TouchState.Began:
			m_StartTouchPos = TouchScreen.Instance.GetTouchPos(0);
			m_StartTouchOffset = offset;
			break;
		case TouchScreen.TouchState.Moved:
			// Any scroll during the touch cancels it as a tap.
			if (m_StartTouchOffset != offset) {
				m_StartTouchOffset = -1.0f;
				break;
			}

			Vector2 movePos = TouchScreen.Instance.GetTouchPos(0);
			float len = Vector2.Distance(m_StartTouchPos, movePos);

			if (len > 10.0f) {
				m_StartTouchOffset = -1.0f;
			}
			break;
		case TouchScreen.TouchState.Ended:
			if (m_StartTouchOffset == offset) {
				touched = (offset == 0.0f);
			}
			break;
		}

		return touched;
	}

	/// <summary>
	/// Does nothing until the COMMON_SPRITE load state has created m_Title.
	/// </summary>
	public void SetStoryName(string str)
	{
		if (m_Title == null)
		{
			return;
		}
		m_Title.SetText(str);
	}
}
