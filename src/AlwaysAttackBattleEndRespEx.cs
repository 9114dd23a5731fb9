/*
 * Protobuf message that bundles the battle-end response with the updated AlwaysAttack info, player
 * info, WuJiang records and package items, so one reply carries all of them.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class AlwaysAttackBattleEndRespEx
{
    [ProtoMember(1, IsRequired = true)]
    public AlwaysAttackBattleEndResp resp;

    [ProtoMember(2, IsRequired = true)]
    public AlwaysAttackInfo alwaysAttackInfo;

    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;

    [ProtoMember(4, IsRequired = true)]
    public List<WuJiangBase> infos;

    [ProtoMember(5, IsRequired = true)]
    public List<PackageItemInfo> packageItems;

    public AlwaysAttackBattleEndRespEx()
    {
        // The two list fields start empty rather than null.
        infos = new List<WuJiangBase>();
        packageItems = new List<PackageItemInfo>();
    }
}
