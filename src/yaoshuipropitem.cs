/*
 * Shows one YaoShuiItem in a list, styled by whether the player owns it: owned items appear white
 * with their count, and missing ones appear gray with the action button. CanClickDetail and
 * CanClickBtn use the same package lookup with opposite conditions. For a missing entry or a zero
 * count only the button is clickable, and for a positive count only the detail is.
 */
using UnityEngine;

public class YaoShuiPropItem : ListItemBase<YaoShuiItem>
{
	public UILabel num;
	public UILabel exp;
	public UISprite icon;
	public UISprite frame;

	private void Awake()
	{
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		onDetailClick = onClickWrappers[0];
		onBtnClick = onClickWrappers[1];
		num = labels[0];
		exp = labels[1];
		icon = sprites[0];
		frame = sprites[1];
	}

	public override bool CanClickDetail()
	{
		var info = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(Value.name);
		return info != null && info.count > 0;
	}

	public void HideBtn()
	{
		onBtnClick.gameObject.SetActive(false);
	}

	public override bool CanClickBtn()
	{
		var info = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(Value.name);
		return info == null || info.count == 0;
	}

	protected override void DoBindValue(YaoShuiItem val)
	{
		// The sprite name is built from the id, so id 2 gives item_xiaohao_jingyan_2; the same
		// name is used to look up the frame colour.
		AtlasHelper.BindDropSprite(icon, "item_xiaohao_jingyan_" + val.id);
		frame.spriteName = StarHelper.ItemFrame(DropHelper.DropColor("item_xiaohao_jingyan_" + val.id));

		var info = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(Value.name);

		// A count of zero is treated the same as a missing entry.
		if (info != null && info.count > 0)
		{
			icon.color = Color.white;
			onBtnClick.gameObject.SetActive(false);
			num.gameObject.SetActive(true);
			num.text = "x" + info.count;
		}
		else
		{
			icon.color = Color.gray;
			onBtnClick.gameObject.SetActive(true);
			num.gameObject.SetActive(false);
		}

		exp.text = "+" + val.exp;
	}
}
