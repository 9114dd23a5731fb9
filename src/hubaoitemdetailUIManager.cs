/*
 * Read-only detail popup for one occupied HuBaoItem. DoInitShow stores the item and calls
 * LoadValue. LoadValue fills a localized title, the formation's fight power, the per-hour and
 * total yield with a silver or experience icon, and the four generals. It also starts the ShowTime
 * countdown, which redraws the remaining time every second until it runs out. A background click
 * closes the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using s2;

public class hubaoitemdetailUIManager : UIManager {

	private const string Key_Silver = "ui_com_yinbi1";
	private const string Key_Exp = "ui_com_jingyanyaoshui1";

	public UILabel title;
	public UILabel fight;
	public GameObject timeTitle;
	public UILabel time;
	public UILabel valPerHour;
	public UISprite iconPerHour;
	public UILabel totalVal;
	public UISprite iconTotal;

	public List<WuJiangItem> wuJiangs;


	private HuBaoItem currentItem;

	protected override void InitOther ()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;

		List<UILabel> labels = GetComponent<UILabelContainer> ().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer> ().sprites;

		List<GameObject> gos = GetComponent<GameObjectContainer> ().pars;

		this.title = labels [0];
		this.fight = labels [1];
		this.timeTitle = gos [0];
		this.time = labels [2];
		this.valPerHour = labels [3];
		this.iconPerHour = sprites [0];
		this.totalVal = labels [4];
		this.iconTotal = sprites [1];

		wuJiangs = new List<WuJiangItem> ();
		wuJiangs.Add (gos [1].AddComponent<WuJiangItem>());
		wuJiangs.Add (gos [2].AddComponent<WuJiangItem>());
		wuJiangs.Add (gos [3].AddComponent<WuJiangItem>());
		wuJiangs.Add (gos [4].AddComponent<WuJiangItem>());
	}
	
	protected override void DoInitShow(object[] pars, Action onFinished) {
		currentItem = pars [0] as HuBaoItem;

		LoadValue ();

		if (onFinished != null)
			onFinished ();
	}

	void LoadValue(){

		// The title key takes the type as its suffix; type 1 reads "hubaotitle_1".
		title.text = Localization.instance.Get(string.Format("hubaotitle_{0}", currentItem.type));
		this.fight.text = HttpWrapper.instance.GetFormationFight (currentItem.formation).ToString ();

		// The per-hour value uses integer division over the hour count from GetHour; a value of
		// 1000 over 3 hours shows 333, and the remainder is dropped.
		this.valPerHour.text = (currentItem.val / GetHour (currentItem.type, currentItem.grade)).ToString ();
		this.totalVal.text = currentItem.val.ToString();

		if(currentItem.type == 0){
			this.iconPerHour.spriteName = this.iconTotal.spriteName = Key_Silver;
		}else{
			this.iconPerHour.spriteName = this.iconTotal.spriteName = Key_Exp;
		}


		this.iconPerHour.MakePixelPerfect ();
		this.iconTotal.MakePixelPerfect ();

		StartCoroutine ("ShowTime");

		for (int i = 0; i < wuJiangs.Count; i++) {
			// Formation positions are 1-based, so row i reads position i + 1; an empty position
			// binds a blank name with zero star and level.
			FormationPos formationPos = HttpWrapper.instance.FindFormationPos(currentItem.formation, i + 1);
			if(formationPos == null){
				wuJiangs[i].BindValue(string.Empty, 0, 0);
			}else{
				WuJiangBase wuJiang = HttpWrapper.instance.GetWuJiang(formationPos.wuJiang);

				wuJiangs[i].BindValue(wuJiang.name, wuJiang.star, wuJiang.level);
			}
		}
	}

	int GetHour(int type, int grade){
		List<HuSongItem> items = HttpWrapper.instance.GetHuSongItems ();
		// Returns the hour count of the first HuSongItem whose type and grade both match.
		return items.Find ((HuSongItem item) => item.type == type && item.grade == grade).hour;
	}

	IEnumerator ShowTime(){
		while (currentItem.leaveTime > 0) {
			TimeSpan time = TimeSpan.FromMilliseconds (currentItem.leaveTime);
			// The remaining milliseconds become a TimeSpan, whose text is parsed back as a time of
			// day and reformatted. For example, 3,725,000 ms gives 01:02:05.
			this.time.text = Convert.ToDateTime(time.ToString()).ToString("HH:mm:ss");

			yield return new WaitForSeconds (1);
		}

		// When the countdown ends, the "remaining" heading is hidden so that only the done text
		// shows.
		if (currentItem.leaveTime <= 0) {
			timeTitle.SetActive (false);
			this.time.text = Localization.instance.Get("hubaodone");
		}
	}
	
	void OnCloseBtnClick(GameObject sender){
		ReturnBack (gameObject);
	}
	
	protected override void DoAfterEnable ()
	{
		Shadow.instance.BindBackgroundClickAction (OnCloseBtnClick);
	}
	
}
