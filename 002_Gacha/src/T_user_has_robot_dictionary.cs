/// <summary>
/// T_user_has_robot_dictionary: server row, robot picture-book entry. Values are kept as the server's strings.
/// </summary>
public class T_user_has_robot_dictionary
{
	public string robot_id;
	public string status;

	public T_user_has_robot_dictionary()
	{
	}

	public T_user_has_robot_dictionary(
		string robot_id,
		string status)
	{
		this.robot_id = robot_id;
		this.status = status;
	}
}
