/*
 * PVE formation editor built on FormationBaseUIManager. InitOther attaches a FormationWuJiangList
 * and four FormationWuJiang slots to the container objects, and LoadTemplateValues hands them to
 * the base fields. DoInitShow reads the show parameters, loads the formation through HttpWrapper,
 * caches the slot item prefab and then calls LoadValue. The action button either passes the four
 * chosen heroes to an onFight callback or, when there is none, saves the formation on the server
 * and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class pveformationUIManager : FormationBaseUIManager<FormationWuJiangEx>
{
	public UILabel btnLabel;


  public FormationWuJiangList list;
  public List<FormationWuJiang> formationWuJs;

	protected override void InitOther()
	{
		List<UILabel> labels = gameObject.GetComponent<UILabelContainer>().labels;

	    var pars=gameObject.GetComponent<GameObjectContainer>().pars;

		btnLabel = labels[1];
        list= pars[0].AddComponent<FormationWuJiangList>();
        formationWuJs= new List<FormationWuJiang>()
        {
            pars[1].AddComponent<FormationWuJiang>(),
            pars[2].AddComponent<FormationWuJiang>(),
            pars[3].AddComponent<FormationWuJiang>(),
            pars[4].AddComponent<FormationWuJiang>(),
        };

	    for (var i = 0; i < formationWuJs.Count;i++)
	    {
	        // Slots are numbered 1 to 4 in container order, so pars[1] is position 1 and pars[4]
	        // is position 4.
	        formationWuJs[i].formationPos = i + 1;
	    }
		base.InitOther();
	}

	protected override string groupName
	{
		get
		{
			return "ChangeWuJiang";
		}
	}

	protected override void LoadTemplateValues()
	{
		if (formationWuJiangs == null)
		{
			formationWuJiangs = new List<FormationBaseWuJiang<FormationWuJiangEx>>();
		}
		// Clearing before refilling keeps the list at exactly the four slots when this runs more
		// than once.
		formationWuJiangs.Clear();

	    for (int i = 0; i < formationWuJs.Count; i++)
	    {
	        formationWuJiangs.Add(formationWuJs[i]);
	    }

		wuJiangList = list;
	}

	protected override bool isSkipSelect(FormationWuJiangExt<FormationWuJiangEx> wuJiang)
	{
		// Locked heroes are skipped when selecting.
		return wuJiang.isLock;
	}

	

	protected override void SortWuJiangList(List<FormationWuJiangExt<FormationWuJiangEx>> wuJiangs)
	{
		Func<FormationWuJiangExt<FormationWuJiangEx>, FormationWuJiangExt<FormationWuJiangEx>, int> isLock = (x, y) =>
		{
			return x.isLock.CompareTo(y.isLock);
		};

		Func<FormationWuJiangExt<FormationWuJiangEx>, FormationWuJiangExt<FormationWuJiangEx>, int> fight = (x, y) =>
		{
			return y.wuJiangEx.wuJiang.fight.CompareTo(x.wuJiangEx.wuJiang.fight);
		};

		// isLock orders false before true, so unlocked heroes come first. fight compares y with x,
		// so fight is descending: among unlocked heroes, 800 ranks ahead of 500.
		wuJiangs.Sort(Sort<FormationWuJiangExt<FormationWuJiangEx>>.By(isLock, fight));
	}

	protected override void DoFightClick()
	{
		if (onFight != null)
		{
			// When onFight is set and CheckHasFormationWujiang fails, the click does nothing.
			if (CheckHasFormationWujiang())
			{
				onFight(new object[] { formationInfo.wuJiang0, formationInfo.wuJiang1, formationInfo.wuJiang2, formationInfo.wuJiang3 });
			}
		}
		else
		{
			ChangeFormation();
		}
	}

	/// <summary>
	/// Expected pars: [0] Formation, [1] the fight callback or null (null switches the button to
	/// saving), [2] button text, [3] the view filter Func.
	/// </summary>
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
	    var formation = (Formation) pars[0];
		this.onFight = (Action<object[]>)pars[1];
		btnLabel.text = (string)pars[2];
		var viewFunc = (Func<WuJiangBase, bool>)pars[3];

		HttpWrapper.instance.LoadFormation((Formation)pars[0], viewFunc, (resp) =>
		{
      formationInfo = resp;
		  var items = new List<string>() {"ui_item_formationwujiang"};
		  
      // onFinished waits for both the server response and the asset caching, so the window shows
      // only with data and prefab ready.
      ObjectCache.instance.CacheAssets(false, groupName, null, () =>
      {
        LoadValue(formationInfo);

        if (onFinished != null)
        {
          onFinished();
        }
      }, items.ToArray());

		});
	}

	void ChangeFormation()
	{
		// Both callbacks return to the main UI manager, so the window closes the same way
		// whichever callback the request invokes.
		HttpWrapper.instance.ChangeFormation(formationInfo.wuJiang0, formationInfo.wuJiang1, formationInfo.wuJiang2, formationInfo.wuJiang3,
			() =>
			{
				ReturnBack(UIController.instance.uiManager.gameObject);
			},
			() =>
			{
				ReturnBack(UIController.instance.uiManager.gameObject);
			});
	}

}
