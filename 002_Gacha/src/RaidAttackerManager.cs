/*
 * Keeps a static table of T_raid_killer records parsed from JSON and answers lookups against it. A
 * robot matches when its robot_id and boss category both match an entry. Type, damage-ratio and
 * stun-ratio queries apply only while RaidStatusManager reports a raid open; otherwise they return
 * neutral values (0 and 1). The nested RaidAttackerIcon builds a main and a sub icon, each a plane
 * with a text label. It loads a texture and a mask for each icon asynchronously and applies them
 * only once every load of the current generation has reported back. ParseJson must run before any
 * lookup, because it fills both the record list and the category id list that IsRaidAttacker
 * walks.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaidAttackerManager : ParameterBaseInterface
{
	public class RaidAttackerIcon
	{
		/// <summary>
		/// Per-icon slot. m_ResName remembers the last loaded texture's name so an identical
		/// request can be skipped.
		/// </summary>
		public class IconTex
		{
			public string m_ResName;

			public Texture m_Tex;

			public Texture m_Mask;

			public MenuPlane m_Plane;
		}

		public enum ICON_TYPE
		{
			MAIN,
			SUB
		}

		public enum TEXT
		{
			MAIN_DAMAGE_RATIO,
			SUB_DAMAGE_RATIO,
			NUM
		}

		private const string RES_NAME_RAID_ICON = "icon_raid";

		public GameObject m_Root;

		public Dictionary<RaidAttackerManager.RaidAttackerIcon.ICON_TYPE, RaidAttackerManager.RaidAttackerIcon.IconTex> m_Icon;

		public Dictionary<RaidAttackerManager.RaidAttackerIcon.TEXT, MenuText> m_Text;

		/// <summary>
		/// Number of load callbacks expected for the current generation, two per icon whose load
		/// was started.
		/// </summary>
		private int m_LoadMax;

		/// <summary>
		/// Callbacks received for the current generation only. Stale callbacks are not counted.
		/// </summary>
		private int m_LoadedNum;

		/// <summary>
		/// Set when any load of the current generation returns null, which blocks SetTexPlane from
		/// applying textures.
		/// </summary>
		private bool m_ResouceError;

		/// <summary>
		/// Bumped by each LoadStart. Callbacks capture its value and ignore themselves if a newer
		/// LoadStart has begun.
		/// </summary>
		private int m_LoadGen;

		/// <summary>
		/// Builds the GameObject tree: a root, two planes under it, and one MenuText under each
		/// plane. Everything ends up under m_Root, so destroying the root removes the whole icon.
		/// root may be null, in which case the icon stays at the scene top level.
		/// </summary>
		public static RaidAttackerManager.RaidAttackerIcon InstantiateIcon(GameObject root, Vector3 pos)
		{
			RaidAttackerManager.RaidAttackerIcon raidAttackerIcon = new RaidAttackerManager.RaidAttackerIcon();
			raidAttackerIcon.m_Root = new GameObject("RaidAttackerStatus");
			if(root != null)
			{
				raidAttackerIcon.m_Root.transform.parent = root.transform;
			}
			raidAttackerIcon.m_Root.transform.localPosition = pos;
			raidAttackerIcon.m_Root.transform.localScale = Vector3.one;
			raidAttackerIcon.m_Icon = new Dictionary<RaidAttackerManager.RaidAttackerIcon.ICON_TYPE, RaidAttackerManager.RaidAttackerIcon.IconTex>();
			raidAttackerIcon.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN] = new RaidAttackerManager.RaidAttackerIcon.IconTex();
			MenuPlane mainPlane = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			mainPlane.transform.parent = raidAttackerIcon.m_Root.transform;
			mainPlane.name = "RaidAttackerMain";
			mainPlane.transform.localPosition = Vector3.zero;
			mainPlane.transform.localScale = Vector3.one;
			raidAttackerIcon.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Plane = mainPlane;
			raidAttackerIcon.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB] = new RaidAttackerManager.RaidAttackerIcon.IconTex();
			MenuPlane subPlane = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			subPlane.transform.parent = raidAttackerIcon.m_Root.transform;
			subPlane.name = "RaidAttackerSub";
			// The sub plane sits below and to the left of the main plane, whose origin is the
			// root's.
			subPlane.transform.localPosition = new Vector3(-102f, -30f, -1f);
			subPlane.transform.localScale = Vector3.one;
			raidAttackerIcon.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Plane = subPlane;
			raidAttackerIcon.m_Text = new Dictionary<RaidAttackerManager.RaidAttackerIcon.TEXT, MenuText>();
			TextAnchor anchor = TextAnchor.MiddleCenter;
			MenuText mainText = MenuSceneBase.InstantiateMenuText(raidAttackerIcon.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Plane.gameObject).GetComponent<MenuText>();
			mainText.transform.localPosition = new Vector3(0f, -58f, -1f);
			mainText.ChangeFont("font/RaidTokkouMain");
			mainText.SetAnchor(anchor);
			mainText.SetText(string.Empty);
			// Assumes the MenuText prefab has a child named "Text". FindChild returns null
			// otherwise and this line would throw.
			mainText.gameObject.transform.FindChild("Text").transform.localPosition = new Vector3(-36f, 0f);
			raidAttackerIcon.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.MAIN_DAMAGE_RATIO] = mainText;
			MenuText subText = MenuSceneBase.InstantiateMenuText(raidAttackerIcon.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Plane.gameObject).GetComponent<MenuText>();
			subText.transform.localPosition = new Vector3(0f, -30f, -1f);
			subText.ChangeFont("font/RaidTokkouSub");
			subText.SetAnchor(anchor);
			subText.SetText(string.Empty);
			subText.gameObject.transform.FindChild("Text").transform.localPosition = new Vector3(-36f, 0f);
			raidAttackerIcon.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.SUB_DAMAGE_RATIO] = subText;
			return raidAttackerIcon;
		}

		/// <summary>
		/// Picks the first entry of type "1" as main and of type "2" as sub. It resets the counters
		/// before starting loads so callbacks from the new generation count from zero. Labels are
		/// set at once; only textures wait for loading. A missing entry hides its plane and clears
		/// its text.
		/// </summary>
		public void LoadStart(List<T_raid_killer> data)
		{
			if(data == null)
			{
				Debug.LogWarning("RaidAttaclerData is null !!!!!");
				return;
			}
			T_raid_killer tkokou_main = data.Find((T_raid_killer item) => item.raid_killer_type == "1");
			T_raid_killer tkokou_sub = data.Find((T_raid_killer item) => item.raid_killer_type == "2");
			this.m_LoadGen++;
			this.m_LoadedNum = 0;
			this.m_ResouceError = false;
			this.m_LoadMax = 0;
			this.SetIconLoad(this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN], tkokou_main);
			this.SetIconLoad(this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB], tkokou_sub);
			if(this.m_Text != null)
			{
				if(tkokou_main != null)
				{
					this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Plane.gameObject.SetActive(true);
					// float.Parse throws on empty or non-numeric damage_ratio.
					float mainRatio = float.Parse(tkokou_main.damage_ratio);
					int mainWhole = (int)mainRatio;
					// A fractional ratio keeps its original text at a narrower scale. "1.5" gives
					// "×1.5倍" at 0.6x0.8, while "2.0" parses to 2.0 == 2 and shows "×2倍" at 0.8x1.
					if(mainWhole != mainRatio)
					{
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.MAIN_DAMAGE_RATIO].SetText("×" + tkokou_main.damage_ratio + "倍");
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.MAIN_DAMAGE_RATIO].transform.localScale = new Vector3(0.6f, 0.8f, 1f);
					}
					else
					{
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.MAIN_DAMAGE_RATIO].SetText("×" + mainWhole.ToString() + "倍");
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.MAIN_DAMAGE_RATIO].transform.localScale = new Vector3(0.8f, 1f, 1f);
					}
				}
				else
				{
					this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Plane.gameObject.SetActive(false);
					this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.MAIN_DAMAGE_RATIO].SetText(string.Empty);
				}
				if(tkokou_sub != null)
				{
					this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Plane.gameObject.SetActive(true);
					float subRatio = float.Parse(tkokou_sub.damage_ratio);
					int subWhole = (int)subRatio;
					if(subWhole != subRatio)
					{
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.SUB_DAMAGE_RATIO].SetText("×" + tkokou_sub.damage_ratio + "倍");
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.SUB_DAMAGE_RATIO].transform.localScale = new Vector3(0.6f, 0.8f, 1f);
					}
					else
					{
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.SUB_DAMAGE_RATIO].SetText("×" + subWhole.ToString() + "倍");
						this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.SUB_DAMAGE_RATIO].transform.localScale = new Vector3(0.8f, 1f, 1f);
					}
				}
				else
				{
					this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Plane.gameObject.SetActive(false);
					this.m_Text[RaidAttackerManager.RaidAttackerIcon.TEXT.SUB_DAMAGE_RATIO].SetText(string.Empty);
				}
			}
		}

		/// <summary>
		/// Starts the texture and mask loads for one icon. It adds nothing to m_LoadMax when
		/// skipped, so if both icons skip, IsLoaded is already true after LoadStart.
		/// </summary>
		private void SetIconLoad(RaidAttackerManager.RaidAttackerIcon.IconTex icon, T_raid_killer killer)
		{
			if(icon == null || killer == null)
			{
				return;
			}
			int categoryId = -1;
			if(int.TryParse(killer.boss_category_id, out categoryId))
			{
				// Non-positive ids clamp to 0. "-3" loads "icon_raid0".
				if(categoryId <= 0)
				{
					categoryId = 0;
				}
			}
			else
			{
				// An unparsable category starts no load, leaving the icon's previous textures in
				// place.
				Debug.LogWarning("RaidBossId int.Parse Failed !!!! killer.boss_id" + killer.boss_category_id);
				return;
			}
			// Skips reloading when the icon already holds a texture whose name equals the
			// requested resource name.
			if(icon != null && killer != null && icon.m_ResName == "icon_raid" + categoryId.ToString())
			{
				return;
			}
			if(killer != null)
			{
				// The count is raised before either request is issued, so IsLoaded cannot report
				// true between the two requests.
				this.m_LoadMax += 2;
			}
			// Copied into a local so each closure keeps the generation that was current when it
			// was created.
			int gen = this.m_LoadGen;
			AssetBundleManager.LoadResource("icon_raid" + categoryId.ToString(), delegate(UnityEngine.Object res)
			{
				if(gen != this.m_LoadGen)
				{
					return;
				}
				// Counted even on failure, so IsLoaded can reach the total while IsResourceError
				// then reports the failure.
				this.m_LoadedNum++;
				if(res == null)
				{
					this.m_ResouceError = true;
				}
				else
				{
					icon.m_ResName = res.name;
					icon.m_Tex = (res as Texture2D);
					this.SetTexPlane();
				}
			}, AssetBundleManager.TYPE.AD_HOC);
			AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("icon_raid" + categoryId.ToString()), delegate(UnityEngine.Object res)
			{
				if(gen != this.m_LoadGen)
				{
					return;
				}
				this.m_LoadedNum++;
				if(res == null)
				{
					this.m_ResouceError = true;
				}
				else
				{
					icon.m_Mask = (res as Texture2D);
					this.SetTexPlane();
				}
			}, AssetBundleManager.TYPE.AD_HOC);
		}

		/// <summary>
		/// Equality, not &gt;=. With zero expected loads this is true immediately.
		/// </summary>
		public bool IsLoaded()
		{
			return this.m_LoadedNum == this.m_LoadMax;
		}

		public bool IsResourceError()
		{
			return this.m_ResouceError;
		}

		public void SetPosition(Vector3 pos)
		{
			if(this.m_Root != null)
			{
				this.m_Root.transform.localPosition = pos;
			}
		}

		public void SetRenderEnable(bool flag)
		{
			if(this.m_Icon != null)
			{
				foreach(RaidAttackerManager.RaidAttackerIcon.IconTex icon in this.m_Icon.Values)
				{
					icon.m_Plane.SetRenderEnable(flag);
				}
			}
			if(this.m_Text != null)
			{
				foreach(MenuText menuText in this.m_Text.Values)
				{
					menuText.SetRenderEnable(flag, false);
				}
			}
		}

		/// <summary>
		/// Destroy on a MenuText removes only that component. The GameObjects are freed when
		/// m_Root, their ancestor, is destroyed. The planes are dropped from the dictionary without
		/// their own Destroy call for the same reason.
		/// </summary>
		public void Destroy()
		{
			if(this.m_Icon != null)
			{
				this.m_Icon.Clear();
				this.m_Icon = null;
			}
			if(this.m_Text != null)
			{
				foreach(MenuText menuText in this.m_Text.Values)
				{
					UnityEngine.Object.Destroy(menuText);
				}
				this.m_Text.Clear();
				this.m_Text = null;
			}
			if(this.m_Root != null)
			{
				UnityEngine.Object.Destroy(this.m_Root);
				this.m_Root = null;
			}
		}

		/// <summary>
		/// Acts only after every callback of the generation has arrived without error. Each plane
		/// whose texture and mask are both set gets them. An icon skipped as already loaded still
		/// has its stored textures reapplied.
		/// </summary>
		private void SetTexPlane()
		{
			if(!this.IsLoaded())
			{
				return;
			}
			if(this.IsResourceError())
			{
				return;
			}
			if(this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Plane != null && this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Tex != null && this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Mask != null)
			{
				this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Plane.SetTexture(this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Tex, this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.MAIN].m_Mask, false);
			}
			if(this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Plane != null && this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Tex != null && this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Mask != null)
			{
				this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Plane.SetTexture(this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Tex, this.m_Icon[RaidAttackerManager.RaidAttackerIcon.ICON_TYPE.SUB].m_Mask, false);
			}
		}
	}

	private static bool m_RaidEnable = true;

	private static List<int> m_RaidAttackerID = new List<int>();

	/// <summary>
	/// Replaced wholesale by ParseJson, so references taken earlier keep the old list.
	/// </summary>
	public static List<T_raid_killer> m_RaidATtackerList = new List<T_raid_killer>();

	/// <summary>
	/// ParseJson adds to this list but never clears it, so category ids from earlier parses stay
	/// here.
	/// </summary>
	public static List<int> m_RaidBossCategoryIdList = new List<int>();

	/// <summary>
	/// boss_id -1 skips the boss table and searches category "-1". A boss id unknown to RaidTable
	/// returns null, with no fallback.
	/// </summary>
	public static T_raid_killer Get(int boss_id, int robo_id, List<T_raid_killer> cacheList = null)
	{
		string raid_boss_id = "-1";
		if(boss_id != -1)
		{
			M_raid_boss m_raid_boss = RaidTable.Get(boss_id);
			if(m_raid_boss == null)
			{
				return null;
			}
			raid_boss_id = m_raid_boss.raid_boss_category_id;
		}
		return RaidAttackerManager.GetCategory(raid_boss_id, robo_id, cacheList);
	}

	/// <summary>
	/// Linear scan returning the first entry whose robot_id parses and equals robo_id and whose
	/// category string matches exactly, so "01" does not match "1". A non-null cacheList is
	/// searched instead of the static list.
	/// </summary>
	public static T_raid_killer GetCategory(string category_id, int robo_id, List<T_raid_killer> cacheList = null)
	{
		int robotId = 0;
		T_raid_killer result = null;
		List<T_raid_killer> list = (cacheList != null) ? cacheList : RaidAttackerManager.m_RaidATtackerList;
		int index = 0;
		int count = list.Count;
		while(index < count)
		{
			T_raid_killer t_raid_killer = list[index];
			if(int.TryParse(t_raid_killer.robot_id, out robotId) && t_raid_killer.boss_category_id == category_id && robotId == robo_id)
			{
				result = t_raid_killer;
				break;
			}
			index++;
		}
		return result;
	}

	public static T_raid_killer GetMainRaid(int robo_id, List<T_raid_killer> cacheList = null)
	{
		List<T_raid_killer> list;
		if(RaidAttackerManager.IsRaidAttacker(robo_id, out list, cacheList))
		{
			// From the entries found across all known categories, returns the first of type "1",
			// or null if none has that type.
			return list.Find((T_raid_killer data) => data.raid_killer_type == "1");
		}
		return null;
	}

	public static bool IsRaidAttacker(int robo_id, List<T_raid_killer> cacheList = null)
	{
		List<T_raid_killer> list;
		return RaidAttackerManager.IsRaidAttacker(robo_id, out list, cacheList);
	}

	/// <summary>
	/// Walks every known category id in order, converting each to text, and collects at most one
	/// entry per category for this robot. killer stays null rather than empty when nothing matches.
	/// </summary>
	public static bool IsRaidAttacker(int robo_id, out List<T_raid_killer> killer, List<T_raid_killer> cacheList = null)
	{
		bool result = false;
		killer = null;
		int i = 0;
		int count = RaidAttackerManager.m_RaidBossCategoryIdList.Count;
		while(i < count)
		{
			T_raid_killer categoryId = RaidAttackerManager.GetCategory(RaidAttackerManager.m_RaidBossCategoryIdList[i].ToString(), robo_id, cacheList);
			if(categoryId != null)
			{
				if(killer == null)
				{
					killer = new List<T_raid_killer>();
				}
				killer.Add(categoryId);
			}
			i++;
		}
		if(killer != null && killer.Count > 0)
		{
			result = true;
		}
		return result;
	}

	public static bool IsRaidAttacker(int boss_id, int robo_id, List<T_raid_killer> cacheList = null)
	{
		return RaidAttackerManager.Get(boss_id, robo_id, cacheList) != null;
	}

	public static int GetAttackerType(int boss_id, int robo_id, List<T_raid_killer> cacheList = null)
	{
		int attackerType = 0;
		// Returns 0 while no raid is open or when the robot has no entry for this boss's category.
		// int.Parse throws on a non-numeric type.
		if(RaidStatusManager.IsRaidOpen())
		{
			T_raid_killer tRaidKiller = RaidAttackerManager.Get(boss_id, robo_id, cacheList);
			if(tRaidKiller != null)
			{
				attackerType = int.Parse(tRaidKiller.raid_killer_type);
			}
		}
		return attackerType;
	}

	/// <summary>
	/// Falls back to the robot's category "-1" entry when there is no boss-specific one. Example:
	/// no match for the boss's category but a "-1" entry with damage_ratio "1.2" returns 1.2. It
	/// stays 1 when neither exists or no raid is open.
	/// </summary>
	public static float GetDamageRatio(int boss_id, int robo_id, List<T_raid_killer> cacheList = null)
	{
		float damageRatio = 1f;
		if(RaidStatusManager.IsRaidOpen())
		{
			T_raid_killer tRaidKiller = RaidAttackerManager.Get(boss_id, robo_id, cacheList);
			if(tRaidKiller != null)
			{
				damageRatio = float.Parse(tRaidKiller.damage_ratio);
			}
			else
			{
				tRaidKiller = RaidAttackerManager.Get(-1, robo_id, cacheList);
				if(tRaidKiller != null)
				{
					damageRatio = float.Parse(tRaidKiller.damage_ratio);
				}
			}
		}
		return damageRatio;
	}

	/// <summary>
	/// Same lookup and fallback as GetDamageRatio, reading stun_ratio instead.
	/// </summary>
	public static float GetStunRatio(int boss_id, int robo_id, List<T_raid_killer> cacheList = null)
	{
		float stunRatio = 1f;
		if(RaidStatusManager.IsRaidOpen())
		{
			T_raid_killer tRaidKiller = RaidAttackerManager.Get(boss_id, robo_id, cacheList);
			if(tRaidKiller != null)
			{
				stunRatio = float.Parse(tRaidKiller.stun_ratio);
			}
			else
			{
				tRaidKiller = RaidAttackerManager.Get(-1, robo_id, cacheList);
				if(tRaidKiller != null)
				{
					stunRatio = float.Parse(tRaidKiller.stun_ratio);
				}
			}
		}
		return stunRatio;
	}

	/// <summary>
	/// Builds a fresh list from the JSON array and swaps it in only at the end, so lookups during
	/// the loop still see the previous table. Missing fields become empty strings.
	/// </summary>
	public static void ParseJson(JsonData json)
	{
		List<T_raid_killer> list = new List<T_raid_killer>();
		int i = 0;
		int count = json.Count;
		while(i < count)
		{
			string boss_id = string.Empty;
			string raid_killer_type_id = string.Empty;
			string damage_ratio = string.Empty;
			string stun_ratio = string.Empty;
			string robot_id = string.Empty;
			JsonData field = json[i].GetField("boss_id");
			if(field != null)
			{
				boss_id = field.ToString();
				int item;
				// Each numeric boss_id is also recorded once in the category id list, which is
				// what IsRaidAttacker iterates.
				if(int.TryParse(field.ToString(), out item))
				{
					if(!RaidAttackerManager.m_RaidBossCategoryIdList.Contains(item))
					{
						RaidAttackerManager.m_RaidBossCategoryIdList.Add(item);
					}
				}
			}
			field = json[i].GetField("raid_killer_type_id");
			if(field != null)
			{
				raid_killer_type_id = field.ToString();
			}
			field = json[i].GetField("damage_ratio");
			if(field != null)
			{
				damage_ratio = field.ToString();
			}
			field = json[i].GetField("stun_ratio");
			if(field != null)
			{
				stun_ratio = field.ToString();
			}
			field = json[i].GetField("robot_id");
			if(field != null)
			{
				robot_id = field.ToString();
			}
			list.Add(new T_raid_killer(boss_id, raid_killer_type_id, damage_ratio, stun_ratio, robot_id));
			i++;
		}
		RaidAttackerManager.m_RaidATtackerList = list;
		if(list.Count <= 0)
		{
			Debug.Log("RaidAttackerTable Zero !!!!");
		}
	}
}
