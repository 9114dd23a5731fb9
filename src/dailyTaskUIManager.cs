/*
 * Daily task window. On show, on enable and after a reload it fetches tasks from the server,
 * caches the row and reward-view prefabs, then fills the list. The go-to handler opens the window
 * named in the task's table row, with typed parameters. The reward handler claims on the server,
 * shows the items, reloads the tasks and calls the onUpdate callback given at show time.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Linq;
using MyCompany.Common;

using DigitalOpus.MB.Core;

public class dailyTaskUIManager : UIManager 
{
	//Json资源文件名称
	private const string groupName = "DailyTask";
	public DailyTaskContentList dailyTaskList;
	private Action onUpdate;
	/// <summary>
	/// Replaced on every load; getRewardItems reads the claimed task's rewards from it.
	/// </summary>
	private DailyTaskInfo myResp;
	private GameObject viewObj;

	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		var pars = GetComponent<GameObjectContainer>().pars;
		// The row's button opens the task's target window; its detail click claims the reward.
		dailyTaskList = pars[0].AddComponent<DailyTaskContentList>();
		dailyTaskList.OnBtnClick = onGotoClick;
		dailyTaskList.OnDetailClick = onLingjiangClick;
	}

	protected override void DoInitShow(object[] objs, Action onFinished)
	{
		// objs[0] must be an Action or null. It is called after each claim and passed to windows
		// opened in showwindow mode.
		this.onUpdate = objs [0] as Action;
		loadDailyTask (onFinished);
	}

	void loadDailyTask(Action onFinished)
	{
		// The list is filled only after the prefabs are cached, and onFinished runs last, so the
		// window finishes showing with its rows already present.
		SingletonBehaviour<HttpWrapper>.instance.syncDailyTask((resp)=>{
			var cacheList = new List<string>();
			cacheList.Add("ui_win_dailyTask_content");
			cacheList.Add("ui_win_receiveditemview");	
			cacheList.Add("ui_item_receiveditem");			
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null,() =>
			{
				this.myResp = resp;
				this.dailyTaskList.UpdateList(resp.tasks);
				if (onFinished != null)
				{
					onFinished.Invoke();
				}
		    }, cacheList.ToArray());
		});
	}

	public override void AfterReloadValue ()
	{
		loadDailyTask (null);
	}

	protected override void DoEnable ()
	{
		loadDailyTask (null);
	}

	protected override void DoShowUI()
	{
		dailyTaskList.Reposition();
	}

	void onGotoClick(TaskContent content)
	{
		String uiStr = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "uiStr").Trim();
		if (String.IsNullOrEmpty(uiStr))
		{
			return;
		}

		// Only the value "1" turns each flag on; any other value leaves it off.
		bool showWindow = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "showwindow").Trim().Equals("1");
		bool before3d = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "before3d").Trim().Equals("1");	      
		var paras = new List<object> ();
		string param1Type = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "param1Type").Trim();
		string param2Type = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "param2Type").Trim();
		string param1 = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "param1").Trim();
		string param2 = ResTableFullNameWrapper.GetItem(groupName, content.taskId, "param2").Trim();
		// An empty value is skipped. Type "0" or an empty type passes the value as a string, and
		// "1" parses it to int, so param1 "5" with type "1" adds the int 5. Any other type drops
		// the parameter.
		if (!String.IsNullOrEmpty(param1))
		{
			if (param1Type.Equals("0") || String.IsNullOrEmpty(param1Type))
			{
				paras.Add(param1);
			}
			else if (param1Type.Equals("1"))
			{
				paras.Add(int.Parse(param1));
			}
		}

		if (!String.IsNullOrEmpty(param2))
		{
			if (param2Type.Equals("0") || String.IsNullOrEmpty(param2Type))
			{
				paras.Add(param2);
			}
			else if (param2Type.Equals("1"))
			{
				paras.Add(int.Parse(param2));
			}
		}

		if (showWindow)
		{
			// Windows opened with ShowWindow get onUpdate as their first parameter, ahead of
			// param1 and param2.
			paras.Insert(0, onUpdate);
			ShowWindow(SingletonBehaviour<UIController>.instance.gameObject, uiStr, paras.ToArray(), before3d, null);
		}
		else
		{
			ChangeWindow(SingletonBehaviour<UIController>.instance.gameObject, uiStr, paras.ToArray(), before3d, null);
		}
	}

	void onLingjiangClick(TaskContent content)
	{
		SingletonBehaviour<HttpWrapper>.instance.clickDailyTaskReward(content.taskId, (success, levelup)=>{
			// The reward items are read from myResp before loadDailyTask is started for the
			// refresh. The returned view object is kept and passed into the next call.
			this.viewObj = ReceivedItemView.ShowReceivedItemView(base.gameObject, viewObj, getRewardItems(content.taskId), false);
			this.loadDailyTask(null);
			if (this.onUpdate != null)
			{
				this.onUpdate();
			}
			if (levelup)
			{
				//弹出指挥官升级通知
				MsgCenterT<int>.instance.Broadcast(122, null);
			}
			//做出相应弹窗
			var dic = new Dictionary<string, string>(){
				{"completeguanka4","wujiang_wangyi"},
				{"completeguanka8","wujiang_zhangfei"},
				{"completeguanka16","wujiang_sunjian"},
				{"completeguanka24","wujiang_sunjian"}
			};
			// Claiming one of these task ids shows a hint with the mapped wujiang id's title;
			// choosing goto opens ui_win_wujiangdetail for that id.
			if (dic.ContainsKey(content.taskId))
			{
				string wujiangName = dic[content.taskId];
				var temp = Localization.instance;
				ShowAlertView(temp.Get("tip"), string.Format(temp.Get("dailytaskhint"),DropHelper.DropTitle(wujiangName)), temp.Get("cancel"), null, 
				              temp.Get("goto"), delegate() {
					ChangeWindow(SingletonBehaviour<UIController>.instance.gameObject, "ui_win_wujiangdetail", new object[]{wujiangName}, true);
				});
			}
		});
	}

	List<RewardItem> getRewardItems(string taskId)
	{
		List<RewardItem> list = new List<RewardItem>();
		// FindTask returns null for an id missing from the last fetch, so taskId must be one of
		// the loaded tasks.
		var task = myResp.FindTask(taskId);
		foreach (var item in task.rewards)
		{
			list.Add(new RewardItem{itemName = item.id, count = item.count});
		}
		return list;
	}
	   
	void OncloseClick(GameObject sender)
	{
		ReturnBack(sender);
	}

	protected override void DoAfterEnable()
	{
		// A click on the background shadow closes this window through ReturnBack.
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OncloseClick);
	}
}
