/*
 * Static lookups over the skill parameter tables that turn a skill id and level into display text.
 * Skill, level and timer rows are found by linear scan; the first match wins and a miss gives
 * null. The text methods chain these lookups. Description text gets the level row's values
 * substituted and the name gets a level suffix. A timer name resolves skill and level to a level
 * row, then its skill_timer_id to a timer row and that row's name text.
 */
using UnityEngine;

public class TrailSkillTable : ParameterBaseInterface
{
    public static M_skill[] Get()
    {
        return ParameterM_skill.Get();
    }

    public static M_skill Get(string skill_type_id)
    {
        M_skill[] array = Get();
        var len = array.Length;
        for ( int i = 0; i < len; i++ )
        {
            if( skill_type_id == array[i].id )
            {
                return array[i];
            }
        }
        // Null when no skill has this id.
        return null;
    }

    // スキルLvに対応する数値をテーブルから取得
    public static M_skill_level GetSkillLevel(string skill_id, string level)
    {
        M_skill_level[] array = ParameterM_skill_level.Get();
        var len = array.Length;
        for( int i = 0; i < len; i++ )
        {
            // Skill id and level must both match as strings.
            if( array[i].skill_id == skill_id && array[i].level == level )
            {
                return array[i];
            }
        }
        return null;
    }

    // 説明文取得
    public static string GetSkillText(string skill_id, string level)
    {
        M_skill skill_data = TrailSkillTable.Get(skill_id);
        return GetSkillText( skill_data, level );
    }

    public static string GetSkillText(M_skill skill, string level)
    {
        if( skill == null )
        {
            // A null skill yields the literal "no skill" instead of a text lookup.
            return "no skill";
        }
        
        M_skill_level skill_level = GetSkillLevel(skill.id, level);
        string text = StringTable.Instance.GetText( skill.detail_text_id );
  
        // 引数2つ
        if( skill_level != null && text.IndexOf("{0}") != -1 )
        {
            // Placeholder {0} takes value1 and {1} takes value2. With no level row the text keeps
            // its placeholders. For example, "Attack +{0}%" with value1 "20" becomes "Attack
            // +20%".
            text = text.Replace("{0}", skill_level.value1);
        }
        // 引数2つ
        if( skill_level != null && text.IndexOf("{1}") != -1 )
        {
            text = text.Replace("{1}", skill_level.value2);
        }

        return text;
    }


    // 名前取得
    public static string GetSkillName(int skill_id, int level )
    {
        M_skill skill_data = TrailSkillTable.Get(skill_id.ToString());
        return GetSkillName( skill_data, level );
    }

    public static string GetSkillName(M_skill skill, int level )
    {
        if( skill == null )
        {
            return "no skill";
        }
        
        M_skill_level skill_level = GetSkillLevel(skill.id, level.ToString());
        string text = StringTable.Instance.GetText( skill.name_text_id );
        // A level of 1 or more appends it, for example "Guard Lv.3". A level of 0 or less returns
        // the bare name.
        if( level >= 1 )
        {
            text = string.Format("{0} Lv.{1}",text, level);
        }
        return text;
    }

    // 発動アニメーションに依存するタイマー名称取得
    public static M_skill_timer GetSkillTimer(int skill_id, int level)
    {
        return GetSkillTimer(skill_id.ToString(), level.ToString());
    }
    
    public static M_skill_timer GetSkillTimer(string skill_id, string level)
    {
        // The lookup goes through the level row, whose skill_timer_id names the timer. Returns
        // null when the level row is missing.
        M_skill_level skill = GetSkillLevel(skill_id, level);

        if( skill != null )
        {
            return GetSkillTimer( skill.skill_timer_id );
        }
        return null;
    }

    public static M_skill_timer GetSkillTimer(int timer_id)
    {
        return GetSkillTimer(timer_id.ToString());
    }
    
    public static M_skill_timer GetSkillTimer(string timer_id)
    {
        M_skill_timer[] array = ParameterM_skill_timer.Get();
        var len = array.Length;
        for( int i = 0; i < len; i++ )
        {
            if( array[i].id == timer_id )
            {
                return array[i];
            }
        }
        return null;
    }

    public static string GetSkillTimerName(string skill_id, string level )
    {
        M_skill_timer skillTimer = GetSkillTimer(skill_id, level );
        if( skillTimer != null )
        {
            return GetSkillTimerName(skillTimer.id);
        }
        // Falls back to timer id "1" when no timer resolves.
        return GetSkillTimerName("1");
    }

    public static string GetSkillTimerName(string timer_id)
    {
        M_skill_timer skillTimer = GetSkillTimer(timer_id);
        if( skillTimer != null )
        {
            return StringTable.Instance.GetText( skillTimer.name_text_id );
        }
        // Empty string when the timer id has no row.
        return string.Empty;
    }
}
