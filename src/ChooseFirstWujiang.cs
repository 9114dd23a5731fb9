/*
 * A screen where a new player picks a first character from candidates sent by the server. Showing
 * it requests the candidate list and collects every needed asset name: models, weapons, stand
 * animations, the scene and its day lightmap. It caches these under groupName, then places the 3D
 * models and labels and loads the scene before calling onFinished. DoEnable creates a dedicated
 * camera, and DeActive destroys it, recycles the 3D objects and clears the cache group. The
 * selection is kept in chooseIndex. Confirming sends the choice to the server and, on success,
 * moves to the prologue window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;
using LocalUtils;

/// <summary>
/// Protobuf message for one candidate; the numbers are wire tags and every member is required.
/// </summary>
[ProtoContract]
public class WujiangInfo
{
	[ProtoMember(1, IsRequired = true)]
	public string name;
	[ProtoMember(2, IsRequired = true)]
	public int weaponHandType;
	[ProtoMember(3, IsRequired = true)]
	public string weaponName;
	[ProtoMember(4, IsRequired = true)]
	public string assistWeaponName;
	[ProtoMember(5, IsRequired = true)]
	public float height;
}

/// <summary>
/// Response of getPlayerFirstWujiangList: the candidates plus the nickname passed on to the
/// prologue.
/// </summary>
[ProtoContract]
public class FirstWuJiangList
{
	[ProtoMember(1, IsRequired = true)]
	public List<WujiangInfo> wujiangs{get;set;}
	
	[ProtoMember(2, IsRequired = true)]
	public  string nickName;
}

public class ChooseFirstWujiang : UIManager 
{
	/// <summary>
	/// Slots line up by index with wujiangs. DoInitShow writes to chooseWuJiangs[i] for every
	/// candidate, so there must be at least as many slots as candidates.
	/// </summary>
	public ChooseFirstWujiangContent[] chooseWuJiangs;
	
	private HttpBehaviour http;
	private List<WujiangInfo> wujiangs;
	private string nickName;
	
	private GameObject cfwCam;
	
	/// <summary>
	/// -1 means nothing has been chosen yet; the confirm handler refuses that value.
	/// </summary>
	private int chooseIndex = -1;
		
	/// <summary>
	/// Cache group for this screen's assets, released in DeActive.
	/// </summary>
	private string groupName = "ChooseFirst";
	
	/// <summary>
	/// Resolves the actor's job from the actor table, then the action, fx and sound names for the
	/// state. All three are added only when an action name exists.
	/// </summary>
	private void AniAsset(string characterName, string stateName, List<string> assets)
	{
		IResTable actorTbl =  ResTableContainer.Get("actor");
        string job = actorTbl.Get(characterName, "job");
        string actionName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Action);
        string fxName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Fx);
        string soundName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Sound);
        if (!string.IsNullOrEmpty(actionName))
        {
            AddAsset(assets, actionName);
            AddAsset(assets, fxName);
            AddAsset(assets, soundName);
        }
	}
	
	string SceneName
	{
		get
		{
			return "xrjm";
		}
	}
	
	void CheckAssets(List<string> assets)
	{
		for(int i = 0; i < wujiangs.Count; i++)
		{
			WujiangInfo tmp = wujiangs[i];
			ModelWrapper.PrepareResOfModel(tmp.name, assets);
			ModelWrapper.PrepareResOfEquip(tmp.weaponName, assets);
			
			// Hand type 2 also loads the assist weapon.
			if(tmp.weaponHandType == 2)
			{
				ModelWrapper.PrepareResOfEquip(tmp.assistWeaponName, assets);
			}
			
			AniAsset(tmp.name, "stand", assets);
		}

		string sceneName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
        string lightmapName = ResTableFullNameWrapper.GetLightmapFullName(sceneName, LightmapTime.Day);
        AddAsset(assets, sceneName);
        AddAsset(assets, lightmapName);
	}
	
	/// <summary>
	/// Parents obj at the origin of root3d with unit scale, starts its stand animation and puts it
	/// on the Default layer.
	/// </summary>
	void InitObj(GameObject obj, string name, GameObject root3d)
	{
		obj.transform.parent = root3d.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
		obj.transform.localScale = Vector3.one;
		Utils.SetActive(obj, true);
		
		AnimationBehaviour ab = ModelWrapper.BindState(obj, 2, name, "stand");
		ab.SetWrapMode(2, true, true);
		Utils.SetLayer(obj, LayerManager.Default);
	}
	
	void DoInitShow()
	{		
		for(int i = 0; i < wujiangs.Count; i++)
		{
			WujiangInfo wuJiang = wujiangs[i];
			// Candidate i sits at x = 1.8 − 1.8i and is turned 12i − 24 degrees about y. For i =
			// 0, 1, 2 that gives x of 1.8, 0 and −1.8, and angles of −24, −12 and 0.
			UI3DHelper.instance.Load3DAniModel(wuJiang.name, wuJiang.weaponHandType, 
		                                    wuJiang.weaponName, wuJiang.assistWeaponName, "stand", 
		                                    new Vector3(1.8f - 1.8f * i, 0, 0), new Vector3(0, 12*i-24, 0), Vector3.one);

            chooseWuJiangs[i].name.text = ResTableFullNameWrapper.GetItem("actor", wuJiang.name, "title");
		}
	}	
	
	void LoadScene()
	{
		UI3DHelper.instance.Load3DSence(this.SceneName, LightmapTime.Day);
	}
	
	/// <summary>
	/// Scene building waits for two async steps in order: the server list, then asset caching.
	/// onFinished runs only after both succeed. A request error is only logged, so onFinished is
	/// not called in that case.
	/// </summary>
	protected override void DoInitShow(object[] pars, Action onFinished)
	{		
		http = HttpBehaviour.instance;

		ServerAccept accp = new ServerAccept();
		accp.accStr = "getPlayerFirstWujiangList";
		http.Request<ServerAccept, FirstWuJiangList>("getPlayerFirstWujiangList", accp, (e, x)=>
			{
				if(e == null)
				{
					wujiangs = x.wujiangs;
					nickName = x.nickName;
			
					List<string> assets = new List<string>();
					CheckAssets(assets);
					ObjectCache.instance.CacheAssets(false, groupName, null, ()=>{
						DoInitShow();
						LoadScene();
						
						if(onFinished!=null)
							onFinished();
					}, assets.ToArray());
				}else
				{
					Debug.LogError(e);
				}
			}, true, true, true, true);
	}
	
	
	/// <summary>
	/// The second slot (index 1) is selected before the base shows the UI.
	/// </summary>
	protected override void DoShowUI ()
	{
	    Onwujiang2Click(this.gameObject);
	    
	    base.DoShowUI();
	}

    /// <summary>
    /// Hides the main scene so only this screen's scene is displayed.
    /// </summary>
    protected override void DoShow3D()
    {
        MainSceneLoader.instance.ShowScene(false);
        UI3DHelper.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightmapTime.Day);
    }
	
	protected override void DeActive ()
	{
		MonoBehaviour.Destroy(cfwCam);
		cfwCam = null;
		
		FXManager.instance.StopFXsImmediately();
		if(UI3DHelper.instance != null)
		{
			UI3DHelper.instance.RecycleAll();
		}
		LightmapWrapper.Clear();
		
		ObjectCache.instance.ClearGroup(groupName, false);
	}
	
	/// <summary>
	/// The battle camera is disabled and replaced by a perspective camera. It clears only depth,
	/// draws at depth 2 and renders just the Default, Body and Weapon layers. It is created once
	/// and kept until DeActive.
	/// </summary>
	protected override void DoEnable ()
	{
		BattleCamera.instance.DisableCamera();
		if(cfwCam == null)
		{
            cfwCam = new GameObject("cfwLookForCam");
            Camera looFor = cfwCam.AddComponent<Camera>();
            looFor.clearFlags = CameraClearFlags.Depth;
            looFor.depth = 2;
            looFor.cullingMask = (1 << LayerManager.Default) | 
                (1 << LayerManager.Body) | 
                (1 << LayerManager.Weapon);
            looFor.fieldOfView = 30;
            looFor.nearClipPlane = 0.01f;
            looFor.farClipPlane = 300;
            looFor.transform.localPosition = new Vector3(-1,1.1f, 6.68f);
            looFor.transform.localRotation = Quaternion.Euler(2.5f, 171.2f, 0);
            looFor.orthographic = false;
		}
	}
	
	protected override void DoActive ()
	{
	}
	
	/// <summary>
	/// Turns on the choose marker of the selected slot and turns it off on every other slot.
	/// </summary>
	void Choose(int index)
	{
		chooseIndex = index;
		for(int i=0;i<chooseWuJiangs.Length;++i )
		{
			if(chooseIndex == i)
				Utils.SetActive(chooseWuJiangs[i].choose, true);
			else
				Utils.SetActive(chooseWuJiangs[i].choose, false);
		}
	}
	
	void Onwujiang1Click(GameObject sender)
	{
		Choose(0);
	}
	
	void Onwujiang2Click(GameObject sender)
	{
		Choose(1);
	}
	
	void Onwujiang3Click(GameObject sender)
	{
		Choose(2);
	}
	
	void OnConfirmNickNameClick(GameObject sender)
	{
		// Only indexes 0 to 2 may be confirmed; anything else shows a warning and sends nothing.
		if(chooseIndex == -1 || chooseIndex > 2)
		{
			ShowWarning(string.Empty, Localization.instance.Get("warning_choose_first_wujiang"), Localization.instance.Get("sure"), null);
			return;
		}
		
		ServerAccept2 accp = new ServerAccept2();
		string wujiangId = wujiangs[chooseIndex].name;
		accp.accStr1 = wujiangId;
		IResTable company = ResTableContainer.Get("actor");
        // The request carries the candidate id and its headFullName from the actor table.
        accp.accStr2 = company.Get(wujiangId, "headFullName");
		http.Request<ServerAccept2, ServerAccept>("confirmFirstWujiang", accp, (e, x)=> 
			{
				if(e == null)
				{
					// Only the response "1" counts as success; it passes the nickname and chosen
					// id to the prologue window.
					if(x.accStr.Equals("1"))
					{
						TransTo(gameObject, "ui_win_prologue", new object[]{ nickName, wujiangId });
					}else
					{
						Debug.LogError("wrong response code");
					}
				}else
				{
					Debug.LogError(e);
				}
			});
	}
}
