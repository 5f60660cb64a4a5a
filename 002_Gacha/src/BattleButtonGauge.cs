using UnityEngine;


/// <summary>
/// バトルで使用する設定ボタン
/// </summary>
public class BattleButtonGauge : BattleButton
{
    public BattleButtonGauge(){}
	
	// Use this for initialization
	protected override void Start ()
    {
        base.Start();
	}
	
	// Update is called once per frame
	protected override void Update ()
    {
        base.Update();
	}

    protected override void OnSwipe(bool isInButton, Vector2 pos)
    {
        base.OnSwipe(isInButton, pos);

        // The touch x is mapped to 0 to 1 across the touch area and scaled to frames 0 to 5;
        // halfway across gives frame 2.5.
        float count = (pos.x - touchRect.x) / touchRect.width;
        count = Mathf.Clamp01(count);
        sprite._animeFrame = (count * 5);
    }
}
