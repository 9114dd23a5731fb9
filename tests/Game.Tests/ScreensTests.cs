using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The window that had no class (pay window) in the game as it starts, against the server stand-in
/// filled by the main sync.
/// </summary>
public class ScreensTests : GameTest
{
    static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
    {
        ["ui_win_testmain"] = @"{""components"": [{""type"": ""UIPanel""}, {""type"": ""TestMainUIManager"", ""hideTopWindow"": true}]}",
        // The pay window in payUIManager's order: pages, the item list, the VIP rights (four reward slots on one object).
        ["ui_win_pay"] = @"{""components"": [{""type"": ""UIPanel""},
                {""type"": ""UIPanelContainer"", ""panels"": [""Pay"", ""Vip""]},
                {""type"": ""GameObjectContainer"", ""pars"": [""Pay/List"", ""Vip/Right"", ""Vip/Need"", ""Vip/Max""]},
                {""type"": ""UISpriteContainer"", ""sprites"": [""Vip/S"", ""Vip/S"", ""Vip/S"", ""Vip/S"", ""Vip/S"", ""Vip/S"", ""Vip/S""]},
                {""type"": ""UILabelContainer"", ""labels"": [""Vip/Need"", ""Vip/Money""]},
                {""type"": ""UISliderContainer"", ""sliders"": [""Vip/Slider""]}],
            ""children"": [
                {""name"": ""Pay"", ""components"": [{""type"": ""UIPanel""}], ""children"": [
                    {""name"": ""List"", ""components"": [{""type"": ""UIPanel"", ""baseClipRegion"": {""x"": 0, ""y"": 0, ""z"": 400, ""w"": 300}}, {""type"": ""UIScrollView""}],
                     ""children"": [{""name"": ""Grid"", ""components"": [{""type"": ""UIGrid"", ""cellHeight"": 100}]}]}]},
                {""name"": ""Vip"", ""components"": [{""type"": ""UIPanel""}], ""children"": [
                    {""name"": ""S"", ""components"": [{""type"": ""UISprite""}]},
                    {""name"": ""Need"", ""components"": [{""type"": ""UILabel""}]}, {""name"": ""Max""}, {""name"": ""Money"", ""components"": [{""type"": ""UILabel""}]},
                    {""name"": ""Slider"", ""components"": [{""type"": ""UISlider""}]},
                    {""name"": ""Right"", ""components"": [
                        {""type"": ""UILabelContainer"", ""labels"": [""Vip/Right/L"", ""Vip/Right/L"", ""Vip/Right/L""]},
                        {""type"": ""UISpriteContainer"", ""sprites"": [""Vip/Right/Icon"", ""Vip/Right/Icon""]}, {""type"": ""OnClickContainer"", ""onClickWrappers"": [""Vip/Right/Icon""]},
                        {""type"": ""GameObjectContainer"", ""pars"": [""Vip/Right"", ""Vip/Right"", ""Vip/Right"", ""Vip/Right""]}, {""type"": ""UIPanelContainer"", ""panels"": [""Vip/Right/P""]}],
                     ""children"": [{""name"": ""L"", ""components"": [{""type"": ""UILabel""}]}, {""name"": ""P"", ""components"": [{""type"": ""UIPanel""}]},
                        {""name"": ""Icon"", ""components"": [{""type"": ""UISprite""}, {""type"": ""BoxCollider""}, {""type"": ""OnClickWrapper""}]}]}]}]}",
        ["ui_item_pay"] = @"{""components"": [{""type"": ""UIWidget"", ""width"": 400, ""height"": 100},
                {""type"": ""UILabelContainer"", ""labels"": [""N"", ""N"", ""N""]}, {""type"": ""UISpriteContainer"", ""sprites"": [""Buy""]},
                {""type"": ""OnClickContainer"", ""onClickWrappers"": [""Buy""]}],
            ""children"": [{""name"": ""N"", ""components"": [{""type"": ""UILabel""}]},
                           {""name"": ""Buy"", ""components"": [{""type"": ""UISprite""}, {""type"": ""BoxCollider""}, {""type"": ""OnClickWrapper""}]}]}",
    };

    readonly string data = Path.Combine(Path.GetTempPath(), "screens-data-" + Guid.NewGuid().ToString("N"));
    readonly List<string> served = new List<string>();

    /// <summary>
    /// Boots the game with the test windows beside the shipped prefabs and tables,
    /// syncs the main data from the server and enters the test main window.
    /// </summary>
    UIController OpenMain(string mainJson)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "syncMainInfo.json"), "{\"type\":\"MainPBRespExt\",\"obj\":{" + mainJson
            + ",\"mails\":{\"mails\":[]},\"lookForInit\":{},\"huntSoulInitResp\":{},\"freePowerResp\":{},\"payGiftResp\":{},\"buyPower\":{},\"buySilver\":{},"
            + "\"firstPayGift\":{},\"monthCard\":{},\"vipGiftResp\":{},\"vipLevelGiftResp\":{},\"pvpInfo\":{},\"alwaysAttackInfo\":{},"
            + "\"signInitResp\":{},\"hengSaoInitPb\":{},\"qunxiong\":{},\"mowang\":{},\"initHuBaoResp\":{\"resp\":{}},"
            + "\"tongTianInitResp\":{\"info\":{}},\"wangZheInfo\":{},\"rewardWuJiangInitResp\":{}}}");
        Boot(data, Prefabs);
        Server.Log = line => { lock (served) served.Add(line); };

        bool loaded = false;
        SingletonBehaviour<HttpWrapper>.instance.LoadMain(r => loaded = true, null);
        Engine.Step();
        Assert.True(loaded, string.Join("\n", served) + string.Join("\n", Logs));
        UIController controller = SingletonBehaviour<UIController>.instance;
        controller.ResetMain("ui_win_testmain");
        Engine.Run(1f);
        return controller;
    }

    public override void Dispose()
    {
        base.Dispose();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    [Fact]
    public void BuyingGoldOrdersAndHandsTheOrderToTheSdkWhichNeverPays()
    {
        UIController ui = OpenMain("\"resp\":{\"playerInfo\":{\"Level\":20,\"gold\":5},\"formation\":{\"wuJiangs\":[]}},\"sysInfo\":{\"maxVipLevel\":10},"
            + "\"gifts\":[{\"id\":3,\"itemId\":\"item_gold_60\",\"price\":6,\"count\":60}]");
        com.DrasaVan.u9.U9SDKHelper.calls.Clear();
        int updates = 0;
        ui.ShowWindow(ui.uiManager.gameObject, "ui_win_pay", new object[] { (Action)(() => updates++) });
        Engine.Run(1f);
        Assert.IsType<payUIManager>(ui.uiManager);

        Assert.True(UICamera.Click(GameObject.Find("Buy")));
        Engine.Run(3f);

        Assert.Contains(served, l => l.StartsWith("200 createOrder"));
        Assert.Single(com.DrasaVan.u9.U9SDKHelper.calls, c => c.StartsWith("pay 6.00 3 "));
        Assert.DoesNotContain(served, l => l.Contains("takeOrder"));
        Assert.Equal(5, SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.gold);
        Assert.Equal(0, updates);
        Assert.IsType<payUIManager>(ui.uiManager);
    }
}
