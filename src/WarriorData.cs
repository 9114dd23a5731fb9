/*
 * Holds one warrior's protobuf-serialized profile of weapons, fight stats, skills and body and
 * movement values. DeepClone starts from a shallow copy and then replaces the weapon, stats and
 * skill members with results of their own DeepClone methods. The two presets build a ready melee
 * or ranged warrior with one skill, differing in attack interval, reach, vision, projectile speeds
 * and skill parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;
using LocalUtils.AdditionalMath;
using ProtoBuf;

[ProtoContract]
public class WarriorData {
    
    /// <summary>
    /// Both weapons and the stats object exist from the start whatever the has-weapon flags say, so
    /// the presets can assign wd.data fields and rightHandWeapon.weaponName directly.
    /// </summary>
    public WarriorData() {
        leftHandWeapon = new WeaponData();
        rightHandWeapon = new WeaponData();
        data = new FightData();
        skill = new List<SkillData>();
    }

    /// <summary>
    /// MemberwiseClone copies every value field and the name string; only the reference members are
    /// then replaced. wd and wd.skill must be non-null, or the call throws.
    /// </summary>
    public static WarriorData DeepClone(WarriorData wd) {
        WarriorData newWd = wd.MemberwiseClone() as WarriorData;
        newWd.leftHandWeapon = WeaponData.DeepClone(wd.leftHandWeapon);
        newWd.rightHandWeapon = WeaponData.DeepClone(wd.rightHandWeapon);
        newWd.data = FightData.DeepClone(wd.data);
        // A fresh list means adding or removing skills on the clone leaves the source's list
        // unchanged.
        newWd.skill = new List<SkillData>();
        wd.skill.ForEach(s => newWd.skill.Add(SkillData.DeepClone(s)));
        newWd.isMainBoss = wd.isMainBoss;
        return newWd;
    }

    [ProtoMember(1, IsRequired = true)]
    public string warriorName;
    [ProtoMember(2, IsRequired = true)]
    public bool hasLeftHandWeapon;
    [ProtoMember(3, IsRequired = true)]
    public bool hasRightHandWeapon;
    [ProtoMember(4, IsRequired = true)]
    public WeaponData leftHandWeapon;
    [ProtoMember(5, IsRequired = true)]
    public WeaponData rightHandWeapon;
    [ProtoMember(6, IsRequired = true)]
    public FightData data;
    [ProtoMember(7, IsRequired = true)]
    public List<SkillData> skill;
    [ProtoMember(8, IsRequired = true)]
    public int mainSkillId = -1;
    [ProtoMember(9, IsRequired = true)]
    public float height;
    [ProtoMember(10, IsRequired = true)]
    public float bodyRadius;
    [ProtoMember(11, IsRequired = true)]
    public float mass;
    [ProtoMember(12, IsRequired = true)]
    public float speed;
    [ProtoMember(13, IsRequired = true)]
    public float visionRange;
    [ProtoMember(14, IsRequired = true)]
    public float atkRange;
    [ProtoMember(15, IsRequired = true)]
    public float rangeSpeed1;
    [ProtoMember(16, IsRequired = true)]
    public float rangeSpeed3;
    [ProtoMember(17, IsRequired = true)]
    public bool isMainBoss;

    #region temp data in editor

    #endregion

    #region 各种预设

    /// <summary>
    /// Melee preset with attackInterval 0 and atkRange 1.8, set to match its height. Its single
    /// skill sets lockType 1 and a type-2 parameter box holding three values.
    /// </summary>
    public static WarriorData CreateDefaultMelee(string warriorName = "wujiang_guanyu", string skillName = "changdao2"
        , string rWeaponName = "equip1_10_1") {
        WarriorData wd = new WarriorData();
        wd.data.attackInterval = 0f;
        wd.data.normalDamage = 100;
        wd.data.normalDefense = 20;
        wd.data.critRate = 25;
        wd.data.life = 100;
        wd.warriorName = warriorName;
        wd.hasLeftHandWeapon = false;
        wd.hasRightHandWeapon = true;
        wd.rightHandWeapon.weaponName = rWeaponName;
        wd.height = 1.8f;
        wd.atkRange = 1.8f;
        wd.bodyRadius = 0.8f;
        wd.mass = 70f;
        wd.speed = 4f;
        wd.visionRange = 10;
        SkillData skill = new SkillData();
        skill.name = skillName;
        skill.lockType = 1;
        skill.scopeType = 5;
        skill.triggerType = 4;
        skill.hitTime = 0f;
        skill.triggerVal = 0f;
        skill.effectDist = 5f;
        // The parameter box is replaced with a new instance before values are appended, so the
        // skill does not share one with another SkillData.
        skill.paramBoxData = new ParamBoxData();
        skill.paramBoxData.type = 2;
        skill.paramBoxData.param.Add(90f);
        skill.paramBoxData.param.Add(0f);
        skill.paramBoxData.param.Add(4f);
        wd.skill.Add(skill);
        return wd;

    }
    
    /// <summary>
    /// Ranged preset with attackInterval 1.5, atkRange 6 and vision 16, and rangeSpeed1 and
    /// rangeSpeed3 both at 8, where the melee preset leaves them 0. Its skill keeps lockType at its
    /// default and uses a one-value type-1 box.
    /// </summary>
    public static WarriorData CreateDefaultRange(string warriorName = "wujiang_luxun", string skillName = "shanzi5"
        , string rWeaponName = "equip1_5_1")
    {
        WarriorData wd = new WarriorData();
        wd.data.attackInterval = 1.5f;
        wd.data.normalDamage = 100;
        wd.data.normalDefense = 20;
        wd.data.critRate = 25;
        wd.data.life = 100;
        wd.warriorName = warriorName;
        wd.hasLeftHandWeapon = false;
        wd.hasRightHandWeapon = true;
        wd.rightHandWeapon.weaponName = rWeaponName;
        wd.height = 1.8f;
        wd.atkRange = 6f;
        wd.bodyRadius = 0.8f;
        wd.mass = 70f;
        wd.speed = 4f;
        wd.rangeSpeed1 = 8f;
        wd.rangeSpeed3 = 8f;
        wd.visionRange = 16f;

        SkillData skill = new SkillData();
        skill.name = skillName;
        skill.scopeType = 5;
        skill.triggerType = 4;
        skill.hitTime = 0f;
        skill.triggerVal = 0f;
        skill.effectDist = 7f;
        skill.paramBoxData = new ParamBoxData();
        skill.paramBoxData.type = 1;
        skill.paramBoxData.param.Add(3f);
        wd.skill.Add(skill);
        return wd;
    }


    #endregion

    /// <summary>
    /// Returns just the warrior name, which is null until one is assigned.
    /// </summary>
    public override string ToString() {
        return warriorName;
    }
}
