/*
 * Binds one mail to a list row: title, sender, send time, a summary line and an unread marker.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
public class MailRowProp : ListItemBase<PlayerMailDetail>
{
	public UILabel titleLabel;

	public UILabel senderLabel;

	public GameObject statusIcon;

    public UILabel abs;

    public UILabel sendTime;

	private void Awake()
	{
		// Widgets are taken by index, so labels must be ordered title, sender, summary, time, and
		// the first click wrapper must open the detail.
		List<UILabel> list = base.GetComponent<UILabelContainer>().labels;
		List<GameObject> list2 = base.GetComponent<GameObjectContainer>().pars;
		List<OnClickWrapper> list3 = base.GetComponent<OnClickContainer>().onClickWrappers;
		this.onDetailClick = list3[0];
		this.titleLabel = list[0];
		this.senderLabel = list[1];
		this.statusIcon = list2[0];
        this.abs = list[2];
        this.sendTime = list[3];
	}

	protected override void DoBindValue(PlayerMailDetail mail)
	{
        this.titleLabel.text = mail.title;
		this.senderLabel.text = mail.sender;
        this.sendTime.text = mail.sendTime;

        // When abs is null or empty, the summary shows the full content instead.
        if (string.IsNullOrEmpty(mail.abs))
        {
            this.abs.text = mail.content;
        }
        else
        {
            this.abs.text = mail.abs;
        }

		// The icon shows only for status 0, the value named Status_New on PlayerMailDetail.
		if (mail.status == 0)
		{
			this.statusIcon.SetActive(true);
		}
		else
		{
			this.statusIcon.SetActive(false);
		}
	}
}
