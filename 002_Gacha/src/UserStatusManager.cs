/*
 * Holds the player's status as one static record of string fields and offers typed reads and
 * writes over it. These cover level and experience through the level table, stamina derived from a
 * stored full-recovery time, money, jewels and storage limits. ParseJson merges server fields into
 * the record, saves the request id in PlayerPrefs and reschedules the local energy-recovery
 * notification. StringifyJson writes a subset of the fields back out. Numbers are parsed from
 * strings on every read, so a non-numeric field makes its getter throw.
 */
using System;
using LitJson;

public class UserStatusManager {

	public static readonly int NAME_LENGTH = 10;

	/// <summary>
	/// Starts with fixed values until Set or ParseJson replaces them.
	/// </summary>
	private static T_user_status user_status = new T_user_status ("user_id", "session_password", "1234567890", "disp_user_id", string.Empty, "26", "1234567890", "2", "280", "50", "5000", "123456", "987654", "10", "0", "false", "1234567890", "1234567890", "false", "3000", "2000", "0", "false", "0");

	//ステータスデータ取得
	public static T_user_status Get () {
		//EXPから現在表示すべきMAX値を計算する
		M_user_level nowLevelData = UserLevelTable.Get(UserStatusManager.user_status.total_exp );
		// Every call overwrites max_energy with the level row for the current total_exp, so the
		// table value wins over any max_energy the server sent.
		user_status.max_energy = nowLevelData.energy_max;
		return user_status;
	}

	//ステータスデータをセットする
	public static void Set(T_user_status status) {
		user_status = status;
	}

	//ステータスをjson文字列化
	public static string StringifyJson() {
		// Builds a key-value fragment rather than a whole object, so callers must place it inside
		// an enclosing object. Every value is quoted as a string, and it covers fewer keys than
		// ParseJson reads.
		string json = string.Empty;
		json += "\"UserStatusData\":{";
		json += "\"disp_user_id\":\"" + UserStatusManager.user_status.disp_user_id + "\",";
		json += "\"name\":\"" + UserStatusManager.user_status.name + "\",";
		json += "\"level\":\"" + UserStatusManager.user_status.level + "\",";
		json += "\"energy_refresh_at\":\"" + UserStatusManager.user_status.energy_reflesh_at + "\",";
		json += "\"max_energy\":\"" + UserStatusManager.user_status.max_energy + "\",";
		json += "\"robot_storage_count\":\"" + UserStatusManager.user_status.robot_storage_count + "\",";
		json += "\"custom_tip_storage_count\":\"" + UserStatusManager.user_status.custom_tip_storage_count + "\",";
		json += "\"total_exp\":\"" + UserStatusManager.user_status.total_exp + "\",";
		json += "\"money\":\"" + UserStatusManager.user_status.money + "\",";
		json += "\"jewel\":\"" + UserStatusManager.user_status.jewel + "\",";
		json += "\"free_jewel\":\"" + UserStatusManager.user_status.free_jewel + "\",";
		json += "\"invite_count\":\"" + UserStatusManager.user_status.invite_count + "\",";
		json += "\"is_invited\":\"" + UserStatusManager.user_status.is_invited + "\",";
		json += "\"default_attr_id\":\"" + UserStatusManager.user_status.default_attr_id + "\"" ;
		json += "}";
		return json;
	}

	//ステータスをjson文字列でセットする
	public static void ParseJson(JsonData json, bool updateStatusMenu = true) {
		JsonData red;
		red = json.GetField("disp_user_id");
		// Only keys present in the JSON overwrite a field; absent keys keep their old values.
		if (red != null) { UserStatusManager.user_status.disp_user_id = red.ToString(); }
		red = json.GetField("name");
		if (red != null) { UserStatusManager.user_status.name = ConnectBase.ReplaceUTF16(red.ToString()); }
		red = json.GetField("level");
		if (red != null) { UserStatusManager.user_status.level = red.ToString(); }
		red = json.GetField("energy_refresh_at");
		if (red != null) { UserStatusManager.user_status.energy_reflesh_at = red.ToString(); }
		red = json.GetField("max_energy");
		if (red != null) { UserStatusManager.user_status.max_energy = red.ToString(); }
		red = json.GetField("robot_storage_count");
		if (red != null) { UserStatusManager.user_status.robot_storage_count = red.ToString(); }
		red = json.GetField("custom_tip_storage_count");
		if (red != null) { UserStatusManager.user_status.custom_tip_storage_count = red.ToString(); }
		red = json.GetField("total_exp");
		if (red != null) { UserStatusManager.user_status.total_exp = red.ToString(); }
		red = json.GetField("money");
		if (red != null) { UserStatusManager.user_status.money = red.ToString(); }
		red = json.GetField("jewel");
		if (red != null) { UserStatusManager.user_status.jewel = red.ToString(); }
		red = json.GetField("free_jewel");
		if (red != null) { UserStatusManager.user_status.free_jewel = red.ToString(); }
		red = json.GetField("invite_count");
		if (red != null) { UserStatusManager.user_status.invite_count = red.ToString(); }
		red = json.GetField("is_invited");
		if (red != null) { UserStatusManager.user_status.is_invited = red.ToString(); }
		red = json.GetField("default_attr_id");
		if (red != null) { UserStatusManager.user_status.default_attr_id = red.ToString(); }
		red = json.GetField("is_register_birth_date");
		if (red != null) { UserStatusManager.user_status.is_register_birth_date = red.ToString(); }
		red = json.GetField("tutorial_progress");
		if (red != null) { UserStatusManager.user_status.tutorial_progress = red.ToString(); }

		red = json.GetField("request_id");
		// Saving through PlayerPrefs keeps the request id across restarts. GetConnectRequestID
		// returns "-1" when none has been saved.
		if (red != null) { SetConnectRequestID (red.ToString()); }

		if (updateStatusMenu == true) {
			StatusMenu menu = SingletonMonoBehaviour<StatusMenu>.Instance;
			menu.SetUpdateVisible ();
		}

		//プッシュのセット
		SetupEnergyRecoveryNotification ();
	}

	//ユーザレベル
	public static int GetUserLevel() {
		return int.Parse(UserStatusManager.user_status.level);
	}

	//ユーザ名
	public static string GetUserName() {
		return UserStatusManager.user_status.name;
	}

	//ユーザ属性
	public static string GetAttrName()
	{
		// The attribute id is appended after "attr_name_0", so id 3 reads "attr_name_03".
		return StringTable.Instance.GetText("attr_name_0" + UserStatusManager.user_status.default_attr_id);
	}
	//ユーザ名
	public static void SetName(string name) {
		UserStatusManager.user_status.name = name;
	}

	//時刻取得
	//デフォルトフォーマット1970/1/1 1:22:22
	public static string GetNowTime(string format = "yyyy/MM/dd HH:mm:ss") {
		string timeString =	GameTimer.GetNowTimeString(format);
		return timeString;
	}
	//時刻取得
	public static long GetNowTimeUnix() {
		DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// The formatted time is parsed back without zone conversion and measured from the UTC
		// epoch.
		DateTime now = DateTime.Parse(GetNowTime());
		
		return (long)(now - epochStart).TotalSeconds;
	}
	//スタミナ取得
	public static int GetUserStamina()
	{
		int maxStamina = GetUserStaminaMax();
		long time = GetUserStaminaRemainTime();
		// Each point takes 480 seconds, and partial intervals round up as missing points. With a
		// max of 50 and 1000 seconds remaining, ceil(1000/480) = 3, so stamina is 47.
		return (int)(maxStamina - ((time+60*8-1)/(60*8)));
	}

	public static int GetUserStaminaMax()
	{
		return int.Parse(UserStatusManager.user_status.max_energy);
	}

	public static void AddUserStamina(int add)
	{
		long now = GameTimer.GetNowTime ();

		int max_stamina = GetUserStaminaMax ();
		// A past recovery time counts as now, so adding to full stamina starts from zero debt.
		// Each point moves the time by 480 seconds, clipped to between 0 and the full-recovery
		// span. For example, adding 1 with 1000 seconds left leaves 520.
		long remaintime = System.Math.Max (GetUserStaminaMaxTime (), now);
		
		long new_remain_time = UtilityMath.ClipValue<long>(remaintime - now - add*480, 0, max_stamina*480);
		
		SetStaminaRefleshDateTime(now + new_remain_time);
	}
	
	public static bool UseUserStamina(int use = 1)
	{
		// The check looks only for a positive count. The cost is then added as use × 480 seconds
		// and clipped to the full span.
		if(GetUserStamina() > 0)
		{
			AddUserStamina(-use);
			return true;
		}
		return false;
	}

	public static long GetUserStaminaRemainTime()
	{
		int maxEnergy = GetUserStaminaMax();
		long datetime = GetUserStaminaMaxTime();
		long now = GameTimer.GetNowTime ();
		// The remaining time is clamped to between 0 and max × 480, so stamina never goes below
		// zero or above max.
		long result = datetime - now;
		if(result < 0)
		{
			result = 0;
		}
		if(result > (60*8)*maxEnergy )
		{
			result = (60*8)*maxEnergy;
		}
		
		return result;
	}

	public static long GetUserStaminaNextTime()
	{
		long remain = GetUserStaminaRemainTime();
		// Gives the seconds until the next point. With 1000 remaining, 999 % 480 + 1 = 40; with
		// exactly 960, the result is a full 480.
		return remain > 0 ? (remain-1)%(60*8)+1 : 0;

	}

	public static long GetUserStaminaMaxTime()
	{
		// Stored as seconds on the same clock as GameTimer.GetNowTime, and all stamina math
		// compares against that clock.
		return long.Parse(UserStatusManager.user_status.energy_reflesh_at);
	}

	public static void SetStaminaRefleshDateTime(long datetime)
	{
		UserStatusManager.user_status.energy_reflesh_at = datetime.ToString();
	}

	public static void MaxRecoveryStaminaUseJewal(int use = 100)
	{
		//現在のDateTimeをセットすると回復したという判定→回復する
		//さらに時刻判定を行い必要な相対時刻を追加しなければならない

		UserStatusManager.user_status.energy_reflesh_at = GameTimer.GetNowTime().ToString();

		DecJewal(use);
	}

	public static void MaxRecoveryStamina()
	{
		//現在のDateTimeをセットすると回復したという判定→回復する
		//さらに時刻判定を行い必要な相対時刻を追加しなければならない
		UserStatusManager.user_status.energy_reflesh_at = GameTimer.GetNowTime().ToString();
	}

	//お金取得
	public static int GetUserMoney()
	{
		return int.Parse(UserStatusManager.user_status.money);
	}

	//お金セット
	public static void SetUserMoney(int money)
	{
		UserStatusManager.user_status.money = money.ToString();
	}

	//お金加算
	public static void AddMoney(int addMoney)
	{
		// Negative amounts subtract, which DecMoney relies on.
		int currentMoney = int.Parse(UserStatusManager.user_status.money);
		currentMoney += addMoney;
		UserStatusManager.user_status.money = currentMoney.ToString();
	}
	
	//お金減算
	public static void DecMoney(int decMoney)
	{
		AddMoney(-decMoney);
	}


	//経験値取得
	public static int GetExp()
	{
		return int.Parse(UserStatusManager.user_status.total_exp);
	}

	//経験値セット
	public static void SetExp(int exp)
	{
		UserStatusManager.user_status.total_exp = exp.ToString();
	}
	
	//経験値加算
	public static bool AddExp(int addExp)
	{
		bool isLevelUp = false;
		
		//最高レベルの場合は加算しない
		M_user_level maxLevel = UserLevelTable.GetParamMaxLevel();
		// At max level, experience is left unchanged and false is returned.
		if (int.Parse(UserStatusManager.user_status.level) < int.Parse(maxLevel.level)) {
			//増加前
			int old_total_exp = int.Parse(UserStatusManager.user_status.total_exp);
			
			//レベル増減後の経験値
			int total_exp = int.Parse(UserStatusManager.user_status.total_exp) + addExp;
			UserStatusManager.user_status.total_exp = total_exp.ToString();
			
			//レベルが変わった時
			M_user_level oldLevelData = UserLevelTable.Get(old_total_exp.ToString());
			M_user_level curLevelData = UserLevelTable.Get(total_exp.ToString());
			
			// When the level row rises, max_energy follows the new row. The stored level is then
			// always refreshed from the table, and true is returned only on a rise.
			if (int.Parse(curLevelData.level) > int.Parse(oldLevelData.level)) {
				
				//EXPから現在表示すべきMAX値を計算する
				M_user_level trueLevelData = UserLevelTable.Get(UserStatusManager.user_status.total_exp );
				user_status.max_energy = trueLevelData.energy_max;

				isLevelUp = true;
			}
			
			UserStatusManager.user_status.level = UserLevelTable.Get(UserStatusManager.user_status.total_exp).level;
		}
		
		return isLevelUp;
	}

	//ジュエル取得
	public static int GetJewal()
	{
		return int.Parse(UserStatusManager.user_status.jewel);
	}

	//ジュエル加算
	public static void AddJewal(int addJewal)
	{
		int currentJewal = int.Parse(UserStatusManager.user_status.jewel);
		currentJewal += addJewal;
		UserStatusManager.user_status.jewel = currentJewal.ToString();
	}

	//ジュエル減算
	public static void DecJewal(int decJewal)
	{
		AddJewal(-decJewal);
	}

	//ロボット所持数Max_判定
	public static bool IsTrailHaveMax(int get_num)
	{
		int totals = UserHasTrailKriegerManager.Length();
		totals += get_num;
		// Only exceeding the cap counts as full. For example, 48 held plus 2 against a cap of 50
		// returns false.
		if(totals > UserStatusManager.GetTrailStorageMax())
		{
			return true;
		}
		return false;
	}

	public static int GetTrailStorageMax()
	{
		return int.Parse(UserStatusManager.user_status.robot_storage_count);
	}

	//パーツ所持数Max
	public static bool IsPartsHaveMax(int get_num)
	{
		int totals = UserHasPartsManager.Length();
		totals += get_num;
		if(totals > UserStatusManager.GetPartsStorageMax())
		{
			return true;
		}
		return false;
	}

	public static int GetPartsStorageMax()
	{
		// A fixed cap that does not depend on the status record.
		return 999;
	}

	//チップ所持数Max
	public static bool IsChipHaveMax(int get_num)
	{
		int totals = UserHasChipManager.Length();
		totals += get_num;
		if(totals > UserStatusManager.GetChipStorageMax())
		{
			return true;
		}
		return false;
	}

	public static int GetChipStorageMax()
	{
		return int.Parse(UserStatusManager.user_status.custom_tip_storage_count);
	}

	//拠点のHP
	public static int GetCampHp()
	{
		// Both camp values come from the level row for the current total_exp, not from the stored
		// level.
		return int.Parse(UserLevelTable.Get(UserStatusManager.user_status.total_exp ).camp_vitality);
	}
	//拠点自動回復のHP
	public static int GetCampHeal()
	{
		return int.Parse(UserLevelTable.Get(UserStatusManager.user_status.total_exp ).camp_recovery);
	}
	// 購入ジュエル
	public static int GetBuyCube()
	{
		int jewel = int.Parse(UserStatusManager.user_status.jewel);
		int freejewel = int.Parse(UserStatusManager.user_status.free_jewel);
		// jewel is the total including free jewels, so 120 total with 20 free gives 100 purchased.
		return jewel - freejewel;
	}
	// 無償ジュエル
	public static int GetFreeCube()
	{
		int freejewel = int.Parse(UserStatusManager.user_status.free_jewel);
		return freejewel;
	}
	public static void SetDefaultAttrId(string attr_id)
	{
		user_status.default_attr_id = attr_id;
	}
	public static int GetDefaultAttrId()
	{
		return int.Parse(user_status.default_attr_id);
	}

	public static void SetConnectRequestID(string str)
	{
		// A null id leaves the saved value as it is.
		if(str != null)
			UnityEngine.PlayerPrefs.SetString ("request_id", str);
	}

	public static string GetConnectRequestID()
	{
		return UnityEngine.PlayerPrefs.GetString ("request_id", "-1");
	}

	// エネルギー回復通知をセットする
	public static void SetupEnergyRecoveryNotification()
	{
		// オプションで通知が無効化されている場合は復旧通知設定をしない
		if( LogManager.GetOptionData().EnergyPush == false ){
			ClearEnergyRecoveryNotification();
			return;
		}

		// 回復時間の計算
		long remainTimeSec = long.Parse(user_status.energy_reflesh_at) - GameTimer.GetNowTime();
		if( remainTimeSec <= 0 ){
			ClearEnergyRecoveryNotification();
			return;
		}

		// 予約日時の計算
		System.DateTime nextNotifyTime = DateTime.UtcNow;
		nextNotifyTime = nextNotifyTime.AddSeconds( remainTimeSec );
		// The delay measured on GameTimer is added to the real UTC clock. Scheduling under the
		// shared tag lets ClearEnergyRecoveryNotification cancel it.
		Debug.Log("Setup PUSH! time="+ nextNotifyTime.ToString() );

		// エネルギー回復時に予約
		FelloPush.Instance.ScheduleLocalNotification( StringTable.Instance.GetText("push_energy_recover_complete"), nextNotifyTime, ENERGY_RECOVER_PUSH_TAG );
	}

	// エネルギー回復通知をクリアする
	public static void ClearEnergyRecoveryNotification()
	{
		FelloPush.Instance.CancelLocalNotification( ENERGY_RECOVER_PUSH_TAG );
	}

	private const string ENERGY_RECOVER_PUSH_TAG = "push_energy_refresh";
}
