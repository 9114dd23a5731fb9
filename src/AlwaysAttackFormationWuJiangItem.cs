/*
 * Shows one entry in the AlwaysAttack formation list, adding a blood slider and a dead marker to
 * the base item. Entries with an empty name hide the slider, the marker and the cover.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlwaysAttackFormationWuJiangItem : FormationBaseListItem<AlwaysAttackWuJiangEx>
{
    public UISlider blood;

    public GameObject isDead;

    protected override void Awake()
    {
        base.Awake();

        List<UISlider> sliders = this.GetComponent<UISliderContainer>().sliders;
        List<GameObject> pars = this.GetComponent<GameObjectContainer>().pars;
        blood = sliders[0];
        isDead = pars[2];
    }

    protected override void DoBindValue(FormationWuJiangExt<AlwaysAttackWuJiangEx> val)
    {
        base.DoBindValue(val);

        if (!string.IsNullOrEmpty(val.wuJiangEx.wuJiang.name))
        {
            blood.gameObject.SetActive(true);

            if (val.wuJiangEx.isDead)
            {
                blood.value = 0;
                isDead.SetActive(true);
            }
            else
            {
                isDead.SetActive(false);
                blood.value = val.wuJiangEx.currentBlood / (float)val.wuJiangEx.totalBlood;
            }

            // The cover appears whenever the entry cannot be selected, which matches the manager's
            // skip rule for locked or dead entries.
            cover.SetActive(val.isLock || val.wuJiangEx.isDead);
        }
        else
        {
            blood.gameObject.SetActive(false);
            cover.SetActive(false);
            isDead.SetActive(false);
        }
    }
}
