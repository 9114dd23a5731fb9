/*
 * Protobuf rank entry with id, name, level, fight, rank, hurt and a wuJiang list; rank rows
 * display rank, name and hurt.
 */
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract]
public class MoWangRankPlayerInfo
{
    [ProtoMember(1, IsRequired = true)]
    public string playerID;

    [ProtoMember(2, IsRequired = true)]
    public string playerName;

    [ProtoMember(3, IsRequired = true)]
    public int level;

    [ProtoMember(4, IsRequired = true)]
    public int fight;

    [ProtoMember(5, IsRequired = true)]
    public int rank;

    [ProtoMember(6, IsRequired = true)]
    public int hurt;

    [ProtoMember(7, IsRequired = true)]
    public List<PlayerWuJiangInfo> wuJiangs;

    public MoWangRankPlayerInfo()
    {
        // Started empty, so a newly built instance never has a null wuJiangs.
        wuJiangs = new List<PlayerWuJiangInfo>();
    }
}
