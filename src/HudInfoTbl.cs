/// <summary>
/// Column names of the hudInfo resource table read by FightHUDInfo.InitHudInfo. They cover the camp
/// split, the info and track types, text and font settings, the effect, and three colors stored as
/// separate R, G, B and A columns in 0–255. The info type column is named InfoType, capitalized
/// unlike the others.
/// </summary>
public class HudInfoTbl
{
    public const string TblName = "hudInfo";
    public const string id = "id";
    public const string campType = "campType";
    public const string infoType = "InfoType";
    public const string trackType = "trackType";
    public const string textTemp = "textTemp";
    public const string zoomEffect = "zoomEffect";
    public const string fontName = "fontName";
    public const string fontSize = "fontSize";
    public const string effect = "effect";

    public const string bottomColorR = "bottomColorR";
    public const string bottomColorG = "bottomColorG";
    public const string bottomColorB = "bottomColorB";
    public const string bottomColorA = "bottomColorA";

    public const string topColorR = "topColorR";
    public const string topColorG = "topColorG";
    public const string topColorB = "topColorB";
    public const string topColorA = "topColorA";

    public const string shadowColorR = "shadowColorR";
    public const string shadowColorG = "shadowColorG";
    public const string shadowColorB = "shadowColorB";
    public const string shadowColorA = "shadowColorA";
}
