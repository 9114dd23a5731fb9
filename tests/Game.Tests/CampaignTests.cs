using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign from the main window on the shipped files: the chapter map (ui_win_pve), a stage's detail and team,
/// the battle, its result and the sweep. The README's player stands at chapter 2, stage 3.
/// </summary>
public class CampaignTests : GameTest
{
    void OpenMap(Action setup = null)
    {
        EnterMain(setup);
        Assert.True(Click("BottomList/Chuzheng"));
        Engine.Run(2f);
        Assert.IsType<pveUIManager>(Window);
    }

    static string Float(bool center = false)
    {
        return Label(center ? "floatView/Center/Content" : "floatView/Top/Content");
    }

    [Fact]
    public void TheMapShowsTheCurrentChapterSwipesToThePassedOneAndClaimsItsStarReward()
    {
        OpenMap();
        Assert.Equal("讨伐董卓", Label("ui_win_pve/Title"));
        Assert.Equal("5", Label("ui_win_pve/CurrentStar"));
        // Passed and current stages show their names; the locked ones the disabled icon, the boss stage its own.
        Assert.Equal("斩华雄", Label("XiaoGuans/Stage3/Name"));
        Assert.Equal(3, GameObject.Find("XiaoGuans/Stage1/Stars").transform.childCount);
        Assert.Null(GameObject.Find("XiaoGuans/Stage4/Name"));
        Assert.Equal("ui_com_guanqia2", GameObject.Find("XiaoGuans/Stage4/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("ui_gongcheng_icon2_1", GameObject.Find("XiaoGuans/Stage10/Icon").GetComponent<UISprite>().spriteName);

        // Swiping right shows the chapter before.
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_pve/FingerMove"), new Vector2(100, 0)));
        Engine.Run(0.5f);
        Assert.Equal("黄巾之乱", Label("ui_win_pve/Title"));
        Assert.Equal("可领取", Label("ui_win_pve/RewardStatus"));

        Assert.True(Click("ui_win_pve/Box"));
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.Contains("GetDaguanReward"));
        Assert.Equal("已领取", Label("ui_win_pve/RewardStatus"));
        Assert.Equal("ui_com_baoxiang1_3", GameObject.Find("ui_win_pve/Box").GetComponent<UISprite>().spriteName);
        Assert.Equal("经验丹", Label("ui_win_receiveditemview/List/Grid/ui_item_receiveditem/Name"));

        // The right arrow goes back to chapter 2 and no further: chapter 3 is locked.
        Assert.True(Click("ui_win_pve/RightBtn"));
        Engine.Run(0.5f);
        Assert.True(Click("ui_win_pve/RightBtn"));
        Engine.Run(0.5f);
        Assert.Equal("讨伐董卓", Label("ui_win_pve/Title"));
    }

    [Fact]
    public void ALockedStageOrOneAboveThePlayersLevelOpensNoDetail()
    {
        // At level 10 the current stage (level 11) is shown disabled and refused with its level.
        OpenMap(() => { Change("syncMainInfo", "\"Level\": 12,", "\"Level\": 10,"); Change("syncSysInfo", "\"Level\": 12,", "\"Level\": 10,"); });
        Assert.Null(GameObject.Find("XiaoGuans/Stage3/Name"));
        Assert.True(Click("XiaoGuans/Stage3"));
        Assert.Equal("11级开启", Float());
        Assert.True(Click("XiaoGuans/Stage4"));
        Assert.Equal("请先通过前面的关卡", Float());
        Engine.Run(0.5f);
        Assert.IsType<pveUIManager>(Window);
    }

    [Fact]
    public void TheStageDetailShowsTheStageAndTeamAndTheFormationAddsTheFreeHeroToTheNextSlot()
    {
        OpenMap();
        Assert.True(Click("XiaoGuans/Stage3"));
        Engine.Run(1f);
        Assert.Equal("【讨伐董卓】斩华雄", Label("ui_win_pvexiaoguandetail/DaGuanName"));
        Assert.Equal("3150", Label("ui_win_pvexiaoguandetail/MyFight"));
        Assert.Equal("5/5", Label("ui_win_pvexiaoguandetail/LeaveCount"));
        Assert.Equal("icon_saodangling", GameObject.Find("Drops/Drop3/Logo").GetComponent<UISprite>().spriteName);
        Assert.Equal("关羽", Label("Team/WuJiang2/Name"));
        // Not passed with three stars: the sweep button is shown but takes no touch.
        Assert.False(Click("ui_win_pvexiaoguandetail/SaoDang"));

        Assert.True(Click("ui_win_pvexiaoguandetail/ZhenRong"));
        Engine.Run(1f);
        Assert.Equal("待上阵", Label("Slots/Slot3/Title"));
        Transform list = GameObject.Find("ui_win_pveformation/WuJiangList/Grid").transform;
        Assert.Equal("黄忠", list.GetChild(0).Find("Title").GetComponent<UILabel>().text);
        Assert.True(UICamera.Click(list.GetChild(0).gameObject));
        Assert.Equal("黄忠", Label("Slots/Slot3/Title"));
        Assert.Equal("3850", Label("ui_win_pveformation/Fight"));
    }

    [Fact]
    public void AUsedUpStageShowsOnlyResetWhichBuysTheCountBack()
    {
        OpenMap();
        Assert.True(Click("XiaoGuans/Stage2"));
        Engine.Run(1f);
        Assert.Equal("0/5", Label("ui_win_pvexiaoguandetail/LeaveCount"));
        Assert.Null(GameObject.Find("ui_win_pvexiaoguandetail/TiaoZhan"));
        Assert.True(Click("ui_win_pvexiaoguandetail/Reset"));
        Assert.Equal("今日还可重置3/3次，是否花费元宝重置挑战次数？", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.Contains("BuyPVECount"));
        Assert.Equal("5/5", Label("ui_win_pvexiaoguandetail/LeaveCount"));
        Assert.NotNull(GameObject.Find("ui_win_pvexiaoguandetail/TiaoZhan"));
        Assert.Equal("500", Label("topwindow/Gold/Label"));
    }

    /// <summary>Opens stage 3's detail and challenges it.</summary>
    void Challenge(Action setup = null)
    {
        OpenMap(setup);
        Assert.True(Click("XiaoGuans/Stage3"));
        Engine.Run(1f);
        Assert.True(Click("ui_win_pvexiaoguandetail/TiaoZhan"));
    }

    /// <summary>
    /// Runs the battle frame by frame until the result window is up, tapping each hero card whose skill is ready
    /// when tap is set; returns the battle's end as LevelBehaviour reported it.
    /// </summary>
    BattleEndInfo Fight(bool tap, Action<Soldier, int> onHit = null)
    {
        BattleEndInfo end = null;
        MsgCenterT<int>.instance.Subscribe(111, o => end = (BattleEndInfo)o);
        if (onHit != null) MsgCenterT<int>.instance.Subscribe(115, o => onHit((Soldier)((object[])o)[0], (int)((object[])o)[2]));
        for (int frame = 0; frame < 30 * 90 && !(Window is battleendUIManager); frame++)
        {
            Engine.Step();
            GameObject cards = GameObject.Find("ui_win_battle/WuJiangs");
            if (!tap || cards == null) continue;
            foreach (FightWuJiang card in cards.GetComponentsInChildren<FightWuJiang>())
                if (card.BindSoldier != null && card.isSkillReady()) UICamera.Click(card.gameObject);
        }
        Engine.Run(2f);
        Assert.NotNull(end);
        return end;
    }

    [Fact]
    public void TheChallengedStageIsFoughtToAWinWithTheHudAndTappedSkillsAndTheMapOpensTheNextStage()
    {
        Challenge();
        Engine.Run(3f);
        Assert.IsType<battleUIManager>(Window);
        Assert.Contains(Served, l => l.StartsWith("200 PVEBattle "));
        Transform cards = GameObject.Find("ui_win_battle/WuJiangs").transform;
        Assert.Equal("head_guanyu", cards.GetChild(1).Find("Icon").GetComponent<UISprite>().spriteName);
        // The two cards stand 120 apart around the centre.
        Assert.Equal(new[] { -60f, 60f }, new[] { cards.GetChild(0).localPosition.x, cards.GetChild(1).localPosition.x });
        // Not yet passed with three stars: auto release only tells why not.
        Assert.True(Click("ui_win_battle/autoRelease"));
        Assert.Equal("三星通关后开启自动释放", Float(true));

        int skillHits = 0;
        bool bossBar = false, bloodText = false;
        BattleEndInfo end = Fight(true, (s, damage) =>
        {
            // A tapped skill strikes with four times the attack; a plain hit is about 160.
            if (s.Camp == Soldier.CampType.B && damage > 400) skillHits++;
            // The boss's blood bar follows the hits (it hides itself again 0.8 s after one).
            foreach (UISlider bar in GameObject.Find("HudTitleRoot").GetComponentsInChildren<UISlider>(true))
                bossBar |= bar.value < 1f && bar.transform.parent.gameObject.activeSelf;
            bloodText |= GameObject.Find("ui_item_decreasebloodtext/Text") != null;
        });
        Assert.True(end.isWin);
        Assert.Equal(2, end.playerInfo.Count);
        Assert.True(skillHits >= 2, "skill hits " + skillHits);
        Assert.True(bossBar && bloodText);

        Assert.Contains(Served, l => l.StartsWith("200 PVEBattleEnd"));
        Assert.True(GameObject.Find("WinWindow/Stars/Star3").activeSelf);
        Assert.Equal("x360", Label("WinWindow/GoldAdd"));
        Assert.Equal(2, GameObject.Find("WinWindow/ItemList/Grid").transform.childCount);
        Assert.Equal("13", GameObject.Find("WinWindow/WuJiangList/Grid").transform.GetChild(0).Find("Level").GetComponent<UILabel>().text);

        Assert.True(Click("WinWindow/Sure"));
        Engine.Run(3f);
        Assert.IsType<pveUIManager>(Window);
        Assert.Equal(3, GameObject.Find("XiaoGuans/Stage3/Stars").transform.childCount);
        Assert.Equal("荥阳", Label("XiaoGuans/Stage4/Name"));
    }

    [Fact]
    public void ALostBattleShowsTheStrongestEnemiesAndTheUnlockedUpgradeLinks()
    {
        // Stage 3 answered as the shipped data answers stage 4, which the team loses.
        Challenge(() =>
        {
            Answer("PVEBattle_2_3", File.ReadAllText(Path.Combine(Data, "PVEBattle_2_4.json")));
            Answer("PVEBattleEnd_2_3", File.ReadAllText(Path.Combine(Data, "PVEBattleEnd_2_4.json")));
        });
        BattleEndInfo end = Fight(false);
        Assert.False(end.isWin);
        Assert.NotNull(GameObject.Find("ui_win_battleend/LoseWindow"));
        Assert.Null(GameObject.Find("ui_win_battleend/WinWindow"));
        // The heroes (wujiang_) come first, the soldiers fill up to four.
        Transform enemies = GameObject.Find("LoseWindow/Enemies/Grid").transform;
        Assert.Equal("华雄", enemies.GetChild(0).GetComponentInChildren<UILabel>().text);
        Assert.Equal("head_xiaobing_dao", enemies.GetChild(1).GetComponentInChildren<UISprite>().spriteName);
        // Level 12: the upgrades open at 10 are linked.
        Assert.NotNull(GameObject.Find("LoseWindow/Ups/Starup"));
        Assert.NotNull(GameObject.Find("LoseWindow/Ups/Skillup"));
        // The link changes to the hero screen.
        Assert.True(Click("LoseWindow/Ups/Levelup"));
        Engine.Run(2f);
        Assert.IsType<wujiangdetailUIManager>(Window);
    }

    [Fact]
    public void ChallengingWithTooLittlePowerAsksToBuyPowerAndStartsNoBattle()
    {
        Challenge(() => Change("syncMainInfo", "\"power\": 80,", "\"power\": 3,"));
        Assert.Equal("体力不足，是否购买体力？", Label("alertview/Window/Content"));
        Engine.Run(2f);
        Assert.IsType<pvexiaoguandetailUIManager>(Window);
        Assert.DoesNotContain(Served, l => l.Contains("PVEBattle"));
    }

    [Fact]
    public void SweepingAThreeStarStageSpendsATicketAndShowsTheRewards()
    {
        // The server's answer brings a new recommended fight for the swept stage.
        OpenMap(() => Change("PVESaoDang", "\"fight\": 2100", "\"fight\": 2150"));
        Assert.True(Click("XiaoGuans/Stage1"));
        Engine.Run(1f);
        Assert.True(Click("ui_win_pvexiaoguandetail/SaoDang"));
        Engine.Run(1f);
        // One ticket, three counts left: one sweep for 6 power.
        Assert.Equal("1", Label("ui_win_saodang/Saodangling/Count"));
        Assert.Equal("扫荡1次", Label("ui_win_saodang/SaoDang10/Label"));
        Assert.Equal("6", Label("ui_win_saodang/SaoDang10/Count"));

        Assert.True(Click("ui_win_saodang/SaoDang"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 PVESaoDang"));
        Assert.Equal("300", Label("ui_win_saodang/Add/MoneyAdd"));
        Assert.Equal("+60", GameObject.Find("ui_win_saodang/WuJiangList/Grid").transform.GetChild(0).Find("ExpAdd").GetComponent<UILabel>().text);
        Assert.Equal("0", Label("ui_win_saodang/Saodangling/Count"));
        Assert.Equal("扫荡0次", Label("ui_win_saodang/SaoDang/Label"));
        Assert.Equal("2/5", Label("ui_win_pvexiaoguandetail/LeaveCount"));
        Assert.Equal("74", Label("topwindow/Power/Label"));
        Assert.Equal("2150", Label("ui_win_pvexiaoguandetail/RecFight"));
    }

    [Fact]
    public void WithoutTicketsTheSweepOffersToBuyThemAndTheBoughtTicketsCountInTheSweep()
    {
        OpenMap(() => Change("syncMainInfo", "\"item_xiaohao_saodangling\", \"count\": 1", "\"item_xiaohao_saodangling\", \"count\": 0"));
        Assert.True(Click("XiaoGuans/Stage1"));
        Engine.Run(1f);
        Assert.True(Click("ui_win_pvexiaoguandetail/SaoDang"));
        Assert.Equal("扫荡令不足，是否购买？", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));
        Engine.Run(1f);
        Assert.Equal("1/10", Label("ui_win_buysaodangling/Count"));
        Assert.True(Click("ui_win_buysaodangling/Add"));
        Assert.True(Click("ui_win_buysaodangling/Add"));
        Assert.True(Click("ui_win_buysaodangling/Reduce"));
        Assert.Equal("2/10", Label("ui_win_buysaodangling/Count"));
        Assert.Equal("20", Label("ui_win_buysaodangling/TotalPrice"));

        Assert.True(Click("ui_win_buysaodangling/BuyBtn"));
        Assert.Equal("确定购买2个扫荡令吗？", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.StartsWith("200 BuySaodangling"));
        Assert.Equal("扫荡令", Label("ui_win_receiveditemview/List/Grid/ui_item_receiveditem/Name"));
        Assert.Equal("500", Label("topwindow/Gold/Label"));
        Assert.Equal(2, CheckStatusHelper.saodangling.count);

        // The bought tickets open the sweep: two sweeps (two tickets, three counts left) for 12 power.
        Assert.True(Click("ui_win_buysaodangling/CloseBtn"));
        Engine.Run(1f);
        Assert.True(Click("ui_win_pvexiaoguandetail/SaoDang"));
        Engine.Run(1f);
        Assert.Equal("扫荡2次", Label("ui_win_saodang/SaoDang10/Label"));
        Assert.Equal("12", Label("ui_win_saodang/SaoDang10/Count"));
    }
}
