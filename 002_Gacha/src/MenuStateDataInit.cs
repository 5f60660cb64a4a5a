/*
 * Runs the startup init request and then decides where the player resumes. CONNECT sends
 * ConnectInit on its first frame; a failure shows a Retry dialog that re-enters CONNECT and so
 * sends the request again. On success GO_NEXT makes a single choice among these: restart the
 * tutorial, restore a saved battle, show a saved raid result, show a saved result, or go to
 * InfoNotice. StateOut finishes at once, with no animation.
 */
using UnityEngine;
using System;

public class MenuStateDataInit : MenuStateBase {
    enum Phase{
        CONNECT,
        CONNECT_ERROR,
        GO_NEXT,
        NONE,
    }

	private GameObject  m_Root;

    private MenuSceneMain.MenuState    m_NextState;

	// コンストラクタ
	public MenuStateDataInit(MenuSceneMain parent) : base(parent)
    {
    }

	// デストラクタ
	~MenuStateDataInit()
    {
    }

    public override void Init()
    {
        // The return button, circle menu and header are all hidden while the init request runs.
        m_ParentScene.SetReturnObjRenderEnable( false );
        CircleMenu.Instance.SetVisible( false );
        // ヘッダを非表示に
        SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.INVISIBLE );
        // Load does nothing.
        Load();

        // This is the destination when there is nothing to resume, and also after a failed or
        // discarded resume.
        m_NextState = MenuSceneMain.MenuState.InfoNotice;
    }
    private void Load()
    {
        return;
    }
    public override void Update()
    {
        switch( GetPhase() )
        {
            case (int)Phase.CONNECT:
                // The request is made only on the first frame of CONNECT, so it is sent once per
                // entry into the phase.
                if ( IsInitPhase() == true )
                {
                    m_ParentScene.SetActiveConnecting( true );
                    new ConnectInit(
                        m_ParentScene,
                        (connect, response) =>
                        {
                            m_ParentScene.SetActiveConnecting(false);
                            if (response.result == true)
                            {
                                Debug.Log("ConnectPilotPromote Complete !");
                                // The key is removed only when it exists with value 0 and mission
                                // 10007 now reports CLEAR; in every other case it is left as it
                                // is.
                                if (PlayerPrefs.HasKey("mision_10007_clear") && PlayerPrefs.GetInt("mision_10007_clear") == 0)
                                {
                                    MissionTableBase.STATUS status = MissionTableBase.GetMissionStatus(10007);
                                    if (status == MissionTableBase.STATUS.CLEAR)
                                    {
                                        PlayerPrefs.DeleteKey("mision_10007_clear");
                                        PlayerPrefs.Save();
                                    }
                                }
                                SetPhase((int)Phase.GO_NEXT);
                            }
                            else
                            {
                                SetPhase((int)Phase.CONNECT_ERROR);
                                m_ParentScene.GetMenuMessageDialog().PlaySE();
                                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                {
                                    SetPhase((int)Phase.CONNECT);
                                });
                            }										
                        }
                    );
                }
                break;
            case (int)Phase.GO_NEXT:
                // The phase is switched to NONE first, so the decision runs once even when a
                // branch waits on a dialog.
                SetPhase( (int)Phase.NONE );
                //セーブデータ復帰
                if ( m_ParentScene.IsTutorialNow() == true )//チュートリアル中は削除して初めからプレイするようにする
                {
                    //所持メカがいないので復帰してはいけない
                    BattleSave.Delete( 0 );
                    ResultSave.Delete();

                    m_ParentScene.ReStartTutorial();
                }
                else
                {
                    // Checked in priority order: battle save, then raid battle save, then result
                    // save. The first one that is enabled decides where the player goes.
                    if ( BattleSave.IsEnableBattleSaveData() == true ) //バトルのセーブデータだった場合
                    {
                        // Settings are restored before the battle type is checked, because the
                        // type is read from the restored data.
                        BattleSetting.instance.RestoreSaveData( BattleSave.s_BattleSaveData.BattleSettingSaveData );
                        if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID )
                        {//レイドバトルだったら
                            //復帰時にステージ情報が無くなっていたら何も出来ない
                            m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("raid_retire_02"), MenuMessageDialog.Type.Ok, delegate(bool isYes)
                            {
                                BattleSave.Delete( 0 );
                                ResultSave.Delete();
                                RaidBattleSave.Delete();

                                BattleSetting.instance.Clear(); 

                                ReqChangeState(m_NextState);
                                SetFinishState(true);
                            });
                        }else if( BattleSetting.instance.m_IsAutoBattle )
                        {
                            //自動戦闘に送る
                            ReqChangeState( MenuSceneMain.MenuState.AutoBattle );
                            SetFinishState(true);
                        }else{
                            //一応復帰が失敗した時のための退避
                            BattleManager.StageId = BattleSetting.instance.m_StageId;
                            BattleManager.IsDebug = false;
							// This branch makes no state request and no finish call; the scene
							// load leaves the menu.
							Application.LoadLevel("BattleCommon");
                        }
                    }
                    else if ( RaidBattleSave.IsEnableRaidBattleSaveData() == true ) //レイドバトルのセーブデータだった場合
                    {
                        // The result screen is shown only if the save holds raid data and its
                        // event id equals the currently open raid's id.
                        bool DispResult = true;
                        //レイド情報がなかったり、開催中のレイドと異なる場合、リザルト画面には飛ばせない
                        if (RaidBattleSave.s_RaidBattleSaveData.RaidBattleData == null)
                        {
                            DispResult = false;
                        }
                        else
                        {
                            string nowRaidEventID = RaidStatusManager.Open.GetOpenRaidID();
                            if (RaidBattleSave.s_RaidBattleSaveData.RaidBattleData.m_RaidEventID != nowRaidEventID)
                            {
                                DispResult = false;
                            }
                        }
                        //リザルト画面へ
                        if (DispResult == true)
                        {
                            ReqChangeState(MenuSceneMain.MenuState.Raid_Result);
                            SetFinishState(true);
                        }
                        else
                        {
                            //復帰失敗、セーブデータ削除
                            RaidBattleSave.Delete();

                            BattleSetting.instance.Clear();

                            ReqChangeState(m_NextState);
                            SetFinishState(true);
                        }
                    }
                    else if (ResultSave.IsEnableResultSaveData() == true)
                    {
                        // The saved settings are restored before the Result screen reads them.
                        BattleSetting.instance.RestoreSaveData(ResultSave.s_ResultSaveData.BattleSettingSaveData);
                        ReqChangeState(MenuSceneMain.MenuState.Result);
                        SetFinishState(true);
                    }
                    else //通常のプレイ
                    {
                        ReqChangeState(m_NextState);
                        SetFinishState(true);
                    }
                }
                break;
            default:
                break;

        }

    }

    public override void StateOut()
    {
        // Ends immediately with no out animation.
        SetPhase((int)Phase.NONE);
        SetFinishState(true);
    }

    public override void Destroy()
    {
        // m_Root is never assigned in this state.
        GameObject.Destroy(m_Root);
        m_Root = null;
        return;
    }
}
