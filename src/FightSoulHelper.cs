/*
 * Static helpers for showing fight souls. One plays a soul's effect looked up from the fightsoul
 * table; the others map star and type values to frame sprites, attribute sprites and colors.
 * Values outside 1–5 fall back to defaults.
 */
using UnityEngine;

public class FightSoulHelper : MonoBehaviour
{
    public static void PlayFightSoulFX(UI3DFX fx, int type, int star)
    {
        // The row id is type_star, so type 2 with star 3 reads row "2_3".
        string id = FightSoulTbl.GetKey(type, star);
        string fxName = ResTableFullNameWrapper.GetItem(FightSoulTbl.tbl, id, FightSoulTbl.fx);
        // With no effect name, the call leaves whatever fx already shows.
        if (!string.IsNullOrEmpty(fxName))
        {
            // Old effect instances under fx are destroyed so only the new effect remains.
            for (int i = fx.transform.childCount - 1; i >= 0; --i)
            {
                Destroy(fx.transform.GetChild(i).gameObject);
            }
            fx.fxName = fxName;
            fx.Play(null);
        }
    }

    /// <summary>
    /// Stars 1–5 each have their own frame; any other value, such as 0 for an empty slot, uses the
    /// star 1 frame.
    /// </summary>
    public static string fightSoulFrameSpriteName(int star)
    {
        if (star == 1)
        {
            return "ui_com_yuankuang1";
        }
        else if (star == 2)
        {
            return "ui_com_yuankuang2";
        }
        else if (star == 3)
        {
            return "ui_com_yuankuang3";
        }
        else if (star == 4)
        {
            return "ui_com_yuankuang4";
        }
        else if (star == 5)
        {
            return "ui_com_yuankuang5";
        }
        else
        {
            return "ui_com_yuankuang1";
        }
    }

    /// <summary>
    /// Types 1–5 map to sprites, and any other type returns an empty string.
    /// </summary>
    public static string fightSoulAttrSpriteName(int type)
    {
        if (type == 1)
        {
            return "ui_com_wupinbai1";
        }
        if (type == 2)
        {
            return "ui_com_wupinlv1";
        }
        else if (type == 3)
        {
            return "ui_com_wupinlan1";
        }
        if (type == 4)
        {
            return "ui_com_wupinzi1";
        }
        else if (type == 5)
        {
            return "ui_com_wupincheng1";
        }

        return string.Empty;
    }

    /// <summary>
    /// Types 3 and 5 use custom 0–255 RGB values divided by 255, and unknown types get white.
    /// </summary>
    public static Color TypeColor(int type)
    {
        if (type == 1)
        {
            return Color.yellow;
        }
        else if (type == 2)
        {
            return Color.green;
        }
        else if (type == 3)
        {
            return new Color(11 / 255f, 164 / 255f, 232 / 255f);
        }
        else if (type == 4)
        {
            return Color.red;
        }
        else if (type == 5)
        {
            return new Color(183 / 255f, 157 / 255f, 82 / 255f);
        }

        return Color.white;
    }

    /// <summary>
    /// Star 1 and any unknown star share white.
    /// </summary>
    public static Color StarColor(int star)
    {
        if (star == 1)
        {
            return Color.white;
        }
        else if (star == 2)
        {
            return Color.green;
        }
        else if (star == 3)
        {
            return new Color(0, 206 / 255f, 1);
        }
        else if (star == 4)
        {
            return new Color(176 / 255f, 93 / 255f, 1);
        }
        else if (star == 5)
        {
            return new Color(1, 205 / 255f, 0);
        }

        return Color.white;
    }
}
