/// <summary>
/// T_raid_killer: server row, raid boss killer robot (bonus against a boss category). Values are kept as the server's strings.
/// </summary>
public class T_raid_killer
{
	public string boss_category_id;
	public string raid_killer_type;
	public string damage_ratio;
	public string stun_ratio;
	public string robot_id;

	public T_raid_killer()
	{
	}

	public T_raid_killer(
		string boss_category_id,
		string raid_killer_type,
		string damage_ratio,
		string stun_ratio,
		string robot_id)
	{
		this.boss_category_id = boss_category_id;
		this.raid_killer_type = raid_killer_type;
		this.damage_ratio = damage_ratio;
		this.stun_ratio = stun_ratio;
		this.robot_id = robot_id;
	}
}
