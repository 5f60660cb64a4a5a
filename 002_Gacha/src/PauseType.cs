//	ポーズ要因
[System.FlagsAttribute]
public enum PauseType
{
	/// <summary>
	/// Each reason owns one bit, so several can be combined with | and cleared separately; None
	/// means no bit is set.
	/// </summary>
	None			= 0,
	Default			= 1 << 0,
	StopTouch		= 1 << 1,
	Skill			= 1 << 2,
	StartDemo		= 1 << 3,
	Reinforce		= 1 << 4,
	BattleMenu		= 1 << 5,
	Tutorial		= 1 << 6,
	ActivePause		= 1 << 7,
	SkillForceExit	= 1 << 8,
}
