/*
 * Supplies the M_robot_parts records. Get prefers rows parsed from ParameterUpdateManager's JSON
 * and otherwise returns the Table of the asset loaded from Resources, keeping both in static
 * fields between calls.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class ParameterM_robot_parts : DummyParameterBase
{
	private static ParameterM_robot_parts Instance;
	public M_robot_parts[] Table = new M_robot_parts[0];
	
	protected static M_robot_parts[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_robot_parts");
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				// Maps each column name to its index, so a header of three names maps them to 0, 1
				// and 2; a duplicate name makes Add throw.
				colIndex.Add(columns[i].ToString(), i);
			}
			
			int rows = jsonData.Count-1;
			UpdateTable = new M_robot_parts[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_robot_parts(jsonData[i+1], colIndex);
			}
		}else{
			UpdateTable = new M_robot_parts[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_robot_parts[] Get()
	{
		if(UpdateTable == null){
			LoadUpdateTable();
		}
		
		if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
		{
			// The asset reference is dropped while update rows are served, so a later fallback
			// loads it anew.
			Instance = null;
			return UpdateTable;
		}
		
		if(Instance == null)
		{
			string path = GetAssetsPath() + typeof(ParameterM_robot_parts).Name;
			Instance = Resources.Load<ParameterM_robot_parts>(path);
		}
		
		return Instance.Table;
	}
}
