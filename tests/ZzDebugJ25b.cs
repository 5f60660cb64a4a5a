using System.Reflection;
using GameHostApp;
using UnityEngine;
using Xunit;
public class ZzDebugJ25b
{
	static object F(object o, string n) { for (System.Type t = o.GetType(); t != null; t = t.BaseType) { FieldInfo f = t.GetField(n, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance); if (f != null) return f.GetValue(o); } return null; }
	[Fact]
	public void Dbg()
	{
		JobSteps.RegisteredPlayer("Dbg");
		GameHost host = TestEnv.StartGame(null, false);
		try
		{
			JobSteps.LogIn(host);
			JobSteps.RingMenu(host, CircleMenu.Category.OTHER);
			Assert.True(host.RunUntilState("Etc", 600));
			host.Step(60);
			object st = F(GameHost.Menu, "m_MenuState");
			MenuScroll sc = (MenuScroll)F(st, "m_MenuScroll");
			System.Console.WriteLine("DBG enable=" + F(sc, "m_IsScrollEnable") + " cam=" + ((GameObject)F(sc, "m_ListCamera")).transform.localPosition + " coll=" + F(sc, "m_CollisionName") + " state=" + sc.GetTouchState());
			EngineHost.SetTouch(new Vector2(150, 500), TouchPhase.Began);
			host.Step(1);
			System.Console.WriteLine("DBG bar=" + F(sc, "m_isBarTouchStart") + " phase=" + F(st, "m_Phase") + " barsize=" + TouchCollisionManager.Instance.GetCollisionInfo("ScrollBar_Col_").size + " barstate=" + TouchCollisionManager.Instance.GetCollisionState("ScrollBar_Col_"));
			System.Console.WriteLine("DBG began state=" + sc.GetTouchState() + " start=" + F(sc, "m_isTouchStart") + " cnt=" + TouchScreen.Instance.GetTouchCount() + " ts=" + TouchScreen.Instance.GetTouchState(0));
			EngineHost.SetTouch(new Vector2(150, 600), TouchPhase.Moved);
			host.Step(1);
			System.Console.WriteLine("DBG moved start=" + F(sc, "m_isTouchStart") + " cnt=" + TouchScreen.Instance.GetTouchCount() + " ts=" + TouchScreen.Instance.GetTouchState(0) + " speed=" + F(sc, "m_ScrollSpeed") + " cam=" + ((GameObject)F(sc, "m_ListCamera")).transform.localPosition);
			host.Drag(150, 600, 150, 950, 15);
			host.Step(60);
			System.Console.WriteLine("DBG after cam=" + ((GameObject)F(sc, "m_ListCamera")).transform.localPosition + " b7=" + host.CollisionScreenPos("banner7"));
		}
		finally { host.Stop(); }
	}
}
