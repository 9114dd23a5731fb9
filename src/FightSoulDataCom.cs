/*
 * Holds protobuf-serialized records for fight souls, plus two integer constant sets. FightSoul
 * owns one FightSoulItem, which its constructor creates. Its CopyFrom fills that owned item field
 * by field instead of taking the source's reference, so copying never leaves two FightSouls
 * sharing one item.
 */
using UnityEngine;
using ProtoBuf;

public class FightSoulType
{
    public const int FightSoulType_None = 0; //无
    public const int FightSoulType_Jin = 1; //金
    public const int FightSoulType_Mu = 2;  //木
    public const int FightSoulType_Shui = 3;  //水
    public const int FightSoulType_Huo = 4; //火
    public const int FightSoulType_Tu = 5; //土
}

public class FightSoulStar
{
    public const int FightSoulStar_White = 1; //白星
    public const int FightSoulStar_Green = 2; //绿星
    public const int FightSoulStar_Blue = 3; //蓝星
    public const int FightSoulStar_Purple = 4; //紫星
    public const int FightSoulStar_Orange = 5; //橙星
}


[ProtoContract]
public class FightSoulItem
{
    [ProtoMember(1, IsRequired = true)] public int id;
    [ProtoMember(2, IsRequired = true)] public int type; //类型 金木水火土
    [ProtoMember(3, IsRequired = true)] public int star; //星级
    [ProtoMember(4, IsRequired = true)] public int level; //初级 中级 高级
    [ProtoMember(5, IsRequired = true)] public int totalExp; //总经验
    [ProtoMember(6, IsRequired = true)] public float addVal; //加成值

    /// <summary>
    /// Overwrites all six fields from item, which must be non-null.
    /// </summary>
    public void CopyFrom(FightSoulItem item)
    {
        id = item.id;
        type =item.type;
        star = item.star;
        level = item.level;
        totalExp = item.totalExp;
        addVal = item.addVal;
    }
}

[ProtoContract]
public class FightSoul
{
    [ProtoMember(1, IsRequired = true)] public int pos;
    [ProtoMember(2, IsRequired = true)] public FightSoulItem soulItem;
    [ProtoMember(3, IsRequired = true)] public int needExp;
    [ProtoMember(4, IsRequired = true)] public int curExp;
    [ProtoMember(5, IsRequired = true)] public float addVal; //附加比率

    public FightSoul()
    {
        soulItem = new FightSoulItem();
    }

    /// <summary>
    /// Expects item and item.soulItem to be non-null. After copying, this.soulItem still refers to
    /// its own instance, so later edits to one soul's item do not show in the other.
    /// </summary>
    public void CopyFrom(FightSoul item)
    {
        pos = item.pos;
        soulItem.CopyFrom(item.soulItem);
        needExp = item.needExp;
        curExp = item.curExp;
        addVal = item.addVal;
    }
}
