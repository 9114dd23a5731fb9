/*
 * Protobuf message pair. The request carries one wuJiang string. The response returns a success
 * flag, a WuJiang, removed soul ids and added FightSoulItem entries.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class EquipFightSoulOneReq {
    [ProtoMember(1, IsRequired = true)]
    public string wuJiang;
}

[ProtoContract]
public class EquipFightSoulOneResp {
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public WuJiang wuJiang;
    [ProtoMember(3, IsRequired = true)]
    public List<int> removedSoulIds;
    [ProtoMember(4, IsRequired = true)]
    public List<FightSoulItem> addedSoulItems;

    /// <summary>
    /// Both lists start empty, so a response with no entries holds empty lists rather than null.
    /// </summary>
    public EquipFightSoulOneResp() {
        removedSoulIds = new List<int>();
        addedSoulItems = new List<FightSoulItem>();
    }
}
