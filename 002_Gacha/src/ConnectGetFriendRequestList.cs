/*
 * Defines two request classes that post the session fields to the same friend-list path, each with
 * its own fake-data builder. Both builders emit a FriendListData array with level, name, vs_level,
 * vs_point, win, lose, robo_id and login, but no fav or friend_at. They differ only in the
 * formulas, so the dummy entries for the two lists come out distinct.
 */
using System;
using System.Collections.Generic;
using LitJson;


using UnityEngine;

//---------------------------------------------
// 受信リスト
//---------------------------------------------
public class ConnectGetFriendRequestReceive : ConnectBase
{
    public ConnectGetFriendRequestReceive(MonoBehaviour scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
        };

        Connect(scene,  "get/friend/list", l_send_data, proc);
    }
    

    ~ConnectGetFriendRequestReceive()
    {
        Debug.Log("~" + this.GetType().Name + "()");
    }

    protected override void DummyConnect()
    {
        // The Unix time is concatenated directly, which gives the same digits as an explicit
        // ToString.
        m_response = "{\"server_time\":" + UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) + ",\"result\":\"true\",\"data\":{" + CreateDbgStrJson(15) + "}}";
        base.DummyConnect();
    }

    /// <summary>
    /// Example for i=3: level 3*51%265+1=154, vs_level 70, vs_point 5188, win 3%19*8+1=25, lose
    /// 3%11*21+1=64, robo_id 70, and login now minus 4500. Level stays within 1..265 and win within
    /// 1..145.
    /// </summary>
    public static string CreateDbgStrJson(int num) {
        string l_response = "\"FriendListData\":[";

        for (int i = 0, imax = num; i < imax; i++) {
            string l_item = "{";
            l_item = l_item + "\"level\":\"" + (i *  51 % 265 + 1).ToString() + "\",";
            l_item = l_item + "\"name\":\"user_name_" + i.ToString() + "\",";
            l_item = l_item + "\"vs_level\":\"" + (i * 23 + 1).ToString() + "\",";
            l_item = l_item + "\"vs_point\":\"" + (i * 1729 + 1).ToString() + "\",";
            l_item = l_item + "\"win\":\"" + (i % 19 *  8 + 1).ToString() + "\",";
            l_item = l_item + "\"lose\":\"" + (i % 11 * 21 + 1).ToString() + "\",";
            l_item = l_item + "\"robo_id\":\"" + ((i * 23 + 1) % 200).ToString() + "\",";
            l_item = l_item + "\"login\":\"" + (UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) - i * i * 500).ToString() + "\"";
            l_item = l_item + "}";

            // The comma goes only between entries, so the array stays valid JSON for any count,
            // and num 0 yields [].
            if (i + 1 < imax) {
                l_item += ",";
            }

            l_response += l_item;
        }

        l_response += "]";

        return l_response;
    }
}

//---------------------------------------------
// 承認待ち
//---------------------------------------------
public class ConnectGetFriendRequestSend : ConnectBase
{
    public ConnectGetFriendRequestSend(MonoBehaviour scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
        };

        Connect(scene,  "get/friend/list", l_send_data, proc);
    }
    

    ~ConnectGetFriendRequestSend()
    {
        Debug.Log("~" + this.GetType().Name + "()");
    }

    protected override void DummyConnect()
    {
        m_response = "{\"server_time\":" + UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) + ",\"result\":\"true\",\"data\":{" + CreateDbgStrJson(15) + "}}";
        base.DummyConnect();
    }

    /// <summary>
    /// Example for i=3: level 3*71%230+1=214, vs_level 88, vs_point 2758, win 3%81*5+1=16, lose
    /// 3%31*9+1=28, robo_id 10 since 10%180=10, and login now minus 4500.
    /// </summary>
    public static string CreateDbgStrJson(int num) {
        string l_response = "\"FriendListData\":[";

        for (int i = 0, imax = num; i < imax; i++) {
            string l_item = "{";
            l_item = l_item + "\"level\":\"" + (i *  71 % 230 + 1).ToString() + "\",";
            l_item = l_item + "\"name\":\"user_name_" + i.ToString() + "\",";
            l_item = l_item + "\"vs_level\":\"" + (i * 29 + 1).ToString() + "\",";
            l_item = l_item + "\"vs_point\":\"" + (i * 919 + 1).ToString() + "\",";
            l_item = l_item + "\"win\":\"" + (i % 81 * 5 + 1).ToString() + "\",";
            l_item = l_item + "\"lose\":\"" + (i % 31 * 9 + 1).ToString() + "\",";
            l_item = l_item + "\"robo_id\":\"" + ((i * 3 + 1) % 180).ToString() + "\",";
            // login subtracts i*i*500 seconds from now, so later entries are older; for example,
            // i=14 is 98000 seconds back. This is the last field, so it has no trailing comma.
            l_item = l_item + "\"login\":\"" + (UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) - i * i * 500).ToString() + "\"";
            l_item = l_item + "}";

            if (i + 1 < imax) {
                l_item += ",";
            }

            l_response += l_item;
        }

        l_response += "]";

        return l_response;
    }
}
