/*
 * Protobuf request carrying a formationName and four wuJiang strings, each tagged as a required
 * field.
 */
using ProtoBuf;

[ProtoContract]
public class ChangeFormationReq
{
    [ProtoMember(1,IsRequired=true)]
    public string formationName;
   
    [ProtoMember(2,IsRequired=true)]
    public string wuJiang1;

    [ProtoMember(3,IsRequired=true)]
    public string wuJiang2;

    [ProtoMember(4,IsRequired=true)]
    public string wuJiang3;

    [ProtoMember(5,IsRequired=true)]
    public string wuJiang4;
}
