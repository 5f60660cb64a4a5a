
/// <summary>
/// Old debug print; it goes through the game's Debug wrapper (Debug.cs).
/// </summary>
public static class CDebug
{
	public static void PRINT(string message)
	{
		Debug.Log(message);
	}
}
