/*
 * Shows a medium OK-only dialog with a single StringTable message and opens it. Releasing OK sets
 * the inherited select to DECIDE.
 */
using UnityEngine;

/// <summary>
/// ダイアログ
/// </summary>
public class ModelChangePassComplete : ModelChangeDialogBase {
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
        GameObject dialogRoot = Create(root, SIZE.M, TYPE.OK_ONLY);
        m_MenuText = new MenuText[(int)TEXT.NUM];
        for (int i = 0; i < (int)TEXT.NUM; ++i) {
            m_MenuText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_MenuText[i].gameObject.transform.parent = dialogRoot.transform;
            m_MenuText[i].SetAnchor(TextAnchor.UpperCenter);
            m_MenuText[i].SetAlignment(TextAlignment.Center);
        }
        // The medium window puts OK at y -140, so the message starts high at y 90 with a reduced
        // character size of 9.
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 90f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_issuance_complete"));
        m_MenuText[(int)TEXT.MESSAGE].SetCharacterSize(9.0f);

        // オープン
        Open();
    }
}
