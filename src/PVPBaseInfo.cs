/*
 * Protobuf contracts for a player's public profile and the wuJiang entries it carries.
 * PlayerBaseInfo nests a list of PlayerWuJiangInfo under tag 7, so both classes travel in one
 * message.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class PlayerWuJiangInfo
{
    /// <summary>
    /// Tag numbers identify fields on the wire, and IsRequired makes each value be written even
    /// when it holds its default.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
    [ProtoMember(2, IsRequired = true)]
    public int weaponHandType;
    [ProtoMember(3, IsRequired = true)]
    public string weaponModelName;
    [ProtoMember(4, IsRequired = true)]
    public string weaponAssistName;
    [ProtoMember(5, IsRequired = true)]
    public int star;
    [ProtoMember(6, IsRequired = true)]
    public int level;
    [ProtoMember(7, IsRequired = true)]
    public int weaponBreakLevel;
    [ProtoMember(8, IsRequired = true)]
    public int fight;
}

[ProtoContract]
public class PlayerBaseInfo
{
    [ProtoMember(1, IsRequired = true)]
    public string playerID;
    [ProtoMember(2, IsRequired = true)]
    public string playerName;
    [ProtoMember(3, IsRequired = true)]
    public string headTexture;
    [ProtoMember(4, IsRequired = true)]
    public int level;
    [ProtoMember(5, IsRequired = true)]
    public int fight;
    [ProtoMember(6, IsRequired = true)]
    public int rank;
    [ProtoMember(7, IsRequired = true)]
    public List<PlayerWuJiangInfo> wuJiangs;
    /// <summary>
    /// Starts wuJiangs as an empty list, so a freshly built instance reports a count of 0 instead
    /// of null.
    /// </summary>
    public PlayerBaseInfo()
    {
        wuJiangs = new List<PlayerWuJiangInfo>();
    }
}
