/*
 * Specialises the shared formation screen for AlwaysAttack. InitOther attaches a list component
 * and four slot components to the container's GameObjects before base setup runs, and
 * LoadTemplateValues hands those slots and that list to the base class. DoInitShow stores the
 * fight callback and back level, fetches the formation over HTTP, and caches the list-item prefab;
 * only then does it load values and signal completion. Locked or dead entries sort last and are
 * skipped for selection. The fight button passes the four slot names and the level to the stored
 * callback.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Adds per-entry battle state: a dead flag, plus blood values that the slot and list items turn
/// into a slider ratio.
/// </summary>
public class AlwaysAttackWuJiangEx : FormationWuJiangEx
{
    public bool isDead;
    public int totalBlood;
    public int currentBlood;
}

public class alwaysAttackformationUIManager : FormationBaseUIManager<AlwaysAttackWuJiangEx>
{
    //阵型武将列表
    public AlwaysAttackFormationWuJiangList list;

    //阵型武将列表
    public List<AlwaysAttackFormationWuJiang> formationWuJs;


    protected override void InitOther()
    {
        List<UnityEngine.GameObject> pars = this.GetComponent<GameObjectContainer>().pars;
        list = pars[0].AddComponent<AlwaysAttackFormationWuJiangList>();
        this.formationWuJs = new List<AlwaysAttackFormationWuJiang>() 
        {
            pars[1].AddComponent<AlwaysAttackFormationWuJiang>(),
            pars[2].AddComponent<AlwaysAttackFormationWuJiang>(),
            pars[3].AddComponent<AlwaysAttackFormationWuJiang>(),
            pars[4].AddComponent<AlwaysAttackFormationWuJiang>()
        };

        // Slots are numbered from 1, so pars[1] gets position 1 and pars[4] gets position 4.
        for (int i = 0; i < this.formationWuJs.Count; i++)
        {
            this.formationWuJs[i].formationPos = i + 1;
        }

        base.InitOther();
    }

    protected override string groupName
    {
        get { return "ChangeAlwaysAttackWuJiang"; }
    }

    protected override void LoadTemplateValues()
    {
        if (this.formationWuJiangs == null)
        {
            this.formationWuJiangs = new List<FormationBaseWuJiang<AlwaysAttackWuJiangEx>>();
        }
        // Clearing before refilling keeps exactly the four slots when this runs again, instead of
        // appending duplicates.
        this.formationWuJiangs.Clear();

        for (int i = 0; i < this.formationWuJs.Count; i++)
        {
            this.formationWuJiangs.Add(this.formationWuJs[i]);
        }

        this.wuJiangList = this.list;
    }

    protected override bool isSkipSelect(FormationWuJiangExt<AlwaysAttackWuJiangEx> wuJiang)
    {
        return wuJiang.isLock || wuJiang.wuJiangEx.isDead;
    }

    protected override void SortWuJiangList(List<FormationWuJiangExt<AlwaysAttackWuJiangEx>> wuJiangs)
    {
        Func<FormationWuJiangExt<AlwaysAttackWuJiangEx>, FormationWuJiangExt<AlwaysAttackWuJiangEx>, int> f1 = (x, y) =>
        {
            // The rank puts free, alive entries first: free and alive 0, locked 1, dead 2, locked
            // and dead 3.
            int xRank = (x.isLock ? 1 : 0) + (x.wuJiangEx.isDead ? 2 : 0);
            int yRank = (y.isLock ? 1 : 0) + (y.wuJiangEx.isDead ? 2 : 0);
            return xRank.CompareTo(yRank);
        };

        Func<FormationWuJiangExt<AlwaysAttackWuJiangEx>, FormationWuJiangExt<AlwaysAttackWuJiangEx>, int> f2 = (x, y) =>
        {
            // The arguments are swapped, so higher fight values come first.
            return y.wuJiangEx.wuJiang.fight.CompareTo(x.wuJiangEx.wuJiang.fight);
        };

        wuJiangs.Sort(Sort<FormationWuJiangExt<AlwaysAttackWuJiangEx>>.By(f1, f2));
    }

    protected override void DoInitShow(object[] pars, System.Action onFinished)
    {
        this.onFight = (System.Action<object[]>)pars[0];
        this.backLevel = (int)pars[1];
        // Values of 0 or below become 1, so the level sent to the fight callback is at least 1.
        if (this.backLevel <= 0)
        {
            this.backLevel = 1;
        }

        SingletonBehaviour<HttpWrapper>.instance.AlwaysAttackFormation((resp) =>
       {
           this.formationInfo = resp;

           List<string> formationResources = new List<string>();
           formationResources.Add("ui_item_alwaysattackformationwujiang");

           // Values load only after caching finishes. The cached name matches the PrefabName of
           // the list component.
           SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, this.groupName, null, () =>
           {
               this.LoadValue(resp);
               onFinished();
           }, formationResources.ToArray());
       }, null);
    }

    protected override void DoFightClick()
    {
        if (this.CheckHasFormationWujiang())
        {
            if (this.onFight != null)
            {
                // Sends the four slot names from the fetched formation, then the back level, in
                // that order, as the callback's object array.
                this.onFight(new object[] { this.formationInfo.wuJiang0, this.formationInfo.wuJiang1, this.formationInfo.wuJiang2, this.formationInfo.wuJiang3, this.backLevel });
            }
        }
    }
}
