/*
 * Holds a character's serialized combat ratings and turns them into runtime multipliers. Compute
 * copies a FightData and derives private factors from the ratings: defense and dodge factors on a
 * falling curve, hit and crit as scaled fractions, and the attack value with its physical or magic
 * kind. Buff code then scales those factors with paired Inc/UnInc and Dec/UnDec calls. Readers go
 * through the properties, which clamp each factor to its range only when it is read. None of these
 * methods change the serialized ratings, so a new Compute starts again from the unbuffed values.
 */
using UnityEngine;
using ProtoBuf;

/// <summary>
/// 角色战斗辅助用类。各属性以百分比（>0增加，<0减少）表示
/// </summary>
[ProtoContract]
public class FightData
{
    [ProtoMember(1, IsRequired = true)]
    public int life;
    [ProtoMember(2, IsRequired = true)]
    public int normalDamage;
    [ProtoMember(3, IsRequired = true)]
    public int normalDefense;
    [ProtoMember(4, IsRequired = true)]
    public int magicDamage;
    [ProtoMember(5, IsRequired = true)]
    public int magicDefense;
    [ProtoMember(6, IsRequired = true)]
    public int hitRate;
    [ProtoMember(7, IsRequired = true)]
    public int dodgeRate;
    [ProtoMember(8, IsRequired = true)]
    public int critRate;
    [ProtoMember(9, IsRequired = true)]
    public float attackInterval;
    [ProtoMember(10, IsRequired = true)]
    public int totalLife;
    [ProtoMember(11, IsRequired = true)]
    public int star;

    /// <summary>
    /// This rating halves the damage factor. With normalDefense or magicDefense at 800, Compute
    /// yields 800/(800+800) = 0.5.
    /// </summary>
    public const float DEF_FACTOR = 800f;
    /// <summary>
    /// A dodgeRate of 400 gives a factor of 400/(400+400) = 0.5, which is also the lowest value
    /// dodgePercent returns.
    /// </summary>
    public const float DODGE_FACTOR = 400f;
    public const float CRIT_MULTI = 2.0f;
    public const float SKILL_CRIT_MULTI = 1.2f;
    public const float minAtkSpeedFactor = 0.5f;
    public const float maxAtkSpeedFactor = 2f;
    public const float maxMoveSpeed = 8f;
    public const float minDefPercent = 0.15f;
    public const float maxDefPercent = 2f;
    public const float maxCritPercent = 0.75f;
    public const float minCritPercent = 0f;
    public const float minHitPercent = 0.2f;
    public const float minDodgePercent = 0.5f;
    /// <summary>
    /// These derived factors are filled by Compute and then scaled by the Inc/Dec methods. They
    /// have no ProtoMember tag, so they are not serialized, and they keep their raw, unclamped
    /// values.
    /// </summary>
    float _magDefPercent;
    float _phyDefPercent;
    float _dodgePercent;
    float _hitPercent;
    float _critPercent;
    float _atk;
    bool isPhyAtk;

    public float atk
    {
        get { return _atk; }
    }

    /// <summary>
    /// The value is clamped to [0.15, 2] only on read. The stored factor may drift outside that
    /// range under buffs, and undo calls still work on the stored value because clamping never
    /// writes back.
    /// </summary>
    public float magDefPercent
    {// 负表示增伤，这里要换算
        get
        {
            if (_magDefPercent < minDefPercent)
                return minDefPercent;
            if (_magDefPercent > maxDefPercent)
                return maxDefPercent;
            return _magDefPercent;
        }
    }

    // 负表示增伤，这里要换算
    public float phyDefPercent
    {
        get
        {
            if (_phyDefPercent < minDefPercent)
                return minDefPercent;
            if (_phyDefPercent > maxDefPercent)
                return maxDefPercent;
            return _phyDefPercent;
        }
    }

    /// <summary>
    /// Only a floor of 0.2 applies, with no upper cap. For example, hitRate 10 stores 0.1 but reads
    /// as 0.2.
    /// </summary>
    public float hitPercent
    {
        get
        {
            if (_hitPercent < minHitPercent)
                return minHitPercent;
            return _hitPercent;
        }
    }

    /// <summary>
    /// The value reads within [0, 0.75]. For example, critRate 900 stores 0.9 but reads as 0.75.
    /// </summary>
    public float critPercent
    {
        get
        {
            if (_critPercent < minCritPercent)
                return minCritPercent;
            if (_critPercent > maxCritPercent)
                return maxCritPercent;
            return _critPercent;
        }
    }

    /// <summary>
    /// The value is floored at 0.5, so reads never go below half however high dodgeRate or dodge
    /// buffs push the stored value.
    /// </summary>
    public float dodgePercent
    {
        get
        {
            if (_dodgePercent < minDodgePercent)
                return minDodgePercent;
            else
                return _dodgePercent;
        }
    }
    /// <summary>
    /// Defense and dodge factors shrink as the stat improves, so an increase divides by (1 +
    /// percent) and a decrease multiplies. Each Un call is the inverse and must get the same
    /// percent. Example: factor 0.5, IncMagDef(0.25) gives 0.4, and UnIncMagDef(0.25) gives 0.5
    /// again.
    /// </summary>
    public void IncMagDef(float percent)
    {
        _magDefPercent /= (1 + percent);
    }
    public void UnIncMagDef(float percent)
    {
        _magDefPercent *= (1 + percent);
    }
    public void DecMagDef(float percent)
    {
        _magDefPercent *= (1 + percent);
    }
    public void UnDecMagDef(float percent)
    {
        _magDefPercent /= (1 + percent);
    }
    public void IncPhyDef(float percent)
    {
        _phyDefPercent /= (1 + percent);
    }
    public void UnIncPhyDef(float percent)
    {
        _phyDefPercent *= (1 + percent);
    }
    public void DecPhyDef(float percent)
    {
        _phyDefPercent *= (1 + percent);
    }
    public void UnDecPhyDef(float percent)
    {
        _phyDefPercent /= (1 + percent);
    }
    public void IncDodge(float percent)
    {
        _dodgePercent /= (1 + percent);
    }
    public void UnIncDodge(float percent)
    {
        _dodgePercent *= (1 + percent);
    }
    public void DecDodge(float percent)
    {
        _dodgePercent *= (1 + percent);
    }
    public void UnDecDodge(float percent)
    {
        _dodgePercent /= (1 + percent);
    }
    /// <summary>
    /// Crit, hit and attack grow with the stat, so an increase multiplies by (1 + percent) and a
    /// decrease by (1 - percent). The Un calls divide back with the same percent. Example: crit
    /// 0.2, DecCrit(0.5) gives 0.1, and UnDecCrit(0.5) gives 0.2. A percent below 1 keeps the
    /// factor nonzero so it can be restored.
    /// </summary>
    public void IncCrit(float percent)
    {
        _critPercent *= (1 + percent);
    }
    public void UnIncCrit(float percent)
    {
        _critPercent /= (1 + percent);
    }
    public void DecCrit(float percent)
    {
        _critPercent *= (1 - percent);
    }
    public void UnDecCrit(float percent)
    {
        _critPercent /= (1 - percent);
    }
    public void IncHit(float percent)
    {
        _hitPercent *= (1 + percent);
    }
    public void UnIncHit(float percent)
    {
        _hitPercent /= (1 + percent);
    }
    public void DecHit(float percent)
    {
        _hitPercent *= (1 - percent);
    }
    public void UnDecHit(float percent)
    {
        _hitPercent /= (1 - percent);
    }
    public void IncAtk(float percent)
    {
        _atk *= (1 + percent);
    }
    public void UnIncAtk(float percent)
    {
        _atk /= (1 + percent);
    }
    public void DecAtk(float percent)
    {
        _atk *= (1 - percent);
    }
    public void UnDecAtk(float percent)
    {
        _atk /= (1 - percent);
    }
    public bool IsPhyAtk
    {
        get { return isPhyAtk; }
    }

    /// <summary>
    /// MemberwiseClone copies every field, including the private factors. All fields are value
    /// types, so the copy shares no state with data. A null argument throws NullReferenceException.
    /// </summary>
    public static FightData DeepClone(FightData data)
    {
        return data.MemberwiseClone() as FightData;
    }

    /// <summary>
    /// 战斗期间的战斗数据需实时计算。战力数据始终是不变的。
    /// </summary>
    public static FightData Compute(FightData data)
    {
        // Working on a copy leaves the caller's instance with its original ratings and factors.
        FightData ret = DeepClone(data);
        // 作用于怪物、英雄
        ret._phyDefPercent = ret.normalDefense >= 0 ? DEF_FACTOR / (DEF_FACTOR + ret.normalDefense) : 2f - DEF_FACTOR / (DEF_FACTOR - ret.normalDefense);
        // Positive defense maps to a factor in (0, 1]; for example, 800 gives 0.5. Negative
        // defense maps into [1, 2); for example, -800 gives 2 - 800/1600 = 1.5. The physical line
        // just above uses the same curve.
        ret._magDefPercent = ret.magicDefense >= 0 ? DEF_FACTOR / (DEF_FACTOR + ret.magicDefense) : 2f - DEF_FACTOR / (DEF_FACTOR - ret.magicDefense);
        // For example, dodgeRate 400 gives 0.5, and 1200 gives 0.25, which dodgePercent then reads
        // as 0.5.
        ret._dodgePercent = DODGE_FACTOR / (DODGE_FACTOR + ret.dodgeRate);
        // hitRate is in hundredths and critRate in thousandths: hitRate 80 gives 0.8, and critRate
        // 250 gives 0.25.
        ret._hitPercent = ret.hitRate * 0.01f;// / 100f
        ret._critPercent = ret.critRate * 0.001f;// / 1000f

        // A positive normalDamage makes the attack physical. Otherwise magicDamage is used even
        // when it is zero or negative, and IsPhyAtk is false.
        if (ret.normalDamage > 0)
        {
            ret._atk = ret.normalDamage;
            ret.isPhyAtk = true;
        }
        else
        {
            ret._atk = ret.magicDamage;
            ret.isPhyAtk = false;
        }
        return ret;
    }
}
