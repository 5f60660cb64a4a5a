/*
 * Shows a one-page tutorial popup for four menu screens and remembers in PlayerPrefs which ones
 * the player has finished. Instance lazily creates a GameObject whose Awake builds the background,
 * window, title, message and OK button and then hides them. Open fills in and shows the page for a
 * State, and the caller polls IsFinish until a touch on OK ends. GetTutorialState maps a menu
 * screen to its State, IsComplete and SetComplete read and write the per-State flag, and
 * DeleteInstance destroys the popup so the next Instance access builds a new one.
 */
using System;
using UnityEngine;

internal class StateTutorialManager : MonoBehaviour
{
	public enum State
	{
		Evol,
		Combine,
		Develop,
		Change,
		Max,
		None
	}

	/// <summary>
	/// The key is this prefix plus the enum name, e.g. State.Combine gives
	/// "StateTutorial_key_Combine"; renaming a member changes its key.
	/// </summary>
	private const string KEY_BASE = "StateTutorial_key_";

	protected static StateTutorialManager instance;

	private MenuDialogBtn m_BtnOk;

	private MenuSprite m_Window;

	private MenuSprite m_BG;

	private MenuText m_TextTitle;

	private MenuText m_TextMsg;

	private bool m_IsFinish;

	/// <summary>
	/// Counts as complete only when the key exists and holds exactly 1.
	/// </summary>
	public static bool IsComplete(StateTutorialManager.State st)
	{
		string key = "StateTutorial_key_" + st.ToString();
		return PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 1;
	}

	/// <summary>
	/// Flushes at once so the flag is kept even if the app stops soon after.
	/// </summary>
	public static void SetComplete(StateTutorialManager.State st)
	{
		string key = "StateTutorial_key_" + st.ToString();
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Destroys the GameObject and clears the static, so Instance will build a new popup with
	/// m_IsFinish false.
	/// </summary>
	public static void DeleteInstance()
	{
		if (instance != null)
		{
			UnityEngine.Object.Destroy(instance.gameObject);
			instance = null;
		}
	}

	/// <summary>
	/// Any other menu state gives None, which Open treats like no tutorial page: no case matches,
	/// so the window keeps its old animation and the texts are empty.
	/// </summary>
	public static StateTutorialManager.State GetTutorialState(MenuSceneMain.MenuState state)
	{
		switch (state)
		{
		case MenuSceneMain.MenuState.Trail_Combine:
			return StateTutorialManager.State.Combine;
		case MenuSceneMain.MenuState.Trail_Develop:
			return StateTutorialManager.State.Develop;
		case MenuSceneMain.MenuState.Trail_ChangeParts:
			return StateTutorialManager.State.Change;
		case MenuSceneMain.MenuState.Pilot_Evolution:
			return StateTutorialManager.State.Evol;
		default:
			return StateTutorialManager.State.None;
		}
	}

	/// <summary>
	/// AddComponent runs Awake before returning, so the popup is fully built and inactive by the
	/// time Instance returns it.
	/// </summary>
	public static StateTutorialManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("StateTutorialManager").AddComponent<StateTutorialManager>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		this.gameObject.transform.localPosition = new Vector3(0f, 0f, -850f);
		this.m_IsFinish = false;
		this.m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_Window.transform.parent = this.gameObject.transform;
		this.m_Window.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.m_BG = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_BG.transform.parent = this.gameObject.transform;
		// The background sits 10 units along z from the window, while the button and both texts
		// sit at -10.
		this.m_BG.transform.localPosition = new Vector3(0f, 0f, 10f);
		this.m_BtnOk = new MenuDialogBtn("StateTutorial_Ok", this.gameObject, true, false);
		this.m_BtnOk.CreateCollision("statetutorial_okbtn", string.Empty);
		// The button reports touches through TouchEndedProc, which is the only place m_IsFinish
		// becomes true.
		this.m_BtnOk.SetDecideCallbackFunc(new MenuSpriteBase.TouchEndedProc(this.TouchEndedProc));
		this.m_BtnOk.SetPosition(new Vector3(0f, -400f, -10f));
		this.m_BtnOk.SetText("OK_big");
		this.m_TextTitle = MenuSceneBase.InstantiateMenuText(this.gameObject).GetComponent<MenuText>();
		this.m_TextTitle.transform.localPosition = new Vector3(0f, 316f, -10f);
		this.m_TextTitle.ChangeFont("font/Custom/font_typeA");
		this.m_TextTitle.SetCharacterSize(13f);
		this.m_TextTitle.SetAlignment(TextAlignment.Center);
		this.m_TextTitle.SetAnchor(TextAnchor.MiddleCenter);
		this.m_TextMsg = MenuSceneBase.InstantiateMenuText(this.gameObject).GetComponent<MenuText>();
		this.m_TextMsg.transform.localPosition = new Vector3(0f, 230f, -10f);
		this.m_TextMsg.SetCharacterSize(11f);
		this.m_TextMsg.SetAlignment(TextAlignment.Center);
		this.m_TextMsg.SetAnchor(TextAnchor.MiddleCenter);
		this.m_TextMsg.SetLineSpacing(0.8f);
		// Hidden until Open activates it.
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Open does not reset m_IsFinish, so once OK has been pressed the same instance keeps
	/// reporting finished; call DeleteInstance before showing another page.
	/// </summary>
	public void Open(StateTutorialManager.State st)
	{
		this.gameObject.SetActive(true);
		this.m_BG.ChangeAnime("ssa/Menu/StateTutorial/assets/menu_tut_btl_base_ssa", 1);
		string title = string.Empty;
		string message = string.Empty;
		switch (st)
		{
		case StateTutorialManager.State.Evol:
			this.m_Window.ChangeAnime("ssa/Menu/StateTutorial/assets/menu_tut_syokaku_base_ssa", 0);
			title = StringTable.Instance.GetText("menu_tut_shoukaku_title");
			message = StringTable.Instance.GetText("menu_tut_shoukaku_text");
			break;
		case StateTutorialManager.State.Combine:
			this.m_Window.ChangeAnime("ssa/Menu/StateTutorial/assets/menu_tut_kyouka_base_ssa", 0);
			title = StringTable.Instance.GetText("menu_tut_kyouka_title");
			message = StringTable.Instance.GetText("menu_tut_kyouka_text");
			break;
		case StateTutorialManager.State.Develop:
			this.m_Window.ChangeAnime("ssa/Menu/StateTutorial/assets/menu_tut_sekkei_base_ssa", 0);
			title = StringTable.Instance.GetText("menu_tut_sekkei_title");
			message = StringTable.Instance.GetText("menu_tut_sekkei_text");
			break;
		case StateTutorialManager.State.Change:
			this.m_Window.ChangeAnime("ssa/Menu/StateTutorial/assets/menu_tut_kaizou_base_ssa", 0);
			title = StringTable.Instance.GetText("menu_tut_kaizou_title");
			message = StringTable.Instance.GetText("menu_tut_kaizou_text");
			break;
		}
		this.m_TextTitle.SetText(title);
		this.m_TextMsg.SetText(message);
		// Only the window fades in over 0.2; the background and texts show at once.
		this.m_Window.SetAlphaFadeIn(0.2f, 0f);
	}

	public bool IsFinish()
	{
		return this.m_IsFinish;
	}

	/// <summary>
	/// The callback can come for other touch states; only Ended counts as pressing OK.
	/// </summary>
	private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		this.m_IsFinish = true;
	}
}
