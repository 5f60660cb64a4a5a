/*
 * Copies another object's world position and rotation onto this one every frame, and once more as
 * soon as it is enabled.
 */
using UnityEngine;

public class AttachObject : MonoBehaviour {

    //　くっつける先のオブジェクト　座標とか回転を拝借する
    public GameObject AttachTo;

    void OnEnable()
    {
        Update();
    }

	void Update() {

        transform.position = AttachTo.transform.position;
        transform.rotation = AttachTo.transform.rotation;

	}
}
