/*
 * Tests the way from the zone choice into the game. The constructor gives each test its own data
 * directory and an SDK login answer with two zones. A test writes any further answers, or replaces
 * this one, before LogIn boots the client. It then drives the start window's zone list, the
 * account panel or the nickname window and asserts on labels, the current UI manager and served
 * requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// From the zone choice on (the SDK login is done when the notice closes): entering the game to the main window,
/// the account panel's checks, and a new player's nickname window. Each test writes its server data.
/// </summary>
public class LoginTests : GameTest
{
    /// <summary>
    /// The same player object is spliced into the main sync and into both places of the system
    /// sync, so the main window reads level 3, 1500 silver, 7 gold and 9 power whichever answer it
    /// takes them from.
    /// </summary>
    const string Player = "{\"playerId\": \"7\", \"nickName\": \"Tester\", \"Level\": 3, \"NextExp\": 100, \"gold\": 7, \"silver\": 1500, \"power\": 9, \"maxPower\": 60}";

    public LoginTests()
    {
        Data = Path.Combine(Persistent, "data");
        Directory.CreateDirectory(Data);
        // Zone 1 has status 1 and zone 2 status 5. Tests that need other zones replace this answer
        // before LogIn.
        Answer("u9Login", "{\"type\": \"UserLoginResponse\", \"obj\": {\"playerId\": \"7\", \"zones\": [{\"name\": \"z1\", \"chName\": \"一区\", \"status\": 1, \"zoneId\": 1},"
            + "{\"name\": \"z2\", \"chName\": \"二区\", \"status\": 5, \"zoneId\": 2}]}}");
    }

    /// <summary>Boots, closes the notice (which logs in through the SDK) and waits on the zone choice.</summary>
    void LogIn()
    {
        Boot(Data);
        Assert.True(Click("ui_win_notice/CloseBtn"));
        Engine.Run(1f);
    }

    static void Type(string path, string text)
    {
        // Sets the UIInput value directly, so the panel's check sees the whole text at once.
        GameObject.Find(path).GetComponent<UIInput>().value = text;
    }

    [Fact]
    public void EnteringTheZoneShowsTheMainWindowWithTheServersPlayerAndHeroes()
    {
        Answer("doChooseZone", "{\"type\": \"LoginZoneResponse\", \"obj\": {\"needNickName\": false}}");
        // Most subsystems get empty objects, so only the player, the formation and the two heroes
        // with their weapons carry values.
        Answer("syncMainInfo", "{\"type\": \"MainPBRespExt\", \"obj\": {\"resp\": {\"playerInfo\": " + Player + ", \"formation\": {\"wuJiangs\": ["
            + "{\"pos\": 1, \"wuJiang\": \"wujiang_zhangfei\"}, {\"pos\": 2, \"wuJiang\": \"wujiang_guanyu\"}]}}, \"wuJiangs\": ["
            + "{\"name\": \"wujiang_zhangfei\", \"isWuJiang\": true, \"weapon\": \"equip2_10_1\"}, {\"name\": \"wujiang_guanyu\", \"isWuJiang\": true, \"weapon\": \"equip1_10_1\"}],"
            + "\"refreshTime\": 86400000, \"sysInfo\": {\"buyCountList\": [{}], \"vipLevelInfos\": [{}]}, \"payGiftResp\": {}, \"buySilver\": {}, \"buyPower\": {},"
            + "\"monthCard\": {}, \"firstPayGift\": {}, \"lookForInit\": {}, \"mails\": {}, \"pvpInfo\": {\"formation\": {}}, \"alwaysAttackInfo\": {},"
            + "\"signInitResp\": {}, \"vipGiftResp\": {}, \"freePowerResp\": {}, \"hengSaoInitPb\": {\"changbanpo\": {\"info\": {}}, \"qixingguan\": {\"info\": {}}},"
            + "\"qunxiong\": {}, \"mowang\": {}, \"initHuBaoResp\": {\"resp\": {}}, \"tongTianInitResp\": {\"info\": {}}, \"wangZheInfo\": {\"info\": {}},"
            + "\"vipLevelGiftResp\": {}, \"huntSoulInitResp\": {}, \"rewardWuJiangInitResp\": {}}}");
        Answer("syncSysInfo", "{\"type\": \"SysNoticeEx\", \"obj\": {\"notice\": {}, \"time\": {\"refreshTime\": 86400000, \"playerInfo\": " + Player + "}, \"playerInfo\": " + Player + "}}");
        LogIn();
        // The newest zone is offered first; the list's card of the other zone chooses it.
        Assert.Equal("二区", Label("ui_win_start/Zone/zoneName"));
        Assert.True(Click("Zone/zoneName"));
        // One frame lets the zone list open before its cards are counted.
        Engine.Step();
        Transform cards = GameObject.Find("Zones/RightZone").transform;
        Assert.Equal(2, cards.childCount);
        // Card 1 is zone 1, as the other zone is listed first.
        Assert.True(UICamera.Click(cards.GetChild(1).gameObject));
        Assert.Equal("一区", Label("ui_win_start/Zone/zoneName"));

        List<string> served = new List<string>();
        // From here the server log goes to a local list, which holds only the requests made on
        // entering the game.
        Server.Log = line => { lock (served) served.Add(line); };
        Assert.True(Click("Zone/gotoGame"));
        Engine.Run(3f);

        Assert.IsType<mainUIManager>(SingletonBehaviour<UIController>.instance.uiManager);
        Assert.Equal("z1", SingletonBehaviour<HttpWrapper>.instance.serverDbName);
        Assert.Equal("Tester", Label("ui_win_main/Player/NickName"));
        Assert.Equal("3", Label("ui_win_main/Player/Level"));
        Assert.Equal("1500", Label("ui_win_main/Silver/Label"));
        Assert.Equal("7", Label("ui_win_main/Gold/Label"));
        Assert.Equal("9", Label("ui_win_main/Power/Label"));
        // Both heroes of the formation stand in front of the backdrop.
        Assert.NotNull(GameObject.Find("wujiang_zhangfei"));
        Assert.NotNull(GameObject.Find("wujiang_guanyu"));
        Assert.True(GameObject.Find("scene_dljm").activeInHierarchy);
        // The main window starts the pending-order check; the server answers unpaid.
        lock (served) Assert.Contains("200 checkOrder er dr", served);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TenZonesFillOnePageOfTheZoneList()
    {
        Answer("u9Login", "{\"type\": \"UserLoginResponse\", \"obj\": {\"playerId\": \"7\", \"zones\": ["
            + string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, 10), i => "{\"name\": \"z" + i + "\", \"chName\": \"" + i + "区\", \"status\": 1, \"zoneId\": " + i + "}")) + "]}}");
        LogIn();
        Assert.True(Click("Zone/zoneName"));
        Engine.Step();
        // Ten zones give one page tab in AllZone and ten cards in RightZone.
        Assert.Equal(1, GameObject.Find("Zones/AllZone").transform.childCount);
        Assert.Equal(10, GameObject.Find("Zones/RightZone").transform.childCount);
    }

    [Fact]
    public void ASwipeOnTheStartWindowShowsTheOtherHero()
    {
        LogIn();
        // Only a change of name is checked, not which hero is shown.
        string shown = Label("ui_win_start/NameLabel");

        Assert.True(UICamera.Drag(GameObject.Find("ui_win_start/FingerMove"), new Vector2(-120, 0)));
        Engine.Step();

        Assert.NotEqual(shown, Label("ui_win_start/NameLabel"));
    }

    [Fact]
    public void TheAccountPanelWarnsOfAnEmptyOrInvalidAccountAndADirtyName()
    {
        LogIn();
        Assert.True(Click("Zone/Account"));

        // With an empty account the first check fails. Each alert is confirmed before the next
        // step, so its label is read afresh.
        Assert.True(Click("Login/Login"));
        Assert.Equal("请输入账号", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));

        // The space in the account breaks the letters, digits and underscore rule.
        Type("Login/Account", "zhao yun");
        Type("Login/Password", "secret");
        Assert.True(Click("Login/Login"));
        Assert.Equal("账号只能由字母、数字和下划线组成", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Sure"));

        // Registering: the name passes the validator but holds a word of the dirtyWords table.
        Assert.True(Click("Login/Register"));
        Type("Register/Account", "admin2");
        Type("Register/Password", "secret");
        Type("Register/RePassword", "secret");
        Assert.True(Click("Register/RegBtn"));
        Assert.Equal("名字含有不允许使用的文字", Label("alertview/Window/Content"));
    }

    [Fact]
    public void ANewPlayerIsTakenToTheNicknameWindowWithARandomName()
    {
        Answer("doChooseZone", "{\"type\": \"LoginZoneResponse\", \"obj\": {\"needNickName\": true}}");
        LogIn();

        Assert.True(Click("Zone/gotoGame"));
        Engine.Run(1f);

        Assert.IsType<nicknameUIManager>(SingletonBehaviour<UIController>.instance.uiManager);
        string name = Label("ui_win_nickname/NickName");
        string[] first = File.ReadAllLines(Path.Combine(RepoRoot, "Assets", "Resources", "Others", "Names", "name1.txt"));
        // The random name must begin with a line of name1.txt and be longer than that line, so a
        // second part has been appended to it.
        Assert.Contains(first, part => name.StartsWith(part) && name.Length > part.Length);
    }
}
