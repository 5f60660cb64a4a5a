/*
 * Packs a shader choice into one value: color blend in bits 0–3, alpha blend in bits 4–7, material
 * color in bit 8 and mask use in bit 9. Mask 0x3ff covers all ten bits.
 */
using System;

[System.FlagsAttribute]
public enum SsShaderType
{
	NonColor = 0,
	MixColor = 1,
	MulColor = 2,
	AddColor = 3,
	SubColor = 4,
	ColorMask= 0x0000f,
	AlphaShift= 0x0004,

	/// <summary>
	/// Example: MulColor | AddAlpha | UseMask = 2 + 0x30 + 0x200 = 0x232, and (0x232 &amp;
	/// AlphaMask) &gt;&gt; AlphaShift gives 3.
	/// </summary>
	NonAlpha = 0 << AlphaShift,
	MixAlpha = 1 << AlphaShift,
	MulAlpha = 2 << AlphaShift,
	AddAlpha = 3 << AlphaShift,
	SubAlpha = 4 << AlphaShift,
	AlphaMask= 0x000f0,

	MatColShift = 0x0008,
	NonMatColor = 0 << MatColShift,
	MulMatColor = 1 << MatColShift,
	MatColMask  = 0x0100,

	UseMaskShift	= 0x0009,
	NonMask			= 0 << UseMaskShift,
	UseMask			= 1 << UseMaskShift,
	UseMaskMask		= 0x00200,

	Mask			= 0x003ff,

	Num = 100,
}
