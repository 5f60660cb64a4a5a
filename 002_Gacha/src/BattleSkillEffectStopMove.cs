/*
 * Plays the same grow-and-settle pop on an optional 3D model as the other skill effects and also
 * spins a clock hand through one full turn over StopTime seconds. Start reparents the 3D and 2D
 * loops to this object at the target's center height and clamps StopTime. Each Update first
 * destroys the object if Target is gone, then advances the hand while the battle is not paused,
 * then runs the step machine. Step 0 grows the model to 1.2 × base over 0.12 s, step 1 settles to
 * base over 0.09 s, and step 2 holds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleSkillEffectStopMove : MonoBehaviour
{
	/// <summary>
	/// Used without a null check in Update, so it must be assigned.
	/// </summary>
	public GameObject ClockHand;
	public float StopTime;

	public GameObject StopMove3dLoop;

	//UIオブジェクト
	public GameObject StopMove2dLoop;

	//ターゲット
	public GameObject Target;

	//中心位置
	public Transform CenterTrans;

	private int m_step;
	private float m_cnt;

	private float m_matColors = 0;
	private const float MaxScale = 1.2f;
	private float m_modelScale = 0;
	private float m_defScale;
	/// <summary>
	/// Seconds of unpaused time since Start; this drives the clock hand.
	/// </summary>
	private float m_stopCnt;

	public float AddScale = 1f;

	private List<Material> m_fadeMaterials     = new List<Material>();

	// Use this for initialization
	void Start ()
	{
		m_step = 0;

		if (StopMove3dLoop)
		{
			StopMove3dLoop.transform.parent = this.gameObject.transform;
			StopMove3dLoop.transform.localPosition = Vector3.zero;
			StopMove3dLoop.transform.Translate(0f, this.CenterTrans.position.y, 0f);
			StopMove3dLoop.transform.localRotation = Quaternion.identity;


			// すべてのメッシュコンポーネントを調べる
			foreach (MeshRenderer renderer in StopMove3dLoop.GetComponentsInChildren<MeshRenderer>())
			{
				m_fadeMaterials.Add(renderer.material);
			}

			foreach (var material in m_fadeMaterials)
			{
				material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0.5f));
			}

			m_defScale = StopMove3dLoop.transform.localScale.x;
		}

		if (StopMove2dLoop)
		{
			StopMove2dLoop.transform.parent = this.gameObject.transform;
			StopMove2dLoop.transform.localPosition = Vector3.zero;
			StopMove2dLoop.transform.Translate(0f, this.CenterTrans.position.y, 0f);
			StopMove2dLoop.transform.localRotation = Quaternion.identity;

			StopMove2dLoop.SetActive(true);
		}

		// Keeps the divisor in Update above zero, so a StopTime of 0 or less makes the hand jump
		// to a full turn almost at once.
		this.StopTime = Mathf.Max(StopTime, 0.001f);
		this.m_stopCnt = 0.0f;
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


		if(!BattleManager.Instance.IsPause())
		{
			float st = 0;
			float ed = 360;

			// Lerp clamps its fraction, so the angle stops at 360 once m_stopCnt passes StopTime.
			// For example, StopTime 2 with m_stopCnt 0.5 gives 90 degrees about the local up axis.
			float z = Mathf.Lerp(st, ed, m_stopCnt / this.StopTime);

			this.ClockHand.transform.localRotation = Quaternion.AngleAxis(z, Vector3.up);
			
			// Counted only when the battle is not paused, so a pause freezes the hand; the step
			// machine below keeps running regardless.
			m_stopCnt += Time.deltaTime;
		}


		switch(m_step)
		{
		case 0:
			//発生
			if(StopMove3dLoop)
			{
				m_matColors = m_cnt / 0.12f;
				m_matColors = Mathf.Min(m_matColors, 1f);

				foreach (var material in m_fadeMaterials)
				{
					material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
				}
			}
			if (StopMove3dLoop)
			{
				m_modelScale = (m_cnt / 0.12f * MaxScale);
				m_modelScale *= (m_defScale * AddScale);

				StopMove3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);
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
				if (StopMove3dLoop)
				{
					foreach (var material in m_fadeMaterials)
					{
						material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
					}
					StopMove3dLoop.transform.localScale = new Vector3(m_defScale * AddScale, m_defScale * AddScale, m_defScale * AddScale);
				}
				m_cnt = 0f;
				m_step++;
			}
			else
			{
				if (StopMove3dLoop)
				{
					m_matColors = 1f - (m_cnt / 0.09f) * 0.5f;

					foreach (var material in m_fadeMaterials)
					{
						material.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
					}
				}

				if (StopMove3dLoop)
				{
					m_modelScale = (MaxScale - ((m_cnt / 0.09f) * (MaxScale - 1.0f)));
					m_modelScale *= (m_defScale * AddScale);

					StopMove3dLoop.transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);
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
