/*
 * Protobuf contracts for mail: a mail record with its attachments, the reply to claiming
 * attachments, and a request that names one mail. The ProtoMember numbers are the wire tags and
 * must stay stable; sendTime is tag 13 and attachements is tag 12. The CopyFrom methods update an
 * existing instance in place, so references held elsewhere see the new values.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class PlayerMailDetail
{
    /// <summary>
    /// Values of status; the detail window treats 2 as attachments already claimed.
    /// </summary>
    public const int Status_New = 0;
    public const int Status_Read = 1;
    public const int Status_Rewarded = 2;
    /// <summary>
    /// Possible values of condType.
    /// </summary>
    public const int MailCond_None = 0;
    public const int MailCond_PlayerLevel = 1;
    public const int MailCond_VipLevel = 2;

    public PlayerMailDetail()
    {
        // Starts with an empty list, so CopyFrom can read Count on an instance built locally.
        this.attachements = new List<Attachement>();
    }

    [ProtoMember(1, IsRequired = true)]
    public long id;
    [ProtoMember(2, IsRequired = true)]
    public int mailType;
    [ProtoMember(3, IsRequired = true)]
    public int subType;
    [ProtoMember(4, IsRequired = true)]
    public bool isPersonal;
    [ProtoMember(5, IsRequired = true)]
    public int status;
    [ProtoMember(6, IsRequired = true)]
    public int condType;
    [ProtoMember(7, IsRequired = true)]
    public int condValue;
    [ProtoMember(8, IsRequired = true)]
    public string title;
    [ProtoMember(9, IsRequired = true)]
    public string abs;
    [ProtoMember(10, IsRequired = true)]
    public string content;
    [ProtoMember(11, IsRequired = true)]
    public string sender;
    [ProtoMember(13, IsRequired = true)]
    public string sendTime;
    [ProtoMember(12, IsRequired = true)]
    public List<Attachement> attachements
    {
        get;
        set;
    }
    // 过期时间 (毫秒时间戳)
    [ProtoMember(14, IsRequired = true)]
    public long deadline;

    public void CopyFrom(PlayerMailDetail sou)
    {
        this.id = sou.id;
        this.mailType = sou.mailType;
        this.subType = sou.subType;
        this.isPersonal = sou.isPersonal;
        this.status = sou.status;
        this.condType = sou.condType;
        this.condValue = sou.condValue;
        this.title = sou.title;
        this.abs = sou.abs;
        this.content = sou.content;
        this.sender = sou.sender;
        this.deadline = sou.deadline;
        // When the counts match, each attachment is updated in place by position; otherwise the
        // list is rebuilt. For example, 2 existing and 3 incoming gives three new copies.
        if (this.attachements.Count == sou.attachements.Count)
        {
            for (int i = 0; i < this.attachements.Count; i++)
            {
                this.attachements[i].CopyFrom(sou.attachements[i]);
            }
        }
        else
        {
            this.attachements.Clear();
            for (int j = 0; j < sou.attachements.Count; j++)
            {
                Attachement attachement = new Attachement();
                attachement.CopyFrom(sou.attachements[j]);
                this.attachements.Add(attachement);
            }
        }
        this.sendTime = sou.sendTime;
    }
}

[ProtoContract]
public class Attachement
{

    [ProtoMember(1, IsRequired = true)]
    public string ItemId {
        get;
        set;
    }

    [ProtoMember(2, IsRequired = true)]
    public int ItemNum
    {
        get;
        set;
    }

    public void CopyFrom(Attachement sou)
    {
        this.ItemId = sou.ItemId;
        this.ItemNum = sou.ItemNum;
    }
}

[ProtoContract]
public class ClickMailAttachementResp
{
	public const int Status_Success = 0;
	public const int Status_Fail = 1;
	public const int Status_expired = 2;

    public ClickMailAttachementResp()
    {
        // Both lists start empty rather than null.
        infos = new List<WuJiangBase>();
        this.packageItems = new List<PackageItemInfo>();
    }
	[ProtoMember(1, IsRequired = true)]
	public int status;
	[ProtoMember(2, IsRequired = true)]
    public PlayerInfo playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public PlayerMailDetail mail;
    [ProtoMember(4, IsRequired = true)]
    public List<WuJiangBase> infos;
    [ProtoMember(5, IsRequired = true)]
    public List<PackageItemInfo> packageItems;
}

[ProtoContract]
public class MailReq
{
	/// <summary>
	/// Names one mail by its id together with its isPersonal flag.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public bool isPersonal;
	[ProtoMember(2, IsRequired = true)]
	public long mailId;
}
