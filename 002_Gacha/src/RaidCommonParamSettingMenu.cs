/*
 * Renders the raid parameter editor: one row per RaidCommonParam.ParamType, and since
 * EditorOnlyTypes is empty, all 24 are shown. Row data comes from the singleton's paramList. The
 * step buttons call AddValue, which adds the step and then clamps through CapValue, and the text
 * field calls CapValue directly; results go back into the same entry. Edits live in the
 * RaidCommonParam instance, and this menu never calls Write. Back loads NextScene, and Reset calls
 * RaidCommonParam.Read.
 */
using UnityEngine;
using System;

public class RaidCommonParamSettingMenu : MonoBehaviour {

	void OnGUI()
	{
		// At 480 by 800 both factors are 1.5; on a 960-wide screen aspect is 3, so fonts become
		// 30.
		float aspect = Screen.width / 480.0f * 1.5f;
		float aspectY = Screen.height / 800f * 1.5f;
		GUIStyle labelStyle = GUI.skin.GetStyle("Label");
		labelStyle.fontSize = (int)(10.0f * aspect);
		GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
		buttonStyle.fontSize = (int)(10.0f * aspect);
		
		float buttonW = 60f * aspect;
		float buttonH = 20f * aspectY;
		
		//backボタン
		if (GUI.Button(new Rect(0, 0, buttonW, buttonH), "Back"))
		{
			Application.LoadLevel(CommonParamSettingMenuCore.NextScene);
		}
		//Resetボタン
		if (GUI.Button(new Rect(buttonW, 0, buttonW, buttonH), "Reset"))
		{
			// Read overwrites only the entries whose tags appear in the file; any other entry
			// keeps its edited value.
			RaidCommonParam.Read();
		}
		
		float divSpaceX = 2 * aspect;
		float divY = 30 * aspectY;
		// Rows are 17 units tall, so the 24th row starts at divY + 17 * 23, which is 421 *
		// aspectY.
		float labelH = 17 * aspectY;
		float labelW = 140 * aspect;
		float buttonSpaceX = 20 * aspect;
		float fieldW = 90 * aspect;
		for (int i = 0; i < (int)RaidCommonParam.ParamType.MaxNum; i++)
		{
			RaidCommonParam.ParamType type = (RaidCommonParam.ParamType)i;
			if (RaidCommonParam.EditorOnlyTypes.Contains(type))
				continue;
			
			// This snapshot feeds all four buttons in this pass; a click computes from it, not
			// from a value changed earlier in the same pass.
			string value = SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value;
			Type valueType = SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].type;
			
			string minString = SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].min;
			string maxString = SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].max;
			
			int cnt = 0;
			// For most raid entries min is "0", giving steps of 1 and 10; TurnSpeed's min "1"
			// gives the same. A non-integer min would make int.Parse throw here.
			int add1 = Mathf.Max(int.Parse(minString), 1);
			int add10 = Mathf.Max(int.Parse(minString) * 10, 10);
			
			GUI.Label(new Rect(divSpaceX, divY + labelH * i, labelW, labelH), type.ToString());
			
			// Each cnt++ moves to the next buttonSpaceX slot to the right of the label.
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "+"))
			{
				SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                     , minString, maxString
				                                                                                     , add1);
			}
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "-"))
			{
				SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                     , minString, maxString
				                                                                                     , -add1);
			}
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "++"))
			{
				SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                     , minString, maxString
				                                                                                     , add10);
			}
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "--"))
			{
				SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                     , minString, maxString
				                                                                                     , -add10);
			}
			
			//手入力用
			GUILayout.BeginArea(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++ + 10, divY + labelH * i, fieldW, labelH));
			// The field is redrawn from the stored value each pass, so any clamping is visible
			// immediately.
			string textFieldValue = GUILayout.TextField(SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value, 10);
			// An emptied field stores nothing, so the entry keeps its last value.
			if (!string.IsNullOrEmpty(textFieldValue))
			{
				SingletonMonoBehaviour<RaidCommonParam>.Instance.Param.paramList[type].value = CapValue(textFieldValue, valueType
				                                                                                         , minString, maxString);
			}
			GUILayout.EndArea();
		}
	}
	
	//指定値の増減.
	private string AddValue(string _value, Type _type, string _min, string _max, int _add)
	{
		if (_type == typeof(int))
		{
			int buf = int.Parse(_value);
			buf += _add;
			return CapValue(buf.ToString(), _type, _min, _max);
		}
		else if (_type == typeof(float))
		{
			float buf = float.Parse(_value);
			// Equal to max, apart from float rounding.
			float max = float.Parse(_max)+ float.Parse(_min) - float.Parse(_min);
			// The step factor is 0.01 for any nonzero max: for AddStunMace with max 100,
			// 100/10/10/100 = 0.01, so -- subtracts 0.1.
			buf += _add * (max/(max/10f)/10f/100f);
			return CapValue(buf.ToString(), _type, _min, _max);
		}
		else
		{
			Debug.LogError("invalid type : " + _type.ToString());
		}
		
		// The value is returned untouched when the type is neither int nor float.
		return _value;
	}
	//無効値を丸める.
	private string CapValue(string _value, Type _type, string _min, string _max)
	{
		if (_type == typeof(int))
		{
			int buf;
			// Unparseable text is returned as typed, so it stays in the entry until it becomes a
			// number.
			if (int.TryParse(_value, out buf))
			{
				buf = Mathf.Max(buf, int.Parse(_min));
				// For StunHealValue (0 to 1000), 1500 becomes "1000" and -5 becomes "0".
				buf = Mathf.Min(buf, int.Parse(_max));
				return buf.ToString();
			}
			else
			{
				return _value;
			}
		}
		else if (_type == typeof(float))
		{
			float buf;
			if (float.TryParse(_value, out buf))
			{
				buf = Mathf.Max(buf, float.Parse(_min));
				buf = Mathf.Min(buf, float.Parse(_max));
				// Float results use three decimals, so 0.5 is stored as "0.500".
				return buf.ToString("F3");
			}
			else
			{
				return _value;
			}
		}
		else
		{
			Debug.LogError("invalid type : " + _type.ToString());
		}
		
		return _value;
	}
}
