/*
 * Keeps a process-wide table of timed text messages keyed by their use_point value. ParseJson
 * merges server entries into the shared static dictionary. GetMessage reads that dictionary and
 * returns an entry's text only while UtilityFunc.InTime accepts the current GameTimer time against
 * the entry's start and end. Entries are added or overwritten but never removed, so a key left out
 * of later JSON keeps its last text and time window.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サーバーから利用できるディストリビューションメッセージ管理クラス
/// ゲーム開始時にJsonから読み込み、以降はメッセージ取得を利用する
/// </summary>
public class ShortMessageManager
{
    /// <summary>
    /// 利用できるメッセージの情報
    /// </summary>
    public class Message
    {
        public string m_Key = null;
        public string m_Text = null;
        public long m_Start = 0;
        public long m_End = 0;

        /// <summary>
        /// The first argument becomes m_Key; ParseJson passes the use_point field here.
        /// </summary>
        public Message(string point, string text, long start, long end)
        {
            m_Key = point;
            m_Text = text;
            m_Start = start;
            m_End = end;
        }
    }

    /// <summary> Jsonで受け取ったメッセージデータ </summary>
    protected static Dictionary<string, Message> m_MessageData = new Dictionary<string, Message>();
    /// <summary>
    /// Jsonでもらった文字列を保存する
    /// </summary>
    /// <param name="json"></param>
    public static void ParseJson(LitJson.JsonData json)
	{
        // Recreates the dictionary if it was set to null, because the loop below writes into it
        // without further checks.
        if (m_MessageData == null)
        {
            m_MessageData = new Dictionary<string, Message>();
        }

        for (int i = 0; i < json.Count; i++)
        {
            LitJson.JsonData _json = json[i];
            // Entries that are null or of JsonType.None are skipped and leave stored data
            // untouched.
            if (_json != null && _json.GetJsonType() != LitJson.JsonType.None)
            {
                string point = string.Empty;
                string text = string.Empty;
                string start = string.Empty;
                string end = string.Empty;

                LitJson.JsonData _json_user_point = _json.GetField("use_point");

                if (_json_user_point != null)
                {
                    point = _json_user_point.ToString();
                }

                LitJson.JsonData _json_text = _json.GetField("text");

                if (_json_text != null)
                {
                    text = _json_text.ToString();
                }

                LitJson.JsonData _json_start_at = _json.GetField("start_at");

                if (_json_start_at != null)
                {
                    start = _json_start_at.ToString();
                }

                LitJson.JsonData _json_end_at = _json.GetField("end_at");

                if (_json_end_at != null)
                {
                    end = _json_end_at.ToString();
                }

                // A missing start_at or end_at leaves the empty string here, and long.Parse throws
                // on it. That stops the loop, so later entries go unprocessed while earlier ones
                // stay stored.
                long time_start = long.Parse(start);
                long time_end = long.Parse(end);

                // An existing key keeps the same Message object and has its fields overwritten;
                // when a key repeats within one array, its last entry wins.
                if (m_MessageData.ContainsKey(point))
                {
                    m_MessageData[point].m_Key = point;
                    m_MessageData[point].m_Text = text;
                    m_MessageData[point].m_Start = time_start;
                    m_MessageData[point].m_End = time_end;
                }
                else
                {
                    m_MessageData.Add(point, new Message(point, text, time_start, time_end));
                }
            }
        }
    }

    public static string GetMessage(string key)
    {
        // An unknown key and a key outside its time window both give string.Empty, so callers
        // cannot tell the two cases apart.
        if (m_MessageData.ContainsKey(key) && UtilityFunc.InTime(GameTimer.GetNowTime(), m_MessageData[key].m_Start, m_MessageData[key].m_End))
        {
            return m_MessageData[key].m_Text;
        }
        else
        {
            return string.Empty;
        }
    }
}
