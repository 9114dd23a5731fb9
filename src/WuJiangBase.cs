/*
 * Compact protobuf summary of either a recruited hero or a hero the player holds only souls for.
 * isWuJiang separates the two cases and drives isSoul and isSummon. One CopyFrom overload copies
 * every field from another summary. The other pulls a subset from a full WuJiang record and marks
 * the entry recruited.
 */
using ProtoBuf;
using UnityEngine;

/// <summary>
/// 武将信息(武将和兵器)
/// </summary>
[ProtoContract]
public class WuJiangBase
{
    [ProtoMember(1, IsRequired = true)] public string name;                 //武将佣兵名字     
    [ProtoMember(2, IsRequired = true)] public int star;                    //星级
    [ProtoMember(3, IsRequired = true)] public int level;                   //等级
    [ProtoMember(4, IsRequired = true)] public bool isWuJiang;              //true是武将，false是兵器
    [ProtoMember(5, IsRequired = true)] public int posType;                 //武将单挑位置
    [ProtoMember(6, IsRequired = true)] public int fight;                   //战力
    [ProtoMember(7, IsRequired = true)] public int county;                  //属性
    [ProtoMember(8, IsRequired = true)] public int weaponHandType;          //兵器手持方式
    [ProtoMember(9, IsRequired = true)] public string weapon;               //兵器
    [ProtoMember(10, IsRequired = true)] public string assistWeapon;        //辅助兵器 主要武将使用
    [ProtoMember(11, IsRequired = true)] public float height;               //身高
    [ProtoMember(12, IsRequired = true)] public int soulCount;              //武将兵魂个数
    [ProtoMember(13, IsRequired = true)] public int price;
    [ProtoMember(14, IsRequired = true)] public int life;
    [ProtoMember(15, IsRequired = true)] public int soulRescruit;
    [ProtoMember(16, IsRequired = true)] public int loyalty;                //好感值
    [ProtoMember(17, IsRequired = true)] public string groupImage;          //头像框
    [ProtoMember(18, IsRequired = true)] public string icon;                //头像
    [ProtoMember(19, IsRequired = true)] public string prefab;              //模型

    // 还未招募, 只有兵魂
    public bool isSoul { get { return !isWuJiang; } }
    // 兵魂已够招募
    public bool isSummon { get { return !isWuJiang && !(soulCount < soulRescruit); } }
    /// <summary>
    /// Returns the threshold that isSummon compares soulCount against. With soulCount 30 and
    /// soulRescruit 30, isSummon is true; with 29 it is false. A recruited hero always gives false.
    /// </summary>
    public int exchangeToWuJiangCount { get { return soulRescruit; } }
    /// <summary>
    /// Alias of fight.
    /// </summary>
    public int combat { get { return fight; } }

    /// <summary>
    /// Copies all nineteen fields, making this a field-for-field duplicate of info.
    /// </summary>
    public void CopyFrom(WuJiangBase info)
    {
        this.name = info.name;
        this.star = info.star;
        this.level = info.level;
        this.isWuJiang = info.isWuJiang;
        this.posType = info.posType;
        this.fight = info.fight;
        this.county = info.county;
        this.weaponHandType = info.weaponHandType;
        this.weapon = info.weapon;
        this.assistWeapon = info.assistWeapon;
        this.height = info.height;
        this.soulCount = info.soulCount;
        this.price = info.price;
        this.life = info.life;
        this.soulRescruit = info.soulRescruit;
        this.loyalty = info.loyalty;
        this.groupImage = info.groupImage;
        this.icon = info.icon;
        this.prefab = info.prefab;
    }

    /// <summary>
    /// Fills only name, county, star, level, fight, the weapon fields, height and posType from the
    /// detailed record, and sets isWuJiang to true. soulCount, price, life, soulRescruit, loyalty,
    /// groupImage, icon and prefab keep their previous values. detail.detail, detail.weapon and
    /// detail.weapon.detail must be non-null.
    /// </summary>
    public void CopyFrom(WuJiang detail)
    {
        this.name = detail.name;
        this.county = detail.county;
        this.star = detail.detail.star;
        this.level = detail.detail.level;
        this.fight = detail.detail.fight;
        this.weaponHandType = detail.weapon.weaponHandType;
        this.weapon = detail.weapon.detail.modelName;
        this.assistWeapon = detail.weapon.detail.assistModelName;

        this.height = detail.height;
        this.posType = detail.posType;
        this.isWuJiang = true;
    }


}
