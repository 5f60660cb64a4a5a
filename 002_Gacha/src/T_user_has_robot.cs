using System.Collections.Generic;
/// <summary>
/// T_user_has_robot: server row, user robot (trail krieger). Values are kept as the server's strings.
/// </summary>
public class T_user_has_robot
{
	public string user_trail_id;
	public string trail_id;
	public string trail_level;
	public string total_exp;
	public string skill_level;
	public string custom_tip_slot;
	public List<string> custom_tip_id;
	public string is_protected;
	public string create_at;
	public bool is_new;

	/// <summary>
	/// A record built by hand (a robot not owned yet, a gacha prize) sets only custom_tip_slot, and
	/// the chip sums read custom_tip_id up to that slot count: every slot starts empty ("-1").
	/// </summary>
	public T_user_has_robot()
	{
		// an empty record owns no robot: its ids parse as -1 (the combine list looks the id up, the party
		// screen blanks a slot set to it)
		this.user_trail_id = "-1";
		this.trail_id = "-1";
		this.custom_tip_id = new List<string>();
		for (int i = 0; i < GameDefine.CUSTOM_CHIP_SLOT_MAX; i++)
		{
			this.custom_tip_id.Add("-1");
		}
	}

	public T_user_has_robot(
		string user_trail_id,
		string trail_id,
		string trail_level,
		string total_exp,
		string skill_level,
		string custom_tip_slot,
		List<string> custom_tip_id,
		string is_protected,
		string create_at,
		bool is_new)
	{
		this.user_trail_id = user_trail_id;
		this.trail_id = trail_id;
		this.trail_level = trail_level;
		this.total_exp = total_exp;
		this.skill_level = skill_level;
		this.custom_tip_slot = custom_tip_slot;
		this.custom_tip_id = custom_tip_id;
		this.is_protected = is_protected;
		this.create_at = create_at;
		this.is_new = is_new;
	}

	/// <summary>
	/// Copy that shares nothing with obj.
	/// </summary>
	public T_user_has_robot(T_user_has_robot obj)
	{
		this.user_trail_id = obj.user_trail_id;
		this.trail_id = obj.trail_id;
		this.trail_level = obj.trail_level;
		this.total_exp = obj.total_exp;
		this.skill_level = obj.skill_level;
		this.custom_tip_slot = obj.custom_tip_slot;
		this.custom_tip_id = (obj.custom_tip_id == null) ? new List<string>() : new List<string>(obj.custom_tip_id);
		this.is_protected = obj.is_protected;
		this.create_at = obj.create_at;
		this.is_new = obj.is_new;
	}
}
