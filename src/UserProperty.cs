/*
 * Two list-row widgets. UseMatPropItem shows one required material with its owned and needed
 * counts coloured by sufficiency, and reports clicks with that material. VIPRightProp shows a VIP
 * level's right text, up to four reward slots and a status icon, and reports button clicks with
 * the bound gift item. Both take their child widgets from container components by fixed index in
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region 单个属性.
/// <summary>
/// 单个属性.
/// </summary>
public class UseMatPropItem : ItemBase
{
	public UILabel title;
	public UILabel num;
    public UISprite icon;
	public UISprite frame;
	public OnClickWrapper onClickEvent;
	
	private UseMaterial material;
	
	Action<UseMaterial> onAddClick;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Children are taken by fixed index from the containers, so the prefab's label and sprite
		// order must match.
		title = GetComponent<UILabelContainer>().labels[2];
		num = GetComponent<UILabelContainer>().labels[3];
		icon = GetComponent<UISpriteContainer>().sprites[0];
		frame = GetComponent<UISpriteContainer>().sprites[1];
		onClickEvent = GetComponent<OnClickContainer>().onClickWrappers[0];
	}
	
	void DoOnClick(GameObject obj)
	{
    	if (onAddClick != null)
    	{
        	onAddClick(material);
    	}
	}
	
    public void BindValue(UseMaterial mat, Action<UseMaterial> addAction)
    {
        // An empty name turns the slot into a blank placeholder with no click callback. The
        // wrapper may still point at DoOnClick from an earlier binding, but DoOnClick does nothing
        // while onAddClick is null.
        if (string.IsNullOrEmpty(mat.name))
        {
            isNull = true;
            onAddClick = null;
            icon.spriteName = string.Empty;
            frame.spriteName = "ui_com_wupinbai2";
            title.text = string.Empty;
            num.text = string.Empty;
        }
        else
        {
        	material = mat;
    		onAddClick = addAction;
    		onClickEvent.onClick = DoOnClick;
    		
            AtlasHelper.BindDropSprite(icon, material.name);
        	title.text = ResTableFullNameWrapper.GetItem("item", material.name, "name");
        	PackageItemInfo packageItem = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(mat.name);
        	// A material not found in the package counts as 0 owned.
        	int count = packageItem != null ? packageItem.count : 0;
        	
        	// NGUI colour tags mark the owned/needed text. It is all red when none is owned, a red
        	// count with a yellow-orange "/needed" when too few are owned, and all green
        	// otherwise; e.g. 3 of 5 gives "[ff0000]3[-][ffcd00]/5[-]".
        	string pattern;
        	if (count == 0)
    		{
        		pattern = "[ff0000]{0}/{1}[-]";
    		}
    		else if (count < mat.needCount)
    		{
    			pattern = "[ff0000]{0}[-][ffcd00]/{1}[-]";
    		}
    		else
    		{
    			pattern = "[00ff00]{0}/{1}[-]";
    		}
    		
        	num.text = string.Format(pattern, count, mat.needCount);
        	
            frame.spriteName = StarHelper.ItemFrame(DropHelper.DropColor(material.name));
            
        	lbName.text = DropHelper.DropTitle(material.name);
        	lbDesc.text = DropHelper.DropDescription(material.name);
        }
    }
}
#endregion.

#region VIP的VIP Level Right
/// <summary>
/// VIP的VIP Level Right
/// </summary>
public class VIPRightProp : MonoBehaviour
{
	private UILabel content;
	private List<PayGiftItemRewardProp> items;
	private UISprite btnIcon;
	OnClickWrapper onBtnClick;
	
	Action<VIPLevelGiftItem> clickEvent;
	VIPLevelGiftItem item;
	
	void Awake()
	{
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
     	
     	onBtnClick = onClicks[0];
     	content = labels[0];
     	btnIcon = sprites[0];
     	
     	// Exactly four reward slots are created once, so rewards beyond the fourth are never
     	// shown.
     	items = new List<PayGiftItemRewardProp>() { pars[0].AddComponent<PayGiftItemRewardProp>(), 
     												pars[1].AddComponent<PayGiftItemRewardProp>(), 
     												pars[2].AddComponent<PayGiftItemRewardProp>(),
     												pars[3].AddComponent<PayGiftItemRewardProp>() };
	}
	
	public void BindValue(VIPLevelGiftItem val, Action<VIPLevelGiftItem> action)
	{
		item = val;
		onBtnClick.onClick = OnBtnClick;
		clickEvent = action;
		
        content.text = ResTableFullNameWrapper.GetItem("VipRight", val.vipLevel.ToString(), "right");
        
        for (int i = 0; i < items.Count; i++)
        {
        	// E.g. two rewards show slots 0 and 1 and hide slots 2 and 3.
        	if (i < val.rewardItems.Count)
            {
           		items[i].gameObject.SetActive(true);
            	items[i].BindValue(val.rewardItems[i]);
            }
            else
            {
            	items[i].gameObject.SetActive(false);
            }
        }
        
        // Status 0 hides the button icon, and 1 or 2 choose its sprite. Any other value shows the
        // icon with whatever sprite it already had.
        if (val.status == 0)
        {
        	btnIcon.gameObject.SetActive(false);
        }
        else
        {
        	btnIcon.gameObject.SetActive(true);
        	
        	if (val.status == 1)
        	{
	        	btnIcon.spriteName = "ui_com_lingjiang1";
        	}
        	else if (val.status == 2)
        	{
        		btnIcon.spriteName = "ui_com_lingjiang2";
        	}
        }
	}
	
	void OnBtnClick(GameObject sender)
	{
    	if (clickEvent != null)
    	{
        	clickEvent(item);
    	}
	}
}
#endregion.
