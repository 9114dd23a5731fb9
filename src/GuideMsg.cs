using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 新手引导状态 (CheckGuide 的请求与回复, GuideStepFinished 的请求)
/// </summary>
[ProtoContract]
public class GuideListPB
{
	[ProtoMember(1, IsRequired = true)]
	public List<GuidePB> guides;

	public GuideListPB()
	{
		guides = new List<GuidePB>();
	}
}

[ProtoContract]
public class GuidePB
{
	[ProtoMember(1, IsRequired = true)]
	public int index;
	[ProtoMember(2, IsRequired = true)]
	public bool finished;
	[ProtoMember(3, IsRequired = true)]
	public List<GuideItemPB> steps;
	[ProtoMember(4, IsRequired = true)]
	public int unlockLevel;
	[ProtoMember(5, IsRequired = true)]
	public string unlockLevelId;

	public GuidePB()
	{
		steps = new List<GuideItemPB>();
	}
}

[ProtoContract]
public class GuideItemPB
{
	[ProtoMember(1, IsRequired = true)]
	public int step;
	[ProtoMember(2, IsRequired = true)]
	public bool finished;
}
