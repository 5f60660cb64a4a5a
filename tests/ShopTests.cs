using GameHostApp;
using Xunit;

public class ShopTests
{
	// From home through the ring menu to the shop menu: the item shop sells the energy drink for its crystals
	// (buy/article); the crystal shop's purchase goes to the billing stand-in, which answers unpaid, so it ends
	// cancelled and grants nothing.
	[Fact]
	public void EnergyDrinkBoughtWithCrystalsAndCrystalPurchaseEndsUnpaid()
	{
		GameHost host = MissionPath.StartAs("Shopper");
		GameServer.Player player = MissionPath.Player();
		player.BirthDate = "19900101";
		int energyItem = GameServer.GameData.Int(GameServer.GameData.Game["energy_item_id"]);
		try
		{
			MissionPath.LogIn(host);
			int jewel = player.Jewel;
			int drinks = GameServer.State.ItemCount(player, energyItem);
			RingMenuSteps.RingMenu(host, CircleMenu.Category.SHOP);
			Assert.True(host.RunUntilState("ShopMenu", 300));
			Assert.True(host.RunUntilCollision("banner2", 300));
			host.Step(60);
			Assert.True(host.TapCollision("banner2"));
			Assert.True(host.RunUntilState("ItemShop", 300));
			Assert.True(host.RunUntilCollision("col_itemshop_listitem0", 300));
			host.Step(60);
			Assert.True(host.TapCollision("col_itemshop_listitem0"));
			host.Step(30);
			Assert.True(host.TapCollision("col_shopmenu_dialog_yes"));
			host.Step(60);
			Assert.Equal(jewel - 50, player.Jewel);
			Assert.Equal(drinks + 1, GameServer.State.ItemCount(player, energyItem));
			Assert.True(host.ScreenShows((jewel - 50).ToString("#,0")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(30);

			host.Back();
			Assert.True(host.RunUntilState("ShopMenu", 300));
			Assert.True(host.RunUntilCollision("banner0", 300));
			host.Step(60);
			Assert.True(host.TapCollision("banner0"));
			Assert.True(host.RunUntilState("Shop", 300));
			Assert.True(host.RunUntilCollision("shop_col_buy0", 300));
			host.Step(60);
			Assert.True(host.TapCollision("shop_col_buy0"));
			host.Step(30);
			Assert.True(host.TapCollision("ShopObject_MsgDialog_Dialog_BtnCol_1"));
			host.Step(120);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_shop_buy_cancel")));
			Assert.True(host.ScreenShows((jewel - 50).ToString("#,0")));
			Assert.Equal(jewel - 50, player.Jewel);
		}
		finally
		{
			host.Stop();
		}
	}

	// The shop menu's robot storage extension (extend/storage/robot) for the crystals shown: once, and once more
	// with too few crystals left, which the shop menu refuses with its own dialog before asking the server.
	[Fact]
	public void RobotStorageExtendedForCrystalsThenRefusedWithTooFew()
	{
		GameHost host = MissionPath.StartAs("Storer");
		GameServer.Player player = MissionPath.Player();
		int cost = GameServer.HandlersShop.ConsumeJewel(2);
		lock (GameServer.State.Lock)
		{
			player.Jewel = cost + 10;
			player.FreeJewel = player.Jewel;
		}
		int storage = player.RobotStorage;
		try
		{
			MissionPath.LogIn(host);
			// the day's login bonus may have added some: still fewer than twice the price
			int jewel = player.Jewel;
			Assert.True(jewel < 2 * cost);
			RingMenuSteps.RingMenu(host, CircleMenu.Category.SHOP);
			Assert.True(host.RunUntilState("ShopMenu", 300));
			Assert.True(host.RunUntilCollision("banner1", 300));
			host.Step(60);
			Assert.True(host.TapCollision("banner1"));
			Assert.True(host.RunUntilCollision("col_shopmenu_dialog_yes", 300));
			host.Step(30);
			Assert.True(host.TapCollision("col_shopmenu_dialog_yes"));
			Assert.True(host.RunUntil(() => player.RobotStorage != storage, 300));
			host.Step(60);
			Assert.Equal(storage + 5, player.RobotStorage);
			Assert.Equal(jewel - cost, player.Jewel);
			Assert.True(host.ScreenShows(string.Format(StringTable.Instance.GetText("menu_add_storage_complete"), storage + 5)));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(60);

			Assert.True(host.TapCollision("banner1"));
			Assert.True(host.RunUntil(() => host.ScreenShows(StringTable.Instance.GetText("menu_add_storage_lack_cube")), 300));
			host.Step(30);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_2"));
			host.Step(60);
			Assert.Equal("ShopMenu", host.CurrentState);
			Assert.Equal(storage + 5, player.RobotStorage);
			Assert.Equal(jewel - cost, player.Jewel);
		}
		finally
		{
			host.Stop();
		}
	}
}
