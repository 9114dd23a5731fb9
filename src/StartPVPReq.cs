/*
 * Protobuf request to start a PVP battle against oppId with four wuJiang names. StartFightClick
 * sends empty strings when no formation was chosen.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class StartPVPReq
{
    [ProtoMember(1, IsRequired = true)]
    public string oppId;

    [ProtoMember(2, IsRequired = true)]
    public string wuJiang1;

    [ProtoMember(3, IsRequired = true)]
    public string wuJiang2;

    [ProtoMember(4, IsRequired = true)]
    public string wuJiang3;

    [ProtoMember(5, IsRequired = true)]
    public string wuJiang4;
}
