/*
 * Holds the player's owned robots in one static list and derives game values from them: stats from
 * level and equipped chips, level and skill caps, fusion experience and sale price. Init seeds
 * forty sample robots, ParseJson replaces the list from a server JSON array, and the Get overloads
 * return rebuilt records, while ChangeProtect, SetNewFlag, Remove and the counting methods work on
 * the stored ones. Fusion rates live in static fields that UpdateConstData may overwrite from
 * server constants before GetConbineParam reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using static ParamCalc;

class UserHasTrailKriegerManager
{
	// 保持データ ローカルには保持しないで、manager経由でアクセスする
	private static List<T_user_has_robot> data = null;
	static private Dictionary<string,int> update_notify;

	/// <summary>
	/// 各種インスタンス生成用関数
	/// </summary>
	public static void Init() {

		// Seeds only once, while no list is set yet.
		if( data == null) {

			int trail_num = 40; // 所持トレンチコートの個数
			data = new List<T_user_has_robot>(trail_num);

			for(int i = 1; i < trail_num+1; ++i) {

				// The rarity used for the exp range comes from the master robot with id i, while
				// the record's trail_id is taken from the i%5 switch below.
				M_robot robot = RobotTable.Get(i.ToString());

				// 適当なlevel
				string _level = "1";
				if(i == 195) _level = "40";
				M_robot_level robot_level = RobotLevelTable.Get(robot.rarity, _level);

                float start = float.Parse(robot_level.total_exp_start);
                float end = float.Parse(robot_level.total_exp_end);

                // exp picks a point in the level's total exp range by i%3: 1 gives the start, 2
                // gives end-1, 0 gives start plus half the range. With a start of 0 and an end of
                // 100, robots 1, 2 and 3 get 0, 99 and 50.
                int exp = (int)start;
                if ( i%3 == 2) { // 2,5
                    exp = (int)end - 1;
                }
                else if (i%3 == 0) { // 3,6,9,...
                    exp += (int)((end - start) / 2);
                }

				if(i >= 1 && i <= 5) _level = "1";
				// T_user_has_robot(user_trail_id, trail_id, trail_level, total_exp, skill_level, custom_tip_slot, customtip_id[], is_protected, create_at){
				string user_custom_tip_id = (i%5) switch {
					0 => "197",
					1 => "153",
					2 => "157",
					3 => "233",
					4 => "145",
                };
				// Each sample robot gets its trail_id by i%5 (robot 1 gets "153", robot 5 gets
				// "197"), six chip slots with "1" in the first and "0" in the rest, protection
				// off, create_at equal to its id and is_new false.
				data.Add(new T_user_has_robot(
					i.ToString(), 													//user_trail_id
					user_custom_tip_id,												//trail_id
					_level,															//trail_level
					exp.ToString(),													//total_exp
					"1",															//skill_level
					"6", 															//custom_tip_slot
					new List<string>(){"1", "0", "0", "0", "0", "0"}, 						//customtip_id[]
					"false",														//is_protected
					i.ToString(),													//create_at
					false
				));
			}
		}
	}

	/// <summary>
	/// ロボットデータを取得する
	/// </summary>
	/// <returns>コードを安全にするためにコピーを作って入れておく</returns>
	public static List<T_user_has_robot> Get() {
		// Every Get overload goes through this copy, so the records they return are not the stored
		// objects.
		List<T_user_has_robot> _list = new List<T_user_has_robot>();
		foreach(T_user_has_robot _data in data) {
			_list.Add(new T_user_has_robot(_data));
		}
		return _list;
	}

	public static T_user_has_robot Get(int user_trailkrieger_id) { return Get(user_trailkrieger_id.ToString()); }
	public static T_user_has_robot Get(string user_trailkrieger_id)
	{
		// Returns the first match by user_trail_id or null; the whole list is rebuilt on each call
		// before the search.
		return Get().Find(_data=>_data.user_trail_id == user_trailkrieger_id);
	}

	/// <summary>
	/// Iterates the stored list, so the toggle persists. The string flips "false" to "true"
	/// (returning true) or "true" to "false" (returning false); bool.Parse throws on any other
	/// text, including the empty value ParseJson leaves when is_protected is missing.
	/// </summary>
	public static bool ChangeProtect(string user_id)
	{
		foreach(var _data in data)
		{
			if(_data.user_trail_id == user_id)
			{
				_data.is_protected = bool.Parse(_data.is_protected) ? "false" : "true";
				return bool.Parse(_data.is_protected);
			}
		}
		// An unknown id returns false, the same value as a successful switch to unprotected, so
		// only the log shows the difference.
		Debug.Log("error notfound changeProtect id"+user_id);
		return false;
	}

	public static int GetTrailOwnNum(int trail_id) { return GetTrailOwnNum(trail_id.ToString()); }
	/// <summary>
	/// Counts stored robots whose master trail_id matches; 0 when none do.
	/// </summary>
	public static int GetTrailOwnNum(string trail_id)
	{
		int count = 0;
		foreach(var _data in data)
		{
			if(_data.trail_id == trail_id) ++count;
		}
		return count;
	}

	public static void SetChip(int user_trailkrieger_id, int slot, int user_chip_id)
	{
		var data = Get(user_trailkrieger_id);
		// Writes only when slot is not above the parsed slot count; the chip id is stored as its
		// decimal string in the custom_tip_id list of the record Get(int) returns.
		if(slot <= int.Parse(data.custom_tip_slot) )
		{
			data.custom_tip_id[slot] = user_chip_id.ToString();
		}
	}

	public static int GetMaxLevel( int user_robo_id )
	{
		var data = Get(user_robo_id);
		return GetMaxLevel(data);
	}
	/// <summary>
	/// Starts from the master robot's max_level_default, adds value1 of each equipped
	/// PROTECT_LIMIT_BREAK chip, then caps at max_level_limit. Example: default 50 plus two chips
	/// of 5 gives 60, cut to 55 when the limit is 55.
	/// </summary>
	public static int GetMaxLevel( T_user_has_robot user_robo )
	{

		M_robot robot = RobotTable.Get(user_robo.trail_id);
		int max_level = 0;

		max_level = int.Parse( robot.max_level_default );

		int tip_num = int.Parse(user_robo.custom_tip_slot);// チップの数

		// Walks custom_tip_slot entries of custom_tip_id, so the list must hold at least that many
		// ids; ids ChipTable cannot resolve are skipped.
		for( int i = 0; i < tip_num; ++i )
		{
			M_custom_tip chip = ChipTable.Get( user_robo.custom_tip_id[i]);
			if(chip == null) continue;
			if(UserHasChipManager.CheckChipType( chip, (int)ChipTable.ChipType.PROTECT_LIMIT_BREAK)) // chipにレベル上昇系のチップがあれば
			{
				max_level += int.Parse( chip.value1);
			}
		}

		int limit = int.Parse(robot.max_level_limit);

		max_level = System.Math.Min(max_level, limit);
		return max_level;
	}

	public static String GetSkillName(T_user_has_robot user_robo)
	{
		return StringTable.Instance.GetText(GetM_skill(user_robo).name_text_id);
	}

	/// <summary>
	/// スキルレベルをユーザのチップとロボの基礎レベルからとってくる
	/// </summary>
	public static int GetSkillLevelWithChip(T_user_has_robot user_robo)
	{
		// The chip bonus is truncated to int before adding and the sum is capped at 13: base 11
		// with a 3.0 bonus gives 13, not 14.
		int base_level = int.Parse(user_robo.skill_level);
		return UnityEngine.Mathf.Min( base_level +
			(int)GetChipUpValue(user_robo, UserHasChipManager.ChipUpValue.SKILL_LEVEL), 13);
	}

	public static int GetSkillTimerWithChip( T_user_has_robot user_robo )
	{
		M_robot robot=RobotTable.Get( user_robo.trail_id );
		// Looks up the skill by the robot's skill_id.
		M_skill_level _skill_level = TrailSkillTable.GetSkillLevel( robot.skill_id, user_robo.skill_level);
		// The level row's skill_timer_id is parsed as a number and used as the base; the truncated
		// SKILL_TIMER chip bonus is added and the total capped at 10.
		int base_timer = int.Parse(_skill_level.skill_timer_id);
		return UnityEngine.Mathf.Min( base_timer +
				(int)GetChipUpValue(user_robo, UserHasChipManager.ChipUpValue.SKILL_TIMER), 10);
	}

	/// <summary>
	/// スキルの説明などの取得に使う
	/// </summary>
	/// <returns></returns>
	public static M_skill GetM_skill(T_user_has_robot user_robo)
	{
		M_robot robot=RobotTable.Get( user_robo.trail_id );
		return TrailSkillTable.Get( robot.skill_id );
	}

	/// <summary>
	/// プレイ中に使えるスキルレベルを返す
	/// </summary>
	/// <returns></returns>
	public static M_skill_level GetM_skill_level(T_user_has_robot user_robo)
	{
		// Resolves through the master robot's skill_id and the record's own skill_level, without
		// chip bonuses; GetM_skill_timer below does the same.
		M_robot robot=RobotTable.Get( user_robo.trail_id );
		return TrailSkillTable.GetSkillLevel(robot.skill_id, user_robo.skill_level);
	}

	public static M_skill_timer GetM_skill_timer(T_user_has_robot user_robo)
	{
		M_robot robot=RobotTable.Get( user_robo.trail_id );
		return TrailSkillTable.GetSkillTimer(robot.skill_id, user_robo.skill_level);
	}

	/// <summary>
	/// ユーザーが装着したチップのステータスアップの合計値取得
	/// </summary>
	public static float GetChipUpValue( T_user_has_robot user_robo, UserHasChipManager.ChipUpValue up_value )
	{
		// Sums GetChipValue for the requested stat over the first custom_tip_slot chip ids,
		// skipping ids ChipTable does not resolve; 0 when no chip applies.
		float _up_val = 0.0f;
		int tip_num = int.Parse(user_robo.custom_tip_slot);// チップの数

		for( int i = 0; i < tip_num; ++i )
		{
			var chip = ChipTable.Get( user_robo.custom_tip_id[i]);
			if(chip!= null)
			_up_val += UserHasChipManager.GetChipValue( chip, up_value);
		}

		return _up_val;
	}

	/// <summary>
	/// Counts ids over the whole list, not just the slot count, that parse to an integer above
	/// zero; "-1", "0" and non-numeric ids are skipped. The sample list {"1","0","0","0","0","0"}
	/// gives 1.
	/// </summary>
	public static int GetEquipChipNum(T_user_has_robot user_robo)
	{
		int equip_chip_num=0;
		foreach(var chip_id in user_robo.custom_tip_id)
		{
			int id;
			if(int.TryParse(chip_id, out id) && id >0 )
			{
				equip_chip_num++;
			}
		}
		return equip_chip_num;
	}

	/// <summary>
	/// ロボのパラメータの合計値取得（Lv＋Chip）
	/// </summary>
	/// <returns>The life with chip.</returns>
	/// <param name="user_trail">User trail.</param>
	public static int GetLifeWithChip(T_user_has_robot user_trail)
	{
		// Base stat and chip bonus are truncated separately before adding, so results can differ
		// from GetParamWithChip: life 100 with a 2.6 bonus gives 102 here and 102.6 there.
		return (int)GetParam(user_trail).life
			+ (int)GetChipUpValue( user_trail, UserHasChipManager.ChipUpValue.LIFE);
	}
	/// <summary>
	/// ロボのパラメータの合計値取得（Lv）
	/// </summary>
	public static int GetLife(int user_trail_id)
	{
		// An unknown id makes Get return null, and the GetParam call then throws on its field
		// access; the other int overloads behave the same.
		return GetLife(Get(user_trail_id));
	}
	public static int GetLife(T_user_has_robot user_trail)
	{
		return (int)GetParam(user_trail).life;
	}

	public static int GetAttackWithChip(T_user_has_robot user_trail)
	{
		return (int)GetParam(user_trail).attack
			+ (int)GetChipUpValue( user_trail, UserHasChipManager.ChipUpValue.ATTACK);
	}
	public static int GetAttack(int user_trail_id)
	{
		return GetAttack(Get(user_trail_id));
	}
	public static int GetAttack(T_user_has_robot user_trail)
	{
		return (int)GetParam(user_trail).attack;
	}

	public static int GetSpeedWithChip(T_user_has_robot user_trail)
	{
		
		return (int)GetParam(user_trail).speed
			+ (int)GetChipUpValue( user_trail, UserHasChipManager.ChipUpValue.SPEED);
	}
	public static int GetSpeed(int user_trail_id)
	{
		return GetSpeed(Get(user_trail_id));
	}
	public static int GetSpeed(T_user_has_robot user_trail)
	{
		return (int)GetParam(user_trail).speed;
	}
	public static Param GetParamWithChip(int user_trail_id)
	{
		return GetParamWithChip( Get(user_trail_id) );
	}
	public static Param GetParamWithChip(T_user_has_robot user_trail)
	{
		// Keeps the fractional chip bonuses, unlike the per-stat WithChip methods.
		Param _param = GetParam(user_trail);
		_param.life += GetChipUpValue( user_trail, UserHasChipManager.ChipUpValue.LIFE);
		_param.attack += GetChipUpValue( user_trail, UserHasChipManager.ChipUpValue.ATTACK);
		_param.speed += GetChipUpValue( user_trail, UserHasChipManager.ChipUpValue.SPEED);
		return _param;
	}

	public static Param GetParam(int user_trail_id)
	{
		return GetParam( Get(user_trail_id) );
	}
	public static Param GetParam(T_user_has_robot user_trail)
	{
		// Keys the parameter table on master trail_id and the record's trail_level; no matching
		// row gives all zeros, and a non-integer value makes int.Parse throw.
		M_robot_param _trail_param = RobotParamTable.Get(user_trail.trail_id, user_trail.trail_level);

		Param _param = new Param();

		if(_trail_param == null) {
			_param.life = _param.attack = _param.speed = 0.0f;
			return _param;
		}

		_param.life = int.Parse(_trail_param.vitality);
		_param.attack = int.Parse(_trail_param.attack);
		_param.speed = int.Parse(_trail_param.mobility);
		return _param;
	}

	public static void UpdateConstData() {
		M_const[] data = ParameterM_const.Get();
		
		if(data != null) {
			for(int i = 0; i < data.Length; ++i) {
				switch( data[i].key ) {
				case "robot_fusion_add_ratio_material_rarity_grater_than_or_equal_to_base_rarity":
				    // The "greater than or equal" key sets EXP_RATE_BASE_LOW, which
				    // GetConbineParam applies when the material's rarity is not below the base's.
				    EXP_RATE_BASE_LOW = (float)Convert.ToDouble(data[i].value);
				    break;
				case "robot_fusion_add_ratio_material_rarity_less_than_base_rarity":
				    EXP_RATE_BASE_HIGH = (float)Convert.ToDouble(data[i].value);
				    break;
				case "robot_fusion_multiple_ratio_same_robot_id":
				    EXP_RATE_EQUAL = (float)Convert.ToDouble(data[i].value);
				    break;
				}
			}
		}
		
		Debug.Log("RobotData_UpdateConstData()");
	}
	
	/// <summary>
	/// Defaults used until UpdateConstData replaces the first three; EXP_RATE_TYPEMATCH has no
	/// constant key and stays 1.2.
	/// </summary>
	static float EXP_RATE_BASE_LOW  = 0.75f;
	static float EXP_RATE_BASE_HIGH = 0.5f;
	static float EXP_RATE_EQUAL		= 1.25f;
	static float EXP_RATE_TYPEMATCH = 1.2f;		//属性が同じなら経験値がアップ

	/// <summary>
	/// Result of a fusion estimate: the experience granted and the money value, both as floats.
	/// </summary>
	public class CombineParam {
		public float exp;
		public float money;
		public CombineParam(float exp=0, float money=0)
		{
			this.exp = exp;
			this.money = money;
		}
	}

	/// <summary>
	/// 所持トレンチコートを融合に使った場合のパラメータ情報
	/// </summary>
	/// <param name="base_robo">
	/// ベースのコートータ
	/// </param>
	/// <param name="sozai_user_robo">素材の所持データ</param>
	public static CombineParam GetConbineParam(M_robot base_robo, T_user_has_robot sozai_user_robo)
	{
		// Material exp is its total_exp scaled by 0.5 when its rarity is below the base robot's
		// and by 0.75 otherwise, plus a flat base exp, then ×1.2 for the same attr_id and ×1.25
		// for the same robot id (default rates). Example: 1000 at lower rarity gives 500, plus 200
		// is 700, ×1.2 is 840, ×1.25 is 1050.
		M_robot sozai_robo = RobotTable.Get( sozai_user_robo.trail_id );
		M_robot_level robot_level = RobotLevelTable.Get(sozai_robo.rarity, sozai_user_robo.trail_level);

		float	exp		= int.Parse(sozai_user_robo.total_exp);
		float	base_exp	= int.Parse(robot_level.fusion_default_exp);
		// Money comes only from the level row; no rate is applied to it.
		float	money	= int.Parse(robot_level.fusion_default_money);


		// The flat base exp from the level row is replaced only when the material's master row
		// holds a positive integer other than "-1".
		if(sozai_robo.fusion_default_exp != "-1")
		{
			int callect;
			if(int.TryParse(sozai_robo.fusion_default_exp, out callect) && callect > 0)
			{
				base_exp = callect;
			}
		}

		// Rarities are compared as integers; a lower material rarity takes EXP_RATE_BASE_HIGH.
		if( int.Parse(sozai_robo.rarity) < int.Parse(base_robo.rarity))
		{
			exp = exp * EXP_RATE_BASE_HIGH;
		}
		else
		{
			exp = exp * EXP_RATE_BASE_LOW;
		}

		exp += base_exp;

		if(base_robo.attr_id == sozai_robo.attr_id)
			exp *= EXP_RATE_TYPEMATCH;

		if(base_robo.id == sozai_robo.id)
			exp *= EXP_RATE_EQUAL;

		return new UserHasTrailKriegerManager.CombineParam( exp, money );
	}

	public static int GetSellMoney(int user_trail_id)
	{
		return GetSellMoney( Get(user_trail_id) );
	}
	/// <summary>
	/// Price is the parameter row's sell_money times (1 + sell_money_add_ratio) of the
	/// attached-chip row for the counted chips; with no such row the ratio stays 1. Example: 1000
	/// with two chips and a ratio of 0.1 gives 1100, truncated to int.
	/// </summary>
	public static int GetSellMoney(T_user_has_robot user_robo)
	{
		M_robot_param _trail_param = RobotParamTable.Get(user_robo.trail_id, user_robo.trail_level);

		float money = int.Parse( _trail_param.sell_money );

		// チップによる売却持ち増
		float sell_ratio = 1.0f;

		// チップ装着数
		int equip_chip_num = 0;

		// A record without user_trail_id counts no chips. Otherwise a slot counts only when it
		// lies within both the slot count and the list, holds a non-null id, and ChipTable
		// resolves that id.
		if( user_robo.user_trail_id != null )
		{
			int tip_num = int.Parse( user_robo.custom_tip_slot);// チップの数

			for( int i = 0; i < tip_num; ++i )
			{
				if(i < user_robo.custom_tip_id.Count)
				if(user_robo.custom_tip_id[i] != null)
				{	// nullだと片方だけスルーされる
					M_custom_tip custom_tip = ChipTable.Get( user_robo.custom_tip_id[i]);

					if(custom_tip != null)
					{
						++equip_chip_num;
					}
				}
			}
		}

		M_custom_tip_attached chip_attached = ChipTable.GetM_custom_chip_attached( equip_chip_num );

		if( chip_attached != null) {
			sell_ratio += float.Parse( chip_attached.sell_money_add_ratio );
		}

		return (int)(money * sell_ratio);
	}

	public static void Remove(int user_trailkrieger_id) {
		Remove( user_trailkrieger_id.ToString() );
	}
	public static void Remove(string user_trailkrieger_id) {
		// Removes only the first match from the stored list; an unknown id does nothing.
		T_user_has_robot _data = data.Find(p=>p.user_trail_id == user_trailkrieger_id);
		if(_data != null) data.Remove(_data);
	}

	/// <summary>
	/// Appends a protect log entry for the id and saves immediately; ProtectResetLog follows the
	/// same steps for a reset entry.
	/// </summary>
	public static void ProtectLog(string user_trail_id)
	{
		var log = LogFormat.RobotProtect(user_trail_id);
		LogManager.AddLog(log);
		LogManager.Save(true, true, true);
	}
	public static void ProtectResetLog(string user_trail_id)
	{
		var log = LogFormat.RobotResetProtect(user_trail_id);
		LogManager.AddLog(log);
		LogManager.Save(true, true, true);
	}

	// new設定変更
	public static void SetNewFlag(int user_trail_id, bool flag)
	{
		string user_trailkrieger_id = user_trail_id.ToString();
		// Works on the stored record so the flag persists; an unknown id is ignored.
		T_user_has_robot _data = data.Find(_data=> _data.user_trail_id == user_trailkrieger_id );
		
		if(_data != null) _data.is_new = flag;
	}

	/// <summary>
	/// ロボットの個数を渡す
	/// </summary>
	public static int Length() {
		return data.Count;
	}

	/// <summary>
	/// Applies the same is_new rules as the pilot parser, keyed on user_trail_id: create_new_flag
	/// marks robots not held before, keep_new_flag carries over is_new, both combine with or, and
	/// neither gives false everywhere. The new list replaces the old one only after all elements
	/// parse.
	/// </summary>
	public static void ParseJson(JsonData json, bool create_new_flag, bool keep_new_flag = true)
	{
		List<T_user_has_robot> tmp = new List<T_user_has_robot>();

		List<int>	new_exist_check	 = null;
		List<int>	new_not_exist_check	 = null;

		CheckNewFunc	check = null;

		if(create_new_flag && keep_new_flag)
		{
			new_exist_check = new List<int>();
			new_not_exist_check	= new List<int>();
			check = CreateKeepOldNew;

			// Old ids are read through Get() before the replacement, so the check runs against the
			// previous holdings.
			foreach(var user_trail in Get())
			{
				int id = int.Parse(user_trail.user_trail_id);
				new_exist_check.Add( id );
				if( user_trail.is_new ) new_not_exist_check.Add( id );
			}

		}
		else if(create_new_flag)
		{
			new_exist_check	 = new List<int>();
			check = CreateNew;

			foreach(var user_trail in Get()) new_exist_check.Add( int.Parse(user_trail.user_trail_id) );
		}
		else if(keep_new_flag)
		{
			new_not_exist_check	= new List<int>();
			check = KeepOldNew;

			foreach(var user_trail in Get()) if( user_trail.is_new ) new_not_exist_check.Add( int.Parse(user_trail.user_trail_id) );
		}


		if(check != null)
		{
			for(int i = 0; i < json.Count ; i++)
			{
				// 上に階層使わないものはnullが入っていることを想定する
				JsonData data = json[i];
				// Fields start empty; the JSON keys user_has_robot_id and robot_id fill
				// user_trail_id and trail_id.
				string _user_trail_id 	= string.Empty;
				string _trail_id 		= string.Empty;
				string _trail_level 	= string.Empty;
				string _total_exp	 	= string.Empty;
				string _skill_level 	= string.Empty;
				string _custom_tip_slot	= string.Empty;
				List<string> _custom_tip_id = new List<string>();
				string _is_protected	 = string.Empty;
				string _create_at 		= string.Empty;

				JsonData val = data.GetField("user_has_robot_id");
				if(val != null) _user_trail_id		= val.ToString();
				val = data.GetField("robot_id");
				if(val != null) _trail_id			= val.ToString();
				val = data.GetField("level");
				if(val != null) _trail_level		= val.ToString();
				val = data.GetField("total_exp");
				if(val != null) _total_exp			= val.ToString();
				val = data.GetField("skill_level");
				if(val != null) _skill_level		= val.ToString();
				val = data.GetField("custom_tip_slot");
				if(val != null) _custom_tip_slot	= val.ToString();

				val = data.GetField("custom_tip_id");
				if(val != null) {
					// The chip list is sized by custom_tip_slot, so an id array without a slot
					// count makes int.Parse throw. Entries past the array's end become "-1": 3
					// slots with ["5","7"] give ["5","7","-1"]. Without the custom_tip_id field
					// the list stays empty.
					int c_t_num = int.Parse( _custom_tip_slot );
					for(int k = 0; k < c_t_num; ++k) {
						JsonData single_custom_tip_id = null;
						if(val != null && k < val.Count) {
							single_custom_tip_id = val[k];
						}

						if(single_custom_tip_id != null && single_custom_tip_id.ToString() != null)
							_custom_tip_id.Add( single_custom_tip_id.ToString() );
						else _custom_tip_id.Add( "-1" );
					}
				}

				val = data.GetField("is_protected");
				if(val != null) _is_protected		= val.ToString();
				val = data.GetField("create_at");
				if(val != null) _create_at			= val.ToString();

				// Only level and skill level get "1" when empty; other missing fields stay empty
				// strings.
				if(_trail_level == null || _trail_level == string.Empty)	_trail_level = "1";
				if(_skill_level == null || _skill_level == string.Empty)	_skill_level = "1";
				// Parsing the id throws on a missing or non-numeric user_has_robot_id, which ends
				// the parse with the old list kept.
				int id = int.Parse(_user_trail_id);
				// The lists go in as (previously new, previously held), so with both flags a robot
				// is new if it was flagged new or was not held before.
				tmp.Add(new T_user_has_robot(_user_trail_id, _trail_id, _trail_level,
					_total_exp, _skill_level, _custom_tip_slot, _custom_tip_id, _is_protected, _create_at, check(id, new_not_exist_check, new_exist_check)));
			}
		}
		else
		{
			for(int i = 0; i < json.Count ; i++)
			{
				// 上に階層使わないものはnullが入っていることを想定する
				JsonData data = json[i];
				string _user_trail_id 	= string.Empty;
				string _trail_id 		= string.Empty;
				string _trail_level 	= string.Empty;
				string _total_exp	 	= string.Empty;
				string _skill_level 	= string.Empty;
				string _custom_tip_slot	= string.Empty;
				List<string> _custom_tip_id = new List<string>();
				string _is_protected 	= string.Empty;
				string _create_at 		= string.Empty;

				JsonData val = data.GetField("user_has_robot_id");
				if(val != null) _user_trail_id		= val.ToString();
				val = data.GetField("robot_id");
				if(val != null) _trail_id			= val.ToString();
				val = data.GetField("level");
				if(val != null) _trail_level		= val.ToString();
				val = data.GetField("total_exp");
				if(val != null) _total_exp			= val.ToString();
				val = data.GetField("skill_level");
				if(val != null) _skill_level		= val.ToString();
				val = data.GetField("custom_tip_slot");
				if(val != null) _custom_tip_slot	= val.ToString();

				val = data.GetField("custom_tip_id");
				if(val != null) {
					int c_t_num = int.Parse( _custom_tip_slot );
					for(int k = 0; k < c_t_num; ++k) {
						JsonData single_custom_tip_id = null;
						if(val != null && k < val.Count) {
							single_custom_tip_id = val[k];
						}

						if(single_custom_tip_id != null && single_custom_tip_id.ToString() != null)
							_custom_tip_id.Add( single_custom_tip_id.ToString() );
						else _custom_tip_id.Add( "-1" );
					}
				}

				val = data.GetField("is_protected");
				if(val != null) _is_protected		= val.ToString();
				val = data.GetField("create_at");
				if(val != null) _create_at			= val.ToString();

				if(_trail_level == null || _trail_level == string.Empty)	_trail_level = "1";
				if(_skill_level == null || _skill_level == string.Empty)	_skill_level = "1";

				tmp.Add(new T_user_has_robot(_user_trail_id, _trail_id, _trail_level,
					_total_exp, _skill_level, _custom_tip_slot, _custom_tip_id, _is_protected, _create_at, false));
			}
		}

		data = tmp;
	}

	public static void add(string user_trail_id, string trail_id, string trail_level, string total_exp,
		string skill_level, string custom_tip_slot , List<string> custom_tip_id, string is_protected, string create_at, bool is_new) {
		data.Add(new T_user_has_robot(user_trail_id, trail_id, trail_level, total_exp, skill_level, custom_tip_slot, custom_tip_id, is_protected, create_at, is_new));
	}

	/// <summary>
	/// Chooses a parsed record's is_new from the two id lists; the list a chosen function ignores
	/// may be null.
	/// </summary>
	delegate bool CheckNewFunc(int id, List<int> exist_check, List<int> not_exist_check);
	static bool CreateKeepOldNew(int id, List<int> exist_check, List<int> not_exist_check) { return exist_check.Contains(id) || !not_exist_check.Contains(id); }
	static bool CreateNew(int id, List<int> dummy, List<int> not_exist_check) { return !not_exist_check.Contains(id); }
	static bool KeepOldNew(int id, List<int> exist_check, List<int> dummy) { return  exist_check.Contains(id); }

}
