/*
 * Shows one fight soul slot in a list. Awake fetches its widgets by index from the container
 * components, DoBindValue fills them from a CheckedFightSoulItem, and showFx replays just the
 * soul's effect. An entry with a null soulItem is drawn as an empty slot with its labels hidden
 * and effects stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightSoulListItem : ListItemBase<CheckedFightSoulItem>
{
    public UISprite frame;
    public UI3DFX fx;
    public UI3DFX checkedFx;
    public UILabel level;
    public GameObject levelBack;
    public UILabel addVal;

    void Awake()
    {
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
        List<OnClickWrapper> onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;

        // onDetailClick is inherited, and these indices must match the prefab's container lists.
        onDetailClick = onClickWrappers[0];

        frame = sprites[0];
        fx = ui3dFx[0];
        checkedFx = ui3dFx[1];
        level = labels[0];
        levelBack = pars[0];
        addVal = labels[1];
    }

    public void showFx()
    {
        if (Value.soulItem == null)
        {
            fx.Stop();
        }
        else
        {
            LocalUtils.Utils.SetLayer(fx.gameObject, LayerManager.UI3DFxLayer);
            FightSoulHelper.PlayFightSoulFX(fx, Value.soulItem.type, Value.soulItem.star);
        }
    }

    protected override void DoBindValue(CheckedFightSoulItem val)
    {
        if (val.soulItem == null)
        {
            level.gameObject.SetActive(false);
            levelBack.SetActive(false);
            addVal.gameObject.SetActive(false);

            checkedFx.Stop();

            // Star 0 falls through to the star 1 frame in FightSoulHelper.
            frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(0);

            fx.Stop();
        }
        else
        {
            level.gameObject.SetActive(true);
            levelBack.SetActive(true);
            addVal.gameObject.SetActive(true);

            if (val.isChecked)
            {
                LocalUtils.Utils.SetLayer(checkedFx.gameObject, LayerManager.UI3DFxLayer);
                // Started only when idle, so rebinding a checked slot does not restart its effect.
                if (!checkedFx.IsPlaying)
                {
                    checkedFx.Play(null);
                }
            }
            else
            {
                checkedFx.Stop();
            }

            FightSoulItem data = val.soulItem;

            frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(data.star);

            fx.gameObject.layer = LayerManager.UI3DFxLayer;
            FightSoulHelper.PlayFightSoulFX(fx, data.type, data.star);

            this.level.text = data.level.ToString();

            // The text is a localized title plus a localized format filled with addVal, both keyed
            // by soul type; type 2 reads fightSoulValTitle_2 and fightSoulVal_2.
            string attrTitle = Localization.instance.Get("fightSoulValTitle_" + data.type);
            string attrVal = string.Format(Localization.instance.Get("fightSoulVal_" + data.type), data.addVal);
            addVal.text = attrTitle + attrVal;
        }
    }
}
