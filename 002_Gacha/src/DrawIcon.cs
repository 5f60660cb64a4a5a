/*
 * Builds list icons as stacks of child sprites under a Unity GameObject: background, face, grade
 * frame, type badge and status overlays, each frozen on one frame of a sprite animation sheet.
 * Each Create* method makes a sprite through CreateSprite at a fixed z offset, then passes it to
 * the matching Set* method. The Set* method loads a sheet, either by bare name from SSA_NAME or by
 * folder path from GetSsaPath, and stops on a frame that a Get*IconId method computes from
 * master-table rows or from rarity, army type and gray-out flags. Set* methods can be called again
 * on an existing sprite to change what it shows. InstantiateIconPilot and InstantiateIconTrail
 * combine three layers into a whole icon, and no shown method keeps state between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawIcon
{
	/// <summary>
	/// Each member's ordinal is used directly as an index into SSA_NAME, so the two must stay in
	/// the same order; NUM equals 25, the array's length.
	/// </summary>
	public enum SSA
	{
		PILOT_BG,
		TRAIL_BG,
		PILOT_FACE,
		TRAIL_FACE,
		CHIP_FACE,
		DOGTAG_FACE,
		FRAME_LARGE_GRADE,
		FRAME_SMALL_GRADE,
		FRAME_NON_ARMMY,
		PARTS_TYPE,
		BLANK,
		BLANK_WEPON_NAME,
		TAKE_OFF,
		SELECTED,
		NOT_SELECT,
		PARTY,
		PARTY_LEADER,
		PARTY_MEMBER,
		SELECT_EFFECT,
		PROTECTED,
		SELECT_NUMBER,
		NEW,
		EQUIP,
		INVITE_BONUS,
		RAID_ATTACKER,
		NUM
	}

	public enum TRAIL_BG
	{
		NORMAL,
		PARTS,
		ENEMY
	}

	/// <summary>
	/// MAX equals 12, the number of members declared before it.
	/// </summary>
	public enum TYPE
	{
		FACE,
		FRAME,
		PARTS_TYPE,
		SELECTED,
		NOT_SELECT,
		PARTY,
		PARTY_LEADER,
		PARTY_MEMBER,
		PROTECTED,
		SELECT_EFFECT,
		SELECT_NUMBER,
		RAID_ATTACKER,
		MAX,

		// Value the pilot list passes as an int: TAKEOFF is compared with
		// DrawItem.DATA.DATA_TYPE (the take-off slot).
		TAKEOFF = (int)DrawItem.DATA_TYPE.TAKEOFF,
	}

	// Key of DrawItem.data holding the pilot id.
	public enum DATA
	{
		PILOT = (int)DrawItem.DATA.PILOT_ID,
	}

	// Pilot library state stored under DrawItem.DATA.ZUKAN_STATE (the DrawItem.ZUKAN_STATE values).
	public enum STATUS
	{
		LOCK = (int)DrawItem.ZUKAN_STATE.CLOSE,
		PROGRESS = (int)DrawItem.ZUKAN_STATE.HALF,
		CLEAR = (int)DrawItem.ZUKAN_STATE.FULL,
	}

	/// <summary>
	/// The LOCAL_POS_* values list z depths from 0 down to -6; the Create* methods write the same
	/// depths as literals, so the stacking order comes from those literals.
	/// </summary>
	private const float BETWEEN = 1f;

	private const float LOCAL_POS_BG = 0f;

	private const float LOCAL_POS_CHAR = -1f;

	private const float LOCAL_POS_FRAME = -2f;

	private const float LOCAL_POS_COVER = -3f;

	private const float LOCAL_POS_COVER2 = -4f;

	private const float LOCAL_POS_COVER3 = -5f;

	private const float LOCAL_POS_TEXT = -6f;

	/// <summary>
	/// Each index matches an SSA member's ordinal. Some Set* methods pass these bare names to
	/// ChangeAnimeAssetBundle, and the rest get a folder-prefixed path from GetSsaPath.
	/// </summary>
	public static readonly string[] SSA_NAME = new string[25]
	{
		"faceicon_bg_bg_ssa", "faceicon_bg_tk_bg_ssa", "faceicon_chr_chr_ssa", "faceicon_tk_tk_ssa", "faceicon_cc_flame_ssa", "faceicon_dt_dt_ssa", "faceicon_flame_flame_ssa", "faceicon_flame_tk_flame_ssa", "faceicon_flame_cc_flame_ssa", "faceicon_tk_icon_anime_1_ssa",
		"icon_blank_anime_1_ssa", "icon_blank_armsname_ssa", "button_hazusu_anime_1_ssa", "icon_setting_anime_1_ssa", "icon_huka_anime_1_ssa", "icon_setting_unit_set_ssa", "icon_setting_leader_ssa", "icon_setting_butai_ssa", "card_select_eff_anime_1_ssa", "icon_fav_anime_1_ssa",
		"icon_num_waku_anime_1_ssa", "icon_new_anime_1_ssa", "chip_set_waku_anime_1_ssa", "item_anime_1_ssa", "faceicon_tokkou_raid_ssa"
	};

	/// <summary>
	/// The PATH_* values are the folder prefixes GetSsaPath puts in front of an SSA_NAME entry.
	/// </summary>
	public static readonly string PATH_MENU_LIST = "ssa/Menu/List/assets/";

	public static readonly string PATH_MENU_LIST_PILOT = "ssa/Menu/ListPilot/assets/";

	public static readonly string PATH_MENU_LIST_TRAIL = "ssa/Menu/ListTrail/assets/";

	public static readonly string PATH_DIALOG = "ssa/Dialog/assets/";

	public static readonly string PATH_MENU_TRAIL = "ssa/Menu/Trail/assets/";

	public static readonly string PATH_MENU_FRIEND = "ssa/Menu/Friend/assets/";

	/// <summary>
	/// The z of -5 matches the depth used by the other overlay icons.
	/// </summary>
	public static Vector3 LOCAL_POS_NEW = new Vector3(29f, 48f, -5f);

	/// <summary>
	/// SetIconRaidAttacker places the inner SsSprite at one of these two offsets; the plan variant
	/// sits 6 units higher on y.
	/// </summary>
	public static Vector3 LOCAL_POS_RAID_ATTACKER = new Vector3(0f, 0f, 0f);

	public static Vector3 LOCAL_POS_RAID_ATTACKER_PLAN = new Vector3(0f, 6f, 0f);

	/// <summary>
	/// Each GRAY_OUT_* value equals the offset its Get*IconId method adds by literal for gray-out:
	/// 30 for large frames, 36 for small frames, 6 for non-army frames and 16 for parts types.
	/// GRAY_OUT_PLAN_TYPE (32) equals the first plan frame (31 + 1), and the offset 3 equals the
	/// gray shift for plan types.
	/// </summary>
	public const int GRAY_OUT_FRAME_LARGE_GRADE = 30;

	public const int GRAY_OUT_FRAME_SAMLL_GRADE = 36;

	public const int GRAY_OUT_FRAME_NON_ARMY = 6;

	public const int GRAY_OUT_PARTS_TYPE = 16;

	public const int GRAY_OUT_PLAN_TYPE = 32;

	public const int GRAY_OUT_PLAN_TYPE_OFFSET = 3;

	private static Dictionary<string, int> kg;

	/// <summary>
	/// Adds a new container named `name` under root and stacks the pilot background, face and large
	/// grade frame in it. The frame's rarity and attribute come from the PilotTable row and are
	/// parsed from strings, so non-numeric values throw.
	/// </summary>
	public static GameObject InstantiateIconPilot(GameObject root, string name, int pilot_id, int rarity)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = root.transform;
		CreateIconPilotBG(gameObject);
		CreateIconPilot(gameObject, pilot_id, rarity);
		M_pilot_rarity m_pilot_rarity = PilotTable.Get(pilot_id, rarity);
		CreateIconFrameLargeGrade(gameObject, int.Parse(m_pilot_rarity.rarity), int.Parse(m_pilot_rarity.attr_id));
		return gameObject;
	}

	/// <summary>
	/// Builds the trail icon the same way as the pilot icon, except that the small grade frame
	/// takes the rarity and attribute of the RobotTable row for trail_id.
	/// </summary>
	public static GameObject InstantiateIconTrail(GameObject root, string name, int trail_id)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = root.transform;
		CreateIconTrailBG(gameObject);
		CreateIconTrail(gameObject, trail_id);
		M_robot m_robot = RobotTable.Get(trail_id);
		CreateIconFrameSmallGrade(gameObject, int.Parse(m_robot.rarity), int.Parse(m_robot.attr_id));
		return gameObject;
	}

	/// <summary>
	/// Background layer at z 0. is_enemy picks frame 1 instead of frame 0.
	/// </summary>
	public static MenuSprite CreateIconPilotBG(GameObject root, bool is_enemy = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, 0f));
		menuSprite.transform.name = "IconPilotBG";
		return SetIconPilotBG(menuSprite, is_enemy);
	}

	public static MenuSprite SetIconPilotBG(MenuSprite sprite, bool is_enemy = false)
	{
		// SetPlayAtStart(false) followed by Stop(frame) keeps the sheet frozen on one frame; most
		// Set* methods in this class follow this pattern.
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[0], 1);
		int frame_no = ((!is_enemy) ? 0 : 1);
		sprite.Stop(frame_no);
		return sprite;
	}

	public static MenuSprite CreateIconTrailBG(GameObject root, bool is_parts = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, 0f));
		menuSprite.transform.name = "IconTrailBG";
		return SetIconTrailBG(menuSprite, is_parts);
	}

	/// <summary>
	/// is_parts picks frame 1 of the trail background sheet, otherwise frame 0.
	/// </summary>
	public static MenuSprite SetIconTrailBG(MenuSprite sprite, bool is_parts = false)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[1], 1);
		int frame_no = ((!is_parts) ? 0 : 1);
		sprite.Stop(frame_no);
		return sprite;
	}

	/// <summary>
	/// Face layer at z -1, above the z 0 background.
	/// </summary>
	public static MenuSprite CreateIconPilot(GameObject root, int pilot_id, int rarity)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -1f));
		menuSprite.transform.name = "IconPilot";
		return SetIconPilot(menuSprite, pilot_id, rarity);
	}

	public static MenuSprite SetIconPilot(MenuSprite sprite, int pilot_id, int rarity)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[2], 1);
		int pilotIconId = GetPilotIconId(pilot_id, rarity);
		sprite.Stop(pilotIconId);
		return sprite;
	}

	/// <summary>
	/// Loads the trail face sheet and stops on the frame given by the robot row's category id.
	/// </summary>
	public static MenuSprite CreateIconTrail(GameObject root, int trail_id)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -1f));
		menuSprite.transform.name = "IconTrail";
		return SetIconTrail(menuSprite, trail_id);
	}

	public static MenuSprite SetIconTrail(MenuSprite sprite, int trail_id)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[3], 1);
		int trailIconId = GetTrailIconId(trail_id);
		sprite.Stop(trailIconId);
		return sprite;
	}

	/// <summary>
	/// Parts use the same sheet as trails (SSA_NAME[3]), and the sprite is named "IconTrail" as
	/// well. Only the frame differs, and it comes from PartsCategoryManager.
	/// </summary>
	public static MenuSprite CreateIconParts(GameObject root, int parts_id)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -1f));
		menuSprite.transform.name = "IconTrail";
		return SetIconParts(menuSprite, parts_id);
	}

	public static MenuSprite SetIconParts(MenuSprite sprite, int parts_id)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[3], 1);
		int partsIconId = GetPartsIconId(parts_id);
		sprite.Stop(partsIconId);
		return sprite;
	}

	public static MenuSprite CreateIconChip(GameObject root, int chip_id)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -1f));
		menuSprite.transform.name = "IconChip";
		return SetIconChip(menuSprite, chip_id);
	}

	/// <summary>
	/// Unlike the face setters above, this one loads the chip sheet by its folder path from
	/// GetSsaPath rather than by bare asset bundle name.
	/// </summary>
	public static MenuSprite SetIconChip(MenuSprite sprite, int chip_id)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.CHIP_FACE), 1);
		int chipIconId = GetChipIconId(chip_id);
		sprite.Stop(chipIconId);
		return sprite;
	}

	public static MenuSprite CreateIconDogtag(GameObject root, int dogtag_id)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -1f));
		menuSprite.transform.name = "IconDogtag";
		return SetIconDogtag(menuSprite, dogtag_id);
	}

	public static MenuSprite SetIconDogtag(MenuSprite sprite, int dogtag_id)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[5], 1);
		int dogtagIconId = GetDogtagIconId(dogtag_id);
		sprite.Stop(dogtagIconId);
		return sprite;
	}

	/// <summary>
	/// Frame layer at z -2, above the face.
	/// </summary>
	public static MenuSprite CreateIconFrameLargeGrade(GameObject root, int rarity, int army_type, bool gray_out = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -2f));
		menuSprite.transform.name = "IconFrame";
		return SetIconFrameLargeGrade(menuSprite, rarity, army_type, gray_out);
	}

	public static MenuSprite SetIconFrameLargeGrade(MenuSprite sprite, int rarity, int army_type, bool gray_out = false)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[6], 1);
		// Rarity is clamped to 1..10, but army_type is passed on unclamped, so values outside 1..3
		// move into a neighbouring rarity's block of frames.
		rarity = Mathf.Max(1, Mathf.Min(10, rarity));
		int frameLargeGradeIconId = GetFrameLargeGradeIconId(rarity, army_type, gray_out);
		sprite.Stop(frameLargeGradeIconId);
		return sprite;
	}

	public static MenuSprite CreateIconFrameSmallGrade(GameObject root, int rarity, int army_type, bool wepon_frame = false, bool gray_out = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -2f));
		menuSprite.transform.name = "IconFrame";
		return SetIconFrameSmallGrade(menuSprite, rarity, army_type, wepon_frame, gray_out);
	}

	public static MenuSprite SetIconFrameSmallGrade(MenuSprite sprite, int rarity, int army_type, bool wepon_frame = false, bool gray_out = false)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[7], 1);
		// Both inputs are clamped here, rarity to 1..6 and army to 1..3, so the base frame stays
		// within 0..17.
		rarity = Mathf.Max(1, Mathf.Min(6, rarity));
		army_type = Mathf.Max(1, Mathf.Min(army_type, 3));
		int frameSmallGradeIconId = GetFrameSmallGradeIconId(rarity, army_type, wepon_frame, gray_out);
		sprite.Stop(frameSmallGradeIconId);
		return sprite;
	}

	public static MenuSprite CreateIconFrameNonArmy(GameObject root, int rarity, bool gray_out = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -2f));
		menuSprite.transform.name = "IconFrame";
		return SetIconFrameNonArmy(menuSprite, rarity, gray_out);
	}

	/// <summary>
	/// Frames 0..5 hold rarities 1..6 and frames 6..11 their gray versions. For example, rarity 9
	/// clamps to 6 and gives frame 5, or 11 when grayed out.
	/// </summary>
	public static MenuSprite SetIconFrameNonArmy(MenuSprite sprite, int rarity, bool gray_out = false)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[8], 1);
		rarity = Mathf.Max(1, Mathf.Min(6, rarity));
		int frame_no = rarity - 1 + ((!gray_out) ? 0 : 6);
		sprite.Stop(frame_no);
		return sprite;
	}

	/// <summary>
	/// Type badge layer at z -3, above the frame.
	/// </summary>
	public static MenuSprite CreateIconPartsType(GameObject root, int parts, int army_type, bool gray_out = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -3f));
		menuSprite.transform.name = "IconType";
		return SetIconPartsType(menuSprite, parts, army_type, gray_out);
	}

	public static MenuSprite SetIconPartsType(MenuSprite sprite, int parts, int army_type, bool gray_out = false)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[9], 1);
		// Parts is clamped to 1..4 only on this path; callers of GetPartsTypeIconId directly must
		// keep it in range themselves.
		parts = Mathf.Max(1, Mathf.Min(4, parts));
		int partsTypeIconId = GetPartsTypeIconId(parts, army_type, gray_out);
		sprite.Stop(partsTypeIconId);
		return sprite;
	}

	public static MenuSprite CreateIconPlanType(GameObject root, int army_type, bool gray_out = false)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -3f));
		menuSprite.transform.name = "PlanType";
		return SetIconPlanType(menuSprite, army_type, gray_out);
	}

	/// <summary>
	/// Shares the parts-type sheet (SSA_NAME[9]); plan frames start after the 32 parts-type frames.
	/// </summary>
	public static MenuSprite SetIconPlanType(MenuSprite sprite, int army_type, bool gray_out = false)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[9], 1);
		int planTypeIconId = GetPlanTypeIconId(army_type, gray_out);
		sprite.Stop(planTypeIconId);
		return sprite;
	}

	/// <summary>
	/// The blank icon is not stopped on a frame, so what it shows is whatever ChangeAnime leaves as
	/// the starting state.
	/// </summary>
	public static MenuSprite CreateIconBlank(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, 0f));
		menuSprite.transform.name = "IconBlank";
		return SetIconBlank(menuSprite);
	}

	public static MenuSprite SetIconBlank(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.BLANK), 1);
		return sprite;
	}

	public static MenuSprite CreateIconBlankTrail(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, 0f));
		menuSprite.transform.name = "IconBlankTrail";
		return SetIconBlankTrail(menuSprite);
	}

	public static MenuSprite SetIconBlankTrail(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.BLANK_WEPON_NAME), 1);
		return sprite;
	}

	public static MenuSprite CreateIconTakeoff(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, 0f));
		menuSprite.transform.name = "IconTakeoff";
		return SetIconTakeoff(menuSprite);
	}

	/// <summary>
	/// Frame 0 of the take-off sheet is always shown.
	/// </summary>
	public static MenuSprite SetIconTakeoff(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.TAKE_OFF), 1);
		sprite.Stop(0);
		return sprite;
	}

	/// <summary>
	/// The overlays from here on sit at z -5, above the badge layer; the raid marker uses -4.
	/// </summary>
	public static MenuSprite CreateIconSellected(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconSellected";
		return SetIconSellected(menuSprite);
	}

	/// <summary>
	/// These overlays pass 0 rather than 1 as ChangeAnime's second argument and never call Stop.
	/// </summary>
	public static MenuSprite SetIconSellected(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.SELECTED), 0);
		return sprite;
	}

	public static MenuSprite CreateIconNotSelect(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconNotSelect";
		return SetIconNotSelect(menuSprite);
	}

	public static MenuSprite SetIconNotSelect(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.NOT_SELECT), 0);
		return sprite;
	}

	public static MenuSprite CreateIconParty(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconParty";
		return SetIconParty(menuSprite);
	}

	public static MenuSprite SetIconParty(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.PARTY), 0);
		return sprite;
	}

	public static MenuSprite CreateIconPartyLeader(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconPartyLeader";
		return SetIconPartyLeader(menuSprite);
	}

	public static MenuSprite SetIconPartyLeader(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.PARTY_LEADER), 0);
		return sprite;
	}

	public static MenuSprite CreateIconPartyMember(GameObject root, int unit_id)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconPartyMember";
		return SetIconPartyMember(menuSprite, unit_id);
	}

	/// <summary>
	/// The frame is unit_id - 1, so unit 1 shows frame 0.
	/// </summary>
	public static MenuSprite SetIconPartyMember(MenuSprite sprite, int unit_id)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.PARTY_MEMBER), 0);
		int memberIconId = GetMemberIconId(unit_id);
		sprite.Stop(memberIconId);
		return sprite;
	}

	public static MenuSprite CreateIconSelectEffect(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconSelectEffect";
		return SetIconSelectEffect(menuSprite);
	}

	/// <summary>
	/// The select effect skips SetPlayAtStart(false), so it keeps the sprite's default start
	/// behaviour, unlike most icons.
	/// </summary>
	public static MenuSprite SetIconSelectEffect(MenuSprite sprite)
	{
		sprite.ChangeAnime(GetSsaPath(SSA.SELECT_EFFECT), 0);
		return sprite;
	}

	public static MenuSprite CreateIconProtected(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconProtected";
		return SetIconProtected(menuSprite);
	}

	public static MenuSprite SetIconProtected(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.PROTECTED), 1);
		return sprite;
	}

	public static MenuSprite CreateIconSellectNumber(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconSellectNumber";
		return SetIconSellectNumber(menuSprite);
	}

	public static MenuSprite SetIconSellectNumber(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.SELECT_NUMBER), 1);
		return sprite;
	}

	/// <summary>
	/// Uses LOCAL_POS_NEW instead of a centred position. The two-argument Vector3 then resets the
	/// scale set by CreateSprite, with z scale 0.
	/// </summary>
	public static MenuSprite CreateIconNew(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, LOCAL_POS_NEW);
		menuSprite.transform.localScale = new Vector3(1f, 1f);
		menuSprite.transform.name = "IconNew";
		return SetIconNew(menuSprite);
	}

	/// <summary>
	/// Like the select effect, it leaves the play-at-start setting as the sprite has it.
	/// </summary>
	public static MenuSprite SetIconNew(MenuSprite sprite)
	{
		sprite.ChangeAnime(GetSsaPath(SSA.NEW), 0);
		return sprite;
	}

	public static MenuSprite CreateIconEquip(GameObject root)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -5f));
		menuSprite.transform.name = "IconEquiped";
		return SetIconEquip(menuSprite);
	}

	public static MenuSprite SetIconEquip(MenuSprite sprite)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.EQUIP), 1);
		return sprite;
	}

	public static MenuSprite CreateIconInviteBonus(GameObject root, InviteBonusDataManager.INVITE_BONUS type)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, 0f));
		menuSprite.transform.name = "InviteBonus";
		return SetIconInviteBonus(menuSprite, type);
	}

	/// <summary>
	/// The bonus type maps to a frame through GetInviteBonusId.
	/// </summary>
	public static MenuSprite SetIconInviteBonus(MenuSprite sprite, InviteBonusDataManager.INVITE_BONUS type)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnime(GetSsaPath(SSA.INVITE_BONUS), 1);
		int inviteBonusId = GetInviteBonusId(type);
		sprite.Stop(inviteBonusId);
		return sprite;
	}

	/// <summary>
	/// Placed at z -4, between the type badge (-3) and the selection overlays (-5).
	/// </summary>
	public static MenuSprite CreateIconRaidAttacker(GameObject root, bool is_plan, int boss_id)
	{
		MenuSprite menuSprite = CreateSprite(root, new Vector3(0f, 0f, -4f));
		menuSprite.transform.name = "RaidAttacker";
		return SetIconRaidAttacker(menuSprite, is_plan, boss_id);
	}

	/// <summary>
	/// Unlike the other setters, this one moves the inner SsSprite rather than the MenuSprite
	/// itself. It also uses boss_id directly as the frame number.
	/// </summary>
	public static MenuSprite SetIconRaidAttacker(MenuSprite sprite, bool is_plan, int boss_id)
	{
		sprite.SetPlayAtStart(isPlay: false);
		sprite.ChangeAnimeAssetBundle(SSA_NAME[24], 1);
		sprite.GetSsSprite().transform.localPosition = ((!is_plan) ? LOCAL_POS_RAID_ATTACKER : LOCAL_POS_RAID_ATTACKER_PLAN);
		sprite.Stop(boss_id);
		return sprite;
	}

	/// <summary>
	/// The result is (pilot_id - 1) * 3 + variant, so each pilot owns three consecutive frames. The
	/// variant comes from the last character of the row's thumb_image_id: "d" gives 1, "e" gives 2
	/// and anything else gives 0. For example, pilot 4 with a "d" id gives 3 * 3 + 1 = 10. If the
	/// row or its id is missing, the method logs and returns the variant-0 frame.
	/// </summary>
	public static int GetPilotIconId(int pilot_id, int rarity)
	{
		M_pilot_rarity m_pilot_rarity = PilotTable.Get(pilot_id, rarity);
		int thumb_no = pilot_id + 1;
		string variant_char = string.Empty;
		int variant = 0;
		if (m_pilot_rarity != null && m_pilot_rarity.thumb_image_id != null && m_pilot_rarity.thumb_image_id.Length > 0)
		{
			// Drops the first 8 characters, so a shorter id throws. The characters before the last
			// two must parse as an integer, or int.Parse throws even though thumb_no plays no part
			// in the result.
			string thumb_rest = m_pilot_rarity.thumb_image_id.Substring(8);
			thumb_no = int.Parse(thumb_rest.Substring(0, thumb_rest.Length - 2));
			variant_char = thumb_rest.Substring(thumb_rest.Length - 1);
			switch (variant_char)
			{
			case "d":
				variant = 1;
				break;
			case "e":
				variant = 2;
				break;
			}
		}
		else
		{
			Debug.Log("M_pilot_rarity NotFound !!!! id:" + pilot_id + " rarity:" + rarity);
		}
		// Only pilot_id and variant feed the frame number.
		return (pilot_id - 1) * 3 + variant;
	}

	public static int GetTrailIconId(int trail_id)
	{
		// The frame is the robot row's category_id parsed as an integer, so a non-numeric value
		// throws.
		return int.Parse(RobotTable.Get(trail_id).category_id);
	}

	public static int GetPartsIconId(int parts_id)
	{
		// Parts ids are looked up as string keys. A missing key logs and falls back to frame 0,
		// while a non-numeric stored value makes int.Parse throw.
		if (PartsCategoryManager.Get().ContainsKey(parts_id.ToString()))
		{
			return int.Parse(PartsCategoryManager.Get()[parts_id.ToString()]);
		}
		Debug.Log("GetPartsIconId Failed !!!!!");
		return 0;
	}

	public static int GetChipIconId(int chip_id)
	{
		M_custom_tip chip = ChipTable.Get(chip_id);
		return GetChipIconId(chip);
	}

	/// <summary>
	/// Chip types 1 to 4, any unlisted type and a null chip all give frame 0. Types 5 and 6 share
	/// frame 1, and types 7 to 10 map to frames 2 to 5.
	/// </summary>
	public static int GetChipIconId(M_custom_tip chip)
	{
		int result = 0;
		if (chip != null)
		{
			int chip_type = int.Parse(chip.type_id);
			switch (chip_type)
			{
			default:
				result = 0;
				break;
			case 5:
			case 6:
				result = 1;
				break;
			case 7:
				result = 2;
				break;
			case 8:
				result = 3;
				break;
			case 9:
				result = 4;
				break;
			case 10:
				result = 5;
				break;
			case 1:
			case 2:
			case 3:
			case 4:
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Removes every "dogtag_" occurrence, parses the rest and subtracts one, so "dogtag_12" gives
	/// frame 11. An id without the prefix logs and falls back to frame 0.
	/// </summary>
	public static int GetDogtagIconId(int dogtag_id)
	{
		string thumb_image_id = DogtagTable.Get(dogtag_id.ToString()).thumb_image_id;
		int prefix_pos = thumb_image_id.IndexOf("dogtag_");
		if (prefix_pos != -1)
		{
			int dogtag_no = int.Parse(thumb_image_id.Replace("dogtag_", string.Empty));
			return dogtag_no - 1;
		}
		Debug.Log("Failed GetDogtagIconId() !!!!!");
		return 0;
	}

	/// <summary>
	/// Frames are grouped in blocks of three army types per rarity, and gray-out adds 30. For
	/// example, rarity 10 with army 3 gives 2 + 27 = 29, or 59 when grayed out.
	/// </summary>
	public static int GetFrameLargeGradeIconId(int rarity, int army_type, bool gray_out = false)
	{
		int frame_no = army_type - 1 + (rarity - 1) * 3;
		return frame_no + ((!gray_out) ? 0 : 30);
	}

	/// <summary>
	/// The layout is the same as the large frame's, with 18 normal frames, then 18 weapon frames at
	/// +18, then a gray copy of both at +36. For example, rarity 6, army 3, weapon and gray gives 2
	/// + 15 + 18 + 36 = 71.
	/// </summary>
	public static int GetFrameSmallGradeIconId(int rarity, int army_type, bool wepon_frame = false, bool gray_out = false)
	{
		int frame_no = army_type - 1 + (rarity - 1) * 3;
		frame_no += ((!wepon_frame) ? 0 : 18);
		return frame_no + ((!gray_out) ? 0 : 36);
	}

	public static int GetPartsTypeIconId(int parts, int army_type, bool gray_out = false)
	{
		// Reorders parts 1, 2, 3, 4 to sheet rows 1, 4, 2, 3. Other values pass through unchanged.
		switch (parts)
		{
		case 1:
			parts = 1;
			break;
		case 2:
			parts = 4;
			break;
		case 3:
			parts = 2;
			break;
		case 4:
			parts = 3;
			break;
		}
		// Any army type outside 1..3 uses the fourth column of each row.
		if (army_type < 1 || army_type > 3)
		{
			army_type = 4;
		}
		// Four columns per row give frames 0..15, and gray adds 16. For example, parts 2 with army
		// 2 remaps to row 4 and gives 12 + 1 = 13, or 29 when grayed out.
		int frame_no = (parts - 1) * 4 + army_type - 1;
		return frame_no + ((!gray_out) ? 0 : 16);
	}

	/// <summary>
	/// The army type is clamped to 1..3 and added to 31, giving frames 32..34, or 35..37 when
	/// grayed out. For example, army 2 grayed out gives 31 + 3 + 2 = 36.
	/// </summary>
	public static int GetPlanTypeIconId(int army_type, bool gray_out = false)
	{
		int frame_no = 31 + ((!gray_out) ? 0 : 3);
		return frame_no + Mathf.Min(3, Mathf.Max(1, army_type));
	}

	public static int GetMemberIconId(int unit_id)
	{
		return unit_id - 1;
	}

	/// <summary>
	/// Only CUBE_MANY gets frame 1; every other bonus type shows frame 0.
	/// </summary>
	public static int GetInviteBonusId(InviteBonusDataManager.INVITE_BONUS type)
	{
		return type switch
		{
			InviteBonusDataManager.INVITE_BONUS.CUBE_FEW => 0, 
			InviteBonusDataManager.INVITE_BONUS.CUBE_MANY => 1, 
			_ => 0, 
		};
	}

	private static MenuSprite CreateSprite(GameObject root)
	{
		return CreateSprite(root, new Vector3(0f, 0f, 0f));
	}

	/// <summary>
	/// Instantiates the shared menu sprite prefab, parents it to root, sets its local position and
	/// unit scale, and returns its MenuSprite component. Copying root's layer to the whole
	/// hierarchy makes the icon render with the same cameras as its parent.
	/// </summary>
	private static MenuSprite CreateSprite(GameObject root, Vector3 pos)
	{
		GameObject gameObject = MenuSceneBase.InstantiateMenuSsSprite();
		gameObject.transform.parent = root.transform;
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		UtilityFunc.SetLayerRecursively(gameObject, root.layer);
		return gameObject.GetComponent<MenuSprite>();
	}

	/// <summary>
	/// Builds the full sheet path as a folder prefix plus SSA_NAME at the enum's ordinal. The
	/// folder is chosen per kind, and any case not listed uses the general menu list folder.
	/// </summary>
	private static string GetSsaPath(SSA ssa)
	{
		switch (ssa)
		{
		case SSA.PILOT_BG:
			return PATH_MENU_LIST_PILOT + SSA_NAME[(int)ssa];
		case SSA.TRAIL_BG:
			return PATH_MENU_LIST_TRAIL + SSA_NAME[(int)ssa];
		case SSA.PILOT_FACE:
			return PATH_MENU_LIST_PILOT + SSA_NAME[(int)ssa];
		case SSA.TRAIL_FACE:
			return PATH_MENU_LIST_TRAIL + SSA_NAME[(int)ssa];
		case SSA.CHIP_FACE:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.DOGTAG_FACE:
			return PATH_MENU_LIST_TRAIL + SSA_NAME[(int)ssa];
		case SSA.FRAME_LARGE_GRADE:
			return PATH_MENU_LIST_PILOT + SSA_NAME[(int)ssa];
		case SSA.FRAME_SMALL_GRADE:
			return PATH_MENU_LIST_TRAIL + SSA_NAME[(int)ssa];
		case SSA.FRAME_NON_ARMMY:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.PARTS_TYPE:
			return PATH_MENU_LIST_TRAIL + SSA_NAME[(int)ssa];
		case SSA.BLANK:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.BLANK_WEPON_NAME:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.TAKE_OFF:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.SELECTED:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.NOT_SELECT:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.PARTY:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.PARTY_LEADER:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.PARTY_MEMBER:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.SELECT_EFFECT:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.PROTECTED:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.SELECT_NUMBER:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		case SSA.NEW:
			return PATH_DIALOG + SSA_NAME[(int)ssa];
		case SSA.EQUIP:
			return PATH_MENU_TRAIL + SSA_NAME[(int)ssa];
		case SSA.INVITE_BONUS:
			return PATH_MENU_FRIEND + SSA_NAME[(int)ssa];
		case SSA.RAID_ATTACKER:
			return PATH_MENU_LIST_TRAIL + SSA_NAME[(int)ssa];
		default:
			return PATH_MENU_LIST + SSA_NAME[(int)ssa];
		}
	}
}
