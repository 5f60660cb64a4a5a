/// <summary>
/// T_user_has_robot_parts: server row, user robot parts. Values are kept as the server's strings.
/// </summary>
public class T_user_has_robot_parts
{
	public string user_has_robot_parts_id;
	public string robot_parts_id;
	public string create_at;
	public bool is_new;

	public T_user_has_robot_parts()
	{
	}

	public T_user_has_robot_parts(
		string user_has_robot_parts_id,
		string robot_parts_id,
		string create_at,
		bool is_new)
	{
		this.user_has_robot_parts_id = user_has_robot_parts_id;
		this.robot_parts_id = robot_parts_id;
		this.create_at = create_at;
		this.is_new = is_new;
	}

	/// <summary>
	/// Copy that shares nothing with obj.
	/// </summary>
	public T_user_has_robot_parts(T_user_has_robot_parts obj)
	{
		this.user_has_robot_parts_id = obj.user_has_robot_parts_id;
		this.robot_parts_id = obj.robot_parts_id;
		this.create_at = obj.create_at;
		this.is_new = obj.is_new;
	}
}
