/*
 * Defines the protobuf messages for the AlwaysAttack mode's init, battle, sweep and restart
 * exchanges, along with the column keys of its resource table. Each serialized field has a fixed
 * tag number. Reordering the fields has no effect on the wire, but changing a tag breaks
 * compatibility with the other side.
 */
using System.Collections.Generic;
using LocalUtils;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class AlwaysAttackInitResp
{

    [ProtoMember(1, IsRequired = true)]
    public AlwaysAttackInfo alwaysAttackInfo;
    [ProtoMember(2, IsRequired = true)]
    public List<AlwaysAttackDaGuanItem> daguans;
    /// <summary>
    /// Starts the stage list empty, so code that loops over daguans sees an empty list rather than
    /// null when no stages have been added.
    /// </summary>
    public AlwaysAttackInitResp()
    {
        daguans = new List<AlwaysAttackDaGuanItem>();
    }
}

[ProtoContract]
public class AlwaysAttackWuJiang {

    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public bool isDead;
    [ProtoMember(3, IsRequired = true)]
    public int bloodLoss;
    /// <summary>
    /// Overwrites all three serialized fields from the source, which must be non-null.
    /// </summary>
    public void CopyFrom(AlwaysAttackWuJiang sou)
    {
        name = sou.name;
        isDead = sou.isDead;
        bloodLoss = sou.bloodLoss;
    }
}

[ProtoContract]
public class AlwaysAttackBattleReq
{
    /// <summary>
    /// The four hero names are filled in order from the first four entries of the formation
    /// callback's parameters.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public string wuJiang0;
    [ProtoMember(2, IsRequired = true)]
    public string wuJiang1;

    [ProtoMember(3, IsRequired = true)]
    public string wuJiang2;
    [ProtoMember(4, IsRequired = true)]
    public string wuJiang3;
}

[ProtoContract]
public class AlwaysAttackSaoDangReq
{
    [ProtoMember(1, IsRequired = true)]
    public int val;
}

[ProtoContract]
public class AlwaysAttackSaoDangResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public AlwaysAttackInfo info;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(4, IsRequired = true)]
    public List<WuJiangBase> infos;
    [ProtoMember(5, IsRequired = true)]
    public List<PackageItemInfo> packageItems;
    [ProtoMember(6, IsRequired = true)]
    public List<BattleDropItem> rewardItems;
    /// <summary>
    /// All three lists start empty, so a response with no entries can still be iterated.
    /// </summary>
    public AlwaysAttackSaoDangResp()
    {
        infos = new List<WuJiangBase>();
        packageItems = new List<PackageItemInfo>();
        this.rewardItems = new List<BattleDropItem>();
    }
}
[ProtoContract]
public class AlwaysAttackRestartResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public AlwaysAttackInfo info;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}
public class AlwaysAttackTbl { 
	public const string tblName="alwaysAttack";
	public const string idKey="id";
	public const string titleKey="title";
	public const string despKey="desp";
	public const string iconKey="icon";
	public const string posX="x";
	public const string posY="y";
	/// <summary>
	/// Prefixed to a stage id to form the table row key, so stage 3 reads the row "AlwaysAttack_3".
	/// </summary>
	public const string idPre="AlwaysAttack_";
}
