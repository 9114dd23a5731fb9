/*
 * Fills one daily task row from a TaskContent. Title, description, icon and frame come from the
 * "DailyTask" table keyed by taskId. The reward line is built from the first one or two rewards,
 * and progress decides whether the go-to button, the counter or the reward button is visible.
 * Awake takes the widgets from container components, so it has to run before DoBindValue.
 */
using UnityEngine;
using System;
using DG.Tweening;
using MyCompany.Common;

public class DailyTaskContentProp : ListItemBase<TaskContent>
{
	public UILabel title;
	public UILabel desc;
	public UISprite logo;
	public UISprite itemFrame;
	public UILabel time;
	public UILabel rewardLabel;
	public GameObject lingjiangObj;
	public GameObject gotoObj;

	/// <summary>
	/// Widgets are picked by position, so the order of entries in each container on the prefab must
	/// match these indices: labels 0 to 3 are title, desc, time and reward, sprites 0 and 1 are
	/// logo and frame, pars 0 and 1 are the reward and go-to objects.
	/// </summary>
	void Awake()
	{
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var pars = GetComponent<GameObjectContainer>().pars;
		var onClicks = GetComponent<OnClickContainer>().onClickWrappers;
	
		onDetailClick = onClicks [0];
		onBtnClick = onClicks [1];

		title = labels [0];
		desc = labels [1];
		logo = sprites [0];
		itemFrame = sprites [1];
		time = labels [2];
		rewardLabel = labels [3];
		lingjiangObj = pars [0];
		gotoObj = pars [1];
	}

	protected override void DoBindValue(TaskContent content)
	{
		//初始化文字
		title.text = ResTableFullNameWrapper.GetItem("DailyTask",content.taskId,"title");
		// The table's desc is a format string whose {0} receives totalTime; for example "Win {0}
		// battles" with totalTime 5 becomes "Win 5 battles".
		desc.text = string.Format(ResTableFullNameWrapper.GetItem("DailyTask",content.taskId,"desc"), content.totalTime);

		//logo
		string uiStr = ResTableFullNameWrapper.GetItem("DailyTask", content.taskId, "uiStr");
		String icon =  ResTableFullNameWrapper.GetItem("DailyTask", content.taskId, "icon");
		// Tasks that open "ui_win_liezhuan" and have no icon show a drop sprite from param1 and a
		// star frame from param2. All other tasks load the icon from "atlas_guanqia" and use the
		// table's frame value.
		if ("ui_win_liezhuan".Equals(uiStr) && String.IsNullOrEmpty(icon))
		{
			AtlasHelper.BindDropSprite(logo,ResTableFullNameWrapper. GetItem("DailyTask", content.taskId, "param1"));
			itemFrame.spriteName = StarHelper.StarFrame(ResTableFullNameWrapper.GetIntItem("DailyTask", content.taskId, "param2"));
		}else{
			// The sprite name and size are set inside the callback, so they apply only once the
			// atlas has loaded.
			SingletonBehaviour<AtlasManager>.instance.LoadAtlas("atlas_guanqia", (atlas)=>{
				logo.atlas = atlas;
				logo.spriteName = icon;
				logo.MakePixelPerfect();
			});
			itemFrame.spriteName = StarHelper.ItemFrame(ResTableFullNameWrapper.GetIntItem("DailyTask", content.taskId, "frame"));
		}
		
		//奖励
		string firstid = content.rewards[0].id;
		// rewards[0] is read before any count check, so a task needs at least one reward.
		int firstcolor = DropHelper.DropColor(firstid);
		var firstTip = DropHelper.DropTitle(firstid);
		// Ids starting with "soul" get the localized "jianghun_name" text appended to their title.
		if (firstid.StartsWith("soul"))
		{
			firstTip += Localization.instance.Get("jianghun_name");
		}
		string firstColorStr = StarHelper.LabelColor(firstcolor);
		// Each reward is wrapped in [colour]text[-] markup. With two rewards both go on one line,
		// as "[c1]A[-] x100  [c2]B[-] x2".
		if (content.rewards.Count == 2)
		{
			string secondid = content.rewards [1].id;
			int secondcolor = DropHelper.DropColor(secondid);
			var secondTip = DropHelper.DropTitle(secondid);
			if (secondid.StartsWith("soul"))
			{
				secondTip += Localization.instance.Get("jianghun_name");
			}

			string secondColorStr = StarHelper.LabelColor(secondcolor);

			rewardLabel.text = string.Format("[{0}]{1}[-] x{2}  [{3}]{4}[-] x{5}", firstColorStr, firstTip, content.rewards [0].count,
			                                 secondColorStr, secondTip, content.rewards [1].count);
		}else if(content.rewards.Count == 1){
			rewardLabel.text = string.Format("[{0}]{1}[-] x{2}", firstColorStr, firstTip, content.rewards [0].count);
		}
		
		
		// Once curTime reaches totalTime the reward button replaces the counter and the go-to
		// button. For example, 3 of 3 shows the reward button, while 2 of 3 shows the counter
		// "2/3".
		if (content.curTime >= content.totalTime)
		{
			//隐藏前往按钮
			gotoObj.SetActive(false);
			//隐藏时间
			time.gameObject.SetActive(false);
			//显示领奖按钮
			lingjiangObj.SetActive(true);
		}
		else{
			time.gameObject.SetActive(true);
			// The completed count is coloured green and "/total" is given a second colour.
			time.text = string.Format("[00ff00]{0}[-][f6e5ad]/{1}[-]", content.curTime, content.totalTime);
			// The go-to button appears only when the table names a target window in uiStr.
			gotoObj.gameObject.SetActive(!string.IsNullOrEmpty(uiStr));
			lingjiangObj.SetActive(false);
		}
	}
}
