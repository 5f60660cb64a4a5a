/*
 * Reads the pilot level master; Get(rarity, level) returns the first row matching both strings via
 * Array.Find, or null. Length re-reads the table.
 */
using System;
using UnityEngine;

public class PilotLevelTable : ParameterBaseInterface
{
	public static M_pilot_level[] Get()
	{
		return( ParameterM_pilot_level.Get() );
	}

	public static M_pilot_level Get(string rarity, string level)
	{
		M_pilot_level[] ar_robotLevel = Get();
		M_pilot_level result = Array.Find<M_pilot_level>( ar_robotLevel, (M_pilot_level _robot) => {
			return (_robot.rarity == rarity && _robot.level == level);
		});

		return( result );
	}

	public static int Length()
	{
		return( Get().Length );
	}
}
