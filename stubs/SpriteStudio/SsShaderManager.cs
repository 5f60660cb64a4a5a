// Stand-in for SpriteStudioPlayer's SsShaderManager: the serial number of a shader type (its index in a material list).
public static class SsShaderManager
{
	/// <summary>Colour blend 0-4, alpha blend 0-4, material colour and mask bits, packed as one index.</summary>
	public static int ToSerial(SsShaderType t)
	{
		int color = (int)(t & SsShaderType.ColorMask);
		int alpha = ((int)(t & SsShaderType.AlphaMask)) >> (int)SsShaderType.AlphaShift;
		int matCol = ((int)(t & SsShaderType.MatColMask)) >> (int)SsShaderType.MatColShift;
		int mask = ((int)(t & SsShaderType.UseMaskMask)) >> (int)SsShaderType.UseMaskShift;
		return ((mask * 2 + matCol) * 5 + alpha) * 5 + color;
	}
}
