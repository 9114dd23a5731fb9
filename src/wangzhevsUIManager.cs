/*
 * Pre-battle screen that sets the opponent's formation beside the player's own and starts the
 * fight. DoInitShow expects a WangZhePB at pars[0] and a WangZheOpp at pars[1]. The fight button
 * asks the server to start the battle, keeps the returned level list and starts the first level
 * behind a loading screen. Message 116, subscribed only while enabled, then closes this window and
 * opens the PvP battle window with the soldiers, the opponent data and the saved levels.
 */
using System;
using System.Collections.Generic;
using LocalUtils;
using UnityEngine;

public class wangzhevsUIManager : UIManager
{
	public UILabel oppName;

	public WangZheBaseWindow oppWindow;

	public WangZheBaseWindow myWindow;

	public UI3DFX fx;

	private WangZhePB info;

	private WangZheOpp opp;

	private List<LevelInfo> levelInfos;

	/// <summary>
	/// Widgets come by index from the containers, and WangZheBaseWindow is added at runtime to the
	/// first two objects.
	/// </summary>
	protected override void InitOther()
	{
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		oppName = labels[0];
		oppWindow = pars[0].AddComponent<WangZheBaseWindow>();
		myWindow = pars[1].AddComponent<WangZheBaseWindow>();
		fx = ui3dFx[0];
	}

	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		info = (WangZhePB)pars[0];
		opp = (WangZheOpp)pars[1];
		LoadValue();
		onFinished();
	}

	private void LoadValue()
	{
		oppName.text = opp.nickName;
		oppWindow.BindValue(opp.formations, opp.wuJiangs);
		// LoadValue passes itself as the change callback, so a formation edit in the player's
		// window redraws the whole screen.
		Action onChange = LoadValue;
		List<WuJiangBase> allWuJiangs = SingletonBehaviour<HttpWrapper>.instance.GetAllWuJiangs();
		myWindow.BindValue(info.formations, allWuJiangs, onChange);
	}

	protected override void DoShowUI()
	{
		base.DoShowUI();
		fx.Play();
	}

	private void OnOppDetailClick(GameObject sender)
	{
		ShowWindow(base.gameObject, "ui_win_wangzheoppformation", new object[]
		{
			opp.nickName,
			opp.formations,
			opp.wuJiangs
		});
	}

	private void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(base.gameObject);
	}

	protected override void DoEnable()
	{
		// Paired with DoDisable, so LevelLoaded fires only while this screen is enabled.
		MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
	}

	protected override void DoDisable()
	{
		MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
	}

	/// <summary>
	/// obj must be an object array with a Soldier array at index 0 and an Action at index 1, or the
	/// casts throw. After this window closes, the battle window opens, and when it is destroyed it
	/// runs that action and hides the loading screen.
	/// </summary>
	private void LevelLoaded(object obj)
	{
		ReturnBack(base.gameObject, 2, delegate
		{
			Soldier[] parSoldiers = (Soldier[])((object[])obj)[0];
			Action action = (Action)((object[])obj)[1];
			Action destroyAction = delegate
			{
				action();
				SingletonBehaviour<BattleLoading>.instance.Hide();
			};
			base.TransTo(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_pvpbattle", new object[]
			{
				parSoldiers,
				opp.playerId,
				opp.nickName,
				opp.headTexture,
				true,
				levelInfos
			}, true, destroyAction);
		});
	}

	private void OnFightBtnClick(GameObject sender)
	{
		// The response's levelInfos are kept for LevelLoaded, and the first entry is started once
		// the loading screen resets, so the list must not be empty.
		SingletonBehaviour<HttpWrapper>.instance.StartWangZheBattle(opp.playerId, info.formations, myWindow.FormationChanged, delegate(WangZheBattleResp resp)
		{
			levelInfos = resp.levelInfos;
			SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate
			{
				SingletonBehaviour<TalkingData>.instance.MissionId = "PVP_WangZhe";
				SingletonBehaviour<LevelBehaviour>.instance.StartSeqLevel(resp.levelInfos[0], true);
			});
		});
	}
}
