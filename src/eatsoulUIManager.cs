/*
 * Drives a popup for one fight soul slot of a WuJiang: it shows the soul equipped at pos, lists
 * inventory souls, and lets the player equip or feed the selected ones. DoInitShow stores the
 * WuJiang, slot and update callback, caches assets, then builds the detail panel and list. Each
 * list click toggles a check mark, then CheckBtnStatus and ShowEatExp recompute button states and
 * the exp preview from the same checked set. Equip and eat calls go through HttpWrapper; their
 * callbacks reload detail and list and call onUpdate. fromSoul keeps a copy of the slot's soul so
 * a level-up panel can compare before and after.
 */
using UnityEngine;
using ProtoBuf;
using System.Collections.Generic;
using System;
using LocalUtils;

public class eatsoulUIManager : UIManager {
	
	const string groupName = "EatSoul";
	
	/// <summary>
	/// Level cap used to enable feeding and the exp preview; the exp bar instead checks
	/// SysInfo.fightSoulMaxLevel.
	/// </summary>
	const int maxLevel = 10;
	
	public UILabel level1;
	public UILabel level2;
	public UISprite frame;
	public UISlider exp;
	public UI3DFX expFx;
	public UI3DFX fx;
	public UILabel expVal;
	
	public UILabel title;
	public UILabel addVal;
	public UILabel pinZhi;
	
	public UILabel equipBtnTitle;
	public UILabel capacity;
	public UILabel eatExp;
	public UILabel tip;
	
	public GameObject attr;
	public FightSoulList soulList;
	
	public GameObject eatBtn;
	public GameObject selectBtn;
	public GameObject equipBtn;
	
	public GameObject successPanel;
	public UILabel successType;
	public UILabel successAddAttr;
	
	public UISprite fromFrame;
	public UI3DFX fromFx;
	public UILabel fromLevel1;
	public UILabel fromLevel2;
	public UILabel fromAddVal;
	
	public UISprite toFrame;
	public UI3DFX toFx;
	public UILabel toLevel1;
	public UILabel toLevel2;
	public UILabel toAddVal;
	
	
	private WuJiang wuJiang;
	private int pos;
	private Action onUpdate;
	/// <summary>
	/// Refreshed on every LoadDetail with the slot's current soul; feeding and the level-up panel
	/// read it as the pre-feed state.
	/// </summary>
	private FightSoul fromSoul = new FightSoul(); //用于放大展示
	private GameObject cfwCam;
	
	/// <summary>
	/// Wires fields by fixed container indexes, so the order of labels, sprites, sliders, objects
	/// and effects in the prefab containers must match these assignments.
	/// </summary>
	protected override void InitOther(){
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var sliders = GetComponent<UISliderContainer>().sliders;
		var pars = GetComponent<GameObjectContainer>().pars;
		var ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		
		level1 = labels[0];
		level2 = labels[1];
		frame = sprites[0];
		exp = sliders[0];
		expFx = ui3dFx[0];
		fx = ui3dFx[1];
		expVal = labels[2];
		title = labels[3];
		addVal = labels[4];
		pinZhi = labels[5];
		equipBtnTitle = labels[6];
		capacity = labels[7];
		eatExp = labels[8];
		tip = labels[9];
		attr = pars[0];
		// The list component is added at runtime, and its detail clicks route to DoItemClick for
		// check toggling.
		soulList = pars[1].AddComponent<FightSoulList>();
		eatBtn = pars[2];
		selectBtn = pars[3];
		equipBtn = pars[4];
		
		successPanel = pars[5];
		successType = labels[10];
		successAddAttr = labels[11];
		fromFrame = sprites[1];
		fromFx = ui3dFx[2];
		fromLevel1 = labels[12];
		fromLevel2 = labels[13];
		fromAddVal = labels[14];
		
		toFrame = sprites[2];
		toFx = ui3dFx[3];
		toLevel1 = labels[15];
		toLevel2 = labels[16];
		toAddVal = labels[17];
		
		soulList.OnDetailClick = DoItemClick;
	}
	
	/// <summary>
	/// Creates a camera once per enable that renders only the UI3DFx layer and clears depth only,
	/// so soul effects draw over the popup. It is limited to a 396-unit band shifted up 45 units.
	/// </summary>
	protected override void DoEnable(){
		if(cfwCam == null) {
			cfwCam = new GameObject("fxCam");
			
			Camera cam = cfwCam.AddComponent<Camera>();
			cam.clearFlags = CameraClearFlags.Depth;
			cam.depth = 6;
			cam.cullingMask = 1 << LayerManager.UI3DFxLayer;
			cam.orthographic = true;//正交投影
			cam.transparencySortMode = TransparencySortMode.Orthographic;
			cam.nearClipPlane = -200;
			cam.farClipPlane = 200;
			
			float scale = SingletonBehaviour<ScaleManager>.instance.Scale;
			// Example: Screen.height 768 and scale 1 give height 768, popupTop (384-198+45)/768 ≈
			// 0.30, popupScale 396/768 ≈ 0.52, and orthographicSize 384*0.52 ≈ 198. In general the
			// size works out to 198*scale.
			float height = Screen.height / scale;
			cam.transform.localPosition = new Vector3(0,45 * scale, 0);
			cam.transform.localRotation = Quaternion.Euler(Vector3.zero);
			
			float popupHeight = 396f;
			float popupTop = (height / 2 - 198f + 45f) / height;
			float popupScale = popupHeight / height;

			cam.orthographicSize = Screen.height / 2f * popupScale;
			cam.rect = new Rect(0 , popupTop, 1, popupScale);
			
			// A UICamera on this object is needed so clicks on objects in the effect layer receive
			// UI events.
			UICamera c = cfwCam.AddComponent<UICamera>();
			c.eventType = UICamera.EventType.UI;
			c.eventReceiverMask = 1 << LayerManager.UI3DFxLayer;
		}
	}
	
	protected override void DoDisable(){
		if(cfwCam != null){
			GameObject.Destroy(cfwCam);
		}
	}

	protected override void DoShowUI()
	{
		base.DoShowUI();
		soulList.Reposition();
		soulList.playFx();
	}
	
	/// <summary>
	/// Linear search returning the first soul whose pos matches, or null when the slot has no
	/// entry.
	/// </summary>
	private FightSoul findFightSoul(List<FightSoul> fightSouls, int pos){
		for(int i = 0; i < fightSouls.Count; i ++){
			FightSoul soul = fightSouls[i];
			if(soul.pos == pos){
				return soul;
			}
		}
		return null;
	}
	
	/// <summary>
	/// pars must hold, in order, the WuJiang, the slot index as int, and an Action run after equip
	/// or feed. onFinished runs only after the asset cache completes and both views are built.
	/// </summary>
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		wuJiang = (WuJiang)pars[0];
		pos = (int)pars[1];
		onUpdate = (Action)pars[2];
	
		SingletonBehaviour<ObjectCache>.instance.CacheAssets(
			false, 
			groupName, 
			null,
			delegate()	// completed
			{	
				LoadDetail();
				LoadFightSoulItems();
				
				onFinished();
			},
	    	"ui_item_fightsoul"
		);
	}
	
	/// <summary>
	/// 加载详情
	/// </summary>
	private void LoadDetail(){
		Localization lc = Localization.instance;
		FightSoul fightSoul = findFightSoul(wuJiang.fightSouls, pos);
		// Equip and eat start disabled and the tip is cleared; they are re-enabled only by later
		// selections.
		ButtonHelper.SetButtonActive(this.equipBtn, false, false);
		ButtonHelper.SetButtonActive(this.eatBtn, false, false);
		this.tip.text = string.Empty;
		// An empty slot hides all stats, shows the frame and title for type 0, and disables bulk
		// select.
		if(fightSoul == null || fightSoul.soulItem == null){
			frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(0);
			fx.Stop();
			
			level1.gameObject.SetActive(false);
			level2.gameObject.SetActive(false);
			exp.gameObject.SetActive(false);
			expVal.gameObject.SetActive(false);
			attr.gameObject.SetActive(false);
			addVal.gameObject.SetActive(false);
			pinZhi.gameObject.SetActive(false);
			
			title.text = lc.Get("fightsoul_" + 0);
			ButtonHelper.SetButtonActive(this.selectBtn, false, false);
		}else{
			fromSoul.CopyFrom(fightSoul);
			
			level1.gameObject.SetActive(true);
			level2.gameObject.SetActive(true);
			exp.gameObject.SetActive(true);
			expVal.gameObject.SetActive(true);
			attr.gameObject.SetActive(true);
			addVal.gameObject.SetActive(true);
			pinZhi.gameObject.SetActive(true);
			
			if(fightSoul.soulItem.level == SingletonBehaviour<HttpWrapper>.instance.SysInfo.fightSoulMaxLevel){//满级
				this.exp.value = 1;
				this.expVal.text = string.Empty;
			}else{
				// Example: curExp 30 and needExp 120 give a bar value of 0.25 and the label
				// "30/120".
				this.exp.value = fightSoul.curExp / (float)fightSoul.needExp;
				this.expVal.text = fightSoul.curExp+"/" +fightSoul.needExp;
			}
			
			this.level1.text = string.Empty+ fightSoul.soulItem.level;
			this.level2.text =  "Lv."+ fightSoul.soulItem.level;
			
			string addTitle = lc.Get("fightSoulValTitle_"+fightSoul.soulItem.type);
			string addValue = string.Format(lc.Get("fightSoulVal_"+fightSoul.soulItem.type),fightSoul.addVal);
			this.addVal.text = addTitle+addValue;
			
			frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(fightSoul.soulItem.star);
			FightSoulHelper.PlayFightSoulFX(fx, fightSoul.soulItem.type, fightSoul.soulItem.star);
			
			title.text = lc.Get("fightsoul_" + fightSoul.soulItem.type);
			title.color = FightSoulHelper.TypeColor(fightSoul.soulItem.type);
			pinZhi.text = lc.Get("fightsoulpinzhi_"+fightSoul.soulItem.star);
			pinZhi.color = FightSoulHelper.StarColor(fightSoul.soulItem.star);
			ButtonHelper.SetButtonActive(this.selectBtn, true, false);
		}
	}
	
	/// <summary>
	/// 加载所有魂魄
	/// </summary>
	private void LoadFightSoulItems(){
		FightSoulItem[] items = SingletonBehaviour<HttpWrapper>.instance.checkFightSouls();
		SysInfo curInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
		this.eatExp.text = string.Empty;
		// Shown as used over max, for example 12 souls against a limit of 50 gives "12/50".
		this.capacity.text = items.Length+"/"+curInfo.maxFightSoulNum;
		
		List<CheckedFightSoulItem> datas = new List<CheckedFightSoulItem>();
		
		// Every entry is rebuilt unchecked, so any selection from before an equip or feed is
		// dropped.
		for(int i = 0; i < items.Length; i ++){
			CheckedFightSoulItem item = new CheckedFightSoulItem();
			item.isChecked = false;
			item.soulItem = items[i];
			datas.Add(item);
		}
		
		soulList.UpdateList(datas, 0);
		soulList.Reposition();
		soulList.playFx();
	}
	
	private void CheckBtnStatus(CheckedFightSoulItem item){
		FightSoul fightSoul = findFightSoul(wuJiang.fightSouls, pos);
		CheckedFightSoulItem[] items = soulList.Data;
		this.tip.text = string.Empty;
		// With an empty slot only one soul may be checked at a time: all other checked entries are
		// cleared. Equip is enabled only if the clicked soul is checked and no equipped soul
		// shares its type.
		if(fightSoul == null || fightSoul.soulItem == null){
			for(int i = 0; i < items.Length; i ++){
				if(!object.ReferenceEquals(items[i], item) && items[i].isChecked){
					items[i].isChecked = false;
					soulList.UpdateValue(items[i]);
				}
			}
			bool isSameType = true;
			for(int j = 0; j < wuJiang.fightSouls.Count; j ++){
				FightSoul soul = wuJiang.fightSouls[j];
				if(soul.soulItem != null && soul.soulItem.type == item.soulItem.type){
					this.tip.text = Localization.instance.Get("fightsoul_existtypeequip");
					isSameType = false;
					
					break;
				}
			}
			if(item.isChecked){
				ButtonHelper.SetButtonActive(this.equipBtn, isSameType, false);
			}
			else{
				ButtonHelper.SetButtonActive(equipBtn, false, false);
			}
		}else{
			// With an occupied slot the equip button becomes "change". Eat needs at least one
			// checked soul and a level below maxLevel. Change needs exactly one checked soul whose
			// type no other slot holds; the slot's own soul is excluded from that check.
			int count = 0;
			for(int i = 0; i < items.Length; i ++){
				if(items[i].isChecked){
					count ++;
				}
			}
			equipBtnTitle.text = Localization.instance.Get("FightSoul_Change");
			if(count == 0){
				ButtonHelper.SetButtonActive(this.equipBtn, false, false);
				ButtonHelper.SetButtonActive(this.eatBtn, false, false);
			}else{
				ButtonHelper.SetButtonActive(this.eatBtn, fightSoul.soulItem.level < maxLevel, false);
				if(count == 1){
					bool isSameType = true;
					for(int i = 0 ; i < wuJiang.fightSouls.Count; i ++){
						FightSoul soul = wuJiang.fightSouls[i];
						if(!object.ReferenceEquals(soul,fightSoul) && soul.soulItem != null && soul.soulItem.type == item.soulItem.type){
							this.tip.text = Localization.instance.Get("fightsoul_existtype");
							isSameType = false;
							break;
						}
					}
					ButtonHelper.SetButtonActive(this.equipBtn, isSameType, false);
				}else{
					this.tip.text = Localization.instance.Get("fightsoul_morethanone");
					ButtonHelper.SetButtonActive(this.equipBtn, false, false);
				}
			}
			
		}
	}
	
	private void DoItemClick(CheckedFightSoulItem item){
		// Clicks on entries without a soul item are ignored and change no state.
		if(item.soulItem == null) return;
		
		item.isChecked = !item.isChecked;
		soulList.UpdateValue(item);
		
		CheckBtnStatus(item);
		ShowEatExp();
	}
	
	/*****  按钮相关点击事件 *****/
	
	private void OnEquipBtnClick(GameObject sender){
		// Takes the first checked soul. A result of 0 or less means nothing is checked, and no
		// request is made.
		int soulId = 0;
		CheckedFightSoulItem[] items = soulList.Data;
		for(int i = 0; i < items.Length; i ++){
			if(items[i].isChecked){
				soulId = items[i].soulItem.id;
				break;
			}
		}
		
		if(soulId > 0){
			
			SingletonBehaviour<HttpWrapper>.instance.EquipFightSoul(
				wuJiang.name,
				pos,
				soulId,
				delegate(bool success) {
					LoadDetail();
					LoadFightSoulItems();
					onUpdate();
				},
		    	null);
		}
	}
	
	private void OnEatBtnClick(GameObject sender){
		Localization lc = Localization.instance;
		// active turns true when any checked soul has more than 3 stars. isHighStar turns true
		// when any checked soul outranks the slot's soul captured in fromSoul.
		bool active = false;
		bool isHighStar = false;
		CheckedFightSoulItem[] items = soulList.Data;
		
		List<int> soulIds = new List<int>();
		for(int i = 0; i < items.Length; i ++){
			if(items[i].isChecked){
				soulIds.Add(items[i].soulItem.id);
				if(items[i].soulItem.star > 3){
					active = true;
				}
				if(fromSoul.soulItem.star<items[i].soulItem.star){
					isHighStar = true;
				}
			}
		}
		
		// The more-than-3-stars prompt takes precedence. Either prompt feeds only when confirmed,
		// and with neither flag set the feed proceeds at once.
		if(active){
			this.ShowAlertView(
				lc.Get("tip"), 
				lc.Get("fightsoul_eatpurple"), 
				lc.Get("cancel"), 
				null, 
				lc.Get("sure"), 
				delegate() {
					EatFightSoul(soulIds);
				},
				true);
		}else if(isHighStar)
		{
			this.ShowAlertView(
				lc.Get("tip"), 
				lc.Get("fightsoul_eathigher"), 
				lc.Get("cancel"), 
				null, 
				lc.Get("sure"), 
				delegate() 	{
					EatFightSoul(soulIds);
				},
				true);
		}else{
			EatFightSoul(soulIds);
		}
	}
	
	private void EatFightSoul(List<int> soulIds){
		// Reports each consumed id through TDGAItem.OnUse with a count of 1 before the request.
		soulIds.ForEach(delegate(int soulId) {
			TDGAItem.OnUse(string.Format("FightSoul_{0}",soulId),1);
		});
		SingletonBehaviour<HttpWrapper>.instance.eatFightSoul(
			wuJiang.name,
			pos,
			soulIds,
			delegate(bool success, bool isLevelup) {
				// ShowSuccess runs before LoadDetail overwrites fromSoul, so its "from" half still
				// shows the soul as it was before feeding.
				if(isLevelup){
					ShowSuccess(pos);
				}
				if(success){
					expFx.Play();
				}
				LoadDetail();
				LoadFightSoulItems();
				onUpdate();
			},
		    null);
	}
	
	private void ShowSuccess(int pos){
		successPanel.SetActive(true);
		LocalUtils.Utils.SetLayer(successPanel, LayerManager.UI3DFxLayer);
		Localization lc = Localization.instance;
		// The "from" side reads the fromSoul snapshot, while the "to" side looks the slot up again
		// in wuJiang.fightSouls.
		FightSoulItem soulItem = fromSoul.soulItem;
		this.successType.text  = lc.Get("fightsoul_"+soulItem.type);
		this.successType.color = FightSoulHelper.TypeColor(soulItem.type);
		this.successAddAttr.text = lc.Get("fightSoulValTitle_"+soulItem.type);
		
		this.fromLevel1.text = string.Empty+soulItem.level;
		this.fromLevel2.text = "Lv."+soulItem.level;
		this.fromAddVal.text = string.Format(lc.Get("fightSoulVal_"+soulItem.type), fromSoul.addVal);
		FightSoulHelper.PlayFightSoulFX(fromFx,soulItem.type,soulItem.star);
		fromFrame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(soulItem.star);
		
		FightSoul toSoul = findFightSoul(wuJiang.fightSouls, pos);
		FightSoulItem toItem = toSoul.soulItem;
		this.toLevel1.text = string.Empty+toItem.level;
		this.toLevel2.text = "Lv."+toItem.level;
		this.toAddVal.text = string.Format(lc.Get("fightSoulVal_"+toItem.type), toSoul.addVal);
		FightSoulHelper.PlayFightSoulFX(toFx,toItem.type,toItem.star);
		toFrame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(toItem.star);
	}
	
	private void OnSuccessCloseClick(GameObject sender){
		successPanel.SetActive(false);
	}
	
	private void OnSuccessStretchClick(GameObject sender){
		OnSuccessCloseClick(sender);
	}
	
	private void OnSelectBtnClick(GameObject sender){
		FightSoul fightSoul = findFightSoul(wuJiang.fightSouls, pos);
		// Auto-selects souls at or below the slot soul's stars, capped at 3. For example, a 5-star
		// slot selects stars 1 to 3, and a 2-star slot selects stars 1 and 2. It only adds checks
		// and never clears ones set by hand.
		int maxStar = Mathf.Min(fightSoul.soulItem.star,3);
		CheckedFightSoulItem[] items = soulList.Data;
		for(int i = 0; i < items.Length; i ++){
			if(items[i].soulItem != null){
				if(items[i].soulItem.star <= maxStar){
					items[i].isChecked = true;
					soulList.UpdateValue(items[i]);
				}
			}
		}
		
		bool valid = Array.Exists(items, delegate(CheckedFightSoulItem item) { return item.isChecked; });
		// Eat is enabled when anything is checked and the slot soul is below maxLevel.
		ButtonHelper.SetButtonActive(this.eatBtn, valid && fightSoul.soulItem.level < maxLevel, false);
		ShowEatExp();
	}
	
	/// <summary>
	/// Order of checks: an empty slot shows a message, no selection clears the text, and maxLevel
	/// shows the cap message. Otherwise it shows the summed exp.
	/// </summary>
	private void ShowEatExp(){
		FightSoul fightSoul = findFightSoul(wuJiang.fightSouls, pos);
		if(fightSoul == null || fightSoul.soulItem == null){
			this.eatExp.text = Localization.instance.Get("fightsoul_eatnotexistsoul");
			return;
		}
		
		bool valid = Array.Exists(soulList.Data, delegate(CheckedFightSoulItem item) { return item.isChecked; });
		if(!valid){
			this.eatExp.text = string.Empty;
			return;
		}
		if(fightSoul.soulItem.level >= maxLevel){
			this.eatExp.text = Localization.instance.Get("fightsoul_maxlevel");
			return;
		}
		
		// Sums totalExp of checked souls, for example two checked souls worth 50 and 80 show 130.
		// A zero total leaves the label blank.
		int totalExp = 0;
		Array.ForEach(soulList.Data, delegate(CheckedFightSoulItem item)
		{
			if(item.soulItem != null){
				if(item.isChecked){
					totalExp += item.soulItem.totalExp;
				}
			}
		});
		if(totalExp > 0){
			this.eatExp.text = string.Format(Localization.instance.Get("fightsoul_eatexp"),totalExp);
		}
		else{
			this.eatExp.text = string.Empty;
		}
	}
	
	private void OnCloseBtnClick(GameObject sender){
		
		ReturnBack(this.gameObject);
	}
	
	protected override void DoAfterEnable(){
		// Clicking the shared background shadow closes the popup the same way as the close button.
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
}
