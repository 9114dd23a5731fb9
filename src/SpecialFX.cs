/// <summary>
/// Maps each special-effect index to its full name. The static constructor fills sf_name, sized
/// sf_cnt, from sf_fullQi down to 0. Each name is the "fxFullName" column of the "spec_fx_res"
/// table returned by ResTableContainer.ecj, keyed by the index as a string. AddToList appends all
/// the names in index order.
/// </summary>
public static class SpecialFX 
{
#region SPECICAL FX INDEX
	public const int sf_teleport = 0;
	public const int sf_unfreeze = 1;
	public const int sf_magbite_chain = 2;
	public const int sf_purifing = 3;
	public const int sf_enbuffHalo = 4;
	public const int sf_debuffHalo = 5;
	public const int sf_hpShieldHitted = 6;
	public const int sf_magShieldHitted = 7;
	public const int sf_ctrlShieldHitted = 8;
	public const int sf_reflectHitted = 9;
	public const int sf_fullQi = 10;
	public const int sf_cnt = 11;
#endregion
	public static string[] sf_name;
	static SpecialFX()
	{
		IResTable res = ResTableContainer.ecj ("spec_fx_res");
		sf_name = new string[sf_cnt];
		for(int i = sf_fullQi; i >= 0; --i)
		{
			sf_name[i] = res.Get(i.ToString(), "fxFullName");
		}
	}
	public static void AddToList(System.Collections.Generic.List<string> nameList)
	{
		nameList.AddRange (sf_name);
	}
}
