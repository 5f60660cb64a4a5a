/*
 * Runs the same grow-and-settle animation as the speed-down effect on an optional 3D model, which
 * is reparented to this object at the target's center height. The 2D loop is hidden in Start and
 * is switched on only once SpeedUp2dTrigger no longer exists. The trigger itself is only lifted by
 * the center height, not reparented. Step 0 scales the model from 0 to 1.2 × base and the tint
 * from 0 to 1 over 0.12 s, step 1 returns to base scale and tint 0.5 over 0.09 s, and step 2 idles
 * until Target is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleSkillEffectSpeedUp : MonoBehaviour
{
	public GameObject SpeedUp3dLoop;

	//UIオブジェクト
	public GameObject SpeedUp2dLoop;

	//UIオブジェクト
	public GameObject SpeedUp2dTrigger;

	//ターゲット
	public GameObject Target;

	//中心位置
	public Transform CenterTrans;

	/// <summary>
	/// Animation phase: 0 grow, 1 settle, 2 idle.
	/// </summary>
	private int m_step;
	private float m_cnt;

	private float m_matColors = 0;
	private const float MaxScale = 1.2f;
	private float m_modelScale = 0;
	private float m_defScale;

	public float AddScale = 1f;

	private List<Material> m_fadeMaterials     = new List<Material>();

	// Use this for initialization
	void Start ()
	{
		m_step = 0;

		if (SpeedUp3dLoop)
		{
			SpeedUp3dLoop.transform.parent = this.gameObject.transform;
			SpeedUp3dLoop.transform.localPosition = Vector3.zero;
			SpeedUp3dLoop.transform.Translate(0f, this.CenterTrans.position.y, 0f);
			SpeedUp3dLoop.transform.localRotation = Quaternion.identity;


			// すべてのメッシュコンポーネントを調べる
			foreach (MeshRenderer renderer in SpeedUp3dLoop.GetComponentsInChildren<MeshRenderer>())
			{
				m_fadeMaterials.Add(renderer.material);
			}

			foreach (var material in m_fadeMaterials)
			{
				material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0.5f));
			}

			// Only x is read; the model is then scaled uniformly on all axes.
			m_defScale = SpeedUp3dLoop.transform.localScale.x;
			
		}

		if (SpeedUp2dLoop)
		{
			SpeedUp2dLoop.SetActive(false);
		}

		if (SpeedUp2dTrigger)
		{
			// Adds to the existing local offset, so the position the trigger was authored with is
			// kept.
			SpeedUp2dTrigger.transform.localPosition += new Vector3(0f, this.CenterTrans.position.y, 0f);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//ターゲットが消えていたら終了
		if (!Target)
		{
			Spawner.Destroy(this.gameObject);
			return;
		}

		// Relies on Unity's destroyed-object test: once the trigger is destroyed or was never
		// assigned, the loop turns on the next frame and stays on.
		if (SpeedUp2dLoop && !SpeedUp2dLoop.activeSelf && !SpeedUp2dTrigger)
		{
			SpeedUp2dLoop.SetActive(true);
		}

		switch(m_step)
		{
		case 0:
			//発生
			if(SpeedUp3dLoop)
			{
				m_matColors = m_cnt / 0.12f;
				m_matColors = Mathf.Min(m_matColors, 1f);

				foreach (var material in m_fadeMaterials)
				{
					material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
				}
			}
			if (SpeedUp3dLoop)
			{
				m_modelScale = (m_cnt / 0.12f * BattleSkillEffectSpeedUp.MaxScale);
				m_modelScale *= (m_defScale * AddScale);

				SpeedUp3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);
			}

			if(m_cnt >= 0.12f)
			{
				m_cnt = 0f;
				m_step++;
			}
			else
			{
				m_cnt += Time.deltaTime;
			}
			break;
		case 1:
			//消える
			if(m_cnt >= 0.09f)
			{
				if (SpeedUp3dLoop)
				{
					foreach (var material in m_fadeMaterials)
					{
						material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
					}
					SpeedUp3dLoop.transform.localScale = new Vector3(m_defScale * AddScale, m_defScale * AddScale, m_defScale * AddScale);
				}
				m_cnt = 0f;
				m_step++;
			}
			else
			{
				if (SpeedUp3dLoop)
				{
					m_matColors = 1f - (m_cnt / 0.09f) * 0.5f;
					foreach (var material in m_fadeMaterials)
					{
						material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
					}
				}
				

				if (SpeedUp3dLoop)
				{
					// Falls linearly from 1.2 to 1.0 of base; halfway, at m_cnt 0.045, it gives
					// 1.1.
					m_modelScale = (BattleSkillEffectSpeedUp.MaxScale - ((m_cnt / 0.09f) * (BattleSkillEffectSpeedUp.MaxScale - 1.0f)));
					m_modelScale *= (m_defScale * AddScale);

					SpeedUp3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);
				}

				m_cnt += Time.deltaTime;
			}
			break;
		case 2:
			//次のループまで
			break;
		}
	}
}
