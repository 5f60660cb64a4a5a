/*
 * Loads one story scenario from the STORY_XML asset bundle. An info XML lists file names for
 * backgrounds, characters, character names, SE and BGM, and a per-story XML holds the title, name
 * and ordered steps. Load is a coroutine the caller drives while polling IsLoaded and IsLoadError.
 * Steps refer to the lists by index, so step.bg = 2 means GetBgFileName(2). The message helpers
 * remove "[...]" tags or replace [PLAYER] and [ATTR]. Because StepData is a struct, the helpers
 * that change a step copy it out, edit it and write it back into m_StepList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StoryData
{
	public enum CHARA
	{
		_1_,
		_2_,
		MAX
	}

	/// <summary>
	/// A value type: GetStep returns a copy, and edits to it do not reach m_StepList.
	/// </summary>
	public struct StepData
	{
		public int id;

		public int frame;

		public bool input;

		public int bg;

		/// <summary>
		/// chara, face, pose and pos_x each hold two entries, index 0 from the "_1" tags and 1 from
		/// the "_2" tags, with -1 when the XML omits them.
		/// </summary>
		public int[] chara;

		public int[] face;

		public int[] pose;

		public int[] pos_x;

		public int bgm;

		public int mes_dir;

		public int mes_chara;

		public string message;

		public int voice;
	}

	private int m_StoryId;

	private string m_StoryTitle;

	private string m_StoryName;

	private bool m_Loaded;

	private bool m_LoadError;

	private List<string> m_BgFileList;

	private List<string> m_CharaFileList;

	private List<string> m_CharaNameList;

	private List<string> m_SeFileList;

	private List<string> m_BgmFileList;

	private List<StoryData.StepData> m_StepList;

	public StoryData()
	{
		this.m_StoryId = -1;
		this.m_StoryName = string.Empty;
		this.m_Loaded = false;
		this.m_LoadError = false;
		this.m_BgFileList = new List<string>();
		this.m_CharaFileList = new List<string>();
		this.m_CharaNameList = new List<string>();
		this.m_SeFileList = new List<string>();
		this.m_BgmFileList = new List<string>();
		this.m_StepList = new List<StoryData.StepData>();
	}

	/// <summary>
	/// m_Loaded is cleared at the start, but the lists are not, so a second Load on the same
	/// instance appends to the earlier entries and steps. Use a new StoryData per story.
	/// </summary>
	public IEnumerator Load(int story_id)
	{
		this.m_Loaded = false;
		TextAsset Info_xmlFile = null;
		// The callback may run on a later frame; the loop below waits until it sets the asset or
		// the error flag.
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load("STORY_XML", delegate(AssetBundle bundle)
		{
			if (bundle == null)
			{
				this.m_LoadError = true;
			}
			else
			{
				Info_xmlFile = (bundle.Load("StoryDatainfo") as TextAsset);
				if (Info_xmlFile == null)
				{
					this.m_LoadError = true;
				}
			}
		}, 0, AssetBundleManager.TYPE.AD_HOC);
		while (Info_xmlFile == null)
		{
			if (this.m_LoadError)
			{
				// Ends without setting m_Loaded, so IsLoaded stays false and IsLoadError is true.
				yield break;
			}
			yield return null;
		}
		XmlDocument Info_xdoc = new XmlDocument();
		if (Info_xmlFile != null)
		{
			Info_xdoc.LoadXml(Info_xmlFile.text.ToString());
		}
		// Each <type name="..."> element feeds one list, and each <filename> child is appended in
		// document order, so its position becomes the index that steps use.
		XmlNodeList Info_Node = Info_xdoc.GetElementsByTagName("type");
		for (int i = 0; i < Info_Node.Count; i++)
		{
			if (Info_Node[i].Attributes["name"].Value == "BG")
			{
				this.StoryInfoTagParser(ref this.m_BgFileList, Info_Node[i].ChildNodes);
			}
			if (Info_Node[i].Attributes["name"].Value == "CHARA")
			{
				this.StoryInfoTagParser(ref this.m_CharaFileList, Info_Node[i].ChildNodes);
			}
			if (Info_Node[i].Attributes["name"].Value == "CHARA_NAME")
			{
				this.StoryInfoTagParser(ref this.m_CharaNameList, Info_Node[i].ChildNodes);
			}
			if (Info_Node[i].Attributes["name"].Value == "SE")
			{
				this.StoryInfoTagParser(ref this.m_SeFileList, Info_Node[i].ChildNodes);
			}
			if (Info_Node[i].Attributes["name"].Value == "BGM")
			{
				this.StoryInfoTagParser(ref this.m_BgmFileList, Info_Node[i].ChildNodes);
			}
		}
		yield return null;
		TextAsset Data_xmlFile = null;
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load("STORY_XML", delegate(AssetBundle bundle)
		{
			if (bundle == null)
			{
				this.m_LoadError = true;
			}
			else
			{
				// If this story's asset is not in the bundle, the story/StoryData_9999 resource is
				// loaded instead.
				Data_xmlFile = (bundle.Load("StoryData_" + story_id.ToString()) as TextAsset);
				if (Data_xmlFile == null)
				{
					Data_xmlFile = (Resources.Load("story/StoryData_9999") as TextAsset);
				}
			}
		}, 0, AssetBundleManager.TYPE.AD_HOC);
		while (Data_xmlFile == null)
		{
			if (this.m_LoadError)
			{
				yield break;
			}
			yield return null;
		}
		XmlDocument Data_xdoc = new XmlDocument();
		if (Data_xmlFile != null)
		{
			Data_xdoc.LoadXml(Data_xmlFile.text.ToString());
		}
		// Only the first <story> element in document order is parsed; nested <story> name elements
		// inside it are handled by StoryTagParser.
		XmlNodeList Data_Node = Data_xdoc.GetElementsByTagName("story");
		for (int j = 0; j < Data_Node.Count; j++)
		{
			if (Data_Node[j].Name == "story")
			{
				this.StoryTagParser(story_id, Data_Node[j].ChildNodes);
				break;
			}
		}
		yield return null;
		// Set only when both XML files have been read, after one more frame.
		this.m_Loaded = true;
		Debug.Log("StoryData: Load Finish");
		yield break;
	}

	public bool IsLoaded()
	{
		return this.m_Loaded;
	}

	public bool IsLoadError()
	{
		return this.m_LoadError;
	}

	public int GetStoryId()
	{
		return this.m_StoryId;
	}

	public string GetStoryTitle()
	{
		return this.m_StoryTitle;
	}

	public string GetStoryName()
	{
		return this.m_StoryName;
	}

	public int GetStepMax()
	{
		return this.m_StepList.Count;
	}

	/// <summary>
	/// GetBgFileName, GetCharaFileName and GetCharaNameID throw ArgumentOutOfRangeException for an
	/// index outside the list, including the -1 used for unset step fields.
	/// </summary>
	public string GetBgFileName(int id)
	{
		return this.m_BgFileList[id];
	}

	public string GetCharaFileName(int id)
	{
		return this.m_CharaFileList[id];
	}

	public string GetCharaNameID(int id)
	{
		return this.m_CharaNameList[id];
	}

	/// <summary>
	/// Converts the listed name to the matching Sound.BGM member; Enum.Parse throws
	/// ArgumentException when no member has that name.
	/// </summary>
	public Sound.BGM GetSoundBGM(int bgm_id)
	{
		string file_name = this.m_BgmFileList[bgm_id];
		return (Sound.BGM)Enum.Parse(typeof(Sound.BGM), file_name);
	}

	public Sound.SE GetSoundSE(int se_id)
	{
		string file_name = this.m_SeFileList[se_id];
		return (Sound.SE)Enum.Parse(typeof(Sound.SE), file_name);
	}

	/// <summary>
	/// An out-of-range index gives a default StepData with id 0 and null arrays and message, not
	/// the -1 values the parser uses.
	/// </summary>
	public StoryData.StepData GetStep(int index)
	{
		if (index >= 0 && index < this.m_StepList.Count)
		{
			return this.m_StepList[index];
		}
		Debug.LogError("GetStep: Invalid index = " + index);
		return default(StepData);
	}

	public void RemoveMessageTag(int step_index, int messege_cnt)
	{
		if (step_index >= 0 && step_index < this.m_StepList.Count)
		{
			string message = this.RemoveMessageTag(messege_cnt, this.m_StepList[step_index].message);
			StoryData.StepData step = this.m_StepList[step_index];
			step.message = message;
			this.m_StepList[step_index] = step;
		}
	}

	/// <summary>
	/// Removes from messege_cnt through the next ']' inclusive. For "ab[x]c" with messege_cnt 2,
	/// tag_end is 4 and 3 characters go, leaving "abc". With no ']' after that point, tag_end is
	/// -1, the count is negative and Remove throws.
	/// </summary>
	public string RemoveMessageTag(int messege_cnt, string message)
	{
		int tag_end = message.IndexOf(']', messege_cnt);
		return message.Remove(messege_cnt, tag_end + 1 - messege_cnt);
	}

	public void AllRemoveMessageTag(int step_index)
	{
		if (step_index >= 0 && step_index < this.m_StepList.Count)
		{
			for (int i = 0; i < this.m_StepList[step_index].message.Length; i++)
			{
				if (this.m_StepList[step_index].message[i] == '[')
				{
					this.RemoveMessageTag(step_index, i);
					// Steps back so the character that moved into position i is checked again;
					// otherwise the second tag in "[a][b]" would be skipped.
					i--;
				}
			}
		}
	}

	public string AllRemoveMessageTag(string message)
	{
		for (int i = 0; i < message.Length; i++)
		{
			if (message[i] == '[')
			{
				message = this.RemoveMessageTag(i, message);
				i--;
			}
		}
		return message;
	}

	private void StoryInfoTagParser(ref List<string> list, XmlNodeList nodeList)
	{
		for (int i = 0; i < nodeList.Count; i++)
		{
			if (nodeList[i].Name == "filename")
			{
				list.Add(nodeList[i].InnerText);
			}
		}
	}

	/// <summary>
	/// Handles the &lt;title&gt;, &lt;story&gt; and &lt;step&gt; children, appending one StepData
	/// per &lt;step&gt; in document order. Unknown child tags are ignored. A non-numeric value
	/// makes int.Parse throw a FormatException out of Load.
	/// </summary>
	private void StoryTagParser(int story_id, XmlNodeList nodeList)
	{
		this.m_StoryId = story_id;
		StoryData.StepData step = new StoryData.StepData();
		for (int i = 0; i < nodeList.Count; i++)
		{
			XmlNode xmlNode = nodeList[i];
			if (xmlNode.Name == "title")
			{
				this.m_StoryTitle = xmlNode.InnerText;
			}
			else if (xmlNode.Name == "story")
			{
				this.m_StoryName = xmlNode.InnerText;
			}
			else if (xmlNode.Name == "step")
			{
				// Reset for each step because step is reused; -1 marks fields the XML left out.
				// The arrays are new each time so earlier steps do not share them.
				step.id = -1;
				step.frame = 0;
				step.input = false;
				step.bg = -1;
				step.chara = new int[2];
				step.face = new int[2];
				step.pose = new int[2];
				step.pos_x = new int[2];
				for (int j = 0; j < 2; j++)
				{
					step.chara[j] = -1;
					step.face[j] = -1;
					step.pose[j] = -1;
					step.pos_x[j] = -1;
				}
				step.bgm = -1;
				step.mes_dir = 0;
				step.mes_chara = 0;
				step.message = null;
				step.voice = -1;
				XmlNodeList childNodes = xmlNode.ChildNodes;
				foreach (XmlNode childNode in childNodes)
				{
					string name = childNode.Name;
					switch (name)
					{
					case "id":
						step.id = int.Parse(childNode.InnerText);
						break;
					case "frame":
						step.frame = int.Parse(childNode.InnerText);
						break;
					case "wait":
						// "wait" sets input to true only when the value is exactly 1.
						step.input = (int.Parse(childNode.InnerText) == 1);
						break;
					case "bg":
						step.bg = int.Parse(childNode.InnerText);
						break;
					case "chara_1":
						step.chara[0] = int.Parse(childNode.InnerText);
						break;
					case "face_1":
						step.face[0] = int.Parse(childNode.InnerText);
						break;
					case "pose_1":
						step.pose[0] = int.Parse(childNode.InnerText);
						break;
					case "pos_1":
						step.pos_x[0] = int.Parse(childNode.InnerText);
						break;
					case "chara_2":
						step.chara[1] = int.Parse(childNode.InnerText);
						break;
					case "face_2":
						step.face[1] = int.Parse(childNode.InnerText);
						break;
					case "pose_2":
						step.pose[1] = int.Parse(childNode.InnerText);
						break;
					case "pos_2":
						step.pos_x[1] = int.Parse(childNode.InnerText);
						break;
					case "bgm":
						step.bgm = int.Parse(childNode.InnerText);
						break;
					case "mes_dir":
						step.mes_dir = int.Parse(childNode.InnerText);
						break;
					case "mes_chara":
						step.mes_chara = int.Parse(childNode.InnerText);
						break;
					case "message":
						step.message = childNode.InnerText;
						break;
					case "voice":
						step.voice = int.Parse(childNode.InnerText);
						break;
					}
				}
				this.m_StepList.Add(step);
			}
		}
	}

	/// <summary>
	/// Replaces every [PLAYER] with the user name and every [ATTR] with the attribute name; other
	/// tags are left in place.
	/// </summary>
	public string StoryMessageTagParser(string message)
	{
		string parsed = message.Replace("[PLAYER]", UserStatusManager.GetUserName());
		parsed = parsed.Replace("[ATTR]", UserStatusManager.GetAttrName());
		return parsed;
	}

	/// <summary>
	/// Writes the replaced text back into the stored step, so later reads of that step see the
	/// names instead of the tags.
	/// </summary>
	public string StoryMessageTagParser(int stepIdx)
	{
		string parsed = this.StoryMessageTagParser(this.m_StepList[stepIdx].message);
		StoryData.StepData step = this.m_StepList[stepIdx];
		step.message = parsed;
		this.m_StepList[stepIdx] = step;
		return parsed;
	}

	/// <summary>
	/// True when nothing is left after every "[...]" tag is removed, e.g. "[a][b]". A step with no
	/// &lt;message&gt; has a null message, and this then throws.
	/// </summary>
	public bool IsTagOnlyStep(int stepIdx)
	{
		string bare_message = this.AllRemoveMessageTag(this.m_StepList[stepIdx].message);
		return bare_message.Length == 0;
	}

	/// <summary>
	/// Writes m_StoryTitle, which GetStoryTitle returns; GetStoryName is not affected.
	/// </summary>
	public void SetStoryName(string str)
	{
		this.m_StoryTitle = str;
	}
}
