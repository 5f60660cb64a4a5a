/*
 * Shows a selection marker under a battle robot. The marker follows a target's ground position
 * each frame, and its sprite frames are chosen by the robot's attack type. SetTarget must be
 * called before the marker's first LateUpdate.
 */
using UnityEngine;

public class BattleRoboSelection : MonoBehaviour {

    private SsSprite sprite;
    private Transform trans;
    private Transform TargetTrans;

	// Use this for initialization
	void Awake () 
    {
        sprite = this.GetComponent<SsSprite>();
        trans = this.transform;
	}

    public void SetRoboAttackType(BattleRobo.RoboAttackType type)
    {
        if (!sprite) { return; }

        switch(type)
        {
            case BattleRobo.RoboAttackType.Kinsetu:
                // Each attack type plays its own block of ten frames. A type not listed keeps the
                // previous frame range.
                sprite.SetStartEndFrame(20, 29);
                break;
            case BattleRobo.RoboAttackType.Jyuugeki:
                sprite.SetStartEndFrame(0, 9);
                break;
            case BattleRobo.RoboAttackType.Syahou:
                sprite.SetStartEndFrame(10, 19);
                break;
        }

        // Rewinds so the new frame range plays from its start.
        sprite.ResetAnimationStatus();

        sprite.Play();
    }

    void LateUpdate()
    {
        // Keeps the target's X and Z but fixes the height at 0.4, so the marker stays near the
        // ground.
        trans.position = new Vector3(TargetTrans.position.x, 0.4f, TargetTrans.position.z);
    }

    public void SetTarget(Transform target)
    {
        TargetTrans = target;
    }
}
