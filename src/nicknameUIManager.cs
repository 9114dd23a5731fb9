/*
 * Nickname window that offers a random name and submits the player's choice. Start loads two text
 * assets, splits each into lines and shows one line from each joined together, and the random
 * button rerolls from the cached arrays. Confirm rejects names that are too long, contain a space
 * or fail WordFilter, then sends LoginWrapper.SetNickName. On an accepted name it reports role
 * creation to the SDK helper, closes this window and opens the prologue with the nickname. The
 * label it reads and writes is the first entry of the UILabelContainer, taken in InitOther.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class nicknameUIManager : UIManager
{
	public UILabel label;


	protected override void InitOther()
	{
		List<UILabel> labels = gameObject.GetComponent<UILabelContainer>().labels;
		label = labels[0];
	}


	/// <summary>
	/// The split lines are kept in fields, so rerolls still work after both text assets are
	/// unloaded at the end of Start.
	/// </summary>
	string[] lineArray1; // rand name1
	string[] lineArray2; // rand name2
	void Start()
	{
		// Init
		TextAsset ta1 = Resources.Load("Others/Names/name1", typeof(TextAsset)) as TextAsset;
		string txt1 = ta1.text;
		lineArray1 = txt1.Split('\n');

		TextAsset ta2 = Resources.Load("Others/Names/name2", typeof(TextAsset)) as TextAsset;
		string txt2 = ta2.text;
		lineArray2 = txt2.Split('\n');


		// rand
		label.text = lineArray1[UnityEngine.Random.Range(0, lineArray1.Length)] + lineArray2[UnityEngine.Random.Range(0, lineArray2.Length)];

		Resources.UnloadAsset(ta1);
		Resources.UnloadAsset(ta2);
	}

	void OnRandomNickNameClick(GameObject sender)
	{
		label.text = lineArray1[UnityEngine.Random.Range(0, lineArray1.Length)] + lineArray2[UnityEngine.Random.Range(0, lineArray2.Length)];
	}

	void OnConfirmNickNameClick(GameObject sender)
	{
		string s = label.text;
		char[] cArr = s.ToCharArray();
		int len = 0;
		foreach (char c in cArr)
		{
			// Characters above 255 count as two units. Six CJK characters give 12 and pass, seven
			// give 14 and fail, and "abc" plus five CJK characters gives 3 + 10 = 13 and fails.
			if (Convert.ToInt32(c) > 255)
			{
				len = len + 2;
			}
			else
			{
				len = len + 1;
			}
		}
		if (len > 12)
		{
			ShowWarning(Localization.instance.Get("tip"), Localization.instance.Get("warning_nickNameTooLong"), Localization.instance.Get("sure"), null, false);
			return;
		}
		
		SetNicknameRequest request = new SetNicknameRequest();
		var name = label.text;
		request.nickname = name;
		// The space check runs after the length check, so an over-long name with spaces only gets
		// the length warning.
		if (name.Contains(" "))
		{
			ShowWarning(Localization.instance.Get("tip"), Localization.instance.Get("warning_name_no_blank"), Localization.instance.Get("sure"), null, false);
			return;
		}
		if (!WordFilter.IsValid(name))
		{
			ShowWarning(Localization.instance.Get("tip"), Localization.instance.Get("warning_name_invalid"), Localization.instance.Get("sure"), null, false);
			return;
		}
		LoginWrapper.SetNickName(name, (string error, SetNicknameResponse x) =>
		{
			if (error == null)
			{
				// nicknameUsed false means the server accepted the name, and only then does the
				// role get created.
				if (!x.nicknameUsed)
				{
					U9SDKHelper.instance.createRole(HttpWrapper.instance.serverDbName, HttpWrapper.instance.PlayerInfo.playerId, name);


					// The window closes first, and the prologue opens in the ReturnBack callback
					// with the nickname as its only parameter.
					ReturnBack(gameObject, () =>
					{
						TransTo(UIController.instance.uiManager.gameObject,
							"ui_win_prologue",
							new object[] { request.nickname }, true, null);
					});
				}
				else
				{
					ShowWarning(Localization.instance.Get("tip"), Localization.instance.Get("warning_nick_name_is_used"), Localization.instance.Get("sure"), null, false);
				}
			}
			else
			{
				// A request error is only logged, so the window stays open with no warning shown.
				Debug.LogError(error);
			}
		});

	}

}
