// Stand-in for SpriteStudioPlayer's SsAnimation asset: the part list and timing of one animation; no art.
using UnityEngine;

public class SsAnimation : ScriptableObject
{
	/// <summary>Frames per second at Speed 1.</summary>
	public int FPS = 30;

	/// <summary>Last frame; frames run 0..EndFrame.</summary>
	public int EndFrame = 0;

	public SsPartRes[] PartList = new SsPartRes[0];

	/// <summary>True for the placeholder that stands for a missing animation asset.</summary>
	public bool IsBlank;

	/// <summary>The placeholder for a missing animation: frames 0..0 and no parts, so a play ends on the next frame.</summary>
	public static SsAnimation CreateBlank()
	{
		SsAnimation anim = CreateInstance<SsAnimation>();
		anim.name = "blank";
		anim.IsBlank = true;
		return anim;
	}
}
