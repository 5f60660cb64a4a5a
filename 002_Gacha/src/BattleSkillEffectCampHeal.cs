/*
 * Runs a heal visual that follows Target every frame through a small step machine. Start parents
 * the optional 2D and 3D effects under this object, starts the 3D materials at a black tint and
 * hides the 3D part. Update first waits until the 2D effect is missing or inactive, then invokes
 * FuncOnHeal once. It then brightens the 3D tint over 0.22 seconds and, after any animation on
 * Heal3d stops, darkens it over 0.22 seconds. It destroys itself when that animation has finished.
 * Without Heal3d, the object is destroyed right after the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleSkillEffectCampHeal : MonoBehaviour {
	public GameObject Heal3d;
	public GameObject Heal2d;
	public GameObject Target;
	public Transform CenterTrans;
	public Action FuncOnHeal;
	public float AddScale = 1f;
	int m_step;
	float m_cnt;
	float m_matColors;
	List<Material> m_fadeMaterials = new List<Material>();
	const float MaxScale = 4.0f;

	void Start () {
		m_step = 0;
		gameObject.transform.position = Target.transform.position;
		if(Heal3d) {
			Heal3d.transform.parent = gameObject.transform;
			Heal3d.transform.localPosition = Vector3.zero;
			Heal3d.transform.localRotation = Quaternion.identity;
            // The 3D part starts at the full MaxScale size.
            Heal3d.transform.localScale = new Vector3(MaxScale, MaxScale, MaxScale);
			foreach(MeshRenderer _renderer in Heal3d.GetComponentsInChildren<MeshRenderer>()) {
				m_fadeMaterials.Add( _renderer.material );
			}
			foreach(Material _mat in m_fadeMaterials) {
				_mat.SetColor("_TintColor", new Color(0.0f,0.0f,0.0f,0.5f));
			}
			Heal3d.SetActive( false );
		}
		if(Heal2d) {
			Heal2d.transform.parent = gameObject.transform;
			Heal2d.transform.localPosition = Vector3.zero;
			Heal2d.transform.Translate( 0.0f, 2.0f, 0.0f );
			Heal2d.transform.localRotation = Quaternion.identity;
		}
	}
	
	void Update () {
		gameObject.transform.position = Target.transform.position;
		switch(m_step) {
		case 0:
			// Step 0 runs the callback only once, because it either advances the step or destroys
			// the object in the same frame.
			if(Heal2d == null || Heal2d.activeSelf == false) {
				if(FuncOnHeal != null) FuncOnHeal();
				if(Heal3d) {
					Heal3d.SetActive( true );
					m_step++;
				} else {
					Destroy( gameObject );
				}
			}
			break;
		case 1:
			if(Heal3d) {
				// The tint brightness ramps to 0.5 over 0.22 seconds. For example, m_cnt 0.11
				// gives 0.11/0.22*0.5 = 0.25. The cap of 1 is not reached in that window.
				m_matColors = m_cnt / (0.22f) * 0.5f;
				m_matColors = Mathf.Min(m_matColors, 1.0f);
				foreach(Material _mat in m_fadeMaterials) {
					_mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
				}
			}
			if(m_cnt >= 0.22f) {
				m_cnt = 0;
				m_step++;
            }
            else
            {
				m_cnt += Time.deltaTime;
			}
			break;
		case 2:
			// 膨らんだままで戻るアニメーションだったので、戻っているときに収縮する処理で代える
			Animation _anim = Heal3d.GetComponent<Animation>();
			// While the 3D animation plays, both the fade and its timer are held. The darkening
			// starts only after the animation stops.
			if ( _anim != null ) {
				if( _anim.isPlaying ) break;
			}
			if(Heal3d) {
				// This mirrors step 1: brightness goes from 0.5 down to 0 over 0.22 seconds and is
				// floored at 0.
				m_matColors = 0.5f - ( m_cnt / (0.22f) * 0.5f );
				m_matColors = Mathf.Max(m_matColors, 0.0f);
				foreach(Material _mat in m_fadeMaterials) {
					_mat.SetColor("_TintColor", new Color(m_matColors, m_matColors, m_matColors, 0.5f));
				}
			}
			if(m_cnt >= 0.22f) {
				m_cnt = 0;
				m_step++;
            }
            else
            {
				m_cnt += Time.deltaTime;
			}
			break;
		case 3:
			// The object is destroyed once Heal3d has no Animation or that animation has stopped.
			Animation _anim2 = Heal3d.GetComponent<Animation>();
			if ( _anim2 == null || _anim2.isPlaying == false ) {
				Destroy( gameObject );
			}
			break;
		}
	}
}
