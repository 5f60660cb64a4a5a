/*
 * Keeps the battle tuning values in a singleton that persists across scene loads. Each ParamType
 * has one string value plus its declared type and min/max bounds. Init calls Read, which parses an
 * XML text asset from the battleparam bundle and overwrites the value of each element whose name
 * matches an enum member. Get hands the raw string to callers. Write saves a CommonParam back to
 * the asset folder as one element per member in enum order, which is the order Read's single
 * forward pass expects.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System;
using System.Collections.Generic;

public class BattleCommonParam : SingletonMonoBehaviour<BattleCommonParam>
{
	/// <summary>
	/// Member order is part of the file format, because Write emits elements by ascending value and
	/// the setting menu places rows by it. MaxNum is only a count and loop bound, and paramList has
	/// no entry for it.
	/// </summary>
	public enum ParamType
	{
		StartAreaScale = 0,
		RangeKinsetu,
		RangeJyuugeki,
		RangeSyahou,
		WeakDamageAdd,
		WeakDamageSub,
		DamageAdjustPtoE,
		DamageAdjustEtoP,
		HpOnEditorRobo,
		AttackOnEditorRobo,
		SpeedOnEditorRobo,
		RoboScale,
		PlayerShotAngle,
		EnemyShotAngle,
		NpcShotAngle,
		PlayerSearchAngle,
		EnemySearchAngle,
		NpcSearchAngle,
		SwipeTime,
		RoboColScale,
		EditorRoboId_1,
		EditorRoboId_2,
		EditorRoboId_3,
		EditorRoboId_4,
		EditorRoboId_5,
		EditorRoboLSkill,
		EditorRoboLSkillLevel,
		EditorRoboTKSkillLevel,
		BackAttackDamageAdd,
		MaxNum,
	}
	
	/// <summary>
	/// The setting menu uses the list copy below to hide these parameters, but Read and Write still
	/// cover them like any other member.
	/// </summary>
	private static ParamType[] editorOnlyTypes = new ParamType[]
	{
		ParamType.HpOnEditorRobo,
		ParamType.AttackOnEditorRobo,
		ParamType.SpeedOnEditorRobo,
		ParamType.EditorRoboId_1,
		ParamType.EditorRoboId_2,
		ParamType.EditorRoboId_3,
		ParamType.EditorRoboId_4,
		ParamType.EditorRoboId_5,
		ParamType.EditorRoboLSkill,
		ParamType.EditorRoboLSkillLevel,
		ParamType.EditorRoboTKSkillLevel
	};
	
	public static List<ParamType> EditorOnlyTypes = new List<ParamType>(editorOnlyTypes);
	
	public class CommonParam
	{
		/// <summary>
		/// One parameter held as text. type (int or float) tells the editor how to parse and step
		/// it, min and max are the clamp bounds as strings, and value equals min until Read or an
		/// edit replaces it.
		/// </summary>
		public class ParamValue
		{
			public Type type = null;
			public string value = null;
			public string min = null;
			public string max = null;
			
			public ParamValue(Type _type, string _min, string _max)
			{
				type = _type;
				value = _min;
				min = _min;
				max = _max;
			}
		}
		
		public Dictionary<ParamType, ParamValue> paramList = null;
		
		/// <summary>
		/// Adds an entry for every member below MaxNum, so an enum member added without a matching
		/// Add here makes Get throw KeyNotFoundException. Bounds come from ToString on literals, so
		/// 0f gives "0" and 10f gives "10", and float bounds are whole-number strings.
		/// </summary>
		public CommonParam()
		{
			paramList = new Dictionary<ParamType, ParamValue>();
			paramList.Add(ParamType.StartAreaScale,			new ParamValue(typeof(float), 0f.ToString(), 	1f.ToString()));
			paramList.Add(ParamType.RangeKinsetu,			new ParamValue(typeof(int), 0.ToString(), 		100.ToString()));
			paramList.Add(ParamType.RangeJyuugeki,			new ParamValue(typeof(int), 0.ToString(), 		100.ToString()));
			paramList.Add(ParamType.RangeSyahou,			new ParamValue(typeof(int), 0.ToString(), 		100.ToString()));
			paramList.Add(ParamType.WeakDamageAdd,			new ParamValue(typeof(float), 1f.ToString(), 	10f.ToString()));
			paramList.Add(ParamType.WeakDamageSub,			new ParamValue(typeof(float), 0f.ToString(), 	1f.ToString()));
			paramList.Add(ParamType.DamageAdjustPtoE,		new ParamValue(typeof(int), 1.ToString(), 		100.ToString()));
			paramList.Add(ParamType.DamageAdjustEtoP,		new ParamValue(typeof(int), 1.ToString(), 		100.ToString()));
			paramList.Add(ParamType.HpOnEditorRobo,			new ParamValue(typeof(int), 100.ToString(), 	100000.ToString()));
			paramList.Add(ParamType.AttackOnEditorRobo,		new ParamValue(typeof(int), 100.ToString(), 	100000.ToString()));
			paramList.Add(ParamType.SpeedOnEditorRobo,		new ParamValue(typeof(int), 100.ToString(), 	10000.ToString()));
			paramList.Add(ParamType.RoboScale,				new ParamValue(typeof(float), 1f.ToString(),	2f.ToString()));
			paramList.Add(ParamType.PlayerShotAngle,		new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EnemyShotAngle,			new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.NpcShotAngle,			new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.PlayerSearchAngle,		new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EnemySearchAngle,		new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.NpcSearchAngle,			new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.SwipeTime,				new ParamValue(typeof(float), 1f.ToString(),	10f.ToString()));
			paramList.Add(ParamType.RoboColScale,			new ParamValue(typeof(float), 0f.ToString(), 	2f.ToString()));
			paramList.Add(ParamType.EditorRoboId_1,			new ParamValue(typeof(int), 1.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EditorRoboId_2,			new ParamValue(typeof(int), 1.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EditorRoboId_3,			new ParamValue(typeof(int), 1.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EditorRoboId_4,			new ParamValue(typeof(int), 1.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EditorRoboId_5,			new ParamValue(typeof(int), 1.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EditorRoboLSkill,		new ParamValue(typeof(int), 1.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.EditorRoboLSkillLevel,	new ParamValue(typeof(int), 1.ToString(), 		100.ToString()));
			paramList.Add(ParamType.EditorRoboTKSkillLevel,	new ParamValue(typeof(int), 1.ToString(), 		100.ToString()));
			paramList.Add(ParamType.BackAttackDamageAdd,	new ParamValue(typeof(float), 0f.ToString(), 	10f.ToString()));
		}
	}
	
	/// <summary>
	/// The live values; the setting menu edits this instance directly, so a change applies before
	/// any save.
	/// </summary>
	public CommonParam Param = new CommonParam();
	
	public static string xmlPath = "battleparam/commonParam.xml";
	
	// 書き込みをwindows依存にしないため
	public static string xmlFullPath = "Assets/AssetBundleResources/" + xmlPath;
	
	/// <summary>
	/// Returns the stored text unparsed, for example "0.500" after a float edit, or whatever the
	/// XML held. MaxNum throws KeyNotFoundException.
	/// </summary>
	public static string Get(ParamType _type)
	{
		return Instance.Param.paramList[_type].value;
	}

	protected override void Init()
	{
		base.Init ();
		if (_DontDestroyOnLoad == false)  {
			DontDestroyOnLoad(gameObject);
		}
		Read();
	}
	
	/// <summary>
	/// Only elements present in the file overwrite values, and a missing one keeps its current text
	/// (min, or an unsaved edit). Text is stored without validation or clamping. Any failure,
	/// including a null asset surfacing as NullReferenceException, is logged and keeps the values
	/// read so far.
	/// </summary>
	public static void Read()
	{
		Debug.Log("BattleCommonParam Read Start.");
		Debug.Log("-----------------------------");
				
		try
		{
			TextAsset textAsset = SsAssetBundleManager.GetTextAsset(xmlPath, SsAssetBundleManager.SSType.battleparam);
			StringReader stringReader = new StringReader(textAsset.ToString());
			
			XmlTextReader textReader = new XmlTextReader(stringReader);
			// Turns off resolution of external DTDs and entities, so parsing depends on the asset
			// text alone.
			textReader.XmlResolver = null;
			
			textReader.Read();
			
			while(!textReader.EOF)
			{
				if(textReader.NodeType ==  XmlNodeType.Element) 
				{
					// 開始タグの時のみ処理する
					
					
				    //要素
				    if(textReader.IsStartElement("BattleCommonParam")){//始まりタグスキップ
				        // Read rather than Skip on the root, because Skip would jump past all of
				        // its children.
				        textReader.Read();
				    }
				    else
				    {// 要素のノードの名前と中身
						
						
						// ReadElementString advances the reader, so later enum names are tested
						// against the next element in the same pass; matching needs file order to
						// follow enum order. An element matching no name is skipped so the loop
						// always moves on.
						if (!Enum.IsDefined(typeof(ParamType), textReader.Name) || textReader.Name == ParamType.MaxNum.ToString())
						{
							// Skip moves past the unknown element and its content. Execution then
							// still reaches the for loop, which tests names against whichever node
							// the reader now sits on.
							textReader.Skip();
						}
						for (int i = 0; i < (int)ParamType.MaxNum; i++)
						{
							ParamType paramType = (ParamType)i;
						
							string nodeName = paramType.ToString();
						
							if (textReader.IsStartElement(nodeName))
							{
								// ReadElementString throws XmlException on an element with child
								// elements, which ends the whole Read through the catch below.
								string val = textReader.ReadElementString(nodeName);
								
								Instance.Param.paramList[paramType].value = val;
								Debug.Log("->" + nodeName + " : " + val);
							}
						
							
						}
						

					}
				}
				else
				{
					textReader.Read();
				}
			}
			
			textReader.Close();
			
			Debug.Log("-----------------------------");
			Debug.Log("BattleCommonParam Read End.");
		}
		catch(FileNotFoundException e)
		{
			Debug.LogError(e.Message);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
	
	
	// 編集実行中のみ書き込みできます
	public static void Write(CommonParam _param)
	{
		// Emits every member below MaxNum, so the output holds all parameters whatever the last
		// Read found. It saves _param, which need not be Instance.Param.
		Debug.Log("BattleCommonParam Write Start.");
		
		try
		{
			// FileMode.Create truncates any existing file. The relative path resolves against the
			// process working directory.
			FileStream fileStream = new FileStream(xmlFullPath, FileMode.Create, FileAccess.Write);
		    XmlTextWriter textWriter = new XmlTextWriter(fileStream,  Encoding.UTF8);
		
		    textWriter.Formatting = Formatting.Indented; //インデントの設定
		
		    //XMLファイルの開始要素
		    textWriter.WriteStartDocument();
		    textWriter.WriteWhitespace("\n");//改行操作
		    textWriter.WriteStartElement("BattleCommonParam");
		    
		    
		    for (int i = 0; i < (int)ParamType.MaxNum; i++)
		    {
				ParamType paramType = (ParamType)i;
				
		    	string nodeName = paramType.ToString();
		    	
		    	//要素の開始要素
		    	textWriter.WriteStartElement(nodeName);
		    	// The text is written as stored, for example a float edited to "0.510" becomes
		    	// <StartAreaScale>0.510</StartAreaScale>.
		    	textWriter.WriteString(_param.paramList[paramType].value);
		    	textWriter.WriteEndElement();
			}
		
		
		    //要素の終了タグ
		    textWriter.WriteEndElement();
		    textWriter.WriteWhitespace("\n");
		    textWriter.WriteComment("end of document");
		    textWriter.WriteEndDocument();
		    
		    textWriter.Close();
		    fileStream.Close();
		    
		    Debug.Log("BattleCommonParam Write End.");

		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
}
