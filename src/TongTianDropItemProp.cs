/*
 * Shows a fight-soul placeholder of a given star. BindValue activates and labels the object and
 * picks its effect, and PlayFx starts that effect if it is not already running.
 */
using UnityEngine;

public class TongTianDropItemProp : MonoBehaviour {

	public 	UISprite 	frame;
	public  UI3DFX 		fx;
	public  UILabel 	itemName;
	
	void Awake()
	{
		var labels = 	GetComponent<UILabelContainer>().labels;
		var sprites = 	GetComponent<UISpriteContainer>().sprites;
		var ui3dFx  = 	GetComponent<UI3DFxContainer>().ui3dFx;
		
		frame 		= 	sprites[0];
		fx 			= 	ui3dFx[0];
		itemName 	= 	labels[0];
	}
	
	public void PlayFx()
	{
		if(!fx.IsPlaying)
		{
			fx.Play(null);
		}
		
	}

	public void BindValue(int star)
	{
		Localization language = Localization.instance;
		   
		gameObject.SetActive(true);
		frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(star);
		itemName.text = language.Get("fightsoulpinzhi_" + star) + language.Get("fightsoul");
		itemName.color = FightSoulHelper.StarColor(star);
	
		// Only the effect name is set here; playback waits for PlayFx.
		fx.fxName = "fx_ui_wenhao" + star;
	}
}
