/*
 * Displays one WuJiang slot: Awake wires its sprites, star root and labels from containers, and
 * BindValue either fills them from a name, star and level, or clears them all when the name is
 * empty.
 */
using UnityEngine;

public class WuJiangItem : MonoBehaviour
{
	public UISprite headFrame;
	public UISprite logo;
	public UILabel wujiangName;
	public UILabel wujiangLevel;
	public GameObject starRoot;
	public UISprite talent;

	private void Awake()
	{
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var pars = GetComponent<GameObjectContainer>().pars;
		headFrame = sprites[0];
		logo = sprites[1];
		starRoot = pars[0];
		talent = sprites[2];

		// Prefabs with only one label carry just the level; wujiangName then stays null, and
		// BindValue skips it.
		if (labels.Count > 1)
		{
			wujiangName = labels[0];
			wujiangLevel = labels[1];
		}
		else
		{
			wujiangLevel = labels[0];
		}
	}

	public void BindValue(string name, int star, int level)
	{
		if (!string.IsNullOrEmpty(name))
		{
			AtlasHelper.BindDropSprite(logo, name);
			headFrame.spriteName = StarHelper.StarFrame(star);

			if (wujiangName != null)
			{
				wujiangName.text = DropHelper.DropTitle(name);
			}

			wujiangLevel.text = level.ToString();
			// Stars are drawn under starRoot at the level label's depth, spaced 16 units apart on
			// x.
			StarHelper.ShowStar(starRoot, star, wujiangLevel.depth, Vector3.zero, new Vector3(16f, 0f, 0f), 20, true);
			talent.spriteName = AssetHelper.TalentIcon(name);
		}
		else
		{
			// A null or empty name resets the frame to the one for star 0 and empties every label
			// and sprite.
			logo.spriteName = string.Empty;
			headFrame.spriteName = StarHelper.StarFrame(0);

			if (wujiangName != null)
			{
				wujiangName.text = string.Empty;
			}

			wujiangLevel.text = string.Empty;
			StarHelper.ClearStar(starRoot);
			talent.spriteName = string.Empty;
		}
	}
}
