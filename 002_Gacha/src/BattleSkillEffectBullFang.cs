/*
 * Deals repeated damage ticks to a fixed target list at scheduled times while a 3D effect slides
 * forward and fades. Set builds the queue of hit times, scales the effects, and places the object
 * 2 units in front of the attacker, facing the target on the ground plane. Start caches the 3D
 * meshes' materials so Update can fade them. Each frame, Update moves the effect, runs OnHit once
 * the elapsed time reaches the head of the queue, and destroys the object on the frame after the
 * queue empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleSkillEffectBullFang : MonoBehaviour {
	public GameObject Effect3d;
	public GameObject Effect2d;

	GameObject m_attacker;
	float m_damage;
	float m_damageAdd;
	List<GameObject> m_targetList = new List<GameObject>();
	float m_damageEndTime;
	Queue<float> m_damageTimeQueue = new Queue<float>();
	float m_scale;
	float m_skillCnt;
	float m_hitStopCnt;
	Vector3 m_toVec;
	List<Material> m_fadeMaterials = new List<Material>();

	const float damageStartTime = 0.0f;
	const float effect3dSpeed = 1.0f;
	const float hitStopTime = 0.0f;
	const float effectEndDist = 5.0f;

	public void Set(GameObject _attacker, List<GameObject> _targetList, float _damage, float _damageAdd, float _damageInterval, float _damageEndTime, Vector3 _to, float _scale) {
		m_damageTimeQueue.Clear();
		// Builds the hit schedule by stepping from 0. For example, an interval of 0.3 and an end
		// of 1.0 queue 0, 0.3, 0.6 and 0.9, which is four ticks.
		for(float _time = damageStartTime ; _time < _damageEndTime ; _time += _damageInterval) {
			m_damageTimeQueue.Enqueue(_time);
		}
		m_attacker = _attacker;
		m_damage = _damage;
		// The bonus damage is divided by the tick count, so the whole sequence adds _damageAdd in
		// total.
		m_damageAdd = _damageAdd / m_damageTimeQueue.Count;
		m_damageEndTime = _damageEndTime;
		m_scale = _scale;
		m_targetList.Clear();
		foreach(GameObject _o in _targetList) { m_targetList.Add( _o ); }

		m_toVec = _to - _attacker.transform.position;
		// Zeroing Y keeps the travel direction flat, so the effect does not tilt toward targets
		// above or below.
		m_toVec.y = 0; m_toVec.Normalize();

		gameObject.transform.position = _attacker.transform.position + m_toVec * 2f;
		Effect3d.transform.localScale *= _scale;
		gameObject.transform.rotation = Quaternion.LookRotation( m_toVec );

		foreach(OffsetToCam _o in gameObject.GetComponentsInChildren<OffsetToCam>()) {
			_o.offset *= _scale;
		}
	}
	/// <summary>
	/// Material instances from each renderer are collected, so the tint changes below affect only
	/// this effect.
	/// </summary>
	void Start () {
		foreach(MeshRenderer _renderer in Effect3d.GetComponentsInChildren<MeshRenderer>()) {
			m_fadeMaterials.Add( _renderer.material );
		}
	}
	
	void Update () {
		if(m_skillCnt >= 0.1f) {
			// Alpha falls linearly from 0.5 at 0.1 seconds to 0 at the end time. For example, with
			// an end of 1.0 at 0.55 seconds, the rate is 0.45/0.9 = 0.5, giving alpha 0.25. The
			// clamps hold the rate between 0 and 1.
			float _rate = (m_damageEndTime - m_skillCnt) / (m_damageEndTime - 0.1f);
			_rate = Mathf.Min(_rate, 1.0f);
			_rate = Mathf.Max(_rate, 0.0f);
			foreach(Material _mat in m_fadeMaterials) {
				Color _color = _mat.GetColor("_TintColor");
				_color.a = _rate * 0.5f; // 半透明にすると加算が出来なくなったので、加算で半透明
				_mat.SetColor("_TintColor", _color);
			}
		}

		// hitStopTime is 0, so the counter never blocks this branch after a hit. The effect moves
		// effect3dSpeed units per frame, not per second, while it is closer than effectEndDist to
		// the attacker.
		if(m_hitStopCnt <= 0f) {
			if(m_damageTimeQueue.Count <= 0) {
				Destroy( gameObject );
			} else {
				float _dist = (Effect3d.transform.position - m_attacker.transform.position).sqrMagnitude;
				if( _dist < (effectEndDist*effectEndDist) ) Effect3d.transform.position += m_toVec * effect3dSpeed;
			}
		} else {
			m_hitStopCnt -= Time.deltaTime;
		}

		// At most one tick is applied per frame. If one frame spans two scheduled times, the
		// second tick fires on the next frame.
		if(m_damageTimeQueue.Count > 0 && m_skillCnt >= m_damageTimeQueue.Peek()) {
			m_hitStopCnt = hitStopTime;
			OnHit();
			m_damageTimeQueue.Dequeue();
		}

		m_skillCnt += Time.deltaTime;
	}
	/// <summary>
	/// Each target with a BattleChara takes damage. A burst is spawned near its centre, pulled 1
	/// unit back toward the attacker, jittered by ±1.8 per axis and kept at least 1 unit high. The
	/// camera shakes once per tick, scaled by the effect size.
	/// </summary>
	private void OnHit() {
		foreach(GameObject o in m_targetList) {
			BattleChara t = o.GetComponent<BattleChara>();
			if(t) {
				t.OnDamage(m_attacker, m_damage, m_damageAdd, true, BattleRobo.RoboAttackType.blank, 0.0f, BattleChara.KnockBackType.Normal);
				Vector3 _toVec = t.CenterTrans.position;
				Vector3 _backDif = o.transform.position - m_attacker.transform.position;
				_toVec -= _backDif.normalized * 1.0f;
				_toVec.x += UnityEngine.Random.Range(-1.8f, 1.8f);
				_toVec.y += UnityEngine.Random.Range(-1.8f, 1.8f);
				_toVec.z += UnityEngine.Random.Range(-1.8f, 1.8f);
				_toVec.y = Mathf.Max( _toVec.y, 1.0f );
				GameObject _effect = BattleEffects.Play( "bom2_skill", _toVec, Quaternion.identity );
				_effect.transform.localScale = Vector3.one * m_scale;
				SoundPlayer.PlaySE(Sound.SE.SE066_SKILL_03);
			} else {
				Debug.LogError("あり得ない筈。。");
			}
		}
		BattleManager.Instance.BattleCamera.Shake(m_scale * 1.0f, 0.2f);
	}
}
