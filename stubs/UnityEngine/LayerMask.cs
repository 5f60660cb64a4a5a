// Stand-in for the Unity engine: UnityEngine.LayerMask (layer bit masks and the project's layer names).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers (0..7) and the project's user layers (8..31).
		// The scenes and prefabs that held the project's layer table are not here; the user layers are
		// the names the code asks for, numbered in the order below.
		private static readonly string[] s_LayerNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"BG", "Top", "Frame", "Battle2D", "BattleCamp", "BattleFloor", "BattleItem", "BattleTouchObj",
			"BattleOnFilter", "BattleWall", "ScrollMenu1", "ScrollMenu2", "ScrollText1", "StoryWindow", "MenuRobo", "CardFront",
			"CardBG", "", "", "", "", "", "", ""
		};

		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask result;
			result.m_Mask = intVal;
			return result;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32) return "";
			return s_LayerNames[layer];
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++)
			{
				if (s_LayerNames[i] == layerName) return i;
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
