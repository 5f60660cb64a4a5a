/*
 * Supplies the M_user_level table. Get loads it lazily from the update JSON into a static array
 * and returns that array unless the JSON was missing or IsLocalDebug is set. In those cases it
 * returns Table from an asset loaded through Resources under GetAssetsPath() plus the class name.
 * ReleaseUpdateTable forces a reload on the next Get.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParameterM_user_level : DummyParameterBase
{
    private static ParameterM_user_level Instance;

    protected static M_user_level[] UpdateTable = null;
    
    /*==============Parameter=================*/

    public M_user_level[] Table = new M_user_level[]{
    }
    ;

    /*======================================*/
    
    public ParameterM_user_level()
    {
    }

    #region Parameter_Getter
    
    private static void LoadUpdateTable()
    {
        LitJson.JsonData json = ParameterUpdateManager.GetJsonObj("M_user_level");
        if(json != null && !json.IsTypeNull())
        {
            LitJson.JsonData keyList = json[0];
            Dictionary<string, int> keyDic = new Dictionary<string, int>(keyList.Count);
            for(int i = 0; i < keyList.Count; i++)
            {
                // Each header cell maps its text to its column index, so M_user_level.ParseJson
                // can locate cells by name.
                keyDic.Add(keyList[i].ToString(), i);
            }

            // The header row is skipped, so JSON with one header and N data rows produces N
            // records.
            int length = json.Count - 1;            
            UpdateTable = new M_user_level[length];
            for(int i = 0; i < length; i++)
            {
                UpdateTable[i] = new M_user_level(json[i + 1], keyDic);
            }
        }
        else
        {
            UpdateTable = new M_user_level[1];
            UpdateTable[0] = null;
        }
    }
    
    public static void ReleaseUpdateTable()
    {
        UpdateTable = null;
    }
    
    public static M_user_level[] Get()
    {
        if(UpdateTable == null)
        {
            LoadUpdateTable();
        }
        // When the JSON table is used, the asset-backed Instance is released, and a later switch
        // to the asset reloads it.
        if(UpdateTable != null && UpdateTable[0] != null && !IsLocalDebug)
        {
            Instance = null;
            return UpdateTable;
        }
        if (Instance == null)
        {
            string resourcePath = GetAssetsPath() + typeof(ParameterM_user_level).Name;
            Instance = Resources.Load<ParameterM_user_level>(resourcePath);
        }
        return Instance.Table;
    }

    #endregion
}
