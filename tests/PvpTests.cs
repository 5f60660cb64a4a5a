using GameHostApp;
using Xunit;

public class PvpTests
{
	// PvP top (its caution and team dialogs), join, matching over the engine's legacy networking: with nobody
	// at the other end the search opens a session and waits, and after the matching time the code's
	// "no opponent found" dialog comes up. (Two players matched needs a second process: see the report.)
	[Fact]
	public void MatchingWithNobodyThereTimesOutWithTheDialog()
	{
		GameHost host = TestEnv.StartGame("Pvp_Top", true);
		try
		{
			Assert.True(host.RunUntilCollision("MenuMassageDialog_Dialog_BtnCol_1", 600));
			host.Step(60);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(60);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilCollision("pvp_top_btl_join", 600));
			host.Step(30);
			Assert.True(host.TapCollision("pvp_top_btl_join"));
			Assert.True(host.RunUntilState("Pvp_Matching", 600));
			Assert.True(host.RunUntil(() => UnityEngine.Network.isServer, 1200));
			Assert.True(host.RunUntil(() => host.ScreenShows("対戦相手が見つかりませんでした"), 4000));
			Assert.Equal("Pvp_Matching", host.CurrentState);
		}
		finally
		{
			host.Stop();
		}
	}

	// The ranking lists its rows (the code's own sample rows: it asks no server).
	[Fact]
	public void RankingListsItsRows()
	{
		GameHost host = TestEnv.StartGame("Pvp_Ranking", false);
		try
		{
			Assert.True(host.RunUntil(() => host.ScreenShows("アイウエオカキクケコ 0"), 900));
		}
		finally
		{
			host.Stop();
		}
	}
}
