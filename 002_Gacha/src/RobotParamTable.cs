/*
 * Finds a robot parameter row: the first row with the robot id, then the first row from there to
 * the table end with the given level, else null.
 */
using UnityEngine;

public class RobotParamTable : ParameterBaseInterface
{
	public static M_robot_param[] Get()
	{
		return( ParameterM_robot_param.Get() );
	}

	public static M_robot_param Get(string trailkrieger_id, string level)
	{
		M_robot_param[] ar_robotParam = Get();
		for( int i = 0, num = ar_robotParam.Length; i < num; ++i ) {
			if( ar_robotParam[i].robot_id == trailkrieger_id ) {
				for( int j = 0; i + j < num; ++j ) {
					if( ar_robotParam[i+j].level == level ) {
						return ar_robotParam[i+j];
					}
				}
				return null;
			}
		}
		
		Debug.Log("RobotParamTable: Get() Not found trailkrieger_id ="+trailkrieger_id+", level ="+level+ " !!!!!!");
		return( null );
	}
}
