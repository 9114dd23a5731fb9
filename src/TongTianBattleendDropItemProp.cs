/*
 * Draws one fight-soul reward on the battle-end screen, reading its record id and star from the
 * item name.
 */
using UnityEngine;

public class TongTianBattleendDropItemProp : MonoBehaviour {

	public 	UISprite 	frame;
	public  UI3DFX 		fx;
	public  UILabel 	soulName;
	public  UILabel 	count;
		
	void Awake()
	{
		var labels = 	GetComponent<UILabelContainer>().labels;
		var sprites = 	GetComponent<UISpriteContainer>().sprites;
		var ui3dFx  = 	GetComponent<UI3DFxContainer>().ui3dFx;
		
		frame 		= 	sprites[0];
		fx 			= 	ui3dFx[0];
		soulName 	= 	labels[0];
		count 		= 	labels[1];
	}

	public void BindValue(BattleDropItem item)
	{
		string name = item.name;
		// The name's third-to-last and last characters must be digits. For example, a name ending
		// in 3_5 gives record 3 and star 5; anything else makes int.Parse throw.
		int recordId = int.Parse(name.Substring(name.Length - 3, 1));
		int star	 = int.Parse(name.Substring(name.Length - 1, 1));

		frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName(star);
		FightSoulHelper.PlayFightSoulFX(fx, recordId, star);
		soulName.text 	 		= Localization.instance.Get("fightsoul_" + recordId);
		soulName.color 	= FightSoulHelper.StarColor(star);
		count.text 				= "x" + item.count;
	}
}
