/*
 * List cell that shows one WuJiangBase: its icon, title, level, stars, frame and talent icon.
 * Awake takes its widgets by index from container components on the prefab, and DoBindValue fills
 * them whenever the base class assigns a value.
 */
using LocalUtils;
using UnityEngine;

public class LieZhuanWuJiangItem : CheckedItemBase<WuJiangBase>
{
    public UISprite icon;
    public UISprite headFrame;
    public UILabel wuJiangName;
    public UILabel level;
    public GameObject starRoot;
    public UISprite talent;

    /// <summary>
    /// The indexes must match the container order in the prefab. pars[0] becomes the check mark and
    /// pars[1] the star root, so reordering the prefab lists breaks the binding.
    /// </summary>
    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var pars = GetComponent<GameObjectContainer>().pars;
        var onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;

        onDetailClick = onClickWrappers[0];
        checkObj = pars[0];

        icon = sprites[0];
        headFrame = sprites[1];
        wuJiangName = labels[0];
        level = labels[1];
        starRoot = pars[1];
        talent = sprites[2];

    }

    /// <summary>
    /// The title is read from the "actor" table by name, so the label shows the table's text rather
    /// than the raw name.
    /// </summary>
    protected override void DoBindValue(WuJiangBase val)
    {
        AtlasHelper.BindDropSprite(icon, val.name);
        wuJiangName.text = ResTableFullNameWrapper.GetItem("actor", val.name, "title");
        // The level label is shown only for entries whose isWuJiang is set; otherwise it is hidden
        // and keeps its old text.
        if (val.isWuJiang)
        {
            level.gameObject.SetActive(true);
            level.text = val.level.ToString();
        }
        else
        {
            level.gameObject.SetActive(false);
        }

        // Stars are laid out from the origin in 16-unit horizontal steps, at the name label's
        // depth so they draw with it.
        StarHelper.ShowStar(starRoot, val.star, wuJiangName.depth, Vector3.zero, new Vector3(16f, 0f, 0f), 20, true);
        headFrame.spriteName = StarHelper.StarFrame(val.star);
        talent.spriteName = AssetHelper.TalentIcon(val.name);
    }
}
