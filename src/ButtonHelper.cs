/*
 * Changes how a button looks and whether it can be clicked by editing components on it or its
 * children. Each setter changes the first BoxCollider's enabled flag, the first UISprite's sprite
 * name and the color of every UILabel. The UIButton overloads pass the button's GameObject to the
 * GameObject versions. The Ext pair differs only in the sprite and label color used when enabled.
 * SetButtonEnabled changes only clickability.
 */
using UnityEngine;

public class ButtonHelper {

	public static void SetButtonActive(UIButton button, bool enable, bool forceEnabled = false) {
		SetButtonActive (button.gameObject, enable, forceEnabled);
	}
	
	public static void SetButtonActive(GameObject button, bool enable, bool forceEnabled = false) 
	{
		BoxCollider boxcollider = button.GetComponentInChildren<BoxCollider> ();
		if (boxcollider != null) {
			// forceEnabled keeps the collider on whatever the look, so enable=false with
			// forceEnabled=true shows the disabled sprite and colors but still takes clicks.
			boxcollider.enabled = forceEnabled ? true : enable;
		}

		UISprite uiSprite = button.GetComponentInChildren<UISprite> ();
		if (uiSprite != null) {
			uiSprite.spriteName = enable ? "ui_com_anniu1" : "ui_com_anniu8";
		}
		
		// All labels found are recolored, not just the first, so a button with a caption and a
		// count label changes both.
		UILabel[] labels = button.GetComponentsInChildren<UILabel> ();

		foreach (var label in labels) {
			label.color = enable ? new Color(1.0f, 0.8039216f, 0.0f) : new Color(0.5137255f, 0.5411765f, 0.5803922f);
		}
	}
	
	public static void SetButtonActiveExt(UIButton button, bool enable, bool forceEnabled = false) {
		SetButtonActiveExt (button.gameObject, enable, forceEnabled);
	}
	
	public static void SetButtonActiveExt(GameObject button, bool enable, bool forceEnabled = false) 
	{
		BoxCollider boxcollider = button.GetComponentInChildren<BoxCollider> ();
		if (boxcollider != null) {
			// Same collider rule as SetButtonActive: forceEnabled overrides enable for clicks
			// only.
			boxcollider.enabled = forceEnabled ? true : enable;
		}
		
		UISprite uiSprite = button.GetComponentInChildren<UISprite> ();
		if (uiSprite != null) {
			uiSprite.spriteName = enable ? "ui_com_anniu12" : "ui_com_anniu8";
		}
		
		UILabel[] labels = button.GetComponentsInChildren<UILabel> ();
		
		foreach (var label in labels) {
			label.color = enable ? new Color(0.9647059f, 0.8980392f, 0.6784314f) : new Color(0.5137255f, 0.5411765f, 0.5803922f);
		}
	}

	public static void SetButtonEnabled(UIButton btn, bool isEnabled) {
		btn.isEnabled = isEnabled;
	}

	public static void SetButtonEnabled(GameObject btn, bool isEnabled) {
		// Only the collider changes here; sprite and labels keep their current look.
		BoxCollider boxcollider = btn.GetComponentInChildren<BoxCollider>();
		if(boxcollider != null) {
			boxcollider.enabled = isEnabled;
		}
	}
}
