/*
 * Copies the option values that are present in a JSON object onto the shared OptionData held by
 * LogManager, leaving absent ones unchanged. It then adds an option log record, saves all three
 * files and applies the sound mutes. Unlike LogManager.Load, this path also sets Stopper from
 * purchase_stop and Parental from anshin.
 */
using UnityEngine;

using LitJson;

public class OptionDataManager
{
	public OptionDataManager()
	{
		
	}

	public static bool IsInviteCodeEnable = false;
	public static bool IsSerialCodeEnable = false;




	public static void ParseJson(JsonData json)
	{
		JsonData val;

		val = json.GetField("bgm");					if(val != null) LogManager.GetOptionData().Bgm = bool.Parse(val.ToString());
		val = json.GetField("se");					if(val != null) LogManager.GetOptionData().Se = bool.Parse(val.ToString());
		val = json.GetField("voice");				if(val != null) LogManager.GetOptionData().Voice = bool.Parse(val.ToString());
		val = json.GetField("direct");				if(val != null) LogManager.GetOptionData().Spec = bool.Parse(val.ToString());
		val = json.GetField("mini_map");			if(val != null) LogManager.GetOptionData().BattleMapDisp = bool.Parse(val.ToString());
		val = json.GetField("attr");				if(val != null) LogManager.GetOptionData().BattleIconDisp = bool.Parse(val.ToString());
		val = json.GetField("purchase_stop");		if(val != null) LogManager.GetOptionData().Stopper = bool.Parse(val.ToString());
		val = json.GetField("anshin");				if(val != null) LogManager.GetOptionData().Parental = bool.Parse(val.ToString());
		val = json.GetField("push_notice");			if(val != null) LogManager.GetOptionData().EnergyPush = bool.Parse(val.ToString());

		// Building the log after the fields are set makes the record carry the new values; Save
		// then writes them to disk before the mutes are applied.
		LogManager.AddLog(LogFormat.Option());
		LogManager.Save();
		LogManager.UpdateSoundOption();
	}
}
