/*
 * Extends a formation slot with a blood slider set to currentBlood over totalBlood, hidden when
 * the slot is bound to null.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlwaysAttackFormationWuJiang : FormationBaseWuJiang<AlwaysAttackWuJiangEx>
{
    public UISlider blood;

    protected override void Awake()
    {
        base.Awake();
        List<UISlider> sliders = this.GetComponent<UISliderContainer>().sliders;
        blood = sliders[0];

    }

    /// <summary>
    /// 绑定值，设置空格子操作=null，值
    /// </summary>
    public override void BindValue(AlwaysAttackWuJiangEx data, System.Action<AlwaysAttackWuJiangEx, int> onClickEvent)
    {
        base.BindValue(data, onClickEvent);

        if (data == null)
        {
            blood.gameObject.SetActive(false);
        }
        else
        {
            blood.gameObject.SetActive(true);
            // With 300 of 1200 blood, the slider shows 0.25; the float cast avoids integer
            // division, which would give 0.
            blood.value = data.currentBlood / (float)data.totalBlood;
        }
    }

}
