/*
 * Shows one stage marker on the map: Awake pulls its label, sprites, star root, click wrapper and
 * effect from the container components by fixed index, and BindValue fills them from one XiaoGuan
 * record. Name and icon come from the "pve_xiaoguan" table under a key built from the stage's
 * daguanID and id. A click passes the bound record to whatever callback the owner has put in
 * onDetailClick.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PVEXiaoGuanItem : MonoBehaviour {
    public UILabel xiaoguanName;
    public UISprite icon;
    public UISprite di;
    public GameObject starRoot;

    public OnClickWrapper onClick;
    public UI3DFX uiFx;

    public Action<XiaoGuan> onDetailClick;

    XiaoGuan xiaoguanData;

    /// <summary>
    /// The list indexes must match the order the containers were filled in the prefab: label 0 is
    /// the name, sprite 0 the icon, sprite 1 the backing.
    /// </summary>
    void Awake()
    {
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> ui3dFxs = GetComponent<UI3DFxContainer>().ui3dFx;
        List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;

        xiaoguanName = labels[0];
        icon = sprites[0];
        di = sprites[1];
        starRoot = pars[0];
        onClick = onClicks[0];
        uiFx = ui3dFxs[0];
    }

    /// <summary>
    /// Does nothing until the owner sets onDetailClick.
    /// </summary>
    void OnClickEvent(GameObject obj)
    {
        if (onDetailClick != null)
        {
            onDetailClick(xiaoguanData);
        }
    }



    /// <summary>
    /// Waits one frame in a coroutine, then starts the effect, so Play runs a frame after
    /// BindValue.
    /// </summary>
    IEnumerator ShowFx()
    {
        yield return null;
        uiFx.Play();
    }

    /// <summary>
    /// Playable means not locked and the player's level is at least the stage level; for example
    /// level 20 against stage level 25 shows the locked look. The click handler is set here, so an
    /// item does not respond before its first bind.
    /// </summary>
    public void BindValue(bool isCurrent, XiaoGuan xiaoguanData)
    {
        onClick.onClick = OnClickEvent;

        this.xiaoguanData = xiaoguanData;
        // The same key picks the title, the icon and, when locked, the disabled icon.
        string key = PVEHelper.GetXiaoGuanKey(xiaoguanData.daguanID, xiaoguanData.id);

        xiaoguanName.text = ResTableFullNameWrapper.GetItem("pve_xiaoguan", key,"title");
        string icon_str = ResTableFullNameWrapper.GetItem("pve_xiaoguan", key, "icon");
        
        if (!xiaoguanData.locked
            && SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= xiaoguanData.level)
        {
            // A table icon gets the backing sprite; an empty entry falls back to a generic sprite
            // with the backing hidden.
            if (!string.IsNullOrEmpty(icon_str))
            {
                icon.spriteName = icon_str;
                di.gameObject.SetActive(true);
                di.spriteName = "ui_gongcheng_di1";
            }
            else
            {
                icon.spriteName = "ui_com_guanqia1";
                di.gameObject.SetActive(false);
            }

            xiaoguanName.gameObject.SetActive(true);
            xiaoguanName.color = Color.white;

            // Only the current stage plays the effect; every other item stops it.
            if (isCurrent)
                StartCoroutine(ShowFx());
            else
                uiFx.Stop();
        }
        else
        {
            if (!string.IsNullOrEmpty(icon_str))
            {
                string disableIcon = ResTableFullNameWrapper.GetItem("pve_xiaoguan", key, "disableicon");
                icon.spriteName = disableIcon;
                di.gameObject.SetActive(true);
                di.spriteName = "ui_gongcheng_di1_1";
            }
            else
            {
                icon.spriteName = "ui_com_guanqia2";
                di.gameObject.SetActive(false);
            }

            xiaoguanName.gameObject.SetActive(false);

        }
        // Resizes the sprite to its new image, whichever branch set it.
        icon.MakePixelPerfect();

        // A star count of zero clears any stars left from an earlier bind.
        if (xiaoguanData.star > 0)
        {
            StarHelper.ShowStar(starRoot, xiaoguanData.star, xiaoguanName.depth, Vector3.zero, new Vector3(25, 0, 0),28, true);
        }
        else
        {
            StarHelper.ClearStar(starRoot);
        }
    }
}
