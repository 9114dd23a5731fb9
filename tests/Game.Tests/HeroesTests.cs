/*
 * Drives the hero screens through the shared GameTest helpers. Each test enters the main window,
 * optionally editing the server's answers in the callback handed to EnterMain. It clicks UI paths,
 * advances engine time with Engine.Run so answers and animations settle, and then asserts on
 * labels, found objects and how often an endpoint was served. OpenHeroes is the common way in,
 * Swipe moves between heroes of the formation, and Sent reads the Served log. Sent is what proves
 * that a disabled button or an empty stock sent nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hero screens on the shipped files: the detail window from the main window's WuJiang button, its sub-panels
/// (level, star, weapon, equipment, skill, fight souls), soul hunting and the drop guide.
/// </summary>
public class HeroesTests : GameTest
{
    /// <summary>
    /// Enters the main window with the optional server edit, taps the WuJiang button and lets two
    /// seconds run. The type check stops the test early if the detail window did not become the
    /// current window, so later label lookups never run against the main window.
    /// </summary>
    void OpenHeroes(System.Action change = null)
    {
        EnterMain(change);
        Assert.True(Click("BottomList/WuJiang"));
        Engine.Run(2f);
        Assert.IsType<wujiangdetailUIManager>(Window);
    }

    /// <summary>
    /// The drag must land on the detail background, or Assert.True fails. The tests use a negative
    /// dx to reach the hero after the current one in the fight-sorted list and a positive dx to
    /// reach the one before. One second is then run so the new hero is shown.
    /// </summary>
    static void Swipe(float dx)
    {
        Assert.True(UICamera.Drag(GameObject.Find("ui_win_wujiangdetail/Background"), new Vector2(dx, 0)));
        Engine.Run(1f);
    }

    /// <summary>
    /// Counts served lines of the form "200 &lt;url&gt; ...". The space after the url keeps one
    /// endpoint from also counting another whose name only begins with it. The list is read under
    /// the same lock the server log holds when it adds to Served.
    /// </summary>
    int Sent(string url)
    {
        lock (Served) return Served.Count(l => l.StartsWith("200 " + url + " "));
    }

    [Fact]
    public void AtTheEquipmentCapTheCurrentValuesStayAndOnlyTheNextLevelsHide()
    {
        // The edit drops maxEquipLevel in the main sync from 80 to 5, so the shipped equipment
        // already stands at the cap when the panel opens.
        OpenHeroes(() => Change("syncMainInfo", "\"maxEquipLevel\": 80", "\"maxEquipLevel\": 5"));
        Assert.True(Click("BtnWindow/Equipup"));
        Assert.NotNull(GameObject.Find("ui_win_equipupgrade/Main/Window/BeforeVal"));
        Assert.Null(GameObject.Find("ui_win_equipupgrade/Main/Window/AfterProp"));
        Assert.NotNull(GameObject.Find("ui_win_equipupgrade/Main/Window/MaxHint"));
    }

    [Fact]
    public void TheDetailOpensOnTheFirstHeroOfTheFormationAndSwipesToTheOther()
    {
        OpenHeroes();
        // The first hero shown is Zhang Fei although Guan Yu out-fights him, so the opening hero
        // follows the formation while swiping follows the sorted list.
        Assert.Equal("张飞", Label("Detail/Name"));
        Assert.Equal("Lv.11", Label("Detail/Level"));
        Assert.Equal("前排", Label("Detail/Pos"));
        Assert.Equal("300/1000", Label("Detail/Exp/Label"));
        // The shown hero's model carries his weapon on the right prop bone, and only that hero's
        // model exists. Guan Yu's model is absent here and Zhang Fei's is absent after the swipes.
        Assert.NotNull(GameObject.Find("mod_job1_zhangfei/Bip01/PropR/mod_equip2_10_1"));
        Assert.Null(GameObject.Find("mod_job2_guanyu"));
        // The list is sorted by fight: Guan Yu (1650) stands before Zhang Fei (1500), Huang Zhong (700) after him.
        Swipe(-100);
        Assert.Equal("黄忠", Label("Detail/Name"));
        // Two swipes back from Huang Zhong: the first returns to Zhang Fei, the second reaches
        // Guan Yu at the head of the list.
        Swipe(100);
        Swipe(100);
        Assert.Equal("关羽", Label("Detail/Name"));
        Assert.Equal("1650", Label("Detail/Fight"));
        Assert.NotNull(GameObject.Find("mod_job2_guanyu/Bip01/PropR/mod_equip1_10_1"));
        Assert.Null(GameObject.Find("mod_job1_zhangfei"));
        // The talent sprite is read after the swipe, so it checks the mark set for the hero now
        // shown.
        Assert.Equal("ui_com_biaozhi2", GameObject.Find("Detail/Talent").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void APotionLevelsTheHeroUpByTheAnswerAndNoneLeftSendsNothing()
    {
        OpenHeroes();
        Assert.True(Click("BtnWindow/Levelup"));
        // The stock of experience potions starts at one, so a single use both levels the hero and
        // empties the stock.
        Assert.Equal("x1", Label("ui_item_exp/Num"));
        Assert.True(Click("ui_item_exp/Icon"));
        Engine.Run(2f);
        // The figures come from the server's answer. From Lv.11 at 300/1000 it becomes Lv.12 at
        // 100/1100, with fight 1650.
        Assert.Equal("Lv.12", Label("Detail/Level"));
        Assert.Equal("100/1100", Label("Detail/Exp/Label"));
        Assert.Equal("1650", Label("Detail/Fight"));

        // The answer spent the last potion: its count is gone, its button to the drop guide shows, a touch sends nothing.
        Assert.Null(GameObject.Find("ui_item_exp/Num"));
        Assert.NotNull(GameObject.Find("ui_item_exp/Add"));
        Assert.True(Click("ui_item_exp/Icon"));
        Engine.Run(1f);
        // One request in all: the first touch went out and the touch on the empty stock did not.
        Assert.Equal(1, Sent("WuJiangLevelup"));
    }

    [Fact]
    public void StarupIsSentOnlyOnceTheHeroHasTheSoulsForTheNextStar()
    {
        OpenHeroes();
        // From Zhang Fei a positive swipe reaches Guan Yu, the hero before him.
        Swipe(100);
        Assert.True(Click("BtnWindow/Starup"));
        // Guan Yu has 4 souls of 10: the button takes no touch and nothing is sent.
        Assert.Equal("4/10", Label("ui_win_starup/Main/Mat/Souls"));
        Assert.False(Click("ui_win_starup/Main/Starup"));

        // Back to Zhang Fei, 12 of 10: the open panel follows the hero and the star-up goes out.
        Swipe(-100);
        Assert.Equal("12/10", Label("ui_win_starup/Main/Mat/Souls"));
        Assert.True(Click("ui_win_starup/Main/Starup"));
        Engine.Run(3f);
        Assert.Equal(1, Sent("WuJiangBreakup"));
        Assert.NotNull(GameObject.Find("Detail/Stars/Star2"));
        // The counter is refreshed from the answer: 12 souls less the 10 spent leaves 2, against
        // the 20 the next star needs.
        Assert.Equal("2/20", Label("ui_win_starup/Main/Mat/Souls"));
        Assert.Equal("1560", Label("ui_win_starup/Main/Before/Life"));
    }

    [Fact]
    public void WeaponEquipmentAndSkillUpgradesShowTheAnswersAndTheMaterialsLeft()
    {
        OpenHeroes();
        Assert.True(Click("BtnWindow/Breakup"));
        // Counts use NGUI colour markup: [00ff00] when the owned count covers the need (3 of 2
        // here), [ff0000] when it does not. [-] closes the colour.
        Assert.Equal("[00ff00]3/2[-]", Label("Mat/Mat1/Num"));
        Assert.True(Click("ui_win_weaponupgrade/Main/Mat/Breakup"));
        Engine.Run(3f);
        Assert.Equal("150", Label("ui_win_weaponupgrade/Main/Window/BeforeVal/Life"));
        // Both materials were spent: the counts turn red and the button takes no touch.
        Assert.Equal("[ff0000]0/1[-]", Label("Mat/Mat2/Num"));
        Assert.False(Click("ui_win_weaponupgrade/Main/Mat/Breakup"));
        Assert.True(Click("ui_win_weaponupgrade/Main/Close"));

        Assert.True(Click("BtnWindow/Equipup"));
        Assert.True(Click("ui_win_equipupgrade/Main/Levelup"));
        Engine.Run(3f);
        // The selected piece moves from Lv.5 to Lv.6 and silver reads 35500. The Cloth tab then
        // shows its piece still at Lv.5, so the upgrade touched only the selected piece.
        Assert.Equal("Lv.6", Label("ui_win_equipupgrade/Main/Window/BeforeObj/Item/Title"));
        Assert.Equal("35500", Label("topwindow/Silver/Label"));
        Assert.True(Click("Tabs/Cloth"));
        Assert.Equal("Lv.5", Label("ui_win_equipupgrade/Main/Window/BeforeObj/Item/Title"));
        Assert.True(Click("ui_win_equipupgrade/Main/Close"));

        Assert.True(Click("BtnWindow/Skillup"));
        Assert.Equal("一级：震慑周围敌人1秒", Label("Window/From/Desp"));
        Assert.True(Click("ui_win_skillupgrade/Main/Mat/Levelup"));
        Engine.Run(2f);
        // The description text changes level only after the server's answer.
        Assert.Equal("二级：震慑周围敌人2秒", Label("Window/From/Desp"));
        Assert.Equal("[00ff00]1/1[-]", Label("ui_win_skillupgrade/Main/Mat/Num"));
        // Each of the three upgrades went out exactly once, so a repeated or missing request
        // changes the array.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Sent("WeaponBreakup"), Sent("LevelupEquip"), Sent("SkillLevelup") });
    }

    [Fact]
    public void ASlotEatsTheSelectedSoulsAndAnEmptySlotTakesTheCheckedOne()
    {
        OpenHeroes();
        Assert.True(Click("BtnWindow/FightSoul"));
        // With the soul panel open the crit shows without its soul's +5.
        Assert.Equal("15", Label("Detail/Crit"));
        Assert.Equal("+5", Label("Detail/CritAdd"));
        Assert.True(Click("Soul0/Frame"));
        Engine.Run(1f);
        Assert.IsType<eatsoulUIManager>(Window);
        // Capacity reads souls held out of 99: two before eating, one after.
        Assert.Equal("2/99", Label("ui_win_eatsoul/Capacity"));
        // The slot's soul has 1 star: "select" checks the 1-star soul only, and eating it is sent.
        Assert.False(Click("ui_win_eatsoul/EatBtn"));
        Assert.True(Click("ui_win_eatsoul/SelectBtn"));
        Assert.Equal("吞噬可获得10经验", Label("ui_win_eatsoul/EatExp"));
        Assert.True(Click("ui_win_eatsoul/EatBtn"));
        Engine.Run(1f);
        // The success view shows the slot's soul at its new level after the eat answer.
        Assert.Equal("Lv.2", Label("Success/To/Level2"));
        Assert.Equal("1/99", Label("ui_win_eatsoul/Capacity"));
        Assert.True(Click("ui_win_eatsoul/CloseBtn"));
        Engine.Run(1f);

        Assert.True(Click("Soul1/Frame"));
        Engine.Run(1f);
        // Soul1 is an empty slot. Tapping a soul's LevelBack checks it, and EquipBtn sends it into
        // the slot. The slot then names its type, and the detail shows the +4 dodge it adds.
        Assert.True(Click("ui_item_fightsoul/LevelBack"));
        Assert.True(Click("ui_win_eatsoul/EquipBtn"));
        Engine.Run(1f);
        Assert.Equal("闪避魂", Label("Soul1/Val/Type"));
        Assert.Equal("+4", Label("Detail/DodgeAdd"));
        Assert.Equal(new[] { 1, 1 }, new[] { Sent("EatFightSoul"), Sent("EquipFightSoul") });
    }

    [Fact]
    public void HuntingWithGoldOrSilverChecksTheMoneyAndTheSoulGoesToTheBag()
    {
        // Soul hunting is opened from the main window's bottom-right list, not from the hero
        // detail.
        EnterMain();
        Assert.True(Click("BottomRightList/HuntSoul"));
        Engine.Run(2f);
        Assert.True(Click("Hunt/huntsoul"));
        Engine.Run(2f);
        Assert.Equal("攻击魂", Label("One/Name"));
        // One gold hunt leaves 420 gold, the figure the ten-hunt cost is then checked against.
        Assert.Equal("420", Label("topwindow/Gold/Label"));
        Assert.True(Click("Continue/background"));
        // Ten with gold costs 500 of the 420 left: the buy alert shows, nothing is sent; ten with silver goes out.
        Assert.True(Click("Hunt/huntsoulten"));
        Assert.Equal("元宝不足，是否前往充值？", Label("alertview/Window/Content"));
        Assert.True(Click("alertview/Window/Cancel"));
        Engine.Run(1f);
        Assert.True(Click("Hunt/silverhuntsoulten"));
        Engine.Run(2f);
        // After the silver ten, the continue button offers ten more hunts rather than one.
        Assert.Equal("再猎十次", Label("Continue/huntagain/Label"));
        // Two hunts reached the server, the single gold one and the silver ten. The gold ten
        // refused for money is not among them.
        Assert.Equal(2, Sent("DoHuntSoul"));
        Assert.Equal(3, SingletonBehaviour<HttpWrapper>.instance.FightSoulCount());

        // Equipping from the hunt result leads back to the hero detail, where an empty slot
        // invites the player to equip.
        Assert.True(Click("Continue/equipsoul"));
        Engine.Run(3f);
        Assert.IsType<wujiangdetailUIManager>(Window);
        Assert.Equal("点击装备战魂", Label("Soul1/Hint"));
    }

    [Fact]
    public void TenSoulsFillTheTenSlots()
    {
        // The hunt answer is replaced by ten items named fightsoul_(i % 5 + 1)_1. For i = 1..10
        // that gives types 2,3,4,5,1,2,3,4,5,1, so the first slot holds type 2 and the tenth type
        // 1, which is why their names differ.
        EnterMain(() => Answer("DoHuntSoul", "{\"type\":\"HuntSoulResp\",\"obj\":{\"type\":1,\"items\":["
            + string.Join(",", Enumerable.Range(1, 10).Select(i => "{\"name\":\"fightsoul_" + (i % 5 + 1) + "_1\",\"count\":1}"))
            + "],\"playerInfo\":{\"nickName\":\"赵云\",\"Level\":12,\"silver\":6000}}}"));
        Assert.True(Click("BottomRightList/HuntSoul"));
        Engine.Run(2f);
        Assert.True(Click("Hunt/silverhuntsoulten"));
        Engine.Run(3f);
        // With ten items the single-result name is absent and the ten-slot grid is filled instead.
        Assert.Null(GameObject.Find("ui_win_huntsoul/One/Name"));
        Assert.Equal("生命魂", Label("Ten/Soul1/Name"));
        Assert.Equal("暴击魂", Label("Ten/Soul10/Name"));
    }

    [Fact]
    public void TheDropGuideOfAMissingPotionSweepsItsThreeStarStage()
    {
        OpenHeroes();
        Assert.True(Click("BtnWindow/Levelup"));
        Assert.True(Click("ui_item_exp/Icon"));
        Engine.Run(2f);
        // Using the last potion first is what brings up the Add button that leads into the drop
        // guide.
        Assert.True(Click("ui_item_exp/Add"));
        Engine.Run(2f);
        Assert.IsType<dropguideUIManager>(Window);
        Assert.Equal("经验丹", Label("Main/Title"));
        // The first reachable source opens by itself; the locked arena is listed in grey.
        Assert.Equal("涿郡起兵", Label("ui_win_dropguide/Detail/XiaoGuanTitle"));
        // Grid child 1 is the second source. A locked one has its title wrapped in grey colour
        // markup.
        Assert.Equal("[bbbcc0]【擂台】[-]", GameObject.Find("Main/List/Grid").transform.GetChild(1).Find("Title").GetComponent<UILabel>().text);

        Assert.True(Click("ui_win_dropguide/Detail/SaoDang"));
        Engine.Run(2f);
        Assert.IsType<dropguidesaodangUIManager>(Window);
        // Five sweeps left, one sweep token, 80 power at 6 a sweep: one.
        Assert.Equal("扫荡1次", Label("SaoDang10/Title"));
        Assert.True(Click("ui_win_dropguidesaodang/SaoDang"));
        Engine.Run(2f);
        // After the one sweep the result shows 60 exp and one item, and the count of sweeps left
        // drops to zero.
        Assert.Equal("60", Label("Add/Exp"));
        Assert.Equal("1", Label("ui_win_battleend_itemContent/Count"));
        Assert.Equal("扫荡0次", Label("SaoDang10/Title"));
        Assert.Equal(1, Sent("PVESaoDang"));
    }

    [Fact]
    public void TheDropGuidesLastSweepOfAStageShowsTheResetEvenAfterTheTopBarRefreshes()
    {
        // The edit sets leaveCount in the sweep answer to 0, so this sweep is the stage's last.
        // The sweep window must then show Reset in place of the sweep button.
        OpenHeroes(() => Change("PVESaoDang", "\"needPower\": 6, \"leaveCount\": 2", "\"needPower\": 6, \"leaveCount\": 0"));
        Assert.True(Click("BtnWindow/Levelup"));
        Assert.True(Click("ui_item_exp/Icon"));
        Engine.Run(2f);
        Assert.True(Click("ui_item_exp/Add"));
        Engine.Run(2f);
        Assert.True(Click("ui_win_dropguide/Detail/SaoDang"));
        Engine.Run(2f);
        Assert.True(Click("ui_win_dropguidesaodang/SaoDang"));
        Engine.Run(2f);
        Assert.NotNull(GameObject.Find("ui_win_dropguidesaodang/Reset"));
        Assert.Null(GameObject.Find("ui_win_dropguidesaodang/SaoDang"));
    }
}
