/// <summary>
/// T_user_has_robot_plan: server row, user robot plan (blueprint). Values are kept as the server's strings.
/// </summary>
public class T_user_has_robot_plan
{
	public string robot_id;
	public string create_at;
	public bool is_new;

	public T_user_has_robot_plan()
	{
		// an empty record holds no plan: its id parses as -1 (the develop list looks the id up)
		this.robot_id = "-1";
	}

	public T_user_has_robot_plan(
		string robot_id,
		string create_at,
		bool is_new)
	{
		this.robot_id = robot_id;
		this.create_at = create_at;
		this.is_new = is_new;
	}

	/// <summary>
	/// Copy that shares nothing with obj.
	/// </summary>
	public T_user_has_robot_plan(T_user_has_robot_plan obj)
	{
		this.robot_id = obj.robot_id;
		this.create_at = obj.create_at;
		this.is_new = obj.is_new;
	}
}
