/*
 * Runs a drop guide window for one item. DoInitShow reads the item name, a needed count and a
 * refresh Action, asks HttpWrapper.DropGuide for the item's sources, caches the list item asset
 * and then calls LoadValue. LoadValue fills the right-hand summary, loads the source list and
 * opens the detail panel when the unlocked source is neither a store source, the placeholder nor
 * locked. OnDetail, also the list's click handler, sends a store source to the store, shows a
 * locked message, or makes the source current and binds its drops. The sweep and challenge
 * handlers act on current, closing this window through ReturnBack before opening the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class dropguideUIManager : UIManager
{

    /// <summary>
    /// Group key under which ObjectCache holds this window's cached assets.
    /// </summary>
    private const string groupName = "DropGuide";

    // 右侧掉落信息

    public UISprite icon;

    public UISprite frame;

    public UISprite soul;

    public UISprite jinengshu;

    public UILabel title;

    public UILabel count;
    
    public DropGuideList dropGuideList;

    public GameObject mainWindow;

    // 左侧详细信息

    public GameObject detailWindow;

    /// <summary>
    /// 掉落信息
    /// </summary>
    public UILabel detailTitle;

    /// <summary>
    /// 从哪些掉落
    /// </summary>
    public UILabel xiaoguanTitle;

    /// <summary>
    /// 掉落列表
    /// </summary>
    public List<DropItem> drops;  

    
    /// <summary>
    /// 是否有一键扫荡按钮
    /// </summary>
    public UIButton saoDang;

    public UIButton qianWang;

    public UIButton closeLeft;

    public UIButton closeRight;

    private DropGuideResp resp = null;

    /// <summary>
    /// Set from pars[0] in DoInitShow and used by LoadValue for the owned-count lookup.
    /// </summary>
    private string itemName = null;

    /// <summary>
    /// Zero means the count label shows only what the player owns; above zero it shows owned over
    /// needed.
    /// </summary>
    private int needCount = 0;

    /// <summary>
    /// Cleared on every DoInitShow, so the sweep and challenge buttons do nothing until OnDetail
    /// shows a source.
    /// </summary>
    private DropSourceItem current;

    /// <summary>
    /// Callback from pars[2], passed on unchanged to the sweep window.
    /// </summary>
    private Action UpdateValue;

    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;
        resetTopWindow = true;

        // Every widget below is taken by index from the container lists, so these indices must
        // match the prefab's list order.
        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        var buttons = GetComponent<UIButtonContainer>().buttons;

        var sprites = GetComponent<UISpriteContainer>().sprites;
        
        icon = sprites[0];
        frame = sprites[1];

        soul = sprites[2];
        jinengshu = sprites[3];
        
        title = labels[0];
        count = labels[1];

        // The list component is added at runtime; its OnDetailClick is pointed at OnDetail at the
        // end of this method.
        dropGuideList = pars[0].AddComponent<DropGuideList>();

        mainWindow = pars[1];

        detailWindow = pars[2];
        
        detailTitle = labels[2];
        xiaoguanTitle = labels[3];

        // Four drop slots on pars[3] to pars[6], so the detail panel shows at most four drops.
        drops = new List<DropItem>
        {
            pars[3].AddComponent<DropItem>(),
            pars[4].AddComponent<DropItem>(),
            pars[5].AddComponent<DropItem>(),
            pars[6].AddComponent<DropItem>()
        };
        
        saoDang = buttons[0];
        
        qianWang = buttons[1];
        closeLeft = buttons[2];
        closeRight = buttons[3];
        
        dropGuideList.OnDetailClick = OnDetail;
    }

    /// <summary>
    /// A null item is ignored. Sources of type 5 and 6 never become current; they lead to the store
    /// or a locked message.
    /// </summary>
    private void OnDetail(DropSourceItem item)
    {
        if (item != null)
        {
            // 灵练, 竞技
            if (item.dropSource.type == 5 || item.dropSource.type == 6)
            {
                PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
                SysInfo sys = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
                // A Jingji or Lilian source below its SysInfo unlock level only shows the
                // guideStatus_1 message.
                if ((item.dropSource.type == (int) EDropType.Jingji && playerInfo.Level < sys.unlockPvpLadderLevel) 
                    || (item.dropSource.type == (int) EDropType.Lilian && playerInfo.Level < sys.unlockLilianLevel))
                {
                    SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("guideStatus_1"), false, 3);
                }
                else
                {
                    // A Jingji source opens the store with "jjc" and any other source in this
                    // branch with "gcbz", after ReturnBack has closed this window.
                    var param = item.dropSource.type == (int) EDropType.Jingji ? "jjc" : "gcbz";
                    ReturnBack(gameObject, delegate()
                    {
                        ShowWindowWithOthersHide(gameObject, "ui_win_store", new object[] {param}, false, null);
                    });
                }
            }
            else
            {
                // Status -1 is the placeholder LoadValue adds when there are no sources, so
                // clicking it does nothing.
                if (item.dropSource.status == -1)
                {
                    return;
                }

                // Statuses 0 and 1 count as not yet open and only show the locked message.
                if (item.dropSource.status == 1 || item.dropSource.status == 0)
                {
                    // 地图没有开放
                    SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("guideStatus_1"), false, 3);
                }
                else
                {
                    // Only a shown source becomes current, the one the sweep and go buttons act on.
                    current = item;
                    detailTitle.text = string.Format("[ffcd00]{0}[-]", dropGuideItem.DropTitle(item));
                    xiaoguanTitle.text = dropGuideItem.DropXiaoGuanTitle(item);

                    // 绑定掉落

                    for (int i = 0; i < drops.Count; i++)
                    {
                        if (i < item.dropItems.Count)
                        {
                            drops[i].BindValue(item.dropItems[i]);
                        }
                        else
                        {
                            drops[i].BindValue(string.Empty);
                        }
                    }

                    // 详细信息
                    detailWindow.SetActive(true);

                    // Statuses 3 and 4 mark the sweep button active, but OnSaoDangClick still
                    // rejects every status except 4 with the saodangthreestar message.
                    if (item.dropSource.status == 4 || item.dropSource.status == 3) // 闯关过了3颗星客户端从玩家是否闯关过判断
                    {
                        ButtonHelper.SetButtonActive(saoDang, true, false);
                    }
                    else
                    {
                        ButtonHelper.SetButtonActive(saoDang, false, true);
                    }
                }
            }
            
        }

    }

    /// <summary>
    /// Fills the right-hand summary for resp.itemName, then the source list, then picks which
    /// panels show; the frame color comes from DropHelper.DropColor.
    /// </summary>
    private void LoadValue(DropGuideResp resp)
    {

        if (resp.itemName.StartsWith("skill_"))
        {
            jinengshu.gameObject.SetActive(true);
            int breakLevel = ResTableFullNameWrapper.GetIntItem("skill_mat", resp.itemName, "breakLevel");
            // Builds the same sprite name as DropHelper.jinengshuIcon, e.g. breakLevel 1 gives
            // "ui_com_jinengshu1".
            jinengshu.spriteName = string.Format("ui_com_jinengshu{0}", breakLevel); 
        }
        else
        {
            jinengshu.gameObject.SetActive(false);
        }

        int color = DropHelper.DropColor(resp.itemName);

        // Only soul_ names get the star frame and soul overlay here; every other name, wujiang_
        // included, gets an item frame.
        if (resp.itemName.StartsWith("soul_"))
        {
            soul.gameObject.SetActive(true);
            frame.spriteName = StarHelper.StarFrame(color);
        }
        else
        {
            soul.gameObject.SetActive(false);
            frame.spriteName = StarHelper.ItemFrame(color);
        }

        AtlasHelper.BindDropSprite(icon, resp.itemName);
        title.text = DropHelper.DropTitle(resp.itemName);

        // 拥有的物品总数
        PackageItemInfo packageItemInfo = SingletonBehaviour<HttpWrapper>.instance.GetPackageItemIncludeSoul(itemName);
        //数量显示

        if (needCount == 0)
        {
            // The owned count comes from the itemName field, with no package entry counted as 0;
            // with no needed count, dropCount is formatted with that number alone.
            count.text = string.Format(Localization.instance.Get("dropCount"), packageItemInfo != null ? packageItemInfo.count : 0);
        }
        else
        {
            // With a needed count the text is colored by progress, e.g. need 5: owning 0 or no
            // entry shows an all-red "0/5", owning 3 shows a red "3" and a yellow "/5", owning 5
            // or more shows green.
            string countStr;

            if (packageItemInfo == null || packageItemInfo.count == 0)
            {
                countStr = "[ff0000]{0}/{1}[-]"; 
            }
            else if (packageItemInfo.count < needCount)
            {
                countStr = "[ff0000]{0}[-][ffcd00]/{1}[-]";
            }
            else
            {
                countStr = "[00ffa5]{0}/{1}[-]";
            }

            count.text = string.Format(countStr, packageItemInfo != null ? packageItemInfo.count : 0, needCount);
        }

        // 无剧情守关显示
        if (resp.dropSourceItems.Count == 0)
        {
            // An empty source list gets one placeholder with status -1 so the list still shows an
            // entry; this changes resp.dropSourceItems itself, so the stored resp keeps it.
            resp.dropSourceItems.Add(new DropSourceItem
            {
                dropSource = new DropTableItem
                {
                    status = -1
                }
            });
        }

        dropGuideList.UpdateList(resp.dropSourceItems, 0);


        // 如果全部未解锁, 则不显示右侧窗口
        DropSourceItem item = resp.FindUnlockedItem();
        // No unlocked source, a store source, the placeholder or a locked stage keeps the detail
        // panel hidden, shows the left close button and centers the main window.
        if (item == null || item.dropSource.type == 5 || item.dropSource.type == 6
            || item.dropSource.status == -1 || item.dropSource.status == 1 || item.dropSource.status == 0)
        {
            closeLeft.gameObject.SetActive(true);
            closeRight.gameObject.SetActive(false);
            detailWindow.SetActive(false);

            mainWindow.transform.localPosition = Vector3.zero;
        }
        else
        {
            // Otherwise the detail panel opens on that source, the right close button shows, and
            // the main window moves to x = -127, keeping its y and z.
            OnDetail(resp.FindUnlockedItem());

            closeLeft.gameObject.SetActive(false);
            closeRight.gameObject.SetActive(true);

            var originPos = mainWindow.transform.localPosition;
            mainWindow.transform.localPosition = new Vector3(-127, originPos.y, originPos.z);
        }
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // pars must hold a string, a boxed int and an Action in that order; any other type makes
        // these casts throw.
        itemName = (string)pars[0];
        needCount = (int)pars[1];
        UpdateValue = (Action) pars[2];
        current = null;

        // LoadValue runs only after both the DropGuide reply and the asset caching finish, so
        // onFinished fires with the window already filled.
        SingletonBehaviour<HttpWrapper>.instance.DropGuide(itemName, delegate(DropGuideResp resp)
        {
            this.resp = resp;

            var loadList = new List<string>
            {
                "ui_item_dropguide"
            };

            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate
            {
                LoadValue(this.resp);
                if (onFinished != null)
                {
                    onFinished();
                }
            }, loadList.ToArray());
        }, null);
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        // Repositioned after base.DoShowUI so the list lays out once the window is shown.
        dropGuideList.Reposition();
    }

    protected override void DoAfterEnable()
    {
        // Clicking the shadow background closes this window, the same as the close button.
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(
            delegate(GameObject sender)
            {
                OnCloseBtnClick(sender);
            });
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject, null);
    }

    private void OnBackBtnClick(GameObject sender)
    {
        // Passes this window's own gameObject rather than the clicked sender.
        OnCloseBtnClick(gameObject);
    }

    /// <summary>
    /// Sweep needs a current source with status 4; status 3, which also marks the button active in
    /// OnDetail, only shows the saodangthreestar message.
    /// </summary>
    private void OnSaoDangClick(GameObject sender)
    {
        if (current == null)
        {
            return;
        }
        if (current.dropSource.status != 4)      //这里判断是否三星极品
        {
            SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("saodangthreestar"), true, 3);
            return;
        }

        // The callback runs after this window is closed and reads current at that time. Pve and
        // LieZhuan stages fetch their sweep info from the server first, while HengSao and QunXiong
        // read it straight from HttpWrapper; each branch opens ui_win_dropguidesaodang with the
        // sweep type, the stage info, UpdateValue and one extra value where needed.
        ReturnBack(gameObject, delegate()
        {
            if (current.dropSource.type == (int)EDropType.PveXiaoGuan)   // 小关
            {
                // id1 and id2 are parsed with int.Parse, which throws on text that is not a
                // number.
                int daguanid = int.Parse(current.dropSource.id1);
                int xiaoguanid = int.Parse(current.dropSource.id2);
                SingletonBehaviour<HttpWrapper>.instance.GetPVESaoDangInfo(daguanid, xiaoguanid,
                    delegate(XiaoGuan resp)
                    {
                        ShowWindow(sender, "ui_win_dropguidesaodang", new object[]
                        {
                            ESaodangType.pve, resp, UpdateValue
                        }, true, null);
                    }, null);
            }
            else if (current.dropSource.type == (int)EDropType.LieZhuanXiaoGuan)// 猎传
            {
                // For LieZhuan stages id1 is kept as a string and passed on as is; only id2 is
                // parsed.
                string liezhuanWujiang = current.dropSource.id1;
                int id = int.Parse(current.dropSource.id2);

                SingletonBehaviour<HttpWrapper>.instance.GetLieZhuanSaoDangInfo(liezhuanWujiang, id,
                        delegate(LieZhuanXiaoGuan resp)
                        {
                            ShowWindow(sender, "ui_win_dropguidesaodang", new object[]
                            {
                                ESaodangType.liezhuan, resp, UpdateValue, liezhuanWujiang
                            }, true, null);
                        }, null);
            }
            else if (current.dropSource.type == (int)EDropType.HengSaoXiaoGuan)
            {	//横扫
                int chapterId = int.Parse(current.dropSource.id1);
                int stageId = int.Parse(current.dropSource.id2);

                HengSaoXiaoGuanInfo xiaoguan = SingletonBehaviour<HttpWrapper>.instance.GetHengSaoXiaoGuanInfo(chapterId, stageId);
                HengSaoDaGuanInfo daguan = SingletonBehaviour<HttpWrapper>.instance.GetHengSaoDaGuanInfo(chapterId);

                ShowWindow(sender, "ui_win_dropguidesaodang", new object[]
                    {
                        ESaodangType.hengsao, xiaoguan, UpdateValue, daguan
                    }, true, null);
            }
            else if (current.dropSource.type == (int)EDropType.QunXiongXiaoGuan)
            {   //群雄
                int chapterId = int.Parse(current.dropSource.id1);
                int stageId = int.Parse(current.dropSource.id2);

                QunXiongXiaoGuanInfo xiaoguan = SingletonBehaviour<HttpWrapper>.instance.GetQunXiongXiaoGuanInfo(chapterId, stageId);
                QunXiongDaGuanInfo daguan = SingletonBehaviour<HttpWrapper>.instance.GetQunXiongDaGuanInfo(chapterId);

                ShowWindow(sender, "ui_win_dropguidesaodang", new object[]
                    {
                        ESaodangType.qunxiong, xiaoguan, UpdateValue, daguan
                    }, true, null);
            }
        });
    }

    // 右侧挑战按钮
    private void OnTiaoZhanClick(GameObject sender)
    {
        if (current == null)
        {
            return;
        }
        // Opens the stage window matching current's type after closing this one; Pve, QunXiong,
        // HengSao and LieZhuan pass the parsed ids, Pvp and GoldTreasure pass none, and any other
        // type opens nothing.
        ReturnBack(gameObject, delegate()
        {
            if (current.dropSource.type == (int) EDropType.PveXiaoGuan)
            {
                int chapterId = int.Parse(current.dropSource.id1);
                int stageId = int.Parse(current.dropSource.id2);
                ShowWindowWithOthersHide(gameObject, "ui_win_pve", new object[] {chapterId, stageId}, false, null);
            }
            else if (current.dropSource.type == (int) EDropType.QunXiongXiaoGuan) //群雄逐鹿，需要参数，否则报错卡死
            {
                int chapterId = int.Parse(current.dropSource.id1);
                int stageId = int.Parse(current.dropSource.id2);
                ShowWindowWithOthersHide(gameObject, "ui_win_qunxiong", new object[] { chapterId, stageId }, true, null);
            }
            else if (current.dropSource.type == (int) EDropType.HengSaoXiaoGuan)//横扫千军
            {
                int chapterId = int.Parse(current.dropSource.id1);
                int stageId = int.Parse(current.dropSource.id2);
                ShowWindowWithOthersHide(gameObject, "ui_win_hengsao", new object[] { chapterId, stageId }, true, null);
            }
            else if (current.dropSource.type == (int) EDropType.LieZhuanXiaoGuan)
            {

                string liezhuanWujiang = current.dropSource.id1;
                int id = int.Parse(current.dropSource.id2);
                ShowWindowWithOthersHide(gameObject, "ui_win_liezhuan", new object[] { liezhuanWujiang, id }, true, null);
            }
            else if (current.dropSource.type == (int) EDropType.Pvp)
            {
                ShowWindowWithOthersHide(gameObject, "ui_win_pvp", new object[] { }, false, null);
            }
            else if (current.dropSource.type == (int) EDropType.GoldTreasure)
            {
                ShowWindowWithOthersHide(gameObject, "ui_win_alwaysattack", new object[] { }, false, null);
            }
        });
    }
}
