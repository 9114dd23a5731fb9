/*
 * Protobuf response holding a list of player base infos; the constructor creates an empty list so
 * it starts non-null.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class PVPOppResp
{
    public PVPOppResp()
    {
        this.opponents = new List<PlayerBaseInfo>();
    }
    /// <summary>
    /// 对手列表
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public List<PlayerBaseInfo> opponents;
}
