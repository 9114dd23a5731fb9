/*
 * Shows one top-level stage as a card. Awake takes its sprites and labels from the attached
 * containers. BindValue then fills them from the "qunxiong" table row for the stage. A locked
 * stage gets a disabled icon, a hidden country badge and grey text.
 */
using UnityEngine;
using System.Collections.Generic;

public class QunXiongDaGuanProp : MonoBehaviour {

	public UISprite daguanDi;
	public UISprite country;
	public UILabel desp1;
	public UILabel desp2;

	void Awake()
	{
		// The containers are read by position: sprite 0 is the card background and sprite 1 the
		// country badge. Label 0 and label 1 are the two description lines.
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;

		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;

		daguanDi = sprites [0];
		country = sprites [1];

		desp1 = labels [0];
		desp2 = labels [1];
	}

	public void BindValue(QunXiongDaGuanInfo daguan)
	{
		IResTable resTable = ResTableContainer.ecj(QunXiongTbl.QunXiong_tbl);

		// Builds the row key from the stage id, for example id 4 gives "qunxiong_4".
		string key = QunXiongTbl.GetDaGuanKey(daguan.id);

		desp1.text = resTable.Get(key, "daguandesp1");
		desp2.text = resTable.Get (key, "daguandesp2");
		if (daguan.islocked) {
			daguanDi.spriteName = resTable.Get (key, QunXiongTbl.QunXiong_disableicon);
			country.gameObject.SetActive (false);

			// Both lines get the same grey, 178/255 per channel, about 0.70.
			desp2.color= desp1.color = new Color (178.0f/255.0f, 178.0f/255.0f, 178.0f/255.0f);

		} else {

			// Both columns are read in one call, and vals follows the order of the requested
			// names: icon first, then country.
			string[] vals = resTable.GetRow (key,
				new string[]{ QunXiongTbl.QunXiong_icon, QunXiongTbl.QunXiong_country });
			daguanDi.spriteName = vals [0];

			country.gameObject.SetActive (true);
			country.spriteName = vals [1];
			country.MakePixelPerfect ();
			desp1.color = new Color (246.0f / 255.0f, 229.0f / 255.0f, 173.0f / 255.0f);

			desp2.color = new Color (255.0f / 255.0f, 205.0f / 255.0f, 0.0f / 255.0f);
		}
	}
}
