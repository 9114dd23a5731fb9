/*
 * TongTianSaoDang request carrying only a playerId string as field 1.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TongTianSaoDangReq
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public string playerId;
}
