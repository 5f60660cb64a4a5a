// Stand-in for the Standard Assets image effect MotionBlur: a plain component with its settings; no drawing.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	/// <summary>0 is no blur; larger values keep more of the previous frames.</summary>
	public float blurAmount = 0.8f;
	public bool extraBlur = false;
}
