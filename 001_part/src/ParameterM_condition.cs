/*
 * Provides M_condition rows, built from update JSON when it exists and otherwise from a bundled
 * ParameterM_condition asset; each row is constructed from one JSON row plus a map from column
 * name to index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class ParameterM_condition : DummyParameterBase
{
	private static ParameterM_condition Instance;
	public M_condition[] Table = new M_condition[0];
	
	protected static M_condition[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_condition");
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				colIndex.Add(columns[i].ToString(), i);
			}
			
			int rows = jsonData.Count-1;
			UpdateTable = new M_condition[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_condition(jsonData[i+1], colIndex);
			}
		}else{
			// With no usable JSON, a one-element array holding null marks the table as checked but
			// empty, so Get falls back to the asset without calling LoadUpdateTable again until
			// ReleaseUpdateTable.
			UpdateTable = new M_condition[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_condition[] Get()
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
			string path = GetAssetsPath() + typeof(ParameterM_condition).Name;
			Instance = Resources.Load<ParameterM_condition>(path);
		}
		
		return Instance.Table;
	}
}
