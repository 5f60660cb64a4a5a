using System.Reflection;
using GameHostApp;
using UnityEngine;

// The ring menu, as the tests at home open it.
static class RingMenuSteps
{
	/// <summary>
	/// Opens the ring menu (a touch near its closed button) and taps the icon of a category: the ring takes the
	/// category from the touch's angle around its centre (0, -568), 35 degrees a slot from the active one.
	/// </summary>
	public static void RingMenu(GameHost host, CircleMenu.Category category)
	{
		CircleMenu ring = (CircleMenu)Object.FindObjectOfType(typeof(CircleMenu));
		Transform button = (Transform)typeof(CircleMenu).GetField("m_MenuOnTrans", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ring);
		Vector2 open = TouchScreen.MenuPosToScreenPos(new Vector2(button.position.x, button.position.y));
		host.Tap(open.x, open.y);
		host.Step(60);
		int active = (int)typeof(CircleMenu).GetField("m_ActiveCategory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ring);
		int steps = ((int)category - active + 6) % 6;
		if (steps > 3) steps -= 6;
		// AngleToCategory(angle - 90) steps -angle/35: the angle from (1,0) is 90 - 35 * steps
		float deg = 90f - 35f * steps;
		// three slots either way: the touch's angle (0..180, unsigned) must come to 178..180 (left of the centre)
		if (steps == 3 || steps == -3) deg = 179f;
		// on the ring's inner side (it takes 150..250 from the centre): home's event banner lies over the outer side left of the top
		Vector2 at = new Vector2(160f * Mathf.Cos(deg * Mathf.Deg2Rad), -568f + 160f * Mathf.Sin(deg * Mathf.Deg2Rad));
		Vector2 screen = TouchScreen.MenuPosToScreenPos(at);
		host.Tap(screen.x, screen.y, 3);
	}
}
