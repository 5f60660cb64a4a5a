/*
 * Looks up localized strings by key for Japanese or English, reading base tables from Resources
 * and optional update tables stored through the save file base class. Each lookup tries the
 * selected language's update table first and falls back to its base table. The constructor loads
 * all tables once. Saving new update text only writes the file, so LoadUpdateTable must run again
 * before lookups see the new text.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// 文字列管理クラス.
/// 
/// Strings/text/[jp,en...]
/// </summary>
public class StringTable : BaseSaveFileManager
{
	private static readonly string DATA_NAME_JP = "txt_jp.xml";
	private static readonly string DATA_NAME_EN = "txt_en.xml";
	public enum Localize{
        JP,
        EN,
    }

	/// <summary>
	/// Defaults to JP, the enum's first value, until SetLanguage is called.
	/// </summary>
	private Localize m_Localize;
	
	private Dictionary<string, string> m_StringTableJP = new Dictionary<string, string>();
	private Dictionary<string, string> m_StringTableEN = new Dictionary<string, string>();
	
	/// <summary>
	/// These become null when no saved update file exists, which is why the lookups check for null.
	/// </summary>
	private Dictionary<string, string> m_StringUpdateTableJP = new Dictionary<string, string>();
	private Dictionary<string, string> m_StringUpdateTableEN = new Dictionary<string, string>();
	
	protected static StringTable instance;
	
	private StringTable()
	{
		Load();
	}
	
	public static StringTable Instance
	{
		get 
		{
			if(instance == null)
			{
				instance = new StringTable();
				if(instance == null) Debug.LogError("Instance Error");
			}
			return instance;
		}
	}
	
	/// <summary>
	/// 文字列を取得する
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="name">Name.</param>
	public string GetText(string name)
	{
		switch(m_Localize)
		{
			case Localize.JP:
				//update
				if(m_StringUpdateTableJP != null && m_StringUpdateTableJP.ContainsKey(name))
				{
					return m_StringUpdateTableJP[name];
				}
				
				//del
				if(m_StringTableJP.ContainsKey(name))
				{
					return m_StringTableJP[name];
				}
				break;
			case Localize.EN:
				//update
				if(m_StringUpdateTableEN != null && m_StringUpdateTableEN.ContainsKey(name))
				{
					return m_StringUpdateTableEN[name];
				}
				
				//del
				if (m_StringTableEN.ContainsKey(name))
				{
					return m_StringTableEN[name];
				}
				break;
		}
		// A missing key returns the key prefixed with None: rather than null.
		return "None:" + name;
	}
	
	/// <summary>
	/// 文字列を取得する
	/// </summary>
	/// <returns>
	/// True 文字を取得できた
	/// False 文字が存在しない
	/// </returns>
	public bool GetText(string name, ref string text)
	{
		switch(m_Localize)
		{
			case Localize.JP:
				//update
				if(m_StringUpdateTableJP != null && m_StringUpdateTableJP.ContainsKey(name))
				{
					text = m_StringUpdateTableJP[name];
					return true;
				}
				
				//del
				if(m_StringTableJP.ContainsKey(name))
				{
					text = m_StringTableJP[name];
					return true;
				}
				break;
			case Localize.EN:
				//update
				if(m_StringUpdateTableEN != null && m_StringUpdateTableEN.ContainsKey(name))
				{
					text = m_StringUpdateTableEN[name];
					return true;
				}
				
				//del
				if (m_StringTableEN.ContainsKey(name))
				{
					text = m_StringTableEN[name];
					return true;
				}
				break;
		}
		// On a miss, text is set to empty and false is returned, so callers can tell a missing key
		// from an empty string.
		text = string.Empty;
		return false;
	}
	
	public string GetFormat(string name, params object[] args)
	{
		// Placeholders in the stored text are filled by string.Format; a missing key formats the
		// None: text instead.
		return string.Format(GetText(name), args);
	}
	
	/// <summary>
	/// 言語設定
	/// </summary>
	public void SetLanguage(Localize localize)
	{
		m_Localize = localize;
	}

	/// <summary>
	/// Resources以下のテーブルをロードする
	/// </summary>
	private void Load()
	{
		// Resources.Load takes these paths without an extension; each base table must exist, or
		// the ToString call in LoadTextAssetTable throws on null.
		m_StringTableJP = LoadTextAssetTable("text/jp/strings");
		m_StringTableEN = LoadTextAssetTable("text/en/strings");
		
		LoadUpdateTable();
	}
	
	/// <summary>
	/// updateテーブルが存在するかどうかのチェック
	/// </summary>
	public bool HasUpdateTable()
	{
		// Only the JP update table is checked, so an update present only for EN is not reported.
		if (m_StringUpdateTableJP == null || 
			m_StringUpdateTableJP.Count == 0) {
			return false;
		}
		return true;
	}
	
	public void LoadUpdateTable()
	{
		m_StringUpdateTableJP = LoadTextUpdateTable(DATA_NAME_JP);
		m_StringUpdateTableEN = LoadTextUpdateTable(DATA_NAME_EN);
	}
	
	/// <summary>
	/// Resources以下のテーブルをロードする
	/// </summary>
	private Dictionary<string, string> LoadTextAssetTable(string table_path)
	{
		TextAsset tmp = Resources.Load(table_path) as TextAsset;
		return LoadTable(tmp.ToString());
	}

	private Dictionary<string, string> LoadTextUpdateTable(string table_path)
	{
		string tmp = _Read(table_path);
		// A null or empty saved file gives a null table rather than an empty one.
		if (tmp != null && tmp != string.Empty) {
			return LoadTable(tmp);
		}
		return null;
	}
	
	private Dictionary<string, string> LoadTable(string xml)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xml);
		// Each string element supplies the key in its name attribute and the text as its inner
		// text; a repeated key keeps the last text.
		XmlNodeList list = xmlDoc.GetElementsByTagName("string");
		foreach(XmlElement ele in list) {
			string name = ele.GetAttribute("name");
			string text = ele.InnerText;
			if (dic.ContainsKey(name)) {
				dic[name] = text;
			}
			else {
				dic.Add(name, text);
			}
		}
		return dic;
	}
	
	/// <summary>
	/// TEXTのアップデートファイルをSAVEに保存する
	/// </summary>
	public bool SaveUpdateTable(Localize localize, string str)
	{
		// Any localize value other than JP writes the English file.
		bool ret = true;
		if (localize == Localize.JP) {
			ret = _Write(DATA_NAME_JP, str);
		}
		else {
			ret = _Write(DATA_NAME_EN, str);
		}
		return ret;
	}
	
	public bool SaveUpdateHtml(Localize localize, string name, string data)
	{
		bool ret = true;
		if (localize == Localize.JP) {
			ret = _Write(name, data);
		}
		else {
			ret = _Write(name, data);
		}
		return ret;
	}
}
