/*
 * Wraps the game's server calls and cache reads behind one partial HttpWrapper singleton. Most
 * request methods fill a request object, send it by endpoint name through HttpRequest, merge the
 * reply into shared state (playerInfo and the wuJCache, pveCache, hengsaoCache, qunxiongCache,
 * pvpCache, payCache, alwaysAttackCache and fightSoulCache caches) and then pass part of the reply
 * to the caller. Other methods answer from those caches with no request, and several detail
 * lookups query the server only on a cache miss and then read the cache again. StartLevel clears
 * isInited, and the battle-end handlers set it again. Payment runs pay, then OnPayBack,
 * DoOnPayBack, DoCheckOrder and DoTakeOrder, with isCheckOrder and isTakeOrder keeping order
 * checks from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using JsonFx.Json;
using UnityEngine;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper> {
	#region 连连看活动
	/// <summary>
	/// 烈传扫荡
	/// </summary>
	/// <param name="wujiangName">扫荡的武将名称</param>
	/// <param name="xiaoguanID">扫荡的小关ID</param>
	/// <param name="count">扫荡次数上限</param>
	/// <param name="onFinished">有奖励的回调</param>
	/// <param name="onError">无奖励的回调</param>
	public void LieZhuanSaoDang(string wujiangName, int xiaoguanID, int count, Action<BattleEndResp> onFinished, Action onError = null) {
		// Sweeps a LieZhuan stage up to count times. The reply carries a LieZhuan item plus a full
		// battle-end block, and each part is merged into its cache before onFinished gets only the
		// inner battle result. onError goes straight to HttpRequest, and with three true flags.
		LieZhuanSaoDangReq req = new LieZhuanSaoDangReq();
		req.wuJiangName = wujiangName;
		req.xiaoguanId = xiaoguanID;
		req.count = count;
		HttpRequest<LieZhuanSaoDangReq, LieZhuanBattleResp>("LieZhuanSaoDang", req, resp => {
			// Server player state is merged into playerInfo first, so anything that runs inside
			// the cache updates below already sees the new values.
			playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
			LieZhuanItem lieZhuanItem = wuJCache.UpdateLieZhuanItem(resp.lieZhuan);
			wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
			List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
			List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
			if (onFinished != null) {
				onFinished.Invoke(resp.battleEndResp.resp);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// 横扫扫荡
	/// </summary>
	/// <param name="daguanID">扫荡的大关ID</param>
	/// <param name="xiaoguanID">扫荡的小关ID</param>
	/// <param name="count">扫荡次数上限</param>
	/// <param name="onFinished">有奖励的回调</param>
	/// <param name="onError">无奖励的回调</param>
	public void HengSaoSaoDang(int daguanID, int xiaoguanID, int count, Action<BattleEndResp> onFinished, Action onError = null) {
		// Follows the same pattern as LieZhuanSaoDang, but the stage progress is written to
		// hengsaoCache as small-stage and big-stage info instead of to a LieZhuan item.
		HengSaoSaoDangReq req = new HengSaoSaoDangReq();
		req.daguanID = daguanID;
		req.xiaoguanID = xiaoguanID;
		req.count = count;
		HttpRequest<HengSaoSaoDangReq, HengSaoBattleEndResp>("HengSaoSaoDang", req, resp => {
			playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
			hengsaoCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
			hengsaoCache.UpdateDaGuanInfo(resp.daGuanInfo);
			wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
			List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
			List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
			if (onFinished != null) {
				onFinished.Invoke(resp.battleEndResp.resp);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// 群雄扫荡
	/// </summary>
	/// <param name="daguanID">扫荡的大关ID</param>
	/// <param name="xiaoguanID">扫荡的小关ID</param>
	/// <param name="count">扫荡次数上限</param>
	/// <param name="onFinished">有奖励的回调</param>
	/// <param name="onError">无奖励的回调</param>
	public void QunXiongSaoDang(int daguanID, int xiaoguanID, int count, Action<BattleEndResp> onFinished, Action onError = null) {
		// Same flow as HengSaoSaoDang, with the stage progress going to qunxiongCache.
		QunXiongSaoDangReq req = new QunXiongSaoDangReq();
		req.daguanID = daguanID;
		req.xiaoguanID = xiaoguanID;
		req.count = count;
		HttpRequest<QunXiongSaoDangReq, QunXiongBattleEndResp>("QunXiongSaoDang", req, resp => {
			playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
			qunxiongCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
			qunxiongCache.UpdateDaGuanInfo(resp.daGuanInfo);
			wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
			List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
			List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
			if (onFinished != null) {
				onFinished.Invoke(resp.battleEndResp.resp);
			}
		}, onError, true, true, true);
	}
	#endregion
	#region 获取活动缓存
	/// <summary>
	/// 获取pve扫荡信息
	/// </summary>
	/// <param name="xiaoguanID"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void GetPVESaoDangInfo(int daguanID, int xiaoguanID, Action<XiaoGuan> onFinished, Action onError = null) {
		// The cache is checked first. On a miss the whole big-stage detail is requested, put into
		// pveCache, and the small stage is read from the cache again.
		XiaoGuan item = pveCache.GetXiaoGuan(daguanID, xiaoguanID);
		// A null cache result is what triggers the network load.
		if (item == null) {
			DaGuanDetailReq req = new DaGuanDetailReq();
			req.daguanID = daguanID;
			HttpRequest<DaGuanDetailReq, DaGuanDetail>("LoadPVEDaGuanDetail", req, resp => {
				pveCache.UpdateDaGuanDetail(resp);
				// The stage is read again after the whole big stage is merged. If the detail still
				// holds no such small stage, onFinished gets whatever this lookup returns, which
				// may be null.
				item = pveCache.GetXiaoGuan(daguanID, xiaoguanID);
				if (onFinished != null) {
					onFinished.Invoke(item);
				}
			}, onError, true, true, true, true);
		} else {
			// A cache hit answers synchronously, before GetPVESaoDangInfo returns, while a miss
			// answers later from the HTTP callback. Callers must handle both timings.
			onFinished.Invoke(item);
		}
	}
	/// <summary>
	/// 获取烈传扫荡详情
	/// </summary>
	/// <param name="wujiangName"></param>
	/// <param name="xiaoguanID"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void GetLieZhuanSaoDangInfo(string wujiangName, int xiaoguanID, Action<LieZhuanXiaoGuan> onFinished, Action onError = null) {
		// Cache-first lookup of one hero's LieZhuan data. On a hit, the callback runs at once with
		// the matching small stage.
		LieZhuanItem lieZhuanItem = this.wuJCache.FindLieZhuanItem(wujiangName);
		if (lieZhuanItem != null) {
			if (onFinished != null) {
				onFinished.Invoke(lieZhuanItem.FindXiaoGuan(xiaoguanID));
			}
		} else {
			LieZhuanReq req = new LieZhuanReq();
			req.wuJiangName = wujiangName;
			// The lambda ignores resp and reads wuJCache again. The LieZhuanDetail reply therefore
			// has to be in wuJCache by the time this runs, because nothing in this method stores
			// it.
			HttpRequest<LieZhuanReq, LieZhuanItem>("LieZhuanDetail", req, resp => {
				lieZhuanItem = this.wuJCache.FindLieZhuanItem(wujiangName);
				if (onFinished != null) {
					onFinished.Invoke(lieZhuanItem.FindXiaoGuan(xiaoguanID));
				}
			}, onError, true, true, true, true);
		}
	}

	/// <summary>
	/// 获取横扫大关缓存
	/// </summary>
	/// <param name="daguanID"></param>
	/// <returns></returns>
	public HengSaoDaGuanInfo GetHengSaoDaGuanInfo(int daguanID) {
		// Reads only hengsaoCache and sends nothing, so the result is whatever earlier replies
		// such as HengSaoSaoDang's left there.
		return this.hengsaoCache.FindDaGuanInfo(daguanID);
	}

	/// <summary>
	/// 获取横扫小关缓存
	/// </summary>
	/// <param name="daguanID"></param>
	/// <returns></returns>
	public HengSaoXiaoGuanInfo GetHengSaoXiaoGuanInfo(int daguanID, int xiaoguanID) {
		return this.hengsaoCache.FindXiaoGuanInfo(daguanID, xiaoguanID);
	}

	/// <summary>
	/// 获取群雄大关缓存
	/// </summary>
	/// <param name="daguanID"></param>
	/// <returns></returns>
	public QunXiongDaGuanInfo GetQunXiongDaGuanInfo(int daguanID) {
		// Reads only qunxiongCache. It is current only as far as the last QunXiongSaoDang or other
		// cache update.
		return this.qunxiongCache.FindDaGuanInfo(daguanID);
	}

	/// <summary>
	/// 获取群雄小关缓存
	/// </summary>
	/// <param name="daguanID"></param>
	/// <returns></returns>
	public QunXiongXiaoGuanInfo GetQunXiongXiaoGuanInfo(int daguanID, int xiaoguanID) {
		return this.qunxiongCache.FindXiaoGuanInfo(daguanID, xiaoguanID);
	}
	#endregion

	#region PVE
	/// <summary>
	/// 购买pve下场次数
	/// </summary>
	/// <param name="daguanID"></param>
	/// <param name="xiaoguanID"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void BuyPVECount(int daguanID, int xiaoguanID, Action<bool> onFinished, Action onError = null) {
		// Buys more PVE attempts for one small stage. The caller gets only the success flag and
		// reads the new attempt count from pveCache.
		BuyPVECountReq req = new BuyPVECountReq();
		req.daguanID = daguanID;
		req.xiaoguanID = xiaoguanID;
		HttpRequest<BuyPVECountReq, BuyPVECountResp>("BuyPVECount", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			// resp.xiaoGuan is replaced with the object UpdateXiaoGuan returns, so anything later
			// reading the reply sees the cached entry.
			resp.xiaoGuan = pveCache.UpdateXiaoGuan(resp.xiaoGuan);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 引导相关
	/// <summary>
	/// 获取当前用户引导步骤
	/// </summary>
	/// <param name="req"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void CheckGuide(GuideListPB req, Action<GuideListPB> onFinished, Action onError = null) {
		// Calls HttpBehaviour directly with an (err, resp) callback instead of using HttpRequest.
		// A transport error and a null reply both end in onError, and onFinished runs only with a
		// non-null guide list.
		SingletonBehaviour<HttpBehaviour>.instance.Request<GuideListPB, GuideListPB>("CheckGuide", req, (err, resp) => {
			if (err != null) {
				if (onError != null) {
					onError.Invoke();
				}
				return;
			}
			if (resp != null) {
				if (onFinished != null) {
					onFinished.Invoke(resp);
				}
			} else if (onError != null) {
				onError.Invoke();
			}
		}, true, true, true, true, false, false);
	}

	/// <summary>
	/// 设置阵法
	/// </summary>
	/// <param name="wuJiang1"></param>
	/// <param name="wuJiang2"></param>
	/// <param name="wuJiang3"></param>
	/// <param name="wuJiang4"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void ChangeFormation(string wuJiang1, string wuJiang2, string wuJiang3, string wuJiang4, Action onFinished, Action onError = null) {
		ChangeFormationReq req = new ChangeFormationReq();
		req.wuJiang1 = wuJiang1;
		req.wuJiang2 = wuJiang2;
		req.wuJiang3 = wuJiang3;
		req.wuJiang4 = wuJiang4;
		// The server returns the resulting formation, and it is stored in wuJCache. onFinished
		// gets no data, so callers read the new formation from the cache.
		HttpRequest<ChangeFormationReq, Formation>("ChangeFormation", req, resp => {
			wuJCache.UpdateFormation(resp);
			if (onFinished != null) {
				onFinished.Invoke();
			}
		}, onError, true, true, true, true);
	}

	/// <summary>
	/// 引导步骤通知服务器
	/// </summary>
	public void GuideStepFinished(GuideListPB list) {
		// The reply is merged into the caches by OnGuideStepFinish.
		SingletonBehaviour<HttpBehaviour>.instance.Request<GuideListPB, GuideStepFinishResp>("GuideStepFinished", list, OnGuideStepFinish, true, true, false, false, false, false);
	}
	#endregion

	#region 场景管理器
	/// <summary>
	/// 跳转场景前的设置
	/// </summary>
	/// <param name="url"></param>
	/// <param name="request"></param>
	public void StartLevel<T>(string url, T request) {
		// isInited is cleared before the level switch. Only a successful PVPBattleEnd,
		// LieZhuanBattleEnd or AlwaysAttackBattleEnd in this file sets it true again.
		this.isInited = false;
		SingletonBehaviour<LevelBehaviour>.instance.StartLevel<T>(url, request);
	}
	#endregion

	#region 掉落引导
	/// <summary>
	/// 查看掉落物的获取情况
	/// </summary>
	/// <param name="itemName"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void DropGuide(string itemName, Action<DropGuideResp> onFinished, Action onError = null) {
		DropGuideReq req = new DropGuideReq();
		req.itemName = itemName;
		// onFinished is passed to HttpRequest unchanged, so the drop info reaches the caller
		// without touching any cache.
		HttpRequest<DropGuideReq, DropGuideResp>("DropGuide", req, onFinished, onError, true, true, true, true);
	}
	#endregion

	#region 竞技场相关
	/// <summary>
	/// 竞技场基本信息
	/// </summary>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void GetPVPInfo(Action<PVPInfo> onFinished, Action onError = null) {
		PVPReq req = new PVPReq();
		// The player id comes from the cached playerInfo, so player data must be loaded before
		// this call. The PVP info is handed on without being written to pvpCache.
		req.playerId = this.playerInfo.playerId;
		HttpRequest<PVPReq, PVPInfo>("GetPVPInfo", req, resp => {
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// 入口时拉取对手信息
	/// </summary>
	/// <param name="start"></param>
	/// <param name="count"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void InitPVPLadder(int start, int count, Action<PVPInitResp> onFinished, Action onError = null) {
		// Asks for a window of the ladder, for example start 0 and count 10. The reply goes
		// unchanged to onFinished.
		PVPInitReq req = new PVPInitReq();
		req.start = start;
		req.count = count;
		HttpRequest<PVPInitReq, PVPInitResp>("InitPVPLadder", req, onFinished, onError, true, true, true, true);
	}
	#endregion

	#region 背包
	/// <summary>
	/// Builds a package entry for a hero's souls. The id is "soul_" plus the hero name, so a hero
	/// named Zhao becomes "soul_Zhao". count is the soul count and price is the hero's price.
	/// </summary>
	public PackageItemInfo transSoulToPackageItem(WuJiangBase wuJiang) {
		PackageItemInfo _baseItem = new PackageItemInfo();
		_baseItem.itemId = "soul_" + wuJiang.name;
		_baseItem.count = wuJiang.soulCount;
		_baseItem.itemType = ItemType.ITEM_SOUL;

		_baseItem.price = wuJiang.price;
		return _baseItem;
	}

	/// <summary>
	/// Builds the package list locally, with no request, so onError is never called. Cached package
	/// items are combined with one soul entry for each hero whose souls are still below the
	/// exchange count.
	/// </summary>
	public void listPackageItems(Action<PackagePlayerItems> onFinished, Action onError = null) {
		PackagePlayerItems items = new PackagePlayerItems();
		items.items = GetPackageItems(null);
		List<WuJiangBase> wujs = this.wuJCache.FindWuJiangs(wuJiang => {
			// For example, with soulCount 30 and exchangeToWuJiangCount 80 the souls are listed,
			// while 80 of 80 leaves that hero out.
			return wuJiang.soulCount < wuJiang.exchangeToWuJiangCount;   //武将碎片对应武将还没有合成
		});
		wujs.ForEach(p => {
			items.items.Add(transSoulToPackageItem(p));
		});
		if (onFinished != null) {
			onFinished.Invoke(items);
		}
	}

	/// <summary>
	/// Using an item can change player stats, package items and heroes, so all three are merged
	/// from the reply before the success flag is reported.
	/// </summary>
	public void useItem(string itemId, int count, Action<bool> onFinished, Action onError = null) {
		PackageUseItem req = new PackageUseItem();
		req.itemId = itemId;
		req.useCount = count;
		HttpRequest<PackageUseItem, PackageResp>("useItem", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			List<PackageItemInfo> temp = wuJCache.UpdatePackageItems(resp.items);
			List<WuJiangBase> wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// Sells count units of one item. The gold and stock change come back as player info plus
	/// updated items and heroes.
	/// </summary>
	public void sellItem(string itemId, int count, Action<bool> onFinished, Action onError = null) {
		PackageSellItem req = new PackageSellItem();
		req.itemId = itemId;
		req.sellCount = count;
		HttpRequest<PackageSellItem, PackageResp>("sellItem", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			List<PackageItemInfo> temp = wuJCache.UpdatePackageItems(resp.items);
			List<WuJiangBase> wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// Batch form of sellItem. The caller builds the whole PackageSellItems request, and the reply
	/// is merged the same way.
	/// </summary>
	public void sellItems(PackageSellItems req, Action<bool> onFinished, Action onError = null) {
		HttpRequest<PackageSellItems, PackageResp>("sellItems", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			List<PackageItemInfo> temp = wuJCache.UpdatePackageItems(resp.items);
			List<WuJiangBase> wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 商店
	/// <summary>
	/// 初始化商店
	/// </summary>
	/// <param name="typeId"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void InitStore(string typeId, Action<StoreResp> onFinished, Action onError = null) {
		StoreReq req = new StoreReq();
		req.typeId = typeId;
		// The full store reply is cached in wuJCache before it is handed to the caller.
		HttpRequest<StoreReq, StoreResp>("InitStore", req, resp => {
			wuJCache.UpdateStoreResp(resp);
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// 刷新金币商店
	/// </summary>
	/// <param name="typeId"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void RefreshStore(string typeId, Action<StoreRefreshResp> onFinished, Action onError = null) {
		StoreReq req = new StoreReq();
		req.typeId = typeId;
		// A refresh reply wraps a StoreResp, and only that inner part is written to the cache. The
		// caller still gets the whole refresh reply.
		HttpRequest<StoreReq, StoreRefreshResp>("RefreshStore", req, resp => {
			wuJCache.UpdateStoreResp(resp.storeResp);
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}

	/// <summary>
	/// Filters the cached refresh items by type id. FindAll returns a new list, which is empty when
	/// no entry matches.
	/// </summary>
	public List<StoreRefreshItem> GetStoreRefreshItemList(string typeId) {
		return this.wuJCache.storeRefreshItems.FindAll(p => {
			return p.typeId == typeId;
		});
	}

	/// <summary>
	/// 购买商店物品
	/// </summary>
	/// <param name="id"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void buyStoreItem(int id, int count, Action<bool> onFinished, Action onError = null) {
		// Buying can yield a package item, hero info, a store item and a fight soul. All four are
		// pushed into their caches before the success flag is reported.
		StoreBuyItemReq req = new StoreBuyItemReq();
		req.id = id;
		HttpRequest<StoreBuyItemReq, StoreBuyItemResp>("buyStoreItem", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			PackageItemInfo temp = wuJCache.UpdatePackageItem(resp.item);
			WuJiangBase temp1 = wuJCache.UpdateWuJiangInfo(resp.info);
			StoreItem temp2 = wuJCache.UpdateStoreItem(resp.storeItem);
			fightSoulCache.UpdateFightSoul(resp.fightSoulItem);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 聊天
	/// <summary>
	/// 根据武将的好感值获取兑换的头像框
	/// </summary>
	/// <param name="req"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void getChatHeads(ServerAccept req, Action<ChatHeadsInfo> onFinished, Action onError = null) {
		// Builds the head list locally from heroes with non-zero loyalty, and sends no request.
		// Each hero's loyalty becomes the head's level, and every included head is unlocked.
		ChatHeadsInfo chatHeadsInfo = new ChatHeadsInfo();

		// The sort runs before GetAllWuJiangs, so the list order, and with it the head order,
		// follows this sort.
		this.wuJCache.Sort(false); // 按首字母排列武将
		List<WuJiangBase> wujs = GetAllWuJiangs();

		wujs.ForEach(p => {
			if (p.loyalty != 0) {
				ChatHeadInfo chatHeadInfo = new ChatHeadInfo();
				chatHeadInfo.name = p.name;
				chatHeadInfo.recvName = p.name;
				// An empty groupImage falls back to the hero's icon for the sprite.
				if (p.groupImage != string.Empty) {
					chatHeadInfo.sprite = p.groupImage;
				} else {
					chatHeadInfo.sprite = p.icon;
				}
				chatHeadInfo.level = p.loyalty;
				chatHeadInfo.locked = false;
				chatHeadsInfo.headInfoList.Add(chatHeadInfo);
				// The chat window lists the heads by these ids.
				chatHeadsInfo.wujiangIds.Add(p.name);
			}
		});
        if (onFinished != null)
        {
            onFinished.Invoke(chatHeadsInfo);
        }
	}

	/// <summary>
	/// 点击图标组，切换图标
	/// </summary>
	/// <param name="req"></param>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void chooseChatHead(ServerAccept2 req, Action<ChatInfo> onFinished, Action onError = null) {
		// The server returns the updated chat info, which is passed on without any cache update.
		HttpRequest<ServerAccept2, ChatInfo>("chooseChatHead", req, resp => {
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 竞技场
	/// <summary>
	/// Requests count opponents. The reply goes straight to onFinished.
	/// </summary>
	public void CheckOpponent(int count, Action<PVPOppResp> onFinished, Action onError = null) {
		PVPOppReq req = new PVPOppReq();
		req.count = count;
		HttpRequest<PVPOppReq, PVPOppResp>("CheckOpponent", req, onFinished, onError, true, true, true, true);
	}

	/// <summary>
	/// 获取未领取的奖励
	/// </summary>
	/// <returns></returns>
	public RankRewardListResp GetPVPReward() {
		// Copies the cached reward records into a new response and adds the cached rank.
		// pvpCache.pvpInfo must already be loaded for the rank read.
		RankRewardListResp resp = new RankRewardListResp();
		foreach (RewardRecord record in this.pvpCache.rewards) {
			resp.records.Add(record);
		}
		resp.myRank = this.pvpCache.pvpInfo.rank;
		return resp;
	}

	public void BuyPvpCount(Action<bool> onFinished, Action onError = null) {
		BuyPvpCountReq req = new BuyPvpCountReq();
		req.val = 0;
		// Both player resources and the PVP info change, so each is merged before the success flag
		// is reported.
		HttpRequest<BuyPvpCountReq, BuyPvpCountResp>("BuyPvpCount", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			PVPInfo pvp = pvpCache.UpdatePvpInfo(resp.info);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}

	public void PVPResetCD(Action<bool> onFinished, Action onError = null) {
		ServerAccept req = new ServerAccept();
		// Resetting the cooldown spends player resources and changes PVP state, so both are merged
		// from the reply.
		HttpRequest<ServerAccept, PVPResetCDResp>("PVPResetCD", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			PVPInfo pvp = pvpCache.UpdatePvpInfo(resp.info);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}

	public void PVPBattleEnd(string oppId, bool isWin, Action<BattleEndResp> onFinished, Action onError = null) {
		PVPBattleEndReq req = new PVPBattleEndReq();
		req.opponentId = oppId;
		req.isWin = isWin;
		// Reports the fight result against oppId. After the player and PVP caches are updated,
		// isInited is set true to undo the clear made by StartLevel.
		HttpRequest<PVPBattleEndReq, PVPBattleEndResp>("PVPBattleEnd", req, resp => {
			playerInfo.CopyFrom(resp.battleEnd.playerInfo);
			PVPInfo pvp = pvpCache.UpdatePvpInfo(resp.pvpInfo);
			isInited = true;
			if (onFinished != null) {
				onFinished.Invoke(resp.battleEnd.resp);
			}
		}, onError, true, true, true, true);
	}
	#endregion

	#region 烈传

	public void InitLieZhuan(string wuJiangName, Action<LieZhuanInitResp> onFinished, Action onError = null) {
		// A null or empty name defaults to the hero in the first formation slot. This needs a
		// formation with at least one entry.
		if (string.IsNullOrEmpty(wuJiangName)) {
			wuJiangName = this.wuJCache.formation.wuJiangs[0].wuJiang;
		}

		LieZhuanInitResp resp = new LieZhuanInitResp();
		// Heroes are sorted with true before being listed, unlike the false sort used for chat
		// heads.
		this.wuJCache.Sort(true);
		resp.wuJiangs = GetAllWuJiangs();

		LieZhuanItem item = this.wuJCache.FindLieZhuanItem(wuJiangName);
        if (item != null)
        {
			resp.liezhuanDetail = item;
			if (onFinished != null) {
				onFinished.Invoke(resp);
				
			}
		} else {
			LieZhuanReq req = new LieZhuanReq();
			req.wuJiangName = wuJiangName;
			// The reply object resp built above is captured by the lambda and completed here. The
			// LieZhuan detail is read back from wuJCache instead of from resp2.
			HttpRequest<LieZhuanReq, LieZhuanItem>("LieZhuanDetail", req, resp2 => {
				item = this.wuJCache.FindLieZhuanItem(wuJiangName);
				resp.liezhuanDetail = item;
				if (onFinished != null) {
					onFinished.Invoke(resp);
				}
			}, onError, true, true, true, true);
		}
	}

	public void LieZhuanDetail(string wuJiangName, Action<LieZhuanItem> onFinished, Action onError = null) {
		// Same cache-first pattern as GetLieZhuanSaoDangInfo, but onFinished receives the whole
		// LieZhuan item rather than one small stage.
		LieZhuanItem item = this.wuJCache.FindLieZhuanItem(wuJiangName);
		if (item != null) {
			if (onFinished != null) {
				onFinished.Invoke(item);
			}
		} else {
			LieZhuanReq req = new LieZhuanReq();
			req.wuJiangName = wuJiangName;
			HttpRequest<LieZhuanReq, LieZhuanItem>("LieZhuanDetail", req, resp => {
				item = this.wuJCache.FindLieZhuanItem(wuJiangName);
				if (onFinished != null) {
					onFinished.Invoke(item);
				}
			}, onError, true, true, true, true);
		}
	}

	public void BuyLieZhuanCount(string wuJiangName, int xiaoguanID, Action<bool> onFinished, Action onError = null) {
		BuyLieZhuanCountReq req = new BuyLieZhuanCountReq();
		req.wuJiangName = wuJiangName;
		req.xiaoguanId = xiaoguanID;
		// Buys attempts for one LieZhuan small stage. The updated stage is merged into wuJCache,
		// and the caller gets only the success flag.
		HttpRequest<BuyLieZhuanCountReq, BuyLieZhuanCountResp>("BuyLieZhuanCount", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			LieZhuanXiaoGuan liezhuanxiao = wuJCache.UpdateLieZhuanXiaoGuan(resp.xiaoGuan);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}

	public void LieZhuanBattleEnd(string wuJiangName, int xiaoguanID, bool isWin, int activeCount, Action<BattleEndResp> onFinished, Action onError = null) {
		LieZhuanEndReq req = new LieZhuanEndReq();
		req.wuJiangName = wuJiangName;
		req.xiaoguanId = xiaoguanID;
		req.isWin = isWin;
		req.activeCount = activeCount;
		// Besides the caches updated by LieZhuanSaoDang, a battle end also copies the formation
		// returned by the server and sets isInited true.
		HttpRequest<LieZhuanEndReq, LieZhuanBattleResp>("LieZhuanBattleEnd", req, resp => {
			playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
			wuJCache.formation.CopyFrom(resp.battleEndResp.formation);
			LieZhuanItem lieZhuanItem = wuJCache.UpdateLieZhuanItem(resp.lieZhuan);
			wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
			List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
			List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
			isInited = true;
			if (onFinished != null) {
				onFinished.Invoke(resp.battleEndResp.resp);
			}
		}, onError, true, true, true, true);
	}
	#endregion

	#region 支付
	public GiftItem GetGiftItem(string id) {
		// This returns null when no cached gift has a matching item id.
		return this.payCache.gifts.Find(p => p.itemId == id);
	}

	/// <summary>
	/// 获取服务器推荐购买的礼品
	/// </summary>
	/// <param name="onFinished"></param>
	/// <param name="onError"></param>
	public void GetGiftList(Action<List<GiftItem>> onFinished, Action onError = null) {
		// Passes the cached gift list object itself, so changes the caller makes to that list show
		// up in payCache.
		if (onFinished != null) {
			onFinished.Invoke(this.payCache.gifts);
		}
	}

	private void DoCheckOrder(Action onFinished) {
		// While an order is being taken or checked, the call returns at once without running
		// onFinished, so that caller's continuation is dropped.
		if (isTakeOrder) {
			return;
		}
		if (isCheckOrder) {
			return;
		}
		// The flag is set before sending and cleared on both success and error. A failed check
		// therefore does not block later ones.
		isCheckOrder = true;

		CheckOrderReq req = new CheckOrderReq();
		HttpRequest<CheckOrderReq, CheckOrderResp>("checkOrder", req, resp => {
			isCheckOrder = false;

			if (onFinished != null) {
				onFinished.Invoke();
			}
		}, () => {
			isCheckOrder = false;

			if (onFinished != null) {
				onFinished.Invoke();
			}
		}, true, true, false, false);
	}

	public void RefreshOrder(Action onFinished) {
		// Even when DoCheckOrder returns early and never runs onFinished, lastCheckTime is still
		// reset to 0.
		DoCheckOrder(onFinished);
		lastCheckTime = 0;
	}

	public void CreateBuyOrder(CreateOrderReq req, Action<CreateOrderResp> onFinished, Action onError = null) {
		HttpRequest<CreateOrderReq, CreateOrderResp>("createOrder", req, resp => {
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true, true);
	}

	public void clearPayStatus() {
		// Drops the success action stored by pay, so a later pay-back has nothing to deliver to
		// this caller.
		onPayBackAction = null;
	}

	private IEnumerator DoOnPayBack() {
		Debug.Log("wait for check order");
		// Waits one frame at a time until any running order check ends, so the check started below
		// is not skipped.
		while (isCheckOrder) {
			yield return null;
		}
		Debug.Log("-END- wait for check order");
		// The paid order is then taken (delivered), which nothing else starts.
		DoCheckOrder(() => {
			StartCoroutine(DoTakeOrder());
		});
	}

	private void OnPayBack() {
		// With no pending order id, the stored success action is discarded and no order check is
		// run.
		if (string.IsNullOrEmpty(this.orderId)) {
			onPayBackAction = null;
			return;
		}
		StartCoroutine(DoOnPayBack());
	}

	public void pay(GiftItem item, string orderId, Action<BuyGiftItemResp> onSuccess) {
		IResTable table = ResTableContainer.ecj("item");
		// Reads the item's name and desc1 from the item table row keyed by the gift's itemId.
		// fields[0] becomes the title and fields[1] the description.
		string[] fields = table.GetRow(item.itemId, new string[] { "name", "desc1", "desc2" });
		string desc = fields[1];
		this.orderId = orderId;

		// OnPayBack is registered only when the payment helper has no handler, so repeated pay
		// calls do not replace an existing one.
		if (SingletonBehaviour<U9SDKHelper>.instance.onPayBackAction == null) {
			SingletonBehaviour<U9SDKHelper>.instance.onPayBackAction = OnPayBack;
		}

		// The success action is kept until OnPayBack or clearPayStatus clears it. A second pay
		// call replaces it.
		onPayBackAction = onSuccess;
		SingletonBehaviour<U9SDKHelper>.instance.pay(item.price, item.id.ToString(), fields[0], desc, SingletonBehaviour<HttpWrapper>.instance.serverDbName, orderId, item.count);
	}

	public void BuyGiftItem(int giftItemId, Action<BuyGiftItemResp> onFinished, Action onError = null) {
		BuyGiftItemReq req = new BuyGiftItemReq();
		req.id = giftItemId;
		// Sends the gift purchase and forwards the reply, without merging anything into the
		// caches.
		HttpRequest<BuyGiftItemReq, BuyGiftItemResp>("BuyGiftItem", req, resp => {
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}

	public void InitBuySilver(Action<BuyResp> onFinished, Action onError = null) {
		if (onFinished != null) {
			// Answers from payCache with no request. The callback runs synchronously.
			onFinished.Invoke(this.payCache.buySilver);
		}
	}
	public void BuySilver(Action<BuySilverResp> onFinished, Action onError = null) {
		BuyReq req = new BuyReq();
		// The purchase reply reaches the caller unmerged, so neither player info nor payCache
		// changes here.
		HttpRequest<BuyReq, BuySilverResp>("BuySilver", req, resp => {
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}

	public void InitBuyPower(Action<BuyResp> onFinished, Action onError = null) {
		if (onFinished != null) {
			onFinished.Invoke(this.payCache.buyPower);
		}
	}
	public void BuyPower(Action<BuyResp> onFinished, Action onError = null) {
		BuyReq req = new BuyReq();
		HttpRequest<BuyReq, BuyPowerResp>("BuyPower", req, resp => {
			// resp.resp is replaced with the object the cache returns, so the caller receives the
			// cached buy-power entry.
			resp.resp = payCache.UpdateBuyPower(resp.resp);
			playerInfo.CopyFrom(resp.playerInfo);
			if (onFinished != null) {
				onFinished.Invoke(resp.resp);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 扫荡令
	public void BuySaodangling(int count, Action<bool> onFinished, Action onError = null) {
		BuySaodanglingReq req = new BuySaodanglingReq();
		req.count = count;
		// Buys count sweep tokens. The token stack comes back as one package item and is merged
		// into wuJCache.
		HttpRequest<BuySaodanglingReq, BuySaodanglingResp>("BuySaodangling", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			var item = wuJCache.UpdatePackageItem(resp.item);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 闯关
	public AlwaysAttackInfo AlwaysAttackInfo {
		get {
			// Returns the cached object itself, so changes to it affect alwaysAttackCache
			// directly.
			return this.alwaysAttackCache.alwaysAttackInfo;
		}
	}

	public void InitAlwaysAttack(Action<AlwaysAttackInitResp> onFinished, Action onError = null) {
		// Built only from cache. The big-stage list is the cache's own list object.
		AlwaysAttackInitResp resp = new AlwaysAttackInitResp();
		resp.alwaysAttackInfo = this.alwaysAttackCache.alwaysAttackInfo;
		resp.daguans = this.alwaysAttackCache.daGuans;
		if (onFinished != null) {
			onFinished.Invoke(resp);
		}
	}

	public void PayGift(Action<PayGiftResp> onFinished, Action onError = null) {
		if (onFinished != null) {
			onFinished.Invoke(this.payCache.payGiftResp);
		}
	}

	public void GetPayGift(int id, Action<bool> onFinished, Action onError = null) {
		GetPayGiftReq req = new GetPayGiftReq();
		// The activity id is taken from the cached payGiftResp, so PayGift data must be loaded
		// before a gift is claimed.
		req.activityID = this.payCache.payGiftResp.activityID;
		req.giftID = id;
		HttpRequest<GetPayGiftReq, GetPayGiftResp>("GetPayGift", req, resp => {
			var giftItemInfo = payCache.UpdatePayGift(resp.gift);
			playerInfo.CopyFrom(resp.playerInfo);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			if (onFinished != null) {
				onFinished.Invoke(resp.success);
			}
		}, onError, true, true, true, true);
	}

	private string alwaysAttackWuJiangName(string wuJiangName) {
		// Returns empty for a null or empty name, or for a hero marked dead in bloodWuJiangs. A
		// hero missing from bloodWuJiangs counts as alive and keeps its name.
		if (string.IsNullOrEmpty(wuJiangName) || (this.alwaysAttackCache.bloodWuJiangs.ContainsKey(wuJiangName) && this.alwaysAttackCache.bloodWuJiangs[wuJiangName].isDead)) {
			return string.Empty;
		}
		return wuJiangName;
	}

	public void AlwaysAttackFormation(Action<FormationResp<AlwaysAttackWuJiangEx>> onFinished, Action onError = null) {
		FormationResp<AlwaysAttackWuJiangEx> resp = new FormationResp<AlwaysAttackWuJiangEx>();
		AlwaysAttackInfo info = this.alwaysAttackCache.alwaysAttackInfo;
		// Picks owned heroes whose name matches any of the four stored slots. Their list order
		// follows wuJCache, not the slot order.
		List<WuJiangBase> wujs = wuJCache.FindWuJiangs(p => {
			return
				p.name == info.wuJiang0 || p.name == info.wuJiang1 || p.name == info.wuJiang2 || p.name == info.wuJiang3;
		});

		for (int i = 0; i < wujs.Count; ++i) {
			AlwaysAttackWuJiangEx item = new AlwaysAttackWuJiangEx();
			item.wuJiang = wujs[i];
			item.totalBlood = wujs[i].life;
			if (this.alwaysAttackCache.bloodWuJiangs.ContainsKey(wujs[i].name)) {
				AlwaysAttackWuJiang aaWuJiang = this.alwaysAttackCache.bloodWuJiangs[wujs[i].name];
				item.isDead = aaWuJiang.isDead;
				// Remaining health is the hero's life minus the recorded loss. For example, life
				// 1000 and bloodLoss 250 give 750.
				item.currentBlood = wujs[i].life - aaWuJiang.bloodLoss;
			} else {
				item.isDead = false;
				item.currentBlood = wujs[i].life;
			}
			resp.wuJiangs.Add(item);
		}

		// A slot that names a dead hero is cleared, so the formation shows only living heroes in
		// place.
		resp.wuJiang0 = alwaysAttackWuJiangName(info.wuJiang0);
		resp.wuJiang1 = alwaysAttackWuJiangName(info.wuJiang1);
		resp.wuJiang2 = alwaysAttackWuJiangName(info.wuJiang2);
		resp.wuJiang3 = alwaysAttackWuJiangName(info.wuJiang3);

		// Heroes with no prefab sort last. Otherwise the order is ascending by combat, so combat
		// 500 comes before 800 and a hero without a prefab follows both.
		resp.wuJiangs.Sort((x, y) => {
			if (string.IsNullOrEmpty(x.wuJiang.prefab) && !string.IsNullOrEmpty(y.wuJiang.prefab)) {
				return 1;
			} else if (string.IsNullOrEmpty(y.wuJiang.prefab) && !string.IsNullOrEmpty(x.wuJiang.prefab)) {
				return -1;
			} else {
				return x.wuJiang.combat - y.wuJiang.combat;
			}
		});

		if (onFinished != null) {
			onFinished.Invoke(resp);
		}
	}

	public void AlwaysAttackBattleEnd(AlwaysAttackBattleEndReq req, Action<AlwaysAttackBattleEndResp> onFinished, Action onError = null) {
		// The extended reply carries player, item and hero data next to the inner result, and only
		// resp.resp reaches the caller.
		HttpRequest<AlwaysAttackBattleEndReq, AlwaysAttackBattleEndRespEx>("AlwaysAttackBattleEnd", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			var alwaysAttackInfo = alwaysAttackCache.UpdateAlwaysAttackInfo(resp.alwaysAttackInfo);
			alwaysAttackCache.UpdateAlwaysAttackWuJiangs(resp.resp.wuJiangs);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			// The clear runs after UpdateAlwaysAttackWuJiangs, so on game over it is the last
			// change to the stored hero state.
			if (resp.resp.isGameOver) {
				alwaysAttackCache.ClearWuJiangs();
			}
			isInited = true;
			if (onFinished != null) {
				onFinished.Invoke(resp.resp);
			}
		}, onError, true, true, true, true);
	}
	#endregion

	#region VIP系统
	public void InitMonthCard(Action<MonthCardResp> onFinished, Action onError = null) {
		if (onFinished != null) {
			// Cached month card state, returned synchronously with no request.
			onFinished.Invoke(this.payCache.monthCard);
		}
	}

	public void RefreshMonthCard(Action<MonthCardResp> onFinished, Action onError = null) {
		ServerAccept req = new ServerAccept();
		// Asks the InitMonthCard endpoint for fresh data but does not write it to payCache, so
		// InitMonthCard still returns the older cached copy.
		HttpRequest<ServerAccept, MonthCardResp>("InitMonthCard", req, resp => {
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true, true);
	}

	public void GetMonthCard(string id, Action<RewardMonthCardResp> onFinished, Action onError = null) {
		ServerAccept req = new ServerAccept();
		req.accStr = id;
		HttpRequest<ServerAccept, RewardMonthCardResp>("GetMonthCard", req, resp => {
			// The window reloads the claimed state from the cache.
			payCache.UpdateMonthCard(resp.monthCard);
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true, true);
	}

	public void InitVIPGift(Action<VIPGiftResp> onFinished, Action onError = null) {
		if (onFinished != null) {
			// Cached VIP gift state, returned with no request.
			onFinished.Invoke(this.payCache.vipGiftResp);
		}
	}

	public void RewardVIPGift(Action<RewardVIPGiftResp> onFinished, Action onError = null) {
		ServerAccept req = new ServerAccept();
		// After a claim, the VIP gift state is written back to payCache, so a later InitVIPGift
		// reflects the claim.
		HttpRequest<ServerAccept, RewardVIPGiftResp>("RewardVIPGift", req, resp => {
			payCache.UpdateVIPGiftResp(resp.vipGiftResp);
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true, true);
	}

	public void FirstPayGift(Action<FirstPayGiftResp> onFinished, Action onError = null) {
		if (onFinished != null) {
			// Cached first-pay gift state, returned synchronously.
			onFinished.Invoke(this.payCache.firstPayGift);
		}
	}

	public void GetFirstPayGift(Action<RewardFirstPayGiftResp> onFinished, Action onError = null) {
		RewardFirstPayGiftReq req = new RewardFirstPayGiftReq();
		req.val = 0;
		HttpRequest<RewardFirstPayGiftReq, RewardFirstPayGiftResp>("GetFirstPayGift", req, resp => {
			// The claimed first-pay state is written to payCache before the caller sees the reply.
			payCache.UpdateFirstPayGift(resp.firstPayGift);
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true, true);
	}
	#endregion

	#region 闯关扫荡
	public void AlwaysAttackSaoDang(Action<AlwaysAttackSaoDangResp> onFinished, Action onError = null) {
		AlwaysAttackSaoDangReq req = new AlwaysAttackSaoDangReq();
		req.val = 0;
		// The sweep changes player resources, challenge progress, heroes and items, and each is
		// merged before the full reply is forwarded.
		HttpRequest<AlwaysAttackSaoDangReq, AlwaysAttackSaoDangResp>("AlwaysAttackSaoDang", req, resp => {
			playerInfo.CopyFrom(resp.playerInfo);
			var alwaysAttackInfo = alwaysAttackCache.UpdateAlwaysAttackInfo(resp.info);
			var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
			var items = wuJCache.UpdatePackageItems(resp.packageItems);
			if (onFinished != null) {
				onFinished.Invoke(resp);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 闯关-重新开始
	public void AlwaysAttackRestart(Action<bool> onFinished, Action onError = null) {
		ServerAccept req = new ServerAccept();
		// Restarting updates the challenge info and then clears the per-hero state. A later
		// AlwaysAttackFormation then finds no entries in bloodWuJiangs and shows every hero at
		// full health.
		HttpRequest<ServerAccept, AlwaysAttackRestartResp>("AlwaysAttackRestart", req, p => {
			playerInfo.CopyFrom(p.playerInfo);
			var alwaysAttackInfo = alwaysAttackCache.UpdateAlwaysAttackInfo(p.info);
			alwaysAttackCache.ClearWuJiangs();
			if (onFinished != null) {
				onFinished.Invoke(p.success);
			}
		}, onError, true, true, true);
	}
	#endregion

	#region 聊天同步
	public void syncChatInfo(ServerAccept request, Action<ChatInfo> onFinished, Action onError = null) {
		// Forwards the chat info unchanged. HttpRequest gets four true flags here, while doChat
		// below passes three.
		HttpRequest<ServerAccept, ChatInfo>("syncChatInfo", request, onFinished, onError, true, true, true, true);
	}

	public void doChat(ServerAccept2 req, Action<ChatInfo> onFinished, Action onError = null) {
		HttpRequest<ServerAccept2, ChatInfo>("doChat", req, onFinished, onError, true, true, true);
	}
	#endregion
}
