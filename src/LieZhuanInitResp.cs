/*
 * Protobuf reply to initialization, holding the selectable entries and the detail of the selected
 * one.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class LieZhuanInitResp
{
    [ProtoMember(1, IsRequired = true)]
    public List<WuJiangBase> wuJiangs;
    [ProtoMember(2, IsRequired = true)]
    public LieZhuanItem liezhuanDetail;

    public LieZhuanInitResp()
    {
        // The list starts empty rather than null, so callers can read Count before deserialization
        // fills it.
        wuJiangs = new List<WuJiangBase>();
    }
}
