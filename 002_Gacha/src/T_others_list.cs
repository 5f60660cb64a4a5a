/// <summary>
/// T_others_list: server row for another user found by search or listed as a friend candidate.
/// Values are kept as the server's strings; is_friend is "True" or "False".
/// </summary>
public class T_others_list
{
	public string disp_user_id;
	public string user_name;
	public string user_level;
	public string friend_count;
	public string language_id;
	public string leader_monster_id;
	public string leader_monster_level;
	public string last_login_datetime;
	public string is_friend;

	public T_others_list()
	{
	}
}
