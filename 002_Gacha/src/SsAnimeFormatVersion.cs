/// <summary>
/// Packs each version as major &lt;&lt; 16 and minor &lt;&lt; 8, so values ascend by version.
/// </summary>
public enum SsAnimeFormatVersion
{
	V100 = 1 << 16 | 0x70,
	V199 = 1 << 16 | 0x99 << 8,
	V200 = 2 << 16,
	V300 = 3 << 16,
	V315 = 3 << 16 | 0x15 << 8,
	V320 = 3 << 16 | 0x20 << 8,
	V332 = 3 << 16 | 0x32 << 8,
	V400 = 4 << 16,
}
