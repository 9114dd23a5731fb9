/*
 * Loads floating combat text styles from the hudInfo table and looks them up when damage text is
 * shown. InitHudInfo splits rows into red-camp and black-camp arrays and builds per-camp
 * dictionaries from info type to array index. ShowText picks the record for a camp and type, turns
 * its track into a fly direction and hands the values to HUDTextManager. InitHudInfo must run
 * before any ShowText call, since the arrays are null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Values match the integers in the table's trackType column, cast directly after int.Parse.
/// </summary>
public enum FightHUDTrackType
{
    VerticalTop = 0, //上浮
    Left2Right  = 1, //左往右
    Right2Left  = 2  //右往左
}

public class FightHUDInfo : SingletonBehaviour<FightHUDInfo>
{
    /// <summary>
    /// One parsed row of the hudInfo table, with colors already scaled to Unity's 0–1 range.
    /// </summary>
    public class InfoRec
    {
        public FightHUDInfoType type;
        public FightHUDTrackType track;
        public string textTemp;
        public bool zoomEffect;

        public string fontName;
        public int fontSize;
        public Effect effect;
        public Color bottomColor;
        public Color topColor;
        public Color shadowColor;

        public override string ToString()
        {
            return string.Format("type {0}\ntrack {1}\ntextTemp {2}\nzoom {3}\nfontName {4}\neffect {5}\nbottomColor {6}\ntopColor {7}\nshadowColor {8}\n",
                type, track, textTemp, zoomEffect, fontName, effect, bottomColor, topColor, shadowColor);
        }
    }

    private InfoRec[] redInfo;
    private InfoRec[] blackInfo;

    /// <summary>
    /// Map each info type to its position in redInfo or blackInfo, so a type may appear only once
    /// per camp.
    /// </summary>
    private Dictionary<FightHUDInfoType, int> redIndex = new Dictionary<FightHUDInfoType, int>();
    private Dictionary<FightHUDInfoType, int> blackIndex = new Dictionary<FightHUDInfoType, int>();

    protected override void Awake()
    {
        base.Awake();
    }
    
    public void InitHudInfo()
    {
        List<InfoRec> redList = new List<InfoRec>();
        List<InfoRec> blackList = new List<InfoRec>();

        IResTable table = ResTableContainer.Get(HudInfoTbl.TblName);
        string[] ids = table.GetCol(HudInfoTbl.id);

        for (int i = 0; i < ids.Length; ++i)
        {
            InfoRec rec = new InfoRec();
            string campType = table.Get(ids[i], HudInfoTbl.campType);

            // Only the exact string "1" selects the black camp; every other value, including an
            // empty cell, lands in the red list. The record is added before its fields are filled,
            // which works because the list holds the reference.
            if (campType == "1")
            {
                blackList.Add(rec);
            }
            else
            {
                redList.Add(rec);
            }

            // int.Parse throws on an empty or non-numeric cell, aborting the whole load.
            rec.type = (FightHUDInfoType)int.Parse(table.Get(ids[i], HudInfoTbl.infoType));
            rec.track = (FightHUDTrackType)int.Parse(table.Get(ids[i], HudInfoTbl.trackType));
            rec.textTemp = table.Get(ids[i], HudInfoTbl.textTemp);
            rec.zoomEffect = table.Get(ids[i], HudInfoTbl.zoomEffect) == "1";

            rec.fontName = table.Get(ids[i], HudInfoTbl.fontName);
            rec.fontSize = int.Parse(table.Get(ids[i], HudInfoTbl.fontSize));
            rec.effect = (Effect)int.Parse(table.Get(ids[i], HudInfoTbl.effect));

            // Table colors are 0–255 per channel and divided by 255: 255 gives 1.0 and 128 about
            // 0.502.
            float r = float.Parse(table.Get(ids[i], HudInfoTbl.bottomColorR)) / 255;
            float g = float.Parse(table.Get(ids[i], HudInfoTbl.bottomColorG)) / 255;
            float b = float.Parse(table.Get(ids[i], HudInfoTbl.bottomColorB)) / 255;
            float a = float.Parse(table.Get(ids[i], HudInfoTbl.bottomColorA)) / 255;
            rec.bottomColor = new Color(r, g, b, a);

            r = float.Parse(table.Get(ids[i], HudInfoTbl.topColorR)) / 255;
            g = float.Parse(table.Get(ids[i], HudInfoTbl.topColorG)) / 255;
            b = float.Parse(table.Get(ids[i], HudInfoTbl.topColorB)) / 255;
            a = float.Parse(table.Get(ids[i], HudInfoTbl.topColorA)) / 255;
            rec.topColor = new Color(r, g, b, a);

            r = float.Parse(table.Get(ids[i], HudInfoTbl.shadowColorR)) / 255;
            g = float.Parse(table.Get(ids[i], HudInfoTbl.shadowColorG)) / 255;
            b = float.Parse(table.Get(ids[i], HudInfoTbl.shadowColorB)) / 255;
            a = float.Parse(table.Get(ids[i], HudInfoTbl.shadowColorA)) / 255;
            rec.shadowColor = new Color(r, g, b, a);
        }

        redInfo = redList.ToArray();
        blackInfo = blackList.ToArray();

        // Dictionary.Add throws if two rows of one camp share a type. A second InitHudInfo call
        // throws too, since the dictionaries are not cleared.
        for (int i = 0; i < redInfo.Length; ++i)
        {
            redIndex.Add(redInfo[i].type, i);
        }

        for (int i = 0; i < blackInfo.Length; ++i)
        {
            blackIndex.Add(blackInfo[i].type, i);
        }
    }

    public void ShowText(GameObject target, Soldier.CampType camp, bool fromLeftToRight, FightHUDInfoType type, int val)
    {
        // Any camp other than RedCamp reads the black table, and a type with no row for that camp
        // throws KeyNotFoundException.
        InfoRec info = (camp == Soldier.CampType.RedCamp) ? redInfo[redIndex[type]] : blackInfo[blackIndex[type]];
        // Only VerticalTop flies up. Both horizontal tracks take their direction from
        // fromLeftToRight, so Right2Left with fromLeftToRight true still flies down-right.
        FlyType flyType = info.track == FightHUDTrackType.VerticalTop ? FlyType.flyUp : fromLeftToRight ? FlyType.flyDownRight : FlyType.flyDownLeft;

        // Style values go as an object array in this order, together with the text type to
        // instantiate.
        SingletonBehaviour<HUDTextManager>.instance.AddText(target, new object[] { type, flyType, info.zoomEffect, info.effect, val, info.bottomColor, info.topColor, info.shadowColor, camp }, typeof(HudDecreaseBloodText));
    }
}
