/*
 * Fills one cell of the summon list for a WuJiang value. Awake pulls its widgets out of container
 * components by fixed position. DoBindValue, given the cell's value, then sets the drop icon, the
 * title from the actor table, the star row, the star-based frame and the talent icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonWuJiangItem : CheckedItemBase<WuJiangBase> {
	
	#region member var
	
	public UISprite icon;
	public UISprite headFrame;
	public UILabel wuJiangName;
	
	public GameObject starRoot;
	
	public UISprite talent;
	
	#endregion
	
	#region member function

	private void Awake()
	{
		// The indices below must match the order in which the prefab fills each container.
		List<UILabel> uiLabels = GetComponent<UILabelContainer>().labels;
		List<UISprite> uiSprites = GetComponent<UISpriteContainer>().sprites;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<OnClickWrapper> ocs = GetComponent<OnClickContainer>().onClickWrappers;
		
		onDetailClick = ocs[0];
		checkObj = pars[0];
		icon = uiSprites[0];
		headFrame = uiSprites[1];
		wuJiangName = uiLabels[0];
		starRoot = pars[1];
		talent = uiSprites[2];
	}

	protected override void DoBindValue(WuJiangBase val)
	{
		AtlasHelper.BindDropSprite(icon,val.name);		
		wuJiangName.text = ResTableFullNameWrapper.GetItem("actor", val.name, "title");
		StarHelper.ShowStar(starRoot, val.star, wuJiangName.depth, Vector3.zero, new Vector3(16, 0, 0), 20,true);
		headFrame.spriteName = StarHelper.StarFrame(val.star);
		talent.spriteName = AssetHelper.TalentIcon(val.name);
	}
	
	#endregion
}
