/*
 * Rebuilds the inherited m_DictionaryList from a JSON array, after clearing old ids, as the
 * integer custom_tip_id of each entry; entries without that field are skipped, and a non-numeric
 * value makes int.Parse throw partway through.
 */
using UnityEngine;
using System.Collections;
using LitJson;

class UserHasChipDictionaryManager : DictionaryBase<UserHasChipDictionaryManager>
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

            JsonData _custom_tip_id = _json.GetField("custom_tip_id");

            if (_custom_tip_id != null && _custom_tip_id.ToString() != null)
            {
                m_DictionaryList.Add(int.Parse(_custom_tip_id.ToString()));

            }

        }
    }

}
