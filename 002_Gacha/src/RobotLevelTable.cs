/*
 * Reads the robot level master; Get(rarity, level) returns the first row matching both strings via
 * Array.Find, or null. Length re-reads the table.
 */
using System;
using UnityEngine;

public class RobotLevelTable : ParameterBaseInterface
{
	public static M_robot_level[] Get()
	{
		return( ParameterM_robot_level.Get() );
	}

	public static M_robot_level Get(string rarity, string level)
	{
		M_robot_level[] ar_robotLevel = Get();
		M_robot_level result = Array.Find<M_robot_level>( ar_robotLevel, (M_robot_level _robot) => {
			return (_robot.rarity == rarity && _robot.level == level);
		});

		return( result );
	}

	public static int Length()
	{
		return( Get().Length );
	}
}
