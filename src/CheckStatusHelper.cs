/*
 * Static guard checks run before player actions. Each returns true when the action may proceed;
 * otherwise it shows a localized message and returns false, so callers can stop with a plain if.
 * Most messages use the short FloatView popup. The saodangling check instead opens an alert that
 * can lead to a purchase window. Game state is read from HttpWrapper.instance: package items,
 * SysInfo allowances and the player level. The three buy-count checks report two different
 * failures: buying not opened at the current VIP level, or today's allowance used up.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CheckStatusHelper 
{
    /// <summary>
    /// Static readonly, so this holds whatever Localization.instance was when the class was first
    /// initialized.
    /// </summary>
    private static readonly Localization loc = Localization.instance;

    public static PackageItemInfo saodangling
    {
        get
        {
            // Looks the item up again on every read; nothing is cached here.
            return HttpWrapper.instance.GetPackageItem("item_xiaohao_saodangling");
        }
    }

    public static bool SaodanglingEnough
    {
        get
        {
            PackageItemInfo xiaohaoSaodangling = saodangling;
            // A missing item and a count of zero or less both count as not enough.
            if(xiaohaoSaodangling == null || xiaohaoSaodangling.count <= 0 )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// When the item is short, this returns false at once without waiting for the alert. Confirming
    /// the alert opens the buy window with onUpdate as its only parameter, so the caller can react
    /// after a purchase.
    /// </summary>
    public static bool CheckSaodangling(Action onUpdate = null)
    {
        if(!SaodanglingEnough)
        {
            AlertView.instance.ShowAlertView(loc.Get("BuyTitle"), loc.Get("saodanglingnotenough"), 
                loc.Get("cancel"), null, loc.Get("sure"), () =>{
                UIController.instance.uiManager.ShowWindow(
                    UIController.instance.uiManager.gameObject, "ui_win_buysaodangling", new object[]{
                        onUpdate});
            });

            return false;
        }
        return true;
    }

	/// <summary>
	/// Only stages with 3 or more stars pass: 2 is rejected, 3 is accepted.
	/// </summary>
	public static bool CheckThreeStar(int star)
	{
		if(star < 3)
		{
			FloatView.instance.Show(loc.Get("saodangthreestar"), true, 3.0f);
			return false;
		}
		return true;
	}

	/// <summary>
	/// A remaining count of zero or less is rejected.
	/// </summary>
	public static bool CheckLeaveCount(int leaveCount)
	{
		if(leaveCount <= 0)
		{
			FloatView.instance.Show(loc.Get("leavecountnotenough"), true, 3.0f);
			return false;
		}
		return true;
	}

	/// <summary>
	/// buyCount is the number of buys already used. The allowance comes from the current VIP
	/// level's entry, and 0 means buying is not open at this level. In that case the message names
	/// the VIP level of the first entry in buyCountList with a positive allowance, so list order
	/// decides the level shown. Otherwise, with an allowance of 5, buyCount 4 passes and 5 is
	/// rejected.
	/// </summary>
	public static bool CheckPVEBuyCount(int buyCount)
	{
        int count = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.pveGuanQiaCount;
        if (count == 0)
        {
            List<BuyCount> listBC = HttpWrapper.instance.SysInfo.buyCountList;
            int NextVip = listBC.Find((BuyCount b)=>{ return b.pveGuanQiaCount > 0; }).vip;
            string reason = string.Format(loc.Get("buycountnotopen"), loc.Get("ZhuXian"), NextVip);
            FloatView.instance.Show(reason, true, 3.0f);

            return false;
        }
        else if (buyCount >= count)
        {
			FloatView.instance.Show(loc.Get("buycountnotenough"), true, 3.0f);
			return false;
		}
		return true;
	}

    /// <summary>
    /// Same rules as CheckPVEBuyCount, but using the liezhuan allowance and its label.
    /// </summary>
    public static bool CheckLieZhuanBuyCount(int buyCount)
    {
        int count = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.liezhuanGuanQiaCount;
        if (count == 0)
        {
            List<BuyCount> listBC = HttpWrapper.instance.SysInfo.buyCountList;
            int NextVip = listBC.Find((BuyCount b)=>{ return b.liezhuanGuanQiaCount > 0; }).vip;
            string reason = string.Format(loc.Get("buycountnotopen"), loc.Get("LieZhuan"), NextVip);
            FloatView.instance.Show(reason, true, 3.0f);

            return false;
        }
        else if (buyCount >= count)
        {
			FloatView.instance.Show(loc.Get("buycountnotenough"), true, 3.0f);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same rules again for the pvp allowance, but the used-up case shows its own pvp-specific
	/// text.
	/// </summary>
	public static bool CheckPVPBuyCount(int buyCount)
	{        
        int count = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.pvpCount;
        if (count == 0)
        {
            List<BuyCount> listBC = HttpWrapper.instance.SysInfo.buyCountList;
            int NextVip = listBC.Find((BuyCount b)=>{ return b.pvpCount > 0; }).vip;
            string reason = string.Format(loc.Get("buycountnotopen"), loc.Get("LeiTai"), NextVip);
            FloatView.instance.Show(reason, true, 3.0f);

            return false;
        }
        else if (buyCount >= count)
        {
			FloatView.instance.Show(loc.Get("buypvpcountnotenough"), true, 3.0f);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only checks that the list has entries, not what they contain.
	/// </summary>
	public static bool CheckFormationWuJiang(Formation formation)
	{
		if(formation.wuJiangs.Count == 0)
		{
			FloatView.instance.Show(loc.Get("chooseformationwujiang"), true, 3.0f);
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Passes as soon as any slot holds a non-empty id. An empty list, or one that is all null or
	/// empty strings, shows the prompt.
	/// </summary>
	public static bool CheckFormationWuJiang(List<string> wuJiangs)
	{
		foreach(string wujiang in wuJiangs)
		{
			if(!string.IsNullOrEmpty(wujiang))
			{
				return true;
			}
		}
		FloatView.instance.Show(loc.Get("chooseformationwujiang"), true, 3.0f);
		return false;
	}

    public static bool CheckAddSilver()
    {
        int cashcow = HttpWrapper.instance.SysInfo.cashcowLevel;
        // A player below cashcowLevel is rejected, and the message is formatted with the required
        // level.
        if(HttpWrapper.instance.PlayerInfo.Level < cashcow)
        {
            FloatView.instance.Show(string.Format(Localization.instance.Get("cashcowUnlock"), cashcow), true, 3.0f);
            return false;
        }
        return true;
    }

    public static bool CheckRobPower(int robPower)
    {
        if(robPower <= 0)
        {
            FloatView.instance.Show(Localization.instance.Get("hubaorobpowernotenough"), true, 3.0f);
            return false;
        }
        return true;
    }
}
