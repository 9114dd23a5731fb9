/*
 * Drives the main window's player windows through clicks, drags and engine time, then reads
 * labels, sprites, the current window type, the served request log and the log for exceptions.
 * Each test starts with EnterMain, and some first edit the server answers through its callback, so
 * the baseline figures the asserts rely on (gold 520, power 80, buyCount 1 of 5) come from the
 * shared data. WasServed shows whether a request went out, which tells a server-side change apart
 * from a client-side refusal. Engine.Run follows each click that waits on an answer or an
 * animation, and the asserts read the result only after it.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's windows from the main window on the shipped data: info and settings, buying power and silver, free
/// power, sign-in, daily tasks with the level-up that a reward brings, and the top bar on another window.
/// </summary>
public class PlayerWindowsTests : GameTest
{
    /// <summary>
    /// Looks for a log entry starting "200 &lt;url&gt; ". The trailing space keeps a url from
    /// matching a longer one with the same start. The search runs under the lock on Served, so it
    /// cannot overlap another holder of that lock changing the list.
    /// </summary>
    bool WasServed(string url)
    {
        lock (Served) return Served.Exists(l => l.StartsWith("200 " + url + " "));
    }

    [Fact]
    public void PlayerInfoKeepsTheSoundSettingsAndRenamesOnTheMainWindow()
    {
        // The info window opens from the nickname and needs a second of engine time before its
        // labels hold the level, the experience and the VIP payment figures of the data.
        EnterMain();
        Assert.True(Click("Player/nickname"));
        Engine.Run(1f);
        Assert.Equal("Lv.12", Label("ui_win_mainplayerinfo/Level"));
        Assert.Equal("300/1000", Label("ui_win_mainplayerinfo/Exp"));
        Assert.Equal("102", Label("ui_win_mainplayerinfo/NextVip/NeedPay"));

        // Both switches turned off must show in three places at once: the two status labels, the
        // static MusicSetting flags and the AudioManager. A change that reaches only one of them
        // fails here.
        Assert.True(Click("settingBtn"));
        Assert.True(Click("MusicBtn"));
        Assert.True(Click("SoundBtn"));
        Assert.Equal("关", Label("Setting/MusicStatus"));
        Assert.Equal("关", Label("Setting/SoundStatus"));
        Assert.True(MusicSetting.Music_OFF && MusicSetting.Sound_OFF);
        Assert.False(AudioManager.instance.MusicEnabled || AudioManager.instance.SoundEnabled);
        Assert.True(Click("settingCloseBtn"));

        // The random name must differ from the data's starting name 赵云. After confirming, the
        // rename counts only once changeNickName has been served and both the main window and the
        // info window show the new name.
        Assert.True(Click("changeNameBtn"));
        Assert.True(Click("RandomNickName"));
        string name = Label("NickNamePanel/NickName");
        Assert.NotEqual("赵云", name);
        Assert.True(Click("confirmBtn"));
        Engine.Run(1f);
        Assert.True(WasServed("changeNickName"));
        Assert.Equal(name, Label("ui_win_main/Player/NickName"));
        Assert.Equal(name, Label("ui_win_mainplayerinfo/PlayerName"));
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void BuyingPowerChangesPowerAndGoldByTheServersAnswer()
    {
        EnterMain();
        Assert.True(Click("Power/addtili"));
        Engine.Run(1f);
        // The price and the remaining count come from the server data: with buyCount 1 of 5 used,
        // the tip reads 4/5.
        Assert.Equal("50", Label("ui_win_buypower/Price"));
        Assert.Equal("今日还可购买4/5次", Label("ui_win_buypower/Tips"));
        Assert.True(Click("BuyBtn"));
        Engine.Run(1.5f);
        // After the purchase the count falls to 3/5 and power goes from 80 to 140. Gold goes from
        // 520 to 470, which is the data's gold less the price of 50 shown above.
        Assert.Equal("今日还可购买3/5次", Label("ui_win_buypower/Tips"));
        Assert.Equal("140", Label("ui_win_main/Power/Label"));
        Assert.Equal("470", Label("ui_win_main/Gold/Label"));
        Assert.Equal("购买成功", Label("floatView/Center/Content"));
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData("\"gold\": 520", "\"gold\": 10", "alertview/Window/Content", "元宝不足，是否前往充值？")]
    [InlineData("\"buyCount\": 1}", "\"buyCount\": 5}", "floatView/Center/Content", "今日购买体力次数已用完")]
    public void BuyingPowerWithTooLittleGoldOrNoCountLeftChangesNothing(string from, string to, string path, string answer)
    {
        // The edits are applied before the main window loads. Gold 10 is below the price of 50,
        // and buyCount 5 leaves no purchase of the 5. Gold appears in both syncMainInfo and
        // syncSysInfo, so it is edited in both.
        EnterMain(() => {
            Change("syncMainInfo", from, to);
            if (from.Contains("gold")) Change("syncSysInfo", from, to);
        });
        // The gold label is read before buying, so one assert covers both cases. Power must stay
        // at the data's 80 and BuyPower must not be served, which shows the refusal happens on the
        // client.
        string gold = Label("ui_win_main/Gold/Label");
        Assert.True(Click("Power/addtili"));
        Engine.Run(1f);
        Assert.True(Click("BuyBtn"));
        Engine.Run(1f);
        Assert.Equal(answer, Label(path));
        Assert.False(WasServed("BuyPower"));
        Assert.Equal(gold, Label("ui_win_main/Gold/Label"));
        Assert.Equal("80", Label("ui_win_main/Power/Label"));
    }

    [Fact]
    public void BuyingSilverShowsTheCritAndTheNewSilver()
    {
        EnterMain();
        Assert.True(Click("Silver/addsilver"));
        Engine.Run(1f);
        // At the start 8 of 10 exchanges remain. The purchase shows 24000 silver with the double
        // sprite. The bar's 60000 is 36000 + 24000, the same starting silver that the sign-in test
        // adds its 8000 to.
        Assert.Equal("今日还可兑换8/10次", Label("ui_win_buysilver/Tips"));
        Assert.True(Click("BuyBtn"));
        Engine.Run(1.5f);
        Assert.Equal("24000", Label("Success/AddSilver"));
        Assert.Equal("ui_com_2bei", Sprite("Success/Multiple/Sprite"));
        Assert.Equal("60000", Label("ui_win_main/Silver/Label"));
        Assert.Equal("今日还可兑换7/10次", Label("ui_win_buysilver/Tips"));
    }

    [Fact]
    public void FreePowerInsideAMealTimeGivesTheHerosPower()
    {
        EnterMain();
        // Two seconds let the window and its hero dialog load. The power label at the top gives
        // what the first dialog's hero offers.
        Assert.True(Click("TopLeftList/FreePower"));
        Engine.Run(2f);
        // The hero with the most free power comes first: 关羽 30 + 5 a star.
        Assert.Equal("35", Label("ui_win_freepower/Power/Label"));
        Assert.Equal("关羽", Label("ui_item_freepowerdialog/Name"));
        Assert.True(Click("ui_item_freepowerdialog/Btn"));
        // The claim waits five seconds for the request and its success animation. Afterwards the
        // top bar reads 80 + 35 = 115, ShowFreePower reports nothing left to claim, and the dialog
        // item no longer exists.
        Engine.Run(5f);
        Assert.True(WasServed("GetFreePower"));
        Assert.Equal("体力+35", Label("Success/Power/AddPower"));
        Assert.Equal("115", Label("topwindow/Power/Label"));
        Assert.False(HttpWrapper.instance.ShowFreePower());
        Assert.Null(GameObject.Find("ui_item_freepowerdialog"));
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void FreePowerSwipedTwiceInOneFrameKeepsOneHeroModel()
    {
        EnterMain();
        Assert.True(Click("TopLeftList/FreePower"));
        Engine.Run(2f);
        // Two swipes before the first model's frame has passed: only the last hero stays.
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_freepower/Finger"), new Vector2(-120, 0)));
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_freepower/Finger"), new Vector2(120, 0)));
        Engine.Run(2f);
        Transform root = UI3DHelper.instance.Root.transform;
        int models = 0;
        for (int i = 0; i < root.childCount; i++) if (root.GetChild(i).name.StartsWith("wujiang_")) models++;
        Assert.Equal(1, models);
        Assert.Equal("关羽", Label("ui_item_freepowerdialog/Name"));
    }

    [Fact]
    public void OutsideTheMealTimesNoHeroOffersPower()
    {
        EnterMain(() => {
            // With timesup set to false and a later startTime for entry 2, the clock falls outside
            // a meal time. The power label still reads 35, but no dialog item is created.
            Change("syncMainInfo", "\"timesup\": true", "\"timesup\": false");
            Change("syncSysInfo", "{\"id\": 2, \"startTime\": 0,", "{\"id\": 2, \"startTime\": 3600000,");
        });
        Assert.True(Click("TopLeftList/FreePower"));
        Engine.Run(2f);
        Assert.Equal("35", Label("ui_win_freepower/Power/Label"));
        Assert.Null(GameObject.Find("ui_item_freepowerdialog"));
    }

    [Fact]
    public void AnUnsignedDayShowsTheSignInOnEnteringAndClaimsIt()
    {
        // This static flag has to be set before EnterMain for the sign-in window to open on
        // entering.
        mainUIManager.ShowContinueRewardFlag = true;
        // Day 4 is given signStatus 1, so entering signs it: SignToday is served, the window's
        // total reads 4 and four day items carry the signed mark.
        EnterMain(() => Change("syncMainInfo", "{\"day\": 4, \"vipLevel\": 0, \"signStatus\": 0", "{\"day\": 4, \"vipLevel\": 0, \"signStatus\": 1"));
        Engine.Run(1f);
        Assert.IsType<signUIManager>(Window);
        Assert.True(WasServed("SignToday"));
        Assert.Equal("4", Label("ui_win_sign/Total"));
        Assert.Equal("银两", Label("Reward/Name"));
        Assert.Equal("x8000", Label("Reward/Count"));
        SignRewardProp[] days = GameObject.Find("ui_win_sign/List/Grid").GetComponentsInChildren<SignRewardProp>();
        Assert.Equal(4, System.Array.FindAll(days, p => p.signed.activeSelf).Length);
        // Once the reward is claimed, HasLoginReward is false, and closing the window adds the
        // 8000 silver to the bar: 36000 + 8000 = 44000.
        Assert.False(HttpWrapper.instance.HasLoginReward());
        Assert.True(Click("ui_win_sign/close"));
        Engine.Run(1f);
        Assert.Equal("44000", Label("ui_win_main/Silver/Label"));
    }

    [Fact]
    public void AVipPlayerSigningAVipDayIsShownTheDoubledReward()
    {
        mainUIManager.ShowContinueRewardFlag = true;
        EnterMain(() =>
        {
            // Day 4 is marked already signed (status 2) and the total is raised to 4. Day 5
            // becomes the day to sign and carries VIP level 1. VipLevel 1 is inserted into every
            // answer holding currentMoney so that the player qualifies, and the reward shown must
            // be x40 元宝.
            Change("syncMainInfo", "\"signTotal\": 3", "\"signTotal\": 4");
            Change("syncMainInfo", "{\"day\": 4, \"vipLevel\": 0, \"signStatus\": 0", "{\"day\": 4, \"vipLevel\": 0, \"signStatus\": 2");
            Change("syncMainInfo", "{\"day\": 5, \"vipLevel\": 1, \"signStatus\": 0", "{\"day\": 5, \"vipLevel\": 1, \"signStatus\": 1");
            foreach (string url in new[] { "syncMainInfo", "syncSysInfo", "SignToday" })
                Change(url, "\"currentMoney\": 198", "\"VipLevel\": 1, \"currentMoney\": 198");
        });
        Engine.Run(1f);
        Assert.IsType<signUIManager>(Window);
        Assert.Equal("元宝", Label("Reward/Name"));
        Assert.Equal("x40", Label("Reward/Count"));
    }

    [Fact]
    public void ClaimingATaskShowsItsRewardsAndTheLevelUpWithItsUnlock()
    {
        EnterMain();
        Assert.True(Click("TopLeftList/DailyTask"));
        Engine.Run(1f);
        // Two task rows are listed. Claiming the second one gives 5000, raises the player from 12
        // to 13 and removes that row.
        Transform rows = GameObject.Find("ui_win_dailyTask/List/Grid").transform;
        Assert.Equal(2, rows.childCount);
        Assert.True(UICamera.Click(rows.GetChild(1).Find("Lingjiang").gameObject));
        Engine.Run(0.5f);
        Assert.Equal("5000", Label("ui_win_receiveditemview/List/Grid/ui_item_receiveditem/Count"));
        Assert.Equal("13", Label("ui_win_main/Player/Level"));
        // The claimed task leaves the list.
        Assert.Single(GameObject.Find("ui_win_dailyTask/List/Grid").GetComponentsInChildren<DailyTaskContentProp>());
        // The windows come in a fixed order: the level-up window at once, the unlock window after
        // 2.5 seconds, and the task window after another 2.5. The asserts depend on these waits.
        Assert.IsType<playerlevelupUIManager>(Window);
        Assert.Equal("12", Label("Now/Level"));
        Assert.Equal("13", Label("Next/Level"));
        Assert.Equal("x2000", Label("Reward/Silver"));
        Engine.Run(2.5f);
        Assert.IsType<playerlevelupunlockUIManager>(Window);
        Assert.Equal("13级开启精英关卡", Label("ui_win_playerlevelupunlock/Desc"));
        Engine.Run(2.5f);
        Assert.IsType<dailyTaskUIManager>(Window);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AnUnfinishedTasksGoLinkOpensItsWindow()
    {
        EnterMain();
        Assert.True(Click("TopLeftList/DailyTask"));
        Engine.Run(1f);
        // The time label wraps the progress 1/2 in NGUI colour tags. Goto on this unfinished task
        // opens the buy-power window, and closing that window returns to the task list.
        Assert.Equal("[00ff00]1[-][f6e5ad]/2[-]", Label("ui_win_dailyTask_content/Time"));
        Assert.True(Click("ui_win_dailyTask_content/Goto"));
        Engine.Run(1f);
        Assert.IsType<buypowerUIManager>(Window);
        Assert.True(Click("ui_win_buypower/CloseBtn"));
        Engine.Run(1f);
        Assert.IsType<dailyTaskUIManager>(Window);
    }

    [Fact]
    public void TheTopBarOnAnotherWindowOpensBuyingPowerAndSilver()
    {
        EnterMain();
        // The free-power window carries the top bar. Its add buttons open the buying windows over
        // it. Once a buying window closes, the free-power window is current again and the bar
        // already shows the new power.
        Assert.True(Click("TopLeftList/FreePower"));
        Engine.Run(2f);
        Assert.Equal("80", Label("topwindow/Power/Label"));
        Assert.True(Click("topwindow/Power/Add"));
        Engine.Run(1f);
        Assert.IsType<buypowerUIManager>(Window);
        Assert.True(Click("ui_win_buypower/BuyBtn"));
        Engine.Run(1.5f);
        Assert.Equal("140", Label("topwindow/Power/Label"));
        Assert.True(Click("ui_win_buypower/CloseBtn"));
        Engine.Run(1f);
        Assert.IsType<freepowerUIManager>(Window);
        Assert.True(Click("topwindow/Silver/Add"));
        Engine.Run(1f);
        Assert.IsType<buysilverUIManager>(Window);
    }

    [Fact]
    public void AValueThatDropsWhileItsCountUpRunsStaysDropped()
    {
        EnterMain();
        PlayerInfo player = HttpWrapper.instance.PlayerInfo;
        int gold = player.gold;
        long silver = player.silver;
        // Gold and silver are raised and the broadcast starts the count-up. 0.3 seconds later,
        // while it still runs, both are set below their starting values and broadcast again. Every
        // bar must end on the dropped values, not on the targets of the first count-up.
        player.gold += 100; player.silver += 1000;
        MsgCenterT<int>.instance.Broadcast(134, null);
        Engine.Run(0.3f);
        player.gold = gold - 10; player.silver = silver - 100;
        MsgCenterT<int>.instance.Broadcast(134, null);
        Engine.Run(1.5f);
        Assert.Equal((gold - 10).ToString(), Label("ui_win_main/Gold/Label"));
        Assert.Equal((silver - 100).ToString(), Label("ui_win_main/Silver/Label"));
        Assert.Equal((gold - 10).ToString(), Label("topwindow/Gold/Label"));
        Assert.Equal((silver - 100).ToString(), Label("topwindow/Silver/Label"));
    }

    [Fact]
    public void ANoticeSyncDuringAChainedScrollLeavesTheScrollingNoticeAlone()
    {
        // The main window starts the banner once a run (a static flag); each test is a new run.
        typeof(mainUIManager).GetField("MoveSysNotice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        // The single notice is replaced by three, so the banner chains 甲, 乙 and 丙. The loop steps
        // at most 900 frames, until 乙 is shown.
        EnterMain(() => Change("syncSysInfo", "[\"一区今晚八点停机维护。\"]", "[\"甲\", \"乙\", \"丙\"]"));
        SysNoticeView view = SingletonBehaviour<SysNoticeView>.instance;
        UILabel notice = view.transform.Find("Window/Notice").GetComponent<UILabel>();
        for (int frame = 0; frame < 900 && notice.text != "乙"; frame++) Engine.Step();
        Engine.Run(1f);
        // Back from a pause the notices are synced again, while 乙 scrolls.
        view.SendMessage("OnApplicationPause");
        view.SendMessage("OnApplicationFocus");
        Engine.Run(1f);
        // The resync while 乙 scrolls must neither restart the banner nor skip ahead, so 乙 is still
        // the text a second later.
        Assert.Equal("乙", notice.text);
    }
}
