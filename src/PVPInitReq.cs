/*
 * Protobuf request carrying two integers, start and count, for PVP initialization.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class PVPInitReq
{
    [ProtoMember(1, IsRequired = true)]
    public int start;
    [ProtoMember(2, IsRequired = true)]
    public int count;
}
