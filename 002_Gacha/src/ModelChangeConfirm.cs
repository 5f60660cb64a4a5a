/*
 * Builds a medium dialog with a title and a message from StringTable and both buttons, then opens
 * it. The caller polls the inherited select, which becomes DECIDE or CANCEL depending on which
 * button is released.
 */
using UnityEngine;

/// <summary>
/// 引き継ぎ確認ダイアログクラス
/// </summary>
public class ModelChangeConfirm : ModelChangeDialogBase {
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
        // With no type argument Create uses YES_NO, so OK goes to x -120 and cancel to x 120, both
        // at y -140 because the size is M.
        GameObject dialogRoot = Create(root, SIZE.M);
        m_MenuText = new MenuText[(int)TEXT.NUM];
        for (int i = 0; i < (int)TEXT.NUM; ++i) {
            m_MenuText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_MenuText[i].gameObject.transform.parent = dialogRoot.transform;
            m_MenuText[i].SetAnchor(TextAnchor.UpperCenter);
            m_MenuText[i].SetAlignment(TextAlignment.Center);
        }
        m_MenuText[(int)TEXT.TITLE].gameObject.transform.localPosition = new Vector3(0f, 140f, -1f);
        m_MenuText[(int)TEXT.TITLE].SetText(StringTable.Instance.GetText("menu_modelchange_confirm_title"));
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 70f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_modelchange_confirm_message"));
        // The message is drawn slightly smaller than the title so that it fits between the title
        // at y 140 and the buttons.
        m_MenuText[(int)TEXT.MESSAGE].SetCharacterSize(9.5f);

        // オープン
        Open();
    }
}
