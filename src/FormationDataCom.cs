/*
 * Models a named formation as a protobuf-serialized list of slot-number-to-hero-name entries.
 * Lookups scan that list linearly by slot number. The first assignment to a slot adds an entry for
 * it. A slot whose name is null or empty counts as unfilled.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

public class FormationPosType
{
    public const int pos_1 = 1;
    public const int pos_2 = 2;
    public const int pos_3 = 3;
    public const int pos_4 = 4;
}

[ProtoContract]
public class FormationPos
{
    [ProtoMember(1, IsRequired = true)]
    public int pos;
    [ProtoMember(2, IsRequired = true)]
    public string wuJiang;

    public void CopyFrom(FormationPos sou)
    {
        pos = sou.pos;
        wuJiang = sou.wuJiang;
    }
}

[ProtoContract]
public class Formation
{
    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public List<FormationPos> wuJiangs;
    /// <summary>
    /// Alias of wuJiangs that returns the same list, not a copy.
    /// </summary>
    public List<FormationPos> positions { get { return wuJiangs; } }

    public Formation()
    {
        wuJiangs = new List<FormationPos>();
    }

    /// <summary>
    /// Clears this list and fills it with new FormationPos copies, so the result shares no entries
    /// with sou.
    /// </summary>
    public void CopyFrom(Formation sou)
    {
        name = sou.name;
        wuJiangs.Clear();
        for (int i = 0; i < sou.wuJiangs.Count; i++)
        {
            FormationPos pos = new FormationPos();
            pos.CopyFrom(sou.wuJiangs[i]);
            wuJiangs.Add(pos);   
        }
    }

    /// <summary>
    /// Matches by exact string equality and skips entries with a null name, so a null argument
    /// always gives false.
    /// </summary>
    public bool IsBattled(string wuJiangName)
    {
        for (int i = 0; i < wuJiangs.Count; i++)
        {
            if (wuJiangs[i].wuJiang != null)
            {
                if (wuJiangs[i].wuJiang.Equals(wuJiangName))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Every entry whose pos matches is overwritten, not just the first. If none matches, one new
    /// entry is appended; for example, with slots 1 and 3 filled, setWuJiangName(2, name) adds a
    /// third entry.
    /// </summary>
    public void setWuJiangName(int pos, string wuJiangName)
    {
        bool find = false;
        for (int i = 0; i < wuJiangs.Count; i++)
        {
            if (wuJiangs[i].pos == pos)
            {
                find = true;
                wuJiangs[i].wuJiang = wuJiangName;
            }
        }

        if (!find)
        {
            FormationPos formPos = new FormationPos();
            formPos.pos = pos;
            formPos.wuJiang = wuJiangName;
            wuJiangs.Add(formPos);
        }
    }

    /// <summary>
    /// Returns the first matching entry's name, which may itself be null; string.Empty means no
    /// entry exists for pos.
    /// </summary>
    public string checkWuJiangName(int pos)
    {
        for (int i = 0; i < wuJiangs.Count; i++)
        {
            if (wuJiangs[i].pos == pos)
            {
                return wuJiangs[i].wuJiang;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Also true when the list has no entries at all.
    /// </summary>
    public bool isEmpty()
    {
        bool isEmpty = true;
        for (int i = 0; i < wuJiangs.Count;i++ )
        {
            if( ! String.IsNullOrEmpty(wuJiangs[i].wuJiang))
            {
                isEmpty = false;
                break;
            }
        }

        return isEmpty;
    }
}
