/*
 * Drives one small-stage button. Awake pulls its widgets from container components by fixed index,
 * and BindValue fills them from the stage's table row and the player's level, choosing an unlocked
 * or a locked look. Only the unlocked path stores the stage and callback, which OnXiaoGuanClick
 * then forwards to the caller.
 */
using System;
using UnityEngine;

public class QunXiongXiaoGuanProp : MonoBehaviour
{
    public UISprite frame;
    public UISprite icon;
    public GameObject unlockObj;
    public UILabel xiaoGuanTitle;
    public UILabel lockedTitle;
    public GameObject starRoot;
    public OnClickWrapper clickWrapper;

    private Action<QunXiongXiaoGuanInfo> clickXiaoGuan;
    private QunXiongXiaoGuanInfo val;

    private void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gos = GetComponent<GameObjectContainer>().pars;        
        var wrappers = GetComponent<OnClickContainer>().onClickWrappers;

        frame = sprites[0];
        icon = sprites[1];
        unlockObj = gos[0];
        xiaoGuanTitle = labels[0];
        lockedTitle = labels[1];
        starRoot = gos[1];
        clickWrapper = wrappers[0];
    }

    private void OnXiaoGuanClick(GameObject sender)
    {
        if (clickXiaoGuan != null)
        {
            clickXiaoGuan(val);
        }
    }

    public void BindValue(QunXiongXiaoGuanInfo xiaoGuan, Action<QunXiongXiaoGuanInfo> onXiaoGuanClick)
    {
        var ResTbl = ResTableContainer.Get(QunXiongTbl.QunXiong_tbl);
        var key = QunXiongTbl.GetXiaoGuanKey(xiaoGuan.daguanId, xiaoGuan.id);

        var level = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level;
        // Unlocking is inclusive: level 25 with unlockLevel 25 takes this branch, while level 24
        // shows the lock.
        if (level >= xiaoGuan.unlockLevel)
        {            
            clickWrapper.onClick = OnXiaoGuanClick;
            clickXiaoGuan = onXiaoGuanClick;
            val = xiaoGuan;

            // The result indexes follow the order of the requested columns, so vals[0] is frame,
            // vals[1] is icon and vals[2] is title.
            var vals = ResTbl.GetRow(key, new[] { "frame", "icon", "title" });            
            xiaoGuanTitle.text = vals[2];
            xiaoGuanTitle.color = Color.white;

            lockedTitle.text = string.Empty;

            // Stars are drawn under starRoot only when the stage has at least one star.
            if (xiaoGuan.star > 0)
            {
                StarHelper.ShowStar(starRoot, xiaoGuan.star, icon.depth, Vector3.zero, new Vector3(30, 0, 0), 30, true);
            }

            icon.spriteName = vals[1];
            // Resizes the icon to the new sprite's native size, because icons from different rows
            // can differ in size.
            icon.MakePixelPerfect();

            frame.spriteName = vals[0];

            unlockObj.SetActive(true);

            ButtonHelper.SetButtonEnabled(gameObject, true);
        }
        else // 显示锁
        {
            // The locked row uses the disabled frame and icon columns, plus a fourth column
            // holding the lock text.
            var vals = ResTbl.GetRow(key, new[]{"disableframe", "disableicon", "title", "titlelock"});
            xiaoGuanTitle.text = vals[2];
            xiaoGuanTitle.color = new Color(0.698039234f, 0.698039234f, 0.698039234f);

            // titlelock is a format string whose {0} receives the unlock level, so unlockLevel 30
            // puts 30 into the text.
            lockedTitle.text = string.Format(vals[3], xiaoGuan.unlockLevel);

            icon.spriteName = vals[1];
            icon.MakePixelPerfect();

            frame.spriteName = vals[0];

            unlockObj.SetActive(false);

            ButtonHelper.SetButtonEnabled(gameObject, false);
        }
    }
}
