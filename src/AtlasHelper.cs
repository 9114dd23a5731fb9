/*
 * Resolves an item name to an atlas name and a sprite name from the resource tables, then binds
 * them to an NGUI sprite. Each Bind method looks up the two names and passes them to BindSprite,
 * which loads the atlas and assigns it inside the load callback. A null or empty item name leaves
 * the sprite untouched.
 */
using LocalUtils;

public class AtlasHelper
{

    public static void BindDropSprite(UISprite sprite, string itemName)
    {
        if (string.IsNullOrEmpty(itemName))
        {
            return;
        }
        string atlas;
        string spriteName;
        // The prefix decides which table is read. The soul_, prison_ and suipian_ prefixes are
        // stripped before the lookup, while wujiang_ and xiaobing_ names are used whole as actor
        // keys. For example, "soul_wujiang_a" is looked up as the actor row "wujiang_a".
        if (itemName.StartsWith("soul_"))
        {	//魂力
            itemName = itemName.Substring(5);
            atlas = ResTableFullNameWrapper.GetItem("actor", itemName, "atlasName");
            spriteName = ResTableFullNameWrapper.GetItem("actor", itemName, "headFullName");
        }
        else if (itemName.StartsWith("prison_"))
        {
            itemName = itemName.Substring(7);
            atlas = ResTableFullNameWrapper.GetItem("actor", itemName, "atlasName");
            spriteName = ResTableFullNameWrapper.GetItem("actor", itemName, "headFullName");
        }
        else if (itemName.StartsWith("wujiang_"))
        {	//武将
            atlas = ResTableFullNameWrapper.GetItem("actor", itemName, "atlasName");
            spriteName = ResTableFullNameWrapper.GetItem("actor", itemName, "headFullName");
        }
		else if (itemName.StartsWith("xiaobing_"))
		{	//小兵
			atlas = ResTableFullNameWrapper.GetItem("actor", itemName, "atlasName");
			spriteName = ResTableFullNameWrapper.GetItem("actor", itemName, "headFullName");
		}
        else if (itemName.StartsWith("suipian_"))
        {	//武将碎片
            // Fragments read the item table, so "suipian_x" looks up the item row "x" and its logo
            // column.
            itemName = itemName.Substring(8);
            atlas = ResTableFullNameWrapper.GetItem("item", itemName, "atlasName");
            spriteName = ResTableFullNameWrapper.GetItem("item", itemName, "logo");
        }
        else if (itemName.StartsWith("skill_"))
        { // 招数
            // Two-step lookup: the skill_mat row gives a skill name, held briefly in the atlas
            // variable. That name then keys the skill table for both the icon and the atlas.
            atlas = ResTableFullNameWrapper.GetItem("skill_mat", itemName, "skillName");
            spriteName = ResTableFullNameWrapper.GetItem("skill", atlas, "iconFullName");
            atlas = ResTableFullNameWrapper.GetItem("skill", atlas, "atlasName");
            BindSprite(sprite, atlas, spriteName);
        }
        else
        { //道具
            // Any name without a known prefix is treated as a plain item row.
            atlas = ResTableFullNameWrapper.GetItem("item", itemName, "atlasName");
            spriteName = ResTableFullNameWrapper.GetItem("item", itemName, "logo");
        }
        BindSprite(sprite, atlas, spriteName);

    }

    public static void BindEquipSprite(UISprite sprite, string itemName)
    {
        if (string.IsNullOrEmpty(itemName))
        {
            return;
        }
        string atlas = ResTableFullNameWrapper.GetItem("equip", itemName, "atlasName");
        string spriteName = ResTableFullNameWrapper.GetItem("equip", itemName, "iconFullName");
        BindSprite(sprite, atlas, spriteName);
    }
    public static void BindLiezhuanSprite(UISprite sprite, string itemName)
    {
        if (string.IsNullOrEmpty(itemName))
        {
            return;
        }
        string atlas = ResTableFullNameWrapper.GetItem("pve_liezhuan", itemName, "atlasName");
        string spriteName = ResTableFullNameWrapper.GetItem("pve_liezhuan", itemName, "logo");
        BindSprite(sprite, atlas, spriteName);
    }
    public static void BindSkillSprite(UISprite sprite, string itemName) {
        if (string.IsNullOrEmpty(itemName)) {
            return;
        }
        string atlas = ResTableFullNameWrapper.GetItem("skill", itemName, "atlasName");
        string spriteName = ResTableFullNameWrapper.GetItem("skill", itemName, "iconFullName");
        BindSprite(sprite, atlas, spriteName);
    }

    static void BindSprite(UISprite sprite, string atlasName, string spriteName)
    {
        // The sprite is updated inside the load callback. MakePixelPerfect then resizes the widget
        // to the new image's native size.
        SingletonBehaviour<AtlasManager>.instance.LoadAtlas(atlasName,
            atlas =>
            {
                sprite.atlas = atlas;
                sprite.spriteName = spriteName;
                sprite.MakePixelPerfect();
            });
    }

}
