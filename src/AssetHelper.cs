/*
 * Collects resource names for preloading and looks up icon names in the actor, skill and equip
 * tables. Lookups return the table cell values as they are. The Add helpers pass those values
 * through AddAsset, which filters them before they reach the list.
 */
using System.Collections.Generic;
using LocalUtils;

public class AssetHelper
{
    /// <summary>
    /// Skips null or empty names and names already in the list, so the list never holds blanks or
    /// duplicates.
    /// </summary>
    public static void AddAsset(List<string> assets, string asset)
    {
        if (string.IsNullOrEmpty(asset))
        {
            return;
        }
        if (!assets.Contains(asset))
        {
            assets.Add(asset);
        }
    }

	public static string WuJiangIcon(string wuJiangName)
    {
        IResTable table = ResTableContainer.Get("actor");
		return table.Get(wuJiangName, "headFullName");
	}
	
    //武将头像
	public static string WuJiangIcon(WuJiang wuJiang)
    {
        IResTable table = ResTableContainer.Get("actor");
        return table.Get(wuJiang.name, "headFullName");
    }

    //武将天赋
    public static string TalentIcon(string wuJiangName)
    {
        IResTable table = ResTableContainer.Get("actor");
        // The actor's type value is appended to a fixed prefix, so an actorType of "2" yields
        // "ui_com_biaozhi2".
        return string.Format("ui_com_biaozhi{0}", table.Get(wuJiangName, "actorType"));
    }

	//武将免费灵气
	public static int FreePowerCount(WuJiangBase wuJiang) {
		// Free power is the base value plus the star count times the per-star bonus. With
		// freePower 10, star 3 and starExtraPower 2, the result is 16.
		int freeCount = ResTableFullNameWrapper.GetIntItem("actor",wuJiang.name,"freePower")
			+ wuJiang.star *ResTableFullNameWrapper.GetIntItem("actor",wuJiang.name,"starExtraPower");
		return freeCount;
	}


	public static void AddWuJiangAssets(WuJiang wuJiang, List<string> assets)
    {
        AddAsset(assets, WuJiangIcon(wuJiang)); 
    }
	
	public static void AddWuJiangAssets(string wuJiangName, List<string> assets)
	{
		AddAsset(assets, WuJiangIcon(wuJiangName)); 
	}
    //技能类型icon
    public static string SkillTypeIcon(int skillType)
    {
        return "ui_skill2";
        
    }
    //武器类型icon
    public static string EquipTypeIcon(int equipType)
    {
        // Type 1 gets ui_equip2. Every other value, including 0, gets ui_equip3.
        if (equipType == 1)
        {
            return "ui_equip2";
        }
        return "ui_equip3";
        
    }
	//技能icon
    public static string SkillIcon(string skillName)
    {
        IResTable table = ResTableContainer.Get("skill");
        return table.Get(skillName, "iconFullName");
    }

    public static void AddSkillAssets(string skillName, List<string> assets)
    {
        AddAsset(assets, SkillIcon(skillName)); 
    } 
	//武器icon
	public static string EquipmentIcon(string equipName)
	{
		IResTable table = ResTableContainer.Get("equip");
		return table.Get(equipName, "iconFullName");
	}
	
	public static void AddEquipmentAssets(string equipName, List<string> assets)
	{
		AddAsset(assets, EquipmentIcon(equipName)); 
	} 
}
