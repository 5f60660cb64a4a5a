/*
 * Base component holding the robot's animator, clips, touch collider, physical tuning values and
 * color variant tables. SetExColor looks up each shared material in BaseColorList and picks a
 * variant from the matching ExColor entry.
 */
using UnityEngine;
using System.Collections.Generic;
public class BattleRoboModelBase : MonoBehaviour 
{
	/// <summary>
	/// One entry per BaseColorList material; matList holds its color variants, indexed by color id
	/// minus one.
	/// </summary>
	[System.Serializable]
	public class ExColor
	{
		public List<Material>	matList		= new List<Material>();
	}
	
	public Animator				Animator;
	public List<AnimationClip>	AnimationList;
	public AnimationClip		RunAnim;
	
	public List<Material>		BaseColorList	= new List<Material>();
	public List<ExColor>		ExColorList		= new List<ExColor>();
	public List<Renderer>		RendererList	= new List<Renderer>();
	
	public GameObject			TouchCol;
	public GameObject			BlobShadow;
	public Transform			SpineTrans;
	public float				Radius;
	public float				OnLandBrakingVel;
	public float				OnLandReleaseVel;
	public float				StepLength;
	public bool					IsBoostMove	= false;
	
	[HideInInspector]
	public RoboAnimEventReceiver AnimEventReceiver;
	
	
	
	/// <summary>
	/// Example: colorId 2 picks matList[1]. A colorId of 0 or less changes nothing. Materials
	/// missing from BaseColorList still log an error before that check.
	/// </summary>
	public void SetExColor(int _colorId)
	{
		int colorIdx = _colorId-1; 
		
		foreach(Renderer renderer in RendererList) {
			for(int matIdx = 0; matIdx < renderer.sharedMaterials.Length; matIdx++) {
				Material material = renderer.sharedMaterials[matIdx];
				int exIndex = BaseColorList.IndexOf(material);
				if(0 > exIndex || exIndex >= ExColorList.Count) {
					Debug.LogError("invalid ExColor matIdx : " + exIndex);
					continue;
				}
				if(0 > colorIdx) continue;
				if(colorIdx >= ExColorList[exIndex].matList.Count) {
					Debug.LogError("invalid ExColor colorListIdx : " + colorIdx);
					continue;
				}
				Material exMat = ExColorList[exIndex].matList[colorIdx];
				if(exMat) {
					// The new material is built from the variant's shader, and the variant's main
					// texture is copied in as _MainTex.
					renderer.materials[matIdx] = new Material(exMat.shader);
					renderer.materials[matIdx].SetTexture("_MainTex", exMat.mainTexture);
				}
			}
		}
	}
}
