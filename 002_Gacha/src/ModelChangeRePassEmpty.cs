/*
 * Builds a small OK-only dialog with a single message from StringTable and opens it. The inherited
 * select becomes DECIDE once OK is released.
 */
using UnityEngine;

/// <summary>
/// 再入力パスワード未入力ダイアログ
/// </summary>
public class ModelChangeRePassEmpty : ModelChangeDialogBase {
    /// <summary>文字列</summary>
    private enum TEXT {
        /// <summary>メッセージ</summary>
        MESSAGE = 0,

        NUM
    };
    private MenuText[] m_MenuText = null;

    /// <summary>
    /// 初期化（ダイアログの生成、文言）
    /// </summary>
    public override void Init(GameObject root) {
        GameObject dialogRoot = Create(root, SIZE.S, TYPE.OK_ONLY);
        m_MenuText = new MenuText[(int)TEXT.NUM];
        for (int i = 0; i < (int)TEXT.NUM; ++i) {
            m_MenuText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_MenuText[i].gameObject.transform.parent = dialogRoot.transform;
            m_MenuText[i].SetAnchor(TextAnchor.UpperCenter);
            m_MenuText[i].SetAlignment(TextAlignment.Center);
        }
        // The message is at y 50 in the small window, clear of the OK button at y -65.
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 50f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_issuance_repass_empty"));

        // オープン
        Open();
    }
}
