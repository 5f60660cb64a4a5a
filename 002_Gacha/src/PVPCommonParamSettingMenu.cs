/*
 * Draws an immediate-mode editor for the PVP parameters, with one row per PVPCommonParam.ParamType
 * that is not in EditorOnlyTypes. Each row reads the entry's string value, type, min and max from
 * the singleton. The +, -, ++ and -- buttons go through AddValue and the text field goes through
 * CapValue, and both write the result straight back into the singleton's paramList. Values stay
 * strings and are parsed again on every use. Back loads the scene named by
 * CommonParamSettingMenuCore.NextScene, and Reset re-reads the parameters through
 * PVPCommonParam.Read.
 */
using UnityEngine;
using System;

public class PVPCommonParamSettingMenu : MonoBehaviour {

	void OnGUI()
	{
		// Scale factors are relative to a 480 by 800 layout, times 1.5: on a 480-wide screen
		// aspect is 1.5, so fonts become 15 and buttons 90 wide.
		float aspect = Screen.width / 480.0f * 1.5f;
		float aspectY = Screen.height / 800f * 1.5f;
		GUIStyle labelStyle = GUI.skin.GetStyle("Label");
		// This changes the shared skin styles, so every later Label and Button drawn with this
		// skin gets the new size too.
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
			PVPCommonParam.Read();
		}
		
		float divSpaceX = 2 * aspect;
		float divY = 30 * aspectY;
		float labelH = 18 * aspectY;
		float labelW = 140 * aspect;
		float buttonSpaceX = 20 * aspect;
		float fieldW = 90 * aspect;
		// Row y is divY + labelH * i, and i also counts skipped types, so each editor-only type
		// leaves an empty gap.
		for (int i = 0; i < (int)PVPCommonParam.ParamType.MaxNum; i++)
		{
			PVPCommonParam.ParamType type = (PVPCommonParam.ParamType)i;
			if (PVPCommonParam.EditorOnlyTypes.Contains(type))
				continue;
			
			// Read once per row before the buttons, so each button works from the value as it
			// stood at the start of this OnGUI pass.
			string value = SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value;
			Type valueType = SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].type;
			
			string minString = SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].min;
			string maxString = SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].max;
			
			int cnt = 0;
			// Step sizes come from the integer min and are at least 1 and 10: a min of "0" gives
			// steps of 1 and 10. Because of int.Parse, min must be an integer string.
			int add1 = Mathf.Max(int.Parse(minString), 1);
			int add10 = Mathf.Max(int.Parse(minString) * 10, 10);
			
			GUI.Label(new Rect(divSpaceX, divY + labelH * i, labelW, labelH), type.ToString());
			
			// Buttons sit side by side after the label. cnt++ moves through slots 0 to 3, and the
			// text field takes slot 4 plus 10.
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "+"))
			{
				SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                       , minString, maxString
				                                                                                       , add1);
			}
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "-"))
			{
				SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                       , minString, maxString
				                                                                                       , -add1);
			}
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "++"))
			{
				SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                       , minString, maxString
				                                                                                       , add10);
			}
			if (GUI.Button(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++, divY + labelH * i, buttonSpaceX, labelH), "--"))
			{
				SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value = AddValue(value, valueType
				                                                                                       , minString, maxString
				                                                                                       , -add10);
			}
			
			//手入力用
			GUILayout.BeginArea(new Rect(divSpaceX + labelW + buttonSpaceX * cnt++ + 10, divY + labelH * i, fieldW, labelH));
			// Shows the stored value and returns the edited text, limited to 10 characters.
			string textFieldValue = GUILayout.TextField(SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value, 10);
			// Non-empty input is clamped and stored on every pass. An emptied field leaves the
			// previous value in place.
			if (!string.IsNullOrEmpty(textFieldValue))
			{
				SingletonMonoBehaviour<PVPCommonParam>.Instance.Param.paramList[type].value = CapValue(textFieldValue, valueType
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
			// Adding and then subtracting min leaves max unchanged, apart from float rounding.
			float max = float.Parse(_max)+ float.Parse(_min) - float.Parse(_min);
			// The factor reduces to 0.01 for any nonzero max: with max 10, 10/1/10/100 = 0.01, so
			// + adds 0.01 and ++ adds 0.1.
			buf += _add * (max/(max/10f)/10f/100f);
			return CapValue(buf.ToString(), _type, _min, _max);
		}
		else
		{
			Debug.LogError("invalid type : " + _type.ToString());
		}
		
		// Reached only for an unsupported type, and returns the value as given.
		return _value;
	}
	//無効値を丸める.
	private string CapValue(string _value, Type _type, string _min, string _max)
	{
		if (_type == typeof(int))
		{
			int buf;
			// Text that does not parse is returned unchanged, so partial input such as "-"
			// survives until it becomes a number.
			if (int.TryParse(_value, out buf))
			{
				// Clamps into [min, max]: with min 0 and max 1000, typing 1500 stores "1000".
				buf = Mathf.Max(buf, int.Parse(_min));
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
				// A valid float is stored with three decimals, so typed 2.5 comes back as "2.500"
				// on the same pass.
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
