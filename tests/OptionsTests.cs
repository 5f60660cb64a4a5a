using GameHostApp;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	// Others, Options: the music switched off; the name banner (low on the list): an empty name refused with the
	// code's message, then a new name kept by the server and shown; back in Others, a wrong serial code answered with
	// its dialog. A new start keeps the switch and shows the new name.
	[Fact]
	public void OptionAndNameAreKeptAndAWrongSerialCodeIsRefused()
	{
		GameHost host = MissionPath.StartAs("Mika");
		GameServer.Player player = MissionPath.Player();
		try
		{
			MissionPath.LogIn(host);
			Others(host, "banner7", "Option");
			Assert.True(host.TapCollision("SelectCancelMenuStateOption+OptionMenuBGM"));
			host.Step(10);
			Assert.False(LogManager.GetOptionData().Bgm);

			Tap(host, "SelectCancelMenuStateOption+OptionMenuNameChange");
			Assert.True(host.RunUntilState("NameEdit", 600));
			host.Step(60);
			Assert.True(host.TapCollision("textinput"));
			Assert.True(host.Type(""));
			host.Step(10);
			Assert.True(host.TapCollision("DecideSelect"));
			host.Step(30);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_name_edit_name_empty")));
			Assert.Equal("NameEdit", host.CurrentState);
			Assert.Equal("Mika", player.Name);
			Assert.True(host.TapCollision("textinput"));
			Assert.True(host.Type("Rin"));
			host.Step(10);
			Assert.True(host.TapCollision("DecideSelect"));
			host.Step(60);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_name_edit_complete")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilState("Option", 600));
			host.Step(60);
			Assert.Equal("Rin", player.Name);
			Assert.True(host.ScreenShows("Rin"));

			Assert.True(host.TapCollision("return"));
			Assert.True(host.RunUntilState("Etc", 600));
			host.Step(60);
			Tap(host, "banner2");
			Assert.True(host.RunUntilState("SerialCodeInput", 600));
			host.Step(60);
			foreach (string box in new[] { "codeinput_frame_0", "codeinput_frame_1", "codeinput_frame_2" })
			{
				Assert.True(host.TapCollision(box));
				Assert.True(host.Type("ABCD"));
			}
			Assert.True(host.TapCollision("kettei"));
			Assert.True(host.RunUntilCollision("MenuMassageDialog_Dialog_BtnCol_1", 300));
			host.Step(30);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("connect_error_code_106")));
		}
		finally
		{
			host.Stop();
		}
		Assert.Equal("false", player.Options["bgm"]);

		host = MissionPath.Restart();
		try
		{
			MissionPath.LogIn(host);
			Assert.True(host.ScreenShows("Rin"));
			Assert.False(LogManager.GetOptionData().Bgm);
		}
		finally
		{
			host.Stop();
		}
	}

	// Options, change device: a transfer password issued for the player; then a fresh data folder (another device):
	// the title's transfer button, the ID and a wrong password refused, the right one continues the same player,
	// who logs in and reaches home.
	[Fact]
	public void TransferPasswordContinuesThePlayerOnAFreshDevice()
	{
		GameHost host = MissionPath.StartAs("Kai");
		GameServer.Player player = MissionPath.Player();
		try
		{
			MissionPath.LogIn(host);
			Others(host, "banner7", "Option");
			Tap(host, "SelectCancelMenuStateOption+OptionMenuAccount");
			Assert.True(host.RunUntilState("ModelChange", 600));
			host.Step(60);
			Assert.True(host.TapCollision("IssuanceSelect"));
			host.Step(60);
			Assert.True(host.ScreenShows(player.PrivateUserId));
			Assert.True(host.TapCollision("IssuanceInput0"));
			Assert.True(host.Type("secret1"));
			Assert.True(host.TapCollision("IssuanceInput1"));
			Assert.True(host.Type("secret1"));
			Assert.True(host.TapCollision("DecideSelect"));
			host.Step(60);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_issuance_complete")));
			Assert.Equal("secret1", player.TransferPassword);
		}
		finally
		{
			host.Stop();
		}

		host = TestEnv.StartGame();
		try
		{
			Assert.True(host.RunUntilState("RegisterAgreement", 1500));
			host.Step(30);
			Assert.True(host.TapCollision("register_terms_checkbox"));
			host.Step(30);
			Assert.True(host.TapCollision("doui_btn"));
			Assert.True(host.RunUntilState("Title", 1500));
			host.Step(200);
			Assert.True(host.TapCollision("col_hikitsugi_btn"));
			Assert.True(host.RunUntilState("ModelChange", 600));
			host.Step(60);
			foreach (string password in new[] { "wrong1", "secret1" })
			{
				Assert.True(host.TapCollision("ModelChangeInput0"));
				Assert.True(host.Type(player.PrivateUserId));
				Assert.True(host.TapCollision("ModelChangeInput1"));
				Assert.True(host.Type(password));
				Assert.True(host.TapCollision("DecideSelect"));
				host.Step(60);
				Assert.True(host.TapCollision("SelectDecide"));   // the confirmation
				host.Step(150);
				Assert.True(host.ScreenShows(StringTable.Instance.GetText(password == "wrong1" ? "menu_auth_failure" : "menu_modelchange_complete")));
				Assert.True(host.TapCollision("SelectDecide"));
				host.Step(60);
			}
			Assert.Equal(player.Uuid, PlayerPrefs.GetString("uuid"));
			MissionPath.LogIn(host);
			Assert.True(host.ScreenShows("Kai"));
		}
		finally
		{
			host.Stop();
		}
	}

	/// <summary>The ring menu's Others, then a banner of its list.</summary>
	static void Others(GameHost host, string banner, string state)
	{
		RingMenuSteps.RingMenu(host, CircleMenu.Category.OTHER);
		Assert.True(host.RunUntilState("Etc", 600));
		host.Step(60);
		Tap(host, banner);
		Assert.True(host.RunUntilState(state, 600));
		host.Step(60);
	}

	/// <summary>Drags a scrolled list (away from its bar on the right) until the named item is well on screen, then taps it.</summary>
	static void Tap(GameHost host, string name)
	{
		for (int i = 0; i < 8; i++)
		{
			Vector2? at = host.CollisionScreenPos(name);
			Assert.NotNull(at);
			if (at.Value.y > 300 && at.Value.y < 900)
			{
				break;
			}
			float move = Mathf.Clamp(600 - at.Value.y, -400, 400);
			host.Drag(150, 600 - move / 2, 150, 600 + move / 2, 20);
			host.Step(60);
		}
		Assert.True(host.TapCollision(name));
	}
}
