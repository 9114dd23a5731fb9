using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The windows that had no class (star-up panel) in the game as it starts, against the server stand-in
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
    };

    readonly string data = Path.Combine(Path.GetTempPath(), "screens-data-" + Guid.NewGuid().ToString("N"));
    readonly List<string> served = new List<string>();

    /// <summary>
    /// Boots the game with the test windows beside the shipped prefabs, syncs the main data from the server and
    /// enters the test main window.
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
}
