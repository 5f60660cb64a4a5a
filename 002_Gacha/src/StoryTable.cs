/// <summary>
/// Story ids of the fixed stories that the menus play.
/// </summary>
public class StoryTable {
	public static class TYPE {
		public const int _02_System = 2;	// システム説明 (登録時)
	}
}
