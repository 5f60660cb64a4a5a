using UnityEngine;

/// <summary>
/// レイド初回チュートリアル管理.
/// Lives on the prefab prefab/Battle/InScene/Menu/RaidTutorial, which BattleFormation creates for
/// the first attack on a raid boss. isInTutorial() is true while it exists, so a second formation
/// in the same battle does not create another one. It stays until the battle objects are removed.
/// </summary>
public class RaidTutorialManager : MonoBehaviour
{
	private static RaidTutorialManager s_Instance = null;

	public static bool isInTutorial()
	{
		return s_Instance != null;
	}

	void Awake()
	{
		s_Instance = this;
	}

	void OnDestroy()
	{
		if( s_Instance == this )
		{
			s_Instance = null;
		}
	}
}
