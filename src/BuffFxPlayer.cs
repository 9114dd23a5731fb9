/*
 * Plays looping buff effects on a soldier, sorted into four body positions. The static constructor
 * reads the "skill_buff_res" table once. It builds one template list per position and a lookup
 * from buff id to list slot. Each instance clones those templates, so activity flags belong to one
 * soldier. Play marks a record active and starts its effect at the position's pivot, while Stop
 * and StopAll only clear flags that the effect callbacks poll. Head records share one spot in
 * turn: each shows for a time slice, then hands over to the next active record.
 */
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

public class BuffFxPlayer
{
    /// <summary>
    /// Where a buff id lives: the position list it belongs to and its index in that list's items.
    /// </summary>
    private class BuffIndex
    {
        public int posId;
        public int listId;
    }

    /// <summary>
    /// One effect entry; isActive marks a buff currently applied and is polled by the callback of
    /// the effect started for it.
    /// </summary>
    private class PlayRec
    {
        public int posId;
        public string fxFullName;
        public bool isActive;

        public PlayRec(int posId, string fxFullName)
        {
            this.posId = posId;
            this.fxFullName = fxFullName;
        }

        public static PlayRec Clone(PlayRec sample)
        {
            PlayRec clone = new PlayRec(sample.posId, sample.fxFullName);
            clone.isActive = sample.isActive;
            return clone;
        }
    }

    /// <summary>
    /// Per-position state: activeCnt counts the records with isActive set, playing is the record
    /// most recently started, and routineId tags the newest DoPlay so older head callbacks can tell
    /// they were superseded.
    /// </summary>
    private class PlayList
    {
        /// <summary>
        /// Rotation period shared out among the active head records.
        /// </summary>
        private const float TOTAL_SEC = 2f;

        public List<PlayRec> items;
        public int activeCnt;
        public PlayRec playing;
        public int routineId;

        public PlayList()
        {
            this.items = new List<PlayRec>();
        }

        public void StopAll()
        {
            activeCnt = 0;
            playing = null;
            for (int i = 0; i < items.Count; ++i) items[i].isActive = false;
            // routineId -1 makes every running head callback see a mismatch and end; items lose
            // isActive.
            routineId = -1;
        }

        public float TimeSlice
        {
            get
            {
                // With one or no active record there is nothing to rotate to, so the slice never
                // expires; with 4 active records each gets 2 / 4 = 0.5 seconds.
                if (activeCnt <= 1) return float.MaxValue;
                return TOTAL_SEC / activeCnt;
            }
        }

        /// <summary>
        /// Records are copied one by one so instances never share isActive flags; playing is copied
        /// as a reference, and the templates are never played, so it is null there.
        /// </summary>
        public static PlayList Clone(PlayList sample)
        {
            PlayList clone = new PlayList();
            clone.activeCnt = sample.activeCnt;
            clone.playing = sample.playing;
            clone.routineId = sample.routineId;
            for (int i = 0; i < sample.items.Count; ++i)
            {
                clone.items.Add(PlayRec.Clone(sample.items[i]));
            }
            return clone;
        }
    }

    /// <summary>
    /// Position ids are both indexes into playList and sampleList and the values of the table's
    /// second column; POS_CNT is their count.
    /// </summary>
    public const int POS_HEAD = 0;
    public const int POS_CHEST = 1;
    public const int POS_FOOT = 2;
    public const int POS_DOUBLE_HAND = 3;

    public const int POS_CNT = 4;

    List<PlayList> playList;

    Soldier owner;

    /// <summary>
    /// Shared by all players, so every DoPlay in the process gets a distinct routineId.
    /// </summary>
    static int _id;

    static List<PlayList> sampleList;

    /// <summary>
    /// Indexed by buff id 0 to 40; an entry stays null when the table has no row for that id or its
    /// position does not parse to a non-negative number.
    /// </summary>
    static BuffIndex[] indexDict;

    /// <summary>
    /// Rotation used for head and chest effects.
    /// </summary>
    static readonly Quaternion RotationHead = Quaternion.Euler(270f, 90f, 0f);

    public BuffFxPlayer(Soldier owner)
    {
        this.owner = owner;
        playList = new List<PlayList>();
        for (int i = 0; i < POS_CNT; i++)
        {
            // Each soldier works on its own copies of the templates filled by the static
            // constructor.
            playList.Add(PlayList.Clone(sampleList[i]));
        }
    }

    static BuffFxPlayer()
    {
        sampleList = new List<PlayList>();
        for (int i = 0; i < POS_CNT; i++)
        {
            sampleList.Add(new PlayList());
        }
        indexDict = new BuffIndex[41];

        IResTable restable = ResTableContainer.ecj("skill_buff_res");
        // Rows are read from id 40 down to 0, so within one position higher ids get lower list
        // slots; if ids 3 and 7 are both head buffs, 7 gets listId 0 and 3 gets listId 1.
        for (int i = 40; i >= 0; i--)
        {
            BuffIndex bi = new BuffIndex();
            string[] fields = restable.GetRowAll(i.ToString());
            if (fields != null)
            {
                // Column 1 holds the position and column 0 the effect name; a position that fails
                // to parse becomes -1 and the row is skipped.
                bi.posId = Utils.TryParse(fields[1], -1);
                if (bi.posId >= 0)
                {
                    bi.listId = sampleList[bi.posId].items.Count;
                    PlayRec pr = new PlayRec(bi.posId, fields[0]);
                    sampleList[bi.posId].items.Add(pr);
                    indexDict[i] = bi;
                }
            }
        }
    }

    /// <summary>
    /// Only the double-hand position yields a second pivot, which gets a second copy of the effect;
    /// an unknown position yields a null first pivot.
    /// </summary>
    void GetPivot(int posId, out Transform p1, out Transform p2)
    {
        p2 = null;
        switch (posId)
        {
            case POS_HEAD:
                p1 = owner.SkillTransform;
                break;
            case POS_CHEST:
                p1 = owner.BodyTransform;
                break;
            case POS_FOOT:
                p1 = owner.FeetTransform;
                break;
            case POS_DOUBLE_HAND:
                p1 = owner.AttackTransform;
                p2 = owner.AttackTransform;
                break;
            default:
                p1 = null;
                break;
        }
    }

    /// <summary>
    /// Only head effects take turns; at every other position all active records play at once.
    /// </summary>
    bool ShowInTurn(int posId)
    {
        return posId == POS_HEAD;
    }

    Vector3 GetLocalPos(int posId)
    {
        switch (posId)
        {
            case POS_HEAD:
                // Offset applied only to head effects; the other positions play at the pivot
                // itself.
                return new Vector3(-0.5f, -0.2f, 0);
            default:
                break;
        }
        return Vector3.zero;
    }

    Quaternion GetLocalRotation(int posId)
    {
        switch (posId)
        {
            case POS_HEAD:
            case POS_CHEST:
                return RotationHead;
            default:
                break;
        }
        return Quaternion.identity;
    }

    /// <summary>
    /// Starts the effect of items[id] unless it is already the list's playing record, which makes
    /// repeated Play calls harmless. activeCnt rises only when the record goes from inactive to
    /// active. Taking a fresh routineId makes the previous head effect's callback return true on
    /// its next check, so a head record always replaces the one before it. At other positions
    /// playing is overwritten, but earlier effects keep running because their callbacks check only
    /// their own isActive.
    /// </summary>
    void DoPlay(PlayList list, int id)
    {
        PlayRec item = list.items[id];
        if (list.playing != null)
        {
            if (object.ReferenceEquals(list.playing, item)) return;
        }
        if (item.isActive == false) list.activeCnt++;
        item.isActive = true;
        list.playing = item;
        int myRoutineId = _id++;
        list.routineId = myRoutineId;
        float startTime = Time.time;
        Transform p1, p2;
        GetPivot(item.posId, out p1, out p2);
        Vector3 localPos = GetLocalPos(item.posId);
        Quaternion localRotation = GetLocalRotation(item.posId);

        {
            bool isPlayingP1 = true;
            // The first callback returns true once this effect should end. For a head record that
            // happens when it was superseded, deactivated, or its slice ran out; in the last two
            // cases it first scans forward circularly for the next active record and plays it.
            // Example: three items, active 0 and 2, current id 0: cnt goes 1 (inactive) then 2
            // (active), loop is 2 < 3, so DoPlay(list, 2). If the scan only finds the current
            // record again, loop reaches Count and nothing is replayed.
            FXManager.instance.Play(item.fxFullName, p1, localPos, localRotation, null, () =>
            {
                if (ShowInTurn(item.posId))
                {
                    if (list.routineId != myRoutineId) return true;
                    if (item.isActive == false || (Time.time - startTime > list.TimeSlice))
                    {
                        // switch to next "alive" id
                        if (list.activeCnt > 0)
                        {
                            int cnt = id;
                            int loop = 0;
                            while (loop < list.items.Count)
                            {
                                cnt = (cnt + 1) % list.items.Count;
                                loop++;
                                if (list.items[cnt].isActive) break;
                            }
                            if (loop < list.items.Count) DoPlay(list, cnt);
                        }
                        return true;
                    }
                    return false;
                }
                else
                {
                    // Non-head effects run until their own record is deactivated.
                    return !item.isActive;
                }
            }, () =>
            {
                // The second callback clears isPlayingP1, which the effect on the second pivot
                // watches.
                isPlayingP1 = false;
            });
            if (p2 != null)
            {
                // The mirrored effect on the second pivot returns true, and so ends, as soon as
                // isPlayingP1 has been cleared.
                GameObject go = FXManager.instance.Play(item.fxFullName, p2, localPos, localRotation, null, () =>
                {
                    return !isPlayingP1;
                });
            }
        }
    }

    public void Play(int buffId)
    {
        // Ids outside 0 to 40 throw on the array access; ids without a usable table row are
        // ignored.
        var bi = indexDict[buffId];
        if (bi != null)
        {
            PlayList list = playList[bi.posId];
            DoPlay(list, bi.listId);
        }
    }

    /// <summary>
    /// Only the flag and the count change here; the effect ends when its callback next polls
    /// isActive. Clearing playing lets a later Play of the same buff start a new effect instead of
    /// returning early.
    /// </summary>
    public void Stop(int buffId)
    {
        var bi = indexDict[buffId];
        if (bi != null)
        {
            PlayList list = playList[bi.posId];
            PlayRec item = list.items[bi.listId];
            if (item.isActive)
            {
                item.isActive = false;
                list.activeCnt--;
                if (object.ReferenceEquals(list.playing, item)) list.playing = null;
            }
        }
    }

    /// <summary>
    /// Resets every position list; the running effects end as their callbacks poll.
    /// </summary>
    public void StopAll()
    {
        for (int i = 0; i < POS_CNT; i++)
        {
            playList[i].StopAll();
        }
    }
}
