using GameHostApp;
using UnityEngine;
using Xunit;

/// <summary>The tests' way in: a registered player's start, the login to home; and on to the missions through the ring menu.</summary>
static class MissionPath
{
	/// <summary>A fresh start as a newly registered player (GameHostOptions.Player).</summary>
	public static GameHost StartAs(string name)
	{
		return TestEnv.StartGame(null, true, name);
	}

	/// <summary>The next start of the same player, keeping the saved data of the last one.</summary>
	public static GameHost Restart()
	{
		return TestEnv.StartGame(null, false);
	}

	/// <summary>The server's player of this start.</summary>
	public static GameServer.Player Player()
	{
		return GameServer.State.Players[PlayerPrefs.GetString("uuid")];
	}

	/// <summary>A request to the server stand-in as the player's: the answer's text.</summary>
	public static string Answer(GameServer.Player p, string controller, params string[] keyValues)
	{
		GameServer.Request req = new GameServer.Request { Controller = controller };
		req.Params["uuid"] = p.Uuid;
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			req.Params[keyValues[i]] = keyValues[i + 1];
		}
		string contentType = null;
		lock (GameServer.State.Lock)
		{
			return GameServer.Program.Answer(req, ref contentType);
		}
	}

	/// <summary>Title, start, the login bonus with the server's notice, data init.</summary>
	public static void TitleToDataInit(GameHost host)
	{
		Assert.True(host.RunUntilState("Title", 1500));
		host.Step(200);
		Assert.True(host.TapCollision("col_gamestart_btn"));
		Assert.True(host.RunUntilState("LoginBonus", 1500));
		Assert.True(host.RunUntilCollision("EventYes", 600));
		Assert.True(host.ScreenShows(GameServer.GameData.Game["notice"][0]["text"].ToString()));
		host.Step(30);
		Assert.True(host.TapCollision("EventYes"));
		Assert.True(host.RunUntilState("DataInit", 600));
	}

	/// <summary>From the start to home (the notices page closed).</summary>
	public static void LogIn(GameHost host)
	{
		TitleToDataInit(host);
		Assert.True(host.RunUntilState("InfoNotice", 600));
		Assert.True(host.RunUntilCollision("WebViewWindow_CloseBtn", 600));
		host.Step(60);
		Assert.True(host.TapCollision("WebViewWindow_CloseBtn"));
		Assert.True(host.RunUntilState("Home", 600));
		host.Step(40);
	}

	/// <summary>
	/// Home to the mission list through the ring menu: a tap on the closed ring at the bottom opens it, a tap
	/// on the mission icon (one step right of home on the ring, 200 from its centre at 55 degrees) turns the
	/// ring to it and decides.
	/// </summary>
	public static void HomeToMissions(GameHost host)
	{
		host.Tap(320f, 40f);
		host.Step(60);
		host.Tap(435f, 164f);
		Assert.True(host.RunUntilState("Mission", 600));
		host.Step(100);
	}

	/// <summary>Home to chapter 1's missions; the chapter's prologue (a story) plays on the first visit.</summary>
	public static void OpenChapter(GameHost host)
	{
		HomeToMissions(host);
		TapChapter(host, "main_node1");
	}

	/// <summary>A chapter's node tapped on the mission list, to its missions (its prologue played on the first visit).</summary>
	public static void TapChapter(GameHost host, string node)
	{
		Assert.True(host.TapCollision(node));
		Assert.True(host.RunUntil(() => host.CurrentState == "Story" || host.CollisionScreenPos("sub_node0") != null, 600));
		if (host.CurrentState == "Story")
		{
			host.Step(60);
			Assert.True(host.TapUntilCollision("MessageTouch", "sub_node0", 1200));
		}
		host.Step(60);
	}
}
