using System.Collections.Generic;
using System.Reflection;
using GameHostApp;
using Xunit;

public class PictureBookTests
{
	// Home, the ring menu's Others, the robot picture book: every robot of the book is listed, the ones the
	// player's dictionary has as owned ("full") by name, the seen ones ("half", e.g. a design plan) drawn but
	// unnamed, the unknown ones blank and unnamed.
	[Fact]
	public void RobotBookShowsOwnedSeenAndUnknownFromTheDictionary()
	{
		GameServer.Player player = JobSteps.RegisteredPlayer("Mika");
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddRobot(player, 6);
			GameServer.State.AddPlan(player, 7);
		}
		GameHost host = TestEnv.StartGame(null, false);
		try
		{
			JobSteps.LogIn(host);
			JobSteps.RingMenu(host, CircleMenu.Category.OTHER);
			Assert.True(host.RunUntilState("Etc", 600));
			host.Step(60);
			Assert.True(host.TapCollision("banner6"));
			Assert.True(host.RunUntilState("RoboZukan", 600));
			host.Step(60);

			object state = Field(GameHost.Menu, "m_MenuState");
			// DrawItem is internal to the game: its data (DrawItem.DATA key -> value) is read by reflection.
			System.Collections.IList items = (System.Collections.IList)Field(Field(state, "m_MenuListTrail"), "m_ItemDataList");
			Assert.Equal(GameServer.GameData.Table("M_robot").Count, items.Count);
			int unnamed = 0;
			foreach (object item in items)
			{
				System.Collections.IDictionary data = (System.Collections.IDictionary)Field(item, "data");
				int id = (int)data[Key("ROBOT_ID")];
				string status;
				player.RobotDict.TryGetValue(id, out status);
				Assert.Equal(status == null ? 1 : 0, (int)data[Key("IS_MISSING")]);
				if (status != null)
				{
					Assert.Equal(status == "full" ? 2 : 1, (int)data[Key("ZUKAN_ID")]);
				}
				if (status != "full")
				{
					unnamed++;
				}
			}
			Assert.Equal("full", player.RobotDict[6]);
			Assert.Equal("half", player.RobotDict[7]);
			Assert.Equal(unnamed, host.ScreenTexts().FindAll(t => t == "???").Count);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText(RobotTable.Get(6).weapon_main_name_id)));
		}
		finally
		{
			host.Stop();
		}
	}

	static int Key(string name)
	{
		System.Type data = typeof(MenuSceneMain).Assembly.GetType("DrawItem+DATA");
		return System.Convert.ToInt32(System.Enum.Parse(data, name));
	}

	static object Field(object o, string name)
	{
		for (System.Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (f != null)
			{
				return f.GetValue(o);
			}
		}
		throw new System.MissingFieldException(o.GetType().Name, name);
	}
}
