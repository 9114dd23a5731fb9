/*
 * Protobuf messages for the mode. They are a start request naming the big and small stage plus
 * four wuJiang strings, a battle result with a win flag and a player count, a sweep request with a
 * repeat count, and a battle-end response that bundles a generic result with the updated big-stage
 * and small-stage info. The member numbers are the wire tags, so changing one breaks decoding
 * against peers that still use the old number.
 */
using ProtoBuf;

[ProtoContract]
public class StartQunXiongReq
{
    [ProtoMember(1, IsRequired = true)]
    public int daGuanId;

    [ProtoMember(2, IsRequired = true)]
    public int xiaoGuanId;

    [ProtoMember(3, IsRequired = true)]
    public string wuJiang1;

    [ProtoMember(4, IsRequired = true)]
    public string wuJiang2;

    [ProtoMember(5, IsRequired = true)]
    public string wuJiang3;

    [ProtoMember(6, IsRequired = true)]
    public string wuJiang4;
}


[ProtoContract]
public class QunXiongEndPB
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;

    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanID;

    [ProtoMember(3, IsRequired = true)]
    public bool isWin;
    
    [ProtoMember(4, IsRequired=true)]
    public int activePlayerCount;
}

[ProtoContract]
public class QunXiongSaoDangReq
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;

    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanID;

    [ProtoMember(3, IsRequired = true)]
    public int count;
}

[ProtoContract]
public class QunXiongBattleEndResp
{
    [ProtoMember(1, IsRequired = true)]
    public BattleEndRespExt battleEndResp;

    [ProtoMember(2, IsRequired = true)]
    public QunXiongDaGuanInfo daGuanInfo;

    [ProtoMember(3, IsRequired = true)]
    public QunXiongXiaoGuanInfo xiaoGuanInfo;
}
