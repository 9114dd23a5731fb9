/*
 * Request body for the TongTianBattle level start: four wuJiang name strings, each a required
 * protobuf field numbered 1 to 4 in slot order.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TongTianBattleReq
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public string wuJiang0;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public string wuJiang1;
	[ProtoMember(3, IsRequired=true, DataFormat = DataFormat.Default)]
	public string wuJiang2;
	[ProtoMember(4, IsRequired=true, DataFormat = DataFormat.Default)]
	public string wuJiang3;
}
