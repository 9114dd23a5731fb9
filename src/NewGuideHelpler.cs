/*
 * Decides whether an unlock index passes. Index 1 skips the level gate. Any other index needs
 * player level of at least unlockLevel and CurrentLevelId strictly above unLockLevelId. Indexes 15
 * and 18 also check WuJiangBase data.
 */
using System.Collections.Generic;

public class NewGuideHelpler : SingletonScriptable<NewGuideHelpler>, INewGuideHelper
{
	public bool checkUnlock(int index, int unlockLevel, int unLockLevelId)
	{
		PlayerInfo playerInfo = HttpWrapper.instance.PlayerInfo;
		// Strict comparison: with unLockLevelId 5, a CurrentLevelId of 5 fails and 6 passes.
		bool flag = index == 1 || (playerInfo.Level >= unlockLevel && HttpWrapper.instance.CurrentLevelId > unLockLevelId);
		if (!flag)
		{
			return false;
		}
		if (index == 15)
		{
			List<WuJiangBase> summonWuJiangs = HttpWrapper.instance.GetSummonWuJiangs();
			// Only the first summon entry is checked, so soulCount 10 against soulRescruit 10
			// passes, and an empty list fails.
			return summonWuJiangs.Count > 0 && summonWuJiangs[0].soulCount >= summonWuJiangs[0].soulRescruit;
		}
		if (index == 18)
		{
			List<WuJiangBase> allWuJiangs = HttpWrapper.instance.GetAllWuJiangs();
			foreach (WuJiangBase current in allWuJiangs)
			{
				// Any single WuJiangBase at level 20 or higher is enough to pass.
				if (current.level >= 20)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	protected override void OnDestroy()
	{
	}
}
