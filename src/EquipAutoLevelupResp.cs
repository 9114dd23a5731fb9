/*
 * Protobuf response for automatic equipment levelling: a status, costMoney, and five per-level
 * count fields on tags 3 to 7.
 */
using ProtoBuf;

[ProtoContract]
public class EquipAutoLevelupResp
{
    /// <summary>
    /// The tag numbers fix the wire layout, so they must match the sender's.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public int status;

    /// <summary>
    /// 需要多少金钱 只是计算价格不要花钱
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public int costMoney = 0;

    [ProtoMember(3, IsRequired = true)]
    public int leave1Count = 0;

    [ProtoMember(4, IsRequired = true)]
    public int level2Count = 0;

    [ProtoMember(5, IsRequired = true)]
    public int level3Count = 0;

    [ProtoMember(6, IsRequired = true)]
    public int leave4Count = 0;

    [ProtoMember(7, IsRequired = true)]
    public int leave5Count = 0;
}
