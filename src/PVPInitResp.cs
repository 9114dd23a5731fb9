/*
 * Protobuf response holding a list of players under first20 and a list of hostilities. The
 * constructor starts both as empty lists.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class PVPInitResp
{
    [ProtoMember(1, IsRequired = true)]
    public List<PlayerBaseInfo> first20;
    [ProtoMember(2, IsRequired = true)]
    public List<Hostility> hostilities;

    public PVPInitResp()
    {
        first20 = new List<PlayerBaseInfo>();
        hostilities = new List<Hostility>();
    }
}
