/// <summary>
/// T_user_has_pilot: server row, user pilot. Values are kept as the server's strings.
/// </summary>
public class T_user_has_pilot
{
	public string pilot_id;
	public string rarity;
	public string level;
	public string total_exp;
	public string create_at;
	public bool is_new;

	public T_user_has_pilot()
	{
		// an empty record owns no pilot: its id parses as -1 (the party screen blanks a slot set to it,
		// the promotion lists look the id up)
		this.pilot_id = "-1";
		this.rarity = "0";
		this.level = "0";
		this.total_exp = "0";
		this.create_at = "0";
	}

	public T_user_has_pilot(
		string pilot_id,
		string rarity,
		string level,
		string total_exp,
		string create_at,
		bool is_new)
	{
		this.pilot_id = pilot_id;
		this.rarity = rarity;
		this.level = level;
		this.total_exp = total_exp;
		this.create_at = create_at;
		this.is_new = is_new;
	}

	/// <summary>
	/// Copy that shares nothing with obj.
	/// </summary>
	public T_user_has_pilot(T_user_has_pilot obj)
	{
		this.pilot_id = obj.pilot_id;
		this.rarity = obj.rarity;
		this.level = obj.level;
		this.total_exp = obj.total_exp;
		this.create_at = obj.create_at;
		this.is_new = obj.is_new;
	}
}
