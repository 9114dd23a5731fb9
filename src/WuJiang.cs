/*
 * Protobuf record of one hero in full detail. It covers stats, the weapon, three equipment slots,
 * three skills with their next-level previews and upgrade materials, and a list of fight souls.
 * CopyFrom updates an existing instance in place rather than replacing its nested objects, so code
 * holding references to those nested objects sees the new values. Two heroes count as equal by
 * name alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtoBuf;
using LocalUtils;
using DataUtils;
using ProtobufUtils;


[ProtoContract]
public class WuJiang
{
    [ProtoMember(1, IsRequired = true)] public string name;
    [ProtoMember(2, IsRequired = true)] public int county;
    [ProtoMember(3, IsRequired = true)] public float height;
    [ProtoMember(4, IsRequired = true)] public int hurtType;
    [ProtoMember(5, IsRequired = true)] public int posType;
    [ProtoMember(6, IsRequired = true)] public int currentExp;
    [ProtoMember(7, IsRequired = true)] public int nextLevelExp;
    [ProtoMember(8, IsRequired = true)] public int nextStarupSoul;
    [ProtoMember(9, IsRequired = true)] public WuJiangAttrDetail detail;
    [ProtoMember(10, IsRequired = true)] public WuJiangAttrDetail nextStarAttr;
    [ProtoMember(11, IsRequired = true)] public Weapon weapon;
    [ProtoMember(12, IsRequired = true)] public WeaponAttrDetail nextBreakLevelWeapon;
    [ProtoMember(13, IsRequired = true)] public UseMaterial weaponMat1;
    [ProtoMember(14, IsRequired = true)] public UseMaterial weaponMat2;
    [ProtoMember(15, IsRequired = true)] public WuJiangEquipment weaponEquip;
    [ProtoMember(16, IsRequired = true)] public EquipAttrDetail nextLevelWeapon;
    [ProtoMember(17, IsRequired = true)] public WuJiangEquipment cloth;
    [ProtoMember(18, IsRequired = true)] public EquipAttrDetail nextLevelCloth;
    [ProtoMember(19, IsRequired = true)] public WuJiangEquipment accessory;
    [ProtoMember(20, IsRequired = true)] public EquipAttrDetail nextLevelAccessory;
    [ProtoMember(21, IsRequired = true)] public Skill activeSkill;
    [ProtoMember(22, IsRequired = true)] public UseMaterial activeSkillMat;
    [ProtoMember(23, IsRequired = true)] public SkillAttr activeSkillNextAttr;
    [ProtoMember(24, IsRequired = true)] public Skill autoSkill1;
    [ProtoMember(25, IsRequired = true)] public UseMaterial autoSkill1Mat;
    [ProtoMember(26, IsRequired = true)] public SkillAttr autoSkill1NextAttr;
    [ProtoMember(27, IsRequired = true)] public Skill autoSkill2;
    [ProtoMember(28, IsRequired = true)] public UseMaterial autoSkill2Mat;
    [ProtoMember(29, IsRequired = true)] public SkillAttr autoSkill2NextAttr;
    [ProtoMember(30, IsRequired = true)] public List<FightSoul> fightSouls;
    [ProtoMember(31, IsRequired = true)] public int quality;                 //品质
    [ProtoMember(32, IsRequired = true)] public int index;                   //序号

    /// <summary>
    /// Only fightSouls is created here; every other nested member stays null until deserialization
    /// or assignment fills it.
    /// </summary>
    public WuJiang()
    {
        fightSouls = new List<FightSoul>();
    }

    /// <summary>
    /// Compares names only, through Utils.IsStrEqual; all other fields are ignored. wuJiang must be
    /// non-null.
    /// </summary>
    public bool IsEqual(WuJiang wuJiang)
    {
        return Utils.IsStrEqual(name, wuJiang.name);
    }

    /// <summary>
    /// Requires every nested member on both this and wuJiang to be non-null, because each one is
    /// copied through its own CopyFrom instead of being assigned. On a freshly constructed WuJiang,
    /// the call throws at detail.
    /// </summary>
    public void CopyFrom(WuJiang wuJiang)
    {
        name = wuJiang.name;
        county = wuJiang.county;
        height = wuJiang.height;
        hurtType = wuJiang.hurtType;
        posType = wuJiang.posType;
        currentExp = wuJiang.currentExp;
        nextLevelExp = wuJiang.nextLevelExp;
        nextStarupSoul = wuJiang.nextStarupSoul;
        detail.CopyFrom(wuJiang.detail);
        nextStarAttr.CopyFrom(wuJiang.nextStarAttr);
        weapon.CopyFrom(wuJiang.weapon);
        nextBreakLevelWeapon.CopyFrom(wuJiang.nextBreakLevelWeapon);
        weaponMat1.CopyFrom(wuJiang.weaponMat1);
        weaponMat2.CopyFrom(wuJiang.weaponMat2);
        weaponEquip.CopyFrom(wuJiang.weaponEquip);
        nextLevelWeapon.CopyFrom(wuJiang.nextLevelWeapon);
        cloth.CopyFrom(wuJiang.cloth);
        nextLevelCloth.CopyFrom(wuJiang.nextLevelCloth);
        accessory.CopyFrom(wuJiang.accessory);
        nextLevelAccessory.CopyFrom(wuJiang.nextLevelAccessory);
        activeSkill.CopyFrom(wuJiang.activeSkill);
        activeSkillMat.CopyFrom(wuJiang.activeSkillMat);
        activeSkillNextAttr.CopyFrom(wuJiang.activeSkillNextAttr);
        autoSkill1.CopyFrom(wuJiang.autoSkill1);
        autoSkill1Mat.CopyFrom(wuJiang.autoSkill1Mat);
        autoSkill1NextAttr.CopyFrom(wuJiang.autoSkill1NextAttr);
        autoSkill2.CopyFrom(wuJiang.autoSkill2);
        autoSkill2Mat.CopyFrom(wuJiang.autoSkill2Mat);
        autoSkill2NextAttr.CopyFrom(wuJiang.autoSkill2NextAttr);
        // Equal counts: each existing FightSoul is overwritten in place at the same index, keeping
        // the instances. Example: 3 souls here and 3 in wuJiang give three in-place copies and no
        // allocation.
        if (fightSouls.Count == wuJiang.fightSouls.Count)
        {
            for (int i = 0; i < fightSouls.Count; i++)
            {
                fightSouls[i].CopyFrom(wuJiang.fightSouls[i]);
            }
        }
        else
        {
            // Different counts: the list is rebuilt with new FightSoul objects, and the previous
            // instances are dropped from it. Example: 3 here and 5 in wuJiang clear the list and
            // add five new copies; going from 5 to 0 leaves it empty.
            fightSouls.Clear();
            for (int i = 0; i < wuJiang.fightSouls.Count; i++)
            {
                FightSoul fightSoul = new FightSoul();
                fightSoul.CopyFrom(wuJiang.fightSouls[i]);
                fightSouls.Add(fightSoul);
            }
        }
    }
}
