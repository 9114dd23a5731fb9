/*
 * Builds padded string keys for PVE table lookups and defines the protobuf messages exchanged for
 * PVE: init, battle, count purchase and reward requests and responses. XiaoGuan, DaGuanIndex,
 * DaGuanInfo and DaGuanDetail have CopyFrom methods that overwrite an existing instance field by
 * field. DaGuanDetail also keeps its XiaoGuan objects when the incoming list has the same length,
 * so code holding them sees the new values. Each member is marked IsRequired, so protobuf-net
 * writes it even when it holds a default value.
 */
using UnityEngine;
using System;
using ProtoBuf;
using System.Collections.Generic;

public class PVEHelper
{
    /// <summary>
    /// IDs below 10 get a leading zero, so 7 gives "PVE_07" and 12 gives "PVE_12"; IDs of 100 or
    /// more are written unpadded, e.g. "PVE_105".
    /// </summary>
    public static string GetDaGuanKey(int daguanID)
    {
        string key = "PVE_";
        if (daguanID < 10)
        {
            key = key + "0" + daguanID;
        }
        else
        {
            key = key + daguanID;
        }
        return key;
    }

    /// <summary>
    /// Pads both parts the same way and joins them with an underscore: (3, 12) gives "PVE_03_12".
    /// </summary>
    public static string GetXiaoGuanKey(int daguanID, int xiaoguanID)
    {
        string key = "PVE_";
        if (daguanID < 10)
        {
            key = key + "0" + daguanID;
        }
        else
        {
            key = key + daguanID;
        }

        key += "_";
        if (xiaoguanID < 10)
        {
            key = key + "0" + xiaoguanID;
        }
        else
        {
            key = key + xiaoguanID;
        }
        return key;
    }

    /// <summary>
    /// The wuJiang string is inserted unchanged and only xiaoguanID is padded, so ("x", 5) gives
    /// "L_x_05".
    /// </summary>
    public static string GetLieZhuanKey(string wuJiang, int xiaoguanID)
    {
        string key = "L_" + wuJiang + "_";
        if (xiaoguanID < 10)
        {
            key = key + "0" + xiaoguanID;
        }
        else
        {
            key = key + xiaoguanID;
        }
        return key;
    }
}

[ProtoContract]
public class XiaoGuan
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;
    [ProtoMember(2, IsRequired = true)]
    public int id;
    [ProtoMember(3, IsRequired = true)]
    public bool locked;
    [ProtoMember(4, IsRequired = true)]
    public bool pass;
    [ProtoMember(5, IsRequired = true)]
    public int leaveCount;
    [ProtoMember(6, IsRequired = true)]
    public int totalCount;
    [ProtoMember(7, IsRequired = true)]
    public int power;
    [ProtoMember(8, IsRequired = true)]
    public int silver;
    [ProtoMember(9, IsRequired = true)]
    public int exp;
    [ProtoMember(10, IsRequired = true)]
    public int level;
    [ProtoMember(11, IsRequired = true)]
    public int gold;
    [ProtoMember(12, IsRequired = true)]
    public int buyCount;
    [ProtoMember(13, IsRequired = true)]
    public List<string> dropItems;
    [ProtoMember(14, IsRequired = true)]
    public int star;
    [ProtoMember(15, IsRequired = true)]
    public int fight;

    /// <summary>
    /// Starting dropItems empty lets GetDropItem and CopyFrom read it before any data arrives.
    /// </summary>
    public XiaoGuan()
    {
        dropItems = new List<string>();
    }

    /// <summary>
    /// Returns string.Empty instead of throwing when index is at or past the end, e.g. index 2 with
    /// one drop item.
    /// </summary>
    public string GetDropItem(int index)
    {
        if (index < dropItems.Count)
        {
            return dropItems[index];
        }
        return string.Empty;
    }

    /// <summary>
    /// Copies into the existing instance so held references see the new values.
    /// </summary>
    public void CopyFrom(XiaoGuan sou)
    {
        daguanID = sou.daguanID;
        id = sou.id;
        locked = sou.locked;
        pass = sou.pass;
        leaveCount = sou.leaveCount;
        totalCount = sou.totalCount;
        power = sou.power;
        silver = sou.silver;
        exp = sou.exp;
        level = sou.level;
        gold = sou.gold;
        buyCount = sou.buyCount;
        // Clears and refills the list instead of assigning sou.dropItems, so this object keeps its
        // own list instance and never shares one with sou.
        dropItems.Clear();
        for (int i = 0; i < sou.dropItems.Count; ++i)
        {
            dropItems.Add(sou.dropItems[i]);
        }
        star = sou.star;
        fight = sou.fight;
    }
}

[ProtoContract]
public class DaGuanIndex
{
    [ProtoMember(1, IsRequired = true)]
    public int id;
    [ProtoMember(2, IsRequired = true)]
    public bool locked;
    [ProtoMember(3, IsRequired = true)]
    public bool pass;

    public DaGuanIndex()
    {

    }

    /// <summary>
    /// Field-by-field copy into the existing instance, matching the other CopyFrom methods here.
    /// </summary>
    public void CopyFrom(DaGuanIndex sou)
    {
        this.id = sou.id;
        this.locked = sou.locked;
        this.pass = sou.pass;
    }
}

[ProtoContract]
public class DaGuanInfo
{
    [ProtoMember(1, IsRequired = true)]
    public int id;
    [ProtoMember(2, IsRequired = true)]
    public bool locked;
    [ProtoMember(3, IsRequired = true)]
    public bool pass;
    [ProtoMember(4, IsRequired = true)]
    public int star;
    [ProtoMember(5, IsRequired = true)]
    public int boxStatus;

    public DaGuanInfo()
    {

    }

    public void CopyFrom(DaGuanInfo sou)
    {
        id = sou.id;
        locked = sou.locked;
        pass = sou.pass;
        star = sou.star;
        boxStatus = sou.boxStatus;
    }
}

[ProtoContract]
public class DaGuanReward
{
    [ProtoMember(1, IsRequired = true)]
    public int id;
    [ProtoMember(2, IsRequired = true)]
    public List<RewardItem> rewardItems;
}

[ProtoContract]
public class DaGuanDetail
{
    [ProtoMember(1, IsRequired = true)]
    public DaGuanInfo info;
    [ProtoMember(2, IsRequired = true)]
    public List<XiaoGuan> xiaoGuans;

    /// <summary>
    /// Reads through info, so info must be assigned before id is used; the constructor creates only
    /// the XiaoGuan list.
    /// </summary>
    public int id { get { return info.id; } }

    public DaGuanDetail()
    {
        this.xiaoGuans = new List<XiaoGuan>();
    }

    /// <summary>
    /// When counts match, each existing XiaoGuan is overwritten in place and keeps its identity.
    /// Otherwise dest is rebuilt with fresh copies: a dest of 3 and a sou of 4 ends with four new
    /// objects, and references to the old three no longer track the list.
    /// </summary>
    private void CopyList(List<XiaoGuan> dest, List<XiaoGuan> sou)
    {
        if (dest.Count == sou.Count)
        {
            for (int i = 0; i < dest.Count; ++i)
            {
                dest[i].CopyFrom(sou[i]);
            }
        }
        else
        {
            dest.Clear();
            for (int i = 0; i < sou.Count; ++i)
            {
                XiaoGuan detail = new XiaoGuan();
                detail.CopyFrom(sou[i]);
                dest.Add(detail);
            }
        }
    }

    /// <summary>
    /// Both info objects must be non-null, since the copy writes into the existing info rather than
    /// replacing it.
    /// </summary>
    public void CopyFrom(DaGuanDetail sou)
    {
        this.info.CopyFrom(sou.info);
        CopyList(xiaoGuans, sou.xiaoGuans);
    }
}


[ProtoContract]
public class InitPVEResp
{
    [ProtoMember(1, IsRequired = true)]
    public List<DaGuanIndex> daguans;
    [ProtoMember(2, IsRequired = true)]
    public DaGuanDetail currentDaGuan;
    [ProtoMember(3, IsRequired = true)]
    public int currentDaGuanIndex;
    [ProtoMember(4, IsRequired = true)]
    public int currentXiaoGuanIndex;

    /// <summary>
    /// Gives daguans and currentDaGuan non-null starting values before deserialization.
    /// </summary>
    public InitPVEResp()
    {
        this.daguans = new List<DaGuanIndex>();
        this.currentDaGuan = new DaGuanDetail();
    }

    /// <summary>
    /// Linear scan returning the first entry whose id matches, or null when none does, so callers
    /// must check the result.
    /// </summary>
    public DaGuanIndex FindDaGuanIndex(int daguanID)
    {
        foreach (var da in daguans)
        {
            if(da.id == daguanID)
            {
                return da;
            }
        }
        return null;
    }
}


[ProtoContract]
public class DaGuanDetailReq
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;
}

[ProtoContract]
public class StartPVEPB
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanID;
    [ProtoMember(3, IsRequired = true)]
    public string wuJiang1;
    [ProtoMember(4, IsRequired = true)]
    public string wuJiang2;
    [ProtoMember(5, IsRequired = true)]
    public string wuJiang3;
    [ProtoMember(6, IsRequired = true)]
    public string wuJiang4;

}

// 小关战斗返回实体类
[ProtoContract]
public class PVEBattleResp
{
    [ProtoMember(1, IsRequired = true)]
    public BattleEndRespExt battleEndResp;
    [ProtoMember(2, IsRequired = true)]
    public DaGuanInfo currentDaGuan;
    [ProtoMember(3, IsRequired = true)]
    public XiaoGuan currentXiaoGuan;
    [ProtoMember(4, IsRequired = true)]
    public XiaoGuan nextXiaoGuan;
    [ProtoMember(5, IsRequired = true)]
    public int currentDaGuanIndex;
    [ProtoMember(6, IsRequired = true)]
    public int currentXiaoGuanIndex;
    [ProtoMember(7, IsRequired = true)]
    public DaGuanDetail newDaGuan;
}

// 购买PVE请求
[ProtoContract]
public class BuyPVECountReq
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanID;

    public BuyPVECountReq() { }

    /// <summary>
    /// Sets only xiaoguanID; daguanID keeps its default of 0 unless assigned afterwards.
    /// </summary>
    public BuyPVECountReq(int xiaoguanID)
    {
        this.xiaoguanID = xiaoguanID;
    }
}

//购买PVE次数返回
[ProtoContract]
public class BuyPVECountResp
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanID;
    [ProtoMember(3, IsRequired = true)]
    public bool success;
    [ProtoMember(4, IsRequired = true)]
    public XiaoGuan xiaoGuan;
    [ProtoMember(5, IsRequired = true)]
    public PlayerInfo playerInfo;
}

//领取大关星级奖励请求
[ProtoContract]
public class GetDaguanRewardReq
{
    [ProtoMember(1, IsRequired = true)]
    public int daguanID;
    [ProtoMember(2, IsRequired = true)]
    public string daguanName;
}
//领取大关星级奖励返回
[ProtoContract]
public class GetDaguanRewardResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public DaGuanInfo daguan;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(4, IsRequired = true)]
    public List<PackageItemInfo> packageItems;
	[ProtoMember(5, IsRequired = true)]
	public List<WuJiangBase> infos;

    /// <summary>
    /// Both lists start empty so readers can iterate them even when the reply carries no entries.
    /// </summary>
    public GetDaguanRewardResp()
    {
        packageItems = new List<PackageItemInfo>();
        infos = new List<WuJiangBase>();
    }
}
