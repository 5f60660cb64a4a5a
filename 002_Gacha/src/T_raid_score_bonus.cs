/// <summary>
/// T_raid_score_bonus: server row, raid score bonus reward; rows with the same raid_score form one step, ordered by index. Values are kept as the server's strings.
/// </summary>
public class T_raid_score_bonus
{
	/// <summary>
	/// raid_score and index are text, so compare them only after parsing: as strings, "10" orders
	/// before "2" and puts the tenth step ahead of the second.
	/// </summary>
	public string raid_score;
	public string index;
	/// <summary>
	/// The money to item_quantity block has the same columns in the same order as T_present and
	/// T_pvp_score_bonus, and reward_rank_id follows it as in the PvP row.
	/// </summary>
	public string money;
	public string jewel;
	public string pilot_id;
	public string pilot_rarity;
	public string pilot_level;
	public string robot_id;
	public string robot_level;
	public string robot_custom_tip_slot;
	public string robot_quantity;
	public string design_robot_id;
	public string robot_parts_id;
	public string robot_parts_quantity;
	public string custom_tip_id;
	public string custom_tip_quantity;
	public string dog_tag_id;
	public string dog_tag_quantity;
	public string item_id;
	public string item_quantity;
	public string reward_rank_id;

	/// <summary>
	/// Every field stays null, so a hand-made row reads as empty rather than showing the "-1" the
	/// server sends for an unused reward.
	/// </summary>
	public T_raid_score_bonus()
	{
	}

	/// <summary>
	/// Arguments are taken by position in field order, so a column added out of step across the
	/// fields, parameters and assignments shifts every later value.
	/// </summary>
	public T_raid_score_bonus(
		string raid_score,
		string index,
		string money,
		string jewel,
		string pilot_id,
		string pilot_rarity,
		string pilot_level,
		string robot_id,
		string robot_level,
		string robot_custom_tip_slot,
		string robot_quantity,
		string design_robot_id,
		string robot_parts_id,
		string robot_parts_quantity,
		string custom_tip_id,
		string custom_tip_quantity,
		string dog_tag_id,
		string dog_tag_quantity,
		string item_id,
		string item_quantity,
		string reward_rank_id)
	{
		// These are plain copies with null kept, and nothing is converted until a reader parses
		// the text.
		this.raid_score = raid_score;
		this.index = index;
		this.money = money;
		this.jewel = jewel;
		this.pilot_id = pilot_id;
		this.pilot_rarity = pilot_rarity;
		this.pilot_level = pilot_level;
		this.robot_id = robot_id;
		this.robot_level = robot_level;
		this.robot_custom_tip_slot = robot_custom_tip_slot;
		this.robot_quantity = robot_quantity;
		this.design_robot_id = design_robot_id;
		this.robot_parts_id = robot_parts_id;
		this.robot_parts_quantity = robot_parts_quantity;
		this.custom_tip_id = custom_tip_id;
		this.custom_tip_quantity = custom_tip_quantity;
		this.dog_tag_id = dog_tag_id;
		this.dog_tag_quantity = dog_tag_quantity;
		this.item_id = item_id;
		this.item_quantity = item_quantity;
		this.reward_rank_id = reward_rank_id;
	}
}
