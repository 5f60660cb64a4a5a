/*
 * Finds raid boss parameter rows by boss id and level, with the int overload converting both to
 * decimal strings.
 */
using UnityEngine;

public class RaidParamTable : ParameterBaseInterface
{
	public static M_raid_boss_param[] Get()
	{
		return( ParameterM_raid_boss_param.Get() );
	}

	public static M_raid_boss_param Get(int raid_boss_id, int level)
	{
		return Get(raid_boss_id.ToString(), level.ToString());
	}
	public static M_raid_boss_param Get(string raid_boss_id, string level)
	{
		M_raid_boss_param[] ar_robotParam = Get();
		for( int i = 0, num = ar_robotParam.Length; i < num; ++i ) {
			if( ar_robotParam[i].raid_boss_id == raid_boss_id && ar_robotParam[i].level == level ) {
				return ar_robotParam[i];
			}
		}
		
		Debug.LogWarning("RaidTable: Get() Not found trailkrieger_id =" + raid_boss_id );
		// A miss logs a warning and falls back to the first row instead of returning null.
		return( ar_robotParam[0] );
	}

	public static int Length()
	{
		return( Get().Length );
	}
}
