// Stand-in for SpriteStudioPlayer's SsRect: an integer rectangle (picture area of a part).
[System.Serializable]
public class SsRect
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;

	public int Width { get { return Right - Left; } }
	public int Height { get { return Bottom - Top; } }
}
