/*
 * Protobuf request for an equipment level-up, carrying owner, equipType and level on tags 1 to 3.
 */
using ProtoBuf;

/// <summary>
/// 装备升级请求
/// </summary>
[ProtoContract]
public class EquipLevelupReq
{
    [ProtoMember(1, IsRequired = true)]
    public string owner;

    [ProtoMember(2, IsRequired = true)]
    public int equipType;

    [ProtoMember(3, IsRequired = true)]
    public int level;
}
