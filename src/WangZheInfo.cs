/*
 * Protobuf snapshot of the player's counters: remaining and total count, rank, buy count and
 * price, and whether buying is allowed.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class WangZheInfo {
	[ProtoMember(1, IsRequired = true)]
	public int leaveCount;
	[ProtoMember(2, IsRequired = true)]
	public int totalCount;
	[ProtoMember(3, IsRequired = true)]
	public int rank;
	[ProtoMember(4, IsRequired = true)]
	public int buyCount;
	[ProtoMember(5, IsRequired = true)]
	public int buyMoney;
	[ProtoMember(6, IsRequired = true)]
	public bool canBuy;
	
	/// <summary>
	/// Overwrites all six fields in place from sou, which must not be null, so every holder of this
	/// instance sees the new values.
	/// </summary>
	public void CopyFrom(WangZheInfo sou) {
		leaveCount = sou.leaveCount;
		totalCount = sou.totalCount;
		rank = sou.rank;
		buyCount = sou.buyCount;
		buyMoney = sou.buyMoney;
		canBuy = sou.canBuy;
	}
}
