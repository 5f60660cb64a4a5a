using UnityEngine;

/// <summary>
/// 出撃設定
/// The settings the menus fill before a battle and the battle reads back through
/// BattleSetting.instance: battle type, mission/stage/story ids, the party and its deployment,
/// the mission result and the resume point. SaveData is the part BattleSave, RaidBattleSave and
/// ResultSave write, so a suspended battle or result can be restored after a restart.
/// </summary>
public class BattleSetting
{
	//	パーティ数・部隊の人数（PartyUnitManagerの team_index 1..5 / unit_index 1..5）
	public const int PARTY_MAX = 5;
	public const int UNIT_MAX = 5;

	/// <summary>
	/// 戦闘の種類
	/// </summary>
	public enum BATTLE_TYPE
	{
		MISSION = 0,	//	通常ミッション
		STORY,			//	ストーリー
		RAID,			//	レイド
		PVP,			//	対人戦
	}

	/// <summary>
	/// 復帰の種類（BattleSave.Save に渡される、どこから再開するか）
	/// </summary>
	public enum RESUME_TYPE
	{
		NONE = 0,		//	復帰なし
		BATTLE_START,	//	出撃直後（配置から）
		IN_BATTLE,		//	戦闘中
		BATTLE_CLEAR,	//	クリア後
		CONTINUE,		//	コンティニュー待ち
	}

	/// <summary>
	/// ミッション一覧の種類（どのタブから出撃したか）
	/// </summary>
	public enum MISSION_TYPE
	{
		NONE = 0,
		STORY,
		EVENT,
	}

	/// <summary>
	/// 戦闘結果. NONE is 0 because callers compare the result with 0 for "no result yet".
	/// </summary>
	public enum MISSION_RESULT
	{
		NONE = 0,
		WIN,
		LOSE,
		VICTORY,	//	PvPの勝利
	}

	/// <summary>
	/// 保存用データ. Plain fields only (no Vector2), so the save serializer can write it; the
	/// deployments are not part of it because they come back from the server with the party data.
	/// </summary>
	public class SaveData
	{
		public int m_BattleType;
		public int m_MissionType;
		public int m_MissionId;
		public int m_StageId;
		public int m_StoryId;
		public int m_StoryIndex;
		public int m_PartyIdx;
		public int m_MissionClear;
		public int m_MissionClearItem;
		public int m_MissionCost;
		public bool m_IsMissionTimeLimit;
		public bool m_IsRaidFirstAtk;
		public bool m_IsAutoBattle;
		public bool m_BuyNothing;
		public int m_MissionResult;
		public int m_resumeType;
	}

	private static BattleSetting s_Instance = null;

	public static BattleSetting instance
	{
		get
		{
			if( s_Instance == null )
			{
				s_Instance = new BattleSetting();
			}
			return s_Instance;
		}
	}

	//	戦闘
	public BATTLE_TYPE		m_BattleType		= BATTLE_TYPE.MISSION;
	public MISSION_TYPE		m_MissionType		= MISSION_TYPE.NONE;
	public int				m_MissionId			= 0;
	public int				m_StageId			= 0;
	public int				m_StoryId			= 0;
	public int				m_StoryIndex		= -1;		//	-1:章を選んでいない
	public int				m_PartyIdx			= 0;

	//	クリア条件
	public int				m_MissionClear		= 0;		//	StageCreater.StageBaseInfo.StageClearType
	public int				m_MissionClearItem	= 0;
	public bool				m_IsMissionTimeLimit = false;
	public int				m_MissionCost		= 0;

	//	状態
	public bool				m_IsRaidFirstAtk	= false;
	public bool				m_IsAutoBattle		= false;
	public bool				m_BuyNothing		= false;	//	コンティニューで何も買っていない
	public bool				m_ResultVia			= false;	//	リザルトを経由してメニューに戻る
	public MISSION_RESULT	m_MissionResult		= MISSION_RESULT.NONE;
	public RESUME_TYPE		m_resumeType		= RESUME_TYPE.NONE;

	//	配置（部隊ごとの陣地、部隊ごと・機体ごとの位置）
	public Vector2[]		m_CampDeployment		= new Vector2[PARTY_MAX];
	public Vector2[,]		m_UnitBattleDeployment	= new Vector2[PARTY_MAX, UNIT_MAX];

	//	サウンドの事前読み込み対象（チュートリアルでは先頭のBGMだけ読む）
	public Sound.BGM[]		BGMListForSetup		= new Sound.BGM[] { Sound.BGM.BATTLE };

	//	最後に作ったセーブデータ
	public SaveData			saveData			= new SaveData();

	public BattleSetting()
	{
		Clear();
		StoryClear();
		ResetDeployment();
	}

	/// <summary>
	/// 戦闘の設定を初期化する. The story selection (StoryClear), the party, the deployment and the
	/// "came through the result" flag are kept: the mission list reads them after this.
	/// </summary>
	public void Clear()
	{
		m_BattleType			= BATTLE_TYPE.MISSION;
		m_MissionId				= 0;
		m_StageId				= 0;
		m_MissionClear			= 0;
		m_MissionClearItem		= 0;
		m_IsMissionTimeLimit	= false;
		m_MissionCost			= 0;
		m_IsRaidFirstAtk		= false;
		m_IsAutoBattle			= false;
		m_BuyNothing			= false;
		m_MissionResult			= MISSION_RESULT.NONE;
		m_resumeType			= RESUME_TYPE.NONE;
	}

	/// <summary>
	/// 選んでいた章を忘れる（ミッション一覧は章の一覧から開く）
	/// </summary>
	public void StoryClear()
	{
		m_MissionType	= MISSION_TYPE.NONE;
		m_StoryId		= 0;
		m_StoryIndex	= -1;
	}

	/// <summary>
	/// 初期配置. Used only until the party data from the server (PartyUnitManager.ParseJson) fills
	/// the real positions; the unit offsets reuse the ones PartyUnitManager.StringifyJsonArray has.
	/// </summary>
	private void ResetDeployment()
	{
		Vector2[] unitDefault = new Vector2[]
		{
			new Vector2(    0, -240 ),
			new Vector2(  150, -200 ),
			new Vector2( -150, -200 ),
			new Vector2(  150,  -50 ),
			new Vector2( -150,  -50 ),
		};
		for( int p = 0; p < PARTY_MAX; p++ )
		{
			m_CampDeployment[p] = new Vector2( 0, -400 );
			for( int u = 0; u < UNIT_MAX; u++ )
			{
				m_UnitBattleDeployment[p, u] = unitDefault[u];
			}
		}
	}

	/// <summary>
	/// 現在の設定から保存用データを作り直す（saveData は新しいオブジェクトになる）
	/// </summary>
	public void UpdateSaveData()
	{
		SaveData data = new SaveData();
		data.m_BattleType			= (int)m_BattleType;
		data.m_MissionType			= (int)m_MissionType;
		data.m_MissionId			= m_MissionId;
		data.m_StageId				= m_StageId;
		data.m_StoryId				= m_StoryId;
		data.m_StoryIndex			= m_StoryIndex;
		data.m_PartyIdx				= m_PartyIdx;
		data.m_MissionClear			= m_MissionClear;
		data.m_MissionClearItem		= m_MissionClearItem;
		data.m_MissionCost			= m_MissionCost;
		data.m_IsMissionTimeLimit	= m_IsMissionTimeLimit;
		data.m_IsRaidFirstAtk		= m_IsRaidFirstAtk;
		data.m_IsAutoBattle			= m_IsAutoBattle;
		data.m_BuyNothing			= m_BuyNothing;
		data.m_MissionResult		= (int)m_MissionResult;
		data.m_resumeType			= (int)m_resumeType;
		saveData = data;
	}

	/// <summary>
	/// 保存用データから設定を戻す. A null (nothing saved) leaves the settings as they are.
	/// </summary>
	public void RestoreSaveData( SaveData data )
	{
		if( data == null )
		{
			return;
		}
		m_BattleType			= (BATTLE_TYPE)data.m_BattleType;
		m_MissionType			= (MISSION_TYPE)data.m_MissionType;
		m_MissionId				= data.m_MissionId;
		m_StageId				= data.m_StageId;
		m_StoryId				= data.m_StoryId;
		m_StoryIndex			= data.m_StoryIndex;
		m_PartyIdx				= data.m_PartyIdx;
		m_MissionClear			= data.m_MissionClear;
		m_MissionClearItem		= data.m_MissionClearItem;
		m_MissionCost			= data.m_MissionCost;
		m_IsMissionTimeLimit	= data.m_IsMissionTimeLimit;
		m_IsRaidFirstAtk		= data.m_IsRaidFirstAtk;
		m_IsAutoBattle			= data.m_IsAutoBattle;
		m_BuyNothing			= data.m_BuyNothing;
		m_MissionResult			= (MISSION_RESULT)data.m_MissionResult;
		m_resumeType			= (RESUME_TYPE)data.m_resumeType;
		saveData				= data;
	}
}
