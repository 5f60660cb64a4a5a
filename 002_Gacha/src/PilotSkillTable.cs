/// <summary>
/// Resolves leader skill master rows and their per-level rows into display text. Skill rows are
/// found by id with a linear scan that yields null on no match, and level rows are matched on both
/// skill id and level string. Detail text comes from StringTable only when a level row exists for
/// the given skill id and level, otherwise empty text is returned. Names get " Lv." plus the level
/// appended, so level "3" gives "name Lv.3". The id-only name overload returns empty text for an
/// unknown skill.
/// </summary>
public class PilotSkillTable : ParameterBaseInterface
{
	public static M_leader_skill[] Get()
	{
		return ParameterM_leader_skill.Get();
	}

	public static M_leader_skill Get( string skill_id )
	{
		M_leader_skill[] skillTable = Get();
		for( int i = 0, num = skillTable.Length; i < num; ++i ) {
			if( skill_id == skillTable[i].id ) {
				return skillTable[i];
			}
		}

		return null;
	}

	public static string GetSkillText( string skill_id, string level )
	{
		M_leader_skill skill = Get( skill_id );
		return GetSkillText(skill, skill_id, level);
	}
	public static string GetSkillText(M_leader_skill skill, string skill_id, string level)
	{
		M_leader_skill_level[] skillTable = ParameterM_leader_skill_level.Get();
	
		for( int i = 0, num = skillTable.Length; i < num; ++i ) {
			if( skill_id == skillTable[i].leader_skill_id && skillTable[i].level == level ) {
				string text = StringTable.Instance.GetText(skill.detail_text_id);
				return text;
			}
		}
		
		return string.Empty;
	}
	
	
	public static string GetSkillName(  string skill_id, string level )
	{
		M_leader_skill skill = Get( skill_id );
		if( skill == null ) {
			return string.Empty;
		}
		return GetSkillName( skill, skill_id, level );
	}
	public static string GetSkillName( M_leader_skill skill, string skill_id, string level )
	{
		string text = string.Empty;
	
		text = StringTable.Instance.GetText(skill.name_text_id);
		text = text + " Lv."+level;
		
		return text;
	}

	public static M_leader_skill_level GetSkillLevel(M_leader_skill skill, string level)
	{
		M_leader_skill_level[] skillTable = ParameterM_leader_skill_level.Get();
		
		for( int i = 0, num = skillTable.Length; i < num; ++i ) {
			if( skillTable[i].leader_skill_id == skill.id && skillTable[i].level == level ) {
				return( skillTable[i] );
			}
		}
		
		return null;
	}

	public static int GetSkillLife( M_leader_skill skill, string level )
	{
		M_leader_skill_level[] skillTable = ParameterM_leader_skill_level.Get();
		
		for( int i = 0, num = skillTable.Length; i < num; ++i ) {
			if( skillTable[i].leader_skill_id == skill.id && skillTable[i].level == level ) {
				int life = 0;
				return( life );
			}
		}
		
		return 1;
	}
}
