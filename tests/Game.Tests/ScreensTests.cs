using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The windows that had no class (star-up panel, pay window) in the game as it starts, against the server stand-in
/// filled by the main sync.
/// </summary>
public class ScreensTests : GameTest
{
    static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
    {
        ["ui_win_testmain"] = @"{""components"": [{""type"": ""UIPanel""}, {""type"": ""TestMainUIManager"", ""hideTopWindow"": true}]}",
        // Containers in StarupUIManager's order; one label and one star object stand for all of theirs.
        ["ui_win_starup"] = @"{""components"": [
                {""type"": ""UIPanelContainer"", ""panels"": [""Main"", ""Success""]},
                {""type"": ""OnClickContainer"", ""onClickWrappers"": [""Main/Close"", ""Main/Starup"", ""Main/Add""]},
                {""type"": ""UILabelContainer"", ""labels"": [""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"",
                    ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Val"", ""Main/Souls""]},
                {""type"": ""GameObjectContainer"", ""pars"": [""Main/Star"", ""Main/Star"", ""Main/Star"", ""Main/Star"", ""Main/Star"", ""Main/Star"", ""Main/Star"",
                    ""Main/Star"", ""Main/Star"", ""Main/Star"", ""Success/Logo"", ""Success/Shadow"", ""Main/After"", ""Main/Mat"", ""Stretch""]},
                {""type"": ""UI3DFxContainer"", ""ui3dFx"": [""Success/Fx""]},
                {""type"": ""UIButtonContainer"", ""buttons"": [""Main/Starup""]},
                {""type"": ""UISliderContainer"", ""sliders"": [""Main/Slider""]}],
            ""children"": [{""name"": ""Main"", ""components"": [{""type"": ""UIPanel""}], ""children"": [
                    {""name"": ""Val"", ""components"": [{""type"": ""UILabel""}]}, {""name"": ""Souls"", ""components"": [{""type"": ""UILabel""}]},
                    {""name"": ""Star""}, {""name"": ""After""}, {""name"": ""Mat""}, {""name"": ""Slider"", ""components"": [{""type"": ""UISlider""}]},
                    {""name"": ""Close"", ""components"": [{""type"": ""BoxCollider""}, {""type"": ""OnClickWrapper""}]},
                    {""name"": ""Starup"", ""components"": [{""type"": ""UISprite""}, {""type"": ""BoxCollider""}, {""type"": ""UIButton""}, {""type"": ""OnClickWrapper""}]},
                    {""name"": ""Add"", ""components"": [{""type"": ""BoxCollider""}, {""type"": ""OnClickWrapper""}]}]},
                {""name"": ""Success"", ""components"": [{""type"": ""UIPanel""}], ""children"": [
                    {""name"": ""Logo""}, {""name"": ""Shadow""}, {""name"": ""Fx"", ""components"": [{""type"": ""UI3DFX""}]}]},
                {""name"": ""Stretch""}]}",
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
    /// Boots the game with the test windows beside the shipped prefabs (the gold item is a row of the shipped "item" table),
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
    public void StarupIsSentOnlyOnceTheHeroHasTheSoulsForTheNextStar()
    {
        UIController ui = OpenMain("\"resp\":{\"playerInfo\":{\"Level\":20},\"formation\":{\"wuJiangs\":[]}},"
            + "\"sysInfo\":{\"starupLevel\":10,\"maxWuJiangStar\":5},\"wuJiangs\":[{\"name\":\"wujiang_a\",\"isWuJiang\":true,\"soulCount\":8}]");
        WuJiang hero = new WuJiang { name = "wujiang_a", nextStarupSoul = 10, detail = new WuJiangAttrDetail { star = 2 }, nextStarAttr = new WuJiangAttrDetail { star = 3 } };
        // wujiangdetail caches its sub-panels when it opens.
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, null, "ui_win_starup");
        Engine.Step();
        GameObject panel = StarupUIManager.Show(ui.uiManager.gameObject, null, hero, () => { }, active => { });
        GameObject button = panel.transform.Find("Main/Starup").gameObject;
        Assert.Equal("8/10", panel.transform.Find("Main/Souls").GetComponent<UILabel>().text);

        // 8 souls of 10: the button takes no click and nothing is sent.
        Assert.False(UICamera.Click(button));
        Engine.Step();
        Assert.DoesNotContain(served, l => l.Contains("WuJiangBreakup"));

        hero.nextStarupSoul = 8;
        StarupUIManager.ChangeWuJiang(panel, hero);
        Assert.True(UICamera.Click(button));
        Engine.Step();
        Assert.Contains(served, l => l.StartsWith("200 WuJiangBreakup"));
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
