/*
 * Looks up robot parts master rows by id and derives display values: localized name, category
 * name, a numeric part type and an army type parsed from attr_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotPartsTable : ParameterBaseInterface
{
	static Dictionary<string, int> partsCache;
	public static M_robot_parts[] Get()
	{
		return( ParameterM_robot_parts.Get() );
	}

	public static M_robot_parts Get(int id)
	{
		return( Get( id.ToString() ) );
	}

	public static M_robot_parts Get(string id)
	{
		M_robot_parts[] ar_robotParts = Get();
		for( int i = 0, num = ar_robotParts.Length; i < num; ++i ) {
			if( ar_robotParts[i].id == id ) {
				return( ar_robotParts[i] );
			}
		}
		
		return( null );
	}

	public static int GetPartsType(M_robot_parts parts)
	{
		// Maps head, body, arm and leg to 1 through 4; any other type string gives 0.
		switch( parts.type ) {
		case "head":
			return 1;
		case "body":
			return 2;
		case "arm":
			return 3;
		case "leg":
			return 4;
		}

		return 0;
	}
	
	public static string GetPartsName(int parts_id)	
	{
		return GetPartsName(Get(parts_id.ToString()));
	}
	public static string GetPartsName( string parts_id)	
	{
		return GetPartsName(Get(parts_id));
	}
	
	public static string GetPartsName(M_robot_parts parts)	
	{
		if( parts == null ) {
			// A missing part shows the literal name NullParts rather than empty text.
			return "NullParts";
		}
		return StringTable.Instance.GetText(parts.name_text_id);
	}

	public static string GetPartsCategoryName(int parts_id)
	{
		return( GetPartsCategoryName( Get(parts_id.ToString() ) )	);
	}
	public static string GetPartsCategoryName(M_robot_parts parts)
	{
		// The part id indexes PartsCategoryManager.Get(), and the result goes to
		// RobotTable.GetCategory for the shown name.
		M_robot_category cat = RobotTable.GetCategory(PartsCategoryManager.Get()[parts.id]);
		return( StringTable.Instance.GetText(cat.name_text_id) );
	}

	public static int GetArmyType(M_robot_parts parts)
	{
		int type;
		// Non-numeric attr_id gives 0.
		if (!int.TryParse (parts.attr_id, out type)) {
			type = 0;
		}
		return type;
	}
}
