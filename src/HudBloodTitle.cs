/*
 * Health bar above a unit. Binding sets the fill and a sprite chosen by camp, and each later
 * update subtracts a damage amount and redraws the fill.
 */
using System;
using UnityEngine;

/// <summary>
/// 血条
/// </summary>
public class HudBloodTitle : HudTitleBase
{
    public UISlider blood;
    public UISprite bloodSprite;
    public String redCampBloodName;
    public String blackCampBloodName;
    private int totalBlood;
    private int currentBlood;

    private void Awake()
    {
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var sliders = GetComponent<UISliderContainer>().sliders;
        // Without following, the bar is placed only on the first frame after each bind or update.
        followTarget = false;
        updateFrameCount = 2;
        this.blood = sliders[0];
        this.bloodSprite = sprites[0];
        redCampBloodName = "ui_com_jindutiao4";
        blackCampBloodName = "ui_com_jindutiao6";
    }

    protected override bool isShouldHide(float time)
    {
        // Hidden once 0.8 seconds pass since HudTitle last stamped LastTime.
        return time > 0.8f;
    }

    protected override void DoBindValue(object[] pars)
    {
        // Expected layout: [0] total, [1] camp as int, [2] current.
        totalBlood = (int)pars[0];
        Soldier.CampType camp = (Soldier.CampType)(int)pars[1];
        currentBlood = (int)pars[2];
        blood.value = (float)currentBlood / totalBlood;
        if (camp == Soldier.CampType.Red)
        {
            bloodSprite.spriteName = redCampBloodName;
        }
        else
        {
            bloodSprite.spriteName = blackCampBloodName;
        }
    }

    protected override void DoUpdateValue(object[] pars)
    {
        int dValue = (int)pars[0];
        // currentBlood may go below zero; only the shown fill is clamped. Example: total 200,
        // current 150, damage 50 gives 100/200 = 0.5.
        currentBlood -= dValue;
        float value = (float)currentBlood / totalBlood;
        if (value <= 0)
        {
            blood.value = 0;
        }
        else
        {
            blood.value = value;
        }
    }

}
