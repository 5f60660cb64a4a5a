/*
 * Turns the selected party into the battle's player data and then fades from the menu into the
 * battle scene. The constructor hides the circle menu. Init first builds one PlayerRoboInfo per
 * party unit, from the unit, its owned robot, its pilot and the party leader's skill, plus the
 * camp values, and hands them to StageCreater. It then stores the stage id on BattleManager.
 * Update has no phases and is driven only by FadeControl: it starts the fade-out, waits for it to
 * end, and then loads "BattleCommon".
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuStateBattleSetting : MenuStateBase {

	public MenuStateBattleSetting(MenuSceneMain parent) : base(parent)
    {   
        //円形メニュー
        CircleMenu.Instance.SetVisible( false );
    }
	
	~MenuStateBattleSetting()
    {   
    }

	public override void Init()
    {
        //プレイヤー出撃情報を作成
        SetBattleSetting();
        // Has to run after SetBattleSetting; BattleManager's static fields are the only thing this
        // state passes on to the scene load in Update.
        BattleManager.StageId = BattleSetting.instance.m_StageId;
        BattleManager.IsDebug = false;
            SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade( 0.0f, 0.5f );
    }

	public override void Update()
    {
        // The first frame with no fade running and the screen not faded out starts the battle fade
        // and the menu fade-out. Every later frame takes the else branch and does nothing until
        // the fade has finished.
        if( !FadeControl.Instance.IsFadeOut() && !FadeControl.Instance.IsFade() )
        {
            FadeControl.Instance.ChagenToBattleFade();
            m_ParentScene.MenuFadeOut( 0.5f, 0.0f );
        } else {
            if( !FadeControl.Instance.IsFade() )
            {
                // The scene load is requested on the first frame after the fade has ended; the
                // state is then marked finished.
                Application.LoadLevel("BattleCommon");    
                SetFinishState( true );
            }
        }
    }

    /// <summary>
    /// Nothing to animate out: this state creates no objects of its own.
    /// </summary>
    public override void StateOut()
    {
        return;
    }
    
    /// <summary>
    /// No root object exists, so there is nothing to destroy.
    /// </summary>
    public override void Destroy()
    {
        return;
    }

    /// <summary>
    /// Every list and camp value comes from the party at BattleSetting.instance.m_PartyIdx. Story
    /// battles also get stage sub-info.
    /// </summary>
    private void SetBattleSetting()
    {
        List<StageCreater.PlayerRoboInfo> playerRoboInfoList = new List<StageCreater.PlayerRoboInfo>();
        List<PartyUnitData> partyUnitDataList = PartyUnitManager.data.Get( BattleSetting.instance.m_PartyIdx );
        // An empty party gives an empty list, but the camp info is still set.
        for( int i=0; i<partyUnitDataList.Count; i++ ) {
            // The entry is added before it is indexed, so playerRoboInfoList[i] always matches
            // partyUnitDataList[i].
            playerRoboInfoList.Add( new StageCreater.PlayerRoboInfo() );
            T_user_has_robot _user_has_trail_krieger = UserHasTrailKriegerManager.Get( partyUnitDataList[i].m_UserTrailKriegerId );
            M_robot _robotData = RobotTable.Get( _user_has_trail_krieger.trail_id );
            //PartyUnitDataから機体のステータスを読み込む
            playerRoboInfoList[i].hp = partyUnitDataList[i].GetUnitLife();
            playerRoboInfoList[i].attackDamage = partyUnitDataList[i].GetUnitAttack();
            playerRoboInfoList[i].speed = partyUnitDataList[i].GetUnitSpeed();
            //PartyUnitDataからパイロットのステータスを読み込む
            T_user_has_pilot _user_has_pilot = UserHasPilotManager.Get( partyUnitDataList[i].m_UserPilotId );
            M_pilot_param _pilotData = PilotParamTable.Get( _user_has_pilot.pilot_id, _user_has_pilot.rarity, _user_has_pilot.level );
            // int.Parse and float.Parse throw on non-numeric table text, which stops the whole
            // setup part-way through.
            playerRoboInfoList[i].pilotId = int.Parse( _user_has_pilot.pilot_id );
            playerRoboInfoList[i].pilotRarity = int.Parse( _user_has_pilot.rarity );
            playerRoboInfoList[i].pilotTechnic = float.Parse( _pilotData.technique );
            //リーダースキル取得
            T_user_has_pilot _user_has_pilot_leader = UserHasPilotManager.Get( PartyUnitManager.data.GetLeaderUserPilotId( BattleSetting.instance.m_PartyIdx ) );
            M_pilot_rarity _pilot_rarity = PilotTable.Get( _user_has_pilot_leader.pilot_id, _user_has_pilot_leader.rarity );
            M_leader_skill _leader_skill = PilotSkillTable.Get( _pilot_rarity.leader_skill_id );
            playerRoboInfoList[i].leaderSkillId = int.Parse( _pilot_rarity.leader_skill_id );
            // The skill level is read with the rarity of the leader pilot, so every unit gets the
            // same leader skill level.
            playerRoboInfoList[i].leaderSkillLevel = int.Parse( PilotSkillTable.GetSkillLevel( _leader_skill, _user_has_pilot_leader.rarity ).level );
            // category_id is cast to the model type and then passed through GetValidRoboType. The
            // result becomes roboType, and together with material_main_id it gives the base type
            // used for the weapon below.
            BattleRoboModel.RoboModelType attrRoboType = StageCreater.GetValidRoboType( ( BattleRoboModel.RoboModelType )( int.Parse( _robotData.category_id ) ) );
            BattleRoboModel.RoboModelType baseType = StageCreater.GetBaseRoboType( attrRoboType, _robotData.material_main_id );
            //機体情報をセット
            playerRoboInfoList[i].roboId = int.Parse( _user_has_trail_krieger.trail_id );
            playerRoboInfoList[i].roboType = attrRoboType;
            // attr_id is 1-based in the table: "1" becomes (RoboAttackType)0, "2" becomes 1.
            playerRoboInfoList[i].attackType    = ( BattleRobo.RoboAttackType ) ( int.Parse( _robotData.attr_id ) - 1 );
            playerRoboInfoList[i].weaponType    = StageCreater.GetValidWeaponType( baseType,
                                                                                    playerRoboInfoList[i].attackType,                                                                                
                                                                                    BattleWeaponModel.GetWeaponTypeFromID( int.Parse( _robotData.weapon_main_id ) ) );
            playerRoboInfoList[i].weaponSubId   = int.Parse( _robotData.weapon_sub_id );
            // The checked skill id is used both for the stored id and for the timer lookup, so the
            // two always agree.
            int _skill_id = StageCreater.GetValidSkillId( int.Parse( _robotData.skill_id ), playerRoboInfoList[i].attackType );
            playerRoboInfoList[i].roboSkillId    = _skill_id;
            playerRoboInfoList[i].roboSkillLevel = UserHasTrailKriegerManager.GetSkillLevelWithChip( _user_has_trail_krieger );
            // The timer row is keyed by the owned robot's own skill_level, not by the
            // chip-adjusted level stored on the line above.
            M_skill_timer  _skillTimerData      = TrailSkillTable.GetSkillTimer( _skill_id.ToString(), _user_has_trail_krieger.skill_level );
            playerRoboInfoList[i].roboSkillTime = int.Parse(_skillTimerData.time);
            playerRoboInfoList[i].attackInterval = float.Parse(_robotData.attack_per_second);
            playerRoboInfoList[i].attackRange = float.Parse(_robotData.range);
            // Player units always get a weakAdjust of zero.
            playerRoboInfoList[i].weakAdjust = 0.0f;
        }
        StageCreater.CampInfo playerCampInfo = new StageCreater.CampInfo();
        playerCampInfo.hp = PartyUnitManager.data.GetPartyCampHP( BattleSetting.instance.m_PartyIdx );
        playerCampInfo.healStock = PartyUnitManager.data.GetPartyCampHeal( BattleSetting.instance.m_PartyIdx );
        // Both values are passed by ref into StageCreater before any stage sub-info is set.
        StageCreater.SetPlayerInfo( ref playerRoboInfoList, ref playerCampInfo );
        //バトル遷移
        if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.STORY )
        {
            StageCreater.StageSubInfo  stageSubInfo = new StageCreater.StageSubInfo();
            stageSubInfo.moneyAdd = 1.0f;
            stageSubInfo.raidLevel = RaidStatusManager.Battle.m_RaidBossLv;
            StageCreater.SetStageSubInfo( ref stageSubInfo );
        }
    }
}
