using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The bag, the shop and the arena shop from the main window, on the shipped prefabs, tables and server data.
/// </summary>
public class BagAndShopTests : GameTest
{
    static GameObject Slot(string grid, int i)
    {
        return GameObject.Find(grid).transform.GetChild(i).gameObject;
    }

    /// <summary>The count labels of a list's shown slots, in order.</summary>
    static string[] Counts(string grid)
    {
        Transform t = GameObject.Find(grid).transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).Where(g => g.activeSelf)
            .Select(g => g.transform.Find("Count").GetComponent<UILabel>().text).ToArray();
    }

    /// <summary>Chooses the shop's good at slot i and confirms the purchase.</summary>
    static void Buy(int i)
    {
        Assert.True(UICamera.Click(Slot("Goods/Grid", i)));
        Assert.True(Click("Detail/confirmBuyBtn"));
        Engine.Run(1f);
    }

    static bool SoldOut(int i)
    {
        return Slot("Goods/Grid", i).transform.Find("SoldOut").gameObject.activeSelf;
    }

    static PlayerInfo Player
    {
        get { return SingletonBehaviour<HttpWrapper>.instance.PlayerInfo; }
    }

    /// <summary>Clicks the button that opens window T and waits for it.</summary>
    static void Open<T>(string button)
    {
        Assert.True(Click(button));
        Engine.Run(2f);
        Assert.IsType<T>(Window);
    }

    void OpenStore()
    {
        EnterMain();
        Open<storeUIManager>("ui_win_main/store");
    }

    [Fact]
    public void BagListsItemsAndSoulsByKindUsesOneAndSellsSome()
    {
        EnterMain();
        Open<packageUIManager>("BottomRightList/Package");
        // By kind, colour and count, the souls of heroes short of their count among them (Weiyan's 12 of 50,
        // Guanyu's 4 of 30); the first is shown.
        Assert.Equal(new[] { "1", "3", "2", "1", "12", "4", "1", "1", "3", "5", "20", "6", "5" }, Counts("Content/Grid"));
        Assert.Equal("扫荡令", Label("Left/Name"));
        Assert.True(UICamera.Click(Slot("Content/Grid", 5)));
        Assert.Equal("关羽将魂", Label("Left/Name"));

        // The gift pack is used up: the list is built again with what it gave.
        Assert.True(UICamera.Click(Slot("Content/Grid", 7)));
        Assert.True(Click("Left/UseBtn"));
        Engine.Run(1f);
        Assert.Equal(new[] { "1", "3", "2", "1", "12", "4", "1", "3", "5", "20", "8", "5" }, Counts("Content/Grid"));
        // The gift pack was the only good: its tab is empty and shows no detail.
        Assert.True(Click("Tabs/WuPin"));
        Assert.Empty(Counts("Content/Grid"));
        Assert.Null(GameObject.Find("ui_win_package/Left"));

        Assert.True(Click("Tabs/CaiLiao"));
        Assert.Equal(new[] { "20" }, Counts("Content/Grid"));
        Assert.True(Click("Left/SellBtn"));
        Assert.True(Click("SellDetail/Add"));
        Assert.True(Click("SellDetail/Add"));
        Assert.Equal("3/20", Label("SellDetail/Count"));
        Assert.Equal("150", Label("SellDetail/Silver"));
        Assert.True(Click("SellDetail/confirmSell"));
        Engine.Run(1f);
        Assert.Equal("17", Label("Left/Count"));
        Assert.Equal("银两", Label("ui_win_receiveditemview/List/Grid/ui_item_receiveditem/Name"));
        Assert.Equal("150", Label("ui_win_receiveditemview/List/Grid/ui_item_receiveditem/Count"));
        Assert.Equal(36150, Player.silver);

        // The main window opened the bag with ChangeWindow: Home goes back to it.
        Engine.Run(3f);
        Assert.True(Click("ui_win_package/Home"));
        Engine.Run(2f);
        Assert.IsType<mainUIManager>(Window);
    }

    [Fact]
    public void ShopBuysRefreshesAndSellsTheBagsMoneyItems()
    {
        OpenStore();
        Assert.Equal("元宝商店", Label("ui_win_store/Type"));
        Assert.Equal("100", Label("Goods/Grid/ui_win_store_content/Price"));
        Buy(0);
        Assert.Equal("体力药水", Label("ui_item_receiveditem/Name"));
        Assert.Equal("420", Label("Money/Left"));
        Assert.True(SoldOut(0));

        // A good of the refreshed list is marked sold once bought.
        Answer("buyStoreItem_5", "{\"type\": \"StoreBuyItemResp\", \"obj\": {\"success\": true, \"playerInfo\": {\"gold\": 310},"
            + "\"storeItem\": {\"id\": 5, \"typeId\": \"yuanbao\", \"itemId\": \"item_libao1\", \"count\": 1, \"price\": 60, \"isBought\": true}}}");
        Assert.True(Click("Refresh/RefreshBtn"));
        Assert.Equal("50", Label("alertview/Window/Cost/Label"));
        Assert.True(Click("alertview/Window/Sure"));
        Engine.Run(1f);
        Assert.Equal("新手礼包", Label("Goods/Grid/ui_win_store_content/Name"));
        Buy(0);
        Assert.True(SoldOut(0));

        Assert.Equal("1500", Label("Sell/Total"));
        Assert.True(Click("Sell/SellBtn"));
        Engine.Run(1f);
        Assert.Null(GameObject.Find("ui_win_store/Sell"));
        Assert.Equal(37500, Player.silver);
    }

    [Fact]
    public void BuyingWithTooLittleGoldShowsTheWarningAndBuysNothing()
    {
        OpenStore();
        Assert.True(UICamera.Click(Slot("Goods/Grid", 3)));
        Assert.Equal("800", Label("Detail/Total"));
        Assert.True(Click("Detail/confirmBuyBtn"));
        Engine.Run(1f);
        Assert.Equal("购买失败", Label("alertview/Window/Title"));
        Assert.Equal("元宝商店的货币不够", Label("alertview/Window/Content"));
        Assert.DoesNotContain(Served, l => l.Contains("buyStoreItem"));
        Assert.Equal(520, Player.gold);
    }

    [Fact]
    public void APurchaseTheServerRefusesKeepsTheGoodOnSaleAndGivesNothing()
    {
        OpenStore();
        Answer("buyStoreItem", "{\"type\": \"StoreBuyItemResp\", \"obj\": {\"success\": false, \"playerInfo\": {\"gold\": 520},"
            + "\"storeItem\": {\"id\": 1, \"typeId\": \"yuanbao\", \"itemId\": \"item_tili1\", \"count\": 5, \"price\": 20, \"isBought\": false}}}");
        Buy(0);
        Assert.Contains(Served, l => l.Contains("buyStoreItem"));
        Assert.NotNull(GameObject.Find("ui_win_store/Detail"));
        Assert.Null(GameObject.Find("ui_win_receiveditemview"));
        Assert.False(SoldOut(0));
    }

    [Fact]
    public void ArenaShopSellsFightSoulsForItsOwnCurrency()
    {
        OpenStore();
        Open<wzstoreUIManager>("Tabs/wz");
        Assert.Equal("300", Label("Money/Left"));
        Buy(0);
        Assert.Equal("暴击魂", Label("Success/Name"));
        Assert.Equal("180", Label("Money/Left"));
        Assert.True(SoldOut(0));

        // 400 is paid in the arena's money (180 left), whatever the gold (520).
        Assert.True(Click("Success/Sure"));
        Buy(1);
        Assert.Equal("王者商店的货币不够", Label("alertview/Window/Content"));
    }

    [Fact]
    public void AnArenaPurchaseTheServerRefusesShowsNoSuccess()
    {
        OpenStore();
        Open<wzstoreUIManager>("Tabs/wz");
        Change("buyStoreItem_101", o => { o["success"] = false; o["storeItem"]["isBought"] = false; });
        Buy(0);
        Assert.Null(GameObject.Find("ui_win_wzstore/Success"));
        Assert.False(SoldOut(0));
    }
}
