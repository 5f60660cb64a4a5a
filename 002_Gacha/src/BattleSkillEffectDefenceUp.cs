/*
 * Pulses a defence-up visual on Target. Start parents the 3D and 2D loops to this object, raises
 * them to CenterTrans height and resets their rotation. It also tints the 3D materials black,
 * records the model's base x scale and shows the 2D loop at once. Update removes the effect once
 * Target is gone; otherwise step 0 grows and brightens the model over 0.12 s, step 1 eases it back
 * to base size and half tint over 0.09 s, and step 2 idles. Every 3D step is guarded, so the
 * effect works with only the 2D part, but DefenceUp2dLoop is used unguarded and must be assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectDefenceUp : MonoBehaviour
{
    public GameObject DefenceUp3dLoop;  // 自身の3d-モデル用ループエフェクト
    public GameObject DefenceUp2dLoop;  // 継続
    public GameObject Target;
    public Transform CenterTrans;

    /// <summary>
    /// Peak size as a multiple of the model's base scale.
    /// </summary>
    const float MaxScale = 1.2f;
    private int m_step;
    private float m_cnt;

    private float m_matColors;
    private float m_modelScale;
    private float m_defScale;
    public float AddScale = 1.0f;
    private List<Material> m_fadeMaterials = new List<Material>();

    private void Start()
    {
        m_step = 0;

        // 点滅エフェクト
        if (DefenceUp3dLoop)
        {
            DefenceUp3dLoop.transform.parent = gameObject.transform;
            DefenceUp3dLoop.transform.localPosition = Vector3.zero;
            // Zeroing the local position first makes the raise relative to this object, by the
            // world height of CenterTrans along the model's own y axis.
            DefenceUp3dLoop.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
            DefenceUp3dLoop.transform.localRotation = Quaternion.identity;

            foreach (var mr in DefenceUp3dLoop.GetComponentsInChildren<MeshRenderer>())
            {
                // Each renderer gets its own material instance, so the tint changes only affect
                // this effect.
                m_fadeMaterials.Add(mr.material);
            }

            foreach (var mat in m_fadeMaterials)
            {
                mat.SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, 0.5f));
            }

            // 大きさ変化用
            m_defScale = DefenceUp3dLoop.transform.localScale.x;
        }

        // Parented and shown right away, so the 2D loop plays during the 3D pulse rather than
        // after it.
        DefenceUp2dLoop.transform.parent = gameObject.transform;
        DefenceUp2dLoop.transform.localPosition = Vector3.zero;
        DefenceUp2dLoop.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
        DefenceUp2dLoop.transform.localRotation = Quaternion.identity;
        DefenceUp2dLoop.SetActive(true);
    }

// Update is called once per frame
    private void Update()
    {
        if (!Target)
        {
            // エフェクトの対象がなくなったら消す
            Spawner.Destroy(gameObject);
            return;
        }

        switch (m_step)
        {
            case 0:
                // 0.12秒で最大点まで変化
                if (DefenceUp3dLoop)
                {
                     // Tint ramps from 0 to 1 over 0.12 s, e.g. 0.5 at 0.06 s, and is clamped at
                     // 1.
                     m_matColors = m_cnt / 0.12f;
                    m_matColors = Mathf.Min(m_matColors, 1.0f);
                    foreach (var mat in m_fadeMaterials)
                    {
                        mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
                    }
                }
                if (DefenceUp3dLoop)
                {
                    // Scale starts from zero on the first frame, because m_cnt is 0, and reaches
                    // 1.2 times base at 0.12 s.
                    m_modelScale = (m_cnt / 0.12f) * MaxScale;
                    m_modelScale *= m_defScale * AddScale;
                    DefenceUp3dLoop.transform.localScale  = new Vector3(m_modelScale, m_modelScale, m_modelScale);
                }

                // The counter resets here so step 1 measures its own 0.09 s from zero.
                if (m_cnt >= 0.12f)
                {
                    m_cnt = 0.0f;
                    m_step++;
                }
                else
                {
                    m_cnt += Time.deltaTime;
                }
                break;

            case 1:
                // 0.09秒で戻す
                if (m_cnt >= 0.09f)
                {
                    if (DefenceUp3dLoop)
                    {
                        foreach (var mat in m_fadeMaterials)
                        {
                            mat.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
                        }
                        // Snaps to exact base scale and half tint so interpolation error does not
                        // linger.
                        DefenceUp3dLoop.transform.localScale = new Vector3(m_defScale * AddScale, m_defScale * AddScale, m_defScale * AddScale);
                    }
                    m_cnt = 0.0f;
                    // 3dモデルエフェクト終了
                    m_step++;
                }
                else
                {
                    if (DefenceUp3dLoop)
                    {
                         // Over 0.09 s the tint falls from 1 to 0.5 and the scale from 1.2 to 1.0
                         // times base, e.g. 0.75 and 1.1 at 0.045 s.
                         m_matColors = 1.0f - (m_cnt / 0.09f) * .5f;
                        foreach (var mat in m_fadeMaterials)
                        {
                            mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
                        }
                    }
                    //xファイルのスケール変更
                    if (DefenceUp3dLoop)
                    {
                        m_modelScale = MaxScale - (m_cnt / 0.09f) * (MaxScale - 1.0f);
                        m_modelScale *= m_defScale * AddScale;
                        DefenceUp3dLoop.transform.localScale  = new Vector3(m_modelScale, m_modelScale, m_modelScale);
                    }
                    m_cnt += Time.deltaTime;
                }
                break;
            case 2: // 終了
                break;
        }
    }
}
