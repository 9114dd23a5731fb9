/*
 * Fills one reward row from a HuntSoulRespItem. The soul type and star are read from fixed
 * positions at the end of the item name, then used for the frame, effect, localized name and
 * colour.
 */
using UnityEngine;

public class HuntSoulItemProp : MonoBehaviour {
    public UISprite frame;
    public UI3DFX fx;
    public UILabel soulName;
    public UILabel count;

    void Awake() {
        var labes = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var ui3dFxs = GetComponent<UI3DFxContainer>().ui3dFx;
        this.frame = sprites[0];
        this.fx = ui3dFxs[0];
        this.soulName = labes[0];
        this.count = labes[1];
    }

    public void BindValue(HuntSoulRespItem item) {
        string tempName = item.name;
        // Example: a name ending in "2x4" gives type 2 and star 4. A name shorter than three
        // characters, or a non-digit at either position, makes Substring or int.Parse throw.
        int fightSoulId = int.Parse(tempName.Substring(tempName.Length - 3, 1));//倒数第3位是魂魄类型
        int star = int.Parse(tempName.Substring(tempName.Length - 1, 1));//最后一位是星级
        this.frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(star);
        FightSoulHelper.PlayFightSoulFX(this.fx, fightSoulId, star);
        this.soulName.text = Localization.instance.Get("fightsoul_" + fightSoulId);
        this.soulName.color = FightSoulHelper.StarColor(star);
        this.count.text = "x" + item.count;
    }
}
