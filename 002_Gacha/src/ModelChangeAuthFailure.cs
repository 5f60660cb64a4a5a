/*
 * Builds a medium OK-only dialog with a title and a message, both looked up in StringTable, and
 * opens it with the base class scale-in. Releasing OK sets the inherited select to DECIDE for the
 * caller to read.
 */
using UnityEngine;

/// <summary>
/// 本人認証失敗ダイアログクラス
/// </summary>
public class ModelChangeAuthFailure : ModelChangeDialogBase {
    /// <summary>文字列</summary>
    private enum TEXT {
        /// <summary>タイトル</summary>
        TITLE = 0,
        /// <summary>ラベル</summary>
        MESSAGE,

        NUM,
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
        // Positions are local to the window: the title is at y 110 and the message at y 30 with a
        // smaller font, both above the OK button that Create puts at y -140 for size M.
        m_MenuText[(int)TEXT.TITLE].gameObject.transform.localPosition = new Vector3(0f, 110f, -1f);
        m_MenuText[(int)TEXT.TITLE].SetText(StringTable.Instance.GetText("menu_auth_failure"));
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 30f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_auth_failure_message"));
        m_MenuText[(int)TEXT.MESSAGE].SetCharacterSize(9.0f);

        // オープン
        Open();
    }
}
