/*
 * Protobuf response that carries five long time values, an int dayTime, a FreePowerTime list,
 * player info, a hasMail flag and mail data, with every member tagged as required.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class LoadTimeResp
{
    [ProtoMember(1,IsRequired=true)]
    public long refreshTime;

    [ProtoMember(2,IsRequired=true)]
    public long nextFreeTime;

    [ProtoMember(3,IsRequired=true)]
    public long nextSilverFreeTime;
    
    [ProtoMember(4,IsRequired=true)]
    public long payGiftStartTime;

    [ProtoMember(5,IsRequired=true)]
    public long payGiftEndTime;

    [ProtoMember(6,IsRequired=true)]
    public int dayTime;

    [ProtoMember(7,IsRequired=true)]
    public List<FreePowerTime> freePowerTimes;

    [ProtoMember(8,IsRequired=true)]
    public PlayerInfo playerInfo;

    [ProtoMember(9,IsRequired=true)]
    public bool hasMail;

    [ProtoMember(10,IsRequired=true)]
    public PlayerMailInfo mails;

    public LoadTimeResp()
    {
        // The list is created here, so a newly constructed instance holds an empty freePowerTimes
        // list rather than null.
        freePowerTimes=new List<FreePowerTime>();
    }
}
