/*
 * Rank detail screen built on the PVP detail base. DoInitShow takes the PVPInfo and the opponent
 * from pars, caches the base assets under PVPRankDetail, then loads the pvp scene and shows the
 * fight value before signalling completion. DoShow3D adds the opponent's wuJiang models.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class pvprankdetailUIManager : PVPPlayerDetailBaseUIManager
{
    const string groupName = "PVPRankDetail";

    /// <summary>
    /// pars[0] must be a PVPInfo and pars[1] a PlayerBaseInfo. onFinished may be null.
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        pvpInfo = (PVPInfo)pars[0];
        oppInfo = (PlayerBaseInfo)pars[1];
        List<string> resAssets = new List<string>();
        CheckAssets(resAssets);
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate()
        {
            SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightMapTime);
            fight.text = oppInfo.fight.ToString();
            if (onFinished != null)
            {
                onFinished();
            }
        }, resAssets.ToArray());
    }

    protected override void DoShow3D()
    {
        base.DoShow3D();
        LoadWuJiangs(oppInfo.wuJiangs);
    }
}
