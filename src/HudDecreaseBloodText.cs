/*
 * Floating combat text for one event. DoShow picks a number label, a sprite, or both from the info
 * type, anchors them left or right by camp, and sets colours. The base class then calls
 * DoCalcOffset and DoUpdateOthers each frame with the time since start, which moves the item along
 * a rising or arcing path and can pop its scale. After 0.6 seconds isShouldHide reports it
 * finished.
 */
using UnityEngine;
using LocalUtils.Animations;

/// <summary>
/// 扣士气
/// </summary>
public class HudDecreaseBloodText : HudTextItemBase
{
    /// <summary>
    /// Peak rise of the fly-up path, also used as the leftward shift of red-camp fly-down text.
    /// </summary>
    public const float highestY = 60;
    public UISprite spriteText;
    public UILabel text;
    
    private FlyType flyType;
    private bool withScale;
    private FightHUDInfoType infoType;
    private float maxScale = 1.2f;
    private float minScale = 0.5f;
    /// <summary>
    /// Multiplies both scale bounds; DoShow sets 1.3 for critical hits and 1 otherwise.
    /// </summary>
    private float scalar = 1;
    private Soldier.CampType camp;

    private void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        spriteText = sprites[0];
        text = labels[0];
    }

    private void SetColor(Color bottom,Color top)
    {
        text.gradientBottom = bottom;
        text.gradientTop = top;
    }
    private void SetEffect(Effect effect, Color borderColor)
    {
        // An effect other than these three leaves effectStyle unchanged, though the colour is
        // still set.
        if (effect == Effect.None)
        {
            text.effectStyle = UILabel.Effect.None;
        }
        else if (effect == Effect.Outline)
        {
            text.effectStyle = UILabel.Effect.Outline;
        }
        else if (effect == Effect.Shadow)
        {
            text.effectStyle = UILabel.Effect.Shadow;
        }

        text.effectColor = borderColor;
    }

    protected override void DoUpdateOthers(float time)
    {
        if (withScale)
        {
            // Past TotalTime the scale keeps its last computed value.
            if (time < TotalTime)
            {
                // Critical-hit example: the bounds become 0.5*1.3 = 0.65 and 1.2*1.3 = 1.56, eased
                // by the fraction of 0.6 seconds elapsed.
                float curScale = MyTween.EaseOutBack(minScale * scalar, maxScale * scalar, time / TotalTime);
                transform.localScale = new Vector3(curScale, curScale, curScale);
            }
        }
    }

    protected override bool isShouldHide(float time)
    {
        if(time-TotalTime>=0)
        {
            return true;
        }
        return false;
    }

    private float TotalTime
    {

        get
        {
            return 0.6f;
        }
    }

    public override void RefreshFont()
    {

    }

    private float GetUpPos(float t)
    {
        // Rises from 0 to 60 units over the 0.6 seconds, fast at first and slowing near the top.
        return MyTween.EaseOutCubic(0, highestY, t / TotalTime);
    }


    protected override Vector3 DoCalcOffset(float time)
    {
        Vector3 result;
        if (flyType == FlyType.flyUp)
        {
            result = new Vector3(0, GetUpPos(time), 0);
        }
        else if (flyType == FlyType.flyDownLeft || flyType == FlyType.flyDownRight)
        {
            // Drifts 120 units sideways in the direction given by Sign. The height is a linear
            // climb minus a cubic ease-in, so the text lifts and then drops, ending 10 up if each
            // tween returns its end values at the endpoints.
            float horDis = MyTween.Linear(0, 120, time / TotalTime);
            float verDis = MyTween.Linear(10, 80, time / TotalTime) - MyTween.EaseInCubic(10, 70, time / TotalTime);
            result = new Vector3(Sign * horDis, verDis, 0);
        }
        else
        {
            result = Vector3.zero;
        }


        // Red-camp fly-down text is shifted left by highestY (60 units).
        if(camp==Soldier.CampType.Red)
        {
            if(flyType==FlyType.flyDownLeft || flyType == FlyType.flyDownRight)
            {
                result = new Vector3(result.x - highestY, result.y, result.z);
            }
        }

        return result;
    }

    float Sign
    {
        get
        {
            // Only flyDownLeft flips the path; flyDownRight and all other types move right.
            if (flyType == FlyType.flyDownLeft)
            {
                return -1;
            }

            return 1;
        }
    }

    private void SetEffectColor(Effect effect,Color bottomColor, Color topColor, Color effectColor)
    {
        SetColor(bottomColor, topColor);
        SetEffect(effect, effectColor);
    }



    protected override void DoShow(object[] pars)
    {
        // Parameter layout: [0] info type, [1] fly type, [2] scale flag, [3] effect, [4] shown
        // value or buff key, [5] bottom colour, [6] top colour, [7] effect colour, [8] camp.
        this.infoType = (FightHUDInfoType)(int)pars[0];
        this.flyType = (FlyType)(int)pars[1];
        this.withScale = (bool)pars[2];
        camp = (Soldier.CampType)(int)pars[8];
        this.transform.localScale = new Vector3(1, 1, 1);
        if (infoType == FightHUDInfoType.Hit || infoType == FightHUDInfoType.CritHit || infoType == FightHUDInfoType.BiteHp || infoType == FightHUDInfoType.HealHp)
        {
            if (infoType == FightHUDInfoType.CritHit)
            {
                scalar = 1.3f;
                spriteText.gameObject.SetActive(true);
                text.gameObject.SetActive(true);
                spriteText.spriteName = "ui_com_baoji1";
                if(camp==Soldier.CampType.Red)
                {
                    spriteText.pivot = UIWidget.Pivot.Right;
                    spriteText.MakePixelPerfect();
                    text.pivot = UIWidget.Pivot.Right;
                    text.transform.localPosition = Vector3.zero;
                    text.MakePixelPerfect();

                    // The red-camp layout anchors both widgets to the right and moves the sprite
                    // left 17 units per character of the value. For example, "1234" puts it at x =
                    // -68 to clear the digits.
                    spriteText.transform.localPosition = new Vector3(-17*pars[4].ToString().Length,0,0);
                }
                else
                {
                    spriteText.pivot = UIWidget.Pivot.Left;                
                    text.pivot = UIWidget.Pivot.Left;
                    spriteText.MakePixelPerfect();

                    spriteText.transform.localPosition = Vector3.zero;
                    text.MakePixelPerfect();
                    // Other camps anchor both widgets left, with the sprite at the origin and the
                    // number starting 84 units to its right.
                    text.transform.localPosition = new Vector3(84, 0, 0);
                }
            }
            else
            {
                scalar = 1;
                spriteText.gameObject.SetActive(false);
                text.gameObject.SetActive(true);
                if(camp == Soldier.CampType.Red)
                {
                    text.pivot = UIWidget.Pivot.Right;
                }
                else
                {
                    text.pivot = UIWidget.Pivot.Left;
                }
                text.transform.localPosition = Vector3.zero;
            }
            SetEffectColor((Effect)(int)pars[3], (Color)pars[5], (Color)pars[6], (Color)pars[7]);
            text.text = pars[4].ToString();
        }
        else
        {
            
            // Sprite-only branch: Miss and Interupted use fixed sprites, and any other type looks
            // up its sprite in skill_buff_res by the key in pars[4].
            scalar = 1;
            if(camp==Soldier.CampType.Red)
            {
                spriteText.pivot = UIWidget.Pivot.Right;
            }
            else
            {
                spriteText.pivot = UIWidget.Pivot.Left;
            }
            spriteText.transform.localPosition = Vector3.zero;
            spriteText.gameObject.SetActive(true);
            text.gameObject.SetActive(false);
            if (infoType == FightHUDInfoType.Miss)
            {
                spriteText.spriteName = "ui_com_shanbi1";
            }
            else if (infoType == FightHUDInfoType.Interupted)
            {
                spriteText.spriteName = "ui_com_daduan1";
            }
            else
            {
                IResTable resTable = ResTableContainer.Get("skill_buff_res");
                spriteText.spriteName = resTable.Get(pars[4].ToString(), "spriteName");
            }
            spriteText.MakePixelPerfect();

        }
    }
}
