using System.Collections.Generic;
using System.Reflection;
using GameHostApp;
using Xunit;

public class PictureBookTests
{
	// Home, the ring menu's Others, the robot picture book: every robot of the book is listed, the ones the
	// player's dictionary has as owned ("full") by name, the seen ones ("half", e.g. a design plan) drawn but
	// unnamed and greyed, the unknown ones blank and unnamed, each with its own book number; only an owned one
	// opens its details. Then the pilot book, back through Others: the starter pilots
	// owned, the pilot of the boss beaten in a mission (M_mission_enemy.dictionary_pilot_id) seen, greyed and
	// without a profile, any other blank.
	[Fact]
	public void PictureBooksShowOwnedSeenAndUnknownFromTheDictionaries()
	{
		GameHost host = MissionPath.StartAs("Mika");
		GameServer.Player player = MissionPath.Player();
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddRobot(player, 6);
			GameServer.State.AddPlan(player, 7);
		}
		Assert.Equal("true", Server(player, "get/mission/list"));
		Assert.Equal("true", Server(player, "mission/start", "mission_id", "10001"));
		Assert.Equal("true", Server(player, "mission/finish", "mission_id", "10001", "is_clear", "true", "enemy_index", "1,2,3"));
		try
		{
			MissionPath.LogIn(host);
			RingMenuSteps.RingMenu(host, CircleMenu.Category.OTHER);
			Assert.True(host.RunUntilState("Etc", 600));
			host.Step(60);
			Assert.True(host.TapCollision("banner6"));
			Assert.True(host.RunUntilState("RoboZukan", 600));
			host.Step(60);

			object state = Field(GameHost.Menu, "m_MenuState");
			// DrawItem is internal to the game: its data (DrawItem.DATA key -> value) is read by reflection.
			System.Collections.IList items = (System.Collections.IList)Field(Field(state, "m_MenuListTrail"), "m_ItemDataList");
			Assert.Equal(GameServer.GameData.Table("M_robot").Count, items.Count);
			int unnamed = 0, owned = -1, seen = -1;
			for (int i = 0; i < items.Count; i++)
			{
				System.Collections.IDictionary data = (System.Collections.IDictionary)Field(items[i], "data");
				int id = (int)data[Key("ROBOT_ID")];
				string status;
				player.RobotDict.TryGetValue(id, out status);
				Assert.Equal(status == null ? 1 : 0, (int)data[Key("IS_MISSING")]);
				Assert.Equal(int.Parse(RobotTable.Get(id).dictionary_number), (int)data[Key("ZUKAN_ID")]);
				if (status != null)
				{
					Assert.Equal((int)(status == "full" ? DrawItem.ZUKAN_STATE.FULL : DrawItem.ZUKAN_STATE.HALF), (int)data[Key("ZUKAN_STATE")]);
					Assert.Equal((int)(status == "full" ? DrawItem.SELECTABLE.CAN : DrawItem.SELECTABLE.GRAY_OUT), (int)data[Key("SELECTABLE")]);
				}
				if (status != "full")
				{
					unnamed++;
				}
				if (id == 6) owned = i;
				if (id == 7) seen = i;
			}
			Assert.Equal("full", player.RobotDict[6]);
			Assert.Equal("half", player.RobotDict[7]);
			Assert.Equal(unnamed, host.ScreenTexts().FindAll(t => t == "???").Count);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText(RobotTable.Get(6).weapon_main_name_id)));
			// the detail view shows the robot's book number (StatusViewRobo)
			Assert.True(host.TapCollision("trailkrieger_thumb" + seen));
			host.Step(60);
			Assert.False(host.ScreenShows("No.0007"));
			Assert.True(host.TapCollision("trailkrieger_thumb" + owned));
			host.Step(60);
			Assert.True(host.ScreenShows("No.0006"));
			host.Back();
			host.Step(60);

			Assert.True(host.TapCollision("return"));
			Assert.True(host.RunUntilState("Etc", 600));
			host.Step(60);
			Assert.True(host.TapCollision("banner5"));
			Assert.True(host.RunUntilState("PilotZukan", 600));
			host.Step(60);
			items = (System.Collections.IList)Field(Field(Field(GameHost.Menu, "m_MenuState"), "m_MenuListPilot"), "m_ItemDataList");
			Assert.Equal(GameServer.GameData.Table("M_pilot").Count, items.Count);
			Assert.True(player.PilotSeen.Contains(3) && !player.PilotDict.ContainsKey(3));
			owned = -1;
			seen = -1;
			for (int i = 0; i < items.Count; i++)
			{
				System.Collections.IDictionary data = (System.Collections.IDictionary)Field(items[i], "data");
				int id = (int)data[Key("PILOT_ID")];
				DrawItem.ZUKAN_STATE zukan = player.PilotDict.ContainsKey(id) ? DrawItem.ZUKAN_STATE.FULL : player.PilotSeen.Contains(id) ? DrawItem.ZUKAN_STATE.HALF : DrawItem.ZUKAN_STATE.CLOSE;
				Assert.Equal((int)zukan, (int)data[Key("ZUKAN_STATE")]);
				Assert.Equal(zukan == DrawItem.ZUKAN_STATE.CLOSE ? 1 : 0, (int)data[Key("IS_BLANK")]);
				if (id == 1) owned = i;
				if (id == 3) seen = i;
			}
			Assert.True(host.TapCollision("pilot_thumb" + seen));
			host.Step(60);
			Assert.False(host.ScreenShows(StringTable.Instance.GetText(PilotTable.Get(3, 1).name_text_id)));
			Assert.True(host.TapCollision("pilot_thumb" + owned));
			host.Step(60);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText(PilotTable.Get(1, 1).name_text_id)));
		}
		finally
		{
			host.Stop();
		}
	}

	/// <summary>Asks the server stand-in as the player's device would; the answer's "result".</summary>
	static string Server(GameServer.Player player, string controller, params string[] args)
	{
		return LitJson.JsonMapper.ToObject(MissionPath.Answer(player, controller, args))["result"].ToString().ToLowerInvariant();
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

	// My status, which no menu leads to, opened after the login (the start's `state` action): the logged-in
	// player's name, invite code and level from the status manager.
	[Fact]
	public void MyStatusShowsThePlayersFigures()
	{
		GameHost host = MissionPath.StartAs("Sumi");
		GameServer.Player player = MissionPath.Player();
		try
		{
			MissionPath.LogIn(host);
			host.OpenState("MyStatus");
			Assert.True(host.RunUntilState("MyStatus", 600));
			Assert.True(host.RunUntil(() => host.ScreenShows("名前:Sumi"), 300));
			Assert.True(host.ScreenShows("招待コード:" + player.DispUserId));
			Assert.True(host.ScreenShows("レベル:" + player.Level));
		}
		finally
		{
			host.Stop();
		}
	}
}
