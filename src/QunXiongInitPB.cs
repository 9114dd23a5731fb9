/*
 * Protobuf root for the whole mode, holding every big stage, with lookups that chain from a
 * big-stage id to its small stage or formation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class QunXiongInitPB
{
    [ProtoMember(1, IsRequired = true)]
    public List<QunXiongDaGuanAll> daGuans;

    public QunXiongInitPB()
    {
        daGuans = new List<QunXiongDaGuanAll>();
    }

    public void CopyFrom(QunXiongInitPB sou)
    {
        // An empty list takes the source list itself, so both objects then share one list. Equal
        // counts copy entry by entry into the existing objects, and any other count leaves the
        // list unchanged.
        if (daGuans.Count == 0)
        {
            daGuans = sou.daGuans;
        }
        else if (daGuans.Count == sou.daGuans.Count)
        {
            for (int i = 0; i < sou.daGuans.Count; ++i)
            {
                daGuans[i].CopyFrom(sou.daGuans[i]);
            }
        }
    }

    public QunXiongDaGuanAll FindDaGuanAll(int daguanID)
    {
        return daGuans.Find(daguan => daguan.info.id == daguanID);
    }

    public QunXiongXiaoGuanInfo FindXiaoGuan(int daguanID, int xiaoguanID)
    {
        // Both lookups expect daguanID to exist, since FindDaGuanAll returns null otherwise and
        // the member access that follows would throw.
        return FindDaGuanAll(daguanID).FindXiaoGuan(xiaoguanID);
    }

    public Formation FindFormation(int daguanID)
    {
        return FindDaGuanAll(daguanID).info.formation;
    }
}
