/*
 * Loads the free-power dialog table once into lists of lines keyed by "unit_day". CheckSayContent
 * picks one line at random, falling back to the default lines for that day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreePowerDialogManager : SingletonScriptable<FreePowerDialogManager>
{
    public const string freeTimeDialog = "freePowerDialog";
    public const string freeTimeDialog_id = "id";
    public const string freeTimeDialog_time = "time";
    public const string freeTimeDialog_wuJiang = "wujiang";
    public const string freeTimeDialog_content = "content";


    /// <summary>
    /// Key is "wujiang_time", for example "A_1"; each value holds every content line for that pair,
    /// in table order.
    /// </summary>
    private Dictionary<string, List<string>> contents = new Dictionary<string, List<string>>();

    protected override void OnDestroy()
    {
    }

    /// <summary>
    /// GetRow returns values in the requested column order, so values[0] is the unit, [1] the time
    /// and [2] the content. Two rows with unit A and time 1 give "A_1" a two-line list.
    /// </summary>
    protected override void AfterCreate()
    {
        IResTable table = ResTableContainer.Get(freeTimeDialog);
        string[] ids = table.GetCol(freeTimeDialog_id);
        foreach (var item in ids)
        {
            string[] values = table.GetRow(item, freeTimeDialog_wuJiang, freeTimeDialog_time, freeTimeDialog_content);
            List<string> list;
            string key = values[0] + "_" + values[1];
            if (contents.ContainsKey(key))
            {
                list = contents[key];
            }
            else
            {
                list = new List<string>();
                contents.Add(key, list);
            }
            list.Add(values[2]);
        }
    }

    /// <summary>
    /// 获取武将说的话,如果没有这个武将的台词，从默认台词中随机找一个
    /// </summary>
    /// <param name="wuJiangName"></param>
    /// <param name="day"></param>
    /// <returns></returns>
    public string CheckSayContent(string wuJiangName, int day)
    {
        string szKey = wuJiangName + "_" + day;
        // The default key uses the localized "default" text, so default rows in the table must use
        // that same text.
        string szDefaultKey = Localization.instance.Get("default") + "_" + day;

        List<string> defaultSzList = new List<string>();
        if (contents.ContainsKey(szKey))
        {
            defaultSzList.AddRange(contents[szKey]);
        }

        // Default lines are used only when the unit has no lines at all for that day.
        if (defaultSzList.Count <= 0)
        {
            if (contents.ContainsKey(szDefaultKey))
            {
                defaultSzList.AddRange(contents[szDefaultKey]);
            }
        }

        if (defaultSzList.Count <= 0)
            return string.Empty;

        // The upper bound is exclusive for ints, so the index runs 0 to Count-1.
        int index = UnityEngine.Random.Range(0, defaultSzList.Count);
        return defaultSzList[index];
    }
}
