/*
 * Holds the raid state that the whole game shares through static fields: the player's status, the
 * helper list, reports, the current battle, the open schedule and the raid items. The ParseJson*
 * methods overwrite these shared objects from server JSON, and the query methods read them back,
 * comparing times against GameTimer.GetNowTime. BossData and HelperData parse only current HP from
 * JSON. They look up max HP in RaidParamTable and the boss name in RaidTable, so those tables must
 * already be loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidStatusManager
{
	public enum ATK_TYPE
	{
		NORMAL,
		FULL,
		ASSIST,
		ITEM_ATK,
	};

	public enum BTL_TYPE
	{
		MINE,
		ASSIST,
	}

	/// <summary>
	/// Costs paired with the ATK_TYPE values. ASSIST and ITEM_ATK cost nothing.
	/// </summary>
	public const int ATK_COST_NORMAL = 1;
	public const int ATK_COST_FULL = 3;
	public const int ATK_COST_ASSIST = 0;
	public const int ATK_COST_ITEM_ATK = 0;

	public static PlayerData Player = new PlayerData();
	public static List<HelperData> HelpList = new List<HelperData>();
	public static List<ReportData> ReportList = new List<ReportData>();
	public static BattleData Battle = new BattleData();
	public static OpenData Open = new OpenData();
	public static List<ItemData> RaidItemList = new List<ItemData>();


	/// <summary>
	/// Recomputes and stores m_OpenRaidId on every call, so the answer follows the current time.
	/// Both "-1" and an empty id count as closed.
	/// </summary>
	public static bool IsRaidOpen()
	{
		if( Open == null )
		{
			return false;
		}

		Open.m_OpenRaidId = Open.GetOpenRaidID();
		return ( Open.m_OpenRaidId != "-1" && Open.m_OpenRaidId != string.Empty );
	}

	/// <summary>
	/// The damage fields are reset to zero first, so a key missing from this response does not keep
	/// a value from an earlier battle. int.Parse and bool.Parse throw on malformed values.
	/// </summary>
	public static void ParseJsonDamageData( LitJson.JsonData json )
	{
		if( Battle == null )
		{
			return;
		}

		if( json == null )
		{
			return;
		}

		Battle.m_AutoBtlDamage.m_Damage = 0;
		Battle.m_AutoBtlDamage.m_DamageMin = 0;
		Battle.m_AutoBtlDamage.m_DamageMax = 0;
		Battle.m_AutoBtlDamage.m_IsKill = false;

		LitJson.JsonData field;

		field = json.GetField("damage");
		if( field != null )
		{
			Battle.m_AutoBtlDamage.m_Damage = int.Parse( field.ToString() );
		}

		field = json.GetField("min_damage");
		if( field != null )
		{
			Battle.m_AutoBtlDamage.m_DamageMin = int.Parse( field.ToString() );
		}

		field = json.GetField("max_damage");
		if( field != null )
		{
			Battle.m_AutoBtlDamage.m_DamageMax = int.Parse( field.ToString() );
		}

		field = json.GetField("is_kill");
		if( field != null )
		{
			Battle.m_AutoBtlDamage.m_IsKill = bool.Parse( field.ToString() );
		}
	}

	public static void ParseJsonRankingData( LitJson.JsonData json )
	{
		if( Battle == null )
		{
			return;
		}
		// The list is cleared before the null check, so a null response leaves an empty ranking
		// rather than an old one. Entries are added in the order the server sent them.
		Battle.m_RankingList.Clear();

		if( json == null )
		{
			return;
		}

		for( int i = 0, size = json.Count; i < size; ++ i )
		{
			LitJson.JsonData user = json[i];

			if( user == null )
			{
				continue;
			}

			RaidStatusManager.RankingData data = new RaidStatusManager.RankingData();
			LitJson.JsonData parse;

			parse = user.GetField("user_name");
			if( parse != null && parse.ToString() != null )
			{
				data.m_Name = parse.ToString();
			}

			parse = user.GetField("total_damage");
			if( parse != null && parse.ToString() != null )
			{
				data.m_Damage = int.Parse( parse.ToString() );
			}

			parse = user.GetField("is_me");
			if( parse != null && parse.ToString() != null )
			{
				data.m_IsMine = bool.Parse( parse.ToString() );
			}

			Battle.m_RankingList.Add( data );
		}
	}

	public static void ParseJsonOpenData( LitJson.JsonData json )
	{
		if( Open == null )
		{
			return;
		}

		Open.ParseJson( json );
	}

	/// <summary>
	/// Only keys that are present overwrite Player. Missing keys keep their previous values. There
	/// is no check for a null json.
	/// </summary>
	public static void ParseJsonCommonData( LitJson.JsonData json )
	{
		if( Player == null )
		{
			return;
		}

		LitJson.JsonData field;

		field = json.GetField( "score" );
		if( field != null )
		{
			Player.m_RaidScore = int.Parse( field.ToString() );
		}

		field = json.GetField( "next_bonus_score" );
		if( field != null )
		{
			Player.m_NextRewardScore = int.Parse( field.ToString() );
		}

		field = json.GetField( "is_assist_request" );
		if( field != null )
		{
			Player.m_EnableHelpRequest = bool.Parse( field.ToString() );
		}

		field = json.GetField( "is_avoid" );
		if( field != null )
		{
			Player.m_EnableEscape = bool.Parse( field.ToString() );
		}

		field = json.GetField( "is_new_assist" );
		if( field != null )
		{
			Player.m_IsNewHelpRequest = bool.Parse( field.ToString() );
		}

		field = json.GetField( "is_assist_dialog" );
		if( field != null )
		{
			Player.m_IsNewHelpDialog = bool.Parse( field.ToString() );
		}

		field = json.GetField( "is_assist_count" );
		if( field != null )
		{
			Player.m_TotalHelpCount = int.Parse( field.ToString() );
		}

		field = json.GetField( "new_report_count" );
		if( field != null )
		{
			Player.m_NewReportCount = int.Parse( field.ToString() );
		}
	}

	public static void ParseJsonRaidItemList( LitJson.JsonData json )
	{
		if( RaidItemList == null )
		{
			return;
		}
		// Cleared before the null check, for the same reason as the ranking list. Lookups by ID or
		// type depend on this list being current.
		RaidItemList.Clear();

		if( json == null )
		{
			return;
		}

		for( int i = 0, size = json.Count; i < size; ++ i )
		{
			LitJson.JsonData item = json[i];

			if( item == null )
			{
				continue;
			}

			RaidStatusManager.ItemData data = new RaidStatusManager.ItemData();
			LitJson.JsonData parse;

			parse = item.GetField("type");
			if( parse != null && parse.ToString() != null )
			{
				data.m_Type = parse.ToString();
			}

			parse = item.GetField("param");
			if( parse != null && parse.ToString() != null )
			{
				data.m_Param = parse.ToString();
			}

			parse = item.GetField("item_id");
			if( parse != null && parse.ToString() != null )
			{
				data.m_ItemID = parse.ToString();
			}

			RaidItemList.Add( data );
		}
	}

	public static void ParseJsonDiscoverBoss( LitJson.JsonData json )
	{
		// Read before m_DiscoverBoss is overwritten, because the else branch needs to know whether
		// a boss existed before this response.
		bool isAppear = IsBossAppear();
		LitJson.JsonData JsonBossData = json.GetField( "DiscoveryRaidBossStatusData" );

		if( JsonBossData != null )
		{
			Player.m_DiscoverBoss = BossData.ParseJson( JsonBossData );
		}
		else
		{
			// A boss that drops out of the response after its escape time has passed is marked as
			// escaped, and IsBossEscape reports this once. The isAppear check makes sure the old
			// boss is non-null before its m_EndTime is read.
			if( isAppear && IsTimeOver( Player.m_DiscoverBoss.m_EndTime ) )
			{
				Player.m_BossEscaped = true;
			}
			Player.m_DiscoverBoss = null;
		}
	}

	public static BossData GetBossData()
	{
		if( Player == null )
		{
			return null;
		}

		return Player.m_DiscoverBoss;
	}

	/// <summary>
	/// One-shot: reading m_BossEscaped clears it, so a second call returns true only if the current
	/// boss's time has run out.
	/// </summary>
	public static bool IsBossEscape()
	{
		if( Player == null )
		{
			return false;
		}

		if( Player.m_BossEscaped )
		{
			Player.m_BossEscaped = false;
			return true;
		}

		if( Player.m_DiscoverBoss == null )
		{
			return false;
		}

		return IsTimeOver( Player.m_DiscoverBoss.m_EndTime );
	}

	/// <summary>
	/// The check is inclusive. Example: endTime 1000 and now 1000 give 0, which returns true. The
	/// default m_EndTime of -1 counts as over whenever now is not below -1.
	/// </summary>
	public static bool IsTimeOver( long endTime )
	{
		long time = endTime - GameTimer.GetNowTime();
		if( time <= 0 )
		{
			return true;
		}

		return false;
	}

	public static bool IsBossAppear()
	{
		if( Player == null )
		{
			return false;
		}

		return ( Player.m_DiscoverBoss != null );
	}

	public static bool IsBossRare()
	{
		if( Player == null )
		{
			return false;
		}

		if( Player.m_DiscoverBoss != null )
		{
			return Player.m_DiscoverBoss.m_IsRare;
		}

		return false;
	}

	public static void SetAttackType( ATK_TYPE atk )
	{
		if( Battle == null )
		{
			return;
		}

		Battle.m_AtkType = atk;
	}

	public static void SetBattleType( BTL_TYPE btl )
	{
		if( Battle == null )
		{
			return;
		}

		Battle.m_BtlType = btl;
	}

	public static bool IsHelpBattle()
	{
		if( Battle == null )
		{
			return false;
		}

		return (Battle.m_BtlType == BTL_TYPE.ASSIST );
	}

	public static bool IsFullAttack()
	{
		if( Battle == null )
		{
			return false;
		}

		return (Battle.m_AtkType == ATK_TYPE.FULL );
	}

	/// <summary>
	/// Returns the first item with that ID, or null if there is none.
	/// </summary>
	public static ItemData GetRaidItemFromID( string item_id )
	{
		if( RaidItemList == null )
		{
			return null;
		}

		for( int i = 0; i < RaidItemList.Count; ++ i )
		{
			if( RaidItemList[i].m_ItemID == item_id )
			{
				return RaidItemList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first item of that type, or null. Later items of the same type cannot be reached
	/// this way.
	/// </summary>
	public static ItemData GetRaidItemFromType( string type )
	{
		if( RaidItemList == null )
		{
			return null;
		}

		for( int i = 0; i < RaidItemList.Count; ++ i )
		{
			if( RaidItemList[i].m_Type == type )
			{
				return RaidItemList[i];
			}
		}

		return null;
	}

	public class OpenData
	{
		/// <summary>
		/// One raid's schedule window, with start and end in the same time unit as
		/// GameTimer.GetNowTime.
		/// </summary>
		private struct DateData
		{
			public string m_RaidID;
			public long m_StartAt;
			public long m_EndAt;
			public DateData( string id, long start, long end )
			{
				m_RaidID = id;
				m_StartAt = start;
				m_EndAt = end;
			}
		}

		public string m_OpenRaidId;

		private List<DateData> m_RaidList = new List<DateData>();

		public OpenData()
		{
			m_OpenRaidId = "-1";
		}

		/// <summary>
		/// Clears the current id and the window list first, so the old schedule never mixes with
		/// the new one. Entries without raid_id are skipped. Missing start or end times parse as 0,
		/// and long.Parse throws on values that are not numeric.
		/// </summary>
		public void ParseJson( LitJson.JsonData json )
		{
			m_OpenRaidId = "-1";
			m_RaidList.Clear();

			for( int i = 0; i < json.Count; ++ i )
			{
				LitJson.JsonData data = json[i];

				string id = "-1";
				string start = "0";
				string end = "0";

				LitJson.JsonData field;

				field = data.GetField("raid_id");
				if( field != null )
				{
					id = field.ToString();
				}

				field = data.GetField("start_at");
				if( field != null )
				{
					start = field.ToString();
				}

				field = data.GetField("end_at");
				if( field != null )
				{
					end = field.ToString();
				}

				if( id != "-1" )
				{
					m_RaidList.Add( new DateData( id, long.Parse(start), long.Parse(end) ) );
				}
			}
		}

		/// <summary>
		/// When windows overlap, the first open window in server order wins. Returns "-1" if none
		/// is open.
		/// </summary>
		public string GetOpenRaidID()
		{
			int num = m_RaidList.Count;
			long now = GameTimer.GetNowTime();
			for( int i = 0; i < num; ++ i )
			{
				if( IsRaidOpen(i, now) )
				{
					return m_RaidList[i].m_RaidID;
				}
			}
			return "-1";
		}

		/// <summary>
		/// Both ends of the window are inclusive. idx must be a valid index into m_RaidList.
		/// </summary>
		public bool IsRaidOpen( int idx, long nowTime )
		{
			if( nowTime >= m_RaidList[idx].m_StartAt )
			{
				if( nowTime <= m_RaidList[idx].m_EndAt )
				{
					return true;
				}
			}

			return false;
		}
	}

	public class BossData
	{
		public string m_RoomID;
		public string m_BossID;
		public string m_Name;
		public int m_Hp;
		public int m_MaxHp;
		public int m_Lv;
		public long m_EndTime; // 逃げるまでのカウント
		public int m_AtkCount; // ボスへの攻撃回数
		public bool m_IsRare;

		/// <summary>
		/// m_EndTime of -1 marks an unset escape time, which IsTimeOver treats as already past.
		/// </summary>
		public BossData()
		{
			m_RoomID = "-1";
			m_BossID = "-1";
			m_Name = string.Empty;
			m_Hp = 1;	//死なないようにする
			m_MaxHp = 1;	//死なないようにする
			m_Lv = 1;
			m_EndTime = -1;
			m_AtkCount = 0;
			m_IsRare = false;
		}

		/// <summary>
		/// A null json returns the defaults and skips the table lookups. Here only the exact string
		/// "rare" counts as rare, whereas helper parsing treats any value other than "normal" as
		/// rare. vitality sets current HP, and max HP always comes from the table.
		/// </summary>
		public static BossData ParseJson( LitJson.JsonData json )
		{
			BossData data = new BossData();
			LitJson.JsonData field;

			if( json == null )
			{
				return data;
			}

			field = json.GetField( "room_id" );
			if( field != null )
			{
				data.m_RoomID = field.ToString();
			}

			field = json.GetField( "boss_id" );
			if( field != null )
			{
				data.m_BossID = field.ToString();
			}

			field = json.GetField( "boss_level" );
			if( field != null )
			{
				data.m_Lv = int.Parse( field.ToString() );
			}

			field = json.GetField( "boss_rarity" );
			if( field != null )
			{
				data.m_IsRare = (field.ToString() == "rare");
			}

			field = json.GetField( "vitality" );
			if( field != null )
			{
				data.m_Hp = int.Parse( field.ToString() );
			}

			field = json.GetField( "attack_count" );
			if( field != null )
			{
				data.m_AtkCount = int.Parse( field.ToString() );
			}

			field = json.GetField( "escape_at" );
			if( field != null )
			{
				data.m_EndTime = long.Parse( field.ToString() );
			}

			// Requires a table row for this boss id and level, because m_table is used without a
			// null check. A missing boss_id looks up "-1".
			M_raid_boss_param m_table = RaidParamTable.Get( data.m_BossID, data.m_Lv.ToString() );
			data.m_MaxHp = int.Parse( m_table.vitality );
			data.m_Name = RaidTable.GetBossName( data.m_BossID );

			// Logs the escape time shifted from UTC to local time using the UTC offset.
			Debug.Log( "Boss escapeTime=" + UtilityFunc.ConvertUnixTimeToDateTime(data.m_EndTime).AddSeconds( UtilityFunc.GetUtcOffset() ).ToString() );
			return data;
		}
	}

	public class PlayerData
	{
		public int m_RaidScore;
		public int m_NextRewardScore;
		public BossData m_DiscoverBoss;
		public bool m_BossEscaped; // タイムオーバーしてたか
		public bool m_EnableHelpRequest;
		public bool m_EnableEscape;
		public bool m_IsNewHelpRequest;
		public bool m_IsNewHelpDialog;
		public int m_NewReportCount;
		public int m_TotalHelpCount;

		public PlayerData()
		{
			m_RaidScore = 0;
			m_NextRewardScore = 0;
			m_DiscoverBoss = null;
			m_EnableHelpRequest = false;
			m_EnableEscape = false;
			m_NewReportCount = 0;
			m_IsNewHelpRequest = false;
			m_IsNewHelpDialog = false;
			m_TotalHelpCount = 0;
		}
	}

	public class HelperData
	{
		public bool m_IsJoin; // 参加状態
		public bool m_IsEnableHelpAtk;
		public string m_UserName;
		public BossData m_BossData;

		public HelperData()
		{
			m_IsJoin = false;
			m_BossData = new BossData();
			m_IsEnableHelpAtk = false;
		}

		/// <summary>
		/// Replaces the list only when RaidAssistData is present and not None. Otherwise the
		/// caller's list is left untouched. The ref lets it create a list when the caller passes
		/// null.
		/// </summary>
		public static void ParseHelperDataList( LitJson.JsonData json, ref List<HelperData> helper )
		{
			LitJson.JsonData helperData = json.GetField( "RaidAssistData" );

			if( helperData != null && helperData.GetJsonType() != LitJson.JsonType.None )
			{
				if( helper == null )
				{
					helper = new List<HelperData>();
				}
				helper.Clear();

				for( int i = 0, size = helperData.Count; i < size; ++ i )
				{
					HelperData data = new HelperData();
					ParseHelperData( helperData[i], ref data );
					helper.Add( data );
				}
			}
		}

		/// <summary>
		/// helper and its m_BossData must be non-null. The HelperData constructor provides a fresh
		/// BossData for this.
		/// </summary>
		public static void ParseHelperData( LitJson.JsonData helperData, ref HelperData helper )
		{
			if( helperData != null && helperData.GetJsonType() != LitJson.JsonType.None )
			{
				LitJson.JsonData field;

				field = helperData.GetField( "room_id" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_RoomID = field.ToString();
				}

				field = helperData.GetField( "assist_user_name" );
				if( field != null && field.ToString() != null )
				{
					helper.m_UserName = field.ToString();
				}

				field = helperData.GetField( "assist_flg" );
				if( field != null && field.ToString() != null )
				{
					helper.m_IsJoin = bool.Parse( field.ToString() );
				}

				field = helperData.GetField( "assist_attack_flg" );
				if( field != null && field.ToString() != null )
				{
					helper.m_IsEnableHelpAtk = bool.Parse( field.ToString() );
				}

				field = helperData.GetField( "boss_id" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_BossID = field.ToString();
				}

				field = helperData.GetField( "boss_level" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_Lv = int.Parse( field.ToString() );
				}

				field = helperData.GetField( "boss_rarity" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_IsRare = ( field.ToString() != "normal" );
				}

				field = helperData.GetField( "vitality" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_Hp = int.Parse( field.ToString() );
				}

				field = helperData.GetField( "attack_count" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_AtkCount = int.Parse( field.ToString() );
				}

				field = helperData.GetField( "escape_at" );
				if( field != null && field.ToString() != null )
				{
					helper.m_BossData.m_EndTime = long.Parse( field.ToString() );
				}

				// The table lookup runs even when boss_id was absent, in which case it uses the
				// default "-1".
				M_raid_boss_param m_table = RaidParamTable.Get( helper.m_BossData.m_BossID, helper.m_BossData.m_Lv.ToString() );
				helper.m_BossData.m_MaxHp = int.Parse( m_table.vitality );
				helper.m_BossData.m_Name = RaidTable.GetBossName( helper.m_BossData.m_BossID );
			}
		}
	}

	public class ReportData
	{
		public int m_ReportId;
		public bool m_IsNew;
		public string m_Title;
		public long m_GetTime;

		public ReportData()
		{
			m_ReportId = 0;
			m_IsNew = false;
			m_Title = string.Empty;
			m_GetTime = -1;
		}

		/// <summary>
		/// Same replace-only-when-present rule as the helper list. Entries that are null or None
		/// are skipped, not added as blanks.
		/// </summary>
		public static void ParseReportDataList( LitJson.JsonData json, ref List<ReportData> report )
		{
			LitJson.JsonData reportData = json.GetField( "RaidReportListData" );

			if( reportData != null && reportData.GetJsonType() != LitJson.JsonType.None )
			{
				if( report == null )
				{
					report = new List<ReportData>();
				}
				report.Clear();

				for( int i = 0, size = reportData.Count; i < size; ++ i )
				{
					LitJson.JsonData data = reportData[i];
					if( data != null && data.GetJsonType() != LitJson.JsonType.None )
					{
						ReportData raidReportData = new ReportData();
						LitJson.JsonData field;

						field = data.GetField( "report_id" );
						if( field != null && field.ToString() != null )
						{
							raidReportData.m_ReportId = int.Parse( field.ToString() );
						}

						field = data.GetField( "report_at" );
						if( field != null && field.ToString() != null )
						{
							raidReportData.m_GetTime = long.Parse( field.ToString() );
						}

						field = data.GetField( "is_receive" );
						if( field != null && field.ToString() != null )
						{
							// Inverted: a report the player has not yet received is flagged as
							// new.
							raidReportData.m_IsNew = !bool.Parse( field.ToString() );
						}

						field = data.GetField( "subject" );
						if( field != null && field.ToString() != null )
						{
							raidReportData.m_Title = field.ToString();
						}

						report.Add( raidReportData );
					}
				}
			}
		}
	}

	public class ReportDetailData
	{
		public long m_ReportAt;
		public string m_Title;
		public string m_Body;

		/// <summary>
		/// Leaves the fields at the language defaults (0 and null). Call Init first if missing JSON
		/// keys should read as -1 and empty strings.
		/// </summary>
		public ReportDetailData()
		{
		}

		public void Init()
		{
			m_ReportAt = -1;
			m_Title = string.Empty;
			m_Body = string.Empty;
		}

		/// <summary>
		/// report must be non-null. Only keys that are present overwrite its fields.
		/// </summary>
		public static void ParseReportDetailData( LitJson.JsonData json, ref ReportDetailData report )
		{
			LitJson.JsonData reportData = json.GetField( "RaidReportData" );

			if( reportData != null && reportData.GetJsonType() != LitJson.JsonType.None )
			{
				LitJson.JsonData field;

				field = reportData.GetField( "report_at" );
				if( field != null && field.ToString() != null )
				{
					report.m_ReportAt = long.Parse( field.ToString() );
				}

				field = reportData.GetField( "subject" );
				if( field != null && field.ToString() != null )
				{
					report.m_Title = field.ToString();
				}

				field = reportData.GetField( "body" );
				if( field != null && field.ToString() != null )
				{
					report.m_Body = field.ToString();
				}
			}
		}
	}

	public class ScoreBonusData
	{
		public bool m_IsClear;
		public int m_NeedPoint;
		public List<ResponseItemDataParse.ItemInfo> m_RewardList;

		/// <summary>
		/// m_NeedPoint of -1 means unset. m_RewardList stays null until something assigns it.
		/// </summary>
		public ScoreBonusData()
		{
			m_IsClear = false;
			m_NeedPoint = -1;
		}
	}

	public class BattleData
	{
		public BTL_TYPE m_BtlType;
		public ATK_TYPE m_AtkType;
		public int m_RaidBossLv;
		public BossData m_BtlBossData;
		public string m_AutoBtlResponse;
		public string m_RaidEventID;
		public ItemData m_UseItem = new ItemData();
		public List<RankingData> m_RankingList = new List<RankingData>();
		public AutoBtlDamage m_AutoBtlDamage = new AutoBtlDamage();

		/// <summary>
		/// Turns an ATK_TYPE into the string used for it in requests. FULL maps to "strong" and
		/// ITEM_ATK to "special". Any other value falls back to "normal".
		/// </summary>
		public static string GetAtkTypeStr( ATK_TYPE type )
		{
			switch( type )
			{
			case ATK_TYPE.ASSIST:
				return "assist";
			case ATK_TYPE.NORMAL:
				return "normal";
			case ATK_TYPE.FULL:
				return "strong";
			case ATK_TYPE.ITEM_ATK:
				return "special";
			default:
				return "normal";
			}
		}
	}

	public class AutoBtlDamage
	{
		public int m_Damage;
		public int m_DamageMin;
		public int m_DamageMax;
		public bool m_IsKill;
	}

	public class ItemData
	{
		public string m_Type;
		public string m_Param;
		public string m_ItemID;

		public ItemData()
		{
			m_Type = "-1";
			m_Param = "-1";
			m_ItemID = "-1";
		}
	}

	public class RankingData
	{
		public string m_Name;
		public int m_Damage;
		public bool m_IsMine;

		public RankingData()
		{
			m_Name = string.Empty;
			m_Damage = 0;
			m_IsMine = false;
		}

		public RankingData( string name, int damage, bool mine )
		{
			m_Name = name;
			m_Damage = damage;
			m_IsMine = mine;
		}
	}
}
