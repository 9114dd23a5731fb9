/*
 * Drives the test battle HUD. Start sets up shared managers, subscribes to integer-keyed battle
 * messages and preloads UI prefabs. Message handlers attach HUD text and blood bars to soldiers,
 * build a side panel for each camp A soldier, and remove HUD pieces when soldiers die or vanish or
 * the battle ends. DecreaseBlood routes damage to the matching panel and blood bar, and hits on
 * camp B soldiers grow a combo counter. Two coroutines share the combo fields: DoCombo hides the
 * counter after three idle seconds, and DoShowCombo plays its pop animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;

public class TestBattleUIManager : MonoBehaviour 
{
	public MyUILabel comboCountLabel;

	public GameObject comboRoot;

	public GameObject ComboHint;

	/// <summary>
	/// One entry per panel built in AddPerson; DecreaseBlood searches it by bound soldier.
	/// </summary>
	private List<FightWuJiang> fightWuJiangs = new List<FightWuJiang>();

	public GameObject wuJiangParent;

	private Camera battleCamera;

	/// <summary>
	/// Base x of the panel row; each new panel sits 120 units further left.
	/// </summary>
	private float startX = 0f;

	/// <summary>
	/// Number of panels placed so far, used as the slot index in AddPerson.
	/// </summary>
	private int cnt = 0;

	/// <summary>
	/// Hits on camp B soldiers since the combo last lapsed; lastTime holds the time of the latest
	/// hit.
	/// </summary>
	private int comboCount = 0;
	private float lastTime = 0f;

	private void Start()
	{
		// Managers are set up before subscribing, so later handlers find them ready; AddPerson
		// reads the actor table through ResTableContainer.
		SingletonBehaviour<ScaleManager>.instance.Init ();	
	MyUIRoot uiRoot = this.transform.parent.gameObject.AddComponent<MyUIRoot> ();

	SingletonScriptable<DialogManager>.instance.InitDialog();
		
	ResTableContainer.Init();
	SingletonBehaviour<AudioManager>.instance.InitAudios();

		battleCamera = SingletonBehaviour<BattleCamera>.instance.gameObject.GetComponent<Camera> ();

		// Handlers are keyed by message id; OnDisable removes the same five pairs.
		MsgCenterT<int>.instance.Subscribe (114, AddPerson);	
		MsgCenterT<int>.instance.Subscribe (112, PersonDead);	
		MsgCenterT<int>.instance.Subscribe (113, PersonVanish);	
		MsgCenterT<int>.instance.Subscribe (115, DecreaseBlood);	
		MsgCenterT<int>.instance.Subscribe (111, battleEnd);	

		List<string> assets = new List<string> ();

		AssetHelper.AddAsset (assets, "ui_item_decreasebloodtext");
		AssetHelper.AddAsset (assets, "ui_item_hudblood");
		AssetHelper.AddAsset (assets, "ui_item_battlewujiang");

		AssetHelper.AddAsset (assets, "ui_item_hudtext");
		AssetHelper.AddAsset (assets, "ui_item_hudtitle");

		ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;

		// The lambda warms up 20 blood bars and 40 damage texts from the cached prefabs.
		cache.CacheAssets (false,  "test", null, ()=>
			{
				cache.WarmupGameObject("ui_item_hudblood", 20);
				cache.WarmupGameObject("ui_item_decreasebloodtext", 40);
			}, assets.ToArray());

		// The counter starts hidden; DoCombo keeps checking it while the component is enabled.
		comboRoot.SetActive (false);
		StartCoroutine (DoCombo ());
	}

	void OnDisable ()
	{
		MsgCenterT<int>.instance.Unsubscribe (114, AddPerson);	
		MsgCenterT<int>.instance.Unsubscribe (112, PersonDead);	
		MsgCenterT<int>.instance.Unsubscribe (113, PersonVanish);	
		MsgCenterT<int>.instance.Unsubscribe (115, DecreaseBlood);	
		MsgCenterT<int>.instance.Unsubscribe (111, battleEnd);	
	}

	void battleEnd (object o)
	{
		List<Soldier> redLoseSoldiers = SingletonBehaviour<LevelBehaviour>.instance.GetLoseToShowSoldiers (Soldier.CampType.A);
		redLoseSoldiers.ForEach (delegate (Soldier s) {
			PersonVanish (s);
		});

		List<Soldier> redToShowSoldiers = SingletonBehaviour<LevelBehaviour>.instance.GetToShowSoldiers (Soldier.CampType.A);
		redToShowSoldiers.ForEach (delegate(Soldier s) {
			PersonVanish (s);
		});

		// Iterates from the last child down so indices stay valid while children are destroyed.
		for(int i=wuJiangParent.transform.childCount-1;i>=0;i--)
		{
			Destroy(wuJiangParent.transform.GetChild(i).gameObject);
		}
	}

	void AddPerson(object obj)
	{
		Soldier person = (Soldier)obj;
		// HUD pieces are anchored 0.2 above the soldier's current height.
		float bottom = person.CurrentHeight+0.2f;

		HUDText text = SingletonBehaviour<HUDTextManager>.instance.CreateHudText (this.battleCamera, person.gameObject, 
			"ui_item_decreasebloodtext", bottom, 16);

		HudTitle title = SingletonBehaviour<HudTitleManager>.instance.CreateHudTitle (this.battleCamera, person.gameObject, 
			"ui_item_hudblood", 
			new object[]{person.MaxLife, person.Type, person.Life}, 
			bottom, typeof(HudBloodTitle)); 

		if (person.Camp == Soldier.CampType.A) 
		{
			ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;

			IResTable table = ResTableContainer.Get ("actor");

			// The head asset named in the actor row for this soldier is cached before the panel is
			// built.
			string headFullName = table.Get(person.name, "headFullName");
			cache.CacheAssets (null, ()=>
				{
					GameObject go = cache.CreateObject("ui_item_battlewujiang", false) as GameObject;
					Utils.MakeRelation (go, wuJiangParent, true);
					go.SetActive (true); 

					FightWuJiang comp = go.GetComponent<FightWuJiang> ();
					if (!comp)
					{
						comp = go.AddComponent<FightWuJiang> ();
					}
						

					comp.wujiangId = person.name;
					comp.Init (person);

					Vector3 pos = Vector3.zero;
					// With startX 0, the third panel (cnt 2) lands at x = -240; because cnt rises
					// inside the callback, slots follow the order loads finish.
					pos.x = startX - cnt*120;

					comp.transform.localPosition = pos;
					comp.gameObject.SetActive(true);

					cnt ++;
					comp.Reset ();

					fightWuJiangs.Add (comp);
				}, headFullName);
		}
	}

	void PersonVanish (object obj)
	{
		Soldier person = (Soldier)obj;
		SingletonBehaviour<HUDTextManager> .instance.DestroyHudText (person.gameObject);
	}

	void PersonDead(object obj)
	{
		Soldier person = (Soldier)obj;

		SingletonBehaviour<HudTitleManager>.instance.DestroyHudTitle (person.gameObject);
	}

	void DisableCombo()
	{
		if (comboRoot.activeSelf) 
			comboRoot.SetActive (false);
	}

	/// <summary>
	/// Each frame, more than 3 seconds since the last camp B hit resets the count and hides the
	/// counter.
	/// </summary>
	IEnumerator DoCombo()
	{
		float curTime;
		while(this.enabled)
		{
			curTime = Time.time;
			if((curTime-lastTime)>3f)
			{
				comboCount = 0;
				DisableCombo();
			}

			yield return null;
		}
	}

	private bool inShowCombo = false;
	private float startShowTime = 0;
	/// <summary>
	/// Scales the label up then down and the hint down then up over 0.4 s, then settles them at 1.5
	/// and 1. The loop rereads startShowTime every frame, so ShowCombo resetting it restarts the
	/// animation.
	/// </summary>
	IEnumerator DoShowCombo()
	{
		this.inShowCombo = true;

		Transform tr = this.comboCountLabel.transform;
		Transform hint = this.ComboHint.transform;

		this.startShowTime = Time.time;
		float t = startShowTime;

		while(t-startShowTime<0.4f)
		{
			float scale = 1;
			float hitScale = 1;
			// Switches phase at two thirds of the window; both phases divide elapsed time by the
			// whole 0.4 s.
			if(t-startShowTime<(0.4f*2f/3f))
			{
				scale = MyTween.Linear(1f, 2.5f, (t-this.startShowTime)/(0.4f*1f));
				hitScale = MyTween.Linear(1.5f, 0.8f, (t-this.startShowTime)/(0.4f*1f));
			}
			else
			{
				scale = MyTween.Linear(2.5f, 1.5f, (t-this.startShowTime)/(0.4f*1f));
				hitScale = MyTween.Linear(0.8f, 1f, (t-this.startShowTime)/(0.4f*1f));
			}

			tr.localScale = new Vector3(scale,scale,scale);
			hint.localScale = new Vector3(hitScale,hitScale,hitScale);
			yield return null;

			t = Time.time;
		}

		tr.localScale = new Vector3(1.5f,1.5f,1.5f);
		hint.localScale = new Vector3(1,1,1);

		inShowCombo = false;
	}

	void ShowCombo()
	{
		if(!comboRoot.activeSelf)
		{
			comboRoot.SetActive(true);
		}

		comboCountLabel.text = comboCount.ToString ();

		// Only one pop coroutine runs; a hit during it resets its start time instead.
		if(!inShowCombo)
		{
			StartCoroutine(DoShowCombo());
		}
		else
		{
			this.startShowTime = Time.time;
		}
	}

	void DecreaseBlood (object obj)
	{
		// Payload is an object array: soldier at index 0, change amount at index 2.
		Soldier person = (Soldier)((object[])obj)[0];
		int bloodChange = (int)((object[])obj) [2];

		for(int i=0;i<this.fightWuJiangs.Count;i++)
		{
			// Only the first panel bound to this soldier is updated.
			if(this.fightWuJiangs[i].BindSoldier == person)
			{
				this.fightWuJiangs[i].DecreaseBlood(bloodChange);
				break;
			}
		}

		SingletonBehaviour<HudTitleManager>.instance.UpdateValue (person.gameObject, new object[]{ bloodChange });

		// Hits on camp B soldiers count toward the combo and refresh the 3-second window DoCombo
		// checks.
		if (person.Camp == Soldier.CampType.B) 
		{
			comboCount ++;
			this.lastTime = Time.time;
			this.ShowCombo();
		}
	}
}
