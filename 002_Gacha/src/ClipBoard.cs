/// <summary>
/// Copies text for the player (invite codes). There is no device clipboard here: the text is kept
/// and can be read back.
/// </summary>
public static class ClipBoard {
	private static string s_Text = string.Empty;

	public static void ExportString(string text) {
		s_Text = (text == null) ? string.Empty : text;
	}

	public static string ImportString() {
		return s_Text;
	}
}
