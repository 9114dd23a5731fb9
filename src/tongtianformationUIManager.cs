/*
 * Sets up the TongTian formation window. It fetches the formation and caches the slot asset, then
 * fills the list and the four slots. Locked or dead heroes are kept out of selection and placed at
 * the end of the list. The fight button hands the four chosen names and the return level to the
 * callback that the caller supplied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TongTianWuJiangEx: FormationWuJiangEx
{
	public bool isDead;
}

public class tongtianformationUIManager : FormationBaseUIManager<TongTianWuJiangEx> {
	
	public TongTianFormationWuJiangList list;
	public List<TongTianFormationWuJiang> formationWuJs;
	
	protected override void InitOther()
	{
		var pars    = GetComponent<GameObjectContainer>().pars;
		
		// Object 0 holds the hero list and objects 1 to 4 hold the slots, which are numbered 1 to
		// 4 before the base setup runs.
		list = pars[0].AddComponent<TongTianFormationWuJiangList>();
			
		formationWuJs = new List<TongTianFormationWuJiang>()
		{	
			pars[1].AddComponent<TongTianFormationWuJiang>(),
			pars[2].AddComponent<TongTianFormationWuJiang>(),
			pars[3].AddComponent<TongTianFormationWuJiang>(),
			pars[4].AddComponent<TongTianFormationWuJiang>(),
		};
		
		for(int i = 0; i < formationWuJs.Count; i++)
		{
			formationWuJs[i].formationPos = i + 1;
		}

		base.InitOther();
	}
		
	protected override string groupName {
		get {
			return "ChangeTongTianWuJiang";
		}
	}
	
	protected override void LoadTemplateValues()
	{
		if(formationWuJiangs == null)
		{
			formationWuJiangs = new List<FormationBaseWuJiang<TongTianWuJiangEx>>();
		}
		formationWuJiangs.Clear();
		
		for(int i = 0; i < formationWuJs.Count; i++)
		{
			formationWuJiangs.Add(formationWuJs[i]);
		}
		wuJiangList = list;
	}
	
	protected override bool isSkipSelect(FormationWuJiangExt<TongTianWuJiangEx> wuJiang)
	{
		// Locked or dead heroes cannot be picked.
		return wuJiang.isLock || wuJiang.wuJiangEx.isDead;
	}
	
	protected override void SortWuJiangList(List<FormationWuJiangExt<TongTianWuJiangEx>> wuJiangs)
	{
		// Ranks free living heroes first, then locked living, then free dead, then locked dead;
		// equal ranks give 0. handle2 puts the higher fight first.
		Func<FormationWuJiangExt<TongTianWuJiangEx>, FormationWuJiangExt<TongTianWuJiangEx>, int> handle = (x, y) => {
			if(!x.isLock && !x.wuJiangEx.isDead && (y.isLock || y.wuJiangEx.isDead))
			{
				return -1;
			}
			else if(x.isLock && !x.wuJiangEx.isDead && y.wuJiangEx.isDead)
			{
				return -1;
			}
			else if(!x.isLock && x.wuJiangEx.isDead && y.isLock && y.wuJiangEx.isDead)
			{
				return -1;
			}
			
			if(!y.isLock && !y.wuJiangEx.isDead && (x.isLock || x.wuJiangEx.isDead))
			{
				return 1;
			}
			else if(y.isLock && !y.wuJiangEx.isDead && x.wuJiangEx.isDead)
			{
				return 1;
			}
			else if(!y.isLock && y.wuJiangEx.isDead && x.isLock && x.wuJiangEx.isDead)
			{
				return 1;
			}
			return 0;
		};
		
		Func<FormationWuJiangExt<TongTianWuJiangEx>, FormationWuJiangExt<TongTianWuJiangEx>, int> handle2 = (x, y) => { return y.wuJiangEx.wuJiang.fight.CompareTo(x.wuJiangEx.wuJiang.fight); };
			
		wuJiangs.Sort(Sort<FormationWuJiangExt<TongTianWuJiangEx>>.By(handle, handle2));
	}
	
	protected override void DoInitShow(object[] pars, Action onFinished)	
	{
		onFight = (Action<object[]>)pars[0];
		// The detail window opens this one with 2; a level of zero or less falls back to 1.
		backLevel = (int)pars[1];
		if(backLevel <= 0)
			backLevel = 1;
		SingletonBehaviour<HttpWrapper>.instance.TongTianFormation( resp => {
			formationInfo = resp;
			List<string> assets = new List<string>()
			{
				"ui_item_tongtianformationwujiang"
			};
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
				LoadValue(resp);
				onFinished();
			}, assets.ToArray());
		}, null);
	}
	
	protected override void DoFightClick()
	{
		if(CheckHasFormationWujiang())
		{
			if(onFight != null)
			{
				// The names come from the fetched formation in positions 0 to 3, followed by
				// backLevel.
				onFight(new object[]{formationInfo.wuJiang0, formationInfo.wuJiang1, formationInfo.wuJiang2, formationInfo.wuJiang3, backLevel});
			}
		}
	}
}
