/*
 * Finds raid boss master rows by id and resolves the boss name through StringTable.
 */
using UnityEngine;

public class RaidTable : ParameterBaseInterface
{
	public static M_raid_boss[] Get()
	{
		return( ParameterM_raid_boss.Get() );
	}

	public static M_raid_boss Get(int raid_boss_id)
	{
		return Get(raid_boss_id.ToString());
	}
	public static M_raid_boss Get(string raid_boss_id)
	{
		M_raid_boss[] ar_raid = Get();
		for( int i = 0, num = ar_raid.Length; i < num; ++i ) {
			if( ar_raid[i].id == raid_boss_id ) {
				return( ar_raid[i] );
			}
		}
		
		Debug.LogWarning("RaidTable: Get() Not found trailkrieger_id =" + raid_boss_id );
		// A miss logs a warning and returns the first row, not null.
		return ( ar_raid[0] );
	}

	public static int Length()
	{
		return( Get().Length );
	}

	public static string GetBossName(string raid_boss_id)
	{
		// Goes through the same fallback, so an unknown id gives the first boss's name.
		M_raid_boss table = RaidTable.Get(raid_boss_id);
		if( table == null ) {
			return( string.Empty );
		}
		return StringTable.Instance.GetText(table.name_text_id);
	}
}
