/*
 * Lazily builds a map from robot part id to the category id of the robot that uses that part, from
 * the parameter tables. Get builds the map on first use, and ReleaseTable drops it and can rebuild
 * it. Parts that have no robot are logged and left out of the map.
 */
using Object = UnityEngine.Object;using System;using System.Collections.Generic;
using LitJson;
internal class PartsCategoryManager
{
	public PartsCategoryManager()
	{
		
	}

	private static Dictionary<string, string> Table = null;
	public static Dictionary<string, string> Get()
	{
		if(Table == null)
		{
			CreateTable();
		}

		return Table;
	}

	public static void ReleaseTable(bool create)
	{
		Table = null;
		if(create)
		{
			CreateTable();
		}
	}

	public static void CreateTable()
	{
		Table = new Dictionary<string, string>();

		M_robot_parts[] datas = ParameterM_robot_parts.Get();
		foreach(M_robot_parts part in datas)
		{
			// The part id must be numeric, or int.Parse throws partway through the build and
			// leaves Table partly filled.
			M_robot robo = RobotTable.GetPartsUseRobo(int.Parse(part.id));
			if(robo != null)
			{
				// The indexer assignment means a repeated part id keeps the category from its last
				// occurrence instead of throwing.
				Table[part.id] = robo.category_id;
			}
			else
			{
				Debug.Log("CreateTable Failed !!!! parts_id:" + part.id);
			}
		}
	}
}
