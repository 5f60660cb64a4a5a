/*
 * Flags whether a camera rendered this object since the last LateUpdate reset.
 */
using UnityEngine;

public class RendererEventReceiver : MonoBehaviour {

	public bool onCameraRenderer{ get; private set; }

	private void LateUpdate() {
		onCameraRenderer = false;
	}

	private void OnWillRenderObject() {
		onCameraRenderer = true;
	}
}
