/*
 * Holds the raid-only tuning values as strings keyed by ParamType, each entry with its value type
 * and min and max bounds. Init calls DontDestroyOnLoad unless _DontDestroyOnLoad is already set,
 * then calls Read. Read loads raidParam.xml through SsAssetBundleManager and overwrites only the
 * entries whose tags it finds. Get hands back a raw string for callers to parse, and the settings
 * menu edits entries in place. Write serializes every ParamType in enum order, using the same
 * element names under a RaidCommonParam root that Read expects.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// 襲撃時のみの特殊パラメータ
/// </summary>
public class RaidCommonParam : SingletonMonoBehaviour<RaidCommonParam>
{
	/// <summary>
	/// The RaidParam constructor fills this with each entry at its min, and Read then overwrites
	/// values from the file.
	/// </summary>
	public RaidParam Param = new RaidParam();
	
	public static string xmlPath = "battleparam/raidParam.xml";
	/// <summary>
	/// Write opens this project path with a FileStream, whereas Read passes only xmlPath to the
	/// asset bundle manager.
	/// </summary>
	public static string xmlFullPath = "Assets/AssetBundleResources/" + xmlPath;
	
	/// <summary>
	/// Enum order sets the settings menu's row order, the write order and the order of tag checks
	/// in Read. MaxNum is only a count (24 here) and has no paramList entry.
	/// </summary>
	public enum ParamType
	{
		StunHealInterval = 0,			//回復間隔
		StunHealStartTime,				//回復開始までの時間
		StunHealValue,					//回復量
		StunTime,						//レアボスがスタンする時間
		AddDamageOnStun,				//スタン中の与ダメージアップ倍率
		
		DashStartTime,					//ダッシュが開始される時間
		AddSpeedOnDash,					//ダッシュ中の速度の加算値
		AddSpeedVelOnDash,				//ダッシュ中のプレイヤーの移動速度の加算値
		AddStunMace,					//メイスの場合は
		AddStunKnife,					//ナイフの場合は
		AddStunSword,					//ソードの場合は
		AddStunBlade,					//ブレードの場合は
		AddStunHandGun,					//ハンドガンの場合は
		AddStunRifle,					//ライフルの場合は
		AddStunMachineGun,				//マシンガンの場合は
		AddStunGatling,					//ガトリングの場合は
		AddStunRocket,					//ロケットランチャーの場合は
		AddStunGrenade,					//グレネードの場合は
		AddStunCannon,					//キャノン系統は
		AddStunMissile,					//ミサイルランチャー系統は
		TurnSpeed,						//振り向き速度
		RareRaidDashSpeed,				//レア襲撃の素の前ダッシュ速度
		BindCircleTimeRate,				//縛り縄の光の円の連続維持時間の倍率

		SnakeEyeHpDownRate,				//得意武器補正、蛇に睨まれたの減少値増加
		MaxNum,
	}
	
	/// <summary>
	/// These tags are recognized in the file only so Read can consume them. Their values are logged
	/// and discarded.
	/// </summary>
	public enum BotuParam
	{
		AddDamageOnFullPower = 0,		//渾身の力
		TokkouDamageToRareRaid,			//対レア襲撃ダメージ上昇
		TokkouDamageToBigRaid,			//対大襲撃ダメージ上昇
		TokkouStunToBigRaid,			//対大襲撃スタン上昇
		RareRaidDamageMotionRate,		//レア襲撃特性の攻撃動作中のダメージ倍率
		RareRaidDashType,				//ダッシュの性質が異なる
		MaxNum,
	}

	
	/// <summary>
	/// Empty here, so the settings menu hides no row. A type listed here would be skipped by the
	/// menu but still read and written.
	/// </summary>
	private static ParamType[] _editorOnlyTypes = new ParamType[]{
	};
	public static List<ParamType> EditorOnlyTypes = new List<ParamType>(_editorOnlyTypes);
	
	public class RaidParam
	{
		public Dictionary<ParamType, ParamValue> paramList;
		
		/// <summary>
		/// Every ParamType below MaxNum needs an entry here. Get, Read, Write and the menu index
		/// paramList directly, and a missing key throws KeyNotFoundException.
		/// </summary>
		public RaidParam()
		{
			paramList = new Dictionary<ParamType, ParamValue>();
			// Bounds are stored as strings: 0.0f becomes "0" and 10.0f becomes "10", which is why
			// int.Parse on these mins succeeds in the menu.
			paramList.Add(ParamType.StunHealInterval, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(10.0f).ToString()));
			paramList.Add(ParamType.StunHealStartTime, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(10.0f).ToString()));
			paramList.Add(ParamType.StunHealValue, 							new ParamValue(typeof(int),		(0).ToString(), 		(1000).ToString()));
			paramList.Add(ParamType.StunTime, 								new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddDamageOnStun, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(10.0f).ToString()));
			paramList.Add(ParamType.DashStartTime, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(10.0f).ToString()));
			paramList.Add(ParamType.AddSpeedOnDash, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(10.0f).ToString()));
			paramList.Add(ParamType.AddSpeedVelOnDash, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunMace, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunKnife, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunSword, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunBlade, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunHandGun, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunRifle, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunMachineGun, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunGatling, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunRocket, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunGrenade, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunCannon, 							new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.AddStunMissile, 						new ParamValue(typeof(float),	(0.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.TurnSpeed, 								new ParamValue(typeof(float),	(1.0f).ToString(), 		(100.0f).ToString()));
			paramList.Add(ParamType.RareRaidDashSpeed, 						new ParamValue(typeof(float),	(1.0f).ToString(), 		(10.0f).ToString()));
			paramList.Add(ParamType.BindCircleTimeRate, 					new ParamValue(typeof(float),	(0.0f).ToString(), 		(1.0f).ToString()));

			paramList.Add(ParamType.SnakeEyeHpDownRate, 					new ParamValue(typeof(float),	(0.0f).ToString(), 		(1.0f).ToString()));
		}

		public class ParamValue
		{
			public Type type;
			public string value;
			public string min;
			public string max;

			public ParamValue(Type _type, string _min, string _max)
			{
				type = _type;
				// A new entry starts at its min, so min also serves as the default value.
				value = _min;
				min = _min;
				max = _max;
			}
		}
	}

	/// <summary>
	/// Returns the stored string unparsed; the caller converts it according to the entry's type.
	/// </summary>
	public static string Get(ParamType _type)
	{
		return Instance.Param.paramList[_type].value;
	}
	
	//Awake.
	protected override void Init()
	{
		// The base Init runs first, then the lifetime setup; Read writes through Instance, so it
		// comes last.
		base.Init();
		
		if (!_DontDestroyOnLoad)
		{
			DontDestroyOnLoad(this.gameObject);
		}
		Read();
	}
	
	public static void Read()
	{
		Debug.Log("RaidCommonParam Read Start.");
		Debug.Log("-----------------------------");
		
		try
		{
			TextAsset text = SsAssetBundleManager.GetTextAsset(xmlPath, SsAssetBundleManager.SSType.battleparam);
			
			StringReader strReader = new StringReader(text.ToString());
			XmlTextReader reader = new XmlTextReader(strReader);
			// A null resolver stops the reader from fetching external DTDs or entities.
			reader.XmlResolver = null;
			
			// Moves onto the first node so the loop begins with a current node.
			reader.Read();
			
			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// The root is stepped into rather than skipped, so its children are the next
					// nodes examined.
					if (reader.IsStartElement("RaidCommonParam"))
					{
						reader.Read();
					}
					else
					{
						bool consumed = false;
						for (int i = 0; i < (int)ParamType.MaxNum; i++)
						{
							ParamType type = (ParamType)i;
							string tag = type.ToString();
							
							if (reader.IsStartElement(tag))
							{
								// ReadElementString consumes the element and advances the reader,
								// so later tags in this same loop are tested against the following
								// node. Several consecutive elements that appear in enum order can
								// be taken in one pass.
								string str = reader.ReadElementString(tag);
								// Stored as raw text, with no check against min or max.
								Instance.Param.paramList[type].value = str;
								consumed = true;
								Debug.Log("->" + tag + " : " + str);
							}
						}
						
						//テーブル用
						for (int i = 0; i < (int)BotuParam.MaxNum; i++)
						{
							BotuParam type = (BotuParam)i;
							string tag = type.ToString();
							
							if (reader.IsStartElement(tag))
							{
								string str = reader.ReadElementString(tag);
								Debug.Log("Invalid Param->" + tag + " : " + str);
								consumed = true;
							}
						}
						if (!consumed)
						{
							// Skip moves past the element together with all of its children.
							reader.Skip();
						}
						
					}
				}
				else
				{
					// Only non-element nodes advance the reader here. An element that matches no
					// known tag is skipped above, so the loop keeps moving forward.
					reader.Read();
				}
			}
			
			reader.Close();
			
			Debug.Log("-----------------------------");
			Debug.Log("RaidCommonParam Read End.");
		}
		catch(FileNotFoundException e)
		{
			// Failures, such as a missing asset or malformed XML, are only logged. Entries read
			// before the failure keep their new values, and the rest keep their previous ones.
			Debug.LogError(e.Message);
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
	
	public static void Write(RaidParam _param)
	{
		Debug.Log("RaidCommonParam Write Start.");
		
		try
		{
			// FileMode.Create replaces any existing file at this path.
			FileStream file = new FileStream(xmlFullPath, FileMode.Create, System.IO.FileAccess.Write);
			
			XmlTextWriter writer = new XmlTextWriter(file, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			
			writer.WriteStartDocument();
			writer.WriteWhitespace("\n");
			writer.WriteStartElement("RaidCommonParam");
			
			// Writes every ParamType as one element holding its current string, for example
			// <StunHealValue>0</StunHealValue> right after construction.
			for (int i = 0; i < (int)ParamType.MaxNum; i++)
			{
				ParamType type = (ParamType)i;
				string tag = type.ToString();
				
				writer.WriteStartElement(tag);
				writer.WriteString(_param.paramList[type].value);
				writer.WriteEndElement();
			}
			
			// Closing the root first places the trailing comment after the root element.
			writer.WriteEndElement();
			writer.WriteWhitespace("\n");
			writer.WriteComment("end of document");
			writer.WriteEndDocument();
			writer.Close();
			
			file.Close();
			
			Debug.Log("RaidCommonParam Write End.");
		}
		catch(Exception e)
		{
			// Errors such as a missing directory are logged, and the method returns without
			// rethrowing.
			Debug.LogError(e.Message);
		}
	}
}
