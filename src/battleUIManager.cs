/*
 * Drives the battle HUD. It pulls its widgets from container components and reacts to
 * message-center events for soldier deaths, boss setup and battle start. It also tracks combo
 * hits, the boss health and power bars, and the auto-release toggle. DoActive and DeActive
 * subscribe and unsubscribe the same three handlers. DoInitShow reads the auto-release permission
 * before init applies the saved preference, and DoEnable resets boss and combo state and starts
 * the combo timeout loop. Battle end opens a result window chosen by the type of the starting
 * request; PVE levels first play an ending dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;
using LocalUtils.Animations;

public class battleUIManager : BattleBaseUIManager {
	/// <summary>
	/// Key under which the player's auto-release choice is stored through LocalPlayerData.
	/// </summary>
	private const string autoReleaseKey = "autoRelease";

	public UISprite autoReleaseTex;
	public GameObject nextEnermy;

	public UILabel bossName;
	public UISprite bossNuqi;
	public UISprite bossXue;
	public UISprite bossIcon;
	public GameObject boss;

	public UILabel comboCountLabel;
	public GameObject comboRoot;
	public GameObject ComboHint;

	public GameObject autoReleaseBtn;

	public UI3DFX canRealeaseFx;

	/// <summary>
	/// Static and set elsewhere; LevelLoadedObj treats a value of 3 as permission when
	/// canAutoRelease is false.
	/// </summary>
	public static int star;

	/// <summary>
	/// MaxLife captured in OnBoss, used as the denominator of the boss health fill.
	/// </summary>
	private int bossTotalHp;
	private Soldier bossSoldier;
	private int waveCount;

	/// <summary>
	/// Number of enemy hits with no gap over 3 s between them; lastTime holds the Time.time of the
	/// latest hit.
	/// </summary>
	private int comboCount;
	private float lastTime;

	/// <summary>
	/// True while DoShowCombo runs, so a new hit restarts its clock instead of starting a second
	/// coroutine.
	/// </summary>
	private bool inShowCombo;
	private float startShowTime;

	/// <summary>
	/// Copied from pars[1] in DoInitShow; it gates the toggle button and whether the saved
	/// preference is applied.
	/// </summary>
	private bool canAutoRelease;

	protected override void InitOther() {
		base.InitOther();
		hideTopWindow = true;
		// Widgets are taken by index, so these indices must match the order of entries in each
		// container on the prefab.
		List<UILabel> labels = GetComponent< UILabelContainer > ().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<GameObject> pars = GetComponent < GameObjectContainer > ().pars;

		List < UI3DFX> listui3dfx = GetComponent< UI3DFxContainer > ().ui3dFx;

		this.autoReleaseTex = sprites[2];
		this.nextEnermy = pars[1];

		this.bossName = labels[4];
		this.bossNuqi = sprites[3];
		this.bossXue = sprites[4];
		this.bossIcon = sprites[5];
		this.boss = pars[2];

		this.comboCountLabel = labels[5];
		this.comboRoot = pars[3];
		this.ComboHint = pars[4];

		this.autoReleaseBtn = pars[5];

		this.canRealeaseFx = listui3dfx[1];
	}

	protected override void SetAutoRelease(bool autoRelease) {
		base.SetAutoRelease(autoRelease);
		if (autoRelease) {
			this.autoReleaseTex.spriteName = "ui_com_shifang2";
		}
		else {
			this.autoReleaseTex.spriteName = "ui_com_shifang1";
		}
	}

	private void DoPVEStart(object obj) {
		if (obj is StartPVEPB) {
			// ShowTime and ShowStart are started by name below, so stopping them by name here
			// keeps a repeated start from running duplicates.
			StopCoroutine("ShowTime");
			StopCoroutine("ShowStart");
			StartPVEPB info = (StartPVEPB)obj;
			// The dialog key is the level key plus _START, and the battle only begins in the
			// dialog's completion callback.
			string fullkey = PVEHelper.GetXiaoGuanKey(info.daguanID, info.xiaoguanID) + "_START";
			SingletonBehaviour<UIDialog>.instance.Debate(fullkey, null, () => {
				this.StartCoroutine("ShowTime");
				this.StartCoroutine("ShowStart");
				SingletonBehaviour<LevelBehaviour>.instance.DoStartBattle();
			}, string.Empty, false);
		}
		else {
			// Starts that are not PVE skip the dialog and begin immediately.
			SingletonBehaviour < LevelBehaviour > .instance.DoStartBattle();
		}

	}

	protected override void DoActive() {
		base.DoActive();
		// Each Subscribe here has a matching Unsubscribe in DeActive. Keep them paired, or
		// handlers keep firing after the HUD is hidden or get added twice.
		MsgCenterT<int>.instance.Subscribe((int)MsgCenterT<int>.MSG_TYPE.SOLDIER_DEL, this.Hint);
		MsgCenterT<int>.instance.Subscribe((int)MsgCenterT<int>.MSG_TYPE.SET_BOSS, this.OnBoss);
		MsgCenterT<int>.instance.Subscribe((int)MsgCenterT<int>.MSG_TYPE.BATTLE_START, this.DoPVEStart);
	}

	protected override void DeActive() {
		base.DeActive();
		MsgCenterT<int>.instance.Unsubscribe((int)MsgCenterT<int>.MSG_TYPE.SOLDIER_DEL, Hint);
		MsgCenterT<int>.instance.Unsubscribe((int)MsgCenterT<int>.MSG_TYPE.SET_BOSS, OnBoss);
		MsgCenterT<int>.instance.Unsubscribe((int)MsgCenterT<int>.MSG_TYPE.BATTLE_START, this.DoPVEStart);
	}

	private void init() {
		this.waveCount = 0;
		this.bossTotalHp = 0;
		this.nextEnermy.SetActive(false);
		// When permitted, the stored choice is restored. Otherwise the display is forced off
		// without touching the stored value, so the choice comes back once it is allowed.
		if (this.canAutoRelease) {
			bool autoRelease = LocalPlayerData.GetBool(autoReleaseKey, false);
			this.SetAutoRelease(autoRelease);
			this.PlayReleaseFx(autoRelease);
		}
		else {
			this.SetAutoRelease(false);
		}
	}

	protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // pars[1] must be a boxed bool or the cast throws; it is set before init, which reads it.
        this.canAutoRelease = (bool)pars[1];
        base.DoInitShow(pars, onFinished);
		this.init();
    }

    protected override void BattleEnd(object obj) {
        base.BattleEnd(obj);
		BattleEndInfo info = (BattleEndInfo)obj;

		// The result window is picked by the type of the request that started the battle.
		if (info.info is AlwaysAttackBattleReq) {
			this.ShowWindow(this.gameObject, "ui_win_alwaysattackbattleend", new object[] { info });
		}
        else if (info.info is StartMoWangReq) {
            this.ShowWindow(this.gameObject, "ui_win_mowangbattleend", new object[] { info });
        }
		else if (info.info is StartPVEPB) {
			// The HUD is hidden while the _END dialog plays, and the normal result window opens
			// from its callback.
			this.gameObject.SetActive(false);
			StartPVEPB data = (StartPVEPB)info.info;
			string fullkey = PVEHelper.GetXiaoGuanKey(data.daguanID, data.xiaoguanID) + "_END";
			SingletonBehaviour<UIDialog>.instance.Debate(fullkey, null, () => {
				this.ShowWindow(this.gameObject, "ui_win_battleend", new object[] { info });
			}, string.Empty, false);
        }
		else {
			this.ShowWindow(this.gameObject, "ui_win_battleend", new object[] { info });
		}
	}

	protected override void AddPerson(object obj) {
		base.AddPerson(obj);
		Soldier soldier = (Soldier)obj;
		// A boss only binds the boss bar if none is shown yet, so the first boss added wins;
		// YIJIANGQIN soldiers are skipped.
		if (soldier.wujiangType != WujiangType.YIJIANGQIN) {
			if (soldier.isBoss) {
				if (!boss.activeSelf) {
					OnBoss(soldier);
				}
			}
		}
	}

	void DisableCombo() {
		if (this.comboRoot.activeSelf) {
			this.comboRoot.SetActive(false);
		}
	}

	IEnumerator DoCombo() {
		// Uses Time.time, so a changed timeScale stretches the window. More than 3 s since
		// lastTime clears the count and hides the combo.
		while (this.enabled) {
			float time = Time.time;
			if (time - this.lastTime > 3) {
				this.comboCount = 0;
				this.DisableCombo();
			}
			yield return null;
		}
	}

	IEnumerator DoShowCombo() {
		this.inShowCombo = true;
		Transform trans = this.comboCountLabel.transform;
		Transform trans2 = this.ComboHint.transform;
		this.startShowTime = Time.time;

		float time = this.startShowTime;
		// Runs in two phases over 0.4 s. Until about 0.267 s the label scales up from 1 toward 2.5
		// while the hint shrinks from 1.5 toward 0.8; after that they move toward 1.5 and 1.0. In
		// both phases the progress passed to MyTween is measured over the full 0.4 s.
		while (time - this.startShowTime < 0.4f) {
			float val = 1.0f;
			float val2 = 1.0f;
			if (time - startShowTime < 0.4f * (2.0f / 3.0f)) {
				val = MyTween.Linear(1.0f, 2.5f, (time - startShowTime) / (0.4f));
				val2 = MyTween.Linear(1.5f, 0.8f, (time - startShowTime) / (0.4f));
			}
			else {
				val = MyTween.Linear(2.5f, 1.5f, (time - startShowTime) / (0.4f));
				val2 = MyTween.Linear(0.8f, 1.0f, (time - startShowTime) / (0.4f));
			}

			trans.localScale = new Vector3(val, val, val);
			trans2.localScale = new Vector3(val2, val2, val2);

			yield return null;
			time = Time.time;
		}
		// Snaps to the resting scales, since the last frame seldom lands exactly on the end
		// values.
		trans.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		trans2.localScale = new Vector3(1, 1, 1);

		this.inShowCombo = false;
	}

	void ShowCombo() {
		// The combo display is skipped in world boss mode, though the count still grows.
		if (SingletonBehaviour<LevelBehaviour>.instance.mode == LevelBehaviour.Mode.PVE_WORLDBOSS) {
			return;
		}
		if (!this.comboRoot.activeSelf) {
			this.comboRoot.SetActive(true);
		}
		this.comboCountLabel.text = this.comboCount.ToString();

		// A running animation is extended by resetting its start time rather than launching
		// another one.
		if (this.inShowCombo) {
			this.startShowTime = Time.time;
		}
		else {
			StartCoroutine(DoShowCombo());
		}
	}

	protected override void DecreaseBlood(object obj) {
		// Ignored while the HUD object is inactive, which also stops combo counting.
		if (!this.gameObject.activeSelf) {
			return;
		}
		base.DecreaseBlood(obj);

		Soldier soldier = (Soldier)((object[])obj)[0];
		if (soldier == this.bossSoldier) {
			this.DecreaseBossBlood();
		}

		// Only damage to enemy soldiers counts toward the combo.
		if (soldier.Camp == Soldier.CampType.ENEMY) {
			this.comboCount++;
			this.lastTime = Time.time;
			this.ShowCombo();
		}
	}

	private void OnautoReleaseClick(GameObject sender) {
		// Flips and saves the stored preference; when not permitted, it only shows the localized
		// hint.
		if (this.canAutoRelease) {
			bool autoRelease = LocalPlayerData.GetBool(autoReleaseKey, false);
			autoRelease = !autoRelease;
			LocalPlayerData.SetBool(autoReleaseKey, autoRelease);
			this.SetAutoRelease(autoRelease);
			this.PlayReleaseFx(autoRelease);
		}
		else {
			SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("autoreleasethreestar"), true);	
		}
	}

	private void PlayReleaseFx(bool autoRelease) {
		// The ready effect plays while auto release is off and is stopped when it is on.
		if (!autoRelease) {
			if (!canRealeaseFx.IsPlaying) {
				canRealeaseFx.Play();
			}
		}
		else {
			canRealeaseFx.Stop();
		}
	}

	/// <summary>
	/// Slides the banner from half the screen width to x=0 over 0.2 s, holds it for 0.5 s, slides
	/// it back out over 0.2 s, then hides it. realtimeSinceStartup keeps the timing independent of
	/// timeScale.
	/// </summary>
	IEnumerator DoHint(int level, bool isBoss) {
		float startX = Screen.width / 2f;
		this.nextEnermy.transform.localPosition = new Vector3(startX, 0, 0);
		this.nextEnermy.SetActive(true);
		float startTime = Time.realtimeSinceStartup;
		float time = startTime;

		while (time - startTime < 0.2f) {
			float inX = MyTween.EaseInQuad(startX, 0, (time - startTime) / 0.2f);
			this.nextEnermy.transform.localPosition = new Vector3(inX, 0, 0);
			yield return null;
			time = Time.realtimeSinceStartup;
		}
		// Exact positions are set after each loop because frames rarely land on the end time.
		this.nextEnermy.transform.localPosition = new Vector3(0, 0, 0);

		startTime = time;
		while (time - startTime < 0.5f) {
			yield return null;
			time = Time.realtimeSinceStartup;
		}

		startTime = time;
		while (time - startTime < 0.2f) {
			float outX = MyTween.EaseOutQuad(0, startX, (time - startTime) / 0.2f);
			this.nextEnermy.transform.localPosition = new Vector3(outX, 0, 0);
			yield return null;
			time = Time.realtimeSinceStartup;
		}
		this.nextEnermy.SetActive(false);
    }

    bool ShowHint(GameObject obj)
    {
        FightWuJiang wujiang = obj.GetComponent<FightWuJiang>();
        return wujiang.isSkillReady();
    }

	void Hint(object obj) {
		// Runs on each SOLDIER_DEL message; init resets the counter.
		this.waveCount++;
		StartCoroutine(DoHint(this.waveCount, false));
	}

	void DecreaseBossBlood() {
		// Example: Life 3000 out of MaxLife 12000 gives a fill of 0.25.
		this.bossXue.fillAmount = (float)this.bossSoldier.Life / this.bossTotalHp;
	}

	IEnumerator ShowBoss() {
		this.boss.SetActive(true);
		// The bar stays up while this component is enabled and the boss is alive.
		while (this.enabled && this.bossSoldier.IsAlive) {
			yield return null;
		}
		this.boss.SetActive(false);
	}

	IEnumerator BossNuqi() {
		while (this.enabled && this.bossSoldier.IsAlive) {
			// The power fill is updated only when it differs from CurSkillReqPower beyond the 0.02
			// tolerance passed to Utils.Equals.
			if (!Utils.Equals(this.bossNuqi.fillAmount, this.bossSoldier.CurSkillReqPower, 0.02f)) {
				this.bossNuqi.fillAmount = this.bossSoldier.CurSkillReqPower;
			}
			yield return null;
		}
	}

	void OnBoss(object obj) {
		this.boss.SetActive(true);
		this.bossSoldier = (Soldier)obj;
		this.bossTotalHp = this.bossSoldier.MaxLife;
		this.bossXue.fillAmount = 1;
		this.bossNuqi.fillAmount = 0;
		this.bossName.text = ResTableFullNameWrapper.GetItem("actor", this.bossSoldier.name, "title");
		AtlasHelper.BindDropSprite(this.bossIcon, this.bossSoldier.name);

		// Power tracking starts only for bosses with a current skill name; restarting by name
		// keeps a single instance.
		if (!string.IsNullOrEmpty(this.bossSoldier.CurSkillName)) {
			StopCoroutine("BossNuqi");
			StartCoroutine("BossNuqi");
		}
		// Restarted by name so the coroutine watching an earlier boss is dropped.
		StopCoroutine("ShowBoss");
		StartCoroutine("ShowBoss");
		DecreaseBossBlood();
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // Clears the boss binding and combo state on every enable, then starts the timeout loop,
        // which checks enabled on each frame.
        this.boss.SetActive(false);
        this.bossSoldier = null;
        this.comboCount = 0;
        this.comboRoot.SetActive(false);
        StartCoroutine(DoCombo());
    }

	protected override object[] LevelLoadedObj {
		get {
			// True when auto release is permitted; otherwise true only if star equals 3.
			return new object[] { this.canAutoRelease ? true : star == 3 };
		}
	}
}
