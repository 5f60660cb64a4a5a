/*
 * Runs the battle screen's pop-up cut-ins and dialogs. Start caches one child sprite object per
 * SPRITE value, in ChildList order, and hides them all. After that, the Start* methods and Play
 * switch a cached sprite on, rewind it, play it and record it in currentSprite. Most of them call
 * ResetCutIn first, which rewinds the tracked sprites and hides every cached object, so one set of
 * cut-ins shows at a time. SetPilotId and SetEnemyPilotId load pilot textures asynchronously, and
 * IsLoadComplete and IsDownloadError let callers wait for them before the start, skill and defeat
 * cut-ins use those materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 *	スプライトのポップアップを行う
 */
public class PopUpManager : MonoBehaviour {

	/// <summary>
	/// Each value below NUM indexes obj, sprite and ChildList in the same order, so a new entry
	/// needs a ChildList name at the same position. The first five values line up with ENTRY_TYPE,
	/// so an ENTRY_TYPE casts directly to its sprite.
	/// </summary>
	public enum SPRITE {
		ENTRY_UNIT,
		ENTRY_BOSS,
		ENTRY_ENEMY,
		ENTRY_ZAKO,
		ENTRY_RAIDBOSS,
		ENTRY_BOSS_W,
		ENTRY_RAIDBOSS_W,
		/// <summary>
		/// The five START_PILOT values must stay consecutive, because StartPilotStart reaches them
		/// as START_PILOT_0 plus the pilot slot.
		/// </summary>
		START_PILOT_0,
		START_PILOT_1,
		START_PILOT_2,
		START_PILOT_3,
		START_PILOT_4,
		START_GAME,
		/// <summary>
		/// WIN_GAME through DRAW_PVP must keep this order. StartResult adds 3 to reach the PvP
		/// variant, and adds 6 to WIN_GAME (13) to reach WIN_RAID (19).
		/// </summary>
		WIN_GAME,
		LOSE_GAME,
		WITHDRAWL_GAME,
		WIN_PVP,
		LOSE_PVP,
		DRAW_PVP,
		WIN_RAID,
		DEL_UNIT,
		DEL_ENEMY,
		DEL_RAID_BOSS,
		CONTENA_COP,
		CONTENA_SLV,
		CONTENA_GLD,
		/// <summary>
		/// NUM is a count, not a sprite: it sizes obj and sprite and bounds the loop in Start.
		/// </summary>
		NUM,
	};

	/// <summary>
	/// draw shares withdrawl's value, so StartResult treats a draw as a withdrawal; in PvP that
	/// lands on WITHDRAWL_GAME + 3, which is DRAW_PVP.
	/// </summary>
	public enum RESULT_TYPE {
		win,
		lose,
		withdrawl,
		draw = withdrawl,
	};

	/// <summary>
	/// These values must match the first five SPRITE values, because EntryStart casts the type to
	/// SPRITE to play it and uses it as the first index of entry_null.
	/// </summary>
	public enum ENTRY_TYPE {
		ENTRY_UNIT,
		ENTRY_BOSS,
		ENTRY_ENEMY,
		ENTRY_ZAKO,
		ENTRY_RAIDBOSS
	};

	/// <summary>
	/// Second index into entry_null; the order matches EntryNullList, whose names are the sprite
	/// parts looked up in Start.
	/// </summary>
	public enum ENTRY_NULL {
		ENTRY_CHR_TK,
		ENTRY_CHR_P,
		ENTRY_CHR_SRF,
		ENTRY_CHR_NAME,
		NUM,
	};

	// シングルトン
	protected static PopUpManager instance;
	/// <summary>
	/// Finds the scene's PopUpManager on first access and caches it. If none exists, it logs an
	/// error and returns null, and the search runs again on the next access.
	/// </summary>
	public static PopUpManager Instance {
		get {
			if( instance == null ) {
				instance = (PopUpManager)FindObjectOfType( typeof(PopUpManager) );
				if( instance == null ) {
					Debug.LogError("Instance Error");
				}
			}
			return instance;
		}
	}

	// Spriteのパラメータ
	private readonly IList<string> ChildList = new List<string>() {
		"btl_main_entry_unit_ssa",
		"btl_main_entry_boss_ssa",
		"btl_main_entry_enemy_ssa",
		"btl_main_entry2_enemy_zako_ssa",
		"btl_main_entry_raidboss_ssa",
		"btl_main_entry_boss_warning_ssa",
		"btl_main_entry_boss_warning_raid_ssa",
		"btl_start_p_pilot0_ssa",
		"btl_start_p_pilot1_ssa",
		"btl_start_p_pilot2_ssa",
		"btl_start_p_pilot3_ssa",
		"btl_start_p_pilot4_ssa",
		"btl_start_logo_win_ssa",
		"anm_outcome_win_anime_1_ssa",
		"anm_outcome_lose_anime_1_ssa",
		"anm_outcome_withdrawal_anime_1_ssa",
		"anm_outcome_win_pvp_ssa",
		"anm_outcome_lose_pvp_ssa",
		"anm_outcome_withdrawal_pvp_ssa",
		"anm_outcome_win_raid_ssa",
		"btl_main_del_unit_ssa",
		"btl_main_del_enemy_ssa",
		"btl_main_del_raid_enemy_ssa",
		"btl_main_contena_copper_ssa",
		"btl_main_contena_silver_ssa",
		"btl_main_contena_gold_ssa",
	};
	/// <summary>
	/// Filled in Start from ChildList. After ReleaseStartDemoResource, the start slots hold
	/// destroyed objects, which ResetCutIn passes over through Unity's null test.
	/// </summary>
	private GameObject[] obj		= new GameObject[(int)SPRITE.NUM];
	private SsSprite[] sprite		= new SsSprite[(int)SPRITE.NUM];
	/// <summary>
	/// Sprites started since the last ResetCutIn. Finished sprites stay listed until the next
	/// reset; isPlayAny scans the list and ResetCutIn pauses, rewinds and clears it.
	/// </summary>
	private List<SsSprite> currentSprite = new List<SsSprite>(5);

	// スタート人数
	private int m_nPilot;

	// パイロットの画像
	private int[] m_pilotId			= new int[5];
	/// <summary>
	/// Indexed by pilot slot 0-4, the same index as m_pilotId. Column 0 holds the card texture and
	/// column 1 its mask.
	/// </summary>
	private Texture2D[,] m_pilotTex = new Texture2D[5,2];
	/// <summary>
	/// Column 0 uses the skill cut-in shader (SkillStart) and column 1 the plain masked shader
	/// (start, evacuation). Both columns share the same card and mask textures.
	/// </summary>
	private Material[,]  m_pilotMat = new Material[5,2];
	/// <summary>
	/// Only column 0 is filled, with the CUTIN_FONT image for the slot's skill; m_skillMat displays
	/// it.
	/// </summary>
	private Texture2D[,]  m_skillTex = new Texture2D[5,2];
	private Material[]   m_skillMat = new Material[5];

	// 敵パイロットの画像
	private Dictionary<int,int>			m_EnemyPilotId = new Dictionary<int,int>();
	/// <summary>
	/// Keyed by enemy id. Each array holds the card texture at 0 and the mask at 1, and
	/// IsLoadComplete requires both for every key.
	/// </summary>
	private Dictionary<int,Texture2D[]>	m_EnemyPilotTex = new Dictionary<int,Texture2D[]>();
	/// <summary>
	/// Created by whichever of the two load callbacks finishes first. StartEnemyDefeat treats a
	/// missing key as nothing to show.
	/// </summary>
	private Dictionary<int,Material>	m_EnemyPilotMat = new Dictionary<int,Material>();

	// レイドボスの画像
	private Texture2D m_raidBossTex;
	/// <summary>
	/// Set by SetRaidBossId and applied by EntryStart to the raidboss part of the raid entry
	/// sprite.
	/// </summary>
	private Material m_raidBossMat;

	// エントリー演出の数
	private const int ENTRY_NUM = 3;
	private const int NULL_NUM = 4;

	// トランスフォーム
	private readonly IList<string> EntryNullList = new List<string>() {
		"chr_tk",
		"chr_p",
		"chr_srf_LC",
		"chr_name_CC"
	};
	/// <summary>
	/// Only filled for the first ENTRY_NUM types (unit, boss, enemy), so only those types may reach
	/// the icon-placement branch of EntryStart.
	/// </summary>
	private Transform[,] entry_null = new Transform[ENTRY_NUM,NULL_NUM];

	/// <summary>
	/// SkillStart instantiates only element 0.
	/// </summary>
	public GameObject[] skillCutinPrefab = new GameObject[4];
	
	/// <summary>
	/// スキルカットインの表示に使う数値
	/// </summary>
	private static Vector2 skillFaceRect = new Vector2(504f, 252f);
	/// <summary>
	/// SkillStart crops a skillFaceRect-sized window centred here from a 512x512 card texture. 257
	/// - 504/2 = 5 and 223 - 252/2 = 97 give the rectangle (5, 97, 504, 252).
	/// </summary>
	private static Vector2 FaceCenterSkill = new Vector2(257f, 223f);

	/// <summary>
	/// スタートカットインで表示に使う数値
	/// </summary>
	private static Vector2 StartFaceRect = new Vector2(512f, 158f);
	/// <summary>
	/// The start, evacuation and enemy-defeat cut-ins crop around this centre: 256 - 512/2 = 0 and
	/// 166 - 158/2 = 87 give (0, 87, 512, 158).
	/// </summary>
	private static Vector2 FaceCenter = new Vector2(256f, 166f);

	/**
	 * メニューキャラクター
	 */
	public MenuCharacter[] charaIcon;
	/// <summary>
	/// In charaIcon, slot 0 serves the entry cut-in, 1 the skill dialog and 2 the retreat message
	/// window; roboIcon uses slots 0 and 1 the same way. Start hides them all.
	/// </summary>
	public MenuCharacter[] roboIcon;		// TL
	public TextMesh	PilotNameText;
	public TextMesh EntryText;
	/// <summary>
	/// Start reparents it under the START_GAME sprite's text part, and StartGameStart fills in its
	/// text.
	/// </summary>
	public TextMesh WinConditionText;

	/// <summary>
	/// Set by any load callback that receives null and never cleared here. After one failed load,
	/// IsLoadComplete keeps returning false for this object's lifetime.
	/// </summary>
	bool isDownloadError = false;

	public FaceMessageWindow FaceWindow;

	public GameObject ContinueDialogPrefab;
	public GameObject RetireDialogPrefab;
	/// <summary>
	/// Index 0 is the normal skill dialog and index 1 the chain-burst one, matching
	/// StartSkillDialog's isChain choice.
	/// </summary>
	public GameObject[] skillDialog;
	public ComboTimer comboTimer;
	public BattleButtonAnim comboButton;
	/// <summary>
	/// Indexed by MessageDialogType: MB_OK is 0 and MB_YN is 1.
	/// </summary>
	public YesNoDialog[] m_MessageDialog;
	public GameObject arrowPrefab;

	public FaceMessageWindow KokonoeWindow;		// 12月追加ココたんメッセージウィンドウ

	/**
	 * プリロード
	 */
	void Start () {

		// ポップアップスプライトの取得
		for( int i = 0; i < (int)SPRITE.NUM; ++i )
		{
			// FindChild searches only direct children. A missing name gives null, and the
			// .gameObject access then throws, stopping the rest of Start.
			obj[i]      	= transform.FindChild(ChildList[i]).gameObject;
			sprite[i]   	= obj[i].GetComponent<SsSprite>();

			// The lose and withdraw result sprites get no finish handler, so they are not
			// deactivated when their animation ends and stay shown until ResetCutIn. Every other
			// sprite switches itself off when it finishes.
			if (i != (int)SPRITE.LOSE_GAME && i != (int)SPRITE.WITHDRAWL_GAME) {
				sprite[i].AnimationFinished = delegate(SsSprite spr) { spr.gameObject.SetActive(false); };
			}
			obj[i].SetActive(false);
		}

		// トランスフォームの取得
		for( int i = 0; i < ENTRY_NUM; ++i)
		{
			for( int j = 0; j < NULL_NUM; ++j)
			{
				// Reads sprite[0..2], so this loop must come after the first one; i runs over the
				// unit, boss and enemy entry sprites.
				entry_null[i,j] = sprite[i].GetPart(EntryNullList[j]).CreateTransform();
			}
		}

		Transform textNull = sprite[(int)SPRITE.START_GAME].GetPart("null_txt_CC").CreateTransform();
		WinConditionText.transform.parent = textNull;
		// The text sits at the part's origin, offset -1 on z.
		WinConditionText.transform.localPosition = new Vector3(0, 0, -1);
		WinConditionText.transform.localScale = Vector3.one;

		// MenuCharacterの非表示
		foreach( var character in charaIcon ) character.gameObject.SetActive(false);
		foreach( var character in roboIcon ) character.gameObject.SetActive(false);

		PilotNameText.gameObject.SetActive(false);
		EntryText.gameObject.SetActive(false);

		skillDialog[0].SetActive(false);
		skillDialog[1].SetActive(false);
		comboTimer.gameObject.SetActive(false);
		comboButton.gameObject.SetActive(false);

		foreach (var dialog in m_MessageDialog) dialog.gameObject.SetActive(false);
	}

	/// <summary>
	/// Without a cut-in row the pilot id stays -1, and EntryStart then falls back to the zako
	/// entry, because non-unit types need positive pilot and robo ids. A serif label ending in "_a"
	/// marks a multi-line message: the trailing "a" is dropped and MessageChanger walks through the
	/// lettered labels.
	/// </summary>
	public SsSprite EnemyEntryStart(int cutinId, int roboId, bool isBoss)
	{
		int pilotId = -1;
		int pilotRarity = 0;
		string name = string.Empty;
		string text = string.Empty;

		M_cut_in cutInData = CutinTable.Get(cutinId);
		if (cutInData != null) {
			pilotId = int.Parse(cutInData.pilot_id);
			name = StringTable.Instance.GetText(cutInData.enemy_name_text_id);
			text = StringTable.Instance.GetText(cutInData.enemy_unit_serif_text_id);
			pilotRarity = int.Parse(cutInData.pilot_rarity);
		}

		// A boss entry also plays the warning sprite inside EntryStart.
		SsSprite sprite = EntryStart(isBoss ? ENTRY_TYPE.ENTRY_BOSS : ENTRY_TYPE.ENTRY_ENEMY, pilotId, pilotRarity, roboId, name, text);

		if (cutInData != null
		&& !string.IsNullOrEmpty(cutInData.enemy_unit_serif_text_id)
		&& cutInData.enemy_unit_serif_text_id.EndsWith("_a")) {
			StartCoroutine(MessageChanger(sprite, cutInData.enemy_unit_serif_text_id.Substring(0, cutInData.enemy_unit_serif_text_id.Length - 1), cutInData.appear_voice_file, cutInData.appear_voice_pos, pilotId));
		}

		return sprite;
	}

	/// <summary>
	/// Same lookup as EnemyEntryStart, but as ENTRY_UNIT, which always shows icons whatever the ids
	/// are.
	/// </summary>
	public SsSprite NpcEntryStart(int cutinId, int roboId)
	{
		int pilotId = -1;
		int pilotRarity = 0;
		string name = string.Empty;
		string text = string.Empty;

		M_cut_in cutInData = CutinTable.Get(cutinId);
		if (cutInData != null) {
			pilotId = int.Parse(cutInData.pilot_id);
			name = StringTable.Instance.GetText(cutInData.enemy_name_text_id);
			text = StringTable.Instance.GetText(cutInData.enemy_unit_serif_text_id);
			pilotRarity = int.Parse(cutInData.pilot_rarity);
		}

		SsSprite sprite = EntryStart(ENTRY_TYPE.ENTRY_UNIT, pilotId, pilotRarity, roboId, name, text);
	
		if (cutInData != null
		&& !string.IsNullOrEmpty(cutInData.enemy_unit_serif_text_id)
		&& cutInData.enemy_unit_serif_text_id.EndsWith("_a")) {
			StartCoroutine(MessageChanger(sprite, cutInData.enemy_unit_serif_text_id.Substring(0, cutInData.enemy_unit_serif_text_id.Length - 1), cutInData.appear_voice_file, cutInData.appear_voice_pos, pilotId));
		}

		return sprite;
	}

	/// <summary>
	/// Shows the first line and waits until the entry animation passes frame 80. It then holds the
	/// sprite in frames 80-99 with PlayCount 0, swapping lines one second after each lookup. When
	/// no further label exists, the full frame range is restored and PlayCount goes back to 1.
	/// </summary>
	private IEnumerator MessageChanger(SsSprite sprite, string textLabel, string voice, string voiceAt, int pilotID)
	{
		char textIndex = 'a';
		string text = string.Empty;
		// textLabel has lost its final letter, so appending 'a' rebuilds the original label, e.g.
		// "xxx_a" becomes "xxx_" and then "xxx_a" again.
		bool result = StringTable.Instance.GetText(textLabel + textIndex.ToString(), ref text);
		if (!result) {
			yield break;
		}

		EntryText.text = text;

		while (sprite.AnimFrame < 80f) {
			yield return null;
		}

		sprite.SetStartEndFrame(80, 99);
		sprite.PlayCount = 0;
		while (true) {
			// The voice plays once, on the line whose letter equals voiceAt; for example, voiceAt
			// "a" plays it with the first line.
			if (voiceAt == textIndex.ToString()) {
				SoundPlayer.PlayVoice(pilotID, voice);
			}
			yield return new WaitForSeconds(1.0f);
			++textIndex;
			// Builds the next label from the advanced letter. A missing label ends the loop,
			// before the last line's second one-second wait.
			result = StringTable.Instance.GetText(textLabel + string.Format("{0:00}", textIndex), ref text);
			if (!result) { break; }
			yield return new WaitForSeconds(1.0f);
			EntryText.text = text;
		}

		sprite.ResetStartEndFrame();
		sprite.PlayCount = 1;
	}

	/// <summary>
	/// Each early exit (no FaceWindow, no cut-in row, no retreat serif) calls EndCallBack at once
	/// and returns null. Otherwise the callback is handed to FaceWindow to call later.
	/// </summary>
	public FaceMessageWindow GoHomeMessageStart(int cutinId, bool isNPC, System.Action EndCallBack)
	{
		if( !FaceWindow )
		{
			if( EndCallBack != null){
				EndCallBack();
			}
			return null;
		}

		int pilotId = -1;
		int pilotRarity = 0;
		string name = string.Empty;

		M_cut_in cutInData = CutinTable.Get(cutinId);
		if (cutInData != null) {
			pilotId = int.Parse(cutInData.pilot_id);
			name = StringTable.Instance.GetText(cutInData.enemy_name_text_id);
			pilotRarity = int.Parse(cutInData.pilot_rarity);
		}else{
			if( EndCallBack != null){
				EndCallBack();
			}
			return null;
		}

		if(string.IsNullOrEmpty(cutInData.retreat_serif_text_id))
		{
			if( EndCallBack != null){
				EndCallBack();
			}
			return null;
		}

		//チャラアイコンの取得
		if( charaIcon[2] )
		{
			charaIcon[2].gameObject.SetActive(true);
			charaIcon[2].RemoveCollision();
			charaIcon[2].InitPilot(pilotId, pilotRarity, false);
		}

		// This local variable hides the component's own transform; the pilot icon is parented to
		// the window's face_icon null.
		Transform transform = FaceWindow.CreateNull("face_icon");
		if( transform && charaIcon[2] )
		{
			charaIcon[2].transform.parent = transform;
			charaIcon[2].transform.localPosition = Vector3.zero;
			charaIcon[2].transform.localScale = Vector3.one;
		}

		FaceWindow.SetName(name);
		FaceWindow.SetTextLabel(cutInData.retreat_serif_text_id);
		FaceWindow.SetCallBack(EndCallBack);
		// Voice is attached only when the cut-in row names a retreat voice file.
		if(!string.IsNullOrEmpty(cutInData.retreat_voice_file))
		{
			FaceWindow.SetVoice(pilotId, cutInData.retreat_voice_file, cutInData.retreat_voice_pos);
		}

		return FaceWindow;
	}

	/**
	 * スタートポップアップキャラクター個人
	 */
	public SsSprite EntryStart(ENTRY_TYPE type, int pilotId, int pilotRarity, int roboId, string name, string text )
	{
		//カットイン再生中だったらリセット
		ResetCutIn();

		// The raid boss entry swaps the raidboss part to m_raidBossMat and maps the whole 512x128
		// texture, so SetRaidBossId must run first.
		if( type == ENTRY_TYPE.ENTRY_RAIDBOSS )
		{
			SsPart p = sprite[(int)type].GetPart("raidboss");
			if( p != null )
			{
				p.ChangeMaterial( m_raidBossMat );
				p.SetUVs(0,0,512,128,512,128);
			}
		}
		else
		{
			//キャラ、ボスは表示するが、ザコはない
			if( type != ENTRY_TYPE.ENTRY_UNIT && ( pilotId <= 0 || roboId <= 0 ) ) {
				// Example: a boss with pilotId -1 from a missing cut-in row plays ENTRY_ZAKO with
				// no icons, and the boss warning below is skipped because type no longer equals
				// ENTRY_BOSS.
				type = ENTRY_TYPE.ENTRY_ZAKO;
			}
			else
			{
				//チャラアイコンの取得
				if( charaIcon[0] )
				{
					charaIcon[0].RemoveCollision();
					// The last argument is true for every non-unit entry, i.e. the opposing side.
					charaIcon[0].InitPilot( pilotId, pilotRarity, type != ENTRY_TYPE.ENTRY_UNIT );
				}

				//ロボットアイコンの取得
				if( roboIcon[0] )
				{
					roboIcon[0].RemoveCollision();
					roboIcon[0].InitTrailKrieger( roboId, type != ENTRY_TYPE.ENTRY_UNIT );
				}

				// 親をつける
				charaIcon[0].gameObject.SetActive(true);
				// The pilot icon, robo icon, name and serif text are each parented to their null
				// in this entry sprite, at z -5.
				charaIcon[0].transform.parent = entry_null[(int)type,(int)ENTRY_NULL.ENTRY_CHR_P];
				charaIcon[0].transform.localPosition = new Vector3(0,0,-5);
				charaIcon[0].transform.localScale = Vector3.one;

				roboIcon[0].gameObject.SetActive(true);
				roboIcon[0].transform.parent = entry_null[(int)type,(int)ENTRY_NULL.ENTRY_CHR_TK];
				roboIcon[0].transform.localPosition = new Vector3(0,0,-5);
				roboIcon[0].transform.localScale = Vector3.one;

				PilotNameText.text = name;
				PilotNameText.gameObject.SetActive(true);
				PilotNameText.transform.parent = entry_null[(int)type,(int)ENTRY_NULL.ENTRY_CHR_NAME];
				PilotNameText.transform.localPosition = new Vector3(0,0,-5);
				PilotNameText.transform.localScale = Vector3.one;

				EntryText.text = text;
				EntryText.gameObject.SetActive(true);
				EntryText.transform.parent = entry_null[(int)type,(int)ENTRY_NULL.ENTRY_CHR_SRF];
				EntryText.transform.localPosition = new Vector3(0,0,-5);
				EntryText.transform.localScale = Vector3.one;
			}
		}

		// type may have been changed to ENTRY_ZAKO above, so the zako sprite is played in that
		// case.
		Play( (SPRITE)type );

		// enemy_boss は warning がある
		if( type == ENTRY_TYPE.ENTRY_BOSS )
		{
			Play( SPRITE.ENTRY_BOSS_W );
		}
		if( type == ENTRY_TYPE.ENTRY_RAIDBOSS )
		{
			Play( SPRITE.ENTRY_RAIDBOSS_W );
		}

		//ココの場合は特殊メッセージ
		if( pilotId == 0 ){
			// Only pilotId 0 opens the KokonoeWindow; a missing cut-in row gives -1 and does not.
			PlayKokonoeWindow(text);
		}

		// Returns the main entry sprite, not the warning sprite played with it.
		return sprite[(int)type];
	}

	public SsSprite SkillDialog(int skillId, int pilotId, int roboId) {
		return null;
	}

	public SsSprite SkillStart(BattleSkillBase skill) {
		Queue<BattleSkillBase> skillQueue = new Queue<BattleSkillBase>(1);
		skillQueue.Enqueue(skill);
		// Wraps the single skill in a one-item queue so both overloads share one path.
		return SkillStart(skillQueue);
	}

	/// <summary>
	/// The queue is iterated but not dequeued, and these cut-ins are instantiated rather than
	/// cached. They are not added to currentSprite, so ResetCutIn and isPlayAny ignore them.
	/// </summary>
	public SsSprite SkillStart(Queue<BattleSkillBase> skillQueue) {
		ResetCutIn(false);

		var numCutins = Mathf.Min(skillQueue.Count, 5);
		// Centres the stack on y 0 with 210 units between cut-ins: three skills give a start of
		// -(2*210)/2 = -210, then 0 and 210. Only the centring caps the count at five; the loop
		// places one cut-in per queued skill.
		var cutinPosY = -(numCutins - 1) * 210 / 2;

		var skillCutins = new List<SsSprite>(numCutins);
		var skillCutinIndex = 0;

		foreach (BattleSkillBase skill in skillQueue) {

			M_skill skillData = TrailSkillTable.Get(skill.SkillId.ToString());
			int rarity = 0;

			M_robot robodata = RobotTable.Get(skill.Robo.RoboId);
			if (robodata != null) {
				rarity = Mathf.Clamp(int.Parse(robodata.rarity), 1, 6);
			}

			var cutinObject = Instantiate(skillCutinPrefab[0]);

			cutinObject.transform.parent = transform;
			// Each later cut-in sits 5 units further along negative z (-10, -15, -20, ...).
			cutinObject.transform.localPosition = new Vector3(0, cutinPosY, -10 - 5 * skillCutinIndex);
			cutinPosY += 210;

			var cutinSprite = cutinObject.GetComponent<SsSprite>();

			int id = 0;
			// Finds the slot whose pilot id matches the skill's pilot, so the slot's face and
			// skill-font materials from SetPilotId are used. If no slot matches, id ends at 5, an
			// error is logged and the prefab keeps its own images.
			for (; id < m_pilotId.Length; ++id)
			{
				if (m_pilotId[id] == skill.Robo.PilotId)
				{
					break;
				}
			}
			if (id >= 5)
			{
				Debug.LogError("自軍に含まれないキャラのスキルカットインは想定外でした、、、");
			}
			else
			{
				SsPart part = cutinSprite.GetPart("dummy_face");
				if (part)
				{
					part.ChangeMaterial(m_pilotMat[id, 0]);
				}
				// Crops the face using FaceCenterSkill and skillFaceRect, e.g. (5, 97, 504, 252)
				// on a 512x512 texture.
				part.SetUVs((int)(FaceCenterSkill.x - skillFaceRect.x / 2.0f), (int)(FaceCenterSkill.y - skillFaceRect.y / 2.0f), (int)skillFaceRect.x, (int)skillFaceRect.y, 512, 512);

				SsPart skillCutin = cutinSprite.GetPart("dummy_skil");
				if (skillCutin)
				{
					skillCutin.ChangeMaterial(m_skillMat[id]);
				}
				skillCutin.SetUVs(0, 0, 512, 128, 512, 128);
			}

			// The cut-in plays once and destroys its own object at the end.
			cutinSprite.DestroyAtEnd = true;
			cutinSprite.PlayCount = 1;
			cutinSprite.Play();

			skillCutinIndex++;

			skillCutins.Add(cutinSprite);
		}

		SoundPlayer.PlaySE(Sound.SE.SE063_SKILL_CUTIN);
		// Returns the first cut-in, which callers can watch as the representative of the whole
		// stack.
		return skillCutins[0];
	}

	/// <summary>
	/// Copper, silver and gold boxes play their container sprite; the recovery types and any other
	/// value return null.
	/// </summary>
	public SsSprite ItemEntryStart( BattleItemBox.BoxType type )
	{
		switch( type )
		{
		case BattleItemBox.BoxType.Copper:
			return Play( SPRITE.CONTENA_COP );
		case BattleItemBox.BoxType.Silver:
			return Play( SPRITE.CONTENA_SLV );
		case BattleItemBox.BoxType.Gold:
			return Play( SPRITE.CONTENA_GLD );
		case BattleItemBox.BoxType.RecoverCampHp:
			break;
		case BattleItemBox.BoxType.RecoverCampStock:
			break;
		}
		return null;
	}

	/**
	 * スタート人数
	 **/
	public void SetStartPilotNum( int num )
	{
		// Capped at five, matching the five START_PILOT sprites; StartPilotStart plays slots 0 to
		// m_nPilot-1.
		m_nPilot = Mathf.Clamp( num, 0, 5 );
	}

	//パイロットIDを指定
	public void SetPilotId( int index, int id, int skillId, int rarity )
	{
		// The slot index must be 0-4, because it also indexes the texture and material arrays in
		// the load callbacks below.
		if (index < m_pilotId.Length) {
			m_pilotId[index] = id;
		}

		M_pilot_rarity pilotData = PilotTable.Get(id, rarity);
		if (pilotData == null) {
			// Returns without loading. IsLoadComplete then keeps reporting false while this slot's
			// id is positive, since its textures stay null.
			return;
		}

		if (pilotData.thumb_image_id == string.Empty) {
			return;
		}

		// The card, mask and skill-font loads can finish in any order, so each callback creates
		// the slot's materials if they are missing. Both pilot materials get the card as _MainTex
		// and the mask as _MaskTex.
		AssetBundleManager.LoadResource("image/CardChr/" + pilotData.thumb_image_id, (Object res) =>
		{
			m_pilotTex[index, 0] = res as Texture2D;
			if (m_pilotMat[index, 0] == null)
			{
				m_pilotMat[index, 0] = new Material(Shader.Find("SsMask/NonColorMixAlphaSkillCutin"));
				m_pilotMat[index, 1] = new Material(Shader.Find("SsMask/NonColorMixAlpha"));
			}
			m_pilotMat[index, 0].SetTexture("_MainTex", m_pilotTex[index, 0]);
			m_pilotMat[index, 1].SetTexture("_MainTex", m_pilotTex[index, 0]);
			// The texture is still assigned, as null, before the error flag is raised.
			if (res == null) { isDownloadError = true; }
		}, AssetBundleManager.TYPE.AD_HOC);

		AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("image/CardChr/" + pilotData.thumb_image_id), (Object res) =>
		{
			m_pilotTex[index, 1] = res as Texture2D;
			if (m_pilotMat[index, 0] == null)
			{
				m_pilotMat[index, 0] = new Material(Shader.Find("SsMask/NonColorMixAlphaSkillCutin"));
				m_pilotMat[index, 1] = new Material(Shader.Find("SsMask/NonColorMixAlpha"));
			}
			m_pilotMat[index, 0].SetTexture("_MaskTex", m_pilotTex[index, 1]);
			m_pilotMat[index, 1].SetTexture("_MaskTex", m_pilotTex[index, 1]);
			if (res == null) { isDownloadError = true; }
		}, AssetBundleManager.TYPE.AD_HOC);

		// For example, skillId 7 loads image/CUTIN_FONT/CUTIN_FONT07.
		string spritePath = string.Format("image/CUTIN_FONT/CUTIN_FONT{0:00}", skillId);
		AssetBundleManager.LoadResource(spritePath, (Object res) =>
		{
			m_skillTex[index, 0] = res as Texture2D;
			if (m_skillMat[index] == null)
			{
				m_skillMat[index] = new Material(Shader.Find("Ss/NonColorMixAlpha"));
			}
			m_skillMat[index].SetTexture("_MainTex", m_skillTex[index, 0]);
			if (res == null) { isDownloadError = true; }
		}, AssetBundleManager.TYPE.AD_HOC);
	}

	//敵パイロットIDを指定
	public void SetEnemyPilotId(int EnemyId, int Pilotid, int rarity)
	{
		// The id is recorded even when no pilot data follows.
		m_EnemyPilotId[EnemyId] = Pilotid;

		M_pilot_rarity pilotData = PilotTable.Get(Pilotid, rarity);
		if (pilotData == null) {
			return;
		}

		if (pilotData.thumb_image_id == string.Empty) {
			return;
		}

		// The array is created before the loads so both callbacks can fill their half. A repeat
		// call for the same EnemyId replaces it, and IsLoadComplete waits for both halves again.
		m_EnemyPilotTex[EnemyId] = new Texture2D[2];	

		AssetBundleManager.LoadResource("image/CardChr/" + pilotData.thumb_image_id, delegate(Object res) { m_EnemyPilotTex[EnemyId][0] = res as Texture2D;
			if( !m_EnemyPilotMat.ContainsKey(EnemyId) ) {
				m_EnemyPilotMat[EnemyId] = new Material( Shader.Find("SsMask/NonColorMixAlpha") );
			}
			m_EnemyPilotMat[EnemyId].SetTexture( "_MainTex", m_EnemyPilotTex[EnemyId][0] ); if (res == null) { isDownloadError = true; }
		}, AssetBundleManager.TYPE.AD_HOC);
		AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("image/CardChr/" + pilotData.thumb_image_id), delegate(Object res) { m_EnemyPilotTex[EnemyId][1] = res as Texture2D;
			if( !m_EnemyPilotMat.ContainsKey(EnemyId) ) {
				m_EnemyPilotMat[EnemyId] = new Material( Shader.Find("SsMask/NonColorMixAlpha") );
			}
			m_EnemyPilotMat[EnemyId].SetTexture( "_MaskTex", m_EnemyPilotTex[EnemyId][1] ); if (res == null) { isDownloadError = true; }
		}, AssetBundleManager.TYPE.AD_HOC);

	}

	//レイドボス画像を指定
	public void SetRaidBossId( int raidBossId )
	{
		// Loaded synchronously from Resources, unlike the asset-bundle loads above. For example,
		// raidBossId 3 gives image/RaidBoss/raidboss003a, with D2 padding to two digits after the
		// fixed 0.
		m_raidBossTex  = Resources.Load("image/RaidBoss/raidboss0" + raidBossId.ToString("D2") + "a") as Texture2D;
		// Each call builds a new material, which EntryStart later applies to the raid entry.
		m_raidBossMat = new Material( Shader.Find("Ss/NonColorNonAlpha") );
		m_raidBossMat.SetTexture( "_MainTex", m_raidBossTex );
	}



	//ロード完了の判定
	public bool IsLoadComplete() {
		//ロードに失敗していたらfalse

		if (isDownloadError == true) return false;

		//エントリーシーンの画像
		for(int i=0; i<m_pilotId.Length; i++){
			// Slots with an id of zero or below were never assigned a pilot and do not block
			// completion.
			if(m_pilotId[i] <= 0){continue;}

			if( m_pilotTex[i, 0] == null ) return false;
			if( m_pilotTex[i, 1] == null ) return false;
			if( m_skillTex[i, 0] == null ) return false;
		}

		//参戦シーンの画像
		foreach( var texture in m_EnemyPilotTex )
		{
			// Every enemy given a card entry needs both its card and mask before loading counts as
			// complete.
			if( texture.Value[0] == null ) return false;
			if( texture.Value[1] == null ) return false;
		}
		return true;
	}

	//ロードエラーの判定
	//半分成功していたら、他の画像は表示されない問題の対処
	public bool IsDownloadError(){
		// Lets callers tell a failed load apart from one still in progress, since both make
		// IsLoadComplete return false.
		return isDownloadError;
	}

	/**
	 * スタートシーンを再生
	 **/
	public SsSprite[] StartPilotStart()
	{
		// After the reset, the returned array holds exactly the pilot start sprites played in this
		// loop.
		ResetCutIn();
		for( int i = 0; i < m_nPilot; ++i )
		{
			int	SpriteIndex = (int)(SPRITE.START_PILOT_0) + i;
			if( SpriteIndex >= ( obj.Length ) ) continue;

			SsPart part = sprite[SpriteIndex].GetPart("chr");
			if( part )
			{
				//オーダーが逆転していると、ロボットのパーツと被りが発生するので、部分マスク
				part.ChangeMaterial(m_pilotMat[i,1]);
			}
			// Crops slot i's face with the FaceCenter rectangle (0, 87, 512, 158).
			part.SetUVs((int)(FaceCenter.x - StartFaceRect.x / 2.0f), (int)(FaceCenter.y - StartFaceRect.y / 2.0f), (int)StartFaceRect.x, (int)StartFaceRect.y, 512, 512);

			// Played by hand rather than through Play because the part's material must be swapped
			// first; the steps mirror Play.
			obj[SpriteIndex].SetActive( true );
			sprite[SpriteIndex].AnimFrame = 0;
			sprite[SpriteIndex].ResetAnimationStatus();
			sprite[SpriteIndex].Play();

			currentSprite.Add(sprite[SpriteIndex]);
		}
		return currentSprite.ToArray();
	}

	/**
	 * ユニット脱出画像を表示（仮演出のため仮設定）
	 **/
	public SsSprite StartUnitEvacuation(int roboIndex)
	{
		// roboIndex is used as a pilot slot (0-4). The mask is applied only if that slot's
		// material exists; otherwise the chr part keeps what it last showed.
		ResetCutIn();
		int	SpriteIndex = (int)(SPRITE.DEL_UNIT);
		//最初にマスク指定
		SsPart part = sprite[SpriteIndex].GetPart("chr");
		if( part != null && m_pilotMat[roboIndex,1] ) 
		{
			part.ChangeMaterial( m_pilotMat[roboIndex,1] );
			part.SetUVs((int)(FaceCenter.x - StartFaceRect.x / 2.0f), (int)(FaceCenter.y - StartFaceRect.y / 2.0f), (int)StartFaceRect.x, (int)StartFaceRect.y, 512, 512);
		}
		return Play( (SPRITE)(SpriteIndex) );
	}

	/**
	 * 撃墜敵キャラクター画像表示
	 **/
	public SsSprite StartEnemyDefeat( int enemyId )
	{
		//敵パイロットIDチェック
		if( !m_EnemyPilotMat.ContainsKey(enemyId) ) return null;
		// Reached only when an enemy material exists; the early return above leaves any current
		// cut-ins playing.
		ResetCutIn();
		int SpriteIndex = (int)(SPRITE.DEL_ENEMY);

		// CardChr テクスチャの取得
		SsPart part = sprite[SpriteIndex].GetPart("chr");
		if( part != null ) 
		{
			part.ChangeMaterial( m_EnemyPilotMat[enemyId] );
			part.SetUVs((int)(FaceCenter.x - StartFaceRect.x / 2.0f), (int)(FaceCenter.y - StartFaceRect.y / 2.0f), (int)StartFaceRect.x, (int)StartFaceRect.y, 512, 512);
		}

		return Play( (SPRITE)(SpriteIndex) );
	}

	/**
	 * 撃墜レイドボス画像表示
	 **/
	public SsSprite StartRaidBossDefeat()
	{
		// Plays the defeat sprite with whatever its parts already show.
		ResetCutIn();
		int SpriteIndex = (int)(SPRITE.DEL_RAID_BOSS);

		// 撃墜レイドボスはリソースを使いまわすので、テクスチャを変更しなくても描画される
		return Play( (SPRITE)(SpriteIndex) );
	}

	/**
	 * ゲームスタートカットインを再生
	 **/
	public SsSprite StartGameStart()
	{
		// Unlike most Start methods, this runs no ResetCutIn, so anything already tracked keeps
		// playing alongside it.
		BattleSetting	battleSetting = BattleSetting.instance;

		// The win-condition text comes from the mission settings and shows through the text part
		// wired in Start.
		WinConditionText.text = MissionTableBase.GetMissionClearName(battleSetting.m_MissionClear, battleSetting.m_MissionClearItem, battleSetting.m_IsMissionTimeLimit);

		return Play( SPRITE.START_GAME );
	}

	/**
	 * リザルトを表示
	 **/
	public SsSprite StartResult(RESULT_TYPE result)
	{
		//カットイン再生中だったらリセット
		ResetCutIn();

		//PvPとレイドに追加
		bool		isPvP		= BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP;
		bool		isRaid		= BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID;
		// Examples: a PvP loss picks LOSE_GAME + 3 = LOSE_PVP; a raid win picks WIN_GAME + 6 =
		// WIN_RAID; a raid loss uses the ordinary LOSE_GAME.
		int			offset		= isPvP ? 3 : 0;
		int			SpriteIndex = (int)SPRITE.WIN_GAME + offset;

		if( result == RESULT_TYPE.lose )		SpriteIndex = (int)SPRITE.LOSE_GAME + offset;
		if( result == RESULT_TYPE.withdrawl )	SpriteIndex = (int)SPRITE.WITHDRAWL_GAME + offset;
		if( result == RESULT_TYPE.win && isRaid )	SpriteIndex += 6;

		obj[SpriteIndex].SetActive( true );

		//勝利時だけ再生時間変更
		if( result == RESULT_TYPE.win ) sprite[SpriteIndex].SetStartEndBackFrame( 0, 240, 120 );
		else							sprite[SpriteIndex].ResetStartEndFrame();

		// Unlike Play, this does not set AnimFrame to 0.
		sprite[SpriteIndex].ResetAnimationStatus();
		sprite[SpriteIndex].Play();
		sprite[SpriteIndex].UpdateAlways();

		currentSprite.Add(sprite[SpriteIndex]);

		return sprite[SpriteIndex];
	}

	/**
	 *
	 **/
	private SsSprite Play( SPRITE spr )
	{
		// The shared path for cached sprites: switch the object on, rewind to frame 0, play and
		// track it. It does not stop other sprites, which lets EntryStart play a warning over the
		// entry.
		int	SpriteIndex = (int)spr;
		obj[SpriteIndex].SetActive( true );
		sprite[SpriteIndex].AnimFrame = 0;
		sprite[SpriteIndex].ResetAnimationStatus();
		sprite[SpriteIndex].Play();
		currentSprite.Add(sprite[SpriteIndex]);

		return sprite[SpriteIndex];
	}

	/**
	 * 不要なスプライトを削除
	 **/
	public void ReleaseStartDemoResource()
	{
		// Afterwards the start-game and pilot-start slots hold destroyed objects, so
		// StartGameStart and StartPilotStart must not be called again.
		ResetCutIn();
		Destroy(obj[(int)SPRITE.START_GAME]);
		Destroy(obj[(int)SPRITE.START_PILOT_0]);
		Destroy(obj[(int)SPRITE.START_PILOT_1]);
		Destroy(obj[(int)SPRITE.START_PILOT_2]);
		Destroy(obj[(int)SPRITE.START_PILOT_3]);
		Destroy(obj[(int)SPRITE.START_PILOT_4]);
	}

	/**
	 * CutIn系を非表示
	 **/
	public void ResetCutIn(bool CloseMessageWindow = false)
	{
		// Pauses and rewinds only the tracked sprites but deactivates every cached object,
		// including the lose and withdraw results that never hide themselves.
		foreach(var spr in currentSprite) {
			spr.Pause();
			spr.AnimFrame = 0;
			spr.ResetAnimationStatus();
		}
		currentSprite.Clear();

		foreach (GameObject spriteObj in obj)
		{
			if( spriteObj )spriteObj.SetActive(false);
		}

		if(CloseMessageWindow){
			// Message windows close only when asked, and only if they are not idle.
			if(!KokonoeWindow.IsIdle()){ KokonoeWindow.Close(true);}
			if(!FaceWindow.IsIdle()){ FaceWindow.Close(true); }
		}
	}

	/**
	 * 演出再生中チェック
	 **/
	public bool isPlayAny()
	{
		// A tracked sprite counts only while active and playing, so one that its finish handler
		// switched off counts as done. A busy message window also counts as playing.
		foreach (var spr in currentSprite) {
			if (spr.gameObject.activeInHierarchy && spr.IsPlaying()) {
				return true;
			}
		}
		if(!KokonoeWindow.IsIdle()){ return true;}
		if(!FaceWindow.IsIdle()){ return true; }
		return false;
	}
	/**
	 * コンティニューダイアログを表示
	 **/
	public ContinueDialog StartContinueDialog( int cost )
	{
		// Each call instantiates a new dialog under this object, shows the player's jewel count
		// against the cost and opens it.
		ResetCutIn();
		GameObject obj = Instantiate( ContinueDialogPrefab );
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3(0.0f,0.0f,-100.0f);
		obj.transform.localRotation = Quaternion.identity;
		ContinueDialog dialog = obj.GetComponent<ContinueDialog>();
		int jewel = UserStatusManager.GetJewal();
		dialog.SetCost( cost, jewel );
		dialog.Open();
		return dialog;
	}

	/**
	 * リタイアダイアログを表示
	 **/
	public YesNoDialog StartRetireDialog()
	{
		ResetCutIn();
		// Each call instantiates a new dialog, at z -130 under this object.
		GameObject obj = Instantiate( RetireDialogPrefab );
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3(0.0f,0.0f,-130.0f);
		obj.transform.localRotation = Quaternion.identity;
		YesNoDialog dialog = obj.GetComponent<YesNoDialog>();
		dialog.Open();
		return dialog;
	}

	public YesNoDialog GetSkillDialog() {
		return skillDialog[0].GetComponent<YesNoDialog>();
	}

	public YesNoDialog GetChainBurstSkillDialog() {
		return skillDialog[1].GetComponent<YesNoDialog>();
	}

	/**
	 * スキルダイアログを表示
	 **/
	public YesNoSkillDialog StartSkillDialog(int skillId, int pilotId, int pilotRarity, int roboId, int skillLevel, bool isChain)
	{
		// Passing true also closes busy message windows before the skill dialog appears.
		ResetCutIn(true);

		int index = isChain ? 1 : 0;
		
		SkillDialog dialog = skillDialog[index].GetComponent<SkillDialog>();

		//チャラアイコンの取得
		if( charaIcon[1] )
		{
			charaIcon[1].gameObject.SetActive(true);
			charaIcon[1].RemoveCollision();
			charaIcon[1].InitPilot(pilotId, pilotRarity ,false);
		}

		//ロボットアイコンの取得
		if( roboIcon[1] )
		{
			roboIcon[1].gameObject.SetActive(true);
			roboIcon[1].RemoveCollision();
			roboIcon[1].InitTrailKrieger( roboId , false);
		}

		// The dialog receives the icon transforms prepared just above.
		dialog.SetPilotIcon( charaIcon[1].transform );
		dialog.SetRoboIcon( roboIcon[1].transform );
		dialog.SetPilotId(pilotId);

		//スキルレベルの情報を渡す
		dialog.SetSkillId(skillId,skillLevel);
		skillDialog[index].SetActive( true );

		YesNoSkillDialog yesNoDialog = skillDialog[index].GetComponent<YesNoSkillDialog>();
		yesNoDialog.Open();

		return yesNoDialog;
	}

	/**
	 * コンボタイマーを表示
	 **/
	public ComboTimer StartComboTimer(float sec) {
		// In raid battles, the timer is offset by -60.
		float offset = BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID ? -60 : 0;
		comboTimer.SetTimerYOffset(offset);
		comboTimer.SetTimer(sec);
		comboTimer.StartTimer();
		return comboTimer;
	}

	/**
	 * コンボボタンを表示
	 **/
	public BattleButtonAnim DispComboButton()
	{
		comboButton.Open();
		return comboButton;
	}

	public enum MessageDialogType {
		MB_OK,
		MB_YN,
	}
	public YesNoDialog StartMessageDialog(MessageDialogType type, string message) {
		// The type's value selects the dialog, so m_MessageDialog must hold at least two entries
		// for MB_YN.
		m_MessageDialog[(int)type].SetText(message);
		m_MessageDialog[(int)type].Open();
		return m_MessageDialog[(int)type];
	}

	public Coroutine DispMessageDialog(MessageDialogType type, string message, System.Action<bool> callback) {

		YesNoDialog dialog = StartMessageDialog(type,message);
		return StartCoroutine(StartDialogAndWait(dialog, callback));
	}

	/// <summary>
	/// Polls once per frame, checks YES before NO and calls the callback once before closing the
	/// dialog; the callback must not be null.
	/// </summary>
	IEnumerator StartDialogAndWait(YesNoDialog dialog, System.Action<bool> callback) {
		while (true) {
			if (dialog.isYES()) {
				callback(true);
				break;
			}
			if (dialog.isNO()) {
				callback(false);
				break;
			}
			yield return null;
		}
		dialog.Close();
	}

	public void PlayReinforceArrow(BattleChara target) {
		// Each call instantiates a new arrow, not parented to this object, and lets the icon
		// handle the target.
		ReinforceIcon icon = Instantiate(arrowPrefab).GetComponent<ReinforceIcon>();
		icon.Play(target);
	}

	/**
	 *ココたんのメッセージを表示
	 **/
	public void PlayKokonoeWindow(string text)
	{
		// Does nothing when no KokonoeWindow is assigned.
		if( !KokonoeWindow ) return;
		KokonoeWindow.SetText(text);
	}

	/**
	 *ココたんのメッセージを表示(Label)
	 **/
	public void PlayKokonoeWindowLabel(string label, System.Action EndCallBack)
	{
		if( !KokonoeWindow ) return;
		KokonoeWindow.SetTextLabel(label);
		// The callback is passed to the window along with the label.
		KokonoeWindow.SetCallBack(EndCallBack);
	}
}
