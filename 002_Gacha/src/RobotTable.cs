/*
 * Static lookups over the robot parameter tables: robots by id, categories, the robot that uses a
 * part, a robot's best pilot, its skill rows, and a robot id from category and weapon. Each lookup
 * scans the array from ParameterM_robot or the related parameter class in order and returns the
 * first match. Ids are stored as strings, so numeric arguments go through ToString before
 * comparing, except categories, which are parsed to int on both sides. Misses return null, -1 or
 * an empty string, except Get by id, which falls back to the first robot.
 */
using UnityEngine;

public class RobotTable : ParameterBaseInterface
{
    public static M_robot[] Get()
    {
        return ParameterM_robot.Get();
    }
    
    public static M_robot Get(int trailkrieger_id)
    {
        // Converts the numeric id to its string form and delegates to the string overload.
        return Get( trailkrieger_id.ToString() );
    }
    
    public static M_robot Get(string trailkrieger_id)
    {
        M_robot[] array = Get();

        for ( int i = 0; i < array.Length; i++ )
        {
            if(array[i].id == trailkrieger_id){
                return array[i];
            }
        }
        // An unknown id logs a warning and yields the first row instead of null.
        Debug.LogWarning("RobotTable: Get() Not found trailkrieger_id =" + trailkrieger_id);
        return array[0];     
    }

    // カテゴリーがついている ID なら それを返す
    public static M_robot_category[] GetCategory()
    {
        return ParameterM_robot_category.Get();
    }

    public static M_robot_category GetCategory(string trail_category_id)
    {
        // int.Parse throws on non-numeric text. The comparison is numeric, so "07" matches
        // category 7.
        return GetCategory(int.Parse(trail_category_id));
    }

    public static M_robot_category GetCategory(int trail_category_id)
    {
        M_robot_category[] table = GetCategory();
        foreach( M_robot_category category in table )
        {
            if( int.Parse(category.id) == trail_category_id )
            {
                return category;
            }
        }
        // Null when no category has the given id.
        return null;
    }

    // -  -  -  -  -  -  -  -  -  -  -  -  - 
    // パーツをつけているロボで専用表示する物 


    public static M_robot GetPartsUseRobo(int parts_id)
    {
        M_robot[] m_robos = ParameterM_robot.Get();

        // Integer division by 10000 picks the slot: 1 is head, 2 body, 3 leg and 4 arm. For
        // example, 20315 gives 2 and is matched against parts_body_id. Any other result returns
        // null.
        int kind = parts_id / 10000;


        string parts_id_str = parts_id.ToString();
        switch( kind )
        {
        case 1:
            foreach( M_robot robo in m_robos )
            {
                if( robo.parts_head_id == parts_id_str )
                {
                    return robo;
                }
            }
            break;
        case 2:
            foreach( M_robot robo in m_robos )
            {
                if( robo.parts_body_id == parts_id_str )
                {
                    return robo;
                }
            }
            break;
        case 3:
            foreach( M_robot robo in m_robos )
            {
                if( robo.parts_leg_id == parts_id_str )
                {
                    return robo;
                }
            }
            break;
        case 4:
            foreach( M_robot robo in m_robos )
            {
                if( robo.parts_arm_id == parts_id_str )
                {
                    return robo;
                }
            }
            break;
        }
        return null;
    }

    
    public static int Length()
    {
        return Get().Length;
    }
    
    public static string GetBestPilotId(string trail_id)
    {
        M_robot_best_pilot m_rbp = GetRobotBestPilot( trail_id );
        if( m_rbp != null )
        {
            return m_rbp.pilot_id;
        }
        // Empty string when no usable best-pilot row exists for the robot.
        return string.Empty;
    }
    
    public static M_robot_best_pilot GetRobotBestPilot(string trail_id)
    {
        foreach( M_robot_best_pilot rbp in ParameterM_robot_best_pilot.Get() )
        {
            // Rows with a missing or empty pilot or robot id are skipped, and the first remaining
            // row for the robot wins.
            if( rbp.pilot_id != null && rbp.pilot_id != string.Empty &&
                rbp.robot_id != null && rbp.robot_id != string.Empty)
            {
                if( rbp.robot_id == trail_id )
                {
                    return rbp;
                }
            }
        }
        return null;
    }

    // -  -  -  -  -  -  -  -  -  -  -  -  - 
    // スキル取得

    public static M_skill GetSkill(M_robot robo, int skill_level = 1)
    {
        // The skill is found through the robot's skill_id in TrailSkillTable.
        return TrailSkillTable.Get(robo.skill_id);
    }

    /// <summary>
    /// The timer and level rows are keyed by the robot's skill_id.
    /// </summary>
    public static M_skill_timer GetSkillTimer(M_robot robo, int skill_level = 1)
    {
        // The level is passed as a string. The result is null when no level row or no timer
        // matches.
        return TrailSkillTable.GetSkillTimer(robo.skill_id, skill_level.ToString());
    }

    public static M_skill_level GetSkillLevel(M_robot robo, int skill_level = 1)
    {
        // Null when no row has this skill_id and level.
        return TrailSkillTable.GetSkillLevel(robo.skill_id, skill_level.ToString());
    }


    // -  -  -  -  -  -  -  -  -  -  -  -  - 
    // カテゴリーとメインウェポンIDからトレ戦用のIDを取得するメソッド
    // ドロップデータからトレ戦IDを取得する時に使用します

    public static int GetTrailKriegerIdFromCategory(int _categoryId)
    {
        M_robot[] robots = RobotTable.Get();
        string categoryStr = _categoryId.ToString();
        foreach (M_robot robot in robots) {
            if (robot.category_id == categoryStr) {
                // The first robot whose category matches wins, and its id is parsed to int.
                // Returns -1 when none matches.
                return int.Parse(robot.id);
            }
        }
        return -1;
    }

    public static int GetTrailKriegerIdFromCategory(int _categoryId, int _weaponMainId)
    {
        M_robot[] robots = RobotTable.Get();
        string categoryStr = _categoryId.ToString();
        string weaponMinStr = _weaponMainId.ToString();
        foreach (M_robot robot in robots) {
            // Category and main weapon must both match as strings.
            if (robot.category_id == categoryStr && robot.weapon_main_id == weaponMinStr) {
                return int.Parse(robot.id);
            }
        }
        return -1;
    }

}
