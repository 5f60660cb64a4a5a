/*
 * Follows a target with a 3D aura model that pops in and settles each time the component is
 * enabled. Awake collects the model's materials and base scale once, and OnEnable blackens the
 * tint and restarts at step 0. Update keeps this object on Target: step 0 only positions it, step
 * 1 grows the model to 1.6 × base and brightens the tint over 0.22 s, step 2 returns to base scale
 * and half tint over 0.12 s, and step 3 holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSkillEffectStrongAura : MonoBehaviour
{
	//エフェクト
	public GameObject PowerUp3dLoop;

	//ターゲット
	public GameObject Target;

	//中心位置
	public Transform CenterTrans;

	private int m_step;
	private float m_cnt;

	private float m_matColors = 0;
	private const float MaxScale = 1.6f;
	private float m_modelScale = 0;
	private float m_defScale;

	public float AddScale = 1f;

	private List<Material> m_fadeMaterials     = new List<Material>();

	/// <summary>
	/// Runs before OnEnable, so the material list is ready for the reset there; PowerUp3dLoop must
	/// be assigned.
	/// </summary>
	void Awake ()
	{
		// すべてのメッシュコンポーネントを調べる
		foreach (MeshRenderer renderer in PowerUp3dLoop.GetComponentsInChildren<MeshRenderer>())
		{
			m_fadeMaterials.Add(renderer.material);
		}

		m_defScale = PowerUp3dLoop.transform.localScale.x;
	}

	void OnEnable()
	{
		foreach (var material in m_fadeMaterials)
		{
			material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0.5f));
		}

		m_step = 0;
	}

	// Use this for initialization
	void Start ()
	{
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

		if (m_step > 0)
		{
			// From step 1 on, the aura is moved onto Target every frame; step 0 below places it
			// the first time.
			this.gameObject.transform.position = Target.transform.position;
		}

		switch(m_step)
		{
		case 0:
			this.gameObject.transform.position = Target.transform.position;
			m_step++;
			
			break;
		case 1:
			//発生
			m_matColors = m_cnt / 0.22f;
			m_matColors = Mathf.Min(m_matColors, 1f);

			foreach (var material in m_fadeMaterials)
			{
				material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
			}
			
			m_modelScale = (m_cnt / 0.22f * BattleSkillEffectStrongAura.MaxScale);
			m_modelScale *= (m_defScale * AddScale);

			PowerUp3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);

			if(m_cnt >= 0.22f)
			{
				m_cnt = 0f;
				m_step++;
			}
			else
			{
				m_cnt += Time.deltaTime;
			}
			break;
		case 2:
			//消える
			if(m_cnt >= 0.12f)
			{
				foreach (var material in m_fadeMaterials)
				{
					material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
				}
				PowerUp3dLoop.transform.localScale = new Vector3(m_defScale * AddScale, m_defScale * AddScale, m_defScale * AddScale);

				m_cnt = 0f;
				m_step++;
			}
			else
			{
				m_matColors = 1f - (m_cnt / 0.12f) * 0.5f;

				foreach (var material in m_fadeMaterials)
				{
					material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
				}

				// Falls from 1.6 to 1.0 of base; at m_cnt 0.06 it is 1.3.
				m_modelScale = (BattleSkillEffectStrongAura.MaxScale - (m_cnt / 0.12f) * (BattleSkillEffectStrongAura.MaxScale - 1.0f));
				m_modelScale *= (m_defScale * AddScale);

				PowerUp3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);

				m_cnt += Time.deltaTime;
			}
			break;
		case 3:
			//次のループまで
			break;
		}
	}
}
