/*
 * Runs the player level-up popup. DoInitShow asks the server for the level-up result and fills the
 * old and new values and the rewards. It then starts a two-second coroutine. If the first unlock
 * has an icon, the coroutine goes back and opens the unlock window; otherwise it only closes. A
 * background click follows the same OncloseClick path, and the closed flag lets only the first
 * close request through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class playerlevelupUIManager : UIManager
{
    public UILabel nowLevel;
    public UILabel nowPower;
	public UILabel nowWujiangLevel;

	public UILabel nextLevel;
	public UILabel nextPower;
	public UILabel nextWujiangLevel;

	public UILabel gold;
	public UILabel silver;
	public UILabel power;

	public UISprite unlockIcon;
	public UILabel unlockTitle;

	public GameObject unlock;
	public UI3DFX uiFx;

	private IResTable resTable;
	private LevelUpUnlock myUnlock;
    /// <summary>
    /// Set false on each show and true on the first OncloseClick. This stops the timer and a
    /// background click from both going back.
    /// </summary>
    private bool closed;

    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;
		ShowShadow = true;

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;

        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;

        List<GameObject> gameObjs = GetComponent<GameObjectContainer>().pars;

        List<UI3DFX> uis = GetComponent<UI3DFxContainer>().ui3dFx;

        // Container indices are fixed: labels 0 to 8 are the level, power and reward texts, label
        // 9 is the unlock title, and sprite 0 is the unlock icon.
        nowLevel = labels[0];
        nowPower = labels[1];
        nowWujiangLevel = labels[2];

        nextLevel = labels[3];
        nextPower = labels[4];
        nextWujiangLevel = labels[5];

        gold = labels[6];
        silver = labels[7];
        power = labels[8];

        unlockIcon = sprites[0];
        unlockTitle = labels[9];

        unlock = gameObjs[0];

        uiFx = uis[0];
	}

	protected override void DoInitShow(object[] objs, Action onFinished)
    { 
		closed = false;
		myUnlock = null;
		resTable = ResTableContainer.ecj ("PlayerLevelUpInfo");

		ServerAccept quest = new ServerAccept ();
		HttpWrapper.instance.getPlayerLevelUp (quest, (x) => {
			PlayerInfo player = HttpWrapper.instance.PlayerInfo;

            // The server reports the new level, so the previous level is shown as level minus 1.
            // For example, level 12 shows 11 then 12.
            nowLevel.text = string.Empty + (x.level - 1);
			nowWujiangLevel.text = string.Empty+(x.level - 1);
			// The player's power already includes the reward, so the old value is derived. For
			// example, power 500 with powerReward 20 shows 480 then 500.
			nowPower.text = string.Empty + (player.power - x.powerReward);

			nextLevel.text = string.Empty + x.level;
			nextWujiangLevel.text = string.Empty + x.level;
			nextPower.text = string.Empty+player.power;

			gold.text = "x"+ x.yuanbaoReward;
			silver.text = "x"+ x.yinbiReward;
			power.text = "x"+ x.powerReward;



			// Only the first unlock entry is used. It is kept in myUnlock so that OncloseClick can
			// pass it on to the unlock window.
			if (x.unlocks.Count > 0) {

				myUnlock = x.unlocks [0];

 
				LevelUpUnlock unlockInfo = x.unlocks [0];

 				string spriteName = ResTableFullNameWrapper.GetItem ("PlayerLevelUpInfo",
					unlockInfo.unlockId, "icon");

				// An unlock with no icon in the table is treated like having no unlock. The panel
				// is hidden and the popup closes without the unlock window, although myUnlock
				// stays set.
				if (!string.IsNullOrEmpty (spriteName)) {
					unlock.gameObject.SetActive (true);
					var atlasName = ResTableFullNameWrapper.GetItem ("PlayerLevelUpInfo",
						unlockInfo.unlockId, "atlas");
					// The icon is assigned in the load callback, after the atlas is available.
					SingletonBehaviour<AtlasManager>.instance.LoadAtlas (atlasName, atlas => {
						unlockIcon.atlas = atlas;
						unlockIcon.spriteName = spriteName;
						unlockIcon.MakePixelPerfect ();
					});

					unlockTitle.text = resTable.Get (unlockInfo.unlockId, "desc");

					StartCoroutine (Back ());
				} else {
					unlock.gameObject.SetActive (false);
					StartCoroutine (Close ());
				}
			} else {
				unlock.gameObject.SetActive (false);               
				StartCoroutine (Close ());
			}

			// onFinished runs only after the server reply has filled the window.
			onFinished ();
		});
	}

	protected override void DoShowUI()
	{
		base.DoShowUI ();
		uiFx.Play ();
	}

    IEnumerator Close()
    {
        yield return new WaitForSeconds(2.0f);

        // The delayed close is skipped if the component was disabled during the two seconds.
        if (enabled)
        {
            CloseWindow(gameObject);
        }
    }

	IEnumerator Back()
	{
		yield return new WaitForSeconds(2.0f);

		if (enabled)
		{
			OncloseClick(gameObject);
		}
	}


    /// <summary>
    /// Both the Back timer and a background click come here. The closed flag makes every later call
    /// a no-op.
    /// </summary>
    void OncloseClick(GameObject sender)
    {
        if (closed)
        {
            return;
        }
        closed = true;

		if (myUnlock != null) {
			// The unlock window opens once going back has finished: UIController ignores an open
			// while a back is still running.
			ReturnBack (sender, () =>
				ShowWindow(sender, "ui_win_playerlevelupunlock", new object[]{
					myUnlock
				}));
		} else {
			CloseWindow (sender);
		}
    }

    void CloseWindow(GameObject sender)
    {
        ReturnBack(sender);
    }

    protected override void DoAfterEnable()
    {

		// A click on the shadow behind the window goes through the same guarded close path.
		Shadow.instance.BindBackgroundClickAction (OncloseClick);
    }
}
