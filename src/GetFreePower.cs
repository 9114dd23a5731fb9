/*
 * Defines the protobuf messages for free power: a status with claim time windows, a claim request
 * naming a unit, and a claim result carrying the updated status and player info. Member numbers
 * are wire tags.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class FreePowerResp
{
    [ProtoMember(1, IsRequired = true)]
    public int id;

    [ProtoMember(2, IsRequired = true)]
    public bool timesup;

    [ProtoMember(3, IsRequired = true)]
    public List<FreePowerTime> times;

    public FreePowerResp()
    {
        // Keeps times non-null for a freshly built object before anything is read into it.
        times = new List<FreePowerTime>();
    }

    /// <summary>
    /// With equal counts, each existing FreePowerTime is overwritten in place. Otherwise the list
    /// is refilled with the source's own objects, so both responses then share those entries.
    /// </summary>
    public void CopyFrom(FreePowerResp sou)
    {
        id = sou.id;
        timesup = sou.timesup;
        if (times.Count == sou.times.Count)
        {
            for (int i = 0; i < sou.times.Count; i++)
            {
                times[i].CopyFrom(sou.times[i]);
            }
        }
        else
        {
            times.Clear();
            for (int i = 0; i < sou.times.Count; i++)
            {
                times.Add(sou.times[i]);
            }
        }
    }
}

[ProtoContract]
public class FreePowerTime
{
    [ProtoMember(1, IsRequired = true)]
    public int id;

    [ProtoMember(2, IsRequired = true)]
    public bool received;

    [ProtoMember(3, IsRequired = true)]
    public long startTime;

    [ProtoMember(4, IsRequired = true)]
    public long endTime;

    /// <summary>
    /// Copies all four fields, making this entry match the source.
    /// </summary>
    public void CopyFrom(FreePowerTime sou)
    {
        id = sou.id;
        received = sou.received;
        startTime = sou.startTime;
        endTime = sou.endTime;
    }
}

[ProtoContract]
public class GetFreePowerReq
{
    [ProtoMember(1, IsRequired = true)]
    public int id;

    [ProtoMember(2, IsRequired = true)]
    public string wuJiangName;
}

[ProtoContract]
public class GetFreePowerResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;

    [ProtoMember(2, IsRequired = true)]
    public int addPower;

    [ProtoMember(3, IsRequired = true)]
    public FreePowerResp freePowerResp;

    [ProtoMember(4, IsRequired = true)]
    public PlayerInfo playerInfo;
}
