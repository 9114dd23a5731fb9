/*
 * Drives three battle modes end to end on the shipped files. Each test enters the main window,
 * opens the boss window and, unless it stays on MoWang, switches to a mode from the activity bar.
 * It then clicks through that mode's windows and checks labels, sprites and the request lines
 * recorded in Served. Fight subscribes to the battle-end message before stepping the engine, so it
 * is called right after the fight button is clicked. Setup edits to canned answers reach EnterMain
 * through Open.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle modes on the shipped files: MoWang from the main window's boss button, AlwaysAttack and TongTian from
/// the activity bar (huodongbottom) of its window, each through its battle to its own end screen.
/// </summary>
public class BattleModesTests : GameTest
{
    /// <summary>The main window's boss button, then the activity bar's button to the mode (none: stay on MoWang).</summary>
    void Open(string mode, Action setup = null)
    {
        // The setup is passed on to EnterMain; the tests use it only for Change calls on canned
        // server answers.
        EnterMain(setup);
        Assert.True(Click("ui_win_main/mowang"));
        Engine.Run(2f);
        Assert.IsType<mowangUIManager>(Window);
        // A null mode leaves the test on the boss window itself, which is where MoWang is played.
        if (mode == null) return;
        // The mode is the button's name under the activity bar's list: LiLian leads to
        // AlwaysAttack and TongTian to the tower.
        Assert.True(Click("huodongbottom/List/" + mode));
        Engine.Run(2f);
    }

    static string Float()
    {
        // The tests read this floating hint straight after a click, without running the engine.
        return Label("floatView/Center/Content");
    }

    /// <summary>Runs the battle frame by frame until the window T is up; returns the end LevelBehaviour reported.</summary>
    BattleEndInfo Fight<T>() where T : UIManager
    {
        BattleEndInfo end = null;
        // Message 111 carries the end info, and the handler keeps the last object sent. It is
        // subscribed before any frame is stepped, so an early end is still caught.
        MsgCenterT<int>.instance.Subscribe(111, o => end = (BattleEndInfo)o);
        // Stops as soon as the end window is up, or after 30 * 95 = 2850 steps. A battle that
        // never ends therefore fails the asserts below instead of hanging.
        for (int frame = 0; frame < 30 * 95 && !(Window is T); frame++) Engine.Step();
        // One more second passes before the end window's type and the end info are checked.
        Engine.Run(1f);
        Assert.IsType<T>(Window);
        Assert.NotNull(end);
        return end;
    }

    [Fact]
    public void AlwaysAttackFightsTheCurrentStageInThreeWavesToItsResult()
    {
        Open("LiLian");
        Assert.IsType<alwaysattackUIManager>(Window);
        // Three attempts a day at VIP 0, one used.
        Assert.Equal("2/3", Label("ui_win_alwaysattack/LeaveCount"));
        // The children of DaGuans are the stages in order: index 2 is the current stage here, and
        // index 3 is the first one not yet reached.
        Transform stages = GameObject.Find("Map/DaGuans").transform;
        Assert.Equal("荥阳", stages.GetChild(2).Find("Title").GetComponent<UILabel>().text);
        // Stages past the current one show the disabled icon and take no touch.
        Assert.Equal("ui_gongcheng_icon4_1", stages.GetChild(3).Find("Icon").GetComponent<UISprite>().spriteName);
        Assert.False(UICamera.Click(stages.GetChild(3).gameObject));

        Assert.True(UICamera.Click(stages.GetChild(2).gameObject));
        Engine.Run(1f);
        Assert.Equal("(3/5)", Label("ui_win_alwaysattackdaguandetail/Num"));
        Assert.Equal("icon_cailiao1", GameObject.Find("ui_win_alwaysattackdaguandetail/Drops/Drop3/Logo").GetComponent<UISprite>().spriteName);
        Assert.True(Click("ui_win_alwaysattackdaguandetail/TiaoZhan"));
        Engine.Run(1f);
        // The mode's team is the one the server keeps for it.
        Assert.Equal("关羽", Label("ui_win_alwaysAttackformation/Slots/Slot2/Title"));
        Assert.Equal("3150", Label("ui_win_alwaysAttackformation/Fight"));

        // Counts LevelStart messages from here on, one per wave, so a three-wave stage gives 3.
        int waves = 0;
        MsgCenterT<int>.instance.Subscribe((int)MsgTypeInGlobal.LevelStart, o => waves++);
        Assert.True(Click("ui_win_alwaysAttackformation/FightBtn"));
        BattleEndInfo end = Fight<alwaysattackbattleendUIManager>();
        // Served lines start with the status and then the request name. The trailing space keeps
        // the AlwaysAttackBattleEnd line from satisfying this check.
        Assert.Contains(Served, l => l.StartsWith("200 AlwaysAttackBattle "));
        Assert.Equal(3, waves);
        Assert.True(end.isWin);
        // The last enemy flock fought is the third, which agrees with the three waves counted.
        Assert.Equal(3, end.nowEnemyFlockId);
        Assert.Contains(Served, l => l.StartsWith("200 AlwaysAttackBattleEnd"));
        Assert.Equal("x1500", Label("ui_win_alwaysattackbattleend/WinWindow/SilverAdd"));
        Assert.Equal(2, GameObject.Find("ui_win_alwaysattackbattleend/WinWindow/ItemList/Grid").transform.childCount);

        // Back on the map the climb is under way: the next stage is current and the climb can be restarted.
        Assert.True(Click("ui_win_alwaysattackbattleend/WinWindow/Sure"));
        Engine.Run(2f);
        Assert.IsType<alwaysattackUIManager>(Window);
        Assert.Equal("洛阳", GameObject.Find("Map/DaGuans").transform.GetChild(3).Find("Title").GetComponent<UILabel>().text);
        // Restart takes a click here because a climb is under way; the next test shows it refusing
        // once the climb is restarted.
        Assert.True(Click("ui_win_alwaysattack/Restart"));
    }

    [Fact]
    public void AlwaysAttackRestartsAClimbSweepsThePassedModeAndLinksItsShop()
    {
        Open("LiLian", () => Change("syncMainInfo", "\"currentDaGuan\": 2, \"status\": 0", "\"currentDaGuan\": 3, \"status\": 1"));
        // With the edited state the button still reads 挑战 before the restart.
        Assert.Equal("挑战", Label("ui_win_alwaysattack/Fight/Label"));
        // Restart goes through the alert view, and the request is checked only after Sure.
        Assert.True(Click("ui_win_alwaysattack/Restart"));
        Assert.Equal("是否重新开始闯关？", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 AlwaysAttackRestart"));
        // Passed and not started: the button sweeps; no climb left to restart.
        Assert.Equal("扫荡", Label("ui_win_alwaysattack/Fight/Label"));
        Assert.False(Click("ui_win_alwaysattack/Restart"));

        Assert.True(Click("ui_win_alwaysattack/Fight"));
        // Half a second is enough for the sweep's answer, and the attempts drop from 2/3 to 1/3.
        Engine.Run(0.5f);
        Assert.Contains(Served, l => l.StartsWith("200 AlwaysAttackSaoDang"));
        Assert.Equal("1/3", Label("ui_win_alwaysattack/LeaveCount"));
        Assert.Equal("银两", Label("ui_win_receiveditemview/List/Grid/ui_item_receiveditem/Name"));
        Engine.Run(3f);
        Assert.Equal("41100", Label("topwindow/Silver/Label"));
        // The mode's shop link opens the store window under its own name and with its own currency
        // total of 260.
        Assert.True(Click("ui_win_alwaysattack/store"));
        Engine.Run(2f);
        Assert.Equal("过关斩将商店", Label("ui_win_store/Type"));
        Assert.Equal("260", Label("ui_win_store/Money/Left"));
    }

    [Fact]
    public void TongTianFightsTheFloorsGuardThroughThePvpBattleAndClimbsAFloor()
    {
        Open("TongTian");
        Assert.IsType<tongtianUIManager>(Window);
        Assert.Equal("通天塔第一层", Label("ui_win_tongtian/FloorTitle"));
        Assert.Equal("2/2", Label("ui_win_tongtian/LeaveCount"));
        Assert.Equal("蓝色战魂", Label("ui_win_tongtian/Drops/Drop2/Name"));
        // The first floor lists two drops, so Drop3 is not shown at all.
        Assert.Null(GameObject.Find("ui_win_tongtian/Drops/Drop3"));

        // Fight opens the guard's detail first; the formation and then the PvP battle window
        // follow from there.
        Assert.True(Click("ui_win_tongtian/Fight"));
        Engine.Run(1f);
        Assert.Equal("守塔人·华雄的阵容", Label("ui_win_tongtiandetail/GuarderTitle"));
        Assert.Equal("黄忠", Label("ui_win_tongtiandetail/Opp/WuJiang2/Name"));
        Assert.Equal("3150", Label("ui_win_tongtiandetail/MyFight"));
        Assert.True(Click("ui_win_tongtiandetail/Formation"));
        Engine.Run(1f);
        Assert.IsType<tongtianformationUIManager>(Window);
        Assert.True(Click("ui_win_tongtianformation/FightBtn"));
        Engine.Run(3f);
        // The tower is fought in the PvP battle window against the guard named on the detail.
        Assert.IsType<pvpbattleUIManager>(Window);
        Assert.Equal("守塔人·华雄", Label("ui_win_pvpbattle/Enemy/Name"));
        Assert.Equal("head_huaxiong", GameObject.Find("ui_win_pvpbattle/Enemy/Head").GetComponent<UISprite>().spriteName);

        BattleEndInfo end = Fight<tongtianbattleendUIManager>();
        Assert.True(end.isWin);
        // A won tower fight carries no enemy entries in its end info, unlike the lost MoWang fight
        // below, whose first entry is the boss.
        Assert.Empty(end.enemyInfo);
        Assert.Contains(Served, l => l.StartsWith("200 TongTianBattleEnd"));
        Assert.Equal("暴击魂", Label("ui_win_tongtianbattleend/WinWindow/Drops/Drop1/Name"));
        Assert.Equal("ui_com_yuankuang3", GameObject.Find("WinWindow/Drops/Drop1/Frame").GetComponent<UISprite>().spriteName);
        Assert.Null(GameObject.Find("ui_win_tongtianbattleend/WinWindow/Drops/Drop3"));

        Assert.True(Click("ui_win_tongtianbattleend/WinWindow/Sure"));
        Engine.Run(2f);
        // Winning moves the tower up one floor, and Reset is then offered.
        Assert.Equal("通天塔第二层", Label("ui_win_tongtian/FloorTitle"));
        Assert.True(Click("ui_win_tongtian/Reset"));
    }

    [Fact]
    public void TongTianResetsAStartedClimbAndSweepsThePassedTower()
    {
        // The edited answer starts this test on floor 2 with the climb already started, so floor
        // 2's guard is shown and Reset is offered.
        Open("TongTian", () => Change("syncMainInfo", "\"currentFloor\": 1, \"minWuJiangLevel\": 10, \"isStarted\": false", "\"currentFloor\": 2, \"minWuJiangLevel\": 10, \"isStarted\": true"));
        Assert.Equal("守塔人·黄忠", Label("ui_win_tongtian/Guarder"));
        Assert.True(Click("ui_win_tongtian/Reset"));
        Assert.Equal("重置后将从第一层重新挑战，是否重置？", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));
        Engine.Run(1f);
        // After the reset the tower is back on floor one, and the button sweeps instead of
        // fighting.
        Assert.Equal("通天塔第一层", Label("ui_win_tongtian/FloorTitle"));
        Assert.Equal("扫荡", Label("ui_win_tongtian/Fight/Label"));

        Assert.True(Click("ui_win_tongtian/Fight"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 TongTianSaoDang"));
        Assert.Equal("闪避魂", Label("ui_win_tongtian/Reward/List/Grid/ui_item_tongtianrewarditem/Name"));
        // No attempt left: the tower shows passed and the button takes no touch.
        Assert.Equal("0/2", Label("ui_win_tongtian/LeaveCount"));
        Assert.Equal("已通关", Label("ui_win_tongtian/Fight/Label"));
        Assert.True(Click("ui_win_tongtian/Reward/Sure"));
        Assert.False(Click("ui_win_tongtian/Fight"));
    }

    [Fact]
    public void MoWangFightsTheBossWithTheSavedTeamReportsTheDamageAndFightsAgain()
    {
        Open(null);
        Assert.Equal("12:00-14:00", Label("ui_win_mowang/Time"));
        Assert.Equal("3/3", Label("ui_win_mowang/LeaveCount"));
        Transform rows = GameObject.Find("ui_win_mowang/RankList/Grid").transform;
        // Rank names keep their colour tags in the label's text.
        Assert.Equal("[ffcd00]吕布迷[-]", rows.GetChild(0).Find("Name").GetComponent<UILabel>().text);
        Assert.Equal("5", rows.GetChild(2).Find("Rank").GetComponent<UILabel>().text);
        // Clicking a rank row opens that player's detail; it is closed again before the buff is
        // bought.
        Assert.True(UICamera.Click(rows.GetChild(0).gameObject));
        Engine.Run(1f);
        Assert.Equal("9000", Label("ui_win_mowangrankdetail/Fight"));
        Assert.Equal("Lv.30", Label("ui_win_mowangrankdetail/WuJiang2/Level"));
        Assert.True(Click("ui_win_mowangrankdetail/CloseBtn"));
        Engine.Run(1f);

        Assert.True(Click("ui_win_mowang/AttackBuff"));
        Engine.Run(0.5f);
        Assert.Equal("+10%", Label("ui_win_mowang/Buff"));
        // The buff is paid in gold, so the top bar's gold is checked alongside the +10% label.
        Assert.Equal("500", Label("topwindow/Gold/Label"));

        Assert.True(Click("ui_win_mowang/Fight"));
        Engine.Run(1f);
        // Fight opens the PvE formation with the saved team already in its slots.
        Assert.Equal("张飞", Label("ui_win_pveformation/Slots/Slot1/Title"));
        Assert.True(Click("ui_win_pveformation/FightBtn"));
        Engine.Run(3f);
        Assert.Equal("张角", Label("ui_win_battle/Boss/Name"));
        // The world boss takes its size from deploy_world_boss (1.5), and a boss is a further 1.2 times that.
        Assert.Equal(1.8f, GameObject.Find("wujiang_bosszhangjiao").transform.localScale.x, 3);
        BattleEndInfo end = Fight<mowangbattleendUIManager>();
        // The boss outlives the team; its blood loss is the damage sent.
        Assert.False(end.isWin);
        Assert.Equal("wujiang_bosszhangjiao", end.enemyInfo[0].name);
        Assert.True(end.enemyInfo[0].bloodLoss > 0);
        Assert.Contains(Served, l => l.StartsWith("200 MoWangBattleEnd"));
        // The end window shows the damage as Hurt, with two rows in its hero list.
        Assert.Equal("9600", Label("ui_win_mowangbattleend/WinWindow/Hurt"));
        Assert.Equal(2, GameObject.Find("ui_win_mowangbattleend/WinWindow/WuJiangList/Grid").transform.childCount);

        // Fight again: the saved team, straight into the next battle.
        Assert.True(Click("ui_win_mowangbattleend/WinWindow/Fight"));
        Engine.Run(3f);
        Assert.IsType<battleUIManager>(Window);
        // There are two startMoWang requests, one per battle; the second is sent straight from the
        // end window's Fight button, without the formation.
        Assert.Equal(2, Served.FindAll(l => l.StartsWith("200 startMoWang")).Count);
    }

    [Fact]
    public void MoWangWithNoAttemptLeftOrOutsideItsTimeShowsTheHintAndStartsNoBattle()
    {
        // The window opens with no attempt left, and the MoWang timing changes only when the
        // edited MoWangBuff answer arrives.
        Open(null, () =>
        {
            Change("syncMainInfo", "\"leaveCount\": 3, \"totalCount\": 3", "\"leaveCount\": 0, \"totalCount\": 3");
            Change("MoWangBuff", "\"timesup\": true", "\"timesup\": false");
        });
        Assert.True(Click("ui_win_mowang/Fight"));
        // The hint is read at once, without running the engine.
        Assert.Equal("今日挑战次数已用完", Float());
        // The event ends while the window is open: the buff's answer says so.
        Assert.True(Click("ui_win_mowang/AttackBuff"));
        Engine.Run(0.5f);
        Assert.True(Click("ui_win_mowang/Fight"));
        // Both conditions now hold and the time hint is the one shown, so the time is checked
        // ahead of the attempts.
        Assert.Equal("不在魔王活动时间内", Float());
        Engine.Run(1f);
        Assert.IsType<mowangUIManager>(Window);
        // Neither click sent startMoWang, so no battle was started.
        Assert.DoesNotContain(Served, l => l.Contains("startMoWang"));
    }
}
