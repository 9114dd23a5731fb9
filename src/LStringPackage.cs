/*
 * Defines the protobuf messages for asking where an item drops and for the reply, plus integer
 * constants for drop source kinds and stage statuses. A request carries an item name. The reply
 * lists sources, each pairing a DropTableItem with item name strings, and can pick the first
 * source that is open to the player.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class DropTableItem
{
    [ProtoMember(1, IsRequired=true)]
    public string itemName;
    [ProtoMember(2, IsRequired=true)]
    public int type;
    [ProtoMember(3, IsRequired=true)]
    public string id1;
    [ProtoMember(4, IsRequired=true)]
    public string id2;
    [ProtoMember(5, IsRequired=true)]
    public int status;
}

[ProtoContract]
public class DropGuideReq
{
    [ProtoMember(1, IsRequired=true)]
    public string itemName;
}

[ProtoContract]
public class DropSourceItem
{
    /// <summary>
    /// The constructor gives the list a value, so a message built in code starts with an empty list
    /// rather than null.
    /// </summary>
    public DropSourceItem()
    {
        this.dropItems = new List<string>();
    }

    [ProtoMember(1, IsRequired=true)]
    public DropTableItem dropSource;
    [ProtoMember(2, IsRequired=true)]
    public List<string> dropItems;
}

[ProtoContract]
public class DropGuideResp
{
    public DropGuideResp()
    {
        this.dropSourceItems = new List<DropSourceItem>();
    }

    /// <summary>
    /// Scans dropSourceItems in order and returns the first source whose status is 2, 3 or 4, the
    /// GuanQiaStatus values Unlocked, passed and ThreeStar. It returns null when the list is empty
    /// or holds only other statuses, so callers must handle null.
    /// </summary>
    public DropSourceItem FindUnlockedItem()
    {
        using (List<DropSourceItem>.Enumerator enumerator = this.dropSourceItems.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                DropSourceItem current = enumerator.Current;
                // A status of -1, 0, 1 or any other value falls through to continue.
                if ((current.dropSource.status != 2) && ((current.dropSource.status != 3) && (current.dropSource.status != 4)))
                {
                    continue;
                }
                return current;
            }
        }
        return null;
    }

    [ProtoMember(1, IsRequired=true)]
    public string itemName;
    [ProtoMember(2, IsRequired=true)]
    public int count;
    [ProtoMember(3, IsRequired=true)]
    public List<DropSourceItem> dropSourceItems;
}

/// <summary>
/// Plain int constants, so they can be compared directly with DropTableItem.type.
/// </summary>
public class DropSourceType
{
    public const int PVE = 1;
    public const int LIEZHUAN = 2;
    public const int PVP = 3;
    public const int AlwaysAttack = 4;
    public const int JJCExchange = 5;
    public const int GCBZExchange = 6;
    public const int HengSao = 7;
    public const int QunXiong = 8;
}

/// <summary>
/// Values compared against DropTableItem.status; FindUnlockedItem treats 2 to 4 as reachable.
/// </summary>
public class GuanQiaStatus
{
    public const int NoWayToGet = -1;
    public const int None = 0;
    public const int Locked = 1;
    public const int Unlocked = 2;
    public const int passed = 3;
    public const int ThreeStar = 4;
}
