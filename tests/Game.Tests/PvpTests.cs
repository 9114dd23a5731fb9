/*
 * Drives the shipped arena ladder, WangZhe and HuBao windows from the main window by touches and
 * engine steps, then checks labels, sprites and the requests the stub server answered (Served).
 * OpenLadder and OpenActivity enter the game and open a window; each passes its optional setup to
 * EnterMain, where a test swaps a server answer (Answer, Change) before entering. Fight steps the
 * battle until a given end window shows. Along the way it fills the instance fields myBlood,
 * enemyBlood and ends, which the test then asserts on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Player against player on the shipped files: the arena ladder (ui_win_pvp) with its rivals, team, battle
/// (ui_win_pvpbattle) and end (ui_win_pvpbattleend); WangZhe; HuBao. The README's player has used his arena
/// challenges (0/5) and waits out a cooldown.
/// </summary>
public class PvpTests : GameTest
{
    /// <summary>
    /// Gives the ladder three seconds of game time to open before checking that the ladder's
    /// manager owns the current window.
    /// </summary>
    void OpenLadder(Action setup = null)
    {
        EnterMain(setup);
        Assert.True(Click("BottomList/pvpLadder"));
        Engine.Run(3f);
        Assert.IsType<pvpUIManager>(Window);
    }

    /// <summary>
    /// A missing object counts as not active rather than throwing; activeInHierarchy is false if
    /// the object or any parent is inactive.
    /// </summary>
    static bool Active(string path)
    {
        GameObject go = GameObject.Find(path);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>The two sides' blood bars of ui_win_pvpbattle as last seen by <see cref="Fight"/>.</summary>
    float myBlood, enemyBlood;

    /// <summary>Each battle's end as LevelBehaviour reported it, in order.</summary>
    readonly List<BattleEndInfo> ends = new List<BattleEndInfo>();

    /// <summary>Runs the battles frame by frame until the end window T is up; returns the last end LevelBehaviour reported.</summary>
    BattleEndInfo Fight<T>() where T : UIManager
    {
        // Battle ends arrive as message 111 with a BattleEndInfo payload; a WangZhe best of three
        // reports one per level, so every end is kept in order.
        MsgCenterT<int>.instance.Subscribe(111, o => ends.Add((BattleEndInfo)o));
        // The bound is 30 * 90 = 2700 steps, 90 seconds at the 30 steps a second the other tests
        // count with; the loop stops early once the end window of type T is current.
        for (int frame = 0; frame < 30 * 90 && !(Window is T); frame++)
        {
            Engine.Step();
            // The bars are read only while the battle window is up, so after the loop they hold
            // the battle's last frame and not a later window's.
            if (!(Window is pvpbattleUIManager)) continue;
            myBlood = GameObject.Find("ui_win_pvpbattle/My/Blood").GetComponent<UISprite>().fillAmount;
            enemyBlood = GameObject.Find("ui_win_pvpbattle/Enemy/Blood").GetComponent<UISprite>().fillAmount;
        }
        // One more second lets the end window settle; if the loop ran out without reaching T, the
        // type assertion fails here.
        Engine.Run(1f);
        Assert.IsType<T>(Window);
        // The last end is the deciding battle; earlier ones stay in ends for tests that check
        // every level.
        return ends[ends.Count - 1];
    }

    [Fact]
    public void TheLadderBuysAChallengeResetsTheCooldownAndFightsTheChosenRivalToTheEndScreen()
    {
        OpenLadder();
        // The README player's ladder: rank 35, no challenge left of five, a fight of 3150 and a
        // running cooldown.
        Assert.Equal("35", Label("ui_win_pvp/Rank"));
        Assert.Equal("0/5", Label("ui_win_pvp/LeaveCount"));
        Assert.Equal("3150", Label("ui_win_pvp/Fight"));
        Assert.Equal("04:57", Label("ui_win_pvp/CD/Time"));

        // No challenge left: the challenge buys five (BuyPvpCount) and opens no rival.
        Assert.True(Click("ui_win_pvp/TiaoZhan"));
        Engine.Run(1f);
        // Only the purchase went out; no rival check was sent, so the touch did not open the
        // picker.
        Assert.Contains(Served, l => l.StartsWith("200 BuyPvpCount"));
        Assert.DoesNotContain(Served, l => l.Contains("CheckOpponent"));
        Assert.Equal("5/5", Label("ui_win_pvp/LeaveCount"));
        Assert.Equal("500", Label("topwindow/Gold/Label"));
        // The cooldown counts down on the client and is bought off (PVPResetCD).
        Assert.Equal("04:49", Label("ui_win_pvp/CD/Time"));
        Assert.True(Click("ui_win_pvp/CD/ResetCD"));
        Engine.Run(1f);
        // Once the cooldown is bought off, its group hides, and gold drops from 500 to 490, a cost
        // of 10.
        Assert.False(Active("ui_win_pvp/CD"));
        Assert.Equal("490", Label("topwindow/Gold/Label"));

        // The picker shows three rivals and chooses the third.
        Assert.True(Click("ui_win_pvp/TiaoZhan"));
        Engine.Run(2f);
        Assert.Equal("袁术", Label("Opps/Opp1/Name"));
        // Of the three rivals, the third's Checked mark is on, and the detail window shows that
        // rival's first hero.
        Assert.True(Active("Opps/Opp3/Checked"));
        Assert.Equal("马超", Label("ui_win_pvpdetail/WuJiangs/WuJiang1/Name"));
        Assert.True(Click("ui_win_pvpdetail/TiaoZhan"));
        Engine.Run(4f);
        Assert.IsType<pvpbattleUIManager>(Window);
        Assert.Equal("赵云", Label("ui_win_pvpbattle/My/Name"));
        Assert.Equal("董卓", Label("ui_win_pvpbattle/Enemy/Name"));

        BattleEndInfo end = Fight<pvpbattleendUIManager>();
        Assert.True(end.isWin);
        // The rival id in the end's request ties this win to the checked third rival.
        Assert.Equal("20034", ((StartPVPReq)end.info).oppId);
        Assert.Contains(Served, l => l.StartsWith("200 PVPBattleEnd"));
        // The enemies' bar ran out, the team's did not.
        Assert.Equal(0f, enemyBlood);
        Assert.True(myBlood > 0.5f, "my blood " + myBlood);
        Transform heroes = GameObject.Find("WinWindow/WuJiangList/Grid").transform;
        // The win window lists the player's two heroes; the second is 关羽's head sprite.
        Assert.Equal(2, heroes.childCount);
        Assert.Equal("head_guanyu", heroes.GetChild(1).Find("Logo").GetComponent<UISprite>().spriteName);

        Assert.True(Click("WinWindow/Sure"));
        Engine.Run(3f);
        Assert.IsType<pvpUIManager>(Window);
    }

    [Fact]
    public void TheRivalsOpenTheirDetailsTheTeamIsSavedAndTheRankRewardsAreListed()
    {
        OpenLadder();
        // Ranks 1 to 3 show their sprite, the others their number.
        Transform ranks = GameObject.Find("RankList/Grid").transform;
        // Child 1 is rank 2 and shows the rank sprite; child 3 is rank 4 and shows its number as
        // text.
        Assert.Equal("ui_com_paiming2", ranks.GetChild(1).Find("Background").GetComponent<UISprite>().spriteName);
        Assert.Equal("4", ranks.GetChild(3).Find("Rank").GetComponent<UILabel>().text);
        // Touching a rank row opens that player's detail; the hidden third hero slot means he
        // fields two heroes.
        Assert.True(UICamera.Click(ranks.GetChild(1).gameObject));
        Engine.Run(2f);
        Assert.Equal("9100", Label("ui_win_pvprankdetail/Fight"));
        Assert.Equal("魏延", Label("ui_win_pvprankdetail/WuJiangs/WuJiang1/Name"));
        Assert.Equal("Lv.28", Label("ui_win_pvprankdetail/WuJiangs/WuJiang2/Level"));
        Assert.False(Active("ui_win_pvprankdetail/WuJiangs/WuJiang3"));
        Assert.True(Click("ui_win_pvprankdetail/CloseBtn"));
        Engine.Run(1f);

        // A recent rival: no challenge left, so neither his team nor his challenge takes a touch.
        Transform rivals = GameObject.Find("HostilityList/Grid").transform;
        Assert.Equal("董卓", rivals.GetChild(0).Find("Name").GetComponent<UILabel>().text);
        Assert.Equal("1小时前", rivals.GetChild(1).Find("Time").GetComponent<UILabel>().text);
        Assert.True(UICamera.Click(rivals.GetChild(0).gameObject));
        Engine.Run(2f);
        Assert.Equal("3300", Label("ui_win_pvphostilitydetail/Fight"));
        // Click returns false here: with no challenge left, the rival's challenge and team buttons
        // take no touch.
        Assert.False(Click("ui_win_pvphostilitydetail/TiaoZhan"));
        Assert.False(Click("ui_win_pvphostilitydetail/Formation"));
        Assert.True(Click("ui_win_pvphostilitydetail/CloseBtn"));
        Engine.Run(1f);

        // The arena team (not the campaign's) is saved with 黄忠 and the ladder shows its fight.
        Assert.True(Click("ui_win_pvp/Formation"));
        Engine.Run(1f);
        // The campaign's formation window is reused, with its button reading 确定 instead of
        // starting a fight.
        Assert.Equal("确定", Label("ui_win_pveformation/FightBtn/Label"));
        Assert.True(UICamera.Click(GameObject.Find("ui_win_pveformation/WuJiangList/Grid").transform.GetChild(0).gameObject));
        Assert.True(Click("ui_win_pveformation/FightBtn"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 PVPChangeFormation"));
        Assert.IsType<pvpUIManager>(Window);
        // Adding 黄忠 as a second hero raises the ladder's fight from 3150 to 3850, and the saved
        // arena team holds two heroes.
        Assert.Equal("3850", Label("ui_win_pvp/Fight"));
        Assert.Equal(2, SingletonBehaviour<HttpWrapper>.instance.BattleFormation.wuJiangs.Count);

        Assert.True(Click("ui_win_pvp/Reward"));
        Engine.Run(1f);
        Assert.Equal("35", Label("ui_win_rankreward/MyRank"));
        Transform rewards = GameObject.Find("ui_win_rankreward/List/Grid").transform;
        Assert.Equal("50", rewards.GetChild(0).Find("Rank").GetComponent<UILabel>().text);
        // The first reward row (rank 50) has a second reward in silver; the next row hides its
        // second reward slot.
        Assert.Equal("icon_silver", rewards.GetChild(0).Find("Reward2/Logo").GetComponent<UISprite>().spriteName);
        Assert.False(rewards.GetChild(1).Find("Reward2").gameObject.activeSelf);
    }

    [Fact]
    public void WithNoChallengeAndNoPurchaseLeftTheChallengeOnlySaysSoAndStartsNoFight()
    {
        // The setup serves the data file's GetPVPInfo with canBuy switched off; the Replace must
        // match the file's exact spacing, or the answer stays unchanged and the test fails.
        OpenLadder(() => Answer("GetPVPInfo", File.ReadAllText(Path.Combine(Data, "GetPVPInfo.json")).Replace("\"canBuy\": true", "\"canBuy\": false")));
        Assert.True(Click("ui_win_pvp/TiaoZhan"));
        // The refusal floats up at once on the touch, before any engine step runs.
        Assert.Equal("今日挑战次数已用完，不能再购买", Label("floatView/Center/Content"));
        Engine.Run(1f);
        Assert.IsType<pvpUIManager>(Window);
        // None of the purchase, the rival check or a battle request went out, and the count is
        // still 0/5.
        Assert.DoesNotContain(Served, l => l.Contains("BuyPvpCount") || l.Contains("CheckOpponent") || l.Contains("PVPBattle"));
        Assert.Equal("0/5", Label("ui_win_pvp/LeaveCount"));
    }

    /// <summary>From the main window through the MoWang window's activity bar.</summary>
    void OpenActivity(string button, Action setup = null)
    {
        // Both activities are reached through the MoWang window, whose activity bar lists each one
        // under huodongbottom/List.
        EnterMain(setup);
        Assert.True(Click("ui_win_main/mowang"));
        Engine.Run(2f);
        Assert.True(Click("huodongbottom/List/" + button));
        Engine.Run(3f);
    }

    static string Text(Transform t, string path)
    {
        // The child at path must exist and carry a UILabel; otherwise Find or GetComponent leaves
        // nothing to read, and the call throws.
        return t.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void WangZheFightsTheChosenRivalsThreeTeamsBestOfThreeAndThenOffersToBuyACount()
    {
        OpenActivity("WangZhe");
        Assert.IsType<wangzheUIManager>(Window);
        Assert.Equal("12", Label("ui_win_wangzhe/Rank"));
        // The count keeps its NGUI colour codes ([00ff00] … [-]), so the raw text is compared.
        Assert.Equal("[00ff00]1[-]/5", Label("ui_win_wangzhe/LeaveCount/Count"));
        Assert.Equal("选择对手", Label("ui_win_wangzhe/OppBtn/Label"));
        Assert.Equal("1650", Label("ui_win_wangzhe/Teams/Team2/Fight"));

        Assert.True(Click("ui_win_wangzhe/OppBtn"));
        Engine.Run(2f);
        Assert.Equal("周瑜", Label("ui_win_wangzheopp/Opp2/Name"));
        Assert.Equal("head_weiyan", GameObject.Find("ui_win_wangzheopp/Opp2/Head").GetComponent<UISprite>().spriteName);
        // The second rival is chosen; the versus window then shows his three teams beside the
        // player's.
        Assert.True(Click("ui_win_wangzheopp/Opp2"));
        Engine.Run(2f);
        Assert.Equal("周瑜", Label("ui_win_wangzhevs/OppName"));
        Assert.Equal("马超", Label("ui_win_wangzhevs/Opp/Team2/WuJiang1/Name"));
        Assert.Equal("1600", Label("ui_win_wangzhevs/Opp/Team2/Fight"));
        Assert.Equal("黄忠", Label("ui_win_wangzhevs/Mine/Team3/WuJiang1/Name"));

        // The server's three levels are fought in turn: won, lost, won.
        Assert.True(Click("ui_win_wangzhevs/FightBtn"));
        Engine.Run(4f);
        Assert.IsType<pvpbattleUIManager>(Window);
        Assert.Equal("周瑜", Label("ui_win_pvpbattle/Enemy/Name"));
        Fight<pvpbattleendUIManager>();
        Assert.Equal(new[] { true, false, true }, ends.Select(e => e.isWin).ToArray());
        // The trailing space counts the battle request alone, leaving WangZheBattleEnd out: one
        // request served every level.
        Assert.Equal(1, Served.Count(l => l.StartsWith("200 WangZheBattle ")));
        Assert.Contains(Served, l => l.StartsWith("200 WangZheBattleEnd"));
        // The three teams' heroes, in team order.
        Transform heroes = GameObject.Find("WinWindow/WuJiangList/Grid").transform;
        // The win window lists the heroes of all three teams in team order; the third is 黄忠.
        Assert.Equal(3, heroes.childCount);
        Assert.Equal("head_huangzhong", heroes.GetChild(2).Find("Logo").GetComponent<UISprite>().spriteName);

        // Back on WangZhe with no count left, the button offers to buy one; a touch buys it and picks no rival.
        Assert.True(Click("WinWindow/Sure"));
        Engine.Run(3f);
        Assert.IsType<wangzheUIManager>(Window);
        // With the count used up and a purchase allowed, the button reads 重置 and shows the 30 it
        // costs.
        Assert.Equal("重置", Label("ui_win_wangzhe/OppBtn/Label"));
        Assert.Equal("30", Label("ui_win_wangzhe/Money/Count"));
        Assert.False(Active("ui_win_wangzhe/LeaveCount"));
        Assert.True(Click("ui_win_wangzhe/OppBtn"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 BuyWangZheCount"));
        // The rival pick is still the single one made before the battles, so buying the count
        // picked no rival.
        Assert.Equal(1, Served.Count(l => l.StartsWith("200 SelectWangZheOpp")));
        Assert.IsType<wangzheUIManager>(Window);
        Assert.Equal("[00ff00]5[-]/5", Label("ui_win_wangzhe/LeaveCount/Count"));
        Assert.Equal(490, SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.gold);
    }

    [Fact]
    public void WangZheSwapsAndSavesTheTeamsAndShowsTheRankingTheLeadersTeamsTheRewardsAndTheRule()
    {
        // No count left and none to buy: the button saves the teams.
        OpenActivity("WangZhe", () => Change("syncMainInfo", "\"leaveCount\": 1, \"totalCount\": 5, \"rank\": 12, \"buyCount\": 0, \"buyMoney\": 30, \"canBuy\": true",
            "\"leaveCount\": 0, \"totalCount\": 5, \"rank\": 12, \"buyCount\": 1, \"buyMoney\": 30, \"canBuy\": false"));
        Assert.Equal("保存阵容", Label("ui_win_wangzhe/OppBtn/Label"));
        Assert.False(Active("ui_win_wangzhe/Money"));

        // Swapping teams 1 and 3 exchanges their places.
        Assert.True(Click("ui_win_wangzhe/Teams/Swap"));
        // Swap mode relabels the button and marks the teams with arrows until two teams are
        // touched.
        Assert.Equal("取消切换", Label("ui_win_wangzhe/Teams/Swap/Label"));
        Assert.True(Active("ui_win_wangzhe/Teams/Team2/Arrow"));
        Assert.True(Click("ui_win_wangzhe/Teams/Team1"));
        Assert.True(Active("ui_win_wangzhe/Teams/Team1/Shadow"));
        Assert.True(Click("ui_win_wangzhe/Teams/Team3"));
        // After team 1 and then team 3 are touched, 黄忠 leads team 1 and team 3 shows the old team
        // 1's fight of 1500; swap mode ends.
        Assert.Equal("黄忠", Label("ui_win_wangzhe/Teams/Team1/WuJiang1/Name"));
        Assert.Equal("1500", Label("ui_win_wangzhe/Teams/Team3/Fight"));
        Assert.Equal("切换队伍", Label("ui_win_wangzhe/Teams/Swap/Label"));
        Assert.True(Click("ui_win_wangzhe/OppBtn"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 WangZheChangeFormation"));
        Assert.DoesNotContain(Served, l => l.Contains("SelectWangZheOpp") || l.Contains("BuyWangZheCount"));
        // The saved order reaches the client's WangZhe data: the first formation's first hero is
        // now 黄忠.
        Assert.Equal("wujiang_huangzhong", SingletonBehaviour<HttpWrapper>.instance.GetWangZheInfo().formations[0].checkWuJiangName(1));

        // The ranking; a leader's row shows his three teams.
        Assert.True(Click("ui_win_wangzhe/RankBtn"));
        Engine.Run(2f);
        Transform ranks = GameObject.Find("ui_win_rank/RankList/Grid").transform;
        Assert.Equal(4, ranks.childCount);
        Assert.Equal("[e864fa]曹操[-]", Text(ranks.GetChild(1), "Name"));
        // Row 0 is the leader, 吕布; touching it opens his three teams in the leaders' formation
        // window.
        Assert.True(UICamera.Click(ranks.GetChild(0).gameObject));
        Engine.Run(2f);
        Assert.Equal("吕布的阵容", Label("ui_win_wangzheoppformation/Title"));
        Assert.Equal("张飞", Label("ui_win_wangzheoppformation/Teams/Team3/WuJiang1/Name"));
        Assert.Equal("2600", Label("ui_win_wangzheoppformation/Teams/Team1/Fight"));
        Assert.True(Click("ui_win_wangzheoppformation/CloseBtn"));
        Engine.Run(1f);
        Assert.True(Click("ui_win_rank/CloseBtn"));
        Engine.Run(1f);

        // EnemyBtn opens the rank reward window for WangZhe, where the player's rank is 12.
        Assert.True(Click("ui_win_wangzhe/EnemyBtn"));
        Engine.Run(1f);
        Assert.Equal("12", Label("ui_win_rankreward/MyRank"));
        Transform rewards = GameObject.Find("ui_win_rankreward/List/Grid").transform;
        Assert.Equal("icon_saodangling", rewards.GetChild(0).Find("Reward2/Logo").GetComponent<UISprite>().spriteName);
        Assert.True(Click("ui_win_rankreward/CloseBtn"));
        Engine.Run(1f);

        Assert.True(Click("ui_win_wangzhe/RuleBtn"));
        Engine.Run(1f);
        Assert.Equal("王者争霸", Label("ui_win_rule/Title1"));
        Assert.True(Click("ui_win_rule/CloseBtn"));
        // The rule window hides on its close button without an engine step.
        Assert.False(Active("ui_win_rule"));
    }

    [Fact]
    public void HuBaoClaimsADoneEscortShowsARunningOneAndSendsANewOneWithAFreeHero()
    {
        OpenActivity("HuBao");
        Assert.IsType<hubaoUIManager>(Window);
        // The HuBao window opens with 3 of 5 robs, one escort done, one still running and slot 4
        // locked behind VIP3.
        Assert.Equal("3/5", Label("ui_win_hubao/RobPower/Count"));
        Assert.Equal("00:19:53", Label("ui_win_hubao/Time/Label"));
        Assert.Equal("护送完成", Label("ui_win_hubao/Items/Item1/Time"));
        Assert.Equal("00:59:53", Label("ui_win_hubao/Items/Item2/Time"));
        Assert.Equal("VIP3开启", Label("ui_win_hubao/Items/Item4/VipLevel"));

        // The done escort's reward (GetHuBaoReward): gold and silver, the slot is free again.
        Assert.True(Click("ui_win_hubao/Items/Item1"));
        Engine.Run(1f);
        Assert.Contains(Served, l => l.StartsWith("200 GetHuBaoReward"));
        Transform got = GameObject.Find("ui_win_receiveditemview/List/Grid").transform;
        Assert.Equal("6000", Text(got.GetChild(1), "Count"));
        // Claiming the finished escort adds its silver (6000 in the second reward row), and the
        // slot's icon turns back to the empty-slot sprite.
        Assert.Equal("42000", Label("topwindow/Silver/Label"));
        Assert.Equal("ui_com_hubao_jiahao01", GameObject.Find("ui_win_hubao/Items/Item1/Icon").GetComponent<UISprite>().spriteName);

        // The running escort: its income an hour (800 in 4 hours) and its guard.
        Assert.True(Click("ui_win_hubao/Items/Item2"));
        Engine.Run(1f);
        Assert.Equal("护送经验", Label("ui_win_hubaoitemdetail/Title"));
        Assert.Equal("200", Label("ui_win_hubaoitemdetail/PerHour/Val"));
        Assert.Equal("关羽", Label("ui_win_hubaoitemdetail/WuJiangs/WuJiang1/Name"));
        Assert.True(Click("ui_win_hubaoitemdetail/CloseBtn"));
        Engine.Run(1f);

        // An empty slot: the escort types, then the guard team of heroes escorting nothing (StartHuSong).
        Assert.True(Click("ui_win_hubao/Items/Item3"));
        Engine.Run(1f);
        Assert.Equal("金车", Label("ui_win_hubaodetail/Item2/Name"));
        Assert.Equal("护送4小时", Label("ui_win_hubaodetail/Item2/Desp"));
        // The escort picker has no fifth type; 金车 is the second, escorting four hours.
        Assert.False(Active("ui_win_hubaodetail/Item5"));
        Assert.True(Click("ui_win_hubaodetail/Item2"));
        Engine.Run(1f);
        // The formation window is reused again, now with the guard button 守卫.
        Assert.Equal("守卫", Label("ui_win_pveformation/FightBtn/Label"));
        Transform list = GameObject.Find("ui_win_pveformation/WuJiangList/Grid").transform;
        Assert.Equal("张飞", Text(list.GetChild(0), "Title"));
        Assert.Equal("黄忠", Text(list.GetChild(1), "Title"));
        Assert.True(UICamera.Click(list.GetChild(0).gameObject));
        Assert.True(Click("ui_win_pveformation/FightBtn"));
        Engine.Run(2f);
        Assert.Contains(Served, l => l.StartsWith("200 StartHuSong"));
        Assert.IsType<hubaoUIManager>(Window);
        Assert.Equal("ui_com_hubao_yinche2", GameObject.Find("ui_win_hubao/Items/Item3/Icon").GetComponent<UISprite>().spriteName);
        // The new escort shows the time left, four hours less the two seconds run since sending.
        Assert.Equal("03:59:58", Label("ui_win_hubao/Items/Item3/Time"));

        // The locked slot shows the VIP offer.
        Assert.True(Click("ui_win_hubao/Items/Item4"));
        // Touching the locked slot shows the VIP offer at once, and its close button hides it.
        Assert.True(Active("ui_win_hubao/Vip"));
        Assert.True(Click("ui_win_hubao/Vip/VipClose"));
        Assert.False(Active("ui_win_hubao/Vip"));
    }

    [Fact]
    public void HuBaoSearchesAPlayerRobsHimInAPvpBattleAndListsTheRobRecord()
    {
        OpenActivity("HuBao");
        Assert.True(Click("ui_win_hubao/Search"));
        Engine.Run(1f);
        Assert.Equal("张角", Label("ui_win_hubaosearch/Opp/Name"));
        // The search finds 张角 with a cargo worth 900.
        Assert.Equal("900", Label("ui_win_hubaosearch/Item/Val"));
        Assert.Equal("ui_com_hubao_bingshu2", GameObject.Find("ui_win_hubaosearch/Item/Icon").GetComponent<UISprite>().spriteName);
        // The next search costs what the server answered.
        Assert.Equal("1200", Label("ui_win_hubaosearch/Search/Money"));
        Assert.Equal("35000", Label("topwindow/Silver/Label"));

        Assert.True(Click("ui_win_hubaosearch/Rob"));
        Engine.Run(4f);
        Assert.IsType<pvpbattleUIManager>(Window);
        Assert.Equal("张角", Label("ui_win_pvpbattle/Enemy/Name"));
        Assert.Equal("head_machao", GameObject.Find("ui_win_pvpbattle/Enemy/Head").GetComponent<UISprite>().spriteName);
        // Robbing is fought as a pvp battle but ends on HuBao's own end window; its request
        // carries the searched player's id.
        BattleEndInfo end = Fight<hubaobattleendUIManager>();
        Assert.True(end.isWin);
        Assert.Equal("20050", ((HuBaoBattleReq)end.info).playerId);
        Assert.Contains(Served, l => l.StartsWith("200 HuBaoBattleEnd"));
        Assert.Equal("x180", Label("ui_win_hubaobattleend/WinWindow/Val"));
        Assert.Equal("ui_com_jingyanyaoshui1", GameObject.Find("ui_win_hubaobattleend/WinWindow/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal(2, GameObject.Find("WinWindow/WuJiangList/Grid").transform.childCount);

        Assert.True(Click("WinWindow/Sure"));
        Engine.Run(3f);
        Assert.IsType<hubaoUIManager>(Window);
        // One rob spends one rob, from 3/5 to 2/5.
        Assert.Equal("2/5", Label("ui_win_hubao/RobPower/Count"));

        Assert.True(Click("ui_win_hubao/RobRecord"));
        Engine.Run(1f);
        Transform records = GameObject.Find("ui_win_hubaorobrecord/RecordList/Grid").transform;
        // The first record is a loss with its lost amount; the second is a win, shown by its
        // sprite, with its loss group hidden.
        Assert.Equal("昨天 20:15，护送的银车遭到抢夺", Text(records.GetChild(0), "Desp"));
        Assert.Equal("1200", Text(records.GetChild(0), "Lose/Val"));
        Assert.Equal("ui_com_hubao_icon_sheng01", records.GetChild(1).Find("Result").GetComponent<UISprite>().spriteName);
        Assert.False(records.GetChild(1).Find("Lose").gameObject.activeSelf);
    }

    [Fact]
    public void TwoWonBattlesEndTheBestOfThreeWithoutTheThirdLevel()
    {
        OpenActivity("WangZhe", () =>
        {
            // The second level answered as the first, which the team wins.
            var levels = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "WangZheBattle.json")));
            // DeepClone is needed because a JsonNode can have only one parent; assigning level 0
            // itself to slot 1 would throw.
            levels["obj"]["levelInfos"][1] = levels["obj"]["levelInfos"][0].DeepClone();
            Answer("WangZheBattle", levels.ToJsonString());
        });
        Assert.True(Click("ui_win_wangzhe/OppBtn"));
        Engine.Run(2f);
        Assert.True(Click("ui_win_wangzheopp/Opp1"));
        Engine.Run(2f);
        Assert.True(Click("ui_win_wangzhevs/FightBtn"));
        Engine.Run(4f);
        Fight<pvpbattleendUIManager>();
        // Only two ends are reported: two wins decide the best of three, and the third level is
        // never fought.
        Assert.Equal(new[] { true, true }, ends.Select(e => e.isWin).ToArray());
        Assert.Contains(Served, l => l.StartsWith("200 WangZheBattleEnd"));
    }
}
