/*
 * Builds a small OK-only mission dialog, shows the localized "menu_mission_held_overtime" text
 * centred at the top, and then opens it.
 */
using UnityEngine;

public class MissionHeldOverTime : MissionDialogBase
{
	public MenuText message;

	public void Init(GameObject root)
	{
		GameObject parent = Create(root, MissionDialogBase.SIZE.S, MissionDialogBase.TYPE.OK_ONLY);
		message = MenuSceneBase.InstantiateMenuText(parent).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0f, 55f, -1f);
		message.SetText(StringTable.Instance.GetText("menu_mission_held_overtime"));
		// The character size is set after the text, and Open runs only once the message is fully
		// set up.
		message.SetCharacterSize(9f);
		Open();
	}
}
