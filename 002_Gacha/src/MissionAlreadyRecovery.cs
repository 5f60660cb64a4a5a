/*
 * Builds a small OK-only mission dialog, puts one centred line of the localized
 * "menu_mission_already_recovery" text on it, and then opens it.
 */
using UnityEngine;

public class MissionAlreadyRecovery : MissionDialogBase
{
	public MenuText message;

	public void Init(GameObject root)
	{
		// Create returns the dialog's content object, which becomes the parent of the text.
		GameObject parent = Create(root, MissionDialogBase.SIZE.S, MissionDialogBase.TYPE.OK_ONLY);
		message = MenuSceneBase.InstantiateMenuText(parent).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0f, 55f, -1f);
		message.SetText(StringTable.Instance.GetText("menu_mission_already_recovery"));
		message.SetCharacterSize(9f);
		Open();
	}
}
