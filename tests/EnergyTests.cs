using GameHostApp;
using Xunit;

public class EnergyTests
{
	// A mission chosen with too little energy is refused: the mission list opens its crystal recovery dialog
	// (the price from get/jewel/consume/data) instead of the party setting. Declined, the list stays and nothing
	// is spent; accepted and confirmed, refresh/energy refills the energy for the crystals the server asks, and
	// the mission goes on to the party setting.
	[Fact]
	public void MissionRefusedForTooLittleEnergyThenRefilledWithCrystals()
	{
		GameHost host = MissionPath.StartAs("Tired");
		GameServer.Player player = MissionPath.Player();
		int energyItem = GameServer.GameData.Int(GameServer.GameData.Game["energy_item_id"], 3);
		int cost = GameServer.HandlersShop.ConsumeJewel(1);
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddItem(player, energyItem, -GameServer.State.ItemCount(player, energyItem));
			player.EnergyRefreshAt = GameServer.State.Now() + GameServer.State.MaxEnergy(player) * 480L;
		}
		try
		{
			MissionPath.LogIn(host);
			Assert.Equal(0, GameServer.State.ItemCount(player, energyItem));
			int jewel = player.Jewel;
			Assert.True(jewel >= cost);
			string lack = StringTable.Instance.GetFormat("menu_mission_en_lack", StringTable.Instance.GetText("billing_item"), cost.ToString());
			MissionPath.OpenChapter(host);

			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntil(() => host.ScreenShows(lack), 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectCancel"));
			host.Step(60);
			Assert.Equal("Mission", host.CurrentState);
			Assert.False(host.ScreenShows(lack));
			Assert.Equal(jewel, player.Jewel);
			Assert.Equal(0, GameServer.State.Energy(player));

			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntil(() => host.ScreenShows(lack), 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntil(() => host.ScreenShows(StringTable.Instance.GetText("menu_mission_en_confirm")), 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectDecide"));
			string refilled = StringTable.Instance.GetFormat("menu_mission_en_recovery", StringTable.Instance.GetText("billing_item"), cost.ToString());
			Assert.True(host.RunUntil(() => host.ScreenShows(refilled), 300));
			Assert.Equal(jewel - cost, player.Jewel);
			Assert.Equal(GameServer.State.MaxEnergy(player), GameServer.State.Energy(player));
			host.Step(30);
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntilState("PartySetting", 600));
		}
		finally
		{
			host.Stop();
		}
	}

	// With too little energy and energy drinks held (a new player has two), the mission list offers one drink
	// instead of crystals; accepted and confirmed, refresh/energy (use_item) takes one drink and refills the energy.
	[Fact]
	public void EnergyDrinkUsedFromTheMissionEnergyDialog()
	{
		GameHost host = MissionPath.StartAs("Thirsty");
		GameServer.Player player = MissionPath.Player();
		int energyItem = GameServer.GameData.Int(GameServer.GameData.Game["energy_item_id"], 3);
		lock (GameServer.State.Lock)
		{
			player.EnergyRefreshAt = GameServer.State.Now() + GameServer.State.MaxEnergy(player) * 480L;
		}
		int drinks = GameServer.State.ItemCount(player, energyItem);
		Assert.True(drinks > 0);
		try
		{
			MissionPath.LogIn(host);
			int jewel = player.Jewel;
			MissionPath.OpenChapter(host);
			Assert.True(host.TapCollision("sub_node0"));
			string offer = StringTable.Instance.GetFormat("menu_mission_en_lack_item", StringTable.Instance.GetText("item_name_003"), "1");
			Assert.True(host.RunUntil(() => host.ScreenShows(offer), 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntil(() => host.ScreenShows(StringTable.Instance.GetText("menu_mission_en_confirm")), 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectDecide"));
			string refilled = StringTable.Instance.GetFormat("menu_mission_en_recovery", StringTable.Instance.GetText("item_name_003"), "1");
			Assert.True(host.RunUntil(() => host.ScreenShows(refilled), 300));
			Assert.Equal(drinks - 1, GameServer.State.ItemCount(player, energyItem));
			Assert.Equal(GameServer.State.MaxEnergy(player), GameServer.State.Energy(player));
			Assert.Equal(jewel, player.Jewel);
			host.Step(30);
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntilState("PartySetting", 600));
		}
		finally
		{
			host.Stop();
		}
	}
}
