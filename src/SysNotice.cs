/*
 * Protobuf message holding a list of notice strings and a time string.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class SysNotice
{
    [ProtoMember(1,IsRequired=true)]
    public List<string> noticeList;

    [ProtoMember(2,IsRequired=true)]
    public string time;
}
