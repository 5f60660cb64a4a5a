/*
 * Reads a cell sheet from an XML text asset: the texture's pixel size and, for each named cell,
 * its pixel position and size. The cells are kept for lookup by name or by enumeration index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class Ssce
{
	public class TexData
	{
		public Vector2 pos;
		public Vector2 size;
		
		public TexData(Vector2 pos, Vector2 size) {
			this.pos = pos;
			this.size = size;
		}
	}	

	private Vector2 m_TexSize;
	private Dictionary<string, TexData> m_TexData = new Dictionary<string, TexData>();
		
	public Ssce(string ssce_path)
	{
		Load(ssce_path);
	}
	
	public TexData GetTexData(string name)
	{
		if (m_TexData.ContainsKey(name)) {
			return m_TexData[name];
		}
		return null;
	}
	
	public Vector2 GetTexSize() {
		return m_TexSize;
	}

	/// <summary>
	/// Walks the keys in the dictionary's enumeration order, counting index down to zero; an index
	/// past the end yields null.
	/// </summary>
	public string GetTexDataName(int index) {
		foreach (string texDataName in m_TexData.Keys) {
			if (index == 0) {
				return texDataName;
			}
			--index;
		}
		
		return null;
	}
	
	public int GetTexDataNum() {
		return m_TexData.Count;
	}

	private void Load(string ssce_path)
	{
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		XmlNodeList list;

		// テキストアセットをインスタンスにする
		TextAsset tmp = CResourceManager.Load(ssce_path) as TextAsset;
		xml.LoadXml(tmp.ToString());
		
		// XMLデータ提出
		list = xml.GetElementsByTagName("pixelSize");
		foreach(XmlElement elem in list) {
			string txt = elem.InnerText;
			// The text is two integers split on a space, width then height; if several pixelSize
			// elements exist, the last one wins.
			string[] num_list = txt.Split(" "[0]);	// size split
			m_TexSize.x = int.Parse(num_list[0]);
			m_TexSize.y = int.Parse(num_list[1]);
		}
		
		
		list = xml.GetElementsByTagName("cell");
		foreach(XmlElement elem in list) {
			if (elem.HasChildNodes) {
				Dictionary<string, string> dic = new Dictionary<string, string>();
				// Child element names become keys, so each cell needs name, pos and size children;
				// a repeated cell name makes Add throw.
				foreach(XmlElement elem2 in elem.ChildNodes) {
					dic.Add(elem2.LocalName, elem2.InnerText);
				}
				
				string[] pos_list = dic["pos"].Split(" "[0]);	// pos split
				string[] size_list = dic["size"].Split(" "[0]);	// size split
				int px = int.Parse(pos_list[0]);
				int py = int.Parse(pos_list[1]);
				int sx = int.Parse(size_list[0]);
				int sy = int.Parse(size_list[1]);
				
				m_TexData.Add(dic["name"], new TexData(new Vector2(px, py), new Vector2(sx, sy)));
			}
		}
	}
}
