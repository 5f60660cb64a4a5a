using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// Gives access to the M_mission_enemy rows. A downloaded table is parsed into one M_mission_enemy
/// per row after its header, and is used while IsLocalDebug is off. Otherwise the rows come from a
/// Resources asset named after this class. Both results are cached in static fields.
/// </summary>
public class ParameterM_mission_enemy : DummyParameterBase
{
	private static ParameterM_mission_enemy Instance;
	public M_mission_enemy[] Table = new M_mission_enemy[0];
	
	protected static M_mission_enemy[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_mission_enemy");
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				colIndex.Add(columns[i].ToString(), i);
			}
			
			// Row count is the JSON length minus the header. For example, 11 entries give 10 rows.
			int rows = jsonData.Count-1;
			UpdateTable = new M_mission_enemy[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_mission_enemy(jsonData[i+1], colIndex);
			}
		}else{
			UpdateTable = new M_mission_enemy[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_mission_enemy[] Get()
	{
		if(UpdateTable == null){
			LoadUpdateTable();
		}
		
		if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
		{
			Instance = null;
			return UpdateTable;
		}
		
		if(Instance == null)
		{
			string path = GetAssetsPath() + typeof(ParameterM_mission_enemy).Name;
			Instance = Resources.Load<ParameterM_mission_enemy>(path);
		}
		
		// Table comes from the loaded asset and starts as an empty array until the asset's data
		// fills it.
		return Instance.Table;
	}
}
