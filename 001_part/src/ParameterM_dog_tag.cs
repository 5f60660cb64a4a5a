/*
 * Loads M_dog_tag rows lazily. A downloaded table is turned into M_dog_tag objects, one per JSON
 * row after the header. Without one, the rows come from a Resources asset of this class. Static
 * fields hold whichever source was used, across calls.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class ParameterM_dog_tag : DummyParameterBase
{
	private static ParameterM_dog_tag Instance;
	public M_dog_tag[] Table = new M_dog_tag[0];
	
	protected static M_dog_tag[] UpdateTable;
	private static void LoadUpdateTable(){
		JsonData jsonData = ParameterUpdateManager.GetJsonObj("M_dog_tag");
		// A missing entry and a JSON null are both treated as no download.
		if(jsonData != null && !jsonData.IsTypeNull()){
			JsonData columns = jsonData[0];
			var colIndex = new Dictionary<string, int>(columns.Count);
			
			for (int i=0 ; i<columns.Count ; ++i) {
				colIndex.Add(columns[i].ToString(), i);
			}
			
			int rows = jsonData.Count-1;
			UpdateTable = new M_dog_tag[rows];
			
			for (int i=0 ; i<rows ; ++i) {
				UpdateTable[i] = new M_dog_tag(jsonData[i+1], colIndex);
			}
		}else{
			UpdateTable = new M_dog_tag[1];
			UpdateTable[0] = null;
		}
	}
	
	/// <summary>
	/// UPDATEテーブルを開放する
	/// </summary>
	public static void ReleaseUpdateTable(){
		UpdateTable = null;
	}		   

	public static M_dog_tag[] Get()
	{
		if(UpdateTable == null){
			LoadUpdateTable();
		}
		
		// The check on UpdateTable[0] tells apart real rows from the single null that
		// LoadUpdateTable stores when nothing was downloaded.
		if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
		{
			Instance = null;
			return UpdateTable;
		}
		
		if(Instance == null)
		{
			string path = GetAssetsPath() + typeof(ParameterM_dog_tag).Name;
			Instance = Resources.Load<ParameterM_dog_tag>(path);
		}
		
		return Instance.Table;
	}
}
