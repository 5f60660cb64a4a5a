/*
 * Runs sustained gunfire. Awake builds the hit schedule from DamageStartTime toward DamageEndTime
 * in 0.2 s steps and caches the child SsSprites. Set then splits the bonus damage over those hits,
 * copies the targets, and places, aims and scales the effect. Each Update fires at most one due
 * hit, and UpdateBullets shows the nozzle and launches an idle MoveTo bullet about every 0.08 s
 * inside the damage window. Once the schedule is empty, the object destroys itself after the
 * nozzle, every bullet and every sprite have stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSkillEffectMillionSnipe : MonoBehaviour
{
    private const float bulletInterval = 0.08f;
    private const float damageInterval = 0.2f;

    public float DamageStartTime;
    public float DamageEndTime;
    public GameObject NozzleEffect;
    public List<MoveTo> BulletList;
    private GameObject m_attacker;
    private List<GameObject> m_targetList = new List<GameObject>();
    private float m_damage;
    private float m_damageAdd;
    private float m_scale;
    private float m_skillCnt;
    private float m_bulletCnt;
    private int m_bulletShotNum;
    private Queue<float> m_damageTimeQueue = new Queue<float>();

    private SsSprite[] m_ssSprites;

    public void Set(GameObject _attacker, List<GameObject> _targetList, float _damage, float _damageAdd, Vector3 _from, Vector3 _toVec, float _scale)
    {
        m_attacker = _attacker;

        m_damage = _damage;
        // Set divides by the number of hits Awake queued. For example, a start of 0 and an end of
        // 0.9 queue 0, 0.2, 0.4, 0.6 and 0.8, so a bonus of 50 becomes 10 per hit.
        m_damageAdd = _damageAdd / m_damageTimeQueue.Count;

        m_scale = _scale;

        m_targetList.Clear();
        foreach (GameObject target in _targetList)
        {
            m_targetList.Add(target);
        }

        this.gameObject.transform.position = _from;
        // The effect faces along _toVec, so the local bullet offsets below are relative to the
        // firing direction.
        this.gameObject.transform.rotation = Quaternion.LookRotation(_toVec);

        this.gameObject.transform.localScale = this.gameObject.transform.localScale * _scale; //スケールアップしたのでオフセットも。。
        OffsetToCam[] offsetToCam = this.gameObject.GetComponentsInChildren<OffsetToCam>();
        foreach (var offsetClass in offsetToCam) {
            offsetClass.offset = offsetClass.offset * _scale; 
        }
    }

    private void Awake()
    {
        m_damageTimeQueue.Clear();
        // The end time itself is never queued, because the loop stops once time reaches
        // DamageEndTime.
        for (float time = DamageStartTime; time < DamageEndTime; time += damageInterval)
        {
            m_damageTimeQueue.Enqueue(time);
        }

        // The sprites are cached once; any that are later destroyed read as false in the cleanup
        // check.
        m_ssSprites = this.gameObject.GetComponentsInChildren<SsSprite>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (m_damageTimeQueue.Count > 0)
        {
            if (m_skillCnt >= m_damageTimeQueue.Peek())
            {
                OnHit();
                m_damageTimeQueue.Dequeue();
            }
        }
        else
        {
            // The flag stays true only if nothing is still showing, and only then is the object
            // destroyed.
            bool isActive = true;
            if (NozzleEffect.activeSelf)
            {
                isActive = false;
            }
            foreach (var bullet in BulletList)
            {
                if (bullet.IsActive())
                {
                    isActive = false;
                    break;
                }
            }
            foreach (var spr in m_ssSprites)
            {
                if (spr && spr.IsPlaying())
                {
                    isActive = false;
                    break;
                }
            }
            if (isActive)
            {
                Destroy(gameObject);
            }
        }

        // Bullets keep updating after the last hit, so the nozzle gets switched off once the
        // window has passed.
        UpdateBullets();

        m_skillCnt += Time.deltaTime;
    }

    private void UpdateBullets()
    {
        // The window includes both ends; outside it the nozzle is hidden.
        if (m_skillCnt >= DamageStartTime && m_skillCnt <= DamageEndTime)
        {
            if (NozzleEffect.activeSelf == false)
            {
                NozzleEffect.SetActive(true);
            }

            if (m_bulletCnt >= bulletInterval)
            {
                foreach (var bullet in BulletList)
                {
                    if (bullet.IsActive() == false)
                    {
                        float[] offset = { -2.0f, 2.0f };
                        Vector3 shotPos = Vector3.zero;
                        // Shots alternate sides at x -2 and +2, with ±1.3 jitter and ±2 height,
                        // e.g. the first shot lands between x -3.3 and -0.7.
                        shotPos.x = offset[m_bulletShotNum % 2];
                        shotPos.x += Random.Range(-1.3f, 1.3f);
                        shotPos.y = Random.Range(-2.0f, 2.0f);
                        
                        bullet.gameObject.transform.localPosition = shotPos;
                        bullet.Shot();

                        m_bulletShotNum++;

                        // The sound plays on odd counts only (1, 3, 5…), so once per pair of
                        // shots.
                        if (m_bulletShotNum % 2 == 1)
                        {
                            SoundPlayer.PlaySE(Sound.SE.SE064_SKILL_01);
                        }

                        // At most one bullet is launched per interval. If every bullet is busy,
                        // none fires, but the timer still resets.
                        break;
                    }
                }

                m_bulletCnt = 0.0f;
            }
            else
            {
                m_bulletCnt += Time.deltaTime;
            }
        }
        else
        {
            if (NozzleEffect.activeSelf)
            {
                NozzleEffect.SetActive(false);
            }
        }
    }

    private void OnHit()
    {
        foreach (GameObject target in m_targetList)
        {
            BattleChara charaClass = target.GetComponent<BattleChara>();
            if (charaClass)
            {
                float knockbackVal = 0f;
                BattleRobo.RoboAttackType damageRole = BattleRobo.RoboAttackType.blank;

                charaClass.OnDamage(m_attacker, m_damage, m_damageAdd, true, damageRole,knockbackVal);
                
                Vector3 _centerTrans = charaClass.CenterTrans.position;
                Vector3 _vec2skillTarget =  target.transform.position - m_attacker.transform.position ;
                _centerTrans -= _vec2skillTarget.normalized *1f ;

                _centerTrans.x += Random.Range(-1.8f,1.8f);
                _centerTrans.y += Random.Range(-1.8f,1.8f);
                _centerTrans.z  += Random.Range(-1.8f,1.8f);
                _centerTrans.y = Mathf.Max( _centerTrans.y, 1f ); //あんま下には出さない。。
                
                GameObject bom02 = BattleEffects.Play("bom2_skill", _centerTrans);
                // Each explosion is sized by the skill scale passed to Set.
                bom02.transform.localScale = Vector3.one * m_scale;

                SoundPlayer.PlaySE(Sound.SE.SE068_SKILL_05);
            }
            else
            {
                Debug.LogError("あり得ない筈。。");
            }
        }

        // One shake per hit, with strength growing with the scale and lasting one damage interval.
        BattleManager.Instance.BattleCamera.Shake(m_scale * 1.4f, damageInterval);
    }
}
