/*
 * Protobuf description of an opponent: identity, rank, level and head texture, plus the formations
 * and WuJiangBase list behind them.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class WangZheOpp {
	[ProtoMember(1, IsRequired = true)]
	public string playerId;
	[ProtoMember(2, IsRequired = true)]
	public string nickName;
	[ProtoMember(3, IsRequired = true)]
	public int rank;
	[ProtoMember(4, IsRequired = true)]
	public int level;
	[ProtoMember(5, IsRequired = true)]
	public string headTexture;
	[ProtoMember(6, IsRequired = true)]
	public List<Formation> formations;
	[ProtoMember(7, IsRequired = true)]
	public List<WuJiangBase> wuJiangs;
	
	/// <summary>
	/// New instances start with empty, non-null lists.
	/// </summary>
	public WangZheOpp() {
		formations = new List<Formation>();
		wuJiangs = new List<WuJiangBase>();
	}
}
