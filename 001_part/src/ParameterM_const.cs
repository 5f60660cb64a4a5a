/*
 * Looks up the M_const table for callers of Get, loading update rows from ParameterUpdateManager
 * JSON on the first call and falling back to the Table field of a Resources asset when none exist.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class ParameterM_const : DummyParameterBase
{
	private static ParameterM_const Instance;
	public M_const[] Table = new M_const[0];
	
	protected static M_const[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_const");
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				colIndex.Add(columns[i].ToString(), i);
			}
			
			int rows = jsonData.Count-1;
			UpdateTable = new M_const[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_const(jsonData[i+1], colIndex);
			}
		}else{
			UpdateTable = new M_const[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_const[] Get()
	{
		if(UpdateTable == null){
			LoadUpdateTable();
		}
		
		// IsLocalDebug's getter returns false, so only the null first element sends Get on to the
		// asset.
		if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
		{
			Instance = null;
			return UpdateTable;
		}
		
		if(Instance == null)
		{
			// The path resolves to parameter/ParameterM_const, relative to a Resources folder.
			string path = GetAssetsPath() + typeof(ParameterM_const).Name;
			Instance = Resources.Load<ParameterM_const>(path);
		}
		
		return Instance.Table;
	}
}
