/*
 * Protobuf message bundling an EquipAutoLevelupResp with a WuJiang and a PlayerInfo.
 */
using ProtoBuf;

[ProtoContract]
public class EquipAutoLevelupRespExt
{
    [ProtoMember(1, IsRequired = true)]
    public EquipAutoLevelupResp resp;

    [ProtoMember(2, IsRequired = true)]
    public WuJiang wuJiang;

    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}
