/*
 * Holds one image's texture, optional mask texture, per-shader materials and size for Unity
 * serialization. A shared placeholder is built once in the static constructor, and materials are
 * looked up by shader type through SsShaderManager.ToSerial.
 */
using UnityEngine;

[System.Serializable]
public class SsImageFile
{
	public string path;
	public Texture2D texture;
	public Texture2D mask;
	public Material[] materials;
	public bool isMasked;	//	マスク使用
	public int width;
	public int height;
	public int bpp;

	public SsImageFile()
	{
	}

	public static SsImageFile invalidInstance;

	/// <summary>
	/// The placeholder has path INVALID and is 8x8 at 8 bpp, with no textures or materials.
	/// </summary>
	static SsImageFile()		//	クラスメソッドにしてあまり呼ばれないようにする
	{
		invalidInstance = new SsImageFile();
		invalidInstance.path = "INVALID";
		invalidInstance.width = 8;
		invalidInstance.height = 8;
		invalidInstance.bpp = 8;
	}

	public Material GetMaterial(SsShaderType t)
	{
		if (materials == null) return null;
		// Returns null when materials is null or the serial index is past the array's end.
		int n = SsShaderManager.ToSerial(t);
		if (n >= materials.Length) return null;
		return materials[n];
	}

	public SsUseMaskOperation GetUseMaskOperation()
	{
		return isMasked ? SsUseMaskOperation.Use : SsUseMaskOperation.Non;
	}

	public void UpdateMaterialMask()
	{
		// materials must not be null here; null or destroyed entries are skipped through Unity's
		// bool conversion.
		foreach (Material m in materials)
		{
			if (!m) continue;
			m.SetTexture("_MaskTex", mask);
		}
	}

}
