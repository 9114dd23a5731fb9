/*
 * Builds keys and column names for the "hengsao" resource table and defines the protobuf messages
 * for DaGuan and XiaoGuan state. A DaGuan key is "hengsao_" plus its id, and a XiaoGuan key adds
 * an underscore and the XiaoGuan id. The UI scripts pair these keys with the column constants to
 * fetch titles, icons and frames. HengSaoInitPB holds two HengSaoDaGuanAll values, and each of
 * those holds one HengSaoDaGuanInfo and a list of HengSaoXiaoGuanInfo. Each of these types has a
 * CopyFrom that refills the receiver's own objects and lists with the source's values.
 */
using System.Collections.Generic;

public class HengSaoTbl
{
	public const string HengSao_tbl = "hengsao";
	public const string HengSao_id = "id";
	public const string HengSao_title = "title";
	public const string HengSao_titleLock = "titlelock";
	public const string HengSao_desp = "desp";
	public const string HengSao_icon = "icon";
	public const string HengSao_disableicon = "disableicon";
	public const string HengSao_frame = "frame";
	public const string HengSao_disableframe = "disableframe";
	
	public static string GetDaGuanKey(int daguan)
	{
		// Example: daguan 2 gives "hengsao_2".
		return "hengsao_" + daguan;
	}

	public static string GetXiaoGuanKey(int daguan, int xiaoGuan)
	{
		// Example: daguan 2 and xiaoGuan 5 give "hengsao_2_5"; the underscore keeps pairs such as
		// 1,15 and 11,5 distinct.
		return "hengsao_" +daguan + "_" + xiaoGuan;
	}
}

[ProtoBuf.ProtoContractAttribute()]
public class HengSaoXiaoGuanInfo
{
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public int daguanId;
	
	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public int id;

	[ProtoBuf.ProtoMemberAttribute(3, IsRequired = true)]
	public int unlockLevel;

	[ProtoBuf.ProtoMemberAttribute(4, IsRequired = true)]
	public List<string> dropItems;
	
	[ProtoBuf.ProtoMemberAttribute(5, IsRequired = true)]
	public int star;
	
	[ProtoBuf.ProtoMemberAttribute(6, IsRequired = true)]
	public int fight;
	
	public HengSaoXiaoGuanInfo()
	{
		// Created up front because CopyFrom clears and refills this list instead of assigning a
		// new one.
		dropItems = new List<string>();
	}

	public void CopyFrom(HengSaoXiaoGuanInfo sou)
	{
		daguanId = sou.daguanId;
		id = sou.id;
		unlockLevel = sou.unlockLevel;
		star = sou.star;
		fight = sou.fight;
		// Cleared before refilling, so the result holds exactly the source's items in the source's
		// order.
		dropItems.Clear();
		foreach (var item in sou.dropItems)
		{
			dropItems.Add(item);
		}
	}
}

[ProtoBuf.ProtoContractAttribute()]
public class HengSaoDaGuanInfo
{
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public int id;

	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public bool islocked;
	
	[ProtoBuf.ProtoMemberAttribute(3, IsRequired = true)]
	public int power;
	
	[ProtoBuf.ProtoMemberAttribute(4, IsRequired = true)]
	public int leaveCount;
	
	[ProtoBuf.ProtoMemberAttribute(5, IsRequired = true)]
	public int totalCount;

	public void CopyFrom(HengSaoDaGuanInfo sou)
	{
		id = sou.id;
		islocked = sou.islocked;
		power = sou.power;
		leaveCount = sou.leaveCount;
		totalCount = sou.totalCount;
	}
}

[ProtoBuf.ProtoContractAttribute()]
public class HengSaoDaGuanAll
{
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public HengSaoDaGuanInfo info;

	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public List<HengSaoXiaoGuanInfo> xiaoguans;

	public HengSaoDaGuanAll()
	{
		info = new HengSaoDaGuanInfo();
		xiaoguans = new List<HengSaoXiaoGuanInfo>();
	}

	public void CopyFrom(HengSaoDaGuanAll sou)
	{
		// Copies into the existing info object, so code that already holds a reference to it sees
		// the new values.
		info.CopyFrom(sou.info);
		xiaoguans.Clear();
		// Each XiaoGuan entry is copied into a new object, so later changes to the source's
		// entries do not reach this copy.
		foreach (var item in sou.xiaoguans)
		{
			HengSaoXiaoGuanInfo sd = new HengSaoXiaoGuanInfo();
			sd.CopyFrom(item);
			xiaoguans.Add(sd);
		}
	}
	
}

[ProtoBuf.ProtoContractAttribute()]
public class HengSaoInitPB
{
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public HengSaoDaGuanAll changbanpo;
	
	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public HengSaoDaGuanAll qixingguan;
	
	public HengSaoInitPB()
	{
		changbanpo = new HengSaoDaGuanAll();
		qixingguan = new HengSaoDaGuanAll();
	}

	public void CopyFrom(HengSaoInitPB pb)
	{
		// Both members are refilled in place rather than replaced, so references to changbanpo and
		// qixingguan taken earlier stay current.
		changbanpo.CopyFrom(pb.changbanpo);
		qixingguan.CopyFrom(pb.qixingguan);
	}
}
