using GameHostApp;
using Xunit;

public class FriendTests
{
	// Friend top (no menu of the client leads to it, so the start opens it): a received request agreed shows
	// the player in the friend list. The client sends no agree request and fetches every list with
	// get/friend/list, so the server's friend list answers all three. A search by an id nobody has is answered
	// as the code shows it: the client asks the server nothing and offers its own placeholder user.
	[Fact]
	public void AgreedRequestShowsInFriendListAndUnknownIdIsAnsweredAsCodeShows()
	{
		JobSteps.RegisteredPlayer("Pal");
		JobSteps.RegisteredPlayer("Host");
		GameHost host = TestEnv.StartGame("FriendTop", false);
		try
		{
			Assert.True(host.RunUntilCollision("RequestList", 300));
			host.Step(60);
			Assert.True(host.TapCollision("RequestList"));
			Assert.True(host.RunUntilState("FriendRequestList", 300));
			Assert.True(host.RunUntilCollision("ListAgree0", 300));
			host.Step(90);
			Assert.True(host.TapCollision("ListAgree0"));
			host.Step(60);
			string agreed = host.ScreenTexts().Find(t => t.EndsWith("さんが\nフレンドに登録されました。"));
			Assert.NotNull(agreed);
			string name = agreed.Substring(0, agreed.IndexOf("さんが\n"));
			Assert.True(host.TapCollision("Decide"));
			host.Step(60);
			host.Back();
			Assert.True(host.RunUntilState("FriendTop", 300));
			Assert.True(host.RunUntilCollision("List", 300));
			host.Step(60);
			Assert.True(host.TapCollision("List"));
			Assert.True(host.RunUntilState("FriendList", 300));
			host.Step(90);
			Assert.True(host.ScreenShows(name));

			host.Back();
			Assert.True(host.RunUntilState("FriendTop", 300));
			Assert.True(host.RunUntilCollision("Search", 300));
			host.Step(60);
			Assert.True(host.TapCollision("Search"));
			Assert.True(host.RunUntilState("FriendSearch", 300));
			Assert.True(host.RunUntilCollision("search_friend_id", 300));
			host.Step(60);
			Assert.True(host.TapCollision("search_friend_id"));
			host.Step(5);
			Assert.True(host.Type("999999999"));
			host.Step(10);
			Assert.True(host.TapCollision("SearchStart"));
			host.Step(60);
			Assert.True(host.ScreenShows("フレンド申請しますか？"));
			Assert.True(host.ScreenShows("user_name"));
		}
		finally
		{
			host.Stop();
		}
	}
}
