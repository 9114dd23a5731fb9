/*
 * A single fight-soul slot widget. Awake takes its labels, sprites, objects, effect and click
 * wrapper from sibling container components by index. BindValue then stores the slot's soul,
 * position and unlock level and redraws the slot in one of three states: locked below the unlock
 * level, empty with a prompt, or filled with the soul's level, stats, frame and effect. A click
 * hands the stored soul, position and unlock level back to the callback given to BindValue.
 */
using UnityEngine;
using LocalModels.Bean;
using System.Collections.Generic;
using System;

public class FightSoulScriptItem : MonoBehaviour {
	public UISprite frame;
	public UI3DFX fx;
	public UISprite icon;
	public UILabel hint;
	public GameObject backObj;
	public GameObject valObj;
	public UILabel type;
	public UILabel level;
	public UILabel addVal;

	public OnClickWrapper onClick;

	private int pos;
	private int unlockLevel;
	private FightSoul fightSoul;
	private Action<FightSoul, int, int> onClickEvent;

	/// <summary>
	/// The indices must match the prefab's order in each container. Sprites 0-1, labels 0-3, pars
	/// 0-1, effect 0 and wrapper 0 are read, so shorter lists throw.
	/// </summary>
	void Awake() {
		List<UILabel> labels = GetComponent<UILabelContainer> ().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer> ().sprites;
		List<GameObject> pars = GetComponent<GameObjectContainer> ().pars;
		List<UI3DFX> fxs = GetComponent<UI3DFxContainer> ().ui3dFx;
		List<OnClickWrapper> onClicks = GetComponent<OnClickContainer> ().onClickWrappers;
		
		frame = sprites[0];
		fx = fxs[0];
		icon = sprites[1];
		hint = labels[0];
		backObj = pars[0];
		valObj = pars[1];
		type = labels[1];
		level = labels[2];
		addVal = labels[3];
		onClick = onClicks[0];
	}

	/// <summary>
	/// Forwards the values captured by the latest BindValue, and does nothing until a callback has
	/// been bound.
	/// </summary>
	private void DoClick(GameObject sender) {
		if (onClickEvent != null) {
			onClickEvent(fightSoul, pos, unlockLevel);
		}
	}

	public void BindValue(Action<FightSoul, int, int> onClick, FightSoul fightSoul, int pos, int unlockLevel) {
		this.pos = pos;
		this.fightSoul = fightSoul;
		this.unlockLevel = unlockLevel;
		this.onClickEvent = onClick;

		// DoClick reads the fields set just above, so a click reports this binding's values.
		this.onClick.onClick = DoClick;

		int playerLevel = HttpWrapper.instance.PlayerInfo.Level;

		// Clears the previous binding's effect by stopping it and destroying every child object
		// under it, so each bind starts from a bare effect node.
		fx.Stop ();
		for (int i = fx.transform.childCount - 1; i >= 0 ; i--) {
			Destroy(fx.transform.GetChild(i).gameObject);
		}
		// The locked state wins: a slot below the unlock level shows as locked even when a soul is
		// stored. A null soul, or one whose item type is 0, counts as empty.
		if (playerLevel < unlockLevel || fightSoul == null || fightSoul.soulItem.type == 0) {
			valObj.SetActive(false);

			//no fightsoul yet or locked
			if (playerLevel < unlockLevel) {
				hint.gameObject.SetActive(true);
				backObj.SetActive(true);
				icon.gameObject.SetActive(true);
				icon.spriteName = "ui_com_hengsao_icon02";
				icon.MakePixelPerfect ();
				// The localized template receives the unlock level as its {0} argument.
				hint.text = string.Format (Localization.instance.Get ("UnLockLevel"), unlockLevel);
				hint.color = new Color(200/255f, 200 / 255f, 200 / 255f);
				// The star-0 frame is used for both the locked and the empty state.
				frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(0);
			} else {
				hint.gameObject.SetActive(true);
				backObj.SetActive(true);
				icon.gameObject.SetActive(false);
				// An empty slot hides the icon and plays the named effect in its place.
				fx.fxName = "fx_ui_jiahao01";
				fx.Play();
				hint.text = Localization.instance.Get ("fightsoulclick");
				hint.color = new Color (246 / 255f, 229 / 255f, 173 / 255f);
				frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(0);
			}

		} else {
			valObj.SetActive(true);
			backObj.SetActive(true);
			icon.gameObject.SetActive(false);
			hint.gameObject.SetActive(false);

			FightSoulItem fsi = fightSoul.soulItem;
			level.text = "Lv" + fsi.level;
			addVal.text = string.Format(Localization.instance.Get("fightSoulVal_" + fsi.type), fightSoul.addVal);
			string title = Localization.instance.Get("fightSoulValTitle_" + fsi.type);
			// Localization keys are built by appending the item type, so every type needs
			// fightSoulVal_, fightSoulValTitle_ and fightsoul_ entries; for example, type 3 reads
			// fightSoulVal_3.
			string val =  string.Format(Localization.instance.Get("fightSoulVal_" + fsi.type), fsi.addVal);

			// The final label text joins title and value, each wrapped in NGUI color markup so
			// they render in two colors.
			addVal.text =  string.Format("[f6e5ad]{0}[-][00dade]{1}[-]", title, val);
			
			// The frame and the effect both follow the item's star count.
			frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(fsi.star);
			FightSoulHelper.PlayFightSoulFX(fx, fsi.type, fsi.star);
			type.text = Localization.instance.Get("fightsoul_"+fightSoul.soulItem.type);
			type.color = FightSoulHelper.TypeColor(fightSoul.soulItem.type);
		}
	}
}
