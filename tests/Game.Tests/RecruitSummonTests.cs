/*
 * Opens the recruit, summon, reward-hero and formation windows from the main window, works them
 * through clicks and drags, and checks labels, sprites, the hero data held by HttpWrapper and the
 * served request log. Shown relies on GameObject.Find, which finds only active objects, so a
 * hidden child counts as not shown. Open waits three seconds after its click so the window has
 * loaded before any assert reads it. Some tests edit the server answers before entering, or
 * through Answer during the test, to reach a refused or exhausted case.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Recruiting (ui_win_lookfor), summoning (ui_win_summon) and the reward hero (ui_win_rewardwujiang) from the main
/// window, on the shipped prefabs, tables and server data.
/// </summary>
public class RecruitSummonTests : GameTest
{
    /// <summary>
    /// A shortcut to the HttpWrapper singleton, whose hero lists the tests read after each server
    /// answer.
    /// </summary>
    static HttpWrapper Http
    {
        get { return SingletonBehaviour<HttpWrapper>.instance; }
    }

    static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    void Open(string button)
    {
        Assert.True(Click(button));
        Engine.Run(3f);
    }

    [Fact]
    public void RecruitingOnceForFreeShowsTheHeroAndCountsDownToTheNextFreeOne()
    {
        // Before the first recruit, the free label is shown and the price is hidden. After it, the
        // price 100 appears and the countdown to the next free recruit starts at 23:59.
        EnterMain();
        Open("BottomList/DianJiang");
        Assert.IsType<lookforUIManager>(Window);
        Assert.Equal("免费", Label("Right/lookfor/Free"));
        Assert.False(Shown("Right/lookfor/Money"));

        Assert.True(Click("Right/lookfor"));
        // Six seconds cover the request and the whole reveal, so the card's name, frame, three
        // stars and the zhaoyun model all exist when read. The hero must also be in HttpWrapper's
        // list.
        Engine.Run(6f);
        Assert.Contains(Served, l => l.StartsWith("200 DoLookFor"));
        // The hero rises in the summoning circle, then his card is turned.
        Assert.Equal("赵云", Label("ui_win_lookfor/Icon/Name"));
        Assert.Equal("ui_com_touxianglan1", Sprite("ui_win_lookfor/Icon/Frame"));
        Assert.Equal(3, GameObject.Find("ui_win_lookfor/Icon/Stars").transform.childCount);
        Assert.NotNull(GameObject.Find("mod_job1_zhaoyun"));
        Assert.Contains(Http.GetAllWuJiangs(), w => w.name == "wujiang_zhaoyun");

        Assert.True(Click("ui_win_lookfor/background"));
        Engine.Run(1f);
        Assert.False(Shown("Right/lookfor/Free"));
        Assert.Equal("100", Label("Right/lookfor/Money/Label"));
        Assert.StartsWith("23:59:", Label("Right/lookfor/FreeTime/Label"));
    }

    [Fact]
    public void RecruitingTenTurnsTenCardsWarnsOfAnOwnedHeroAndTakesTheGold()
    {
        EnterMain();
        Open("BottomList/DianJiang");
        // The warning about the owned 赵云 is read after one second, before it fades, and the cards
        // are read after three more.
        Assert.True(Click("Right/lookforten"));
        Engine.Run(1f);
        // Ten draws of ten souls or more of a hero already owned are told apart.
        Assert.Equal("已拥有赵云，转化为将魂", Label("floatView/Center/Content"));
        Engine.Run(3f);
        // The card names follow the server's order. Card 4 holds ten souls of the owned hero and
        // shows the soul mark, while an item card such as card 3 does not. Gold falls from 520 to
        // 70, so ten draws cost 450 here.
        string[] names = Enumerable.Range(1, 10).Select(i => Label("ui_win_lookfor/Ten/Card" + i + "/Name")).ToArray();
        Assert.Equal(new[] { "马超将魂", "魏延将魂", "小喇叭", "赵云将魂", "魏延将魂", "马超将魂", "小喇叭", "魏延将魂", "马超将魂", "小喇叭" }, names);
        Assert.Equal("10", Label("ui_win_lookfor/Ten/Card4/Count"));
        Assert.True(Shown("ui_win_lookfor/Ten/Card4/Soul"));
        Assert.False(Shown("ui_win_lookfor/Ten/Card3/Soul"));
        Assert.Equal("70", Label("topwindow/Gold/Label"));
        Assert.Equal(37, Http.GetWuJiang("wujiang_machao").soulCount);

        // Going on puts the purchase buttons back, the first ten's offer gone.
        Assert.True(Click("ui_win_lookfor/background"));
        Engine.Run(1f);
        // After going back, the ten-draw button is shown again without its first-ten text.
        Assert.True(Shown("Right/lookforten"));
        Assert.False(Shown("Right/lookforten/TenDesp"));
    }

    [Fact]
    public void SilverDrawsAreFreeWhileTheCountLastsAndCountDownOnlyThen()
    {
        EnterMain();
        Open("BottomList/DianJiang");
        // Three of five free silver draws remain. After one, the price 2500 is shown with a
        // countdown under ten minutes.
        Assert.Equal("免费3/5次", Label("Right/silverlookfor/SilverFree/Count"));

        Assert.True(Click("Right/silverlookfor"));
        Engine.Run(3f);
        Assert.Equal("小喇叭", Label("ui_win_lookfor/One/Name"));
        Assert.True(Click("ui_win_lookfor/background"));
        Engine.Run(1f);
        Assert.Equal("2500", Label("Right/silverlookfor/SilverMoney/Label"));
        Assert.StartsWith("00:09:", Label("Right/silverlookfor/SilverFreeTime/Label"));

        // With no free draw left the price stays and no countdown is shown.
        Answer("DoLookFor_silver1", File.ReadAllText(Path.Combine(Data, "DoLookFor_silver1.json")).Replace("\"silverFreeCount\": 2", "\"silverFreeCount\": 0"));
        Assert.True(Click("Right/silverlookfor"));
        Engine.Run(3f);
        Assert.True(Click("ui_win_lookfor/background"));
        Engine.Run(1f);
        Assert.Equal("2500", Label("Right/silverlookfor/SilverMoney/Label"));
        Assert.False(Shown("Right/silverlookfor/SilverFreeTime"));
    }

    [Fact]
    public void RecruitingWithTooLittleGoldAsksToBuyGoldAndSendsNothing()
    {
        // Gold 300 is below the 450 that ten draws cost in the test above, so the client refuses
        // before sending DoLookFor. Cancelling the alert leaves the top bar at 300.
        EnterMain(() => Change("syncMainInfo", "\"gold\": 520", "\"gold\": 300"));
        Open("BottomList/DianJiang");
        Assert.True(Click("Right/lookforten"));
        Engine.Run(1f);
        Assert.Equal("元宝不足，是否前往充值？", Label("alertview/Window/Content"));
        Assert.DoesNotContain(Served, l => l.StartsWith("200 DoLookFor"));
        Assert.True(Click("alertview/Window/Cancel"));
        Engine.Run(1f);
        Assert.Equal("300", Label("topwindow/Gold/Label"));
    }

    [Fact]
    public void SummoningAHeroWithEnoughSoulsMakesHimAHeroAndShowsTheNext()
    {
        // 马超 starts at 30 of 30 souls with the active button sprite. Summoning him serves
        // SummonWuJiang and adds him to the heroes.
        EnterMain();
        Open("BottomList/ZhaoXiang");
        Assert.IsType<summonUIManager>(Window);
        Assert.Equal("马超", Label("Detail/Name"));
        Assert.Equal("30/30", Label("Detail/SoulCount"));
        Assert.Equal("铁骑突击", Label("Detail/Skills/Skill1/Name"));
        Assert.Equal("ui_com_anniu1", Sprite("Detail/SummonBtn"));

        Assert.True(Click("Detail/SummonBtn"));
        Engine.Run(3f);
        Assert.Contains(Served, l => l.StartsWith("200 SummonWuJiang"));
        Assert.Equal("head_machao", Sprite("ui_win_summon/Result/Icon"));
        Assert.Contains(Http.GetAllWuJiangs(), w => w.name == "wujiang_machao");

        // The list keeps the heroes still to summon: Weiyan, short of souls.
        Assert.True(Click("ui_win_summon/Background"));
        Engine.Run(1f);
        // Only 魏延 remains to summon, at 12 of 50 souls and with the other button sprite.
        Assert.Equal(new[] { "wujiang_weiyan" }, Http.GetSummonWuJiangs().Select(w => w.name));
        Assert.Equal("魏延", Label("Detail/Name"));
        Assert.Equal("12/50", Label("Detail/SoulCount"));
        Assert.Equal("ui_com_anniu8", Sprite("Detail/SummonBtn"));
    }

    [Fact]
    public void TwoSwipesInOneFrameLeaveOneHeroModel()
    {
        EnterMain();
        Open("BottomList/ZhaoXiang");
        // Two drags happen in one frame. A second later only one active wujiang_ object may remain
        // under the 3D root, and the left-then-right swipe lands on 马超 again.
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_summon/FingerMove"), new Vector2(-100, 0)));
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_summon/FingerMove"), new Vector2(100, 0)));
        Engine.Run(1f);
        Assert.Equal("马超", Label("Detail/Name"));
        Assert.Single(SingletonBehaviour<UI3DHelper>.instance.Root.GetComponentsInChildren<Transform>(),
            t => t.name.StartsWith("wujiang_") && t.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AHeroShortOfSoulsIsNotSummoned()
    {
        EnterMain();
        Open("BottomList/ZhaoXiang");
        // A swipe to the left shows the next hero of the list.
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_summon/FingerMove"), new Vector2(-100, 0)));
        Engine.Run(1f);
        Assert.Equal("魏延", Label("Detail/Name"));
        Assert.True(Click("Detail/SummonBtn"));
        Engine.Run(1f);
        // With 12 of 50 souls, the button only shows the float message, and no SummonWuJiang is
        // served.
        Assert.Equal("将魂不足，无法招降", Label("floatView/Center/Content"));
        Assert.DoesNotContain(Served, l => l.StartsWith("200 SummonWuJiang"));
    }

    [Fact]
    public void TheRewardHeroGivesTheDaysSoulsOnce()
    {
        EnterMain();
        Open("BottomRightList/Rewardwujiang");
        Assert.IsType<rewardwujiangUIManager>(Window);
        Assert.Equal("貂蝉", Label("Detail/Name"));
        // The tip text and four of the five star objects come from the data. The label 领取 marks
        // today's souls as still to claim.
        Assert.Equal("活动还剩6天（共7天），每天可领貂蝉将魂5个。闭月之貌，舞动天下", Label("Detail/Tip"));
        Assert.Equal(4, Enumerable.Range(1, 5).Count(i => Shown("Detail/Stars/Star" + i)));
        Assert.Equal("领取", Label("Detail/RewardBtn/Label"));

        Assert.True(Click("Detail/RewardBtn"));
        Engine.Run(2f);
        Assert.Contains(Served, l => l.StartsWith("200 RewardWuJiang"));
        Assert.Equal("x5", Label("ui_win_rewardwujiang/Result/Count"));
        // Five souls are claimed, so 貂蝉's soul count becomes 5. After the result closes, the label
        // reads 已领取 and the button does not take a click again.
        Assert.Equal(5, Http.GetWuJiang("wujiang_diaochan").soulCount);

        Assert.True(Click("ui_win_rewardwujiang/Background"));
        Engine.Run(1f);
        Assert.Equal("已领取", Label("Detail/RewardBtn/Label"));
        Assert.False(Click("Detail/RewardBtn"));
    }

    [Fact]
    public void TheRewardHeroWaitsForChapterTwoStageThree()
    {
        // With the current stage lowered from 3 to 2, the reward hero is refused with a float
        // message and the main window stays current.
        EnterMain(() => Change("syncMainInfo", "\"currentXiaoGuanID\": 3", "\"currentXiaoGuanID\": 2"));
        Assert.True(Click("BottomRightList/Rewardwujiang"));
        Engine.Run(1f);
        Assert.Equal("通关第二章第三关后可领取", Label("floatView/Center/Content"));
        Assert.IsType<mainUIManager>(Window);
    }

    [Fact]
    public void TheFormationPlacesAndReplacesHeroesAndTheMainWindowShowsTheSavedTeam()
    {
        // Ma Chao a hero already (as after his summoning): a second front-row hero.
        EnterMain(() => Change("syncMainInfo", "\"isWuJiang\": false, \"posType\": 0", "\"isWuJiang\": true, \"posType\": 0"));
        Open("BottomRightList/Formation");
        Assert.IsType<pveformationUIManager>(Window);
        // Clicking the first list entry places 黄忠 in slot 3. Selecting slot 1 and clicking the
        // first entry, now 马超, replaces 张飞, who returns to the top of the list, and the team power
        // becomes 2350.
        Transform list = GameObject.Find("ui_win_pveformation/WuJiangList/Grid").transform;
        Assert.True(UICamera.Click(list.GetChild(0).gameObject));
        Assert.Equal("黄忠", Label("Slots/Slot3/Title"));
        // Slot 1 checked, Ma Chao takes Zhang Fei's place and Zhang Fei goes back to the list.
        Assert.True(Click("Slots/Slot1"));
        Assert.True(UICamera.Click(list.GetChild(0).gameObject));
        Assert.Equal("马超", Label("Slots/Slot1/Title"));
        Assert.Equal("张飞", list.GetChild(0).Find("Title").GetComponent<UILabel>().text);
        Assert.Equal("2350", Label("ui_win_pveformation/Fight"));

        Assert.True(Click("ui_win_pveformation/FightBtn"));
        // Saving serves ChangeFormation and returns to the main window. Its models now include 马超
        // and 黄忠 and no longer 张飞.
        Engine.Run(3f);
        Assert.Contains(Served, l => l.StartsWith("200 ChangeFormation"));
        Assert.IsType<mainUIManager>(Window);
        Assert.NotNull(GameObject.Find("wujiang_machao"));
        Assert.NotNull(GameObject.Find("wujiang_huangzhong"));
        Assert.Null(GameObject.Find("wujiang_zhangfei"));
    }

    [Fact]
    public void TheDropGuideOfAHeroShortOfSoulsLeadsToHisSoulsStageAndBack()
    {
        EnterMain();
        Open("BottomList/ZhaoXiang");
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_summon/FingerMove"), new Vector2(-100, 0)));
        Engine.Run(1f);
        // Add opens the drop guide for 魏延's souls. It shows the count 12 in red against 50 and 斩华雄
        // as the source stage.
        Assert.True(Click("Detail/Add"));
        Engine.Run(2f);
        Assert.Equal("魏延将魂", Label("ui_win_dropguide/Main/Title"));
        Assert.Equal("[ff0000]12[-][ffcd00]/50[-]", Label("ui_win_dropguide/Main/Count"));
        Assert.Equal("斩华雄", Label("ui_win_dropguide/Detail/XiaoGuanTitle"));
        // A touch on the locked stage below only says so; the shown source stays the one to go to.
        Assert.True(UICamera.Click(GameObject.Find("Main/List/Grid").transform.GetChild(1).Find("Bg").gameObject));

        // The source's stage opens on the map; going back leads to the summon window.
        Assert.True(Click("ui_win_dropguide/Detail/TiaoZhan"));
        // TiaoZhan opens the source stage's detail on the map. Closing the detail and then the map
        // leads back to the summon window, still on 魏延.
        Engine.Run(3f);
        Assert.Equal("【讨伐董卓】斩华雄", Label("ui_win_pvexiaoguandetail/DaGuanName"));
        Assert.True(Click("ui_win_pvexiaoguandetail/CloseBtn"));
        Engine.Run(1f);
        Assert.True(Click("ui_win_pve/CloseBtn"));
        Engine.Run(2f);
        Assert.IsType<summonUIManager>(Window);
        Assert.Equal("魏延", Label("Detail/Name"));
    }
}
