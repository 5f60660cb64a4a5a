/// <summary>
/// Packs scene versions as major &lt;&lt; 16 and minor &lt;&lt; 8, like SsAnimeFormatVersion.
/// </summary>
public enum SsSceneFormatVersion
{
	V300 = 3 << 16,
	V315 = 3 << 16 | 0x15 << 8,
	V320 = 3 << 16 | 0x20 << 8,
	V332 = 3 << 16 | 0x32 << 8,
}
