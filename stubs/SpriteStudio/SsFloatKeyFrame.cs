// Stand-in for SpriteStudioPlayer's SsFloatKeyFrame: a float value at a frame.
[System.Serializable]
public class SsFloatKeyFrame
{
	public int Time;
	public float Value;
}
