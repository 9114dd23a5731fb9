/*
 * Shows a skill's icon, title, description and effect, with a detail panel that is visible only
 * while the component is held down. Awake takes its widgets by fixed index from container
 * components on the same object. BindValue fills them from the skill table and hides the panel,
 * and OnPress raises the panel above the current UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonSkillProp : MonoBehaviour
{
	private UISprite icon;

	private UILabel lbName;

	private UILabel desp;

	private UILabel effect;

	private UIPanel detailPanel;

	/// <summary>
	/// Below zero means the depth is not yet computed; OnPress computes it once on first press and
	/// reuses it.
	/// </summary>
	private int depth = -1;

	private void Awake()
	{
		List<UILabel> labels = base.GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = base.GetComponent<UISpriteContainer>().sprites;
		List<UIPanel> panels = base.GetComponent<UIPanelContainer>().panels;
		this.icon = sprites[0];
		this.lbName = labels[0];
		this.desp = labels[1];
		this.effect = labels[2];
		this.detailPanel = panels[0];
	}

	private void OnPress(bool isDown)
	{
		if (this.depth < 0)
		{
			// One above the controller's current depth offset, so the detail panel draws over the
			// open windows.
			this.depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 1;
		}
		this.detailPanel.depth = this.depth;
		this.detailPanel.gameObject.SetActive(isDown);
	}

	public void BindValue(string skillName)
	{
		AtlasHelper.BindSkillSprite(this.icon, skillName);
		this.lbName.text = ResTableFullNameWrapper.GetItem("skill", skillName, "title");
		this.desp.text = ResTableFullNameWrapper.GetItem("skill", skillName, "desp" + 1);
		this.effect.text = ResTableFullNameWrapper.GetItem("skill", skillName, "effect");
		this.detailPanel.gameObject.SetActive(false);
	}
}
