/*
 * Protobuf contract for the mail list reply: a dayTime value plus every mail.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class PlayerMailInfo
{
    public PlayerMailInfo()
    {
        this.mails = new List<PlayerMailDetail>();
    }

    [ProtoMember(1, IsRequired = true)]
    public int dayTime;
    [ProtoMember(2, IsRequired = true)]
    public List<PlayerMailDetail> mails
    {
        get;
        set;
    }

    public void CopyFrom(PlayerMailInfo info)
    {
        this.dayTime = info.dayTime;
        // With equal counts, each mail is updated in place by position; with a different count,
        // the list is cleared and refilled with new copies. Mails are therefore matched by index,
        // not by id.
        if (this.mails.Count == info.mails.Count)
        {
            for (int i = 0; i < this.mails.Count; i++)
            {
                this.mails[i].CopyFrom(info.mails[i]);
            }
            return;
        }
        this.mails.Clear();
        for (int j = 0; j < info.mails.Count; j++)
        {
            PlayerMailDetail playerMailDetail = new PlayerMailDetail();
            playerMailDetail.CopyFrom(info.mails[j]);
            this.mails.Add(playerMailDetail);
        }
    }
}
