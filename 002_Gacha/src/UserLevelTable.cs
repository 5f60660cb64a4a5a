/*
 * Static lookups over the user level table: the row reached by a total experience, the row for a
 * level, the last row and the row count. The searches scan ParameterM_user_level.Get() from the
 * last row backwards.
 */
using UnityEngine;

/// <summary>
/// ユーザー経験値テーブル
/// </summary>
public class UserLevelTable : ParameterBaseInterface
{	
    /// <summary>
    /// 経験値テーブルを取得します.
    /// </summary>
    /// <returns>The get.</returns>
    public static M_user_level Get(string total_exp)
    {
		// int.Parse throws on non-numeric text. Scanning from the last row, the first row whose
		// total_exp_start is at or below the total is returned. With starts 0, 100 and 250 and a
		// total of 120, that is the row starting at 100. Returns null when the total is below
		// every start.
		int total_exp_int = int.Parse(total_exp);
		int user_level_col_total = ParameterM_user_level.Get().Length;
        for( int user_level_col = user_level_col_total-1; user_level_col >= 0 ; user_level_col-- )
        {
			int trail_need_total_exp = int.Parse(ParameterM_user_level.Get()[user_level_col].total_exp_start);
			if( total_exp_int >= trail_need_total_exp )
            {
				return ParameterM_user_level.Get()[user_level_col];	
            }
        }
        return null;
    }
    /// <summary>
    /// 渡されたパラメーターで経験値テーブルを取得
    /// </summary>
    /// <returns>The paramater to level.</returns>
    /// <param name="level">Level.</param>
    public static M_user_level GetParamToLevel(int level)
    {
        string level_str = level.ToString();
		int user_level_col_total = ParameterM_user_level.Get().Length;
        for( int user_level_col = user_level_col_total-1; user_level_col >= 0 ; user_level_col-- )
        {
			// The level is matched as a string. Because the search runs backwards, the last
			// matching row wins if there are duplicates.
			if( level_str == ParameterM_user_level.Get()[user_level_col].level )
            {
                return ParameterM_user_level.Get()[user_level_col];
            }
        }
        return null;
    }

    /// <summary>
    /// テーブルから最大のレベルの情報を取得する
    /// </summary>
    public static M_user_level GetParamMaxLevel()
    {
        int max = ParameterM_user_level.Get().Length;
        // The table's last row is treated as the maximum level.
        return ParameterM_user_level.Get()[max-1];
    }
    
    /// <summary>
    /// テーブルのサイズ
    /// </summary>
    /// <returns>The length.</returns>
    public static int Length()
    {
        return ParameterM_user_level.Get().Length;
    }
}
