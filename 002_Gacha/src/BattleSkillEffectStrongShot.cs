/*
 * Fires a burst of one skill shot from a robo, choosing the firing pattern from the runtime type
 * of the first bullet in a freshly instantiated BattleBullets pool. Set must be called first: it
 * sizes the burst, splits the extra damage across it and enables Update. Each Update then fires
 * one idle pooled bullet per interval, or drives a single machine-gun bullet that counts its own
 * shots. Once the count is reached and no bullet is still active, the component and the pool
 * destroy themselves.
 */
using System;
using UnityEngine;

public class BattleSkillEffectStrongShot : MonoBehaviour
{
	BattleNormalRobo m_attacker;
	GameObject m_target;
	Vector3 m_fromPos;
	Vector3 m_toPos;

	float m_damage;
	float m_damageAdd;

	Type m_bulletType;
	BattleBullets m_bullets;
	float m_bulletInterval = 0f;
	float m_bulletIntervalTime = 0f;
	float m_shotTimeLength;

    float m_scale;
	int m_bulletCnt = 0;
	int m_shotNum = 0;

	bool m_isActive = false;

	int m_step = 0;

	int m_rnd;

	LoopSoundHandle m_gatlingSE = null;

	/// <summary>
	/// Speed divides both the interval and the shot time, so it changes the firing rate but not the
	/// shot count.
	/// </summary>
	public void Set(BattleNormalRobo _attacker, GameObject _target, Vector3 _from, Vector3 _to, 
		float _damage, float _damageAdd, float _interval, float _shotTimeLength, float _speed, float _scale)
	{
		m_attacker = _attacker;
		m_target = _target;
		m_fromPos = _from;
		m_toPos = _to;
		m_damage = _damage;
		m_damageAdd = _damageAdd;
		m_scale = _scale;
		GameObject go = Instantiate(m_attacker.BulletsOriginal);
		m_bullets = go.GetComponent<BattleBullets>();

		m_bulletIntervalTime = _interval / _speed;

		m_shotTimeLength = _shotTimeLength / _speed;
		// Example: interval 0.1, shot time 1 and speed 2 give 0.05 and 0.5, so 10 shots, and a
		// damageAdd of 50 becomes 5 per shot; a shot time shorter than one interval still gives 1
		// shot.
		m_shotNum = (int)(m_shotTimeLength / m_bulletIntervalTime);
		m_shotNum = Mathf.Max(m_shotNum, 1);
		m_damageAdd /= m_shotNum;

		if (m_bullets.BulletsList.Count > 0) {
			m_bulletType = m_bullets.BulletsList[0].GetType ();
		}else{
			Debug.LogError ("あり得ないはず。。");
		}

		m_step = 0;
		// Its parity picks which side the launcher and missile offsets start on.
		m_rnd = UnityEngine.Random.Range (0, 100);

		m_isActive = true;
	}

	void Start()
	{
	}

	/// <summary>
	/// Stops the looping gatling sound if it is still playing.
	/// </summary>
	void OnDestroy()
	{
		if (m_gatlingSE != null) {
			SoundPlayer.StopLoopSE(m_gatlingSE, 0);
			m_gatlingSE = null;
		}
	}

	void OnPause()
	{
		if (m_gatlingSE != null) {
			SoundPlayer.StopLoopSE(m_gatlingSE, 0);
			m_gatlingSE = null;
		}
	}

	void Update()
	{
		bool isShot = false;

		if (m_isActive) {

			// All shots are counted; the effect waits until every pooled bullet has finished
			// before removing itself and the pool.
			if (m_bulletCnt >= m_shotNum) {
				bool isEnd = true;
				foreach (var bullet in m_bullets.BulletsList) {
					if (bullet.IsActive()) {
						isEnd = false;
					}
				}
				if (isEnd) {
					m_isActive = false;
					Destroy (this);
					Destroy (m_bullets.gameObject);
				}
			} else {
				if (m_bulletType == typeof (BattleBulletLaser2)) {
					// m_bulletInterval starts at 0, so the first shot fires on the first active
					// frame.
					if (m_bulletInterval <= 0) {
						foreach (var bullet in m_bullets.BulletsList) {
							if (!bullet.IsActive ()) {
								Vector3 toPosCenter = m_toPos;

								// 当たり判定を大きくして誤魔化す対策
								float width = 2f;
								Vector3 dist = toPosCenter - m_attacker.GetShotFireTrans (false).position;
								// Example: at distance 15 the width is 1; at 60 it is 4, clamped
								// to 2; at 1 it is about 0.07, raised to 0.2.
								float t = (dist.magnitude / 30f);
								width *= t;
								width = Mathf.Max (width, 0.2f);
								width = Mathf.Min (width, 2f);

								toPosCenter.x += UnityEngine.Random.Range (-width, width);
								toPosCenter.y += UnityEngine.Random.Range (-width, width);
								toPosCenter.z += UnityEngine.Random.Range (-width, width);
								BattleBulletLaser2 laser = bullet as BattleBulletLaser2;
								laser.Shot (m_attacker.gameObject, m_target, m_damage, m_damageAdd, m_fromPos, toPosCenter, true, m_scale, BattleRobo.RoboAttackType.blank);
								isShot = true;

								BattleEffects.Play ("MuzzleFlash", m_fromPos, Quaternion.LookRotation (toPosCenter - m_fromPos));
								SoundPlayer.PlaySE (Sound.SE.SE014_BTL_GUN1);

								break;
							}
						}
						// The count advances even when no idle bullet was found, so a pool that is
						// too small drops shots instead of delaying them.
						m_bulletCnt++;
						m_bulletInterval = m_bulletIntervalTime;
						if (isShot == false) {
							Debug.LogError ("弾を増やしてください。");
						}
					} else {
						m_bulletInterval -= Time.deltaTime;
					}
				} else if (m_bulletType == typeof (BattleBulletLauncher)) {
					if (m_bulletInterval <= 0) {
						foreach (var bullet in m_bullets.BulletsList) {
							if (!bullet.IsActive ()) {
								BattleBulletLauncher launcher = bullet as BattleBulletLauncher;
								float d = Vector3.Distance (m_fromPos, m_toPos);
								float[] adjusts = new float[]{ -60, 60};
								// Alternates between -60 and 60 on each shot; for example, m_rnd
								// 37 on shot 0 gives index 1, so 60 plus an integer from -50 to
								// 49.
								int idx = (m_rnd % 2 + m_bulletCnt) % adjusts.Length;
								float adjust = adjusts [idx] + UnityEngine.Random.Range (-50, 50);
								adjust *= (d / 28f);		// 距離に比例して補正値を変化
								// Example: an adjust of 60 at distance 56 becomes an upward offset
								// of 120.
								Vector3 offset = new Vector3 (0, adjust, 0);
								Sound.SE hitSE = Sound.SE.SE021_BTL_HIT1;
								// Cannon has its own fire and hit sounds; grenade and rocket share
								// a fire sound and keep the default hit sound.
								switch (m_attacker.WeaponType) {
								case BattleWeaponModel.WeaponType.Cannon:
									SoundPlayer.PlaySE (Sound.SE.SE018_BTL_CANNON2);
									hitSE = Sound.SE.SE022_BTL_HIT2;
									break;
								case BattleWeaponModel.WeaponType.Grenade:
									SoundPlayer.PlaySE (Sound.SE.SE017_BTL_CANNON1);
									break;
								case BattleWeaponModel.WeaponType.Rocket:
									SoundPlayer.PlaySE (Sound.SE.SE017_BTL_CANNON1);
									break;
								}

								launcher.Shot (m_attacker.gameObject, m_target, m_damage, m_damageAdd, m_fromPos, m_toPos, offset, true, m_scale, 
									hitSE, true, true, true, BattleRobo.RoboAttackType.blank);

								isShot = true;
								break;
							}
						}
						m_bulletCnt++;
						m_bulletInterval = m_bulletIntervalTime;
						if (isShot == false) {
							Debug.LogError ("弾を増やしてください。");
						}
					} else {
						m_bulletInterval -= Time.deltaTime;
					}
				} else if (m_bulletType == typeof (BattleBulletMissile)) {
					// Two rows of four launch points, cycled by shot count, so shot 8 reuses the
					// first point.
					Vector2[] originals = new Vector2[]{
						new Vector2 (-0.8f, -0.2f),
						new Vector2 (-0.4f, -0.2f),
						new Vector2 (0.4f, -0.2f),
						new Vector2 (0.8f, -0.2f),
						new Vector2 (-0.8f, 0.2f),
						new Vector2 (-0.4f, 0.2f),
						new Vector2 (0.4f, 0.2f),
						new Vector2 (0.8f, 0.2f)
					};
					if (m_bulletInterval <= 0) {
						foreach (var bullet in m_bullets.BulletsList) {
							if (!bullet.IsActive ()) {
								BattleBulletMissile missile = bullet as BattleBulletMissile;
								Vector3 offset = m_fromPos;
								offset.x += originals [m_bulletCnt % originals.Length].x;
								offset.y += originals [m_bulletCnt % originals.Length].y;
								float d = Vector3.Distance (m_fromPos, m_toPos);
								float[] adjusts = new float[]{ -80, -40, 40, 80 };
								int idx = (m_rnd % 2 + m_bulletCnt) % adjusts.Length;
								float adjust = adjusts [idx] + UnityEngine.Random.Range (-40, 40);
								adjust *= (d / 28f);		// 距離に比例して補正値を変化
								adjust *= 0.8f;			// ミサイルの軌道が大きいので小さくする
								Vector3 offset2 = new Vector3 (0, adjust, 0);
								missile.Shot (m_attacker.gameObject, m_target, m_damage, m_damageAdd, offset, m_toPos, offset2, true, m_scale, 
									true, true, true, BattleRobo.RoboAttackType.blank);
								isShot = true;
								break;
							}
						}
						m_bulletCnt++;
						m_bulletInterval = m_bulletIntervalTime;
						if (isShot == false) {
							Debug.LogError ("弾を増やしてください。");
						}
					} else {
						m_bulletInterval -= Time.deltaTime;
					}
				} else if (m_bulletType == typeof (BattleBulletMachingun)) {
					if (m_bullets.BulletsList.Count <= 0) {
						Debug.LogError ("弾を増やしてください。");
					}
					var bullet = m_bullets.BulletsList [0] as BattleBulletMachingun;
					// Step 0 resets the machine-gun bullet's interval and shot counter once; step
					// 1 then calls Shot every frame with the interval and reads the count back.
					switch (m_step) {
					case 0:
						bullet.ShotIntervalReset ();
						bullet.ShotNumReset ();
						m_step++;
						break;
					case 1:
						// The bullet's own count drives the end-of-burst check at the top of
						// Update.
						m_bulletCnt = bullet.GetShotNum ();
						if (m_bulletCnt < m_shotNum) {
							Quaternion q = Quaternion.LookRotation (
								m_attacker.GetComponent<BattleNormalRobo> ().GetShotFireTrans (false).forward);
							bullet.Shot (m_attacker.gameObject, m_target, m_damage, m_damageAdd, m_fromPos, 
								m_toPos, q, m_bulletIntervalTime, true, m_scale, BattleRobo.RoboAttackType.blank);

							// ガトリング音
							if (m_gatlingSE == null) {
								m_gatlingSE = SoundPlayer.PlayLoopSE (Sound.SE.SE016_BTL_GUN3);
							}
						} else {
							// 発射終了。
							if (m_gatlingSE != null) {
								// Passes 0.5 here, where destroy and pause pass 0.
								SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
								m_gatlingSE = null;
							}
						}
						break;
					}
				} else {
					// For any other bullet type m_bulletCnt never advances, so the component stays
					// active.
					Debug.LogError ("invalid bulletType : " + m_bulletType.ToString ());
				}
			}
		}
	}
}
