using UnityEngine;

/// <summary>
/// Naming and format rules of the imported textures. Textures compressed without alpha (ETC1,
/// PVRTC RGB, RGB24) carry their alpha in a second texture, the mask, stored beside them under
/// the same name with MASK_SUFFIX.
/// </summary>
public static class TextureImportDatabase {
	public const string MASK_SUFFIX = "_mask";

	/// <summary>
	/// The mask texture's path for a texture path, e.g. "image/CardChr/101" gives
	/// "image/CardChr/101_mask".
	/// </summary>
	public static string GetMaskFileName(string file_name) {
		if (file_name == null) {
			return null;
		}
		return file_name + MASK_SUFFIX;
	}

	/// <summary>
	/// A texture in a format without alpha, which needs its mask.
	/// </summary>
	public static bool IsMaskedTexture(Texture tex) {
		Texture2D tex_2d = tex as Texture2D;
		if (tex_2d == null) {
			return false;
		}
		return tex_2d.format == TextureFormat.RGB24 ||
			   tex_2d.format == TextureFormat.ETC_RGB4 ||
			   tex_2d.format == TextureFormat.PVRTC_RGB4 ||
			   tex_2d.format == TextureFormat.PVRTC_RGB2;
	}
}
