/// <summary>
/// Constants shared by the item lists (MenuListBase and its subclasses).
/// </summary>
public class MenuListItem {
	/// <summary>
	/// List phases passed to MenuListBase.SetListPhase. PILOT is the plain browsing phase
	/// (LIST_PHASE.SCROLL of the pilot and dog tag lists).
	/// </summary>
	public static class PHASE {
		public const int PILOT = 1;
	}
}
