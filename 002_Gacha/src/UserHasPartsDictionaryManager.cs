/*
 * Rebuilds the inherited m_DictionaryList from a JSON array, after clearing old ids, as the
 * integer robot_parts_id of each entry; entries without the field are skipped, and a non-numeric
 * value makes int.Parse throw midway.
 */
using UnityEngine;
using System.Collections;
using LitJson;


class UserHasPartsDictionaryManager : DictionaryBase<UserHasPartsDictionaryManager>
{
    // ==============================
    // public function
    // ==============================
    /// <summary>
    /// Jsonの形式の解析
    /// </summary>
    /// <param name="json">パースするJson</param>
    public void ParseJson(JsonData json)
    {

        m_DictionaryList.Clear();

        for (int i = 0; i < json.Count; i++)
        {
            JsonData _json = json[i];

            JsonData _body_id = _json.GetField("robot_parts_id");

            if (_body_id != null && _body_id.ToString() != null)
            {
                m_DictionaryList.Add(int.Parse(_body_id.ToString()));
            }

        }
    }

}
