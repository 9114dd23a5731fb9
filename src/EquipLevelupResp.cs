/*
 * Protobuf reply to an equipment level-up: a status code plus a WuJiang and a PlayerInfo.
 */
using ProtoBuf;

/// <summary>
/// 装备升级响应
/// </summary>
[ProtoContract]
public class EquipLevelupResp
{
    [ProtoMember(1, IsRequired = true)]
    public int status;

    [ProtoMember(2, IsRequired = true)]
    public WuJiang wuJiang;

    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}
