/*
 * Finds one pilot parameter row by pilot id, rarity and level, expecting each pilot's rows to sit
 * together.
 */
using UnityEngine;



using LitJson;

internal class PilotParamTable
{	
	public static M_pilot_param[] GetString()
	{
		return ParameterM_pilot_param.Get();
	}
	
	
	public static M_pilot_param Get(string pilot_id, string rarity, string level)
	{
		M_pilot_param[] array = GetString();
		for( int i = 0; i < array.Length; ++i ) {
			if( array[ i ].pilot_id == pilot_id) {
				// Only the run of rows from the pilot's first row is searched; no match there
				// returns null without scanning later rows.
				for( int k = 0; i+k < array.Length && array[ i + k ].pilot_id == pilot_id; ++k ) {
					if( array[ i + k ].rarity == rarity && array[ i + k ].level == level ) {
						return array[ i + k ];
					}
				}
				
				Debug.Log("Not Found1 M_pilot_param !!!! pilot_id:"+pilot_id+" level:"+level);
				return null;
			}
		}
		
		Debug.Log("Not Found2 M_pilot_param !!!! pilot_id:"+pilot_id+" level:"+level);
		return null;
	}
}
