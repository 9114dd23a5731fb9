/*
 * Window that shows one mail's title, body, sender and attachments, with a button to claim them.
 * DoInitShow expects objs[0] to be the PlayerMailDetail and objs[1] an optional callback, and it
 * calls onFinished before filling the labels. Attachment cells are built from prefabs cached under
 * the MAIN_MAIL_DETAIL group. A claim goes through HttpWrapper; afterwards the window reloads the
 * same detail object, shows a received-items view and invokes the callback.
 */
using System;
using System.Collections.Generic;
using LocalUtils;
using ProtoBuf;
using UnityEngine;


public class maildetailUIManager : UIManager
{
    /// <summary>
    /// Cache group name under which this window's prefabs are loaded.
    /// </summary>
    private const string GROUP = "MAIN_MAIL_DETAIL";

    public UILabel titleLabel;

    public UILabel detailLabel;

    public UILabel senderLabel;

    public UILabel attachementLabel;

    public UILabel status;

    public UIGrid attachGrid;

    public UIButton button;

    private PlayerMailDetail tempDetail;

    private Action onUpdate;

    private GameObject viewObj;

    protected override void InitOther()
    {
        this.ShowWindowAni = true;
        this.BackWindowAni = true;
        this.ShowShadow = true;
        // Container order must be: title, body, sender, attachment and status labels; one grid;
        // one claim button.
        List<UILabel> list = base.GetComponent<UILabelContainer>().labels;
        List<UIGrid> list2 = base.GetComponent<UIGridContainer>().grids;
        List<UIButton> list3 = base.GetComponent<UIButtonContainer>().buttons;
        titleLabel = list[0];
        detailLabel = list[1];
        senderLabel = list[2];
        attachementLabel = list[3];
        status = list[4];
        attachGrid = list2[0];
        button = list3[0];
    }

    private void OnCloseClick(GameObject sender)
    {
        SingletonBehaviour<UIController>.instance.ReturnBack(sender, null);
    }

    protected override void DoInitShow(object[] objs, Action onFinished)
    {
        // If the second argument is missing or of another type, onUpdate stays null, which
        // onAttachClick checks before calling it.
        onUpdate = (objs[1] as Action);
        onFinished();
        LoadDetail(objs[0] as PlayerMailDetail);
    }

    public void LoadDetail(PlayerMailDetail detail)
    {
        this.tempDetail = detail;
        this.titleLabel.text = detail.title;
        this.detailLabel.text = detail.content;
        this.senderLabel.text = detail.sender;
        // Status 2 means the attachments were already claimed, so the button is disabled and the
        // status text says so.
        if (detail.status == 2)
        {
            ButtonHelper.SetButtonActive(this.button, false, false);
            this.status.text = Localization.instance.Get("MailAttach_Rewarded");
        }
        else
        {
            ButtonHelper.SetButtonActive(this.button, true, false);
            this.status.text = Localization.instance.Get("MailAttach_DoReward");
        }
        // Old cells are freed and rebuilt only when the mail has attachments.
        if (detail.attachements != null && detail.attachements.Count > 0)
        {
            // Counting down keeps the remaining child indices valid if freeing detaches a child.
            for (int i = this.attachGrid.transform.childCount - 1; i >= 0; i--)
            {
                Utils.Free(this.attachGrid.transform.GetChild(i).gameObject);
            }
            var names = new List<string>();
            names.Add("ui_win_mail_attachement");
            names.Add("ui_win_receiveditemview");
            names.Add("ui_item_receiveditem");

            // Captured by the delegate, so the cells get name suffixes 0, 1, 2 and so on in
            // attachment order.
            int index = 0;
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, GROUP, null, delegate
            {
                using (List<Attachement>.Enumerator enumerator = detail.attachements.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Attachement attach = enumerator.Current;
                        GameObject gameObject = SingletonBehaviour<ObjectCache>.instance.CreateObject("ui_win_mail_attachement", false) as GameObject;
                        gameObject.name = gameObject.name + index;
                        Utils.MakeRelation(gameObject, this.attachGrid.gameObject, true);
                        gameObject.SetActive(true);
                        AttachementProp attachementProp = gameObject.AddComponent<AttachementProp>();
                        attachementProp.BindValue(attach);
                        index++;
                    }
                }
                // Lays out the grid once, after every new cell is attached.
                this.attachGrid.Reposition();
            }, names.ToArray());
        }
    }

    public void onAttachClick(GameObject sender)
    {
        // Stops when there is nothing to claim or the claim was already made.
        if (this.tempDetail.attachements.Count == 0 || this.tempDetail.status == 2)
        {
            return;
        }
        SingletonBehaviour<HttpWrapper>.instance.clickMailAttachement(this.tempDetail.isPersonal, this.tempDetail.id, delegate(int status)
        {
            // Only status 2 (expired) is acted on, with a 3-second notice; the detail is reloaded
            // whatever the status.
            if (status == 2)
            {
                SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("Mail_Expired"), false, 3f);
            }
            this.LoadDetail(this.tempDetail);
            // The previous view object is passed in and the returned one is stored for the next
            // claim.
            this.viewObj = ReceivedItemView.ShowReceivedItemView(this.gameObject, this.viewObj, this.getRewardItems(), false);
            if (this.onUpdate != null)
            {
                this.onUpdate();
            }
        }, null);
    }

    /// <summary>
    /// Maps each attachment to a RewardItem, ItemId to itemName and ItemNum to count, for the
    /// received-items view.
    /// </summary>
    private List<RewardItem> getRewardItems()
    {
        List<RewardItem> list = new List<RewardItem>();
        using (List<Attachement>.Enumerator enumerator = this.tempDetail.attachements.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Attachement current = enumerator.Current;
                list.Add(new RewardItem
                {
                    itemName = current.ItemId,
                    count = current.ItemNum
                });
            }
        }
        return list;
    }

    protected override void DoAfterEnable()
    {
        // A click on the background shadow closes this window through ReturnBack.
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(new Action<GameObject>(this.OnCloseClick));
    }
}
