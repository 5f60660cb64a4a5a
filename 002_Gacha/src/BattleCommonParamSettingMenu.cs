/*
 * Draws an immediate-mode GUI for editing the live BattleCommonParam values in place, one row per
 * parameter with four step buttons and a text field. Edits land directly in
 * BattleCommonParam.Instance.Param. Reset reloads the XML, and nothing here calls Write. AddValue
 * and CapValue hold each edit within the parameter's min and max.
 */
using UnityEngine;
using System;

public class BattleCommonParamSettingMenu : MonoBehaviour
{
	void OnGUI()
	{
		// Scales the layout from a 480x800 reference at 1.5x. For example, a 960-wide screen gives
		// sx = 3, so fonts are 30 and the top buttons are 180 wide.
		float sx = Screen.width / 480f * 1.5f;
		float sy = Screen.height / 800f * 1.5f;
		
		// GetStyle returns the skin's shared style, so this font size also reaches other Labels
		// and Buttons drawn with the skin.
		GUIStyle labelStyleL = GUI.skin.GetStyle("Label");
		labelStyleL.fontSize = (int)(10 * sx);
		GUIStyle buttonStyleL = GUI.skin.GetStyle("Button");
		buttonStyleL.fontSize = (int)(10 * sx);
		
		float labelWidthL 	= 60 * sx;
		float labelHeightL 	= 20 * sy;	
		
		float offsetX = 2 * sx;
		float offsetY = 30 * sy;
			
		float paramLabelHeight = 17 * sy;
		float paramLabelWidth  = 120 * sx;
			
		float spaceX = 20 * sx;
			
		float valueFieldWidth = 90 * sx;
		
		// back Home
		if (GUI.Button(new Rect(0, 0, labelWidthL, labelHeightL), "Back"))
		{
			Application.LoadLevel(CommonParamSettingMenuCore.NextScene);
		}
			
		// roboReset
		if (GUI.Button(new Rect(labelWidthL, 0, labelWidthL, labelHeightL), "Reset"))
		{
			BattleCommonParam.Read();
		}
		
		
		// 各項目に「-」「＋」ボタンとテキストフィールドを表示してパラメータを編集
		for (int i = 0; i < (int)BattleCommonParam.ParamType.MaxNum; i++)
		{
			BattleCommonParam.ParamType paramType = (BattleCommonParam.ParamType)i;
			
			// 無視するパラメータはスキップ
			if (BattleCommonParam.EditorOnlyTypes.Contains(paramType)) continue;
				
			string val = BattleCommonParam.Instance.Param.paramList[paramType].value;
			Type type = BattleCommonParam.Instance.Param.paramList[paramType].type;
			string min = BattleCommonParam.Instance.Param.paramList[paramType].min;
			string max = BattleCommonParam.Instance.Param.paramList[paramType].max;
				
			int buttonCount = 0;
			int addVal = Mathf.Max(int.Parse(min), 1);		// データの最大最小が1以下になると表示がおかしくなる子がいるので、加算するときは超えない様にしてます
			// int.Parse of min applies to float rows too, which works because their mins are
			// whole-number strings. Min "0" or "1" gives steps 1 and 10, and min "100" would give
			// 100 and 1000.
			int addVal10 = Mathf.Max(int.Parse(min) * 10, 10);		
			
			// parameter name
			GUI.Label(new Rect(offsetX, offsetY + paramLabelHeight * i, paramLabelWidth, paramLabelHeight), paramType.ToString());

			//  chage parameter value
			if (GUI.Button(new Rect(offsetX + paramLabelWidth+ spaceX * buttonCount++, offsetY + paramLabelHeight * i, spaceX, paramLabelHeight), "+"))
			{
				// Every button steps from val, read before this row's buttons were drawn.
				BattleCommonParam.Instance.Param.paramList[paramType].value =  AddValue(val, type, min, max, addVal);
			}
			if (GUI.Button(new Rect(offsetX + paramLabelWidth+ spaceX * buttonCount++, offsetY + paramLabelHeight * i, spaceX, paramLabelHeight), "-"))
			{
				BattleCommonParam.Instance.Param.paramList[paramType].value = AddValue(val, type, min, max, -addVal);
			}
			if (GUI.Button(new Rect(offsetX + paramLabelWidth+ spaceX * buttonCount++, offsetY + paramLabelHeight * i, spaceX, paramLabelHeight), "++"))
			{
				BattleCommonParam.Instance.Param.paramList[paramType].value = AddValue(val, type, min, max, addVal10);
			}
			if (GUI.Button(new Rect(offsetX + paramLabelWidth+ spaceX * buttonCount++, offsetY + paramLabelHeight * i, spaceX, paramLabelHeight), "--"))
			{
				BattleCommonParam.Instance.Param.paramList[paramType].value = AddValue(val, type, min, max, -addVal10);
			}
			
			GUILayout.BeginArea(new Rect(offsetX + paramLabelWidth+ spaceX * buttonCount++ + 10, offsetY + paramLabelHeight * i, valueFieldWidth, paramLabelHeight));
			
			// 直接数値を入力
			string valString = GUILayout.TextField(BattleCommonParam.Instance.Param.paramList[paramType].value, 10);
			// The field accepts at most 10 characters. Non-empty text passes through CapValue
			// every frame, so a parsable entry is clamped and float-formatted at once; for
			// example, "5" in a [0,1] float row becomes "1.000". An emptied field is not stored,
			// so the old value reappears on the next frame.
			if (string.IsNullOrEmpty(valString) == false)
			{
				BattleCommonParam.Instance.Param.paramList[paramType].value = CapValue(valString, type, min, max);
			}
			
			GUILayout.EndArea();
		}
	}
	
	// 数値の加算、上限、下限
	private string AddValue(string _value, Type _type, string _min, string _max, int _add)
	{
		if (_type == typeof(int))
		{
			int val = int.Parse(_value);
			val += _add;
			return CapValue(val.ToString(), _type, _min, _max);
		}
		else if (_type == typeof(float))
		{
			float val = float.Parse(_value);
			// sa reduces to max, and sa / (sa / 10) reduces to 10, so the factor is 10 / 10 / 100
			// = 0.01. For example, "0.500" with ++ (step 10) gives 0.6, printed as "0.600".
			float sa = float.Parse(_max) + float.Parse(_min) - float.Parse(_min);
			val += _add * ((sa / (sa / 10)) / 10 / 100 );
			
			return CapValue(val.ToString(), _type, _min, _max);
		}
		
		Debug.LogError("invalid type : " + _type.ToString());
		return _value;
	}
	
	// 数値の上限、下限
	private string CapValue(string _value, Type _type, string _min, string _max)
	{
		// Clamps by raising to min and then lowering to max, so "150" in [0,100] gives "100". Text
		// that does not parse, such as "-", is returned as it is.
		if (_type == typeof(int))
		{
			int val;
			
			if (int.TryParse(_value, out val))
			{
				val = Mathf.Max(val, int.Parse(_min));
				val = Mathf.Min(val, int.Parse(_max));
				return val.ToString();
			}
			else
			{
				return _value;
			}
		}
		else if (_type == typeof(float))
		{
			float val;
			
			if (float.TryParse(_value, out val))
			{
				val = Mathf.Max(val, float.Parse(_min));
				val = Mathf.Min(val, float.Parse(_max));
				// Floats always return with three decimals, so 2.5 in [1,2] gives "2.000".
				return val.ToString("F3");
			}
			else
			{
				return _value;
			}
		}
		
		Debug.LogError("invalid type : " + _type.ToString());
		return _value;
	}
}
