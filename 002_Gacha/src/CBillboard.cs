/*
 * Turns its GameObject every frame to face a camera, with flags that reverse the facing or drop
 * the vertical or sideways part of the direction. Helpers create or attach the component and set
 * the camera and flags, and Awake falls back to the main camera.
 */
using UnityEngine;

public class CBillboard : MonoBehaviour
{
	public Camera m_targetCamera;
	/// <summary>
	/// Bit flags: 1 faces away from the camera, 2 removes the part along the object's up axis, 4
	/// the part along its right axis; 5 combines 1 and 4.
	/// </summary>
	public int m_flag;
	public const int FLAG_NONE = 0;
	public const int FLAG_FLIP_Z = 1;
	public const int FLAG_FREEZE_X = 2;
	public const int FLAG_FREEZE_Y = 4;
	public const int FLAG_DEFAULT = 5;
	
	public static CBillboard createObject(string objname) {
		// This overload passes flag 0, unlike the others, whose default is 5.
		return CBillboard.createObject(objname, Camera.main, 0);
	}
	
	public static CBillboard createObject(string objname, Camera targetCamera, int flag = 5) {
		CBillboard billboard = new GameObject(objname).AddComponent<CBillboard>();
		if (billboard != null) {
			billboard.Init(targetCamera, flag);
		}
		return billboard;
	}
	
	public static CBillboard setupObject(GameObject targetObj, Camera targetCamera, int flag = 5) {
		CBillboard billboard = targetObj.GetComponent<CBillboard>();
		if (billboard == null) {
			billboard = targetObj.AddComponent<CBillboard>();
		}
		if (billboard != null) {
			billboard.Init(targetCamera, flag);
		}
		return billboard;
	}
	
	private void Awake() {
		// The main camera is used only when none was assigned, and m_flag is kept as set.
		if (this.m_targetCamera == null) {
			this.Init(Camera.main, this.m_flag);
		}
	}
	
	private void Start() {
	}
	
	private void Update() {
		this.UpdateDirection();
	}
	
	public void Init(Camera targetCamera, int flag = 5) {
		this.m_targetCamera = targetCamera;
		this.m_flag = flag;
	}
	
	protected void UpdateDirection() {
		if (this.m_targetCamera == null) {
			return ;
		}
		Vector3 position = base.transform.TransformPoint(0f, 0f, 0f);
		Vector3 cameraPosition = this.m_targetCamera.transform.TransformPoint(0f, 0f, 0f);
		Vector3 direction = cameraPosition - position;
		if ((this.m_flag & 1) != 0) {
			direction = -direction;
		}
		if ((this.m_flag & 2) != 0) {
			// Removing the up component keeps the object turning only around its own up axis.
			direction -= base.transform.up * Vector3.Dot(base.transform.up, direction);
		}
		if ((this.m_flag & 4) != 0) {
			direction -= base.transform.right * Vector3.Dot(base.transform.right, direction);
		}
		// LookAt aims the forward axis along direction, with the camera's up as the up hint.
		base.transform.LookAt(position + direction, this.m_targetCamera.transform.up);
	}
}
