/*
 * Performs the "init" request with uuid and session credentials. On success it loads the player's
 * state from one response into many managers: owned pilots, tags, robot designs, robots, parts,
 * chips and items, plus user status. It also loads chapter and mission clear state, four
 * collection dictionaries, teams, options, weekly chapters, invite and raid score bonuses, raid
 * encounters, the raid killer robot, raid open data and raid items. Most sections are skipped when
 * their field is missing, but the encounter parse and the raid item list are called without a
 * check. A failed result only logs its error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ConnectInit : ConnectBase
{
	public ConnectInit( MonoBehaviour scene, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
		param.Add( "session_id", SessionDataManager.ID() );
		param.Add( "session_key", SessionDataManager.Key() );
		Connect( scene, "init", param, proc );
	}

	~ConnectInit()
	{
		Debug.Log( "~ConnectInit()" );
	}

	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}

	// response is an http json.
	protected override void ProcResult( ResponseData response )
	{
		// The base handles the response before any section below is loaded.
		base.ProcResult(response);
		if(response.result)
		{
		 	var data = response.data.ToObject();
            // When the data is null or typeless, no manager is touched at all.
            if( data != null && data.GetJsonType() != JsonType.None )
            {
                JsonData user_status = data.GetField( "UserStatusData" );
                if( user_status != null )
                {
                    // User status gets true as its second argument, while the owned-collection
                    // managers below get false, false.
                    UserStatusManager.ParseJson( user_status, true );
                }
                JsonData user_has_pilot = data.GetField( "PilotData" );
                if( user_has_pilot != null )
                {
                    UserHasPilotManager.ParseJson( user_has_pilot, false, false );
                }
                JsonData user_has_dogtag = data.GetField( "TagData" );
                if( user_has_dogtag != null )
                {
                    UserHasDogtagManager.ParseJson( user_has_dogtag, false, false );
                }
                JsonData user_has_design = data.GetField( "RobotDesignData" );
                if( user_has_design != null )
                {
                    // RobotDesignData feeds UserHasTrailPlanManager and RobotData feeds
                    // UserHasTrailKriegerManager. The field names and manager names differ, so
                    // match by field name when changing either.
                    UserHasTrailPlanManager.ParseJson( user_has_design, false, false );
                }
                JsonData user_has_trail = data.GetField( "RobotData" );
                if( user_has_trail != null )
                {
                    UserHasTrailKriegerManager.ParseJson( user_has_trail, false, false );
                }
                JsonData user_has_parts = data.GetField( "PartsData" );
                if( user_has_parts != null )
                {
                    UserHasPartsManager.ParseJson( user_has_parts, false, false );
                }
                JsonData user_has_chip = data.GetField( "TipData" );
                if( user_has_chip != null )
                {
                    // The TipData field pairs with the chip manager, just as CustomTipDictionary
                    // pairs with the chip dictionary below.
                    UserHasChipManager.ParseJson( user_has_chip, false, false );
                }
                JsonData user_has_item = data.GetField( "ItemData" );
                if( user_has_item != null )
                {
                    // UserHasItemManager.ParseJson takes only the JSON, with none of the extra
                    // flags the other owned-collection managers get.
                    UserHasItemManager.ParseJson( user_has_item );
                }
                // μ免許章のクリア状態
                JsonData data_n_chapter_clear = data.GetField( "ChapterData" );
                if( data_n_chapter_clear != null )
                {
                    MissionTableBase.ParseChapterClear(data_n_chapter_clear);
                }
                // μ免許問題のクリア状態
                JsonData data_n_mission_clear = data.GetField( "MissionData" );
                if( data_n_mission_clear != null )
                {
                    // Chapter clear state is applied before mission clear state, and both go to
                    // static parsers on MissionTableBase.
                    MissionTableBase.ParseMissionClear(data_n_mission_clear);
                }
                JsonData user_has_pilot_dictionary = data.GetField( "PilotDictionary" );
                if( user_has_pilot_dictionary != null )
                {
                    // The pilot and robot dictionaries use static ParseJson calls. The parts and
                    // chip dictionaries below go through the Instance member of DictionaryBase
                    // instead.
                    UserHasPilotDictionaryManager.ParseJson( user_has_pilot_dictionary );
                }
                JsonData user_has_robot_dictionary = data.GetField( "RobotDictionary" );
                if( user_has_robot_dictionary != null )
                {
                    UserHasTrailDictionaryManager.ParseJson( user_has_robot_dictionary );
                }
                JsonData user_has_parts_dictionary = data.GetField( "RobotPartsDictionary" );
                if( user_has_parts_dictionary != null )
                {
                    // The generic argument of DictionaryBase selects
                    // UserHasPartsDictionaryManager, and parsing goes through its Instance.
                    DictionaryBase<UserHasPartsDictionaryManager>.Instance.ParseJson( user_has_parts_dictionary );
                }
                JsonData user_has_chip_dictionary = data.GetField( "CustomTipDictionary" );
                if( user_has_chip_dictionary != null )
                {
                    DictionaryBase<UserHasChipDictionaryManager>.Instance.ParseJson( user_has_chip_dictionary );
                }
                // 拠点防衛
                JsonData user_has_team = data.GetField( "TeamData" );
                if( user_has_team != null )
                {
                    // TeamData is passed whole to PartyUnitManager.
                    PartyUnitManager.ParseJson( user_has_team );
                }
                JsonData opt_data = data.GetField( "UserOptionData" );
                if( opt_data != null )
                {
                    OptionDataManager.ParseJson( opt_data );
                }
                JsonData data_today_weekly_chapter = data.GetField( "TodayWeeklyChapterData" );
                if( data_today_weekly_chapter != null )
                {
					// The weekly chapter section goes to MissionTableBase too, the same class that
					// took the chapter and mission clear state above.
					MissionTableBase.ParseEventHoldingChapter(data_today_weekly_chapter);
                }

                JsonData data_invite_bonus_list = data.GetField( "InviteBonusListData" );
                if( data_invite_bonus_list != null )
                {
                    // Invite bonuses and raid score bonuses are each applied only when their list
                    // field is present.
                    InviteBonusDataManager.ParseJson(data_invite_bonus_list);
                }
				JsonData data_raid_score_bonus = data.GetField( "RaidScoreBonusListData" );
				if( data_raid_score_bonus != null )
				{
					RaidScoreBonusManager.ParseJson(data_raid_score_bonus);
				}

				// レイドボス遭遇状況をパースする
				RaidStatusManager.ParseJsonDiscoverBoss(data);

                // レイドボス倒して最終打撃に使用したロボット
                JsonData data_attacker_robot = data.GetField( "RaidKillerRobotData" );
                if (data_attacker_robot != null)
                {
                    // The attacker data is applied after the encounter parse that runs just above.
                    RaidAttackerManager.ParseJson(data_attacker_robot);
                }

                JsonData data_raid = data.GetField( "RaidOpenData" );
                if( data_raid != null )
                {
                    // Here raid open data comes after the encounter and attacker steps;
                    // ConnectGetHomeInfo applies it before its encounter parse.
                    RaidStatusManager.ParseJsonOpenData( data_raid );
                }

                // レイドアイテム取得
                JsonData data_raid_item = data.GetField( "RaidItemListData" );
                // As in ConnectGetRaidMenu, this field is passed without a null check, so
                // ParseJsonRaidItemList receives whatever GetField returns, even for a missing
                // field.
                RaidStatusManager.ParseJsonRaidItemList(data_raid_item);
            }
		}
		else if (response.error != null)
		{
			// Only the error text is logged, and no manager is reset on failure.
			Debug.Log("error:"+response.error);
		}
	}
}
