using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>A window for the guide's rules: a grid of rows that keep the window when touched, every row ready for a hint.</summary>
public class TestGuideUIManager : UIManager
{
    public List<string> touched = new List<string>();

    void OnRowClick(GameObject sender) { touched.Add(sender.name); }

    bool Ready(GameObject sender) { return true; }
}

/// <summary>
/// The new player of stubs/GameServer/newplayer: the nickname, the prologue battle (Assets/Tables/firstBattle.json) with
/// its dialogs and the hints of guide 1, then the guides 2 and 7 (Assets/Tables/guide*.csv) over the campaign and the
/// heroes window; the README's player (CheckGuide answers every guide finished) is never hinted, unless a test gives it a
/// guide 2 of its own rows.
/// </summary>
public class PrologueGuideTests : GameTest
{
    public PrologueGuideTests()
    {
        ForgetMap();
    }

    public override void Dispose()
    {
        ForgetMap();
        base.Dispose();
    }

    /// <summary>The map keeps the chapter it showed last in statics, for the game's run; each test is a new run.</summary>
    static void ForgetMap()
    {
        foreach (string field in new[] { "currentDaGuan", "currentXiaoGuan" })
            typeof(pveUIManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }

    static NewGuideController Guide { get { return SingletonBehaviour<NewGuideController>.instance; } }

    /// <summary>The hint showing now, or null.</summary>
    static string Hint()
    {
        return Guide.IsHinting ? Label("guide/Window/Hint/Label") : null;
    }

    /// <summary>Touches the hinted object's copy in the guide's window.</summary>
    static void Tap()
    {
        Assert.True(UICamera.Click(GameObject.Find("guide/Window/Parent").transform.GetChild(0).gameObject));
    }

    /// <summary>The line the dialog shows now, or null.</summary>
    static string Line()
    {
        foreach (string box in new[] { "Dialog/Self/Text", "Dialog/Enemy/Text", "Dialog/Me/Text" })
        {
            GameObject text = GameObject.Find(box);
            if (text != null && text.activeInHierarchy) return text.GetComponent<UILabel>().text;
        }
        return null;
    }

    /// <summary>Runs until a hint shows, reading every dialog line on the way (a touch on the screen moves on).</summary>
    static string RunToHint(List<string> lines, float seconds = 30f)
    {
        for (int frame = 0; frame < seconds * 30 && Hint() == null; frame++)
        {
            Engine.Step();
            if (Line() != null && GameObject.Find("Dialog/Background").activeInHierarchy)
            {
                lines.Add(Line());
                UICamera.Click(GameObject.Find("Dialog/Background"));
            }
        }
        return Hint();
    }

    [Fact]
    public void TheNewPlayerFightsThePrologueThroughItsDialogsAndPausedHintsToTheMainWindow()
    {
        EnterMain(null, "newplayer");
        GameObject.Find("ui_win_nickname/NickName").GetComponent<UIInput>().value = "孙伯符";
        Assert.True(Click("ConfirmNickName"));
        Engine.Run(0.5f);
        Assert.IsType<prologueUIManager>(Window);
        Assert.Equal("孙伯符", SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.nickName);

        // The four hints of guide 1 in the table's order; each stops the battle until its hero is touched.
        List<string> lines = new List<string>();
        List<string> hints = new List<string>();
        bool boss = false;
        for (int i = 0; i < 4; i++)
        {
            hints.Add(RunToHint(lines, 200f));
            Assert.Equal(0f, Time.timeScale);
            GameObject bar = GameObject.Find("ui_win_prologue/Boss");
            boss |= bar != null && bar.activeInHierarchy && Label("ui_win_prologue/Boss/Name") == "张角";
            Tap();
            if (i != 1) continue;
            // 孙尚香's skill stuns 张角: his wind-up, slowed to a fortieth, is cut and time runs again.
            Engine.Run(3f);
            Assert.Equal(1f, Time.timeScale);
        }
        Assert.Equal(new[] { "张飞怒气已满，点击头像释放技能", "张角正在施法，点击孙尚香打断他", "张飞又可以释放技能了", "点击太史慈释放技能" }, hints);
        Assert.Equal(4, SingletonBehaviour<LevelBehaviour>.instance.PrologueStage);
        Assert.True(boss);

        // 张角 falls and comes back as the boss who beats the heroes; the last dialog ends the prologue.
        RunToHint(lines, 200f);
        Assert.Equal(new[] { "黄巾贼张角聚众作乱，弟兄们，随俺杀过去！", "苍天已死，黄天当立！", "黄天……不会就此覆灭……",
            "妖道还不伏诛！咦，他的身子怎么……", "凡人之躯，也敢与天道相抗？", "忽然天雷骤降，张角化为焦土。主公，乱世才刚刚开始……",
            "主公，黄巾余党还在作乱，随俺出征吧！" }, lines);
        Assert.IsType<mainUIManager>(Window);
        Assert.Equal("孙伯符", Label("ui_win_main/Player/NickName"));
        Assert.Equal(4, Served.FindAll(l => l.StartsWith("200 GuideStepFinished")).Count);
        Assert.True(Served.FindIndex(l => l.StartsWith("200 CheckGuide")) < Served.FindIndex(l => l.StartsWith("200 syncMainInfo")));
        // The campaign's guide takes over on the main window (its dialog was the last line).
        Assert.Equal("点击出征，讨伐黄巾余党", Hint());
    }

    /// <summary>The new player enters the zone with the prologue behind it (its server data: guide 1 finished).</summary>
    void EnterGuided()
    {
        EnterMain(() => Answer("doChooseZone", "{\"type\": \"LoginZoneResponse\", \"obj\": {\"needNickName\": false}}"), "newplayer");
    }

    /// <summary>
    /// Guide 2 of the README's player (no hint so far) made of these rows (cells as in Assets/Tables/guide_2.csv): the tables
    /// reloaded with them, the guides read again and checked with the server, which answers guide 2 open with these steps finished.
    /// </summary>
    void Guide2(string finishedSteps, params string[] rows)
    {
        Answer("CheckGuide", "{\"type\": \"GuideListPB\", \"obj\": {\"guides\": [{\"index\": 1, \"finished\": true}, {\"index\": 2, \"finished\": false, \"unlockLevel\": 1,"
            + " \"unlockLevelId\": -1, \"steps\": [" + finishedSteps + "]}, {\"index\": 7, \"finished\": true}]}}");
        SysDelegate.LoadResRoot load = SysDelegate.loadResRoot;
        SysDelegate.loadResRoot = (name, decode) =>
        {
            ResTableContainer.ResRoot root = load(name, decode);
            List<ResTableContainer.ResItem> columns = root.tableFile[root.tableNames.IndexOf("guide_2")].items;
            foreach (ResTableContainer.ResItem column in columns) column.values.Clear();
            foreach (string row in rows)
                for (int c = 0; c < columns.Count; c++) columns[c].values.Add(row.Split(',')[c]);
            return root;
        };
        ResTableContainer.Reset();
        Guide.InitGuide();
        CheckGuide();
    }

    /// <summary>Checks the guides with the server, as entering the game does, and asserts that the check ran to its end.</summary>
    static void CheckGuide()
    {
        bool checkedGuide = false;
        Guide.CheckGuide(() => checkedGuide = true);
        Engine.Run(1f);
        Assert.True(checkedGuide);
    }

    [Fact]
    public void TheGuideTakesTheNewPlayerToTheFirstBattleAndAfterTheWinToTheHeroesLevelUp()
    {
        EnterGuided();
        List<string> lines = new List<string>();
        Assert.Equal("点击出征，讨伐黄巾余党", RunToHint(lines));
        Assert.Equal(new[] { "主公，黄巾余党还在作乱，随俺出征吧！" }, lines);
        Tap();
        Assert.Equal("选择第一关", RunToHint(lines));
        Assert.IsType<pveUIManager>(Window);
        Tap();
        Assert.Equal("点击挑战", RunToHint(lines));
        Tap();
        Assert.Equal("怒气已满，点击头像释放技能", RunToHint(lines));
        Assert.IsType<battleUIManager>(Window);
        Assert.Equal(0f, Time.timeScale);
        Tap();
        Assert.Null(RunToHint(lines, 30f));
        Assert.True(Click("WinWindow/Sure"));
        Engine.Run(3f);
        // Guide 2 is finished and not shown again; guide 7 opens on the main window now that a stage is won
        // (CurrentLevelId 1 is above its unlockLevelId 0), and its hint opens 张飞's detail (BaseUIManager).
        Assert.Null(Hint());
        Assert.True(Click("ui_win_pve/CloseBtn"));
        Assert.Equal("张飞得胜归来，点击武将", RunToHint(lines));
        Tap();
        Assert.Equal("点击升级", RunToHint(lines));
        Assert.Equal("张飞", Label("ui_win_wujiangdetail/Detail/Name"));
        Tap();
        Assert.Equal("使用经验丹", RunToHint(lines));
        Tap();
        Engine.Run(2f);
        Assert.Equal("Lv.2", Label("ui_win_wujiangdetail/Detail/Level"));
        Assert.True(Click("ui_win_wujiangdetail/CloseBtn"));
        Assert.Null(RunToHint(lines, 3f));
        Assert.IsType<mainUIManager>(Window);
        Assert.Equal(7, Served.FindAll(l => l.StartsWith("200 GuideStepFinished")).Count);
    }

    [Fact]
    public void ClosingTheStageInsteadOfTheHintedChallengeGoesBackToTheStageStep()
    {
        EnterGuided();
        List<string> lines = new List<string>();
        RunToHint(lines);
        Tap();
        RunToHint(lines);
        Tap();
        Assert.Equal("点击挑战", RunToHint(lines));
        // The real close button, not the hint: the map is shown again and the guide returns to its step 2
        // (returnStep), nothing is sent.
        Assert.True(Click("ui_win_pvexiaoguandetail/CloseBtn"));
        Engine.Run(1f);
        Assert.Equal("选择第一关", RunToHint(lines));
        Assert.IsType<pveUIManager>(Window);
        Assert.DoesNotContain(Served, l => l.StartsWith("200 PVEBattle"));
        Assert.Equal(2, Served.FindAll(l => l.StartsWith("200 GuideStepFinished")).Count);
    }

    [Fact]
    public void APlayerWhoseGuidesAreFinishedIsNeverHinted()
    {
        EnterMain();
        List<string> lines = new List<string>();
        Assert.Null(RunToHint(lines, 3f));
        Assert.True(Click("BottomList/Chuzheng"));
        Assert.Null(RunToHint(lines, 3f));
        Assert.Empty(lines);
        Assert.Equal(0, Guide.CurrentGuideID);
    }

    [Fact]
    public void AStepOnAGridWithACountAndNoSubHintsThatManyRowsInTurn()
    {
        EnterMain(null, "data", new Dictionary<string, string>
        {
            ["ui_win_testguide"] = @"{""components"": [{""type"": ""UIPanel""}, {""type"": ""TestGuideUIManager""}], ""children"": [{""name"": ""Grid"", ""components"": [{""type"": ""UIGrid""}], ""children"": ["
                + string.Join(", ", new[] { "Row1", "Row2", "Row3" }.Select(row => @"{""name"": """ + row + @""", ""components"": [{""type"": ""UIWidget"", ""width"": 100, ""height"": 40}, {""type"": ""BoxCollider""}, {""type"": ""UIEvent"", ""clickEvent"": ""OnRowClick""}]}"))
                + "]}]}",
        });
        Guide2("", "1,ui_win_testguide,Grid,Ready,点这一行,1,2,0,,,");
        SingletonBehaviour<UIController>.instance.ShowWindow(Window.gameObject, "ui_win_testguide", null);
        // Row 1 stays ready once touched; row 2 is hinted next, and the count of 2 leaves row 3 out.
        List<string> lines = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal("点这一行", RunToHint(lines, 3f));
            Tap();
        }
        Assert.Null(RunToHint(lines, 3f));
        Assert.Equal(new[] { "Row1", "Row2" }, Assert.IsType<TestGuideUIManager>(Window).touched);
    }

    [Fact]
    public void AGuideWhoseStepsHaveNoReturnStepGoesOnAtItsNextStep()
    {
        EnterMain();
        Guide2("{\"step\": 1, \"finished\": true}", "1,ui_win_main,BottomList/Chuzheng,ShowHint,点击出征，讨伐黄巾余党,,0,0,0,,",
            "2,ui_win_pve,XiaoGuans/Stage1,,选择第一关,,0,0,0,,");
        List<string> lines = new List<string>();
        // The guide starts again only on its first step's window, and from there waits for its next step's window.
        Assert.True(Click("BottomList/Chuzheng"));
        Assert.Null(RunToHint(lines, 3f));
        Assert.True(Click("ui_win_pve/CloseBtn"));
        Assert.Null(RunToHint(lines, 3f));
        // The open guide's finished step 1 has no step to return to: a check leaves it finished.
        CheckGuide();
        Assert.True(Click("BottomList/Chuzheng"));
        Assert.Equal("选择第一关", RunToHint(lines));
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }
}
