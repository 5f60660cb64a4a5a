using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Base of every M_* master row. A row is filled from one JSON row array of a downloaded table;
/// keyDic maps each column name of the table's header row to its index in the row.
/// </summary>
[Serializable]
public abstract class ParamBase
{
	/// <summary>
	/// Reads this row's columns from json by the indexes in keyDic. Each row class overrides it
	/// for its own columns.
	/// </summary>
	public virtual void ParseJson(JsonData json, Dictionary<string, int> keyDic)
	{
	}
}
