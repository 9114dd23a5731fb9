/*
 * Shows one hero's result row: icon, star frame and level. When experience was gained it also
 * shows an animated experience bar, which may end with a level-up marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleEndWujiangProp : ListItemBase<BattleEndWuJiang>
{
	public UISprite logo;

	public UISprite spHeadFrame;

	public UISprite levelUp;

	public UILabel expAdd;

	public UISprite expBar;

	public UISprite maxExpBar;

	public UILabel level;

	private void Awake()
	{
		// Widgets are taken from the container lists by index, so the prefab's list order must
		// match these positions.
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		logo = sprites[0];
		spHeadFrame = sprites[1];
		levelUp = sprites[2];
		expAdd = labels[0];
		expBar = sprites[3];
		maxExpBar = sprites[4];
		level = labels[1];
	}

	protected override void DoBindValue(BattleEndWuJiang wuJiang)
	{
		if (wuJiang == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		AtlasHelper.BindDropSprite(logo, wuJiang.name);
		spHeadFrame.spriteName = StarHelper.StarFrame(wuJiang.star);
		level.text = string.Concat(string.Empty, wuJiang.oldLevel);
		levelUp.gameObject.SetActive(false);
		// With no experience gain the bar is hidden and the label keeps showing oldLevel.
		if (wuJiang.expAdd <= 0)
		{
			expAdd.gameObject.SetActive(false);
			expBar.gameObject.SetActive(false);
			maxExpBar.gameObject.SetActive(false);
			return;
		}
		expAdd.gameObject.SetActive(true);
		expBar.gameObject.SetActive(true);
		maxExpBar.gameObject.SetActive(true);
		expAdd.text = "+" + wuJiang.expAdd;
		StartCoroutine(expMoving(wuJiang));
	}

	private IEnumerator expMoving(BattleEndWuJiang wuJiang)
	{
		float totalGain = 0f;
		// Gain counts whole bars. Level 5 at 0.8 going to level 6 at 0.3 gives 1 - 0.8 + 0.3 =
		// 0.5, which fills in ten steps of 0.05; the bar wraps once it passes 1 and ends at 0.3.
		totalGain = ((wuJiang.newLevel <= wuJiang.oldLevel) ? (wuJiang.newExpRate - wuJiang.oldExpRate) : ((wuJiang.newLevel - wuJiang.oldLevel) * 1f - wuJiang.oldExpRate + wuJiang.newExpRate));
		float rate = wuJiang.oldExpRate;
		expBar.fillAmount = rate;
		float step = totalGain / 10f;
		for (int i = 0; i < 10; i++)
		{
			rate += step;
			expBar.fillAmount = rate;
			if (rate > 1f)
			{
				rate -= 1f;
				expBar.fillAmount = rate;
			}
			yield return null;
		}
		level.text = wuJiang.newLevel.ToString();
		if (wuJiang.newLevel > wuJiang.oldLevel && !levelUp.gameObject.activeSelf)
		{
			NGUITools.SetActive(levelUp.gameObject, true);
		}
	}
}
