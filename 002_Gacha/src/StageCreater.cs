/*
 * Builds a battle stage in Unity from static stage data. ReadStageData fills static lists from
 * StageDataIO, and the Set methods supply the party, drops and field items; a component instance
 * then turns all of this into scene objects. CreateStart or RestoreStart arms a step counter, and
 * Update advances it once per frame. The steps resolve the map and time limit, overwrite robot
 * stats from parameter tables, start asynchronous asset bundle loads into prefab dictionaries, and
 * poll until every pending entry is filled or removed. They then instantiate players, enemies,
 * camps, raid bosses, NPCs, item boxes and event points. Stage data must be in place before
 * CreateStart, and IsCreateComplete turns true only after the last step has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ステージ生成クラス
public class StageCreater : MonoBehaviour {
#region Define
	// ステージ情報
	public class StageBaseInfo {
		/// <summary>
		/// Clear conditions a stage can use. blank is the last member and marks the count instead
		/// of naming a real condition.
		/// </summary>
		public enum StageClearType {
			AllEnemyDead,
			EnemyCampDead,
			BossEnemyDead,	// ボスだけ
			ItemGet,		// アイテム獲得
			blank,
		}
		/// <summary>
		/// Number of real clear types. blank sits after the four real members, so its int value, 4,
		/// equals their count.
		/// </summary>
		public static int StageClearTypeMax = (int)StageClearType.blank;
		public StageClearType stageClearType;	// クリアタイプ
		public string mapName = string.Empty;	// マップ名
		public int playerExp = 0;				// プレイヤー経験値
		public int pilotExp = 0;				// パイロット経験値
		public int money = 0;					// お金
		/// <summary>
		/// Negative means unset. Update step 1 writes it from the mission table, then from the PVP
		/// common parameter, and the raid parameter step can write it again, so the last write that
		/// applies wins.
		/// </summary>
		public float stageTime = -1f;			// 制限時間
		/// <summary>
		/// Ground-plane bounds filled by StageDataIO.Read; this class only stores them for readers
		/// of GetStageBaseInfo.
		/// </summary>
		public float stageMaxX = 0f;			// ステージ範囲 x 
		public float stageMinX = 0f;			// ステージ範囲 x
		public float stageMaxZ = 0f;			// ステージ範囲 z
		public float stageMinZ = 0f;			// ステージ範囲 z
	}
	/// <summary>
	/// One shared instance, reassigned through ref by StageDataIO.Read. The static getter hands out
	/// this same object, so callers see later changes rather than a copy.
	/// </summary>
	static StageBaseInfo BaseInfo = new StageBaseInfo();			// ステージ情報

	/// <summary>
	/// Per-battle extras set from outside through SetStageSubInfo. They are carried across a
	/// restore in SaveData and read when raid parameters and raid start HP are applied.
	/// </summary>
	public class StageSubInfo {
		public float moneyAdd = 1f;					// お金ブースト
		public int raidLevel = 1;					// レイドレベル
		/// <summary>
		/// Copied as is into each BattleEnemyRobo.RareRaidHpOnStart and BattleRaidRobo.HpOnStart
		/// when those robots are created; -1 is the default.
		/// </summary>
		public int raidHpOnStart = -1;				// レイド開始時HP(超激固有)
       public float raidDamageRate = 1f;           // レイドボスダメージ倍率
	}
	static StageSubInfo SubInfo = new StageSubInfo();				// ステージサブ情報

	// ステージカメラ情報
	public class StageCameraInfo {
		/// <summary>
		/// Both pairs lie on the ground plane, and the Y members are used as world z. Player robots
		/// and the player camp are offset by lookX and lookY, PVP enemies by the negated values.
		/// Step 5 moves the battle camera to posX and posY.
		/// </summary>
		public float posX = 0f;						// ステージ制限位置
		public float posY = 0f;						// ステージ制限位置
		public float lookX = 0f;						// ステージ制限向き
		public float lookY = 0f;						// ステージ制限向き
	}
	static StageCameraInfo CameraInfo = new StageCameraInfo();		// ステージカメラ情報

	/// <summary>
	/// Placement data shared by stage objects. posY is the ground-plane z coordinate and angle is a
	/// yaw in degrees around the up axis, as turned into Quaternion.AngleAxis wherever objects are
	/// placed.
	/// </summary>
	[Serializable]
	public class StageObjectInfo {
		public float posX = 0;
		public float posY = 0;
		public float angle = 0;
	}
	/// <summary>
	/// Placed by SetEventPointToStage. Points of type Event go to BattleManager.EventPointList, and
	/// every other type goes to DestPointList.
	/// </summary>
	public class EventPointInfo : StageObjectInfo {
		public BattleEventPoint.PointType pointType;
		public int id;
		public float radius;
	}
	/// <summary>
	/// Layout entry for one field item box. In normal battles an entry is placed only when an
	/// ItemBoxToStageInfo with the same groupId exists, and that entry overwrites boxType, catId,
	/// num and rarity. In PVP-system battles every entry is placed, with values derived from its
	/// box type.
	/// </summary>
	public class ItemBoxInfo : StageObjectInfo {
		public BattleItemBox.BoxType boxType = BattleItemBox.BoxType.Copper;	// タイプ
		public int phase = -1;													// 出現フェーズ
		public int groupId = 0;													// グループ
		public int num = 0;														// 個数
		public bool clearFlag = false;											// ステージクリアに必要なアイテムか
		public int catId = 0;													// アイテムのカテゴリー
		public int rarity = 0;													// アイテム(武器など)のレアリティ
		public BattleItemBox.ReinforceType reinforceType = 0;					// 増援タイプ
		public int reinforceValue = 0;											// 増援出現用フラグ（0:出現時に判定する、1以上:この値と等しいときに出す）
		public int attachEnemyId = -1;											// 重なって表示するID
		public BattleItemBox.ReinforceCameraType reinforceCamera = BattleItemBox.ReinforceCameraType.Spot;			// スポット or 引き戻し
	}
	/// <summary>
	/// Contents for one group of boxes, matched to ItemBoxInfo by groupId. boxType holds the int
	/// value of BattleItemBox.BoxType and is cast back when applied.
	/// </summary>
	public class ItemBoxToStageInfo {
		public int groupId;
		public int boxType;
		public int catId;
		public int rarity;
		public int num = 1;
	}
	/// <summary>
	/// Camp HP and heal stock. Both the base and the current values of BattleCamp are set from
	/// these, so a new camp starts full.
	/// </summary>
	public class CampInfo : StageObjectInfo {
		public int hp;
		public int healStock;
	}
	/// <summary>
	/// Enemy camp whose id is matched against the index column of mission_enemy_camp rows, which
	/// then replace its hp.
	/// </summary>
	public class EnemyCampInfo : CampInfo {
		public int id;
		public bool isLocalPVPUser;
	}
	/// <summary>
	/// Robot settings shared by players, enemies and NPCs, consumed by SetRoboToStage. posX and
	/// posY are relative to the camera look point for player-side robots and absolute for enemies
	/// and NPCs.
	/// </summary>
	[Serializable]
	public class RoboInfo : StageObjectInfo {
		public BattleRoboModel.RoboModelType roboType;																		// 機体タイプ
		public BattleRobo.RoboAttackType attackType;																		// 攻撃タイプ(近接,銃撃,砲撃)
		/// <summary>
		/// Negative means no override, and GetAttackInterval supplies the per-weapon default.
		/// attackRange follows the same rule with GetAttackRangeFromType.
		/// </summary>
		public float attackInterval = -1f;																					// 攻撃間隔
		public float attackRange = -1f;																						// 攻撃範囲(float)
		public BattleWeaponModel.WeaponType weaponType;																		// 武器(Knife, Sword, Blade, HandGun, Rifle, MachineGun, Rocket, Grenade, Cannon, Missile)
		public int weaponSubId;																								// 武器サブ
		public int hp;																										// HP
		public int attackDamage;																							// 攻撃力
		public int speed;																									// 速度
		public int pilotId;																									// パイロットID
		public int pilotRarity;																								// パイロットレアリティ
		public int roboId;																									// ロボID
		/// <summary>
		/// -1 means no skill. Mission enemy rows overwrite id and level only with values of 1 or
		/// more, and the level is raised to at least 1 when applied to the robot.
		/// </summary>
		public int roboSkillId = -1;																						// スキルID
		public int roboSkillLevel = -1;																						// スキルレベル
		public float roboSkillTime;																							// スキル発動時間
		public int leaderSkillId = -1;																						// リーダースキルID
		public int leaderSkillLevel = -1;																					// リーダースキルLevel
		public float pilotTechnic = 1f;																						// パイロット技術値
		public float weakAdjust;																							// 属性相性
		public bool isSkillChargeOnStart;																					// スキルチャージゲージ(trueのとき満タンでスタート)
	}
	/// <summary>
	/// Empty subclass used for the player party and, in PVP, for the opposing party as well.
	/// </summary>
	[Serializable]
	public class PlayerRoboInfo : RoboInfo {
	}
	/// <summary>
	/// Enemy robot entry. Its id links it to mission_enemy rows through enemy_index and to
	/// DropItemInfo.enemyId. A raidBossId of 0 or more makes the loader fetch a rare raid model and
	/// lets raid parameter rows replace its stats.
	/// </summary>
	public class EnemyRoboInfo : RoboInfo {
		public int id;																								// Id
		public int dropItemTableId = -1;																			// ドロップアイテムテーブルにセットされているid
		public int groupId = -1;																					// グループID
		public BattleEnemyRobo.ReinforceType reinforceType;															// 増援タイプ
		public int reinforceValue = 0;																				// 増援出現用フラグ（0:出現時に判定する、1以上:この値と等しいときに出す）
		public BattleEnemyRobo.ReinforceCameraType reinforceCamera;													// 増援出現時のカメラ（スポット or 引き戻し）
		public int raidBossId = -1;       // JSON中のRaidBossId
		public bool isBoss;																							// ボスフラグ
		public int dropItemPer;																						// ドロップ確率
		public int playerExp;																						// プレイヤー経験値
		public int pilotExp;																						// パイロット経験値
		public int money;																							// お金
		public BattleEnemyRobo.RestartActionType restartAction;														// 復帰時のアクション
		public int defence;																							// 防御度合
		public bool isLocalPVPUser;                                                                                 // PVPでのshopからのロボットか
		public List<BattleEnemyRobo.AIType> aiList = new List<BattleEnemyRobo.AIType>();							// AI行動流れ
		/// <summary>
		/// Stored as a percentage and divided by 100 when applied, so 25 becomes 0.25 and the
		/// default -1 becomes -0.01.
		/// </summary>
		public int damageMotionRate = -1;																			// ダメージモーション発動率
		public int targetTimeOut = -1;																				// 攻撃ターゲット無効時間
		public List<int> patrolPointList = new List<int>();															// 巡回ポイント
		public float patrolWaitTime;																				// 巡回停止時間
		public float searchRange = -1f;																				// BitterSearch時のみ使用
		public float revengeTime;																					// 報復時間
	}
	/// <summary>
	/// NPC entry. roboId and weaponSubId are derived from roboType and weaponType in
	/// UpdateNpcInfoListByParameterTable, and cutinId supplies the pilot id and rarity.
	/// </summary>
	public class NpcRoboInfo : RoboInfo {
		public int id;																								// id
		public BattleNpcRobo.ReinforceType reinforceType;															// 増援(追加)タイプ
		public int reinforceValue = 0;																				// 増援出現用フラグ（0:出現時に判定する、1以上:この値と等しいときに出す）
		public BattleNpcRobo.ReinforceCameraType reinforceCamera;													// 増援出現時のカメラ（スポット or 引き戻し）
		public int cutinId;																							// カットインID
		public List<BattleNpcRobo.AIType> aiList = new List<BattleNpcRobo.AIType>();								// AI行動流れ
	}
	/// <summary>
	/// Raid boss entry placed by SetRaidRoboToStage with its own model type and dictionary. hp,
	/// attack, defence, speed and both stun values are replaced from the raid parameter row for
	/// this stage and raid level when one exists.
	/// </summary>
	public class RaidRoboInfo : StageObjectInfo {
		public int id;																								// Id
		public int dropItemTableId = -1;																			// ドロップアイテムテーブルにセットされているid
		public int raidBossId = -1;																					// レイドボステーブルにざセットされているid
		public int color;																							// 発光色
		/// <summary>
		/// Default stun cap. It is kept only when no raid parameter row is found for this boss.
		/// </summary>
		public int stunMax = 1000;																					// スタンの最大値
		public int stunResist;																						// スタンの軽減値
		public BattleRaidRobo.RestartActionType restartAction;														// 復帰時のアクション
		public bool isBoss;																							// ボスフラグ
		public int dropItemPer;																						// ドロップ確率
		public int playerExp;																						// プレイヤー経験値
		public int pilotExp;																						// パイロット経験値
		public int money;																							// お金
		public int defence;																							// 防御度合
		public int targetTimeOut = -1;																				// 攻撃ターゲット無効時間
		public BattleRaidBossModel.RoboModelType roboType;															// 機体タイプ
		public BattleRobo.RoboAttackType attackType;																// 攻撃タイプ(近接,銃撃,砲撃)
		public int hp;																								// HP
		public int attackDamage;																					// 攻撃力
		public int speed;																							// 速度
		public List<BattleRaidRobo.AIType> aiList = new List<BattleRaidRobo.AIType>();								// AI行動流れ
		public List<BattleRaidRobo.AttackSet> attackSetList = new List<BattleRaidRobo.AttackSet>();					// 攻撃用設定
		public List<BattleRaidRobo.AttackPattern> attackPatternList = new List<BattleRaidRobo.AttackPattern>();		// 攻撃行動設定
	}
	/// <summary>
	/// Reward override per enemy id. The first entry whose enemyId matches an enemy or raid boss
	/// replaces its exp and money, and a non-zero catId also sets the dropped item category, count
	/// and rarity.
	/// </summary>
	public class DropItemInfo {
		public int enemyId;				// EnemyId入力でドロップが決定します
		public int catId;				// カテゴリーID
		public int rarity;				// レア度
		public int money;				// お金
		public int playerExp;			// プレイヤー経験値
		public int pilotExp;			// パイロット経験値
		public int num = 1;				// 個数
	}

	/// <summary>
	/// Inspector entry mapping a weapon type and a target type to a bullets prefab.
	/// GetBulletsFromWeaponType returns the first entry that matches both.
	/// </summary>
	[Serializable]
	public class WeaponBullets {
		public enum TargetType {
			Single,
			Area,
			blank,
		}
		/// <summary>
		/// Count of real target types, derived from the position of blank in the same way as
		/// StageClearTypeMax.
		/// </summary>
		public static int TargetTypeMax = (int)TargetType.blank;

		public BattleWeaponModel.WeaponType Type;
		public TargetType Target;
		public GameObject Bullets;
	}

	/// <summary>
	/// Layout boxes from StageDataIO and per-group contents from SetFieldItemInfo.
	/// SetItemBoxToStage joins the two by groupId.
	/// </summary>
	static List<ItemBoxInfo> ItemBoxInfoList = new List<ItemBoxInfo>();		// アイテム箱情報リスト
	static List<ItemBoxToStageInfo> ItemBoxToStageList = new List<ItemBoxToStageInfo>();		// ステージに設定されているアイテム箱情報

	/// <summary>
	/// Player camp and party, replaced wholesale by SetPlayerInfo or RestoreSaveData. The first
	/// robot in PlayerInfoList becomes the leader.
	/// </summary>
	static CampInfo PlayerCampInfo = new CampInfo();						// プレイヤー陣地情報
	static List<EnemyCampInfo> EnemyCampInfoList = new List<EnemyCampInfo>();	// 敵陣地情報リスト

	static List<PlayerRoboInfo> PlayerInfoList = new List<PlayerRoboInfo>();	// プレイヤー情報リスト
	/// <summary>
	/// Cleared and refilled by ReadStageData. The parameter-table updates in step 1 change these
	/// entries in place, and their robot and model types also decide which bundles step 2 requests.
	/// </summary>
	static List<EnemyRoboInfo> EnemyInfoList = new List<EnemyRoboInfo>();		// 敵情報リスト
	static List<NpcRoboInfo> NpcInfoList = new List<NpcRoboInfo>();				// Npc情報リスト
	static List<RaidRoboInfo> RaidInfoList = new List<RaidRoboInfo>();			// レイドボス情報リスト

	static List<DropItemInfo> DropItemInfoList = new List<DropItemInfo>();			// ドロップアイテム情報

	static List<EventPointInfo> EventPointInfoList = new List<EventPointInfo>();	// エベントポイント情報

	// PVP
	static List<PlayerRoboInfo> PVPEnemyInfoList = new List<PlayerRoboInfo>();	// 敵情報リスト
	/// <summary>
	/// Opposing PVP party and camp supplied by SetPVPEnemyInfo. Only the camp's hp and heal stock
	/// are read; its position is taken from the player camp data.
	/// </summary>
	static CampInfo PVPEnemyCampInfo = new CampInfo();							// 敵陣地情報

	/// <summary>
	/// Read here only to add context to the warning in GetMissionIdFromStageId.
	/// </summary>
	public static int s_debugMissionId = -1;
	/// <summary>
	/// Each flag is set to whether its list is empty whenever that list is assigned, through the
	/// setters or through a restore.
	/// </summary>
	static bool s_isDropItemEmpty = false;
	static bool s_isFieldItemEmpty = false;
#endregion

	/// <summary>
	/// Scene references set in the inspector. Each SetPrefab is instantiated once per robot of its
	/// kind and must hold the matching robot component among its children.
	/// </summary>
	public GameObject BattleRootObj;
	public BattleManager BattleManager;
	public GameObject PlayerSetPrefab;
	public GameObject EnemySetPrefab;
	public GameObject NpcSetPrefab;
	public GameObject PVPPlayerSetPrefab;
	public GameObject PVPEnemySetPrefab;
	public GameObject PVPCpuServerSetPrefab;
	public GameObject PVPCpuClientSetPrefab;
	public GameObject RaidBossSetPrefab;
	public GameObject CampCirclePrefab;
	public GameObject CampDestroyPrefab;
	public GameObject CampHPGaugePrefab;
	public GameObject EventPointPrefab;
	/// <summary>
	/// Searched in inspector order by GetBulletsFromWeaponType, so an earlier entry hides a later
	/// one with the same weapon and target.
	/// </summary>
	public List<WeaponBullets> BulletsList;
	public BattleRockon MainRockon;
	public List<BattleRockon> SubRockonList;
	public static bool IgnoreParameterTable;

	int m_stageId;
	/// <summary>
	/// Progress of the build driven by Update. 0 idles, including while an error dialog is open; 1
	/// to 5 each run one step; any larger value marks the build complete.
	/// </summary>
	int m_createStep;
	bool m_isComplete;
	/// <summary>
	/// Set by any failed bundle callback. Checked once all pending loads have settled, and cleared
	/// when the user confirms the error dialog.
	/// </summary>
	bool m_isDownloadError;

	/// <summary>
	/// Prefab caches keyed by model type. An entry holds null while its load is pending and is
	/// removed if the load fails, so Update knows loading has settled when no value is null.
	/// </summary>
	Dictionary<BattleRoboModel.RoboModelType, GameObject> roboPrefabDic = new Dictionary<BattleRoboModel.RoboModelType, GameObject>();
	Dictionary<BattleRaidBossModel.RoboModelType, GameObject> raidRoboPrefabDic = new Dictionary<BattleRaidBossModel.RoboModelType, GameObject>();
	Dictionary<BattleItemBox.BoxType, GameObject> itemBoxPrefabDic = new Dictionary<BattleItemBox.BoxType, GameObject>();
	Dictionary<BattleItemBox.BoxType, GameObject> pvpItemBoxPrefabDic = new Dictionary<BattleItemBox.BoxType, GameObject>();
	/// <summary>
	/// Keyed by GetWeaponPrefabKey from the main weapon id and sub id.
	/// </summary>
	Dictionary<int, GameObject> weaponPrefabDic = new Dictionary<int, GameObject>();
	/// <summary>
	/// Holds at most one camp prefab, always under key 0.
	/// </summary>
	Dictionary<int, GameObject> campPrefabDic = new Dictionary<int, GameObject>();

	/// <summary>
	/// Each getter returns the live static object, not a copy, so changes made through it change
	/// the stage data itself.
	/// </summary>
	public static StageBaseInfo GetStageBaseInfo(){ return BaseInfo; }
	public static StageSubInfo GetStageSubInfo(){ return SubInfo; }
	public static StageCameraInfo GetCameraInfo(){ return CameraInfo; }
	public static List<ItemBoxInfo> GetItemBoxInfoList(){ return ItemBoxInfoList; }
	public static List<ItemBoxToStageInfo> GetItemBoxToStageList() { return ItemBoxToStageList; }
	public static CampInfo GetPlayerCampInfo(){ return PlayerCampInfo; }
	public static List<EnemyCampInfo> GetEnemyCampInfoList(){ return EnemyCampInfoList; }
	public static List<PlayerRoboInfo> GetPlayerInfoList(){ return PlayerInfoList; }
	public static List<EnemyRoboInfo> GetEnemyInfoList(){ return EnemyInfoList; }
	public static List<NpcRoboInfo> GetNpcInfoList(){ return NpcInfoList; }
	public static List<RaidRoboInfo> GetRaidInfoList(){ return RaidInfoList; }
	public static List<DropItemInfo> GetDropItemInfoList(){ return DropItemInfoList; }
	public static List<EventPointInfo> GetEventPointInfoList(){ return EventPointInfoList; }

	public int GetCreateStep(){ return m_createStep; }

	/// <summary>
	/// Raid attacker bonus rows found for the current party. Step 5 empties the list for every
	/// battle and refills it only in raid battles.
	/// </summary>
	private static List<T_raid_killer> m_raidTokkouDataList = new List<T_raid_killer>();
	public static List<T_raid_killer> GetRaidTokkouDataList(){ return m_raidTokkouDataList; }

	// =========================================================== 外部API
	/// <summary>
	/// void ReadStageData  ステージ情報を読みこむ
	/// </summary>
	public static void ReadStageData(int _stageId, bool _isPvp) {
		// StageDataIO.Read fills these lists by ref. Players, drops and field items are not
		// cleared here because they come from the Set methods.
		ItemBoxInfoList.Clear();
		EnemyCampInfoList.Clear();
		EnemyInfoList.Clear();
		RaidInfoList.Clear();
		NpcInfoList.Clear();
		EventPointInfoList.Clear();

		StageDataIO.Read(_stageId, _isPvp, ref BaseInfo, ref CameraInfo, ref ItemBoxInfoList, ref EnemyCampInfoList, ref EnemyInfoList, ref RaidInfoList, ref NpcInfoList, ref EventPointInfoList, false, null);

		MiniMap.UpdateMinimapScale();
	}
	/// <summary>
	/// void ReadStageData  ステージ情報を読みこむ
	/// </summary>
	public static void ReadStageData(TextAsset xml, bool _isPvp) {
		// Same as the id-based overload, but reads from a given XML TextAsset instead of looking
		// the stage up by id.
		ItemBoxInfoList.Clear();
		EnemyCampInfoList.Clear();
		EnemyInfoList.Clear();
		RaidInfoList.Clear();
		NpcInfoList.Clear();
		EventPointInfoList.Clear();

		StageDataIO.Read(xml, _isPvp, ref BaseInfo, ref CameraInfo, ref ItemBoxInfoList, ref EnemyCampInfoList, ref EnemyInfoList, ref RaidInfoList, ref NpcInfoList, ref EventPointInfoList, false);

		MiniMap.UpdateMinimapScale();
	}
	/// <summary>
	/// void CreateStart  ステージ作成開始
	/// </summary>
	public void CreateStart(int _stageId) {
		// Only records the stage and arms step 1; the work happens over later frames in Update.
		m_stageId = _stageId;
		m_createStep = 1;
	}
	/// <summary>
	/// Adjusts stage data for PVP and returns at once for other battle types. On a network client
	/// the camera look point is negated while its offset is kept, so each side views the field from
	/// its own end.
	/// </summary>
	public void InitPVP() {
		if (BattleSetting.instance.m_BattleType != BattleSetting.BATTLE_TYPE.PVP) {
			return;
		}

		if (Network.isClient) {
			// Keeps the offset from the look point. For example, pos (0, -10) with look (0, 5)
			// gives offset (0, -15); look becomes (0, -5) and pos becomes (0, -20).
			float offsetX = CameraInfo.posX - CameraInfo.lookX;
			float offsetZ = CameraInfo.posY - CameraInfo.lookY;

			CameraInfo.lookX *= -1f;
			CameraInfo.lookY *= -1f;

			CameraInfo.posX = CameraInfo.lookX + offsetX;
			CameraInfo.posY = CameraInfo.lookY + offsetZ;
		}

		// 予め作られているStageXMLに対して、PVP用の補正をかける
		BaseInfo.stageClearType = StageBaseInfo.StageClearType.AllEnemyDead;
	}

	/// <summary>
	/// Like CreateStart, but first reloads sub info, field items, the player camp, the party and
	/// drops from BattleSave, which must already hold StageCreaterSaveData.
	/// </summary>
	public void RestoreStart(int _stageId) {
		m_stageId = _stageId;
		m_createStep = 1;

		RestoreSaveData();
	}
	/// <summary>
	/// bool IsCreateComplete  ステージ作成が完了したか
	/// </summary>
	/// <returns>true:完了、false:未完了</returns>
	public bool IsCreateComplete() {
		// Turns true once Update has passed step 5.
		return m_isComplete;
	}
	/// <summary>
	/// bool IsDownloadError  ダウンロードエラーが発生したか
	/// </summary>
	/// <returns>true:エラー、false:正常</returns>
	public bool IsDownloadError() {
		// True from the first failed bundle load until the error dialog is confirmed.
		return m_isDownloadError;
	}
	/// <summary>
	/// Stores the given object itself, so later changes by the caller show up in the stage data.
	/// </summary>
	public static void SetStageSubInfo(ref StageSubInfo _stageSubInfo) {
		SubInfo = _stageSubInfo;
	}
	/// <summary>
	/// Stores the caller's list and camp objects themselves. The list order decides the leader,
	/// since the first robot placed is the leader.
	/// </summary>
	public static void SetPlayerInfo(ref List<PlayerRoboInfo> _playerInfoList, ref CampInfo _campInfo) {
		PlayerInfoList = _playerInfoList;
		PlayerCampInfo = _campInfo;
	}
	/// <summary>
	/// Stores the caller's objects, which step 2 reads for model and weapon loads and step 5 reads
	/// to place the opposing side.
	/// </summary>
	public static void SetPVPEnemyInfo(ref List<PlayerRoboInfo> _playerInfoList, ref CampInfo _campInfo) {
		PVPEnemyInfoList = _playerInfoList;
		PVPEnemyCampInfo = _campInfo;
	}
	/// <summary>
	/// An empty list means no field boxes are placed in a normal battle, because placement there
	/// follows only group matches.
	/// </summary>
	public static void SetFieldItemInfo(ref List<ItemBoxToStageInfo> _itemBoxList) {
		ItemBoxToStageList = _itemBoxList;
		s_isFieldItemEmpty = ItemBoxToStageList.Count <= 0;
	}
	/// <summary>
	/// An empty list leaves every enemy with DropItemCatId -1 and with its own exp and money
	/// values.
	/// </summary>
	public static void SetDropItemInfo(ref List<DropItemInfo> _dropItemList) {
		DropItemInfoList = _dropItemList;
		s_isDropItemEmpty = DropItemInfoList.Count <= 0;
	}

//────────────────────────────────────────────────────────────────────
// Validation Methods
// ⇒ Enumの制限に応じた値を返却する
//────────────────────────────────────────────────────────────────────
	/// <summary>
	/// RoboModelType GetValidRoboType ロボタイプの整合性を返却
	/// </summary>
	public static BattleRoboModel.RoboModelType GetValidRoboType(BattleRoboModel.RoboModelType _roboType, bool _isIgnoreError=false) {
		// Returns the given type as is, whatever the flag.
		return _roboType;
	}
	/// <summary>
	/// Picks the model type to load and show. When the robot table's material id is empty, the
	/// robot's own type is used. Otherwise the id string is parsed as the enum value, so "5" gives
	/// type 5, and int.Parse throws on text that is not a number.
	/// </summary>
	public static BattleRoboModel.RoboModelType GetBaseRoboType(BattleRoboModel.RoboModelType _roboType, string _baseIdOnTable) {
		if( string.IsNullOrEmpty(_baseIdOnTable) ) {
			return _roboType;
		}

		return (BattleRoboModel.RoboModelType)int.Parse(_baseIdOnTable);
	}

	/// <summary>
	/// RoboModelType GetValidRaidBossType ロボタイプの整合性を返却
	/// </summary>
	public static BattleRaidBossModel.RoboModelType GetValidRaidBossType(
		BattleRaidBossModel.RoboModelType _roboType,
		bool _isIgnoreError=false) {
		return _roboType;
	}

	/// <summary>
	/// RoboAttackType GetValidAttackType 攻撃タイプの整合性を返却
	/// </summary>
	public static BattleRobo.RoboAttackType GetValidAttackType(BattleRoboModel.RoboModelType _roboType, BattleRobo.RoboAttackType _atkType, bool _isIgnoreError=false) {
		return _atkType;
	}

	/// <summary>
	/// RoboAttackType GetAttackTypeFromWeaponType 武器タイプ値から「攻撃タイプ」を取得
	/// </summary>
	public static BattleRobo.RoboAttackType GetAttackTypeFromWeaponType(BattleWeaponModel.WeaponType _weaponType) {
		// ※武器と攻撃タイプの整理
		List<BattleWeaponModel.WeaponType> closeProtectWeaponModeList = new List<BattleWeaponModel.WeaponType>(){
			BattleWeaponModel.WeaponType.Knife,
			BattleWeaponModel.WeaponType.Blade,
			BattleWeaponModel.WeaponType.Sword,
			BattleWeaponModel.WeaponType.Mace
		};
		// Weapons outside these three lists, blank among them, fall through to the error log.
		List<BattleWeaponModel.WeaponType> projectileWeaponModeList = new List<BattleWeaponModel.WeaponType>(){
			BattleWeaponModel.WeaponType.HandGun,
			BattleWeaponModel.WeaponType.MachineGun,
			BattleWeaponModel.WeaponType.Rifle,
			BattleWeaponModel.WeaponType.Gatling
		};
		List<BattleWeaponModel.WeaponType> largeProtectWeaponModeList = new List<BattleWeaponModel.WeaponType>(){
			BattleWeaponModel.WeaponType.Grenade,
			BattleWeaponModel.WeaponType.Cannon,
			BattleWeaponModel.WeaponType.Missile,
			BattleWeaponModel.WeaponType.Rocket
		};

		// 武器タイプから攻撃タイプを探す
		if( closeProtectWeaponModeList.Contains( _weaponType ) ) {
			// 近接保護攻撃
			return BattleRobo.RoboAttackType.Kinsetu;
		}
		if( projectileWeaponModeList.Contains( _weaponType ) ) {
			// 弾系攻撃
			return BattleRobo.RoboAttackType.Jyuugeki;
		}
		if( largeProtectWeaponModeList.Contains( _weaponType ) ) {
			// 拡散攻撃
			return BattleRobo.RoboAttackType.Syahou;
		}

		// 発見出来ない場合、エラーの警告
		Debug.LogError("invalid weapon type : " + _weaponType.ToString());
		// blank is the value callers compare against to detect a weapon that has no mapping.
		return BattleRobo.RoboAttackType.blank;
	}

	/// <summary>
	/// 攻撃タイプに対応していない武器なら攻撃タイプに対応しているものを返却
	/// </summary>
	public static BattleWeaponModel.WeaponType GetWeaponTypeOfMatchAttackType(BattleRoboModel.RoboModelType _roboType, BattleRobo.RoboAttackType _atkType, BattleWeaponModel.WeaponType _weaponType, bool _isIgnoreError=false ) {
		// Keeps the weapon when its inferred attack type already agrees. For example, Rifle with
		// Jyuugeki stays Rifle, while Rifle with Kinsetu becomes Knife.
		if( GetAttackTypeFromWeaponType(_weaponType) == _atkType ) {
			return _weaponType;
		}
		return GetValidWeaponTypeFromAttackType(_roboType, _atkType, _isIgnoreError);
	}

	/// <summary>
	/// WeaponType GetValidWeaponTypeFromAttackType 攻撃タイプから武器タイプの整合性を返却
	/// </summary>
	public static BattleWeaponModel.WeaponType GetValidWeaponTypeFromAttackType(BattleRoboModel.RoboModelType _roboType, BattleRobo.RoboAttackType _atkType, bool _isIgnoreError=false) {
		// Default weapon per attack type. Any other attack type stays blank.
		BattleWeaponModel.WeaponType weaponType = BattleWeaponModel.WeaponType.blank;
		switch(_atkType) {
		case BattleRobo.RoboAttackType.Kinsetu:
			weaponType = BattleWeaponModel.WeaponType.Knife;
			break;
		case BattleRobo.RoboAttackType.Jyuugeki:
			weaponType = BattleWeaponModel.WeaponType.HandGun;
			break;
		case BattleRobo.RoboAttackType.Syahou:
			weaponType = BattleWeaponModel.WeaponType.Grenade;
			break;
		}

		// GetValidWeaponType returns its weapon argument as is, so the result is the default
		// picked above.
		return GetValidWeaponType(_roboType, _atkType, weaponType, _isIgnoreError);
	}

	/// <summary>
	/// WeaponType GetValidWeaponType 武器タイプの整合性を返却
	/// </summary>
	public static BattleWeaponModel.WeaponType GetValidWeaponType(BattleRoboModel.RoboModelType _baseRoboType, BattleRobo.RoboAttackType _atkType, BattleWeaponModel.WeaponType _weaponType, bool _isIgnoreError=false) {
		BattleWeaponModel.WeaponType weaponType = _weaponType;
		return weaponType;
	}

//────────────────────────────────────────────────────────────────────
// Create Methods
//────────────────────────────────────────────────────────────────────
	/// <summary>
	/// void SetInitPlayerToStage プレイヤー情報をステージにのせる
	/// </summary>
	public void SetInitPlayerToStage(bool _isReset=false) {
		// With _isReset the current party and camp are destroyed first. A robot lives under its
		// CharaSet object, so that root is destroyed; entries without BattleRobo, such as the
		// camp, are destroyed directly.
		if( _isReset ) {
			// プレイヤー情報の破棄
			foreach(GameObject player in BattleManager.PlayerList) {
				BattleRobo battleRobo = player.GetComponent<BattleRobo>();
				if( battleRobo ) {
					Destroy(battleRobo.CharaSet);
				} else {
					Destroy(player);
				}
			}
			BattleManager.PlayerList.Clear();
			BattleManager.PlayerRoboList.Clear();
		}

		// 陣地を生成する
		GameObject campPrefab = GetCampPrefab(BattleManager.MapRoot.name);
		// GetCampPrefab returns null until the camp bundle has loaded, so this must run after the
		// loading steps have finished.
		GameObject campSetter = Instantiate(campPrefab);
		if( !campSetter.activeSelf ) {
			campSetter.SetActive(true);
		}
		// The tag marks this as the player camp, and parenting to the map root makes it move with
		// the map.
		campSetter.tag = "MapPlayerCamp";
		campSetter.transform.parent = BattleManager.MapRoot.transform;
		BattleCamp battleCamp = campSetter.GetComponent<BattleCamp>();
		// Base and current values both start from the stage data, so the camp begins at full HP
		// and full stock.
		battleCamp.BaseHP = PlayerCampInfo.hp;
		battleCamp.HP		= PlayerCampInfo.hp;
		battleCamp.BattleManager = BattleManager;
		battleCamp.BaseHealStock = PlayerCampInfo.healStock;
		battleCamp.HealStock = PlayerCampInfo.healStock;
		battleCamp.DestroyModel = CampDestroyPrefab;
		BattleManager.PlayerCamp = battleCamp;
		BattleManager.PlayerList.Add(battleCamp.gameObject);

		// 陣地の当たり判定を用意
		GameObject circleEffect = Instantiate(CampCirclePrefab);
		circleEffect.transform.parent = campSetter.transform;
		circleEffect.transform.localPosition = Vector3.zero;
		circleEffect.transform.localRotation = Quaternion.identity;
		battleCamp.CircleEffect = circleEffect;

		// The camp is offset by the camera look point, as player robots are. It faces 180 degrees
		// when it ends up on the negative z side and 0 degrees otherwise.
		Vector3 campPos = new Vector3(PlayerCampInfo.posX, 0, PlayerCampInfo.posY);
		campPos.x += CameraInfo.lookX;
		campPos.z += CameraInfo.lookY;
		Quaternion campRotate = Quaternion.AngleAxis(campPos.z < 0f ? 180f : 0f, Vector3.up);

		campSetter.transform.localPosition = campPos;
		campSetter.transform.localRotation = campRotate;

		// The HUD gets the camp only after its HP and stock have been set.
		HudLayoutManager.Instance.SetCamp(battleCamp);

		// プレイヤーをセットする
		bool isLeader = true;
		// Only the first robot is leader. SetRoboToStage records it as BattleManager.LeaderRobo,
		// and step 5 reads that for the leader skill.
		foreach(PlayerRoboInfo roboInfo in PlayerInfoList) {
			BattleRobo.CharaKind Kind = BattleManager.IsPVP ? BattleRobo.CharaKind.PVPPlayer : BattleRobo.CharaKind.Player;
			SetRoboToStage(roboInfo, Kind, isLeader);
			isLeader = false;
		}
		// Revival runs over PlayerList, which now holds the new camp as well as every robot, and
		// only after all of them are in place.
		if( _isReset ) {
			// プレイヤーキャラを復帰させる 
			foreach(GameObject player in BattleManager.PlayerList) {
				player.GetComponent<BattleChara>().OnRevival();
			}
		}
	}
	/// <summary>
	/// void SetInitPVPEnemyToStage PVPの敵陣地情報をステージにのせる
	/// </summary>
	public void SetInitPVPEnemyToStage() {
		// 陣地を生成する
		GameObject campPrefab = GetCampPrefab(BattleManager.MapRoot.name);
		// Builds the opposing PVP camp. HP and stock come from PVPEnemyCampInfo, but the position
		// starts from PlayerCampInfo and is shifted by the negated camera look point instead of
		// the positive one.
		GameObject campSetter = Instantiate(campPrefab);
		if( !campSetter.activeSelf ) {
			campSetter.SetActive(true);
		}
		campSetter.transform.parent = BattleManager.MapRoot.transform;
		BattleCamp battleCamp = campSetter.GetComponent<BattleCamp>();
		battleCamp.BaseHP = PVPEnemyCampInfo.hp;
		battleCamp.HP		= PVPEnemyCampInfo.hp;
		battleCamp.BattleManager = BattleManager;
		battleCamp.BaseHealStock = PVPEnemyCampInfo.healStock;
		battleCamp.HealStock = PVPEnemyCampInfo.healStock;
		battleCamp.DestroyModel = CampDestroyPrefab;
		// The camp joins EnemyList but not EnemyRoboList, so robot indices used for network view
		// ids count robots only.
		BattleManager.EnemyCampList.Add(battleCamp);
		BattleManager.EnemyList.Add(battleCamp.gameObject);

		// 陣地の当たり判定を用意
		GameObject circleEffect = Instantiate(CampCirclePrefab);
		circleEffect.transform.parent = campSetter.transform;
		circleEffect.transform.localPosition = Vector3.zero;
		circleEffect.transform.localRotation = Quaternion.identity;
		battleCamp.CircleEffect = circleEffect;

		// Same facing rule as the player camp: 180 degrees on the negative z side, 0 otherwise.
		Vector3 campPos = new Vector3(PlayerCampInfo.posX, 0, PlayerCampInfo.posY);
		campPos.x += (CameraInfo.lookX * -1f);
		campPos.z += (CameraInfo.lookY * -1f);
		Quaternion campRotate = Quaternion.AngleAxis(campPos.z < 0f ? 180f : 0f, Vector3.up);

		campSetter.transform.localPosition = campPos;
		campSetter.transform.localRotation = campRotate;

		// 陣地のHPゲージを生成
		GameObject campHpGauge = Instantiate(CampHPGaugePrefab);
		// The gauge object is parented under the HUD root found by tag, not under the camp.
		battleCamp.EnemyCampHpGauge = campHpGauge.GetComponent<RoboHPGauge>();
		battleCamp.EnemyCampHpGauge.SetChara(battleCamp);

		campHpGauge.transform.parent = GameObject.FindGameObjectWithTag("HudRoot").transform;
		campHpGauge.transform.rotation = Quaternion.identity;

		// プレイヤーをセットする
		bool isLeader = true;
		// PVPEnemy kind sets PVPEnemyLeaderRobo for the first entry and gives each robot the other
		// side's view id by its index.
		foreach(PlayerRoboInfo roboInfo in PVPEnemyInfoList) {
			SetRoboToStage(roboInfo, BattleRobo.CharaKind.PVPEnemy, isLeader);
			isLeader = false;
		}
	}

//────────────────────────────────────────────────────────────────────
// Monobehabiour Method
//────────────────────────────────────────────────────────────────────
	// Awake
	void Awake () {
	}
	// OnDestroy
	void OnDestroy() {
	}
	// Start
	void Start () {	
	}
	// Update　ステージ作成をステップごとに進める
	void Update() {
		// Each case runs in one frame. Steps 3 and 4 stay on the same value until their loads
		// settle.
		switch(m_createStep) {
		case 0:
			break;
		// Step 1 needs a scene object tagged MapRoot. It is parented to the battle root and given
		// a Pauser for every pause type.
		case 1:
			// マップの取得
			BattleManager.MapRoot = GameObject.FindGameObjectWithTag("MapRoot");
			BattleManager.MapRoot.transform.parent = BattleRootObj.transform;
			Pauser pauser = BattleManager.MapRoot.AddComponent<Pauser>();
			pauser.PauseType = Pauser.PauseTypeAll;
			// Floor collision objects tagged MapFloorAtari have their scale doubled once per
			// build.
			GameObject[] floorAtariList = GameObject.FindGameObjectsWithTag("MapFloorAtari");
			foreach(GameObject floorAtari in floorAtariList) {
				floorAtari.transform.localScale *= 2f;
			}

			// 制限時間
			M_mission[] missionList = ParameterM_mission.Get();
			// A mission id of 0 or less from BattleSetting falls back to the first mission whose
			// map_set equals the stage id.
			int missionId = BattleSetting.instance.m_MissionId;
			if( missionId <= 0 ) {
				missionId = GetMissionIdFromStageId(m_stageId);
			}
			// The first matching mission row supplies time_limit; no match leaves stageTime as it
			// came from the stage data.
			foreach(M_mission mission in missionList) {
				if( int.Parse(mission.id) == missionId ) {
					BaseInfo.stageTime = int.Parse(mission.time_limit);
					break;
				}
			}
			// PVP-system battles replace the mission limit with a common PVP value.
			if( BattleManager.IsPVPSystem ) {
				BaseInfo.stageTime = int.Parse(PVPCommonParam.Get(PVPCommonParam.ParamType.StageTime));
			}

			// パラメータテーブルで情報を更新
			UpdateRaidInfoListByParameterTable();
			UpdateEnemyInfoListByParameterTable();
			UpdateNpcInfoListByParameterTable();
			m_createStep++;
			break;
		case 2:
			// Starts the loads and moves on at once; the next step is where the wait happens.
			LoadAllModelAssetBundle();
			m_createStep++;
			break;
		case 3:
			// Loading has settled when no dictionary holds a null placeholder. Failed loads remove
			// their key, so failures also end the wait.
			bool isLoadComplete = true;
			foreach(var roboPrefab in roboPrefabDic) {
				if( roboPrefab.Value == null ) {
					isLoadComplete = false;
				}
			}
			foreach(var itemBoxPrefab in itemBoxPrefabDic) {
				if( itemBoxPrefab.Value == null ) {
					isLoadComplete = false;
				}
			}
			foreach(var itemBoxPrefab in pvpItemBoxPrefabDic) {
				if( itemBoxPrefab.Value == null ) {
					isLoadComplete = false;
				}
			}
			foreach(var campPrefab in campPrefabDic) {
				if( campPrefab.Value == null ) {
					isLoadComplete = false;
				}
			}
			foreach(var roboPrefab in raidRoboPrefabDic) {
				if( roboPrefab.Value == null ) {
					isLoadComplete = false;
				}
			}
			if( isLoadComplete ) {
				// After a failure, step 0 holds the build while the dialog shows. Confirming
				// clears the flag and returns to step 2, where roboPrefabDic is rebuilt and other
				// dictionaries request only keys they lack.
				if( IsDownloadError() ) {
					m_createStep = 0;
					string message = StringTable.Instance.GetText("connect_error_common");
					PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, message, (bool isYes)=>{
						m_isDownloadError = false;
						m_createStep = 2;
					});
				} else {
					// Weapon loads need the robot prefabs, because LoadWeaponModelAssetBundle asks
					// each model whether it accepts the weapon.
					LoadWeaponModelAssetBundle();
					m_createStep++;
				}
			}
			break;
		case 4:
			bool isWeaponLoadComplete = true;
			foreach(var weaponPrefab in weaponPrefabDic) {
				if( weaponPrefab.Value == null ) {
					isWeaponLoadComplete = false;
				}
			}
			// A retry here reloads only weapons, and the ContainsKey check skips prefabs that
			// already loaded.
			if( isWeaponLoadComplete ) {
				if( IsDownloadError() ) {
					m_createStep = 0;
					string message = StringTable.Instance.GetText("connect_error_common");
					PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, message, (bool isYes)=>{
						m_isDownloadError = false;
						LoadWeaponModelAssetBundle();
						m_createStep = 4;
					});
				} else {
					m_createStep++;
				}
			}			
			break;
		case 5:
			// The player side comes first, because SetRoboToStage reads BattleManager.PlayerCamp
			// for the spawn push and the camp is made here. PVP battles then place only the
			// opposing party; other battles place enemies with camps, raid bosses and NPCs.
			SetInitPlayerToStage();
			if( BattleManager.IsPVP ) {
				SetInitPVPEnemyToStage();
			} else {
				SetInitEnemyToStage();
				SetInitRaidToStage();
				SetInitNpcToStage();
			}

			// 位置の復元
			if( BattleManager.m_isRestoreGame ) {
				BattleManager.RestoreRoboPosition();
			}

			// カメラ情報
			Vector3 cameraPosition = BattleManager.BattleCamera.gameObject.transform.position;
			// The camera keeps its height, while x and z come from the stage camera data.
			cameraPosition.x = CameraInfo.posX;
			cameraPosition.y = BattleManager.BattleCamera.gameObject.transform.position.y;
			cameraPosition.z = CameraInfo.posY;
			// Init comes before the position reset and spot setting that follow.
			BattleManager.BattleCamera.Init();
			BattleManager.BattleCamera.ResetCameraPos(cameraPosition);
			BattleManager.BattleCamera.SetSpot(BattleManager.BattleCamera.GetCurrentSpot(), BattleManager.BattleCamera.ZoomMin, 1f);

			// アイテム箱情報
			SetItemBoxToStage();

			// エベントポイント情報
			SetEventPointToStage();

			// プレイヤーのリーダースキル情報
			BattleLeaderSkillManager.SetLeaderSkill(
				BattleManager.LeaderRobo.LeaderSkillId,
				BattleManager.LeaderRobo.LeaderSkillLevel,
                false
			);
			// In PVP the opposing leader's skill is applied too, with the last argument true.
			if( BattleManager.IsPVP ) {
				if( BattleManager.PVPEnemyLeaderRobo ) {
					BattleLeaderSkillManager.SetLeaderSkill(
						BattleManager.PVPEnemyLeaderRobo.LeaderSkillId,
						BattleManager.PVPEnemyLeaderRobo.LeaderSkillLevel,
						true
					);
				} else {
					Debug.LogError("あり得ない筈。。");
				}
			}

			// 超激固有者
			m_raidTokkouDataList.Clear();
			// In raid battles one row is added for every pair of raid-capable enemy and party
			// robot that has a matching row. An enemy robo counts only when IsRareRaid is set, and
			// two bosses matching the same robot add two rows.
			if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ) {
                foreach (GameObject go in BattleManager.EnemyRoboList)
                {
                    int raidId = -1;
                    BattleChara chara = go.GetComponent<BattleChara>();
                    if (chara is BattleRaidRobo)
                    {
                        raidId = (chara as BattleRaidRobo).RaidBossId;
                    }
                    else if (chara is BattleEnemyRobo)
                    {
                        if ((chara as BattleEnemyRobo).IsRareRaid)
                        {
                            raidId = (chara as BattleEnemyRobo).RaidBossId;
                        }
                    }

                    if (raidId >= 0)
                    {
                        foreach (GameObject p in BattleManager.PlayerRoboList)
                        {
                            BattlePlayerRobo b = p.GetComponent<BattlePlayerRobo>();
                            T_raid_killer data = RaidAttackerManager.Get(raidId, b.RoboId);
                            if (data != null)
                            {
                                m_raidTokkouDataList.Add(data);
                            }
                        }
                    }
                }

				// どのレイドボスでも効果のあるやつも探す
				foreach( GameObject player in BattleManager.PlayerRoboList ) {
					// Rows under raid id -1 are looked up for each party robot as well. They can
					// add a second row for a robot that already matched a specific boss.
					BattlePlayerRobo battleRobo = player.GetComponent<BattlePlayerRobo>();

					T_raid_killer data = RaidAttackerManager.Get(-1, battleRobo.RoboId);
					if( data != null ) {
						m_raidTokkouDataList.Add(data);
					}
				}
			}
			// The next frame reaches default and marks the build complete.
			m_createStep++;
			break;
		default:
			m_isComplete = true;
			break;
		}
	}

//────────────────────────────────────────────────────────────────────
// Stage Create Methods
//────────────────────────────────────────────────────────────────────
	/// <summary>
	/// void UpdateEnemyInfoListByParameterTable 敵情報をパラメータテーブルで更新
	/// </summary>
	void UpdateEnemyInfoListByParameterTable() {
		// Only a negative id falls back to the stage lookup here. A result of -1 skips the table
		// update but still runs the weapon sub id check at the end.
		int missionId = BattleSetting.instance.m_MissionId;
		if( missionId < 0 ) {
			missionId = GetMissionIdFromStageId( m_stageId );
		}
		if( missionId >= 0 ) {
			// パラメータリストから強化版で上書きする
			M_mission_enemy[] missionEnemyParamXmlList = MissionEnemyTable.GetAllEnemyOnMission(missionId);

			// With the BossEnemyDead clear type and no boss row, non-raid battles log and skip the
			// whole override, while raid battles continue without a log.
			bool isError = false;
			if( BaseInfo.stageClearType == StageBaseInfo.StageClearType.BossEnemyDead ) {
				bool isBossExist = false;
				foreach(var param in missionEnemyParamXmlList) {
					if( bool.Parse(param.is_boss) ) {
						isBossExist = true;
					}
				}
				if( !isBossExist ) {
					if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ) {
						// ワールドレイドの場合は、エラーログを出力しない
					} else {
						Debug.LogError("クリアタイプにBossEnemyDeadがセットされていますが、パラメータリスト側でボスが設定されていません。");
						isError = true;
					}
				}
			}
			if( !isError ) {
				foreach(var param in missionEnemyParamXmlList) {
					bool isFind = false;
					foreach(EnemyRoboInfo enemyRobo in EnemyInfoList) {
						// Rows are matched to stage enemies by enemy_index against id. The first
						// match is updated and the search stops.
						if( int.Parse(param.enemy_index) == enemyRobo.id ) {	// missionXMLのindexと、mission_enemyのid(enemy_index)を比較
							enemyRobo.roboId		= int.Parse(param.dictionary_robot_id);		// ロボIDを取得
							enemyRobo.roboType		= (BattleRoboModel.RoboModelType)int.Parse(param.tk_model_id);					// 機体タイプ
							enemyRobo.weaponType	= BattleWeaponModel.GetWeaponTypeFromID(int.Parse(param.tk_weapon_main_id));	// 武器タイプ
							enemyRobo.weaponSubId	= int.Parse(param.tk_weapon_sub_id);			// 武器設定
							// The attack type is recomputed from the table weapon, so the stage
							// data's attack type is replaced.
							enemyRobo.attackType	= GetAttackTypeFromWeaponType(enemyRobo.weaponType);	// 攻撃タイプ
							enemyRobo.isBoss		= bool.Parse(param.is_boss);			// ボスかどうか
							enemyRobo.hp			= int.Parse(param.vitality);			// HP
							enemyRobo.attackDamage	= int.Parse(param.attack);				// ATK
							enemyRobo.speed			= int.Parse(param.mobility);			// 機動性
							enemyRobo.defence		= int.Parse(param.defense);				// 防御度合い
							// Table fields are text and are parsed with int.Parse, float.Parse and
							// bool.Parse, which throw on malformed values.
							enemyRobo.attackInterval = float.Parse(param.attack_per_second);	// 攻撃間隔(1秒間当たりの攻撃回数)
                            enemyRobo.attackRange	= float.Parse(param.range);				// トータル距離
							// Skill id and level change only for values of 1 or more, so a 0 in
							// the table keeps the stage values.
							if( int.Parse(param.skill_id) >= 1 ) {
								enemyRobo.roboSkillId = int.Parse(param.skill_id);			// スキルID
							}
							if( int.Parse(param.skill_level) >= 1 ) {
								enemyRobo.roboSkillLevel = int.Parse(param.skill_level);	// スキルレベル
							}

							// カットインから値を取得
							int cutInId = int.Parse(param.cut_in_id);
							// Pilot id and rarity come from the cut-in row; an id of 0 or a
							// missing row leaves them unchanged.
							if( cutInId > 0 ) {
								M_cut_in cutInParam = CutinTable.Get(cutInId);
								if( cutInParam != null ) {
									enemyRobo.pilotId		= int.Parse(cutInParam.pilot_id);		// パイロットID
									enemyRobo.pilotRarity	= int.Parse(cutInParam.pilot_rarity);	// パイロットレア度	
								}
							}

							isFind = true;
							break;
						}
					}
					// Table rows with no matching stage enemy are only warned about.
					if( !isFind ) {
						Debug.LogWarning("NotFound EnemyId in stageData(xml) : " + param.enemy_index);
					}
				}
			}
		}

		// エラーチェック
		foreach(EnemyRoboInfo enemyRobo in EnemyInfoList) {
			// Every enemy ends with a weaponSubId of at least 1, because weapon prefab keys and
			// bundle paths are built from it.
			if( enemyRobo.weaponSubId <= 0 ) {
				if( !BattleManager.IsDebug ) {
					Debug.LogError("enemy" + enemyRobo.id + " weaponSubId : " + enemyRobo.weaponSubId.ToString());
				}
				enemyRobo.weaponSubId = 1;
			}
		}
	}
	/// <summary>
	/// NPC用闘情報更新
	/// </summary>
	void UpdateNpcInfoListByParameterTable() {
		// Derives each NPC's robot from its model type and main weapon: weapon id, then robot id
		// by category, then the robot row, whose weapon_sub_id becomes the NPC's sub id. The robot
		// row must exist, since its field is read without a null check.
		foreach(NpcRoboInfo npcRobo in NpcInfoList) {
			int weaponSubID = BattleWeaponModel.GetWeaponIDFromType( npcRobo.weaponType );
			int trailKriegerID = RobotTable.GetTrailKriegerIdFromCategory((int)npcRobo.roboType, weaponSubID);
			M_robot robot = RobotTable.Get( trailKriegerID );

			// A cutinId above 0 pulls pilot id and rarity from the cut-in table.
			if( npcRobo.cutinId > 0 ) {		// パイロット
				M_cut_in cutInParam = CutinTable.Get(npcRobo.cutinId);
				if( cutInParam != null ) {
					npcRobo.pilotId = int.Parse(cutInParam.pilot_id);		// パイロットID
					npcRobo.pilotRarity = int.Parse(cutInParam.pilot_rarity);	// パイロットレア度		
				}
			}

			// roboId is set here, so bundle loads in step 2 and SetRoboToStage both use the
			// derived robot.
			npcRobo.roboId = trailKriegerID;
			npcRobo.weaponSubId = int.Parse(robot.weapon_sub_id);
		}
	}

	/// <summary>
	/// Extending mission information with information on raids 
	/// </summary>
	private void UpdateRaidInfoListByParameterTable() {
		// Each raid boss takes stats from the row for this stage, SubInfo.raidLevel and its
		// raidBossId. Every matching boss also replaces stageTime, so with several bosses the last
		// one's limit holds.
		foreach(RaidRoboInfo raidRobo in RaidInfoList) {
			M_raid_boss_param missionRaidParam = MissionEnemyTable.GetRaidParam(m_stageId, SubInfo.raidLevel, raidRobo.raidBossId);
			if( missionRaidParam != null ) {
				raidRobo.hp				= int.Parse(missionRaidParam.vitality);			// HP
				raidRobo.attackDamage	= int.Parse(missionRaidParam.attack);			// ATK
				raidRobo.defence		= int.Parse(missionRaidParam.defense);			// 防御度合い
				raidRobo.speed			= int.Parse(missionRaidParam.mobility);			// 機動性
				raidRobo.stunMax		= int.Parse(missionRaidParam.stun_ratio);		// スタン閾値
				raidRobo.stunResist		= int.Parse(missionRaidParam.add_stun_ratio);	// スタン耐性
				BaseInfo.stageTime		= int.Parse(missionRaidParam.time_limit);		// 制限時間
			}
		}

		// Enemies with a raid parameter row are rare raid enemies; their sub weapon comes from the
		// raid boss table.
		foreach(EnemyRoboInfo enemyRobo in EnemyInfoList) {
			M_raid_boss_param missionRaidParam = MissionEnemyTable.GetRaidParam(m_stageId, SubInfo.raidLevel, enemyRobo.raidBossId);
			if( missionRaidParam != null ) {
				enemyRobo.hp			= int.Parse(missionRaidParam.vitality);	// HP
				enemyRobo.attackDamage	= int.Parse(missionRaidParam.attack);	// ATK
				enemyRobo.defence		= int.Parse(missionRaidParam.defense);	// 防御度合い
				enemyRobo.speed			= int.Parse(missionRaidParam.mobility);	// 機動性

				// レアレイドの武器設定
				M_raid_boss raidBoss = RaidTable.Get(missionRaidParam.raid_boss_id);
				if( raidBoss != null ) {
					enemyRobo.weaponSubId	= int.Parse(raidBoss.weapon_sub_id);
				} else {
					Debug.LogError("あり得ない筈。。");
				}
			}
		}
	}

	/// <summary>
	/// void SetInitEnemyToStage 敵情報をステージにのせる
	/// </summary>
	void SetInitEnemyToStage() {
		// Same fallback as the enemy table update: only a negative id is looked up from the stage.
		int missionId = BattleSetting.instance.m_MissionId;
		if( missionId < 0 ) {
			missionId = GetMissionIdFromStageId( m_stageId );
		}

		// パラメータリストから強化版で上書きする
		M_mission_enemy_camp[] missionEnemyCampParamXmlList = ParameterM_mission_enemy_camp.Get();
		// Rows for this mission replace enemy camp HP by index; rows with no matching camp log an
		// error.
		foreach(var param in missionEnemyCampParamXmlList) {
			if( int.Parse(param.mission_id) == missionId ) {
				bool isFind = false;
				foreach(EnemyCampInfo enemyCamp in EnemyCampInfoList) {
					if( int.Parse(param.index) == enemyCamp.id ) {	// missionXMLのindexと、mission_enemy_campのindexを比較
						enemyCamp.hp		= int.Parse(param.vitality);			// HP
						isFind = true;
						break;
					}
				}
				if( !isFind ) {
					Debug.LogError("NotFound EnemyCampId in stageData(xml) : " + param.index);
				}
			}
		}

		// 敵を配置
		foreach(var roboInfo in EnemyInfoList) {
			// Enemy robots are placed before their camps.
			SetRoboToStage(roboInfo, BattleRobo.CharaKind.Enemy, false);
		}

		// 敵陣地の配置
		GameObject campPrefab = GetCampPrefab(BattleManager.MapRoot.name);
		// Every enemy camp uses the single cached camp prefab. Position and angle come straight
		// from its own data, with no camera offset, unlike the player camp.
		foreach(var campInfo in EnemyCampInfoList) {
			// Campをステージにセットする
			GameObject campSetter = Instantiate(campPrefab);
			if( campSetter ) {
				campSetter.transform.parent = BattleManager.MapRoot.transform;
				BattleCamp battleCamp = campSetter.GetComponent<BattleCamp>();
				battleCamp.CampId = campInfo.id;
				battleCamp.BaseHP = campInfo.hp;
				battleCamp.HP = campInfo.hp;
				battleCamp.BattleManager = BattleManager;
				// Heal stock is copied only in PVP-system battles; otherwise BattleCamp keeps the
				// values from its prefab.
				if( BattleManager.IsPVPSystem ) {
					battleCamp.BaseHealStock = campInfo.healStock;
					battleCamp.HealStock = campInfo.healStock;
				}
				battleCamp.DestroyModel = CampDestroyPrefab;
				BattleManager.EnemyCampList.Add(battleCamp);
				BattleManager.EnemyList.Add(battleCamp.gameObject);

				Vector3 campPos = new Vector3(campInfo.posX, 0, campInfo.posY);
				Quaternion campRotate = Quaternion.AngleAxis(campInfo.angle, Vector3.up);

				campSetter.transform.localPosition = campPos;
				campSetter.transform.localRotation = campRotate;

				// （敵陣地の）HPゲージ生成
				GameObject campHpGauge = Instantiate(CampHPGaugePrefab);
				// Each enemy camp gets its own HP gauge, parented under the HUD root.
				battleCamp.EnemyCampHpGauge = campHpGauge.GetComponent<RoboHPGauge>();
				battleCamp.EnemyCampHpGauge.SetChara(battleCamp);

				campHpGauge.transform.parent = GameObject.FindGameObjectWithTag("HudRoot").transform;
				campHpGauge.transform.rotation = Quaternion.identity;
			} else {
				Debug.LogError("Not Found MapEnemyCamp!");
			}
		}
	}
	/// <summary>
	/// void SetInitRaidToStage レイドボス情報をステージにのせる
	/// </summary>
	void SetInitRaidToStage() {
		// Raid bosses have their own builder because they use BattleRaidRobo and a separate model
		// dictionary.
		foreach(var roboInfo in RaidInfoList) {
			SetRaidRoboToStage(roboInfo);
		}
	}
	/// <summary>
	/// void SetInitNpcToStage 増援(追加敵)情報をステージにのせる
	/// </summary>
	void SetInitNpcToStage() {
		// 敵を配置
		foreach(var roboInfo in NpcInfoList) {
			// NPCs go to BattleManager.ReinforceNpcList inside SetRoboToStage rather than to the
			// active enemy lists.
			SetRoboToStage(roboInfo, BattleRobo.CharaKind.Npc, false);
		}
	}

	/// <summary>
	/// フィールドにエベントポイント情報を設置
	/// </summary>
	void SetEventPointToStage() {
		foreach(EventPointInfo eventPoint in EventPointInfoList) {
			// Event points are parented to the battle root, not the map root, and placed at ground
			// height with no rotation.
			GameObject objEventPoint = Instantiate(EventPointPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			objEventPoint.transform.parent = BattleRootObj.transform;
			objEventPoint.transform.position = new Vector3(eventPoint.posX, 0f, eventPoint.posY);

			BattleEventPoint bep = objEventPoint.GetComponent<BattleEventPoint>();
			bep.ID = eventPoint.id;
			bep.Type = eventPoint.pointType;
			bep.Radius = eventPoint.radius;
			if( bep.Type == BattleEventPoint.PointType.Event ) {
				BattleManager.EventPointList.Add(bep);
			} else {
				BattleManager.DestPointList.Add(bep);
			}
		}
	}

	/// <summary>
	/// void SetItemBoxToStage フィールドにアイテム箱情報を設置
	/// </summary>
	void SetItemBoxToStage() {
		Hashtable fieldItemIDList = new Hashtable();
		List<ItemBoxInfo> itemBoxInfoList = new List<ItemBoxInfo>();

		// PVP-system battles place every layout box and derive catId from its type: 11 for
		// RecoverCampHp and 12 for RecoverCampStock. Count and rarity are fixed at 1.
		if( BattleManager.IsPVPSystem ) {
			foreach(ItemBoxInfo itemBoxInfo in ItemBoxInfoList) {
				if( itemBoxInfo.boxType == BattleItemBox.BoxType.RecoverCampHp ) {
					itemBoxInfo.catId		= 11;
				} else if( itemBoxInfo.boxType == BattleItemBox.BoxType.RecoverCampStock ) {
					itemBoxInfo.catId		= 12;
				} else {
					Debug.LogError("あり得ないはず。。");
				}

				itemBoxInfo.num			= 1;
				itemBoxInfo.rarity		= 1;
				itemBoxInfoList.Add(itemBoxInfo);
			}
		} else {
			// ステージ設置情報更新
			if( ItemBoxToStageList.Count > 0 ) {
				// ステージにアイテムがセットされている場合
				foreach(ItemBoxToStageInfo itemBoxToStage in ItemBoxToStageList) {
					// グループIDが合致したら、情報を更新して、登録リストに追加
					foreach(ItemBoxInfo itemBoxInfo in ItemBoxInfoList) {
						// For each content entry, only the first layout box with the same groupId
						// is updated and placed. Other boxes of that group, and boxes whose group
						// has no entry, are not placed.
						if( itemBoxInfo.groupId == itemBoxToStage.groupId ) {
							itemBoxInfo.boxType		= (BattleItemBox.BoxType)itemBoxToStage.boxType;
							itemBoxInfo.catId		= itemBoxToStage.catId;
							itemBoxInfo.num			= itemBoxToStage.num;
							itemBoxInfo.rarity		= itemBoxToStage.rarity;
							itemBoxInfoList.Add(itemBoxInfo);

							break;
						}
					}
				}
			}
		}

		// アイテム箱配置
		foreach(ItemBoxInfo itemBoxInfo in itemBoxInfoList) {
			BattleItemBox.BoxType boxType = itemBoxInfo.boxType;
			// catId 11 and 12 force the recovery box prefabs whatever boxType holds, matching the
			// PVP mapping above.
			if( itemBoxInfo.catId == 11 ) boxType = BattleItemBox.BoxType.RecoverCampHp;
			else if( itemBoxInfo.catId == 12 ) boxType = BattleItemBox.BoxType.RecoverCampStock;

			// The prefab must have been loaded for this box type in the matching dictionary; a
			// type that was never requested throws on lookup.
			GameObject itemBoxPrefab = GetItemBoxPrefab(boxType, BattleManager.MapRoot.name);
			GameObject itemBoxSetter = Instantiate(itemBoxPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			BattleItemBox itemBox = itemBoxSetter.GetComponent<BattleItemBox>();
			itemBoxSetter.transform.parent = BattleRootObj.transform;

			Vector3 boxPos = new Vector3(itemBoxInfo.posX, 0, itemBoxInfo.posY);
			Quaternion boxRotate = Quaternion.AngleAxis(itemBoxInfo.angle, Vector3.up);

			itemBoxSetter.transform.localPosition = boxPos;
			itemBoxSetter.transform.localRotation = boxRotate;

			// アイテム箱設定
			itemBox.GroupID			= itemBoxInfo.groupId;
			itemBox.Num				= itemBoxInfo.num;
			itemBox.ClearFlag		= itemBoxInfo.clearFlag;
			itemBox.Reinforce		= itemBoxInfo.reinforceType;
			itemBox.ReinforceValue	= itemBoxInfo.reinforceValue;
			itemBox.ReinforceCamera	= itemBoxInfo.reinforceCamera;
			itemBox.CatID			= itemBoxInfo.catId;
			itemBox.Rarity			= itemBoxInfo.rarity;

			// PVPマップのItemBoxだけネットワークビューをつける
			if( BattleManager.IsPVP ) {
				const int AddOffset = 10;
				// The network view number starts at 10 and grows with boxes already registered, so
				// the third box gets 10 + 2 = 12. Numbers 10 to 19 are usable, which allows up to
				// 10 boxes on a PVP field.
				int localNumber = AddOffset + BattleManager.AddItemBoxList.Count + BattleManager.ItemBoxList.Count;
				if ( localNumber >= 20) {
					int MaxAddNum = 10;
					Debug.LogError(MaxAddNum.ToString() + "個以上のアイテムボックスはPVPフィールドに設置できません");
				} else {
					NetworkViewID networkViewID;
					// The server takes its own view id for this number and the client takes the
					// other side's.
					if( Network.isServer ) {
						networkViewID = PVPNetworkManager.Instance.GetMyViewID(localNumber);
					} else {
						networkViewID = PVPNetworkManager.Instance.GetOtherViewID(localNumber);
					}
					(itemBox as BattlePVPItemBox).SetNetworkViewID(networkViewID);
				}
			}

			// Boxes with a reinforce type wait in AddItemBoxList instead of ItemBoxList.
			if( itemBoxInfo.reinforceType != 0 ) {
				BattleManager.AddItemBoxList.Add(itemBox);
			} else {
				BattleManager.ItemBoxList.Add(itemBox);
			}
		}
	}

	/// <summary>
	/// void SetRoboToStage 敵キャラをステージにのせる
	/// </summary>
	void SetRoboToStage(RoboInfo _roboInfo, BattleRobo.CharaKind _kind, bool _isLeader) {
		// The robot row supplies the material, shield and colour ids read further down.
		M_robot robotParam = RobotTable.Get(_roboInfo.roboId);

		// Prefabの生成
		GameObject charaPrefab = null;
		// Each kind has its own set prefab, and the robot component is then found among its
		// children.
		switch(_kind) {
		case BattleRobo.CharaKind.Player:	charaPrefab = Instantiate(PlayerSetPrefab, Vector3.zero, Quaternion.identity) as GameObject;	break;
		case BattleRobo.CharaKind.Enemy:	charaPrefab = Instantiate(EnemySetPrefab, Vector3.zero, Quaternion.identity) as GameObject;		break;
		case BattleRobo.CharaKind.Npc:		charaPrefab = Instantiate(NpcSetPrefab, Vector3.zero, Quaternion.identity) as GameObject;			break;
		case BattleRobo.CharaKind.PVPPlayer:	charaPrefab = Instantiate(PVPPlayerSetPrefab, Vector3.zero, Quaternion.identity) as GameObject;	break;
		case BattleRobo.CharaKind.PVPEnemy:		charaPrefab = Instantiate(PVPEnemySetPrefab, Vector3.zero, Quaternion.identity) as GameObject;		break;
		default:
			Debug.LogError("Invalid Kind : " + _kind.ToString());
			break;
		}
		if( charaPrefab ) {
			charaPrefab.transform.parent = BattleRootObj.transform;
		}

		// スクリプトの生成
		BattleNormalRobo battleRobo = charaPrefab.GetComponentInChildren<BattleNormalRobo>();
		// Registration depends on kind. Players join PlayerList and PlayerRoboList, reinforcement
		// enemies wait in ReinforceEnemyList, NPCs go to ReinforceNpcList, and PVP robots also
		// receive network view ids.
		if( _kind == BattleRobo.CharaKind.Player ) {
			BattleManager.PlayerList.Add(battleRobo.gameObject);
			BattleManager.PlayerRoboList.Add(battleRobo.gameObject);
			if( _isLeader ) {
				BattleManager.LeaderRobo = (BattlePlayerRobo)battleRobo;
			}
			((BattlePlayerRobo)battleRobo).MainRockon = MainRockon;
			((BattlePlayerRobo)battleRobo).SubRockonList = SubRockonList;
		} else if( _kind == BattleRobo.CharaKind.Enemy ) {
			// A non-zero reinforce type keeps the enemy out of EnemyList and EnemyRoboList for
			// now.
			if( ((EnemyRoboInfo)_roboInfo).reinforceType != 0 ) {
				BattleManager.ReinforceEnemyList.Add(battleRobo.gameObject);
			} else {
				BattleManager.EnemyList.Add(battleRobo.gameObject);
				BattleManager.EnemyRoboList.Add(battleRobo.gameObject);
			}
		} else if( _kind == BattleRobo.CharaKind.Npc ) {
			BattleManager.ReinforceNpcList.Add(battleRobo.gameObject);
		} else if( _kind == BattleRobo.CharaKind.PVPPlayer ) {
			BattleManager.PlayerList.Add(battleRobo.gameObject);
			BattleManager.PlayerRoboList.Add(battleRobo.gameObject);
			if( _isLeader ) {
				BattleManager.LeaderRobo = (BattlePlayerRobo)battleRobo;
			}
			((BattlePlayerRobo)battleRobo).MainRockon = MainRockon;
			((BattlePlayerRobo)battleRobo).SubRockonList = SubRockonList;

			// 生成した順に、同じViewIDをプレイヤー側のビヘイビアにも設定
			int number = BattleManager.PlayerRoboList.IndexOf(battleRobo.gameObject);
			// The view id number is the robot's index in PlayerRoboList, which holds only robots,
			// so the first PVP player gets number 0.
			NetworkViewID networkViewID = PVPNetworkManager.Instance.GetMyViewID(number);
			(battleRobo as BattlePVPPlayerRobo).SetNetworkViewID(networkViewID);
		} else if( _kind == BattleRobo.CharaKind.PVPEnemy ) {
			BattleManager.EnemyList.Add(battleRobo.gameObject);
			BattleManager.EnemyRoboList.Add(battleRobo.gameObject);
			if( _isLeader ) {
				BattleManager.PVPEnemyLeaderRobo = (BattlePVPEnemyRobo)battleRobo;
			}
			(battleRobo as BattlePVPEnemyRobo).EnemyId = BattleManager.EnemyRoboList.Count;

			// ネットワークビュー付加
			int index = BattleManager.EnemyRoboList.IndexOf(battleRobo.gameObject);
			// Opposing robots take the other side's id at their EnemyRoboList index. EnemyId above
			// is the list count after adding, so the first opposing robot has EnemyId 1 and index
			// 0.
			NetworkViewID networkViewId = PVPNetworkManager.Instance.GetOtherViewID(index);	// 我々はエネミー側
			(battleRobo as BattlePVPEnemyRobo).SetNetworkViewID(networkViewId);
		} else {
			Debug.LogError("Invalid Kind : " + _kind.ToString());
		}
		battleRobo.BattleManager = BattleManager;

		// 機体タイプから、Prefabデータを取得して生成
		BattleRoboModel.RoboModelType roboType			= GetValidRoboType(_roboInfo.roboType, true);
		// The model prefab comes from the base type, which can differ from roboType through
		// material_main_id. It must have been loaded in step 2, or the dictionary lookup throws.
		BattleRoboModel.RoboModelType baseRoboType		= GetValidRoboType(GetBaseRoboType(roboType, robotParam.material_main_id), false);
		GameObject roboModelPrefab		= GetRoboModelPrefab(baseRoboType);
		GameObject roboModelSetter		= Instantiate(roboModelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		BattleRoboModel roboModel		= roboModelSetter.GetComponent<BattleRoboModel>();	// とりあえず
		roboModelSetter.transform.parent = battleRobo.transform;
		roboModelSetter.transform.localPosition = Vector3.zero;	// 位置修正
		roboModelSetter.transform.localRotation = Quaternion.identity;	// 向き修正
		battleRobo.RoboModel					= roboModel;

		// 主武器情報の修正(機体タイプ基準)
		BattleRobo.RoboAttackType attackType	= GetValidAttackType(baseRoboType, _roboInfo.attackType, true);
		// A blank weapon is replaced by the default for the attack type. The warnings below report
		// any change from the input data.
		BattleWeaponModel.WeaponType weaponType	= GetValidWeaponType(baseRoboType, attackType, _roboInfo.weaponType, true);
		if( weaponType == BattleWeaponModel.WeaponType.blank ) {
			weaponType = GetValidWeaponTypeFromAttackType(baseRoboType, attackType, true);
		}

		// 攻撃情報をセット
		if( attackType != _roboInfo.attackType ) {
			Debug.LogWarning("Change AttackType : " + roboType.ToString() + " : " + _roboInfo.attackType.ToString() + " -> " + attackType.ToString());
		}
		if( weaponType != _roboInfo.weaponType ) {
			Debug.LogWarning("Change WeaponType : " + roboType.ToString() + " : " + _roboInfo.weaponType.ToString() + " -> " + weaponType.ToString());
		}
		battleRobo.AttackType = attackType;
		battleRobo.WeaponType = weaponType;

		// 武器モデルをセット
		if( roboModel.IsAttachWeapon(weaponType) ) {
			// A weapon model is attached only when the model accepts it, and it then needs the
			// prefab loaded in step 4 under the same main and sub id key.
			int weaponId = BattleWeaponModel.GetWeaponIDFromType(weaponType);
			GameObject weaponPrefab = GetWeaponModelPrefab(weaponId, _roboInfo.weaponSubId);
			roboModel.AttachWeaponModel(weaponPrefab, false);
		}
		roboModel.SetWeaponType(weaponType);
		roboModel.SetIdlePause(weaponType, 0);

		// シールド情報を参照してシールドの使用の可否を決めさせる
		roboModel.SetShield(int.Parse(robotParam.shield_main_id) > 0 ? true : false);

		// 機体色の設定
		roboModel.SetExColor(int.Parse(robotParam.color_main_id));

		// 攻撃物をセットしておく
		if( attackType == BattleRobo.RoboAttackType.Jyuugeki || attackType == BattleRobo.RoboAttackType.Syahou ) {
			// Only gun and artillery attack types get bullets. Single-target bullets are
			// instantiated under the set root and driven through a BattleShot, and the prefab
			// itself is kept in BulletsOriginal.
			GameObject bulletsPrefab = null;
			bulletsPrefab = GetBulletsFromWeaponType(weaponType, WeaponBullets.TargetType.Single);

			if( (bool)bulletsPrefab ) {
				GameObject bulletsSetter = Instantiate(bulletsPrefab);
				BattleBullets bullets = bulletsSetter.GetComponent<BattleBullets>();
				bulletsSetter.transform.parent = charaPrefab.transform;
				battleRobo.BulletsOriginal = bulletsPrefab;

				// BattleShot をセット
				battleRobo.BattleShot = bulletsSetter.AddComponent<BattleShot>();
				battleRobo.BattleShot.Bullets = bullets;

				// 二刀流用のものをセット
				if( battleRobo.RoboModel.IsDoubleWeapon(attackType) ) {
					// A model with two weapons for this attack type gets a second, separate bullet
					// object for BattleShotSub.
					bulletsSetter = Instantiate(bulletsPrefab);
					bullets = bulletsSetter.GetComponent<BattleBullets>();
					bulletsSetter.transform.parent = charaPrefab.transform;

					// BattleShot をセット
					battleRobo.BattleShotSub = bulletsSetter.AddComponent<BattleShot>();
					battleRobo.BattleShotSub.Bullets = bullets;
				}
			}
		}

		// 振り向きモーション前の補正値セット
		switch(_kind) {
		// Shot and search angles come from common parameters per side; players and both PVP kinds
		// share the player values.
		case BattleRobo.CharaKind.Player:
		case BattleRobo.CharaKind.PVPPlayer:
		case BattleRobo.CharaKind.PVPEnemy:
			battleRobo.ShotAngle = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.PlayerShotAngle));
			battleRobo.SearchAngle = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.PlayerSearchAngle));
			break;
		case BattleRobo.CharaKind.Enemy:
			battleRobo.ShotAngle = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.EnemyShotAngle));
			battleRobo.SearchAngle = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.EnemySearchAngle));
			break;
		case BattleRobo.CharaKind.Npc:
			battleRobo.ShotAngle = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.NpcShotAngle));
			battleRobo.SearchAngle = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.NpcSearchAngle));
			break;
		default:
			Debug.LogError("invalid kind : " + _kind.ToString());
			break;
		}

		// 射程補正値
		if( _roboInfo.attackRange >= 0f ) {
			// A non-negative range from the data wins; otherwise the common range for the attack
			// type applies.
			battleRobo.ShotRange = _roboInfo.attackRange;
		} else {
			battleRobo.ShotRange = GetAttackRangeFromType(attackType);
		}

		// パラメータリストの攻撃間隔が0以上の場合はそちらを優先
		if( _roboInfo.attackInterval >= 0f ) {
			// A non-negative interval from the data wins; otherwise the per-weapon default from
			// GetAttackInterval applies.
			battleRobo.AttackInterval = _roboInfo.attackInterval;
		} else {
			battleRobo.AttackInterval = GetAttackInterval(weaponType);
		}

		// 補正値セット
		battleRobo.AttackMotionNumOfOneShot = GetAttackMotionNumOfOneShot(weaponType, battleRobo.RoboModel);
		battleRobo.AttackNumOfOneMotion = GetAttackNumOfOneMotion(weaponType, battleRobo.RoboModel);
		// This must follow GetAttackNumOfOneMotion, because the Blade motion time scales with that
		// count.
		battleRobo.AttackMotionTime = GetAttackMotionTime(weaponType, battleRobo.RoboModel, battleRobo.AttackNumOfOneMotion);
		battleRobo.HitNumOfOneMotion = GetHitNumOfOneMotion(weaponType);

		// ロボ情報セット
		battleRobo.BaseHP = _roboInfo.hp;
		battleRobo.HP = _roboInfo.hp;
		battleRobo.AttackValue = _roboInfo.attackDamage;
		battleRobo.MoveSpeed = _roboInfo.speed;
		battleRobo.PilotId = _roboInfo.pilotId;
		battleRobo.PilotRarity = _roboInfo.pilotRarity;
		battleRobo.RoboId = _roboInfo.roboId;
		battleRobo.RoboSkillId = _roboInfo.roboSkillId;
		// The level is raised to at least 1, so the default -1 becomes 1.
		battleRobo.RoboSkillLevel = Mathf.Max(_roboInfo.roboSkillLevel, 1);
        // Enemies and NPCs take skill duration from the skill timer table for their id and level,
        // keeping the component's own value when no row exists. Other kinds use roboSkillTime from
        // the data.
        if ( (_kind == BattleRobo.CharaKind.Enemy) || (_kind == BattleRobo.CharaKind.Npc) ) {
            M_skill_timer param = TrailSkillTable.GetSkillTimer(battleRobo.RoboSkillId, battleRobo.RoboSkillLevel);
            if ( param != null ) {
                battleRobo.RoboSkillTime = float.Parse( param.time );
            }
        } else {
		    battleRobo.RoboSkillTime = _roboInfo.roboSkillTime;
        }
		battleRobo.IsSkillChargeOnStart = _roboInfo.isSkillChargeOnStart;
		battleRobo.IsLeader = _isLeader;
		battleRobo.LeaderSkillId = _roboInfo.leaderSkillId;
		battleRobo.LeaderSkillLevel = _roboInfo.leaderSkillLevel;
		battleRobo.PilotTechnic = _roboInfo.pilotTechnic;
		battleRobo.WeakAdjust = _roboInfo.weakAdjust;
		// Stun added per hit depends only on the final weapon type.
		battleRobo.AddStunValue = GetAddStunValue(weaponType);

		// 超激固有対象判断
		if( _kind == BattleRobo.CharaKind.Player ) {
			// Only Player kind is checked for the raid attacker bonus. Both flags start false and
			// stay false outside raid battles.
			battleRobo.IsRaidTokkou = false;
			battleRobo.IsMainTokkou = false;
			if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ) {
				foreach(RaidRoboInfo raidRoboInfo in RaidInfoList) {
					// A specific match on a raid boss sets both flags, while a match on the
					// generic id -1 sets only IsRaidTokkou. Either way the loop ends at the first
					// entry where a check passes.
					if( RaidAttackerManager.IsRaidAttacker(raidRoboInfo.raidBossId, battleRobo.RoboId) ) {
						battleRobo.IsRaidTokkou = true;
						battleRobo.IsMainTokkou = true;
						break;
					} else if( RaidAttackerManager.IsRaidAttacker(-1, battleRobo.RoboId) ) {
						battleRobo.IsRaidTokkou = true;
						break;
					}
				}
				// Rare raid enemies are checked the same way, so this loop can still set
				// IsMainTokkou after the raid boss loop.
				foreach(EnemyRoboInfo enemyRoboInfo in EnemyInfoList) {
					if( RaidAttackerManager.IsRaidAttacker(enemyRoboInfo.raidBossId, battleRobo.RoboId) ) {
						battleRobo.IsRaidTokkou = true;
						battleRobo.IsMainTokkou = true;
						break;
					} else if( RaidAttackerManager.IsRaidAttacker(-1, battleRobo.RoboId) ) {
						battleRobo.IsRaidTokkou = true;
						break;
					}
				}
			} else {
				// 超激以外のステージなので無視する
			}
		} else if( _kind == BattleRobo.CharaKind.Enemy ) {
			((BattleEnemyRobo)battleRobo).RareRaidHpOnStart = SubInfo.raidHpOnStart;
			((BattleEnemyRobo)battleRobo).EnemyId = ((EnemyRoboInfo)_roboInfo).id;
			((BattleEnemyRobo)battleRobo).AIList = ((EnemyRoboInfo)_roboInfo).aiList;
			((BattleEnemyRobo)battleRobo).Reinforce = ((EnemyRoboInfo)_roboInfo).reinforceType;
			((BattleEnemyRobo)battleRobo).ReinforceValue = ((EnemyRoboInfo)_roboInfo).reinforceValue;
			((BattleEnemyRobo)battleRobo).ReinforceCamera = ((EnemyRoboInfo)_roboInfo).reinforceCamera;
			((BattleEnemyRobo)battleRobo).IsBoss = ((EnemyRoboInfo)_roboInfo).isBoss;
			((BattleEnemyRobo)battleRobo).DefenceValue = ((EnemyRoboInfo)_roboInfo).defence;
			((BattleEnemyRobo)battleRobo).GroupId = ((EnemyRoboInfo)_roboInfo).groupId;
			((BattleEnemyRobo)battleRobo).PlayerExp = ((EnemyRoboInfo)_roboInfo).playerExp;
			((BattleEnemyRobo)battleRobo).PilotExp = ((EnemyRoboInfo)_roboInfo).pilotExp;
			((BattleEnemyRobo)battleRobo).Money = ((EnemyRoboInfo)_roboInfo).money;
			((BattleEnemyRobo)battleRobo).RaidBossId = ((EnemyRoboInfo)_roboInfo).raidBossId;

			((BattleEnemyRobo)battleRobo).DamageMotionRate = ((EnemyRoboInfo)_roboInfo).damageMotionRate/100f;
			((BattleEnemyRobo)battleRobo).TargetTimeOutValue = ((EnemyRoboInfo)_roboInfo).targetTimeOut;
			((BattleEnemyRobo)battleRobo).RestartAction = ((EnemyRoboInfo)_roboInfo).restartAction;
			((BattleEnemyRobo)battleRobo).PatrolPointList = ((EnemyRoboInfo)_roboInfo).patrolPointList;
			((BattleEnemyRobo)battleRobo).PatrolWaitTime = ((EnemyRoboInfo)_roboInfo).patrolWaitTime;
			((BattleEnemyRobo)battleRobo).SearchRange = ((EnemyRoboInfo)_roboInfo).searchRange;
			((BattleEnemyRobo)battleRobo).RevengeTime = ((EnemyRoboInfo)_roboInfo).revengeTime;

			// ドロップアイテム情報参照
			((BattleEnemyRobo)battleRobo).DropItemCatId = -1;	// デフォルト
			// The first drop entry with this enemy id wins. Exp and money are replaced even when
			// catId is 0, which leaves DropItemCatId at -1.
			if( DropItemInfoList.Count > 0 ) {	// ドロップアイテムチェックがある場合のみ
				foreach(DropItemInfo dropItemInfo in DropItemInfoList) {
					if( dropItemInfo.enemyId == ((EnemyRoboInfo)_roboInfo).id ) {
						if( dropItemInfo.catId != 0 ) {
							((BattleEnemyRobo)battleRobo).DropItemCatId = dropItemInfo.catId;
							((BattleEnemyRobo)battleRobo).DropItemNum = dropItemInfo.num;
							((BattleEnemyRobo)battleRobo).DropItemRarity = dropItemInfo.rarity;
						}
						((BattleEnemyRobo)battleRobo).PlayerExp = dropItemInfo.playerExp;
						((BattleEnemyRobo)battleRobo).PilotExp = dropItemInfo.pilotExp;
						((BattleEnemyRobo)battleRobo).Money = dropItemInfo.money;
						break;
					}
				}
			}
		} else if( _kind == BattleRobo.CharaKind.Npc ) {
			((BattleNpcRobo)battleRobo).NpcId = ((NpcRoboInfo)_roboInfo).id;
			((BattleNpcRobo)battleRobo).AIList = ((NpcRoboInfo)_roboInfo).aiList;
			((BattleNpcRobo)battleRobo).Reinforce = ((NpcRoboInfo)_roboInfo).reinforceType;
			((BattleNpcRobo)battleRobo).ReinforceValue = ((NpcRoboInfo)_roboInfo).reinforceValue;
			((BattleNpcRobo)battleRobo).ReinforceCamera = ((NpcRoboInfo)_roboInfo).reinforceCamera;
			((BattleNpcRobo)battleRobo).CutinId = ((NpcRoboInfo)_roboInfo).cutinId;
		}

		// 座標や向きをセットしてAnimatorControllerを外部から割り当てると同時にAnimatorの取得
		Vector3 charaPos = new Vector3(_roboInfo.posX, 0, _roboInfo.posY);
		Quaternion charaRotate = Quaternion.AngleAxis(_roboInfo.angle, Vector3.up);
		// Scale comes from one common parameter and applies to every robot alike.
		float charaScale = float.Parse( BattleCommonParam.Get(BattleCommonParam.ParamType.RoboScale) );

		// Player-side positions are relative to the camera look point, and PVP enemies are offset
		// the opposite way, matching the camp placement.
		if( _kind == BattleRobo.CharaKind.Player || _kind == BattleRobo.CharaKind.PVPPlayer ) {
			charaPos.x += CameraInfo.lookX;
			charaPos.z += CameraInfo.lookY;
		}
		if( _kind == BattleRobo.CharaKind.PVPEnemy ) {
			charaPos.x += CameraInfo.lookX * -1f;
			charaPos.z += CameraInfo.lookY * -1f;
		}
		// PVP robots do not use their data angle. Each side faces 180 degrees when its look z is 0
		// or more and 0 degrees otherwise, with the enemy's look z negated.
		if( _kind == BattleRobo.CharaKind.PVPEnemy || _kind == BattleRobo.CharaKind.PVPPlayer) {
			float lookZ = CameraInfo.lookY * ((_kind == BattleRobo.CharaKind.PVPEnemy) ? -1f : 1f);
			if( lookZ >= 0f ) {
				charaRotate = Quaternion.AngleAxis(180f, Vector3.up);
			} else {
				charaRotate = Quaternion.AngleAxis(0f, Vector3.up);
			}
		}

		battleRobo.gameObject.transform.localPosition = charaPos;
		battleRobo.gameObject.transform.localRotation = charaRotate;
		battleRobo.gameObject.transform.localScale = Vector3.one * charaScale;

		// Only Player kind, not PVPPlayer, is pushed out of the camp. The camp collider bounds are
		// enlarged by 30 percent, and a robot inside them is moved to the edge along the axis
		// where it lies farther from the camp centre.
		if(_kind == BattleRobo.CharaKind.Player) {	// 陣地中のプレイヤーがカメラのリミットからはみ出さないようにする
			Bounds campBound = BattleManager.PlayerCamp.TouchCol.GetComponent<BoxCollider>().bounds;
			campBound.size *= 1.3f;// 若干広く処理

			// Bounds.Contains works on world positions, so the push below is done in world space
			// too.
			if(campBound.Contains(battleRobo.gameObject.transform.position)) {	// 陣地にプレイヤーが配置されてるとき

				Vector2 wkCampExtent = new Vector2(campBound.extents.x, campBound.extents.z );

				// 配置ポジションを決める
				Vector3 playerPosition = battleRobo.gameObject.transform.position;
				Vector3 campPosition = BattleManager.PlayerCamp.gameObject.transform.position;
				Vector3 invCampispos = (playerPosition - campPosition);
				Vector2 distance = new Vector2(invCampispos.x, invCampispos.z);

				// For example, a camp at (0, 0, 0) with enlarged extents x 5 and z 4 and a robot
				// at (2, 0, 1): |2| >= |1|, so x becomes 5 and z stays 1. A tie goes to x.
				if( Mathf.Abs(distance.x) >= Mathf.Abs(distance.y) ) {
					if( distance.x >= 0f ) {
						playerPosition.x = campPosition.x + wkCampExtent.x;
					} else {
						playerPosition.x = campPosition.x - wkCampExtent.x;
					}
				} else {
					if( distance.y >= 0f ) {
						playerPosition.z = campPosition.z + wkCampExtent.y;
					} else {
						playerPosition.z = campPosition.z - wkCampExtent.y;
					}
				}
				battleRobo.gameObject.transform.position = playerPosition;
			}
		}

		// ステージに配置するのに合わせて、アニメーションの方向修正
		battleRobo.InitAnimatorController();
	}
	/// <summary>
	/// void SetRaidRoboToStage レイドのボスをセットする
	/// </summary>
	void SetRaidRoboToStage(RaidRoboInfo _roboInfo) {
		// とりあえずの生成
		GameObject raidBossSetter = Instantiate(RaidBossSetPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// The raid boss component is added at run time to the object that holds
		// BattleRaidRoboOption inside the set prefab.
		raidBossSetter.transform.parent = BattleRootObj.transform;

		BattleRaidRoboOption battleRobo = raidBossSetter.GetComponentInChildren<BattleRaidRoboOption>();
		BattleRaidRobo raidRobo = battleRobo.gameObject.AddComponent<BattleRaidRobo>();
		raidRobo.RoboOption = battleRobo;
		// Raid bosses always join the active enemy lists; there is no reinforcement path for them.
		BattleManager.EnemyList.Add(raidRobo.gameObject);
		BattleManager.EnemyRoboList.Add(raidRobo.gameObject);
		raidRobo.BattleManager = BattleManager;

		// 機体タイプから、Prefabデータを取得して生成
		GameObject roboModelPrefab	= GetRaidBossModelPrefab(_roboInfo.roboType);
		// The model comes from raidRoboPrefabDic, which holds only types whose boss had a raid
		// table row; other types throw on lookup.
		GameObject roboModelSetter		= Instantiate(roboModelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		BattleRaidBossModel roboModel	= roboModelSetter.GetComponent<BattleRaidBossModel>();
		roboModelSetter.transform.parent = raidRobo.transform;
		roboModelSetter.transform.localPosition = Vector3.zero;	// 位置修正
		roboModelSetter.transform.localRotation = Quaternion.identity;	// 向き修正

		raidRobo.RoboModel = roboModel;


		// ロボ情報セット
		raidRobo.AttackType			= _roboInfo.attackType;
		// Stats come only from the entry, which UpdateRaidInfoListByParameterTable may already
		// have overwritten.
		raidRobo.BaseHP				= _roboInfo.hp;
		raidRobo.HP					= _roboInfo.hp;
		raidRobo.HpOnStart			= SubInfo.raidHpOnStart;
		raidRobo.AttackValue		= _roboInfo.attackDamage;
		raidRobo.MoveSpeed			= _roboInfo.speed;
		// The shot angles below still use the enemy common values.
		raidRobo.ShotRange			= -1f;	// -1にして、振り向きなどを呼ばないよう変更する
		raidRobo.ShotAngle			= float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.EnemyShotAngle));
		raidRobo.SearchAngle		= float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.EnemySearchAngle));

		raidRobo.EnemyId			= _roboInfo.id;
		raidRobo.AIList				= _roboInfo.aiList;
		raidRobo.AttackSetList	= _roboInfo.attackSetList;
		raidRobo.AttackPatternList	= _roboInfo.attackPatternList;
		raidRobo.IsBoss				= _roboInfo.isBoss;
		raidRobo.PlayerExp			= _roboInfo.playerExp;
		raidRobo.PilotExp			= _roboInfo.pilotExp;
		raidRobo.Money				= _roboInfo.money;
		raidRobo.DefenceValue		= _roboInfo.defence;

		raidRobo.StunMax			= _roboInfo.stunMax;
		raidRobo.StunResist			= _roboInfo.stunResist;
		// -1 means no item drop unless a drop entry below sets a category.
		raidRobo.DropItemCatId = -1; // デフォルト
		raidRobo.RaidBossId = _roboInfo.raidBossId;

		raidRobo.TargetTimeOutValue	= _roboInfo.targetTimeOut;

		raidRobo.RestartAction = _roboInfo.restartAction;

		// ドロップアイテム情報参照
		if( DropItemInfoList.Count > 0 ) {	// ドロップアイテムチェックがある場合のみ
			// Same drop rule as for normal enemies: the first matching id wins, and a catId of 0
			// keeps DropItemCatId at -1 while still replacing exp and money.
			foreach(DropItemInfo dropItemInfo in DropItemInfoList) {
				if( dropItemInfo.enemyId == _roboInfo.id ) {
					if( dropItemInfo.catId != 0 ) {
						raidRobo.DropItemCatId = dropItemInfo.catId;
						raidRobo.DropItemNum = dropItemInfo.num;
						raidRobo.DropItemRarity = dropItemInfo.rarity;
					}
					raidRobo.PlayerExp = dropItemInfo.playerExp;
					raidRobo.PilotExp = dropItemInfo.pilotExp;
					raidRobo.Money = dropItemInfo.money;
					break;
				}
			}
		}

		// 発光色の設定
		roboModel.SetExColor(_roboInfo.color);

		// 攻撃物をセットしておく
		foreach(BattleRaidRobo.AttackSet attackSet in raidRobo.AttackSetList) {
			// For each gun or artillery attack set, one bullet object is created per fire point of
			// the model for that weapon. For example, Missile with 4 missile fire points adds 4
			// BattleShot entries; weapons other than the four listed use the generic shot fire
			// points.
			if( attackSet.attackType == BattleRobo.RoboAttackType.Jyuugeki || attackSet.attackType == BattleRobo.RoboAttackType.Syahou ) {
				// Uses the attack set's own target type, so area bullets from BulletsList can be
				// chosen here, unlike for normal robots.
				GameObject bulletsPrefab = GetBulletsFromWeaponType(attackSet.weaponType, attackSet.targetType);
				if( (bool)bulletsPrefab ) {
					int cloneNum = 0;
					switch(attackSet.weaponType) {
					case BattleWeaponModel.WeaponType.Grenade:
						cloneNum = raidRobo.RoboModel.UniqueGrenadeFireTransList.Count;
						break;
					case BattleWeaponModel.WeaponType.Cannon:
						cloneNum = raidRobo.RoboModel.UniqueCanonShotFireTransList.Count;
						break;
					case BattleWeaponModel.WeaponType.Missile:
						cloneNum = raidRobo.RoboModel.UniqueMissileShotFireTransList.Count;
						break;
					case BattleWeaponModel.WeaponType.Rocket:
						cloneNum = raidRobo.RoboModel.UniqueRocketShotFireTransList.Count;
						break;
					default:
						cloneNum = raidRobo.RoboModel.UniqueShotFireTransList.Count;
						break;
					}

					for(int idx = 0; idx < cloneNum; idx++) {
						GameObject bulletsSetter = Instantiate(bulletsPrefab);
						BattleBullets bullets = bulletsSetter.GetComponent<BattleBullets>();
						bulletsSetter.transform.parent = raidBossSetter.transform;

						// BattleShot をセット
						BattleShot battleShot = bulletsSetter.AddComponent<BattleShot>();
						battleShot.Bullets = bullets;
						// The attack set collects its BattleShot objects in creation order, one
						// per fire point.
						attackSet.battleShotList.Add(battleShot);
					}
				}
			}
		}

		// 座標や向きをセット
		Vector3 charaPos = new Vector3(_roboInfo.posX, 0, _roboInfo.posY);
		// Raid bosses use their data angle and are not offset by the camera look point.
		Quaternion charaRotate = Quaternion.AngleAxis(_roboInfo.angle, Vector3.up);
		float charaScale = float.Parse( BattleCommonParam.Get(BattleCommonParam.ParamType.RoboScale) );

		raidRobo.gameObject.transform.localPosition = charaPos;
		raidRobo.gameObject.transform.localRotation = charaRotate;
		raidRobo.gameObject.transform.localScale = Vector3.one * charaScale;
	}

//────────────────────────────────────────────────────────────────────
// Parameter Get Methods
//────────────────────────────────────────────────────────────────────
	//----------------------------------------------------------------
	// RoboModelType
	//----------------------------------------------------------------
	 /// <summary>
	 /// GameObject GetRoboModelPrefab ロボモデルのプレハブを取得する
	 /// </summary>
	GameObject GetRoboModelPrefab(BattleRoboModel.RoboModelType _type) {
		// Throws if the type was never requested, and returns null while its load is still
		// pending.
		return roboPrefabDic[_type];
	}
	/// <summary>
	/// Same rule for raid models: a type never requested throws.
	/// </summary>
	GameObject GetRaidBossModelPrefab(BattleRaidBossModel.RoboModelType _type) {
		return raidRoboPrefabDic[_type];
	}
	/// <summary>
	/// GameObject GetCampPrefab キャンプのプレハブを取得する
	/// </summary>
	GameObject GetCampPrefab(string _mapRootName) {
		// The map root name is not read; the single camp prefab serves every camp.
		if (campPrefabDic.ContainsKey(0)) {
			return campPrefabDic[0];
		}
		return null;
	}
	/// <summary>
	/// GameObject GetItemBoxPrefab アイテム箱のプレハブを取得する
	/// </summary>
	GameObject GetItemBoxPrefab(BattleItemBox.BoxType _type, string _mapRootName) {
		List<BattleItemBox.BoxType> commonBoxTypes = new List<BattleItemBox.BoxType>();
		commonBoxTypes.Add(BattleItemBox.BoxType.RecoverCampHp);
		commonBoxTypes.Add(BattleItemBox.BoxType.RecoverCampStock);

		// With BattleRoot.LoadLocalScene set, this logs and returns null for any type. Otherwise
		// the dictionary is chosen by IsPVP and indexed directly.
		if( BattleManager.IsPVP ) {
			if( BattleRoot.LoadLocalScene ) {
				Debug.LogError("NotFound ItemBoxPrefab : " + _type.ToString() + ", " + _mapRootName);
				return null;
			} else {
				return pvpItemBoxPrefabDic[_type];
			}
		} else {
			if( BattleRoot.LoadLocalScene ) {
				Debug.LogError("NotFound ItemBoxPrefab : " + _type.ToString() + ", " + _mapRootName);
				return null;
			} else {
				return itemBoxPrefabDic[_type];
			}
		}
	}

	/// <summary>
	/// GameObject GetBulletsFromWeaponType 武器タイプとターゲットタイプに対応した弾を取得
	/// </summary>
	GameObject GetBulletsFromWeaponType(BattleWeaponModel.WeaponType _weaponType, WeaponBullets.TargetType _target) {
		// Linear search in inspector order. A missing pair logs and returns null, and callers then
		// create no bullets.
		foreach(WeaponBullets item in BulletsList) {
			if( item.Type == _weaponType && item.Target == _target ) {
				return item.Bullets;
			}
		}

		Debug.LogError("invalid type : " + _weaponType + ", target : " + _target.ToString());
		return null;
	}

	/// <summary>
	/// float GetAttackInterval 攻撃間隔を返却
	/// </summary>
	float GetAttackInterval(BattleWeaponModel.WeaponType _weaponType) {
		// Default interval used when the data has no value of 0 or more. Unlisted types log and
		// return 0.
		switch(_weaponType) {
		case BattleWeaponModel.WeaponType.Mace:			return 0.25f;
		case BattleWeaponModel.WeaponType.Knife:		return 0.0f;
		case BattleWeaponModel.WeaponType.Sword:		return 0.5f;
		case BattleWeaponModel.WeaponType.Blade:		return 0.5f;
		case BattleWeaponModel.WeaponType.HandGun:		return 0.5f;
		case BattleWeaponModel.WeaponType.Rifle:		return 0.5f;
		case BattleWeaponModel.WeaponType.MachineGun:	return 1.0f;
		case BattleWeaponModel.WeaponType.Gatling:		return 0.0f;
		case BattleWeaponModel.WeaponType.Rocket:		return 1.0f;
		case BattleWeaponModel.WeaponType.Grenade:		return 1.0f;
		case BattleWeaponModel.WeaponType.Cannon:		return 1f;
		case BattleWeaponModel.WeaponType.Missile:		return 1.0f;
		default:
			Debug.LogError("Invalid WeaponType : " + _weaponType.ToString());
			return 0f;
		}
	}
	/// <summary>
	/// float GetAttackMotionTime 攻撃のモーション尺を返却
	/// </summary>
	float GetAttackMotionTime(BattleWeaponModel.WeaponType _weaponType, BattleRoboModel _roboModel, int _attackNumOfOneMotion) {
		// Times are frame counts at 60 fps. For example, Mace gives 90 / 60 = 1.5 s, MachineGun 6
		// / 60 = 0.1 s, and Blade with two attacks per motion 180 / 60 = 3 s.
		const int attackMotionFps = 60;

		switch(_weaponType) {
		case BattleWeaponModel.WeaponType.Mace:			return 90f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Knife:		return 60f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Sword:		return 90f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Blade:		return (90f * _attackNumOfOneMotion) / attackMotionFps; // 長さと、回数が影響する
		case BattleWeaponModel.WeaponType.HandGun:		return 60f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Rifle:		return 60f / attackMotionFps;
		case BattleWeaponModel.WeaponType.MachineGun:	return 6f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Gatling:		return 6f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Rocket:		return 30f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Grenade:		return 30f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Cannon:		return 60f / attackMotionFps;
		case BattleWeaponModel.WeaponType.Missile:		return 7.5f / attackMotionFps;
		default:
			Debug.LogError("Invalid WeaponType : " + _weaponType.ToString());
			return 1f;
		}
	}
	/// <summary>
	/// int GetAttackMotionNumOfOneShot 1攻撃モーション中の攻撃回数
	/// </summary>
	int GetAttackMotionNumOfOneShot(BattleWeaponModel.WeaponType _weaponType, BattleRoboModel _roboModel) {
		// Motions per shot. For Blade this and GetAttackNumOfOneMotion trade off: a double sword
		// gives 1 motion of 2 attacks and a single blade 2 motions of 1, so both make 2 attacks.
		switch(_weaponType) {
		case BattleWeaponModel.WeaponType.Mace:			return 1;
		case BattleWeaponModel.WeaponType.Knife:		return 1;
		case BattleWeaponModel.WeaponType.Sword:		return 1;
		case BattleWeaponModel.WeaponType.Blade:		return _roboModel.IsDoubleSword ? 1 : 2;
		case BattleWeaponModel.WeaponType.HandGun:		return 1;
		case BattleWeaponModel.WeaponType.Rifle:		return 3;
		case BattleWeaponModel.WeaponType.MachineGun:	return 10;
		case BattleWeaponModel.WeaponType.Gatling:		return 10;
		case BattleWeaponModel.WeaponType.Rocket:		return 2;
		case BattleWeaponModel.WeaponType.Grenade:		return 3;
		case BattleWeaponModel.WeaponType.Cannon:		return 1;
		case BattleWeaponModel.WeaponType.Missile:		return 8;
		default:
			Debug.LogError("Invalid WeaponType : " + _weaponType.ToString());
			return 1;
		}
	}

	/// <summary>
	/// int GetAttackNumOfOneMotion 1モーションごとの攻撃回数
	/// </summary>
	int GetAttackNumOfOneMotion(BattleWeaponModel.WeaponType _weaponType, BattleRoboModel _roboModel) {
		switch(_weaponType) {
		case BattleWeaponModel.WeaponType.Mace:			return 1;
		case BattleWeaponModel.WeaponType.Knife:		return 1;
		case BattleWeaponModel.WeaponType.Sword:		return 1;
		case BattleWeaponModel.WeaponType.Blade:		return _roboModel.IsDoubleSword ? 2 : 1;
		case BattleWeaponModel.WeaponType.HandGun:		return 1;
		case BattleWeaponModel.WeaponType.Rifle:		return 1;
		case BattleWeaponModel.WeaponType.MachineGun:	return 1;
		case BattleWeaponModel.WeaponType.Gatling:		return 1;
		case BattleWeaponModel.WeaponType.Rocket:		return 1;
		case BattleWeaponModel.WeaponType.Grenade:		return 1;
		case BattleWeaponModel.WeaponType.Cannon:		return 1;
		case BattleWeaponModel.WeaponType.Missile:		return 1;
		default:
			Debug.LogError("Invalid WeaponType : " + _weaponType.ToString());
			return 1;
		}
	}

	/// <summary>
	/// int GetHitNumOfOneMotion 1モーションごとのダメージ判定回数
	/// </summary>
	int GetHitNumOfOneMotion(BattleWeaponModel.WeaponType _weaponType) {
		// Damage checks per motion. Knife and Blade register two hits, and every other listed
		// weapon one.
		switch(_weaponType) {
		case BattleWeaponModel.WeaponType.Mace:			return 1;
		case BattleWeaponModel.WeaponType.Knife:		return 2;
		case BattleWeaponModel.WeaponType.Sword:		return 1;
		case BattleWeaponModel.WeaponType.Blade:		return 2; // 1つの武器内で2回
		case BattleWeaponModel.WeaponType.HandGun:		return 1;
		case BattleWeaponModel.WeaponType.Rifle:		return 1;
		case BattleWeaponModel.WeaponType.MachineGun:	return 1;
		case BattleWeaponModel.WeaponType.Gatling:		return 1;
		case BattleWeaponModel.WeaponType.Rocket:		return 1;
		case BattleWeaponModel.WeaponType.Grenade:		return 1;
		case BattleWeaponModel.WeaponType.Cannon:		return 1;
		case BattleWeaponModel.WeaponType.Missile:		return 1;
		default:
			Debug.LogError("Invalid WeaponType : " + _weaponType.ToString());
			return 1;
		}
	}

	/// <summary>
	/// 武器毎のスタン加算値
	/// </summary>
	/// <param name="_weaponType"></param>
	float GetAddStunValue(BattleWeaponModel.WeaponType _weaponType) {
		// Stun added per hit, read as text from raid common parameters and parsed. Unlisted types
		// log and return 1.
		switch(_weaponType) {
		case BattleWeaponModel.WeaponType.Mace:			return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunMace));
		case BattleWeaponModel.WeaponType.Knife:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunKnife));
		case BattleWeaponModel.WeaponType.Sword:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunSword));
		case BattleWeaponModel.WeaponType.Blade:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunBlade));
		case BattleWeaponModel.WeaponType.HandGun:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunHandGun));
		case BattleWeaponModel.WeaponType.Rifle:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunRifle));
		case BattleWeaponModel.WeaponType.MachineGun:	return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunMachineGun));
		case BattleWeaponModel.WeaponType.Gatling:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunGatling));
		case BattleWeaponModel.WeaponType.Rocket:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunRocket));
		case BattleWeaponModel.WeaponType.Grenade:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunGrenade));
		case BattleWeaponModel.WeaponType.Cannon:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunCannon));
		case BattleWeaponModel.WeaponType.Missile:		return float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddStunMissile));
		default:
			Debug.LogError("Invalid WeaponType : " + _weaponType.ToString());
			return 1f;
		}
	}

	/// <summary>
	/// float GetAttackRange 攻撃範囲を返却
	/// </summary>
	public static float GetAttackRangeFromType(BattleRobo.RoboAttackType _atkType) {
		// Public so other code can get the same default range. Unlisted attack types, blank among
		// them, log and return 1.
		switch(_atkType) {
		case BattleRobo.RoboAttackType.Kinsetu:		return float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeKinsetu));		// Kinsetu
		case BattleRobo.RoboAttackType.Jyuugeki:	return float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeJyuugeki));		// Jyuugeki
		case BattleRobo.RoboAttackType.Syahou:		return float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeSyahou));		// Syahou
		default:
			Debug.LogError("Invalid AttackType : " + _atkType.ToString());
			return 1f;
		}
	}
	/// <summary>
	/// int GetValidSkillId スキルIDを識別して返却
	/// </summary>
	public static int GetValidSkillId(int _skillId, BattleRobo.RoboAttackType _atkType) {
		// Returns the id as given for every attack type.
		return _skillId;
	}
	/// <summary>
	/// Fixed id per attack type, and 1 for any other value.
	/// </summary>
	public static int GetSkillIdDebug(BattleRobo.RoboAttackType _atkType) {
		// 攻撃タイプ依存にしてみる
		switch(_atkType) {
		case BattleRobo.RoboAttackType.Kinsetu:		return 7;
		case BattleRobo.RoboAttackType.Jyuugeki:	return 8;
		case BattleRobo.RoboAttackType.Syahou:		return 9;
		default:
			return 1;
		}
	}

	/// <summary>
	/// Takes the first mission whose map_set equals the stage id. No match logs a warning and
	/// returns -1, which callers treat as no mission.
	/// </summary>
	public static int GetMissionIdFromStageId(int _stageId) {
		M_mission[] missionList = ParameterM_mission.Get();
		foreach(var mission in missionList) {
			if( int.Parse(mission.map_set) == _stageId ) {
				return int.Parse(mission.id);
			}
		}
		Debug.LogWarning("invalid stageId : " + _stageId.ToString() + ", debugMissionId : " + s_debugMissionId.ToString());
		return -1;
	}

//────────────────────────────────────────────────────────────────────
// Load Methods
//────────────────────────────────────────────────────
	// =========================================================== AssetBundle
	/// <summary>
	/// void LoadAllModelAssetBundle ステージ上で使用しているすべての機体データのab読み込み
	/// </summary>
	void LoadAllModelAssetBundle() {
		// Only the robot dictionary is cleared, so on a retry any item box, camp and raid model
		// already loaded is kept and skipped.
		roboPrefabDic.Clear();
		foreach(var param in RaidInfoList) {
			// A raid boss without a table row is only logged, so no model is requested and
			// SetRaidRoboToStage cannot find one later.
			M_raid_boss raidParam = param.raidBossId >= 0 ? RaidTable.Get(param.raidBossId) : null;
			if( raidParam != null ) {
				LoadRaidBossAssetBundleToDictionary(param.roboType, raidParam);
			} else {
				Debug.LogError("RaidBossIdが正常に設定されているか確認してください。");
				Debug.LogError("RaidBossId : " + param.raidBossId.ToString());
			}
		}
		foreach(var param in EnemyInfoList) {
			// Enemies with a raid table row load a rare raid model into roboPrefabDic under their
			// own roboType. Others load through their robot row and base type.
			M_raid_boss raidParam = param.raidBossId >= 0 ? RaidTable.Get(param.raidBossId) : null;
			if( raidParam != null ) {
				LoadRareRaidAssetBundleToDictionary(param.roboType, raidParam);
			} else {
				// RobotTable.Get must return a row here, since the loader reads its material id
				// and bundle name.
				LoadRoboAssetBundleToDictionary(param.roboType, RobotTable.Get(param.roboId));
			}
		}
		foreach(var param in PlayerInfoList) {
			LoadRoboAssetBundleToDictionary(param.roboType, RobotTable.Get(param.roboId));
		}
		foreach(var param in NpcInfoList) {
			LoadRoboAssetBundleToDictionary(param.roboType, RobotTable.Get(param.roboId));
		}
		foreach(var param in PVPEnemyInfoList) {
			LoadRoboAssetBundleToDictionary(param.roboType, RobotTable.Get(param.roboId));
		}
		// The camp and item boxes are requested for every stage, even when the data has no boxes.
		LoadCampAssetBundle(BattleManager.MapRoot.name);
		if( BattleManager.IsPVP ) {
			// PVP loads only the two recovery box types, into the separate PVP dictionary. Other
			// battles load the three treasure types plus the two recovery types.
			BattleItemBox.BoxType[] boxTypes = { BattleItemBox.BoxType.RecoverCampHp, BattleItemBox.BoxType.RecoverCampStock };
			foreach(BattleItemBox.BoxType type in boxTypes) {
				LoadPvpItemBoxAssetBundleToDictionary(BattleManager.MapRoot.name, type);
			}
		} else {
			BattleItemBox.BoxType[] boxTypes = { BattleItemBox.BoxType.Copper, BattleItemBox.BoxType.Gold, BattleItemBox.BoxType.Silver, BattleItemBox.BoxType.RecoverCampHp, BattleItemBox.BoxType.RecoverCampStock };
			foreach(BattleItemBox.BoxType type in boxTypes) {
				LoadItemBoxAssetBundleToDictionary(BattleManager.MapRoot.name, type);
			}
		}
	}
	/// <summary>
	/// void LoadWeaponModelAssetBundle ステージ上で使用しているすべての武器モデルデータのab読み込み
	/// </summary>
	void LoadWeaponModelAssetBundle() {
		// Runs only after robot prefabs are present, because each entry reads its model prefab's
		// IsAttachWeapon to decide whether a weapon model is needed.
		weaponPrefabDic.Clear();
		foreach(var param in EnemyInfoList) {
			BattleRoboModel.RoboModelType roboType		= GetValidRoboType(param.roboType, true);
			// The base type is resolved the same way as in SetRoboToStage.
			BattleRoboModel.RoboModelType baseRoboType	= GetValidRoboType(GetBaseRoboType(roboType, RobotTable.Get(param.roboId).material_main_id), false);
			BattleRoboModel roboModel = GetRoboModelPrefab(baseRoboType).GetComponent<BattleRoboModel>();
			if( roboModel.IsAttachWeapon(param.weaponType) ) {
				LoadWeaponAssetBundleToDictionary(param.weaponType, param.weaponSubId);
			}
		}
		foreach(var param in PlayerInfoList) {
			BattleRoboModel.RoboModelType roboType		= GetValidRoboType(param.roboType, true);
			BattleRoboModel.RoboModelType baseRoboType	= GetValidRoboType(GetBaseRoboType(roboType, RobotTable.Get(param.roboId).material_main_id), false);
			BattleRoboModel roboModel = GetRoboModelPrefab(baseRoboType).GetComponent<BattleRoboModel>();
			if( roboModel.IsAttachWeapon(param.weaponType) ) {
				LoadWeaponAssetBundleToDictionary(param.weaponType, param.weaponSubId);
			}
		}
		foreach(var param in NpcInfoList) {
			BattleRoboModel.RoboModelType roboType		= GetValidRoboType(param.roboType, true);
			BattleRoboModel.RoboModelType baseRoboType	= GetValidRoboType(GetBaseRoboType(roboType, RobotTable.Get(param.roboId).material_main_id), false);
			BattleRoboModel roboModel = GetRoboModelPrefab(baseRoboType).GetComponent<BattleRoboModel>();
			if( roboModel.IsAttachWeapon(param.weaponType) ) {
				LoadWeaponAssetBundleToDictionary(param.weaponType, param.weaponSubId);
			}
		}
		foreach(var param in PVPEnemyInfoList) {
			BattleRoboModel.RoboModelType roboType		= GetValidRoboType(param.roboType, true);
			BattleRoboModel.RoboModelType baseRoboType	= GetValidRoboType(GetBaseRoboType(roboType, RobotTable.Get(param.roboId).material_main_id), false);
			BattleRoboModel roboModel = GetRoboModelPrefab(baseRoboType).GetComponent<BattleRoboModel>();
			if( roboModel.IsAttachWeapon(param.weaponType) ) {
				LoadWeaponAssetBundleToDictionary(param.weaponType, param.weaponSubId);
			}
		}
	}

	/// <summary>
	/// Loads the robo asset bundle dictionary.ロボットの機体データを読み込んで辞書クラスに格納
	/// </summary>
	void LoadRoboAssetBundleToDictionary(BattleRoboModel.RoboModelType _roboType, M_robot _roboParam) {
		// Skips base types already present, whether pending or loaded, so robots sharing a model
		// trigger a single download.
		BattleRoboModel.RoboModelType roboType = GetValidRoboType(_roboType, true);
		BattleRoboModel.RoboModelType baseRoboType = GetValidRoboType(GetBaseRoboType(roboType, _roboParam.material_main_id), false);

		if( roboPrefabDic.ContainsKey(baseRoboType) ) {			// 既に格納されている
			return;
		}
		// The null placeholder marks the load as pending for the polling in Update.
		roboPrefabDic[baseRoboType] = null;
		AssetBundleManager.LoadResource(_roboParam.disp_3d_image_id, (UnityEngine.Object res) => {
			// A failure logs, raises m_isDownloadError and removes the key, which both ends the
			// wait in step 3 and lets a retry request it again.
			if( res == null ) {
				Debug.LogError("LoadRoboAssetBundle Failed ! : type[" + _roboType.ToString() + "] : name[" + _roboParam.name + "] : 3d_image[" + _roboParam.disp_3d_image_id + "]");
				m_isDownloadError = true;
				roboPrefabDic.Remove(baseRoboType);
			} else {
				roboPrefabDic[baseRoboType] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}
	/// <summary>
	/// void LoadRaidBossAssetBundleToDictionary RaidBossのPrefabを読み込んで辞書クラスに格納
	/// </summary>
	void LoadRaidBossAssetBundleToDictionary(BattleRaidBossModel.RoboModelType _raidType, M_raid_boss _raidParam) {
		BattleRaidBossModel.RoboModelType roboType = GetValidRaidBossType(_raidType, true);

		// Keyed by raid model type, with the same pending-null and remove-on-failure pattern as
		// the robot loader.
		if( raidRoboPrefabDic.ContainsKey(roboType) ) {
			return;
		}
		raidRoboPrefabDic[roboType] = null;
		AssetBundleManager.LoadResource(_raidParam.disp_3d_image_id, (UnityEngine.Object res) => {
			if( res == null ) {
				Debug.LogError("LoadRoboAssetBundle Failed ! : type[" + _raidType.ToString() + "]");
				m_isDownloadError = true;
				raidRoboPrefabDic.Remove(roboType);
			} else {
				raidRoboPrefabDic[roboType] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}
	/// <summary>
	/// void LoadRareRaidAssetBundleToDictionary レアレイドのPrefabを読み込んで辞書クラスに格納
	/// </summary>
	void LoadRareRaidAssetBundleToDictionary(BattleRoboModel.RoboModelType _roboType, M_raid_boss _raidParam) {
		// Rare raid models are keyed by the robot's own roboType with no base-type lookup, and the
		// bundle name comes from the raid boss row.
		BattleRoboModel.RoboModelType roboType = GetValidRoboType(_roboType, true);

		if( roboPrefabDic.ContainsKey(roboType) ) {
			return;
		}
		roboPrefabDic[roboType] = null;
		AssetBundleManager.LoadResource(_raidParam.disp_3d_image_id, (UnityEngine.Object res) => {
			if( res == null ) {
				Debug.LogError("LoadRoboAssetBundle Failed ! : type[" + _roboType.ToString() + "]");
				m_isDownloadError = true;
				roboPrefabDic.Remove(_roboType);
			} else {
				roboPrefabDic[_roboType] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}
	/// <summary>
	/// Loads the weapon asset bundle dictionary.
	/// </summary>
	void LoadWeaponAssetBundleToDictionary(BattleWeaponModel.WeaponType _weaponType, int _subId) {
		int weaponId			= BattleWeaponModel.GetWeaponIDFromType(_weaponType);
		// For example, main id 3 with sub id 12 gives key 300012.
		int prefabKey			= GetWeaponPrefabKey(weaponId, _subId);

		if( weaponPrefabDic.ContainsKey(prefabKey) ) {			// 既に格納されている
			return;
		}
		// A weapon shared by several robots is requested only once, with the same pending and
		// failure handling as the robot loader.
		weaponPrefabDic[prefabKey] = null;

		// The bundle path comes from BattleWeaponModel for the main and sub id.
		string path = BattleWeaponModel.GetWeaponPrefabPath(weaponId, _subId);
		AssetBundleManager.LoadResource(path, (UnityEngine.Object res) => {
			if( res == null ) {
				Debug.LogError("LoadWeaponAssetBundle Failed ! : type[" + _weaponType.ToString() + "] : path[" + path + "]");
				m_isDownloadError = true;
				weaponPrefabDic.Remove(prefabKey);
			} else {
				weaponPrefabDic[prefabKey] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}
	/// <summary>
	/// 武器モデル情報を取得
	/// </summary>
	/// <param name="_mainId"></param>
	/// <param name="_subId"></param>
	/// <returns></returns>
	GameObject GetWeaponModelPrefab(int _mainId, int _subId) {
		// Throws if this key was never requested in step 3.
		int idx = GetWeaponPrefabKey(_mainId, _subId);
		return weaponPrefabDic[idx];
	}
	int GetWeaponPrefabKey(int _mainId, int _subId) {
		// Packs both ids into one key: main id times 100000 plus sub id.
		int idx = _mainId * 100000 + _subId;
		return idx;
	}

	/// <summary>
	/// void LoadItemBoxAssetBundleToDictionary アイテム箱のPrefabを読み込んで辞書クラスに格納
	/// </summary>
	void LoadItemBoxAssetBundleToDictionary(string mapRootName, BattleItemBox.BoxType boxType) {
		if( itemBoxPrefabDic.ContainsKey(boxType) ) {
			return;
		}
		itemBoxPrefabDic[boxType] = null;

		string bundleName = string.Empty;
		// Recovery boxes use fixed bundle names. Other types use the map prefix before the first
		// underscore, then "_item_" and the enum name, so map root "forest_01" with Gold gives
		// "forest_item_Gold".
		if( boxType == BattleItemBox.BoxType.RecoverCampHp ) {
			bundleName = "map_item_recovery_b";
		} else if( boxType == BattleItemBox.BoxType.RecoverCampStock ) {
			bundleName = "map_item_recovery_g";
		} else {
			string[] split = mapRootName.Split('_');
			string mapName = split[0];
			bundleName = mapName + "_item_" + boxType.ToString();
		}
		AssetBundleManager.LoadResource(bundleName, (UnityEngine.Object res) => {
			if( res == null ) {
				Debug.LogError(" LoadItemBoxAssetBundle Failed ! : type[" + boxType.ToString() + "] : bundleName[" + bundleName + "]");
				m_isDownloadError = true;
				itemBoxPrefabDic.Remove(boxType);
			} else {
				itemBoxPrefabDic[boxType] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}

	/// <summary>
	/// Pvp用のItemBoxPrefab取得
	/// </summary>
	void LoadPvpItemBoxAssetBundleToDictionary(string mapRootName, BattleItemBox.BoxType boxType) {
		if( pvpItemBoxPrefabDic.ContainsKey(boxType) ) {
			return;
		}
		pvpItemBoxPrefabDic[boxType] = null;

		string bundleName = string.Empty;
		// Same naming as the non-PVP loader with a "pvp_" prefix, so "forest_01" with Gold gives
		// "pvp_forest_item_Gold".
		if( boxType == BattleItemBox.BoxType.RecoverCampHp ) {
			bundleName = "pvp_map_item_recovery_b";
		} else if( boxType == BattleItemBox.BoxType.RecoverCampStock ) {
			bundleName = "pvp_map_item_recovery_g";
		} else {
			string[] split = mapRootName.Split('_');
			string mapName = split[0];
			bundleName = "pvp_" + mapName + "_item_" + boxType.ToString();
		}
		AssetBundleManager.LoadResource(bundleName, (UnityEngine.Object res) => {
			if( res == null ) {
				Debug.LogError(" LoadPvpItemBoxAssetBundle Failed ! : type[" + boxType.ToString() + "] : bundleName[" + bundleName + "]");
				m_isDownloadError = true;
				pvpItemBoxPrefabDic.Remove(boxType);
			} else {
				pvpItemBoxPrefabDic[boxType] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}

	/// <summary>
	/// Loads the camp asset bundle dictionary.
	/// </summary>
	void LoadCampAssetBundle(string mapRootName) {
		// The bundle name is the map prefix before the first underscore plus "_camp", so
		// "forest_01" gives "forest_camp"; a name with no underscore is used whole.
		string[] split = mapRootName.Split('_');
		string mapName = split[0];
		string campName = mapName + "_camp";

		// Only one camp is cached. Once key 0 exists, later calls request nothing, even for
		// another map, unless a failed load has removed it.
		if( campPrefabDic.ContainsKey(0) ) {
			return;
		}
		campPrefabDic[0] = null;
		AssetBundleManager.LoadResource(campName, (UnityEngine.Object res) => {
			if( res == null ) {
				Debug.LogError(" LoadCampAssetBundle Failed ! : campName[" + campName + "]");
				m_isDownloadError = true;
				campPrefabDic.Remove(0);
			} else {
				campPrefabDic[0] = res as GameObject;
			}
		}, AssetBundleManager.TYPE.BATTLE);
	}

//─────────────────────────────────────────────
// StageCreaterに関わるセーブ情報
//─────────────────────────────────────────────
	public static SaveData saveData = new SaveData();
	/// <summary>
	/// セーブ対象のデータを一新
	/// </summary>
	public void UpdateSaveData() {
		// Instance wrapper so a caller holding the component can trigger the static update.
		UpdateSaveData_();
	}
	/// <summary>
	/// Builds a fresh SaveData that points at the live sub info and lists, not copies, and hands it
	/// to BattleSave. Later changes to those objects therefore show in the saved data.
	/// </summary>
	public static void UpdateSaveData_() {
		saveData = new SaveData();
		saveData.SubInfo = SubInfo;
		saveData.ItemBoxToStageList = ItemBoxToStageList;
		saveData.PlayerCampInfo = PlayerCampInfo;
		saveData.PlayerInfoList = PlayerInfoList;
		saveData.DropItemInfoList = DropItemInfoList;

		BattleSave.s_BattleSaveData.StageCreaterSaveData = saveData;
	}
	/// <summary>
	/// セーブされているデータで復元
	/// </summary>
	void RestoreSaveData() {
		// Reassigns the static data from the stored SaveData. The empty flags are recomputed
		// because the lists are swapped without going through the setters.
		saveData = BattleSave.s_BattleSaveData.StageCreaterSaveData;
		SubInfo = saveData.SubInfo;
		ItemBoxToStageList = saveData.ItemBoxToStageList;
		PlayerCampInfo = saveData.PlayerCampInfo;
		PlayerInfoList = saveData.PlayerInfoList;
		DropItemInfoList = saveData.DropItemInfoList;
		s_isFieldItemEmpty = ItemBoxToStageList.Count <= 0;
		s_isDropItemEmpty = DropItemInfoList.Count <= 0;
	}
	/// <summary>
	/// RetryをかけるためステージをPauseにしてセーブ
	/// </summary>
	public void Save() {
	}
	/// <summary>
	/// Retryでセーブされた情報からステージ情報をロードする
	/// </summary>
	public void Load() {
	}

	/// <summary>
	/// The externally supplied state that UpdateSaveData_ stores and RestoreSaveData reads back.
	/// </summary>
	public class SaveData {
		public StageSubInfo SubInfo;
		public List<ItemBoxToStageInfo> ItemBoxToStageList;
		public CampInfo PlayerCampInfo;
		public List<PlayerRoboInfo> PlayerInfoList;
		public List<DropItemInfo> DropItemInfoList;
	}
}
