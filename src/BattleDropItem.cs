/*
 * Protobuf message pairing a dropped item's name with its count.
 */
using ProtoBuf;

[ProtoContract]
public class BattleDropItem
{
    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public int count;
}
