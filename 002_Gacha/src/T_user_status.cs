/// <summary>
/// T_user_status: the player's own status row (UserStatusData). Values are kept as the server's
/// strings; energy_reflesh_at keeps its original spelling (the server key is energy_refresh_at).
/// The constructor takes the columns in the order of the server's status data as far as the code
/// shows it (disp_user_id .. is_invited as UserStatusManager.StringifyJson writes them); the
/// columns no code reads are kept under the names below without further evidence.
/// </summary>
public class T_user_status
{
	public string user_id;
	public string session_password;
	public string last_login_at;
	public string disp_user_id;
	public string name;
	public string level;
	public string energy_reflesh_at;
	public string max_energy;
	public string robot_storage_count;
	public string custom_tip_storage_count;
	public string total_exp;
	public string money;
	public string jewel;
	public string free_jewel;
	public string invite_count;
	public string is_invited;
	public string create_at;
	public string update_at;
	public string is_register_birth_date;
	public string reserved_20;
	public string reserved_21;
	public string tutorial_progress;
	public string reserved_23;
	public string default_attr_id;

	// Kept on the client only: set from the common part of each response (ConnectBase).
	public bool present_new = false;
	public bool notice_new = false;
	public int present_num = 0;

	public T_user_status()
	{
	}

	public T_user_status(
		string user_id,
		string session_password,
		string last_login_at,
		string disp_user_id,
		string name,
		string level,
		string energy_reflesh_at,
		string max_energy,
		string robot_storage_count,
		string custom_tip_storage_count,
		string total_exp,
		string money,
		string jewel,
		string free_jewel,
		string invite_count,
		string is_invited,
		string create_at,
		string update_at,
		string is_register_birth_date,
		string reserved_20,
		string reserved_21,
		string tutorial_progress,
		string reserved_23,
		string default_attr_id)
	{
		this.user_id = user_id;
		this.session_password = session_password;
		this.last_login_at = last_login_at;
		this.disp_user_id = disp_user_id;
		this.name = name;
		this.level = level;
		this.energy_reflesh_at = energy_reflesh_at;
		this.max_energy = max_energy;
		this.robot_storage_count = robot_storage_count;
		this.custom_tip_storage_count = custom_tip_storage_count;
		this.total_exp = total_exp;
		this.money = money;
		this.jewel = jewel;
		this.free_jewel = free_jewel;
		this.invite_count = invite_count;
		this.is_invited = is_invited;
		this.create_at = create_at;
		this.update_at = update_at;
		this.is_register_birth_date = is_register_birth_date;
		this.reserved_20 = reserved_20;
		this.reserved_21 = reserved_21;
		this.tutorial_progress = tutorial_progress;
		this.reserved_23 = reserved_23;
		this.default_attr_id = default_attr_id;
	}
}
