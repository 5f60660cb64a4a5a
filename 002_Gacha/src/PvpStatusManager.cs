/*
 * Holds process-wide PvP state in static fields and fills it from server JSON. Callers pass a
 * JsonData node to ParseJsonOpenData, ParseJsonCommonData or one of the nested Parse* helpers,
 * which copy named fields into plain data objects. A field that is absent keeps its constructor
 * default. IsRaidOpen checks the raid windows loaded by ParseJsonOpenData against the game clock,
 * so it returns false until that parse has run.
 */
using LitJson;
using System.Collections.Generic;

public class PvpStatusManager
{
	public const int ATK_COST = 10;

	public const int DATE_BTLBONUS_MAX = 5;

	public static PvpStatusManager.PlayerData Player = new PvpStatusManager.PlayerData();

	public static List<PvpStatusManager.ReportData> ReportList = new List<PvpStatusManager.ReportData>();

	public static PvpStatusManager.OpenData Open = new PvpStatusManager.OpenData();

	public static PvpStatusManager.TeamData TeamInfo = new PvpStatusManager.TeamData();

	public static bool IsRaidOpen()
	{
		if(PvpStatusManager.Open == null)
		{
			return false;
		}
		// Recomputes and stores the open index on every call, so m_OpenRaidIdx is only current
		// right after IsRaidOpen runs.
		PvpStatusManager.Open.m_OpenRaidIdx = PvpStatusManager.Open.GetOpenRaidIdx();
		return PvpStatusManager.Open.m_OpenRaidIdx != -1;
	}

	public static void ParseJsonOpenData(JsonData json)
	{
		if(PvpStatusManager.Open == null)
		{
			return;
		}
		PvpStatusManager.Open.ParseJson(json);
	}

	public static void ParseJsonCommonData(JsonData json)
	{
		if(PvpStatusManager.Player == null)
		{
			return;
		}
		// The count changes only when the key is present. int.Parse throws if its text is not an
		// integer.
		JsonData reportCount = json.GetField("new_report_count");
		if(reportCount != null)
		{
			PvpStatusManager.Player.m_NewReportCount = int.Parse(reportCount.ToString());
		}
	}

	public class PlayerData
	{
		public int m_PvpScore;

		public int m_NewReportCount;

		public PvpStatusManager.TEAM m_MyTeam;

		public int m_TodayBtlCount;

		public int m_MannerRank;

		public int m_BtlWinCount;

		public int m_BtlLoseCount;

		public int m_VSPoint;

		public int m_VSLevel;

		public PlayerData()
		{
			this.m_PvpScore = 0;
			this.m_NewReportCount = 0;
			this.m_MyTeam = PvpStatusManager.TEAM.NONE;
			this.m_TodayBtlCount = 0;
			this.m_MannerRank = 4;
			this.m_VSLevel = 1;
			this.m_VSPoint = 0;
			this.m_BtlLoseCount = 0;
			this.m_BtlWinCount = 0;
		}
	}

	public class ScoreBonusData
	{
		public bool m_IsClear;

		public int m_NeedPoint;

		public List<ResponseItemDataParse.ItemInfo> m_RewardList;

		public ScoreBonusData()
		{
			this.m_IsClear = false;
			// -1 marks a threshold that has not been set yet.
			this.m_NeedPoint = -1;
		}
	}

	public class RankingData
	{
		public int m_Rank;

		public string m_Name;

		public int m_TrailId;

		public PvpStatusManager.TEAM m_Team;

		public int m_VsLevel;

		public int m_VsPoint;

		public int m_Win;

		public int m_Lose;

		public RankingData()
		{
			this.m_Rank = 0;
			this.m_Name = string.Empty;
			this.m_TrailId = 0;
			this.m_Team = PvpStatusManager.TEAM.NONE;
			this.m_VsLevel = 0;
			this.m_VsPoint = 0;
			this.m_Win = 0;
			this.m_Lose = 0;
		}

		/// <summary>
		/// Leaves the list untouched when the key is missing or the node has type None. Otherwise
		/// it creates the list if the caller passed null, then clears it. A failed lookup therefore
		/// keeps the old ranking, while an empty array empties it. Null or None entries are
		/// skipped, and missing fields keep the RankingData defaults.
		/// </summary>
		public static void ParseRankingDataList(JsonData json, ref List<PvpStatusManager.RankingData> ranking)
		{
			JsonData rankingList = JsonDataExtensions.GetField(json, "PvpRankingListData");
			if(rankingList == null)
			{
				return;
			}
			if(rankingList.GetJsonType() == JsonType.None)
			{
				return;
			}
			if(ranking == null)
			{
				ranking = new List<PvpStatusManager.RankingData>();
			}
			ranking.Clear();
			int index = 0;
			int count = rankingList.Count;
			while(index < count)
			{
				JsonData entry = rankingList[index];
				if(entry != null)
				{
					if(entry.GetJsonType() != JsonType.None)
					{
						JsonData value;
						PvpStatusManager.RankingData rankingData = new PvpStatusManager.RankingData();
						value = entry.GetField("rank");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_Rank = int.Parse(value.ToString());
						}
						value = entry.GetField("user_name");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_Name = value.ToString();
						}
						value = entry.GetField("robot_id");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_TrailId = int.Parse(value.ToString());
						}
						value = entry.GetField("team_id");
						if(value != null && value.ToString() != null)
						{
							// The cast does not check range. team_id 1 gives RED, but 7 gives an
							// enum value with no name and no error.
							rankingData.m_Team = (PvpStatusManager.TEAM)(int.Parse(value.ToString()));
						}
						value = entry.GetField("vs_level");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_VsLevel = int.Parse(value.ToString());
						}
						value = entry.GetField("vs_point");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_VsPoint = int.Parse(value.ToString());
						}
						value = entry.GetField("win_num");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_Win = int.Parse(value.ToString());
						}
						value = entry.GetField("lose_num");
						if(value != null && value.ToString() != null)
						{
							rankingData.m_Lose = int.Parse(value.ToString());
						}
						ranking.Add(rankingData);
					}
				}
				index++;
			}
		}
	}

	public class ReportData
	{
		public int m_ReportId;

		public bool m_IsNew;

		public string m_Title;

		public long m_LimitTime;

		public ReportData()
		{
			this.m_ReportId = 0;
			this.m_IsNew = false;
			this.m_Title = string.Empty;
			// Stays -1 unless expiration_at is present.
			this.m_LimitTime = -1L;
		}

		/// <summary>
		/// Works like ParseRankingDataList: a missing key or a None node leaves the list as it was,
		/// and anything else clears and refills it.
		/// </summary>
		public static void ParseReportDataList(JsonData json, ref List<PvpStatusManager.ReportData> report)
		{
			JsonData reportList = JsonDataExtensions.GetField(json, "PvpReportListData");
			if(reportList == null)
			{
				return;
			}
			if(reportList.GetJsonType() == JsonType.None)
			{
				return;
			}
			if(report == null)
			{
				report = new List<PvpStatusManager.ReportData>();
			}
			report.Clear();
			int index = 0;
			int count = reportList.Count;
			while(index < count)
			{
				JsonData entry = reportList[index];
				if(entry != null)
				{
					if(entry.GetJsonType() != JsonType.None)
					{
						JsonData value;
						PvpStatusManager.ReportData reportData = new PvpStatusManager.ReportData();
						value = entry.GetField("report_id");
						if(value != null && value.ToString() != null)
						{
							reportData.m_ReportId = int.Parse(value.ToString());
						}
						value = entry.GetField("expiration_at");
						if(value != null && value.ToString() != null)
						{
							reportData.m_LimitTime = long.Parse(value.ToString());
						}
						value = entry.GetField("is_new");
						if(value != null && value.ToString() != null)
						{
							// bool.Parse accepts "true" in any case and throws on text such as
							// "1".
							reportData.m_IsNew = bool.Parse(value.ToString());
						}
						value = entry.GetField("subject");
						if(value != null && value.ToString() != null)
						{
							reportData.m_Title = value.ToString();
						}
						report.Add(reportData);
					}
				}
				index++;
			}
		}
	}

	public class ReportDetailData
	{
		public long m_ReportAt;

		public string m_Title;

		public string m_Body;

		/// <summary>
		/// There is no constructor, so the fields hold their type defaults (0 and null) until Init
		/// is called.
		/// </summary>
		public void Init()
		{
			this.m_ReportAt = -1L;
			this.m_Title = string.Empty;
			this.m_Body = string.Empty;
		}

		/// <summary>
		/// Unlike the list parsers, this one never creates an instance. The caller must pass a
		/// non-null report whenever the key is present.
		/// </summary>
		public static void ParseReportDetailData(JsonData json, ref PvpStatusManager.ReportDetailData report)
		{
			JsonData detail = JsonDataExtensions.GetField(json, "PvpReportData");
			if(detail == null)
			{
				return;
			}
			if(detail.GetJsonType() == JsonType.None)
			{
				return;
			}
			JsonData value = detail.GetField("report_at");
			if(value != null && value.ToString() != null)
			{
				report.m_ReportAt = long.Parse(value.ToString());
			}
			value = detail.GetField("subject");
			if(value != null && value.ToString() != null)
			{
				report.m_Title = value.ToString();
			}
			value = detail.GetField("body");
			if(value != null && value.ToString() != null)
			{
				report.m_Body = value.ToString();
			}
		}
	}

	public class OpenData
	{
		private struct DateData
		{
			public string m_RaidID;

			public long m_StartAt;

			public long m_EndAt;

			public DateData(string id, long start, long end)
			{
				this.m_RaidID = id;
				this.m_StartAt = start;
				this.m_EndAt = end;
			}
		}

		public int m_OpenRaidIdx;

		/// <summary>
		/// Raid windows kept in server order. The indices stored in m_OpenRaidIdx point into this
		/// list.
		/// </summary>
		private List<PvpStatusManager.OpenData.DateData> m_RaidList = new List<PvpStatusManager.OpenData.DateData>();

		public OpenData()
		{
			this.m_OpenRaidIdx = -1;
		}

		public void ParseJson(JsonData json)
		{
			// The index is reset with the list so it never points past a shorter list after a
			// reparse.
			this.m_OpenRaidIdx = -1;
			this.m_RaidList.Clear();
			int index = 0;
			// json is read as an array, and each element is expected to be a non-null object.
			int count = json.Count;
			while(index < count)
			{
				JsonData entry = json[index];
				// A missing field falls back to id "1" and a 0..0 window. long.Parse throws on a
				// start_at or end_at that is not numeric.
				string id = "1";
				string start = "0";
				string end = "0";
				JsonData value = entry.GetField("raid_id");
				if(value != null)
				{
					id = value.ToString();
				}
				value = entry.GetField("start_at");
				if(value != null)
				{
					start = value.ToString();
				}
				value = entry.GetField("end_at");
				if(value != null)
				{
					end = value.ToString();
				}
				this.m_RaidList.Add(new PvpStatusManager.OpenData.DateData(id, long.Parse(start), long.Parse(end)));
				index++;
			}
		}

		/// <summary>
		/// Returns the first window that contains the current game time. If windows overlap, the
		/// earlier one in the list wins. An empty list gives -1.
		/// </summary>
		public int GetOpenRaidIdx()
		{
			int count = this.m_RaidList.Count;
			long nowTime = GameTimer.GetNowTime();
			for(int i = 0; i < count; i++)
			{
				if(this.IsRaidOpen(i, nowTime))
				{
					return i;
				}
			}
			return -1;
		}

		public bool IsRaidOpen(int idx, long nowTime)
		{
			// Both bounds are inclusive. With start 100 and end 200, now = 200 counts as open and
			// 201 does not.
			return nowTime >= this.m_RaidList[idx].m_StartAt && nowTime <= this.m_RaidList[idx].m_EndAt;
		}
	}

	public class TeamData
	{
		public int m_BlueWinCount;

		public int m_RedWinCount;

		public TeamData()
		{
			this.m_BlueWinCount = 0;
			this.m_RedWinCount = 0;
		}
	}

	/// <summary>
	/// Implicit values NONE=0, RED=1, BLUE=2 are what the team_id cast in ParseRankingDataList
	/// relies on.
	/// </summary>
	public enum TEAM
	{
		NONE,
		RED,
		BLUE
	}
}
