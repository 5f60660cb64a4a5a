/*
 * Gives the M_skill_timer records from update rows fetched through ParameterUpdateManager when
 * they exist and IsLocalDebug is off. Otherwise it gives them from the asset in Resources named
 * after this class; both sources are cached.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class ParameterM_skill_timer : DummyParameterBase
{
	private static ParameterM_skill_timer Instance;
	public M_skill_timer[] Table = new M_skill_timer[0];
	
	protected static M_skill_timer[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_skill_timer");
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				colIndex.Add(columns[i].ToString(), i);
			}
			
			// With the header in row 0, a JSON of 3 rows gives 2 records.
			int rows = jsonData.Count-1;
			UpdateTable = new M_skill_timer[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_skill_timer(jsonData[i+1], colIndex);
			}
		}else{
			UpdateTable = new M_skill_timer[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_skill_timer[] Get()
	{
		if(UpdateTable == null){
			LoadUpdateTable();
		}
		
		// Update rows are used only when their first entry is non-null, which a failed load never
		// gives.
		if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
		{
			Instance = null;
			return UpdateTable;
		}
		
		if(Instance == null)
		{
			// The path is GetAssetsPath() plus this class's name.
			string path = GetAssetsPath() + typeof(ParameterM_skill_timer).Name;
			Instance = Resources.Load<ParameterM_skill_timer>(path);
		}
		
		return Instance.Table;
	}
}
