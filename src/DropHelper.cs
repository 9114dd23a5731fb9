/*
 * Maps a drop name to display data by its prefix: soul_, prison_ and suipian_ are stripped before
 * the lookup, wujiang_ is looked up whole in the actor table, skill_ goes to the skill_mat table
 * in some methods, and any other name is read from the item table. Most public methods repeat this
 * prefix chain for one column (atlas, icon, description, title, color). Every method returns an
 * empty string, or -1 for color, on null or empty input. DropItem and dropguideUIManager call
 * these to fill labels and pick frames.
 */
using System;

public class DropHelper
{
    public static string DropAtlasName(string dropName)
    {
        if (string.IsNullOrEmpty(dropName))
        {
            return string.Empty;
        }

        // The Substring length equals the prefix length, e.g. "soul_abc" loses 5 characters and
        // the actor row "abc" is read; the prefixes never overlap, so the order of these checks
        // does not change the result.
        if (dropName.StartsWith("soul_"))
        {
            dropName = dropName.Substring(5);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "atlasName");
        }
        if (dropName.StartsWith("prison_"))
        {
            dropName = dropName.Substring(7);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "atlasName");
        }
        if (dropName.StartsWith("suipian_"))
        {
            dropName = dropName.Substring(8);
			return ResTableFullNameWrapper.GetItem("item", dropName, "atlasName");
        }
        // wujiang_ names keep their prefix, so here the actor table is keyed by the full name,
        // unlike soul_ and prison_.
        if (dropName.StartsWith("wujiang_"))
        {
            return ResTableFullNameWrapper.GetItem("actor", dropName, "atlasName");
        }

		// Any other name, skill_ included, falls through to the item table.
		return ResTableFullNameWrapper.GetItem("item", dropName, "atlasName");
    }

    /// <summary>
    /// Uses the same prefix routing as DropAtlasName, but actor entries read headFullName while
    /// item and suipian_ entries read logo.
    /// </summary>
    public static string DropIconKey(string dropName)
    {
        if (string.IsNullOrEmpty(dropName))
        {
            return string.Empty;
        }

        if (dropName.StartsWith("soul_"))
        {
            dropName = dropName.Substring(5);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "headFullName");
        }
        if (dropName.StartsWith("prison_"))
        {
            dropName = dropName.Substring(7);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "headFullName");
        }
        if (dropName.StartsWith("suipian_"))
        {
            dropName = dropName.Substring(8);
            return ResTableFullNameWrapper.GetItem("item", dropName, "logo");
        }
        if (dropName.StartsWith("wujiang_"))
        {
            return ResTableFullNameWrapper.GetItem("actor", dropName, "headFullName");
        }

        return ResTableFullNameWrapper.GetItem("item", dropName, "logo");
    }

    /// <summary>
    /// Adds a skill_ branch that reads desc from skill_mat by the full name; actors use desp, items
    /// desc1.
    /// </summary>
    public static string DropDescription(string dropName)
    {
        if (string.IsNullOrEmpty(dropName))
        {
            return string.Empty;
        }

        if (dropName.StartsWith("soul_"))
        {
            dropName = dropName.Substring(5);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "desp");
        }

        if (dropName.StartsWith("prison_"))
        {
            dropName = dropName.Substring(7);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "desp");
        }

        if (dropName.StartsWith("suipian_"))
        {
            dropName = dropName.Substring(8);
            return ResTableFullNameWrapper.GetItem("item", dropName, "desc1");
        } 

        if (dropName.StartsWith("wujiang_"))
        {
            return ResTableFullNameWrapper.GetItem("actor", dropName, "desp");
        }


        if (dropName.StartsWith("skill_"))
        {
            return ResTableFullNameWrapper.GetItem("skill_mat", dropName, "desc");
        }

        return ResTableFullNameWrapper.GetItem("item", dropName, "desc1");
    }

    public static string DropTitle(string dropName)
    {
        if (string.IsNullOrEmpty(dropName))
        {
            return string.Empty;
        }

        // Only soul_ titles get the localized jianghun_name text appended, so a soul_ and a
        // prison_ entry for the same actor share the title but differ in suffix.
        if (dropName.StartsWith("soul_"))
        {
            dropName = dropName.Substring(5);
            string title = ResTableFullNameWrapper.GetItem("actor", dropName, "title");
            return title + Localization.instance.Get("jianghun_name");
        }

        if (dropName.StartsWith("prison_"))
        {
            dropName = dropName.Substring(7);
            return ResTableFullNameWrapper.GetItem("actor", dropName, "title");
        }

        if (dropName.StartsWith("suipian_"))
        {
            dropName = dropName.Substring(8);
            return ResTableFullNameWrapper.GetItem("item", dropName, "name");
        }

        if (dropName.StartsWith("wujiang_"))
        {
            return ResTableFullNameWrapper.GetItem("actor", dropName, "title");
        }

        if (dropName.StartsWith("skill_"))
        {
            Localization lb = Localization.instance;
            string skillName = ResTableFullNameWrapper.GetItem("skill_mat", dropName, "skillName");
            int breakLevel = ResTableFullNameWrapper.GetIntItem("skill_mat", dropName, "breakLevel");
            string title = ResTableFullNameWrapper.GetItem("skill", skillName, "title");
            // A skill_ title joins the skill's own title (found through the skill_mat row's
            // skillName), the localized jinengshu text and, on a new line, the text for key
            // jinengshu plus breakLevel, e.g. breakLevel 2 gives key "jinengshu2"; "[-]" is the
            // NGUI tag that ends a color.
            return string.Format("{0}{1}\n{2}[-]", title, lb.Get("jinengshu"), lb.Get("jinengshu" + breakLevel));
        }

        return ResTableFullNameWrapper.GetItem("item", dropName, "name");
    }

	/// <summary>
	/// Returns a localization key, not text: jianghun_name for soul_, suipian_name for suipian_,
	/// and an empty string for every other name.
	/// </summary>
	public static string DropHintKey(string dropName)
	{
		if (string.IsNullOrEmpty(dropName))
		{
			return string.Empty;
		}
		if(dropName.StartsWith("soul_"))
		{
			return "jianghun_name";
		}

		if (dropName.StartsWith("suipian_"))
		{
			return "suipian_name";
		}
		return string.Empty;
	}

    /// <summary>
    /// Returns the value callers pass to StarHelper: -1 for empty input, the fixed value 1 for any
    /// prison_ name, initialstar for soul_ and wujiang_ actors, and the color column otherwise.
    /// </summary>
    public static int DropColor(string dropName)
    {
        if (string.IsNullOrEmpty(dropName))
        {
            return -1;
        }

        if (dropName.StartsWith("soul_"))
        {
            dropName = dropName.Substring(5);
            return ResTableFullNameWrapper.GetIntItem("actor", dropName, "initialstar");
        }
        if (dropName.StartsWith("prison_"))
        {
            return 1;
        }
        if (dropName.StartsWith("wujiang_"))
        {
            return ResTableFullNameWrapper.GetIntItem("actor", dropName, "initialstar");
        }
        if (dropName.StartsWith("suipian_"))
        {
            dropName = dropName.Substring(8);
            return ResTableFullNameWrapper.GetIntItem("item", dropName, "color");
        }
        if (dropName.StartsWith("skill_"))
        {
            // skill_ colors are breakLevel plus one, so breakLevel 0 gives 1 and breakLevel 2
            // gives 3.
            int breakLevel = ResTableFullNameWrapper.GetIntItem("skill_mat", dropName, "breakLevel");
            return breakLevel + 1;
        }

        return ResTableFullNameWrapper.GetIntItem("item", dropName, "color");
    }

    /// <summary>
    /// Takes the full skill_mat name with its prefix; e.g. breakLevel 3 yields the sprite name
    /// "ui_com_jinengshu3".
    /// </summary>
    public static string jinengshuIcon(string skillMatName)
    {
        if (string.IsNullOrEmpty(skillMatName))
        {
            return string.Empty;
        }

        int breakLevel = ResTableFullNameWrapper.GetIntItem("skill_mat", skillMatName, "breakLevel");

        return string.Format("ui_com_jinengshu{0}", breakLevel);
    }
}
