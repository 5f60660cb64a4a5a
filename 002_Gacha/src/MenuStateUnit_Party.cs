/*
 * Runs the party formation menu state: five parties, each shown as a page of five unit slots (a
 * leader plus four members), where every slot pairs a pilot icon with a trail krieger icon and
 * stat texts. Update drives a phase machine, and the touch callbacks, commands and dialog
 * callbacks move it between phases. Two Party pages hang under m_SelectPartyRoot. That root slides
 * 639 units per party, while the main page shows the current party and the sub page shows the
 * neighbour being dragged in, or the page being left. Edits go to PartyUnitManager.tmp_data, which
 * is copied from the base data on entry and pasted back in the Out phase when the party was
 * changed and not abandoned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// パーティー編成画面ステート
/// </summary>
internal class MenuStateUnit_Party : MenuStateBase
{	
    /**
     * Type
     */
    private enum UnitParamNum
    {
        /// <summary>
        /// Indices into each Unit's m_UnitParam text array. Max (5) sizes that array, and the
        /// create and fill loops run from Life up to Max.
        /// </summary>
        ParamNum = 3,

        Life = 0,
        Attack = ( Life + 1 ),
        Speed = ( Attack + 1 ),
        PilotLevel = ( Speed + 1 ),
        TrailKriegerLevel = ( PilotLevel + 1 ),

        Max = ( TrailKriegerLevel + 1 ),
    };

    /**
     * ステート
     */
    public enum CMD_TYPE {
        /// <summary>
        /// CreateCommand parses these names from a string, and ExecCommand switches on them. MAX
        /// has no case there, so ExecCommand returns false for it.
        /// </summary>
        SELECT_PILOT,
        FINISH,
        AUTO_SET,
        MAX
    }

    /**
     * タッチインデックス
     */
    public enum TouchIndex
    {
        /// <summary>
        /// Unit entries alternate pilot (even) and trail krieger (odd) for the same slot, so value
        /// / 2 is the slot and value % 2 is the icon kind. This matches the idx * 2 + (0 or 1)
        /// encoding used by TouchBegan, TouchEnded and the Party icon calls. The ten unit entries
        /// come before PartyChangeArrow_Left, which is why TouchUnitMax equals 10.
        /// </summary>
        Leader_Pilot,
        Leader_TrailKrieger,
        Member1_Pilot,
        Member1_TrailKrieger,
        Member2_Pilot,
        Member2_TrailKrieger,
        Member3_Pilot,
        Member3_TrailKrieger,
        Member4_Pilot,
        Member4_TrailKrieger,
        PartyChangeArrow_Left,
        PartyChangeArrow_Right,
	    Max,
    }

    /**
     * コンポジットパラメータ
     */
    private enum CompParam
    {
         /// <summary>
         /// Indices into m_CompParam. Max sizes the array, and Init places each text by its own
         /// index.
         /// </summary>
         CombatAttackText
        ,ShotAttackText
        ,CannonAttackText
        ,LifeText
        ,AttackText
        ,Max
    }

    /// <summary>
    /// Builds and refreshes one party page under its own m_TopObj: background, camp texts, leader
    /// skill text and five unit rows. Init must run once before SetParty, because the refresh
    /// methods index the arrays that Init allocates.
    /// </summary>
    private class Party
    {
        /// <summary>
        /// Indices into m_JintiText, one text each for the camp life and heal values read in
        /// InitJintiParam.
        /// </summary>
        private enum JintiParam
        {
            Life,
            Heal,
            Max
        }

        /// <summary>
        /// Layer indices for the stacked sprites that form one icon. Layer j is placed at z = j *
        /// -10, so Effect sits at 0 and Cover1 at -40, and each sprite's name is built from the
        /// enum name.
        /// </summary>
        private enum Icon
        {
            Effect,
            Bg,
            Face,
            Frame,
            Cover1,
            Max
        }

        private string m_Name;
        /// <summary>
        /// Party currently shown on this page. SetParty compares against it to skip a rebuild, and
        /// InitJintiParam reads it, so it must be updated before those refreshes run.
        /// </summary>
        private int m_PartyId;
        private int m_Layer;

        private GameObject m_TopObj;
        private GameObject m_BaseBG;
        private GameObject m_JintiParts;
        private MenuText m_LeaderSkillText;

        /// <summary>
        /// Five slots; index 0 is the leader row and 1..4 are the members stacked below it.
        /// </summary>
        private Unit[] m_UnitList;
        private MenuText[] m_JintiText;

        /// <summary>
        /// These handlers are copied onto the icons only while the icons have no collision and
        /// m_TouchBeganProc is non-null. They must therefore be assigned before Init, because Init
        /// runs the first InitUnitList. A page whose handlers stay null gets icons without
        /// collisions.
        /// </summary>
        public MenuSpriteBase.TouchBeganProc m_TouchBeganProc;
        public MenuSpriteBase.TouchMovedProc m_TouchMovedProc;
        public MenuSpriteBase.TouchEndedProc m_TouchEndedProc;

        public Party() {
        }

        /// <summary>
        /// Builds the page hierarchy. The order matters: InitUnitList creates each row's
        /// m_UnitPartsAnime, and CreateUnitListParam then parents the stat texts under it, so
        /// swapping those two calls would hit a null transform. InitJintiParam reads m_PartyId,
        /// which is why m_PartyId is assigned first.
        /// </summary>
        public void Init( string name, GameObject root, int party_id, Vector3 pos, Vector3 scale, int layer ) {
            m_TopObj = new GameObject( name );
            m_TopObj.transform.parent = root.transform;
            m_TopObj.transform.localPosition = pos;
            m_Name = name;
            m_PartyId = party_id;
            m_Layer = layer;

            // The leader skill name text is left-anchored at a fixed spot below the leader row;
            // InitUnitListParam fills its text.
            m_LeaderSkillText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_LeaderSkillText.transform.parent = m_TopObj.transform;
            m_LeaderSkillText.transform.localPosition = new Vector3( 164f, -288f, -20f );
            m_LeaderSkillText.transform.name = "LeaderSkillText";

            m_LeaderSkillText.SetCharacterSize( 10f );
            m_LeaderSkillText.SetAnchor( TextAnchor.MiddleLeft );
            m_LeaderSkillText.SetAlignment( TextAlignment.Center );
            m_LeaderSkillText.SetShadow( false );

            // m_BaseBG is still null here, so CreateObj creates the object at the given offset;
            // later calls with the same field would only swap the animation.
            CreateObj( ref m_BaseBG
                , "ssa/Menu/Unit/assets/unit_bace_anime_1_ssa"
                , new Vector3( 0f, 0f, 20f )
                );

            CreateObj( ref m_JintiParts
                , "ssa/Menu/Unit/assets/base_parts_anime_1_ssa"
                , new Vector3( 0f, 0f, +0.1f )
                );

            // The camp texts are right-anchored so that numbers of different widths end at the
            // same x.
            int jinti_param_num = (int)JintiParam.Max;
            m_JintiText = new MenuText[jinti_param_num];

            for( int i = 0; i < jinti_param_num; i++ )
            {
                m_JintiText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                m_JintiText[i].transform.parent = m_TopObj.transform;

                m_JintiText[i].SetAnchor( TextAnchor.MiddleRight );
                m_JintiText[i].SetAlignment( TextAlignment.Right );
                m_JintiText[i].SetShadow( false );
            }

            m_JintiText[(int)JintiParam.Life].gameObject.transform.localPosition = new Vector3( 310f, -1000f, -100f );//out pos
            m_JintiText[(int)JintiParam.Heal].gameObject.transform.localPosition = new Vector3( 530f, -1000f, -100f );//out pos

            // Fills the camp values from tmp_data for m_PartyId, which was set a few lines above.
            this.InitJintiParam();

            // Only containers are built here. The icon sprites, the parts animation and the arrow
            // sprites are created lazily by the first InitUnitList.
            m_UnitList = new Unit[5];

            for( int i = 0; i < 5; i++ )
            {
                m_UnitList[i] = new Unit();

                m_UnitList[i].m_UnitRoot = new GameObject( "UnitRoot" + i.ToString() );
                m_UnitList[i].m_UnitRoot.transform.parent = m_TopObj.transform;
                m_UnitList[i].m_UnitRoot.transform.localPosition = Vector3.zero;

                // The five text objects per slot are created now but stay unparented and unstyled
                // until CreateUnitListParam.
                m_UnitList[i].m_UnitParam = new MenuText[(int)UnitParamNum.Max];
                for( int j = 0; j < (int)UnitParamNum.Max; j++ )
                {
                    m_UnitList[i].m_UnitParam[j] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                }
            }

            // The first fill also creates every icon sprite, so it must precede
            // CreateUnitListParam.
            this.InitUnitList( party_id );
            this.CreateUnitListParam( party_id );
            this.InitUnitListParam( party_id );
        }

        /// <summary>
        /// Places the page at x = origin + party_id * 639 + offset_x with z 0. Since the root sits
        /// at -party * 639, page party_id lands at the screen origin: for party 2 the page is at
        /// origin + 1278 and the root at -1278. An offset_x of ±3195 (five pages of 639) moves a
        /// page one full cycle, which puts page 0 beside page 4 when wrapping. must_set forces a
        /// rebuild when the data changed but the party id did not.
        /// </summary>
        public void SetParty( int party_id, float offset_x = 0f, bool must_set = false ) {
            m_TopObj.transform.localPosition = new Vector3( GameDefine.SCREEN_ORIGIN_POS.x + party_id * 639 + offset_x, GameDefine.SCREEN_ORIGIN_POS.y );

            // The position update above always runs, even when the content refresh is skipped.
            if( party_id == m_PartyId && !must_set ) {
                return;
            }
            m_PartyId = party_id;

            // Sprites already exist after Init, so these calls only swap animations, texts and
            // visibility.
            this.InitUnitList( party_id );
            this.InitUnitListParam( party_id );

            this.InitJintiParam();
        }

        /// <summary>
        /// Camp life and heal come from tmp_data, so they reflect unsaved edits.
        /// </summary>
        private void InitJintiParam() {
            m_JintiText[(int)JintiParam.Life].SetText( PartyUnitManager.tmp_data.GetPartyCampHP( m_PartyId ).ToString() );
            m_JintiText[(int)JintiParam.Heal].SetText( PartyUnitManager.tmp_data.GetPartyCampHeal( m_PartyId ).ToString() );
        }

        //===============//
        private void InitUnitList( int party_id ) {
            // For each slot i, the entry whose m_UnitId equals i supplies the user pilot and trail
            // krieger ids. A slot with no entry, or a null list, keeps -1 for both ids and is
            // drawn as blank icons.
            List< PartyUnitData > tmp_data = PartyUnitManager.tmp_data.Get( party_id );

            List< T_user_has_pilot > user_has_pilot_list = UserHasPilotManager.Get();
            List< T_user_has_robot > user_has_robot_list = UserHasTrailKriegerManager.Get();

            for( int i = 0; i < 5; i++ )
            {
                // Vertical offset of the row. Slot 0 uses 0, slot 1 uses -220, and each later slot
                // adds -160: slot 2 is -380 and slot 4 is -220 + 3 * -160 = -700.
                float offset_y = 0f;
                if( i != 0 ) {
                    //0番目始め
                    offset_y += OFFSET_LEADER_TO_MEMBER;

                    //4番目までオフセット加算
                    offset_y += ( i - 1 ) * OFFSET_MEMBER_HEIGHT;
                }

                int unit_id = -1;
                int user_pilot_id = -1;
                int user_trail_krieger_id = -1;

                if( tmp_data != null )
                {
                    for( int j = 0; j < tmp_data.Count; j++ )
                    {
                        if( i == tmp_data[j].m_UnitId )
                        {
                            user_pilot_id = tmp_data[j].m_UserPilotId;
                            user_trail_krieger_id = tmp_data[j].m_UserTrailKriegerId;
                            break;
                        }
                    }
                }

                // Pilot icon anchor for this row. The trail krieger icon is placed relative to it
                // with the gap constants.
                Vector3 icon_offset = new Vector3( 280f, -200f + offset_y );

                T_user_has_pilot user_has_pilot = UserHasPilotManager.Get( user_pilot_id );
                T_user_has_robot user_has_robot = UserHasTrailKriegerManager.Get( user_trail_krieger_id );

                // A row counts as a best unit when both icons resolve and the pilot's id equals
                // RobotTable's best pilot id for that trail. It then gets the effect animation,
                // the alternate parts animation and the three arrows.
                bool is_best_unit = false;
                if( user_has_pilot != null && user_has_robot != null )
                {
                    is_best_unit = user_has_pilot.pilot_id == RobotTable.GetBestPilotId( user_has_robot.trail_id );
                }

                //pilot
                if( m_UnitList[i].m_PilotSprite == null )
                {
                    int max = (int)Icon.Max;
                    m_UnitList[i].m_PilotSprite = new MenuSprite[max];

                    for( int j = 0; j < max; j++ )
                    {
                        GameObject obj = MenuSceneBase.InstantiateMenuSsSprite();
                        obj.name = "Pilot" + (Icon)j;
                        obj.transform.parent = m_UnitList[i].m_UnitRoot.transform;
                        obj.transform.localPosition = icon_offset + new Vector3( 0f, 0f, j * -10f );
                        obj.layer = m_Layer;

                        m_UnitList[i].m_PilotSprite[j] = obj.GetComponent< MenuSprite >();
                        m_UnitList[i].m_PilotSprite[j].transform.localScale = new Vector3( 1f, 1f );
                    }
                }
                // Both the id and the looked-up record must be present; otherwise the slot falls
                // through to the blank icon branch.
                if( user_pilot_id != -1 && user_has_pilot != null )
                {
                    // The master rows hold ids as strings, so each is parsed with int.Parse before
                    // being passed to DrawIcon.
                    M_pilot_rarity master_pilot = PilotTable.Get( user_has_pilot.pilot_id, user_has_pilot.rarity );

                    //bg
                    DrawIcon.SetIconPilotBG( m_UnitList[i].m_PilotSprite[(int)Icon.Bg], false );

                    //face
                    DrawIcon.SetIconPilot( m_UnitList[i].m_PilotSprite[(int)Icon.Face]
                        , int.Parse( master_pilot.pilot_id ), int.Parse( user_has_pilot.rarity ) );

                    //frame
                    DrawIcon.SetIconFrameLargeGrade(
                        m_UnitList[i].m_PilotSprite[(int)Icon.Frame]
                        , int.Parse( master_pilot.rarity ), int.Parse( master_pilot.attr_id ), false
                    );

                    m_UnitList[i].m_PilotSprite[(int)Icon.Bg].SetRenderEnable( true );
                    m_UnitList[i].m_PilotSprite[(int)Icon.Face].SetRenderEnable( true );
                    m_UnitList[i].m_PilotSprite[(int)Icon.Frame].SetRenderEnable( true );

                    // The effect layer plays the card effect animation in a loop only for best
                    // units; otherwise it is hidden.
                    if( is_best_unit )
                    {
                        m_UnitList[i].m_PilotSprite[(int)Icon.Effect].ChangeAnime( "ssa/Menu/Unit/assets/card_eff_anime_1_ssa", 0 );
                        m_UnitList[i].m_PilotSprite[(int)Icon.Effect].Play( 0, -1, true );
                        m_UnitList[i].m_PilotSprite[(int)Icon.Effect].SetRenderEnable( true );
                    }
                    else
                    {
                        m_UnitList[i].m_PilotSprite[(int)Icon.Effect].SetRenderEnable( false );
                    }
                }
                else
                {
                    // Empty slot: only the background keeps a blank image, so it remains a touch
                    // target while the face, frame and effect layers are hidden.
                    DrawIcon.SetIconBlank( m_UnitList[i].m_PilotSprite[(int)Icon.Bg] );
                    m_UnitList[i].m_PilotSprite[(int)Icon.Face].SetRenderEnable( false );
                    m_UnitList[i].m_PilotSprite[(int)Icon.Frame].SetRenderEnable( false );

                    m_UnitList[i].m_PilotSprite[(int)Icon.Effect].SetRenderEnable( false );
                }

                // Only the Bg layer receives a collision, named "PilotIcon" + slot (for example
                // "PilotIcon3"). TouchBeganProc and TouchEndedProc strip the prefix to recover the
                // slot. IsCreatedCollision keeps this from running again on refresh.
                if( !m_UnitList[i].m_PilotSprite[(int)Icon.Bg].IsCreatedCollision() && m_TouchBeganProc != null )
                {
                    m_UnitList[i].m_PilotSprite[(int)Icon.Bg].m_TouchBeganProc = m_TouchBeganProc;
                    m_UnitList[i].m_PilotSprite[(int)Icon.Bg].m_TouchMovedProc = m_TouchMovedProc;
                    m_UnitList[i].m_PilotSprite[(int)Icon.Bg].m_TouchEndedProc = m_TouchEndedProc;
                    m_UnitList[i].m_PilotSprite[(int)Icon.Bg].CreateCollision( PILOT_COL + i.ToString() );
                }

                //trail_krieger
                if( m_UnitList[i].m_TrailKriegerSprite == null )
                {
                    int max = (int)Icon.Max;
                    m_UnitList[i].m_TrailKriegerSprite = new MenuSprite[max];

                    for( int j = 0; j < max; j++ )
                    {
                        GameObject obj = MenuSceneBase.InstantiateMenuSsSprite();
                        obj.name = "TrailKrieger" + (Icon)j;
                        obj.transform.parent = m_UnitList[i].m_UnitRoot.transform;
                        // The trail krieger icon sits 114 left of and 34 above the pilot icon,
                        // with the same z stacking per layer.
                        obj.transform.localPosition = icon_offset + new Vector3( OFFSET_PILOT_TRAIL_GAP_W, OFFSET_PILOT_TRAIL_GAP_H, j * -10f );
                        obj.layer = m_Layer;

                        m_UnitList[i].m_TrailKriegerSprite[j] = obj.GetComponent< MenuSprite >();
                        m_UnitList[i].m_TrailKriegerSprite[j].transform.localScale = new Vector3( 1f, 1f );
                    }
                }
                if( user_trail_krieger_id != -1 && user_has_robot != null )
                {
                    // The robot master row is looked up by the parsed trail id, and its own id,
                    // rarity and attribute are parsed again for drawing.
                    M_robot master_robot = RobotTable.Get( int.Parse( user_has_robot.trail_id ) );

                    //bg
                    DrawIcon.SetIconTrailBG( m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg], false );

                    //face
                    DrawIcon.SetIconTrail( m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Face]
                        , int.Parse( master_robot.id ) );

                    //frame
                    DrawIcon.SetIconFrameSmallGrade(
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Frame]
                        , int.Parse( master_robot.rarity ), int.Parse( master_robot.attr_id ), false, false
                        );

                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg].SetRenderEnable( true );
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Face].SetRenderEnable( true );
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Frame].SetRenderEnable( true );

                    // The Cover1 layer shows a raid marker only when RaidAttackerManager returns a
                    // main raid entry for this trail id; otherwise it is hidden.
                    T_raid_killer main_raid_killer = RaidAttackerManager.GetMainRaid( int.Parse(user_has_robot.trail_id) );
                    if (main_raid_killer != null) {
                        DrawIcon.SetIconRaidAttacker( m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Cover1], false, int.Parse( main_raid_killer.boss_category_id ) );
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Cover1].SetRenderEnable( true );
                    } else {
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Cover1].SetRenderEnable( false );
                    }

                    if( is_best_unit )
                    {
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Effect].ChangeAnime( "ssa/Menu/Unit/assets/card_eff_anime_1_ssa", 0 );
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Effect].Play( 0, -1, true );
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Effect].SetRenderEnable( true );
                    }
                    else
                    {
                        m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Effect].SetRenderEnable( false );
                    }
                }
                else
                {
                    // Unlike the pilot branch, Cover1 is hidden here too, because only trail icons
                    // use that layer.
                    DrawIcon.SetIconBlank( m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg] );
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Face].SetRenderEnable( false );
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Frame].SetRenderEnable( false );

                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Effect].SetRenderEnable( false );
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Cover1].SetRenderEnable( false );
                }
                if( !m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg].IsCreatedCollision() && m_TouchBeganProc != null )
                {
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg].m_TouchBeganProc = m_TouchBeganProc;
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg].m_TouchMovedProc = m_TouchMovedProc;
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg].m_TouchEndedProc = m_TouchEndedProc;
                    m_UnitList[i].m_TrailKriegerSprite[(int)Icon.Bg].CreateCollision( TRAIL_COL + i.ToString() );
                }

                // CreateObj makes the row's parts object only on the first call and sets its
                // position then, so offset_y is applied once. Later calls just switch between the
                // normal and best-unit animations, and the best-unit one is played in a loop.
                if( !is_best_unit )
                {
                    CreateObj( ref m_UnitList[i].m_UnitPartsAnime,
                        "ssa/Menu/Unit/assets/unit_parts_anime_1_ssa",
                        new Vector3( 0, offset_y, +0.1f )
                    );
                }
                else
                {
                    CreateObj( ref m_UnitList[i].m_UnitPartsAnime,
                        "ssa/Menu/Unit/assets/unit_parts2_anime_1_ssa",
                        new Vector3( 0, offset_y, +0.1f )
                    );
                    m_UnitList[i].m_UnitPartsAnime.GetComponent<MenuSprite>().Play( 0, -1, true );
                }

                //best unit arrow
                if( m_UnitList[i].m_BestUnitSprite == null )
                {
                    int max = 3;
                    m_UnitList[i].m_BestUnitSprite = new MenuSprite[max];

                    float start_arrow_x = 217.0f + 243.0f;
                    for( int j = 0; j < max; j++ )
                    {
                        GameObject bg_arrow = MenuSceneBase.InstantiateMenuSsSprite();

                        bg_arrow.name = "BestUnit" + i + "Arrow" + j;

                        bg_arrow.transform.parent = m_UnitList[i].m_UnitRoot.transform;   

                        bg_arrow.transform.localPosition = new Vector3( start_arrow_x, -150 - ( j*34 ) + offset_y, 0 );

                        MenuSprite menu_bg_arrow = bg_arrow.GetComponent<MenuSprite>();
                        menu_bg_arrow.ChangeAnime("ssa/Menu/Unit/assets/arrow_up_anime_1_ssa", 0);

                        m_UnitList[i].m_BestUnitSprite[j] = menu_bg_arrow;
                    }                            
                }

                // The arrows are shown and looped only for best units; otherwise they are hidden
                // every refresh.
                for( int j = 0; j < 3; j++ )
                {
                    if(is_best_unit)
                    {
                        m_UnitList[i].m_BestUnitSprite[j].Play(0, -1, true);
                        m_UnitList[i].m_BestUnitSprite[j].SetRenderEnable(true);
                    }
                    else
                    {
                        m_UnitList[i].m_BestUnitSprite[j].SetRenderEnable(false);
                    }
                }
                
            }
        }

        /// <summary>
        /// Parents each stat text under the row's parts object so the texts follow its offset_y.
        /// This needs m_UnitPartsAnime, so it runs after the first InitUnitList. The positions
        /// below are local to that object, so each row shares the same coordinates.
        /// </summary>
        private void CreateUnitListParam( int party_id ) {

            for( int i = 0; i < 5; i++ )
            {
                for( int j = (int)UnitParamNum.Life; j < (int)UnitParamNum.Max; j++ )
                {
                    m_UnitList[i].m_UnitParam[j].transform.parent = m_UnitList[i].m_UnitPartsAnime.transform;
                    m_UnitList[i].m_UnitParam[j].transform.localScale = new Vector3( 0.95f, 1.0f, 1.0f );

                    MenuSceneBase.SetLayer( m_UnitList[i].m_UnitParam[j].gameObject, m_Layer );

                    m_UnitList[i].m_UnitParam[j].SetAnchor( TextAnchor.MiddleRight );
                    m_UnitList[i].m_UnitParam[j].SetCharacterSize( 10f );
                    m_UnitList[i].m_UnitParam[j].SetAlignment( TextAlignment.Right );
                    m_UnitList[i].m_UnitParam[j].SetShadow( false );
                }

                // Life, attack and speed form a right-aligned column at x 534, spaced 34 apart;
                // the two level texts sit near the pilot and trail krieger icons.
                m_UnitList[i].m_UnitParam[(int)UnitParamNum.Life].gameObject.transform.localPosition = new Vector3( 534f, -149f, -20f );
                m_UnitList[i].m_UnitParam[(int)UnitParamNum.Attack].gameObject.transform.localPosition = new Vector3( 534f, -183f, -20f );
                m_UnitList[i].m_UnitParam[(int)UnitParamNum.Speed].gameObject.transform.localPosition = new Vector3( 534f, -217f, -20f );
                m_UnitList[i].m_UnitParam[(int)UnitParamNum.PilotLevel].gameObject.transform.localPosition = new Vector3( 232f, -247f, -20f );
                m_UnitList[i].m_UnitParam[(int)UnitParamNum.TrailKriegerLevel].gameObject.transform.localPosition = new Vector3( 282f, -130f, -20f );
            }
        }

        /// <summary>
        /// Fills the stat, level and leader skill texts for party_id. Slots are matched by m_UnitId
        /// as in InitUnitList, and any missing id leaves its texts empty.
        /// </summary>
        private void InitUnitListParam( int party_id ) {

            PartyUnitData[] tmp_data = PartyUnitManager.tmp_data.Get( party_id ).ToArray();

            List< T_user_has_pilot > user_has_pilot_list = UserHasPilotManager.Get();
            List< T_user_has_robot > user_has_robot_list = UserHasTrailKriegerManager.Get();

            for( int i = 0; i < 5; i++ )
            {
                int user_pilot_id = -1;
                int user_trail_krieger_id = -1;

                if( tmp_data != null )
                {
                    if( i < 5 )
                    {
                        for( int j = 0; j < tmp_data.Length; j++ )
                        {
                            if( i == tmp_data[j].m_UnitId )
                            {
                                user_pilot_id = tmp_data[j].m_UserPilotId;
                                user_trail_krieger_id = tmp_data[j].m_UserTrailKriegerId;
                                break;
                            }
                        }
                    }
                }

                // Combined stats need both the pilot and the trail krieger; with either one
                // missing, all five texts of the slot are cleared, and the level sections below
                // may refill one of them.
                if( user_pilot_id != -1 && user_trail_krieger_id != -1 )
                {
                    ParamCalc.Param param = ParamCalc.GetUnitParam( user_pilot_id, user_trail_krieger_id );

                    m_UnitList[i].m_UnitParam[(int)UnitParamNum.Life].SetText( ( (int)param.life ).ToString() );
                    m_UnitList[i].m_UnitParam[(int)UnitParamNum.Attack].SetText( ( (int)param.attack ).ToString() );
                    m_UnitList[i].m_UnitParam[(int)UnitParamNum.Speed].SetText( ( (int)param.speed ).ToString() );

                    int log = 0;
                    int comp_log = 0;
                    float comp_ofs = 0f;

                    // (int)Math.Log10 gives digits minus one. The largest of the three sets
                    // comp_log, and each digit below five moves the arrows 9 to the right. For
                    // example, life 12345, attack 850 and speed 60 give comp_log 4, so x = 460. A
                    // largest value of 4 digits gives comp_log 3, so x = 469. When comp_log stays
                    // 0, x falls back to 460.
                    log = (int)Math.Log10( param.life );
                    if( log > comp_log ) {
                        comp_log = log;
                    }
                    log = (int)Math.Log10( param.attack );
                    if( log > comp_log ) {
                        comp_log = log;
                    }
                    log = (int)Math.Log10( param.speed );
                    if( log > comp_log ) {
                        comp_log = log;
                    }
                    if( comp_log != 0 ) {
                        comp_ofs = 460f+(4 - comp_log) * 9f;
                    }
                    else
                    {
                        comp_ofs = 460f ;
                    }
					
					// Only x is replaced; each arrow keeps the y assigned when it was created.
					if( m_UnitList[i].m_BestUnitSprite != null )
					{
						Vector3 pos = Vector3.zero;
						//1
						pos = m_UnitList[i].m_BestUnitSprite[0].transform.localPosition;
						pos.x = comp_ofs ;
						m_UnitList[i].m_BestUnitSprite[0].transform.localPosition = pos;
						//2
						pos = m_UnitList[i].m_BestUnitSprite[1].transform.localPosition;
						pos.x = comp_ofs ;
						m_UnitList[i].m_BestUnitSprite[1].transform.localPosition = pos;
						//3
						pos = m_UnitList[i].m_BestUnitSprite[2].transform.localPosition;
						pos.x = comp_ofs ;
						m_UnitList[i].m_BestUnitSprite[2].transform.localPosition = pos;
						
					}
                }
                else
                {
                    // Clearing also empties both level texts; the pilot or trail krieger section
                    // below rewrites its own level if that id is set.
                    for( int j = (int)UnitParamNum.Life; j < (int)UnitParamNum.Max; j++ )
                    {
                        m_UnitList[i].m_UnitParam[j].SetText( string.Empty );
                    }
                }
            
                //レベル
                //pilot
                if( user_pilot_id != -1 )
                {
                    T_user_has_pilot user_has_pilot = UserHasPilotManager.Get( user_pilot_id );
                    // Levels below 10 get two spaces after "Lv" so that one-digit and two-digit
                    // levels take similar width: level 7 gives "Lv  7" and level 12 gives "Lv12".
                    string level = "Lv";
                    int lv = int.Parse( user_has_pilot.level );
                    if( lv < 10 ) {
                        level += "  ";
                    }
                    level += lv.ToString();
                    m_UnitList[i].m_UnitParam[(int)UnitParamNum.PilotLevel].SetText( level );

                        M_pilot_rarity master_pilot = PilotTable.Get( user_has_pilot.pilot_id, user_has_pilot.rarity );

                        // Yellow marks a pilot at or above its master max_level; white is set
                        // otherwise, so a reused text never keeps a stale colour.
                        if( master_pilot != null && ( lv >= int.Parse( master_pilot.max_level ) ) ) {
                            m_UnitList[i].m_UnitParam[(int)UnitParamNum.PilotLevel].SetColor( new Color( 1f, 1f, 0f ) );
                        }
                        else {
                            m_UnitList[i].m_UnitParam[(int)UnitParamNum.PilotLevel].SetColor( Color.white );
                        }
                }

                //trail_krieger
                if( user_trail_krieger_id != -1 )
                {
                    T_user_has_robot user_has_robot = UserHasTrailKriegerManager.Get( user_trail_krieger_id );
                    string level = "Lv";
                    int lv = int.Parse( user_has_robot.trail_level );
                    if( lv < 10 ) {
                        level += "  ";
                    }
                    level += lv.ToString();
                    m_UnitList[i].m_UnitParam[(int)UnitParamNum.TrailKriegerLevel].SetText( level );

                        // The same rule applies to the trail krieger, using
                        // UserHasTrailKriegerManager.GetMaxLevel as the limit.
                        if( lv >= UserHasTrailKriegerManager.GetMaxLevel( user_has_robot ) ) {
                            m_UnitList[i].m_UnitParam[(int)UnitParamNum.TrailKriegerLevel].SetColor( new Color( 1f, 1f, 0f ) );
                        }
                        else {
                            m_UnitList[i].m_UnitParam[(int)UnitParamNum.TrailKriegerLevel].SetColor( Color.white );
                        }
                }
            }

            //リーダーアビリティ名
            T_user_has_pilot user_has_pilot_leader = UserHasPilotManager.Get( PartyUnitManager.tmp_data.GetLeaderUserPilotId( party_id ) );
            // The leader skill name comes from the party's leader pilot. If the pilot or its
            // master row is missing, the text is emptied.
            if( user_has_pilot_leader != null )
            {
                M_pilot_rarity master_pilot = PilotTable.Get( int.Parse(user_has_pilot_leader.pilot_id) , int.Parse(user_has_pilot_leader.rarity) );

                if( master_pilot != null )
                {
                    m_LeaderSkillText.SetText( PilotSkillTable.GetSkillName( master_pilot.leader_skill_id, user_has_pilot_leader.rarity ) );
                }
                else
                {
                    m_LeaderSkillText.SetText( string.Empty );
                }
            }
            else
            {
                m_LeaderSkillText.SetText( string.Empty );
            }
        }

        //===============//
        private MenuSprite CreateObj( ref GameObject obj, string ssa_path, Vector3 ofs, bool is_root_child = true, int loop = 0, int layer = -1 ) {
            if( obj == null ) {
                obj = MenuSceneBase.InstantiateMenuSsSprite();
                obj.transform.parent = m_TopObj.transform;
                obj.transform.localPosition = ofs;
            }

            MenuSprite sprite = obj.GetComponent< MenuSprite >();
            sprite.ChangeAnime( ssa_path, loop );

            if( layer == -1 ) {
                MenuSceneBase.SetLayer( obj, m_Layer );
            } else {
                MenuSceneBase.SetLayer( obj, layer );
            }

            return sprite;
        }

        //===============//
        public void Destroy() {
            // Destroying m_TopObj also removes every sprite and text parented under it.
            UnityEngine.GameObject.Destroy( m_TopObj );
        }

        //===============//
        private void IconTouchBeganProc( MenuSpriteBase sprite ) {
            this.IconTouchBegan( sprite );
        }
        /// <summary>
        /// An even idx is a pilot and an odd one a trail krieger; idx / 2 gives the slot. All
        /// layers of that icon scale to 1.2 together: idx 5 enlarges the trail krieger icon of slot
        /// 2.
        /// </summary>
        public void IconTouchBeganCall( int idx ) {

            if( idx % 2 == 0 )//pilot
            {
                idx /= 2;
                foreach( MenuSpriteBase b in m_UnitList[idx].m_PilotSprite ) {
                    this.IconTouchBegan( b );
                }
            }
            else
            {
                idx /= 2;
                foreach( MenuSpriteBase b in m_UnitList[idx].m_TrailKriegerSprite ) {
                    this.IconTouchBegan( b );
                }
            }
        }
        private void IconTouchBegan( MenuSpriteBase sprite ) {
            sprite.transform.localScale = new Vector3( 1.2f, 1.2f );
        }

        //===============//
        private void IconTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
            this.IconTouchEnded( sprite );
        }
        /// <summary>
        /// Uses the same decoding as IconTouchBeganCall and restores every layer of the icon to
        /// scale 1.
        /// </summary>
        public void IconTouchEndedCall( int idx ) {

            if( idx % 2 == 0 )//pilot
            {
                idx /= 2;
                foreach( MenuSpriteBase b in m_UnitList[idx].m_PilotSprite ) {
                    this.IconTouchEnded( b );
                }
            }
            else
            {
                idx /= 2;
                foreach( MenuSpriteBase b in m_UnitList[idx].m_TrailKriegerSprite ) {
                    this.IconTouchEnded( b );
                }
            }
        }
        private void IconTouchEnded( MenuSpriteBase sprite ) {
            sprite.transform.localScale = new Vector3( 1f, 1f );
        }
    }

    /**
     * ユニットデータクラス
     */
    private class Unit
    {
        /// <summary>
        /// Row container; every sprite and text of the slot, except the parts object, hangs under
        /// it.
        /// </summary>
        public GameObject m_UnitRoot;
        public MenuSprite[] m_PilotSprite;
        public MenuSprite[] m_TrailKriegerSprite;
        /// <summary>
        /// Created by Party.CreateObj under the page's top object, not under m_UnitRoot. The stat
        /// texts are parented to it.
        /// </summary>
        public GameObject m_UnitPartsAnime;

        /// <summary>
        /// The three best-unit arrow sprites, which are null until the first InitUnitList.
        /// </summary>
        public MenuSprite[] m_BestUnitSprite;

        public MenuText[] m_UnitParam;
        public Unit()
        {
            m_PilotSprite = null;
            m_TrailKriegerSprite = null;
            m_UnitPartsAnime = null;
        }
    }


    /**
     * ステート
    */
    private enum Phase {
        /*
         * 01:IN
         */
        In,

        /*
         * 02:メインループ
         */
        Update,

        /*
         * 04:詳細表示初期化
         */
        DetailInit,

        /*
         * 05:詳細表示アップ
         */
        Detail,

        /*
         * 06:コンポジットパラメータ表示
         */
        CompositeView,

        /*
         * 07:パーティ変更ページスクロール
         */
        PartyChangeScroll,

        /*
         * 08:パーティ変更ページ矢印
         */
        PartyChangeArrow,

        /*
         * 09:編成終了ダイアログ表示
         */
        OutDialog,
        /*
         * 10:OUT
         */
        Out,

        /*
         * 11:EXIT
         */
        Exit,

        /*
         * 12:一時待機
         */
        Wait,
    }

    /**
     * 本体
    */
    private const TouchIndex   TouchUnitMax = TouchIndex.PartyChangeArrow_Left;

    /// <summary>
    /// Collision name prefixes for the pilot and trail icons. A slot number is appended on creation
    /// and parsed back in the touch handlers.
    /// </summary>
    private const string       PILOT_COL = "PilotIcon";
    private const string       TRAIL_COL = "TrailIcon";
    private const int          OFFSET_SCROLL_ALL = 0;
    /// <summary>
    /// Row spacing used by InitUnitList: -220 from the leader to the first member, then -160 for
    /// each further member.
    /// </summary>
    private const int          OFFSET_LEADER_TO_MEMBER = -220;
    private const int          OFFSET_MEMBER_HEIGHT = -160;
    /// <summary>
    /// Offset of the trail krieger icon from the pilot icon in the same row.
    /// </summary>
    private const int          OFFSET_PILOT_TRAIL_GAP_W = -114;
    private const int          OFFSET_PILOT_TRAIL_GAP_H = 34;
    private const int          SCROLL_HEIGHT = 1350;
    /// <summary>
    /// Shared duration for fades, the black plate and swipe tweens; CheckSelectPartyChange also
    /// uses it as the tween wait time.
    /// </summary>
    private const float        MOVE_SEC = 0.2f;
    /// <summary>
    /// Name of the 550 by 900 touch rect that UpdateSideScroll polls to detect swipes.
    /// </summary>
    private const string       SELECT_PARTY_COLLISION = "SelectPartyCollision";

	private Unit[]             m_UnitList = null;
    
	private GameObject         m_SelectPartyRoot = null;

	/// <summary>
	/// Main shows m_PartyId and carries the touch handlers. Sub carries none, so its icons get no
	/// collisions; it only shows the neighbouring or previous party during drags and page changes.
	/// </summary>
	private Party              m_SelectPartyMain = null;
	private Party              m_SelectPartySub = null;

	private GameObject         m_ObjRoot;
    private GameObject         m_ItemRoot;
    private GameObject         m_JintiParts;
    private GameObject         m_JintiIcon;
    private GameObject         m_BaseBG;
    private GameObject         m_PageLeftArrow;
    private GameObject         m_PageRightArrow;

    private MenuScroll         m_MenuScroll;
    private Vector2            m_OriginalOfs;
    private Vector2            m_OriginalSize;

    private int                m_Layer;
	/// <summary>
	/// Not read by the shown code.
	/// </summary>
	private float              m_ScrollPosY;
	private int                m_TouchItemIndex;
    /// <summary>
    /// Encoded idx * 2 + (0 or 1) of the icon pressed, or -1. Together with m_TouchStartTime it
    /// drives the long-press detail view and tells TouchEndedProc whether a tap is still valid.
    /// </summary>
    private int                m_TouchStartItemIndex;
    private float              m_TouchStartTime;

    /// <summary>
    /// Current party index 0..4; m_PartyIdOld keeps the one being left during page changes.
    /// </summary>
    private int                m_PartyId;
    private int                m_PartyIdOld;
    /// <summary>
    /// Counts objects made by the outer CreateObj with is_root_child true, and is passed as the
    /// item count to ListItemIn and ListItemOut.
    /// </summary>
    private int                m_RootChildCnt;
    /// <summary>
    /// Swipe tracking: whether a touch began on the swipe rect, whether it has passed the 10 unit
    /// move threshold, its start time and position, and the current drag vector.
    /// </summary>
    private bool               m_IsTouchPartyFrame;
    private bool               m_IsTouchPartyFrameMove;
    private float              m_TouchPartyFrameStartTime;
    private Vector2            m_TouchStartPos;
    private Vector2            m_TouchTrans;

	/// <summary>
	/// When m_PartyMoveTween is true, iTween moves the root and the scroll phase only waits
	/// m_PartyMoveTweenTime. Otherwise the phase moves the root itself at m_PartyMoveTrans units
	/// per second, scaled by m_PartyMoveScrollDec near the target.
	/// </summary>
	private bool               m_PartyMoveTween;
	private float              m_PartyMoveTweenTime;
    private float              m_PartyMoveTrans;
    private float              m_PartyMoveTimer;
    private float              m_PartyMoveScrollDec;

    private MenuSprite         m_EnterSprite;
    /// <summary>
    /// m_IsEnter is set by the finish button and m_IsReturn by the return button; OutDialog uses
    /// m_IsReturn to choose between the finish path and the return path.
    /// </summary>
    private bool               m_IsEnter;
    private bool               m_IsReturn;
    private MenuSprite         m_PageSprite;
    private MenuSprite         m_CompButtonSprite;

    private GameObject         m_CompRoot;
    private MenuSprite         m_CompBaseSprite;
    private MenuSprite         m_CompSkillSprite;
    private MenuSprite         m_CompTypeAttackSprite;
    private MenuSprite         m_CompParamSprite;
    private MenuText[]         m_CompParam;

    private StatusViewBase     m_StatusViewBase;

    /// <summary>
    /// Set by a long press: whether the detail view is for a pilot and which user record it shows.
    /// </summary>
    private bool               m_StatusPilot;
    private int                m_StatusUserId;

    /// <summary>
    /// Target state once Exit runs. It stays None unless a tap chose Unit_PartySelect or the Out
    /// phase read the back state.
    /// </summary>
    private MenuSceneMain.MenuState m_NextState;

    /// <summary>
    /// Full-screen translucent plate shown behind dialogs by SetBlackOut.
    /// </summary>
    private ColorPlate         m_BlackPlate;

    /**
     * コンストラクタ
     */
    public MenuStateUnit_Party(MenuSceneMain parent) : base(parent) {
    }

    /**
     * 初期化処理
     */

    public override Command CreateCommand(string type, bool press, int val = 0) {
        // Enum.Parse throws for a name that is not a CMD_TYPE member; the int value of the parsed
        // member becomes the command type.
        CMD_TYPE type_enum = (CMD_TYPE)Enum.Parse( typeof( CMD_TYPE ), type );
        return new Command( press, (int)type_enum, val );
    }

    /// <summary>
    /// Returns true when the command was handled. The press and release of each command map to the
    /// same began and ended paths used by the touch callbacks.
    /// </summary>
    public override bool ExecCommand(Command command) {
        switch( (CMD_TYPE)command.type ) {
        case CMD_TYPE.SELECT_PILOT:
            {
                if( command.press ) {
                    if( GetPhase() != (int)Phase.Update ) {
                        return false;
                    }
                    // A press is accepted only in the Update phase. A release always reaches
                    // TouchEnded, which restores the icon scale before checking the phase itself.
                    return this.TouchBegan( command.val, true );
                }
                else {
                    this.TouchEnded( command.val, true, TouchScreen.TouchState.Ended );
                    return true;
                }
            }
        case CMD_TYPE.FINISH:
            {
                if( command.press ) {
                    return this.EnterBegan();
                }
                else {
                    return this.EnterEnded( TouchScreen.TouchState.Ended );
                }
            }
        // Acts on release only, filling the current party via SetTutorialParty with command.val as
        // the unit count.
        case CMD_TYPE.AUTO_SET:
            {
                if( command.press ) {
                    return true;
                }
                this.SetTutorialParty( command.val );
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the whole screen. The object roots come first, then the party id is resolved, then
    /// the pages, arrows, finish button, black plate and composite widgets. It ends by fading the
    /// menu in and starting the In phase.
    /// </summary>
    public override void Init()
    {
        m_ParentScene.SetReturnObjRenderEnable( true );
        m_ParentScene.SetReturnObjPos( true );

        CircleMenu.Instance.SetVisible( true );
        CircleMenu.Instance.SetEnable( true );

        StatusMenu status_menu_in = StatusMenu.Instance;

        if( status_menu_in.GetView() != StatusMenu.VIEW.CLOSE_DONE ) {
            status_menu_in.SetUpdateVisible( StatusMenu.VIEW.CLOSE );
        }
        status_menu_in.SetTitleID( StatusMenu.TITLE_ID.BLANK );

        m_ObjRoot = new GameObject( "Unit_PartyObjRoot" );
        m_ItemRoot = new GameObject( "Unit_PartyItemRoot" );
        m_ItemRoot.transform.parent = m_ObjRoot.transform;
        m_ItemRoot.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;

        // パーティ切り替え用SS
        m_SelectPartyRoot = new GameObject( "Unit_PartySideScrollRoot" );
        m_SelectPartyRoot.transform.parent = m_ObjRoot.transform;

        m_CompRoot = new GameObject( "CompositeParamObjTop" );
        m_CompRoot.transform.parent = m_ObjRoot.transform;

        SetPhase( (int)Phase.In );

        m_Layer = MenuSceneBase.GetLayerScrollMenu( );

        m_TouchItemIndex = -1;
        m_TouchStartItemIndex = -1;
        m_TouchStartTime = -1f;

        // A party index handed over by another state (TouchEnded sets it before going to
        // Unit_PartySelect) takes priority over the saved active team index.
        if( m_ParentScene.ContainsTakeStateParam( "SelectParty" ) )
        {
            m_PartyId = m_ParentScene.GetTakeIntStateParam( "SelectParty" );
        }
        else
        {
            m_PartyId = int.Parse( PartyUnitManager.active_team_index );
        }

        m_PartyIdOld = m_PartyId;
        Debug.Log("PartyId"+m_PartyId);
        // The temporary copy is made only when not coming back from Unit_PartySelect. Edits made
        // there therefore survive the round trip, because the Out phase skips pasting when heading
        // to that state.
        if( m_ParentScene.GetPrevState() != MenuSceneMain.MenuState.Unit_PartySelect ){
            Debug.Log("TempCopyBaseData");
            PartyUnitManager.TempCopyBaseData();
        }

        m_NextState = MenuSceneMain.MenuState.None;

        m_RootChildCnt = 0;

        //===============//
        status_menu_in.SetTitleID( StatusMenu.TITLE_ID.UNIT_PARTY );

        this.InitPartyIdTopic();

        //Page
        GameObject page_obj = new GameObject("PageRoot");
        page_obj.transform.localPosition = Vector3.zero ;
        page_obj.transform.parent = m_ObjRoot.transform;

        // Five page dots spaced 25 apart and centred: page_ofs_x = 4 * 25 * -0.5 = -50, so the
        // dots sit at x -50, -25, 0, 25 and 50. The highlighted dot goes to -50 + m_PartyId * 25,
        // which UpdatePage repeats after each page change.
        const int MAX_PAGE = 5;
        float page_ofs_x = (MAX_PAGE-1)*25f*-0.5f;
        for( int i = 0; i < MAX_PAGE ; i++ ){
            //off
            GameObject page_off_obj = MenuSceneBase.InstantiateMenuSsSprite();
            page_off_obj.transform.parent = page_obj.transform;
            MenuSprite page_off_sprite = page_off_obj.GetComponent<MenuSprite>();
            page_off_sprite.ChangeAnime( "ssa/Dialog/assets/page_icon_off_ssa", 1 );
            page_off_sprite.transform.localPosition = new Vector3(  page_ofs_x+(i*25f), 496f , -100 );
        }

        {
            //on
            GameObject page_on_obj = MenuSceneBase.InstantiateMenuSsSprite();
            page_on_obj.transform.parent = page_obj.transform;
            m_PageSprite = page_on_obj.GetComponent<MenuSprite>();
            m_PageSprite.ChangeAnime( "ssa/Dialog/assets/page_icon_on_ssa", 1 );
            m_PageSprite.transform.localPosition = new Vector3(  page_ofs_x+(m_PartyId*25f), 496f , -110f );
        }

        TouchCollisionManager manager = TouchCollisionManager.Instance;
        // Invisible rect on m_ObjRoot that UpdateSideScroll polls for Began and Moved states to
        // run the swipe.
        manager.CreateCollisionRect(
            m_ObjRoot,
            SELECT_PARTY_COLLISION,
            new Vector2( 0f, 0f ),
            new Vector2( 550f, 900f )
        );

        m_IsTouchPartyFrame = false;
        m_IsTouchPartyFrameMove = false;
        m_TouchPartyFrameStartTime = 0f;
        m_TouchStartPos = Vector2.zero;
        m_TouchTrans = Vector2.zero;
        m_PartyMoveTween = false;
        m_PartyMoveTweenTime = 0f;
        m_PartyMoveTrans = 0f;
        m_PartyMoveTimer = 0f;
        m_PartyMoveScrollDec = 0f;

        // Shifts the root so that a page placed at m_PartyId * 639 by SetParty lands on the screen
        // origin.
        m_SelectPartyRoot.transform.localPosition = new Vector3( -( m_PartyId * 639 ), 0f, 0f );

        m_SelectPartyMain = new Party();
        m_SelectPartySub = new Party();
        // Main page x starts at origin + (m_PartyId - 1) * 639 with z -20; the sub page is placed
        // 639 further left.
        Vector3 party_main_pos = new Vector3( GameDefine.SCREEN_ORIGIN_POS.x + ( m_PartyId - 1 ) * 639, GameDefine.SCREEN_ORIGIN_POS.y, -20f );
        Vector3 party_main_scale = new Vector3( 1f, 1f);
        int party_main_layer = LayerMask.NameToLayer( "UI" );

        // The handlers must be in place before Init, because Init builds the icon collisions only
        // when m_TouchBeganProc is set.
        m_SelectPartyMain.m_TouchBeganProc = this.TouchBeganProc;
        m_SelectPartyMain.m_TouchMovedProc = this.TouchMovedProc;
        m_SelectPartyMain.m_TouchEndedProc = this.TouchEndedProc;

        m_SelectPartyMain.Init( "SelectPartyMain", m_SelectPartyRoot, m_PartyId, party_main_pos, party_main_scale, party_main_layer );

        party_main_pos -= new Vector3( 639f, 0f );
        // m_PartyIdOld equals m_PartyId at this point, so both pages start on the same party.
        m_SelectPartySub.Init( "SelectPartySub", m_SelectPartyRoot, m_PartyIdOld, party_main_pos, party_main_scale, party_main_layer );

        // Runs the list-out animation on the page root with TouchUnitMax (10) items, toward the
        // right, with a step of 0.001.
        this.ListItemOut( m_SelectPartyRoot, (int)TouchUnitMax, DIR.RIGHT, 0.001f, false, false, true, -1f );//ボタン群のアニメ()

        int layer = LayerMask.NameToLayer( "UI" );
        MenuSprite sprite;

        //左ページ送り矢印
        sprite = this.CreateObj( ref m_PageLeftArrow, "ssa/Dialog/assets/arrow_L_ssa", new Vector3( 20f, -540f, -150f ), false, 0, layer );
        m_PageLeftArrow.transform.parent = m_ObjRoot.transform;
        // The touch handlers play ranges 10–14 on press and 15–19 on release on this same sprite.
        sprite.Play( 0 , 9 , true );
        sprite.CreateCollision( "arrow_L" );
        sprite.m_TouchBeganProc = this.LeftArrowTouchBeganProc;
        sprite.m_TouchEndedProc = this.LeftArrowTouchEndedProc;

        //右ページ送り矢印
        sprite = this.CreateObj( ref m_PageRightArrow ,"ssa/Dialog/assets/arrow_R_ssa", new Vector3( 620f, -540f, -150f ), false, 0, layer );
        m_PageRightArrow.transform.parent = m_ObjRoot.transform;
        sprite.Play( 0 , 9 , true );
        sprite.CreateCollision( "arrow_R" );
        sprite.m_TouchBeganProc = this.RightArrowTouchBeganProc;
        sprite.m_TouchEndedProc = this.RightArrowTouchEndedProc;

        //決定ボタン
        GameObject obj = MenuSceneBase.InstantiateMenuSsSprite();
        obj.transform.parent = m_ObjRoot.transform;
        m_EnterSprite = obj.GetComponent < MenuSprite >();
        m_EnterSprite.SetPlayAtStart( false );
        m_EnterSprite.ChangeAnime( "ssa/Menu/Common/assets/button_comp_ssa", 1 );
        m_EnterSprite.Stop( 0 );
        m_EnterSprite.transform.localPosition = new Vector3( GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y + 110f, 0f );
        m_EnterSprite.CreateCollision( "UnitEnter" );
        m_EnterSprite.m_TouchBeganProc = this.EnterBeganProc;
        m_EnterSprite.m_TouchEndedProc = this.EnterEndedProc;
        m_IsEnter = false;

        //Black
        m_BlackPlate = ColorPlate.Create( m_ObjRoot, "ColorPlate" );
        m_BlackPlate.SetPosition( new Vector3( 0f, 0f, -780 ) );
        m_BlackPlate.SetSize( 649f, 1146f );
        m_BlackPlate.SetColor( new Color( 0, 0, 0, 0.8f ) );
        m_BlackPlate.gameObject.layer = LayerMask.NameToLayer( "Top" );
        m_BlackPlate.SetVisible( false );

        //--------------//

        //--------------//
        //コンポジットパラメータ表示
        //リーダースキルボタン
        obj = MenuSceneBase.InstantiateMenuSsSprite();
        obj.transform.parent = m_CompRoot.transform;
        m_CompSkillSprite = obj.GetComponent< MenuSprite >();
        m_CompSkillSprite.SetPlayAtStart( false );
        m_CompSkillSprite.ChangeAnime( "ssa/Menu/Unit/assets/leader_skill_anime_1_ssa", 0 );
        m_CompSkillSprite.Stop( 0 );
        m_CompSkillSprite.transform.localPosition = new Vector3( 0f, 70f, -995f );
        m_CompSkillSprite.SetRenderEnable( false );

        //コンポジット攻撃詳細ボタン
        obj = MenuSceneBase.InstantiateMenuSsSprite();
        obj.transform.parent = m_CompRoot.transform;
        m_CompTypeAttackSprite = obj.GetComponent< MenuSprite >();
        m_CompTypeAttackSprite.SetPlayAtStart( false );
        m_CompTypeAttackSprite.ChangeAnime( "ssa/Menu/Unit/assets/sougou_heika_anime_1_ssa", 0 );
        m_CompTypeAttackSprite.Stop( 0 );
        m_CompTypeAttackSprite.transform.localPosition = new Vector3( -245f, 0f, -995f );
        m_CompTypeAttackSprite.SetRenderEnable( false );

        //コンポジットパラメータ詳細ボタン
        obj = MenuSceneBase.InstantiateMenuSsSprite();
        obj.transform.parent = m_CompRoot.transform;
        m_CompParamSprite = obj.GetComponent< MenuSprite >();
        m_CompParamSprite.SetPlayAtStart( false );
        m_CompParamSprite.ChangeAnime( "ssa/Menu/Unit/assets/sougou_status_anime_1_ssa", 0 );
        m_CompParamSprite.Stop( 0 );
        m_CompParamSprite.transform.localPosition = new Vector3( -245f, -40f, -995f );
        m_CompParamSprite.SetRenderEnable( false );

        GameObject tmp_obj;

        //コンポジットパラメータ
        int comp_param_num = (int)CompParam.Max;
        m_CompParam = new MenuText[comp_param_num];
        // The composite texts start with rendering disabled; CompositeView turns them on and ramps
        // their alpha.
        for( int i = 0; i < comp_param_num; i++ )
        {
           tmp_obj = MenuSceneBase.InstantiateMenuText();
           tmp_obj.transform.parent = m_CompRoot.transform;
           m_CompParam[i] = tmp_obj.GetComponent<MenuText>();
           m_CompParam[i].SetAnchor( TextAnchor.MiddleRight );
           m_CompParam[i].SetAlignment( TextAlignment.Center );
           m_CompParam[i].SetShadow( false );
           m_CompParam[i].SetRenderEnable( false, false );
        }
        m_CompParam[( int )CompParam.CombatAttackText].gameObject.transform.localPosition = new Vector3( -100f, 15f, -1000f );
        m_CompParam[( int )CompParam.ShotAttackText].gameObject.transform.localPosition = new Vector3( 75f, 15f, -1000f );
        m_CompParam[( int )CompParam.CannonAttackText].gameObject.transform.localPosition = new Vector3( 235f, 15f, -1000f );
        m_CompParam[( int )CompParam.LifeText].gameObject.transform.localPosition = new Vector3( -15f, -23f, -1000f );
        m_CompParam[( int )CompParam.AttackText].gameObject.transform.localPosition = new Vector3( 235f, -23f, -1000f );
        //--------------//

        m_ParentScene.MenuFadeIn( MOVE_SEC, 0f );

        // The count comes from m_RootChildCnt, which only the is_root_child creations raise.
        ListItemIn( m_ItemRoot, m_RootChildCnt, MenuStateBase.DIR.LEFT, 0.014f, false, false );

    }

    /**
     * 更新処理
     */
    public override void Update()
    {
        // Phase machine, run once per frame. Most phases do their setup on the first frame
        // (IsInitPhase) and then wait on time, fades or tweens before moving on.
        switch( (Phase)GetPhase() )
        {
        case Phase.In:
            // Input stays closed until the entry animation time has passed.
            if( GetPhaseSec() > StateChangeSec )
            {
                SetPhase( (int)Phase.Update );
            }
            break;

        case Phase.Update:
            // In the idle phase, only swipes are polled here; taps arrive through the sprite touch
            // callbacks and commands.
            this.UpdateSideScroll();
            break;

        //--------------//
        case Phase.DetailInit:
            // Waits for the fade started by the long press to finish, then drops any previous
            // detail view before building a new one.
            if( m_ParentScene.IsMenuFade() )
            {
                return;
            }
            if( m_StatusViewBase != null ) {
                GameObject.Destroy( m_StatusViewBase.gameObject );
                m_StatusViewBase = null;
            }
            SetPhase( (int)Phase.Detail );
            break;

        case Phase.Detail:
            // The detail view is built on the first frame. Once it reports finished, the screen
            // fades back in and the buttons disabled by the long press are re-enabled.
            if( IsInitPhase() )
            {
                if( m_StatusPilot ) {
                    this.SetDetailInPilot( m_StatusUserId );
                }
                else {
                    this.SetDetailInTrail( m_StatusUserId );
                }
            }
            if( m_StatusViewBase.IsFinished() )
            {
                m_ParentScene.FullFadeIn( 0.1f, 0f );
                this.SetButtonEnable( true );
                SetPhase( (int)Phase.Update );
            }
            break;

        //--------------//
        case Phase.CompositeView:
        {

            // The three composite sprites fade in. The texts then ramp from just above transparent
            // to opaque between 0.14 and 0.28 s, with alpha = (t + 0.01 - 0.14) / 0.14, so t =
            // 0.21 gives about 0.57. The dialog's OK callback fades everything out and returns to
            // Update.
            const float TempPhaseSec = 0.14f ;

            if( IsInitPhase() )
            {
                m_CompSkillSprite.SetRenderEnable( true );
                m_CompTypeAttackSprite.SetRenderEnable( true );
                m_CompParamSprite.SetRenderEnable( true );

                m_CompSkillSprite.SetAlphaFadeIn( 0.04f, TempPhaseSec );
                m_CompTypeAttackSprite.SetAlphaFadeIn( 0.04f, TempPhaseSec );
                m_CompParamSprite.SetAlphaFadeIn( 0.04f, TempPhaseSec );

                Vector3 add_attack = Vector3.zero;
                Vector3 sevice_attack = Vector3.zero;

                m_CompParam[(int)CompParam.CombatAttackText].SetText( add_attack.x.ToString() );
                m_CompParam[(int)CompParam.ShotAttackText].SetText( add_attack.y.ToString() );
                m_CompParam[(int)CompParam.CannonAttackText].SetText( add_attack.z.ToString() );
                
                m_CompParam[(int)CompParam.LifeText].SetText( sevice_attack.x.ToString() );
                m_CompParam[(int)CompParam.AttackText].SetText( sevice_attack.y.ToString() );

                m_ParentScene.DispMessageDialogMideum( string.Empty, "すきるてきすと", MenuMessageDialog.Type.Ok,
                    ( bool isYes ) => {
                        SetPhase( (int)Phase.Update );
                        m_CompSkillSprite.SetAlphaFadeOut( 0.05f, 0f );
                        m_CompTypeAttackSprite.SetAlphaFadeOut( 0.05f, 0f );
                        m_CompParamSprite.SetAlphaFadeOut( 0.05f, 0f );
                        foreach( MenuText m in m_CompParam ) {
                            m.SetRenderEnable( false, false );
                        }
                    }
                    ,0
                );
                m_ParentScene.GetMenuMessageDialog().SetTextPosition( 0f, 70f );

            }

            float now_sec = GetPhaseSec();

            if( now_sec > TempPhaseSec && now_sec < TempPhaseSec * 2 )
            {
                foreach( MenuText m in m_CompParam ) {
                    m.SetRenderEnable( true, false );
                    m.SetColor( new Color(1f,1f,1f,((now_sec+0.01f)-TempPhaseSec)/TempPhaseSec) );
                }
            }
            break;
        }

        //--------------//

        //--------------//
        case Phase.PartyChangeScroll://タッチからのスクロール
            if( IsInitPhase() )
            {
                // Restores every icon of the main page to scale 1 before the page moves.
                const int MAX = (int)TouchUnitMax;
                for( int i = 0; i < MAX; i++ )
                {//ここでstartの座標からスケールを戻してしまうので順番注意
                    m_SelectPartyMain.IconTouchEndedCall( i );
                }
            }

            bool x_over = false;

            // In tween mode, the phase only waits until the tween time has elapsed.
            if( m_PartyMoveTween )
            {
                if( GetPhaseSec() > m_PartyMoveTweenTime )
                {
                    x_over = true;
                }
            }
            else
            {
                // Manual mode: the target is -m_PartyId * 639, and the root moves by deltaTime *
                // velocity each frame. x_over is set when this step reaches or passes the target
                // in the direction of travel. For example, with target -1278 and velocity -2500, a
                // 0.016 s frame moves -40.
                float max_x = -( m_PartyId * 639 );
                Vector3 pos = m_SelectPartyRoot.transform.localPosition;
                float x = Time.deltaTime * m_PartyMoveTrans;
                if( m_PartyMoveTrans < 0 )
                {
                    if( max_x >= x + pos.x ) {
                        x_over = true;
                    }
                }
                else
                {
                    if( max_x <= x + pos.x ) {
                        x_over = true;
                    }
                }

                pos.x = x + pos.x;
                m_SelectPartyRoot.transform.localPosition = pos;

                // The velocity decays by m_PartyMoveScrollDec whenever the root is less than 127
                // to the right of the target, which includes every position left of it.
                if( ( -max_x + m_SelectPartyRoot.transform.localPosition.x ) < 127.0f )
                {
                    m_PartyMoveTrans *= m_PartyMoveScrollDec;
                }
            }

            if( x_over )
            {
                // Snaps exactly onto the target, clears the swipe state, refreshes the main page
                // for the new party and moves the page dot.
                m_SelectPartyRoot.transform.localPosition = new Vector3( -( m_PartyId * 639 ), 0f, 0f );

                m_IsTouchPartyFrame = false;
                m_TouchTrans = Vector2.zero;

                m_SelectPartyMain.SetParty( m_PartyId );
                this.UpdatePage();
                SetPhase( (int)Phase.Update );
            }
            break;

        case Phase.PartyChangeArrow://矢印からのスクロール
            // The direction follows the index change, except at the 0/4 wrap, where it is flipped
            // because the visual neighbour is the opposite index.
            if( IsInitPhase() )
            {
                DIR slide_dir = ( m_PartyId > m_PartyIdOld ) ? DIR.LEFT : DIR.RIGHT;

                bool is_corner = false;
                int sign = m_PartyId > m_PartyIdOld ? 1 : -1;

                if( (m_PartyIdOld == 0 && m_PartyId == 4 )
                    || ( m_PartyId == 0 && m_PartyIdOld == 4 ) )
                {
                    is_corner = true;
                    slide_dir = (slide_dir==DIR.LEFT)? DIR.RIGHT : DIR.LEFT;
                }

                this.ListItemOut( m_SelectPartyRoot, (int)TouchUnitMax, slide_dir, 0.001f, false, false, true, -1f );//ボタン群のアニメ()

                // 3195 is five page widths (5 * 639), one full cycle of pages.
                float offset = 3195f;

                if( is_corner )
                {
                    offset = sign * offset;
                    // Wrap example, left arrow from 0 to 4: sign is 1 and the root becomes -2556.
                    // Main (4, -639) ends at origin + 1917 - 2556 = origin - 639, and sub (0,
                    // 2556) ends at the origin. So the old page stays in view and the new one
                    // waits one page to the left.
                    m_SelectPartyMain.SetParty( m_PartyId,-sign * 639 );
                    m_SelectPartySub.SetParty( m_PartyIdOld, -sign * 639 + offset );
                }
                else
                {
                    // Example, right arrow from 1 to 2: the root is -1278. Main (2, 639) lands at
                    // origin + 639 and sub (1, 639) at the origin, so the new page waits one page
                    // to the right.
                    m_SelectPartyMain.SetParty( m_PartyId, sign * 639 );
                    m_SelectPartySub.SetParty( m_PartyIdOld, sign * 639 );
                }

                this.InitPartyIdTopic();
            }

            // The root is pinned to the new party's position every frame of this phase; only the
            // list-out animation of the pages moves them.
            m_SelectPartyRoot.transform.localPosition = new Vector3( -( m_PartyId * 639 ), 0f, 0f );
            if( GetPhaseSec() > StateChangeSec )
            {
                // After the transition time, both pages are reset to their plain positions without
                // offsets, and input returns to Update.
                m_SelectPartyMain.SetParty( m_PartyId );
                m_SelectPartySub.SetParty( m_PartyIdOld );
                this.UpdatePage();
                m_TouchItemIndex = -1;
                SetPhase( (int)Phase.Update );
            }
            break;
        //--------------//

        case Phase.OutDialog:
            // Decides how to leave. Heading to Unit_PartySelect goes straight out. Finishing
            // checks for unfinished parties. Returning with changes asks for confirmation. Any
            // other case goes straight out.
            if( IsInitPhase() )
            {
                if( m_NextState == MenuSceneMain.MenuState.Unit_PartySelect )
                {
                    Debug.Log("next unit");
                    SetPhase( (int)Phase.Out );
                }
                else if( !m_IsReturn )//編成完了
                {
                    //未設定を確認
                    List<PartyUnitData> unfinishedUnits = PartyUnitManager.tmp_data.GetUnfinished();
                    if (0 < unfinishedUnits.Count) {
                        List<int> idList = new List<int>();
                        string m_PartyIds = StringTable.Instance.GetText("dialog_text_unit_007") + "\n" + "<color=yellow>";
                        foreach( PartyUnitData o in unfinishedUnits ) {
                            if (!idList.Contains(o.m_PartyId)) {
                                idList.Add(o.m_PartyId);
                                if (m_PartyIds != string.Empty) {
                                    m_PartyIds += " ";
                                }
                                m_PartyIds += StringTable.Instance.GetFormat("dialog_text_unit_008", (o.m_PartyId + 1));
                            }
                        }
                        m_PartyIds += "</color>\n" + StringTable.Instance.GetText("dialog_text_unit_009");
                        
                        SetBlackOut(true);
                        SetButtonEnable( false );
                        m_ReqChangeState = false;
                        m_ParentScene.DispMessageDialog( string.Empty, m_PartyIds, MenuMessageDialog.Type.YesNo,
                            ( bool isYes ) => {
                                SetBlackOut(false);
                                SetButtonEnable( true );
                                // Yes discards the unfinished entries, makes the current party
                                // active, writes the log and continues to Out. No resets both
                                // flags and returns to editing.
                                if( isYes ) {
                                    PartyUnitManager.tmp_data.ClearUnfinished();
                                    PartyUnitManager.active_team_index = m_PartyId.ToString();
                                    PartyUnitManager.CreateLog();
                                    SetPhase( (int)Phase.Out );
        }
                                else {
                                    m_IsEnter = false;
                                    m_IsReturn = false;
            SetPhase( (int)Phase.Update );
        }
                            }
                        );
        }
                    else {
                        // With no unfinished units, the current party becomes active and the state
                        // leaves without a dialog.
                        PartyUnitManager.active_team_index = m_PartyId.ToString();
                        PartyUnitManager.CreateLog();
                        SetPhase( (int)Phase.Out );
                    }
                }
                else if( PartyUnitManager.TempIsChangeParty() )//戻る
                {
                    SetBlackOut(true);

                    SetButtonEnable( false );
                    m_ParentScene.DispMessageDialog( string.Empty, StringTable.Instance.GetText("dialog_text_unit_002"), MenuMessageDialog.Type.YesNo,
                        ( bool isYes ) => {
                            SetBlackOut(false);
                            SetButtonEnable( true );
                            if( isYes )
                            {
                                SetPhase( (int)Phase.Out );
                            }
                            else
                            {
                                m_IsReturn = false;
                                m_IsEnter = false;
                                SetPhase( (int)Phase.Update );
                            }
                        }
                        , 0
                    );
                }
                else
                {
                    // Nothing was changed, so the return leaves directly.
                    SetPhase( (int)Phase.Out );
                }
            }
        break;//Phase.OutDialog

        case Phase.Out:
            if( IsInitPhase() )
            {
                // Heading to Unit_PartySelect keeps the temporary data unpasted, and Init of this
                // state skips recopying when that state comes back.
                if( m_NextState == MenuSceneMain.MenuState.Unit_PartySelect )
                {

                }
                else
                {
                    // The temporary data is pasted only on finish, not on return, and only when it
                    // differs from the base data.
                    if( !m_IsReturn && PartyUnitManager.TempIsChangeParty() )
                    {
                        PartyUnitManager.TempPasteBaseData();//現在のパーティーに貼り付け&ログひも付け
                        PartyUnitManager.CreateLog();
                        new ConnectGetTime( m_ParentScene );
        Debug.Log("paste");
    }
                
                    //状態取得
                    m_NextState = m_ParentScene.GetBackState();

                    // The menu fade-out runs only when going back to PartySetting; the current
                    // party index is handed to BattleSetting in either case.
                    if( m_NextState == MenuSceneMain.MenuState.PartySetting )
                    {
                        m_ParentScene.MenuFadeOut( MOVE_SEC, 0f );
                    }
                    //使用党番号
                    BattleSetting.instance.m_PartyIdx = m_PartyId;
                }

                m_SelectPartySub.SetParty( m_PartyId-1 );

                // Plays the list-out animation for the counted root children before Exit.
                this.ListItemOut( m_SelectPartyRoot, m_RootChildCnt, MenuStateBase.DIR.LEFT, 0.013f, false, false, false, -1f );//ボタン群のアニメ()
            }
            
            if( GetPhaseSec() > StateChangeSec )
            {
                SetPhase( (int)Phase.Exit );
            }
            break;

        case Phase.Exit:
            // Requests the state change only when a target was chosen, then parks in Wait and
            // marks this state finished.
            if( m_NextState != MenuSceneMain.MenuState.None )
            {
                ReqChangeState( m_NextState );
            }

            SetPhase( (int)Phase.Wait );
            SetFinishState( true );
            break;

        case Phase.Wait:
            break;
        }
    }

    /**
     * 終了処理
     */
    public override void Destroy()
    {
        // Removes all objects this state built, then hides the shared return button again.
        GameObject.Destroy( m_ObjRoot );
        m_ObjRoot = null;

        GameObject.Destroy( m_SelectPartyRoot );
        m_SelectPartyRoot = null;

        m_ParentScene.SetReturnObjRenderEnable( false );
        m_ParentScene.SetReturnObjPos( false );

    }

    /// <summary>
    /// An outside request to leave is handled like the finish button path, since m_IsReturn is
    /// cleared first.
    /// </summary>
    public override void StateOut() {
        Debug.Log("StateOut");
        m_IsReturn = false;
        SetPhase( (int)Phase.OutDialog );
    }

    /// <summary>
    /// The return button is ignored outside Update, so it cannot interrupt a scroll, dialog or
    /// detail view.
    /// </summary>
    public override void ProcReturnBtn(){

        if( GetPhase() != (int)Phase.Update ) {
            return;
        }

        m_IsReturn = true;
        SetPhase( (int)Phase.OutDialog );
    }

    //====================================//
    /**
     * 内部プロシージャ
     */

    //===============//
    private void InitPartyIdTopic() {
        // The title shows the 1-based party number, and the log entry uses id 63 + index, that is
        // 63 to 67 for parties 0 to 4.
        StatusMenu status_menu = StatusMenu.Instance;

        status_menu.SetTitleNumber( m_PartyId + 1 );
        LogManager.AddLog( LogFormat.ResultsPointId( ( 63 + m_PartyId ).ToString(), string.Empty ) );
    }

    //===============//
    private void UpdatePage() {
        // Repeats the dot layout from Init, so the highlighted dot for party p sits at -50 + p *
        // 25.
        const int MAX_PAGE = 5;
        float page_ofs_x = (MAX_PAGE-1)*25f*-0.5f;

        m_PageSprite.transform.localPosition = new Vector3(  page_ofs_x+(m_PartyId*25f), 496f , -110f );
    }

    //===============//
    private void UpdateSideScroll() {
        //--------------//

        if( !m_IsTouchPartyFrame )//１回目
        {
            // Before a touch is tracked, only a Began state on the swipe rect starts tracking and
            // records the time and position.
            TouchCollisionManager manager = TouchCollisionManager.Instance;
            TouchScreen.TouchState state = manager.GetCollisionState( SELECT_PARTY_COLLISION );
            if( state == TouchScreen.TouchState.Began )
            {
                m_IsTouchPartyFrame = true;
                m_IsTouchPartyFrameMove = false;
                m_TouchPartyFrameStartTime = Time.time;
                m_TouchStartPos = new Vector2( TouchScreen.Instance.GetTouchPos(0).x, TouchScreen.Instance.GetTouchPos(0).y );
            }
        }
        else//あとから毎フレーム
        {
            // While tracking, Moved updates the drag, and any other state ends the gesture and
            // evaluates it.
            TouchCollisionManager manager = TouchCollisionManager.Instance;
            TouchScreen.TouchState state = manager.GetCollisionState( SELECT_PARTY_COLLISION );
            if( state == TouchScreen.TouchState.Began )
            {
                Debug.Log("MenuStateUnit_PartySelect: Unexpected flow");
            }
            else if( state == TouchScreen.TouchState.Moved )
            {
                m_TouchTrans = new Vector2(
                    TouchScreen.Instance.GetTouchPos(0).x - m_TouchStartPos.x
                    ,TouchScreen.Instance.GetTouchPos(0).y - m_TouchStartPos.y );

                // A drag counts as a swipe once it moves 10 units horizontally, and it stays one
                // after that even if the finger returns.
                if( Mathf.Abs(m_TouchTrans.x) >= 10f || m_IsTouchPartyFrameMove )
                {
                    m_IsTouchPartyFrameMove = true;

                    // Dragging left previews the next party and dragging right the previous one.
                    // Wrapping uses ±3195 so the preview sits beside the current page: from party
                    // 4 with the root at -2556, page 0 goes to origin + 3195 - 2556 = origin +
                    // 639.
                    int change_idx = 0;
                    float offset = 0f;
                    if( m_TouchTrans.x < 0 ) {
                        change_idx = m_PartyId + 1;
                        if( change_idx >= 5 ) {
                            change_idx = 0;
                            offset = 3195f;
                        }
                    } else {
                        change_idx = m_PartyId - 1;
                        if( change_idx < 0 ) {
                            change_idx = 4;
                            offset = -3195f;
                        }
                    }

                    m_SelectPartySub.SetParty( change_idx, offset );

                    // The root follows the finger horizontally from the current party's resting
                    // position.
                    m_SelectPartyRoot.transform.localPosition = new Vector3( -( m_PartyId * 639 ) + m_TouchTrans.x, 0f, 0f );
                }
            }
            else
            {
                if( m_IsTouchPartyFrame ) {
                    // The flag is always true inside this branch, so every release or lost touch
                    // is evaluated.
                    this.CheckSelectPartyChange();
                }

                m_IsTouchPartyFrame = false;
                m_IsTouchPartyFrameMove = false;
            }
        }
    }

    //===============//
    private void CheckSelectPartyChange() {
        // Decides from the last drag whether the party changes, and whether the root settles by an
        // iTween or by the manual velocity scroll. In both cases it ends in PartyChangeScroll.
        float x_offset = 0f;
        float touch_time = Time.time - m_TouchPartyFrameStartTime;
        bool page_change = false;

        m_PartyMoveTween = true;

        // A drag more than 191.40001 to the left moves to the next party, wrapping 4 to 0, where
        // the old page is placed one full cycle left.
        if( m_TouchTrans.x < -191.40001f )
        {
            page_change = true;
            m_PartyIdOld = m_PartyId;
            m_PartyId++;
            if( m_PartyId >= 5 )
            {
                m_PartyId = 0;
                m_SelectPartyMain.SetParty( m_PartyId );
                m_SelectPartySub.SetParty( m_PartyIdOld
                , -3195f );
            }
            else
            {
                m_SelectPartyMain.SetParty( m_PartyId );
                m_SelectPartySub.SetParty( m_PartyIdOld );
            }

            // Remaining distance to the new page: a drag of -300 leaves -(639 - 300) = -339.
            x_offset = -( 639f + m_TouchTrans.x );
            // A page change switches to velocity mode unless the speed check below falls back to a
            // tween.
            m_PartyMoveTween = false;
        }
        else if( m_TouchTrans.x > 191.40001f )
        {
            page_change = true;
            m_PartyIdOld = m_PartyId;
            m_PartyId--;
            if( m_PartyId < 0 )
            {
                m_PartyId = 4;
                m_SelectPartyMain.SetParty( m_PartyId );
                m_SelectPartySub.SetParty( m_PartyIdOld
                , 3195f );
            }
            else
            {
                m_SelectPartyMain.SetParty( m_PartyId );
                m_SelectPartySub.SetParty( m_PartyIdOld );
            }

            // Mirror case: a drag of +300 to the previous party leaves 639 - 300 = 339.
            x_offset = 639f - m_TouchTrans.x;
            m_PartyMoveTween = false;
        }
        else
        {
            // No page change: the root tweens back by the drag amount to where it started.
            x_offset = -m_TouchTrans.x;
        }

        if( page_change )
        {
            // On a wrap, the root jumps a full cycle so that the new page is one page away. Going
            // from 4 to 0 after a -300 drag, the root moves from -2856 to 339, and x_offset of
            // -339 brings it to 0.
            if( m_PartyId == 0 && m_PartyIdOld == 4 )
            {
                m_SelectPartyRoot.transform.localPosition += new Vector3( 3195f, 0f, 0f );
            }
            if( m_PartyIdOld == 0 && m_PartyId == 4 )
            {
                m_SelectPartyRoot.transform.localPosition += new Vector3( -3195f, 0f, 0f );
            }
        }

        if( m_PartyMoveTween )
        {
            // Slow or short swipes use an easeInOutCubic tween of MOVE_SEC, and the scroll phase
            // simply waits that long.
            this.InitPartyIdTopic();

            m_PartyMoveTweenTime = MOVE_SEC;
            iTween.MoveBy( m_SelectPartyRoot, iTween.Hash( "x", x_offset, "easeType", "easeInOutCubic", "loopType", "none", "time", MOVE_SEC, "delay", 0 ) );
        }
        else
        {
            this.InitPartyIdTopic();

            // Velocity in units per second times 1.3. For example, -400 over 0.25 s gives -2080,
            // which stays manual with decay 0.99. Below 2000 the move becomes an easeOutCubic
            // tween; at 3500 or more the decay is 0.97.
            float speed = m_TouchTrans.x / touch_time;
            m_PartyMoveTrans = speed * 1.3f;
            m_PartyMoveScrollDec = 0.97f;
            if( Mathf.Abs(m_PartyMoveTrans) < 2000f ) {
                m_PartyMoveTween = true;

                m_PartyMoveTweenTime = MOVE_SEC;
                iTween.MoveBy( m_SelectPartyRoot, iTween.Hash( "x", x_offset, "easeType", "easeOutCubic", "loopType", "none", "time", MOVE_SEC, "delay", 0 ) );

            } else if( Mathf.Abs(m_PartyMoveTrans) < 3500f ) {
                m_PartyMoveScrollDec = 0.99f;
            }
        }
        SetPhase( (int)Phase.PartyChangeScroll );
    }


    //===============//
    private MenuSprite CreateObj( ref GameObject obj, string ssa_path, Vector3 ofs, bool is_root_child = true, int loop = 0, int layer = -1 ) {
        if( obj == null ) {
            obj = MenuSceneBase.InstantiateMenuSsSprite();
            obj.transform.parent = m_ItemRoot.transform;
            obj.transform.localPosition = ofs;
        }

        MenuSprite sprite = obj.GetComponent< MenuSprite >();
        sprite.ChangeAnime( ssa_path, loop );

        if( is_root_child ) {
            m_RootChildCnt++;
        }

        if( layer == -1 ) {
            MenuSceneBase.SetLayer( obj, m_Layer );
        } else {
            MenuSceneBase.SetLayer( obj, layer );
        }

        return sprite;
    }


    /// <summary>
    /// Switches the scene buttons and the circle menu together, so dialogs and the detail view
    /// block both.
    /// </summary>
    private void SetButtonEnable(bool enable){
    m_ParentScene.SetButtonEnable(enable);
    CircleMenu.Instance.SetEnable(enable);
    }


    /// <summary>
    /// Hiding only fades the plate's alpha to 0 over MOVE_SEC; it does not call SetVisible(false).
    /// </summary>
    public void SetBlackOut(bool black) {
        if( black ) {
            m_BlackPlate.SetVisible( true );
            iTween.FadeTo( m_BlackPlate.gameObject, iTween.Hash( "alpha", 0.8f, "time", MOVE_SEC ) );
        }
        else {
            iTween.FadeTo( m_BlackPlate.gameObject, iTween.Hash( "alpha", 0f, "time", MOVE_SEC ) );
        }
    }

    //===============//

    private void SetTutorialParty( int unit_max ){
        PartyUnitManager.tmp_data.SetTutorialParty(m_PartyId,unit_max);
        m_SelectPartyMain.SetParty(m_PartyId, 0f, true);
    }

    //================================//
    /**
     * タッチプロシージャ
     */

    //===============//
    private void TouchBeganProc( MenuSpriteBase sprite ) {
        // Recovers the slot from the collision name. "PilotIcon3" loses its prefix and parses to
        // 3. A "TrailIcon3" name is unchanged by the pilot prefix removal, fails that parse, and
        // is tried with the trail prefix. The encoded index and time are kept for long-press
        // detection.
        int idx;
        string name = sprite.GetCollisionName();

        if( int.TryParse( name.Replace( PILOT_COL, string.Empty ), out idx ) ) {
            this.TouchBegan( idx, true );
            m_TouchStartItemIndex = idx * 2 + 0;
        }
        else if( int.TryParse( name.Replace( TRAIL_COL, string.Empty ), out idx ) ) {
            this.TouchBegan( idx, false );
            m_TouchStartItemIndex = idx * 2 + 1;
        }
        m_TouchStartTime = Time.time;
    }

    private bool TouchBegan( int idx, bool is_pilot ) {

        // Enlarges the pressed icon through the main page, using the same even/odd encoding.
        m_SelectPartyMain.IconTouchBeganCall( idx * 2 + ( is_pilot ? 0 : 1 ) );

        return true;
    }


    //===============//
    private void TouchMovedProc( MenuSpriteBase sprite ) {
        // A move farther than 30 from the touch start cancels the press through TouchEndedProc
        // with state None. A press held past 1 second on a slot with a user id above 0 opens the
        // detail view; a slot without one just clears the press.
        TouchScreen.TouchInfo e = TouchScreen.Instance.GetTouchInfo( 0 );
        if( Vector3.Distance( e.start, e.pos ) > 30f ) {
            this.TouchEndedProc( sprite, TouchScreen.TouchState.None );
        } else if( m_TouchStartTime != -1f && Time.time - m_TouchStartTime > 1.0f && m_TouchStartItemIndex != -1 ) {
            bool is_pilot = ( m_TouchStartItemIndex % 2 == 0 );
            m_StatusPilot = is_pilot;
            if( is_pilot ) {
                m_StatusUserId = PartyUnitManager.tmp_data.GetUserPilotId( m_PartyId, m_TouchStartItemIndex / 2 );
            } else {
                m_StatusUserId = PartyUnitManager.tmp_data.GetUserTrailKriegerId( m_PartyId, m_TouchStartItemIndex / 2 );
            }
            if( m_StatusUserId <= 0 ) {
                m_TouchStartItemIndex = -1;
                m_TouchStartTime = -1f;
                return;
            }
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            // The black full fade must finish before DetailInit builds the view, and buttons stay
            // disabled until the Detail phase ends.
            m_ParentScene.SetMenuFadeColor( MenuSceneMain.MenuFadeColor.Black );
            m_ParentScene.FullFadeOut( 0.1f, 0f );
            this.SetButtonEnable( false );
            m_TouchStartItemIndex = -1;
            m_TouchStartTime = -1f;
            SetPhase( (int)Phase.DetailInit );
        }
    }

    //===============//
    private void TouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
        //--------------//
        //長押しで詳細
        int idx;
        // A press becomes None when the finger moved more than 30 or no valid press is recorded
        // (cancelled or already used by a long press). The icon still shrinks back, but no
        // navigation happens.
        string name = sprite.GetCollisionName();

        TouchScreen.TouchInfo e = TouchScreen.Instance.GetTouchInfo( 0 );
        if( Vector3.Distance( e.start, e.pos ) > 30f )
        {
            state = TouchScreen.TouchState.None;
        }
        if( m_TouchStartItemIndex == -1 )
        {
            state = TouchScreen.TouchState.None;
        }

        m_TouchStartItemIndex = -1;
        m_TouchStartTime = -1f;

        //--------------//
        if( int.TryParse( name.Replace( PILOT_COL, string.Empty ), out idx ) ) {
            this.TouchEnded( idx, true, state );
        }
        else if( int.TryParse( name.Replace( TRAIL_COL, string.Empty ), out idx ) ) {
            this.TouchEnded( idx, false, state );
        }
    }

    /// <summary>
    /// The icon scale is always restored. Only a clean Ended tap in Update goes to
    /// Unit_PartySelect, handing over the party and the encoded item index.
    /// </summary>
    private bool TouchEnded( int idx, bool is_pilot, TouchScreen.TouchState state ) {

        m_SelectPartyMain.IconTouchEndedCall( idx * 2 + ( is_pilot ? 0 : 1 ) );

        if( GetPhase() != (int)Phase.Update ) {
            return false;
        }

        if( state != TouchScreen.TouchState.Ended  )
        {
            return false;
        }

        SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
        SetPhase( (int)Phase.Out );
        m_NextState = MenuSceneMain.MenuState.Unit_PartySelect;

        m_ParentScene.SetGiveStateParam( "SelectParty", m_PartyId );
        m_ParentScene.SetGiveStateParam( "SelectItemIdx", idx * 2 + ( is_pilot ? 0 : 1 ) );
        return true;
    }

    //===============//
    private void LeftArrowTouchBeganProc( MenuSpriteBase sprite ) {
        // Arrow presses only animate, and only in Update.
        if( GetPhase() != (int)Phase.Update ) {
            return;
        }
        m_PageLeftArrow.GetComponent<MenuSprite>().Play( 10 , 14 , false );
    }

    //===============//
    private void LeftArrowTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
        if( GetPhase() != (int)Phase.Update ) {
            return;
        }
        // The party changes only on a clean release in Update. The phase switches first, and
        // m_PartyIdOld and m_PartyId are updated before its first frame runs. Going left from 0
        // wraps: -1 + 5 = 4.
        m_PageLeftArrow.GetComponent<MenuSprite>().Play( 15 , 19 , false );
        if( GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended )
        {
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            m_TouchItemIndex = (int)TouchIndex.PartyChangeArrow_Left;
            SetPhase( (int)Phase.PartyChangeArrow );
            m_PartyIdOld = m_PartyId;
            m_PartyId--;
            if( m_PartyId < 0 ) {
                m_PartyId = m_PartyId + 5;
            }
        }
    }

    //===============//
    private void RightArrowTouchBeganProc( MenuSpriteBase sprite ) {
        if( GetPhase() != (int)Phase.Update ) {
            return;
        }
        m_PageRightArrow.GetComponent<MenuSprite>().Play( 10 , 14 , false );
    }

    //===============//
    private void RightArrowTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {

        if( GetPhase() != (int)Phase.Update ) {
            return;
        }
        // Same as the left arrow, but forward: from 4, 5 - 5 wraps to 0.
        m_PageRightArrow.GetComponent<MenuSprite>().Play( 15 , 19 , false );
        if( GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended )
        {
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            m_TouchItemIndex = (int)TouchIndex.PartyChangeArrow_Right;
            SetPhase( (int)Phase.PartyChangeArrow );
            m_PartyIdOld = m_PartyId;
            m_PartyId++;
            if( m_PartyId >= 5 ) {
                m_PartyId = m_PartyId - 5;
            }
        }
    }

    //===============//
    private void EnterBeganProc( MenuSpriteBase sprite ) {
        this.EnterBegan();
    }
    /// <summary>
    /// Used by both the sprite callback and the FINISH command. It is accepted only in Update,
    /// where it plays the press frames.
    /// </summary>
    private bool EnterBegan() {
        if( GetPhase() != (int)Phase.Update ) {
            return false;
        }

        m_EnterSprite.Play( 10, 15, false );

        return true;
    }

    //===============//
    private void EnterEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
        this.EnterEnded( state );
    }
    /// <summary>
    /// The release always stops the button at frame 9 in Update. A clean Ended release opens
    /// OutDialog with m_IsReturn left as it was, and logs id 68.
    /// </summary>
    private bool EnterEnded( TouchScreen.TouchState state ) {
        if( GetPhase() != (int)Phase.Update ) {
            return false;
        }

        m_EnterSprite.Stop( 9 );

        if( state == TouchScreen.TouchState.Ended )
        {
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            m_IsEnter = true;
            SetPhase( (int)Phase.OutDialog );

            LogManager.AddLog( LogFormat.ResultsPointId( "68", string.Empty ) );
            return true;
        }
        return false;
    }

    //===============//
    private void CompButtonBeganProc( MenuSpriteBase sprite ) {
        // The pressed button plays frames 10–15; the release stops at frame 9 and opens
        // CompositeView only on a clean Ended release in Update.
        sprite.gameObject.GetComponent< MenuSprite >().Play( 10, 15, false );
    }

    //===============//
    private void CompButtonEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
        sprite.gameObject.GetComponent< MenuSprite >().Stop( 9 );
        if( GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended ) {
            SetPhase( (int)Phase.CompositeView );
        }
    }

    //===============//
    private void SetDetailInPilot( int user_pilot_id ) {
        // Builds the pilot status view under m_ObjRoot from the user pilot record and starts its
        // entry. The Detail phase polls it until it reports finished.
        StatusViewPilot status_view_in = StatusViewPilot.Create( m_ParentScene, m_ObjRoot, "PilotStatus" );

        T_user_has_pilot user_has_pilot = UserHasPilotManager.Get( user_pilot_id );

        string pilot_id = user_has_pilot.pilot_id;
        string rarity = user_has_pilot.rarity;
        string level = user_has_pilot.level;
        string user_ctrl_id = user_has_pilot.pilot_id;

        status_view_in.SetView( pilot_id, rarity, level, user_ctrl_id );
        status_view_in.In();

        m_StatusViewBase = status_view_in;
    }
    private void SetDetailInTrail( int user_trail_id ) {
        // Builds the trail krieger status view in the same way, from the user robot record's trail
        // id, level and user id.
        StatusViewRobo status_view_in = StatusViewRobo.Create( m_ParentScene, m_ObjRoot, "TrailStatus", true );

        T_user_has_robot user_has_robot = UserHasTrailKriegerManager.Get( user_trail_id );

        string trail_id = user_has_robot.trail_id;
        string trail_level = user_has_robot.trail_level;
        string user_trail_krieger_id = user_has_robot.user_trail_id;

        status_view_in.SetView( trail_id, trail_level, user_trail_krieger_id );
        status_view_in.In();

        m_StatusViewBase = status_view_in;
    }
}
