/*
 * Battle-end screen for a HuBao battle. DoInitShow reports the result to the server with the
 * opponent's player id and the win flag. The response then flows into LoadValue, which fills the
 * shared battle-end view through the base class and, on a win, also fills the reward amounts and
 * icon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using s2;

public class hubaobattleendUIManager : BattleEndManager {

	public UILabel val;
	public UISprite icon;
	public UILabel gold;


	protected override void InitOther()
	{
		base.InitOther ();

		List<UILabel> labels = GetComponent<UILabelContainer> ().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer> ().sprites;

		val = labels [0];

		icon = sprites [0];

		gold = labels [1];

	}

	protected override Vector3 FromPos {
		get {
			return new Vector3 (0f, 50f, 0f);
		}
	}

	private void LoadValue(HuBaoBattleEndResp battleResp, Action onFinished){
		// The base view is built from the win flag and the general names taken from the response
		// formation.
		battleEndRespInfo = GetBattleEndResp (battleResp.isWin, battleResp.resp.formation.wuJiangs.ConvertAll<string> ((FormationPos f) => f.wuJiang));
		LoadBattleEndValue (battleEndRespInfo, onFinished);

		if(battleResp.isWin){
			this.val.text = "x"+battleResp.val;
			this.gold.text = "x"+battleResp.gold;

			// Type 0 shows the silver icon and any other type the experience icon; on a loss the
			// labels are left untouched.
			this.icon.spriteName = battleResp.type == 0 ? "ui_com_yinbi1" : "ui_com_jingyanyaoshui1";
			this.icon.MakePixelPerfect ();
		}
	}

	protected override void DoInitShow (object[] pars, Action onFinished)
	{
		this.info = (BattleEndInfo)pars [0];
		HuBaoBattleReq req = (HuBaoBattleReq)info.info;
		// onFinished runs only inside the response callback, so the screen is not ready until the
		// server answers.
		HttpWrapper.instance.HuBaoBattleEnd (req.playerId, this.info.isWin, (HuBaoBattleEndResp resp) => {
			LoadValue (resp, onFinished);
		});
	}

}
