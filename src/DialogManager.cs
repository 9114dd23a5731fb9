/*
 * Loads the "guanqiadialog" table into TalkItem lists grouped by the guanqia column, sorts each
 * list by sub id, and serves the lists by that key. InitDialog must run before keys or
 * CheckDebateContent return anything. contents is never cleared, so each further call appends
 * another copy of every row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyCompany.Common;
using ResDB;


public class DialogManager : SingletonScriptable<DialogManager>
{
    private const string GuanQiaDialogTbl = "guanqiadialog";

    private const string DialogID = "id";
    private const string DialogGuanQia = "guanqia";
    private const string DialogSubID = "subid";
    private const string DialogZhenYing = "zhenying";
    private const string DialogWuJiang = "talker";
    private const string DialogContent = "content";

    /// <summary>
    /// Keyed by the guanqia value; each list holds that group's lines.
    /// </summary>
    private Dictionary<string, List<TalkItem>> contents = new Dictionary<string, List<TalkItem>>();

    protected override void OnDestroy()
    { }

    public void InitDialog()
    {
        var db = ResTableContainer.Get(GuanQiaDialogTbl);
        var ids = db.GetCol(DialogID);
        foreach (var id in ids)
        {
            // The column order passed to GetRow fixes d's indices: 0 guanqia, 1 subid, 2 zhenying,
            // 3 talker, 4 content.
            var d = db.GetRow(id, DialogGuanQia, DialogSubID, DialogZhenYing, DialogWuJiang, DialogContent);
            List<TalkItem> dialogs;
            if (contents.ContainsKey(d[0]))
            {
                dialogs = contents[d[0]];
            }
            else
            {
                dialogs = new List<TalkItem>();
                contents.Add(d[0], dialogs);
            }
            // int.Parse throws on a subid that is not a number, which stops the rest of the load.
            int subId = int.Parse(d[1]);
            // zhenying "1" gives enemy, "2" Me and "3" NoPerson. Any other value, including an
            // empty one, stays self.
            var type = DialogType.self;
            if (d[2].Equals("1"))
            {
                type = DialogType.enemy;
            }
            else if (d[2].Equals("2"))
            {
                type = DialogType.Me;
            }
            else if (d[2].Equals("3"))
            {
                type = DialogType.NoPerson;
            }
            TalkItem item = new TalkItem(subId, type, d[3], d[4]);
            dialogs.Add(item);
        }
        //顺序输出内容
        foreach (var pair in contents)
        {
            // Sorts ascending by ID so lines play in order; sub ids 3, 1, 2 become 1, 2, 3.
            pair.Value.Sort(delegate (TalkItem x, TalkItem y) {
                return x.ID - y.ID;
            });
        }
    }


    public string[] keys()
    {
        List<string> keys = new List<string>();
        foreach (var pair in contents)
        {
            keys.Add(pair.Key);
        }

		return keys.ToArray();
    }

    /// <summary>
    /// Returns a new array, so callers cannot change the stored list. An unknown key gives an empty
    /// array rather than null.
    /// </summary>
    public TalkItem[] CheckDebateContent(string key)
    {
        if (contents.ContainsKey(key))
        {
            return contents[key].ToArray();
        }
        return new TalkItem[0];
    }
}
