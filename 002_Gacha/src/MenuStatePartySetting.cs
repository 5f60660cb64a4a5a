/*
 * Builds a party picker under one root object and runs it through the phases IN, MAIN, OUT and
 * END. A button touch is split over two callbacks that share m_TouchBtn: Began records the button,
 * and Ended acts only when the same sprite is released on it. Every exit sets m_NextState before
 * calling StateOut, because StateOut reads it to decide whether the menu fades. Update then
 * requests that state once the phase time has passed and no menu fade is running.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 出撃部隊の選択画面 (PartySetting).
/// Reached after a mission, raid or PvP battle was chosen (BattleSetting.instance holds it) and on
/// the way back from a battle. The player picks one of the parties with the arrows and sorties
/// (BattleSetting, which builds the battle and loads it), starts the auto battle (AutoBattle, only
/// when m_AutoBtlEnable was set by the caller), edits the party (Unit_Party, which comes back
/// here) or goes back to the screen that sent him.
/// </summary>
public class MenuStatePartySetting : MenuStateBase {
	// 自動戦闘ボタンを出せるか (呼び出し側が設定する)
	public static bool m_AutoBtlEnable = false;

	/// <summary>
	/// IN lasts StateChangeSec and then turns the buttons on; OUT waits for the time and the fade;
	/// END does nothing more.
	/// </summary>
	private enum Phase {
		IN,
		MAIN,
		OUT,
		END,
	}

	/// <summary>
	/// The values index m_Btn, m_BtnText and COL_NAME, so this order must match COL_NAME; Max sizes
	/// the arrays.
	/// </summary>
	private enum Btn {
		SORTIE,		// 出撃
		AUTO,		// 自動戦闘
		EDIT,		// 編成
		ARROW_L,	// 前の部隊
		ARROW_R,	// 次の部隊
		Max,
	}

	// 当たり判定の名前
	private static readonly string[] COL_NAME = {
		"party_setting_sortie",
		"party_setting_auto",
		"party_setting_edit",
		"party_setting_arrow_l",
		"party_setting_arrow_r",
	};

	/// <summary>
	/// Only this many unit lines are shown; slots after the fifth are never displayed.
	/// </summary>
	private const int UNIT_MAX = 5;

	private GameObject	m_Root = null;
	private GameObject	m_ItemRoot = null;
	private MenuSprite[]	m_Btn = new MenuSprite[(int)Btn.Max];
	private MenuText[]	m_BtnText = new MenuText[(int)Btn.Max];
	private MenuText	m_PartyText = null;
	private MenuText	m_CampText = null;
	private MenuText[]	m_UnitText = new MenuText[UNIT_MAX];

	private int			m_PartyIdx = 0;
	/// <summary>
	/// -1 means no accepted press; set by BtnTouchBeganProc, cleared by BtnTouchEndedProc.
	/// </summary>
	private int			m_TouchBtn = -1;
	/// <summary>
	/// None leaves the screen without requesting a state; Update then only finishes.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState = MenuSceneMain.MenuState.None;

	public MenuStatePartySetting(MenuSceneMain parent) : base(parent) {
		CircleMenu.Instance.SetVisible(false);
	}

	~MenuStatePartySetting() {
	}

	public override void Init() {
		m_NextState = MenuSceneMain.MenuState.None;

		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.PARTY_SETTING);
		m_ParentScene.SetReturnObjRenderEnable(true);

		// 編成画面から戻った時はその部隊、それ以外は前回の出撃部隊
		m_PartyIdx = BattleSetting.instance.m_PartyIdx;
		// EDIT gives this parameter before going to Unit_Party, so on return the edited party is
		// shown again.
		if (m_ParentScene.ContainsTakeStateParam("SelectParty")) {
			m_PartyIdx = m_ParentScene.GetTakeIntStateParam("SelectParty");
		}
		// A stored index outside the parties, e.g. -1, is pulled to the nearest valid one (0
		// here).
		m_PartyIdx = Mathf.Clamp(m_PartyIdx, 0, GameDefine.PARTY_MAX - 1);

		Load();
		SetParty(m_PartyIdx);

		ListItemIn(m_ItemRoot, (int)Btn.Max + 3, DIR.RIGHT, 0.014f, false, false);
		m_ParentScene.MenuFadeIn(0.2f, 0f);

		SetPhase((int)Phase.IN);
	}

	private void Load() {
		m_Root = new GameObject("State_PartySetting");
		m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);

		m_ItemRoot = new GameObject("ItemRoot");
		m_ItemRoot.transform.parent = m_Root.transform;
		m_ItemRoot.transform.localPosition = new Vector3(0f, 0f, 0f);

		m_PartyText = CreateText(m_ItemRoot, new Vector3(0f, 330f, -10f), 12f, TextAnchor.MiddleCenter);
		m_CampText = CreateText(m_ItemRoot, new Vector3(0f, 280f, -10f), 10f, TextAnchor.MiddleCenter);
		for (int i = 0; i < UNIT_MAX; ++i) {
			// Lines sit 70 apart from y 200, so the fifth is at -80, above the EDIT button at
			// -210.
			m_UnitText[i] = CreateText(m_ItemRoot, new Vector3(-260f, 200f - 70f * i, -10f), 10f, TextAnchor.MiddleLeft);
		}

		CreateButton(Btn.ARROW_L, "ssa/Menu/Unit/assets/arrow_L_ssa", new Vector3(-270f, 330f, -20f), new Vector2(80f, 80f), "<");
		CreateButton(Btn.ARROW_R, "ssa/Menu/Unit/assets/arrow_R_ssa", new Vector3(270f, 330f, -20f), new Vector2(80f, 80f), ">");
		CreateButton(Btn.EDIT, "ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa", new Vector3(0f, -210f, -20f), new Vector2(512f, 100f), StringText("menu_party_setting_edit", "部隊編成"));
		CreateButton(Btn.SORTIE, "ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa", new Vector3(0f, -330f, -20f), new Vector2(512f, 100f), StringText("menu_party_setting_sortie", "出撃"));
		// Without the flag m_Btn[AUTO] stays null, so the button loops skip it and no touch can
		// match it.
		if (m_AutoBtlEnable) {
			CreateButton(Btn.AUTO, "ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa", new Vector3(0f, -450f, -20f), new Vector2(512f, 100f), StringText("menu_party_setting_auto", "自動戦闘"));
		}
	}

	/// <summary>
	/// Falls back to default_text when the table is not loaded or has no text for the key.
	/// </summary>
	private static string StringText(string key, string default_text) {
		string text = string.Empty;
		if (StringTable.Instance != null && StringTable.Instance.GetText(key, ref text)) {
			return text;
		}
		return default_text;
	}

	private MenuText CreateText(GameObject root, Vector3 pos, float size, TextAnchor anchor) {
		MenuText text = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
		text.transform.localPosition = pos;
		text.ChangeFont("font/Custom/font_typeD");
		text.SetAnchor(anchor);
		text.SetCharacterSize(size);
		text.SetColor(Color.white);
		return text;
	}

	private void CreateButton(Btn btn, string anime, Vector3 pos, Vector2 size, string label) {
		GameObject obj = MenuSceneBase.InstantiateMenuSsSprite(m_ItemRoot);
		// The object shares its name with its collision.
		obj.name = COL_NAME[(int)btn];
		obj.transform.localPosition = pos;
		MenuSprite sprite = obj.GetComponent<MenuSprite>();
		sprite.SetPlayAtStart(false);
		sprite.ChangeAnime(anime, 1);
		sprite.Stop(0);
		// 画像の中心に矩形の当たり判定
		sprite.CreateCollisionRect(COL_NAME[(int)btn], new Rect(0f, 0f, size.x, size.y));
		// These run only while the sprite is drawn, since the sprite hands touches on from
		// UpdateCollision.
		sprite.m_TouchBeganProc = BtnTouchBeganProc;
		sprite.m_TouchEndedProc = BtnTouchEndedProc;
		m_Btn[(int)btn] = sprite;

		// The label is a child of the button, so it moves and slides with it.
		MenuText text = CreateText(obj, new Vector3(0f, 0f, -5f), 12f, TextAnchor.MiddleCenter);
		text.SetText(label);
		m_BtnText[(int)btn] = text;
	}

	/// <summary>
	/// Shows the party: camp strength and one line per unit (pilot level, life, attack, speed).
	/// </summary>
	private void SetParty(int party_idx) {
		m_PartyIdx = party_idx;
		// The shown number is 1-based: index 0 reads "部隊 1".
		m_PartyText.SetText(StringText("menu_party_setting_party", "部隊") + " " + (party_idx + 1));
		m_CampText.SetText("HP " + PartyUnitManager.data.GetPartyCampHP(party_idx));

		List<PartyUnitData> units = PartyUnitManager.data.Get(party_idx);
		for (int i = 0; i < UNIT_MAX; ++i) {
			string str = "-";
			// A missing slot, a short list or a blank unit all show "-".
			if (units != null && i < units.Count && !units[i].IsBlank()) {
				PartyUnitData unit = units[i];
				// Slot 0 is labelled as leader; the others read "Unit2" to "Unit5".
				str = ((i == 0) ? StringText("menu_title_party_leader", "リーダー") + " " : "Unit" + (i + 1) + " ")
					+ StringText("icon_thumb_level", "Lv") + unit.GetPilotLevel()
					+ "  HP " + unit.GetUnitLife()
					+ "  " + StringText("icon_list_thumb_param_atk", "ATK") + " " + unit.GetUnitAttack()
					+ "  " + StringText("icon_list_thumb_param_spd", "SPD") + " " + unit.GetUnitSpeed();
			}
			m_UnitText[i].SetText(str);
		}
	}

	// 出撃できる部隊か (リーダーがいること)
	private bool IsSortieEnable() {
		List<PartyUnitData> units = PartyUnitManager.data.Get(m_PartyIdx);
		// Only slot 0 decides: units in later slots do not allow a sortie without a leader.
		return units != null && units.Count > 0 && !units[0].IsBlank();
	}

	private void BtnTouchBeganProc(MenuSpriteBase sprite) {
		// A rejected Began leaves m_TouchBtn at -1, so the matching Ended is ignored too.
		if (GetPhase() != (int)Phase.MAIN || !m_ParentScene.GetButtonEnable()) {
			return;
		}
		for (int i = 0; i < (int)Btn.Max; ++i) {
			if (m_Btn[i] == sprite) {
				m_TouchBtn = i;
				((MenuSprite)sprite).Play(10, 13, false);
			}
		}
	}

	private void BtnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
		// Ignores an end on a button whose Began was not accepted.
		if (m_TouchBtn < 0 || m_Btn[m_TouchBtn] != sprite) {
			return;
		}
		int btn = m_TouchBtn;
		m_TouchBtn = -1;
		((MenuSprite)sprite).Play(14, 19, false);
		// None means the finger left the button, so nothing is chosen.
		if (state != TouchScreen.TouchState.Ended || GetPhase() != (int)Phase.MAIN) {
			return;
		}

		switch ((Btn)btn) {
		case Btn.ARROW_L:
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			// Adding PARTY_MAX keeps the operand non-negative, so index 0 wraps to PARTY_MAX - 1
			// instead of -1.
			SetParty((m_PartyIdx + GameDefine.PARTY_MAX - 1) % GameDefine.PARTY_MAX);
			break;
		case Btn.ARROW_R:
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			SetParty((m_PartyIdx + 1) % GameDefine.PARTY_MAX);
			break;
		case Btn.EDIT:
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			// 編成画面はBackStateに戻ってくる
			m_ParentScene.SetGiveStateParam<int>("SelectParty", m_PartyIdx);
			m_ParentScene.SetBackState(MenuSceneMain.MenuState.PartySetting);
			m_NextState = MenuSceneMain.MenuState.Unit_Party;
			StateOut();
			break;
		case Btn.SORTIE:
		case Btn.AUTO:
			// A leaderless party only shows a dialog; the phase stays MAIN and the player can pick
			// again.
			if (!IsSortieEnable()) {
				m_ParentScene.GetMenuMessageDialog().PlaySE();
				m_ParentScene.DispMessageDialog(StringText("menu_party_setting_no_leader", "リーダーがいない部隊は出撃できません"), MenuMessageDialog.Type.Ok, null);
				break;
			}
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			BattleSetting.instance.m_PartyIdx = m_PartyIdx;
			// 自動戦闘か (中断データから復帰する時に自動戦闘へ戻すため)
			BattleSetting.instance.m_IsAutoBattle = ((Btn)btn == Btn.AUTO);
			// The index is stored as its decimal string, e.g. party 2 as "2".
			PartyUnitManager.active_team_index = m_PartyIdx.ToString();
			if ((Btn)btn == Btn.AUTO) {
				m_NextState = MenuSceneMain.MenuState.AutoBattle;
			} else {
				m_NextState = MenuSceneMain.MenuState.BattleSetting;
			}
			StateOut();
			break;
		}
	}

	/// <summary>
	/// Back goes to the screen that opened this one (mission list by default).
	/// </summary>
	public override void ProcReturnBtn() {
		MenuSceneMain.MenuState prev = m_ParentScene.GetPrevState();
		switch (BattleSetting.instance.m_BattleType) {
		case BattleSetting.BATTLE_TYPE.RAID:
			m_NextState = MenuSceneMain.MenuState.Raid_Top;
			break;
		case BattleSetting.BATTLE_TYPE.PVP:
			m_NextState = MenuSceneMain.MenuState.Pvp_Top;
			break;
		default:
			m_NextState = MenuSceneMain.MenuState.Mission;
			break;
		}
		// Coming from the raid help list overrides the battle type, so back returns there.
		if (prev == MenuSceneMain.MenuState.Raid_HelpList) {
			m_NextState = prev;
		}
		StateOut();
	}

	public override void Update() {
		switch ((Phase)GetPhase()) {
		case Phase.IN:
			if (GetPhaseSec() > StateChangeSec) {
				// the screen that sent here (raid top) leaves the buttons off for its check
				m_ParentScene.SetButtonEnable(true);
				SetPhase((int)Phase.MAIN);
			}
			break;
		case Phase.MAIN:
			break;
		case Phase.OUT:
			// OUT also waits for any running menu fade, which StateOut starts only for
			// BattleSetting and Unit_Party.
			if (GetPhaseSec() > StateChangeSec && !m_ParentScene.IsMenuFade()) {
				if (m_NextState != MenuSceneMain.MenuState.None) {
					ReqChangeState(m_NextState);
				}
				SetFinishState(true);
				SetPhase((int)Phase.END);
			}
			break;
		case Phase.END:
			break;
		}
	}

	public override void StateOut() {
		// A second call while leaving does nothing, so the slide-out and the fade start only once.
		if (GetPhase() == (int)Phase.OUT || GetPhase() == (int)Phase.END) {
			return;
		}
		ListItemOut(m_ItemRoot, (int)Btn.Max + 3, DIR.LEFT, 0.013f, false, false);
		// Only these two targets fade the menu out; the others only slide the items away.
		if (m_NextState == MenuSceneMain.MenuState.BattleSetting || m_NextState == MenuSceneMain.MenuState.Unit_Party) {
			m_ParentScene.MenuFadeOut(StateChangeSec, 0f);
		}
		SetPhase((int)Phase.OUT);
	}

	public override void Destroy() {
		// Collisions live in TouchCollisionManager, not under m_Root, so they are removed before
		// the objects go.
		for (int i = 0; i < (int)Btn.Max; ++i) {
			if (m_Btn[i] != null) {
				m_Btn[i].RemoveCollision();
			}
		}
		// Destroying the root also destroys every button and text, as they were all created
		// beneath it.
		Object.Destroy(m_Root);
		m_Root = null;
	}
}
