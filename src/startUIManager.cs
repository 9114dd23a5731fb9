/*
 * Runs the start screen: it connects to the server, runs a resource update when a DownloadManager
 * exists, then offers login, zone choice and entry into the game, while a random 3D model plays
 * idle actions in the background. Two flags, isConnect and connectDone, are shared by the connect
 * callbacks, the update callbacks and the DoConnectAndLogin coroutine, which polls them each
 * frame. A successful login passes the server's zone list to CheckZoneInfo; the zone picker then
 * works on that sorted list in pages of ten ids. InitOther must bind the widget fields before
 * Start and the other handlers use them.
 */
using LocalUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class startUIManager : UIManager
{
    //界面详细信息
    private const string SceneName = "dl";
    /// <summary>
    /// Lighting passed to ShowScene once the cached scene assets finish loading in DoInitShow.
    /// </summary>
    private LightmapTime LightTime = LightmapTime.Day;
    /// <summary>
    /// Used for CacheAssets in DoInitShow and for ClearGroup in DeActive, so assets cached for this
    /// screen are released together.
    /// </summary>
    private const string groupName = "Start";
    private GameObject login;
    private GameObject register;
    private GameObject zone;
    private FingerMove fingerMover;
    private UISlider progress;
    private UILabel status;
    private UILabel total;
    private UIPanel progressPanel;
    private UIPanel loginPanel;
    private UIPanel u9login;
    private UIInput password;
    private UIInput account;
    private UIInput rAccount;
    private UIInput rPassword;
    private UIInput repassword;
    private ZoneProp zones;
    private UILabel zoneName;
    private UILabel zoneStatus;
    private UILabel zoneNum;
    private UILabel nameLabel;
    /// <summary>
    /// Filled by CheckZoneInfo and kept sorted by zoneId, highest first; curZoneIndex and the
    /// picker cards index into this list.
    /// </summary>
    private List<ZoneStatus> zoneInfo = new List<ZoneStatus>();
    private string curZoneDbName;
    private string curZoneName;
    /// <summary>
    /// Page of ten zone ids; page i covers ids i*10+1 to (i+1)*10, so page 2 holds ids 21 to 30.
    /// </summary>
    private int curZonePartIndex;
    private Color COLOR_GREEN = Color.green;
    private Color COLOR_RED = Color.red;
    private Color COLOR_YELLOW = Color.yellow;

    //玩家数据
    private string pwdStr;
    //Conncet and Login
    private bool isConnect;
    /// <summary>
    /// connectDone turns true when a connect or update attempt has finished, even if it failed;
    /// isConnect turns true only after success, so connectDone true with isConnect false means the
    /// attempt failed.
    /// </summary>
    private bool connectDone;

    /// <summary>
    /// Stays -1 until CheckZoneInfo runs after login; the picker methods read
    /// zoneInfo[curZoneIndex], so they need that call first.
    /// </summary>
    private int curZoneIndex = -1;

    //功能类，和3D类
    private GameObject obj;
    /// <summary>
    /// Camera made once in DoEnable and destroyed in DeActive.
    /// </summary>
    private GameObject cfwCam;
    /// <summary>
    /// Key of the model now shown; Load3DWuJiang compares against it so a reload does not pick the
    /// same key twice in a row.
    /// </summary>
    private string wuJiang = null;


    /// <summary>
    /// Binds fields by position from the container components, so the order of items in each
    /// container must match these indices; for example label slot 5 must be the model name label
    /// and input slot 0 the login password.
    /// </summary>
    protected override void InitOther()
    {
        hideTopWindow = true;

        List<UISlider> sls = GetComponent<UISliderContainer>().sliders;
        List<UILabel> las = GetComponent<UILabelContainer>().labels;
        List<UIInput> inputs = GetComponent<UIInputContainer>().inputs;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UIPanel> panels = GetComponent<UIPanelContainer>().panels;
        progress = sls[0];
        status = las[0];
        total = las[1];
        zoneName = las[2];
        zoneStatus = las[3];
        zoneNum = las[4];
        nameLabel = las[5];
        password = inputs[0];
        account = inputs[1];
        rAccount = inputs[2];
        rPassword = inputs[3];
        repassword = inputs[4];
        login = pars[0];
        register = pars[1];
        zone = pars[2];
        fingerMover = pars[3].GetComponent<FingerMove>();
        progressPanel = panels[0];
        loginPanel = panels[1];
        // ZoneProp is added to the third panel at runtime and initialised before the picker code
        // reads its grids and labels.
        zones = panels[2].gameObject.AddComponent<ZoneProp>();
        u9login = panels[3];
        zones.Init();

        // A swipe either way only reloads a new random model.
        fingerMover.onSlideLeft = Reload3DWuJiang;
        fingerMover.onSlideRight = Reload3DWuJiang;

        ButtonList.Clear();
    }

    /// <summary>
    /// Any edit to the password field drops the stored hash that SetPanelPwd set, since the masked
    /// text no longer stands for it.
    /// </summary>
    private void OnInputPwd()
    {
        pwdStr = null;
    }

    /// <summary>
    /// Resets the progress widgets and starts the first connection; the audio flags are the inverse
    /// of the MusicSetting off switches.
    /// </summary>
    void Start()
    {
        password.onChange.Add(new EventDelegate(OnInputPwd));
        progress.value = 0;
        status.text = string.Empty;
        total.text = string.Empty;
        ConnectServer();

        SingletonBehaviour<AudioManager>.instance.MusicEnabled = !MusicSetting.Music_OFF;
        SingletonBehaviour<AudioManager>.instance.SoundEnabled = !MusicSetting.Sound_OFF;
    }

    /// <summary>
    /// onFinished is invoked before asset caching starts, so the caller does not wait for loading;
    /// the scene is shown only in the CacheAssets completion callback, once the scene and its day
    /// lightmap are cached under groupName.
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        ResTableContainer.C();
        base.DoInitShow(pars, () =>
            {
            List<string> cmpSceneRes = new List<string>();
            string SceneFullName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
            string LightmapFullName = ResTableFullNameWrapper.GetLightmapFullName(SceneFullName, LightmapTime.Day);
            AddAsset(cmpSceneRes, SceneFullName);
            AddAsset(cmpSceneRes, LightmapFullName);
            onFinished.Invoke();
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
                    {
                SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightTime);
            }, cmpSceneRes.ToArray());
            Coroutine c1 = StartCoroutine(DoInit());
        });
    }

    /// <summary>
    /// Waits one frame before initialising audio and starting the background music.
    /// </summary>
    IEnumerator DoInit()
    {

        yield return null;
        SingletonBehaviour<AudioManager>.instance.InitAudios();
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2);
    }

    /// <summary>
    /// Clears both flags so a retry starts from an unfinished, unconnected state, and hides the
    /// panels until the result reaches AfterConnectServer; the login panel is hidden only when a
    /// DownloadManager exists.
    /// </summary>
    private void ConnectServer()
    {
        isConnect = false;
        connectDone = false;

        LocalUtils.Utils.SetActive(progressPanel.gameObject, false);
        if (SingletonBehaviour<DownloadManager>.instance != null)
        {
            LocalUtils.Utils.SetActive(loginPanel.gameObject, false);
        }
        LocalUtils.Utils.SetActive(u9login.gameObject, false);

		SingletonBehaviour<HttpBehaviour>.instance.ConnectServer(AfterConnectServer);
	}

	/// <summary>
	/// Takes one of three paths: an HTTP error sets connectDone but leaves isConnect false and
	/// shows a retry warning that returns to ShowLogin; success without a DownloadManager skips the
	/// update and sets both flags at once; success with one hands control to RequireResource, whose
	/// callbacks set the flags later.
	/// </summary>
	private void AfterConnectServer(string httpErr, ConnectServer response)
	{
		if (string.IsNullOrEmpty(httpErr))
		{
			// A config string from the server is saved only when it is non-empty.
			if (!string.IsNullOrEmpty(response.config))
			{
                SingletonBehaviour<ResourceManager>.instance.saveConfig(response.config);
			}
			if (SingletonBehaviour<DownloadManager>.instance == null)
			{
                SingletonBehaviour<InitManager>.instance.afterUpdate(false, false);
				ShowLogin();
				connectDone = true;
				isConnect = true;

				return;
			}
			SingletonBehaviour<DownloadManager>.instance.RequireResource(ShowDownloadState, UpdateError, UpdateDone, UpdateFromStore);
		}
		else
		{
			connectDone = true;
			ShowWarning(Localization.instance.Get("networking_cannotConnect"), Localization.instance.Get("networking_confirmNet"), Localization.instance.Get("networking_retry"), delegate
			{
				ShowLogin();
			});
		}
	}

    /// <summary>
    /// Bar value is the clamped ratio and the text shows megabytes rounded to two places; 1572864
    /// of 3145728 bytes gives a value of 0.5 and the text "1.5M/3M".
    /// </summary>
    private void ShowProgress(int downloadedSize, int totalSize)
    {
        progress.value = Mathf.Clamp01(downloadedSize *1f / totalSize * 1f);
        float downloadM = Mathf.RoundToInt(downloadedSize / 1048576.0f * 100) / 100.0f;
        float totalM = Mathf.RoundToInt(totalSize / 1048576.0f * 100) / 100.0f;
        total.text = downloadM.ToString() + "M/" + totalM.ToString() + "M";
    }

    /// <summary>
    /// States other than these three leave the status text as it was.
    /// </summary>
    private void ShowStatus(UpdateState state)
    {
        switch (state)
        {
            case UpdateState.CheckResource:
                status.text = Localization.instance.Get("CheckResource");
                break;
            case UpdateState.Update:
                status.text = Localization.instance.Get("UpdateResource");
                break;
            case UpdateState.unZip:
                status.text = Localization.instance.Get("unZipResource");
                break;
        }
           
    }

    /// <summary>
    /// The panel is made visible on every report; during CheckResource the bar is reset and the
    /// size text cleared instead of showing sizes.
    /// </summary>
    private void ShowDownloadState(UpdateState state, int downloadedSize, int totalSize)
    {
        LocalUtils.Utils.SetActive(progressPanel.gameObject, true);
        ShowStatus(state);
        if (state == UpdateState.CheckResource)
        {
            progress.value = 0;
            total.text = string.Empty;
            return;
        }

        ShowProgress(downloadedSize, totalSize);
    }

    /// <summary>
    /// The error string is used as a localization key; isConnect stays false, so a later login
    /// click goes through DoConnectAndLogin and connects again.
    /// </summary>
    private void UpdateError(string error)
    {
        connectDone = true;
        ShowWarning(Localization.instance.Get("error"), Localization.instance.Get(error), Localization.instance.Get("sure"), delegate
        {
            ShowLogin();
        });
    }

    /// <summary>
    /// Appends a fixed suffix to the password and hashes the result with Utils.Md5; the same input
    /// always gives the same string, which is what Register receives.
    /// </summary>
    private string Md5Pwd(string originPwd)
    {
        return Utils.Md5(originPwd + "$v5X&");
     }

    /// <summary>
    /// Shows six asterisks whatever the real length and keeps the hash in pwdStr until OnInputPwd
    /// clears it.
    /// </summary>
    private void SetPanelPwd(string pwd)
    {
        password.value = new string('*',6);
        pwdStr = pwd;
    }

    /// <summary>
    /// Shows only the U9 login panel and opens the notice window, passing AutoLogin as the action
    /// the window receives.
    /// </summary>
    void ShowLogin()
    {
        LocalUtils.Utils.SetActive(progressPanel.gameObject, false);
        LocalUtils.Utils.SetActive(u9login.gameObject, true);
        LocalUtils.Utils.SetActive(loginPanel.gameObject, false);

        Action onclick = AutoLogin;
        this.ShowWindow(gameObject, "ui_win_notice", new object[] { onclick });
    }

    /// <summary>
    /// Does nothing until a connection and update have finished successfully.
    /// </summary>
    private void AutoLogin()
    {
        if (isConnect)
        {
            DoLogin();
        }
    }

    /// <summary>
    /// When not yet connected the U9 buttons are disabled and DoConnectAndLogin connects first;
    /// that coroutine enables them again when it ends.
    /// </summary>
    void onLoginGameClick(GameObject obj)
    {
        if (isConnect)
        {
            DoLogin();
        }
        else
        {
            setU9GameBtnStatus(false);
            StartCoroutine(DoConnectAndLogin());
        }
    }

    // 连接服务器期间 U9 登录按钮不能点
    private void setU9GameBtnStatus(bool enable)
    {
        foreach (UIButton btn in u9login.GetComponentsInChildren<UIButton>(true))
        {
            btn.isEnabled = enable;
        }
    }

    /// <summary>
    /// Requests back resources when a DownloadManager exists, reports the update result to
    /// InitManager, then shows login; the flags are set last, after ShowLogin.
    /// </summary>
    void UpdateDone(bool updated, bool updateCode)
    {
        if (SingletonBehaviour<DownloadManager>.instance != null)
        {
            SingletonBehaviour<DownloadManager>.instance.RequireBackResource();
        }
        SingletonBehaviour<InitManager>.instance.afterUpdate(updated, updateCode);
        ShowLogin();
        connectDone = true;
        isConnect = true;
    }

    /// <summary>
    /// Replaces only the local x; the Y and Z helpers below do the same for their axis.
    /// </summary>
    void SetGameObjectPositionX(GameObject go, float x)
    {
        go.transform.localPosition = new Vector3(x, go.transform.localPosition.y, go.transform.localPosition.z);
    }

    void SetGameObjectPositionY(GameObject go, float y)
    {
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, y, go.transform.localPosition.z);
    }

    void SetGameObjectPositionZ(GameObject go, float z)
    {
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, z);
    }

	/// <summary>
	/// The warning's only action quits the game through U9SDKHelper, so the player cannot go on
	/// from here.
	/// </summary>
	private void UpdateFromStore()
	{
		string title = Localization.instance.Get("downloadFromStoreTitle");
		string content = Localization.instance.Get("downloadFromStoreContent");
		string ok = Localization.instance.Get("downloadFromStoreBtn");
		ShowWarning(title, content, ok, () =>
		{
			SingletonBehaviour<U9SDKHelper>.instance.GameQuit();
		});
	}

    /// <summary>
    /// Turns the string into UTF-8 bytes, lets MyStrHelper change them in place and reads them back
    /// as UTF-8; used on the zone id stored under "Zone", with Encode below doing the reverse step
    /// when it is saved.
    /// </summary>
    string Decode(string str)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
        MyStrHelper.Decode(bytes);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    string Encode(string str)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
        MyStrHelper.Encode(bytes);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Records the player id in several services and clears HttpWrapper state, sets up guide data
    /// only when a NewGuideController exists, shows the zone panel alone with the picker hidden,
    /// and picks the current zone from the response list.
    /// </summary>
    void afterLogin(UserLoginResponse x)
    {
        SingletonBehaviour<XqPushWrapper>.instance.registerAccount(x.playerId);
        SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.playerId = x.playerId;
        SingletonBehaviour<HttpWrapper>.instance.Clear();
        SingletonScriptable<DialogManager>.instance.InitDialog();
        if(SingletonBehaviour<NewGuideController>.instance != null)
        {
            SingletonBehaviour<NewGuideController>.instance.GuideHelper = SingletonScriptable<NewGuideHelpler>.instance;
            SingletonBehaviour<NewGuideController>.instance.InitGuide();
        }
        SingletonBehaviour<TopWindowContent>.instance.Init();
        SetActive(false, false, false,true);
        NGUITools.SetActive(zones.gameObject, false);
        CheckZoneInfo(x.zones);
        SingletonBehaviour<TalkingData>.instance.Login(x.playerId);
        TestinCrashHelper.SetUserInfo(x.playerId);
    }

    /// <summary>
    /// The SDK login callback yields a string array whose slots 0 to 4 become token, udid, channel,
    /// subChannel and platform; the U9Login reply goes to afterLogin, and null is passed for both
    /// failure handlers.
    /// </summary>
    void DoLogin()
    {
         SingletonBehaviour<U9SDKHelper>.instance.login(delegate(string[] pars)
		{
			U9LoginRequest req = new U9LoginRequest();
			req.token = pars[0];
			req.udid = pars[1];
			req.channel = pars[2];
			req.subChannel = pars[3];
			req.platform = pars[4];
			SingletonBehaviour<HttpWrapper>.instance.U9Login(req, delegate(UserLoginResponse x)
			{
				afterLogin(x);
			}, null);
		}, null);
    }

    /// <summary>
    /// Polls connectDone once per frame and logs in only if the attempt succeeded; the U9 buttons
    /// are enabled again on success and failure alike.
    /// </summary>
    private IEnumerator DoConnectAndLogin()
    {
        ConnectServer();
        while (true)
        {
            if (connectDone)
            {
                if (isConnect)
                {
                    DoLogin();
                }
                break;
            }
            yield return null;
        }
        setU9GameBtnStatus(true);
    }

    /// <summary>
    /// Checks run in order and the first failing one shows its warning and stops; once all pass,
    /// the same connect-or-login choice as onLoginGameClick follows, and the login itself goes
    /// through the SDK in DoLogin rather than these fields.
    /// </summary>
    void OnLoginClick(GameObject sender)
    {
        if (account.value == string.Empty)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("NullAccount"), Localization.instance.Get("sure"), null);
        }
        else if (password.value == string.Empty)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("NullSecret"), Localization.instance.Get("sure"), null);
        }
        else if (!AccountValidator.IsValidAccount(account.value))
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("InvalidAccount"), Localization.instance.Get("sure"), null);
        }
        else if (password.value.Length < 1)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("ShortSecret"), Localization.instance.Get("sure"), null);
        }
        else if (isConnect)
        {
            setU9GameBtnStatus(false);
            DoLogin();
        }
        else
        {
            setU9GameBtnStatus(false);
            StartCoroutine(DoConnectAndLogin());
        }
    }

    /// <summary>
    /// Shows the register panel alone.
    /// </summary>
    void OnRegisterClick(GameObject sender)
    {
        SetActive(false, false, true,false);
    }

    /// <summary>
    /// Each flag sets the active state of one of the four panels: login, U9 login, register and
    /// zone.
    /// </summary>
    void SetActive(bool boolLogin, bool boolu9Login, bool boolRegister,bool boolZone)
    {
        NGUITools.SetActive(login.gameObject, boolLogin);
        NGUITools.SetActive(u9login.gameObject, boolu9Login);
        NGUITools.SetActive(register.gameObject, boolRegister);
        NGUITools.SetActive(zone.gameObject, boolZone);
    }

    /// <summary>
    /// Checks run in order: both fields filled, password and account each 2 to 32 characters
    /// inclusive, account format, matching password repeat, then WordFilter on the name; only then
    /// is the hashed password sent to Register.
    /// </summary>
    void OnRegBtnClick(GameObject sender)
    {

        if (rAccount.value == string.Empty)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("NullAccount"), Localization.instance.Get("sure"), null);
        }
        else if (rPassword.value == string.Empty)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("NullSecret"), Localization.instance.Get("sure"), null);
        }
        else if (rPassword.value.Length < 2 || rPassword.value.Length > 32)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("ShortSecret"), Localization.instance.Get("sure"), null);
        }
        else if (rAccount.value.Length < 2 || rAccount.value.Length > 32)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("ShortAccount"), Localization.instance.Get("sure"), null);
        }
        else if (!AccountValidator.IsValidAccount(rAccount.value))
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("InvalidAccount"), Localization.instance.Get("sure"), null);
        }
        else if (rPassword.value != repassword.value)
        {
            ShowWarning(Localization.instance.Get("error"), Localization.instance.Get("NotMacthPassword"), Localization.instance.Get("sure"), null);
        }
        else
        {
            string usrName = rAccount.value;
            if (!WordFilter.IsValid(usrName))
            {
                ShowWarning(Localization.instance.Get("tip"), Localization.instance.Get("warning_name_invalid"), Localization.instance.Get("sure"), null);
                // Returning here skips the clearing below, so the typed name stays for the player
                // to change.
                return;
            }
            else
            {
				// The hash is kept in pwdStr so the success callback can show it masked in the
				// login panel.
				pwdStr = Md5Pwd(rPassword.value);
                LoginWrapper.Register(usrName, pwdStr, (error, x) =>
                {
					if (string.IsNullOrEmpty(error))
					{
						// On success the new name is put in the login field, every panel is hidden
						// and login starts at once, connecting first if needed.
						account.value = usrName;
						SetActive(false, false, false, false);
						SetPanelPwd(pwdStr);
						if (isConnect)
						{
							DoLogin();
						}
						else
						{
							setU9GameBtnStatus(false);
							Coroutine c1 = StartCoroutine(DoConnectAndLogin());
						}
					}
					else
					{
						ShowWarning(Localization.instance.Get("error"), Localization.instance.Get(error), Localization.instance.Get("sure"), null);
					}
                });
            }
        }
        // The fields are cleared right after Register is called, before its callback runs; the
        // callback uses the captured usrName and pwdStr, not the fields.
        rAccount.value = string.Empty;
        rPassword.value = string.Empty;
        repassword.value = string.Empty;
    }

    /// <summary>
    /// Returns to the plain login panel alone.
    /// </summary>
    void OnCancelClick(GameObject sender)
    {
        SetActive(true, false, false, false);
    }

    /// <summary>
    /// Picks the zone shown after login: the stored id is decoded and matched against zoneId as a
    /// string, and with no stored value or no match index 0 is used, which after sorting is the
    /// highest id; allZone needs at least one entry since index 0 is read.
    /// </summary>
    void CheckZoneInfo(List<ZoneStatus> allZone)
    {
        
        zoneInfo.Clear();
        zoneInfo.AddRange(allZone);
        // Negating the id difference sorts highest first, so ids 1, 5, 3 become 5, 3, 1.
        zoneInfo.Sort((a, b) => { return -(a.zoneId - b.zoneId);});
        string zoneIdStr = LocalPlayerData.GetString("Zone");
        if (!string.IsNullOrEmpty(zoneIdStr))
            zoneIdStr = Decode(zoneIdStr);
        int idx;
        for (idx = 0; idx < zoneInfo.Count; idx++)
        {
            if (zoneInfo[idx].zoneId.ToString() == zoneIdStr)
            {
                break;
            }
        }
        if (idx == zoneInfo.Count)
        {
            idx = 0;
        }
        curZoneIndex = idx;
        curZoneDbName = zoneInfo[curZoneIndex].name;
        curZoneName = zoneInfo[curZoneIndex].chName;

        zoneName.text = zoneInfo[curZoneIndex].chName;
        zoneStatus.text = Localization.instance.Get("ZoneStatus_" + zoneInfo[curZoneIndex].status);
        zoneNum.text = zoneInfo[curZoneIndex].zoneId.ToString();

        // Status 1 and 5 show green, 2 yellow, 3 and 4 red; any other value keeps the label's
        // previous color.
        switch(zoneInfo[curZoneIndex].status)
        {
            case 1: zoneStatus.color = COLOR_GREEN; break;
            case 2: zoneStatus.color = COLOR_YELLOW; break;
            case 3: zoneStatus.color = COLOR_RED; break;
            case 4: zoneStatus.color = COLOR_RED; break;
            case 5: zoneStatus.color = COLOR_GREEN; break;
        }
    }


    void OnzoneNameClick(GameObject sender)
    {
        initZoneInfo();
    }

    /// <summary>
    /// The page count rounds the zone count up to tens, so 23 zones give (23+9)/10 = 3 pages; it
    /// uses the number of zones, not the largest id.
    /// </summary>
    void initZoneInfo()
    {
        int leftCnt = (zoneInfo.Count + 9) / 10;
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, delegate()
        {
            // initLeftZone must run before initRightZone because it sets curZonePartIndex from the
            // current zone, which initRightZone filters by.
            initLeftZone(leftCnt);
            initRightZone();
            initLastZone();
            zones.gameObject.SetActive(true);
            zones.allZoneGrid.Reposition();
            zones.rightZoneGrid.Reposition();
        }, "ui_win_start_zoneProp1", "ui_win_start_zoneProp2");
    }

    /// <summary>
    /// Frees the old cards, then builds one card per page from the last page down to page 0; the
    /// page holding the current zone id is marked, sets curZonePartIndex and fills the header
    /// range.
    /// </summary>
    void initLeftZone(int cnt)
    {
        for (int i = 0; i < zones.allZoneGrid.transform.childCount; i++)
        {
            zones.allZoneGrid.transform.GetChild(i).gameObject.Free();
        }
        for (int i = cnt - 1; i >= 0; i--)
        {
            GameObject card = SingletonBehaviour<ObjectCache>.instance.CreateObject("ui_win_start_zoneProp1") as GameObject;
            LocalUtils.Utils.SetActive(card, true);
            // Reuses the prefab's LeftZoneProp when it has one, otherwise adds it.
            LeftZoneProp prop = card.GetComponent<LeftZoneProp>() ?? card.AddComponent<LeftZoneProp>();
            
            int realLeft = i * 10;
            int realRight = (i + 1) * 10;
            prop.zoneFrom.text = (realLeft + 1).ToString() + string.Empty;
            prop.zoneTo.text = realRight.ToString() + string.Empty;
            prop.zonePartIndex = i;
            prop.BindItemClick(clickLeft);
            // Ids are matched as realLeft < id <= realRight, so id 30 falls in page 2 (21 to 30)
            // and id 31 in page 3.
            if (zoneInfo[curZoneIndex].zoneId > realLeft && zoneInfo[curZoneIndex].zoneId <= realRight)
            {
                NGUITools.SetActive(prop.choose.gameObject, true);
                zones.zoneFrom.text = (realLeft + 1).ToString() + string.Empty;
                zones.zoneTo.text = realRight.ToString() + string.Empty;
                curZonePartIndex = i;
            }
            else
            {
                NGUITools.SetActive(prop.choose.gameObject, false);
            }
            card.transform.parent = zones.allZoneGrid.transform;
            card.transform.localRotation = zones.allZoneGrid.transform.localRotation;
            card.transform.localScale = zones.allZoneGrid.transform.localScale;
            NGUITools.SetLayer(card.gameObject, zones.allZoneGrid.gameObject.layer);
        }
    }

    /// <summary>
    /// Frees the old cards and builds one card per zone of the current page.
    /// </summary>
    void initRightZone()
    {
        for (int i = 0; i < zones.rightZoneGrid.transform.childCount; i++)
        {
            zones.rightZoneGrid.transform.GetChild(i).gameObject.Free();
        }
        // A zone's page is (zoneId - 1) / 10, so ids 21 and 30 give 2 and id 31 gives 3; since
        // zoneInfo is sorted by id, one page's entries sit together between the first and last
        // match.
        int beginIndex = zoneInfo.FindIndex((ZoneStatus zs) => { return ((zs.zoneId - 1) / 10) == curZonePartIndex; });
        int endIndex = zoneInfo.FindLastIndex((ZoneStatus zs) => { return ((zs.zoneId - 1) / 10) == curZonePartIndex; });
        createRightZone(beginIndex, endIndex);
    }

    /// <summary>
    /// Each card keeps its zone id, list index and database name so clickRight can select it
    /// without looking anything up.
    /// </summary>
    void createRightZone(int beginIndex, int endIndex)
    {
        for (int i = beginIndex; i <= endIndex; i++)
        {
            GameObject card = SingletonBehaviour<ObjectCache>.instance.CreateObject("ui_win_start_zoneProp2") as GameObject;
            LocalUtils.Utils.SetActive(card, true);
            RightZoneProp prop = card.GetComponent<RightZoneProp>() ?? card.AddComponent<RightZoneProp>();

            prop.zoneNum.text = zoneInfo[i].zoneId.ToString();
            prop.zoneName.text = zoneInfo[i].chName;
            int status = zoneInfo[i].status;
            prop.zoneId = zoneInfo[i].zoneId;
            prop.zoneIndex = i;
            prop.zoneDbName = zoneInfo[i].name;
            prop.zoneStatus.text = Localization.instance.Get("ZoneStatus_" + zoneInfo[i].status);
            prop.BindItemClick(clickRight);
            switch (status)
            {
                case 1: prop.zoneStatus.color = COLOR_GREEN; break;
                case 2: prop.zoneStatus.color = COLOR_YELLOW; break;
                case 3: prop.zoneStatus.color = COLOR_RED; break;
                case 4: prop.zoneStatus.color = COLOR_RED; break;
                case 5: prop.zoneStatus.color = COLOR_GREEN; break;
            }
            if (i == curZoneIndex)
            {
                NGUITools.SetActive(prop.choose.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(prop.choose.gameObject, false);
            }
            card.transform.parent = zones.rightZoneGrid.transform;
            card.transform.localRotation = zones.rightZoneGrid.transform.localRotation;
            card.transform.localScale = zones.rightZoneGrid.transform.localScale;
            NGUITools.SetLayer(card.gameObject, zones.rightZoneGrid.gameObject.layer);
        }
    }

    /// <summary>
    /// Shows the current zone in the picker's own current-zone area with the same status colors.
    /// </summary>
    void initLastZone()
    {
        zones.lastZoneName.text = zoneInfo[curZoneIndex].chName;
        zones.lastZoneNum.text = zoneInfo[curZoneIndex].zoneId.ToString();
        zones.lastZoneStatus.text = Localization.instance.Get("ZoneStatus_" + zoneInfo[curZoneIndex].status);
        switch (zoneInfo[curZoneIndex].status)
            {
                case 1: zones.lastZoneStatus.color = COLOR_GREEN; break;
                case 2: zones.lastZoneStatus.color = COLOR_YELLOW; break;
                case 3: zones.lastZoneStatus.color = COLOR_RED; break;
                case 4: zones.lastZoneStatus.color = COLOR_RED; break;
                case 5: zones.lastZoneStatus.color = COLOR_GREEN; break;
            }
    }

    /// <summary>
    /// Saves the encoded id under "Zone" so the next CheckZoneInfo restores this choice, updates
    /// the current zone fields from the card, closes the picker and refreshes the header labels.
    /// </summary>
    public void clickRight(RightZoneProp prop)
    {
        LocalPlayerData.SetString("Zone", Encode(prop.zoneId.ToString()));
        curZoneDbName = prop.zoneDbName;
        curZoneName = prop.zoneName.text;
        curZoneIndex = prop.zoneIndex;
        NGUITools.SetActive(zones.gameObject, false);
        zoneName.text = prop.zoneName.text;
        zoneStatus.text = Localization.instance.Get("ZoneStatus_" + zoneInfo[curZoneIndex].status);
        zoneNum.text = prop.zoneId.ToString();
        switch (zoneInfo[curZoneIndex].status)
        {
            case 1: zoneStatus.color = COLOR_GREEN; break;
            case 2: zoneStatus.color = COLOR_YELLOW; break;
            case 3: zoneStatus.color = COLOR_RED; break;
            case 4: zoneStatus.color = COLOR_RED; break;
            case 5: zoneStatus.color = COLOR_GREEN; break;
        }
    }

    /// <summary>
    /// Ignores a click on the page already shown; otherwise marks the chosen page card, writes its
    /// id range and moves curZoneIndex to that page's first list entry, the highest id because of
    /// the sort, before rebuilding the right grid.
    /// </summary>
    public void clickLeft(LeftZoneProp prop)
    {
        if (curZonePartIndex == prop.zonePartIndex) return;
        for (int i = zones.allZoneGrid.transform.childCount - 1; i >= 0; i--)
        {
            GameObject card = zones.allZoneGrid.transform.GetChild(i).gameObject;
            LeftZoneProp p = card.GetComponent<LeftZoneProp>();
            if (p.zonePartIndex == prop.zonePartIndex)
            {
                NGUITools.SetActive(p.choose.gameObject, true);
                int from = prop.zonePartIndex * 10 + 1;
                int to = (prop.zonePartIndex + 1) * 10;
                zones.zoneFrom.text = from.ToString();
                zones.zoneTo.text = to.ToString();

            }
            else
            {
                NGUITools.SetActive(p.choose.gameObject, false);
            }
        }
        curZonePartIndex = prop.zonePartIndex;
        int partZoneIndex = zoneInfo.FindIndex((ZoneStatus zs) => { return ((zs.zoneId - 1) / 10) == curZonePartIndex; });
        if (partZoneIndex >= 0) curZoneIndex = partZoneIndex;
        initRightZone();
        zones.rightZoneGrid.Reposition();
    }

    /// <summary>
    /// Sends the current database name; on success records the server names and tags, then opens
    /// the nickname window when the reply asks for one, otherwise resets to the main window, going
    /// through CheckGuide first when a guide controller exists. A failure is only logged.
    /// </summary>
    void OngotoGameClick(GameObject sender)
    {
        LoginWrapper.ChooseZone(curZoneDbName, (e, x) =>
        {
            if (e == null)
            {
                SingletonBehaviour<HttpWrapper>.instance.serverDbName = curZoneDbName;
                SingletonBehaviour<HttpWrapper>.instance.serverDbName = curZoneDbName;
                SingletonBehaviour<HttpWrapper>.instance.serverName = curZoneName;
                SingletonBehaviour<XqPushWrapper>.instance.registerTag(curZoneDbName);

                SingletonBehaviour<TalkingData>.instance.LoginServer(curZoneDbName);

                if(x.needNickName)
                {
                    ShowWindow(null, "ui_win_nickname", new object[0]);
                }
                else
                {
                    if(SingletonBehaviour<NewGuideController>.instance != null)
                    {
                        SingletonBehaviour<NewGuideController>.instance.CheckGuide(()=>{
                            SingletonBehaviour<UIController>.instance.ResetMain("ui_win_main");
                        });
                    }
                    else
                    {
                        SingletonBehaviour<UIController>.instance.ResetMain("ui_win_main");
                    }
                }
            }
            else
            {
                Debug.LogError(e);
            }
        });
    }

    /// <summary>
    /// Resolves the full action names in place and binds action i to slot i; the loop ends once obj
    /// is destroyed or inactive.
    /// </summary>
    IEnumerator DoAni(GameObject obj, string[] actions)
    {
        AnimationBehaviour ani;
		int i;
		int idx = 0;
		for (i = 0; i < actions.Length; i++)
        {
			actions[i] = ResTableFullNameWrapper.AjustActionFullName(actions[i]);
		}
        ani = ModelWrapper.BindAni(obj, 0, actions[0]);
		for (i = 1; i < actions.Length; i++)
		{
			ModelWrapper.BindAni(obj, 0 + i, actions[i]);
		}
        ani.A(idx, true, true);
        while (obj != null)
        {
            if (obj.activeInHierarchy)
            {
                // At step 0 with more than one action it waits 3 seconds, then with a one-in-two
                // chance moves to step 1 and passes a delegate that goes back to step 0 when there
                // are exactly two actions and on to step 2 otherwise.
                if (idx == 0 && actions.Length > 1)
                {
                    yield return new WaitForSeconds(3);
                    int rnd = UnityEngine.Random.Range(0, 2);
                    if (rnd == 0)
                    {
                        if (obj != null)
                        {
                            if (obj.activeInHierarchy)
                            {
                                idx++;

                                ani.A(idx, null, null, delegate()
                                {
                                    if (obj != null)
                                    {
                                        if (obj.activeInHierarchy)
                                        {
                                            if (actions.Length == 2)
                                            {
                                                idx = 0;
                                                ani.A(idx, false, true);
                                            }
                                            else
                                            {
                                                idx++;
                                            }
                                        }
                                    }
                                }, true, 1);
                            }
                        }
                    }
                }
                else if (idx == 2)
                {
                    ani.A(idx, false, true);
                    yield return new WaitForSeconds(6);
                    idx = 0;
                    ani.A(idx, false, true);
                }
                else
                {
                    // Step 1, or a single action, just waits a frame so the loop keeps polling.
                    yield return null;
                }
            }
            else
            {
                break;
            }
        }
        yield break;
    }

	/// <summary>
	/// Draws random rows until one has startShow "1" and a key other than the current one, so the
	/// table needs such a row or the loop does not end.
	/// </summary>
	void Load3DWuJiang()
	{
		IResTable start = ResTableContainer.ecj("startAni");
		string[] col_wuJiang = start.GetCol("actorName");
		string[] col_show = start.GetCol("startShow");
        while (true)
        {
            int idx = UnityEngine.Random.Range(0, col_wuJiang.Length);
            string key = col_wuJiang[idx];
            if (string.IsNullOrEmpty(wuJiang) || key != wuJiang)
            {
                if (col_show[idx].Equals("1"))
                {
                    wuJiang = key;
                    break;
                }
            }
        }
		// Row columns 1 to 3 feed the model load (column 1 parsed as an int), and columns 4 to 6
		// are optional action names, with empty ones skipped.
		string[] r = start.GetRowAll(wuJiang);
		Vector3 pos = new Vector3(-100,0,0);
		List<string> actions = new List<string>();
		if (!string.IsNullOrEmpty(r[4]))
		{
			actions.Add(r[4]);
		}
		if (!string.IsNullOrEmpty(r[5]))
		{
			actions.Add(r[5]);
		}
		if (!string.IsNullOrEmpty(r[6]))
		{
			actions.Add(r[6]);
		}
		nameLabel.text = ResTableFullNameWrapper.GetItem("actor", wuJiang, "title");
		// The model loads at x -100 and is moved to the origin by SetPosition only after it
		// exists, when its action loop and effects also start.
		SingletonBehaviour<UI3DHelper>.instance.DoLoad3DModel(SingletonBehaviour<UI3DHelper>.instance.UI3DGroup, wuJiang,int.Parse(r[1]), r[2], r[3], pos, new Vector3(0,-15,0), Vector3.one, false, actions.ToArray(), SingletonBehaviour<UI3DHelper>.instance.ActionAniAsset,delegate(GameObject obj) {
			if (obj != null)
			{
				StartCoroutine(DoAni(obj, actions.ToArray()));
				SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj, wuJiang, 5, string.Empty);
				StartCoroutine(SingletonBehaviour<UI3DHelper>.instance.SetPosition(obj, Vector3.zero));
			}
		});
    }

    /// <summary>
    /// Recycles all loaded models first so a swipe replaces the shown model rather than adding one.
    /// </summary>
    void Reload3DWuJiang()
    {
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll3DModel();
        Load3DWuJiang();
    }

    /// <summary>
    /// Hides the main scene when its loader exists so only this screen's model shows.
    /// </summary>
    protected override void DoShow3D()
    {
        if (SingletonBehaviour<MainSceneLoader>.instance != null)
        {
            SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        }
        Load3DWuJiang();
    }


    /// <summary>
    /// Releases the cached start group, destroys the camera made in DoEnable and recycles every 3D
    /// object of UI3DHelper.
    /// </summary>
    protected override void DeActive()
    {
        if (null != obj)
        {
            Destroy(obj);
            obj = null;
        }
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName);

        Destroy(cfwCam);
        cfwCam = null;
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    /// <summary>
    /// Makes the camera only once; it clears depth only and draws at depth 2, so it renders the
    /// Default, Body and Weapon layers over what is drawn before it, from a fixed spot turned 180
    /// degrees about Y.
    /// </summary>
    protected override void DoEnable()
    {
        if (cfwCam == null)
        {
            cfwCam = new GameObject("cfwWuJiangDetailCam");
            Camera cam = cfwCam.AddComponent<Camera>();
            cam.clearFlags = CameraClearFlags.Depth;
            cam.depth = 2;
            cam.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            cam.fieldOfView = 25f;
            cam.nearClipPlane = 0.01f;
            cam.farClipPlane = 300;
            cam.transform.localPosition = new Vector3(-1.148f, 1.312f, 8.992f);
            cam.transform.localRotation = Quaternion.Euler(2.142f, 180, 0);
            cam.orthographic = false;
        }
    }

    /// <summary>
    /// Hides the register and zone panels so they are not left open when the screen is shown again.
    /// </summary>
    protected override void DoDisable()
    {
        register.SetActive(false);
        zone.SetActive(false);
    }
}
