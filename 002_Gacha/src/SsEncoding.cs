/*
 * Supplies Shift-JIS and UTF-8 encodings and converts a string by encoding it, transcoding the
 * bytes, then decoding them again.
 */
using System;
using System.Text;

/// <summary>
/// 文字エンコーディング
/// </summary>
public static class SsEncoding
{
	/// <summary>
	/// Registers the code-page provider first, because .NET Core cannot return code page 932
	/// without it.
	/// </summary>
	static SsEncoding() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }
	public static Encoding SJIS	{ get { return Encoding.GetEncoding(932); } }
	public static Encoding UTF8	{ get { return Encoding.GetEncoding("utf-8"); } }

	public static string ConvertTo(Encoding srcEnc, Encoding dstEnc, string srcStr)
	{
		// Decoding sizes the char array with GetCharCount before GetChars fills it.
		byte[] srcBytes = srcEnc.GetBytes(srcStr);
		byte[] dstBytes = Encoding.Convert(srcEnc, dstEnc, srcBytes);
		char[] dstChars = new char[dstEnc.GetCharCount(dstBytes, 0, dstBytes.Length)];
		dstEnc.GetChars(dstBytes, 0, dstBytes.Length, dstChars, 0);
		return new string(dstChars);
	}

}
