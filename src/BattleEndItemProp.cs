/*
 * One battle-end drop cell: Awake binds the widgets from container components by fixed index,
 * DoBindValue fills the icon, count, frame and texts from the drop name, and OnPress shows the
 * detail panel while the cell is held down.
 */
using UnityEngine;
using LocalModels.Bundles;

public class BattleEndItemProp : ListItemBase<BattleDropItem>
{
    public UISprite icon;
    public UISprite spItemFrame;
    public UILabel count;
    public GameObject soul;

    public UISprite jinengshu;

    public UIPanel detailPanel;
    public UILabel nameL;
    public UILabel desc;


    /// <summary>
    /// Set when the cell is bound to null, so presses on a hidden empty cell are ignored.
    /// </summary>
    private bool isNull = false;

    /// <summary>
    /// -1 means not yet computed; the depth is fetched once on the first press and reused after
    /// that.
    /// </summary>
    private int depth = -1;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        var panels = GetComponent<UIPanelContainer>().panels;
        this.icon = sprites[0];
        this.spItemFrame = sprites[1];
        this.count = labels[0];
        this.soul = gameObjects[0];
        this.jinengshu = sprites[2];
        this.detailPanel = panels[0];
        this.nameL = labels[1];
        this.desc = labels[2];
    }

    protected override void DoBindValue(BattleDropItem item)
    {
        if (item == null)
        {
            isNull = true;
            gameObject.SetActive(false);
            return;
        }
        isNull = false;
        gameObject.SetActive(true);

		AtlasHelper.BindDropSprite (icon,item.name);
        count.gameObject.SetActive(true);
        count.text = item.count.ToString();
        int color = DropHelper.DropColor(item.name);

        // Names starting with soul_ get the soul marker and a star frame, and all others get an
        // item frame; both frames come from the drop color.
        if (item.name.StartsWith("soul_"))
        {
            soul.SetActive(true);
            spItemFrame.spriteName = StarHelper.StarFrame(color);
        }
        else
        {
            soul.SetActive(false);
            spItemFrame.spriteName = StarHelper.ItemFrame(color);
        }

        // Names starting with skill_ also show a jinengshu sprite chosen by the name.
        if (item.name.StartsWith("skill_"))
        {
            jinengshu.gameObject.SetActive(true);

            jinengshu.spriteName = DropHelper.jinengshuIcon(item.name);
        }
        else
        {
            jinengshu.gameObject.SetActive(false);
        }

        // The detail panel starts hidden; OnPress opens it.
        this.detailPanel.gameObject.SetActive(false);
        this.nameL.gameObject.SetActive(true);
        this.nameL.text = DropHelper.DropTitle(item.name);
        this.desc.gameObject.SetActive(true);
        this.desc.text = DropHelper.DropDescription(item.name);
    }

    void OnPress(bool isDown)
    {
        if (isNull)
        {
            return;
        }
        if (depth < 0)
        {
            depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset();
        }


        // The cached depth is applied before each show, so the panel draws at that offset.
        this.detailPanel.depth = depth;
        if (isDown)
        {
            NGUITools.SetActive(detailPanel.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(detailPanel.gameObject, false);
        }
    }
}
