/*
 * Queries the robot convert master, whose rows pair a robot_id with a base_robot_id. Lookups scan
 * the table in order: by both ids, by position among one robot's rows, or collecting every row for
 * a base or for a robot.
 */
using System.Collections.Generic;

/// <summary>
/// ロボットの合成Table
/// </summary>
public class RobotConvertTable : ParameterBaseInterface
{
	public static M_robot_convert[] Get()
	{
		return ParameterM_robot_convert.Get();
	}

	public static M_robot_convert Get(string robot_id, string base_robot_id) {
		M_robot_convert[] m_convert_table = Get();
		for( int i = 0, num = m_convert_table.Length; i < num; ++i ) {
			if( m_convert_table[i].robot_id == robot_id &&
			   m_convert_table[i].base_robot_id == base_robot_id )
			{
				return m_convert_table[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// robotIdをベースとして、合成可能なモノでidx番目のヤツを返す
	/// </summary>
	public static M_robot_convert Get( string robot_id, int idx ) {
		M_robot_convert[] m_convert_table = Get();
		
		int num = m_convert_table.Length;
		// j counts matches so far, so idx is zero-based among rows of this robot: with robot ids
		// A, B, A, A, idx 1 returns the third row and idx 3 returns null.
		int j = 0;
		for( int i = 0; i < num; ++i ) {
			if( m_convert_table[i].robot_id		== robot_id ) {
				if( j == idx ) {
					return m_convert_table[i];
				}
				else {
					++j;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// base_robot_idをベースにできるrobot_idのリスト
	/// </summary>
	public static List<M_robot_convert> GetConvertList( string base_robot_id ) {
		// A new list is built on each call; an unmatched id gives an empty list, not null.
		List<M_robot_convert> list = new List<M_robot_convert>();

		M_robot_convert[] m_convert_table = Get();
		for( int i = 0, num = m_convert_table.Length; i < num; ++i ) {
			if( m_convert_table[i].base_robot_id == base_robot_id ) {
				list.Add( m_convert_table[i] );
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// robot_idをベースにできるベースロボidのリスト
	/// </summary>
	public static List<M_robot_convert> GetBaseList( string robot_id ) {
		List<M_robot_convert> list = new List<M_robot_convert>();

		M_robot_convert[] m_convert_table = Get();
		for( int i = 0, num = m_convert_table.Length; i < num; ++i ) {
			if( m_convert_table[i].robot_id == robot_id ) {
				list.Add( m_convert_table[i] );
			}
		}
		
		return list;
	}
}
