/*
 * Level-up unlock popup. On show it reports the level-up to the SDK helper, then reads desc, atlas
 * and icon for the unlock id from the PlayerLevelUpInfo table. The atlas loads asynchronously;
 * only after it arrives does the icon get set, onFinished run and a two-second auto-close start.
 * DoShowUI plays the 3D effect, and either the timer or a shadow click closes the window through
 * OnStretchClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class playerlevelupunlockUIManager : UIManager
{
	public UILabel desc;
	public UISprite icon;
  public UI3DFX fx;

	protected override void InitOther()
	{
    ShowWindowAni = true;
    BackWindowAni = true;
    ShowShadow = true;

	  List<UILabel> labels = gameObject.GetComponent<UILabelContainer>().labels;
    List<UISprite> sprites = gameObject.GetComponent<UISpriteContainer>().sprites;
    var fx3d = gameObject.GetComponent<UI3DFxContainer>().ui3dFx;

	  desc = labels[0];
    icon = sprites[0];
    fx = fx3d[0];
	}

  LevelUpUnlock unlockInfo;

	protected override void DoInitShow(object[] pars,Action onFinished)
	{
	  U9SDKHelper.instance.levelUp(HttpWrapper.instance.serverDbName, HttpWrapper.instance.serverName, HttpWrapper.instance.PlayerInfo.playerId, HttpWrapper.instance.PlayerInfo.nickName, HttpWrapper.instance.PlayerInfo.Level);
	  // pars[0] must be a LevelUpUnlock, because a null result from the cast throws on
	  // unlockInfo.unlockId on the next line.
	  unlockInfo = pars[0] as LevelUpUnlock;
	  desc.text = ResTableFullNameWrapper.GetItem("PlayerLevelUpInfo", unlockInfo.unlockId, "desc");
	  var atlasName = ResTableFullNameWrapper.GetItem("PlayerLevelUpInfo", unlockInfo.unlockId, "atlas");
    AtlasManager.instance.LoadAtlas(atlasName, (atlas) =>
    {
      icon.atlas = atlas;
      icon.spriteName = ResTableFullNameWrapper.GetItem("PlayerLevelUpInfo", unlockInfo.unlockId, "icon");
      icon.MakePixelPerfect();

      // The timer starts only inside the atlas callback, so the two seconds count from when the
      // icon is ready, not from show.
      var co = StartCoroutine(Back());
      onFinished();
    });

	}

  IEnumerator Back()
  {
    yield return new WaitForSeconds(2);
    // The enabled check skips the auto-close when the window was already disabled, for example
    // after a shadow click closed it.
    if (enabled)
    {
      OnStretchClick(gameObject);
    }
  }

  protected override void DoShowUI()
  {
    base.DoShowUI();
    fx.Play();
  }

  void OnStretchClick(GameObject sender)
  {
    ReturnBack(sender);
  }

  protected override void DoAfterEnable()
  {
    Shadow.instance.BindBackgroundClickAction(OnStretchClick);
  }
  
}
