/*
 * Grays out Yes when it is inactive or forced off. Other follows its remembered state only while
 * Yes is requested active; otherwise Other is grayed.
 */
using UnityEngine;

public class YesNoSkillDialog : YesNoDialog
{
	bool m_isOtherActive = false;
	public void SetYesActive(bool _active)
	{
		ButtonYes.SetGrayOut(!_active || m_forceYesDeactive);
		if(_active) {
			SetOtherActive(m_isOtherActive);
		}
		else if(ButtonOther) {
			ButtonOther.SetGrayOut(true);
		}
	}
	
	public void SetOtherActive(bool _active)
	{
		if(ButtonOther) {
			ButtonOther.SetGrayOut(!_active);
		}
		m_isOtherActive = _active;
	}
}
