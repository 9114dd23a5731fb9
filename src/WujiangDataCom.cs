/*
 * Protobuf request and response messages for viewing and leveling up heroes, plus YaoShuiItem
 * records. WuJiangInitResp pairs one detailed WuJiang with summary lists. Its constructor creates
 * both lists, so they are never null on a fresh instance.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class WuJiangReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
}

[ProtoContract]
public class YaoShuiItem
{
    [ProtoMember(1, IsRequired = true)]
    public int id;
    [ProtoMember(2, IsRequired = true)]
    public int exp;
    [ProtoMember(3, IsRequired = true)]
    public string name;

    /// <summary>
    /// Overwrites id, exp and name from item, which must be non-null.
    /// </summary>
    public void CopyFrom(YaoShuiItem item)
    {
        this.id = item.id;
        this.exp = item.exp;
        this.name = item.name;
    }
}

[ProtoContract]
public class WuJiangInitResp
{
    //需相信查看的武将信息
    [ProtoMember(1, IsRequired = true)]
    public WuJiang detail;
    //所有武将信息
    [ProtoMember(2, IsRequired = true)]
    public List<WuJiangBase> wujiangs;
    [ProtoMember(3, IsRequired = true)]
    public List<YaoShuiItem> yaoshuis;
    public WuJiangInitResp() { wujiangs = new List<WuJiangBase>(); yaoshuis = new List<YaoShuiItem>(); }
}

[ProtoContract]
public class WuJiangLevelupReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
    //药水类型
    [ProtoMember(2, IsRequired = true)]
    public int yaoshuiID;
    [ProtoMember(3, IsRequired = true)]
    public int level;

    /// <summary>
    /// Kept because declaring the two-argument constructor removes C#'s implicit parameterless one,
    /// which protobuf-net uses to create instances.
    /// </summary>
    public WuJiangLevelupReq() { }

    // HttpWrapper.6 按武将序号和物品id; 本协议按武将名, 这两项没有对应的字段
    public WuJiangLevelupReq(int index, string itemId = null)
    {
    }
}

[ProtoContract]
public class WuJiangLevelupResp
{
     //0-成功 100-达到人物的最高等级 101-药水不足 102-金币不够
    [ProtoMember(1, IsRequired = true)]
    public int status;
    [ProtoMember(2, IsRequired = true)]
    public WuJiang wuJiang;
    [ProtoMember(3, IsRequired = true)]
    public PackageItemInfo yaoshui;
}
