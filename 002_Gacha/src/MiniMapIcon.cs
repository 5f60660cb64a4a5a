/*
 * Keeps a minimap icon on the position and heading of a battle object found under its parent,
 * picked in fixed priority: player robot, enemy robot, raid robot, camp, then item box. The icon
 * hides itself when that object is deactivated.
 */
using UnityEngine;

public class MiniMapIcon : MonoBehaviour
{
    private GameObject target;
    private GameObject icon;
    private Transform targetTrans;
    private Transform iconTrans;
    private float offsetZ;
    private float RotZ;

    private SsSprite sprite;

    void Start()
    {
        var p = transform.parent.GetComponentInChildren<BattlePlayerRobo>();
        var e = transform.parent.GetComponentInChildren<BattleEnemyRobo>();
        var r = transform.parent.GetComponentInChildren<BattleRaidRobo>();
        var b = transform.parent.GetComponentInChildren<BattleCamp>();
        var i = transform.parent.GetComponentInChildren<BattleItemBox>();


        // Each kind stores its own offsetZ, and camps also get a 180-degree turn; if none is
        // found, the icon disables itself.
        if (p)
        {
            targetTrans = p.transform;
            offsetZ = -1.0f;
        }
        else if (e)
        {
            targetTrans = e.transform;
            offsetZ = 0.0f;
        }
        else if (r)
        {
            targetTrans = r.transform;
            offsetZ = 0.0f;
        }
        else if (b)
        {
            targetTrans = b.transform;
            offsetZ = 1.0f;
            RotZ = 180;
        }
        else if (i)
        {
            targetTrans = i.transform;
            offsetZ = -2.0f;
        }
        else
        {
            this.gameObject.SetActive(false);
            return;
        }

        target = targetTrans.gameObject;
        this.icon = gameObject;
        this.iconTrans = transform;

        sprite = GetComponent<SsSprite>();
        // Update runs once before the renderer is enabled, so the icon is already placed on its
        // first visible frame.
        Update();
        renderer.enabled = true;
    }

    void Update()
    {
        iconTrans.position = MiniMap.WorldToMinimap(targetTrans.position);
        // The target's world yaw becomes the opposite z rotation on the map, plus RotZ.
        iconTrans.rotation = Quaternion.Euler(0, 0, -targetTrans.rotation.eulerAngles.y + RotZ);
        if (!target.activeSelf)
        {
            this.icon.SetActive(false);
        }
    }

    //ビーコン表示
    public void PlayBeacon()
    {
        // Restarts the sprite animation from frame 0; does nothing without an SsSprite.
        if (!sprite)
        {
            return;
        }

        sprite.AnimFrame = 0;
        sprite.ResetAnimationStatus();
        sprite.Play();
    }
}
