/*
 * Runs a multi-hit slash on a fixed set of targets. Set stores the attacker, a copy of the targets
 * and the damage, then places and scales the effect and arms it. Start loads DamageTimeList into a
 * queue. Once the effect is armed, Update advances a skill timer and fires one hit each time the
 * timer passes the next queued time. Each hit damages every target and spawns a randomly offset
 * explosion, and the final hit also shakes the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectCrossSlash : MonoBehaviour
{
    private GameObject m_attacker;
    private List<GameObject> m_targetList = new List<GameObject>();
    private float m_damage;
    private float m_damageAdd;
    public List<float> DamageTimeList;
    private Queue<float> m_damageTimeQueue = new Queue<float>();
    private float m_skillCnt;
    private bool m_isActive;


    public void Set(GameObject _attacker, List<GameObject> _targetList, float _damage, float _damageAdd, Vector3 _to, float _scale)
    {
        m_attacker = _attacker;

        m_damage = _damage;
        // The bonus damage is split evenly across the scheduled hits, e.g. a _damageAdd of 30 with
        // three entries in DamageTimeList gives 10 per hit.
        m_damageAdd = _damageAdd / DamageTimeList.Count;

        // The targets are copied, so later changes to the caller's list do not change who gets
        // hit.
        m_targetList.Clear();
        foreach (GameObject target in _targetList)
        {
            m_targetList.Add(target);
        }

        gameObject.transform.position = _to;

        gameObject.transform.localScale = gameObject.transform.localScale * _scale; //スケールアップしたのでオフセットも。。
        // Child OffsetToCam offsets get the same factor as the object's scale, so they stay in
        // proportion to the enlarged effect.
        OffsetToCam[] offsetToCam = gameObject.GetComponentsInChildren<OffsetToCam>();
        foreach (var offsetClass in offsetToCam) {
            offsetClass.offset = offsetClass.offset * _scale; 
        }


        m_isActive = true;
    }

    // Use this for initialization
    void Start()
    {
        m_damageTimeQueue.Clear();
        foreach (float time in DamageTimeList)
        {
            m_damageTimeQueue.Enqueue(time);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isActive)
        {
            if (m_damageTimeQueue.Count > 0)
            {
                // At most one queued time is used per frame, so two times closer together than a
                // frame fire on successive frames.
                if (m_skillCnt >= m_damageTimeQueue.Peek())
                {
                    OnHit();
                    m_damageTimeQueue.Dequeue();
                }
            }

            // The timer only runs while the effect is armed, so the hit times count from the first
            // Update after Set.
            m_skillCnt += Time.deltaTime;
        }
    }

    private void OnHit()
    {
        
        // OnHit runs before the Dequeue, so a count of 1 here means this is the last scheduled
        // hit.
        if (m_damageTimeQueue.Count <= 1)
        {
            BattleManager.Instance.BattleCamera.Shake(2.0f, 0.6f); //地味に大きめの振動。
        }

        foreach (GameObject target in m_targetList)
        {
            BattleChara charaClass = target.GetComponent<BattleChara>();
            if (charaClass)
            {
                float knockbackVal = 0f;
                BattleRobo.RoboAttackType damageRole = BattleRobo.RoboAttackType.blank;

                charaClass.OnDamage(m_attacker, m_damage, m_damageAdd, true, damageRole, knockbackVal);
                
                //スキル特殊エフェクト
                Vector3 _centerTrans = charaClass.CenterTrans.position;
                Vector3 _vec2skillTarget =  target.transform.position - m_attacker.transform.position ;
                // Pulls the spawn point one unit back along the attacker-to-target direction,
                // toward the attacker's side of the target.
                _centerTrans -= _vec2skillTarget.normalized *1f ;

                _centerTrans.x += UnityEngine.Random.Range(-1.8f,1.8f);
                _centerTrans.y += UnityEngine.Random.Range(-1.8f,1.8f);
                _centerTrans.z  += UnityEngine.Random.Range(-1.8f,1.8f);
                // After up to ±1.8 of jitter on each axis, the height is kept at 1 or above.
                _centerTrans.y = UnityEngine.Mathf.Max( _centerTrans.y, 1f ); //あんま下には出さない。。
               
                BattleEffects.Play("bom1", _centerTrans);

            }
            else
            {
                Debug.LogError("あり得ない筈。。");
            }
        }
    }
}
