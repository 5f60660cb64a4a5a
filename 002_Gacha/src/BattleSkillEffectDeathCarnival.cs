/*
 * Plays a power-up visual on Target with orbiting spirits. Start collects per-renderer materials
 * of PowerUp3dLoop, gives them ReplaceTex and a black tint, records the model's base scale,
 * shrinks it to zero and hides the 2D loop. Every Update removes the whole effect once Target is
 * gone and spins SpiritsRoot while the battle is not paused. A small state machine in m_step,
 * timed by m_cnt, then lifts the 2D parts, shows the loop, places the spirits, and pulses the
 * model up and back down before idling in step 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectDeathCarnival : MonoBehaviour
{
    public GameObject PowerUp3dLoop;    // 自身の3d-モデル用ループエフェクト
    public GameObject PowerUp2dTrigger; // 開始
    public GameObject PowerUp2dLoop;    // 継続
    public GameObject Target;
    public Transform CenterTrans;

    const float MaxScale = 1.6f;
    /// <summary>
    /// Current stage, 0 to 4; each transition resets m_cnt to 0 so that every stage times itself
    /// from zero.
    /// </summary>
    private int m_step;
    private float m_cnt;

    private float m_matColors;
    private float m_modelScale;
    /// <summary>
    /// Base scale read from the model's x axis and used for all three axes.
    /// </summary>
    private float m_defScale;
    public float AddScale = 1.0f;
    private List<Material> m_fadeMaterials = new List<Material>();

    /// <summary>
    /// SpiritsNum picks row SpiritsNum-1 of the layout table below, so it must be 1 to 4. For
    /// example, 3 spirits sit at (0,5), (-4.33,-2.5) and (4.33,-2.5), evenly spaced on a circle of
    /// radius 5 in the x/z plane.
    /// </summary>
    public int SpiritsNum;
    public List<GameObject> Spirits;
    public GameObject SpiritsRoot;

    public Texture2D ReplaceTex;

    //配置のテーブル
    Vector2[,] spirtsPosTable = 
    {
        { new Vector2(0, 5), new Vector2(), new Vector2(), new Vector2() },
        { new Vector2(5, 0), new Vector2(-5, 0), new Vector2(), new Vector2() },
        { new Vector2(0, 5), new Vector2(-4.33f, -2.5f), new Vector2(4.33f, -2.5f), new Vector2() },
        { new Vector2(5, 0), new Vector2(-5, 0), new Vector2(0, 5), new Vector2(0, -5) }
    };


    private void Start()
    {
        // Without a 3D model, no materials are collected and m_defScale stays 0.
        if (PowerUp3dLoop)
        {
            // 点滅エフェクト
            foreach (var mr in PowerUp3dLoop.GetComponentsInChildren<MeshRenderer>())
            {
                // Reading mr.material gives each renderer its own material instance, so the tint
                // changes below do not touch shared assets.
                m_fadeMaterials.Add(mr.material);
            }

            foreach (var mat in m_fadeMaterials)
            {
                mat.mainTexture = ReplaceTex;
                mat.SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, 0.5f));
            }

            // 大きさ変化用
            m_defScale = PowerUp3dLoop.transform.localScale.x;
        }

        if (PowerUp3dLoop)
        {
            // The model starts at zero scale and stays invisible until step 2 grows it.
            PowerUp3dLoop.transform.localScale = Vector3.zero;
        }
        if (PowerUp2dLoop)
        {
            PowerUp2dLoop.SetActive(false);
        }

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

        if (!BattleManager.Instance.IsPause())
        {
            // Converts the frame time into 60 fps frames, so 2 degrees per frame turns the root
            // about 120 degrees per second at any frame rate.
            float dt = Time.deltaTime / 0.01666667f;

            float spd = 2f;
            SpiritsRoot.transform.Rotate(Vector3.up, spd*dt);
        }

        switch (m_step)
        {
            case 0:
                if (PowerUp2dTrigger)
                {
                    // 座標を敵の中心に移動させる
                     PowerUp2dTrigger.transform.localPosition = Vector3.zero;
                     // Translate works in the object's own axes here, raising it by the world
                     // height of CenterTrans above the zeroed local origin.
                     PowerUp2dTrigger.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
                }
                if ( PowerUp2dLoop)
                {
                     PowerUp2dLoop.transform.localPosition = Vector3.zero;
                     PowerUp2dLoop.transform.Translate(0.0f, CenterTrans.position.y, 0.0f);
                }
                m_step++;
                break;
            case 1:
                // m_cnt is 0 on entry to this step, so this branch runs on the first frame of step
                // 1.
                if (m_cnt >= 0.0f)
                {
                    if (PowerUp2dLoop)
                    {
                        PowerUp2dLoop.SetActive(true);
                    }

                    m_cnt = 0.0f;

                    //3Dが Nullなら終了
                    if (PowerUp3dLoop)
                    {
                        m_step++;
                    }
                    else
                    {
                        // Steps 2 and 3 scale PowerUp3dLoop, so without it the machine jumps
                        // straight to the idle step.
                        m_step = 4;
                    }
                }
                else
                {
                    m_cnt += Time.deltaTime;
                }
                break;

            case 2:

                // The spirits are re-placed every frame of step 2, and the loop stops early if
                // fewer spirit objects exist than SpiritsNum asks for.
                for (int i = 0 ; i < SpiritsNum; i ++)
                {
                    if (i >= Spirits.Count)
                    {
                        break;
                    }

                    Vector3 sPos = Vector3.zero;
                    sPos.x = spirtsPosTable[SpiritsNum-1, i].x;
                    sPos.z = spirtsPosTable[SpiritsNum-1, i].y;

                    Spirits[i].transform.localPosition = sPos;
                    Spirits[i].SetActive(true);
                }
                // 0.22秒で最大点まで変化
                m_matColors = m_cnt / 0.22f;
                m_matColors = Mathf.Min(m_matColors, 1.0f);
                foreach (var mat in m_fadeMaterials)
                {
                    mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
                }
                // Scale grows linearly from zero to MaxScale times the base over 0.22 s, e.g. 0.8
                // times base at 0.11 s.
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
                    // Snaps to the exact resting state (half tint, base scale) so no leftover from
                    // the last frame remains.
                    foreach (var mat in m_fadeMaterials)
                    {
                        mat.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
                    }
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
