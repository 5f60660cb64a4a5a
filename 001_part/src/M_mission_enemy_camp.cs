/*
 * Holds one enemy camp row for a mission as four text fields, filled from explicit values, a copy,
 * or a positional JSON row read by ParseJson, where absent columns become "0".
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_mission_enemy_camp : ParamBase
{
	public	string	mission_id;
	public	string	index;
	public	string	vitality;
	public	string	recovery;

	public	M_mission_enemy_camp(
	string	mission_id,
	string	index,
	string	vitality,
	string	recovery)
 : base()
	{
		this.mission_id = mission_id;
		this.index = index;
		this.vitality = vitality;
		this.recovery = recovery;
	}

	public M_mission_enemy_camp (M_mission_enemy_camp obj)
	{
		mission_id = obj.mission_id;
		index = obj.index;
		vitality = obj.vitality;
		recovery = obj.recovery;
	}

	public M_mission_enemy_camp (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		mission_id = keyDic.TryGetValue("mission_id", out index) ? json[index].ToString() : "0";
		// The local index hides the field of the same name, so this.index is needed to write the
		// field. The out argument sets the local before json[index] reads that position.
		this.index = keyDic.TryGetValue("index", out index) ? json[index].ToString() : "0";
		vitality = keyDic.TryGetValue("vitality", out index) ? json[index].ToString() : "0";
		recovery = keyDic.TryGetValue("recovery", out index) ? json[index].ToString() : "0";
      }
}
