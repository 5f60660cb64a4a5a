using GameHostApp;
using Xunit;

public class StartTests
{
	// The start builds the menu scene and the game runs from its logo to the terms, and after agreeing to the title.
	[Fact]
	public void FirstStartRunsFromLogoToTitle()
	{
		GameHost host = TestEnv.StartGame();
		try
		{
			Assert.True(host.RunUntilState("RegisterAgreement", 1200));
			host.Step(30);
			Assert.True(host.TapCollision("register_terms_checkbox"));
			host.Step(30);
			Assert.True(host.TapCollision("doui_btn"));
			Assert.True(host.RunUntilState("Title", 1800));
			host.Step(40);
			Assert.True(host.ScreenShows("Ver"));
		}
		finally
		{
			host.Stop();
		}
	}
}
