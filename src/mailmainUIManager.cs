/*
 * Mail inbox window with two tabs filtered by mailType, plus badges marking unread mail of each
 * type. On show it fetches the mail list and caches the row prefab. It opens the tab for type 1 if
 * any such mail exists, otherwise the other tab, and only then calls onFinished. Opening a row
 * marks it read on the server and opens the detail window, passing UpdateValue so that later
 * claims refresh the badges and the caller's callback.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using U3D_Render;
using UnityEngine;

public class mailmainUIManager : UIManager
{
	/// <summary>
	/// Cache group for the row prefab; initMailInfo passes the same string literally.
	/// </summary>
	private const string GROUP = "MAIN_MAIL";

	public MailList mailList;

	public GameObject hintGongGao;

	public GameObject hintJiangLi;

	public UIPageTable pageTable;

	private List<PlayerMailDetail> mails;

	private Action onUpdate;

	protected override void InitOther()
	{
		this.ShowWindowAni = true;
		this.BackWindowAni = true;
		this.ShowShadow = true;
		List<GameObject> list = base.GetComponent<GameObjectContainer>().pars;
		List<UIPageTable> list2 = base.GetComponent<UIPageTableContainer>().pageTables;
		// MailList is added at runtime to the first container object, and its row clicks go to
		// OnRowClick.
		this.mailList = list[0].AddComponent<MailList>();
		this.hintGongGao = list[1];
		this.hintJiangLi = list[2];
		this.pageTable = list2[0];
		this.pageTable.doOnShow = new Action<int, GameObject>(this.OnPageChanged);
		this.mailList.OnDetailClick = new Action<PlayerMailDetail>(this.OnRowClick);
	}

	protected override void DoInitShow(object[] objs, Action onFinished)
	{
		// objs[0] is expected to be the callback that UpdateValue invokes.
		this.onUpdate = (objs[0] as Action);
		this.initMailInfo(onFinished);
	}

	public void initMailInfo(Action onFinished = null)
	{
		SingletonBehaviour<HttpWrapper>.instance.getMailList(delegate(PlayerMailInfo resp)
		{
			this.mails = resp.mails;
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, "MAIN_MAIL", null, delegate
			{
				bool hasGongGao = this.HasGongGao;
				// If any type-1 mail exists, the GONGGAO list and page 1 open; otherwise the
				// ACTIVITY list and page 2.
				this.InitList((!hasGongGao) ? EmailType.ACTIVITY : EmailType.GONGGAO);
				this.pageTable.Check((!hasGongGao) ? 2 : 1);
				this.LoadHint();
				// The window is shown only once the list is filled, since DoShowUI repositions it.
				if (onFinished != null)
				{
					onFinished();
				}
			}, new string[]
			{
				"ui_win_mail_content"
			});
		}, null);
	}

	private void InitList(EmailType mailType)
	{
		// Shows only the mails whose mailType equals the integer value of the enum.
		this.mailList.UpdateList(this.mails.FindAll((PlayerMailDetail mail) => mail.mailType == (int)mailType), 0);
	}

	protected override void DoShowUI()
	{
		this.mailList.Reposition();
	}

	private bool HasGongGao
	{
		get
		{
			using (List<PlayerMailDetail>.Enumerator enumerator = this.mails.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PlayerMailDetail current = enumerator.Current;
					if (current.mailType == 1)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	private void UpdateValue()
	{
		this.onUpdate();
		this.LoadHint();
	}

	private void OnRowClick(PlayerMailDetail mail)
	{

        // The row is refreshed and the detail window opened only after the server confirms the
        // read.
        SingletonBehaviour<HttpWrapper>.instance.readMail(mail.isPersonal, mail.id, delegate
		{
			this.mailList.UpdateValue(mail);
			// Passed as objs[1] to the detail window, which calls it after a claim.
			Action onUpdate = new Action(this.UpdateValue);
			this.LoadHint();
			this.ShowWindow(this.gameObject, "ui_win_maildetail", new object[]
			{
				mail,
				onUpdate
			}, true, null);
		}, null);
	}

	private void OnCloseClick(GameObject sender)
	{
		SingletonBehaviour<UIController>.instance.ReturnBack(sender, null);
	}

	private void OnPageChanged(int index, GameObject target)
	{
        int pageType;
        // Page 1 maps to mail type 1, and any other page maps to type 2.
        if (index == 1) {
		    pageType = 1;
        }
        else {
                pageType = 2;
        }
		this.InitList((EmailType)pageType);
		this.mailList.Reposition();
	}

	private void LoadHint()
	{
		// Both badges are cleared first, then set for each unread (status 0) mail of type 1 or 2;
		// other types set no badge.
		this.hintGongGao.SetActive(false);
		this.hintJiangLi.SetActive(false);
		using (List<PlayerMailDetail>.Enumerator enumerator = this.mails.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PlayerMailDetail current = enumerator.Current;
				if (current.status == 0)
				{
                    if (current.mailType == 1) {
                        this.hintGongGao.SetActive(true);
                    }
                    if (current.mailType == 2) {
                        this.hintJiangLi.SetActive(true);
                    }
				}
			}
		}
	}

	protected override void DoAfterEnable()
	{
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(new Action<GameObject>(this.OnCloseClick));
	}
}
