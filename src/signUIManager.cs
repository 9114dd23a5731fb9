/*
 * Drives the daily sign-in window. DoInitShow fetches the sign-in state and caches the reward
 * effect asset, then fills the reward list and totals before reporting finished. DoShowUI then
 * tries today's sign-in at once. A successful sign-in updates that day's entry, refreshes the
 * totals, shows the reward popup and calls the caller's update callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class signUIManager:UIManager
{

	public SignRewardScrollList signRewardScrollList;
	public UILabel month;
	public UILabel signTotal;
	
	private SignInitResp signInitResp;

	public UIPanel rewardPanel;
	public UISprite icon;
	public UISprite frame;
	public UILabel nameLabel;
	public UILabel count;
	public GameObject soul;

	System.Action onUpdate;
	GameObject viewObj;
	protected override void InitOther ()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;

		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UIPanel> panels = GetComponent<UIPanelContainer>().panels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		
		signRewardScrollList = pars[0].AddComponent<SignRewardScrollList>();
		signTotal = labels[0];
		month = labels[1];


		rewardPanel = panels[0];
		icon = sprites[0];
		frame = sprites[1];
		nameLabel = labels[2];
		count = labels[3];
		soul = pars[1];
	}
	protected override void DoInitShow(object[] objs,System.Action onFinished)
	{
        // as yields null if the first argument is not an Action; the sign-in path checks for that
        // before calling it.
        onUpdate = objs [0] as System.Action;
        SingletonBehaviour<HttpWrapper>.instance.GetSignInitResp(
            (resp) => {
			
				List<string> effs = new List<string>(new string[] { "ui_item_signReward"});
				SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, () => {
					// The reward popup starts hidden and is only shown after a successful sign-in.
					rewardPanel.gameObject.SetActive(false);
					signInitResp = resp;
					InitValue();
					onFinished();
				}, effs.ToArray());
            }, null);
	}
	protected override void DoShowUI ()
	{
		OnSignBtnClick(gameObject);
	}

	public override void AfterReloadValue ()
	{
		// Refetches the state and refreshes the list and totals, without re-caching assets or
		// attempting a sign-in.
		SingletonBehaviour<HttpWrapper>.instance.GetSignInitResp(
			(resp) => {
				signInitResp = resp;
				InitValue();
            }, null);
	}

	void InitValue()
	{
		signRewardScrollList.UpdateList(signInitResp.signRewards);
		signRewardScrollList.Reposition();
		BindValue();
	}

	void BindValue()
	{
		signTotal.text = signInitResp.signTotal.ToString();
		month.text = string.Format(Localization.instance.Get("signmonth"), signInitResp.month);

	}

	void OncloseClick(GameObject sender)
	{
		ReturnBack(sender);
	}
	
	void OnSignBtnClick(GameObject sender)
	{
		// Nothing happens when there is no reward for today or its status is not 1.
		SignReward reward = signInitResp.TodaySignReward;
		if (reward != null) {
			if(reward.signStatus == 1){
				SingletonBehaviour<HttpWrapper>.instance.SignToday(reward.day,(success)=>{
					if(success) {
						signRewardScrollList.UpdateValue (reward);
						BindValue();

						// Only the first item is shown; getRewardItems builds exactly one.
						ShowReward(getRewardItems(reward)[0]);

						if(onUpdate != null){
							onUpdate();
						}

					}
				},null);
			}
		}
	}

	List<RewardItem> getRewardItems(SignReward reward)
	{
		List<RewardItem> items = new List<RewardItem>();
		// Multiplier is 1 by default and 2 when the reward has a VIP requirement the player meets.
		// E.g. count 5, requirement 3 and player VIP 4 give 10; a requirement of 0 never doubles.
		int vipLevel = 1;
		if(reward.vipLevel > 0){
			if(SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel >= reward.vipLevel){
				vipLevel = 2;
			}
		}
		items.Add(new RewardItem{itemName = reward.rewardItem.itemName,count = reward.rewardItem.count * vipLevel});
		return items;
	}
	void ShowReward(RewardItem item)
	{
		rewardPanel.gameObject.SetActive(true);
		nameLabel.text = DropHelper.DropTitle(item.itemName);
		AtlasHelper.BindDropSprite(icon,item.itemName);
		int star = DropHelper.DropColor(item.itemName);
		// Soul and wujiang items use the star frame, with the soul marker only for soul_ items;
		// all other items use the item frame.
		if(item.itemName.StartsWith("soul_") || item.itemName.StartsWith("wujiang_")){
			soul.SetActive(item.itemName.StartsWith("soul_"));
			frame.spriteName = StarHelper.StarFrame(star);
		}else{
			soul.SetActive(false);
			frame.spriteName = StarHelper.ItemFrame(star);
		}
		count.text = "x"+item.count;
	}

	void OnSureBtnClick(GameObject sender)
	{
		rewardPanel.gameObject.SetActive(false);
	}
	protected override void DoAfterEnable ()
	{
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OncloseClick);
	}
}
