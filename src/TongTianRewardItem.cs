/*
 * Reward slot view bound to a BattleDropItem. Awake takes the frame, effect and two labels from
 * the container components, and DoBindValue fills them from digits in the item name.
 */
using UnityEngine;
using System.Collections.Generic;

public class TongTianRewardItem : ListItemBase<BattleDropItem>
{
	public UISprite frame;
	public UI3DFX fx;
	public UILabel soulName;
	public UILabel count;

	void Awake ()
	{
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		
		frame = sprites[0];
		fx = ui3dFx[0];
		soulName = labels[0];
		count = labels[1];
	}

	public void PlayFx ()
	{
		if (null == Value)
			fx.Stop ();
		else {
			LocalUtils.Utils.SetLayer (fx.gameObject, LayerManager.UI3DFxLayer);
			
			if (!fx.IsPlaying)
				fx.Play ();
		}
	}

	protected override void DoBindValue (BattleDropItem item)
	{
		string str = item.name;
		// Reads single digits from the name: the third-from-last character is the soul index and
		// the last is the star, so a name ending "4_2" gives 4 and 2. int.Parse throws on
		// non-digits, and Substring throws on names shorter than three characters.
		int fightSoulName = int.Parse (str.Substring (str.Length - 3, 1));
		int fightSoulStar = int.Parse (str.Substring (str.Length - 1, 1));
		
		frame.spriteName = FightSoulHelper.fightSoulFrameSpriteName (fightSoulStar);
		FightSoulHelper.PlayFightSoulFX (fx, fightSoulName, fightSoulStar);
		
		soulName.text = Localization.instance.Get ("fightsoul_" + fightSoulName);
		soulName.color = FightSoulHelper.StarColor (fightSoulStar);
		
		count.text = "x" + item.count;
	}
}
