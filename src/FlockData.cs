/*
 * Describes one flock of warriors and decodes its packed warriorId list. For the player type the
 * list holds plain IDs. For the three formation types it is a run of header codes, each followed
 * by the IDs of one row, and it may hold repeat blocks that UnfoldWarriorId expands before
 * ForeachWarrior walks the rows. PreExcute rewrites flagged entries into negative header codes in
 * place, Decode splits a header into a z-interval type and a row type, and WarriorCnt counts
 * through ForeachWarrior.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class FlockData
{

    /// <summary>
    /// An entry above LOOP_BASE opens a repeat block whose repeat count is the value modulo
    /// LOOP_BASE, and an entry equal to LOOP_BASE closes it.
    /// </summary>
    public const int LOOP_BASE = 10000;
    /// <summary>
    /// Entries strictly between FLAG_BASE and LOOP_BASE are flagged headers whose last two digits
    /// form the header code.
    /// </summary>
    public const int FLAG_BASE = 100;
    public const int TYPE_PLAYER = 0;
    public const int TYPE_CONTI = 1;
    public const int TYPE_CONTI_VARY = 2;
    public const int TYPE_CONTI_SIMPLE = 3;
    public const int ROW_TYPE_C1 = 1;
    public const int ROW_TYPE_C2 = 2;
    public const int ROW_TYPE_C3 = 3;
    public const int ROW_TYPE_C4 = 4;
    public const int ROW_TYPE_C5 = 5;
    public const int INTERVALZ_TYPE_MELEE = 0;
    public const int INTERVALZ_TYPE_RANGE = 1;

    [ProtoMember(1, IsRequired = true)]
    public float posX;
    [ProtoMember(2, IsRequired = true)]
    public float posY;
    [ProtoMember(3, IsRequired = true)]
    public float dirX;
    [ProtoMember(4, IsRequired = true)]
    public float dirY;
    [ProtoMember(5, IsRequired = true)]
    public int typeId;
    [ProtoMember(6, IsRequired = true)]
    public List<int> warriorId;
    [ProtoMember(7, IsRequired = true)]
    public bool isOffensive;
    [ProtoMember(8, IsRequired = true)]
    public List<int> bossId;
    [ProtoMember(9, IsRequired = true)]
    public int createCnt = 8;
    [ProtoMember(10, IsRequired = true)]
    public int supplementCnt = 6;
    /// <summary>
    /// With no ProtoMember attribute, protobuf-net leaves this field out of the message.
    /// </summary>
    [HideInInspector]
    public bool isPassive;

    /// <summary>
    /// Both lists start empty, so ForeachWarrior and WarriorCnt work on a new instance.
    /// </summary>
    public FlockData()
    {
        warriorId = new List<int>();
        bossId = new List<int>();
    }

    /// <summary>
    /// Each entry strictly between 100 and 10000 becomes the negative of its last two digits, so
    /// 112 becomes -12, because C# % keeps the sign of -112. Repeat markers and other IDs stay
    /// untouched.
    /// </summary>
    public void PreExcute()
    {
        for (int i = warriorId.Count - 1; i >= 0; i--)
        {
            if (FLAG_BASE < warriorId[i] && warriorId[i] < LOOP_BASE)
            {
                warriorId[i] = -warriorId[i] % FLAG_BASE;
            }
        }
    }

    /// <summary>
    /// Takes a code of zero or below, whose tens digit gives the z-interval type and units digit
    /// the row type; -12 yields 1 (INTERVALZ_TYPE_RANGE) and 2 (ROW_TYPE_C2).
    /// </summary>
    public static void Decode(int warriorCode, out int zIntervalType, out int rowType)
    {
        zIntervalType = -warriorCode / 10;
        rowType = -warriorCode % 10;
    }

    /// <summary>
    /// Expands repeat blocks, so [10002, 5, 7, 10000, 9] becomes [5, 7, 5, 7, 9]. A block with no
    /// closing LOOP_BASE runs to the end of the list, and a marker in last position logs an error
    /// and returns what was unfolded so far.
    /// </summary>
    public List<int> UnfoldWarriorId()
    {
        List<int> dest = new List<int>(warriorId.Count * 2);
        for(int i = 0; i < warriorId.Count; i++)
        {
            if(warriorId[i] > LOOP_BASE)
            {
                //verify
                if(i + 1 > warriorId.Count - 1)
                {
                    Debug.LogError("wrong loop in flockData");
                    break;
                }
                //define
                var pivot = i + 1;
                var end = pivot;
                for(; end < warriorId.Count; end++)
                {
                    if(warriorId[end] == LOOP_BASE)
                    {
                        break;
                    }
                }
                int count = warriorId[i] % LOOP_BASE;
                for(int j = 0; j < count; j++)
                {
                    dest.AddRange(warriorId.GetRange(pivot, end - pivot));
                }
                // Setting i to end lets the loop's i++ step past the closing marker.
                i = end;
            }
            else
            {
                dest.Add(warriorId[i]);
            }
        }
        return dest;
    }

    public void ForeachWarrior(Action<int> action)
    {
        if(warriorId.Count == 0)
        {
            return;
        }
        // Any other typeId visits nothing.
        switch (typeId)
        {
            case TYPE_PLAYER:
                for (int i = 0; i < warriorId.Count; i++)
                {
                    if (warriorId[i] >= 0)
                    {
                        action(warriorId[i]);
                    }
                }
                break;
            case TYPE_CONTI:
            case TYPE_CONTI_VARY:
            case TYPE_CONTI_SIMPLE:
                var unfolded = UnfoldWarriorId();
                for(int i = 0; i < unfolded.Count; i++)
                {
                    int colCnt = 0;
                    // Non-negative headers are cut to their last two digits and negated, so 112,
                    // 12 and -12 all decode as range type with two columns.
                    int code = unfolded[i] >= 0 ? -(unfolded[i] % FLAG_BASE) : unfolded[i];
                    int zIntervalType, rowType;
                    Decode(code, out zIntervalType, out rowType);
                    // Row types outside 1 to 5 leave colCnt at 0, so that header is skipped on its
                    // own.
                    switch (rowType)
                    {
                        case ROW_TYPE_C1:
                            colCnt = 1;
                            break;
                        case ROW_TYPE_C2:
                            colCnt = 2;
                            break;
                        case ROW_TYPE_C3:
                            colCnt = 3;
                            break;
                        case ROW_TYPE_C4:
                            colCnt = 4;
                            break;
                        case ROW_TYPE_C5:
                            colCnt = 5;
                            break;

                    }
                    for(int j = 0; j < colCnt; j++)
                    {
                        // Negative entries inside a row are passed over, so they are neither
                        // visited nor counted.
                        if (unfolded[i + 1 + j] >= 0)
                        {
                            action(unfolded[i + 1 + j]);
                        }
                    }
                    // Jumps over the row's IDs so the next iteration lands on the next header.
                    i = i + colCnt;
                }
                break;
        }
    }

    #region common API
    /// <summary>
    /// Recomputed on every read by walking the whole list, and for formation types unfolding it
    /// first.
    /// </summary>
    public int WarriorCnt
    {
        get
        {
            var total = 0;
            this.ForeachWarrior(id => total++);
            return total;
        }
    }

    #endregion
}
