/*
 * Read-only lookups over the M_custom_tip_attached_condition master rows returned by
 * ParameterM_custom_tip_attached_condition.Get(). The int overloads turn the id into a string and
 * forward to the string overloads, and the detail and warning-text getters are built on
 * Get(string).
 */
using UnityEngine;



class ChipConditionTable
{
	//	=================================================================
	// Data GET
	public static M_custom_tip_attached_condition[] Get()
	{
		return (ParameterM_custom_tip_attached_condition.Get());
	}

	public static M_custom_tip_attached_condition Get(int condition_id)
	{
		return Get(condition_id.ToString());
	}

	public static M_custom_tip_attached_condition Get(string condition_id)
	{
		// Linear scan that compares id strings; the first matching row wins, and a miss logs the
		// id and returns null.
		M_custom_tip_attached_condition[] beans = Get();
		int i, j=beans.Length;
		for( i=0; i<j; i++ )
		{
			if(beans[i].id == condition_id)
			{
				return beans[i];
			}
    	}
		Debug.Log("Condition not found !!!! id:" + condition_id);
		return null;
	}

	public static string  GetDetail(int condtion_id)
	{
		return GetDetail(condtion_id.ToString());
	}

	public static string  GetDetail(string condtion_id)
	{
		M_custom_tip_attached_condition condition = Get(condtion_id);
		return (condition != null) ? condition.detail : string.Empty;
	}

	public static string  GetWarningTextId(int condtion_id)
	{
		return GetWarningTextId(condtion_id.ToString());
	}

	public static string  GetWarningTextId(string condtion_id)
	{
		M_custom_tip_attached_condition condition = Get(condtion_id);
		// A miss gives this fixed text id, where GetDetail gives an empty string.
		return (condition != null) ? condition.warning_text_id : "condition_not_found";
	}
}
