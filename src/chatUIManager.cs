/*
 * Chat window. A coroutine polls the server every deltaT seconds, sending the last received time
 * so the server returns newer messages. Rows are added with separate prefabs for the player's own
 * messages and for others' messages. Speaking needs at least one of the KEY_XIAOLABA items, and
 * its count is refreshed from the server's reply. A head panel lists selectable heads fetched from
 * the server; picking one sends the choice and closes the panel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;



public class chatUIManager : UIManager
{	
	/// <summary>
	/// Package item that speaking requires.
	/// </summary>
	private const string KEY_XIAOLABA = "item_xiaohao_xiaolaba";
	/// <summary>
	/// Cache group for the two chat row prefabs.
	/// </summary>
	private const string GROUP = "UI_CHAT_MAIN";
	public const string Default_Head = "wujiang_qxjg2";
	public UIInput input;
	public UIGrid grid;
	public UIScrollView chatArea;

	public UIPanel headsPanel;
	public UIGrid headsGrid;

	/// <summary>
	/// Polling interval in seconds; initChat sets it to 20.
	/// </summary>
	float deltaT;
	/// <summary>
	/// Server time string used as a cursor. It starts at "-1" and is updated from responses so each
	/// request asks for newer messages only.
	/// </summary>
	string time;

	int NUM_XIAOLABA;
	
	PackageItemInfo ITEM_XIAOLABA;

	/// <summary>
	/// Fills the fields from the container components, so index order matters: grids[0] is the chat
	/// list and grids[1] is the head grid.
	/// </summary>
	protected override void InitOther()
	{
		this.ShowWindowAni = true;
		this.BackWindowAni = true;
		this.ShowShadow = true;

		List<UIInput> tmpInputs = this.GetComponent<UIInputContainer>().inputs;
		List<UIGrid> tmpGrids = this.GetComponent<UIGridContainer>().grids;
		List<GameObject> tmpPars = this.GetComponent<GameObjectContainer>().pars;
		List<UIPanel> tmpPanels = this.GetComponent<UIPanelContainer>().panels;
		
		this.input = tmpInputs[0];
		this.grid = tmpGrids[0];
		this.chatArea = tmpPars[0].GetComponent<UIScrollView>();
		this.headsPanel = tmpPanels[0];
		this.headsGrid = tmpGrids[1];

	}

	/// <summary>
	/// The first request goes out at once, then one every deltaT seconds until the coroutine is
	/// stopped.
	/// </summary>
	IEnumerator syncChat()
	{
		while(true)
		{
			doSyncRequest();
		
			yield return new WaitForSeconds(deltaT);
		}
	}

	/// <summary>
	/// Chat state is reset before onFinished, and polling starts afterwards.
	/// </summary>
	protected override void DoInitShow(object[] objs, Action onFinished)
	{
		this.initChat();
		onFinished();
		
		StartCoroutine(this.syncChat());
	}

	public void initChat()
	{
		this.grid.sortByPos = false;
		this.chatArea.relativePositionOnReset = Vector2.one;
		this.input.value = string.Empty;
		this.input.label.text = string.Empty;

		deltaT = 20;
		time = "-1";
		NGUITools.SetActive(headsPanel.gameObject, false);
		
		for(int i = 0; i < grid.transform.childCount; i++)
		{
			Utils.Free(grid.transform.GetChild(i).gameObject);
		}
		
		for(int i = 0; i < headsGrid.transform.childCount; i++)
		{
			Utils.Free(headsGrid.transform.GetChild(i).gameObject);
		}

		// The item is looked up once per show, and after each send its count is overwritten from
		// the server reply.
		ITEM_XIAOLABA = HttpWrapper.instance.GetPackageItem(KEY_XIAOLABA);
		
	}

	void doSyncRequest()
	{
		ServerAccept acc = new ServerAccept();
		acc.accStr = time;
		HttpWrapper.instance.syncChatInfo(acc, (ChatInfo x)=>
		{
			this.addChat(x.detailList);
			// The cursor advances only when messages arrived, so an empty poll keeps the previous
			// time.
			if(x.detailList != null)
			{
				if(x.detailList.Count != 0)
				{
					time = x.time; 
				}
			}
		});
	}

	void OnSpeakClick(GameObject sender)
	{
		// A missing item or a count of zero blocks speaking and shows an alert with only a confirm
		// button.
		if(ITEM_XIAOLABA == null || ITEM_XIAOLABA.count <= 0)
		{
			Localization loc = Localization.instance;
			ShowAlertView(loc.Get("BuyTitle"), loc.Get("chat_buyxiaolaba"), loc.Get("sure"), null, string.Empty, null);
			return;
		}
		
		string text = input.value; //不合法的text需要过滤
		if(string.IsNullOrEmpty(text))
		{
			return;
		}
		ServerAccept2 acc = new ServerAccept2();
		acc.accStr1 = time;
		// The filtered text goes out with the current cursor. The reply carries new messages, the
		// new time and the remaining item count.
		acc.accStr2 = WordFilter.FilterInvalid(text);
		HttpWrapper.instance.doChat(acc, (ChatInfo x)=>
		{
			ITEM_XIAOLABA.count = x.num_xiaolaba;
			
			this.addChat(x.detailList);
			
			// Unlike polling, the cursor is updated here even when the reply holds no messages.
			time = x.time;

			input.value = string.Empty;
			input.label.text = string.Empty;
		});
	}

	/// <summary>
	/// Both row prefabs are cached before rows are built. Each message then picks its prefab by
	/// isMy, and the grid and scroll view are reset once afterwards.
	/// </summary>
	void addChat(List<ChatDetail> chatList)
	{
		if(chatList == null || chatList.Count == 0)
		{
			return;
		}
		List<string> assets = new List<string>();
		AddAsset(assets, "ui_win_chat_detail");
		AddAsset(assets, "ui_win_chat_detail_left");

		ObjectCache.instance.CacheAssets(false, GROUP, null, delegate(){
			foreach(var tmp in chatList)
			{
				if(tmp.isMy)
				{
					initMySpeak(tmp);
				}else
				{
					initOtherSpeak(tmp);
				}
			}
			grid.Reposition();
			this.chatArea.ResetPosition();		
		}, assets.ToArray());
	}

	/// <summary>
	/// Builds an own-message row. ChatRowProp is added if the prefab lacks it, and the grid's layer
	/// is copied so the row renders with the grid.
	/// </summary>
	void initMySpeak(ChatDetail detail)
	{
		GameObject obj = ObjectCache.instance.CreateObject("ui_win_chat_detail", false) as GameObject;
		Utils.SetActive(obj, true);

		ChatRowProp prop = obj.GetComponent<ChatRowProp>();
		if(prop == null )
		{
			prop = obj.AddComponent<ChatRowProp>();
		}

        Utils.MakeRelation(obj, grid.gameObject, true);
		
		NGUITools.SetLayer(obj.gameObject, grid.gameObject.layer);

		prop.BindValue(detail, true);
	}

	/// <summary>
	/// Same as initMySpeak but with the left-hand prefab and isMy passed as false.
	/// </summary>
	void initOtherSpeak(ChatDetail detail)
	{
		GameObject obj = ObjectCache.instance.CreateObject("ui_win_chat_detail_left", false) as GameObject;
		Utils.SetActive(obj, true);
		
		ChatRowProp prop = obj.GetComponent<ChatRowProp>();
		if(prop == null )
		{
			prop = obj.AddComponent<ChatRowProp>();
		}
		
		Utils.MakeRelation(obj, grid.gameObject, true);
		
		NGUITools.SetLayer(obj.gameObject, grid.gameObject.layer);
		
		prop.BindValue(detail, false);

	}

	void OnCloseClick(GameObject sender)
	{
		this.ReturnBack(sender, null);
	}

	/// <summary>
	/// Fetches the available heads, clears the old head rows, then builds one row per id. Each
	/// row's click is routed to chooseHead.
	/// </summary>
	void OnChangeLogoClick(GameObject sender)
	{
		ServerAccept acc = new ServerAccept();
		HttpWrapper.instance.getChatHeads(acc, (ChatHeadsInfo pb)=>
		{
			// Iterates from the last child down while freeing them.
			for(int i = headsGrid.transform.childCount - 1; i >= 0; i--)
			{
				Utils.Free(headsGrid.transform.GetChild(i).gameObject);
			}

			List<string> assets = new List<string>();
			AddAsset(assets, "ui_win_chat_head");
			ObjectCache.instance.CacheAssets(null, ()=>
			{
				NGUITools.SetActive(headsPanel.gameObject, true);
				
				foreach(string t in pb.wujiangIds)
				{
					GameObject obj = ObjectCache.instance.CreateObject("ui_win_chat_head", false) as GameObject;
					NGUITools.SetActive(obj, true);
					
					Utils.MakeRelation(obj, this.headsGrid.gameObject, true);
					
					NGUITools.SetLayer(obj.gameObject, headsGrid.gameObject.layer);
					
					ChatHeadProp prop = obj.GetComponent<ChatHeadProp>();
					if(prop == null)
					{
						prop = obj.AddComponent<ChatHeadProp>();
					}
					
					AtlasHelper.BindDropSprite(prop.head, t);
					prop.wujiangId = t;
					prop.BindItemClick(this.chooseHead);
				}

				this.headsGrid.Reposition();
			}, assets.ToArray());
		});
	}

	void OnchooseHeadCloseClick(GameObject sender)
	{
		NGUITools.SetActive(headsPanel.gameObject, false);
	}

	/// <summary>
	/// Sends the chosen id with the chat cursor. The reply may contain new messages, handled as in
	/// polling, and then the head panel is closed.
	/// </summary>
	public void chooseHead(string wujiangId)
	{
		ServerAccept2 accept = new ServerAccept2();
		accept.accStr1 = wujiangId;
		accept.accStr2 = this.time;
		HttpWrapper.instance.chooseChatHead(accept, (ChatInfo x)=>
		{
			this.addChat(x.detailList);
			
			if(x.detailList != null)
			{
				if(x.detailList.Count != 0)
				{
					time = x.time; 
				}
			}
			
			NGUITools.SetActive(this.headsPanel.gameObject, false);
		});
	}


	void OnStretchClick(GameObject sender)
	{
		OnchooseHeadCloseClick(sender);
	}
	
	/// <summary>
	/// A click on the background shadow closes the window like the close button.
	/// </summary>
	protected override void DoAfterEnable()
	{
		Shadow.instance.BindBackgroundClickAction(this.OnCloseClick);
	}

}
