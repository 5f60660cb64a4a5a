/*
 * Gives the player three presents on the server, then receives them through the client's present
 * box: first one by tapping it, then the rest with "receive all". After each step it checks the
 * player's balances and unread count on the server, and finally the home screen's count and money.
 */
using GameHostApp;
using Xunit;

public class PresentBoxTests
{
	// From home's present icon: one present received, then the rest with "receive all"; each is added to the
	// player once, and the unread count on home follows.
	[Fact]
	public void ReceivedPresentsAreAddedAndHomeCountFalls()
	{
		GameHost host = MissionPath.StartAs("Gifted");
		GameServer.Player player = MissionPath.Player();
		// Marks any earlier presents as received, so the three gifts below are the only unread
		// ones and the count of 3 holds.
		foreach (GameServer.Present old in player.Presents) old.Received = true;
		GameServer.State.GiftPresent(player, new System.Text.Json.Nodes.JsonObject { ["jewel"] = "30" }, "Gift one");
		GameServer.State.GiftPresent(player, new System.Text.Json.Nodes.JsonObject { ["money"] = "700" }, "Gift two");
		GameServer.State.GiftPresent(player, new System.Text.Json.Nodes.JsonObject { ["item_id"] = "2", ["item_quantity"] = "2" }, "Gift three");
		// Read before login, so later checks compare against these starting values.
		int money = player.Money, missiles = GameServer.State.ItemCount(player, 2);
		try
		{
			MissionPath.LogIn(host);
			// Read after login, so any change the login makes is not counted in the +30 check.
			int jewel = player.Jewel;
			Assert.Equal(3, UserStatusManager.Get().present_num);
			Assert.True(host.TapCollision("home_col_presentbox"));
			Assert.True(host.RunUntilState("PresentBox", 300));
			Assert.True(host.RunUntilCollision("col_presentbox_item0", 300));
			host.Step(60);
			Assert.True(host.ScreenShows("Gift one"));
			Assert.True(host.TapCollision("col_presentbox_item0"));
			host.Step(60);
			Assert.Equal(jewel + 30, player.Jewel);
			Assert.Equal(2, GameServer.State.UnreceivedPresents(player));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(60);
			Assert.False(host.ScreenShows("Gift one"));

			Assert.True(host.TapCollision("ReceiveAll"));
			host.Step(60);
			Assert.Equal(money + 700, player.Money);
			Assert.Equal(missiles + 2, GameServer.State.ItemCount(player, 2));
			// The jewel total stays at +30, showing that "receive all" did not add the first gift
			// a second time.
			Assert.Equal(jewel + 30, player.Jewel);
			Assert.Equal(0, GameServer.State.UnreceivedPresents(player));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(60);

			// the box is empty now: its "no presents" dialog leads back home
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_present_no_list")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilState("Home", 300));
			host.Step(60);
			Assert.Equal(0, UserStatusManager.Get().present_num);
			// "#,0" puts in group separators, so 12345 shows as "12,345" under a culture that uses
			// commas.
			Assert.True(host.ScreenShows((money + 700).ToString("#,0")));
		}
		finally
		{
			host.Stop();
		}
	}
}
