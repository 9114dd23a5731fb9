/*
 * Shows one looked-for reward (a hero, a soul or an item) in a title cell. Awake binds the widgets
 * from the object's containers, and assigning RespWuJiang redraws every widget from the item's
 * name prefix, count and star.
 */
using UnityEngine;

public class TitleScript : MonoBehaviour {

	public UILabel 	wuJiangName;
	public GameObject 	soul;
	public UISprite icon;
	public UISprite frame;
	public GameObject starParent;
	public UILabel count;
	public UISprite talent;
	public UI3DFX fx;
	
	private LookForRespItem wuJiang;
	private void Awake()
	{
		// Container indexes must match the prefab layout: two labels, three sprites, two objects
		// and one effect are read.
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var pars    = GetComponent<GameObjectContainer>().pars;
		var ui3dFx  = GetComponent<UI3DFxContainer>().ui3dFx;
		
		wuJiangName = labels[0];
		soul = pars[0];
		icon = sprites[0];
		frame= sprites[1];
		
		starParent= pars[1];
		count= labels[1];
		talent = sprites[2];
		fx = ui3dFx[0];
	}	
	
	public LookForRespItem RespWuJiang
	{
		get
		{
			return wuJiang;
		}
		set
		{
			wuJiang = value; 
			BindValue(wuJiang);
		}
	}
	
	private void BindValue(LookForRespItem item)
	{
		wuJiangName.text = DropHelper.DropTitle(item.name);
		
		AtlasHelper.BindDropSprite(icon, item.name);
		
		soul.SetActive(item.name.StartsWith("soul_"));
		
		bool canPlayFx = false;
		
		// A hero shows stars, a star frame and a talent icon, and always plays the effect; every
		// other drop shows its count instead.
		if(item.name.StartsWith("wujiang_"))
		{	
			count.text = string.Empty;
			StarHelper.ShowStar(starParent, item.star, wuJiangName.depth, Vector3.zero, new Vector3(16, 0, 0),20, true);
			frame.spriteName = StarHelper.StarFrame(item.star);
			talent.spriteName = AssetHelper.TalentIcon(item.name);
			talent.MakePixelPerfect();
			canPlayFx = true;
		}
		else 
		{
			count.text = item.count.ToString();
			StarHelper.ClearStar(starParent);
			
			
			talent.spriteName = string.Empty;
			int color = DropHelper.DropColor(item.name);
			if(item.name.StartsWith("soul_"))
			{
				frame.spriteName = StarHelper.StarFrame(color);
				// A soul plays the effect from 30 up, so a count of 30 plays it and 29 does not.
				if(item.count >= 30)
				{
					canPlayFx = true;
				}
			}
			else
			{
				frame.spriteName = StarHelper.ItemFrame(color);
				if(color == 4 || color == 5)
				{
					canPlayFx = true;
				}
			}
			
			frame.MakePixelPerfect();
		}
		
		// Playback is only started here, never stopped, and is skipped when the effect is already
		// running.
		if(canPlayFx)
		{
			if(!fx.IsPlaying)
			{
				fx.Play(null);
			}
		}
	}
}
