using System.Reflection;
using GameHostApp;
using Xunit;

// Pilot evolution (promotion) from the unit menu.
public class PilotEvolutionTests
{
	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	/// <summary>Home, the unit menu, its pilot item (the first visit shows the promotion tutorial), the promotion tab, the pilot.</summary>
	static void OpenPromotion(GameHost host, int pilotId)
	{
		MissionPath.LogIn(host);
		RingMenuSteps.RingMenu(host, CircleMenu.Category.UNIT);
		Assert.True(host.RunUntilState("Unit", 300));
		host.Step(40);
		Assert.True(host.TapCollision("UnitItem1"));
		if (host.RunUntilCollision("statetutorial_okbtn", 120))
		{
			host.Step(30);
			Assert.True(host.TapCollision("statetutorial_okbtn"));
		}
		Assert.True(host.RunUntilState("Pilot_Evolution", 300));
		host.Step(40);
		Assert.True(host.TapCollision("col_pilot_evol"));
		host.Step(60);
		object list = Field(Field(GameHost.Menu.GetType().GetField("m_MenuState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameHost.Menu), "m_PhaseObj"), "m_MenuListPilot");
		int idx = (int)list.GetType().GetMethod("GetDataIdx").Invoke(list, new object[] { pilotId, false });
		Assert.True(host.TapCollision("pilot_thumb" + idx));
		Assert.True(host.RunUntilCollision("col_pilotevol_start", 120));
		host.Step(40);
	}

	// A pilot at its rarity's highest level with the dog tags its recipe (M_pilot_promote) asks for is promoted:
	// the result shows the next rarity (level 1 of its higher cap), the server raised the rarity and took the
	// tags and the money. A pilot at its highest level without the tags is refused before any request.
	[Fact]
	public void PromotionWithTheRecipesTagsRaisesRarityAndWithoutThemIsRefused()
	{
		GameHost host = MissionPath.StartAs("Mio");
		GameServer.Player p = MissionPath.Player();
		M_pilot_promote[] recipe;
		lock (GameServer.State.Lock)
		{
			p.Pilots[1].Level = 20;
			p.Pilots[2].Level = 20;
			p.DogTags[1] = 4;
		}
		int money = p.Money;
		try
		{
			OpenPromotion(host, 1);
			recipe = PilotRecipeTable.Get("1", "1");
			Assert.Single(recipe);
			Assert.Equal("3", recipe[0].dog_tag_quantity);
			Assert.True(host.ScreenShows("所持:4/3"));
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_evol_ok")));

			Assert.True(host.TapCollision("col_pilotevol_start"));
			Assert.True(host.RunUntilCollision("MenuMassageDialog_Dialog_BtnCol_1", 120));
			host.Step(30);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilCollision("col_pilotevol_evolend", 1200));
			host.Step(30);

			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_evol_continue")));
			Assert.True(host.ScreenShows("1/" + PilotTable.Get("1", "2").max_level));
			Assert.Equal("2", UserHasPilotManager.Get(1).rarity);
			lock (GameServer.State.Lock)
			{
				Assert.Equal(2, p.Pilots[1].Rarity);
				Assert.Equal(1, p.DogTags[1]);
				Assert.Equal(money - int.Parse(PilotTable.Get("1", "1").promote_money), p.Money);
			}
		}
		finally
		{
			host.Stop();
		}

		host = MissionPath.Restart();
		try
		{
			OpenPromotion(host, 2);
			Assert.True(host.ScreenShows("所持:0/3"));
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_evol_item_error")));
			host.TapCollision("col_pilotevol_start");
			host.Step(60);
			Assert.False(host.ScreenShows(StringTable.Instance.GetText("menu_syoukaku_confirm")));
			Assert.Null(host.CollisionScreenPos("col_pilotevol_evolend"));
			lock (GameServer.State.Lock)
			{
				Assert.Equal(1, p.Pilots[2].Rarity);
			}
		}
		finally
		{
			host.Stop();
		}
	}
}
