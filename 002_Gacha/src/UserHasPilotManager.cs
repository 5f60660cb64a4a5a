/*
 * Holds the player's owned pilots in one static list that every member reads or replaces: Init
 * seeds thirty sample records, ParseJson swaps in server data, and the lookups, new-flag setter
 * and stat getter work on that list. Get() hands out rebuilt records, while Get(string),
 * SetNewFlag and the add methods touch the stored list itself. Every member except Init, and
 * ParseJson called with both flags false, dereferences the list, so one of those two must run
 * first or a NullReferenceException follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using static ParamCalc;

public class UserHasPilotManager
{
	// 保持データ ローカルには保持しないで、manager経由でアクセスする
	private static List<T_user_has_pilot> data = null;

	/// <summary>
	/// 各種インスタンス生成用関数
	/// </summary>
	public static void Init() {

		// Seeds only once; a list already set by ParseJson or an earlier call is left as it is.
		if( data == null) {
			int pilot_num = 30; // パイロットの個数
			data = new List<T_user_has_pilot>(pilot_num);
			for(int i = 1; i < pilot_num+1; ++i) {
				
				// 適当なrarity
				string _rarity = (i%10 +1).ToString();
				// Ids 1 to 14 keep i%10+1, which runs 2..10 then 1 (id 3 gives "4", id 10 gives
				// "1"); ids 15 to 30 are forced to "5".
				if(i >= 15) _rarity = "5";
				M_pilot_rarity pilot = PilotTable.Get(i.ToString(), _rarity);

				// 適当なlevel
				string _level = "1";
				if(i >= 1 && i <= 5) _level = "1";

				// Each sample pilot gets total_exp equal to its id, create_at of id×100 and is_new
				// false; id 4, for example, becomes ("4", "5", "1", "4", "400").
				data.Add(new T_user_has_pilot(
				 	i.ToString(),	// 	pilot_id
			       	_rarity,		// 	rarity
			       	_level,			// 	level
			       	i.ToString(),	// 	total_exp
			       	(i*100).ToString(),							// 	create_at
					false
			));
			}
		}
	}

	/// <summary>
	/// パイロットデータを取得する
	/// </summary>
	/// <returns>パイロットデータの複製を渡す</returns>
	public static List<T_user_has_pilot> Get() {
		// Each stored record is rebuilt through the constructor that takes an existing record, so
		// adding to or removing from the returned list leaves the stored list unchanged.
		List<T_user_has_pilot> _list = new List<T_user_has_pilot>();
		foreach(T_user_has_pilot _data in data) {
			_list.Add(new T_user_has_pilot(_data));
		}
		return _list;
	}

	public static void Clear() {
		data.Clear();
	}

	/// <summary>
	/// No duplicate check is made: a second record with the same pilot_id is kept, and the id
	/// lookups then return only the first.
	/// </summary>
	public static void Add(T_user_has_pilot user_has_pilot) {
		data.Add(user_has_pilot);
	}

	public static T_user_has_pilot Get(int pilot_id) {
		return Get(pilot_id.ToString());	
	}

	public static T_user_has_pilot Get(string pilot_id) {
		// Find returns the first record whose pilot_id matches exactly, or null when none does;
		// this is the stored record, not a copy.
		return data.Find(_data => _data.pilot_id == pilot_id);
	}
	
	public static Param GetParam(int pilot_id) {
		return GetParam(Get(pilot_id));
	}

	/// <summary>
	/// Looks up the parameter row by the record's id, rarity and level and turns its three ratio
	/// strings into floats; no matching row gives all zeros. A null record, which GetParam(int)
	/// passes for an unknown id, throws on the field access, and float.Parse throws on a ratio that
	/// is not a number.
	/// </summary>
	public static Param GetParam(T_user_has_pilot user_pilot) {
		M_pilot_param _pilot_param = PilotParamTable.Get(user_pilot.pilot_id, user_pilot.rarity, user_pilot.level);

		Param _param = new Param();

		if(_pilot_param == null) {
			_param.life = _param.attack = _param.speed = 0.0f;
			return _param;
		}

		_param.life = float.Parse(_pilot_param.vitality_multiple_ratio);
		_param.attack = float.Parse(_pilot_param.attack_multiple_ratio);
		_param.speed = float.Parse(_pilot_param.mobility_multiple_ratio);
		return _param;
	}

	// new設定変更
	public static void SetNewFlag(int pilot_id, bool flag)
	{
		string _pilot_id = pilot_id.ToString();
		// Changes the stored record in place, so the flag shows in later Get() copies; an unknown
		// id is ignored.
		T_user_has_pilot _data = data.Find(_data=> _data.pilot_id == _pilot_id);
		
		if(_data != null) _data.is_new = flag;
	}

	/// <summary>
	/// パイロット一人分のデータを渡し、それを新たに持っているパイロットの値に加える。
	/// </summary>
	public static void add(string pilot_id, string rearity, string level, string total_exp, string create_at, bool is_new) {
		data.Add(new T_user_has_pilot(pilot_id, rearity, level, total_exp, create_at, is_new));
	}
	public static int Length() {
		return data.Count;
	}
	
	/// <summary>
	/// Rebuilds the whole list from a JSON array and replaces the stored one only after every
	/// element parses. create_new_flag marks pilots not held before as new, keep_new_flag carries
	/// over is_new from held pilots, and with both a pilot is new if either applies; with neither,
	/// every record gets is_new false.
	/// </summary>
	public static void ParseJson(JsonData json, bool create_new_flag, bool keep_new_flag = true)
	{
		List<T_user_has_pilot> tmp = new List<T_user_has_pilot>();

		List<int>	new_exist_check	 = null;
		List<int>	new_not_exist_check	 = null;

		CheckNewFunc	check = null;

		// The id lists are filled from Get() before the swap, so they record the previous
		// holdings.
		if(create_new_flag && keep_new_flag)
		{
			new_exist_check = new List<int>();
			new_not_exist_check	= new List<int>();
			check = CreateKeepOldNew;

			foreach(var user_trail in Get())
			{
				int id = int.Parse(user_trail.pilot_id);
				new_exist_check.Add( id );
				if( user_trail.is_new ) new_not_exist_check.Add( id );
			}

		}
		else if(create_new_flag)
		{
			new_exist_check	 = new List<int>();
			check = CreateNew;

			foreach(var user_trail in Get()) new_exist_check.Add( int.Parse(user_trail.pilot_id) );
		}
		else if(keep_new_flag)
		{
			new_not_exist_check	= new List<int>();
			check = KeepOldNew;

			foreach(var user_trail in Get()) if( user_trail.is_new ) new_not_exist_check.Add( int.Parse(user_trail.pilot_id) );
		}

		if(check != null)
		{
			for(int i = 0; i < json.Count ; i++)
			{
				// 上に階層使わないものはnullが入っていることを想定する
				JsonData data = json[i];
				// Missing fields fall back to pilot_id "1", rarity "1", level "1", total_exp "0"
				// and create_at "0".
				string _pilot_id		= "1";
				string _rarity 			= "1";
				string _level 			= "1";
				string _total_exp 		= "0";
				string _create_at 		= "0";

				JsonData val = data.GetField("pilot_id");
				if(val != null) _pilot_id		= val.ToString();
				val = data.GetField("rarity");
				if(val != null) _rarity 		= val.ToString();
				val = data.GetField("level");
				if(val != null) _level 			= val.ToString();
				val = data.GetField("total_exp");
				if(val != null) _total_exp 		= val.ToString();
				val = data.GetField("create_at");
				if(val != null) _create_at 		= val.ToString();
				// int.Parse throws on a non-numeric pilot_id, which ends the parse and leaves the
				// old list in place.
				int id = int.Parse(_pilot_id);
				// The lists go in as (previously new, previously held), so the check functions see
				// ids flagged new in their first list parameter and all held ids in their second.
				// With both flags, id 7 held and not new gives false, and id 7 not held before
				// gives true.
				tmp.Add(new T_user_has_pilot(_pilot_id, _rarity, _level, _total_exp, _create_at, check(id, new_not_exist_check, new_exist_check)));
			}
		}
		else
		{
			for(int i = 0; i < json.Count ; i++)
			{
				// 上に階層使わないものはnullが入っていることを想定する
				JsonData data = json[i];
				string _pilot_id		= "1";
				string _rarity 			= "1";
				string _level 			= "1";
				string _total_exp 		= "0";
				string _create_at 		= "0";

				JsonData val = data.GetField("pilot_id");
				if(val != null) _pilot_id		= val.ToString();
				val = data.GetField("rarity");
				if(val != null) _rarity 		= val.ToString();
				val = data.GetField("level");
				if(val != null) _level 			= val.ToString();
				val = data.GetField("total_exp");
				if(val != null) _total_exp 		= val.ToString();
				val = data.GetField("create_at");
				if(val != null) _create_at 		= val.ToString();
				tmp.Add(new T_user_has_pilot(_pilot_id, _rarity, _level, _total_exp, _create_at, false ));
			}
		}

		data = tmp;
	}

	/// <summary>
	/// Decides a parsed record's is_new from the two id lists; the list a chosen function ignores
	/// may be null.
	/// </summary>
	delegate bool CheckNewFunc(int id, List<int> exist_check, List<int> not_exist_check);
	static bool CreateKeepOldNew(int id, List<int> exist_check, List<int> not_exist_check) { return exist_check.Contains(id) || !not_exist_check.Contains(id); }
	static bool CreateNew(int id, List<int> dummy, List<int> not_exist_check) { return !not_exist_check.Contains(id); }
	static bool KeepOldNew(int id, List<int> exist_check, List<int> dummy) { return  exist_check.Contains(id); }

}
