/*
 * Protobuf request message with three required integers, daguanID, xiaoguanID and count, tagged 1
 * to 3.
 */
using UnityEngine;
using ProtoBuf;
using ProtoBuf.Meta;



[ProtoContract]
public class PVESaoDangReq 
{
	[ProtoMember(1, IsRequired = true)]
	public int daguanID;
	[ProtoMember(2, IsRequired = true)]
	public int xiaoguanID;
	[ProtoMember(3, IsRequired = true)]
	public int count;
}
