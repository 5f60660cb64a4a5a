/*
 * Keeps the PVP tuning values in a persistent singleton, one string per ParamType with its type
 * and min/max bounds. Init calls Read, which loads them from an XML text asset in the battleparam
 * bundle. Write saves them as one element per member in enum order under a PVPCommonParam root.
 * Get returns the raw string for the caller to parse.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System;
using System.Collections.Generic;

public class PVPCommonParam : SingletonMonoBehaviour<PVPCommonParam>
{
	/// <summary>
	/// Enum order is the element order Write produces and Read expects. MaxNum only bounds loops
	/// and has no entry in paramList.
	/// </summary>
	public enum ParamType
	{
		StageNum = 0,
		StageTime,
		DamageRate,
		DebugStageId,		// デバッグ用ステージID
		MaxNum,
	}
	
	/// <summary>
	/// Empty, so no PVP parameter is marked editor-only.
	/// </summary>
	private static ParamType[] editorOnlyTypes = new ParamType[]
	{
		
	};
	
	public static List<ParamType> EditorOnlyTypes = new List<ParamType>(editorOnlyTypes);
	
	public class PVPParam
	{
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
		
		public PVPParam()
		{
			paramList = new Dictionary<ParamType, ParamValue>();
			paramList.Add(ParamType.StageNum,			new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.StageTime,			new ParamValue(typeof(int), 0.ToString(), 		1000.ToString()));
			paramList.Add(ParamType.DamageRate,			new ParamValue(typeof(float), 0.ToString(), 	1f.ToString()));
			paramList.Add(ParamType.DebugStageId,		new ParamValue(typeof(int), 0.ToString(), 		100.ToString()));
		}
	}
	
	
	public PVPParam Param = new PVPParam();
	
	public static string xmlPath = "battleparam/pvpParam.xml";
	
	// 書き込みをwindows依存にしないため
	public static string xmlFullPath = "Assets/AssetBundleResources/" + xmlPath;
	
	/// <summary>
	/// Returns stored text that the caller must parse; DamageRate, for example, is a float. MaxNum
	/// throws KeyNotFoundException.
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
	/// Only elements found in the file overwrite values, and nothing is clamped. Any exception is
	/// logged and stops parsing, keeping the values read so far.
	/// </summary>
	public static void Read()
	{
		Debug.Log("PVPCommonParam Read Start.");
		Debug.Log("-----------------------------");
				
		try
		{
			TextAsset textAsset = SsAssetBundleManager.GetTextAsset(xmlPath, SsAssetBundleManager.SSType.battleparam);
			StringReader stringReader = new StringReader(textAsset.ToString());
			
			XmlTextReader textReader = new XmlTextReader(stringReader);
			textReader.XmlResolver = null;
			
			textReader.Read();
			
			while(!textReader.EOF)
			{
				if(textReader.NodeType ==  XmlNodeType.Element) 
				{
					// 開始タグの時のみ処理する
					
					
				    //要素
				    if(textReader.IsStartElement("PVPCommonParam")){//始まりタグスキップ
				        textReader.Read();
				    }
				    else
				    {// 要素のノードの名前と中身
						
						
						if (!Enum.IsDefined(typeof(ParamType), textReader.Name) || textReader.Name == ParamType.MaxNum.ToString())
						{
							// continue returns to the while loop, so the node the reader lands on
							// after Skip gets its own node-type check first.
							textReader.Skip();
							continue;
						}
						
						// For example, StageNum followed by StageTime are both read in one for
						// pass. A StageNum placed after StageTime is missed in that pass and read
						// on the next while iteration.
						for (int i = 0; i < (int)ParamType.MaxNum; i++)
						{
							ParamType paramType = (ParamType)i;
						
							string nodeName = paramType.ToString();
						
							if (textReader.IsStartElement(nodeName))
							{
								// Throws XmlException if the element has child elements, which
								// ends Read through the catch.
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
			Debug.Log("PVPCommonParam Read End.");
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
	public static void Write(PVPParam _param)
	{
		// Writes all four parameters from _param in enum order and replaces the file. Errors are
		// logged, not rethrown.
		Debug.Log("PVPCommonParam Write Start.");
		
		try
		{
			// FileMode.Create truncates an existing file, and the relative path resolves against
			// the working directory.
			FileStream fileStream = new FileStream(xmlFullPath, FileMode.Create, FileAccess.Write);
		    XmlTextWriter textWriter = new XmlTextWriter(fileStream,  Encoding.UTF8);
		
		    textWriter.Formatting = Formatting.Indented; //インデントの設定
		
		    //XMLファイルの開始要素
		    textWriter.WriteStartDocument();
		    textWriter.WriteWhitespace("\n");//改行操作
		    textWriter.WriteStartElement("PVPCommonParam");
		    
		    
		    for (int i = 0; i < (int)ParamType.MaxNum; i++)
		    {
				ParamType paramType = (ParamType)i;
				
		    	string nodeName = paramType.ToString();
		    	
		    	//要素の開始要素
		    	textWriter.WriteStartElement(nodeName);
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
		    
		    Debug.Log("PVPCommonParam Write End.");

		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
}
