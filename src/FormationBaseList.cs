/*
 * Generic formation list types. The list and its items bind FormationWuJiangExt<T>, which wraps a
 * FormationWuJiangEx-derived value with a lock flag. FormationResp<T> carries a list of T plus
 * four wuJiang strings. FormationBaseListItem<T> gets its widgets from container components in
 * Awake. DoBindValue either fills them from the wrapped WuJiangBase or clears them when the name
 * is empty.
 */
using LocalModels.Bean;
using UnityEngine;
using System.Collections.Generic;




public class FormationBaseList<T> : ListBase<FormationWuJiangExt<T>> where T: FormationWuJiangEx {
}


public class FormationWuJiangEx {
    public WuJiangBase wuJiang;

}

public class FormationWuJiangExt<T> {
    public T wuJiangEx;
    public bool isLock;
}

public class FormationResp<T> {
    public List<T> wuJiangs;
    public string wuJiang0;
    public string wuJiang1;
    public string wuJiang2;
    public string wuJiang3;

    /// <summary>
    /// A new instance has an empty wuJiangs list rather than null.
    /// </summary>
    public FormationResp() {
        wuJiangs = new List<T>();
    }
}

public class FormationBaseListItem<T> : ListItemBase<FormationWuJiangExt<T>> where T: FormationWuJiangEx {
    public UISprite icon;
    public UISprite spItemFrame;
    public UILabel level;
    public GameObject star;
    public UILabel title;
    public UISprite talent;
    public GameObject cover;

    /// <summary>
    /// The indices must follow the prefab's container order: labels 0-1, sprites 0-2, pars 0-1 and
    /// wrapper 0. An override should call this, since DoBindValue reads every field set here.
    /// </summary>
    protected virtual void Awake() {
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;
		this.onDetailClick = onClicks [0];
		
		icon = sprites [0];
		spItemFrame = sprites [1];
		level = labels [0];
		star = pars [0];
		title = labels [1];
		talent = sprites [2];
		cover = pars [1];
    }
    protected override void DoBindValue(FormationWuJiangExt<T> val) {

        // A null or empty name marks an empty slot. wuJiangEx and its wuJiang must themselves be
        // non-null, or this line throws.
        if (!string.IsNullOrEmpty(val.wuJiangEx.wuJiang.name)) {

            level.text = val.wuJiangEx.wuJiang.level.ToString();
            StarHelper.ShowStar(star, val.wuJiangEx.wuJiang.star, title.depth, Vector3.zero, new Vector3(16, 0, 0), 20, true);
            title.text = ResTableFullNameWrapper.GetItem("actor", val.wuJiangEx.wuJiang.name, "title");
            AtlasHelper.BindDropSprite(icon, val.wuJiangEx.wuJiang.name);
            spItemFrame.spriteName = StarHelper.StarFrame(val.wuJiangEx.wuJiang.star);
            talent.spriteName = AssetHelper.TalentIcon(val.wuJiangEx.wuJiang.name);
            // The lock cover can show only on a filled slot, because the empty branch always hides
            // it.
            cover.SetActive(val.isLock);
        }
        else {
            // Every widget is reset, so nothing from a previous binding stays visible on an empty
            // slot.
            StarHelper.ClearStar(star);
            spItemFrame.spriteName = string.Empty;
            icon.spriteName = string.Empty;
            talent.spriteName = string.Empty;
            level.text = string.Empty;
            title.text = string.Empty;
            cover.SetActive(false);
        }
    }

}
