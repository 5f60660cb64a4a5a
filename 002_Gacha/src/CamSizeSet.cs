/*
 * Adds a component whose Awake runs once when the object loads.
 */
using UnityEngine;

public class CamSizeSet : MonoBehaviour {

    void Awake()
    {
		float up = 0.5f;
    }
}
