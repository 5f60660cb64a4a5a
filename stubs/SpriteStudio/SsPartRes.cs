// Stand-in for SpriteStudioPlayer's SsPartRes: one part of an animation (name, origin, picture area, key frames).
using System.Collections.Generic;

[System.Serializable]
public class SsPartRes
{
	public string Name;
	public bool IsRoot;
	public int OriginX;
	public int OriginY;
	public SsRect PicArea = new SsRect();

	public List<SsFloatKeyFrame> PosXKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame> PosYKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame> ScaleXKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame> ScaleYKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame> TransKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame> HideKeys = new List<SsFloatKeyFrame>();

	// Texture coordinates set by SetUVs (left, top, width, height of the picture in a texture of texW x texH).
	public int UvLeft, UvTop, UvWidth, UvHeight, TextureWidth, TextureHeight;

	public float PosX(int frame) { return ValueAt(PosXKeys, frame, 0f); }
	public float PosY(int frame) { return ValueAt(PosYKeys, frame, 0f); }
	public float ScaleX(int frame) { return ValueAt(ScaleXKeys, frame, 1f); }
	public float ScaleY(int frame) { return ValueAt(ScaleYKeys, frame, 1f); }
	public float Trans(int frame) { return ValueAt(TransKeys, frame, 1f); }
	public bool Hide(int frame) { return ValueAt(HideKeys, frame, 0f) != 0f; }

	public void SetUVs(int left, int top, int width, int height, int texWidth, int texHeight)
	{
		UvLeft = left; UvTop = top; UvWidth = width; UvHeight = height;
		TextureWidth = texWidth; TextureHeight = texHeight;
		PicArea = new SsRect { Left = left, Top = top, Right = left + width, Bottom = top + height };
	}

	/// <summary>Linear between the keys around frame; the first or last key outside them; def with no keys.</summary>
	static float ValueAt(List<SsFloatKeyFrame> keys, int frame, float def)
	{
		if (keys == null || keys.Count == 0) return def;
		SsFloatKeyFrame prev = keys[0];
		if (frame <= prev.Time) return prev.Value;
		for (int i = 1; i < keys.Count; i++)
		{
			SsFloatKeyFrame next = keys[i];
			if (frame <= next.Time)
			{
				if (next.Time == prev.Time) return next.Value;
				float t = (float)(frame - prev.Time) / (next.Time - prev.Time);
				return prev.Value + (next.Value - prev.Value) * t;
			}
			prev = next;
		}
		return prev.Value;
	}
}
