/*
 * Fills one reward cell from a RewardItem: its name, drop sprite, a frame picked from the item
 * table's color column, and the count, plus the name and description labels inherited from
 * ItemBase.
 */
using LocalConstants;
using LocalModels.Bean;
using UnityEngine;

public class LoginRewarItemProp : ItemBase
{
	public UILabel lbName1;
	public UILabel labelCount;
	public UISprite logo;
	public UISprite spItemFrame;

	public void BindValue(RewardItem item)
	{
		// Marks the cell as holding an item.
		base.isNull = false;
		lbName1.text = DropHelper.DropTitle(item.itemName);
		AtlasHelper.BindDropSprite(logo, item.itemName);
		spItemFrame.spriteName = StarHelper.ItemFrame(ResTableFullNameWrapper.GetIntItem("item", item.itemName, "color"));
		labelCount.text = item.count + string.Empty;
		lbName.text = DropHelper.DropTitle(item.itemName);
		lbDesc.text = DropHelper.DropDescription(item.itemName);
	}
}
