/*
 * Shows a small OK-only dialog with one line of text from StringTable and scales it open. The
 * caller sees DECIDE in the inherited select once OK is released.
 */
using UnityEngine;

/// <summary>
/// ダイアログ
/// </summary>
public class ModelChangeComplete : ModelChangeDialogBase {
    /// <summary>文字列</summary>
    private enum TEXT {
        /// <summary>タイトル</summary>
        TITLE = 0,
        NUM,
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
        // The line is at y 55, above the OK button at y -65 that a size S window gets.
        m_MenuText[(int)TEXT.TITLE].gameObject.transform.localPosition = new Vector3(0f, 55f, -1f);
        m_MenuText[(int)TEXT.TITLE].SetText(StringTable.Instance.GetText("menu_modelchange_complete"));

        // オープン
        Open();
    }
}
