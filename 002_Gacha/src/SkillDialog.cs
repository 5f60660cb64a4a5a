/*
 * Fills a skill dialog: pilot and robot icons are reparented under anchor transforms made from
 * named sprite parts, and name and description text comes from pilot and skill tables. The anchors
 * are created lazily, so the icon setters work even if called before Start.
 */
using UnityEngine;

public class SkillDialog : MonoBehaviour
{
	Transform roboTrans;
	Transform pilotTrans;

	public SsSprite		dialogSprite;
	public TextMesh		PilotNameText;
	public TextMesh		SkillNameText;
	public TextMesh		SkillPropertyText;
	
	// Use this for initialization
	void Start ()
	{
		UpdateNullTrans();
	}
	
	void UpdateNullTrans()
	{
		if(!roboTrans) {
			// Each anchor is created only while missing; later calls reuse it.
			roboTrans = dialogSprite.GetPart("icon_tk").CreateTransform();
		}

		if(!pilotTrans) {
			pilotTrans = dialogSprite.GetPart("icon_pilot").CreateTransform();
		}
	}

	public void SetPilotIcon(Transform pilotIcon)
	{
		UpdateNullTrans();
		
		pilotIcon.parent = pilotTrans;
		// Places the icon at the anchor's origin with a z offset of -1 and no rotation or scale of
		// its own.
		pilotIcon.localPosition = new Vector3(0.0f,0.0f,-1.0f);
		pilotIcon.localRotation = Quaternion.identity;
		pilotIcon.localScale = Vector3.one;
	}
	
	public void SetRoboIcon(Transform roboIcon)
	{
		UpdateNullTrans();
		
		roboIcon.parent = roboTrans;
		roboIcon.localPosition = new Vector3(0.0f,0.0f,-1.0f);
		roboIcon.localRotation = Quaternion.identity;
		roboIcon.localScale = Vector3.one;
	}
	
	public void SetPilotId(int id)
	{
		PilotNameText.text = PilotTable.GetPilotName(id.ToString());
	}
	
	public void SetRoboId(int id)
	{
	}
	
	public void SetSkillId(int id, int level)
	{
		SkillNameText.text = TrailSkillTable.GetSkillName(id, level);
		SkillPropertyText.text = TrailSkillTable.GetSkillText(id.ToString(), level.ToString());
	}
}
