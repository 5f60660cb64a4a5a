/*
 * Supplies the M_product rows, preferring a table parsed from JSON obtained through
 * ParameterUpdateManager and otherwise the Table serialized in a Resources asset. Parsed rows stay
 * cached in a static field until ReleaseUpdateTable clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;


public class ParameterM_product : DummyParameterBase 
{
	private static ParameterM_product Instance;
	protected static M_product[] UpdateTable;

	//通信失敗時用に確保しておきます
	public M_product[] Table = new M_product[0];

	private static void LoadUpdateTable()
	{
		JsonData table = ParameterUpdateManager.GetJsonObj("M_product");
		if (table != null && !table.IsTypeNull())
		{	
			
			// Row 0 holds the column names, and each name maps to its index: a header of id and
			// name gives id to 0 and name to 1. Each later row is read through that map.
			JsonData columns = table[0];
			var column_hash = new Dictionary<String,int>(columns.Count);
			for(var i = 0; i < columns.Count; i++)
			{
				column_hash.Add(
					columns[i].ToString(), i);
			}
			
			var size = table.Count -1;
			UpdateTable = new M_product[size];

			for(var i = 0; i < size; i++)
			{
				UpdateTable[i] = new M_product(table[i+1], column_hash);
			}
		}
		else
		{
			// A single null entry marks missing data, so Get falls back to the asset instead of
			// reloading the JSON on every call.
			UpdateTable = new M_product[1];
			UpdateTable[0] = null;
		}
	}

	public static void ReleaseUpdateTable()
	{
		UpdateTable = null;
	}

	public static M_product[] Get()
	{
		if (UpdateTable == null)
		{
			LoadUpdateTable();
		}
		
		if (UpdateTable != null && UpdateTable[0] != null &&  !IsLocalDebug)
		{
			Instance = null;
			return UpdateTable;
		}
		
		if (Instance == null)
		{	
			string parameterPath = GetAssetsPath() + typeof(ParameterM_product).Name;
			Instance = Resources.Load(parameterPath) as ParameterM_product;
		}
		
		return Instance.Table;
	}

}
