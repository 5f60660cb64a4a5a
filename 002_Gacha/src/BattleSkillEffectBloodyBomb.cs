/*
 * Fires a volley of bullets, one pooled launcher per shot, and then removes itself. Set stores the
 * attacker, the target copy, the positions and the damage, then arms the effect. Update fires the
 * first shot on the first armed frame and one more every 0.2 seconds until m_shotNum shots have
 * gone. It shows the nozzle effect for about 0.3 seconds from the first shot. Once all shots are
 * fired, it destroys the object on the first frame in which no launcher in Bullets reports active.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleSkillEffectBloodyBomb : MonoBehaviour {
	public List<BattleBulletLauncher> Bullets;
	public GameObject NozzleEffect;

	GameObject m_attacker;
	Vector3 m_fromPos;
	Vector3 m_toPos;
	float m_damage;
	float m_damageAdd;
	List<GameObject> m_targetList = new List<GameObject>();
	float m_cnt = 0f;
	float m_nozzleCnt;
	float m_bulletInterval;
	int m_curBulletIdx;
	bool m_isActive;
	float m_scale;
	int m_shotNum;
	int m_rnd;
	Sound.SE m_hitSE;
	const float nozzleEffectInterval = 0.3f;

	public void Set(GameObject _attacker, List<GameObject> _targetList, Vector3 _from, Vector3 _to, Vector3 _nozzleVec, float _damage, float _damageAdd, float _scale, int _shotNum, Sound.SE _hitSE) {
		m_attacker = _attacker;
		m_damage = _damage;
		// The bonus damage is spread evenly across the volley. For example, an add of 30 over 3
		// shots gives 10 per bullet.
		m_damageAdd = _damageAdd / _shotNum;
		m_fromPos = _from;
		m_toPos = _to;
		m_scale = _scale;
		m_shotNum = _shotNum;
		m_hitSE = _hitSE;
		NozzleEffect.transform.position = _from;
		NozzleEffect.transform.rotation = Quaternion.LookRotation(_nozzleVec);
		// Shot n uses Bullets[n], so the launcher list must hold at least as many entries as
		// shots.
		if ( _shotNum > Bullets.Count ) Debug.LogError("弾を増やしてください。");
		m_targetList.Clear();
		foreach(GameObject _o in _targetList) { m_targetList.Add( _o ); }
		// This one roll per volley fixes which side the first bullet curves toward.
		m_rnd = UnityEngine.Random.Range(0, 100);
		m_isActive = true;
	}

	void Start () {
	
	}
	
	void Update () {
		if(m_isActive) {
			if(m_curBulletIdx >= m_shotNum) {
				bool _isEcs = true;
				foreach(BattleBulletLauncher _b in Bullets) { if(_b.IsActive()) _isEcs = false; }
				if(_isEcs) {
					m_isActive = false;
					Destroy( gameObject );
				}
			} else {
				// m_bulletInterval starts at 0, so the first bullet goes out on the first armed
				// frame. Later bullets wait 0.2 seconds.
				if(m_cnt >= m_bulletInterval) {
					BattleBulletBase _b = Bullets[m_curBulletIdx];
					Vector3 _toPos = m_toPos;
					// Each bullet lands at a random point up to 8 units off the aim point on X and
					// Z.
					_toPos.x += UnityEngine.Random.Range(-8.0f, 8.0f);
					_toPos.z += UnityEngine.Random.Range(-8.0f, 8.0f);
					float _tmpScale = m_scale;
					if ( ! _b.IsActive() ) {
						BattleBulletLauncher blt = (BattleBulletLauncher)_b;
						float[] _fds = {-70, 70};
						// The index alternates between -70 and 70 as shots advance. For example,
						// with m_rnd 37 (odd), shot 0 gives (1+0)%2=1, which is +70, then shot 1
						// gives -70, and so on. The chosen yaw is then jittered by ±15.
						int _rnd = ((m_rnd % 2)  + m_curBulletIdx) % _fds.Length ;
						float _sign = _fds[_rnd];
						_sign += UnityEngine.Random.Range(-15.0f, 15.0f);
						Vector3 _dif = new Vector3(0f, _sign, 0f);
						blt.Shot(m_attacker, m_targetList, m_damage, m_damageAdd, m_fromPos, _toPos, _dif, true, _tmpScale, m_hitSE, true, true, true, BattleRobo.RoboAttackType.blank);
						SoundPlayer.PlaySE(Sound.SE.SE017_BTL_CANNON1);
					} else {
						Debug.LogError("あり得ない筈。。");
					}
					// The nozzle flash is switched on and its timer reset only for the first shot.
					// It is not re-triggered for each bullet.
					if(m_curBulletIdx <= 0) { NozzleEffect.SetActive(true); m_nozzleCnt = 0; }
					m_curBulletIdx++;
					m_bulletInterval = 0.2f;
					m_cnt = 0f;
				}
			}
			// Once the timer passes 0.3 seconds it stops counting, and the flash stays hidden for
			// the rest of the volley.
			if(m_nozzleCnt >= nozzleEffectInterval) {
				NozzleEffect.SetActive(false);
			} else {
				m_nozzleCnt += Time.deltaTime;
			}
			m_cnt += Time.deltaTime;
		}
	}
}
