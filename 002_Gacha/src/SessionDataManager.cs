/*
 * Stores the session id and key, plus the table, image and text version strings, in PlayerPrefs.
 * It also keeps three update flags in memory. The version getters fall back to the ConnectDefine
 * constants when nothing is stored, and the Init methods write those constants back.
 */
using UnityEngine;

public class SessionDataManager
{
	/// <summary>
	/// Kept only in memory. All three flags start false until SetCommonData runs.
	/// </summary>
	protected static CommonData m_CommonData = new CommonData();

	public static string ID()
	{
		// Returns an empty string when no session has been stored.
		return PlayerPrefs.GetString( "session_id", string.Empty );
	}

	public static string Key()
	{
		return PlayerPrefs.GetString( "session_key", string.Empty );
	}

	public static void Set( string id, string key )
	{
		PlayerPrefs.SetString( "session_id", id );
		PlayerPrefs.SetString( "session_key", key );
		// Saves at once so the session survives a crash. The version setters do not call Save and
		// rely on Unity's own save timing.
		PlayerPrefs.Save();
	}

	public static void SetCommonData( bool is_table_data_update, bool is_image_resource_update, bool is_text_resource_update)
	{
		m_CommonData.is_table_data_update     = is_table_data_update;
		m_CommonData.is_image_resource_update = is_image_resource_update;
		m_CommonData.is_text_resource_update  = is_text_resource_update;
	}

	public static CommonData GetCommonData()
	{
		return m_CommonData;
	}

	/// <summary>
	/// True if any one of the three update flags is set.
	/// </summary>
	public static bool IsExistUpdateFile()
	{
		if ( m_CommonData.is_table_data_update ||
			 m_CommonData.is_image_resource_update ||
			 m_CommonData.is_text_resource_update )
		{
			return true;
		}
		return false;
	}

	public static string GetTableVersion()
	{
		return PlayerPrefs.GetString ( "TABLE_VERSION", ConnectDefine.TABLE_VERSION );
	}
	public static void SetTableVersion ( string str )
	{
		PlayerPrefs.SetString ( "TABLE_VERSION", str );
	}
	public static string GetResourceVersion()
	{
		return PlayerPrefs.GetString ( "IMAGE_VERSION", ConnectDefine.IMAGE_VERSION );
	}
	public static void SetResourceVersion ( string str )
	{
		PlayerPrefs.SetString ( "IMAGE_VERSION", str );
	}
	public static string GetTextVersion()
	{
		return PlayerPrefs.GetString ( "TEXT_VERSION", ConnectDefine.TEXT_VERSION );
	}
	public static void SetTextVersion ( string str )
	{
		PlayerPrefs.SetString ( "TEXT_VERSION", str );
	}

	public static void InitUpdateVersion()
	{
		SetTableVersion    ( ConnectDefine.TABLE_VERSION    );
		SetResourceVersion ( ConnectDefine.IMAGE_VERSION    );
		SetTextVersion     ( ConnectDefine.TEXT_VERSION     );
	}

	public static void InitTextVersion()
	{
		SetTextVersion( ConnectDefine.TEXT_VERSION );
	}

	public static void InitTableVersion()
	{
		SetTableVersion ( ConnectDefine.TABLE_VERSION );
	}

	public class CommonData
	{
		public bool is_table_data_update;
		public bool is_image_resource_update;
		public bool is_text_resource_update;
	}
}
