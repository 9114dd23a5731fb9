/*
 * Protobuf message for one hostility entry: an id, the opponent's base info, a time string and a
 * rank change.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class Hostility
{
    [ProtoMember(1, IsRequired = true)]
    public long id;

    [ProtoMember(2, IsRequired = true)]
    public PlayerBaseInfo oppInfo;

    [ProtoMember(3, IsRequired = true)]
    public string time;

    [ProtoMember(4, IsRequired = true)]
    public int rankChange;
}
