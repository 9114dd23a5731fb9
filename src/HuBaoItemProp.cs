/*
 * Drives one slot widget for a HuBaoItem. Awake takes its label, sprite, object, effect and click
 * references by index from the container components on the same object, so the prefab's container
 * order sets which widget is which. BindValue then picks one of three looks: locked behind a VIP
 * level, empty, or occupied with a countdown. A click is forwarded, with the bound item, to the
 * callback that BindValue received, and while occupied the ShowTime coroutine redraws the
 * remaining time each second.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using s2;

public class HuBaoItemProp : MonoBehaviour{

	public UILabel time;
	public UISprite icon;
	public UILabel vipLevel;
	public GameObject back;
	public OnClickWrapper onClick;

	public UI3DFX addFx;
	public UI3DFX uiFx;


	private Action<HuBaoItem> onHuBaoClick;
	private HuBaoItem currentItem;

	void Awake(){
		List<UILabel> labels = GetComponent<UILabelContainer> ().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer> ().sprites;
		List<GameObject> gos = GetComponent<GameObjectContainer> ().pars;
		List<UI3DFX> fxs = GetComponent<UI3DFxContainer> ().ui3dFx;
		List<OnClickWrapper> onClicks = GetComponent<OnClickContainer> ().onClickWrappers;

		this.time = labels [0];
		this.icon = sprites [0];
		this.vipLevel = labels [1];
		this.back = gos [0];
		this.onClick = onClicks [0];

		this.addFx = fxs [0];
		this.uiFx = fxs [1];

	}

	/// <summary>
	/// Does nothing until BindValue has stored a callback; it always passes the item from the
	/// latest BindValue call.
	/// </summary>
	void OnClickEvent(GameObject obj){
		if (onHuBaoClick != null)
			onHuBaoClick (currentItem);
	}

	IEnumerator ShowTime(){
		// Rereads leaveTime on each pass and renders it as hours, minutes and seconds, so the
		// label tracks whatever value the item holds now.
		while (currentItem.leaveTime > 0) {
			TimeSpan time = TimeSpan.FromMilliseconds (currentItem.leaveTime);
			this.time.text = Convert.ToDateTime(time.ToString()).ToString("HH:mm:ss");

			yield return new WaitForSeconds (1);
		}

		// Reached once leaveTime is zero or negative, including on the first check, so an expired
		// item shows the done text and plays uiFx at once.
		if (currentItem.leaveTime <= 0) {
			this.time.text = Localization.instance.Get("hubaodone");
			if(!uiFx.IsPlaying){
				uiFx.Play();
			}
		}
	}

	public void BindValue(HuBaoItem item, Action<HuBaoItem> clickEvent){
		this.onClick.onClick = OnClickEvent;

		this.onHuBaoClick = clickEvent;
		this.currentItem = item;

		// The widget is rebound in place, so effects and the countdown from the previous item are
		// stopped before the new state is drawn.
		uiFx.Stop ();
		addFx.Stop ();
		StopCoroutine ("ShowTime");

		// A locked slot shows only the required VIP level, filled into the "hubaovip" template,
		// next to the plus icon.
		if (item.IsLocked) {

			time.gameObject.SetActive(false);
			vipLevel.gameObject.SetActive(true);

			icon.spriteName = "ui_com_hubao_jiahao01";
			icon.MakePixelPerfect();

			addFx.Play();

			this.vipLevel.text = string.Format(Localization.instance.Get("hubaovip"), item.vipLevel);
		}else{

			vipLevel.gameObject.SetActive(false);

			if(item.status == 0){ // not exist


				time.gameObject.SetActive(false);

				back.SetActive(false);
				icon.spriteName = "ui_com_hubao_jiahao01";
				icon.MakePixelPerfect();

				addFx.Play();

			}else{ // create

				time.gameObject.SetActive(true);

				back.SetActive(true);
				// The sprite name comes from the "icon" column of the "hubao" table row keyed by
				// the item's type and grade.
				string key = HuBaoTbl.GetKey(item.type, item.grade);


				icon.spriteName = ResTableFullNameWrapper.GetItem("hubao", key, "icon");
				icon.MakePixelPerfect();
				
				// Started by name; any earlier countdown was stopped above when the slot was rebound.
				Coroutine coroutin = StartCoroutine("ShowTime");



			}
		}
	}

}
