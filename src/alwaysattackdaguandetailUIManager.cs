/*
 * Shows the detail popup for one AlwaysAttackDaGuanItem. DoInitShow receives the stage, a fight
 * flag, a fight callback and the stage total, then fills the title, description, progress counter
 * and four drop slots. The fight button is enabled only when the flag allows it. Pressing fight
 * opens the formation window and hands the callback on to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class alwaysattackdaguandetailUIManager : UIManager
{
	private const string groupName = "AlwaysAttackDaGuanDetail";

	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		resetTopWindow = true;
		// Child widgets are looked up by index in their containers, so the prefab's order of
		// labels, objects and buttons must match these indices.
		var labels = GetComponent<UILabelContainer>().labels;
		var pars = GetComponent<GameObjectContainer>().pars;
		var btns = GetComponent<UIButtonContainer>().buttons;
		title = labels[0];
		desp = labels[1];
		num = labels[2];
		drops = new List<DropItem>
		{
			pars[0].AddComponent<DropItem>(),
			pars[1].AddComponent<DropItem>(),
			pars[2].AddComponent<DropItem>(),
			pars[3].AddComponent<DropItem>()
		};
		fightBtn = btns[0];
	}

	public UILabel title;
	public UILabel desp;
	public List<DropItem> drops;
	public UIButton fightBtn;
	public UILabel num;

	private AlwaysAttackDaGuanItem daguan;
	private bool canFight;
	private Action<object[]> onFight;
	/// <summary>
	/// This is only a default; DoInitShow overwrites it from its fourth argument.
	/// </summary>
	private int total = 10;

	void LoadValue(
		AlwaysAttackDaGuanItem daguan,
		bool canFight)
	{
		// The counter is one-based: id 0 with total 10 reads (1/10).
		num.text = "(" + (daguan.id + 1) + "/" + total + ")";
		string key = "AlwaysAttack_" + daguan.id;
		title.text = ResTableFullNameWrapper.GetItem("alwaysAttack", key, "title");
		desp.text = ResTableFullNameWrapper.GetItem("alwaysAttack", key, "desp");

		if (canFight)
		{
			ButtonHelper.SetButtonActive(fightBtn, true);
		}
		else
		{
			ButtonHelper.SetButtonActive(fightBtn, false);
		}

		for (int i = 0; i < drops.Count; i++)
		{
			// Each slot is bound by its own index, so slot 2 gets GetDropItem(2).
			drops[i].BindValue(daguan.GetDropItem(i));
		}
	}

	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		// The parameters are cast by position, so callers must pass exactly this order and these
		// types, or the cast throws.
		this.daguan = (AlwaysAttackDaGuanItem)pars[0];
		this.canFight = (bool)pars[1];
		this.onFight = (Action<object[]>)pars[2];
		this.total = (int)pars[3];
		LoadValue(daguan, canFight);
		onFinished();
	}

	void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(gameObject);
	}

	void OnTiaoZhanClick(GameObject sender)
	{
		// The stored onFight callback is forwarded to the formation window rather than called
		// here.
		ShowWindow(gameObject, "ui_win_alwaysAttackformation", new object[] {onFight, 2});
	}

	protected override void DoAfterEnable()
	{
		// Clicking the shadow behind the popup closes it the same way as the close button.
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
}
