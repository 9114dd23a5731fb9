/*
 * Protobuf reply holding first10, a rank entry list the constructor starts empty.
 */
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract]
public class MoWangRankResp
{
    [ProtoMember(1, IsRequired = true)]
    public List<MoWangRankPlayerInfo> first10;

    public MoWangRankResp()
    {
        first10 = new List<MoWangRankPlayerInfo>();
    }
}
