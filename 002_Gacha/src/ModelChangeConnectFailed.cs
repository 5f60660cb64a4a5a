/*
 * Shows a small OK-only dialog with a single message from StringTable and opens it. Releasing OK
 * sets the inherited select to DECIDE.
 */
using UnityEngine;

/// <summary>
/// ダイアログ
/// </summary>
public class ModelChangeConnectFailed : ModelChangeDialogBase {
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
        // Only a message line exists here, placed high at y 90 with character size 11, above the
        // OK button at y -65.
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 90f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("connect_error_common"));
        m_MenuText[(int)TEXT.MESSAGE].SetCharacterSize(11f);

        // オープン
        Open();
    }
}
