using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The stage modes on the shipped files: LieZhuan (a hero's biography stages), HengSao (two sides) and QunXiong (four
/// chapters, a team each), each through the campaign's team, battle and result windows; the activity bar between
/// the activities, the rule view and the sweeps.
/// </summary>
public class StageModesTests : GameTest
{
    static string Float()
    {
        return Label("floatView/Top/Content");
    }

    /// <summary>Touches the object and runs the frames the window it opens needs.</summary>
    static void Go(string path, float seconds = 1f)
    {
        Assert.True(Click(path));
        Engine.Run(seconds);
    }

    static Transform Child(string path, int index)
    {
        return GameObject.Find(path).transform.GetChild(index);
    }

    /// <summary>
    /// Fights the battle the team window starts frame by frame to its result, which must be a win asked of the server
    /// by the mode's start and end urls, showing the silver won.
    /// </summary>
    void FightAndWin(string start, string end, string silver)
    {
        bool? won = null;
        MsgCenterT<int>.instance.Subscribe(111, o => won = ((BattleEndInfo)o).isWin);
        Assert.True(Click("ui_win_pveformation/FightBtn"));
        for (int frame = 0; frame < 30 * 90 && !(Window is battleendUIManager); frame++) Engine.Step();
        Engine.Run(2f);
        Assert.True(won);
        Assert.Contains(Served, l => l.StartsWith("200 " + start + " "));
        Assert.Contains(Served, l => l.StartsWith("200 " + end));
        Assert.Equal(silver, Label("WinWindow/GoldAdd"));
    }

    void OpenLieZhuan()
    {
        EnterMain();
        Go("BottomList/Liezhuan", 2f);
        Assert.IsType<liezhuanUIManager>(Window);
    }

    [Fact]
    public void LieZhuanSwipesBetweenHeroesAndFightsTheChosenStageThroughTheTeamToItsResult()
    {
        OpenLieZhuan();
        // The first hero of the formation, his four stages; the list checks him.
        Assert.Equal("张飞", Label("ui_win_liezhuan/Name"));
        Assert.Equal("虎牢关", Child("XiaoGuanList/Grid", 2).Find("Title").GetComponent<UILabel>().text);
        Assert.Equal("12级开启", Child("XiaoGuanList/Grid", 3).Find("UnlockLevel").GetComponent<UILabel>().text);
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_liezhuan/FingerMove"), new Vector2(-100, 0)));
        Engine.Run(0.5f);
        Assert.Equal("黄忠", Label("ui_win_liezhuan/Name"));
        Assert.Equal("15级开启", Child("XiaoGuanList/Grid", 0).Find("UnlockLevel").GetComponent<UILabel>().text);
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_liezhuan/FingerMove"), new Vector2(100, 0)));
        Engine.Run(0.5f);
        Assert.Equal("张飞", Label("ui_win_liezhuan/Name"));

        Assert.True(UICamera.Click(Child("XiaoGuanList/Grid", 2).Find("Btn").gameObject));
        Engine.Run(1f);
        Assert.Equal("【张飞列传】虎牢关", Label("ui_win_liezhuanxiaoguandetail/DaGuanName"));
        Assert.Equal("3/3", Label("ui_win_liezhuanxiaoguandetail/LeaveCount"));
        Go("ui_win_liezhuanxiaoguandetail/ZhenRong");
        FightAndWin("LieZhuanBattle", "LieZhuanBattleEnd", "x500");

        // Back on the biography: the stage kept its count from the answer, the next one opened.
        Go("WinWindow/Sure", 3f);
        Assert.IsType<liezhuanUIManager>(Window);
        Assert.Equal("2", Child("XiaoGuanList/Grid", 2).Find("Count/LeaveCount").GetComponent<UILabel>().text);
        Assert.True(Child("XiaoGuanList/Grid", 3).Find("Count").gameObject.activeSelf);
    }

    [Fact]
    public void LieZhuanBuysAUsedUpStageBackAndSweepsAThreeStarStage()
    {
        OpenLieZhuan();
        Assert.Equal("重置", Child("XiaoGuanList/Grid", 1).Find("Btn/Label").GetComponent<UILabel>().text);
        Assert.True(UICamera.Click(Child("XiaoGuanList/Grid", 1).Find("Btn").gameObject));
        Assert.Equal("今日还可重置3/3次，是否花费元宝重置挑战次数？", Label("alertview/Window/Content"));
        Go("alertview/Window/Sure", 0.5f);
        Assert.Contains(Served, l => l.StartsWith("200 BuyLieZhuanCount"));
        Assert.Equal("3", Child("XiaoGuanList/Grid", 1).Find("Count/LeaveCount").GetComponent<UILabel>().text);
        Assert.Equal("500", Label("topwindow/Gold/Label"));

        Assert.True(UICamera.Click(Child("XiaoGuanList/Grid", 0).Find("Btn").gameObject));
        Engine.Run(1f);
        Go("ui_win_liezhuanxiaoguandetail/SaoDang");
        Assert.Equal("扫荡1次", Label("ui_win_saodang/SaoDang10/Label"));
        Go("ui_win_saodang/SaoDang");
        Assert.Contains(Served, l => l.StartsWith("200 LieZhuanSaoDang"));
        Assert.Equal("500", Label("ui_win_saodang/Add/MoneyAdd"));
        Assert.Equal("1/3", Label("ui_win_liezhuanxiaoguandetail/LeaveCount"));
        Assert.Equal("68", Label("topwindow/Power/Label"));
    }

    [Fact]
    public void ALockedStageOrChapterShowsItsHintAndOpensNothing()
    {
        // LieZhuan: the stage after an unpassed one, then one above the player's level.
        OpenLieZhuan();
        Assert.True(UICamera.Click(Child("XiaoGuanList/Grid", 3).Find("Btn").gameObject));
        Assert.Equal("请先通过前一关", Float());
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_liezhuan/FingerMove"), new Vector2(-100, 0)));
        Engine.Run(0.5f);
        Assert.True(UICamera.Click(Child("XiaoGuanList/Grid", 0).Find("Btn").gameObject));
        Assert.Equal("15级开启", Float());
        Engine.Run(1f);
        Assert.IsType<liezhuanUIManager>(Window);

        // HengSao: the locked side shows its description and its stages' drops; the stage above the level takes no touch.
        Go("ui_win_liezhuan/CloseBtn", 2f);
        Go("BottomList/HuoDong", 3f);
        Assert.True(Click("ui_win_hengsao/QiXing"));
        Assert.Equal("七星关守军众多，12级开启。", Label("RulePanel/Desc"));
        Assert.Equal("icon_saodangling", GameObject.Find("RulePanel/Drops/Drop3/Logo").GetComponent<UISprite>().spriteName);
        Assert.IsType<hengsaoUIManager>(Window);
        Assert.True(Click("RulePanel/RulerCloseBtn"));
        Go("ui_win_hengsao/ChangBan");
        Assert.Equal("15级开启", Label("XiaoGuan3/LockedTitle"));
        Assert.False(Click("XiaoGuans/XiaoGuan3"));

        // QunXiong, through the activity bar: a locked chapter.
        Go("ui_win_hengsaoxiaoguan/CloseBtn");
        Go("huodongbottom/List/QunXiong", 3f);
        Assert.True(Click("DaGuans/DaGuan2"));
        Assert.Equal("曹魏章节15级开启。", Label("ui_win_qunxiong/RulePanel/Desc"));
        Engine.Run(1f);
        Assert.IsType<qunxiongUIManager>(Window);
    }

    [Fact]
    public void HengSaoShowsItsRulesAndBarFightsAStageToItsResultAndSweepsTheThreeStarOne()
    {
        EnterMain();
        Go("BottomList/HuoDong", 3f);
        Assert.IsType<hengsaoUIManager>(Window);
        // The bar marks this activity; the rule view shows the HengSao rule row.
        Assert.Equal("ui_main_xiatubiao2", GameObject.Find("huodongbottom/List/HengSao/Back").GetComponent<UISprite>().spriteName);
        Go("ui_win_hengsao/Rule", 0.5f);
        Assert.Equal("横扫千军", Label("ui_win_rule/Title1"));
        Assert.True(Click("ui_win_rule/CloseBtn"));
        Assert.Null(GameObject.Find("ui_win_rule/Title1"));

        Go("ui_win_hengsao/ChangBan");
        Assert.Equal("3/3", Label("ui_win_hengsaoxiaoguan/Count"));
        Go("XiaoGuans/XiaoGuan2");
        Assert.Equal("长坂桥", Label("ui_win_hengsaoxiaoguandetail/DaGuanName"));
        Go("ui_win_hengsaoxiaoguandetail/ZhenRong");
        FightAndWin("startHengSao", "HengSaoBattleEnd", "x420");
        Go("WinWindow/Sure", 3f);
        Assert.IsType<hengsaoUIManager>(Window);

        Go("ui_win_hengsao/ChangBan");
        Assert.Equal("2/3", Label("ui_win_hengsaoxiaoguan/Count"));
        Go("XiaoGuans/XiaoGuan1");
        Go("ui_win_hengsaoxiaoguandetail/SaoDang");
        Go("ui_win_saodang/SaoDang");
        Assert.Contains(Served, l => l.StartsWith("200 HengSaoSaoDang"));
        Assert.Equal("400", Label("ui_win_saodang/Add/MoneyAdd"));
        Assert.Equal("0", Label("ui_win_saodang/Saodangling/Count"));
    }

    [Fact]
    public void QunXiongFightsWithTheChaptersTeamOfItsCountryAndKeepsTheTeamItFoughtWith()
    {
        EnterMain();
        Go("BottomList/HuoDong", 3f);
        Go("huodongbottom/List/QunXiong", 3f);
        Assert.IsType<qunxiongUIManager>(Window);
        Assert.Equal("ui_com_shu1", GameObject.Find("DaGuans/DaGuan0/Country").GetComponent<UISprite>().spriteName);
        Go("DaGuans/DaGuan0");
        Go("XiaoGuans/XiaoGuan2");
        // The chapter's own team: 张飞 alone.
        Assert.Equal("1500", Label("ui_win_qunxiongxiaoguandetail/MyFight"));
        Assert.Equal("", Label("Team/WuJiang2/Name"));
        Go("ui_win_qunxiongxiaoguandetail/ZhenRong");
        // Only the chapter's country (蜀) is offered; 关羽 joins.
        Transform list = GameObject.Find("ui_win_pveformation/WuJiangList/Grid").transform;
        Assert.Equal("关羽", list.GetChild(0).Find("Title").GetComponent<UILabel>().text);
        Assert.Equal("黄忠", list.GetChild(1).Find("Title").GetComponent<UILabel>().text);
        Assert.Equal("", list.GetChild(2).Find("Title").GetComponent<UILabel>().text);
        Assert.True(UICamera.Click(list.GetChild(0).gameObject));
        Assert.Equal("3150", Label("ui_win_pveformation/Fight"));
        FightAndWin("startQunXiong", "QunXiongBattleEnd", "x380");

        Go("WinWindow/Sure", 3f);
        Assert.IsType<qunxiongUIManager>(Window);
        Go("DaGuans/DaGuan0");
        Assert.Equal("2/3", Label("ui_win_qunxiongxiaoguan/Count"));
        Go("XiaoGuans/XiaoGuan2");
        Assert.Equal("关羽", Label("Team/WuJiang2/Name"));
        Assert.Equal("3150", Label("ui_win_qunxiongxiaoguandetail/MyFight"));
    }
}
