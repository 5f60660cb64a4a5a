/*
 * Returns the M_raid_boss rows, taken from JSON that is parsed once and cached statically, or else
 * from the Table field of an asset loaded from Resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;


public class ParameterM_raid_boss : DummyParameterBase 
{
	private static ParameterM_raid_boss Instance;
	protected static M_raid_boss[] UpdateTable;

	//通信失敗時用に確保しておきます
	public M_raid_boss[] Table = new M_raid_boss[0];

	private static void LoadUpdateTable()
	{
		JsonData table = ParameterUpdateManager.GetJsonObj("M_raid_boss");
		if (table != null && !table.IsTypeNull())
		{	
			
			JsonData columns = table[0];
			var column_hash = new Dictionary<String,int>(columns.Count);
			for(var i = 0; i < columns.Count; i++)
			{
				column_hash.Add(
					columns[i].ToString(), i);
			}
			
			// The header row is not counted, so a response of one header plus three rows yields
			// three entries, each built from its row and the name-to-index map.
			var size = table.Count -1;
			UpdateTable = new M_raid_boss[size];

			for(var i = 0; i < size; i++)
			{
				UpdateTable[i] = new M_raid_boss(table[i+1], column_hash);
			}
		}
		else
		{
			UpdateTable = new M_raid_boss[1];
			UpdateTable[0] = null;
		}
	}

	public static void ReleaseUpdateTable()
	{
		UpdateTable = null;
	}

	public static M_raid_boss[] Get()
	{
		if (UpdateTable == null)
		{
			LoadUpdateTable();
		}
		
		// Local debug mode skips the downloaded rows; the loaded asset is kept in Instance so
		// later calls reuse it.
		if (UpdateTable != null && UpdateTable[0] != null &&  !IsLocalDebug)
		{
			Instance = null;
			return UpdateTable;
		}
		
		if (Instance == null)
		{	
			string parameterPath = GetAssetsPath() + typeof(ParameterM_raid_boss).Name;
			Instance = Resources.Load(parameterPath) as ParameterM_raid_boss;
		}
		
		return Instance.Table;
	}

}
