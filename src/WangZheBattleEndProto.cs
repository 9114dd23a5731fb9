/*
 * Protobuf pair for ending a WangZhe fight: the request sends oppId, winCount and loseCount, and
 * the response returns the isWin result together with a WangZheInfo.
 */
using UnityEngine;
using ProtoBuf;
using ProtoBuf.Meta;


[ProtoContract]
public class WangZheBattleEndReq
{
	[ProtoMember(1, IsRequired = true)]
	public string oppId;
	[ProtoMember(2, IsRequired = true)]
	public int winCount;
	[ProtoMember(3, IsRequired = true)]
	public int loseCount;

}
[ProtoContract]
public class WangZheBattleEndResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool isWin;
	[ProtoMember(2, IsRequired = true)]
	public WangZheInfo wangZheInfo;

}
