using UnityEngine;

public class BillBoardCam : MonoBehaviour {
    public Transform camTrans;
    public Transform myTrans;


	// Use this for initialization
	void Start () {
        // Camera.main is read once; a later change of main camera is not picked up.
        camTrans = Camera.main.GetComponent<Transform>();
        myTrans = transform;
	
	}

	// Update is called once per frame
	void Update () {

        // Turns the object's forward axis toward the camera each frame.
        myTrans.LookAt(camTrans.position);
	
	}
}
