/*
 * Hands a beam skill to the BattleBulletLaserBeam in Bullet. Set stores the parameters and arms
 * the component. On the first armed Update it fires the beam, with a damage tick every 0.1 s.
 * Later Updates wait for the bullet to go inactive, then destroy this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectLaserBeam : MonoBehaviour
{
    /// <summary>
    /// Tick length passed to the bullet; how it is applied is up to BattleBulletLaserBeam.Shot.
    /// </summary>
    private const float damageInterval = 0.1f;

    public BattleBulletLaserBeam Bullet;
    private GameObject m_attacker;
    private List<GameObject> m_targetList = new List<GameObject>();

    private Vector3 m_fromPos;
    private Vector3 m_toVec;
    private float m_damage;
    private float m_damageAdd;
    private float m_width;
    private bool m_isActive;
    /// <summary>
    /// False until the beam has been fired; it separates the firing frame from the waiting phase.
    /// </summary>
    private bool m_isShotAfter;

    public void Set (GameObject _attacker, List<GameObject> _targetList, float _damage, float _damageAdd, Vector3 _from, Vector3 _toVec, float _width)
    {
        m_attacker = _attacker;

        m_damage = _damage;
        // The bonus damage is passed on whole here, not divided per tick.
        m_damageAdd = _damageAdd;

        m_fromPos = _from;
        m_toVec = _toVec;
        m_width = _width;

        m_targetList.Clear();
        foreach (GameObject target in _targetList)
        {
            m_targetList.Add(target);
        }

        m_isActive = true;
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (m_isActive)
        {
            if (m_isShotAfter)
            {
                if (Bullet.IsActive() == false)
                {
                    m_isActive = false;
                    Destroy(gameObject);
                }
            }
            else
            {
                // The beam only fires from an idle bullet. If the bullet is busy, an error is
                // logged and, because m_isShotAfter stays false, the shot is tried again next
                // frame.
                if (Bullet.IsActive() == false)
                {
                    Bullet.Shot(m_attacker, m_targetList, m_damage, m_damageAdd, m_fromPos, m_toVec, m_width, damageInterval);
                    m_isShotAfter = true;
                }
                else
                {
                    Debug.LogError("あり得ない筈。。");
                }
            }
        }
	}
}
