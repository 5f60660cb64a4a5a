/// <summary>
/// Three independent bits for Note, Volume and UserData, combinable with |.
/// </summary>
[System.FlagsAttribute]
public enum SsSoundKeyFlags
{
	Note		= 1 << 0,
	Volume		= 1 << 1,
	UserData	= 1 << 2,
}
