/*
 * Chooses which parameter editing menu runs: on Start it adds the Battle, Raid or PVP menu
 * component matching the static Type, so Type must be set before this object starts.
 */
using UnityEngine;

public class CommonParamSettingMenuCore : MonoBehaviour {

	public static string NextScene = "StageEditor";
	
	public enum MenuType {
		Battle,
		Raid,
		PVP,
	}
	
	public static MenuType Type;
	
	void Start () {
		switch(Type) {
		case MenuType.Battle:
			gameObject.AddComponent<BattleCommonParamSettingMenu>();
			break;
		case MenuType.Raid:
			gameObject.AddComponent<RaidCommonParamSettingMenu>();
			break;
		case MenuType.PVP:
			gameObject.AddComponent<PVPCommonParamSettingMenu>();
			break;
		}
	}
	
	void Update () {
	}
}
