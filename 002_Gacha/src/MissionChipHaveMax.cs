/*
 * Builds a medium mission dialog of type NOT_TOUCH with a localized message above a row of three
 * animated button sprites: chip, sell and etc. All three buttons share ItemTouchBeganProc for the
 * start of a touch. Each has its own end handler, which replays the release animation and, only on
 * a completed touch, stores its choice in the inherited select field and plays the decide sound.
 * Destroy removes the three collisions before the base teardown, so Init must have run first or
 * the sprite fields are null.
 */
using UnityEngine;

public class MissionChipHaveMax : MissionDialogBase
{
	public MenuText message;

	public MenuSprite chip;

	public MenuSprite sell;

	public MenuSprite etc;

	public void Init(GameObject root)
	{
		GameObject parent = Create(root, MissionDialogBase.SIZE.M, MissionDialogBase.TYPE.NOT_TOUCH);
		message = MenuSceneBase.InstantiateMenuText(parent).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		// The message sits at y 140, well above the button row at y -75, because this dialog is
		// the medium size.
		message.gameObject.transform.localPosition = new Vector3(0f, 140f, -1f);
		message.SetText(StringTable.Instance.GetText("menu_mission_chip_have_max"));
		MenuSprite component = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		chip = component;
		chip.ChangeAnime("ssa/Dialog/assets/cmn_button_to_chip_ssa");
		chip.transform.parent = parent.transform;
		// The buttons sit at x -175, 0 and 175 on the same y, so they are evenly spaced 175 units
		// apart, and all use the same 0.7 by 0.8 scale.
		chip.transform.localPosition = new Vector3(-175f, -75f, -1f);
		chip.transform.localScale = new Vector3(0.7f, 0.8f, 1f);
		// Each button gets its own collision name, so each touch can be told apart.
		chip.CreateCollision("SelectChipChip", new Vector2(0f, 0f));
		chip.m_TouchBeganProc = ItemTouchBeganProc;
		chip.m_TouchEndedProc = ChipTouchEndedProc;
		// Frames 0 to 9 play when the button is created, and frames 13 to 19 play when a touch
		// ends.
		chip.Play(0, 9);
		MenuSprite component2 = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		sell = component2;
		sell.ChangeAnime("ssa/Dialog/assets/cmn_button_to_sell_ssa");
		sell.transform.parent = parent.transform;
		sell.transform.localPosition = new Vector3(0f, -75f, -1f);
		sell.transform.localScale = new Vector3(0.7f, 0.8f, 1f);
		sell.CreateCollision("SelectChipSell", new Vector2(0f, 0f));
		sell.m_TouchBeganProc = ItemTouchBeganProc;
		sell.m_TouchEndedProc = SellTouchEndedProc;
		sell.Play(0, 9);
		MenuSprite component3 = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		etc = component3;
		etc.ChangeAnime("ssa/Dialog/assets/cmn_button_kakuchou_ssa");
		etc.transform.parent = parent.transform;
		etc.transform.localPosition = new Vector3(175f, -75f, -1f);
		etc.transform.localScale = new Vector3(0.7f, 0.8f, 1f);
		etc.CreateCollision("SelectChipEtc", new Vector2(0f, 0f));
		etc.m_TouchBeganProc = ItemTouchBeganProc;
		etc.m_TouchEndedProc = EtcTouchEndedProc;
		etc.Play(0, 9);
		Open();
	}

	/// <summary>
	/// The collisions are removed while the sprites still exist, then the base class tears down the
	/// dialog.
	/// </summary>
	public override void Destroy()
	{
		chip.RemoveCollision();
		sell.RemoveCollision();
		etc.RemoveCollision();
		base.Destroy();
	}

	private void ChipTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menuSprite = (MenuSprite)sprite;
		// This animation plays for any end state, so a cancelled touch still animates the button
		// but makes no selection.
		menuSprite.Play(13, 19);
		if (state == TouchScreen.TouchState.Ended)
		{
			// The choice is only recorded when the state is Ended, and a later tap overwrites an
			// earlier one.
			select = MissionDialogBase.SELECT.EQUIPCHIP;
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}
	}

	private void SellTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menuSprite = (MenuSprite)sprite;
		menuSprite.Play(13, 19);
		if (state == TouchScreen.TouchState.Ended)
		{
			select = MissionDialogBase.SELECT.SELL;
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}
	}

	private void EtcTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menuSprite = (MenuSprite)sprite;
		menuSprite.Play(13, 19);
		if (state == TouchScreen.TouchState.Ended)
		{
			select = MissionDialogBase.SELECT.ETC;
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}
	}
}
