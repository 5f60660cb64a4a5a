/*
 * Runs one battle scene from loading to leaving it. Update steps through a GameState machine. The
 * long phases (stage wait, formation, opening demo, restore, game end, retire) run as coroutines
 * that set the next state themselves, while INGAME runs the timer, win/lose checks and touch
 * handling every frame. Units sit in parallel GameObject lists, and reinforcements, NPCs and item
 * boxes wait in reserve lists until a trigger (a death, elapsed time, a phase, an event point, an
 * item pickup or camp HP) moves them into the live lists and queues a ScreenEffectSet, which
 * UpdateScreenEffect plays one at a time. Pause is a flag set built up by OnPause and cleared by
 * OnResume, and it gates the timer, touch and screen effects. Static fields carry rewards and
 * results out of the scene, and UpdateSaveData and RestoreSaveData copy the lists to and from a
 * SaveData so a battle can resume mid-fight, after a continue purchase, or after a clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class BattleManager : MonoBehaviour {
	/// <summary>
	/// Cached singleton. The getter fills it on first use with the first BattleManager found in the
	/// scene; if there is none it logs a warning and returns null, so callers see null until one
	/// exists.
	/// </summary>
	protected static BattleManager instance;
	public static BattleManager Instance{
		get {
			if(instance == null){
				instance = (BattleManager)FindObjectOfType(typeof(BattleManager));		
				if(instance == null){		
					Debug.LogWarning ("Instance Error");
				}	
			}

			return instance;
	    }
	}

	/// <summary>
	/// Both totals are rebuilt when the state reaches GAMECLEAR or GAMEOVER: the first is the sum
	/// of MAXHP minus HP over EnemyList, the second is the remaining HP summed over PlayerList.
	/// UpdateInit resets both to 0.
	/// </summary>
	public static int AllDamageToEnemy;
	public static int AllPlayerHp;

	[HideInInspector]
	public GameObject MapRoot;
	public BattleRoot BattleRoot;
	public BattleFieldEffect BattleFieldEffect;
	public BattleRoboSkillManager RoboSkillManager;
	public BattleCamera BattleCamera;
	public Camera Camera2D;
	public StageCreater StageCreater;
	public CameraAnimPlayer StartDemoCameraPrefab;
	public GameObject BattleOnlineIcon;
	public bool IsPVPDebug;

	[HideInInspector]
	public List<GameObject> PlayerList;
	[HideInInspector]
	public List<GameObject> EnemyList;
	[HideInInspector]
	public List<GameObject> PlayerRoboList;
	[HideInInspector]
	public List<GameObject> EnemyRoboList;
	[HideInInspector]
	public List<GameObject> ReinforceEnemyList;
	[HideInInspector]
	public List<BattleRobo> PlayerRoboListOnAttack = new List<BattleRobo>();
	[HideInInspector]
	public List<BattleRobo> EnemyRoboListOnAttack = new List<BattleRobo>();
	[HideInInspector]
	public List<BattleRobo> PlayerRoboListOnDamage = new List<BattleRobo>();
	[HideInInspector]
	public List<BattleRobo> EnemyRoboListOnDamage = new List<BattleRobo>();
	[HideInInspector]
	public BattleCamp PlayerCamp;
	[HideInInspector]
	public List<BattleCamp> EnemyCampList;
	[HideInInspector]
	public List<BattleItemBox> ItemBoxList;
	[HideInInspector]
	public List<BattleItemBox> AddItemBoxList;
	[HideInInspector]
	public BattlePlayerRobo LeaderRobo;

	[HideInInspector]
	public List<GameObject> NpcRoboList;
	/// <summary>
	/// NPCs waiting to join. ReinforceNpc (triggered by time or by a player death) and
	/// RestoreSaveData move them into NpcRoboList.
	/// </summary>
	[HideInInspector]
	public List<GameObject> ReinforceNpcList;

	[HideInInspector]
	public List<BattleEventPoint> EventPointList;
	[HideInInspector]
	public List<BattleEventPoint> DestPointList;

	[HideInInspector]
	public List<GameObject> PVPUserEnemyList;
	[HideInInspector]
	public List<GameObject> PVPUserEnemyRoboList;
	[HideInInspector]
	public List<BattleCamp> PVPUserEnemyCampList;
	[HideInInspector]
	public List<GameObject> PVPCpuEnemyList;
	[HideInInspector]
	public List<GameObject> PVPCpuEnemyRoboList;
	[HideInInspector]
	public List<BattleCamp> PVPCpuEnemyCampList;

	[HideInInspector]
	public BattlePVPEnemyRobo PVPEnemyLeaderRobo;

	/// <summary>
	/// In PVP, Awake overwrites this with a random stage. StageId 0 opens without the camera demo,
	/// plays no mission BGM, and sends EndBattle to Register or Help instead of the normal next
	/// menu.
	/// </summary>
	public static int StageId = 1;
	public static bool IsPVP = false;
	public static int GetPlayerExp = 0;
	public static int GetPilotExp = 0;
	public static int GetMoney = 0;
	public static int GetItemMoney = 0;
	public static List<int> GetItemGroupIdList = new List<int>();
	/// <summary>
	/// One entry per pickup made by the player side, except categories 11 and 12. UpdateSaveData
	/// copies it into SaveData.ItemCategory.
	/// </summary>
	public static List<GetItemInfo> GetItemInfoList = new List<GetItemInfo>();
	public class GetItemInfo{
		public int		catId;
		public int		rarity;
		public int		num;

		public GetItemInfo(){
		}

		public GetItemInfo( int _catId, int _rarity, int _num ){
			catId	= _catId;
			rarity	= _rarity;
			num		= _num;
		}
	}
	/// <summary>
	/// Enemy ids appended by OnEnemyDead for each non-camp kill. Duplicates are kept, and the list
	/// is saved and restored as an array.
	/// </summary>
	public static List<int> BeatEnemyIdList = new List<int>();
	[HideInInspector]
	public string DebugString;

	public static bool IsDebug = true;
	public static bool IsReset = false;
	public static bool IsNetworkError = false;
	/// <summary>
	/// Raid damage per attacker. Slots 0 upward follow the attacker's position in PlayerRoboList.
	/// Slot 5 takes damage from attackers not found in that list, plus the correction made when the
	/// battle ends.
	/// </summary>
	public static int[] DamageToRaidList = new int[6];
	public static PVPResultType PVPResult = PVPResultType.None;

	public enum PVPResultType {
		None,
		Win,
		Lose,
		Draw,
	}

	public enum GameState{
		NONE,
		INIT_WAIT,
		FORMATION,
		INIT,
		START_DEMO,
		RESTORE_GAME,
		INGAME,
		GAMECLEAR,
		GAMECLEAR_AFTER,
		GAMEOVER,
		GAMERETIRE,
		END,
	}
	/// <summary>
	/// Starting at INIT_WAIT makes the first Update launch UpdateInitWait. NONE means a coroutine
	/// owns the flow and will set the next state itself.
	/// </summary>
	private GameState m_gameState = GameState.INIT_WAIT;

	public enum ScreenEffectState{
		Idle,
		ReinforceEnemy,
		ReinforceEnemyWait,
		ReinforceEnemyWait2,
		ReinforceEnemyWait3,
		ReinforceEnemyWait4,
		ReinforceNpc,
		ReinforceNpcWait,
		ReinforceNpcWait2,
		ReinforceNpcWait3,
		ReinforceNpcWait4,
		ReinforceItem,
		ReinforceItemWait,
		ReinforceItemWait2,
		ReinforceItemWait3,
		ReinforceItemWait4,
	}
	/// <summary>
	/// Current step of the reinforcement presentation. Only Idle takes a new set from
	/// m_nextScreenEffectSet.
	/// </summary>
	private ScreenEffectState m_screenEffectState = ScreenEffectState.Idle;

	public class ScreenEffectSet{
		public ScreenEffectState state;
		public List<GameObject> addObjList = new List<GameObject>();
	}
	/// <summary>
	/// Pending presentations. Because only the Idle step dequeues, sets play strictly one after
	/// another, in the order they were queued.
	/// </summary>
	private Queue<ScreenEffectSet> m_nextScreenEffectSet = new Queue<ScreenEffectSet>();
	private ScreenEffectSet m_curScreenEffectSet = null;

	private int m_initStep = 0;
	private bool m_isPause = false;
	private PauseType m_pauseType = PauseType.Default;
	private BattleTime m_battleTime = new BattleTime();

	/// <summary>
	/// Reinforcement and item-appearance actions held back until the next OnEnemyDeadBomb (which
	/// runs each one after 2 unpaused seconds) or OnPlayerRoboDeadBomb (which runs them at once).
	/// </summary>
	private Queue<Action> m_funcOnEnemyDeadBombQueue = new Queue<Action>();
	private Queue<Action> m_funcOnPlayerRoboDeadBombQueue = new Queue<Action>();
	private	List<BattlePlayerRobo> m_multiMoveGroup = new List<BattlePlayerRobo>();

	//touch cache
	BattlePlayerRobo							m_touchPlayerCache = null;
	/// <summary>
	/// What the current touch landed on. TouchCheck sets these and clears them on a tap, at drag
	/// end, or when the screen is released. m_dragEnemyCache holds the enemy under an ongoing drag
	/// and widens the next hit test.
	/// </summary>
	BattleChara									m_touchEnemyCache = null;
	BattleChara									m_dragEnemyCache = null;

	/// <summary>
	/// Count of AllEnemyDead waves started. A reserve enemy or item with Reinforce AllEnemyDead
	/// becomes eligible once m_phase is at least its ReinforceValue.
	/// </summary>
	private int 								m_phase = 0;
	/// <summary>
	/// Set by the second GetItem overload once every item group has been picked up. The ItemGet
	/// clear type reads it.
	/// </summary>
	private bool								m_clearItemGet = false;
	private SsSprite							m_cutinSprite = null;
	private BattleEnemyRobo						m_reinforceSpotEnemy = null;
	private BattleNpcRobo						m_reinforceSpotNpc = null;
	private BattleItemBox						m_reinforceSpotItem = null;
	private Vector3								m_reinforceStartCameraPos = new Vector3();
	/// <summary>
	/// True while UpdateGameEnd stages a continue. UpdateStageTimer keeps the battle clock paused
	/// during that time.
	/// </summary>
	private bool								m_isDuringContinue = false;
	/// <summary>
	/// Seconds left in the stage. It is only recomputed while stageTime is non-negative, and it is
	/// clamped at 0. A negative stageTime means the stage has no time-up.
	/// </summary>
	private float								m_stageTimer = 0;
	private bool								m_onMultiSelect = false;
	/// <summary>
	/// Set by the first selection in multi-select mode. While it is true, further selections add to
	/// the group instead of clearing it.
	/// </summary>
	private	bool								m_onMultiSelectAddWait = false;

	[HideInInspector]
	public bool									m_isRestore = false;
	[HideInInspector]
	public bool									m_isRestoreGame = false;
	[HideInInspector]
	public bool									m_isRestoreFormation = false;
	/// <summary>
	/// Continue price fetched by GetCostConnecting. The continue dialog, the jewel check and
	/// ContinueConnecting all read it.
	/// </summary>
	private T_consume							m_ContinueCost;
	/// <summary>
	/// Progress marker of UpdateGameEnd, from 0 to 8, readable through GetGameEndStepDebug.
	/// </summary>
	private int									m_gameEndStepDebug = 0;

	/// <summary>
	/// Mirrors OnApplicationPause. While it is true, UpdateStageTimer does nothing.
	/// </summary>
	private bool								isApplicationPause = false;

	public static bool IsPVPSystem
	{
		get
		{
			return BattleManager.IsPVP;
		}
	}
	
	public int GetGameEndStepDebug()
	{
		return m_gameEndStepDebug;
	}
	
	/// <summary>
	/// Runs before Start. It fixes IsPVP from BattleSetting, picks the PVP stage, and creates the
	/// PVP network manager under BattleRoot when none is alive. Random.Range with int arguments
	/// excludes the upper bound, so StageNum 3 yields StageId 1, 2 or 3.
	/// </summary>
	void Awake(){
		BattleManager.IsPVP = BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP;
		if( BattleManager.IsPVP ){
			int stageMax = int.Parse(PVPCommonParam.Get(PVPCommonParam.ParamType.StageNum));
			StageId = 1 + UnityEngine.Random.Range(0,stageMax);
		}
		if( BattleManager.IsPVP && !SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() ){
			PVPNetworkManager prefab = PVPNetworkManager.Instance;
			prefab.transform.parent = this.BattleRoot.transform;
		}
	}
	
	/// <summary>
	/// Snaps the screen to black and hides the HUD at once (duration 0), so nothing shows before
	/// the opening demo or restore fades in. It then reads the save data to decide which restore
	/// path UpdateInit and UpdateInitWait will take.
	/// </summary>
	void Start() {
		BattleEffects.Init();

		FadeControl.Instance.ChagenToBattleFade( false );
		FadeControl.Instance.SetFadeColor( Color.black, false );
		FadeControl.Instance.FadeOut( 0f );
		HudLayoutManager.Instance.FadeOut( 0f );

		if( BattleSave.IsEnableBattleSaveData() ){
			this.m_isRestore = true;
			this.m_isRestoreFormation = true;
			if( BattleSetting.instance.m_resumeType != BattleSetting.RESUME_TYPE.BATTLE_START ){
				this.m_isRestoreGame = true;
			}
		}
	}

	/// <summary>
	/// Coroutine states switch to NONE right after starting their coroutine, so each coroutine is
	/// launched once. INIT and INGAME are polled every frame. UpdateScreenEffect runs after the
	/// switch on every frame until END.
	/// </summary>
	void Update() {
		if( m_gameState == GameState.END ) return;
		switch( m_gameState ){
		case GameState.INIT_WAIT:
			StartCoroutine( UpdateInitWait() );
			m_gameState = GameState.NONE;
			break;
		case GameState.FORMATION:
			StartCoroutine( UpdateFormationSetting() );
			m_gameState = GameState.NONE;
			break;
		case GameState.INIT:
			IsReset = false;
			UpdateInit();
			break;
		case GameState.START_DEMO:
			StartCoroutine( UpdateStartDemo(StageId == 0) );
			m_gameState = GameState.NONE;
			break;
		case GameState.RESTORE_GAME:
			StartCoroutine( RestoreGame() );
			m_gameState = GameState.NONE;
			break;
		case GameState.INGAME:
			UpdateInGame();
			break;
		case GameState.GAMECLEAR:
		// Runs for one frame only, because the state is changed to GAMECLEAR_AFTER or NONE at the
		// end of this case.
		case GameState.GAMEOVER: {
			AllDamageToEnemy = 0;
			foreach( GameObject enemy in EnemyList ){
				BattleChara enemyChara = enemy.GetComponent<BattleChara>();
				AllDamageToEnemy += enemyChara.MAXHP - enemyChara.HP;
			}
			AllPlayerHp = 0;
			foreach( GameObject player in PlayerList ){
				BattleChara playerChara = player.GetComponent<BattleChara>();
				AllPlayerHp += playerChara.HP;
			}

			// Example: raidHpOnStart is 10000 and the raid bosses have 4000 HP left, so 6000 was
			// dealt. If the slots sum to 5800, the 200 difference goes into slot 5, so the
			// per-attacker list always adds up to the HP actually lost.
			if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ){
				// 与ダメージの整合を取る(StageCreate内のオンライン情報を上書き)
				int rednerHp = StageCreater.GetStageSubInfo().raidHpOnStart;
				int curHp = 0;
				foreach( GameObject enemy in EnemyList ){
					BattleChara		chara = enemy.GetComponent<BattleChara>();
					if( chara is BattleRaidRobo || (chara is BattleEnemyRobo && ((BattleEnemyRobo)chara).IsRareRaid) ){
						curHp += chara.HP;
					}
				}
				int total = rednerHp - curHp;
				int curTotal = 0;
				foreach( int damage in BattleManager.DamageToRaidList ){
					curTotal += damage;
				}
				if( total != curTotal ){
					int adjust = total - curTotal;
					BattleManager.DamageToRaidList[5] += adjust;
					Debug.LogWarning("Adjust DamageToRaid : " + adjust);
				}
			}

			// Stage rewards are added only on a clear. A loss keeps only what was earned during
			// play.
			if( m_gameState == GameState.GAMECLEAR ){
				GetPlayerExp	+= StageCreater.GetStageBaseInfo().playerExp;
				GetPilotExp		+= StageCreater.GetStageBaseInfo().pilotExp;
				GetMoney		+= StageCreater.GetStageBaseInfo().money;
			}
			// The state test is read before the state is overwritten below, so UpdateGameEnd gets
			// the correct win flag.
			StartCoroutine( UpdateGameEnd( m_gameState == GameState.GAMECLEAR ) );

			PlayerPrefs.SetFloat("BATTLE_CAMERA_INIT_ZOOM",BattleCamera.GetManualZoomValue());

			// Neither GAMECLEAR_AFTER nor NONE is handled by the switch, so both leave
			// UpdateGameEnd in control. GAMECLEAR_AFTER keeps the win readable through
			// GetGameState.
			if (m_gameState == GameState.GAMECLEAR) {
				m_gameState = GameState.GAMECLEAR_AFTER;
			} else {
				m_gameState = GameState.NONE;
			}
		}
			break;
		case GameState.GAMERETIRE:
			StartCoroutine(UpdateGameRetire());
			this.m_gameState = GameState.NONE;
			break;
		}

		UpdateScreenEffect();
	}

	/// <summary>
	/// Runs after every Update, so the bookkeeping lists reflect this frame's deaths and target
	/// changes. Each loop removes in place and moves the index forward only when it keeps an entry,
	/// so no element is skipped.
	/// </summary>
	void LateUpdate(){
		// 自機の攻撃対象リストから死亡かつ対象でないものを削除(敵の攻撃中かつ自オブジェ対象)
		{
			int index = 0;
			// A player robot stays in the on-damage list only while it is alive, someone has it
			// locked on, and at least one of those lockers is attacking right now. The enemy list
			// below drops the attacking test.
			while( index < this.PlayerRoboListOnDamage.Count ){
				BattleRobo chara = this.PlayerRoboListOnDamage[index];
				if( chara.EnemyOnRockToMe.Count <= 0 ){
					this.PlayerRoboListOnDamage.RemoveAt( index );
					continue;
				}
				if( chara.IsDead() ){
					this.PlayerRoboListOnDamage.RemoveAt( index );
					continue;
				}
				bool find = false;
				foreach( BattleRobo attackerChara in chara.EnemyOnRockToMe ){
					if( true == attackerChara.IsDuringAttack() ){ find = true; break; }
				}
				if( !find ){
					this.PlayerRoboListOnDamage.RemoveAt( index );
					continue;
				}
				index += 1;
			}
		}
		// 敵機の攻撃対象リストから死亡かつ対象でないものを削除
		{
			int index = 0;
			while( index < this.EnemyRoboListOnDamage.Count ){
				BattleRobo chara = this.EnemyRoboListOnDamage[index];
				if( chara.EnemyOnRockToMe.Count <= 0 ){
					this.EnemyRoboListOnDamage.RemoveAt( index );
					continue;
				}
				if( chara.IsDead() ){
					this.EnemyRoboListOnDamage.RemoveAt( index );
					continue;
				}
				index += 1;
			}
		}
		// 死んでたらロックオンしてる敵リストから削除
		for(int all = 0; all < this.PlayerList.Count; ++all){
			BattleChara chara = this.PlayerList[ all ].GetComponent<BattleChara>();
			int index = 0;
			while( index < chara.EnemyOnRockToMe.Count ){
				if( chara.EnemyOnRockToMe[index].GetShotTarget() != chara.gameObject ||
					chara.EnemyOnRockToMe[index].IsDead() ){
					chara.EnemyOnRockToMe.RemoveAt( index );
					continue;
				}
				index += 1;
			}
		}
		for(int all = 0; all < this.EnemyList.Count; ++all){
			BattleChara chara = this.EnemyList[ all ].GetComponent<BattleChara>();
			int index = 0;
			while( index < chara.EnemyOnRockToMe.Count ){
				if( chara.EnemyOnRockToMe[index].GetShotTarget() != chara.gameObject ||
					chara.EnemyOnRockToMe[index].IsDead() ){
					chara.EnemyOnRockToMe.RemoveAt( index );
					continue;
				}
				index += 1;
			}
		}
		// 攻撃終わって狙ってる対象がいなければ攻撃リストから削除
		{
			int index = 0;
			while( index < this.PlayerRoboListOnAttack.Count ){
				BattleRobo chara = this.PlayerRoboListOnAttack[index];
				if( chara.IsDuringAttack() ){ index += 1; continue; }
				if( chara.GetShotTarget() != null ){  index += 1; continue; }
				if( chara.EnemyOnRockToMe.Count > 0 ){  index += 1; continue; }
				this.PlayerRoboListOnAttack.RemoveAt( index );
			}
		}
		// 敵も同様に
		{
			int index = 0;
			while( index < this.EnemyRoboListOnAttack.Count ){
				BattleRobo chara = this.EnemyRoboListOnAttack[index];
				if( chara.IsDuringAttack() ){ index += 1; continue; }
				if( chara.GetShotTarget() != null ){  index += 1; continue; }
				if( chara.EnemyOnRockToMe.Count > 0 ){  index += 1; continue; }
				this.EnemyRoboListOnAttack.RemoveAt( index );
			}
		}
		// 死んでたら自機の攻撃リストから削除
		for(int index = 0; index < this.PlayerRoboListOnAttack.Count; ){
			BattleRobo chara = this.PlayerRoboListOnAttack[ index ];
			if( chara.IsDead() ){
				this.PlayerRoboListOnAttack.RemoveAt( index );
				continue;
			}
			index += 1;
		}
		// 死んでたら敵機の攻撃リストから削除
		for(int index = 0; index < this.EnemyRoboListOnAttack.Count; ){
			BattleRobo chara = this.EnemyRoboListOnAttack[ index ];
			if( chara.IsDead() ){
				this.EnemyRoboListOnAttack.RemoveAt( index );
				continue;
			}
			index += 1;
		}

		// Restores stored transforms of robots that were disabled by a pause.
		if( IsInGame() ){
			LateUpdateIngameObjects();
		}

		// 何かがカメラに副作用を与えてこのフレームで止まっていた場合の後始末
		if( IsInGame() && !BattleCamera.enabled ){
			BattleCamera.ForceUpdateTween();
		}

	}

	void OnDestroy() {
	}

	/// <summary>
	/// Instantiates the formation window and polls its EndType. SALLY moves on to INIT. BACK ends
	/// the battle and loads the menu at the window's chosen state, or at PartySetting when it chose
	/// none. The window and any TouchMenu object are destroyed in both cases.
	/// </summary>
	IEnumerator UpdateFormationSetting() {
		GameObject window = GameObject.Instantiate(
			Resources.Load("prefab/Battle/InScene/Menu/BattleFormation")
			) as GameObject;
		window.transform.parent = BattleRoot.transform;
		BattleFormation battleFormation = window.GetComponent<BattleFormation>();
		battleFormation.EndType = BattleFormation.END_TYPE.NONE;
	
		yield return null;

		bool fade_in_out = true;
		fade_in_out = false;
		//バトルオンラインアイコン非表示
		Instance.BattleOnlineIcon.SetActive(false);
		if( fade_in_out ){
			FadeControl.Instance.FadeIn( 1f );
			while( FadeControl.Instance.IsFade() ){
				yield return null;
			}
		}
			
		while( battleFormation.EndType == BattleFormation.END_TYPE.NONE ){
			yield return null;
		}

		if( fade_in_out ){
			FadeControl.Instance.FadeOut( 1f );
			while( FadeControl.Instance.IsFade() ){
				yield return null;
			}
		}

		//バトルオンラインアイコン表示
		Instance.BattleOnlineIcon.SetActive(true);

		// Any other EndType leaves m_gameState at NONE, so nothing else advances the battle.
		if( battleFormation.EndType == BattleFormation.END_TYPE.SALLY ){
			this.m_gameState = GameState.INIT;
		} else if( battleFormation.EndType == BattleFormation.END_TYPE.BACK ){
			BattleRoot.BroadcastMessage("OnBattleEnd");
			if (battleFormation.BackMenuState == MenuSceneMain.MenuState.None)
				MenuSceneMain.SetStartState (MenuSceneMain.MenuState.PartySetting);
			else
				MenuSceneMain.SetStartState (battleFormation.BackMenuState);
			Application.LoadLevel("MenuScene");
		}

		UnityEngine.Object.Destroy( window );

		GameObject touch = GameObject.Find( "TouchMenu" );
		if( touch != null ){
			UnityEngine.Object.Destroy( touch );
			touch = null;
		}
	}

	/// <summary>
	/// In PVP the order is fixed: wait for the connection, pass the STAGE_ID_SYNC handshake, send
	/// our StageId, wait for the other side's id, and only then start the stage download. All modes
	/// then wait for BattleRoot to finish loading, initialise the HUD, and stop on a load error.
	/// </summary>
	IEnumerator UpdateInitWait(){
		if( IsPVP && SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() ){
			while( !SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() ){
				yield return null;
			}
			bool isSync = false;
			SingletonMonoBehaviour<PVPNetworkManager>.Instance.StartSyncWait( PVPNetworkManager.SYNC_STATE.STAGE_ID_SYNC, delegate () {
				isSync = true;
			});
			while( !isSync ){
				yield return null;
			}
			PVPNetworkManager.Instance.SendPVPStageId(BattleManager.StageId);
			while( !SingletonMonoBehaviour<PVPNetworkManager>.Instance.RecieveOtherStageId ){
				yield return null;
			}
			this.BattleRoot.StartDownloadStageScene();
		}
		
		while( !BattleRoot.IsLoaded ){
			yield return null;
		}
		
		HudLayoutManager.Instance.Init();

		if( BattleRoot.IsLoadError ){
			m_gameState = GameState.NONE;
			StartCoroutine(UpdateNetworkError());
			yield break;
		}

		// The PVP stage setup runs after loading, before formation.
		if( IsPVP ){
			StageCreater.InitPVP();
		}

		// Restored, debug and reset runs skip formation and go straight to INIT. PVP always passes
		// through FORMATION.
		if( this.m_isRestoreFormation || BattleManager.IsDebug || BattleManager.IsReset ){
			if( !IsPVP ){
				m_gameState = GameState.INIT;
				yield break;
			}
		}
		
		m_gameState = GameState.FORMATION;
	}
	
	/// <summary>
	/// Step 0 waits until BattleRoot has loaded and the active level is not BattleCommon, then
	/// rebuilds the stage from the save or creates it fresh. Step 1 waits for creation to finish
	/// and resets the clock and all static results. The default step picks START_DEMO or
	/// RESTORE_GAME and sets m_initStep back to 0, so a later INIT starts over. Each step takes at
	/// least one frame.
	/// </summary>
	void UpdateInit() {
		switch( m_initStep ){
		case 0:
			if( BattleRoot.IsLoaded &&
				"BattleCommon" != Application.loadedLevelName ){
				if(this.m_isRestoreFormation){
					StageCreater.RestoreStart( StageId );
				} else {
					StageCreater.CreateStart( StageId );
				}
				m_initStep++;
			}
			break;
		case 1:
			if( StageCreater.IsCreateComplete() ){
				
				// The clock starts paused. UpdateStageTimer resumes it on the first INGAME frame
				// with no pause active.
				m_battleTime.SetStartTime();
				m_battleTime.Pause();
				
				// The timer starts at the full stage time. A negative value is kept and means the
				// stage has no limit.
				m_stageTimer = StageCreater.GetStageBaseInfo().stageTime;
				GetPlayerExp = 0;
				GetPilotExp = 0;
				GetMoney = 0;
				GetItemMoney = 0;
				BeatEnemyIdList.Clear();
				GetItemGroupIdList.Clear();
				GetItemInfoList.Clear();
				for(int i = 0; i < DamageToRaidList.Length; ++i){ DamageToRaidList[i] = 0; }
				PVPResult = PVPResultType.None;

				AllDamageToEnemy = 0;
				AllPlayerHp = 0;

				m_initStep++;
			}
			break;
		default:
			m_gameState = GameState.START_DEMO;
			if( m_isRestoreGame ){
				m_gameState = GameState.RESTORE_GAME;
			}
			m_initStep = 0;
			break;
		}
	}

	/// <summary>
	/// Registers every pilot with the popups and starts voice downloads for player pilots, for live
	/// and reserve enemies with PilotId above 0, and for reserve NPCs; in a raid it also registers
	/// the boss. It then waits for the popups to load and the voices to finish. The callback runs
	/// only with true, on the first download error, so a caller's error flag stays false on
	/// success.
	/// </summary>
	private IEnumerator DonwloadPilotResource( System.Action<bool> callback )
	{
		SoundPlayer.Instance.ReleaseDownloadedVoice();

		//--ボイスのダウンロード開始
		PopUpManager.Instance.SetStartPilotNum(PlayerRoboList.Count);
		// Popup pilot slots are indexed by position in PlayerRoboList, the same order
		// StartDemoSeControl and the result voices rely on.
		for (int i = 0; i < PlayerRoboList.Count; i++) {
			var playerRobo = PlayerRoboList [i].GetComponent<BattlePlayerRobo> ();
			PopUpManager.Instance.SetPilotId (i, playerRobo.PilotId, playerRobo.RoboSkillId, playerRobo.PilotRarity);
			SoundPlayer.Instance.DownloadVoice (playerRobo.PilotId);
		}

		foreach (var enemyRobo in EnemyRoboList) {
			var robo = enemyRobo.GetComponent<BattleEnemyRobo>();
			if ( robo && robo.PilotId > 0 ) {
				PopUpManager.Instance.SetEnemyPilotId(robo.EnemyId, robo.PilotId, robo.PilotRarity);
				SoundPlayer.Instance.DownloadVoice (robo.PilotId);
			}
		}
		foreach (var enemyRobo in ReinforceEnemyList) {
			var robo = enemyRobo.GetComponent<BattleEnemyRobo>();
			if ( robo && robo.PilotId > 0 ) {
				PopUpManager.Instance.SetEnemyPilotId(robo.EnemyId, robo.PilotId, robo.PilotRarity);
				SoundPlayer.Instance.DownloadVoice (robo.PilotId);
			}
		}
		foreach (var npcRobo in ReinforceNpcList) {
			var robo = npcRobo.GetComponent<BattleNpcRobo>();
			if ( robo && robo.PilotId > 0 ) {
				SoundPlayer.Instance.DownloadVoice (robo.PilotId);
			}
		}

		if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {
			int raidBoss = GetRaidBossID();
			if ( raidBoss > 0 ) {
				PopUpManager.Instance.SetRaidBossId( raidBoss );
			}
		}

		yield return null;

		while (!PopUpManager.Instance.IsLoadComplete ())
		{
			if( PopUpManager.Instance.IsDownloadError() ){
				callback(true);
				yield break;
			}
			yield return null;
		}
		while (SoundPlayer.Instance.isVoiceDownloading ()) {
			if( SoundPlayer.isVoiceDownloadError ){
				callback(true);
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Finds the first EnemyRoboList entry that is a BattleRaidRobo or a rare-raid BattleEnemyRobo.
	/// It reads RaidBossId from the raid component first and returns 0 when no such boss exists.
	/// </summary>
	private int GetRaidBossID(){
		int raidBoss = 0;
		var boss = EnemyRoboList.Find(robo => (robo.GetComponent<BattleRaidRobo>() != null) || (robo.GetComponent<BattleEnemyRobo>() != null && robo.GetComponent<BattleEnemyRobo>().IsRareRaid));
		if (null != boss) {
			var raidChara = boss.GetComponent<BattleRaidRobo>();
			var enemyChara = boss.GetComponent<BattleEnemyRobo>();

			if (null != raidChara) {
				raidBoss = raidChara.RaidBossId;
			} else if (null != enemyChara) {
				raidBoss = enemyChara.RaidBossId;
			}
		}
		return raidBoss;
	}

	/// <summary>
	/// Pauses the field with the StartDemo flag and hides the cockpits, then downloads voices. A
	/// download error switches to the network error flow. Without a camera demo it fades in for 1
	/// s. Otherwise it plays the camera animation, with PVP sync points, the title cut-in and SE
	/// cues. It then shows the HUD, runs the first raid boss demo if needed, syncs the mission
	/// start in PVP, starts the battle, resumes from StartDemo and enters INGAME.
	/// </summary>
	IEnumerator UpdateStartDemo(bool NoCameraDemo) {
		BattleRoot.BroadcastMessage("OnPause", PauseType.StartDemo, SendMessageOptions.DontRequireReceiver);
		BattleCockpit.SetActiveAll( false, false );

		bool isError = false;
		yield return StartCoroutine(DonwloadPilotResource( (error) => { isError = error; } ));
		if (isError) {
			StartCoroutine(UpdateNetworkError());
			yield break;
		}

		BattleOnlineIcon.SetActive(false);

		if (NoCameraDemo) {
			// カメラデモなし。フェードインして始める。
			FadeControl.Instance.FadeIn(1.0f);
			yield return new WaitForSeconds(0.8f);
		} else {
			// The demo targets the object tagged MapPlayerCamp. When no such object exists, the
			// animation plays with its default target.
			var startCameraDemo = Instantiate(StartDemoCameraPrefab);
			yield return null;
			var camp = GameObject.FindGameObjectWithTag("MapPlayerCamp");
			if (camp) {
				startCameraDemo.SetCamTarget(camp.transform.position);
			}
			// カメラデモ再生用のアニメータが親子関係にあるので親のカメラ制御を切る
			BattleCamera.enabled = false;
			yield return null;

			if (IsPVP) {
				bool isSync = false;
				SingletonMonoBehaviour<PVPNetworkManager>.Instance.StartSyncWait( PVPNetworkManager.SYNC_STATE.START_DEMO, delegate () {
					isSync = true;
				});
				while( !isSync ){
					yield return null;
				}
			}

			FadeControl.Instance.FadeIn(0f);
			PopUpManager.Instance.StartPilotStart();
			SsSprite sprite = PopUpManager.Instance.StartGameStart();
			IEnumerator StartDemoSeCor = StartDemoSeControl(sprite, PlayerRoboList.Count);
			StartCoroutine(StartDemoSeCor);
			// 40/60 s is 40 frames at 60 fps, about 0.67 s, between starting the title cut-in and
			// playing the camera animation.
			yield return new WaitForSeconds(40.0f / 60.0f);
			startCameraDemo.Play();
			bool skip = false;
			while (startCameraDemo.isPlaying) {
				// Tap-to-skip is disabled in PVP. A skip ends the animation early and also skips
				// the wait for the SE below.
				if (!IsPVP && BattleTouch.IsTouchScreen()) {
					startCameraDemo.SetEnd();
					skip = true;
				}
				yield return null;
			}
			Destroy(startCameraDemo.gameObject);

			BattleCamera.enabled = true;
			BattleCamera.Init();
			BattleCamera.ResetCameraPos(BattleCamera.gameObject.transform.position);
			// SEの終了まで待つ
			while (PopUpManager.Instance.isPlayAny() && !skip) {
				if (BattleTouch.IsTouchScreen()) {
					break;
				}
				yield return null;
			}
			StopCoroutine(StartDemoSeCor);
		}
		// HUD表示
		HudLayoutManager.Instance.FadeIn( 0.25f );
		PopUpManager.Instance.ReleaseStartDemoResource();

		if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {

			if(	BattleSetting.instance.m_IsRaidFirstAtk )
			{
				// レイド初回ボスデモ
				yield return StartCoroutine(UpdateRaidBossDemo());
			}

		}
		// In PVP, neither side starts the mission until both pass START_MISSION.
		if (IsPVP) {
			bool isSync = false;
			SingletonMonoBehaviour<PVPNetworkManager>.Instance.StartSyncWait( PVPNetworkManager.SYNC_STATE.START_MISSION, delegate () {
				isSync = true;
			});
			while( !isSync ){
				yield return null;
			}
		}

		// ミッション開始
		BattleRoot.BroadcastMessage("OnBattleStart", SendMessageOptions.DontRequireReceiver);
		if (StageId != 0) {
			// ミッションBGM再生
			SoundPlayer.PlayMissionBGM();
		}
		BattleRoot.BroadcastMessage("OnResume", PauseType.StartDemo, SendMessageOptions.DontRequireReceiver);
		yield return null;
		BattleCockpit.SetActiveAll( true, true );

		m_gameState = GameState.INGAME;
	}

	/// <summary>
	/// Fires SE and the first pilot's start voice when the cut-in sprite reaches set animation
	/// frames: 9, 23, 40, then 60 to 68 and 100 to 108 in steps of 2, then 154 and 219. The
	/// playerNum test gates only the waiting, never the sound. With 3 players, the waits at 66 and
	/// 68 are skipped, so those two window sounds play in the same frame as the one at 64.
	/// </summary>
	IEnumerator StartDemoSeControl(SsSprite demo, int playerNum) {
		// FTOP0
		while (demo.AnimFrame < (9.0f)) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE053_MN_GACHA04);
		// FTOP2
		while (demo.AnimFrame < (9.0f + 14.0f)) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE051_MN_GACHA02);

		// FTOP1
		while (demo.AnimFrame < (62.0f - 22.0f)) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE055_MN_GACHA06);

		// FTOP4_1
		while (demo.AnimFrame < (60.0f) && playerNum >= 1) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE004_SYS_WINDOW);
		SoundPlayer.PlayVoice (PlayerRoboList [0].GetComponent<BattlePlayerRobo> ().PilotId, Sound.VOICE.START);

		// FTOP4_2
		while (demo.AnimFrame < (62.0f) && playerNum >= 2) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE004_SYS_WINDOW);

		// FTOP4_3
		while (demo.AnimFrame < (64.0f) && playerNum >= 3) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE004_SYS_WINDOW);

		// FTOP4_4
		while (demo.AnimFrame < (66.0f) && playerNum >= 4) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE004_SYS_WINDOW);

		// FTOP4_5
		while (demo.AnimFrame < (68.0f) && playerNum >= 5) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE004_SYS_WINDOW);

		// FTOP5_1
		while (demo.AnimFrame < (100.0f) && playerNum >= 1) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);

		// FTOP5_2
		while (demo.AnimFrame < (102.0f) && playerNum >= 2) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);

		// FTOP5_3
		while (demo.AnimFrame < (104.0f) && playerNum >= 3) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);

		// FTOP5_4
		while (demo.AnimFrame < (106.0f) && playerNum >= 4) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);

		// FTOP5_5
		while (demo.AnimFrame < (108.0f) && playerNum >= 5) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);

		// FTOP6
		while (demo.AnimFrame < (92.0f + 62.0f)) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE057_MN_GACHA08);
		// FTOP8
		while (demo.AnimFrame < (92.0f + 127.0f)) {
			yield return null;
		}
		SoundPlayer.PlaySE (Sound.SE.SE001_SYS_START);
	}

	/// <summary>
	/// Shows the first-attack raid intro. It finds the boss with the same test as GetRaidBossID and
	/// exits when there is none. It then moves the camera to the boss, shows the boss window label,
	/// shows the raid-boss cut-in 3 s later, and plays the alert SE, using the rare variant when
	/// StageCreater lists no raid info. Once the window callback has fired and the cut-in has
	/// stopped, it moves the camera back to where it was.
	/// </summary>
	IEnumerator UpdateRaidBossDemo() {
		var bossObj = EnemyRoboList.Find(
			robo =>
				(robo.GetComponent<BattleRaidRobo>() != null )
			|| (robo.GetComponent<BattleEnemyRobo>() != null && robo.GetComponent<BattleEnemyRobo>().IsRareRaid)
		);
		if( null == bossObj )
		{
			yield break;
		}
		var boss = bossObj.GetComponent<BattleRaidRobo>();

		yield return new WaitForSeconds(0.5f);

		Vector3 beforePos = BattleCamera.Instance.transform.position;

		// ボスにカメラ移動
		BattleCamera.SetSpot( bossObj.transform.position, 0.2f, 0.1f );
		while( BattleCamera.IsSetSpot() ){
			yield return null;
		}

		// ボス強襲ポップアップ(ウィンドウ)
		bool end = false;
		// The label key pads the boss id to three digits, so boss 7 gives raid_first_enc_007_01.
		PopUpManager.Instance.PlayKokonoeWindowLabel(string.Format("raid_first_enc_{0:000}_01", GetRaidBossID()), () => { end = true; });
		yield return new WaitForSeconds( 3f );
		// ボス強襲ポップアップ(カットイン)
		var cutin = PopUpManager.Instance.EntryStart( PopUpManager.ENTRY_TYPE.ENTRY_RAIDBOSS, -1, -1, -1, string.Empty, string.Empty );
		yield return new WaitForSeconds( 0.5f );
		// ボス登場SE・VOICE
		bool isRareRaid = false;
		if( StageCreater.GetRaidInfoList().Count == 0){
			isRareRaid = true;
		}
		SoundPlayer.PlaySE(isRareRaid? Sound.SE.SE083_RAID_ALERT_RARE :Sound.SE.SE082_RAID_ALERT);

		while( !end ){
			yield return null;
		}

		while( cutin.IsPlaying() ){
			yield return null;
		}

		// カメラを戻す
		BattleCamera.Instance.SetSpotFromPos( beforePos, 0.1f );
		while( BattleCamera.IsSetSpot() ){
			yield return null;
		}
	}
	
	/// <summary>
	/// Resumes from a save. It broadcasts RestoreSaveData and derives the timer from the battle
	/// clock after that broadcast; for example, stageTime 300 with 120 s elapsed leaves 180, and
	/// the result is clamped at 0. It then downloads voices, restores the camera one frame later
	/// and fades in.
	/// </summary>
	IEnumerator RestoreGame() {
		BattleRoot.BroadcastMessage("OnPause", PauseType.StartDemo, SendMessageOptions.DontRequireReceiver);

		bool ResumeFromContinue = BattleSetting.instance.m_resumeType == BattleSetting.RESUME_TYPE.CONTINUE;
		bool ResumeFromClear = BattleSetting.instance.m_resumeType == BattleSetting.RESUME_TYPE.BATTLE_CLEAR;

		BattleRoot.BroadcastMessage("RestoreSaveData", null, SendMessageOptions.DontRequireReceiver);
		m_stageTimer = StageCreater.GetStageBaseInfo().stageTime - m_battleTime.GetCurTime();
		m_stageTimer = Mathf.Max( m_stageTimer, 0 );

		bool isError = false;
		yield return StartCoroutine(DonwloadPilotResource( (error) => { isError = error; } ));
		if (isError) {
			StartCoroutine(UpdateNetworkError());
			yield break;
		}
		
		yield return null;
		RestoreCameraPos();
		yield return null;
		BattleOnlineIcon.SetActive(false);

		FadeControl.Instance.FadeIn( 0.5f );
		while( FadeControl.Instance.IsFadeOut() ){
			yield return null;
		}
		// HUD表示
		HudLayoutManager.Instance.FadeIn( 0.25f );
		PopUpManager.Instance.ReleaseStartDemoResource();
		
		// A plain mid-battle resume asks the player to confirm and continues in INGAME. Resuming
		// from a continue or a clear replays start and game-over, then sets GAMECLEAR or GAMEOVER
		// so Update runs the normal end flow.
		if (!ResumeFromContinue && !ResumeFromClear) {
			bool ok = false;
			PopUpManager.Instance.DispMessageDialog(
				PopUpManager.MessageDialogType.MB_OK,
				StringTable.Instance.GetText("resume_savedata"),
				(bool b) => { ok = true; });
			while( !ok ){
				yield return null;
			}
			
			BattleRoot.BroadcastMessage("OnBattleStart", SendMessageOptions.DontRequireReceiver);

			// ミッションBGM再生
			SoundPlayer.PlayMissionBGM();
			
			BattleRoot.BroadcastMessage("OnResume", PauseType.StartDemo, SendMessageOptions.DontRequireReceiver);
			m_gameState = GameState.INGAME;
		} else {
			
			BattleRoot.BroadcastMessage("OnBattleStart", SendMessageOptions.DontRequireReceiver);
			yield return null;
			BattleRoot.BroadcastMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
			yield return null;

			// ミッションBGM再生
			SoundPlayer.PlayMissionBGM();
			
			BattleRoot.BroadcastMessage("OnResume", PauseType.StartDemo, SendMessageOptions.DontRequireReceiver);
			
			if( ResumeFromClear ) {
				OnGameClear();
				m_gameState = GameState.GAMECLEAR;
			} else {
				OnGameOver();
				m_gameState = GameState.GAMEOVER;
			}
		}
	}
	
	/// <summary>
	/// The timer is updated before the win and loss checks, so a time-up is seen in the same frame.
	/// Touch is skipped under Default, StartDemo, Tutorial or Skill pauses. Other pause kinds, such
	/// as Reinforce, still reach TouchCheck, which returns by itself under BattleMenu.
	/// </summary>
	void UpdateInGame() {
		UpdateStageTimer();
		UpdateGameState ();
		UpdateIngameObjects ();

		if( IsPause( PauseType.Default ) || IsPause( PauseType.StartDemo ) || IsPause( PauseType.Tutorial ) || IsPause( PauseType.Skill ) ){
			return;
		}
		TouchCheck ();
	}

	/// <summary>
	/// After 0.2 s it flags the network error, shows a dialog, and clears the mission result. It
	/// then picks the return menu: Raid_Top for raids, Mission otherwise, and Title for restored or
	/// tutorial battles. For StageId 0, a stored uuid switches that to Help and clears the story
	/// settings. Finally it ends the battle and loads the menu scene.
	/// </summary>
	IEnumerator UpdateNetworkError()
	{
		yield return new WaitForSeconds(0.2f);

		IsNetworkError = true;

		bool isok = false;
		PopUpManager.Instance.DispMessageDialog(
			PopUpManager.MessageDialogType.MB_OK,
			StringTable.Instance.GetText("connect_error_common"),
			(bool b) => { isok = true; });
		while( !isok ){
			yield return null;
		}

		//ミッション結果を勝敗なしにしておく
		BattleSetting.instance.m_MissionResult = BattleSetting.MISSION_RESULT.NONE;

		if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {
			m_nextMenuState = MenuSceneMain.MenuState.Raid_Top;
		} else {
			m_nextMenuState = MenuSceneMain.MenuState.Mission;
		}

		if (m_isRestore || BattleTutorialManager.isInTutorial()) {
			m_nextMenuState = MenuSceneMain.MenuState.Title;
			if (StageId == 0) {
				if (PlayerPrefs.GetString("uuid") != string.Empty) {
					m_nextMenuState = MenuSceneMain.MenuState.Help;
					BattleSetting.instance.StoryClear();
					BattleSetting.instance.Clear();
				}
			}
		}


		BattleRoot.BroadcastMessage("OnBattleEnd");

		// 流れてる音楽止める
		SoundPlayer.GetInstance().SetBGMFade( 0.0f, 0.5f );

		// ダウンロードしたボイスを解放する
		SoundPlayer.GetInstance().ReleaseDownloadedVoice();

		MenuSceneMain.SetStartState( m_nextMenuState );
		Application.LoadLevel("MenuScene");

		yield break;
	}

	/// <summary>
	/// Runs after GAMECLEAR or GAMEOVER. Returning from the shop with a CONTINUE resume type skips
	/// the result presentation and goes straight to the continue offer. Otherwise it waits for the
	/// camera, pickups and popups, shows the result cut-in, and plays the win or lose voice. Losses
	/// outside raid and PVP then loop through getCost until the player continues, retires or leaves
	/// for the shop. Every other path fades out and calls EndBattle.
	/// </summary>
	IEnumerator UpdateGameEnd(bool win) {

		m_gameEndStepDebug = 0;

		GameObject ObjectPool = GameObject.FindGameObjectWithTag("ObjectPool");

		bool ForceGoToShopDialog = false;

		// Clearing the resume type here lets a second loss in the same battle show the full result
		// flow again.
		if (BattleSetting.instance.m_resumeType == BattleSetting.RESUME_TYPE.CONTINUE) {
			if (BattleSetting.instance.m_BuyNothing) {
				ForceGoToShopDialog = true;
			}

			// 購入後、戻ってきただけはすぐに復活
			BattleSetting.instance.m_resumeType = BattleSetting.RESUME_TYPE.NONE;
		}
		else {
			if( BattleCamera.IsSetSpot() ){
				yield return null;
			}
			
			m_gameEndStepDebug = 1;
			yield return null;
			
			// タイムアップ
			if( StageCreater.GetStageBaseInfo().stageTime >= 0 && m_stageTimer <= 0 ){
			} else if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {
				yield return new WaitForSeconds(3.3f);
			} else {
				yield return new WaitForSeconds(1.5f);
			}
			
			m_gameEndStepDebug = 2;
			
			// Waits until no BattleGetItem remains under the ObjectPool object, so pickups still
			// in flight finish first.
			while( true ){
				var item = ObjectPool.GetComponentInChildren<BattleGetItem>();
				if( !item ) {
					break;
				}
				yield return null;
			}
			
			while (PopUpManager.Instance.isPlayAny()) {
				yield return null;
			}
			
			m_gameEndStepDebug = 3;
			yield return new WaitForSeconds(0.5f);
			
			// BGM fades over 0.5 s, and the loop then waits 1 s of frame time before the result
			// appears.
			SoundPlayer.GetInstance().SetBGMFade( 0.0f, 0.5f );
			{
				float timer = 0;
				while (timer < 1.0f) {
					yield return null;
					timer += Time.deltaTime;
				}
			}
			
			{
				// A win maps to win. A loss maps to lose, except in a raid, where it becomes
				// withdrawl. A PVP draw also becomes withdrawl, overriding the previous choice.
				var result = win ? PopUpManager.RESULT_TYPE.win : PopUpManager.RESULT_TYPE.lose;
				if (!win)
					if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID )
						result = PopUpManager.RESULT_TYPE.withdrawl;
				if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP) {
					if( PVPResult == PVPResultType.Draw ){
						result = PopUpManager.RESULT_TYPE.withdrawl;
					}
				}
				var resultCutin = PopUpManager.Instance.StartResult(result);

				SoundPlayer.PlayBGM(win ? Sound.BGM.BGM_BTL_JINGLE_WIN : Sound.BGM.BGM_BTL_JINGLE_LOSE, false);

				yield return new WaitForSeconds(0.5f);
				
				// After the 0.5 s wait, a win waits 4.5 s more and a loss 1.5 s, and a tap in that
				// time jumps to capSkip without the voice. After the voice, up to 3 s more can be
				// cut short by a tap.
				float capWait = win ? 5.0f : 2.0f;
				{
					// すぐスキップされるのを防ぐため少し待つ
					float timer = 0;
					while (timer < capWait - 0.5f) {
						if (BattleTouch.IsTapTrg()) {
							goto capSkip;
						}
						yield return null;
						timer += Time.deltaTime;
					}
				}
				SoundPlayer.PlayVoice(PlayerRoboList[0].GetComponent<BattlePlayerRobo>().PilotId, win ? Sound.VOICE.WIN : Sound.VOICE.LOSE);
				{
					float timer = 0;
					while (timer < (win ? 3.0f : 3.0f)) {
						if (BattleTouch.IsTapTrg()) {
							break;
						}
						yield return null;
						timer += Time.deltaTime;
					}
				}
			capSkip:;
				// ウィンドウが残っている場合
				float[] mainFrame = {50, 25, 25};
				float anmFrame = mainFrame[Mathf.Clamp((int)result, 0, 2)];
				if( resultCutin.AnimFrame < anmFrame ){
					resultCutin.AnimFrame = anmFrame;
				}
				
				yield return new WaitForSeconds(0.25f);
				
			}
		}
			
		m_gameEndStepDebug = 4;
		
		// Continues are offered only for losses outside raid and PVP. The screen is dimmed to 75 %
		// black behind the dialogs.
		if (!win && BattleSetting.instance.m_BattleType != BattleSetting.BATTLE_TYPE.RAID && !IsPVPSystem ) {
			bool isContinue = false;
			
			FadeControl.Instance.SetFadeAlphaMax(0.75f);
			FadeControl.Instance.SetFadeColor(new Color(0,0,0));
			FadeControl.Instance.FadeOut(0.3f);
			yield return new WaitForSeconds(0.3f);
			
			PopUpManager.Instance.ResetCutIn(false);
		// Entry point for every retry. The cost is fetched again until it succeeds, and
		// GetCostConnecting has already shown its own error dialog for each failure.
		getCost:
			m_gameEndStepDebug = 5;
			//バトルオンラインアイコンを表示	
			BattleOnlineIcon.SetActive(true);
			
			bool getCostSuccess = false;
			while (!getCostSuccess) {
				yield return StartCoroutine(GetCostConnecting((r) => { getCostSuccess = r; }));
			}
			//バトルオンラインアイコンを非表示	
			BattleOnlineIcon.SetActive(false);
			
			// When ForceGoToShopDialog is set, no continue dialog is shown, and the null dialog
			// sends the flow straight into the purchase branch below.
			ContinueDialog continueDialog = null;
			if(!ForceGoToShopDialog){
				continueDialog = PopUpManager.Instance.StartContinueDialog( ConsumeData.GetConsumeNum(m_ContinueCost) );
				while( true ){
					if( continueDialog.isContinueYES() ){
						break;
					}
					if( continueDialog.isContinueNO() ){
						break;
					}
					yield return null;
				}
			}
			
			m_gameEndStepDebug = 6;
			
			if( !continueDialog || continueDialog.isContinueYES() ){
				
				if( continueDialog ){
					continueDialog.Close();
				}
				
				// Compares the player's jewels with the fetched price. Enough jewels leads to the
				// server continue; too few leads to the shop offer.
				if( 	UserStatusManager.GetJewal() >= ConsumeData.GetConsumeNum(m_ContinueCost) ){
					// まだ足りてる
				
					// リロードして取得したデータと矛盾がないか確認する
					if( !ConsumeData.CheckEnable( m_ContinueCost ) ){
						// On a mismatch, error 147 is shown and the flow restarts at getCost with
						// a fresh price.
						yield return PopUpManager.Instance.DispMessageDialog(
							PopUpManager.MessageDialogType.MB_OK,
							StringTable.Instance.GetText("connect_error_code_147"),
							(bool b) => { } );
						goto getCost;
					}
					
					//バトルオンラインアイコンを表示	
					BattleOnlineIcon.SetActive(true);
					
					bool success = false;
					bool costMismatch = false;
					// An ordinary failure retries the continue with the same price. A cost
					// mismatch reported by the server restarts at getCost.
					while ( !success ){
						yield return StartCoroutine(ContinueConnecting((r, m) => { success = r; costMismatch = m; }));
						if( costMismatch ){
							goto getCost;
						}
					}
					//バトルオンラインアイコンを非表示	
					BattleOnlineIcon.SetActive(false);
					
					// After a successful continue, the camera snaps to the player camp and every
					// receiver gets OnGameEnd(false), before the continue is staged below.
					BattleCamera.SetGameEnd( false );
					BattleCamera.SetSpot( PlayerCamp.gameObject.transform.position, 0.0f, 0.1f );
					BattleRoot.BroadcastMessage( "OnGameEnd", false, SendMessageOptions.DontRequireReceiver );
					isContinue = true;
				} else {
					// 足りんかった
					ForceGoToShopDialog = false;
					
					// ショップへー
					bool payOk = false;
					yield return PopUpManager.Instance.DispMessageDialog(
						PopUpManager.MessageDialogType.MB_YN,
						StringTable.Instance.GetText("not_enough_nanocube"),
						(bool b) => { payOk = b; } );
					
					if (!payOk) {
						goto getCost;
					}
					
					Save(BattleSetting.RESUME_TYPE.CONTINUE);
					
					FadeControl.Instance.SetFadeColor(Color.black);
					FadeControl.Instance.SetFadeAlphaMax(1f);
					FadeControl.Instance.FadeOut(0.5f);
					yield return new WaitForSeconds(0.5f);
					
					Debug.Log("EndBattle.");
					m_gameState = GameState.END;
					BattleRoot.BroadcastMessage("OnBattleEnd");
					
					BattleSetting.instance.m_BuyNothing = true;
					BattleSetting.instance.m_resumeType = BattleSetting.RESUME_TYPE.CONTINUE;

					MenuSceneMain.SetStartState(MenuSceneMain.MenuState.Shop);
					Application.LoadLevel("MenuScene");
				}
				
			}
			// Declining the continue opens the retire dialog. Saying no there goes back to
			// getCost, which refetches the price and shows the continue dialog again. Saying yes
			// falls through to the final fade.
			if (continueDialog && continueDialog.isContinueNO() ){
				continueDialog.Close();
				YesNoDialog dialog = PopUpManager.Instance.StartRetireDialog();
				while( true ){
					if( dialog.isNO() || dialog.isYES() ){
						break;
					}
					yield return null;
				}
				dialog.Close();
				
				if( dialog.isNO() ){
					goto getCost;
				}
			}
			
			m_gameEndStepDebug = 7;
			
			FadeControl.Instance.SetFadeAlphaMax(1f);
			FadeControl.Instance.FadeIn( 0.2f );
			
			// A continue restarts the battle clock with the full stage time. m_isDuringContinue
			// keeps the clock paused through the 1 s and 2 s waits, even though the state is
			// already INGAME. The save is marked IN_BATTLE, and OnContinue is broadcast once the
			// BGM restarts.
			if (isContinue) {
				m_isDuringContinue = true;

				m_battleTime.SetStartTime();
				m_battleTime.Pause();
				m_stageTimer = StageCreater.GetStageBaseInfo().stageTime;

				yield return new WaitForSeconds(1.0f);

				StageCreater.SetInitPlayerToStage(true);
				SoundPlayer.PlayVoice(PlayerRoboList[0].GetComponent<BattlePlayerRobo>().PilotId, Sound.VOICE.CONT);

				m_gameState = GameState.INGAME;

				Save(BattleSetting.RESUME_TYPE.IN_BATTLE);

				// アイキャッチから始める
				SoundPlayer.PlaySE( Sound.SE.SE028_BTL_JINGLE_CONTINUE );
				yield return new WaitForSeconds(2.0f);

				// ミッションBGM再生
				SoundPlayer.PlayMissionBGM();

				BattleRoot.BroadcastMessage("OnContinue", SendMessageOptions.DontRequireReceiver);

				m_isDuringContinue = false;

				yield break;
			}
		}
		
		// This is the end for wins, raid and PVP results, and retires chosen here. It fades to
		// black over 0.75 s alongside the BGM, then EndBattle loads the next menu.
		m_gameEndStepDebug = 8;
		
		// 終了
		FadeControl.Instance.SetFadeColor(Color.black);
		FadeControl.Instance.SetFadeAlphaMax(1f);
		FadeControl.Instance.FadeOut( 0.75f );
		
		SoundPlayer.Instance.SetBGMFade( 0f, 0.75f );
		yield return new WaitForSeconds(0.75f);
		
		EndBattle(false);
	}

	/// <summary>
	/// Fetches the continue cost. On success it stores m_ContinueCost and reports true right away.
	/// On failure it shows the server error and reports false only after the player closes the
	/// dialog, so the caller's retry never stacks dialogs.
	/// </summary>
	IEnumerator GetCostConnecting(Action<bool> callback) {

		bool connectEnd = false;
		bool connectSuccess = false;

		// 継続コストデータ取得
		new ConnectGetConsumeData( this, (connect, response) => {

			if (response.result) {

				m_ContinueCost = ConsumeData.Get(ConsumeData.ID.MISSION_CONTINUE);

				connectEnd = true;
				connectSuccess = true;
			}
			else {
				// エラー表示
				PopUpManager.Instance.DispMessageDialog(
					PopUpManager.MessageDialogType.MB_OK,
					response.error,
					(bool isYes) => {
						connectEnd = true;
					});
			}

		});

		while (!connectEnd) {
			yield return null;
		}

		callback(connectSuccess);
	}

	/// <summary>
	/// Sends the continue with the stored price. On failure it flags a cost mismatch for error code
	/// 147_CONSUME_JEWEL_IS_DIFFERENT, swaps in localized text for session expiry, and calls back
	/// only after the error dialog is closed.
	/// </summary>
	IEnumerator ContinueConnecting(Action<bool, bool> callback) {

		bool connectEnd = false;
		bool connectSuccess = false;
		bool costMismatch = false;

		new ConnectMissionContinue( this,  BattleSetting.instance.m_MissionId,ConsumeData.GetConsumeNum(m_ContinueCost), (connect, response) => {
			if (response.result) {
				connectEnd = true;
				connectSuccess = true;
			} else {
				string error = response.error;
				if(response.error_code == "147_CONSUME_JEWEL_IS_DIFFERENT"){
					//再度GetCostConnectingに遷移
					costMismatch = true;
				}
				if(response.error_code == "11_SESSION_EXPIRE" ) {
					error = StringTable.Instance.GetText("connect_error_code_11_continue");
				}
				// エラー表示
				PopUpManager.Instance.DispMessageDialog(
					PopUpManager.MessageDialogType.MB_OK,
					error,
					(bool isYes) => {
						connectEnd = true;
					});
			}
		});


		while (!connectEnd) {
			yield return null;
		}

		callback(connectSuccess, costMismatch);
	}

	/// <summary>
	/// In a raid whose time limit has already passed, it shows a dialog and waits for the player to
	/// close it. It then fades out over 0.5 s and ends the battle.
	/// </summary>
	IEnumerator UpdateGameRetire(){
		
		yield return new WaitForSeconds(0.2f);
		
		if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {
			if(StageCreater.GetStageBaseInfo().stageTime >= 0 && StageCreater.GetStageBaseInfo().stageTime < m_battleTime.GetCurTime() ){
				bool ok = false;
				PopUpManager.Instance.DispMessageDialog(
					PopUpManager.MessageDialogType.MB_OK,
					StringTable.Instance.GetText("raid_retire_03"),
					(bool b) => { ok = true; });
				while( !ok ){
					yield return null;
				}
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		FadeControl.Instance.SetFadeColor(Color.black);
		FadeControl.Instance.SetFadeAlphaMax(1f);
		FadeControl.Instance.FadeOut( 0.5f );
		yield return new WaitForSeconds(0.5f);
		
		EndBattle(false);
	}

	/// <summary>
	/// Plays one queued reinforcement at a time, and every kind follows the same steps. The start
	/// step places arrows, optionally spots the camera on a unit while pausing the field with the
	/// Reinforce flag, and starts a cut-in. Wait runs until the cut-in is done or reaches its frame
	/// threshold. Without a spot target, everything activates and the state returns to Idle. With
	/// one, Wait2 activates once the spot is at least 50 along, Wait3 waits for that unit's
	/// appearance to finish, and Wait4 waits for the camera to return before resuming.
	/// </summary>
	void UpdateScreenEffect() {
		// The Reinforce pause this method sets for itself is not in this list, so the presentation
		// keeps running through its own pause. The other pauses freeze it midway until they end.
		if( IsPause( PauseType.Default )
			|| IsPause( PauseType.Skill )
			|| IsPause( PauseType.BattleMenu )
			|| IsPause( PauseType.ActivePause )
			|| !IsInGame() ){
			return;
		}

		switch( m_screenEffectState ){
		case ScreenEffectState.Idle:
			if( m_nextScreenEffectSet.Count > 0 ){
				m_curScreenEffectSet = m_nextScreenEffectSet.Dequeue();
				m_screenEffectState = m_curScreenEffectSet.state;
			}
			break;
		case ScreenEffectState.ReinforceEnemy:
			{
				if( true == BattleTutorialManager.isInTutorial() && BattleTutorialManager.StopReinforceCutIn ){
					break;
				}
				
				// A negative mission id is mapped through StageCreater first, then the start and
				// end range of the mission enemy table is looked up.
				int startId = 0, endId = 0;
				int missionId = BattleSetting.instance.m_MissionId;
				if( 0 > missionId ){
					missionId = StageCreater.GetMissionIdFromStageId( missionId );
				}
				MissionEnemyTable.GetMissionRange( missionId, ref startId, ref endId );
				m_reinforceSpotEnemy = null;
				int cutIn = 0;
				int roboId = 0;
				bool isBoss = false;
				// The spot target is the last not-yet-active enemy whose camera type is Spot or
				// SpotAndArrow. The cut-in id is read from table entries in turn until one is
				// above 0. If the first enemy's cut_in_id is 0 and the second's is 5, cut-in 5 is
				// used, and roboId and isBoss come from the second enemy.
				foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
					BattleEnemyRobo bossRobo = addObj.GetComponent<BattleEnemyRobo>();
					
					// すでに出している敵はこのタイミングでは無視
					if( true == bossRobo.IsCharaSetActive() ){ continue; }
					
					// カメラ寄り指定のやつは寄せておく
					if( BattleEnemyRobo.ReinforceCameraType.Spot == bossRobo.ReinforceCamera ||
					    BattleEnemyRobo.ReinforceCameraType.SpotAndArrow == bossRobo.ReinforceCamera ){
						m_reinforceSpotEnemy = bossRobo;
					}
					// 到着通知矢印をだす
					PopUpManager.Instance.PlayReinforceArrow( bossRobo );
					
					// カットイン指定があるやつがいたらそっちを使う
					if( 0 >= cutIn ){
						M_mission_enemy mission = MissionEnemyTable.FindFromEnumyId( bossRobo.EnemyId, startId, endId );
						if( mission == null ){
							continue;
						}
						cutIn = int.Parse( mission.cut_in_id );
						if( cutIn > 0 ){
							bossRobo.CutinId = cutIn;
						}
						roboId = bossRobo.RoboId;
						isBoss = bossRobo.IsBoss;
					}
				}
				// カメラ寄り指定があるやつがいたら寄せる
				if( m_reinforceSpotEnemy != null ){
					BattleRoot.BroadcastMessage("OnPause", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
					BattleCamera.Lock(true);
					BattleCamera.SetZoomLock(true);
					m_reinforceStartCameraPos = BattleCamera.gameObject.transform.position;
					BattleCamera.AddSpot( m_reinforceSpotEnemy.gameObject.transform.position, 0, 0.03f );
				}
				if( !BattleTutorialManager.isInTutorial() || !BattleTutorialManager.NoReinforceCutin ){
					m_cutinSprite = PopUpManager.Instance.EnemyEntryStart( cutIn, roboId, isBoss );
				} // end if( !BattleTutorialManager.isInTutorial() || !BattleTutorialManager.NoReinforceCutin )
				m_screenEffectState = ScreenEffectState.ReinforceEnemyWait;
			}
			break;
		case ScreenEffectState.ReinforceEnemyWait:
			// The enemy and NPC waits end when there is no cut-in, it has stopped, or it reaches
			// frame 100. Items use frame 60 instead.
			if( m_cutinSprite == null || !m_cutinSprite.IsPlaying() || 100.0f <= m_cutinSprite.AnimFrame ){
				
				if( true == BattleTutorialManager.isInTutorial() && BattleTutorialManager.StopReinforceRobo ){
					break;
				}
				
				// カメラ寄り指定をしてきた敵がいた場合はそちらを待つ
				// いなかったら全部すぐ出す
				if( m_reinforceSpotEnemy ){
					m_screenEffectState = ScreenEffectState.ReinforceEnemyWait2;
				} else {
					foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
						BattleEnemyRobo reinforce = addObj.GetComponent<BattleEnemyRobo>();
						if( false == reinforce.IsCharaSetActive() ){
							if( true == reinforce.IsAppearance() ){
								reinforce.SetCharaSetActive( true );
							} else {
								Debug.LogError("あり得ないはず。。");
							}
						}
					}
					m_screenEffectState = ScreenEffectState.Idle;
				}
			}
			break;
		case ScreenEffectState.ReinforceEnemyWait2:
			// The camera has to be at least 50 along its move to the spot before the
			// reinforcements are activated.
			if( BattleCamera.IsSetSpot() && BattleCamera.GetSpotPar() < 50 ){
				break;
			}
			foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
				BattleEnemyRobo reinforce = addObj.GetComponent<BattleEnemyRobo>();
				if( false == reinforce.IsCharaSetActive() ){
					if( true == reinforce.IsAppearance() ){
						reinforce.PauseAfterAppearance = true;
						reinforce.SetCharaSetActive( true );
						// 到着演出の途中から動き出すので１回止める
						reinforce.BroadcastMessage("OnResume", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
					} else {
						Debug.LogError("あり得ないはず。。");
					}
				}
			}
			m_screenEffectState = ScreenEffectState.ReinforceEnemyWait3;
			break;
		case ScreenEffectState.ReinforceEnemyWait3:
			// カメラ寄ってるやつがいたら戻す
			if( !m_reinforceSpotEnemy.IsAppearance() ){
				BattleCamera.SetSpotFromPos( m_reinforceStartCameraPos, 0.2f );
				m_screenEffectState = ScreenEffectState.ReinforceEnemyWait4;
			}
			break;
		case ScreenEffectState.ReinforceEnemyWait4:
			if( BattleCamera.IsSetSpot() ){
				break;
			}
			// Lifts only the Reinforce flag, so other pauses stay in force.
			BattleRoot.BroadcastMessage("OnResume", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
			BattleCamera.UnLock();
			BattleCamera.SetZoomLock(false);
			m_screenEffectState = ScreenEffectState.Idle;
			break;
		// The cut-in and robo id come from the first NPC that is not yet active. Arrows appear
		// only for Arrow and SpotAndArrow camera types. Unlike the enemy path, no tutorial flags
		// are checked here.
		case ScreenEffectState.ReinforceNpc:
			{
				m_reinforceSpotNpc = null;
				int cutIn = 0;
				int roboId = 0;
				foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
					BattleNpcRobo reinforce = addObj.GetComponent<BattleNpcRobo>();
					
					// すでに出してるやつは無視
					if( true == reinforce.IsCharaSetActive() ){ continue; }
					
					if( 0 >= cutIn ){
						roboId = reinforce.RoboId;
						cutIn = reinforce.CutinId;
					}
					if( BattleNpcRobo.ReinforceCameraType.Spot == reinforce.ReinforceCamera ||
					    BattleNpcRobo.ReinforceCameraType.SpotAndArrow == reinforce.ReinforceCamera ){
						m_reinforceSpotNpc = reinforce;
					}
					if( BattleNpcRobo.ReinforceCameraType.Arrow == reinforce.ReinforceCamera ||
					    BattleNpcRobo.ReinforceCameraType.SpotAndArrow == reinforce.ReinforceCamera ){
						PopUpManager.Instance.PlayReinforceArrow( reinforce );
					}
				}
				if( m_reinforceSpotNpc != null ){
					BattleRoot.BroadcastMessage("OnPause", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
					BattleCamera.Lock(true);
					BattleCamera.SetZoomLock(true);
					m_reinforceStartCameraPos = BattleCamera.gameObject.transform.position;
					BattleCamera.AddSpot( m_reinforceSpotNpc.gameObject.transform.position, 0, 0.03f );
				}
				m_cutinSprite = PopUpManager.Instance.NpcEntryStart( cutIn, roboId );
				m_screenEffectState = ScreenEffectState.ReinforceNpcWait;
			}
			break;
		case ScreenEffectState.ReinforceNpcWait:
			if( m_cutinSprite == null || !m_cutinSprite.IsPlaying() || 100.0f <= m_cutinSprite.AnimFrame ){
				// カメラ寄り指定をしてきたロボがいた場合はそちらを待つ
				// いなかったら全部すぐ出す
				if( m_reinforceSpotNpc ){
					m_screenEffectState = ScreenEffectState.ReinforceNpcWait2;
				} else {
					foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
						BattleNpcRobo reinforce = addObj.GetComponent<BattleNpcRobo>();
						if( false == reinforce.IsCharaSetActive() ){
							if( true == reinforce.IsAppearance() ){
								reinforce.SetCharaSetActive( true );
							} else {
								Debug.LogError("あり得ないはず。。");
							}
						}
					}
					m_screenEffectState = ScreenEffectState.Idle;
				}
			}
			break;
		case ScreenEffectState.ReinforceNpcWait2:
			if( BattleCamera.IsSetSpot() && BattleCamera.GetSpotPar() < 50.0f ){
				break;
			}
			foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
				BattleNpcRobo reinforce = addObj.GetComponent<BattleNpcRobo>();
				if( false == reinforce.IsCharaSetActive() ){
					if( true == reinforce.IsAppearance() ){
						reinforce.PauseAfterAppearance = true;
						reinforce.SetCharaSetActive( true );
						// 到着演出の途中から動き出すので１回止める
						reinforce.BroadcastMessage("OnResume", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
					} else {
						Debug.LogError("あり得ないはず。。");
					}
				}
			}
			m_screenEffectState = ScreenEffectState.ReinforceNpcWait3;
			break;
		case ScreenEffectState.ReinforceNpcWait3:
			// カメラ寄ってるやつがいたら戻す
			if( !m_reinforceSpotNpc.IsAppearance() ){
				BattleCamera.SetSpotFromPos( m_reinforceStartCameraPos, 0.2f );
				m_screenEffectState = ScreenEffectState.ReinforceNpcWait4;
			}
			break;
		case ScreenEffectState.ReinforceNpcWait4:
			if( BattleCamera.IsSetSpot() ){
				break;
			}
			BattleRoot.BroadcastMessage("OnResume", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
			BattleCamera.UnLock();
			BattleCamera.SetZoomLock(false);
			m_screenEffectState = ScreenEffectState.Idle;
			break;
		// Only boxes still waiting to appear count. The spot box is the last one with camera type
		// Spot and supplies the cut-in type. Without a spot box, the first waiting box's type is
		// used.
		case ScreenEffectState.ReinforceItem:
			{
				m_reinforceSpotItem = null;
				// 先にShake指定があったらカメラ寄る
				{
					BattleItemBox.BoxType bundleType = BattleItemBox.BoxType.blank;
					foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
						BattleItemBox itemBox = addObj.GetComponent<BattleItemBox>();
						// 表示演出中のやつだけ
						if( !itemBox.IsAppearWait() ){ continue; }
						if( BattleItemBox.ReinforceCameraType.Spot == itemBox.ReinforceCamera ){
							m_reinforceSpotItem = itemBox;
						}
						if( bundleType == BattleItemBox.BoxType.blank ){
							bundleType = itemBox.Type;
						}
					}
					if( m_reinforceSpotItem != null ){
						BattleRoot.BroadcastMessage("OnPause", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
						BattleCamera.Lock( true );
						BattleCamera.SetZoomLock( true );
						m_reinforceStartCameraPos = BattleCamera.gameObject.transform.position;
						BattleCamera.AddSpot( m_reinforceSpotItem.gameObject.transform.position, 0, 0.03f );
						
						m_cutinSprite = PopUpManager.Instance.ItemEntryStart( m_reinforceSpotItem.Type );
					} else if( bundleType != BattleItemBox.BoxType.blank ){
						// そうじゃないやつでまとまったやつからカットイン引く
						m_cutinSprite = PopUpManager.Instance.ItemEntryStart( bundleType );
					} else {
						Debug.LogError("あり得ないはず。。");
					}
				}
				m_screenEffectState = ScreenEffectState.ReinforceItemWait;
			}	
			break;
		case ScreenEffectState.ReinforceItemWait:
			if( m_cutinSprite == null || !m_cutinSprite.IsPlaying() || 60.0f <= m_cutinSprite.AnimFrame ){
				// カメラ寄り指定をしてきたロボがいた場合はそちらを待つ
				// いなかったら全部すぐ出す
				if( m_reinforceSpotItem ){
					m_screenEffectState = ScreenEffectState.ReinforceItemWait2;
				} else {
					foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
						BattleItemBox itemBox = addObj.GetComponent<BattleItemBox>();
						if( itemBox.IsAppearWait() ){
							// Activating the GameObject is how an item box appears here. Enemies
							// and NPCs use SetCharaSetActive instead.
							itemBox.gameObject.SetActive( true );
						}
					}
					m_screenEffectState = ScreenEffectState.Idle;
				}
			}
			break;
		case ScreenEffectState.ReinforceItemWait2:
			if( BattleCamera.IsSetSpot() && BattleCamera.GetSpotPar() < 50.0f ){
				break;
			}
			foreach( GameObject addObj in m_curScreenEffectSet.addObjList ){
				BattleItemBox itemBox = addObj.GetComponent<BattleItemBox>();
				if( itemBox.IsAppearWait() ){
					itemBox.PauseAfterAppearance = true;
					itemBox.gameObject.SetActive( true );
					// 到着演出の途中から動き出すので１回止める
					itemBox.BroadcastMessage("OnResume", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
				}
			}
			m_screenEffectState = ScreenEffectState.ReinforceItemWait3;
			break;
		case ScreenEffectState.ReinforceItemWait3:
			if( !m_reinforceSpotItem.IsAppearance() ){
				BattleCamera.SetSpotFromPos( m_reinforceStartCameraPos, 0.2f );
				m_screenEffectState = ScreenEffectState.ReinforceItemWait4;
			}
			break;
		case ScreenEffectState.ReinforceItemWait4:
			if( BattleCamera.IsSetSpot() ){
				break;
			}
			BattleRoot.BroadcastMessage("OnResume", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
			BattleCamera.UnLock();
			BattleCamera.SetZoomLock(false);
			m_screenEffectState = ScreenEffectState.Idle;
			break;
		}
	}

	public static string GetStageNameString(){
		return StageDataIO.GetStageNameString (StageId, IsPVP);
	}

	public GameState GetGameState(){
		return m_gameState;
	}
	public bool IsInGame(){
		return m_gameState == GameState.INGAME;
	}
	public int GetPhase(){
		return m_phase;
	}

	public ScreenEffectState GetScreenEffectState(){
		return m_screenEffectState;
	}

	/// <summary>
	/// Counts dead robots in the live robot lists only. Reserve units are not counted.
	/// </summary>
	public int GetPlayerRoboDeadNum(){
		int deadNum = 0;
		foreach( GameObject robo in PlayerRoboList ){
			BattlePlayerRobo chara = robo.GetComponent<BattlePlayerRobo>();
			if( chara.IsDead() ){
				deadNum += 1;
			}
		}
		return deadNum;
	}
	public int GetEnemyRoboDeadNum(){
		int deadNum = 0;
		foreach( GameObject robo in EnemyRoboList ){
			BattleRobo chara = robo.GetComponent<BattleRobo>();
			if( chara.IsDead() ){
				deadNum += 1;
			}
		}
		return deadNum;
	}

	public float GetStageTimer(){
		return m_stageTimer;
	}

	public bool IsPause(){
		return m_isPause;
	}
	/// <summary>
	/// The pause type is a flag set. With Skill and Reinforce both active, IsPause(Skill) is true,
	/// and so is a test for both flags combined. Nothing is true while m_isPause is false.
	/// </summary>
	public bool IsPause( PauseType type ){
		return m_isPause && (m_pauseType & type) == type;
	}
	public PauseType GetCurPauseType(){
		return m_pauseType;
	}

	/// <summary>
	/// Ends this battle and reloads BattleCommon with IsReset set. The reloaded scene's
	/// UpdateInitWait then skips formation outside PVP, and the battle save is deleted before the
	/// reload.
	/// </summary>
	public void ResetBattle(){
		m_gameState = GameState.END;
		BattleRoot.BroadcastMessage("OnBattleEnd");

		IsReset = true;
		BattleSave.Delete ();

		Application.LoadLevel("BattleCommon");
	}

	/// <summary>
	/// Sends game-over to every unit and sets the next menu first, so UpdateGameRetire only has to
	/// fade and end.
	/// </summary>
	public void RetireBattle(){
		// ゲームオーバー
		OnGameOver();

		// 終了演出
		m_gameState = GameState.GAMERETIRE;
	}

	public void EndBattle(bool _toStageEdit, MenuSceneMain.MenuState nextState) {
		m_nextMenuState = nextState;
		EndBattle (_toStageEdit);
	}

	/// <summary>
	/// Marks END so Update stops, fades the BGM, and releases downloaded voices. It then loads the
	/// menu at m_nextMenuState, except for StageId 0, which goes to Register without a stored uuid
	/// and to Help with one. IsDebug is set back to true on the way out.
	/// </summary>
	public void EndBattle(bool _toStageEdit = false) {
		Debug.Log("EndBattle.");
		m_gameState = GameState.END;
		BattleRoot.BroadcastMessage("OnBattleEnd");

		// 流れてる音楽止める
		SoundPlayer.GetInstance().SetBGMFade( 0.0f, 0.5f );

		// ダウンロードしたボイスを解放する
		SoundPlayer.GetInstance().ReleaseDownloadedVoice();

		if( StageId == 0 ){
			if( PlayerPrefs.GetString("uuid") == string.Empty ){
				m_nextMenuState = MenuSceneMain.MenuState.Register;
			} else {
				m_nextMenuState = MenuSceneMain.MenuState.Help;
				BattleSetting.instance.StoryClear();
				BattleSetting.instance.Clear();
			}
		}

		MenuSceneMain.SetStartState( m_nextMenuState );
		Application.LoadLevel("MenuScene");
		BattleManager.IsDebug = true;
	}

	/// <summary>
	/// Defaults to Result. OnGameClear, OnGameOver, the network error flow, the raid time check on
	/// app resume and the two-argument EndBattle overwrite it.
	/// </summary>
	MenuSceneMain.MenuState							m_nextMenuState = MenuSceneMain.MenuState.Result;

	/// <summary>
	/// Handles a single pickup. The enemy side (_isGetEnemy) gets no SE, no effect, and no entry in
	/// GetItemInfoList. Category 10 adds to GetItemMoney. Categories 11 and 12 restore 30 % of max
	/// HP or max heal stock to the player camp, or to every living enemy camp for the enemy side;
	/// for example, MAXHP 1000 heals 300. Negative categories are only logged.
	/// </summary>
	public void GetItem( int _itemCatId, int _num, int _rarity, Vector3 _effectPos, bool _isGetEnemy = false ){

		if( _isGetEnemy == false ){
			// アイテムゲットSE
			SoundPlayer.PlaySE( Sound.SE.SE010_BTL_ITEM );
		}
		
		if( _itemCatId >= 0 ){
			if( _isGetEnemy == false && _itemCatId != 11 && _itemCatId != 12 ){
				BattleManager.GetItemInfoList.Add( new GetItemInfo( _itemCatId, _rarity, _num ) );
			}
			if( _isGetEnemy == false ){
				BattleEffects.ItemGet( _itemCatId, _effectPos );
			}
			switch( _itemCatId ){
			case 10: // C_MNY
				GetItemMoney += _num;
				break;
				
			case 11: // C_HEAL
				// Heal pickups do nothing during the tutorial. Charge pickups have no such check.
				if( BattleTutorialManager.isInTutorial() ) break;

				if( _isGetEnemy == true ){
					foreach( var enemyCamp in EnemyCampList ){
						if( enemyCamp.IsDead() == false ){
							// 敵の陣地回復処理
							int roundUp = Mathf.RoundToInt(enemyCamp.MAXHP * 0.3f);
							enemyCamp.OnHeal(roundUp);
						}
					}
				} else {
					if (PlayerCamp.IsDead () == false) {
						int roundUp = Mathf.RoundToInt(PlayerCamp.MAXHP * 0.3f);
						PlayerCamp.OnHeal (roundUp);
						SoundPlayer.PlaySE (Sound.SE.SE034_BTL_HEAL);
					}
				}
				break;
				
			case 12: // C_CHARGE
				if( _isGetEnemy == true ){
					foreach( var enemyCamp in EnemyCampList ){
						if( enemyCamp.IsDead() == false ){
							// 敵の陣地回復処理
							int roundUp = Mathf.RoundToInt(enemyCamp.MaxHealStock * 0.3f);
							enemyCamp.OnChargeStock(roundUp);
						}
					}
				} else {
					if (PlayerCamp.IsDead () == false) {
						int roundUp = Mathf.RoundToInt(PlayerCamp.MaxHealStock * 0.3f);
						PlayerCamp.OnChargeStock (roundUp);
						SoundPlayer.PlaySE (Sound.SE.SE034_BTL_HEAL);
					}
				}
				break;
			}
		} else {
			Debug.LogError("invalid itemcatId : " + _itemCatId );
		}
	}

	/// <summary>
	/// Records the pickup's group and triggers ItemGet reinforcements tied to that group at once.
	/// Group ids are appended without a duplicate check, so the clear test counts pickups: with 3
	/// boxes in play and 2 waiting, the fifth group recorded sets m_clearItemGet.
	/// </summary>
	public void GetItem( int _itemCatId, int _num, int _rarity, Vector3 _effectPos, int _groupId, bool _isClear, bool _isGetEnemy = false ){
		GetItem( _itemCatId, _num, _rarity, _effectPos, _isGetEnemy );
		BattleManager.GetItemGroupIdList.Add( _groupId );

		// 全部ゲットから時限沸きの敵
		{
			List<GameObject> findList = new List<GameObject>();
			foreach( GameObject addEnemyObj in ReinforceEnemyList ){
				var addEnemy = addEnemyObj.GetComponent<BattleEnemyRobo>();
				if( addEnemy.Reinforce == BattleEnemyRobo.ReinforceType.ItemGet &&
				    addEnemy.ReinforceValue == _groupId ){
					findList.Add( addEnemyObj );
				}
			}
			Action func = ReinforceEnemy( findList );
			if( func != null ){
				func();
			}
		}
		
		if( BattleManager.GetItemGroupIdList.Count >= this.ItemBoxList.Count + this.AddItemBoxList.Count ){ // 全部取得したら
			if( StageCreater.GetStageBaseInfo().stageClearType == global::StageCreater.StageBaseInfo.StageClearType.ItemGet ){
				// エフェクト取得してるアイテムボックスに寄る
				this.BattleCamera.SetSpot( _effectPos, 0, 0.1f );
			}
			m_clearItemGet = true;
		}
	}

	public void AddPlayerExp(int _add){
		GetPlayerExp += _add;
	}
	public void AddPilotExp(int _add){
		GetPilotExp += _add;
	}
	public void AddMoney(int _add){
		GetMoney += _add;
	}
	/// <summary>
	/// An attacker at position 2 in PlayerRoboList adds to slot 2. Any GameObject not in that list
	/// adds to slot 5.
	/// </summary>
	public void AddDamageToRaid(int _add, GameObject _attacker){
		int index = BattleManager.Instance.PlayerRoboList.IndexOf( _attacker );
		if( 0 <= index ){
			BattleManager.DamageToRaidList[ index ] += _add;
		} else {
			// スーパーパイロット？
			BattleManager.DamageToRaidList[ 5 ] += _add;
		}
	}

	public void SetTouchEnemyCache( BattleChara _enemy ){
		m_touchEnemyCache = _enemy;
	}

	/// <summary>
	/// Entering and leaving multi-select both empty the group and reset the add-wait flag.
	/// </summary>
	public void StartMultiSelect(){
		m_onMultiSelect = true;
		ClearMultiMoveGroup();
	}
	public void EndMultiSelect(){
		m_onMultiSelect = false;
		ClearMultiMoveGroup();
	}
	public bool IsOnMultiSelect(){
		return m_onMultiSelect;
	}


	public void AddPlayerToMultiMoveGroup( BattlePlayerRobo _player ){
		if( !m_multiMoveGroup.Contains( _player ) ){
			m_multiMoveGroup.Add( _player );
		}
	}
	public void RemovePlayerOnMultiMoveGroup( BattlePlayerRobo _player ){
		m_multiMoveGroup.Remove( _player );
	}
	/// <summary>
	/// Hides the navigation of every robot except the active one, then empties the group.
	/// </summary>
	public void ClearMultiMoveGroup(){
		// ナビ消しておく
		foreach( GameObject playerRoboObj in PlayerRoboList ){
			BattlePlayerRobo player = playerRoboObj.GetComponent<BattlePlayerRobo>();
			if( player == null ){ continue; }
			if( player.IsActivePlayer() ){ continue; }
			player.CockPit.SetNaviActive( false );
		}
		m_multiMoveGroup.Clear();
		m_onMultiSelectAddWait = false;
	}
	public List<BattlePlayerRobo> GetMultiMoveGroup(){
		return m_multiMoveGroup;
	}
	public void EndMultiSelectAddWait(){
		m_onMultiSelectAddWait = false;
	}

	/// <summary>
	/// Does nothing while the app is in the background. A PVP skill pause with no skill actually
	/// executing does not stop the clock. Any other pause, or a continue being staged, pauses the
	/// clock. When the clock runs, the remaining time becomes stageTime minus elapsed time, clamped
	/// at 0; for example, 180 minus 200 gives 0.
	/// </summary>
	void UpdateStageTimer(){
		if( isApplicationPause ){ return; }
		bool ignorePause = false;
		if( true == BattleManager.IsPVP && true == IsPause( PauseType.Skill ) && false == RoboSkillManager.IsOnExecSkill() ){
			ignorePause = true;
		}
		if( !ignorePause &&
		    ( IsPause() || m_isDuringContinue ) ){
			if( !m_battleTime.IsPause() ){
				m_battleTime.Pause();
			}
		} else {
			if( m_battleTime.IsPause() ){
				m_battleTime.Resume();
			}

			if( StageCreater.GetStageBaseInfo().stageTime >= 0 ){
				m_stageTimer = StageCreater.GetStageBaseInfo().stageTime - m_battleTime.GetCurTime();
				m_stageTimer = Mathf.Max( m_stageTimer, 0 );
			}

			// Time-based spawns need no pause at all, so they do not fire in the PVP case above. A
			// spawn fires once elapsed seconds reach its ReinforceValue. Because AppearItem and
			// ReinforceNpc remove spawned entries from the reserve lists, each fires only once.
			if (!IsPause ()) {
				// 時間沸き
				{
					List<BattleItemBox> findList = new List<BattleItemBox>();
					foreach( BattleItemBox addItemBox in AddItemBoxList ){
						if( addItemBox.Reinforce == BattleItemBox.ReinforceType.OnTime &&
						    m_battleTime.GetCurTime() >= addItemBox.ReinforceValue ){
							findList.Add( addItemBox );
						}
					}
					AppearItem( findList, true );
				}
				// それ以外で時間沸き指定の敵がいたら発生させてみる
				{
					List<GameObject> findList = new List<GameObject>();
					foreach( GameObject addNpcObj in ReinforceNpcList ){
						var addNpc = addNpcObj.GetComponent<BattleNpcRobo>();
						if( addNpc.Reinforce == BattleNpcRobo.ReinforceType.OnTime &&
						    m_battleTime.GetCurTime() >= addNpc.ReinforceValue ){
							findList.Add( addNpcObj );
						}
					}
					ReinforceNpc( findList );
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the lock-on display of player robots that were disabled by a pause.
	/// </summary>
	void UpdateIngameObjects(){
		if( IsPause() ){
			// ポーズ中に切り替わった場合
			foreach( GameObject robo in PlayerRoboList ){
				BattlePlayerRobo battleRobo = robo.GetComponent<BattlePlayerRobo>();
				if( battleRobo.enabled ){ continue; }
				battleRobo.UpdateRockonDisp();
			}
		}
	}

	void LateUpdateIngameObjects(){
		if( IsPause() ){
			// ポーズ中に切り替わった場合
			foreach( GameObject robo in PlayerRoboList ){
				BattleRobo battleRobo = robo.GetComponent<BattleRobo>();
				if( battleRobo.enabled ){ continue; }
				battleRobo.UpdateStoreTransform();
			}
			foreach( GameObject robo in EnemyRoboList ){
				BattleRobo battleRobo = robo.GetComponent<BattleRobo>();
				if( battleRobo.enabled ){ continue; }
				battleRobo.UpdateStoreTransform();
			}
			foreach( GameObject robo in NpcRoboList ){
				BattleRobo battleRobo = robo.GetComponent<BattleRobo>();
				if( battleRobo.enabled ){ continue; }
				battleRobo.UpdateStoreTransform();
			}
		}
	}

	/// <summary>
	/// Checks the clear and the loss once per INGAME frame. Enemy camps are left out of
	/// allDestroyed, and bosses in reserve keep bossDestroyed false. The clear type then decides
	/// the result. On a clear or loss, the result is applied only once no pause remains; otherwise
	/// the check repeats next frame.
	/// </summary>
	void UpdateGameState () {
		if (this.m_gameState != GameState.GAMECLEAR) {
			bool isStageClear = false;

			bool allDestroyed = true;
			bool bossDestroyed = true;
			bool isEnemyCampDestroyed = true;
			GameObject latestObject = null;
			// The loop keeps the dead enemy with the smallest DeadTime as the camera target.
			// Restored dead units carry float.MaxValue, so they are never chosen.
			float latestDeadTime = float.MaxValue;
			foreach (GameObject enemy in EnemyList) {
				var chara = enemy.GetComponent<BattleChara> ();
				if (!chara.IsDead ()) {
					if ((chara is BattleCamp) && (chara as BattleCamp).IsEnemy) {
						isEnemyCampDestroyed = false;
					} else {
						if (chara is BattleEnemyRobo && (chara as BattleEnemyRobo).IsBoss) {
							bossDestroyed = false;
						}
						if (chara is BattleRaidRobo && (chara as BattleRaidRobo).IsBoss) {
							bossDestroyed = false;
						}
						allDestroyed = false;
					}
				} else {
					if( chara.DeadTime < latestDeadTime ){
						latestObject = enemy;
						latestDeadTime = chara.DeadTime;
					}
				}
			}
			foreach (GameObject enemy in ReinforceEnemyList) {
				var chara = enemy.GetComponent<BattleEnemyRobo> ();
				if (chara.IsBoss) {
					bossDestroyed = false;
				}
				// 出現してても沸き待ちだからisEnemyCampDestroyed = falseにはしない
			}

			// When all enemies are down, items and enemies whose AllEnemyDead value is at most
			// m_phase are released, and the phase rises only if enemies came. For example, at
			// phase 0 a wave with value 0 appears and the phase becomes 1; once that wave is dead,
			// the wave with value 1 becomes eligible.
			if (allDestroyed) {
				List<GameObject> addEnemyList = new List<GameObject>();
				List<BattleItemBox> findItemBoxs = new List<BattleItemBox>();
				foreach( BattleItemBox addItemBoxObj in AddItemBoxList ){
					if( addItemBoxObj.Reinforce == BattleItemBox.ReinforceType.AllEnemyDead &&
					    m_phase >= addItemBoxObj.ReinforceValue ){
						findItemBoxs.Add( addItemBoxObj );
					}
				}
				AppearItem( findItemBoxs );
				
				foreach( GameObject addEnemyObj in ReinforceEnemyList ){
					var addEnemy = addEnemyObj.GetComponent<BattleEnemyRobo>();
					if( addEnemy.Reinforce == BattleEnemyRobo.ReinforceType.AllEnemyDead &&
					    m_phase >= addEnemy.ReinforceValue ){
						addEnemyList.Add( addEnemyObj );
					}
				}
				// Any enemy left in reserve, whatever its trigger, blocks an AllEnemyDead clear.
				if( this.ReinforceEnemyList.Count > 0 ){
					allDestroyed = false;
				}
				// The enemy presentation waits for the next death explosion. The units themselves
				// have already moved into EnemyList, so they count as alive next frame.
				Action func = ReinforceEnemy( addEnemyList );
				if( func != null ){
					this.m_funcOnEnemyDeadBombQueue.Enqueue( func );
				}
				if( addEnemyList.Count > 0 ){
					m_phase += 1;
				}
			}

			switch (StageCreater.GetStageBaseInfo ().stageClearType) {
			case global::StageCreater.StageBaseInfo.StageClearType.AllEnemyDead:
				if (allDestroyed) {
					isStageClear = true;
				}
				break;
			case global::StageCreater.StageBaseInfo.StageClearType.BossEnemyDead:
				if (bossDestroyed) {
					isStageClear = true;
				}
				break;
			case global::StageCreater.StageBaseInfo.StageClearType.EnemyCampDead:
				if (isEnemyCampDestroyed) {
					isStageClear = true;
				}
				break;
			case global::StageCreater.StageBaseInfo.StageClearType.ItemGet:
				if (m_clearItemGet) {
					isStageClear = true;
				}
				break;
			default:
				Debug.LogError ("invalid type : " + StageCreater.GetStageBaseInfo ().stageClearType);
				break;
			}
			
			if 		( isStageClear ){
				Debug.Log("Stage Clear : " + StageCreater.GetStageBaseInfo ().stageClearType.ToString());
				// The skill, multi-select and active pause are ended first, so the !IsPause test
				// below can pass in the same frame when no other pause remains.
				BattleManager.Instance.RoboSkillManager.ForceExit();
				ClearMultiMoveGroup();
				if( this.IsPause( PauseType.ActivePause ) ){ // 強制脱出
					BattleRoot.BroadcastMessage("OnResume", PauseType.ActivePause, SendMessageOptions.DontRequireReceiver);
				}
				if( !IsPause() ){
					if( StageCreater.GetStageBaseInfo().stageClearType != global::StageCreater.StageBaseInfo.StageClearType.ItemGet && latestObject != null ){
						// エフェクト破裂してるやつにカメラ寄る
						this.BattleCamera.SetSpot( latestObject.transform.position, 0, 0.1f );
					}
					OnGameClear();
					Save(BattleSetting.RESUME_TYPE.BATTLE_CLEAR);
					if( BattleManager.IsPVP ){
						BattleManager.PVPResult = PVPResultType.Win;
					}
					m_gameState = GameState.GAMECLEAR;
				}
			}
		}

		if (this.m_gameState != GameState.GAMECLEAR && this.m_gameState != GameState.GAMEOVER) {
			bool isGameOver = false;
			bool isTimeUp = false;

			bool allDestroyed = true;
			bool isPlayerCampDestroyed = true;
			GameObject latestObject = null;
			float latestDeadTime = float.MaxValue;
			foreach (GameObject player in PlayerList) {
				var chara = player.GetComponent<BattleChara> ();
				if (!chara.IsDead ()) {
					if(chara is BattleCamp){
						isPlayerCampDestroyed = false;
					} else {
						allDestroyed = false;
					}
				}
				else{
					if( chara.DeadTime < latestDeadTime ){
						latestObject = player;
						latestDeadTime = chara.DeadTime;
					}
				}
			}
			// A loss happens when every player robot is dead, or when the player camp falls
			// outside raid and PVP. Otherwise, a limited stage whose timer has hit 0 is a time-up
			// loss.
			if( allDestroyed || ( isPlayerCampDestroyed && BattleSetting.instance.m_BattleType != BattleSetting.BATTLE_TYPE.RAID && !IsPVPSystem ) ){ // 自軍全滅 または、拠点戦闘
				isGameOver = true;
			}else if( StageCreater.GetStageBaseInfo().stageTime >= 0 && m_stageTimer <= 0 ){
				isGameOver = true;
				isTimeUp = true;
			}
			
			if( isGameOver ){
				BattleManager.Instance.RoboSkillManager.ForceExit();
				ClearMultiMoveGroup();
				if( this.IsPause( PauseType.ActivePause ) ){ // 強制脱出
					BattleRoot.BroadcastMessage("OnResume", PauseType.ActivePause, SendMessageOptions.DontRequireReceiver);
				}
				if( !IsPause() ){
					if( !isTimeUp && latestObject != null ){
						// エフェクト破裂したら寄る
						this.BattleCamera.SetSpot( latestObject.transform.position, 0, 0.1f );
					}
					// Saving with CONTINUE lets a restart come back into the continue offer, even
					// in PVP, where Save stores only the zoom.
					Save(BattleSetting.RESUME_TYPE.CONTINUE);
					// In PVP the result is decided by comparing survivors on both sides, camps
					// included. For example, 3 alive against 2 is a win, 2 against 2 a draw, and 1
					// against 2 a loss.
					if( IsPVPSystem ){ // PVPの結果はここで決める
						int playerAlive = 0;
						int enemyAlive = 0;
						foreach(GameObject player in PlayerList){
							if( player.GetComponent<BattleChara>().IsDead() == false ){
								++playerAlive;
							}
						}
						foreach(GameObject enemy in EnemyList){
							if( enemy.GetComponent<BattleChara>().IsDead() == false ){
								++enemyAlive;
							}
						}
						if( playerAlive > enemyAlive ){
							OnGameClear();
							PVPResult = PVPResultType.Win;
							m_gameState = GameState.GAMECLEAR;
						}else if( playerAlive == enemyAlive ){
							OnGameOver();
							PVPResult = PVPResultType.Draw;
							m_gameState = GameState.GAMEOVER;
						}else{
							OnGameOver();
							PVPResult = PVPResultType.Lose;
							m_gameState = GameState.GAMEOVER;
						}
					}else{
						OnGameOver();
						m_gameState = GameState.GAMEOVER;
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the units into the live lists at once but only returns the presentation, so the caller
	/// can run it now or queue it. Returns null for an empty list. The ScreenEffectSet keeps a
	/// reference to the caller's list.
	/// </summary>
	Action ReinforceEnemy( List<GameObject> _addEnemyList ){
		if( _addEnemyList.Count <= 0 ){ return null; }
		// リストから定位置から削除して追加リストに移す
		foreach( GameObject addEnemy in _addEnemyList ){
			this.EnemyList.Add( addEnemy );
			this.EnemyRoboList.Add( addEnemy );
			this.ReinforceEnemyList.Remove( addEnemy );
		}
		return delegate() {
			ScreenEffectSet set = new ScreenEffectSet();
			set.state = ScreenEffectState.ReinforceEnemy;
			set.addObjList = _addEnemyList;
			m_nextScreenEffectSet.Enqueue(set);
		};
	}
	/// <summary>
	/// NPCs are presented at once, with no deferral option.
	/// </summary>
	void ReinforceNpc( List<GameObject> _addNpcList ){
		if( _addNpcList.Count <= 0 ){ return; }
		// リストから定位置から削除して追加リストに移す
		foreach( GameObject addEnemy in _addNpcList ){
			this.NpcRoboList.Add( addEnemy );
			this.ReinforceNpcList.Remove( addEnemy );
		}
		ScreenEffectSet set = new ScreenEffectSet();
		set.state = ScreenEffectState.ReinforceNpc;
		set.addObjList = _addNpcList;
		m_nextScreenEffectSet.Enqueue(set);
	}

	/// <summary>
	/// Boxes join ItemBoxList at once. With _immediate the presentation is queued now; otherwise it
	/// waits for the next OnEnemyDeadBomb.
	/// </summary>
	void AppearItem( List<BattleItemBox> _addItemList, bool _immediate = false ){
		if( _addItemList.Count <= 0 ){ return; }
		// リストから定位置から削除して追加リストに移す
		foreach( BattleItemBox addItemBox in _addItemList ){
			this.ItemBoxList.Add( addItemBox );
			this.AddItemBoxList.Remove( addItemBox );
		}
		Action func = delegate() {
			ScreenEffectSet set = new ScreenEffectSet();
			set.state = ScreenEffectState.ReinforceItem;
			foreach( BattleItemBox addItemBox in _addItemList ){
				set.addObjList.Add( addItemBox.gameObject );
			}
			m_nextScreenEffectSet.Enqueue(set);
		};
		if( true == _immediate ){
			func();
		} else {
			m_funcOnEnemyDeadBombQueue.Enqueue( func );
		}
	}

	/// <summary>
	/// Works out what the touch hit and acts on it. A player hit selects that robot and, while
	/// dragging its move trail, updates its lock-on. An enemy hit re-locks the active player onto
	/// it. Otherwise it checks the cockpit skill buttons.
	/// </summary>
	void TouchCheck(){
		if( m_gameState != GameState.INGAME ){
			return;
		}
		
		if( IsPause( PauseType.BattleMenu ) ){
			return;
		}
		
		// Player
		BattlePlayerRobo activePlayer = GetActivePlayer();
		// 何も押してなかったら
		if( BattleTouch.IsTapTrg() && !m_touchPlayerCache && !m_touchEnemyCache ){
			if( activePlayer ){
				activePlayer.SetActivePlayer( false );
			}
			ClearMultiMoveGroup();
		}
		if( activePlayer && !BattleTouch.IsDrag() ){ // ターゲットがいる場合、現在のドラッグ状態を確認(ドラッグ中にロボからキャラに切り替わらないように)
			BattleChara newPlayer = GetTouchPlayerAndEnemy();
			if( newPlayer ){
				if( newPlayer is BattlePlayerRobo ){
					m_touchPlayerCache = (BattlePlayerRobo)newPlayer;
				} else {
					m_touchEnemyCache = newPlayer;
				}
			}
		} else {
			BattlePlayerRobo newPlayer = GetTouchPlayer();
			if( newPlayer ){
				m_touchPlayerCache = newPlayer;
			}
		}
		if( m_touchPlayerCache ){
			if( BattleTouch.IsTapTrg() || BattleTouch.IsDragTrg() ){
				SetActivePlayer( m_touchPlayerCache, BattleTouch.IsTapTrg() );
			}
			// Rock On
			if( BattleTouch.IsDrag() && activePlayer && activePlayer.MoveTrail && activePlayer.MoveTrail.IsAttach() ){
				// ドラッグ中ロックオン更新(プレイヤーが触れた敵や、Playerが乗ってる敵は対象にしないように)
				m_dragEnemyCache = GetTouchEnemy( m_dragEnemyCache? 2.2f : 1.0f, true );
				// Robots with IsDisableRockon are ignored, and the lock falls back to none.
				if( m_dragEnemyCache && m_dragEnemyCache is BattleRobo && (m_dragEnemyCache as BattleRobo).IsDisableRockon ){ m_dragEnemyCache = null; }
				if( m_dragEnemyCache ){
					activePlayer.RockOn( m_dragEnemyCache.gameObject );
				} else {
					activePlayer.RockOn( null );
				}
			}
			BattleCamera.LockDuringTouch(!BattleTouch.IsDrag());
		} else if( m_touchEnemyCache ){
			if( BattleTouch.IsTapTrg() ){
				// 再ロックオン
				if( activePlayer && !m_touchEnemyCache.IsDead() && activePlayer.IsEnableTapRockon( m_touchEnemyCache.gameObject ) ){
					activePlayer.RockOn( m_touchEnemyCache.gameObject );
				}				
			}
		} else {
			// RoboSkillは、ActivePlayerじゃなくても実行できる
			foreach( GameObject robo in PlayerRoboList ){
				BattlePlayerRobo chara = robo.GetComponent<BattlePlayerRobo>();
				if( chara.CockPit.isSkillButtonTouched() ){
					if( activePlayer != chara ){
						SetActivePlayer( chara );
					}
					chara.OnRoboSkillStart();
					break;
				}
			}
		}
		
		// The caches last only as long as one touch, so a new touch starts with nothing selected.
		if( BattleTouch.IsTapTrg() || BattleTouch.IsDragEndTrg() || !BattleTouch.IsTouchScreen() ){
			m_dragEnemyCache = null;
			m_touchPlayerCache = null;
			m_touchEnemyCache = null;
		}
		
	}
	/// <summary>
	/// Returns the first active robot in list order, or null when none is active.
	/// </summary>
	public BattlePlayerRobo GetActivePlayer(){
		BattlePlayerRobo currentPlayer = null;
		foreach( GameObject robo in PlayerRoboList ){
			BattlePlayerRobo chara = robo.GetComponent<BattlePlayerRobo>();
			if( chara.IsActivePlayer() ){
				currentPlayer = chara;
				break;
			}
		}
		return currentPlayer;
	}

	public bool HasTouchPlayerCache(){
		return m_touchPlayerCache != null;
	}
	/// <summary>
	/// A dead robot is ignored. In multi-select, the first pick clears the group and sets the
	/// add-wait flag. With A tapped first, the group becomes {A}; a tap on B then skips the clear
	/// because add-wait is set, and the group becomes {A, B}. Picking a robot already in the group
	/// changes nothing more.
	/// </summary>
	public void SetActivePlayer( BattlePlayerRobo player, bool resetMultiSelect = false ){
		// cockpit同士連携
		BattlePlayerRobo activePlayer = GetActivePlayer();

		if( !player.IsDead() ){
			if( activePlayer && activePlayer != player ){
				activePlayer.SetActivePlayer( false );
			}
			
			player.SetActivePlayer( true );
			if( this.IsOnMultiSelect() ){ // マルチセレクト中ならマルチグループに追加
				if( resetMultiSelect == true && m_onMultiSelectAddWait == false ){
					ClearMultiMoveGroup();
				}
				if( m_multiMoveGroup.Contains( player ) ){
					return;
				}
				if( !m_onMultiSelectAddWait ){
					ClearMultiMoveGroup();
					m_onMultiSelectAddWait = true; // 一回分のドラッグもしくは長押しじゃ登録しない
				}
				this.AddPlayerToMultiMoveGroup( player );
			}
		}
	}

	/// <summary>
	/// Player touch colliders are normally off. On a touch-start frame, the living touchable ones
	/// are switched on for a single raycast and then switched off again. In debug they are restored
	/// from colCache instead, which must be emptied in the same list order it was filled.
	/// </summary>
	public BattlePlayerRobo GetTouchPlayer( bool _isDebug = false ){
		BattlePlayerRobo touchPlayer = null;

		// 一時的な触れる用のcolliderのアクティブ管理(自機はクリックできないようにする)
		Queue<bool> colCache = new Queue<bool>();
		if( BattleTouch.IsTouchTrg() ){
			foreach( GameObject robo in PlayerRoboList ){
				var chara = robo.GetComponent<BattlePlayerRobo>();
				if( _isDebug ){
					colCache.Enqueue( chara.TouchCol.GetComponent<Collider>().enabled );
				}
				if( !chara.IsDead() && chara.IsTouchable ){
					chara.TouchCol.GetComponent<Collider>().enabled = true;
				}
			}
			
			GameObject touchObj = GetTouchObject();
			if( touchObj ){
				foreach( GameObject robo in PlayerRoboList ){
					var chara = robo.GetComponent<BattlePlayerRobo>();
					if( chara.TouchCol == touchObj ){
						touchPlayer = chara;
						break;
					}
				}
			}
			
			foreach( GameObject robo in PlayerRoboList ){
				if( _isDebug ){
					robo.GetComponent<BattlePlayerRobo>().TouchCol.GetComponent<Collider>().enabled = colCache.Dequeue();
				} else {
					robo.GetComponent<BattlePlayerRobo>().TouchCol.GetComponent<Collider>().enabled = false;
				}
			}
		}
		return touchPlayer;
	}

	public BattleChara GetTouchEnemy( float _colScale = 1.0f, bool _isDrag = false, bool _isDebug = false ){
		if( BattleTouch.IsTouchTrg() || ( _isDrag && BattleTouch.IsTouchScreen() ) ){
			return GetTouchEnemy( BattleTouch.GetTouchPos(), _colScale, _isDrag, _isDebug );
		}
		return null;
	}

	/// <summary>
	/// Works on any touch frame and also during a drag. Sphere radii are scaled for the test and
	/// restored from rCache in the same order, so _colScale never stays on the colliders.
	/// </summary>
	public BattleChara GetTouchEnemy( Vector3 _pos, float _colScale = 1.0f, bool _isDrag = false, bool _isDebug = false ){
		BattleChara touchEnemy = null;
		
		// 一時的な触れる用のcolliderのアクティブ管理
		Queue<bool> colCache = new Queue<bool>();
		Queue<float> rCache = new Queue<float>();
		foreach( GameObject enemy in EnemyList ){
			var chara = enemy.GetComponent<BattleChara>();
			if( _isDebug ){
				colCache.Enqueue( chara.TouchCol.GetComponent<Collider>().enabled );
			}
			if( !chara.IsDead() ){
				chara.TouchCol.GetComponent<Collider>().enabled = true;
			}
			SphereCollider sphere = chara.TouchCol.GetComponent<SphereCollider>();
			if( sphere ){
				rCache.Enqueue( sphere.radius );
				sphere.radius *= _colScale;
			}
		}
		
		GameObject touchObj = GetTouchObject(_pos,_isDrag);
		if( touchObj ){
			foreach( GameObject enemy in EnemyList ){
				var chara = enemy.GetComponent<BattleChara>();
				if( chara.TouchCol == touchObj ){
					touchEnemy = chara;
					break;
				}
			}
		}
		
		foreach( GameObject enemy in EnemyList ){
			var chara = enemy.GetComponent<BattleChara>();
			SphereCollider sphere = chara.TouchCol.GetComponent<SphereCollider>();
			if( sphere ){
				sphere.radius = rCache.Dequeue();
			}
			if( _isDebug ){
				chara.TouchCol.GetComponent<Collider>().enabled = colCache.Dequeue();
			} else {
				chara.TouchCol.GetComponent<Collider>().enabled = false;
			}
		}
		
		return touchEnemy;
	}

	/// <summary>
	/// Tests players and enemies in one raycast. Enemies are compared last, so a collider that
	/// matched both would count as an enemy. Colliders are restored the same way as in
	/// GetTouchPlayer.
	/// </summary>
	public BattleChara GetTouchPlayerAndEnemy( bool _isDebug = false ){
		BattleChara touchTarget = null;
		
		// 一時的な触れる用のcolliderのアクティブ管理
		Queue<bool> colCache = new Queue<bool>();
		if( BattleTouch.IsTouchTrg() ){
			foreach( GameObject robo in PlayerRoboList ){
				var chara = robo.GetComponent<BattlePlayerRobo>();
				if( _isDebug ){
					colCache.Enqueue( chara.TouchCol.GetComponent<Collider>().enabled );
				}
				if( !chara.IsDead() && chara.IsTouchable ){ 
					chara.TouchCol.GetComponent<Collider>().enabled = true;
				} // 自機は特別アクティブ状態だった場合(自機は出現仕立てはアクティブになってない敵判定だけ触れない)
			}
			foreach( GameObject enemy in EnemyList ){
				var chara = enemy.GetComponent<BattleChara>();
				if( _isDebug ){
					colCache.Enqueue( chara.TouchCol.GetComponent<Collider>().enabled );
				}
				if( !chara.IsDead() ){
					chara.TouchCol.GetComponent<Collider>().enabled = true;
				}
			}
			
			GameObject touchObj = GetTouchObject();
			if( touchObj ){
				foreach( GameObject robo in PlayerRoboList ){
					var chara = robo.GetComponent<BattlePlayerRobo>();
					if( chara.TouchCol == touchObj ){
						touchTarget = chara;
						break;
					}
				}
				foreach( GameObject enemy in EnemyList ){
					var chara = enemy.GetComponent<BattleChara>();
					if( chara.TouchCol == touchObj ){
						touchTarget = chara;
						break;
					}
				}
			}
			
			foreach( GameObject robo in PlayerRoboList ){
				if( _isDebug ){
					robo.GetComponent<BattlePlayerRobo>().TouchCol.GetComponent<Collider>().enabled = colCache.Dequeue();
				} else {
					robo.GetComponent<BattlePlayerRobo>().TouchCol.GetComponent<Collider>().enabled = false;
				}
			}
			foreach( GameObject enemy in EnemyList ){
				if( _isDebug ){
					enemy.GetComponent<BattleChara>().TouchCol.GetComponent<Collider>().enabled = colCache.Dequeue();
				} else {
					enemy.GetComponent<BattleChara>().TouchCol.GetComponent<Collider>().enabled = false;
				}
			}
		}

		return touchTarget;
	}

	/// <summary>
	/// Returns null when the stage has no player camp, and otherwise runs the same
	/// temporary-collider test on the camp alone.
	/// </summary>
	public BattleCamp GetTouchPlayerCamp( bool _isDebug = false ){
		if( !PlayerCamp ){ return null; }// 拠点戦準備

		BattleCamp camp = null;
		// 一時的な触れる用のcolliderのアクティブ管理
		Queue<bool> colCache = new Queue<bool>();
		if( BattleTouch.IsTouchTrg() ){
			if( _isDebug ){
				colCache.Enqueue( PlayerCamp.TouchCol.GetComponent<Collider>().enabled );
			}
			if( !PlayerCamp.IsDead() ){
				PlayerCamp.TouchCol.GetComponent<Collider>().enabled = true;
			}
			
			GameObject touchObj = GetTouchObject();
			if( touchObj ){
				if( PlayerCamp.TouchCol == touchObj ){
					camp = PlayerCamp;
				}
			}
			
			if( _isDebug ){
				PlayerCamp.TouchCol.GetComponent<Collider>().enabled = colCache.Dequeue();
			} else {
				PlayerCamp.TouchCol.GetComponent<Collider>().enabled = false;
			}
		}
		
		return camp;
	}

	GameObject GetTouchObject( bool _isDrag = false ){
		if( BattleTouch.IsTouchTrg() || ( _isDrag && BattleTouch.IsTouchScreen() ) ){
			return GetTouchObject(BattleTouch.GetTouchPos(),_isDrag);
		}
		return null;
	}
	/// <summary>
	/// Casts onto the BattleFloor layer first to find where the touch meets the ground. It then
	/// steps back 500 units along the camera's forward direction and casts a 1000-unit ray forward
	/// through that point, so touch objects on either side of the floor point can be hit.
	/// </summary>
	GameObject GetTouchObject( Vector3 _touchPos, bool _isDrag = false ){
		Ray ray = Camera.main.ScreenPointToRay(_touchPos);
		float rayDistance = 1000.0f;
		RaycastHit hit;
		int layerFloor = 1 << LayerMask.NameToLayer( "BattleFloor" );
		Physics.Raycast( ray, out hit, rayDistance, layerFloor );
		
		// かならずヒットさせる用の追加Ray
		Vector3 backPos = hit.point;
		backPos -= Camera.main.transform.forward * (rayDistance / 2);
		Ray hitRay = new Ray( backPos, Camera.main.transform.forward );
		int layer = 1 << LayerMask.NameToLayer( "BattleTouchObj" );
		layer |= 1 << (LayerMask.NameToLayer( "BattleCamp" ) & 31); // 拠点戦用
		RaycastHit[] hits = Physics.RaycastAll( hitRay, rayDistance, layer );
		if( hits.Length > 0 ){
			// カメラから一番近い対象
			RaycastHit choice = hits[0];
			Vector3 hitPos = hits[0].collider.transform.position;
			Vector3 towVec = hit.point - hitPos;
			float choiceDistance = towVec.sqrMagnitude;
			for( int index = 1; index < hits.Length; ++index ){
				hitPos = hits[index].collider.transform.position;
				towVec = hit.point - hitPos;
				float distance = towVec.sqrMagnitude;
				if( distance < choiceDistance ){
					choice = hits[index];
					choiceDistance = distance;
				}
			}
			return choice.collider.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Tells every unit, reserves included, that the battle was won. It freezes the camera's end
	/// state, broadcasts OnGameEnd(true), picks the result menu for the battle type, and marks the
	/// mission as WIN.
	/// </summary>
	void OnGameClear(){
		foreach( GameObject robo in PlayerList ){
			robo.GetComponent<BattleChara>().OnGameClear();
		}
		foreach( GameObject robo in EnemyList ){
			robo.GetComponent<BattleChara>().OnGameClear();
		}
		foreach( GameObject robo in ReinforceEnemyList ){
			robo.GetComponent<BattleChara>().OnGameClear();
		}
		foreach( GameObject robo in NpcRoboList ){
			robo.GetComponent<BattleChara>().OnGameClear();
		}
		foreach( GameObject robo in ReinforceNpcList ){
			robo.GetComponent<BattleChara>().OnGameClear();
		}
		BattleCamera.SetGameEnd(true);
		BattleRoot.BroadcastMessage("OnGameEnd",true,SendMessageOptions.DontRequireReceiver);

		if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {
			m_nextMenuState = MenuSceneMain.MenuState.Raid_Result;
		} else if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP) {
			m_nextMenuState = MenuSceneMain.MenuState.Pvp_Result;
		} else {
			m_nextMenuState = MenuSceneMain.MenuState.Result;
		}
		BattleSetting.instance.m_MissionResult = BattleSetting.MISSION_RESULT.WIN;
	}
	/// <summary>
	/// Mirrors OnGameClear for a loss. A plain mission returns to Mission instead of Result, and
	/// the result is marked LOSE.
	/// </summary>
	void OnGameOver(){
		foreach( GameObject robo in PlayerList ){
			robo.GetComponent<BattleChara>().OnGameOver();
		}
		foreach( GameObject robo in EnemyList ){
			robo.GetComponent<BattleChara>().OnGameOver();
		}
		foreach( GameObject robo in ReinforceEnemyList ){
			robo.GetComponent<BattleChara>().OnGameOver();
		}
		foreach( GameObject robo in NpcRoboList ){
			robo.GetComponent<BattleChara>().OnGameOver();
		}
		foreach( GameObject robo in ReinforceNpcList ){
			robo.GetComponent<BattleChara>().OnGameOver();
		}
		BattleCamera.SetGameEnd(true);
		BattleRoot.BroadcastMessage("OnGameEnd",true,SendMessageOptions.DontRequireReceiver);

		if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID) {
			m_nextMenuState = MenuSceneMain.MenuState.Raid_Result;
		} else if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP) {
			m_nextMenuState = MenuSceneMain.MenuState.Pvp_Result;
		} else {
			m_nextMenuState = MenuSceneMain.MenuState.Mission;
		}
		BattleSetting.instance.m_MissionResult = BattleSetting.MISSION_RESULT.LOSE;
	}

	/// <summary>
	/// Starts every unit, reserves included, directly, then lets the camera begin.
	/// </summary>
	public void OnBattleStart(){
		foreach( GameObject robo in PlayerList ){
			robo.GetComponent<BattleChara>().OnBattleStartDirect();
		}
		foreach( GameObject robo in EnemyList ){
			robo.GetComponent<BattleChara>().OnBattleStartDirect();
		}
		foreach( GameObject robo in ReinforceEnemyList ){
			robo.GetComponent<BattleChara>().OnBattleStartDirect();
		}
		foreach( GameObject robo in NpcRoboList ){
			robo.GetComponent<BattleChara>().OnBattleStartDirect();
		}
		foreach( GameObject robo in ReinforceNpcList ){
			robo.GetComponent<BattleChara>().OnBattleStartDirect();
		}
		BattleCamera.SetGameStart(true);
	}
	public void OnContinue(){
		foreach( GameObject robo in PlayerList ){
			robo.GetComponent<BattleChara>().OnContinueDirect();
		}
		foreach( GameObject robo in EnemyList ){
			robo.GetComponent<BattleChara>().OnContinueDirect();
		}
		foreach( GameObject robo in ReinforceEnemyList ){
			robo.GetComponent<BattleChara>().OnContinueDirect();
		}
		foreach( GameObject robo in NpcRoboList ){
			robo.GetComponent<BattleChara>().OnContinueDirect();
		}
		foreach( GameObject robo in ReinforceNpcList ){
			robo.GetComponent<BattleChara>().OnContinueDirect();
		}
	}

	/// <summary>
	/// Adds the flag to the set. The timer is updated first, so time up to this moment is counted
	/// before the clock pauses. ActivePause also turns on the skill filter cameras and moves player
	/// robots onto the filter layer.
	/// </summary>
	public void OnPause( PauseType type ){
		Debug.Log("OnPause - type : " + type);
		m_pauseType |= type;
		m_isPause = true;
		
		// ポーズに入ったら直前にタイマーを動かしておく(Debug.LogErrorが出ているようなので対処)
		UpdateStageTimer();
		
		// スキル演出
		if( type == PauseType.ActivePause ){
			BattleManager.Instance.RoboSkillManager.FilterCamera.gameObject.SetActive( true );
			BattleManager.Instance.RoboSkillManager.OnFilterCamera.gameObject.SetActive( true );
			foreach( GameObject robo in PlayerRoboList ){
				BattleChara chara = robo.GetComponent<BattleChara>();
				chara.SetLayerOnFilter( true );
			}
		}
	}
	/// <summary>
	/// Removes only the given flag. The pause clears only when the remaining flag set equals
	/// PauseType.Default, so other active pauses stay in force.
	/// </summary>
	public void OnResume( PauseType type ){
		Debug.Log("OnResume - type : " + type);
		if( !m_isPause ){
			Debug.LogError("ありえないはず。。");
		}
		m_pauseType &= ~type;
		m_isPause = (m_pauseType != PauseType.Default);
		
		if( type == PauseType.ActivePause ){
			BattleManager.Instance.RoboSkillManager.FilterCamera.gameObject.SetActive( false );
			BattleManager.Instance.RoboSkillManager.OnFilterCamera.gameObject.SetActive( false );
			foreach( GameObject robo in PlayerRoboList ){
				BattleChara chara = robo.GetComponent<BattleChara>();
				chara.SetLayerOnFilter( false );
			}
		}
	}

	/// <summary>
	/// P1 means our camp on a server and the opponent's camp on a client, and P2 the reverse. A box
	/// appears when the camp's HP percent falls below its ReinforceValue; for example, 250 of 1000
	/// HP is 25 %, which releases a box set to 30.
	/// </summary>
	public void OnCampDamage( BattleCamp _camp ){
		// アイテム出現(出現済みのアイテムのCampStockを参考に出さないように)
		List<BattleItemBox> addItem = new List<BattleItemBox>();
		foreach( BattleItemBox battleItem in AddItemBoxList ){
			if( battleItem.Reinforce == BattleItemBox.ReinforceType.OnP2CampHp ||
			    battleItem.Reinforce == BattleItemBox.ReinforceType.OnP1CampHp ){
				bool appear = false;
				bool isServer = Network.isServer;
				bool isClient = Network.isClient;
				if( isServer && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP1CampHp && _camp.IsEnemy == false ){
					appear = true;
				}
				if( isServer && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP2CampHp && _camp.IsEnemy == true ){
					appear = true;
				}
				if( isClient && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP2CampHp && _camp.IsEnemy == false ){
					appear = true;
				}
				if( isClient && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP1CampHp && _camp.IsEnemy == true ){
					appear = true;
				}
				if( appear ){
					float percent     = ((float)_camp.HP / _camp.MAXHP) * 100;
					if( percent < battleItem.ReinforceValue ){
						addItem.Add( battleItem );
					}
				}
			}
		}
		AppearItem( addItem, true );
	}

	/// <summary>
	/// Same mapping as OnCampDamage, applied to heal stock; 9 of 30 stock is 30 %, which releases a
	/// box set above 30.
	/// </summary>
	public void OnCampHeal( BattleCamp _camp ){
		// アイテム出現(出現済みのアイテムのCampStockを参考に出さないように)
		List<BattleItemBox> addItem = new List<BattleItemBox>();
		foreach( BattleItemBox battleItem in AddItemBoxList ){
			if( battleItem.Reinforce == BattleItemBox.ReinforceType.OnP2CampStock ||
			    battleItem.Reinforce == BattleItemBox.ReinforceType.OnP1CampStock ){
				bool appear = false;
				bool isServer = Network.isServer;
				bool isClient = Network.isClient;
				if( isServer && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP1CampStock && _camp.IsEnemy == false ){
					appear = true;
				}
				if( isServer && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP2CampStock && _camp.IsEnemy == true ){
					appear = true;
				}
				if( isClient && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP2CampStock && _camp.IsEnemy == false ){
					appear = true;
				}
				if( isClient && battleItem.Reinforce == BattleItemBox.ReinforceType.OnP1CampStock && _camp.IsEnemy == true ){
					appear = true;
				}
				if( appear ){
					float percent = ((float)_camp.HealStock/_camp.MaxHealStock) * 100;
					if( percent < battleItem.ReinforceValue ){
						addItem.Add( battleItem );
					}
				}
			}
		}
		AppearItem( addItem, true );
	}

	/// <summary>
	/// Records a non-camp kill, then checks whether the group is wiped out across live and reserve
	/// enemies. It releases items and enemies tied to this enemy id or to the wiped group; the
	/// enemy-id match compares the raw Reinforce value, chosen by _isCamp. Enemy reinforcements
	/// after a camp kill show at once; the others wait for the explosion. Finally it tells the
	/// killing NPC, if any.
	/// </summary>
	public void OnEnemyDead( int _enemyId, int _groupId, GameObject _killMeRobo, bool _isCamp = false ){
		if( _isCamp == false ){
			BattleManager.BeatEnemyIdList.Add( _enemyId );
		}

		bool allDestroyed = true;
		foreach( GameObject enemyObj in EnemyRoboList ){
			var enemy = enemyObj.GetComponent<BattleEnemyRobo>();
			if( !enemy ){ continue; }
			if( enemy.GroupId == _groupId && enemy.IsDead() == false ){
				allDestroyed = false;
				break;
			}
		}
		if( allDestroyed ){
			foreach( GameObject enemyObj in ReinforceEnemyList ){
				var enemy = enemyObj.GetComponent<BattleEnemyRobo>();
				if( !enemy ){ continue; }
				if( enemy.GroupId == _groupId && enemy.IsDead() == false ){
					allDestroyed = false;
					break;
				}
			}
		}
		// ★敵撃破によるアイテムの出現を判定し、リストに追加する処理を追加　※音は無し
		{
			List<BattleItemBox> addItem = new List<BattleItemBox>();
			foreach( BattleItemBox battleItem in AddItemBoxList ){
				if( (int)battleItem.Reinforce == (_isCamp ? 3 : 2) ){
					// 敵撃破でIdが同じ
					if( _enemyId == battleItem.ReinforceValue ){
						addItem.Add( battleItem );
					}
				} else {
					// 敵全滅で
					if( battleItem.Reinforce == BattleItemBox.ReinforceType.GroupEnemyDead &&
						battleItem.ReinforceValue == _groupId && allDestroyed ){
						addItem.Add( battleItem );
					}
				}
			}
			AppearItem( addItem );
		}
		// ★敵撃破による増援の出現を判定し、リストに追加する処理を追加　
		{
			List<GameObject> addEnemyList = new List<GameObject>();
			foreach( GameObject addEnemyObj in ReinforceEnemyList ){
				var addEnemy = addEnemyObj.GetComponent<BattleEnemyRobo>();
				if( !addEnemy ){ Debug.LogError("想定していません"); continue; }
				
				if( (int)addEnemy.Reinforce == (_isCamp ? 4 : 2) ){
					// 敵撃破でIdが同じ
					if( addEnemy.ReinforceValue == _enemyId ){
						addEnemyList.Add( addEnemyObj );
					}
				} else {
					// 敵全滅でGroupIdが同じ
					if( addEnemy.Reinforce == BattleEnemyRobo.ReinforceType.GroupEnemyDead &&
						addEnemy.ReinforceValue == _groupId && allDestroyed ){
						addEnemyList.Add( addEnemyObj );
					}
				}
			}
			Action func = ReinforceEnemy( addEnemyList );
			if( func != null ){
				if( _isCamp ){
					func();
				} else {
					m_funcOnEnemyDeadBombQueue.Enqueue( func );
				}
			}
		}

		// ★撃破者のNPCに撃破報告
		foreach( GameObject robo in NpcRoboList ){
			if( robo == _killMeRobo ){
				var npcChara = robo.GetComponent<BattleNpcRobo>();
				if( npcChara ){
					npcChara.OnBeatEnemy();
				} else {
					Debug.LogError("想定していません");
				}
				break;
			}
		}
	}
	/// <summary>
	/// Flushes the queue, running each held action after 2 s of unpaused time.
	/// </summary>
	public void OnEnemyDeadBomb(){
		while( m_funcOnEnemyDeadBombQueue.Count > 0 ){
			Action func = m_funcOnEnemyDeadBombQueue.Dequeue();
			// 爆発時間を少し置いてリアクション通知を受ける
			StartCoroutine( DelayFunc( func, 2.0f ) );
		}
	}

	/// <summary>
	/// Counts down only while unpaused, so a pause stretches the delay instead of letting it
	/// expire.
	/// </summary>
	IEnumerator DelayFunc( Action func, float sec ){
		while( sec > 0 ){
			if( !IsPause() ){
				sec -= Time.deltaTime;
			}
			yield return null;
		}
		func();
	}

	/// <summary>
	/// Deferred until OnPlayerRoboDeadBomb, which counts the dead at that moment. The count picks
	/// the per-NPC chance, so 2 dead gives each PlayerDead reserve NPC a 20 % roll. NPCs that roll
	/// successfully appear together in one presentation.
	/// </summary>
	public void OnPlayerRoboDead(){
		Action func = delegate() {
			int[] waitProb = new int[]{10, 20, 30, 50}; // 1～4体までのプロバビリティ
			List<GameObject> addList = new List<GameObject>();
			int deadNum = 0;
			foreach( GameObject playerObj in PlayerRoboList ){
				var player = playerObj.GetComponent<BattlePlayerRobo>();
				if( player.IsDead() ){
					deadNum += 1;
				}
			}
			if( deadNum <= 0 ){
				Debug.LogError("あり得ないはず。。");
				return;
			}
			// ★味方ロボ死亡による出現で沸かせる
			foreach( var addNpcObj in ReinforceNpcList ){
				var addNpc = addNpcObj.GetComponent<BattleNpcRobo>();
				if( addNpc.Reinforce != BattleNpcRobo.ReinforceType.PlayerDead ){ continue; }
				// 同時出現の補正をかける
				int rand = UnityEngine.Random.Range( 0, 100 );
				if( rand < waitProb[deadNum-1] ){
					addList.Add( addNpcObj );
				}
			}
			ReinforceNpc( addList );
		};
		m_funcOnPlayerRoboDeadBombQueue.Enqueue( func );
	}

	public void OnPlayerRoboDeadBomb(){
		while( m_funcOnPlayerRoboDeadBombQueue.Count > 0 ){
			Action func = m_funcOnPlayerRoboDeadBombQueue.Dequeue();
			func();
		}
	}

	/// <summary>
	/// Enemies waiting on this event point are moved and presented immediately.
	/// </summary>
	public void OnEventPoint( int _pointId ){
		List<GameObject> addEnemyList = new List<GameObject>();
		foreach( GameObject addEnemyObj in ReinforceEnemyList ){
			var addEnemy = addEnemyObj.GetComponent<BattleEnemyRobo>();
			if( addEnemy.Reinforce == BattleEnemyRobo.ReinforceType.OnEventPoint &&
			    addEnemy.ReinforceValue == _pointId){
				addEnemyList.Add( addEnemyObj );
			}
		}
		
		Action func = ReinforceEnemy( addEnemyList );
		if( func != null ){
			func();
		}
	}
	
	#region save/goto
	
	/// <summary>
	/// On pause it saves an in-progress battle. In a raid it also keeps the battle clock running in
	/// the background. On return, a raid recomputes the timer from that clock, and if the limit has
	/// passed it retires the battle and sends the player to Raid_Top.
	/// </summary>
	void OnApplicationPause(bool pause) {
		isApplicationPause = pause;
		if( pause ){
			if( m_gameState == GameState.INGAME ){
				Save (BattleSetting.RESUME_TYPE.IN_BATTLE);
			}
			if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ){
				if( m_battleTime.IsPause() ){
					m_battleTime.Resume();
				}
			}
		} else {
			if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ){
				if( StageCreater.GetStageBaseInfo().stageTime >= 0 ){
					m_stageTimer = StageCreater.GetStageBaseInfo().stageTime - m_battleTime.GetCurTime();
					m_stageTimer = Mathf.Max( m_stageTimer, 0);
					if( StageCreater.GetStageBaseInfo().stageTime < m_battleTime.GetCurTime() ){
						RetireBattle();
						m_nextMenuState = MenuSceneMain.MenuState.Raid_Top;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stage 0 and the tutorial never save. PVP stores only the camera zoom. Otherwise every
	/// receiver refreshes its part of the save data before BattleSave writes it with the given
	/// resume type.
	/// </summary>
	public void Save( BattleSetting.RESUME_TYPE type ){
		if( BattleSetting.instance.m_StageId == 0 ){ return; }
		if( BattleTutorialManager.isInTutorial() ){ return; }

		//戦闘時のカメラ倍率(ズームレベル)を保存
		PlayerPrefs.SetFloat("BATTLE_CAMERA_INIT_ZOOM",BattleCamera.GetManualZoomValue());

		if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP ){
			return;
		}
		BattleRoot.BroadcastMessage( "UpdateSaveData", null, SendMessageOptions.DontRequireReceiver );
		BattleSave.Save(type);
		Debug.Log("BattleSave.Save():" + BattleSave.GetBattleSaveDataString());
	}
	
	/// <summary>
	/// Snapshot built by UpdateSaveData and read back by the restore methods.
	/// </summary>
	public SaveData saveData;
	
	/// <summary>
	/// One saved unit. EnnemyId holds the enemy id for enemies and the NPC id for NPCs, and it is
	/// the key the restore methods match on. Fields that a unit kind does not use keep their
	/// defaults.
	/// </summary>
	public struct CharSaveData{
		public MyVector3 Pos;
		public int HP;
		public float SkillRate;
		public bool Dead;
		public int EnnemyId;
		public bool IsReinforceEnnemy;
		public int BeatNum;
		public int HealStock;
	}
	
	/// <summary>
	/// itemId holds the box's GroupID. isAppear tells whether the box was already in ItemBoxList.
	/// </summary>
	public struct ItemSaveData{
		public int itemId;
		public bool isAppear;
		public bool isOpened;
	}
	
	public class SaveData{
		public CharSaveData[] playerSave;
		public CharSaveData playerCampSave;
		public CharSaveData[] enemySave;
		public CharSaveData[] enemyCampSave;
		public CharSaveData[] npcSave;
		public ItemSaveData[] itemSave;
		
		public MyVector3 CameraSpot;
		public float CameraZoom;
		
		public int m_phase;
		
		public int StageId;
		public int PlayerExp;
		public int PilotExp;
		public int Money;
		public int ItemMoney;
		public int[] ItemGroup;
		public GetItemInfo[] ItemCategory;
		public int[] BeatEnemyId;
	}
	
	/// <summary>
	/// Rebuilds the snapshot from the current lists, then stores it in BattleSave. Enemies and NPCs
	/// are written live first and reserve second, with IsReinforceEnnemy set to match, which is how
	/// the restore tells apart units that had already appeared.
	/// </summary>
	void UpdateSaveData(){
		
		saveData = new SaveData();
		
		// 共通
		saveData.playerSave = new CharSaveData[PlayerRoboList.Count];
		for( int i = 0; i < PlayerRoboList.Count; i++ ){
			BattlePlayerRobo playerRobo = PlayerRoboList [i].GetComponent<BattlePlayerRobo> ();
			saveData.playerSave[ i ].Pos = new MyVector3(PlayerRoboList[ i ].transform.position);
			saveData.playerSave[ i ].HP = playerRobo.HP;
			saveData.playerSave[ i ].SkillRate = playerRobo.SkillChargeRate;
			saveData.playerSave[ i ].Dead = playerRobo.IsDead();
		}
		saveData.playerCampSave = new CharSaveData();
		saveData.playerCampSave.Pos = new MyVector3(PlayerCamp.transform.position);
		saveData.playerCampSave.HP = PlayerCamp.HP;
		saveData.playerCampSave.Dead = PlayerCamp.IsDead();
		saveData.playerCampSave.HealStock = PlayerCamp.HealStock;
		
		// Raid robots save no SkillRate. Any other unit type only logs an error, but still writes
		// its position, HP and death state.
		saveData.enemySave = new CharSaveData[ EnemyRoboList.Count + ReinforceEnemyList.Count ];
		int index = 0;
		for( int i = 0; i < EnemyRoboList.Count; i++ ){
			BattleRobo chara = EnemyRoboList [i].GetComponent<BattleRobo> ();
			if( chara is BattleRaidRobo) {
				saveData.enemySave[ index ].EnnemyId = ((BattleRaidRobo)chara).EnemyId;
			} else if( chara is BattleEnemyRobo ) {
				saveData.enemySave[ index ].SkillRate = ((BattleEnemyRobo)chara).SkillChargeRate;
				saveData.enemySave[ index ].EnnemyId = ((BattleEnemyRobo)chara).EnemyId;
			} else {
				Debug.LogError("invalid type : " + chara.GetType() );
			}
			saveData.enemySave[ index ].Pos = new MyVector3(EnemyRoboList[ i ].transform.position);
			saveData.enemySave[ index ].HP = chara.HP;
			saveData.enemySave[ index ].Dead = chara.IsDead();
			saveData.enemySave[ index ].IsReinforceEnnemy = false;
			index += 1;
		}
		for( int i = 0; i < ReinforceEnemyList.Count; i++ ){
			BattleEnemyRobo chara = ReinforceEnemyList [i].GetComponent<BattleEnemyRobo> ();
			saveData.enemySave[ index ].Pos = new MyVector3(ReinforceEnemyList[ i ].transform.position);
			saveData.enemySave[ index ].HP = chara.HP;
			saveData.enemySave[ index ].SkillRate = chara.SkillChargeRate;
			saveData.enemySave[ index ].Dead = chara.IsDead();
			saveData.enemySave[ index ].EnnemyId = chara.EnemyId;
			saveData.enemySave[ index ].IsReinforceEnnemy = true;
			index += 1;
		}
		
		saveData.enemyCampSave = new CharSaveData[EnemyCampList.Count];
		for( int i = 0; i < EnemyCampList.Count; i++ ){
			BattleCamp chara = EnemyCampList[i].GetComponent<BattleCamp> ();
			saveData.enemyCampSave[ i ].Pos = new MyVector3(EnemyCampList[ i ].transform.position);
			saveData.enemyCampSave[ i ].HP = chara.HP;
			saveData.enemyCampSave[ i ].Dead = chara.IsDead();
			saveData.enemyCampSave[ i ].HealStock = chara.HealStock;
		}
		
		
		saveData.npcSave = new CharSaveData[NpcRoboList.Count + ReinforceNpcList.Count ];
		index = 0;
		for( int i = 0; i < NpcRoboList.Count; i++ ){
			BattleNpcRobo chara = NpcRoboList [i].GetComponent<BattleNpcRobo> ();
			saveData.npcSave[ index ].Pos = new MyVector3(NpcRoboList[ i ].transform.position);
			saveData.npcSave[ index ].HP = chara.HP;
			saveData.npcSave[ index ].SkillRate = chara.SkillChargeRate;
			// An NPC that has left is saved as dead, so it is not reactivated on restore.
			saveData.npcSave[ index ].Dead = (chara.IsDead () || chara.IsLeave ()) ? true : false;
			saveData.npcSave[ index ].EnnemyId = chara.NpcId;
			saveData.npcSave[ index ].IsReinforceEnnemy = false;
			saveData.npcSave[ index ].BeatNum = chara.BeatEnemyCnt;
			index += 1;
		}
		for( int i = 0; i < ReinforceNpcList.Count; i++ ){
			BattleNpcRobo chara = ReinforceNpcList [i].GetComponent<BattleNpcRobo> ();
			saveData.npcSave[ index ].Pos = new MyVector3(ReinforceNpcList[ i ].transform.position);
			saveData.npcSave[ index ].HP = chara.HP;
			saveData.npcSave[ index ].SkillRate = chara.SkillChargeRate;
			saveData.npcSave[ index ].Dead = (chara.IsDead () || chara.IsLeave ()) ? true : false;
			saveData.npcSave[ index ].EnnemyId = chara.NpcId;
			saveData.npcSave[ index ].IsReinforceEnnemy = true;
			saveData.npcSave[ index ].BeatNum = chara.BeatEnemyCnt;
			index += 1;
		}
		
		saveData.itemSave = new ItemSaveData[ItemBoxList.Count + AddItemBoxList.Count];
		index = 0;
		foreach( BattleItemBox chara in ItemBoxList ){
			saveData.itemSave[ index ].itemId = chara.GetComponent<BattleItemBox>().GroupID;
			saveData.itemSave[ index ].isAppear = true;
			saveData.itemSave[ index ].isOpened = chara.IsOpened();
			index += 1;
		}
		foreach( BattleItemBox chara in AddItemBoxList ){
			saveData.itemSave[ index ].itemId = chara.GetComponent<BattleItemBox>().GroupID;
			saveData.itemSave[ index ].isAppear = false;
			saveData.itemSave[ index ].isOpened = chara.IsOpened();
			index += 1;
		}
		
		// カメラ
		saveData.CameraSpot = new MyVector3( Camera.main.GetComponent<BattleCamera>().GetCurrentSpot() );
		saveData.CameraZoom = Camera.main.GetComponent<BattleCamera>().GetCurrentZoom();
		
		// ステージ情報など
		saveData.StageId = StageId;
		saveData.PlayerExp = GetPlayerExp;
		saveData.PilotExp   = GetPilotExp;
		saveData.Money  = GetMoney;
		saveData.ItemMoney = GetItemMoney;
		saveData.ItemGroup = GetItemGroupIdList.ToArray();
		saveData.ItemCategory = GetItemInfoList.ToArray();
		saveData.m_phase = m_phase;
		saveData.BeatEnemyId = BeatEnemyIdList.ToArray();
		
		// The battle clock writes its own part of the save here, so the elapsed time matches the
		// snapshot.
		m_battleTime.UpdateSaveData();
		
		BattleSave.s_BattleSaveData.BattleManagerSaveData = saveData;
	}

	/// <summary>
	/// Reads the snapshot back. Players and camps are restored by position in their lists. Enemies,
	/// NPCs and items are matched by id through Array.Find, which returns the first match or a
	/// default record. A reserve unit whose record is not marked as reserve had already appeared,
	/// so it moves to the live lists before the live units are restored.
	/// </summary>
	public void RestoreSaveData(){

		saveData = BattleSave.s_BattleSaveData.BattleManagerSaveData;

		for( int i = 0; i < PlayerRoboList.Count; i++ ){
			BattlePlayerRobo playerRobo = PlayerRoboList [i].GetComponent<BattlePlayerRobo> ();
			playerRobo.HP = saveData.playerSave[ i ].HP;
			playerRobo.AddSkillTimer( saveData.playerSave[ i ].SkillRate );
			if( saveData.playerSave[ i ].Dead ){
				playerRobo.OnQuickDead();
			}
		}
		BattleCamp playerCamp = PlayerCamp.GetComponent<BattleCamp>();
		playerCamp.HP = saveData.playerCampSave.HP;
		playerCamp.HealStock = saveData.playerCampSave.HealStock;
		if( saveData.playerCampSave.Dead ){
			playerCamp.OnQuickDead();
		}
		
		for( int i = 0; i < EnemyCampList.Count; i++ ){
			BattleCamp chara = EnemyCampList [i].GetComponent<BattleCamp> ();
			chara.HP = saveData.enemyCampSave[ i ].HP;
			chara.HealStock = saveData.enemyCampSave[ i ].HealStock;
			if( saveData.enemyCampSave[ i ].Dead ){
				chara.OnQuickDead();
			}
		}
		
		List<GameObject> removeEnemyList = new List<GameObject>();
		foreach( GameObject robo in ReinforceEnemyList ){
			BattleEnemyRobo chara = robo.GetComponent<BattleEnemyRobo>();
			// A missing record comes back as a default struct whose IsReinforceEnnemy is false, so
			// that unit is also treated as already appeared.
			CharSaveData data = Array.Find(saveData.enemySave, x => x.EnnemyId == chara.EnemyId );
			if( !data.IsReinforceEnnemy ){
				removeEnemyList.Add( robo );
			} else {
				chara.HP = data.HP;
				chara.AddSkillTimer( data.SkillRate );
				if( data.Dead ){
					Debug.LogError("ありえないはず");
					chara.OnQuickDead();
				}
			}
		}
		
		EnemyRoboList.AddRange( removeEnemyList );
		EnemyList.AddRange( removeEnemyList );
		
		removeEnemyList.ForEach( x => { ReinforceEnemyList.Remove(x); } );
		
		foreach( GameObject robo in EnemyRoboList ){
			BattleRobo chara = robo.GetComponent<BattleRobo>();
			CharSaveData data;
			if( chara is BattleRaidRobo ){
				data = Array.Find(saveData.enemySave, x => x.EnnemyId == ((BattleRaidRobo)chara).EnemyId );
				chara.HP = data.HP;
			} else {
				data = Array.Find(saveData.enemySave, x => x.EnnemyId == ((BattleEnemyRobo)chara).EnemyId );
				chara.HP = data.HP;
				((BattleEnemyRobo)chara).AddSkillTimer( data.SkillRate );
			}
			if( data.Dead ){
				chara.OnQuickDead();
				// Giving restored dead units a DeadTime of float.MaxValue keeps UpdateGameState
				// from picking them as the camera's latest-dead target.
				chara.DeadTime = float.MaxValue;
			} else {
				chara.SetCharaSetActive( true );
			}
			if( data.IsReinforceEnnemy ){
				Debug.LogError("ありえないはず");
			}
		}
		
		List<GameObject> removeNpcList = new List<GameObject>();
		foreach( GameObject robo in ReinforceNpcList ){
			BattleNpcRobo chara = robo.GetComponent<BattleNpcRobo>();
			CharSaveData data = Array.Find(saveData.npcSave, x => x.EnnemyId == chara.NpcId );
			if( !data.IsReinforceEnnemy ){
				removeNpcList.Add( robo );
			} else {
				chara.HP = data.HP;
				chara.AddSkillTimer( data.SkillRate );
				chara.BeatEnemyCnt = data.BeatNum;
				if( data.Dead ){
					Debug.LogError("ありえないはず");
					chara.OnQuickDead();
				}
			}
		}
		
		NpcRoboList.AddRange( removeNpcList );
		
		removeNpcList.ForEach( x => { ReinforceNpcList.Remove(x); } );
		
		foreach( GameObject robo in NpcRoboList ){
			BattleNpcRobo chara = robo.GetComponent<BattleNpcRobo>();
			CharSaveData data = Array.Find(saveData.npcSave, x => x.EnnemyId == chara.NpcId );
			chara.HP = data.HP;
			chara.AddSkillTimer( data.SkillRate );
			chara.BeatEnemyCnt = data.BeatNum;
			if( data.Dead ){
				chara.OnQuickDead();
				chara.DeadTime = float.MaxValue;
			} else {
				chara.SetCharaSetActive( true );
			}
			if( data.IsReinforceEnnemy ){
				Debug.LogError("ありえないはず");
			}
		}
		
		List<BattleItemBox> removeItemList = new List<BattleItemBox>();
		foreach( BattleItemBox item in AddItemBoxList ){
			BattleItemBox chara = item.GetComponent<BattleItemBox>();
			// Any opened box is marked opened, and boxes saved as appeared move into ItemBoxList.
			// Every box in play is then set to opened or idle.
			ItemSaveData data = Array.Find(saveData.itemSave, x => x.itemId == chara.GroupID );
			if( data.isOpened ){
				chara.SetOpend();
			}
			if( data.isAppear ){
				removeItemList.Add( item );
			}
		}
		ItemBoxList.AddRange( removeItemList );
		removeItemList.ForEach( x => { AddItemBoxList.Remove(x); } );
		
		foreach( BattleItemBox item in ItemBoxList ){
			BattleItemBox chara = item.GetComponent<BattleItemBox>();
			ItemSaveData data = Array.Find(saveData.itemSave, x => x.itemId == chara.GroupID );
			if( data.isOpened ){
				chara.SetOpend();
			} else {
				chara.SetIdel();
			}
		}
		
		StageId = saveData.StageId;
		BattleManager.GetPlayerExp 	= saveData.PlayerExp;
		BattleManager.GetPilotExp 	= saveData.PilotExp;
		BattleManager.GetMoney     	= saveData.Money;
		BattleManager.GetItemMoney 	= saveData.ItemMoney;
		// The static lists are replaced with new List instances, not cleared and refilled.
		BattleManager.GetItemGroupIdList = new List<int>(saveData.ItemGroup);
		BattleManager.GetItemInfoList = new List<GetItemInfo>(saveData.ItemCategory);
		BattleManager.BeatEnemyIdList = new List<int>(saveData.BeatEnemyId);
		m_phase = saveData.m_phase;
		
		m_battleTime.RestoreSaveData();
	}
	/// <summary>
	/// Sends the camera to the saved spot and zoom over 1 s.
	/// </summary>
	public void RestoreCameraPos(){
		BattleCamera.SetSpot( saveData.CameraSpot.ToVector3(), saveData.CameraZoom, 1.0f);
	}
	
	/// <summary>
	/// Reads the snapshot and places every player, enemy and NPC at its saved x and z, with y set
	/// to 0. Reserve units that had already appeared get Reinforce None, so their triggers do not
	/// fire again.
	/// </summary>
	public void RestoreRoboPosition(){
		
		saveData = BattleSave.s_BattleSaveData.BattleManagerSaveData;
		
		for( int i = 0; i < PlayerRoboList.Count; i++ ){
			Vector3 dst = saveData.playerSave[ i ].Pos.ToVector3();
			PlayerRoboList[ i ].gameObject.transform.position = new Vector3( dst.x, 0.0f, dst.z );
		}
		
		CharSaveData[] saveEnemy = saveData.enemySave;
		
		foreach( GameObject robo in EnemyRoboList ){
			int enemyId = -1;
			BattleRobo chara = robo.GetComponent<BattleRobo>();
			if( chara is BattleRaidRobo ){
				enemyId = ((BattleRaidRobo)chara).EnemyId;
			} else if( chara is BattleEnemyRobo ) {
				enemyId = ((BattleEnemyRobo)chara).EnemyId;
			} else {
				Debug.LogError("invalid type : " + chara.GetType() );
			}
			
			CharSaveData attacher =  Array.Find(saveData.enemySave, x => (x.EnnemyId == enemyId) );
			Vector3 pos = attacher.Pos.ToVector3();
			robo.gameObject.transform.position = new Vector3( pos.x, 0.0f, pos.z );
		}
		
		foreach( GameObject robo in ReinforceEnemyList ){
			int enemyId = robo.GetComponent<BattleEnemyRobo>().EnemyId;
			CharSaveData attacher =  Array.Find(saveData.enemySave, x => (x.EnnemyId == enemyId) );
			Vector3 pos = attacher.Pos.ToVector3();
			robo.gameObject.transform.position = new Vector3( pos.x, 0.0f, pos.z );
			if( !attacher.IsReinforceEnnemy ){ // 残っているのは復活ではないため、出現状態をAppearedに書き換え
				robo.GetComponent<BattleEnemyRobo>().Reinforce = BattleEnemyRobo.ReinforceType.None;
			}
		}
		
		CharSaveData[] saveNpc = saveData.npcSave;
		
		foreach( GameObject robo in NpcRoboList ){
			int npcId = robo.GetComponent<BattleNpcRobo>().NpcId;
			CharSaveData attacher =  Array.Find(saveData.npcSave, x => (x.EnnemyId == npcId) );
			Vector3 pos = attacher.Pos.ToVector3();
			robo.gameObject.transform.position = new Vector3( pos.x, 0.0f, pos.z );
		}
		
		foreach( GameObject robo in ReinforceNpcList ){
			int npcId = robo.GetComponent<BattleNpcRobo>().NpcId;
			CharSaveData attacher =  Array.Find(saveData.npcSave, x => (x.EnnemyId == npcId) );
			Vector3 pos = attacher.Pos.ToVector3();
			robo.gameObject.transform.position = new Vector3( pos.x, 0.0f, pos.z );
			if( !attacher.IsReinforceEnnemy ){ // 残っているのは復活ではないため、出現状態をAppearedに書き換え
				robo.GetComponent<BattleNpcRobo>().Reinforce = BattleNpcRobo.ReinforceType.None;
			}
		}
	}
	#endregion
}
