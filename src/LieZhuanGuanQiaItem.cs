/*
 * Shows one LieZhuanXiaoGuan. Its icon and name come from the pve_liezhuan table under the key
 * from PVEHelper.GetLieZhuanKey. The entry counts as unlocked once the player's level reaches
 * unlockLevel and the previous entry is passed. An unlocked entry shows its counts and a challenge
 * or reset button; a locked one shows the unlock level and a greyed button.
 */
using UnityEngine;

public class LieZhuanGuanQiaItem : ListItemBase<LieZhuanXiaoGuan> {

	public UISprite icon;
	public UILabel title;
	public UILabel leaveCount;
	public UILabel totalCount;
	public UIButton btn;
	public UISprite btnIcon;
	public UILabel btnTitle;

	public GameObject countRoot;

	public UILabel unlockLevel;

	/// <summary>
	/// The indexes must follow the prefab's container order. Labels 0 to 4 are title, leaveCount,
	/// totalCount, button title and unlock text; sprites 0 and 1 are the icon and the button image.
	/// </summary>
	void Awake(){
		var uis = GetComponent<UILabelContainer> ();
		var uiss = GetComponent<UISpriteContainer> ();
		var uigos = GetComponent<GameObjectContainer> ();
		var uib = GetComponent<UIButtonContainer> ();
		var ouscw = GetComponent<OnClickContainer> ();

		onBtnClick = ouscw.onClickWrappers [0];

		icon = uiss.sprites [0];
		title = uis.labels [0];
		leaveCount = uis.labels [1];
		totalCount = uis.labels [2];
		btn = uib.buttons [0];
		btnIcon = uiss.sprites [1];
		btnTitle = uis.labels [3];
		countRoot = uigos.pars [0];
		unlockLevel = uis.labels [4];
	}
	protected override void DoBindValue(LieZhuanXiaoGuan val) {
		//设置 icon title
		string strKey = PVEHelper.GetLieZhuanKey (val.wuJiang, val.xiaoguanId);
		icon.spriteName = ResTableFullNameWrapper.GetItem ("pve_liezhuan", strKey, "logo");
		icon.MakePixelPerfect ();

		title.text = ResTableFullNameWrapper.GetItem ("pve_liezhuan", strKey, "name");

		Localization loc = Localization.instance;
		var player = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		
		// The previous entry is the same wuJiang with xiaoguanId - 1, and a null result counts as
		// passed.
		var preVal = SingletonBehaviour<HttpWrapper>.instance.FindLieZhuanXiaoGuan (val.wuJiang, val.xiaoguanId-1);
		// Example: level 20 with unlockLevel 15 and a passed or missing predecessor unlocks the
		// entry. Level 10 stays locked even if the predecessor is passed.
		if( player.Level >= val.unlockLevel && 
			(preVal == null || preVal.isPassed) )
		{
			countRoot.SetActive(true);
			unlockLevel.gameObject.SetActive(false);

			leaveCount.text = val.leaveCount.ToString();
			totalCount.text = val.totalCount.ToString();

			//中间按钮的图片 标题
			if( val.leaveCount > 0){
				btnTitle.text = loc.Get("tiaozhan");
				EnableButton();
			}
			else{
				//显示重置按钮
				btnTitle.text = loc.Get("reset");
				// With no attempts left, the reset button is enabled only while buyCount is below
				// the current VIP liezhuanGuanQiaCount. For a limit of 3, buyCount 2 enables it
				// and 3 greys it.
				if( val.buyCount < SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount.liezhuanGuanQiaCount)
				{
					EnableButton();
				}
				else
				{
					DisableButton();
				}
			}
		}
		else
		{
			countRoot.SetActive(false);
			unlockLevel.gameObject.SetActive(true);
			unlockLevel.text = string.Format( loc.Get("unlockLevel") , val.unlockLevel);
			btnTitle.text = loc.Get("tiaozhan");
			DisableButton();
		}
	}

	/// <summary>
	/// Enable and disable change only the look: the sprite name and the title colour.
	/// </summary>
	private void EnableButton(){
		btnIcon.spriteName = "ui_com_anniu1";
		btnTitle.color = new Color (1.0f, 0.8039216f, 0.0f);
	}
	private void DisableButton(){
		btnIcon.spriteName = "ui_com_anniu8";
		btnTitle.color = new Color (0.5137255f, 0.5411765f, 0.5803922f);
	}
}
