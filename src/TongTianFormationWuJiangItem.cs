/*
 * Formation slot view that adds a dead marker, the third GameObjectContainer entry, to the base
 * item. A named wuJiang shows the marker when dead and the cover when locked or dead; an empty
 * name hides both.
 */
using UnityEngine;
using System.Collections.Generic;

public class TongTianFormationWuJiangItem: FormationBaseListItem<TongTianWuJiangEx>
{
	public GameObject isDead;

	protected override void Awake ()
	{
		base.Awake ();

		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		isDead = pars[2];
	}
	
	protected override void DoBindValue (FormationWuJiangExt<TongTianWuJiangEx> val)
	{
		base.DoBindValue (val);
		
		if(!string.IsNullOrEmpty(val.wuJiangEx.wuJiang.name)) {

			if(val.wuJiangEx.isDead) {
				isDead.SetActive(true);
            } else {
				isDead.SetActive(false);
			}
            						   
			cover.SetActive(val.isLock || val.wuJiangEx.isDead);
		} else {
			cover.SetActive(false);

			isDead.SetActive(false);
		}
	}
}
