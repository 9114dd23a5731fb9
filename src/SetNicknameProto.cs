/*
 * Protobuf request and response pair: the request carries five required strings (nickname,
 * channel, sub_channel, plat, udid), and the response's single bool nicknameUsed tells whether the
 * name was taken.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class SetNicknameRequest
{
	[ProtoMember(1, IsRequired = true)]
	public string nickname;
	[ProtoMember(2, IsRequired = true)]
	public string channel;
	[ProtoMember(3, IsRequired = true)]
	public string sub_channel;
	[ProtoMember(4, IsRequired = true)]
	public string plat;
	[ProtoMember(5, IsRequired = true)]
	public string udid;
}
[ProtoContract]
public class SetNicknameResponse
{
	[ProtoMember(1, IsRequired = true)]
	public bool nicknameUsed;
}
