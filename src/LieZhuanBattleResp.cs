/*
 * Protobuf reply after a battle, pairing the battle-end data with the updated item.
 */
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class LieZhuanBattleResp
{
    [ProtoMember(1, IsRequired = true)]
    public BattleEndRespExt battleEndResp;
    [ProtoMember(2, IsRequired = true)]
    public LieZhuanItem lieZhuan;
}
