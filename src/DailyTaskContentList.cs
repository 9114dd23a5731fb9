/*
 * Builds the daily task list from the "ui_win_dailyTask_content" prefab, with a
 * DailyTaskContentProp behind each TaskContent row.
 */
using UnityEngine;
using System;
using DG.Tweening;
using MyCompany.Common;

public class DailyTaskContentList : ListBase<TaskContent>
{
	protected override string PrefabName
	{
		get { return "ui_win_dailyTask_content"; }
	}

	protected override Type ItemType
	{
		get{ return typeof(DailyTaskContentProp); }
	}
}
