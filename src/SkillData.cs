/*
 * Defines a skill's serialized configuration and the id tables and predicates that classify it.
 * SkillData holds table-driven fields (lock, scope, trigger, buff lists, flight data) and derives
 * flags from them: which side is targeted, physical versus logical hit detection, and average fly
 * speed. BuffIds names the buff ids, loads a tip per buff from a resource table on first use, and
 * groups ids for the debuff and skill-interrupt checks.
 */
using UnityEngine;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.AdditionalMath;
using ProtoBuf;


public enum SpecialHitType
{
    NO_SPECIAL_HIT = -1,
    SPECIAL_HEAL = 1,
    SPECIAL_POISON = 2,
    SPECIAL_FIRE = 3,
    SPECIAL_FROST = 4,
    SPECIAL_STUN = 5,
    SPECIAL_BLEED = 6,
    SPECIAL_SILENCE = 7,
    SPECIAL_ELETRIC = 8,
    SPECIAL_HIDE = 9,
    SPECIAL_FLEE = 10,
    COUNT = 11,
}

/// <summary>
/// 施放技能的数据
/// 1表格中判断大小多填了一个0.01
/// </summary>
[ProtoContract]
public class SkillData
{
    public const int LOCK_NONE = 1; //对应SkillLockType
    public const int LOCK_LOWEST_HP_PERCENT = 2;
    public const int LOCK_NEAREST_RANGE_FIRST = 3;
    public const int LOCK_NEAREST = 4;
    public const int LOCK_ALL_CENTER = 5;
    public const int LOCK_NOW_TARGET = 6;
    public const int LOCK_RANDOM_ONE = 7;
    public const int LOCK_MOST_DENSE_POS = 8;

    public const int SCOPE_SINGLE = 1;//对应SkillScopeType
    public const int SCOPE_ALL = 2;//无方向
    public const int SCOPE_STATIC_COLLIDER_BOX = 3;//有机关
    public const int SCOPE_MELEE_WEAPON_BOX = 4;//无机关
    public const int SCOPE_PARAM_BOX_LOCAL = 5;//参数大框
    public const int SCOPE_PARAM_BOX_WORLD = 6;//参数大框
    public const int SCOPE_FLY_COLLIDER_BOX = 7;

    public const int FLY_TARGET_PERSON = 1;//朝目标飞
    public const int FLY_TARGET_POS = 2;//朝目标位置飞
    public const int FLY_TARGET_FREE = 3;

    public const int TRIGGER_QI = 1;//对应SkillTriggerType
    public const int TRIGGER_ROUND = 2;
    public const int TRIGGER_POUND = 3;
    public const int TRIGGER_TIME = 4;
    public const int TRIGGER_BEGIN = 5;
    public const int TRIGGER_HP_LOW_THAN = 6;
    public const int TRIGGER_ENTER_BATTLEFIELD = 7;

    public const float TRIGGER_BF_PEACE_TIME = 1f;

    public const int ENBUFF_TARGET_ME = 1;//Buff目标类型
    public const int ENBUFF_TARGET_MELEE_FIRST = 2;
    public const int ENBUFF_TARGET_RANGE_FIRST = 3;
    public const int ENBUFF_TARGET_ALL = 4;
    public const int ENBUFF_TARGET_LOWEST_HP_RATE = 5;
    public const int ENBUFF_TAEGET_RANDOM_ONE = 6;
    public const int ENBUFF_TARGET_HIDE = 7;
    public const int ENBUFF_TARGET_LOWEST_HP = 8;
    // 一样的，仅用于key
    public static class BuffIds
    {
        //neg是特殊技，只用于丢弃技能。一般为施放开始的动作如召唤
        public const int RUN_BEFORE_SKILL = -1;
        //pos是Buff
        public const int incAtk = 0;
        public const int incPhyDef = 1;
        public const int incMagDef = 2;
        public const int incHit = 3;
        public const int incDodge = 4;
        public const int incMoveSpeed = 5;
        public const int incAtkSpeed = 6;
        public const int incCritChance = 7;
        public const int hpShield = 8;
        public const int magShield = 9;
        public const int ctrlShield = 10;
        public const int heal = 11;//附带时间
        public const int phyBite = 12;
        public const int magByte = 13;
        public const int invincible = 14;
        public const int scale = 15;
        public const int hide = 16;
        public const int reflect = 17;
        public const int purify = 18;
        public const int decAtk = 19;
        public const int decPhyDef = 20;
        public const int decMagDef = 21;
        public const int decHit = 22;
        public const int decMoveSpeed = 23;
        public const int decAtkSpeed = 24;
        public const int decCritChance = 25;
        public const int frost = 26;
        public const int poison = 27;
        public const int fire = 28;
        public const int bleed = 29;
        public const int taunt = 30;
        public const int pull = 31;
        public const int flee = 32;
        public const int freeze = 33;
        public const int stun = 34;
        public const int silence = 35;
        public const int teleport = 36;
        public const int calm = 37;
        public const int rage = 38;
        public const int enchant = 39;
        public const int immune = 40;
        /// <summary>
        /// Tip slots exist for ids 0 to 40 only. The ids declared below (50, 51, 60–63) fall
        /// outside this range and get no tip.
        /// </summary>
        public const int totalCnt = 41;
        public const string damAbsorb = "吸收伤害";
        public const string immuneControl = "免疫控制";
        public static readonly string[] tip;

        // qi（固定数值的20%，不记录在技能中，由触发机制自行判定)
        // 中断技能（只有在击打模型时才有效）
        public const int push = 60;
        public const int pushParam = 61;
        public const int bounce = 62;
        // 技能相关
        // 附加新技能: 这类技能只能触发不能主动使用，也没有自己的动作
        // 如：连续的火球，火球触发后才会出现爆炸
        public const int breakHit = 63;
        // 技能中的基础数值
        public const int dam = 50;
        // trigger： 可在flyInfo或掉血buff中填此buff
        // 先掉血再判断触发效果（融火毒这个双毒判定问题不一定会修）
        public const int ifDebuff = 51;

        /// <summary>
        /// Holds the 18 ids treated as debuffs, filled in the static constructor.
        /// </summary>
        public static readonly List<int> debuffId;
        /// <summary>
        /// Runs on first use of tip, debuffId or a BuffIds method; reading a const does not trigger
        /// it, since consts are inlined. It reads the "tip" column of skill_buff_res for each id
        /// 0..40, keyed by the id as a string, so that table must be available by then.
        /// </summary>
        static BuffIds()
        {
            tip = new string[totalCnt];
            for (int i = 0; i < totalCnt; ++i)
            {
                string key = i.ToString();
                IResTable resTable = ResTableContainer.GetResTable("skill_buff_res");
                tip[i] = resTable.Get(key, "tip");
            }
            debuffId = new List<int>();
            debuffId.Add(stun);
            debuffId.Add(silence);
            debuffId.Add(poison);
            debuffId.Add(fire);
            debuffId.Add(bleed);
            debuffId.Add(decCritChance);
            debuffId.Add(decPhyDef);
            debuffId.Add(decMagDef);
            debuffId.Add(decHit);
            debuffId.Add(decMoveSpeed);
            debuffId.Add(decAtkSpeed);
            debuffId.Add(pull);
            debuffId.Add(flee);
            debuffId.Add(freeze);
            debuffId.Add(frost);
            debuffId.Add(decAtk);
            debuffId.Add(taunt);
            debuffId.Add(calm);
        }

        /// <summary>
        /// Seven ids interrupt a skill: stun, silence, pull, flee, push, bounce and breakHit.
        /// </summary>
        public static bool WillBreakSkill(int buffId)
        {
            return (buffId == stun || buffId == silence || buffId == pull
                || buffId == flee || buffId == push || buffId == bounce
                || buffId == breakHit);
        }

        public static bool IsAbilityDebuff(int buffId)
        {
            // True for ids 19–25, the seven dec* stat debuffs. For example, decHit (22) is true
            // and frost (26) is false.
            return (decAtk <= buffId && buffId <= decCritChance);
        }

        public static bool NeedBoot(int buffId)
        {
            // Only magByte qualifies.
            return (buffId == magByte);
        }
    }

    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public int lockType;
    [ProtoMember(3, IsRequired = true)]
    public int scopeType;
    [ProtoMember(4, IsRequired = true)]
    public float flyStart;
    [ProtoMember(5, IsRequired = true)]
    public float flySpeed;
    [ProtoMember(6, IsRequired = true)]
    public float effectDist;
    [ProtoMember(7, IsRequired = true)]
    [Header("触发条件（1怒气，2普通攻击回合，3关键击打回合，4冷却时间，5开场，6血量低于某个值，7进入战斗）")]
    public int triggerType;
    [Header("触发值")]
    [ProtoMember(8, IsRequired = true)]
    public float triggerVal;
    [ProtoMember(9, IsRequired = true)]
    public float hitTime;
    [ProtoMember(10, IsRequired = true)]
    public List<int> enbuffs;
    [ProtoMember(11, IsRequired = true)]
    public List<int> debuffs;
    [ProtoMember(12, IsRequired = true)]
    public ParamBoxData paramBoxData;
    [ProtoMember(14, IsRequired = true)]
    public bool breakableAfterPrepare;
    [ProtoMember(15, IsRequired = true)]
    public float bootTime;
    /// <summary>
    /// Tag numbers are the wire identity, so prepareSec keeps tag 13 even though it is declared
    /// after tags 14 and 15. Reordering fields is harmless, but renumbering a tag breaks stored
    /// data.
    /// </summary>
    [ProtoMember(13, IsRequired = true)]
    public float prepareSec = 1f;
    /// <summary>
    /// A flat list of pairs indexed by INFO_ANGLE and INFO_INTERVAL, so entry 2k is an angle and
    /// entry 2k+1 an interval.
    /// </summary>
    [ProtoMember(16, IsRequired = true)]
    public List<float> flyInfo;
    public const int INFO_ANGLE = 0;
    public const int INFO_INTERVAL = 1;
    // Note： dam就是伤害系数，无需另外+100%
    [ProtoMember(17, IsRequired = true)]
    public float damFactor;
    [ProtoMember(18, IsRequired = true)]
    public int tipType;
    [ProtoMember(19, IsRequired = true)]
    public float cooldownTime;
    // 抛物线飞向目标
    [ProtoMember(20, IsRequired = true)]
    public bool madeBodyFxWorldPos;
    [ProtoMember(21, IsRequired = true)]
    public float madeFlyTime;
    [ProtoMember(22, IsRequired = true)]
    public bool cannotFlyTarget_life;
    [ProtoMember(23, IsRequired = true)]
    public string parabolaStartLocator;
    [ProtoMember(24, IsRequired = true)]
    public string parabolaTargetLocator;
    [ProtoMember(25, IsRequired = true)]
    public string parabolaTrailFxDown;
    [ProtoMember(26, IsRequired = true)]
    public string parabolaTrailFxUp;
    public const float TRANS_FLY_SPEED_SCALE = 1f;

    /// <summary>
    /// Starting with empty lists lets TargetEnemy, TargetFriend, IsFlySkill and AvgFlySpeed read
    /// Count without null checks.
    /// </summary>
    public SkillData()
    {
        enbuffs = new List<int>();
        debuffs = new List<int>();
        flyInfo = new List<float>();
    }

    /// <summary>
    /// MemberwiseClone copies the fields, then the three lists are rebuilt, so edits to the clone's
    /// lists leave the source untouched. Other reference fields, such as paramBoxData, are not
    /// re-created.
    /// </summary>
    public static SkillData DeepClone(SkillData skillData)
    {
        SkillData ret = skillData.MemberwiseClone() as SkillData;
        ret.enbuffs = new List<int>();
        ret.debuffs = new List<int>();
        ret.flyInfo = new List<float>();
        ret.enbuffs.AddRange(skillData.enbuffs);
        ret.debuffs.AddRange(skillData.debuffs);
        ret.flyInfo.AddRange(skillData.flyInfo);
        return ret;
    }

    public override string ToString()
    {
        return name;
    }

    public bool TargetEnemy
    {
        // A skill can target both sides: a positive damFactor or any debuff makes it hostile, and
        // any enbuff makes it friendly.
        get
        { return (damFactor > 0 || debuffs.Count > 0); }
    }

    public bool TargetFriend
    {
        get
        { return enbuffs.Count > 0; }
    }

    public bool IsPhysicalScope
    {
        get
        {
            // Scopes 3, 4 and 7 are collider-detected and scopes 1, 2, 5 and 6 are logical, so
            // each declared scope falls in exactly one group. Any other value is in neither.
            return ((scopeType == SCOPE_FLY_COLLIDER_BOX)
                || (scopeType == SCOPE_MELEE_WEAPON_BOX)
                || (scopeType == SCOPE_STATIC_COLLIDER_BOX));
        }
    }

    public bool IsLogicalScope
    {
        get { return (scopeType == SCOPE_ALL || scopeType == SCOPE_SINGLE || scopeType == SCOPE_PARAM_BOX_LOCAL || scopeType == SCOPE_PARAM_BOX_WORLD); }
    }

    public bool IsParamBox
    {
        get { return (scopeType == SCOPE_PARAM_BOX_LOCAL || scopeType == SCOPE_PARAM_BOX_WORLD); }
    }

    public bool WillDirectHitEnemy
    {
        get
        {
            // 只有以逻辑方式判定击中的技能才是直接击中技能
            return (TargetEnemy && IsLogicalScope);
        }
    }

    public bool IsFlySkill
    {
        // Either a positive base speed or any flyInfo entry marks the skill as flying.
        get { return (flySpeed > 0) || (flyInfo.Count > 0); }
    }
    
    // 飞行速度简化：平均值
    public float AvgFlySpeed
    {
        get
        {
            if (flyInfo.Count == 0)
            {
                return flySpeed;
            }
            else
            {
                // flyInfo must hold whole pairs. The loop sums the interval entry of each pair and
                // divides by the pair count, so [30, 4, -30, 6] gives (4 + 6) * 2 / 4 = 5.
                int totalCnt = flyInfo.Count;
                float grandSum = 0f;
                for (int i = 0; i < totalCnt; i += 2)
                {
                    grandSum += flyInfo[i + INFO_INTERVAL];
                }
                return grandSum * 2 / totalCnt;
            }
        }
    }

    public bool LockPosition
    {
        // Only LOCK_ALL_CENTER locks a position, and only the lowest-HP, nearest and
        // nearest-range-first types lock a person. LOCK_NONE, LOCK_NOW_TARGET, LOCK_RANDOM_ONE and
        // LOCK_MOST_DENSE_POS fall in neither group.
        get { return lockType == LOCK_ALL_CENTER; }
    }

    public bool LockPerson
    {
        get { return (lockType == LOCK_LOWEST_HP_PERCENT || lockType == LOCK_NEAREST || lockType == LOCK_NEAREST_RANGE_FIRST); }
    }

    public bool IsMultiStage
    {
        // A static collider box scope or any flyInfo entry makes the skill multi-stage.
        get { return (scopeType == SkillData.SCOPE_STATIC_COLLIDER_BOX || flyInfo.Count > 0); }
    }
}
