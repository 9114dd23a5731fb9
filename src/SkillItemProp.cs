/*
 * Shows one skill slot. Awake takes its icon, frame, labels and selection marker from the
 * container lists by fixed index. BindValue fills them from the skill's resource name and break
 * level, and marks the slot selected when its skill type equals the current type.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillItemProp : MonoBehaviour {
	public UISprite icon;
	public UISprite frame;
	public UILabel skillName;
	public UILabel effect;
	public GameObject selected;
	
	void Awake(){
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		
		icon = sprites[0];
		frame = sprites[1];
		skillName = labels[0];
		effect = labels[1];
		selected = pars[0];
	}

	public void BindValue(Skill skill,int currentType){
		AtlasHelper.BindSkillSprite(icon,skill.detail.resName);
		frame.spriteName = StarHelper.ItemFrame(skill.detail.breakLevel);
		skillName.text= ResTableFullNameWrapper.GetItem ("skill", skill.detail.resName,"title");
		effect.text= ResTableFullNameWrapper.GetItem ("skill", skill.detail.resName,"effect");
		selected.SetActive (skill.type == currentType);
	}
}
