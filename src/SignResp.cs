/*
 * Protobuf reply to a sign request: a success flag, the new status and sign total, and PlayerInfo,
 * WuJiangBase and PackageItemInfo payloads under tags 4 to 6.
 */
using ProtoBuf;

[ProtoContract()]
public class SignResp:object
{
	
	[ProtoMember(1,IsRequired = false)]
	public bool success;
	
	[ProtoMember(2,IsRequired = false)]
	public int signStatus;
	
	[ProtoMember(3,IsRequired = false)]
	public int signTotal;
	
	[ProtoMember(4,IsRequired = false)]
	public PlayerInfo playerInfo;
	
	
	[ProtoMember(5,IsRequired = false)]
	public WuJiangBase info;
	
	
	[ProtoMember(6,IsRequired = false)]
	public PackageItemInfo packageItem;
	
	
}
