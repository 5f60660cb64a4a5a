/*
 * Finds the enemy rows of a mission in the mission enemy master table, which the search expects to
 * be sorted by mission_id under string.Compare order. GetMissionRange binary-searches for one
 * matching row, then widens to the full run of equal ids and returns its first index and length.
 * The other enemy lookups scan that slice, and the raid helpers parse the raid boss parameter ids
 * as integers.
 */
using System.Collections.Generic;
using UnityEngine;

internal class MissionEnemyTable {
	public MissionEnemyTable()
	{

	}

	public static bool GetMissionRange( int missionId, ref int start, ref int num )
	{
		M_mission_enemy[] data = ParameterM_mission_enemy.Get();
		start = 0;
		num = 0;

		int end = data.Length - 1;
		int mid = 0;
		string missionIdString = missionId.ToString();

		// ----- 2分検索開始
		while (true) {
			mid = (start + end) / 2;
			// 大小比較（文字列の連鎖数による大小比較）
			int compare = string.Compare(data[mid].mission_id, missionIdString);

			if (compare == 0) {	
				break;
			} else if (compare < 0) {
				// 大きい場合：開始位置を現在位置で更新（進ませる）
				start = mid + 1;
			} else {
				// 小さい場合：終端位置を現在位置で更新（戻す）
				end = mid - 1;
			}
		
			// 見つからないで、それぞれの差がなくなったところで見つからない
			if(start > end ) {
				break;
			}
		}
		
		// 見つからない場合
		if(data[mid].mission_id != missionIdString ){
			return false;
		}
		
		// ----- 見つかった場合 
		start = end = mid;
		
		// Walks outward from the hit to the edges of the run: with ids "10","12","12","12","15"
		// and a hit at index 2, start ends at 1, end at 3, and num becomes 3.
		while( start > 0 ) {
			if( data[start-1].mission_id != missionIdString ) break;
			start--;
		}
		
		for(  ; end < data.Length-1; end++ ) {
			if( data[end+1].mission_id != missionIdString ) break;
		}
		
		num = end - start + 1;
		return true;
	}


	public static M_mission_enemy FindFromEnumyId( int enemyId, int start, int num )
	{
		M_mission_enemy[] data = ParameterM_mission_enemy.Get();
		
		string str = enemyId.ToString();
		// Only the slice from start to start+num-1 is searched, comparing enemy_index as a decimal
		// string.
		for( int i = 0; i < num; ++i ) {
			if( data[ i + start ].enemy_index == str ) {
				return( data[ i + start ] );
			}
		}

		return( null );
	}

	public static M_mission_enemy[] GetAllEnemyOnMission( int missionId )
	{
		List<M_mission_enemy> temp = new List<M_mission_enemy>();

		M_mission_enemy[] data = ParameterM_mission_enemy.Get();

		int start = 0;
		int num = 0;
		// The result is not checked; an absent mission leaves num at 0, giving an empty array.
		GetMissionRange( missionId, ref start, ref num );

		for( int i = 0; i < num; ++i ) {
			temp.Add ( data[ i + start ] );
		}

		return temp.ToArray();
	}

	public static M_raid_boss_param GetRaidParam( int stageId, int level, int raidBossId )
	{
		M_raid_boss_param[] param = ParameterM_raid_boss_param.Get();
		foreach( M_raid_boss_param p in param ) {
			if( int.Parse(p.stage_id) == stageId && int.Parse(p.level) == level && int.Parse(p.raid_boss_id) == raidBossId ) {
				return p;
			}
		}
		Debug.LogWarning( "not found raid! stageId:" +stageId + ", level:"+ level + ", raidBossId:"+raidBossId );
		return null;
	}
	public static bool IsRaidStage( int stageId )
	{
		M_raid_boss_param[] param = ParameterM_raid_boss_param.Get();
		foreach( M_raid_boss_param p in param ) {
			if( int.Parse(p.stage_id) == stageId ) {
				return true;
			}
		}
		return false;
	}
}
