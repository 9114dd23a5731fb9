/*
 * Binds one growth-fund level row: Awake pulls its widgets from the container components, and
 * DoBindValue fills text and sprites from the growthfund table row keyed by the level. The effect
 * runs only for status 1 once the player's level has reached the row's level.
 */
using System;
using UnityEngine;

public class GrowthFundProp : ListItemBase<GrowthFundLevelItem> {
    public UISprite icon;
    public UISprite frame;
    public UILabel count;
    public UILabel desp;
    public GameObject received;
    public UI3DFX fx;

    /// <summary>
    /// Widgets are taken by position in each container, so the prefab's container order must match
    /// these indexes.
    /// </summary>
    private void Awake() {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        var onclicks = GetComponent<OnClickContainer>().onClickWrappers;
        var ani3dfx = GetComponent<UI3DFxContainer>().ui3dFx;

        onDetailClick = onclicks[0];
        icon = sprites[0];
        frame = sprites[1];
        count = labels[0];
        desp = labels[1];
        received = gameObjects[0];
        fx = ani3dfx[0];
    }

    public void showFx()
    {
        // Unlike DoBindValue, this never stops the effect; it only starts it when the same
        // conditions hold and it is not already playing.
        if (Value.status == 1)
        {
            if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= Value.level)
            {
                if (!fx.IsPlaying)
                {
                    fx.Play(null);
                }
            }
        }
    }

    /// <summary>
    /// Table columns 0 to 2 hold description, icon sprite and frame number; status 2 shows the
    /// received marker, and any case other than status 1 with a reached level stops the effect.
    /// </summary>
    protected override void DoBindValue(GrowthFundLevelItem val) {
        IResTable loader = ResTableContainer.Get("growthfund");
        var growthFundArray = loader.GetRowAll(val.level.ToString());
        desp.text = growthFundArray[0];
        icon.spriteName = growthFundArray[1];
        frame.spriteName = StarHelper.ItemFrame(Convert.ToInt32(growthFundArray[2]));
        count.text = "x" + val.gold;
        received.SetActive(val.status == 2);
        if (val.status == 1)
        {
            if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= val.level)
            {
                if (!fx.IsPlaying)
                {
                    fx.Play(null);
                }
            }
            else
            {
                fx.Stop();
            }
        }
        else
        {
            fx.Stop();
        }
    }
}
