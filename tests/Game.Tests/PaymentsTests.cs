using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The recharge window (ui_win_pay), the gift window (ui_win_paygift) and the VIP level-up (ui_win_viplevelup) on the
/// shipped files, from the main window's buttons. Billing stays unpaid: only <see cref="GameServer.SetPaid"/> here
/// makes an order paid.
/// </summary>
public class PaymentsTests : GameTest
{
    /// <summary>The i-th row (from 0) of the list under listPath, or its child at sub.</summary>
    static GameObject Row(string listPath, int i, string sub = null)
    {
        Transform row = GameObject.Find(listPath + "/Grid").transform.GetChild(i);
        return sub == null ? row.gameObject : row.Find(sub).gameObject;
    }

    static string RowLabel(string listPath, int i, string sub)
    {
        return Row(listPath, i, sub).GetComponent<UILabel>().text;
    }

    /// <summary>The main window's Jiangli opens the gift window.</summary>
    void OpenGifts(System.Action setup = null)
    {
        EnterMain(setup);
        Assert.True(Click("TopLeftList/Jiangli"));
        Engine.Run(1f);
        Assert.IsType<paygiftUIManager>(Window);
    }

    /// <summary>The main window's gold opens the recharge window.</summary>
    void OpenPay(System.Action setup = null)
    {
        EnterMain(setup);
        Assert.True(Click("Gold/addgold"));
        Engine.Run(1f);
        Assert.IsType<payUIManager>(Window);
    }

    /// <summary>Types the code on the gift code page and sends it.</summary>
    static void SendCode(string code)
    {
        GameObject.Find("GiftCode/Input").GetComponent<UIInput>().value = code;
        Assert.True(Click("GiftCode/GiftCodeBtn"));
        Engine.Run(1.5f);
    }

    static string Float()
    {
        return Label("floatView/Center/Content");
    }

    /// <summary>The shipped player's info, as the main sync has it now.</summary>
    JsonNode Player()
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "syncMainInfo.json")))["obj"]["resp"]["playerInfo"].DeepClone();
    }

    /// <summary>VIP 1's buy counts in the main sync, which the main window's hints read at that level.</summary>
    void VipOneCounts()
    {
        Change("syncMainInfo", obj =>
        {
            obj["sysInfo"]["buyCountList"].AsArray().Add(new JsonObject { ["vip"] = 1 });
            obj["sysInfo"]["vipLevelInfos"].AsArray().Add(new JsonObject { ["vip"] = 1 });
        });
    }

    /// <summary>The shipped player made VIP 1, in the main sync and in the notice sync.</summary>
    void VipPlayer()
    {
        VipOneCounts();
        Change("syncMainInfo", obj => obj["resp"]["playerInfo"]["VipLevel"] = 1);
        Change("syncSysInfo", obj =>
        {
            obj["playerInfo"]["VipLevel"] = 1;
            obj["time"]["playerInfo"]["VipLevel"] = 1;
        });
    }

    [Fact]
    public void OnACommaLocaleTheSdkStillGetsTheAmountWithADot()
    {
        OpenPay();
        com.DrasaVan.u9.U9SDKHelper.calls.Clear();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.True(UICamera.Click(Row("Pay/List", 0, "Buy")));
            Engine.Run(2f);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Single(com.DrasaVan.u9.U9SDKHelper.calls, c => c.StartsWith("pay 6.00 1 "));
    }

    [Fact]
    public void BuyingGoldOrdersAndHandsTheOrderToTheSdkWhichNeverPays()
    {
        OpenPay();
        com.DrasaVan.u9.U9SDKHelper.calls.Clear();
        Assert.Equal("60元宝", RowLabel("Pay/List", 0, "Name"));
        Assert.Equal("19.8", RowLabel("Pay/List", 3, "Price"));

        Assert.True(UICamera.Click(Row("Pay/List", 0, "Buy")));
        Engine.Run(2f);
        Assert.Contains(Served, l => l.StartsWith("200 createOrder"));
        Assert.Single(com.DrasaVan.u9.U9SDKHelper.calls, c => c.StartsWith("pay 6.00 1 "));

        // Even when the SDK comes back to the game, the server answers the order unpaid and nothing is credited.
        SingletonBehaviour<U9SDKHelper>.instance.gameObject.SendMessage("OnPayBack");
        Engine.Run(16f);
        Assert.Contains(Served, l => l.StartsWith("200 takeOrder"));
        Assert.Equal(520, SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.gold);
        Assert.Equal("520", Label("ui_win_main/Gold/Label"));
        Assert.IsType<payUIManager>(Window);
    }

    [Fact]
    public void TheVipPageShowsTheMoneyStillToPayAndOneLevelsRightsAtATime()
    {
        OpenPay();
        Assert.True(Click("Pay/VipBtn"));
        Assert.Equal("198/300", Label("Vip/Money"));
        Assert.Equal("102", Label("Vip/Need/Amount"));
        Assert.Equal("ui_com_vip_wenzi1", Sprite("Vip/Need/Level1"));
        // The player is VIP 0: the badge is hidden, level 1's rights come first and its gift is not to be taken.
        Assert.Null(GameObject.Find("Vip/Icon"));
        Assert.Equal("每日可多购买1次体力", Label("Vip/Right/Content"));
        Assert.Null(GameObject.Find("Vip/Right/Btn"));

        Assert.True(Click("Vip/LeftBtn"));
        Assert.Equal("ui_com_vip_wenzi1", Sprite("Vip/RightLevel/Level1"));
        Assert.True(Click("Vip/RightBtn"));
        Assert.Equal("ui_com_vip_wenzi2", Sprite("Vip/RightLevel/Level1"));
        Assert.Equal("200", Label("Vip/Right/Reward1/Count"));
        Assert.Null(GameObject.Find("Vip/Right/Reward2"));
    }

    [Fact]
    public void TheGiftWindowFillsItsPagesFromTheMainSync()
    {
        OpenGifts();
        // A VIP 0 player has no VIP tab; the first-recharge gift is the open page.
        Assert.Null(GameObject.Find("BottomList/vip"));
        Assert.Equal("ui_main_xiatubiao2", Sprite("BottomList/firstpaygift/Icon"));
        Assert.Equal("20000", RowLabel("FirstPay", 0, "Count"));

        Assert.True(Click("BottomList/monthcard"));
        Assert.Equal("购买月卡", Label("MonthCard/LingquBtn/Label"));
        Assert.Null(GameObject.Find("MonthCard/Xufei"));

        Assert.True(Click("BottomList/paygift"));
        Assert.Equal("[ff5a00]累计充值[-][00ff00]60[-]/60[f6ea5d]元宝[-]", RowLabel("PayGift/List", 0, "Title"));
        Assert.False(UICamera.Click(Row("PayGift/List", 1, "GetBtn")));

        // The fund's first row is its purchase: ten times the price, received once bought.
        Assert.True(Click("BottomList/growthfund"));
        Assert.Equal("x198", RowLabel("GrowthFund/List", 0, "Count"));
        Assert.True(Row("GrowthFund/List", 0, "Received").activeSelf);
        Assert.Equal("798", Label("GrowthFund/Total"));
    }

    [Fact]
    public void ClaimingTheFirstRechargeGiftShowsWhatWasGotAndLeavesItTaken()
    {
        OpenGifts();
        Assert.True(Click("FirstPay/GetFirstPayBtn"));
        Engine.Run(1.5f);
        Assert.Contains(Served, l => l.StartsWith("200 GetFirstPayGift"));
        Assert.Equal("元宝", RowLabel("ui_win_receiveditemview/List", 1, "Name"));
        Assert.Equal("570", Label("topwindow/Gold/Label"));
        Assert.Equal("ui_com_lingjiang2", Sprite("FirstPay/GetFirstPayBtn/Icon"));
        Assert.False(Click("FirstPay/GetFirstPayBtn"));
    }

    [Fact]
    public void AGrowthFundStepIsClaimedOnlyOnceThePlayerHasReachedItsLevel()
    {
        // Level 20's step is not reached by the level-12 player, whatever its status.
        OpenGifts(() => Change("syncMainInfo", obj => obj["growthFundResps"][0]["levelItems"][1]["status"] = 1));
        Assert.True(Click("BottomList/growthfund"));
        Assert.True(UICamera.Click(Row("GrowthFund/List", 2, "Get")));
        Assert.Equal("等级不足，不能领取", Float());
        Assert.DoesNotContain(Served, l => l.Contains("RewardGrowthFund"));

        Assert.True(UICamera.Click(Row("GrowthFund/List", 1, "Get")));
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.StartsWith("200 RewardGrowthFund"));
        Assert.Equal("100", RowLabel("ui_win_receiveditemview/List", 0, "Count"));
        Assert.True(Row("GrowthFund/List", 1, "Received").activeSelf);
        Assert.True(UICamera.Click(Row("GrowthFund/List", 1, "Get")));
        Assert.Equal("已经领取过了", Float());
    }

    [Fact]
    public void AGiftCodeIsSentAndTheServersAnswerShown()
    {
        OpenGifts();
        Assert.True(Click("BottomList/giftcode"));
        SendCode("VIP888");
        Assert.Contains(Served, l => l.StartsWith("200 RewardGiftCode"));
        Assert.Equal("50", RowLabel("ui_win_receiveditemview/List", 0, "Count"));
        Assert.Equal("720", Label("topwindow/Gold/Label"));
    }

    [Fact]
    public void AnEmptyGiftCodeIsNotSentAndARefusedOneShowsItsError()
    {
        OpenGifts();
        Assert.True(Click("BottomList/giftcode"));
        SendCode("   ");
        Assert.Equal("请输入礼包码", Float());
        Assert.DoesNotContain(Served, l => l.Contains("RewardGiftCode"));

        string answer = File.ReadAllText(Path.Combine(Data, "RewardGiftCode.json"));
        Answer("RewardGiftCode", answer.Replace("\"status\": 0", "\"status\": 2"));
        SendCode("USED01");
        Assert.Equal("礼包码已被使用", Float());
        Assert.Null(GameObject.Find("ui_win_receiveditemview"));
    }

    [Fact]
    public void AVipPlayerTakesTheVipGiftAndTheGiftOfTheLevelReached()
    {
        OpenGifts(() =>
        {
            VipPlayer();
            Change("syncMainInfo", obj => obj["vipLevelGiftResp"]["items"][0]["status"] = 1);
            Answer("RewardVIPGift", "{\"type\": \"RewardVIPGiftResp\", \"obj\": {\"status\": true, \"vipGiftResp\": {\"received\": true,"
                + " \"rewardItemList\": [{\"itemName\": \"money_silver\", \"count\": 50000}]}}}");
            Answer("RewardVIPLevelGift", "{\"type\": \"RewardVIPLevelGiftResp\", \"obj\": {\"success\": true, \"item\": {\"vipLevel\": 1, \"status\": 2,"
                + " \"rewardItems\": [{\"itemName\": \"money_gold\", \"count\": 100}]}, \"playerInfo\": " + Player().ToJsonString() + "}}");
        });
        Assert.True(Click("BottomList/vip"));
        Assert.Equal("1", Label("Vip/Level"));
        Assert.True(Click("Vip/VipLingquBtn"));
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.StartsWith("200 RewardVIPGift"));
        Assert.Equal("ui_com_lingjiang2", Sprite("Vip/VipLingquBtn/Icon"));
        Assert.Equal("50000", RowLabel("ui_win_receiveditemview/List", 0, "Count"));

        // The VIP rights open the recharge window's VIP page, where level 1's gift is to be taken.
        Assert.True(Click("Vip/VIPRightBtn"));
        Engine.Run(1f);
        Assert.IsType<payUIManager>(Window);
        Assert.Equal("ui_com_lingjiang1", Sprite("Vip/Right/Btn"));
        Assert.True(Click("Vip/Right/Btn"));
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.StartsWith("200 RewardVIPLevelGift"));
        Assert.Equal("ui_com_lingjiang2", Sprite("Vip/Right/Btn"));
        Assert.Equal("100", RowLabel("ui_win_pay/ui_win_receiveditemview/List", 0, "Count"));
    }

    [Fact]
    public void AnOrderTheServerConfirmsPaidRaisesTheVipLevelAndShowsTheLevelUp()
    {
        OpenPay(() =>
        {
            VipOneCounts();
            // What the server delivers once the order is paid: the player at VIP 1 and the pay data as synced.
            JsonNode main = JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "syncMainInfo.json")))["obj"];
            JsonNode player = Player();
            player["VipLevel"] = 1;
            player["gold"] = 580;
            player["currentMoney"] = 258;
            player["nextVipNeedMoney"] = 1000;
            JsonObject bought = new JsonObject
            {
                ["giftItem"] = main["gifts"][0].DeepClone(), ["playerInfo"] = player, ["payGiftResp"] = main["payGiftResp"].DeepClone(),
                ["firstPay"] = main["firstPayGift"].DeepClone(), ["monthCard"] = main["monthCard"].DeepClone(),
                ["vipGiftResp"] = main["vipGiftResp"].DeepClone(), ["vipLevelGiftResp"] = main["vipLevelGiftResp"].DeepClone(),
                ["growthFundResp"] = main["growthFundResps"][0].DeepClone()
            };
            Answer("takeOrder", new JsonObject { ["type"] = "TakeOrderResp", ["obj"] = new JsonObject { ["buyGiftItemResp"] = bought } }.ToJsonString());
        });
        com.DrasaVan.u9.U9SDKHelper.calls.Clear();
        Assert.True(UICamera.Click(Row("Pay/List", 0, "Buy")));
        Engine.Run(1f);
        string orderId = com.DrasaVan.u9.U9SDKHelper.calls.Single(c => c.StartsWith("pay ")).Split(' ')[4];

        Server.SetPaid(orderId);
        SingletonBehaviour<U9SDKHelper>.instance.gameObject.SendMessage("OnPayBack");
        Engine.Run(2f);
        Assert.Single(Served, l => l.StartsWith("200 takeOrder"));
        Assert.IsType<viplevelupUIManager>(Window);
        Assert.Equal("ui_com_vip_wenzi0", Sprite("ui_win_viplevelup/Old/Level1"));
        Assert.Equal("ui_com_vip_wenzi1", Sprite("ui_win_viplevelup/Current/Level1"));
        Assert.Equal("742", Label("ui_win_viplevelup/Need/Amount"));
        Assert.Equal("30000", Label("ui_win_viplevelup/Reward2/Count"));

        // Going on leads back to the recharge window's VIP page.
        Assert.True(Click("ui_win_viplevelup/gotoBtn"));
        Engine.Run(1f);
        Assert.IsType<payUIManager>(Window);
        Assert.Equal("258/1000", Label("Vip/Money"));
    }
}
