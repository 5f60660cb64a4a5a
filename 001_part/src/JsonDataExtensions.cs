/*
 * LitJson helpers that return null instead of throwing: parse a string, look up a key, and test
 * for JsonType.None.
 */
using LitJson;

/// <summary>
/// LitJson.JsonDataの拡張メソッド用クラス.
/// </summary>
public static class JsonDataExtensions
{
	public static JsonData ToObject( this string str )
	{
		// Malformed JSON yields null instead of an exception.
		try {
			return JsonMapper.ToObject( str );
		} catch (System.Exception) {
			return null;
		}
	}

	/// <summary>
	/// フィールドを取得.
	/// </summary>
	public static JsonData GetField( this JsonData data, string key )
	{
		try
		{
			// For an array, searches each element depth-first and returns the first non-null hit,
			// so nested arrays are searched too.
			if( data.GetJsonType() == JsonType.Array )
			{
				foreach( JsonData v in data )
				{
					JsonData result = GetField( v, key );
					if( result != null )
					{
						return result;
					}
				}
			}
			else
			{
				return (data[key]);
			}
		}
		catch ( System.Exception )
		{
			return null;
		}
		
		return null;
	}

	/// <summary>
	/// Nullかどうか.
	/// </summary>
	public static bool IsTypeNull( this JsonData data )
	{
		return data.GetJsonType() == JsonType.None;
	}
}
