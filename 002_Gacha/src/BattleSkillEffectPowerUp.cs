/*
 * Plays a power-up visual on Target. Awake collects per-renderer materials of PowerUp3dLoop and
 * its base x scale. Start tints the materials black, shrinks the model to zero and hides the 2D
 * loop. Update removes the effect once Target is gone. Otherwise, step 0 raises the 2D parts to
 * CenterTrans height, step 1 waits 0.5 s before showing the loop, step 2 grows and brightens the
 * model, step 3 settles it to base size and half tint, and step 4 idles. No part is null-checked,
 * so all three effect objects must be assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectPowerUp : MonoBehaviour
{
    public GameObject PowerUp3dLoop;    // 自身の3d-モデル用ループエフェクト
    public GameObject PowerUp2dTrigger; // 開始
    public GameObject PowerUp2dLoop;    // 継続
    public GameObject Target;
    public Transform CenterTrans;

    const float MaxScale = 1.6f;
    private int m_step;
    private float m_cnt;

    private float m_matColors;
    private float m_modelScale;
    private float m_defScale;
    public float AddScale = 1.0f;
    private List<Material> m_fadeMaterials = new List<Material>();

    /// <summary>
    /// The materials and base scale are gathered before Start changes the tint and zeroes the
    /// scale, so m_defScale holds the prefab's original size.
    /// </summary>
    private void Awake()
    {
        // 点滅エフェクト
        foreach (var mr in PowerUp3dLoop.GetComponentsInChildren<MeshRenderer>())
        {
            m_fadeMaterials.Add(mr.material);
        }
        // 大きさ変化用
        m_defScale = PowerUp3dLoop.transform.localScale.x;
    }

    private void Start()
    {
        foreach (var mat in m_fadeMaterials)
        {
            mat.SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, 0.5f));
        }
        // The model stays invisible until step 2 starts growing it.
        PowerUp3dLoop.transform.localScale = Vector3.zero;
        PowerUp2dLoop.SetActive(false);

        m_step = 0;
    }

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
                // 座標を敵の中心に移動させる
                PowerUp2dTrigger.transform.localPosition = Vector3.zero;
                PowerUp2dTrigger.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
                PowerUp2dLoop.transform.localPosition = Vector3.zero;
                PowerUp2dLoop.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
                m_step++;
                break;
            case 1:
                // The loop appears 0.5 s after the trigger has been positioned.
                if (m_cnt >= 0.5f)
                {
                    PowerUp2dLoop.SetActive(true);
                    m_cnt = 0.0f;
                    m_step++;
                }
                else
                {
                    m_cnt += Time.deltaTime;
                }
                break;

            case 2:
                // 0.22秒で最大点まで変化
                m_matColors = m_cnt / 0.22f;
                m_matColors = Mathf.Min(m_matColors, 1.0f);
                foreach (var mat in m_fadeMaterials)
                {
                    mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
                }
                // Scale grows linearly from zero to 1.6 times base over 0.22 s, e.g. 0.8 times
                // base at 0.11 s, while the tint reaches full brightness.
                m_modelScale = (m_cnt / 0.22f) * MaxScale;
                m_modelScale *= m_defScale * AddScale;
                PowerUp3dLoop.transform.localScale  = new Vector3(m_modelScale, m_modelScale, m_modelScale);

                if (m_cnt >= 0.22f)
                {
                    m_cnt = 0.0f;
                    m_step++;
                }
                else
                {
                    m_cnt += Time.deltaTime;
                }
                break;
            case 3:
                // 0.12秒で戻す
                if (m_cnt >= 0.12f)
                {
                    foreach (var mat in m_fadeMaterials)
                    {
                        mat.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
                    }
                    // Snaps to the exact resting values so the last interpolated frame leaves no
                    // error.
                    PowerUp3dLoop.transform.localScale  = new Vector3(m_defScale * AddScale, m_defScale * AddScale, m_defScale * AddScale);
                    m_cnt = 0.0f;
                    // 3dモデルエフェクト終了
                    m_step++;
                }
                else
                {
                    // Over 0.12 s the tint falls from 1 to 0.5 and the scale from 1.6 to 1.0 times
                    // base, e.g. 0.75 and 1.3 at 0.06 s.
                    m_matColors = 1.0f - (m_cnt / 0.12f) * .5f;
                    foreach (var mat in m_fadeMaterials)
                    {
                        mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
                    }
                    //xファイルのスケール変更
                    m_modelScale = MaxScale - (m_cnt / 0.12f) * (MaxScale - 1.0f);
                    m_modelScale *= m_defScale * AddScale;
                    PowerUp3dLoop.transform.localScale  = new Vector3(m_modelScale, m_modelScale, m_modelScale);
                    m_cnt += Time.deltaTime;
                }
                break;
            case 4: // 終了
                break;
        }
    }
}
