/*
 * Protobuf message that bundles a SysNotice, a LoadTimeResp and a PlayerInfo as required fields.
 */
using ProtoBuf;

[ProtoContract]
public class SysNoticeEx
{
    [ProtoMember(1,IsRequired=true)]
    public SysNotice notice;

    [ProtoMember(2,IsRequired=true)]
    public LoadTimeResp time;

    [ProtoMember(3,IsRequired=true)]
    public PlayerInfo playerInfo;
}
