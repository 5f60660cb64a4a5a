/// <summary>
/// Copies text for the player (invite codes). There is no device clipboard here: the text goes
/// nowhere.
/// </summary>
public static class ClipBoard {
	public static void ExportString(string text) {
	}
}
