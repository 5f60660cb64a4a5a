/*
 * Requests the friend list with the session fields. In dummy mode it instead builds a fake
 * FriendListData array of fifteen entries from formulas on the index and the current time.
 */
using System;
using System.Collections.Generic;
using LitJson;


using UnityEngine;

public class ConnectGetFriendList : ConnectBase
{
    public ConnectGetFriendList(MonoBehaviour scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
        };

        Connect(scene,  "get/friend/list", l_send_data, proc);
    }
    

    ~ConnectGetFriendList()
    {
        Debug.Log("~" + this.GetType().Name + "()");
    }

    protected override void DummyConnect()
    {
        // server_time is the current Unix time from UtilityFunc, and the fragment from
        // CreateDbgStrJson is wrapped in a data object.
        m_response = "{\"server_time\":" + UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now).ToString() + ",\"result\":\"true\",\"data\":{" + CreateDbgStrJson(15) + "}}";
        base.DummyConnect();
    }

    /// <summary>
    /// Returns only the "FriendListData":[...] member without outer braces, so callers must wrap
    /// it. num 0 gives an empty array, and commas go only between items. Example for i=2: level
    /// 2*71%300+1=143, vs_level 35, vs_point 2687, win 17, lose 13 and robo_id 41. fav is "false"
    /// because 22%5 is 2, login is now minus 2000, and friend_at is now minus 60000.
    /// </summary>
    public static string CreateDbgStrJson(int num) {
        string l_response = "\"FriendListData\":[";

        for (int i = 0, imax = num; i < imax; i++) {
            string l_item = "{";
            l_item = l_item + "\"level\":\"" + (i*  71 % 300 + 1).ToString() + "\",";
            l_item = l_item + "\"name\":\"user_name_" + i.ToString() + "\",";
            l_item = l_item + "\"vs_level\":\"" + (i * 17 + 1).ToString() + "\",";
            l_item = l_item + "\"vs_point\":\"" + (i * 1343 + 1).ToString() + "\",";
            l_item = l_item + "\"win\":\"" + (i % 11 * 8 + 1).ToString() + "\",";
            l_item = l_item + "\"lose\":\"" + (i % 15 * 6 + 1).ToString() + "\",";
            l_item = l_item + "\"robo_id\":\"" + ((i * 20 + 1) % 200).ToString() + "\",";
            l_item = l_item + "\"fav\":\"" + ((i * 11 % 5 < 2) ? "true" : "false") + "\",";
            l_item = l_item + "\"login\":\"" + (UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) - i * i * 500).ToString() + "\",";
            l_item = l_item + "\"friend_at\":\"" + (UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) - (i + 1) * 20000).ToString() + "\"";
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
