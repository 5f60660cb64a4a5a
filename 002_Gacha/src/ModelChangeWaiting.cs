/*
 * Shows a medium window with no buttons, holding a title and a message from StringTable, raised 60
 * units, and opens it. Because NOT_TOUCH builds no buttons, the inherited select stays NONE. The
 * dialog goes away only when other code calls Close or Destroy.
 */
using UnityEngine;

/// <summary>
/// ダイアログ
/// </summary>
public class ModelChangeWaiting : ModelChangeDialogBase {
    /// <summary>文字列</summary>
    private enum TEXT {
        /// <summary>タイトル</summary>
        TITLE = 0,
        /// <summary>メッセージ</summary>
        MESSAGE,

        NUM
    };
    private MenuText[] m_MenuText = null;
    /// <summary>表示間隔</summary>
    private const int WAIT_FRAME = 30;
    /// <summary>表示間隔</summary>
    private const int WAIT_NUM = 3;
    /// <summary>フレーム</summary>
    private int m_Frame = 0;
    /// <summary>ループ数</summary>
    private int m_LoopCnt = 0;

    /// <summary>
    /// 初期化（ダイアログの生成、文言）
    /// </summary>
    public override void Init(GameObject root) {
        GameObject dialogRoot = Create(root, SIZE.M, TYPE.NOT_TOUCH);
        // Replaces the position Create set, raising the window by 60 and keeping z at -800; the
        // text lines are created as its children, so they move with it.
        dialog.transform.localPosition = new Vector3(0f, 60f, -800f);
        m_MenuText = new MenuText[(int)TEXT.NUM];
        for (int i = 0; i < (int)TEXT.NUM; ++i) {
            m_MenuText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_MenuText[i].gameObject.transform.parent = dialogRoot.transform;
            // MiddleCenter centres each line on its position vertically as well as horizontally,
            // so the y values below mark line centres.
            m_MenuText[i].SetAnchor(TextAnchor.MiddleCenter);
            m_MenuText[i].SetAlignment(TextAlignment.Center);
        }
        m_MenuText[(int)TEXT.TITLE].gameObject.transform.localPosition = new Vector3(0f, 120f, -1f);
        m_MenuText[(int)TEXT.TITLE].SetText(StringTable.Instance.GetText("menu_modelchange_wait"));
        m_MenuText[(int)TEXT.MESSAGE].gameObject.transform.localPosition = new Vector3(0f, 50f, -1f);
        m_MenuText[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_modelchange_wait_message"));
        m_MenuText[(int)TEXT.MESSAGE].SetCharacterSize(10f);

        // オープン
        Open();
    }
}
