/*
 * Client-side wrappers for single server commands. Each public method builds an optional request,
 * sends it under a CommandId, and in the response callback copies returned state into shared
 * caches (playerInfo, wuJCache, payCache, alwaysAttackCache, mail, hubao, tongtian, wangzhe and
 * others) before calling the caller's callback. Most methods go through HttpRequest, either the
 * two-type overload directly or the one-type overload at the end, which supplies an empty
 * ServerAccept as the request. Login instead uses Post, which hands the call to the HttpBehaviour
 * singleton and receives an error string. Because each handler shown updates the caches before the
 * callback runs, callers can read fresh cache state inside it. Several battle-end and record
 * commands also set isInited to true.
 */
using UnityEngine;
using com.game.module.http;
using com.game;
using com.game.module.role;
using com.game.module.test;
using com.game.utils;
using com.google.protobuf;
using Pathfinding.Serialization.JsonFx;
using com.game.manager;
using com.game.module.wujiang;
using com.game.module.core;
using com.net;
using com.game.module.effect;
using com.game.module.battle;
using com.game.sound;
using com.game.start;
using com.game.module.scene;
using com.game.data;
using com.game.module.friend;
using com.game.sdk.ssl;
using com.game.module.dianjiang;
using com.game.module.forging;
using com.game.module.mail;
using com.game.module.notice;
using System;
using com.game.module.sign;
using com.game.module.xiaoqiao;
using com.game.module.fairyRealm;
using com.game.module.pvp;
using com.game.module.jueDi;
using com.game.schedule;
using com.game.module.hero;
using com.game.module.soul;
using com.game.module.unity;
using com.game.module.rankReward;
using com.game.sdk;
using com.game.module.HuBao;
using cn.sharesdk.unity3d;
using com.game.module.RegisterCode;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>{

	/// <summary>
	/// Refreshes the player's resources and the one package item the purchase changed, then reports
	/// the server's success flag. The callback is optional and is skipped when null.
	/// </summary>
	public void BuySaodangling(System.Action<bool> onFinished)
	{
		HttpRequest<BuySaodanglingResp>(CommandId.CMD_BUY_SAODANGLING, delegate(BuySaodanglingResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var item = wuJCache.UpdatePackageItem(resp.item);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Claims a pay gift. The response can grant wujiang and package items, so the pay cache,
	/// playerInfo and both wuJCache collections are refreshed before success is reported.
	/// </summary>
	public void GetPayGift(System.Action<bool> onFinished)
	{
		HttpRequest<GetPayGiftResp>(CommandId.CMD_GET_PAY_GIFT, delegate(GetPayGiftResp resp) {
			var giftItemInfo = payCache.UpdatePayGift(resp.gift);
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Builds the start request from the current formation. Every placed wujiang that passes the
	/// level filter is nominated, and if none qualifies, one friend wujiang is borrowed instead.
	/// The raw server response goes to onFinished unchanged, with no cache update here.
	/// </summary>
	public void AlwaysAttackStart(AlwaysAttackInfo info, System.Action<AlwaysAttackStartResp> onFinished)
	{
		var format = wuJCache.formation;
		
		// Only real wujiang entries (isWuJiang) at or above the mode's minimum level count.
		// Example: with minWuJiangLevel 40, placed wujiang at levels 30 and 50 give a list holding
		// only the level-50 one.
		Predicate<WuJiangBase> isQualified = delegate(WuJiangBase wuj) {
			return wuj.isWuJiang && wuj.level >= info.minWuJiangLevel;
		};
		
		var wujiangList = new System.Collections.Generic.List<String>();
		foreach (var pos in format.positions) {
			// Empty formation slots are skipped, and a name not found in wuJCache is dropped
			// rather than sent.
			if (!String.IsNullOrEmpty(pos.wuJiang)) {
				var wujiang = wuJCache.GetWuJiang(pos.wuJiang);
				if (wujiang != null && isQualified(wujiang)) {
					wujiangList.Add(pos.wuJiang);
				}
			}
		}
		
		// Fallback when no formation member qualified: friendCache picks one wujiang from the hero
		// and the current team power. If it returns null, the list stays empty and the request is
		// sent with no nominated wujiang.
		if (wujiangList.Count <= 0) {
			var friendWujiang = friendCache.findOneWuJiang(wuJCache.heroWuJiang, wuJCache.playerInfo.teamPower);
			if (friendWujiang != null) {
				wujiangList.Add(friendWujiang.name);
			}
		}
		
		var req = new AlwaysAttackStartReq();
		
		// All positions, empty ones included, are sent as the formation, whichever names passed
		// the filter.
		req.formationInfo.AddRange(format.positions);
		
		req.alwaysAttackWuJiang.AddRange(wujiangList);
		
		HttpRequest<AlwaysAttackStartReq, AlwaysAttackStartResp>(CommandId.CMD_ALWAYS_ATTACK_START, req, onFinished);
	}
	
	/// <summary>
	/// Reports the end of an always-attack battle. The request wraps the battle-end data that
	/// wuJCache builds from the per-operation stats, the isGameOver flag, corps info, and a power
	/// result computed from this camp's stats and the combined percentage bonuses.
	/// </summary>
	public void BattleEnd(int isGameOver, OperationStat[] stats, System.Action<AlwaysAttackBattleEndResp> onFinished)
	{
		var req = wuJCache.CreateBattleEndReq(stats);
		var request = new AlwaysAttackBattleEndRequestEx();
		request.req = req;
		request.isGameOver = isGameOver;
		
		var camp = wuJCache.camp;
		FillCorpsInfo(request.corpsInfo);
		
		// Each bonus starts from the percent value of the power read from this object and adds the
		// flat power value only when it is positive. Example: attackPercent 10, attackPower 5 and
		// battleModifier.allAttackPowerPercent 3 give 18; with attackPower -2 the result would be
		// 13.
		var power = StatusChecker.GetPower(gameObject);
		var attackPower = power.attackPercent;
		var defensePower = power.defensePercent;
		var hpPower = power.hpPercent;
		if (power.attackPower > 0) { attackPower += power.attackPower; }
		if (power.defensePower > 0) { defensePower += power.defensePower; }
		if (power.hpPower > 0) { hpPower += power.hpPower; }
		
		var allAttackPowerPercent = attackPower + battleModifier.allAttackPowerPercent;
		var allDefensePowerPercent = defensePower + battleModifier.allDefensePowerPercent;
		var allHpPowerPercent = hpPower + battleModifier.allHpPowerPercent;
		// campStats is indexed by the camp read from wuJCache, so that camp must have an entry
		// before this call.
		request.allPowerResult = CalcAllPowerResult(FightManager.campStats[camp], allAttackPowerPercent, allDefensePowerPercent, allHpPowerPercent);
		
		HttpRequest<AlwaysAttackBattleEndRequestEx, AlwaysAttackBattleEndRespEx>(CommandId.CMD_ALWAYS_ATTACK_BATTLE_END, request, delegate(AlwaysAttackBattleEndRespEx resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var alwaysAttackInfo = alwaysAttackCache.UpdateAlwaysAttackInfo(resp.alwaysAttackInfo);
			
			// The response nests the mode's own result in resp; callers receive only this inner
			// object, while the outer wrapper feeds the caches.
			var r = resp.resp;
			alwaysAttackCache.UpdateAlwaysAttackWuJiangs(r.wuJiangs);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			// When the server reports the run as over, the always-attack wujiang just updated are
			// cleared, so the cache ends empty.
			if (resp.resp.isGameOver) {
				alwaysAttackCache.ClearWuJiangs();
			}
			
			isInited = true;
			
			if (onFinished != null) { onFinished(resp.resp); }
		});
	}
	
	public void GetMonthCard(System.Action<MonthCardResp> onFinished)
	{
		// The callback receives payCache.monthCard after the update rather than the raw response.
		HttpRequest<MonthCardResp>(CommandId.CMD_MONTH_CARD, delegate(MonthCardResp resp) {
			var monthCard = payCache.UpdateMonthCard(resp);
			
			if (onFinished != null) { onFinished(payCache.monthCard); }
		});
	}
	
	/// <summary>
	/// Claims the month card reward. The card, player data, wujiang and items are all refreshed
	/// from the same response, which is then passed through whole.
	/// </summary>
	public void RewardMonthCard(System.Action<RewardMonthCardResp> onFinished)
	{
		HttpRequest<RewardMonthCardResp>(CommandId.CMD_REWARD_MONTH_CARD, delegate(RewardMonthCardResp resp) {
			var monthCard = payCache.UpdateMonthCard(resp.monthCard);
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	public void RewardVIPGift(System.Action<RewardVIPGiftResp> onFinished)
	{
		HttpRequest<RewardVIPGiftResp>(CommandId.CMD_REWARD_VIP_GIFT, delegate(RewardVIPGiftResp resp) {
			var vipGift = payCache.UpdateVIPGiftResp(resp.vipGiftResp);
			playerInfo.CopyFrom(resp.playerInfo);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// Claims the first-pay gift and refreshes the gift state, player data, wujiang and items
	/// before passing the whole response on.
	/// </summary>
	public void RewardFirstPayGift(System.Action<RewardFirstPayGiftResp> onFinished)
	{
		HttpRequest<RewardFirstPayGiftResp>(CommandId.CMD_REWARD_FIRST_PAY_GIFT, delegate(RewardFirstPayGiftResp resp) {
			var firstPayGift = payCache.UpdateFirstPayGift(resp.firstPayGift);
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// Sweeps the always-attack mode. Unlike BattleEnd, it does not touch the cached always-attack
	/// wujiang list.
	/// </summary>
	public void AlwaysAttackSaoDang(System.Action<AlwaysAttackSaoDangResp> onFinished)
	{
		HttpRequest<AlwaysAttackSaoDangResp>(CommandId.CMD_ALWAYS_ATTACK_SAODANG, delegate(AlwaysAttackSaoDangResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var alwaysAttackInfo = alwaysAttackCache.UpdateAlwaysAttackInfo(resp.info);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// Restarting refreshes the mode info and clears the cached always-attack wujiang, matching the
	/// game-over path of BattleEnd.
	/// </summary>
	public void AlwaysAttackRestart(System.Action<bool> onFinished)
	{
		HttpRequest<AlwaysAttackRestartResp>(CommandId.CMD_ALWAYS_ATTACK_RESTART, delegate(AlwaysAttackRestartResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var alwaysAttackInfo = alwaysAttackCache.UpdateAlwaysAttackInfo(resp.info);
			alwaysAttackCache.ClearWuJiangs();
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Daily sign-in sends an explicit empty DailyQiandaoReq. The callback gets success plus
	/// whether the player levelled up.
	/// </summary>
	public void DailyQiandao(System.Action<bool, bool> onFinished)
	{
		HttpRequest<DailyQiandaoReq, DailyTaskResp>(CommandId.CMD_DAILY_TASK_QIANDAO, new DailyQiandaoReq(), delegate(DailyTaskResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp.success, resp.levelup); }
		});
	}
	
	/// <summary>
	/// Claims a mail attachment. The mail cache is refreshed only when the response includes a
	/// mail, and the caller gets the numeric status rather than a bool.
	/// </summary>
	public void ClickMailAttachment(PlayerMailInfo mail, System.Action<int> onFinished)
	{
		var req = new ClickMailAttachmentReq();
		req.mail = mail;
		
		HttpRequest<ClickMailAttachmentReq, ClickMailAttachementResp>(CommandId.CMD_CLICK_MAIL_ATTACHMENT, req, delegate (ClickMailAttachementResp resp) {
			
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (resp.mail != null) {
				var detail = mailCache.UpdateMail(resp.mail);
			}
			
			if (onFinished != null) { onFinished(resp.status); }
		});
	}
	
	/// <summary>
	/// Copies every id into the request, so an empty list sends a request with no ids. A null
	/// response leaves the mail cache untouched, but onFinished is still called.
	/// </summary>
	public void DeleteMail(System.Collections.Generic.List<long> mailIds, System.Action onFinished)
	{
		var req = new DeleteMailReq();
		foreach(var mailId in mailIds)
		{
			req.mailId.Add(mailId);
		}
		
		HttpRequest<DeleteMailReq, PlayerMailDetail>(CommandId.CMD_DELETE_MAIL, req, delegate (PlayerMailDetail resp) {
			if (resp != null) 
			{
				var detail = mailCache.UpdateMail(resp);
			}
			
			if (onFinished != null) { onFinished(); }
		});
	}
	
	/// <summary>
	/// Updates the time info from the response before copying player data, then hands the notice to
	/// the caller.
	/// </summary>
	public void GetSysNotice(System.Action<SysNotice> onFinished)
	{
		HttpRequest<SysNoticeEx>(CommandId.CMD_SYS_NOTICE, delegate(SysNoticeEx resp) {
			
			UpdateTimeInfo(resp.time);
			playerInfo.CopyFrom(resp.playerInfo);
			
			if (onFinished != null) { onFinished(resp.notice); }
		});
	}
	
	/// <summary>
	/// Unlike GetSysNotice, the result goes to the onNoticeUpdate handler instead of a per-call
	/// callback, and playerInfo is not touched.
	/// </summary>
	public void UpdateNotice()
	{
		HttpRequest<SysNoticeEx>(CommandId.CMD_UPDATE_NOTICE, delegate(SysNoticeEx resp) {
			UpdateTimeInfo(resp.time);
			if (onNoticeUpdate != null) { onNoticeUpdate(resp.notice); }
		});
	}
	
	/// <summary>
	/// The day is not sent in the request. It is used only to key the local sign cache update made
	/// with the response.
	/// </summary>
	public void Sign(int day, System.Action<bool> onFinished)
	{
		HttpRequest<SignResp>(CommandId.CMD_SIGN, delegate(SignResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var wjInfo = wuJCache.UpdateWuJiangInfo(resp.info);
			var itemInfo = wuJCache.UpdatePackageItem(resp.packageItem);
			
			signCache.UpdateSignInitResp(day, resp);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Level-up grants can include wujiang and items, so both are refreshed before the level-up
	/// info alone is handed back.
	/// </summary>
	public void PlayerLevelUp(System.Action<PlayerLevelUpInfo> onFinished)
	{
		HttpRequest<PlayerLevelupInfoExt>(CommandId.CMD_PLAYER_LEVELUP, delegate(PlayerLevelupInfoExt resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp.levelupInfo); }
		});
	}
	
	/// <summary>
	/// Sends the requested name and type. Only the returned wujiang info is cached, and playerInfo
	/// is not refreshed here.
	/// </summary>
	public void Summon(string name, int type, System.Action<bool> onFinished)
	{
		var req = new SummonReq();
		req.type = type;
		req.name = name;
		
		HttpRequest<SummonReq, SummonResp>(CommandId.CMD_SUMMON, req, delegate(SummonResp resp) {
			
			var wujInfo = wuJCache.UpdateWuJiangInfo(resp.wuJiangBase);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Refreshes both the free-power state and playerInfo before passing the whole response on.
	/// </summary>
	public void GetFreePower(System.Action<GetFreePowerResp> onFinished)
	{
		HttpRequest<GetFreePowerResp>(CommandId.CMD_GET_FREE_POWER, delegate(GetFreePowerResp resp) {
			freePowerInit.CopyFrom(resp.freePowerResp);
			playerInfo.CopyFrom(resp.playerInfo);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// Unpacks the shared battle-end payload nested in the response: player data, wujiang details
	/// and infos, items and the formation, then this mode's stage progress. The caller gets only
	/// the innermost resp.
	/// </summary>
	public void HengSaoBattleEnd(System.Action<BattleEndResp> onFinished)
	{
		HttpRequest<HengSaoBattleEndResp>(CommandId.CMD_HENGSAO_BATTLE_END, delegate(HengSaoBattleEndResp resp) {
			var battleEnd = resp.battleEndResp;
			playerInfo.CopyFrom(battleEnd.playerInfo);
			wuJCache.UpdateWuJiangDetails(battleEnd.wuJiangDetails);
			var wujiangs = wuJCache.UpdateWuJiangs(battleEnd.infos);
			var items = wuJCache.UpdatePackageItems(battleEnd.packageItems);
			wuJCache.formation.CopyFrom(battleEnd.formation);
			hengsaoCache.UpdateDaGuanInfo(resp.daGuanInfo);
			hengsaoCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
			
			isInited = true;
			
			if (onFinished != null) { onFinished(battleEnd.resp); }
		});
	}
	
	/// <summary>
	/// Same unpacking as HengSaoBattleEnd, except that the formation is not copied back into
	/// wuJCache.
	/// </summary>
	public void QunXiongBattleEnd(System.Action<BattleEndResp> onFinished)
	{
		HttpRequest<QunXiongBattleEndResp>(CommandId.CMD_QUNXIONG_BATTLE_END, delegate(QunXiongBattleEndResp resp) {
			var battleEnd = resp.battleEndResp;
			playerInfo.CopyFrom(battleEnd.playerInfo);
			wuJCache.UpdateWuJiangDetails(battleEnd.wuJiangDetails);
			var wujiangs = wuJCache.UpdateWuJiangs(battleEnd.infos);
			var items = wuJCache.UpdatePackageItems(battleEnd.packageItems);
			qunxiongCache.UpdateDaGuanInfo(resp.daGuanInfo);
			qunxiongCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
			
			isInited = true;
			
			if (onFinished != null) { onFinished(battleEnd.resp); }
		});
	}
	
	/// <summary>
	/// The caller receives moWangCache.resp after the update, not the raw response.
	/// </summary>
	public void GetMoWang(System.Action<MoWangResp> onFinished)
	{
		HttpRequest<MoWangResp>(CommandId.CMD_MOWANG, delegate(MoWangResp resp) {
			moWangCache.UpdateMoWangResp(resp);
			
			if (onFinished != null) { onFinished(moWangCache.resp); }
		});
	}
	
	/// <summary>
	/// Refreshes the cached mode state from the nested response and sets isInited; playerInfo is
	/// not refreshed here.
	/// </summary>
	public void MoWangBattleEnd(System.Action<MoWangBattleEndResp> onFinished)
	{
		HttpRequest<MoWangBattleEndResp>(CommandId.CMD_MOWANG_BATTLE_END, delegate(MoWangBattleEndResp resp) {
			moWangCache.UpdateMoWangResp(resp.moWangResp);
			
			isInited = true;
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	public void MoWangBuff(System.Action<bool> onFinished)
	{
		HttpRequest<MoWangBuffResp>(CommandId.CMD_MOWANG_BUFF, delegate(MoWangBuffResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			moWangCache.UpdateMoWangResp(resp.moWangResp);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Clearing before the update leaves the fight soul cache holding exactly the soul items in
	/// this response.
	/// </summary>
	public void EquipFightSoul(System.Action<bool> onFinished)
	{
		HttpRequest<EquipFightSoulResp>(CommandId.CMD_EQUIP_FIGHT_SOUL, delegate(EquipFightSoulResp resp) {
			var wujiang = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
			fightSoulCache.clear();
			fightSoulCache.UpdateFightSouls(resp.soulItems);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Consumed souls are removed from the cache one id at a time. The callback gets success and
	/// whether the wujiang levelled up.
	/// </summary>
	public void EatFightSoul(System.Action<bool, bool> onFinished)
	{
		HttpRequest<EatFightSoulResp>(CommandId.CMD_EAT_FIGHT_SOUL, delegate(EatFightSoulResp resp) {
			var wujiang = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
			foreach (var soulId in resp.removedSoulIds) {
				fightSoulCache.removeFightSoul(soulId);
			}
			
			if (onFinished != null) { onFinished(resp.success, resp.isLevelup); }
		});
	}
	
	/// <summary>
	/// Adds the newly equipped souls before removing the ids the server reports as removed.
	/// </summary>
	public void EquipFightSoulOne(System.Action<bool> onFinished)
	{
		HttpRequest<EquipFightSoulOneResp>(CommandId.CMD_EQUIP_FIGHT_SOUL_ONE, delegate(EquipFightSoulOneResp resp) {
			var wujiang = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
			fightSoulCache.UpdateFightSouls(resp.addedSoulItems);
			foreach (var soulId in resp.removedSoulIds) {
				fightSoulCache.removeFightSoul(soulId);
			}
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// The caller receives huBaoCache.resp after the update, not the raw response.
	/// </summary>
	public void GetHuBao(System.Action<HuBaoResp> onFinished)
	{
		HttpRequest<HuBaoResp>(CommandId.CMD_HUBAO, delegate(HuBaoResp resp) {
			huBaoCache.UpdateHuBaoResp(resp);
			
			if (onFinished != null) { onFinished(huBaoCache.resp); }
		});
	}
	
	public void EndHuSong(System.Action<bool> onFinished)
	{
		HttpRequest<EndHuSongResp>(CommandId.CMD_END_HUSONG, delegate(EndHuSongResp resp) {
			huBaoCache.UpdateHuBaoItem(resp.item);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Refreshes the single hubao item, player data and the one granted package item.
	/// </summary>
	public void GetHuBaoReward(System.Action<HuBaoRewardResp> onFinished)
	{
		HttpRequest<HuBaoRewardResp>(CommandId.CMD_HUBAO_REWARD, delegate(HuBaoRewardResp resp) {
			huBaoCache.UpdateHuBaoItem(resp.item);
			playerInfo.CopyFrom(resp.playerInfo);
			var item = wuJCache.UpdatePackageItem(resp.packageItem);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// huBaoCache.resp is dereferenced directly, so a hubao response must already be cached before
	/// a search. Only the search cost field is overwritten.
	/// </summary>
	public void HuBaoSearch(System.Action<HuBaoSearchResp> onFinished)
	{
		HttpRequest<HuBaoSearchResp>(CommandId.CMD_HUBAO_SEARCH, delegate(HuBaoSearchResp resp) {
			huBaoCache.resp.searchMoney = resp.searchMoney;
			playerInfo.CopyFrom(resp.playerInfo);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	public void HuBaoBattleEnd(System.Action<HuBaoBattleEndResp> onFinished)
	{
		HttpRequest<HuBaoBattleEndResp>(CommandId.CMD_HUBAO_BATTLE_END, delegate(HuBaoBattleEndResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			huBaoCache.UpdateHuBaoResp(resp.resp);
			
			isInited = true;
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// Sets isInited and passes the record through without caching it.
	/// </summary>
	public void GetRobRecord(System.Action<RobRecordResp> onFinished)
	{
		HttpRequest<RobRecordResp>(CommandId.CMD_ROB_RECORD, delegate(RobRecordResp resp) {
			isInited = true;
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	public void TongTianReset(System.Action onFinished)
	{
		HttpRequest<TongTianResetResp>(CommandId.CMD_TONGTIAN_RESET, delegate(TongTianResetResp resp) {
			tongTianCache.UpdateTongTianInfo(resp.info);
			
			if (onFinished != null) { onFinished(); }
		});
	}
	
	/// <summary>
	/// Updates the tower info, floors and fight souls. When the response marks the run as over, it
	/// also clears the cached battle info.
	/// </summary>
	public void TongTianBattleEnd(System.Action<TongTianBattleEndRespEx> onFinished)
	{
		HttpRequest<TongTianBattleEndRespEx>(CommandId.CMD_TONGTIAN_BATTLE_END, delegate(TongTianBattleEndRespEx resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			tongTianCache.UpdateTongTianInfo(resp.info);
			tongTianCache.UpdateFloorItems(resp.floors);
			fightSoulCache.UpdateFightSouls(resp.fightSoulItems);
			
			if (resp.resp.isGameOver) {
				tongTianCache.clearBattleInfo();
			}
			
			isInited = true;
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	public void TongTianSaoDang(System.Action<TongTianSaoDangResp> onFinished)
	{
		HttpRequest<TongTianSaoDangResp>(CommandId.CMD_TONGTIAN_SAODANG, delegate(TongTianSaoDangResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			tongTianCache.UpdateTongTianInfo(resp.info);
			fightSoulCache.UpdateFightSouls(resp.fightSoulItems);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// The cache takes the caller's formations, and only after the server reports success.
	/// onFinished must not be null here and in the WangZhe and rank methods below, since they call
	/// it without a check.
	/// </summary>
	public void WangZheChangeFormation(System.Collections.Generic.List<Formation> formations, System.Action<bool> onFinished)
	{
		var req = new WangZheChangeFormationReq();
		req.formations.AddRange(formations);
		
		HttpRequest<WangZheChangeFormationReq, WangZheChangeFormationResp>(CommandId.CMD_WANGZHE_CHANGE_FORMATION, req, delegate(WangZheChangeFormationResp resp) {
			if (resp.success) {
				wangZheCache.UpdateFormation(formations);
			}
			
			onFinished(resp.success);
		});
	}
	
	/// <summary>
	/// Caches the rank and forwards the same number.
	/// </summary>
	public void GetWangZheRank(System.Action<int> onFinished)
	{
		HttpRequest<WangZheRank>(CommandId.CMD_WANGZHE_RANK, delegate(WangZheRank resp) {
			wangZheCache.UpdateRank(resp.rank);
			
			onFinished(resp.rank);
		});
	}
	
	public void BuyWangZhe(System.Action<bool> onFinished)
	{
		HttpRequest<BuyWangZheResp>(CommandId.CMD_BUY_WANGZHE, delegate(BuyWangZheResp resp) {
			wangZheCache.UpdateInfo(resp.wangZheInfo);
			playerInfo.CopyFrom(resp.playerInfo);
			
			onFinished(resp.success);
		});
	}
	
	/// <summary>
	/// Formations are sent only when changed is true. In that case the cache is updated with them
	/// whatever the response says.
	/// </summary>
	public void SelectWangZheOpp(bool changed, System.Collections.Generic.List<Formation> formations, System.Action<SelectWangZheOppResp> onFinished)
	{
		var req = new SelectWangZheOppReq();
		if (changed) {
			req.formations.AddRange(formations);
		}
		
		HttpRequest<SelectWangZheOppReq, SelectWangZheOppResp>(CommandId.CMD_SELECT_WANGZHE_OPP, req, delegate(SelectWangZheOppResp resp) {
			if (changed) {
				wangZheCache.UpdateFormation(formations);
			}
			
			onFinished(resp);
		});
	}
	
	/// <summary>
	/// Passes the response straight through with no cache update.
	/// </summary>
	public void WangZheBattle(System.Action<WangZheBattleResp> onFinished)
	{
		HttpRequest<WangZheBattleResp>(CommandId.CMD_WANGZHE_BATTLE, delegate(WangZheBattleResp resp) {
			onFinished(resp);
		});
	}
	
	public void WangZheBattleEnd(System.Action<WangZheBattleEndResp> onFinished)
	{
		HttpRequest<WangZheBattleEndResp>(CommandId.CMD_WANGZHE_BATTLE_END, delegate(WangZheBattleEndResp resp) {
			wangZheCache.UpdateInfo(resp.wangZheInfo);
			
			onFinished(resp);
		});
	}
	
	public void GetRankInfos(System.Action<RankInfos> onFinished)
	{
		HttpRequest<RankInfos>(CommandId.CMD_RANK_INFOS, delegate(RankInfos resp) {
			onFinished(resp);
		});
	}
	
	/// <summary>
	/// A null formation leaves pvpCache unchanged; onFinished is optional.
	/// </summary>
	public void GetPvpFormation(System.Action onFinished)
	{
		HttpRequest<Formation>(CommandId.CMD_PVP_FORMATION, delegate(Formation resp) {
			if (resp != null) {
				pvpCache.UpdateFormation(resp);
			}
			
			if (onFinished != null) { onFinished(); }
		});
	}
	
	public void RewardVIPLevelGift(System.Action<bool> onFinished)
	{
		HttpRequest<RewardVIPLevelGiftResp>(CommandId.CMD_REWARD_VIP_LEVEL_GIFT, delegate(RewardVIPLevelGiftResp resp) {
			payCache.UpdateVIPLevelGiftItem(resp.item);
			playerInfo.CopyFrom(resp.playerInfo);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Claims a stage chest by name, then refreshes the stage detail, player data, items and
	/// wujiang from the response.
	/// </summary>
	public void GetDaguanReward(string daguanName, System.Action<bool> onFinished)
	{
		var req = new GetDaguanRewardReq();
		req.daguanName = daguanName;
		
		HttpRequest<GetDaguanRewardReq, GetDaguanRewardResp>(CommandId.CMD_GET_DAGUAN_REWARD, req, delegate(GetDaguanRewardResp resp) {
			var daguan = pveCache.UpdateDaGuanDetailInfo(resp.daguan);
			playerInfo.CopyFrom(resp.playerInfo);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);

			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Stores the new reward status on rewardWuJiangInit and caches the granted wujiang info.
	/// </summary>
	public void RewardWuJiang(System.Action<bool> onFinished)
	{
		HttpRequest<RewardWuJiangResp>(CommandId.CMD_REWARD_WUJIANG, delegate(RewardWuJiangResp resp) {
			rewardWuJiangInit.rewardWuJiangStatus = resp.rewardWuJiangStatus;
			var wuJ = wuJCache.UpdateWuJiangInfo(resp.info);
			
			if (onFinished != null) { onFinished(resp.success); }
		});
	}
	
	/// <summary>
	/// Login bypasses HttpRequest and uses Post, so it handles the error string itself. onFinished
	/// runs only when error is null; otherwise ShowError receives the error and the optional
	/// onError.
	/// </summary>
	public void LoginGame(string deviceIdParam, System.Action<UserLoginResponse> onFinished, System.Action onError = null)
	{
		var req = new UserLoginRequest();
		
		req.deviceId = deviceIdParam;
		
		Post<UserLoginRequest, UserLoginResponse>(CommandId.CMD_LOGIN, req, delegate(string error, UserLoginResponse resp) {
			if (error == null) {
				if (onFinished != null) { onFinished(resp); }
			} else {
				ShowError(error, onError, false);
			}
			
		});
	}
	
	/// <summary>
	/// Redeems a gift code and refreshes player data, wujiang and items before passing the whole
	/// response on.
	/// </summary>
	public void GetGiftCode(string code, System.Action<GiftCodeResp> onFinished)
	{
		var req = new GiftCodeReq();
		req.code = code;
		
		HttpRequest<GiftCodeReq, GiftCodeResp>(CommandId.CMD_GET_GIFT, req, delegate(GiftCodeResp resp) {
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}
	
	/// <summary>
	/// Refreshes the growth fund state and playerInfo, then forwards the response.
	/// </summary>
	public void GetGrowthFund(System.Action<RewardGrowthFundResp> onFinished)
	{
		HttpRequest<RewardGrowthFundResp>(CommandId.CMD_REWARD_GROWTH_FUND, delegate(RewardGrowthFundResp resp) {
			payCache.UpdateGrowthFund(resp.resp);
			playerInfo.CopyFrom(resp.playerInfo);
			
			if (onFinished != null) { onFinished(resp); }
		});
	}

	// 无请求参数的命令
	void HttpRequest<RespT>(string cmd, System.Action<RespT> onFinished)
	{
		// Sends an empty ServerAccept so that commands with no parameters share the two-type
		// HttpRequest path.
		HttpRequest<ServerAccept, RespT>(cmd, new ServerAccept(), onFinished);
	}

	// 回复不带 ObjPackage
	void Post<ReqT, RespT>(string cmd, ReqT req, OnServerResponse<RespT> onResponse)
	{
		// Forwards to the HttpBehaviour singleton. The handler gets an error string alongside the
		// response, as LoginGame shows.
		SingletonBehaviour<HttpBehaviour>.instance.Request<ReqT, RespT>(cmd, req, onResponse);
	}
}
