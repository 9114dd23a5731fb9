/*
 * Protobuf item holding a name and its list of stages, with an in-place copy and a lookup of a
 * stage by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class LieZhuanItem
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiang;
    [ProtoMember(2, IsRequired = true)]
    public List<LieZhuanXiaoGuan> xiaoGuans;

    public LieZhuanItem()
    {
        xiaoGuans = new List<LieZhuanXiaoGuan>();
    }

    /// <summary>
    /// When the lengths match, existing stage objects are updated in place, so anyone holding them
    /// sees the new values. When the lengths differ, the list is cleared and rebuilt with new
    /// copies. An empty source clears the list.
    /// </summary>
    public void CopyFrom(LieZhuanItem sou)
    {
        wuJiang = sou.wuJiang;
        if (xiaoGuans.Count == sou.xiaoGuans.Count)
        {
            for (int i = 0; i < sou.xiaoGuans.Count; i++)
            {
                xiaoGuans[i].CopyFrom(sou.xiaoGuans[i]);
            }
        }
        else
        {
            xiaoGuans.Clear();
            for (int i = 0; i < sou.xiaoGuans.Count; i++)
            {
                LieZhuanXiaoGuan n = new LieZhuanXiaoGuan();
                n.CopyFrom(sou.xiaoGuans[i]);
                xiaoGuans.Add(n);
            }
        }
    }

    /// <summary>
    /// Linear scan that returns the first stage with a matching id, or null when none matches.
    /// </summary>
    public LieZhuanXiaoGuan FindXiaoGuan(int xiaoGuanId)
    {
        for (int i = 0; i < xiaoGuans.Count; i++)
        {
            if (xiaoGuans[i].xiaoguanId == xiaoGuanId)
            {
                return xiaoGuans[i];
            }
        }
        return null;
    }
}
