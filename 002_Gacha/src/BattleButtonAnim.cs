/*
 * Drives a sprite-animated battle button through idle, press, release and gray-out frame ranges,
 * and turns a finished press into the one-shot isPushed flag. OnTouch plays the press range and
 * records where the finger went down. OnRelease plays the release range only when the finger lifts
 * inside the button (and, with invalidDragRelease, near where it started); otherwise it returns to
 * idle. Update waits until the release animation reaches OUT_FRAME_E before setting isPushed, so
 * the flag only appears once that animation has ended. SetGrayOut and Close block the button or
 * reset it.
 */
using UnityEngine;

/// <summary>
/// バトルで使用するボタン2
/// </summary>
public class BattleButtonAnim : BattleButton
{
    /// <summary>
    /// 押されたら一回だけtrueになる
    /// 使うときは、trueになったときに、フラグを初期化、押下時の処理をするようにして使う
    /// </summary>
    public bool isPushed { get; set; }
    /// <summary>
    /// ボタンが待機状態でのアニメーションインデックス start
    /// </summary>
    public int IN_FRAME_S = 0;

    /// <summary>
    /// ボタンが待機状態でのアニメーションインデックス end
    /// </summary>
    public int IN_FRAME_E = 9;

    /// <summary>
    /// ボタンが待機状態でのアニメーションインデックス back
    /// </summary>
    public int IN_FRAME_B = 9;

    /// <summary>
    /// ボタンが押下状態でのアニメーションインデックス start
    /// </summary>
    public int PUSH_FRAME_S = 10;

    /// <summary>
    /// ボタンが押下状態でのアニメーションインデックス end
    /// </summary>
    public int PUSH_FRAME_E = 13;

    /// <summary>
    /// 押されてから、離す動作に入った時のアニメーションインデックス start
    /// </summary>
    public int OUT_FRAME_S = 13;

    /// <summary>
    /// 押されてから、離す動作に入った時のアニメーションインデックス end
    /// </summary>
    public int OUT_FRAME_E = 19;

    /// <summary>
    /// ボタンがグレーアウト状態でのアニメーションインデックス start
    /// </summary>
    public int GRAYOUT_FRAME_S = 20;

    /// <summary>
    /// ボタンがグレーアウト状態でのアニメーションインデックス end
    /// </summary>
    public int GRAYOUT_FRAME_E = 29;

    /// <summary>
    /// 押下中かどうか
    /// </summary>
    bool isPusshing = false;

    /// <summary>
    /// 押した位置でボタンが離されたかチェックし、isPushedフラグを更新するタイミングでのみ判定を行います。
    /// ボタンが押し返された場合はfalseとなります。
    /// </summary>
    bool isInButtonAtRelease = true;

    /// <summary>
    /// 無効とするドラッグの距離
    /// </summary>
    public float DragTH = 20f;

    /// <summary>
    /// 押したとき、離したときでアクションが別のものにしたい場合はtrue
    /// </summary>
    public bool invalidDragRelease;

    /// <summary>
    /// While true, OnTouch and OnRelease return at once, and Start skips Open. It changes only
    /// through Open and SetGrayOut.
    /// </summary>
    bool isGrayOut = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clears a press left over from before the object was disabled, so re-enabling it does not
        // report a stale push.
        isPushed = false;
    }

    // Use this for initialization
    protected override void Start()
    {
        // Assigned before base.Start() runs, then Open starts the idle animation unless
        // SetGrayOut(true) was already called.
        partsName = "cmn_button";
        base.Start();
        if (!isGrayOut)
        {
            Open();
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        isPushed = false;
        isGrayOut = false;
        // When the back frame equals the end frame, the idle range plays with PlayCount 1.
        // Otherwise it plays start, end and back frames with PlayCount 0. Defaults 0, 9, 9 take
        // the first branch.
        if (IN_FRAME_B == IN_FRAME_E)
        {
            sprite.SetStartEndFrame(IN_FRAME_S, IN_FRAME_E);
            sprite.PlayCount = 1;
        }
        else
        {
            sprite.SetStartEndBackFrame(IN_FRAME_S, IN_FRAME_E, IN_FRAME_B);
            sprite.PlayCount = 0;
        }
        sprite.SetPlayDirection(SsAnimePlayDirection.Forward);
        sprite.ResetAnimationStatus();
        sprite.UpdateAlways();
        sprite.Play();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // isPusshing is set by OnTouch, and the release range ends at OUT_FRAME_E. Example: with
        // the default 13 to 19, isPushed is decided on the frame where _animeFrame reaches 19.
        if (isPusshing && sprite._animeFrame >= OUT_FRAME_E)
        {
            isPusshing = false;

            if (isInButtonAtRelease)
            {
                // Repeats OnRelease's drag test on the stored points, using squared lengths.
                // Example: DragTH 20 gives 400; a move of (15, 10) gives 225 + 100 = 325, which is
                // under 400 and counts as a press.
                if (!invalidDragRelease || (TouchStartPos - TouchEndPos).sqrMagnitude < DragTH * DragTH)
                {
                    isPushed = true;
                }
            }
            OnReleaseComplete();
        }
    }

    Vector2 TouchStartPos;
    Vector2 TouchEndPos;
    protected override void OnTouch(Vector2 pos)
    {
        // A gray button or one with a hidden renderer neither animates nor starts a press.
        if (isGrayOut) return;
        if (!renderer.enabled) return;

        base.OnTouch(pos);

        //スタートフレームからエンドフレームを再生
        sprite.SetStartEndFrame(PUSH_FRAME_S, PUSH_FRAME_E);
        sprite.SetPlayDirection(SsAnimePlayDirection.Forward);
        sprite.PlayCount = 1;
        sprite.ResetAnimationStatus();
        sprite.Play();
        // Kept for the drag-distance tests in OnSwipe, OnRelease and Update.
        TouchStartPos = pos;
        // 押下開始のフラグON
        isPusshing = true;
    }

    /// <summary>
    /// 離された状態を検知する
    /// </summary>
    protected override void OnRelease(bool isInButton, Vector2 pos)
    {
        if (isGrayOut) return;

        base.OnRelease(isInButton, pos);
        // Stored so that Update, which runs after the release animation, knows whether the finger
        // lifted inside the button.
        isInButtonAtRelease = isInButton;
        TouchEndPos = pos;

        // Only a release inside the button and within the drag limit plays the release range and
        // sets Touched. Every other case loops back to idle and clears Touched.
        if (isInButton)
        {
            if (!invalidDragRelease || (TouchStartPos - TouchEndPos).sqrMagnitude < DragTH * DragTH)
            {
                SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
                //スタートフレームからエンドフレームを再生
                sprite.SetStartEndFrame(OUT_FRAME_S, OUT_FRAME_E);
                sprite.SetPlayDirection(SsAnimePlayDirection.Forward);
                sprite.PlayCount = 1;
                sprite.ResetAnimationStatus();
                sprite.Play();

                // ボタン押されたぞい
                Touched = true;
            }
            else
            {
                //スタートフレームにもどる
                sprite.SetStartEndFrame(IN_FRAME_B, IN_FRAME_E);
                sprite.PlayCount = 0;
                sprite.SetPlayDirection(SsAnimePlayDirection.Forward);
                sprite.ResetAnimationStatus();
                sprite.Play();

                Touched = false;
            }
        }
        else
        {
            //スタートフレームにもどる
            sprite.SetStartEndFrame(IN_FRAME_B, IN_FRAME_E);
            sprite.PlayCount = 0;
            sprite.SetPlayDirection(SsAnimePlayDirection.Forward);
            sprite.ResetAnimationStatus();
            sprite.Play();

            Touched = false;
        }
    }

    protected override void OnSwipe(bool isInButton, Vector2 pos)
    {
        // When the finger leaves the button or moves DragTH or more from its start, the object
        // tagged BattleTouch is sent OnResumeAndForceTrg with StopTouch.
        if (!isInButton || (TouchStartPos - pos).sqrMagnitude >= DragTH * DragTH)
        {
            GameObject camera = GameObject.FindGameObjectWithTag("BattleTouch");
            camera.SendMessage("OnResumeAndForceTrg", PauseType.StopTouch);
        }
    }

    /// <summary>
    /// ボタンを離している最中（押した状態から離した状態のアニメーション途中）で値が変わるため
    /// 誰かに叩いてもらうほうがいいかもしれない
    /// </summary>
    protected virtual void OnReleaseComplete()
    {
        
    }

    public void SetGrayOut(bool grayout)
    {
        // A repeat call with the same state does nothing, so the animation does not restart.
        // Turning gray-out off goes through Open, which also activates the object and clears
        // isPushed.
        if (isGrayOut == grayout) return;
        isGrayOut = grayout;
        if (!grayout)
        {
            Open();
        }
        else
        {
            sprite.SetStartEndFrame(GRAYOUT_FRAME_S, GRAYOUT_FRAME_E);
            sprite.SetPlayDirection(SsAnimePlayDirection.Forward);
            sprite.PlayCount = 0;
            sprite.ResetAnimationStatus();
            sprite.UpdateAlways();
            sprite.Play();
        }
    }

    public override void Close()
    {
        // Clears the flag before deactivating, so a pending push is not read after closing.
        isPushed = false;
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// スキルがタッチされてるか
    /// </summary>
    /// <returns></returns>
    public bool IsTouchProgress()
    {

        if (sprite != null)
        {
            // True for any frame at or past PUSH_FRAME_S. With the defaults, that covers the press
            // (10 to 13), release (13 to 19) and gray-out (20 to 29) frames.
            return sprite.AnimFrame >= PUSH_FRAME_S;
        }

        return false;
    }
}
