using UnityEngine;

/// <summary>
/// バトルチュートリアル管理.
/// Lives on the prefab prefab/Battle/InScene/Menu/BattleTutorial, which BattleRoot puts under
/// itself for a tutorial battle (tutorial mission not yet cleared, or stage 0). While it exists
/// isInTutorial() is true and the battle code reads the static switches below: the prefab sets the
/// switches in its inspector fields and Awake copies them, so each tutorial prefab can hold back a
/// different part of the battle. They fall back to the plain defaults when it is destroyed.
/// </summary>
public class BattleTutorialManager : MonoBehaviour
{
	//	インスペクタ設定（Awakeで静的フラグへ写す）
	public float	SkillGain					= 1.0f;	//	スキルダメージ倍率
	public bool		IsNoChainBurst				= false;	//	チェインバーストの候補を出さない
	public bool		IsChainBurstButtonGrayOut	= false;	//	チェインバーストボタンを灰色に
	public bool		IsNoDestroyWithoutSkill		= false;	//	スキル以外では敵を倒せない
	public bool		IsNoDestroyWithoutCB		= false;	//	チェインバースト以外では敵を倒せない
	public bool		IsNoReinforceCutin			= false;	//	増援のカットインを出さない
	public bool		IsStopReinforceCutIn		= false;	//	増援のカットインを止めておく
	public bool		IsStopReinforceRobo			= false;	//	増援の出現を止めておく

	//	戦闘側が参照するフラグ
	public static float	skillGain					= 1.0f;
	public static bool	NoChainBurst				= false;
	public static bool	ChainBurstButtonGrayOut		= false;
	public static bool	NoDestroyWithoutSkill		= false;
	public static bool	NoDestroyWithoutCB			= false;
	public static bool	NoReinforceCutin			= false;
	public static bool	StopReinforceCutIn			= false;
	public static bool	StopReinforceRobo			= false;

	private static BattleTutorialManager s_Instance = null;

	public static BattleTutorialManager Instance
	{
		get { return s_Instance; }
	}

	/// <summary>
	/// チュートリアル中か（管理オブジェクトが生きている間）
	/// </summary>
	public static bool isInTutorial()
	{
		return s_Instance != null;
	}

	void Awake()
	{
		s_Instance = this;
		ApplySetting();
	}

	void OnDestroy()
	{
		if( s_Instance == this )
		{
			s_Instance = null;
			ResetSetting();
		}
	}

	/// <summary>
	/// インスペクタの設定を静的フラグに反映
	/// </summary>
	public void ApplySetting()
	{
		skillGain				= SkillGain;
		NoChainBurst			= IsNoChainBurst;
		ChainBurstButtonGrayOut	= IsChainBurstButtonGrayOut;
		NoDestroyWithoutSkill	= IsNoDestroyWithoutSkill;
		NoDestroyWithoutCB		= IsNoDestroyWithoutCB;
		NoReinforceCutin		= IsNoReinforceCutin;
		StopReinforceCutIn		= IsStopReinforceCutIn;
		StopReinforceRobo		= IsStopReinforceRobo;
	}

	/// <summary>
	/// 通常戦闘の値に戻す
	/// </summary>
	public static void ResetSetting()
	{
		skillGain				= 1.0f;
		NoChainBurst			= false;
		ChainBurstButtonGrayOut	= false;
		NoDestroyWithoutSkill	= false;
		NoDestroyWithoutCB		= false;
		NoReinforceCutin		= false;
		StopReinforceCutIn		= false;
		StopReinforceRobo		= false;
	}

	/// <summary>
	/// チュートリアルでチェインバーストを始めてよいか.
	/// The chain must have been joined before its timer ran out, hold the caster and at least one
	/// member, and every member must aim at the same single target; otherwise the chain is cancelled
	/// and the player tries again.
	/// </summary>
	/// <param name="isTimeOut">チェインバーストの受付時間が切れたか</param>
	/// <param name="queueNum">キューに入ったスキル数</param>
	/// <param name="targetNum">ターゲットの種類数</param>
	public bool CanStartChainBurst( bool isTimeOut, int queueNum, int targetNum )
	{
		if( isTimeOut )		return false;
		if( queueNum < 2 )	return false;
		if( targetNum != 1 )	return false;
		return true;
	}
}
