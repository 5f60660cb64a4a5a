/// <summary>
/// T_user_has_pilot_dictionary: server row, pilot picture-book entry. Values are kept as the server's strings.
/// </summary>
public class T_user_has_pilot_dictionary
{
	public string pilot_id;
	public string rarity;
	public string status;

	public T_user_has_pilot_dictionary()
	{
	}

	public T_user_has_pilot_dictionary(
		string pilot_id,
		string rarity,
		string status)
	{
		this.pilot_id = pilot_id;
		this.rarity = rarity;
		this.status = status;
	}
}
