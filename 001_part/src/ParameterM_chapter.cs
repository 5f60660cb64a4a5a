/*
 * Returns the M_chapter rows from update JSON obtained from ParameterUpdateManager, or else from
 * the Table of the asset at parameter/ParameterM_chapter under Resources; Get loads lazily and
 * caches statically.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class ParameterM_chapter : DummyParameterBase
{
	private static ParameterM_chapter Instance;
	public M_chapter[] Table = new M_chapter[0];
	
	protected static M_chapter[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_chapter");
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				colIndex.Add(columns[i].ToString(), i);
			}
			
			// Data rows follow the header, so a JSON array of 4 entries gives rows = 3, built from
			// jsonData[1] to jsonData[3].
			int rows = jsonData.Count-1;
			UpdateTable = new M_chapter[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_chapter(jsonData[i+1], colIndex);
			}
		}else{
			UpdateTable = new M_chapter[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_chapter[] Get()
	{
		if(UpdateTable == null){
			LoadUpdateTable();
		}
		
		if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
		{
			// Dropping Instance means the Resources asset is loaded again if the update table is
			// later released and the reload finds no data.
			Instance = null;
			return UpdateTable;
		}
		
		if(Instance == null)
		{
			string path = GetAssetsPath() + typeof(ParameterM_chapter).Name;
			Instance = Resources.Load<ParameterM_chapter>(path);
		}
		
		return Instance.Table;
	}
}
