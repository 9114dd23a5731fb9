/*
 * Protobuf message carrying package items, WuJiangBase entries and player info; the constructor
 * gives both lists non-null empty values before deserialization fills them.
 */
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract]
public class GuideStepFinishResp
{
	[ProtoMember(1, IsRequired = true)]
	public List<PackageItemInfo> packageItems;
	[ProtoMember(2, IsRequired = true)]
	public List<WuJiangBase> wuJiangs;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;

	public GuideStepFinishResp()
	{
		packageItems = new List<PackageItemInfo>();
		wuJiangs = new List<WuJiangBase>();
	}
}
