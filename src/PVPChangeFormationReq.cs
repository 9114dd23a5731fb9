/*
 * Protobuf request naming four wuJiang slots for a new PVP formation, and the response that
 * returns the resulting Formation.
 */
using ProtoBuf;

[ProtoContract]
public class PVPChangeFormationReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiang1;
    [ProtoMember(2, IsRequired = true)]
    public string wuJiang2;
    [ProtoMember(3, IsRequired = true)]
    public string wuJiang3;
    [ProtoMember(4, IsRequired = true)]
    public string wuJiang4;
}

[ProtoContract]
public class PVPChangeFormationResp
{
    [ProtoMember(1, IsRequired = true)]
    public Formation formation;
}
