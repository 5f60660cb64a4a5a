/*
 * Builds up to three menu buttons (complete, sort, and a list/icon switch) as animated sprites
 * under one root object, and routes touches on them to callbacks that the caller registers per
 * button. Init must run first, because it creates the root, the callback dictionaries and the
 * requested buttons. CreateBtn points each sprite's touch handlers at TouchBegan and TouchEnded.
 * Those handlers match the touched sprite's collision name against BTN_NAME and call that button's
 * callback, ignoring every touch while the parent scene reports buttons disabled. SetSortText and
 * SetSwitchAnim need the sort text and switch button to have been created in Init.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;

/* ====================================================================
	参加リスト操作ボタンなどを表示するクラス
*/

internal class MenuListButton {
	/// <summary>
	/// Values serve both as keys into m_Btn, began and ended and as indexes into BTN_NAME; MAX is
	/// the button count that bounds the touch loops.
	/// </summary>
	public enum BTN {
		COMPLETE,	//!< 結果を見る
		SORT,		//!< 並び替え
		SWITCH,		//!< リストとアイコンの切り替え
		MAX,		//!< 最大値
	}

	//! ボタン管理用ゲームオブジェクト
	private GameObject m_ObjRoot;

	private const string ROOT_NAME = "MenuList_ButtonRoot";
	/// <summary>
	/// Order must match BTN, since BTN_NAME[(int)btn] is both the collision name given in CreateBtn
	/// and the name compared on touch.
	/// </summary>
	private readonly ReadOnlyCollection<string> BTN_NAME = System.Array.AsReadOnly(new string[]{"CompleteButton", "SortButton", "SwitchButton"}); 

	//! 完了時アニメーション
	private const string COMPLETE_ANIM = "ssa/Menu/Common/assets/button_comp_ssa";
	//! 並び替えアニメーション
	private const string SORT_ANIM = "ssa/Menu/Common/assets/button_sort_anime_1_ssa";
	//! 切り替え（アイコン）
	private const string SWITCH_ICON_ANIM = "ssa/Menu/Common/assets/button_change_icon_ssa";
	//! 切り替え（リスト）
	private const string SWITCH_LIST_ANIM = "ssa/Menu/Common/assets/button_change_list_ssa";

	//! 親シーン
	private MenuSceneMain m_ParentScene;

	//! ボタン
	public Dictionary<int, MenuSprite> m_Btn;
	//! 切り替えボタンがアイコンモードかリストかモードか
	public bool m_IsListSwitch;
	//! 並び替えボタンの文字列
	public MenuText m_SortText;

	//! タッチ開始時に呼ぶメソッド
	private Dictionary<int, MenuSpriteBase.TouchBeganProc> began;
	//! タッチ終了時に呼ぶメソッド
	private Dictionary<int, MenuSpriteBase.TouchEndedProc> ended;

	//! 初期化
	public void Init(GameObject root, MenuSceneMain parent, bool enable_complete = true, bool enable_switch = true, bool is_list_switch = true, bool enable_sort = true) {
		m_ObjRoot = new GameObject(ROOT_NAME);
		m_ObjRoot.transform.parent = root.transform;
		m_ParentScene = parent;

		// 設定モードならボタンが表示される位置を変更する
		if (SingletonMonoBehaviour<StatusMenu>.Instance.GetView() != StatusMenu.VIEW.OPEN &&
				SingletonMonoBehaviour<StatusMenu>.Instance.GetView() != StatusMenu.VIEW.OPEN_DONE) {
			// When the StatusMenu view is neither OPEN nor OPEN_DONE, the whole button group is
			// raised 110 units above the screen origin.
			m_ObjRoot.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y + 110.0f, 0.0f);
		}
		else {
			m_ObjRoot.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, 0.0f);
		}

		// 登録先生成
		began = new Dictionary<int, MenuSpriteBase.TouchBeganProc>();
		ended = new Dictionary<int, MenuSpriteBase.TouchEndedProc>();
		// モジュール生成
		m_Btn = new Dictionary<int, MenuSprite>();
		m_IsListSwitch = is_list_switch;

		// 完了ボタン
		if (enable_complete) {
			CreateBtn((int)BTN.COMPLETE, COMPLETE_ANIM);
		}

		// 並び替えボタン
		if (enable_sort) {
			CreateBtn((int)BTN.SORT, SORT_ANIM);
			// 文字縮小のため当たり判定を狭くする
			TouchCollisionManager collision_mgr = TouchCollisionManager.Instance;
			// The sort collision is looked up by its button name and narrowed by 14 units, so a
			// width of 100 becomes 86 with unchanged height, then placed at (390, -200).
			string name = BTN_NAME[(int)BTN.SORT];
			Vector2 size = collision_mgr.GetSize(name);
			collision_mgr.SetSize(name, new Vector2(size.x - 14.0f, size.y));
			collision_mgr.SetPosition(name, new Vector2(390.0f, -200.0f));

			// 並び替え文字
			GameObject prefab = MenuSceneBase.InstantiateMenuText();
			prefab.transform.parent = m_ObjRoot.transform;
			m_SortText = prefab.GetComponent<MenuText>();

			// The text sits near the narrowed sort collision, at z -10 while button sprites are
			// created at z -1.
			m_SortText.transform.localPosition = new Vector3(435.0f, -198.0f, -10.0f);
			m_SortText.SetAnchor(TextAnchor.MiddleCenter);
			m_SortText.SetAlignment(TextAlignment.Right);
			m_SortText.SetShadow(false);
		}

		// リスト切り替え
		if (enable_switch) {
			// The initial switch animation follows is_list_switch, matching what
			// SetSwitchAnim(bool) would pick.
			if (m_IsListSwitch) {
				CreateBtn((int)BTN.SWITCH, SWITCH_LIST_ANIM);
			}
			else {
				CreateBtn((int)BTN.SWITCH, SWITCH_ICON_ANIM);
			}
		}
	}

	//! 後始末
	public void Destroy() {
		// ボタンリソース破棄
		if (m_ObjRoot != null) {
			// Destroying the root also removes the button and text objects parented to it; the
			// loop below then destroys each stored MenuSprite component and empties the
			// dictionary.
			Object.Destroy(m_ObjRoot);
			m_ObjRoot = null;
		}
		// ボタン削除
		if (m_Btn != null && m_Btn.Count > 0) {
			foreach (KeyValuePair<int, MenuSprite> pair in m_Btn) {
				Object.Destroy(pair.Value);
			}
			m_Btn.Clear();
		}
	}

	//! タッチ開始時のコールバック登録
	public void SetTouchBeganProc(BTN btn, MenuSpriteBase.TouchBeganProc proc) {
		// Requires Init to have created the dictionary; registering again for the same button
		// replaces the earlier callback.
		began[(int)btn] = proc;
	}

	//! タッチ終了時のコールバック登録
	public void SetTouchEndedProc(BTN btn, MenuSpriteBase.TouchEndedProc proc) {
		ended[(int)btn] = proc;
	}

	//! スプライトがタッチされた
	private void TouchBegan(MenuSpriteBase sprite) {
		if (!m_ParentScene.GetButtonEnable()) {
			return;
		}
		// どのボタンか判別し対応したメソッドを呼ぶ
		string pressed_obj = sprite.GetCollisionName();
		// Every name is checked, and a button with no registered callback is silently skipped.
		for (int i = 0, imax = (int)BTN.MAX; i < imax; ++i) {
			if (BTN_NAME[i] == pressed_obj && began.ContainsKey(i)) {
				began[i](sprite);
			}
		}
	}

	//! スプライトがリリースされた
	private void TouchEnded(MenuSpriteBase sprite, TouchScreen.TouchState state) {
		if (!m_ParentScene.GetButtonEnable()) {
			return;
		}
		// どのボタンか判別し対応したメソッドを呼ぶ
		string pressed_obj = sprite.GetCollisionName();
		for (int i = 0, imax = (int)BTN.MAX; i < imax; ++i) {
			if (BTN_NAME[i] == pressed_obj && ended.ContainsKey(i)) {
				ended[i](sprite, state);
				// リリースされた
				if (state == TouchScreen.TouchState.Ended) {
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				}
			}
		}
	}

	//! 並び替え文字列設定
	public void SetSortText(string str) {
		// Strings longer than five characters shrink the font: "Rarity" (6) gets size 8, "Level"
		// (5) gets size 10.
		int size = str.Length > 5 ? 8 : 10;
		m_SortText.SetCharacterSize(size);
		m_SortText.SetText(str);
	}

	//! リストとアイコンの切り替えアニメ設定（切り替えを行う）
	public void SetSwitchAnim() {
		// Flips the current mode, then lets the overload swap the animation and replay it.
		m_IsListSwitch = !m_IsListSwitch;
		SetSwitchAnim(m_IsListSwitch);
	}
	//! リストとアイコンの切り替えアニメ設定（どっちか）
	public void SetSwitchAnim(bool is_list) {
		m_IsListSwitch = is_list;
		if (is_list) {
			m_Btn[(int)BTN.SWITCH].ChangeAnime(SWITCH_LIST_ANIM, 1);
		}
		else {
			m_Btn[(int)BTN.SWITCH].ChangeAnime(SWITCH_ICON_ANIM, 1);
		}
		// Replays with the same arguments CreateBtn uses when the button is first shown.
		m_Btn[(int)BTN.SWITCH].Play(0, 5, false);
	}

	//! ボタン全体の座標オフセット指定
	public void SetPosOfs(Vector3 ofs) {
		// 設定モードならボタンが表示される位置を変更する
		if (SingletonMonoBehaviour<StatusMenu>.Instance.GetView() != StatusMenu.VIEW.OPEN &&
				SingletonMonoBehaviour<StatusMenu>.Instance.GetView() != StatusMenu.VIEW.OPEN_DONE) {
			// Applies the same view-dependent base position as Init, then adds the offset.
			m_ObjRoot.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y + 110.0f, 0.0f) + ofs;
		}
		else {
			m_ObjRoot.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, 0.0f) + ofs;
		}
	}

	//! ボタン生成
	private void CreateBtn(int key, string anim_path) {
		// Prefab生成
		GameObject prefab = MenuSceneBase.InstantiateMenuSsSprite();
		prefab.transform.parent = m_ObjRoot.transform;
		prefab.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		// モジュール取得
		m_Btn[key] = prefab.GetComponent<MenuSprite>();
		// アニメ変更
		m_Btn[key].ChangeAnime(anim_path, 1);

		// タッチ判定生成
		if (key == (int)BTN.SWITCH) {
			// Only the switch button passes an extra collision source name; the others use
			// CreateCollision's single-argument form.
			m_Btn[key].CreateCollision(BTN_NAME[key], "menu_button_bace1_1");
		}
		else {
			m_Btn[key].CreateCollision(BTN_NAME[key]);
		}
		m_Btn[key].Play(0, 5, false);

		// タッチイベント設定
		// タッチ開始
		m_Btn[key].m_TouchBeganProc = this.TouchBegan;
		// タッチ終了
		m_Btn[key].m_TouchEndedProc = this.TouchEnded;
	}
}
