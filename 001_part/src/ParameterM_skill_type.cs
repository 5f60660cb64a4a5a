/*
 * Supplies the M_skill_type table. The first Get builds it from update JSON and caches it in a
 * static field, and it falls back to a serialized asset loaded through Resources when no JSON is
 * available or IsLocalDebug is set. ReleaseUpdateTable clears the cache so the next Get loads
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParameterM_skill_type : DummyParameterBase
{
    private static ParameterM_skill_type Instance;

    protected static M_skill_type[] UpdateTable = null;
    
    /*==============Parameter=================*/

    public M_skill_type[] Table = new M_skill_type[]{
    }
    ;

    /*======================================*/
    
    public ParameterM_skill_type()
    {
    }

    #region Parameter_Getter
    
    private static void LoadUpdateTable()
    {
        LitJson.JsonData json = ParameterUpdateManager.GetJsonObj("M_skill_type");
        if(json != null && !json.IsTypeNull())
        {
            // Row 0 holds the column names, and each later row is one record indexed by those
            // positions. A repeated column name makes Dictionary.Add throw ArgumentException.
            LitJson.JsonData keyList = json[0];
            Dictionary<string, int> keyDic = new Dictionary<string, int>(keyList.Count);
            for(int i = 0; i < keyList.Count; i++)
            {
                keyDic.Add(keyList[i].ToString(), i);
            }

            int length = json.Count - 1;            
            UpdateTable = new M_skill_type[length];
            for(int i = 0; i < length; i++)
            {
                UpdateTable[i] = new M_skill_type(json[i + 1], keyDic);
            }
        }
        else
        {
            // A one-slot array holding null tells Get to use the asset instead of retrying the
            // JSON on every call.
            UpdateTable = new M_skill_type[1];
            UpdateTable[0] = null;
        }
    }
    
    public static void ReleaseUpdateTable()
    {
        UpdateTable = null;
    }
    
    public static M_skill_type[] Get()
    {
        if(UpdateTable == null)
        {
            LoadUpdateTable();
        }
        if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
        {
            // Clears the cached asset so its memory is not kept while the JSON table is in use.
            Instance = null;
            return UpdateTable;
        }
        if (Instance == null)
        {
            string resourcePath = GetAssetsPath() + typeof(ParameterM_skill_type).Name;
            Instance = Resources.Load<ParameterM_skill_type>(resourcePath);
        }
        return Instance.Table;
    }

    #endregion
}
