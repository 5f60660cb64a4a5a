using UnityEngine;

/// <summary>
/// Loading tips and the lose dialog. SetVisible shows a random tip line at the bottom of the
/// screen while data loads. OpenLoseDialog shows advice after a lost battle; when jumps are allowed
/// it asks whether to strengthen the party, and CloseLoseDialog then gives the screen to go to
/// (Unit_Party) or None.
/// </summary>
public class TipsManager : MonoBehaviour {
	// ヒント文のStringTableキー (tips_001 から)
	private const string TIPS_KEY = "tips_";
	private const int TIPS_MAX = 30;

	private static TipsManager instance = null;

	private MenuText	m_TipsText = null;
	private bool		m_IsVisible = false;
	private bool		m_IsOpenLoseDialog = false;
	private MenuSceneMain.MenuState m_LoseNextState = MenuSceneMain.MenuState.None;

	public static TipsManager Instance {
		get {
			if (instance == null) {
				instance = (TipsManager)Object.FindObjectOfType(typeof(TipsManager));
				if (instance == null) {
					GameObject obj = new GameObject("TipsManager");
					instance = obj.AddComponent<TipsManager>();
				}
			}
			return instance;
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	private static string GetString(string key, string default_text) {
		string text = string.Empty;
		if (StringTable.Instance != null && StringTable.Instance.GetText(key, ref text)) {
			return text;
		}
		return default_text;
	}

	// ランダムなヒント (無ければ空)
	private static string GetRandomTips() {
		int count = 0;
		string text = string.Empty;
		while (count < TIPS_MAX && StringTable.Instance != null &&
			   StringTable.Instance.GetText(TIPS_KEY + (count + 1).ToString("000"), ref text)) {
			++count;
		}
		if (count == 0) {
			return string.Empty;
		}
		return GetString(TIPS_KEY + (Random.Range(0, count) + 1).ToString("000"), string.Empty);
	}

	/// <summary>
	/// Shows (with a new tip) or hides the tip line.
	/// </summary>
	public void SetVisible(bool visible) {
		m_IsVisible = visible;
		if (visible) {
			if (m_TipsText == null) {
				GameObject obj = MenuSceneBase.InstantiateMenuText();
				obj.name = "TipsText";
				obj.transform.parent = transform;
				obj.transform.localPosition = new Vector3(0.0f, -500.0f, -970.0f);
				MenuSceneBase.SetLayer(obj, LayerMask.NameToLayer("Top"), true);
				m_TipsText = obj.GetComponent<MenuText>();
				m_TipsText.SetAnchor(TextAnchor.MiddleCenter);
				m_TipsText.SetAlignment(TextAlignment.Center);
				m_TipsText.SetCharacterSize(9.0f);
			}
			m_TipsText.SetText(GetRandomTips());
		}
		if (m_TipsText != null) {
			m_TipsText.gameObject.SetActive(visible);
		}
	}

	public bool IsVisible() {
		return m_IsVisible;
	}

	public void OpenLoseDialog() {
		OpenLoseDialog(true);
	}

	/// <summary>
	/// is_close_only false adds the question whether to go and strengthen the party.
	/// </summary>
	public void OpenLoseDialog(bool is_close_only) {
		m_IsOpenLoseDialog = true;
		m_LoseNextState = MenuSceneMain.MenuState.None;

		string tips = GetRandomTips();
		string message = GetString("tips_lose", "敗北しました。部隊を強化して再挑戦しましょう。");
		if (tips != string.Empty) {
			message += "\n" + tips;
		}

		MenuSceneMain scene = MenuSceneMain.Instance;
		if (scene == null) {
			m_IsOpenLoseDialog = false;
			return;
		}
		if (is_close_only) {
			scene.DispMessageDialog(message, MenuMessageDialog.Type.Ok, delegate(bool isYes) {
				m_IsOpenLoseDialog = false;
			});
		} else {
			message += "\n" + GetString("tips_lose_question", "部隊編成を行いますか？");
			scene.DispMessageDialog(message, MenuMessageDialog.Type.YesNo, delegate(bool isYes) {
				if (isYes) {
					m_LoseNextState = MenuSceneMain.MenuState.Unit_Party;
				}
				m_IsOpenLoseDialog = false;
			});
		}
	}

	public bool IsOpenLoseDialog() {
		return m_IsOpenLoseDialog;
	}

	/// <summary>
	/// The screen chosen in the lose dialog (None to stay); clears it.
	/// </summary>
	public MenuSceneMain.MenuState CloseLoseDialog() {
		MenuSceneMain.MenuState state = m_LoseNextState;
		m_LoseNextState = MenuSceneMain.MenuState.None;
		m_IsOpenLoseDialog = false;
		return state;
	}
}
