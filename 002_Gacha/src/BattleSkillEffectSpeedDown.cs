/*
 * Plays a brief pop-in on a 3D model for a speed-down effect and shows a 2D loop, both placed at
 * the target's center height under this object. Start reparents both loops, collects the 3D
 * model's materials and records its base scale. Update then advances m_step using the seconds
 * counted in m_cnt: step 0 grows the model from nothing to 1.2 times base while brightening its
 * tint over 0.12 s, step 1 eases back to base scale and half tint over 0.09 s, and step 2 holds.
 * The object is destroyed once Target is gone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleSkillEffectSpeedDown : MonoBehaviour
{
	/// <summary>
	/// Optional: every use is guarded, so without it only the 2D loop shows.
	/// </summary>
	public GameObject SpeedDown3dLoop;

	//UIオブジェクト
	public GameObject SpeedDown2dLoop;

	//ターゲット
	public GameObject Target;

	//中心位置
	public Transform CenterTrans;

	private int m_step;
	/// <summary>
	/// Seconds spent in the current step; reset to 0 whenever m_step advances.
	/// </summary>
	private float m_cnt;

	private float m_matColors = 0;
	private const float MaxScale = 1.2f;
	private float m_modelScale = 0;
	private float m_defScale;

	public float AddScale = 1f;

	/// <summary>
	/// Filled once in Start from renderer.material, which hands back per-renderer instances, so
	/// tinting here does not alter shared assets.
	/// </summary>
	private List<Material> m_fadeMaterials     = new List<Material>();

	// Use this for initialization
	void Start ()
	{
		m_step = 0;

		if (SpeedDown3dLoop)
		{
			SpeedDown3dLoop.transform.parent = this.gameObject.transform;
			SpeedDown3dLoop.transform.localPosition = Vector3.zero;
			SpeedDown3dLoop.transform.Translate(0f, this.CenterTrans.position.y, 0f);
			SpeedDown3dLoop.transform.localRotation = Quaternion.identity;


			// すべてのメッシュコンポーネントを調べる
			foreach (MeshRenderer renderer in SpeedDown3dLoop.GetComponentsInChildren<MeshRenderer>())
			{
				m_fadeMaterials.Add(renderer.material);
			}

			foreach (var material in m_fadeMaterials)
			{
				material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0.5f));
			}

			m_defScale = SpeedDown3dLoop.transform.localScale.x;
		}

		// Unlike the 3D loop, this object is used without a check, so it must be assigned.
		SpeedDown2dLoop.transform.parent = this.gameObject.transform;
		SpeedDown2dLoop.transform.localPosition = Vector3.zero;
		SpeedDown2dLoop.transform.Translate(0f, this.CenterTrans.position.y, 0f);
		SpeedDown2dLoop.transform.localRotation = Quaternion.identity;

		SpeedDown2dLoop.SetActive(true);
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

		switch(m_step)
		{
		case 0:
			//発生
			if(SpeedDown3dLoop)
			{
				m_matColors = m_cnt / 0.12f;
				m_matColors = Mathf.Min(m_matColors, 1f);

				foreach (var material in m_fadeMaterials)
				{
					material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
				}
			}
			if(SpeedDown3dLoop)
			{
				// Scale is not clamped. At m_cnt 0.06 it is 0.6 × base × AddScale. The counter is
				// tested only after this frame's scale is applied, so the last frame of the step
				// can pass 1.2, for example 1.3 at m_cnt 0.13.
				m_modelScale = (m_cnt / 0.12f * BattleSkillEffectSpeedDown.MaxScale);
				m_modelScale *= (m_defScale * AddScale);

				SpeedDown3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);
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
				if(SpeedDown3dLoop)
				{
					foreach (var material in m_fadeMaterials)
					{
						material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
					}
					// Snaps to exact base scale so the resting pose does not depend on frame
					// timing.
					SpeedDown3dLoop.transform.localScale = new Vector3(m_defScale * AddScale, m_defScale * AddScale, m_defScale * AddScale);
				}

				m_cnt = 0f;
				m_step++;
			}
			else
			{
				if(SpeedDown3dLoop)
				{
					m_matColors = 1f - (m_cnt / 0.09f) * 0.5f;

					foreach (var material in m_fadeMaterials)
					{
						material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
					}
				}
				

				if(SpeedDown3dLoop)
				{
					m_modelScale = (BattleSkillEffectSpeedDown.MaxScale - (m_cnt / 0.09f) * (BattleSkillEffectSpeedDown.MaxScale - 1.0f));
					m_modelScale *= (m_defScale * AddScale);

					SpeedDown3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);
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
