/*
 * Shows one menu icon for a pilot, trail, part, chip, dog tag, item, base or another user. Each
 * Init method resets the sprite, loads an animation, freezes it on a frame chosen for that type,
 * stacks frame and badge icons from table lookups, and can register a named touch collision. Each
 * frame, Update runs two state machines: one drags the icon inside a rectangle while pushing it
 * out of overlapping boxes, and one turns a press into an open detail view. Call SetSerialId
 * before Init, since it is folded into collision names. SetMove enables dragging and SetDetail
 * enables opening details.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuCharacter : MenuSprite
{
    /// <summary>
    /// Hit box registered with MenuCollisionManager by SetMove for PILOT and TRAIL drags: 77 wide
    /// by 98 high.
    /// </summary>
    private const Int32 DEFAULT_HIT_H = 98;
    private const Int32 DEFAULT_HIT_W = 77;

    /// <summary>
    /// Square hit box registered by SetMove for the BASE drag type.
    /// </summary>
    private const Int32 CAMP_HIT_H = 140;
    private const Int32 CAMP_HIT_W = 140;

    /// <summary>
    /// While dragging, the scale rises by this step each frame from SELECT_SCALE_MIN up to
    /// SELECT_SCALE_MAX, and it falls back the same way afterwards. From 0.8 it takes about three
    /// frames to reach 0.86.
    /// </summary>
    private const float SELECT_SCALE_VALUE = 0.02f;
    public const float SELECT_SCALE_MIN = 0.8f;
    private const float SELECT_SCALE_MAX = 0.86f;
    /// <summary>
    /// Multiplies the step from the current position toward the finger target. At 1.0 the icon
    /// lands exactly on the target in one frame.
    /// </summary>
    private const float SELECT_SPEED = 1.0f;

    /// <summary>
    /// Type code given to icons built by InitUser. The detail switches treat it like pilot and
    /// trail: full-screen fade and a StatusView.
    /// </summary>
    private const Int32 OTHER_USER_TYPE = 16;

    /// <summary>
    /// -1 after construction and GameCommon.ERROR_ID after Reset. It is passed to status views and
    /// dialogs as the record id.
    /// </summary>
    public Int32 ID { get; set; }
    public Int32 Rarity { get; set; }
    /// <summary>
    /// Move gates the drag state machine in Update and Detail gates the touch-to-open one. Reset
    /// clears both.
    /// </summary>
    public bool Move { get; set; }
    public bool Detail { get; set; }

    /// <summary>
    /// Chooses the detail view kind and whether it fades. It is 0 after construction and
    /// ITEM_TYPE_ID_NONE after Reset.
    /// </summary>
    private Int32 m_Type;

    private MOVE_STATE m_MoveState;
    private DETAIL_STATE m_DetailState;

    /// <summary>
    /// Bounds that MoveRectCorrection clamps the dragged position to. Set by SetMove.
    /// </summary>
    private Rect m_MoveRect;

    /// <summary>
    /// m_SelectScale is the current drag scale. m_DefaultScale is the base for the 1.2x press
    /// enlargement in the detail flow.
    /// </summary>
    private float m_SelectScale;
    private float m_DefaultScale;

    /// <summary>
    /// Finger position minus icon position at drag start. Subtracting it later keeps the grip point
    /// under the finger instead of snapping the icon's centre to it.
    /// </summary>
    private Vector2 m_TouchOffset;

    /// <summary>
    /// -1 means no suffix. Any other value appends "_&lt;id&gt;" to collision names, so two icons
    /// with the same id and col_index still get distinct names.
    /// </summary>
    private Int32 m_SerialId = -1;
    /// <summary>
    /// Index of the box in MenuCollisionManager. It stays -1 until SetMove creates one, and while
    /// it is set Update copies the position into it every frame.
    /// </summary>
    private Int32 m_HitIndex;

    /// <summary>
    /// Status view for pilot, trail and other-user types. It is non-null while open, and
    /// DestroyDetail destroys it and clears this reference.
    /// </summary>
    private StatusViewBase m_ViewBase;
    /// <summary>
    /// Time.time of the press that entered TOUCH, or -1 when no press is being timed.
    /// </summary>
    private float m_TouchStartTime;
    /// <summary>
    /// Collision primitive's y before it was scaled down to match the press enlargement.
    /// RestoreCollisionPosY writes it back.
    /// </summary>
    private float m_CollisionBaseY;

    /// <summary>
    /// Set by SetDetail: the scene used for fades and view creation, and the parent for status
    /// views.
    /// </summary>
    private MenuSceneMain m_ParentScene;
    private GameObject m_Root;
    /// <summary>
    /// Optional parent for MenuDetailDialog. When null, the dialog is created under this object.
    /// </summary>
    private GameObject m_DetailDialogRoot;
    /// <summary>
    /// Passed to SetLeftBtnEnable on every status view kind, and also to StatusViewUser.SetView.
    /// </summary>
    private Boolean m_Protect;

    /// <summary>
    /// Depth handling for drags. m_SelectBackUpZ keeps the z before a drag and m_SelectZ is the z
    /// while held. m_FrontZ is the z after the drop, and m_IntervalZ is how far icons that were in
    /// front get pushed back.
    /// </summary>
    private float m_SelectBackUpZ;
    private float m_SelectZ;
    private float m_FrontZ;
    private float m_IntervalZ;
    
    /// <summary>
    /// Other icons competing for the same touches. Used for touch priority at drag start and for
    /// depth reordering at drop.
    /// </summary>
    private List<MenuCharacter> m_TouchPrioList = new List<MenuCharacter>();

    /// <summary>
    /// "New" badge sprite created as a child by SetNew. Null means no badge, which is what IsNew
    /// reports.
    /// </summary>
    private MenuSprite m_New;

    /// <summary>
    /// True for pilot, trail and other-user types, set in SetDetail. It makes opening and closing
    /// go through the scene's full fade.
    /// </summary>
    private Boolean m_IsDetailFade;

    /// <summary>
    /// Lets the detail state machine run even without Detail or an enabled collision. Set by
    /// StartDetailView and cleared when the view closes.
    /// </summary>
    private bool m_AutoDetail;

    /// <summary>
    /// Owned-record id, level and chip slot passed to status views. A m_UserHasID of -1 makes the
    /// trail view build a temporary record instead.
    /// </summary>
    private Int32 m_UserHasID;
    private Int32 m_DetailLevel;
    private Int32 m_DetailSlot;

    /// <summary>
    /// Record stored by InitUser for StatusViewUser.
    /// </summary>
    private T_other_user_status m_OtherUser;

    /// <summary>
    /// Copied into MenuDetailDialog only when it is created, so they must be set before the dialog
    /// opens.
    /// </summary>
    private String m_DetailTitleText;
    private String m_DetailBodyText;
    private Boolean m_VisibleDetailName;
    private Boolean m_VisibleDetailText = true;

    //=========================================================================
    private MenuDetailDialog m_MenuDetailDialog;

    /// <summary>
    /// Selects the hit box size in SetMove: PILOT and TRAIL share the default size, and BASE uses
    /// the camp size.
    /// </summary>
    public enum COL_TYPE
    {
        PILOT,
        TRAIL,
        BASE,
    }
 
    /// <summary>
    /// Frame indexes in the item icon animation. GetItemIconFrame casts these to int, so position
    /// in the list is the frame number, with PILOT as 0; reordering entries changes which frame is
    /// shown.
    /// </summary>
    public enum ICON_FRAME
    {
        PILOT,      // パイロット
        PLAN,       // トレイルプラン
        TRAIL,      // トレイル
        TRAIL_PARTS,// トレイル：パーツ
        CHIP,       // チップ
        DOG_TAG,    // ドッグタグ

        GACHA_TICKET,   // ガチャチケット

        EN,             // 炎

        JEWAL,			// ジュエル

		MONEY,			// マネー

        BTL_ITEM_1,     // バトルアイテムurボックス

        BTL_ITEM_2,     // バトルアイテム カラーモデル無

        CHIP_TOOL,		// チップ整理アイテム

        STORAGE_TICKET,			// 保管チケット
    }

    public enum RESULT_ICON_FRAME
    {
        JEWAL,			// ジュエル
        MONEY,			// マネー
    }

    /// <summary>
    /// START waits for a prioritised press and MOVE follows the finger. END lasts one frame: it
    /// restores depth ordering, then returns to START.
    /// </summary>
    private enum MOVE_STATE 
    {
        START,
		MOVE,
		END,
	}

    /// <summary>
    /// Declaration order matters: IsDetailView and IsDetailDialogView compare states with &lt;=,
    /// relying on NONE &lt; TOUCH &lt; FADE &lt; IN &lt; END.
    /// </summary>
    private enum DETAIL_STATE
    {
        NONE,
        TOUCH,
        FADE,
        IN,
        END,
    }
    //=========================================================================

    public bool IsMove()
    {
        // True only while the finger is actively dragging, not during START or the one-frame END.
        return m_MoveState == MOVE_STATE.MOVE;
    }

    /// <summary>
    /// Starts with no type, an ID of -1, both interaction modes off, no hit box and a detail level
    /// of 1.
    /// </summary>
    public MenuCharacter()
    {
        m_SelectScale = SELECT_SCALE_MIN;
        m_DefaultScale = 1.0f;

        m_Type = 0;
        ID = -1;
        Move = false;
        Detail = false;

        m_MoveState = MOVE_STATE.START;

        m_MoveRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        m_HitIndex = -1;

        m_DetailState = DETAIL_STATE.NONE;

        m_ViewBase = null;

        m_TouchStartTime = -1.0f;

        m_New = null;

        m_AutoDetail = false;

        m_UserHasID = -1;

        m_DetailLevel = 1;
        m_DetailSlot = 0;
    }

    /// <summary>
    /// These only affect a MenuDetailDialog created after the call, because SetDetail copies them
    /// at creation time.
    /// </summary>
    public void SetDetailTitleText(String str) { m_DetailTitleText = str; }
    public void SetDetailBodyText(String str) { m_DetailBodyText = str; }
    public void SetVisibleDetailName(Boolean enable) { m_VisibleDetailName = enable; }
    public void SetVisibleDetailText(Boolean enable) { m_VisibleDetailText = enable; }

    //=========================================================================
    private void SetMenuCharacter(
        Int32 type,
        Int32 id,
        Int32 rarity,
        String anime_path,
        Int32 bg_frame
    ) {
        // Reset destroys child icon sprites and clears type, ID and flags, so it must run before
        // the new values are assigned here.
        Reset();
        m_Type = type;
        ID = id;
        Rarity = rarity;
        
        // 点滅又は単クリック用の再生設定
        SetPlayAtStart(false);
        ChangeAnime(anime_path, 1);
        Stop(bg_frame);
    }

    //=========================================================================
    private void SetMenuCharacterAssetBundle(
        Int32 type,
        Int32 id,
        Int32 rarity,
        String anime_path,
        Int32 bg_frame
    ) {
        // Same sequence as SetMenuCharacter, but the animation is loaded through
        // ChangeAnimeAssetBundle.
        Reset();
        m_Type = type;
        ID = id;
        Rarity = rarity;

        // 点滅又は単クリック用の再生設定
        SetPlayAtStart(false);
        ChangeAnimeAssetBundle(anime_path, 1);

        Stop(bg_frame);
    }
    //=========================================================================
    public void InitPilot(
        Int32 id,
        Int32 rarity,
        bool enemy = false)
    {
        // Shorthand with col_index 0 and no touch collision.
        InitPilot(id, rarity, 0, false, enemy);
    }

    //=========================================================================
    public void InitPilot(
        Int32 id,
        Int32 rarity,
        Int32 col_index,
        bool is_touch,
        bool enemy = false)
    {
        // Background frame 1 for enemies and 0 otherwise.
        SetMenuCharacterAssetBundle(
            GameCommon.ITEM_TYPE_ID_PILOT,
            id,
            rarity,
            "ssa/Menu/ListPilot/assets/faceicon_bg_bg_ssa",
            enemy ? 1 : 0
        );

        //==========================
        M_pilot_rarity pilot_data = PilotTable.Get(id, rarity);

        // アイコン生成
        DrawIcon.CreateIconPilot(gameObject, id, rarity);

        // A missing table row logs an error only when BattleManager.IsDebug is off, then skips the
        // grade frame. The face icon above is created either way.
        if (pilot_data == null)
        {
            if (!BattleManager.IsDebug)
            {
                Debug.LogError("pilot_data is null !!!! "
                           + "id:" + id + " "
                           + "rarity:" + rarity);
            }
        }
        else
        {
            // Table fields are strings, so int.Parse throws if rarity or attr_id is not numeric.
            DrawIcon.CreateIconFrameLargeGrade(
                gameObject,
                int.Parse(pilot_data.rarity),
                int.Parse(pilot_data.attr_id),
                false
            );
        }

        // Any earlier collision is removed first, so re-initialising a reused icon never leaves
        // its old touch area behind.
        RemoveCollision();
        if (is_touch)
        {
            // The name is prefix, id, col_index and the optional serial suffix. For example, id
            // 12, col_index 3 and serial 7 give "ColPilot123_7". The rect is 100 by 124.
            CreateCollisionRect(
                "ColPilot" + id + col_index + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }

    //=========================================================================
    public void InitTrailKrieger(Int32 id, bool enemy = false)
    {
        // Defaults: no touch collision, not a plan, trail type, raid badge allowed.
        InitTrailKrieger(id, 0, false, enemy, false, false, true);
    }

    //=========================================================================
    public void InitTrailKrieger(Int32 id, Int32 col_index, bool is_touch,  
        bool enemy = false, bool plan = false, bool detail_plan = false, bool view_raid_attacker = true)
    {
        // detail_plan selects the PLAN type, which opens a MenuDetailDialog without fading;
        // otherwise the type is TRAIL, which opens a fading status view. plan selects background
        // frame 1.
        SetMenuCharacterAssetBundle(
            detail_plan ? GameCommon.ITEM_TYPE_ID_PLAN : GameCommon.ITEM_TYPE_ID_TRAIL,
            id,
            1,
            "ssa/Menu/ListTrail/assets/faceicon_bg_tk_bg_ssa",
            plan ? 1 : 0
        );

        //==========================
        M_robot trail_data = RobotTable.Get(id);

        // アイコン生成
        DrawIcon.CreateIconTrail(gameObject, id);

        if (trail_data == null)
        {
            Debug.LogError("trail_data is null !!!!");
        }
        else
        {
            // プラン用の特殊枠
            if (plan)
            {
                DrawIcon.CreateIconPlanType(
                    gameObject,
                    int.Parse(trail_data.attr_id), 
                    false
                );
            }

            DrawIcon.CreateIconFrameSmallGrade(
                gameObject, 
                int.Parse(trail_data.rarity), 
                int.Parse(trail_data.attr_id), 
                false,
                false
            );

            // The raid badge appears only when the icon is not an enemy, view_raid_attacker is
            // set, and a main raid record exists for this id.
            T_raid_killer raidKiller = RaidAttackerManager.GetMainRaid(id);

            // 敵ではなく、かつトレイル詳細的なもの
            if (!enemy
                && view_raid_attacker
                && raidKiller != null)
            {
                DrawIcon.CreateIconRaidAttacker(
                    gameObject, 
                    plan, // プラン表示用の枠の場合の情報として
                    int.Parse(raidKiller.boss_category_id)
                );
            }
        }

        RemoveCollision();
        if (is_touch)
        {
            CreateCollisionRect(
                "ColTrailKrieger" + id + col_index + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }

    //=========================================================================
    public void InitTrailKriegerParts(
        Int32 id, Int32 col_index, bool is_touch)
    {
        // Parts always use background frame 1 and the TRAIL_PARTS type, so details open in the
        // dialog's Parts view.
        SetMenuCharacterAssetBundle(
            GameCommon.ITEM_TYPE_ID_TRAIL_PARTS,
            id,
            1,
            "ssa/Menu/ListTrail/assets/faceicon_bg_tk_bg_ssa",
            1
        );

        //==========================
        M_robot_parts parts = RobotPartsTable.Get(id);

        // アイコン生成
        DrawIcon.CreateIconParts(gameObject, id);

        if (parts == null)
        {
            Debug.LogError("parts is null !!!!");
        }
        else
        {
            // The parts type and army type badge both come from RobotPartsTable helpers applied to
            // the fetched row.
            DrawIcon.CreateIconPartsType(
                gameObject,
                RobotPartsTable.GetPartsType(parts),
                RobotPartsTable.GetArmyType(parts),
                false
            );

            DrawIcon.CreateIconFrameSmallGrade(
                gameObject, 
                int.Parse(parts.rarity), 
                int.Parse(parts.attr_id), 
                false,
                false
                );
        }

        RemoveCollision();
        if (is_touch)
        {
            CreateCollisionRect(
                "ColTrailPartsKrieger" + id + col_index + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }

    //=========================================================================
    public void InitCustomChip(
        Int32 id,
        Int32 col_index,
        bool is_touch)
    {
        // Chips load with ChangeAnime, not the asset bundle path, and the chip's look comes from
        // the frame given by DrawIcon.GetChipIconId. No separate icon child is created.
        SetMenuCharacter(
            GameCommon.ITEM_TYPE_ID_CHIP,
            id,
            1,
            "ssa/Menu/List/assets/faceicon_cc_flame_ssa",
            DrawIcon.GetChipIconId(id)
        );

        M_custom_tip chip_data = ChipTable.Get(id);

        if (chip_data == null)
        {
            Debug.LogError("cusstom chip is null !!!!");
        }
        else
        {
            // Chips get a frame based on rarity alone, with no attribute.
            DrawIcon.CreateIconFrameNonArmy(gameObject, int.Parse(chip_data.rarity), false);
        }

        RemoveCollision();
        if (is_touch)
        {
            CreateCollisionRect(
                "ColCustomChip" + id + col_index + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }

    //=========================================================================
    public void InitDogTag(
        Int32 id,
        Int32 col_index,
        bool is_touch)
    {
        // The dog tag image is the animation frame from DrawIcon.GetDogtagIconId. DogtagTable is
        // keyed by the id as a string.
        SetMenuCharacterAssetBundle(
            GameCommon.ITEM_TYPE_ID_DOG_TAG,
            id,
            1,
            "ssa/Menu/ListTrail/assets/faceicon_dt_dt_ssa",
            DrawIcon.GetDogtagIconId(id)
        );

        M_dog_tag dogtag_data = DogtagTable.Get(id.ToString());

        if (dogtag_data == null)
        {
            Debug.LogError("dogtag is null !!!!");
        }
        else
        {
            DrawIcon.CreateIconFrameSmallGrade(
                gameObject, 
                int.Parse(dogtag_data.rarity),
                int.Parse(dogtag_data.attr_id), 
                false,
                false
                );
        }

        RemoveCollision();
        if (is_touch)
        {
            CreateCollisionRect(
                "ColDogTag" + id + col_index + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }

    //=========================================================================
    public void InitTrailPlan(Int32 id, Int32 col_index, bool is_touch)
    {
        // Plan frame with the PLAN type, so a touch opens the dialog's Plan view without fading.
        InitTrailKrieger(id, col_index, is_touch, false, true, true, true);
    }

    //=========================================================================
    public void InitTrailPlan_DetailTrail(Int32 id, Int32 col_index, bool is_touch)
    {
        // Plan frame but the TRAIL type, so a touch opens the trail status view behind a fade.
        InitTrailKrieger(id, col_index, is_touch, false, true, false, true);
    }

    //=========================================================================
    public void InitPilotWithTKAttr(
        Int32 id,
        Int32 rarity,
        Int32 tkId,
        bool is_touch = false,
        bool enemy = false)
    {
        m_Type = GameCommon.ITEM_TYPE_ID_PILOT;
        Reset();
        ID = id;
        
        // 点滅又は単クリック用の再生設定
        SetPlayAtStart(false);
        ChangeAnimeAssetBundle(
            "ssa/Menu/ListPilot/assets/faceicon_bg_bg_ssa",
            1
        );

        Stop(enemy ? 1 : 0);

        //==========================
        M_pilot_rarity pilot_data = PilotTable.Get(id, rarity);
        // The frame's attribute comes from the trail row for tkId rather than from the pilot row.
        M_robot tkdata = RobotTable.Get(tkId);

        // アイコン生成
        DrawIcon.CreateIconPilot(gameObject, id, rarity);

        // If either row is missing, a grade-1, attribute-1 frame is drawn instead of skipping the
        // frame.
        if (pilot_data == null
            || tkdata == null)
        {
            Debug.Log("pilot_data is null !!!!");
            DrawIcon.CreateIconFrameLargeGrade(
                gameObject,
                1,
                1,
                false
            );
        }
        else
        {
            DrawIcon.CreateIconFrameLargeGrade(
                gameObject,
                int.Parse(pilot_data.rarity),
                int.Parse(tkdata.attr_id),
                false
            );
        }

        RemoveCollision();
        if (is_touch)
        {
            // The current Unix time takes the place of col_index in the name, so calls in
            // different seconds give different names for the same pilot.
            CreateCollisionRect(
                "ColPilot" + id + UtilityFunc.GetNowTimeUnix() + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }

    //=========================================================================
    public void InitBlank()
    {
        // Clears state, child sprites and the touch area, leaving an empty icon.
        ID = -1;
        Reset();
        RemoveCollision();
    }

    //=========================================================================
    public void InitBase(bool is_touch = false)
    {
        // Reset leaves m_Type as ITEM_TYPE_ID_NONE and the ID as ERROR_ID, so a detail opened from
        // this icon falls to the dialog's default branches.
        Reset();

        // 点滅又は単クリック用の再生設定
        SetPlayAtStart(false);
        ChangeAnime(
            "ssa/Battle/Ss2D/BTL_SET/assets/btl_set_def_area_base_ssa",
            1
        );

        RemoveCollision();
        if (is_touch)
        {
            // The touch rect is larger than the icon ones (200 by 140) and shifted 5 units down.
            CreateCollisionRect(
                "Base"  + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, -5.0f, 200.0f, 140.0f)
                );
        }
    }

    //=========================================================================
    public void InitItem(
        Int32 item_type, Int32 id,
        Int32 rarity = 1, String touch_col = null)
    {
        // Reset runs even for ITEM_TYPE_ID_NONE. In that case nothing else happens, so the
        // children are gone but any existing collision is kept.
        Reset();

        if( item_type != GameCommon.ITEM_TYPE_ID_NONE )
        {
            m_Type = item_type;
            ID = id;
            Rarity = rarity;

            // 点滅又は単クリック用の再生設定
            SetPlayAtStart(false);
            ChangeAnimeAssetBundle(
                "ssa/Menu/List/assets/icon_item_anime_1_ssa",
                1
            );

            // A frame equal to ERROR_ID falls back to frame 0. Non-item types never hit this
            // fallback, because GetItemIconFrame already defaults them to 0.
            Int32 iconFrameIndex = GetItemIconFrame(m_Type, id.ToString());
            if (iconFrameIndex != GameCommon.ERROR_ID)
            {
                Stop(iconFrameIndex);
            }
            else
            {
                Stop(0);
            }

            RemoveCollision();
            // A null touch_col means no touch area. Otherwise the caller's name is used, plus the
            // serial suffix, with a 100 by 100 rect.
            if (touch_col != null)
            {
                CreateCollisionRect(
                    touch_col + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                    new Rect(0.0f, 0.0f, 100.0f, 100.0f));
            }
        }
    }

    /// <summary>
    /// Same flow as InitItem, but with the second item animation and the reduced frame mapping of
    /// GetResultItemIconFrame.
    /// </summary>
    public void InitResultItem(
        Int32 item_type, Int32 id,
        Int32 rarity = 1, String touch_col = null)
    {
        Reset();

        if (item_type != GameCommon.ITEM_TYPE_ID_NONE)
        {
            m_Type = item_type;
            ID = id;
            Rarity = rarity;

            // 点滅又は単クリック用の再生設定
            SetPlayAtStart(false);
            ChangeAnimeAssetBundle(
                "ssa/Menu/List/assets/icon_item_anime_2_ssa",
                1
            );

            Int32 iconFrameIndex = GetResultItemIconFrame(m_Type, id.ToString());
            if (iconFrameIndex != GameCommon.ERROR_ID)
            {
                Stop(iconFrameIndex);
            }
            else
            {
                Stop(0);
            }

            RemoveCollision();
            if (touch_col != null)
            {
                CreateCollisionRect(
                    touch_col + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                    new Rect(0.0f, 0.0f, 100.0f, 100.0f));
            }
        }
    }

    //=========================================================================
    public void InitUser(T_other_user_status user, bool is_touch, bool view_raid_attacker = false, int col_index = 0)
    {
        // Kept for SetDetail, which passes it to StatusViewUser.
        m_OtherUser = user;

        // m_RoboId is parsed with Int32.Parse, which throws on non-numeric text.
        Int32 id = Int32.Parse(user.m_RoboId);

        // OTHER_USER_TYPE with background frame 0, so a touch opens the user status view behind a
        // fade.
        SetMenuCharacterAssetBundle(
            OTHER_USER_TYPE,
            id,
            1,
            "ssa/Menu/ListTrail/assets/faceicon_bg_tk_bg_ssa",
            0
        );

        //==========================
        M_robot trail_data = RobotTable.Get(id);

        // アイコン生成
        DrawIcon.CreateIconTrail(gameObject, id);

        if (trail_data == null)
        {
            Debug.LogError("trail_data is null !!!!");
        }
        else
        {
            DrawIcon.CreateIconFrameSmallGrade(
                gameObject, 
                int.Parse(trail_data.rarity), 
                int.Parse(trail_data.attr_id), 
                false,
                false
            );

            T_raid_killer raidKiller = RaidAttackerManager.GetMainRaid(id);

            // レイド討伐者
            if (view_raid_attacker
                && raidKiller != null)
            {
                DrawIcon.CreateIconRaidAttacker(
                    gameObject,
                    false, // プランへの表示フラグ
                    int.Parse(raidKiller.boss_category_id)
                );
            }
        }

        RemoveCollision();
        if (is_touch)
        {
            CreateCollisionRect(
                "ColTrailKrieger" + id + col_index + ((m_SerialId != -1) ? "_" + m_SerialId : ""),
                new Rect(0.0f, 0.0f, 100.0f, 124.0f)
                );
        }
    }
    //=========================================================================
    public override void SetRenderEnable(Boolean flag)
    {
        base.SetRenderEnable(flag);
        // Frames, badges and the "New" mark are separate child objects, so visibility is also
        // pushed down the hierarchy.
        UtilityFunc.SetVisibleRecursively(gameObject, flag);
    }

    //=========================================================================
    public void SetMove(COL_TYPE type, Rect move_rect)
    {
        // Turns on the drag state machine. The hit box is registered only on the first call; later
        // calls only replace the bounds.
        Move = true;

        m_MoveRect = move_rect;

        if (m_HitIndex == -1)
        {
            switch (type)
            {
                case COL_TYPE.PILOT:
                case COL_TYPE.TRAIL:
                    // The box starts at the current local x and y, with a size chosen by the drag
                    // type.
                    m_HitIndex = MenuCollisionManager.instance.Create(
                        MenuCollisionManager.CollisionType.Rectangle,
                        new Vector2(transform.localPosition.x, transform.localPosition.y),
                        new Vector2(DEFAULT_HIT_W, DEFAULT_HIT_H));
                    break;
                case COL_TYPE.BASE:
                    m_HitIndex = MenuCollisionManager.instance.Create(
                        MenuCollisionManager.CollisionType.Rectangle,
                        new Vector2(transform.localPosition.x, transform.localPosition.y),
                        new Vector2(CAMP_HIT_W, CAMP_HIT_H));
                    break;
            }
        }
    }

    //=========================================================================
    public Int32 GetHitIndex()
    {
        return m_HitIndex;
    }

    //=========================================================================
    public void SetDefaultScale(float scale)
    {
        // Base scale restored after a press, and multiplied by 1.2 while pressed.
        m_DefaultScale = scale;
    }

    //=========================================================================
    public void SetDetail(MenuSceneMain scene, GameObject parent, Boolean protect, Int32 user_has_id, Int32 user_has_level, Int32 chip_slot = -1)
    {
        // Stores owned-record data for the status views. A chip_slot of -1 by default flows into
        // the temporary trail record.
        SetDetail(scene, parent, protect);
        m_UserHasID = user_has_id;
        m_DetailLevel = user_has_level;
        m_DetailSlot = chip_slot;
    }

    //=========================================================================
    public void SetDetail(MenuSceneMain scene, GameObject parent, Boolean protect = false)
    {
        // Enables touch-to-open. The fade choice reads m_Type, so the Init call must come before
        // this one.
        Detail = true;
        m_ParentScene = scene;
        m_Root = parent;
        m_Protect = protect;

        switch (m_Type)
        {
            case GameCommon.ITEM_TYPE_ID_PILOT:
            case GameCommon.ITEM_TYPE_ID_TRAIL:
            case OTHER_USER_TYPE:
                m_IsDetailFade = true;
                break;
            default:
                m_IsDetailFade = false;
                break;
        }
    }

    public void SetDetailDialogParentObj(GameObject parent)
    {
        m_DetailDialogRoot = parent;
    }

    //=========================================================================
    public Int32 GetCharacterType()
    {
        return m_Type;
    }

    //=========================================================================
    public void StartDetailView()
    {
        // Opens details without a touch. Fading types wait in FADE until the scene fade ends;
        // other types create the dialog now and play its entrance on the next Update.
        if (m_IsDetailFade)
        {
            m_ParentScene.FullFadeOut(0.1f, 0.0f);
            m_DetailState = DETAIL_STATE.FADE;
        }
        else
        {
            SetDetail();
            m_DetailState = DETAIL_STATE.IN;
        }

        // Keeps the detail machine running even when Detail is off or the collision is disabled,
        // until END closes the view.
        m_AutoDetail = true;
    }

    //=========================================================================
    public bool IsDetailView(bool start = false)
    {
        switch (m_Type)
        {
            case GameCommon.ITEM_TYPE_ID_PILOT:
            case GameCommon.ITEM_TYPE_ID_TRAIL:
            case OTHER_USER_TYPE:
                // With start true, a fade in progress already counts as open; otherwise the state
                // must have reached IN. For example, during FADE, IsDetailView(true) is true and
                // IsDetailView() is false.
                return start ? (DETAIL_STATE.FADE <= m_DetailState) : (DETAIL_STATE.IN <= m_DetailState);
            default:
                return false;
        }
    }

    //=========================================================================
    public bool IsDetailDialogView()
    {
        switch (m_Type)
        {
            case GameCommon.ITEM_TYPE_ID_PILOT:
            case GameCommon.ITEM_TYPE_ID_TRAIL:
            case OTHER_USER_TYPE:
                return false;
            default:
                // For dialog types, the state counts as open from IN onward.
                return (DETAIL_STATE.IN <= m_DetailState) ;
        }
    }

    //=========================================================================
    public void SetTouchPrio(float select_z, float front_z, float interval_z)
    {
        // Only stores the depths. SelectTranslateZ and ResetPrioTranslateZ apply them during a
        // drag.
        m_SelectZ = select_z;
        m_FrontZ = front_z;
        m_IntervalZ = interval_z;
    }
    
    //=========================================================================
    public void AddTouchPrioList(MenuCharacter character)
    {
        // No duplicate check is made: an icon added twice is checked and shifted twice.
        m_TouchPrioList.Add(character);
    }

    //=========================================================================
    public void SetNew()
    {
        // The badge is created once. Later calls do nothing until Reset destroys the child, though
        // m_New stays non-null after that.
        if (m_New == null)
        {
            m_New = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_New.ChangeAnime(
                "ssa/Dialog/assets/icon_new_anime_1_ssa", 0);
            m_New.transform.parent = this.gameObject.transform;
            m_New.transform.localPosition = new Vector3(30, 55, -5);
        }
    }

    //=========================================================================
    public bool IsNew()
    {
        return m_New != null;
    }

    //=========================================================================
    public void Reset()
    {
        // Clears type, ID, both modes, owned id and level. m_DetailSlot, the serial id, the hit
        // box and the move rect keep their values.
        m_Type = GameCommon.ITEM_TYPE_ID_NONE;
        ID = GameCommon.ERROR_ID;
        Detail = false;
        Move = false;

        m_UserHasID = -1;
        m_DetailLevel = 1;

        // Inactive children are included. The loop starts at 1 to skip index 0, which is this
        // object's own MenuSprite, so only child sprites are destroyed.
        MenuSprite[] childs = GetComponentsInChildren<MenuSprite>(true);

        for (int i = 1; i < childs.Length; ++i )
        {
            if(childs[i] != null)
            {
                Destroy(childs[i].gameObject);
            }
        }
    }

    //=========================================================================
    protected override void Update()
    {
        // Dragging is handled only when Move is set and the touch collision is enabled.
        if (Move
            && IsCollisionEnable())
        {
            TouchCollisionManager Manager = TouchCollisionManager.Instance;
            TouchScreen.TouchState state = Manager.GetCollisionState(m_CollisionName);
            switch (m_MoveState)
            {
                case MOVE_STATE.START:
                    // A drag starts only on the first touch frame, and only if no higher-priority
                    // icon in m_TouchPrioList is also touched.
                    if (state == TouchScreen.TouchState.Began
                        && IsPrioTouchCheck())
                    {
                        SelectTranslateZ();
                        Vector2 nowPos = transform.localPosition;
                        // For example, with the icon at (100,50) and a touch at (110,60), the
                        // offset is (10,10), so the point under the finger stays fixed.
                        m_TouchOffset = TouchScreen.Instance.GetTouchPos(0) - nowPos;

                        m_MoveState = MOVE_STATE.MOVE;
                    }
                    break;
                    
                case MOVE_STATE.MOVE:
                    // Any state of touch 0 other than Moved ends the drag at the next state,
                    // including a finger held still.
                    if (TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Moved)
                    {
                        Vector2 nowPos = transform.localPosition;
                        // The target is the finger minus the grip offset. With SELECT_SPEED 1,
                        // newPos equals the target.
                        Vector2 touchPos = TouchScreen.Instance.GetTouchPos(0) - m_TouchOffset;
                        Vector2 value = touchPos - nowPos;
                        Vector2 newPos = nowPos + (value * SELECT_SPEED);
                        // The position is clamped to the bounds first, then pushed out of
                        // overlapping boxes.
                        Vector2 vectorPos = MoveRectCorrection(newPos);
                        Vector2 vector = vectorPos - nowPos;
                        Vector2 overlap = Vector2.zero;
                        Int32 cnt = 0;
                        // IsHit reports a push-out vector in overlap, which is applied and checked
                        // again. After 5 pushes the loop stops and the last position is used even
                        // if it still overlaps.
                        while (MenuCollisionManager.instance.IsHit(
                            m_HitIndex, vectorPos, vector, ref overlap))
                        {
                            vectorPos += overlap;
                            vector = vectorPos - nowPos;
                            overlap = Vector2.zero;
                            ++cnt;

                            if (5 <= cnt) break;
                        }
                        // Only x and y follow the finger; z keeps the select depth set at drag
                        // start.
                        transform.localPosition = new Vector3(
                            vectorPos.x,
                            vectorPos.y,
                            transform.localPosition.z
                        );
                    }
                    else
                    {
                        m_MoveState = MOVE_STATE.END;
                    }
                    break;

                case MOVE_STATE.END:
                    // One frame after release, depths are reordered and the machine waits for the
                    // next press.
                    ResetPrioTranslateZ();
                    m_MoveState = MOVE_STATE.START;
                    break;
            }

            // The scale eases up while dragging and down otherwise. It is written every frame
            // while Move is on, overriding any other scale on this transform.
            if (m_MoveState == MOVE_STATE.MOVE)
            {
                m_SelectScale += SELECT_SCALE_VALUE;
                m_SelectScale = Math.Min(SELECT_SCALE_MAX, m_SelectScale);
                
            }
            else
            {
                m_SelectScale -= SELECT_SCALE_VALUE;
                m_SelectScale = Math.Max(SELECT_SCALE_MIN, m_SelectScale);
            }

            transform.localScale = new Vector3(
                m_SelectScale, m_SelectScale, m_SelectScale);
        }
        
        // The touch-to-open machine runs when Detail is set with an enabled collision, or when
        // StartDetailView forced it.
        if (m_AutoDetail ||
            (Detail
            && IsCollisionEnable()))
        {
            TouchCollisionManager Manager = TouchCollisionManager.Instance;
            TouchScreen.TouchState state = Manager.GetCollisionState(m_CollisionName);
            switch (m_DetailState)
            {
                case DETAIL_STATE.NONE:
                    if (state == TouchScreen.TouchState.Began)
                    {
                        m_DetailState = DETAIL_STATE.TOUCH;
                        m_TouchStartTime = Time.time;

                        // The press feedback enlarges x and y to 1.2 times the default scale.
                        transform.localScale = new Vector3(
                            m_DefaultScale * 1.2f, 
                            m_DefaultScale * 1.2f, 
                            1.0f
                        );

                        {
                            // The touch primitive's y is divided by the enlargement and the
                            // original is saved. With a default scale of 1, a y of 12 becomes 10.
                            var collInfo = TouchCollisionManager.Instance.GetCollisionInfo(m_CollisionName);
                            Vector2 pos = (Vector2)collInfo.primitive.transform.localPosition;
                            m_CollisionBaseY = pos.y;
                            pos.y *= (1 / (
                                m_DefaultScale * 1.2f
                            ));
                            collInfo.primitive.transform.localPosition = pos;
                        }
                    }
                    break;
                case DETAIL_STATE.TOUCH:
                    // The touch disappeared without a release, so everything reverts and nothing
                    // opens. Fading types still get a fade-in call.
                    if (state == TouchScreen.TouchState.None)
                    {
                        m_TouchStartTime = -1.0f;
                        m_DetailState = DETAIL_STATE.NONE;
                        RestoreCollisionPosY();

                        transform.localScale = new Vector3(
                            m_DefaultScale, 
                            m_DefaultScale, 
                            1.0f
                        );

                        if (m_IsDetailFade)
                        {
                            m_ParentScene.FullFadeIn(0.1f);
                        }
                    }
                    else if (state == TouchScreen.TouchState.Ended
                        || (m_TouchStartTime != -1.0f
                        && Time.time - m_TouchStartTime > 1.0f))
                    {
                        m_TouchStartTime = -1.0f;

                        SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
                        RestoreCollisionPosY();
                        
                        transform.localScale = new Vector3(
                            m_DefaultScale, 
                            m_DefaultScale, 
                            1.0f
                        );

                        // Fading types start the scene fade and wait in FADE; others create the
                        // view now and play its entrance next frame.
                        if (m_IsDetailFade)
                        {
                            m_ParentScene.FullFadeOut(0.1f);
                            m_DetailState = DETAIL_STATE.FADE;
                        }
                        else
                        {
                            SetDetail();
                            m_DetailState = DETAIL_STATE.IN;
                        }
                    }
                    break;
                case DETAIL_STATE.FADE:
                    // The view is created only after the scene reports that its fade has stopped.
                    if (!m_ParentScene.IsMenuFade())
                    {
                        SetDetail();
                        m_DetailState = DETAIL_STATE.IN;
                    }
                    break;
                case DETAIL_STATE.IN:
                    // IN lasts exactly one frame: it plays the entrance, then waits in END.
                    SetDetailIn();
                    m_DetailState = DETAIL_STATE.END;
                    break;
                case DETAIL_STATE.END:
                    // The view closes when the status view reports finished or the dialog reports
                    // closed. Both are destroyed, fading types fade back in, and auto mode ends.
                    Boolean is_end = false;
                    if (m_ViewBase != null
                        && m_ViewBase.IsFinished())
                    {
                        is_end = true;
                    }

                    if(m_MenuDetailDialog != null
                        && m_MenuDetailDialog.GetClose())
                    {
                        is_end = true;
                    }

                    if (is_end)
                    {
                        DestroyDetail();

                        if (m_IsDetailFade)
                        {
                            m_ParentScene.FullFadeIn(0.1f);
                        }
                        m_DetailState = DETAIL_STATE.NONE;
                        m_AutoDetail = false;
                    }
                    break;
            }
        }

        // The collision box follows the icon every frame once SetMove has created it, even after
        // Move is turned off.
        if(m_HitIndex != -1)
        {
            MenuCollisionManager.instance.UpdatePos(
                m_HitIndex, transform.localPosition);
        }

        base.Update();
    }

    //=========================================================================
    private bool IsPrioTouchCheck()
    {
        // Any listed icon currently touched with a smaller z than this one blocks the press. For
        // example, with this icon at z 0 and a touched one at z -1, the drag does not start.
        for(int i = 0; i < m_TouchPrioList.Count; ++i)
        {
            if (m_TouchPrioList[i].GetCollisionState() != TouchScreen.TouchState.None)
            {
                if (m_TouchPrioList[i].transform.localPosition.z < transform.localPosition.z)
                {
                    return false;
                }
            }
        }
        return true;
    }

    //=========================================================================
    private void RestoreCollisionPosY()
    {
        // Undoes the y compensation made when the press began.
        var collInfo = TouchCollisionManager.Instance.GetCollisionInfo(m_CollisionName);
        Vector2 pos = (Vector2)collInfo.primitive.transform.localPosition;
        pos.y = m_CollisionBaseY;
        collInfo.primitive.transform.localPosition = pos;
    }

    //=========================================================================
    private void SelectTranslateZ()
    {
        // The pre-drag z is saved so ResetPrioTranslateZ knows which icons were in front.
        m_SelectBackUpZ = transform.localPosition.z;
        Vector3 vec = transform.localPosition;
        transform.localPosition = new Vector3(vec.x, vec.y, m_SelectZ);
    }

    //=========================================================================
    private void ResetPrioTranslateZ()
    {
        // The dropped icon goes to the front depth. Each listed icon whose z was below the saved z
        // moves back by m_IntervalZ: with a saved z of -2, an icon at -3 and an interval of 1,
        // that icon moves to -2.
        Vector3 vec = transform.localPosition;
        transform.localPosition = new Vector3(vec.x, vec.y, m_FrontZ);

        for (int i = 0; i < m_TouchPrioList.Count; ++i)
        {
            if (m_TouchPrioList[i].transform.localPosition.z < m_SelectBackUpZ)
            {
                Vector3 prio = m_TouchPrioList[i].transform.localPosition;
                m_TouchPrioList[i].transform.localPosition = new Vector3(
                    prio.x,
                    prio.y,
                    prio.z + m_IntervalZ
                );
            }
        }
    }

    //=========================================================================
    private Vector2 MoveRectCorrection(Vector2 move_pos)
    {
        // Each axis is clamped independently to the rect edges, where xMax is x plus width, so a
        // point outside a corner snaps to that corner.
        Vector2 newPos = new Vector2(move_pos.x, move_pos.y);
        if (newPos.x > m_MoveRect.xMax)
        {
            newPos.x = m_MoveRect.xMax;
        }
        else if (newPos.x < m_MoveRect.xMin)
        {
            newPos.x = m_MoveRect.xMin;
        }
        if (newPos.y > m_MoveRect.yMax)
        {
            newPos.y = m_MoveRect.yMax;
        }
        else if (newPos.y < m_MoveRect.yMin)
        {
            newPos.y = m_MoveRect.yMin;
        }
        return newPos;
    }

    //=========================================================================
    private void SetDetail()
    {
        // Views are created lazily and only once per open; DestroyDetail clears them so the next
        // open builds fresh ones.
        switch (m_Type)
        {
            case GameCommon.ITEM_TYPE_ID_PILOT:
                if (m_ViewBase == null)
                {
                    StatusViewPilot status = StatusViewPilot.Create(m_ParentScene, m_Root, "PilotStatus");
                    status.SetLeftBtnEnable(m_Protect);
                    status.SetView(ID.ToString(), Rarity.ToString(), m_DetailLevel.ToString(), m_UserHasID.ToString());
                    m_ViewBase = status;
                }
                break;
            case GameCommon.ITEM_TYPE_ID_TRAIL:
                if (m_ViewBase == null)
                {
                    StatusViewRobo status = StatusViewRobo.Create(m_ParentScene, m_Root, "RoboStatus");
                    status.SetLeftBtnEnable(m_Protect);

                    // With an owned record, the view loads by id. Otherwise a temporary record is
                    // built with skill level 1 and the stored level and slot, and owner id "-1" is
                    // passed.
                    if (m_UserHasID != -1)
                    {
                        status.SetView(ID.ToString(), m_DetailLevel.ToString(), m_UserHasID.ToString());
                    }
                    else
                    {
                        T_user_has_robot has = new T_user_has_robot();

                        has.trail_id = ID.ToString();
                        has.trail_level = m_DetailLevel.ToString();
                        has.skill_level = "1";
                        has.custom_tip_slot = m_DetailSlot.ToString();

                        status.SetView(has, "-1", true, false);
                    }

                    m_ViewBase = status;
                }
                break;
            case OTHER_USER_TYPE:
                if (m_ViewBase == null)
                {
                    StatusViewUser status = StatusViewUser.Create(m_ParentScene, m_Root, "OtherUserStatus");
                    status.SetLeftBtnEnable(m_Protect);

                    // Missing user data is logged, then replaced by an empty record so the view
                    // can still be built.
                    if(m_OtherUser == null)
                    {
                        Debug.LogWarning("Nothing User Data !!!!!");
                        m_OtherUser = new T_other_user_status();
                    }

                    status.SetView(m_OtherUser, m_Protect);
                    m_ViewBase = status;
                }
                break;
            default:
                // All other types share one dialog. It is parented to the override root if set,
                // otherwise to this icon.
                if(m_MenuDetailDialog == null)
                {
                    m_MenuDetailDialog = MenuDetailDialog.CreateDetailDialog(m_DetailDialogRoot == null ? gameObject : m_DetailDialogRoot);
                    m_MenuDetailDialog.SetCustomTitleText(m_DetailTitleText);
                    m_MenuDetailDialog.SetCustomBodyText(m_DetailBodyText);
                    m_MenuDetailDialog.SetVisibleName(m_VisibleDetailName);
                    m_MenuDetailDialog.SetVisibleText(m_VisibleDetailText);
                    m_MenuDetailDialog.SetMenuScene(m_ParentScene);
                }
                break;
        }
    }

    //=========================================================================
    private void SetDetailIn()
    {
        // Plays the entrance. Status view types call In; dialog types pick the DetailItem kind by
        // type, and unlisted types fall back to Item.
        switch (m_Type)
        {
            case GameCommon.ITEM_TYPE_ID_PILOT:
            case GameCommon.ITEM_TYPE_ID_TRAIL:
            case OTHER_USER_TYPE:
                if (m_ViewBase != null)
                {
                    m_ViewBase.In();
                }
                break;

            case GameCommon.ITEM_TYPE_ID_PLAN:
                if (m_MenuDetailDialog != null)
                {
                    m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Plan, ID);
                }
                break;
            case GameCommon.ITEM_TYPE_ID_TRAIL_PARTS:
                if (m_MenuDetailDialog != null)
                {
                    m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Parts, ID);
                }
                break;
            case GameCommon.ITEM_TYPE_ID_DOG_TAG:
                if (m_MenuDetailDialog != null)
                {
                    m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Dogtag, ID);
                }
                break;
            case GameCommon.ITEM_TYPE_ID_CHIP:
                if (m_MenuDetailDialog != null)
                {
                    m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Chip, ID);
                }
                break;
            //---------------------------------------------------------------------
            case GameCommon.ITEM_TYPE_ID_JEWEL:
                if (m_MenuDetailDialog != null)
                {
                    m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Jewel, ID);
                }
                break;
			case GameCommon.ITEM_TYPE_ID_MONEY:
                if (m_MenuDetailDialog != null)
                {
					m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Money, ID);
				}
				break;
            default:
                if (m_MenuDetailDialog != null)
                {
                    m_MenuDetailDialog.SetIn(MenuDetailDialog.DetailItem.Item, ID);
                }
                break;
        }
    }

    //=========================================================================
    private void DestroyDetail()
    {
        // Both kinds of view are destroyed and their references cleared, so SetDetail can create
        // new ones.
        if (m_ViewBase != null)
        {
            Destroy(m_ViewBase.gameObject);
            m_ViewBase = null;
        }

        if(m_MenuDetailDialog != null)
        {
            Destroy(m_MenuDetailDialog.gameObject);
            m_MenuDetailDialog = null;
        }
    }

    //=========================================================================
    static public int GetItemIconFrame(int item_type, String id = "-1")
    {
        // Fixed frame per type. Item-like types look up their image frame by id in ItemTable, and
        // unlisted types return the PILOT frame, which is 0.
        switch (item_type)
        {
            case GameCommon.ITEM_TYPE_ID_PILOT:
                return (int)MenuCharacter.ICON_FRAME.PILOT;

            case GameCommon.ITEM_TYPE_ID_PLAN:
                return (int)MenuCharacter.ICON_FRAME.PLAN;

            case GameCommon.ITEM_TYPE_ID_TRAIL:
                return (int)MenuCharacter.ICON_FRAME.TRAIL;

            case GameCommon.ITEM_TYPE_ID_TRAIL_PARTS:
                return (int)MenuCharacter.ICON_FRAME.TRAIL_PARTS;

            case GameCommon.ITEM_TYPE_ID_CHIP:
                return (int)MenuCharacter.ICON_FRAME.CHIP;

            case GameCommon.ITEM_TYPE_ID_DOG_TAG:
                return (int)MenuCharacter.ICON_FRAME.DOG_TAG;

            case GameCommon.ITEM_TYPE_ID_JEWEL:
                return (int)MenuCharacter.ICON_FRAME.JEWAL;

            case GameCommon.ITEM_TYPE_ID_MONEY:
                return (int)MenuCharacter.ICON_FRAME.MONEY;

            case GameCommon.ITEM_TYPE_ID_ITEM:
            case GameCommon.ITEM_TYPE_ID_BATTLE_ITEM:
            case GameCommon.ITEM_TYPE_ID_BTL_MODEL_CHANGE:
            case GameCommon.ITEM_TYPE_ID_BTL_MODEL_CHANGE_CD_RESET:
            case GameCommon.ITEM_TYPE_ID_SIZE_EXTEND:
                return ItemTable.GetItemImgFrame(id);

            default:
                return (int)MenuCharacter.ICON_FRAME.PILOT;
        }
    }//=========================================================================
    /// <summary>
    /// Result icons map only jewel, money and item-like types; everything else returns frame 0.
    /// </summary>
    private int GetResultItemIconFrame(int item_type, String id = "-1")
    {
        switch (item_type)
        {
            case GameCommon.ITEM_TYPE_ID_JEWEL:
                return (int)MenuCharacter.ICON_FRAME.JEWAL;

            case GameCommon.ITEM_TYPE_ID_MONEY:
                return (int)MenuCharacter.ICON_FRAME.MONEY;

            case GameCommon.ITEM_TYPE_ID_ITEM:
            case GameCommon.ITEM_TYPE_ID_BATTLE_ITEM:
            case GameCommon.ITEM_TYPE_ID_BTL_MODEL_CHANGE:
            case GameCommon.ITEM_TYPE_ID_BTL_MODEL_CHANGE_CD_RESET:
            case GameCommon.ITEM_TYPE_ID_SIZE_EXTEND:
                return ItemTable.GetItemImgFrame(id);

            default:
                return (int)MenuCharacter.ICON_FRAME.PILOT;
        }
    }

    //=========================================================================
    public void SetSerialId(Int32 id)
    {
        // Affects only collisions created after this call, so call it before the Init method that
        // builds the touch area.
        m_SerialId = id;
    }
}
