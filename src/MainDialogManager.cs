/*
 * Loads the dialog table once into lists of lines keyed by wujiang name. It then picks random
 * speakers and lines while avoiding an immediate repeat of the last pick. A separate flag records
 * whether the greeting has been said. lastWuJiang and lastContent are the only memory kept between
 * calls, and each picker compares only against its own previous result.
 */
using System;
using System.Collections.Generic;
using LocalUtils;
using UnityEngine;

public class MainDialogManager : SingletonScriptable<MainDialogManager>
{
    private bool hasSayHello;

    private string lastWuJiang = string.Empty;

    /// <summary>
    /// Key is the table's wujiang column; the value holds every content line for that key, in table
    /// order.
    /// </summary>
    private Dictionary<string, List<string>> contents = new Dictionary<string, List<string>>();

    private string lastContent = string.Empty;

    protected override void OnDestroy()
    {
    }

    protected override void AfterCreate()
    {
        this.hasSayHello = false;
        // Rows sharing a wujiang value are grouped; for example, rows with wujiang A, B, A give A
        // two lines and B one.
        IResTable resTable = ResTableContainer.Get("dialog");
        string[] cols = resTable.GetCol("id");
        string[] array = cols;
        for (int i = 0; i < array.Length; i++)
        {
            string id = array[i];
            string[] row = resTable.GetRow(id, new string[]
            {
				"wujiang",
				"content"
            });
            List<string> list;
            if (this.contents.ContainsKey(row[0]))
            {
                list = this.contents[row[0]];
            }
            else
            {
                list = new List<string>();
                this.contents.Add(row[0], list);
            }
            list.Add(row[1]);
        }
    }

    public bool HasSayHello
    {
        get
        {
            return this.hasSayHello;
        }
    }

    public void SayHello()
    {
        this.hasSayHello = true;
    }

    public string CheckSayWuJiang(string[] wuJiangs)
    {
        string text = string.Empty;
        if (wuJiangs.Length == 0)
        {
            return text;
        }
        while (true)
        {
            // Range with int arguments excludes the upper bound, so num is always a valid index.
            // For example, with last pick X and input {X, Y}, draws of X repeat until Y comes up;
            // with {X} or {X, X} the first draw is accepted.
            int num = UnityEngine.Random.Range(0, wuJiangs.Length);
            text = wuJiangs[num];
            // Any different name breaks the loop; if every name equals the last one, it is repeated.
            if (!Utils.IsStrEqual(text, this.lastWuJiang) || wuJiangs.Length <= 1 || !Array.Exists(wuJiangs, w => !Utils.IsStrEqual(w, this.lastWuJiang)))
            {
                break;
            }
        }
        this.lastWuJiang = text;
        return text;
    }

    public string CheckSayContent(string wuJiangName)
    {
        string text = string.Empty;
        // Lines under the localized default key are used only when the named wujiang has none.
        string text2 = Localization.instance.Get("default");
        // Works on a copy so that the cached lists are never changed.
        List<string> list = new List<string>();
        if (this.contents.ContainsKey(wuJiangName))
        {
            list.AddRange(this.contents[wuJiangName]);
        }
        if (list.Count <= 0 && this.contents.ContainsKey(text2))
        {
            list.AddRange(this.contents[text2]);
        }
        if (list.Count == 0)
        {
            return text;
        }
        // Avoids repeating the previous line unless only one line is available. The loop keeps
        // drawing while every pick matches the last line, unless every entry equals that line.
        while (true)
        {
            int num = UnityEngine.Random.Range(0, list.Count);
            text = list[num];
            if (!Utils.IsStrEqual(text, this.lastContent) || list.Count <= 1 || !list.Exists(c => !Utils.IsStrEqual(c, this.lastContent)))
            {
                break;
            }
        }
        this.lastContent = text;
        return text;
    }
}
