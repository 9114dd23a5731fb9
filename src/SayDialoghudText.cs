/*
 * Shows a speaker name and a line of text on a background, scales in over the first half second
 * and reports itself hidden once three seconds have passed.
 */
using LocalUtils;
using System;
using UnityEngine;


public class SayDialoghudText : HudTextItemBase {

    public UISprite background;
	public UILabel wuJiangName;
	public UILabel text;

	void Awake() {
		var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        background = sprites[0];
		wuJiangName = labels[0];
		text = labels[1];  
	}

	protected override bool isShouldHide(float time) {
        if (time >= 3f) return true;
		return false;
	}

	protected override void DoUpdateOthers(float time) {
        if (time > 0.5f) return;

		// At time 0.25, size is 0.25 / 0.5 = 0.5; the clamp keeps size at or above 0.02 so time 0
		// does not collapse the scale to zero.
		float size = time * 1.0f / 0.5f;

		size = Mathf.Clamp(size, 0.02f, 1f);
		if (Utils.Equals(size, 1f, 0.01f)) {
			size = 1f;
		}
        transform.localScale = new Vector3(size, size, size);
	}

    protected override Vector3 DoCalcOffset(float time) {
		return Vector3.zero;
	}

	protected override void DoShow(object[] pars) {
		wuJiangName.text = (string)pars[0];
		text.text = (string)pars[1];

        // The background height follows the text label's height plus 52, so it must be set after
        // the text is assigned.
        background.height = text.height + 52;
	}
}
