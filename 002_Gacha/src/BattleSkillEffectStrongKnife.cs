/*
 * Deals a multi-hit melee skill. After Set, Update releases one hit per 0.1 s of elapsed time, and
 * each hit applies damage to the target through OnHit, plays a weapon-dependent sound and shakes
 * the camera. Only the first hit spawns the slash effect, chosen by StrongType and by whether the
 * attacker's weapon model carries its own knife effect. Nothing runs until Set is called. Once
 * every queued hit has landed, the component removes itself with Destroy(this) and leaves its
 * GameObject in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 近接攻撃スキルのエフェクト
 */
public class BattleSkillEffectStrongKnife : MonoBehaviour
{
	/// <summary>
	/// Picks the effect variant: Double plays the _2 prefab, Triple the _3 one.
	/// </summary>
	public enum StrongType
	{
		Double = 0,
		Triple,
	}
	//攻撃者
	private BattleNormalRobo m_attacker = null;

	//ターゲット
	private GameObject m_target = null;

	//ダメージ
	private float m_damage = 0.0f;

	//スケール
	private float m_scale = 1.0f;

	// ダメージ増加分
	private float m_damageAdd = 0.0f;

	//タイマースケール
	private float m_defTimeScale = 0.0f;

	//タイプ
	private StrongType m_strType = BattleSkillEffectStrongKnife.StrongType.Double;

	//ステップ
	private int m_step = 0;

	//スキルからの経過時間
	private float m_skillCnt = 0.0f;

	//動作中
	private bool m_isActive = false;

	// 当たり回数
	private int m_hitCnt = 0;

	// ダメージタイミング用
	private Queue<float> m_damageTimeQueue = new Queue<float>();

	//設定
	public void Set(
		BattleNormalRobo _attacker,
		GameObject _target,
		float _damage,
		float _damageAdd,
		int _hitNum,
		float _scale,
		BattleSkillEffectStrongKnife.StrongType _strType
		)
	{
		m_attacker = _attacker;
		m_damage = _damage;
		m_damageAdd = _damageAdd;
		// Spreads the bonus over the hits: a bonus of 30 with 3 hits gives 10 per hit, added on
		// top of the full _damage on every hit.
		m_damageAdd /= _hitNum;
		m_scale = _scale;
		m_strType = _strType;
		m_target = _target;

		// ダメージキューに積んでいく
		m_damageTimeQueue.Clear();
		// Hit times are 0, 0.1, 0.2 s and so on. With _hitNum 0 the queue is empty, and the
		// component removes itself on its first update without any hit.
		for (int i = 0; i < _hitNum; ++i)
		{
			m_damageTimeQueue.Enqueue(i * 0.1f);
		}

		// エフェクトのオフセット調整
		var offsets = gameObject.GetComponentsInChildren<OffsetToCam>();
		foreach (OffsetToCam offset in offsets)
		{
			// Multiplies the current offset, so each call to Set compounds the scale.
			offset.offset *= _scale;
		}

		m_step = 0;
		m_isActive = true;
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (!m_isActive)
		{
			return;
		}
		switch (m_step)
		{
		case 0:
			//ループ開始
			m_defTimeScale = Time.timeScale;
			m_step++;
			break;
		case 1:
			{
				// ダメージキューが無くなったら終了
				if (m_damageTimeQueue.Count <= 0)
				{
					//終了
					Destroy(this);
					break;

				}
				// ダメージキューの先頭がピークを超えていたらダメージ
				if (m_skillCnt >= m_damageTimeQueue.Peek())
				{
					//エフェクトの位置
					var targetPos = m_target.transform.position;
					// Keeps the target's x and z but takes the height of the attacker's fire
					// point; a BattleRaidRobo with a CenterTrans overrides the whole position.
					targetPos.y = m_attacker.GetShotFireTrans(false).position.y;
					
				
					//ターゲットがキャラクターだったらエフェクトの位置を上にする
					BattleRaidRobo bcc = m_target.GetComponent<BattleRaidRobo>();
					if (bcc && bcc.CenterTrans)
					{
						targetPos = bcc.CenterTrans.position;
					}

					// 最初のヒットならエフェクト再生
					if (m_hitCnt <= 0)
					{
						//エフェクト発生（武器にエフェクトが設定されているならそっちを使う）
						if (m_attacker.RoboModel.WeaponModel != null && m_attacker.RoboModel.WeaponModel.KnifeEffect != null)
						{
							if (m_strType == StrongType.Triple)
							{
								BattleEffects.Play(m_attacker.RoboModel.WeaponModel.KnifeEffect_3, targetPos, Quaternion.identity);
							}
							else
							{
								BattleEffects.Play(m_attacker.RoboModel.WeaponModel.KnifeEffect_2, targetPos, Quaternion.identity);
							}
						}
						else
						{
							if (m_strType == StrongType.Triple)
							{
								BattleEffects.Play(m_attacker.RoboModel.KnifeEffect_3, targetPos, Quaternion.identity);
							}
							else
							{
								BattleEffects.Play(m_attacker.RoboModel.KnifeEffect_2, targetPos, Quaternion.identity);
							}
						}
					}

					//効果音
					switch (m_attacker.WeaponType)
					{
					// Knife and Blade share one sound; weapon types not listed here play none.
					case BattleWeaponModel.WeaponType.Knife:
					case BattleWeaponModel.WeaponType.Blade:
						SoundPlayer.PlaySE(Sound.SE.SE011_BTL_NEAR1);
						break;
					case BattleWeaponModel.WeaponType.Sword:
						SoundPlayer.PlaySE(Sound.SE.SE012_BTL_NEAR2);
						break;
					case BattleWeaponModel.WeaponType.Mace:
						SoundPlayer.PlaySE(Sound.SE.SE013_BTL_NEAR3);
						break;
					}

					// Dequeued before OnHit so that an empty queue there marks the final hit. At
					// most one hit lands per frame, so a long frame delays later hits rather than
					// merging them.
					m_damageTimeQueue.Dequeue();

					// ヒット
					OnHit();
					++m_hitCnt;
				}
				//経過時間
				m_skillCnt += Time.deltaTime;
			}
			break;
		}
	}

	/// <summary>
	/// 衝突時の処理
	/// </summary>
	//接触時
	void OnHit()
	{
		BattleChara bcc = m_target.GetComponent<BattleChara>();
		if (bcc)
		{
			//ダメージ表示
			bcc.OnDamage(m_attacker.gameObject, m_damage, m_damageAdd, true, BattleRobo.RoboAttackType.blank, 0.0f, BattleChara.KnockBackType.Normal);
			if (m_damageTimeQueue.Count <= 0)
			{
				BattleManager.Instance.BattleCamera.Shake(m_scale * 2.0f, 0.5f);
			}
			else
			{
				BattleManager.Instance.BattleCamera.Shake(m_scale, 0.2f);
			}
		}
		else
		{
			Debug.LogError("あり得ない筈。。");
		}
	}
}
