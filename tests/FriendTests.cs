using GameHostApp;
using Xunit;

public class FriendTests
{
	// Others, the invite code input (invited): a code nobody has is refused with the server's error; another
	// player's code is accepted, and that player's first invite bonus is in his present box.
	[Fact]
	public void WrongInviteCodeIsRefusedAndARightOneGivesTheInviterHisBonus()
	{
		GameHost host = MissionPath.StartAs("Pal");
		GameServer.Player pal = MissionPath.Player();
		int presents = pal.Presents.Count;
		host.Stop();
		host = MissionPath.StartAs("Newcomer");
		try
		{
			MissionPath.LogIn(host);
			RingMenuSteps.RingMenu(host, CircleMenu.Category.OTHER);
			Assert.True(host.RunUntilState("Etc", 600));
			host.Step(60);
			Assert.True(host.TapCollision("banner3"));
			Assert.True(host.RunUntilState("InviteCodeInput", 600));
			host.Step(60);
			foreach (string code in new[] { "999999999", pal.DispUserId })
			{
				Assert.True(host.TapCollision("codeinput_frame"));
				Assert.True(host.Type(code));
				host.Step(10);
				Assert.True(host.TapCollision("kettei"));
				Assert.True(host.RunUntilCollision("MenuMassageDialog_Dialog_BtnCol_1", 300));
				host.Step(30);
				Assert.True(host.ScreenShows(StringTable.Instance.GetText(code == pal.DispUserId ? "menu_invite_complete" : "connect_error_code_71")));
				Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
				host.Step(30);
			}
			Assert.Equal(1, pal.InviteCount);
			Assert.Equal(presents + 1, pal.Presents.Count);
			Assert.Equal(GameServer.GameData.Game["invite_bonus"][0]["jewel"].ToString(), pal.Presents[presents].Reward["jewel"].ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
