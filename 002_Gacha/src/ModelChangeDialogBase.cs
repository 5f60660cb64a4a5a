/*
 * Base for the model change dialogs. A caller makes a host object with InstantiateDialogObject,
 * and the subclass's Init calls Create, which parents the host under a root and builds the window
 * sprite plus zero, one or two buttons depending on size and type. Init then adds its text under
 * the returned window and calls Open to scale it in. Button releases write DECIDE or CANCEL into
 * the public select field, which Create resets to NONE, so callers poll it. Close shrinks the
 * window, then iTween calls Destroy on the host.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// ダイアログ基底
/// </summary>
public class ModelChangeDialogBase : MonoBehaviour {
    /// <summary>ダイアログ</summary>
    public MenuSprite dialog;
    /// <summary>決定</summary>
    public MenuSprite decide;
    /// <summary>キャンセル</summary>
    public MenuSprite cancel;
    /// <summary>選択</summary>
    public SELECT select;

    /// <summary>
    /// ダイアログにしたいオブジェクトを生成する
    /// </summary>
    public static GameObject InstantiateDialogObject<SubClass>() {
        // The new object carries only the SubClass component; nothing is built until that
        // component's Init runs with a root.
        GameObject subObject = new GameObject("DialogRoot");
        subObject.AddComponent(typeof(SubClass));
        return subObject;
    }

    /// <summary>
    /// 初期化（ダイアログの生成、文言）
    /// </summary>
    public virtual void Init(GameObject root) {
    }

    /// <summary>
    /// ダイアログの生成
    /// </summary>
    public GameObject Create(GameObject root, SIZE size, TYPE type=TYPE.YES_NO) {
        // Parents the host under root first, so the window sprite built below ends up two levels
        // under root.
        transform.parent = root.transform;

        // Y position of the buttons, chosen by size: S -65, M -140, M2 -185; L keeps 0, which puts
        // its buttons on the window's centre line.
        float ignoreDialogType = 0f;

        // ダイアログ生成
        dialog = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        switch (size) {
        case SIZE.S:
            ignoreDialogType = -65f;
            dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_S_ssa");
            break;
        case SIZE.M:
            ignoreDialogType = -140f;
            dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa");
            break;
        case SIZE.M2:
            ignoreDialogType = -185f;
            dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa");
            break;
        case SIZE.L:
            dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa");
            break;
        }
        dialog.transform.parent = transform;
        // The window sits at z -800 in host space; the buttons and subclass texts are its children
        // at z -1.
        dialog.transform.localPosition = new Vector3(0f, 0f, -800f);

        // 決定ボタン生成
        if (type != TYPE.NOT_TOUCH) {
            decide = null;
            decide = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            decide.transform.parent = dialog.transform;

            switch (type) {
            case TYPE.YES_NO:
                decide.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa");
                // Shifted left to leave room for cancel: x -100 in an S window and -120 in any
                // other size.
                decide.transform.localPosition = new Vector3(size == (int)SIZE.S ? -100 : -120, ignoreDialogType, -1f);
                break;
            case TYPE.OK_ONLY:
                decide.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa");
                decide.transform.localPosition = new Vector3(0f, ignoreDialogType, -1f);
                break;
            }
            // Both button types are scaled to 80%, given a touch collision, wired to the handlers
            // below, and start on animation frames 0 to 9.
            decide.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            decide.CreateCollision("SelectDecide", new Vector2(0f, 0f));
            decide.m_TouchBeganProc = ItemTouchBeganProc;
            decide.m_TouchEndedProc = DecideTouchEndedProc;
            decide.Play(0, 9, false);

            cancel = null;
            // Only YES_NO gets a cancel button, mirrored on the right at x 100 for S and 120
            // otherwise; OK_ONLY leaves cancel null.
            if (type == TYPE.YES_NO) {
                // キャンセルボタン生成
                cancel = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                cancel.ChangeAnime("ssa/Dialog/assets/cmn_button_cancel_ssa");
                cancel.transform.parent = dialog.transform;
                cancel.transform.localPosition = new Vector3(size == (int)SIZE.S ? 100 : 120, ignoreDialogType, -1f);
                cancel.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                cancel.CreateCollision("SelectCancel", new Vector2(0f, 0f));
                cancel.m_TouchBeganProc = ItemTouchBeganProc;
                cancel.m_TouchEndedProc = CancelTouchEndedProc;
                cancel.Play(0, 9, false);
            }
        }

        // 選択初期化
        select = SELECT.NONE;

        return dialog.gameObject;
    }

    /// <summary>
    /// ダイアログの位置設定
    /// </summary>
    public void SetPos(Vector2 pos) {
        // Moves the window only in x and y; it keeps its current z, -800 after Create.
        dialog.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, dialog.gameObject.transform.localPosition.z);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public virtual bool Update() {
        return false;
    }

    /// <summary>
    /// オープン
    /// </summary>
    public void Open() {
        // Needs Create to have run, since it uses dialog. It puts the window on the Top layer and
        // grows it from zero to full size over 0.2 s.
        MenuSceneBase.SetLayer(dialog.gameObject, LayerMask.NameToLayer("Top"), true);
        dialog.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
        iTween.ScaleTo(dialog.gameObject, iTween.Hash("x", 1f, "y", 1f, "easeType", "easeOutCubic", "time", 0.2f));
    }

    /// <summary>
    /// クローズ
    /// </summary>
    public void Close() {
        // Shrinks to zero over 0.2 s, then iTween sends the Destroy message to the host
        // gameObject, which runs Destroy below and removes everything.
        iTween.ScaleTo(dialog.gameObject, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeInCubic", "time", 0.2f, "oncomplete", "Destroy", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// 削除
    /// </summary>
    public virtual void Destroy() {
        // Collisions are removed for whichever buttons exist; the null checks cover OK_ONLY and
        // NOT_TOUCH, where one or both buttons were never built.
        if (decide != null) {
            decide.RemoveCollision();
        }

        if (cancel != null) {
            cancel.RemoveCollision();
        }

        if (dialog != null) {
            // Hidden at once because Unity's Destroy takes effect only at the end of the frame.
            // Nulling dialog makes a second call skip this block.
            dialog.gameObject.SetActive(false);
            GameObject.Destroy(dialog.gameObject);
            dialog = null;
        }
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// ボタン押下イベント
    /// </summary>
    protected void ItemTouchBeganProc(MenuSpriteBase sprite) {
        MenuSprite parent = (MenuSprite)sprite;
        // Frames 10 to 13 play on press; the release handlers continue from frame 13 to 19.
        parent.Play(10, 13, false);
    }

    /// <summary>
    /// 決定タッチイベント
    /// </summary>
    protected void DecideTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
        MenuSprite parent = (MenuSprite)sprite;
        parent.Play(13, 19, false);
        // The release frames play for any end state, but the choice is recorded only for Ended, so
        // a touch that ends another way leaves select unchanged.
        if (state == TouchScreen.TouchState.Ended) {
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            select = ModelChangeDialogBase.SELECT.DECIDE;
        }
    }

    /// <summary>
    /// キャンセルタッチイベント
    /// </summary>
    protected void CancelTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
        MenuSprite parent = (MenuSprite)sprite;
        parent.Play(13, 19, false);
        // As with decide, only an Ended touch records CANCEL and plays the cancel sound.
        if (state == TouchScreen.TouchState.Ended) {
            SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
            select = ModelChangeDialogBase.SELECT.CANCEL;
        }
    }

    /// <summary>
    /// Written by the touch handlers; it stays NONE until a button is released.
    /// </summary>
    public enum SELECT {
        /// <summary>未定</summary>
        NONE,
        /// <summary>決定</summary>
        DECIDE,
        /// <summary>キャンセル</summary>
        CANCEL
    };

    /// <summary>
    /// 大きさ
    /// </summary>
    public enum SIZE {
        /// <summary>小</summary>
        S,
        /// <summary>中</summary>
        M,
        /// <summary>
        /// Window size whose buttons sit lowest, at y -185.
        /// </summary>
        M2,
        /// <summary>大</summary>
        L,
    };

    /// <summary>
    /// 種類
    /// </summary>
    public enum TYPE {
        /// <summary>はい・いいえ</summary>
        YES_NO,
        /// <summary>OKのみ</summary>
        OK_ONLY,
        /// <summary>ボタンなし</summary>
        NOT_TOUCH,
    };
}
