/*
 * Protobuf-serializable piece of hero equipment with a nested EquipAttrDetail created at
 * construction, plus an upgrade cost and a success rate.
 */
using System;
using LocalUtils;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class WuJiangEquipment
{
	[ProtoMember(1, IsRequired = true)]
	public string name;

	[ProtoMember(2, IsRequired = true)]
	public int type;

	[ProtoMember(3, IsRequired = true)]
	public EquipAttrDetail detail = new EquipAttrDetail();

	[ProtoMember(4, IsRequired = true)]
	public string owner;

	[ProtoMember(5, IsRequired = true)]
	public int nextLevelMoney;

    [ProtoMember(6, IsRequired = true)]
    public int successRate;

	/// <summary>
	/// Identity is name, type and owner; stats, cost and rate are not compared.
	/// </summary>
	public bool IsEqual(WuJiangEquipment equip)
	{
		return Utils.IsStrEqual(name, equip.name) && type == equip.type && Utils.IsStrEqual(owner, equip.owner);
	}

	public void CopyFrom(WuJiangEquipment equip)
	{
		name = equip.name;
		type = equip.type;
		// Copies into the existing detail so the two pieces never share one stat object.
		detail.CopyFrom(equip.detail);
		owner = equip.owner;
		nextLevelMoney = equip.nextLevelMoney;
        successRate = equip.successRate;
	}
}
