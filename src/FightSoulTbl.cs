/// <summary>
/// Column names of the fightsoul resource table; GetKey builds a row id as type_star, so type 2 and
/// star 3 give "2_3".
/// </summary>
public class FightSoulTbl
{
    public const string tbl = "fightsoul";
    public const string id = "id";
    public const string fx = "fx";
    public const string addVal = "addVal";
    public const string eatAddVal = "eatAddVal";

    public static string GetKey(int type, int star)
    {
        return string.Format("{0}_{1}", type, star);
    }
}
