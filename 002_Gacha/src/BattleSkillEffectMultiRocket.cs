/*
 * Fires the launchers in Bullets one at a time once Set has armed the component. Update launches
 * the next launcher whenever a random gap of 0.1 to 0.2 s has passed. Each shot aims within ±5 of
 * the target point in x and z, at a random speed. After the last launch, the object is destroyed
 * once no launcher is still active.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectMultiRocket : MonoBehaviour
{
    public List<BattleBulletLauncher> Bullets;
	private GameObject m_attacker;
	private List<GameObject> m_targetList = new List<GameObject>();

	private Vector3 m_fromPos;
	private Vector3 m_toPos;
	private float m_damage;
	private float m_damageAdd;
	private float m_cnt;
	/// <summary>
	/// Starts at 0, like m_cnt, so the first rocket leaves on the first armed frame.
	/// </summary>
	private float m_bulletInterval;
	private int m_curBulletIdx;
	private bool m_isActive;


	public void Set (GameObject _attacker, List<GameObject> _targetList, Vector3 _from, Vector3 _to, float _damage, float _damageAdd)
	{
		m_attacker = _attacker;

		m_damage = _damage;
		m_damageAdd = _damageAdd;

		m_fromPos = _from;
		m_toPos = _to;

		m_targetList.Clear();
		foreach (GameObject target in _targetList)
		{
			m_targetList.Add(target);
		}

		m_isActive = true;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (m_isActive)
		{
			if (m_curBulletIdx >= Bullets.Count)
			{
				bool isActive = true;
				foreach (var bullet in Bullets)
				{
					if (bullet.IsActive())
					{
						isActive = false;
					}
				}
				if (isActive)
				{
					m_isActive = false;
					Destroy(gameObject);
				}
			}
			else if (m_cnt >= m_bulletInterval)
			{
				BattleBulletBase bullet = Bullets[m_curBulletIdx];

                Vector3 _rndTo = m_toPos; //弾幕をランダムで広げて打つ
                _rndTo.x += UnityEngine.Random.Range(-5f, 5f);
                _rndTo.z += UnityEngine.Random.Range(-5f, 5f);

                float rndSpeed = UnityEngine.Random.Range(2.6f, 2.9f);

				if (bullet.IsActive() == false)
				{
					BattleBulletLauncher launcher = bullet as BattleBulletLauncher;
					// The bonus damage is split evenly across the rockets, e.g. 40 over 4
					// launchers gives 10 each.
					float damageAdd = m_damageAdd / Bullets.Count;
					launcher.Shot(m_attacker, m_targetList, m_damage, damageAdd, m_fromPos, _rndTo, Vector3.zero, true, rndSpeed);
				}
				else
				{
					Debug.LogError("あり得ない筈。。");
				}

				// The index advances even when the launcher was busy, so a busy launcher is
				// skipped rather than retried.
				m_curBulletIdx++;
				m_bulletInterval = Random.Range(0.1f, 0.2f);
				m_cnt = 0.0f;
			}
			else
			{
				m_cnt += Time.deltaTime;
			}
		}
	}
}
