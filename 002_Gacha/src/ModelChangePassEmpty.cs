/*
 * Shows a small OK-only dialog with one StringTable message and scales it in. Releasing OK sets
 * the inherited select to DECIDE.
 */
using UnityEngine;

/// <summary>
/// パスワード未入力ダイアログ
/// </summary>
public class ModelChangePassEmpty : ModelChangeDialogBase {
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
        // At y 50 the message sits above the OK button, which Create puts at y -65 for size S.
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 50f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_modelchange_pass_empty"));

        // オープン
        Open();
    }
}
