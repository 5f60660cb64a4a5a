/*
 * Builds the chapter and mission lists shown to the player from the chapter and mission master
 * tables, filtered by the player's progress. The Parse methods fill static progress lists from
 * server JSON that every table instance shares, and Load reads them, so they are parsed first for
 * the filtering to apply; with no progress loaded every id counts as CLEAR. Story and event tables
 * call LoadMission with their own id bounds, and chapter story states live in PlayerPrefs under
 * "story_" plus the chapter id.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッションの基本データ
/// </summary>
public class StoryMissionData
{
	public int id;
	public int prologue_id;
	public int epilogue_id;
	public MissionTableBase.STATUS status;
	/// <summary>
	/// Filled by LoadMission with the chapter's missions that pass the status and id filters.
	/// </summary>
	public List<MissionData> mission_list = new List<MissionData>();
	/// <summary>
	/// Counts every mission row of the chapter in the master table, ignoring status and id bounds,
	/// so it can exceed mission_list.Count.
	/// </summary>
	public int all_mission_num;
	public long start_time;
	public long end_time;
	public string banner_image_id;
}
public class MissionData
{
	public const int ITEM_NUM = 3;
	public int id;
	public int cost;
	public int clear;
	public string clear_item_lable;
	public MissionTableBase.STATUS status;
	public bool last;
	public int stage;
	public int clear_item;
	public bool time_limit;
}

/// <summary>
/// ミッションのテーブル
/// </summary>
public class MissionTableBase
{
	/// <summary>
	/// NONE is also the default value, so an id missing from loaded progress, or an entry with no
	/// status field, reads as NONE and is skipped by LoadMission.
	/// </summary>
	public enum STATUS
	{
		NONE	= 0,
		NEW			,
		HALFWAY		,
		CLEAR		,
	}

	public enum STORY_STATE
	{
		NONE_PROLOGUE	= 0,
		FINISH_PROLOGUE,
		FINISH_EPILOGUE,
		NOT_EXIST,
	}

	/// <summary>
	/// Per instance, unlike the static progress lists below, so story and event tables keep
	/// separate chapter lists over shared progress.
	/// </summary>
	protected List<StoryMissionData> m_MissionTable = new List<StoryMissionData>();
	// チャプターの進行状況
	protected static List<ClearData> m_ChapterClearData = new List<ClearData>();
	// ミッションの進行状況
	protected static List<ClearData> m_MissionClearData = new List<ClearData>();
	// イベントの開催時間管理
	protected static List<HoldingData> m_EventHoldingChapterData = new List<HoldingData>();

	public class ClearData
	{
		public int id;
		public STATUS status;
	}

	public class HoldingData
	{
		public int id;
		public long start_time;
		public long end_time;
	}


	public virtual bool Load() { return false; }

	/// <summary>
	/// ミッションのリストを作る
	/// 時間表記は"2013/5/8 13:00:00"
	/// </summary>
	protected bool LoadMission(int chapter_min, int chapter_max, int mission_min, int mission_max, bool is_event=false)
	{
		// Rebuilds the list from scratch; bounds are exclusive, so the story bounds 0 and 2000
		// admit chapters 1 to 1999.
		m_MissionTable.Clear();
		
		M_chapter[] M_chapter_table		= ParameterM_chapter.Get();
		M_mission[] M_mission_table		= ParameterM_mission.Get();

		for(int nCnt=0; nCnt<M_chapter_table.Length; nCnt++)
		{
			int id = int.Parse(M_chapter_table[nCnt].id);
			
			//開始状態を取得
			STATUS status	= GetCapterStatus(id);
			
			// Chapters with no progress entry are left out, unless no chapter progress is loaded
			// at all.
			if(status == STATUS.NONE)
			{
				continue;
			}
			
			if(id > chapter_min && id < chapter_max)
			{
				StoryMissionData tmp = new StoryMissionData();
				
				tmp.id					= id;
				tmp.prologue_id			= int.Parse(M_chapter_table[nCnt].prologue_story_file_id);
				tmp.epilogue_id			= int.Parse(M_chapter_table[nCnt].epilogue_story_file_id);
				tmp.banner_image_id		= M_chapter_table[nCnt].banner_image_id;
				
				// Event chapters take their window from the holding data and are dropped when no
				// window is open now.
				if( is_event == true ) {
					HoldingData hd = null;
					hd = GetHolding(id);
					if( hd == null ) {
						continue;
					}
					tmp.start_time = hd.start_time;
					tmp.end_time   = hd.end_time;
				}
				else {
					// A story chapter keeps start and end time 0 unless both master fields are set
					// to something other than "-1".
					if( M_chapter_table[nCnt].single_start_at != "-1" && M_chapter_table[nCnt].single_end_at != "-1" ) {
						tmp.start_time	= GetUnixTime(M_chapter_table[nCnt].single_start_at);
						tmp.end_time	= GetUnixTime(M_chapter_table[nCnt].single_end_at);
					}
				}

				tmp.status				= status;

				m_MissionTable.Add(tmp);
			}
		}

		// Each chapter kept above gathers the missions whose chapter_id matches it, whose id lies
		// strictly inside the mission bounds and whose status is not NONE.
		for(int nCnt=0; nCnt<m_MissionTable.Count; nCnt++)
		{
			for(int nCnt2=0; nCnt2<M_mission_table.Length; nCnt2++) {
				
				int id = int.Parse(M_mission_table[nCnt2].id);
				
				//開始状態を取得
				STATUS status	= GetMissionStatus(id);
				
				if(status == STATUS.NONE)
				{
					continue;
				}
				
				if(	id > mission_min && id < mission_max && 
				   m_MissionTable[nCnt].id == int.Parse(M_mission_table[nCnt2].chapter_id)) {
					
					MissionData missiondata = new MissionData();
					
					missiondata.id			= id;
					missiondata.cost		= int.Parse(M_mission_table[nCnt2].consume_energy);
					missiondata.status	 	= status;
					// An empty condition text or item id becomes 0; last is true for any
					// epilogue_flag other than empty or "0", and time_limit is true for any value
					// but "-1".
					missiondata.clear		= M_mission_table[nCnt2].condition_text_id != string.Empty ? int.Parse(M_mission_table[nCnt2].condition_text_id) : 0;
					missiondata.last		= (M_mission_table[nCnt2].epilogue_flag == string.Empty || M_mission_table[nCnt2].epilogue_flag == "0") ? false : true;
					missiondata.stage		= int.Parse(M_mission_table[nCnt2].map_set);
					missiondata.clear_item	= M_mission_table[nCnt2].condition_item_id != string.Empty ? int.Parse(M_mission_table[nCnt2].condition_item_id) : 0;
					missiondata.time_limit	= M_mission_table[nCnt2].time_limit != "-1";

					m_MissionTable[nCnt].mission_list.Add(missiondata);
				}
			}
		}

		for(int nCnt=0; nCnt<m_MissionTable.Count; nCnt++)
		{
			m_MissionTable[nCnt].all_mission_num = 0;
			for(int nCnt2=0; nCnt2<M_mission_table.Length; nCnt2++) {
				if(m_MissionTable[nCnt].id == int.Parse(M_mission_table[nCnt2].chapter_id)) {
					m_MissionTable[nCnt].all_mission_num++;
				}
			}
		}
		
		return m_MissionTable.Count > 0;
	}
	
	protected static long GetUnixTime(string date_time)
	{
		// A value without a slash is already Unix seconds; otherwise it is parsed as a date, so
		// "1970/1/1 0:01:00" yields 60.
		if(!date_time.Contains("/"))
		{
			return long.Parse(date_time);
		}
		
		System.DateTime	unix_start	= new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		System.DateTime	d_now		= System.DateTime.Parse(date_time);
		return (long)(d_now - unix_start).TotalSeconds;
	}

	public static bool IsHolding(long start_time, long end_time) {
		if(!GameTimer.IsUseableServerTime()) {
			return false;
		}
		
		long now = GameTimer.GetNowTime();
		
		// Both ends are inclusive: with start 100 and end 200, now 200 is held and now 201 is not.
		if(now < start_time || now > end_time) {
			return false;
		}
		return true;
	}

	protected STATUS GetCapterStatus(int id)
	{
		// An empty progress list means none was parsed yet, and every chapter is treated as CLEAR.
		if(m_ChapterClearData.Count <= 0)
		{
			return STATUS.CLEAR;
		}
	
		for(int i=0; i<m_ChapterClearData.Count; i++)
		{
			if(m_ChapterClearData[i].id == id)
			{
				return m_ChapterClearData[i].status;
			}
		}
		
		return STATUS.NONE;
	}
	
	public static STATUS GetMissionStatus(int id)
	{
		// Same rule as the chapter lookup: no mission progress means CLEAR, an unlisted id means
		// NONE.
		if(m_MissionClearData.Count <= 0)
		{
			return STATUS.CLEAR;
		}
		
		for(int i=0; i<m_MissionClearData.Count; i++)
		{
			if(m_MissionClearData[i].id == id)
			{
				return m_MissionClearData[i].status;
			}
		}
		
		return STATUS.NONE;
	}
	
	protected HoldingData GetHolding(int id) {
		for( int i = 0; i < m_EventHoldingChapterData.Count; ++i ) {
			if( m_EventHoldingChapterData[i].id == id &&
			    IsHolding(m_EventHoldingChapterData[i].start_time, m_EventHoldingChapterData[i].end_time ) ) {
				return m_EventHoldingChapterData[i];
			}
		}
		return null;
	}

	public StoryMissionData Get(int idx)
	{
		// An idx at or past Count logs an error and returns a fresh empty StoryMissionData rather
		// than null.
		if(idx < m_MissionTable.Count)
		{
			return m_MissionTable[idx];
		}
		
		Debug.LogError("MissionTable Get: invalid idx" + idx );
		return new StoryMissionData();
	}
	
	public int Length()
	{
		return m_MissionTable.Count;
	}
	
	public static void ParseChapterClear(JsonData ChapterClear)
	{
		// Progress is replaced, not merged, on each parse.
		m_ChapterClearData.Clear();
		ParseClearData("chapter_id", ChapterClear, ref m_ChapterClearData, true);
	}

	public static void ParseMissionClear(JsonData MissionClear)
	{
		m_MissionClearData.Clear();
		ParseClearData("mission_id", MissionClear, ref m_MissionClearData, false);
	}
	
	
	private static void ParseClearData(string id_name, JsonData ClearData, ref List<ClearData> list, bool story_state )
	{
		if(ClearData != null && ClearData.GetJsonType() != JsonType.None)
		{
			int json_data_count	= ClearData.Count;
			for(int i=0; i<json_data_count; i++)
			{
				JsonData data	= ClearData[i];
				
				if(data != null && data.GetJsonType() != JsonType.None)
				{
					ClearData tmp	= new ClearData();
					
					JsonData wk = data.GetField( id_name );
					if(wk != null && wk.ToString() != null)
					{
						tmp.id	= int.Parse(wk.ToString());
					}
					
					wk = data.GetField("status");
					if(wk != null && wk.ToString() != null)
					{
						// Server strings new, halfway and clear map to NEW, HALFWAY and CLEAR; for
						// chapters they also seed the story state as NONE_PROLOGUE,
						// FINISH_PROLOGUE or FINISH_EPILOGUE.
						if(wk.ToString() == "new")
						{
							tmp.status	= STATUS.NEW;
							if( story_state ) {
								AddStoryState( tmp.id, STORY_STATE.NONE_PROLOGUE );
							}
						}
						else if(wk.ToString() == "halfway")
						{
							tmp.status	= STATUS.HALFWAY;
							if( story_state ) {
								AddStoryState( tmp.id, STORY_STATE.FINISH_PROLOGUE );
							}
						}
						else if(wk.ToString() == "clear")
						{
							tmp.status	= STATUS.CLEAR;
							if( story_state ) {
								AddStoryState( tmp.id, STORY_STATE.FINISH_EPILOGUE );
							}
						}
						else
						{
							// An unknown status string counts as NEW but seeds no story state.
							tmp.status	= STATUS.NEW;
						}
					}
					
					// Entries with id 0 or below, including those with no id field, are dropped.
					if(tmp.id > 0)
					{
						list.Add(tmp);
					}
				}
			}
			PlayerPrefs.Save();
		}
	}


	/// <summary>
	/// Replaces the event windows with the chapter_id, start_at and end_at of each entry; times
	/// must already be Unix seconds, missing ones stay 0, and entries with id 0 or below are
	/// dropped.
	/// </summary>
	public static void ParseEventHoldingChapter(JsonData EventHoldingChapter) {
		m_EventHoldingChapterData.Clear();
		if(EventHoldingChapter != null && EventHoldingChapter.GetJsonType() != JsonType.None) {
			int json_data_count	= EventHoldingChapter.Count;
			for(int i=0; i<json_data_count; i++) {
				JsonData data	= EventHoldingChapter[i];
				if(data != null && data.GetJsonType() != JsonType.None) {
					HoldingData tmp	= new HoldingData();
					JsonData wk = data.GetField( "chapter_id" );
					if(wk != null && wk.ToString() != null) {
						tmp.id	= int.Parse(wk.ToString());
					}
					wk = data.GetField( "start_at" );
					if(wk != null && wk.ToString() != null) {
						tmp.start_time	= long.Parse(wk.ToString());
					}
					wk = data.GetField( "end_at" );
					if(wk != null && wk.ToString() != null) {
						tmp.end_time	= long.Parse(wk.ToString());
					}
					if(tmp.id > 0) {
						m_EventHoldingChapterData.Add(tmp);
					}

				}
			}
		}
	}

	private static void AddStoryState( int story_id, STORY_STATE state ) {
		// Seeds a state only when none is stored, so a state saved by SetStoryState survives later
		// parses; saving is left to ParseClearData.
		if(!PlayerPrefs.HasKey("story_"+story_id)) {
			PlayerPrefs.SetInt("story_" + story_id, (int)state);
		}
	}

	public static STORY_STATE GetStoryState( int story_id ) {
		if(PlayerPrefs.HasKey("story_"+story_id)) {
			return (STORY_STATE)PlayerPrefs.GetInt("story_" + story_id);
		}
		return STORY_STATE.NOT_EXIST;
	}

	public static void SetStoryState( int story_id, STORY_STATE state ) {
		PlayerPrefs.SetInt("story_" + story_id, (int)state);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// ミッションクリア条件の名前を作り出す
	/// </summary>
	public static string GetMissionClearName( int clear_type, int clear_item, bool time_limit )
	{
		string limit = time_limit ? StringTable.Instance.GetText("clear_name_time") : string.Empty;
		
		// The label key comes from BattleSetting.instance.m_MissionClear padded to three digits,
		// so clear type 2 reads "clear_name_002"; ItemGet also passes m_MissionClearItem, and
		// other types give empty text.
		switch((StageCreater.StageBaseInfo.StageClearType)BattleSetting.instance.m_MissionClear) {
		case StageCreater.StageBaseInfo.StageClearType.AllEnemyDead:
		case StageCreater.StageBaseInfo.StageClearType.EnemyCampDead:
		case StageCreater.StageBaseInfo.StageClearType.BossEnemyDead:
			return StringTable.Instance.GetFormat("clear_name_" + string.Format("{0:000}", BattleSetting.instance.m_MissionClear), limit);
			
		case StageCreater.StageBaseInfo.StageClearType.ItemGet:
			string param = BattleSetting.instance.m_MissionClearItem.ToString();
			return StringTable.Instance.GetFormat("clear_name_" + string.Format("{0:000}", BattleSetting.instance.m_MissionClear), limit, param);
		}
		
		return string.Empty;
	}
}

public class StoryMissionTable :  MissionTableBase
{
	private const int CHAPTER_ID_MIN	= 0;
	private const int CHAPTER_ID_MAX	= 2000;
	private const int MISSION_ID_MIN	= 10000;
	private const int MISSION_ID_MAX	= 20000;
	
	/// <summary>
	/// ミッションのリストを作る
	/// </summary>
	public override bool Load()
	{
		return LoadMission(CHAPTER_ID_MIN, CHAPTER_ID_MAX, MISSION_ID_MIN, MISSION_ID_MAX );
	}
	/// <summary>
	/// チュートリアル用の特殊エピローグのIDを返す
	/// </summary>
	public static int GetTutorialEpilogue()
	{
		// Offsets the default attribute id by 99, so attribute 1 gives epilogue 100.
		return UserStatusManager.GetDefaultAttrId() + 99;
	}
}

public class EventMissionTable :  MissionTableBase
{
	/// <summary>
	/// Exclusive bounds: events cover chapters 2001 to 999998 and missions 20001 to 9999998.
	/// </summary>
	private const int CHAPTER_ID_MIN	= 2000;
	private const int CHAPTER_ID_MAX	= 999999;
	private const int MISSION_ID_MIN	= 20000;
	private const int MISSION_ID_MAX	= 9999999;
	
	/// <summary>
	/// ミッションのリストを作る
	/// </summary>
	public override bool Load()
	{
		return LoadMission(CHAPTER_ID_MIN, CHAPTER_ID_MAX, MISSION_ID_MIN, MISSION_ID_MAX, true );
	}

	public int GetEventStoryNum() {
		return m_MissionTable.Count;
	}

	public bool IsEventExist( int chapter_id ) {
		// Checks only chapters kept by the last Load, so an event outside its window reads as
		// absent.
		for( int i = 0; i < GetEventStoryNum(); ++i ) {
			if( m_MissionTable[i].id == chapter_id ) {
				return true;
			}
		}
		return false;
	}
}
