/// <summary>
/// T_user_has_custom_tip: server row, user custom chip. Values are kept as the server's strings.
/// </summary>
public class T_user_has_custom_tip
{
	public string user_has_custom_tip_id;
	public string custom_tip_id;
	public string create_at;
	public string is_protected;
	public bool is_new;

	public T_user_has_custom_tip()
	{
	}

	public T_user_has_custom_tip(
		string user_has_custom_tip_id,
		string custom_tip_id,
		string create_at,
		string is_protected,
		bool is_new)
	{
		this.user_has_custom_tip_id = user_has_custom_tip_id;
		this.custom_tip_id = custom_tip_id;
		this.create_at = create_at;
		this.is_protected = is_protected;
		this.is_new = is_new;
	}

	/// <summary>
	/// Copy that shares nothing with obj.
	/// </summary>
	public T_user_has_custom_tip(T_user_has_custom_tip obj)
	{
		this.user_has_custom_tip_id = obj.user_has_custom_tip_id;
		this.custom_tip_id = obj.custom_tip_id;
		this.create_at = obj.create_at;
		this.is_protected = obj.is_protected;
		this.is_new = obj.is_new;
	}
}
