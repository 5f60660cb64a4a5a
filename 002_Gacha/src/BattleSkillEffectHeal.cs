/*
 * Keeps heal visuals attached to Target. Start moves this object onto Target, parents Heal3d and
 * Heal2d to it and lifts them to CenterTrans height. Update copies Target's position and rotation
 * every frame.
 */
using UnityEngine;
using LitJson;

public class BattleSkillEffectHeal : MonoBehaviour
{
    public GameObject Heal3d;       // 自身の3d-モデル用ループエフェクト
    public GameObject Heal2d;       // 継続
    public GameObject Target;
    public Transform CenterTrans;

    // Use this for initialization
    void Start()
    {
        gameObject.transform.position = Target.transform.position;
        gameObject.transform.rotation = Target.transform.rotation;

        // Either part may be left unassigned; only the ones present are attached.
        if (Heal3d)
        {
            Heal3d.transform.parent = gameObject.transform;
            Heal3d.transform.localPosition = Vector3.zero;
            Heal3d.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
            Heal3d.transform.localRotation = Quaternion.identity;
        }

        if (Heal2d)
        {
            Heal2d.transform.parent = gameObject.transform;
            Heal2d.transform.localPosition = Vector3.zero;
            Heal2d.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
            Heal2d.transform.localRotation = Quaternion.identity;
        }
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.transform.position = Target.transform.position;
        gameObject.transform.rotation = Target.transform.rotation;

        // Lifetime follows Heal2d: once it is destroyed, unassigned or deactivated, the whole
        // effect is removed.
        if (!Heal2d || !Heal2d.activeSelf)
        {
            Destroy(gameObject);
        }
    }
}
