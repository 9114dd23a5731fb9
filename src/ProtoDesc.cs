/*
 * Defines protobuf-net message contracts for equipping, feeding and hunting fight souls, with each
 * request class paired to a response class. The numbers in ProtoMember fix the wire tags, so they
 * must stay stable across client and server. IsRequired makes protobuf-net write every field even
 * when it holds its default value. Classes with list fields create them in the constructor, so a
 * new instance starts with an empty list rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class EquipFightSoulReq
{
	[ProtoMember(1, IsRequired = true)]
	public string wuJiang;
	
	[ProtoMember(2, IsRequired = true)]
	public int pos;
	
	[ProtoMember(3, IsRequired = true)]
	public int soulId;
	
}

[ProtoContract]
public class EquipFightSoulResp
{
	/* 返回类型 */
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	
	[ProtoMember(2, IsRequired = true)]
	public WuJiang wuJiang;
	
	[ProtoMember(3, IsRequired = true)]
	public List<FightSoulItem> soulItems;
	
	public EquipFightSoulResp()
	{
		this.soulItems = new List<FightSoulItem>();
	}
}

[ProtoContract]
public class EatFightSoulReq
{
	[ProtoMember(1, IsRequired = true)]
	public string wuJiang;
	
	[ProtoMember(2, IsRequired = true)]
	public int pos;
	
	/// <summary>
	/// Several soul ids can be sent in one request, all to be consumed into the soul at pos.
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public List<int> eatSoulIds;
	
	public EatFightSoulReq()
	{
		this.eatSoulIds = new List<int>();
	}
}

[ProtoContract]
public class EatFightSoulResp
{
	[ProtoMember(1, IsRequired = true)]
	public WuJiang wuJiang;
	
	[ProtoMember(2, IsRequired = true)]
	public bool success;
	
	[ProtoMember(3, IsRequired = true)]
	public bool isLevelup;
	
	[ProtoMember(4, IsRequired = true)]
	public List<int> removedSoulIds;
	
	public EatFightSoulResp()
	{
		// Starts empty so a response with no removed ids still exposes a usable list.
		this.removedSoulIds = new List<int>();
	}
}

[ProtoContract]
public class HuntSoulInitResp
{
	/// <summary>
	/// Copies all six prices and first-time flags field by field into this instance; sou must not
	/// be null.
	/// </summary>
	public void CopyFrom(HuntSoulInitResp sou)
	{
		this.money = sou.money;
		this.tenMoney = sou.tenMoney;
		this.silverMoney = sou.silverMoney;
		this.silverTenMoney = sou.silverTenMoney;
		this.isFirstTen = sou.isFirstTen;
		this.isFirstSilverTen = sou.isFirstSilverTen;
	}

	[ProtoMember(1, IsRequired = true)]
	public int money;
	
	[ProtoMember(2, IsRequired = true)]
	public int tenMoney;
	
	[ProtoMember(3, IsRequired = true)]
	public int silverMoney;
	
	[ProtoMember(4, IsRequired = true)]
	public int silverTenMoney;
	
	[ProtoMember(5, IsRequired = true)]
	public bool isFirstTen;
	
	[ProtoMember(6, IsRequired = true)]
	public bool isFirstSilverTen;
	
}

[ProtoContract]
public class HuntSoulReq
{
	[ProtoMember(1, IsRequired = true)]
	public int count;
	
	[ProtoMember(2, IsRequired = true)]
	public bool isSilverHuntSoul;

}

[ProtoContract]
public class HuntSoulResp
{
	/// <summary>
	/// Values carried in type: compare type against these constants rather than raw numbers.
	/// </summary>
	public const int Result_success = 1;
	public const int Result_noMoney = 2;
	public const int Result_full = 3;

	[ProtoMember(1, IsRequired = true)]
	public int type;
	
	[ProtoMember(2, IsRequired = true)]
	public List<HuntSoulRespItem> items;
	
	[ProtoMember(3, IsRequired = true)]
	public List<FightSoulItem> addFightSouls;
	
	[ProtoMember(4, IsRequired = true)]
	public PlayerInfo playerInfo;
	
	/// <summary>
	/// Nested price and flag snapshot, which a receiver can merge into its own copy through
	/// CopyFrom.
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public HuntSoulInitResp resp;
	
	public HuntSoulResp()
	{
		this.items = new List<HuntSoulRespItem>();
		this.addFightSouls = new List<FightSoulItem>();	
	}
}

[ProtoContract]
public class HuntSoulRespItem
{
	[ProtoMember(1, IsRequired = true)]
	public string name;
	
	[ProtoMember(2, IsRequired = true)]
	public int count;
}
