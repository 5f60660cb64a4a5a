/*
 * Plain data holder for another user's status; every field is a public string, so nothing here
 * parses, checks or converts the values.
 */
using UnityEngine;

/// <summary>
/// 他人データステータス格納用.
/// </summary>
public class T_other_user_status
{
	//---------------------------------------------
	// Public変数.

	public string m_IsProtected;
	public string m_RoboId;
	public string m_Name;
	public string m_Level;
	public string m_VsLevel;
	public string m_VsPoint;
	public string m_Win;
	public string m_Lose;
	public string m_SumLife;
	public string m_SumAttack;
	public string m_SumSpeed;

	//---------------------------------------------
}
