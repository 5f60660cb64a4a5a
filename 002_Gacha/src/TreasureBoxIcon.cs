/*
 * Chooses the icon sprite's frame range by treasure box type and restarts the animation. The type
 * is stored so that OnAppear can replay the same range.
 */
using UnityEngine;

public class TreasureBoxIcon : BattleFrameOutIcon
{
	public SsSprite iconSprite;
	BattleItemBox.BoxType boxType;
	
	public void SetBoxType(BattleItemBox.BoxType type)
	{
		boxType = type;
		// A type without a case keeps the sprite's current frame range but is still restarted.
		switch(type) {
		case BattleItemBox.BoxType.Copper:
			iconSprite.SetStartEndBackFrame(0,10,10);
			break;
		case BattleItemBox.BoxType.Silver:
			iconSprite.SetStartEndBackFrame(40,79,50);
			break;
		case BattleItemBox.BoxType.Gold:
			iconSprite.SetStartEndBackFrame(80,119,90);
			break;
		case BattleItemBox.BoxType.RecoverCampHp:
			iconSprite.SetStartEndBackFrame(120,159,130);
			break;
		case BattleItemBox.BoxType.RecoverCampStock:
			iconSprite.SetStartEndBackFrame(160,199,170);
			break;
		}
		iconSprite.ResetAnimationStatus();
		iconSprite.Play();
	}
	
	protected override void OnAppear()
	{
		SetBoxType(boxType);
	}
}
