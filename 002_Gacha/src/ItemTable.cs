/*
 * Looks up item master rows by string id and turns them into display data: localized name and
 * detail text through StringTable, and a thumbnail frame number. Each lookup scans the whole
 * table, and every helper treats a missing row as empty text or frame -1.
 */
using UnityEngine;

public class ItemTable
{
	public enum ItemID
	{
		ERROR			= -1,
		ENERGY			= 3,
		CHIP_REMOVE		= 4,
		STORAGE_TICKET	= 5,
		GACHA_TICKET	= 6,
	}

	public enum BattleItemID
	{
		CAMP_RECOVERY	= 1,
		CAMP_HEAL		= 2,
	}


	/// <summary>
	/// マスタデータ取得
	/// </summary>
	public static M_item[] Get()
	{
		return ParameterM_item.Get();
	}

	/// <summary>
	/// The int is turned into its decimal string, so ItemID.ENERGY looks up id "3".
	/// </summary>
	public static M_item Get( int id ) { return Get( id.ToString() ); }
	/// <summary>
	/// マスタデータ取得
	/// </summary>
	public static M_item Get( string id )
	{
		M_item[] array = Get();

		foreach( var temp in array ) {
			if( temp.id == id ) {
				return temp;
			}
		}

	
		Debug.Log("not found !!!! id:"+id );
		return null;
	}
	
	public static string GetItemName( string id )
	{
		M_item item = Get(id);
		return GetItemName(item);
	}
	public static string GetItemName( M_item item )
	{	
		if( item == null ) {
			return string.Empty;
		}

		string itemName = StringTable.Instance.GetText(item.name_text_id);
		
		return itemName;
	}


	public static string GetItemText( string id )
	{
		M_item item = Get(id);
		return GetItemText(item);
	}
	public static string GetItemText( M_item item )
	{
		if( item == null ) {
			return string.Empty;
		}
		
		string itemText = StringTable.Instance.GetText(item.detail_text_id);
	
		return itemText;
	}
	
	public static int GetItemImgFrame( ItemID id )
	{
		if( id == ItemID.ERROR ) return -1;
		M_item item = Get((int)id);
		return GetItemImgFrame(item);
	}
	public static int GetItemImgFrame( string id )
	{
		// The ids null, empty and "-1" give -1 without a lookup, the same result as ItemID.ERROR.
		if( id == null || id == "-1" || id == string.Empty ) {
			return -1;
		}
		
		M_item item = Get(id);
		return GetItemImgFrame(item);
	}
	public static int GetItemImgFrame( M_item item )
	{
		if( item == null || item.thumb_image_id == null) {
			return -1;
		}
		
		int frame = 0;
		// The thumb id must be an integer string: "12" gives frame 12, while "abc" gives -1.
		if( int.TryParse( item.thumb_image_id, out frame ) ) {
			return frame;
		}
		else {
			return -1;
		}
	}
}
