using System.Reflection;
using GameHostApp;
using Xunit;

// The unit menu, party edit and party select, from home.
public class UnitPartyTests
{
	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	/// <summary>The list item (collision "prefix" + index) that holds the given id in the select screen's list.</summary>
	static string ListItem(string list, string prefix, int id, bool userId)
	{
		object state = Field(GameHost.Menu, "m_MenuState");
		object menuList = Field(state, list);
		return prefix + menuList.GetType().GetMethod("GetDataIdx").Invoke(menuList, new object[] { id, userId });
	}

	/// <summary>The pilot or robot (user id) in a slot of PartyUnitManager's party data ("data" kept, "tmp_data" edited).</summary>
	static int Slot(string data, int party, int unit, bool pilot)
	{
		object d = typeof(ParamCalc).Assembly.GetType("PartyUnitManager").GetField(data).GetValue(null);
		return (int)d.GetType().GetMethod(pilot ? "GetUserPilotId" : "GetUserTrailKriegerId").Invoke(d, new object[] { party, unit });
	}

	static void OpenParty(GameHost host)
	{
		MissionPath.LogIn(host);
		RingMenuSteps.RingMenu(host, CircleMenu.Category.UNIT);
		Assert.True(host.RunUntilState("Unit", 300));
		host.Step(40);
		Assert.True(host.TapCollision("UnitItem0"));
		Assert.True(host.RunUntilState("Unit_Party", 300));
		host.Step(40);
	}

	// The pilot list is sorted through its sort button; a free pilot and a free robot go into the empty fourth
	// slot of party 1; the party screen shows the slot's life, attack and speed as PartyUnitManager's ParamCalc
	// computes them; finishing sends the party to the server, and the next start gets the slot back from it.
	[Fact]
	public void PilotAndRobotPutIntoSlotAreShownWithTheirFiguresAndKept()
	{
		GameHost host = MissionPath.StartAs("Kai");
		GameServer.Player p = MissionPath.Player();
		GameServer.Robot robot;
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddPilot(p, 3);
			robot = GameServer.State.AddRobot(p, 2);
		}
		try
		{
			OpenParty(host);
			Assert.True(host.TapCollision("PilotIcon3"));
			Assert.True(host.RunUntilState("Unit_PartySelect", 300));
			host.Step(40);
			// the list's sort button opens the sort dialog; rarity chosen, the pilots are sorted by it
			Assert.True(host.TapCollision("SortButton"));
			host.Step(40);
			Assert.True(host.TapCollision("Button10_RARITY"));
			host.Step(10);
			Assert.True(host.TapCollision("SortDialogObjRoot_Dialog_BtnCol_1"));
			host.Step(40);
			Assert.Equal(GameDefine.SORT_RULE.RARITY, ((MenuListBase)Field(Field(GameHost.Menu, "m_MenuState"), "m_MenuListPilot")).GetLastSort());
			Assert.True(host.TapCollision(ListItem("m_MenuListPilot", "pilot_thumb", 3, false)));
			host.Step(10);
			Assert.True(host.TapCollision("change_trail"));
			host.Step(40);
			Assert.True(host.TapCollision(ListItem("m_MenuListTrailKrieger", "trailkrieger_thumb", robot.Id, true)));
			host.Step(10);
			Assert.True(host.TapCollision("CompleteButton"));
			Assert.True(host.RunUntilState("Unit_Party", 300));
			host.Step(40);

			Assert.Equal(3, Slot("tmp_data", 0, 3, true));
			Assert.Equal(robot.Id, Slot("tmp_data", 0, 3, false));
			ParamCalc.Param param = ParamCalc.GetUnitParam(3, robot.Id);
			Assert.True(host.ScreenShows(((int)param.life).ToString()));
			Assert.True(host.ScreenShows(((int)param.attack).ToString()));
			Assert.True(host.ScreenShows(((int)param.speed).ToString()));

			Assert.True(host.TapCollision("UnitEnter"));
			host.RunUntilState("Unit", 300);
			Assert.True(host.CurrentState == "Unit", host.CurrentState + " " + string.Join("|", host.ScreenTexts()));
			host.Step(60);
			lock (GameServer.State.Lock)
			{
				Assert.Contains(p.Team, s => s.Team == 1 && s.Unit == 4 && s.PilotId == 3 && s.RobotUserId == robot.Id);
			}
		}
		finally
		{
			host.Stop();
		}

		host = MissionPath.Restart();
		try
		{
			OpenParty(host);
			Assert.Equal(3, Slot("data", 0, 3, true));
			Assert.Equal(robot.Id, Slot("data", 0, 3, false));
			Assert.True(host.ScreenShows(((int)ParamCalc.GetUnitParam(3, robot.Id).life).ToString()));
		}
		finally
		{
			host.Stop();
		}
	}

	// Switching parties with the arrows shows the other party; a robot already in another slot (the leader's) is
	// moved into the touched slot once the player agrees (dialog_text_unit_003), which leaves the leader without
	// a robot, so finishing is refused (dialog_text_unit_006) and the select screen stays.
	[Fact]
	public void PartiesSwitchAndARobotFromAnotherSlotMovesButALeaderWithoutOneIsRefused()
	{
		GameHost host = MissionPath.StartAs("Rin");
		try
		{
			OpenParty(host);
			object party = Field(GameHost.Menu, "m_MenuState");
			Assert.True(host.TapCollision("arrow_R"));
			host.Step(60);
			Assert.Equal(1, (int)Field(party, "m_PartyId"));
			Assert.True(host.TapCollision("arrow_L"));
			host.Step(60);
			Assert.Equal(0, (int)Field(party, "m_PartyId"));

			int leaderRobot = Slot("tmp_data", 0, 0, false);
			Assert.NotEqual(-1, leaderRobot);
			Assert.True(host.TapCollision("TrailIcon1"));
			Assert.True(host.RunUntilState("Unit_PartySelect", 300));
			host.Step(40);
			Assert.True(host.TapCollision(ListItem("m_MenuListTrailKrieger", "trailkrieger_thumb", leaderRobot, true)));
			host.Step(30);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("dialog_text_unit_003")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(30);
			object edit = Field(Field(GameHost.Menu, "m_MenuState"), "m_TempUnitManager");
			Assert.Equal(leaderRobot, ((PartyUnitData)edit.GetType().GetMethod("GetPartyUnit").Invoke(edit, new object[] { 1 })).m_UserTrailKriegerId);
			Assert.Equal(-1, ((PartyUnitData)edit.GetType().GetMethod("GetPartyUnit").Invoke(edit, new object[] { 0 })).m_UserTrailKriegerId);

			Assert.True(host.TapCollision("CompleteButton"));
			host.Step(30);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("dialog_text_unit_006")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(60);
			Assert.Equal("Unit_PartySelect", host.CurrentState);
		}
		finally
		{
			host.Stop();
		}
	}
}
