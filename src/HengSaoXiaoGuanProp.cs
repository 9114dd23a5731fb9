/*
 * Displays one XiaoGuan tile and forwards clicks on it to a handler supplied by the caller. Awake
 * fills the public fields from container components by fixed index. BindValue then picks one of
 * two looks. Unlocked: table frame, icon and title, any stars, and an enabled button. Locked:
 * disabled art, a grey title and a formatted unlock message. The handler and the bound XiaoGuan
 * are stored only on the unlocked path, so a click passes the XiaoGuan that was last bound while
 * unlocked.
 */
using UnityEngine;
using System;

public class HengSaoXiaoGuanProp : MonoBehaviour
{
    public UISprite frame;
    public UISprite icon;
    public GameObject unlockObj;
    public UILabel xiaoGuanTitle;
    public UILabel lockedTitle;
    public GameObject starRoot;
    public OnClickWrapper clickWrapper;

    private Action<HengSaoXiaoGuanInfo> clickXiaoGuan;

    private HengSaoXiaoGuanInfo val;

    /// <summary>
    /// The indices must match the container lists: sprite 0 is the frame, sprite 1 the icon, object
    /// 0 the unlocked root, object 1 the star root, labels 0 and 1 the title and lock text.
    /// </summary>
    void Awake()
    {
        var lbls = GetComponent<UILabelContainer>().labels;
        var sps = GetComponent<UISpriteContainer>().sprites;
        var pars = GetComponent<GameObjectContainer>().pars;
        var onclichs = GetComponent<OnClickContainer>().onClickWrappers;
        frame = sps[0];
        icon = sps[1];
        unlockObj = pars[0];
        xiaoGuanTitle = lbls[0];
        lockedTitle = lbls[1];
        starRoot = pars[1];
        clickWrapper = onclichs[0];
    }

    private void OnXiaoGuanClick(GameObject sender)
    {
        if (clickXiaoGuan != null)
        {
            clickXiaoGuan(val);
        }
    }

    public void BindValue(HengSaoXiaoGuanInfo xiaoGuan, Action<HengSaoXiaoGuanInfo> onXiaoGuanClick)
    {
        IResTable t = ResTableContainer.Get(HengSaoTbl.HengSao_tbl);
        string key = HengSaoTbl.GetXiaoGuanKey(xiaoGuan.daguanId, xiaoGuan.id);

        var player = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        // Example: player level 20 with unlockLevel 20 takes the unlocked branch; level 19 takes
        // the locked one.
        if (player.Level >= xiaoGuan.unlockLevel)
        {
            clickWrapper.onClick = OnXiaoGuanClick;
            clickXiaoGuan = onXiaoGuanClick;
            val = xiaoGuan;
            // The values come back in the requested column order: 0 frame, 1 icon, 2 title.
            string[] values = t.GetRow(key, new string[]{HengSaoTbl.HengSao_frame,
				HengSaoTbl.HengSao_icon,
				HengSaoTbl.HengSao_title});
            xiaoGuanTitle.text = values[2];
            xiaoGuanTitle.color = Color.white;
            lockedTitle.text = string.Empty;
            // Zero stars draws nothing; stars are placed at the icon's depth.
            if (xiaoGuan.star > 0)
            {
                StarHelper.ShowStar(starRoot, xiaoGuan.star, icon.depth, Vector3.zero, new Vector3(30, 0, 0), 30, true);
            }
            icon.spriteName = values[1];
            icon.MakePixelPerfect();
            frame.spriteName = values[0];

            unlockObj.SetActive(true);
            ButtonHelper.SetButtonEnabled(gameObject, true);
        }
        else
        {
            // Here the columns are disabled frame, disabled icon, title and lock text; the lock
            // text is a format string whose {0} receives unlockLevel, for example 20.
            string[] values = t.GetRow(key, new string[]{HengSaoTbl.HengSao_disableframe,
				HengSaoTbl.HengSao_disableicon,
				HengSaoTbl.HengSao_title, HengSaoTbl.HengSao_titleLock});
            xiaoGuanTitle.text = values[2];
            // 178/255 on each channel gives a mid grey for the locked title.
            xiaoGuanTitle.color = new Color(178 / 255.0f, 178 / 255.0f, 178 / 255.0f);
            lockedTitle.text = string.Format(values[3], xiaoGuan.unlockLevel);
            icon.spriteName = values[1];
            icon.MakePixelPerfect();
            frame.spriteName = values[0];

            unlockObj.SetActive(false);
            ButtonHelper.SetButtonEnabled(gameObject, false);
        }
    }

}
