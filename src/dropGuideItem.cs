/*
 * List item showing one drop source for an item. DropTitle and DropXiaoGuanTitle turn the source's
 * type and its string ids id1 and id2 into localized titles. DoBindValue colors those titles and
 * toggles the hint, status and xiejiao sprite according to the source's status. Both title
 * builders are static and read only their argument.
 */
using System;
using System.Collections.Generic;

public class dropGuideItem : ListItemBase<DropSourceItem> {
    public UILabel title;
    public UILabel xiaoguanTitle;
    public UILabel status;
    public UILabel hint;
    public UISprite xiejiao;

    void Awake() {
        List<UILabel> labels = this.GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = this.GetComponent<UISpriteContainer>().sprites;
        // Widgets and the detail click are taken by container index, so the order in each
        // container must match.
        List<OnClickWrapper> onClicks = this.GetComponent<OnClickContainer>().onClickWrappers;
        // onDetailClick is not declared here, so it is the field inherited from ListItemBase.
        this.onDetailClick = onClicks[0];
        this.title = labels[0];
        this.xiaoguanTitle = labels[1];
        this.status = labels[2];
        this.hint = labels[3];
        this.xiejiao = sprites[0];
    }

    /// <summary>
    /// Checks run in order and the first matching type wins: 1, then HengSao and QunXiong by enum
    /// value, then 3, 2, 4, 5 and 6. Any other type yields a leading space plus the NoWayToGet
    /// text.
    /// </summary>
    public static string DropTitle(DropSourceItem val) {
        if (val.dropSource.type == 1) {
            // int.Parse throws if id1 is not numeric, so sources of these types must carry numeric
            // ids.
            int daguanID = int.Parse(val.dropSource.id1);
            string daguanKey = PVEHelper.GetDaGuanKey(daguanID);
            string title = ResTableFullNameWrapper.GetItem("pve_daguan", daguanKey, "title");
            return String.Format("【{0}】{1}", Localization.instance.Get("ZhuXian"), title);
        }
        if (val.dropSource.type == (int) EDropType.HengSaoXiaoGuan) {
            int seqID = int.Parse(val.dropSource.id1);
            var daGuanKey = HengSaoTbl.GetDaGuanKey(seqID);
            var title = ResTableFullNameWrapper.GetItem("hengsao", daGuanKey, "title");
            return String.Format("【{0}】", title);
        }
        if (val.dropSource.type == (int)EDropType.QunXiongXiaoGuan) {
            int seqID = int.Parse(val.dropSource.id1);
            var daGuanKey = QunXiongTbl.GetDaGuanKey(seqID);
            var title = ResTableFullNameWrapper.GetItem("qunxiong", daGuanKey, "title");
            return String.Format("【{0}】", title);
        }
        if (val.dropSource.type == 3) {
            return String.Format("【{0}】", Localization.instance.Get("LeiTai"));
        }
        if (val.dropSource.type == 2) {
            // Type 2 uses id1 directly as an actor key, without parsing.
            string gid = val.dropSource.id1;
            string type = ResTableFullNameWrapper.GetItem("actor", gid, "title");
            return String.Format("【{0}】{1}", Localization.instance.Get("LieZhuan"), type);
        }
        if (val.dropSource.type == 4) {
            return string.Format("【{0}】", Localization.instance.Get("GongChengLueDi"));
        }
        if (val.dropSource.type == 5) {
            return string.Format("【{0}】", Localization.instance.Get("JJCExchange"));
        }
        if (val.dropSource.type == 6) {
            return string.Format("【{0}】", Localization.instance.Get("GCBZExchange"));
        }
        return " " + Localization.instance.Get("NoWayToGet");
    }

    public static string DropXiaoGuanTitle(DropSourceItem val) {
        // PVE and LieZhuan subtitles are returned bare, HengSao and QunXiong subtitles in
        // brackets; other types give an empty string.
        if (val.dropSource.type == (int)EDropType.PveXiaoGuan) {
            int daguanID = int.Parse(val.dropSource.id1);
            // id2 is parsed as well, so both ids must be numeric for these types.
            int xiaoguanID = int.Parse(val.dropSource.id2);
            string xiaoguanKey = PVEHelper.GetXiaoGuanKey(daguanID, xiaoguanID);
            string xiaoguanTitle = ResTableFullNameWrapper.GetItem("pve_xiaoguan", xiaoguanKey, "title");
            return xiaoguanTitle;
        }
        if (val.dropSource.type == (int)EDropType.HengSaoXiaoGuan) {
            int daguanID = int.Parse(val.dropSource.id1);
            int xiaoguanID = int.Parse(val.dropSource.id2);
            string xiaoguanKey = HengSaoTbl.GetXiaoGuanKey(daguanID, xiaoguanID);
            string xiaoguanTitle = ResTableFullNameWrapper.GetItem("hengsao", xiaoguanKey, "title");
            return String.Format("【{0}】", xiaoguanTitle);
        }
        if (val.dropSource.type == (int)EDropType.QunXiongXiaoGuan) {
            int daguanID = int.Parse(val.dropSource.id1);
            int xiaoguanID = int.Parse(val.dropSource.id2);
            string xiaoguanKey = QunXiongTbl.GetXiaoGuanKey(daguanID, xiaoguanID);
            string xiaoguanTitle = ResTableFullNameWrapper.GetItem("qunxiong", xiaoguanKey, "title");
            return String.Format("【{0}】", xiaoguanTitle);
        }
        if (val.dropSource.type == (int)EDropType.LieZhuanXiaoGuan) {
            string id = val.dropSource.id1;
            int level = int.Parse(val.dropSource.id2);
            string lieZhuanKey = PVEHelper.GetLieZhuanKey(id, level);
            // LieZhuan reads the name column rather than title.
            string title = ResTableFullNameWrapper.GetItem("pve_liezhuan", lieZhuanKey, "name");
            return title;
        }
        return string.Empty;
    }

    protected override void DoBindValue(DropSourceItem val) {
        // Status 2, 3 or 4 gets the highlight color on the title, an uncolored subtitle, the hint
        // and the xiejiao sprite. Status 0 or 1 gets muted colors on both titles and shows the
        // status label. Any other status shows only a muted title.
        if (val.dropSource.status == 3 || val.dropSource.status == 4 || val.dropSource.status == 2) {
            // The [rrggbb]...[-] wrapper is NGUI color markup around the text.
            this.title.text = String.Format("[ffcd00]{0}[-]", DropTitle(val));
            this.xiaoguanTitle.text = DropXiaoGuanTitle(val);
            this.hint.gameObject.SetActive(true);
            this.status.gameObject.SetActive(false);

            this.xiejiao.gameObject.SetActive(true);
        }
        else if (val.dropSource.status == 0 || val.dropSource.status == 1) {
            this.title.text = String.Format("[bbbcc0]{0}[-]", DropTitle(val));
            this.xiaoguanTitle.text = String.Format("[bbbcc0]{0}[-]", DropXiaoGuanTitle(val));
            this.hint.gameObject.SetActive(false);
            this.status.gameObject.SetActive(true);
 
            this.xiejiao.gameObject.SetActive(false);
        }
        else {
            this.title.text = String.Format("[bbbcc0]{0}[-]", DropTitle(val));
            // Unknown statuses clear the subtitle and hide every optional widget.
            this.xiaoguanTitle.text = string.Empty;
            this.hint.gameObject.SetActive(false);
            this.status.gameObject.SetActive(false);

            this.xiejiao.gameObject.SetActive(false);
        }
    }
}
