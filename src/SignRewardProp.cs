/*
 * Displays one SignReward. Awake takes its labels, objects and sprites from container components
 * by fixed slot, so the prefab's container order must match these indices. DoBindValue fills the
 * name, icon, frame, count, day and VIP badge, and shows the signed marker when signStatus is 2.
 */
using System;
using UnityEngine;
using LocalUtils;

public class SignRewardProp :ListItemBase<SignReward> {
	public UILabel day ,VipLabel;
	public GameObject signed;

	public GameObject vipObj;
	public UILabel labelCount;
	public UISprite logo;
	public UISprite spItemFrame;
	public GameObject soul;
	public UILabel lbName;
	
	void Awake(){
		 
		
		var labels = GetComponent<UILabelContainer>().labels;
		var objects = GetComponent<GameObjectContainer>().pars;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		
		day = labels[0];
		signed = objects[0];
		
		VipLabel = labels[1];
		vipObj = objects[1];
		
		labelCount = labels[2];
		logo = sprites[0];
		
		spItemFrame = sprites[1];
		
		soul = objects[2];
		lbName = labels[3];
		
		
	}
	
	
	protected override void DoBindValue(SignReward reward){

		string name = reward.rewardItem.itemName ;
		lbName.text = DropHelper.DropTitle(name);

		AtlasHelper.BindDropSprite(logo,name);
		int color = DropHelper.DropColor(name);
		
		// Names starting with soul_ or wujiang_ get a star frame, and only soul_ names show the
		// soul marker; all other names get an item frame.
		if(name.StartsWith("soul_") || name.StartsWith("wujiang_")){
			soul.SetActive(name.StartsWith("soul_"));
			spItemFrame.spriteName = StarHelper.StarFrame(color);
		}else{
			soul.SetActive(false);
			spItemFrame.spriteName = StarHelper.ItemFrame(color);
		}
		
		labelCount.text = "x"+ reward.rewardItem.count ;
		day.text = reward.day.ToString();
		
		// The VIP badge is shown only for a VIP level above 0.
		if(reward.vipLevel > 0){
			vipObj.SetActive(true);
			VipLabel.text = reward.vipLevel.ToString();
		}else{
			vipObj.SetActive(false);
		}
		
		signed.SetActive(reward.signStatus == 2);
	}
	
}
