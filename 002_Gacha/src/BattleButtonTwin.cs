/*
 * Pairs two toggle buttons so that they hold opposite states. Touching one turns it on and sets
 * its pear off. The On setter redraws through ChangeOnOff only when the value really changes.
 * ChangeOnOff shows a paused frame (0 for on, 20 for off), fires OnButtonChange and pushes the
 * opposite value to the pear.
 */
using UnityEngine;

/// <summary>
/// バトルで使用する2つペアで使うボタン GREEN or RED
/// </summary>
public class BattleButtonTwin : BattleButton
{
    public delegate void TwinButtonChangeHandler(bool on);
    public event TwinButtonChangeHandler OnButtonChange;

    private bool isOn = false;

    /// <summary>
    /// ペアにしたいもう一方のボタン
    /// </summary>
    public BattleButtonTwin pear;

    /// <summary>
    /// 指定されたボタンがタッチされている状態かどうか
    /// </summary>
    public bool On
    {
        get
        {
            return isOn;
        }
        set
        {
            bool oldValue = isOn;
            isOn = value;
            if (isOn != oldValue)
            {
                // Calling this only on a change is what ends the back-and-forth between the two
                // buttons.
                ChangeOnOff();
            }
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        partsIndex = 1;
        base.Start();
        // Example: both start off. The first Start shows frame 20 and sets pear.On to true, and
        // the pear redraws at frame 0. The pear then sets this button's On to false, which is no
        // change, so the chain stops.
        ChangeOnOff();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    protected override void OnTouch(Vector2 pos)
    {
        // A touch is ignored while the other button of the pair is being touched.
        if (pear && pear.isTouching()) return;

        base.OnTouch(pos);

        //スタートフレームからエンドフレームを再生
        sprite.SetStartEndFrame(10, 13);
        sprite.PlayCount = 1;
        sprite.ResetAnimationStatus();
        sprite.Play();
        // Set directly, so ChangeOnOff is not run for this button. Setting the pear off then calls
        // back with On = true, which is already the value, so nothing more happens.
        isOn = true;
        if (pear)
        {
            pear.On = !isOn;
        }
        if (OnButtonChange != null)
        {
            OnButtonChange.Invoke(true);
        }
        SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
    }

    protected override void OnRelease(bool isInButton, Vector2 pos)
    {
        base.OnRelease(isInButton, pos);

        //スタートフレームからエンドフレームを再生
        sprite.SetStartEndFrame(13, 19);
        sprite.PlayCount = 1;
        sprite.ResetAnimationStatus();
        sprite.Play();
    }

    private void ChangeOnOff()
    {
        if (isOn)
        {
            sprite.ResetStartEndFrame();
            sprite.AnimFrame = 0;
            if (OnButtonChange != null)
            {
                OnButtonChange.Invoke(true);
            }
        }
        else
        {
            sprite.ResetStartEndFrame();
            sprite.AnimFrame = 20;
            if (OnButtonChange != null)
            {
                OnButtonChange.Invoke(false);
            }
        }
        sprite.Pause();
        if (pear)
        {
            pear.On = !On;
        }
    }
}
