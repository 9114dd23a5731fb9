/*
 * Sets up a mail list whose rows are built from the ui_win_mail_content prefab with a MailRowProp
 * on each.
 */
using System;
using ProtoBuf;
using UnityEngine;
public class MailList : ListBase<PlayerMailDetail>
{
    protected override string PrefabName
	{
		get
		{
			return "ui_win_mail_content";
		}
	}

	protected override Type ItemType
	{
		get
		{
			return typeof(MailRowProp);
		}
	}
}
