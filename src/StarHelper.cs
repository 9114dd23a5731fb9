/*
 * Maps a tier number to sprite names and hex label colors, and lays out a row of star icons under
 * a parent object. ShowStar lazily loads the star prefab once into a static field through
 * ObjectCache, then reuses children named like the prefab, frees surplus ones and adds missing
 * ones. Protobuf contracts for login messages and a set of table column-name constants follow.
 */
using System.Collections.Generic;
using System.Linq;
using LocalUtils;
using UnityEngine;


public class StarHelper
{
    #region STATIC
    public const string KEY_TONGYONGCAILIAO = "item_tongyongcailiao1";
    public const string EMPTY_HEAD = "ui_com_wupinbai2";
    public const string EMPTY_ITEM = "ui_com_wupinbai2";
    public const string STARPREFAB_NAME = "ui_item_smallstar";

    private static GameObject starPrefab;
    #endregion

    /// <summary>
    /// Values below 1 give EMPTY_HEAD, 1 to 4 each get their own frame, and every value of 5 or
    /// more shares the last one.
    /// </summary>
    public static string StarFrame(int star)
    {
        if (star < 1)
        {
            return EMPTY_HEAD;
        }
        if (star == 1)
        {
            return "ui_com_touxiang1";
        }
        else if (star == 2)
        {
            return "ui_com_touxianglv1";
        }
        else if (star == 3)
        {
            return "ui_com_touxianglan1";
        }
        else if (star == 4)
        {
            return "ui_com_touxiangzi1";
        }
        else
        {
            return "ui_com_touxiangcheng1";
        }
    }

    /// <summary>
    /// 0 and 1 share a frame; negatives other than -1 (say -2) miss every test and fall to the
    /// final branch, the same frame as 5 and above.
    /// </summary>
    public static string ItemFrame(int num)//提供 -1的支持，空图片
    {
        if (num == -1)
        {
            return EMPTY_ITEM;
        }
        if (num == 0 || num == 1)
        {
            return "ui_com_wupinbai1";
        }
        else if (num == 2)
        {
            return "ui_com_wupinlv1";
        }
        else if (num == 3)
        {
            return "ui_com_wupinlan1";
        }
        else if (num == 4)
        {
            return "ui_com_wupinzi1";
        }
        else
        {
            return "ui_com_wupincheng1";
        }
    }

    /// <summary>
    /// Uses the same tier split as ItemFrame but has no -1 case, so any negative value gets the
    /// final color.
    /// </summary>
    public static string LabelColor(int num)
    {
        if (num == 0 || num == 1)
        {
            return "ffffff";
        }
        else if (num == 2)
        {
            return "00ff00";
        }
        else if (num == 3)
        {
            return "00ceff";
        }
        else if (num == 4)
        {
            return "b05dff";
        }
        else
        {
            return "ff8c1f";
        }
    }

    /// <summary>
    /// Collects only direct children whose name equals the prefab's name, in child order; other
    /// children are ignored.
    /// </summary>
    private static GameObject[] CheckStars(GameObject parent, GameObject starPrefab)
    {
        List<GameObject> result = new List<GameObject>();
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            var screen = parent.transform.GetChild(i).gameObject;
            if (screen.name == starPrefab.name)
            {
                result.Add(screen);
            }
        }
        return result.ToArray();
    }


    /// <summary>
    /// Frees every child, not just stars, walking from the last index down so that removing a child
    /// cannot shift the indices still to visit.
    /// </summary>
    public static void ClearStar(GameObject parent)
    {
        for (var i = parent.transform.childCount - 1; i >= 0; i--)
        {
            Utils.Free(parent.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// On the first call the method returns at once and drawing happens later in the load callback,
    /// which captures all arguments.
    /// </summary>
    public static void ShowStar(GameObject parent, int count, int depth, Vector3 pos, Vector3 delta, int size, bool center = true)
    {
        if (starPrefab == null)
        {
            ObjectCache.instance.CacheAssets(false, "star", null, delegate
            {
                // Kept in the static field so later calls skip loading and draw immediately.
                starPrefab = ObjectCache.instance.CreateObject(STARPREFAB_NAME, false) as GameObject;
                ShowStar(parent, starPrefab, count, depth, pos, delta, size, center);
            }, STARPREFAB_NAME);
            return;
        }
        else
        {
            ShowStar(parent, starPrefab, count, depth, pos, delta, size, center);
        }
        
    }

    public static void ShowStar(GameObject parent, GameObject prefab,int count, int depth,Vector3 pos, Vector3 delta, int size, bool center = true)
    {
        var result = CheckStars(parent, prefab);
        if (center)
        {
            // Shifts the start back by half the row's length, so the row is centered on pos. For
            // example, count 3, delta (20,0,0), pos 0 gives a start of -20 and stars at -20, 0 and
            // 20.
            pos = -(count - 1) * delta / 2 + pos;
        }
        if (result.Length > count)
        {
            for (int i = count; i < result.Length; i++)
            {
                // Stars past count are freed; the first count are kept and repositioned.
                Utils.Free(result[i]);
            }
            for (int i = 0; i < count; i++)
            {
                var temp = result[i];
                temp.transform.localPosition = pos + delta * i;
            }

        }
        else
        {
            // Existing stars are only moved; their depth and size are left as they were.
            for (int i = 0; i < result.Length; i++)
            {
                var temp = result[i];
                temp.transform.localPosition = pos + delta * i;
            }

            for (int i = result.Length; i < count; i++)
            {
                GameObject star = NGUITools.AddChild(parent, prefab);
                // Renamed to the prefab's name so CheckStars finds it on later calls.
                star.name = prefab.name;
                star.transform.localPosition = pos + delta * i;
                Utils.SetActive(star, true); 
                UIWidget w = star.GetComponent<UIWidget>();
                // Each new star gets one more depth than the previous one.
                w.depth = depth + i;
                // Only shrinks: if either side exceeds size, both become size, so a 40x30 widget
                // with size 32 becomes 32x32.
                if (w.width > size
                    || w.height > size)
                {
                    w.width = size;
                    w.height = size;
                }
            }
        }

    }
}

/// <summary>
/// Field numbers are the protobuf wire tags, so changing them breaks compatibility with the other
/// side; all five fields are required.
/// </summary>
[ProtoBuf.ProtoContract]
public class U9LoginRequest
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string token;

    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public string udid;

    [ProtoBuf.ProtoMember(3, IsRequired = true)]
    public string channel;

    [ProtoBuf.ProtoMember(4, IsRequired = true)]
    public string subChannel;

    [ProtoBuf.ProtoMember(5, IsRequired = true)]
    public string platform;
}

/// <summary>
/// Carries the single required zone string.
/// </summary>
[ProtoBuf.ProtoContract]
public class LoginZoneRequest
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string zone;
}

/// <summary>
/// Reply holding only the needNickName flag.
/// </summary>
[ProtoBuf.ProtoContract]
public class LoginZoneResponse
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public bool needNickName;
}


/// <summary>
/// 此文件为根据表【startAni】自动生成的代码，禁止修改
/// </summary>
public class StartAniTbl
{
    /// <summary>
    /// Table name and column keys, usable as lookup strings.
    /// </summary>
    public const string tblName = "startAni";
    public const string actorName = "actorName";
    public const string job = "job";
    public const string weaponHandType = "weaponHandType";
    public const string weapon = "weapon";
    public const string assistWeapon = "assistWeapon";
    public const string stand = "stand";
    public const string win1 = "win1";
    public const string win2 = "win2";
    public const string startShow = "startShow";
}
