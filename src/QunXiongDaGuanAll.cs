/*
 * Holds one big stage's protobuf data: its info record and the list of its small stages. CopyFrom
 * copies into the existing info object and rebuilds the list with a fresh small-stage object for
 * each source entry. FindXiaoGuan returns the first small stage with the given id, or null.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class QunXiongDaGuanAll
{
    [ProtoMember(1, IsRequired = true)]
    public QunXiongDaGuanInfo info;
    [ProtoMember(2, IsRequired = true)]
    public List<QunXiongXiaoGuanInfo> xiaoguans;

    public QunXiongDaGuanAll()
    {
        info = new QunXiongDaGuanInfo();
        xiaoguans = new List<QunXiongXiaoGuanInfo>();
    }

    public void CopyFrom(QunXiongDaGuanAll sou)
    {
        info.CopyFrom(sou.info);
        xiaoguans.Clear();
        foreach (var xiaoguan in sou.xiaoguans)
        {
            var xiao = new QunXiongXiaoGuanInfo();
            xiao.CopyFrom(xiaoguan);
            xiaoguans.Add(xiao);
        }
    }

    public QunXiongXiaoGuanInfo FindXiaoGuan(int xiaoguanID)
    {
        return xiaoguans.Find(xiaoguan => xiaoguan.id == xiaoguanID);
    }
}
