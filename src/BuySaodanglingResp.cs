/*
 * Protobuf purchase response carrying a success flag, the updated player info and the resulting
 * package item.
 */
using ProtoBuf;

[ProtoContract]
public class BuySaodanglingResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(3, IsRequired = true)]
    public PackageItemInfo item;
}
