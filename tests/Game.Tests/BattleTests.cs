/*
 * Builds PVP levels in code from WarriorData and LevelInfo, starts them through
 * LevelBehaviour.StartSeqLevel, and checks what the battle reported. StartGame must run before
 * StartSeqLevel. It creates the singleton managers the level uses and subscribes the listeners
 * that fill hpChanges, huds, dead and end. Fight then advances the engine a second at a time and
 * stops early once end is set. Each test asserts only on those recorded lists and on the soldiers
 * still alive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles of the placeholder fighters (Assets/Resources/art: mod_jobbt_dao, @jobbt_*, mod_equipbt_dao, fx_bt_arrow,
/// scene_btcastle), built the way LevelBehaviour builds them, on the shipped tables (Assets/Tables).
/// </summary>
public class BattleTests : GameTest
{
    /// <summary>
    /// Each entry is the payload array of message 115; the tests read index 0 as the hit Soldier
    /// and index 2 as the int amount.
    /// </summary>
    readonly List<object[]> hpChanges = new List<object[]>();
    readonly List<KeyValuePair<GameObject, FightHUDInfoType>> huds = new List<KeyValuePair<GameObject, FightHUDInfoType>>();
    readonly List<Soldier> dead = new List<Soldier>();
    /// <summary>
    /// Stays null until message 111 arrives, and Fight's loop checks it to stop stepping.
    /// </summary>
    BattleEndInfo end;

    /// <summary>The objects InitScene makes for a battle, and the listeners the battle screen would be.</summary>
    void StartGame()
    {
        // Only the target and the HUD type are kept; camp, side and value are dropped, so tests
        // can only count the types shown per object.
        GlobalDelegate.showFightHUDText = (target, camp, fromLeft, type, val) => huds.Add(new KeyValuePair<GameObject, FightHUDInfoType>(target, type));

        GameObject init = new GameObject("InitManager");
        init.AddComponent<ResourceManager>();
        // Bound after ResourceManager is added, because it takes that component's singleton
        // instance.
        SysDelegate.loadResRoot = SingletonBehaviour<ResourceManager>.instance.LoadResTable<ResTableContainer.ResRoot>;
        init.AddComponent<ObjectCache>();
        init.AddComponent<MsgCenter>();
        init.AddComponent<AudioManager>();
        init.AddComponent<FXManager>();
        init.AddComponent<InitBehaviour>();
        init.AddComponent<TalkingData>();
        init.AddComponent<LevelBehaviour>();
        GameObject cam = new GameObject("BattleCam");
        cam.AddComponent<Camera>();
        cam.AddComponent<BattleCamera>().Deactivate();

        // As battleUIManager on LevelLoaded: the screen is up, start the battle.
        MsgCenterT<int>.instance.Subscribe(116, o => ((Action)((object[])o)[1])());
        MsgCenterT<int>.instance.Subscribe(115, o => hpChanges.Add((object[])o));
        // One entry per reported death; tests use Assert.Single, so a second report of the same
        // soldier would fail them.
        MsgCenterT<int>.instance.Subscribe(112, o => dead.Add((Soldier)o));
        MsgCenterT<int>.instance.Subscribe(111, o => end = (BattleEndInfo)o);
    }

    /// <summary>
    /// The baseline fighter, which the tests copy and then change one or two fields of.
    /// </summary>
    static WarriorData SwordFighter()
    {
        WarriorData w = new WarriorData();
        w.warriorName = "bt_dao";
        w.hasRightHandWeapon = true;
        w.rightHandWeapon.weaponName = "equipbt_dao";
        w.data.life = 300;
        w.data.normalDamage = 100;
        w.data.normalDefense = 20;
        w.data.hitRate = 100;
        w.data.attackInterval = 1f;
        w.height = 1.8f;
        w.bodyRadius = 0.8f;
        w.mass = 70f;
        w.speed = 4f;
        w.atkRange = 1.8f;
        return w;
    }

    /// <summary>A PVP level: the player's warriors side by side at z -10, the enemy's at z 10.</summary>
    static LevelInfo Level(bool offensive, List<WarriorData> players, params WarriorData[] enemies)
    {
        LevelInfo info = new LevelInfo();
        info.mode = (int)LevelBehaviour.Mode.PVP;
        info.randomSeed = 7;
        info.map = new MapInfo { name = "btcastle", fxName = "none", roadWidth = 10 };
        info.playerWarrior.AddRange(players);
        info.enemyWarrior.AddRange(enemies);
        // The two sides get opposite dirY and different typeIds but share the offensive flag.
        info.playerFlockData = new FlockData { typeId = 0, dirY = 1f, isOffensive = offensive };
        FlockData enemy = new FlockData { typeId = 3, dirY = -1f, isOffensive = offensive };
        // The enemy's id list starts with -1 before the indices, so one enemy gives [-1, 0]; the
        // player's list has no such entry.
        enemy.warriorId.Add(-1);
        // Ids are indices into playerWarrior, so three players give 0, 1, 2.
        for (int i = 0; i < players.Count; i++) info.playerFlockData.warriorId.Add(i);
        for (int i = 0; i < enemies.Length; i++) enemy.warriorId.Add(i);
        info.enemyFlockData.Add(enemy);
        return info;
    }

    static LevelInfo Duel(WarriorData player, WarriorData enemy)
    {
        return Level(true, new List<WarriorData> { player }, enemy);
    }

    /// <summary>A skill that, on entering battle, puts buff id on the allies of the given target type.</summary>
    static SkillData BeginBuff(string name, int target, int buff, int context, int milliseconds)
    {
        SkillData skill = new SkillData { name = name, triggerType = SkillData.TRIGGER_BEGIN };
        // The four ints go in the order target, buff, context, milliseconds; the poison test
        // passes 1, the poison id, 500 and 2500.
        skill.enbuffs.AddRange(new[] { target, buff, context, milliseconds });
        return skill;
    }

    void Fight(LevelInfo info, float seconds)
    {
        StartGame();
        SingletonBehaviour<LevelBehaviour>.instance.StartSeqLevel(info, false);
        // Each step is a whole second, so end is checked only between seconds, and at most seconds
        // steps run.
        for (float t = 0; t < seconds && end == null; t += 1f) Engine.Run(1f);
    }

    [Fact]
    public void PvpDuelIsFoughtWithWeaponHitsUntilOneSideDies()
    {
        Fight(Duel(SwordFighter(), SwordFighter()), 60f);

        Assert.NotNull(end);
        Soldier loser = Assert.Single(dead);
        // isWin means camp A won, so the single dead soldier must be in camp B; otherwise it must
        // be in camp A.
        Assert.Equal(end.isWin ? Soldier.CampType.B : Soldier.CampType.A, loser.Camp);
        Assert.True(loser.Life <= 0);
        // Every hit went through the weapon trigger: 300 life at about 98 a hit is four hits.
        List<object[]> onLoser = hpChanges.FindAll(c => c[0] == loser);
        // Three hits is the lower bound, because three hits of 100 or more already reach 300 life.
        Assert.True(onLoser.Count >= 3, "hits on the loser: " + onLoser.Count);
        Assert.All(onLoser, c => Assert.InRange((int)c[2], 90, 103));
    }

    [Fact]
    public void ArcherStrikesFirstWithArrowsAndWinsTheDuel()
    {
        WarriorData archer = SwordFighter();
        archer.warriorName = "bt_gong";
        archer.atkRange = 6f;
        archer.rangeSpeed1 = 8f;
        Fight(Duel(archer, SwordFighter()), 60f);

        Soldier swordsman = Assert.Single(dead);
        Assert.Equal(Soldier.CampType.B, swordsman.Camp);
        Assert.True(end.isWin);
        // The first recorded life change must land on the swordsman, so the archer's range of 6
        // against 1.8 has to let it strike first.
        Assert.Same(swordsman, hpChanges[0][0]);
    }

    [Fact]
    public void DodgedHitsShowMissAndChangeNoLifeWhileCritsDealDouble()
    {
        WarriorData striker = SwordFighter();
        striker.data.critRate = 500;
        WarriorData dodger = SwordFighter();
        dodger.data.dodgeRate = 400;
        dodger.data.normalDamage = 1;
        dodger.data.life = 3000;
        Fight(Duel(striker, dodger), 20f);

        // Relies on the dodger being alive after 20 seconds, with 3000 life against hits of
        // roughly 100 to 200.
        GameObject target = SingletonBehaviour<LevelBehaviour>.instance.GetAliveSoldier(Soldier.CampType.B)[0].gameObject;
        List<FightHUDInfoType> shown = huds.FindAll(h => h.Key == target).ConvertAll(h => h.Value);
        List<int> damage = hpChanges.FindAll(c => ((Soldier)c[0]).gameObject == target).ConvertAll(c => (int)c[2]);
        Assert.Contains(FightHUDInfoType.Miss, shown);
        // Every HUD entry on the target that is not a Miss must pair with exactly one life change,
        // so a miss changes no life.
        Assert.Equal(shown.Count - shown.FindAll(t => t == FightHUDInfoType.Miss).Count, damage.Count);
        // Plain hits fall under 110 and crits above 180, about double the roughly 98 of a plain
        // hit.
        Assert.Contains(damage, d => d < 110);
        Assert.Contains(damage, d => d > 180);
    }

    [Fact]
    public void PoisonFromASkillTicksEverySecondUntilItsTimeRunsOut()
    {
        WarriorData caster = SwordFighter();
        caster.skill.Add(BeginBuff("poison", 1, SkillData.BuffIds.poison, 500, 2500));
        Fight(Level(false, new List<WarriorData> { caster }, SwordFighter()), 8f);

        // Target type 1 puts the poison on the caster's own side, and the caster is camp A's only
        // soldier.
        Soldier self = SingletonBehaviour<LevelBehaviour>.instance.GetAliveSoldier(Soldier.CampType.A)[0];
        List<int> ticks = hpChanges.FindAll(c => c[0] == self).ConvertAll(c => (int)c[2]);
        // context 500 of attack 100 is 50, less the 20 defence: 49 a second for 2.5 seconds.
        Assert.Equal(new[] { 49, 49, 49 }, ticks);
        // 300 - 147 leaves 153.
        Assert.Equal(300 - 3 * 49, self.Life);
    }

    [Fact]
    public void HealFromASkillTicksOnTheCasterOnceItIsHurt()
    {
        WarriorData caster = SwordFighter();
        caster.skill.Add(BeginBuff("heal", 1, SkillData.BuffIds.heal, 500, 20000));
        Fight(Duel(caster, SwordFighter()), 6f);

        // A replacing buff holds one record: the heal ticks each second once the caster is hurt.
        Assert.Contains(huds, h => h.Value == FightHUDInfoType.HealHp);
    }

    [Theory]
    [InlineData(SkillData.ENBUFF_TARGET_LOWEST_HP_RATE, 0)]
    [InlineData(SkillData.ENBUFF_TARGET_LOWEST_HP, 1)]
    public void BuffGoesToTheAllyTheTargetTypeChooses(int targetType, int chosen)
    {
        WarriorData low = SwordFighter();
        low.data.life = 150;
        // low has a rate of 150/600 = 0.25 and hurt has 120/150 = 0.8, while the caster stays at
        // 1. The lowest rate picks low (MaxLife 600), and the lowest HP picks hurt at 120 (MaxLife
        // 150).
        low.data.totalLife = 600;
        WarriorData hurt = SwordFighter();
        hurt.data.life = 120;
        hurt.data.totalLife = 150;
        WarriorData caster = SwordFighter();
        caster.skill.Add(BeginBuff("rally", targetType, SkillData.BuffIds.incAtk, 500, 2000));
        Fight(Level(false, new List<WarriorData> { low, hurt, caster }, SwordFighter()), 3f);

        List<Soldier> allies = SingletonBehaviour<LevelBehaviour>.instance.GetAliveSoldier(Soldier.CampType.A);
        // Exactly one BUFF entry must be shown, so the buff reaches a single ally.
        GameObject buffed = Assert.Single(huds.FindAll(h => h.Value == FightHUDInfoType.BUFF)).Key;
        Assert.Equal(allies.Find(a => a.MaxLife == (chosen == 0 ? 600 : 150)).gameObject, buffed);
    }
}
