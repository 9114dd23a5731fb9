using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles of the placeholder sword fighter (Assets/Resources/art: mod_jobbt_dao, @jobbt_*, mod_equipbt_dao,
/// scene_btcastle), built the way LevelBehaviour builds them; the tables are made here.
/// </summary>
public class BattleTests : GameTest
{
    const string States = "s0,s1,s2,s3,s4,s5,s6,s7,s8,s9,s10,s11,s12,s13,s14,s15,s16";

    static readonly Dictionary<string, string> tables = new Dictionary<string, string>
    {
        { "actor", "actorName,job,modName\nbt_dao,jobbt,dao\n" },
        { "actor_mod", "modFullName,allMatFullName,headMatFullName,bodyMatFullName\nmod_jobbt_dao,mat_bt_dao,,\n" },
        { "actor_res", "actorName,fx0,fx1,fx2,fx16\n" },
        { "job", "jobName,range1StartF,range3StartF,melee1StartF,melee1EndF\njobbt,0,0,6,18\n" },
        { "jobbt_state", "state," + States + "\n" +
            "actionFullName,jobbt_atk,jobbt_atk,jobbt_atk,jobbt_hit,jobbt_stand,jobbt_stand,jobbt_stand,jobbt_stand,jobbt_die,jobbt_stand,jobbt_stand,jobbt_stand,jobbt_win,jobbt_run,jobbt_stand,jobbt_die,jobbt_atk\n" +
            "fxFullName,,,,,,,,,,,,,,,,,\nsoundFullName,,,,,,,,,,,,,,,,,\nsoundDelaySec,,,,,,,,,,,,,,,,,\n" },
        { "sound_state", "actorFullName,c0,d0,c1,d1,c2,d2,c16,d16,a0,t0,a1,t1,a2,t2,a3,t3\n" },
        { "dub_res", "actorFullName,c1,d1\n" },
        { "wujiangfx", "wujiang,head,chest,shoulderL,shoulderR,waist,forearmL,forearmR\n" },
        { "equip_mod", "equipFullName,modFullName,matFullName,fxName\nequipbt_dao,mod_equipbt_dao,,\n" },
        { "skill_res", "skillFullName,prepareActionFullName\n" },
        { "skill_buff_res", "buffId,fxFullName,posId,tip\n" },
        { "spec_fx_res", "id,fxFullName\n0,\n1,\n2,\n3,\n4,\n5,\n6,\n7,\n8,\n9,\n10,\n" },
        { "scene_fx", "fxName,fx1,fx2\n" },
        { "gameover", "name,beginSlowF\n" },
        { "cam_rotation", "levelMode,minX,minY,maxX,maxY,tweenType\n" },
    };

    readonly List<object[]> hpChanges = new List<object[]>();
    readonly List<Soldier> dead = new List<Soldier>();
    BattleEndInfo end;

    /// <summary>A CSV table as ResTableContainer holds it: one ResItem per column, first column the row key.</summary>
    static ResTableContainer.ResFile Table(string csv)
    {
        List<string[]> rows = new List<string[]>();
        foreach (string line in csv.Split('\n'))
            if (line.Length > 0) rows.Add(line.Split(','));
        ResTableContainer.ResFile file = new ResTableContainer.ResFile();
        for (int c = 0; c < rows[0].Length; c++)
        {
            ResTableContainer.ResItem column = new ResTableContainer.ResItem { name = rows[0][c] };
            for (int r = 1; r < rows.Count; r++) column.values.Add(c < rows[r].Length ? rows[r][c] : "");
            file.items.Add(column);
        }
        return file;
    }

    /// <summary>The objects InitScene makes for a battle, and the listeners the battle screen would be.</summary>
    void StartGame()
    {
        ResTableContainer.ResRoot root = new ResTableContainer.ResRoot();
        foreach (KeyValuePair<string, string> t in tables)
        {
            root.tableNames.Add(t.Key);
            root.tableFile.Add(Table(t.Value));
        }
        SysDelegate.loadResRoot = (name, decode) => root;
        ResTableContainer.Reset();
        ResTableContainer.Init();
        GlobalDelegate.showFightHUDText = (target, camp, fromLeft, type, val) => { };

        GameObject init = new GameObject("InitManager");
        init.AddComponent<ResourceManager>();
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
        MsgCenterT<int>.instance.Subscribe(112, o => dead.Add((Soldier)o));
        MsgCenterT<int>.instance.Subscribe(111, o => end = (BattleEndInfo)o);
    }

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

    static LevelInfo Duel()
    {
        LevelInfo info = new LevelInfo();
        info.mode = (int)LevelBehaviour.Mode.PVP;
        info.randomSeed = 7;
        info.map = new MapInfo { name = "btcastle", fxName = "none", roadWidth = 10 };
        info.playerWarrior.Add(SwordFighter());
        info.enemyWarrior.Add(SwordFighter());
        info.playerFlockData = new FlockData { typeId = 0, dirY = 1f, isOffensive = true };
        info.playerFlockData.warriorId.Add(0);
        FlockData enemy = new FlockData { typeId = 3, dirY = -1f, isOffensive = true };
        enemy.warriorId.Add(-1);
        enemy.warriorId.Add(0);
        info.enemyFlockData.Add(enemy);
        return info;
    }

    [Fact]
    public void PvpDuelIsFoughtWithWeaponHitsUntilOneSideDies()
    {
        StartGame();
        SingletonBehaviour<LevelBehaviour>.instance.StartSeqLevel(Duel(), false);
        for (int i = 0; i < 60 && end == null; i++) Engine.Run(1f);

        Assert.NotNull(end);
        Soldier loser = Assert.Single(dead);
        Assert.Equal(end.isWin ? Soldier.CampType.B : Soldier.CampType.A, loser.MyCampType);
        Assert.True(loser.Life <= 0);
        // Every hit went through the weapon trigger: 300 life at about 98 a hit is four hits.
        List<object[]> onLoser = hpChanges.FindAll(c => c[0] == loser);
        Assert.True(onLoser.Count >= 3, "hits on the loser: " + onLoser.Count);
        Assert.All(onLoser, c => Assert.InRange((int)c[2], 90, 103));
    }
}
