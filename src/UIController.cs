/*
 * Keeps one current UI window under this object plus a history stack of earlier windows, and moves
 * between them. The public entry points (ShowWindow, TransTo, ChangeWindow,
 * ShowWindowWithOthersHide, ReturnBack, ReturnHome) set the shared isShowingWindow flag, so a
 * second request is ignored until the first finishes. To open a window, ObjectCache loads and
 * creates the prefab. The window sits on the NoShow layer while its UIManager's InitShow runs,
 * then is parented under the root, given its layer and scaled in. Only after that is the old
 * window pushed onto Windows and uiManager swapped. Going back pops records and either reuses a
 * window still under the root or recreates it from the cache, and widget events are forwarded only
 * when they come from the current window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class UIController : SingletonBehaviour<UIController> {
    /// <summary>
    /// Layer indices looked up once by name; LayerMask.NameToLayer gives -1 when no layer has that
    /// name. Windows sit on NoShow while they initialize and are moved to one of the other two
    /// afterwards.
    /// </summary>
    public readonly static int After3DUILayer = LayerMask.NameToLayer("UILayer");//ui show after UI 3d
    public readonly static int Before3DUILayer = LayerMask.NameToLayer("BeforeUILayer");//ui show before UI 3d
    public readonly static int NoShow = LayerMask.NameToLayer("NoShow");
    /// <summary>
    /// Length, in real seconds, of both the open scale animation (DoAni) and the back scale
    /// animation (DoBackAni).
    /// </summary>
    private const float ScaleTime = 0.2f;

    /// <summary>
    /// Manager of the window now in front. Every transition swaps it only after the new window is
    /// fully shown, so until then it still points at the old window.
    /// </summary>
    [HideInInspector]
    public UIManager uiManager;

    /// <summary>
    /// Prefab name of the home window loaded at Start; when a transition reaches this window the
    /// history is emptied.
    /// </summary>
    public string MainWindow = string.Empty;
    /// <summary>
    /// Name the current window was opened with. It becomes the windowName of the record pushed when
    /// another window replaces it, and a request to open a window with this same name is refused.
    /// </summary>
    private string currentWindow = string.Empty;
    /// <summary>
    /// Asset group passed to ObjectCache.CacheAssets before each window object is created.
    /// </summary>
    private string groupName = "UIWindow";

    /// <summary>
    /// History stack, oldest first. Each record keeps the name, depth offset and layer choice
    /// needed to show that window again, plus the windows to re-show with it.
    /// </summary>
    private List<WindowRecord> Windows;
    /// <summary>
    /// Depth offset of the current window, copied into its record when it is pushed so ReturnBack
    /// can restore the same panel depth.
    /// </summary>
    private int currentDepthOffset;
    /// <summary>
    /// Whether the current window uses Before3DUILayer; stored into its record alongside
    /// currentDepthOffset.
    /// </summary>
    private bool before3D = false;

    /// <summary>
    /// Busy flag, set by each public transition and cleared in its completion callback or on its
    /// failure path, so overlapping requests return early instead of interleaving.
    /// </summary>
    private bool isShowingWindow = false;
    public GameObject UIRoot
    {
        get { return gameObject; }
    }

    //check and call a delegate which need to go through each window
    //can't get inner neasted window,because they haven't name conversion
    public void tranverseEachWindow(System.Action<UIManager> tranverse)
    {
        if (tranverse == null)
            return;
        // Windows are looked up by record name among the root's children; records whose objects
        // were already recycled are skipped silently.
        foreach (WindowRecord win in Windows)
        {
            Transform t = UIRoot.transform.FindChild(win.windowName);
            if (t != null)
            {
                UIManager m = t.GetComponent<UIManager>();
                if (m != null)
                {
                    tranverse(m);
                }
            }
        }
        // The current window is not kept in Windows, so it is visited last on its own.
        if (uiManager != null)
            tranverse(uiManager);
    }

    /// <summary>
    /// Replaces the whole stack with a new home window. History windows are torn down at once, but
    /// the previous current window is recycled only after the new one has loaded, so something
    /// stays on screen in between. Unlike the other entry points it does not check isShowingWindow
    /// before starting.
    /// </summary>
    public void ResetMain(string mainWindow,bool before3D = false, System.Action onFinished = null)
    {
        // Compares against the current window's object name, not against currentWindow.
        if(uiManager.gameObject.name.Equals(mainWindow))
        {
            //do nothing, has been this window
            return;
        }
        isShowingWindow = true;
        MainWindow = mainWindow;

        UIManager tempUIManager = uiManager;
        // Walks from the top of the history down; windows already gone from the root are skipped.
        for (int i = Windows.Count - 1; i >= 0; --i)
        {
            Transform t = FindChild(Windows[i].windowName);
            if (t != null)
            {
                // The current window is left alone here because LoadMain's completion disables it
                // and the callback below recycles it.
                if (t.gameObject != uiManager.gameObject)
                {
                    UIManager tempMan = t.GetComponent<UIManager>();
                    tempMan.dodisable();
                    tempMan.deactive();
                    Recycle(t.gameObject);
                }
            }
        }
        Windows.Clear();

        // The loading indicator stays up until LoadMain reports completion, and is hidden in that
        // callback together with the busy flag.
        SysDelegate.showLoading();
        LoadMain(before3D, () =>
        {
            if (tempUIManager != null)
                Recycle(tempUIManager.gameObject);
            if (onFinished != null)
                onFinished();
            SysDelegate.hideLoading();
            isShowingWindow = false;
        });
    }

    /// <summary>
    /// Moves the window to the layer drawn before or after the 3D UI, according to the flag.
    /// </summary>
    private void SetUILayer(GameObject window, bool before3D)
    {
        if (before3D)
            LocalUtils.Utils.SetLayer(window, Before3DUILayer);
        else
            LocalUtils.Utils.SetLayer(window, After3DUILayer);
    }

    /// <summary>
    /// When the name contains ui_win_, the first seven characters (the length of ui_win plus one)
    /// are dropped, so ui_win_bag gives bag; the cut is at position 7 wherever the marker appears.
    /// Names without the marker are returned unchanged.
    /// </summary>
    private string ObjectName(GameObject window)
    {
        string name = window.name;
        int index = -1;
        if (name.Contains("ui_win_"))
            index = "ui_win".Length;
        string objName;
        if (index >= 0)
            objName = name.Substring(index + 1);
        else
            objName = name;
        return objName;
    }

    /// <summary>
    /// Returns the window's UIManager, adding one when it is missing by resolving the type named
    /// short name plus UIManager through CodeHelper, so ui_win_bag would get bagUIManager. Returns
    /// null when no such type is found, and callers then log and free the window.
    /// </summary>
    private UIManager checkUIManager(GameObject window)
    {
        UIManager tempUIManager = window.GetComponent<UIManager>();
        if (tempUIManager == null)
        {
            string managerName = ObjectName(window) + "UIManager";
            var type = SingletonBehaviour<CodeHelper>.instance.GetType(managerName);
            if (type != null)
                tempUIManager = (UIManager)window.AddComponent(type);
        }
        return tempUIManager;
    }

    /// <summary>
    /// Loads and shows MainWindow at depth offset 0 without touching the history. The manager that
    /// is current at call time is captured first, so it can be disabled once the new window is
    /// ready.
    /// </summary>
    private void LoadMain(bool before3D = false, System.Action onFinished = null)
    {
        UIManager tempMan = uiManager;
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
        {
            GameObject window = SingletonBehaviour<ObjectCache>.instance.CreateObject(MainWindow,false) as GameObject;
            UIManager tempUIManager = checkUIManager(window);
            SetUILayer(window, before3D);
            // The home window is the base of the depth stack, hence offset 0.
            UIDelegate.ResetPanelDepth(window, 0);
            window.SetActive(true);

            UIDelegate.Reshow(window);
            // Kept on NoShow while InitShow runs, so the half-initialized window is not drawn; the
            // real layer is applied in the callback.
            LocalUtils.Utils.SetLayer(window, NoShow);


            if (tempUIManager != null)
            {
                tempUIManager.doactive();
                // InitShow gets an empty parameter array, and the rest of the show happens in its
                // callback.
                tempUIManager.InitShow(new object[0], () =>
                {
                    // The old window is disabled and deactivated only after the new one has its
                    // data, so the old window stays current until then.
                    if (tempMan != null)
                    {
                        tempMan.dodisable();
                        tempMan.deactive();
                    }
                    MakeRelation(window, UIRoot);
                    SetUILayer(window, before3D);
                    UIDelegate.ResetAnchor(window);//reset anchor to new layer

                    tempUIManager.ShowUI();
                    tempUIManager.doEnable();

                    if (tempUIManager.resetTopWindow)
                    {
                        if (SysDelegate.hasTopWindow())
                        {
                            SysDelegate.ShowTopWindowContent(before3D, 0);
                        }
                    }
                    else if (tempUIManager.hideTopWindow)
                    {
                        if (SysDelegate.hasTopWindow())
                        {
                            SysDelegate.HideTopWindow();
                        }
                    }
                    tempUIManager.AfterEnable();
                    tempUIManager.Show3D();

                    // State is committed last, so uiManager and currentWindow still describe the
                    // old window during all the calls above.
                    uiManager = tempUIManager;
                    currentWindow = MainWindow;
                    currentDepthOffset = 0;
                    this.before3D = before3D;
                    if (onFinished != null)
                        onFinished();
                });
            }
            else
            {
                // Without a manager the new window is freed and the busy flag released; onFinished
                // is not called on this path.
                Debug.LogError("no ui manager");
                LocalUtils.Utils.Free(window);
                isShowingWindow = false;
            }
        }, MainWindow);
    }

    /// <summary>
    /// The history list is created here so it already exists when Start calls LoadMain.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Windows = new List<WindowRecord>();
        Windows.Clear();
    }

    /// <summary>
    /// At startup, subscribes to reconnect messages and loads the home window on the before-3D
    /// layer.
    /// </summary>
    private void Start()
    {
        MsgCenterT<int>.instance.Subscribe((int)MessageType.ReConnect,onReConnect);
        LoadMain(true);
    }


    /// <summary>
    /// On reconnect, the battle loading screen and battle camera are closed, AfterConnect is
    /// broadcast, and the UI is reset to the start window on the before-3D layer.
    /// </summary>
    private void onReConnect(object obj)
    {
        SysDelegate.hideBattleLoading();
        SysDelegate.closeBattleCam();
        SysDelegate.hideLoadAll();
        SysDelegate.showMainScene(false);
        MsgCenterT<int>.instance.Broadcast((int)MessageType.AfterConnect);
        ResetMain("ui_win_start",true);
    }

	//建立层级关系
	void MakeRelation(GameObject son, GameObject parent) {
		// Resets the local transform to the origin, with no rotation and unit scale, after
		// parenting; DoAni may then shrink the scale and grow it back. Windows must be direct
		// children of the root so that FindChild can locate them.
		son.transform.parent = parent.transform;
		Transform trans = son.transform;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.Euler (Vector3.zero);
		trans.localScale = Vector3.one;
	}

	void Recycle(GameObject obj) {
        // Deactivating first hides the object at once, since Unity's Destroy only takes effect at
        // the end of the frame.
        obj.SetActive(false);
        Destroy(obj);
	}

    Transform FindChild(string name)
    {
        // Looks up a window by object name among the root's children.
        return UIRoot.transform.FindChild(name);
    }

    private void DisableWindows(WindowRecord[] winRecs)
    {
        // Calls dodisable and then deactive on each recorded window still present, skipping
        // missing ones; it runs before RecycleWindows so windows are shut down before they are
        // destroyed.
        for (int i = 0; i < winRecs.Length; ++i)
        {
            Transform t = UIRoot.transform.FindChild(winRecs[i].windowName);
            if (t != null)
            {
                UIManager man = t.GetComponent<UIManager>();
                man.dodisable();
                man.deactive();
            }
        }
    }

    private void RecycleWindows(WindowRecord[] winRecs)
    {
        // Destroys each recorded window that is still under the root.
        for (int i = 0; i < winRecs.Length; ++i)
        {
            Transform t = UIRoot.transform.FindChild(winRecs[i].windowName);
            if (t != null)
                Recycle(t.gameObject);
        }
    }

    /// <summary>
    /// Back animation for the window being left: it shrinks the window from scale 1 toward 0.1 with
    /// an ease-in-back curve over ScaleTime real seconds, then runs onFinished, which recycles the
    /// window.
    /// </summary>
    private IEnumerator DoBackAni(GameObject obj, bool hasAni,System.Action onFinished)
    {
        if (hasAni)
        {
            Transform trans = obj.transform;
            float startTime = Time.realtimeSinceStartup;
			float endTime = startTime;

            // The loop also ends if the transform has been destroyed in the meantime. The scale is
            // not snapped at the end, because the window is about to be destroyed.
            while (endTime - startTime < ScaleTime && trans != null)
            {
				float scale = LocalUtils.Animations.MyTween.EaseInBack(1,0.1f,(endTime - startTime) / ScaleTime);
                trans.localScale = new Vector3(scale, scale, scale);
                yield return null;
				endTime = Time.realtimeSinceStartup;
            }
        }

        // Runs in the same frame when hasAni is false.
        onFinished();
    }
    /// <summary>
    /// Pops level records and makes the record at Windows[Count - level] current again, destroying
    /// the level - 1 records above it and shrinking and recycling the present window. Example: with
    /// history A, B, C and D current, level 2 destroys C, shows B and leaves the history as A.
    /// </summary>
    private void DoReturnBack(GameObject sender, int level, System.Action OnBack = null)
    {
        // Only the current window may navigate back; a request from any other window is dropped.
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) == uiManager)
        {
            // Level must lie between 1 and the history size. ReturnHome passes the full size, so
            // with an empty history it falls to the else branch.
            if (Windows.Count >= level && level > 0)
            {
                // Collects the records above the target, newest first, before the list is shrunk.
                WindowRecord[] winsToDestroy = new WindowRecord[level-1];
                for (int i = 0; i < level-1; ++i)
                {
                    winsToDestroy[i] = Windows[Windows.Count - 1 - i];
                }
                // The target record is read before removal; the loop below then drops it and every
                // record above it.
                WindowRecord winRec = Windows[Windows.Count-level];
                for (int i = 0; i < level; ++i)
                {
                    Windows.RemoveAt(Windows.Count - 1);
                }
                string name = winRec.windowName;
                Transform t = FindChild(name);

                // The target object is no longer under the root, for example after TransTo
                // recycled it, so it is recreated from the cache and initialized again with no
                // parameters.
                if (t == null)
                {
                    SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
                    {
                        GameObject window = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
                        UIManager tempUIManager = checkUIManager(window);

                        // Restores the depth offset saved when this window was left.
                        UIDelegate.ResetPanelDepth(window, winRec.depthOffset);
                        window.SetActive(true);

                        UIDelegate.Reshow(window);
                        LocalUtils.Utils.SetLayer(window, NoShow);

                        if (tempUIManager != null)
                        {
                            SysDelegate.showLoading();
                            tempUIManager.doactive();
                            tempUIManager.InitShow(new object[0], () =>
                            {
                                // The current window and the skipped windows are shut down only
                                // after the target has finished InitShow.
                                uiManager.dodisable();
                                uiManager.deactive();
                                DisableWindows(winsToDestroy);
                                RecycleWindows(winsToDestroy);
                                // Re-shows the windows that ShowWindowWithOthersHide hid when it
                                // left this window.
                                if (winRec.backShowWindows.Count > 0)
                                {
                                    for (int i = 0; i < winRec.backShowWindows.Count; ++i)
                                    {
                                        Transform trans = FindChild(winRec.backShowWindows[i]);
                                        trans.gameObject.SetActive(true);
                                        UIManager winMan = trans.GetComponent<UIManager>();
                                        winMan.doUnhide();
                                        UIDelegate.Reshow(winMan.gameObject);
                                    }
                                }

                                // A window found inactive is activated and also given doUnhide,
                                // pairing the doHide it received when ShowWindowWithOthersHide
                                // deactivated it.
                                bool activeSelf = false;
                                if (!window.activeSelf)
                                {
                                    window.gameObject.SetActive(true);
                                    activeSelf = true;
                                }
                                UIManager tempMan = window.GetComponent<UIManager>();
                                tempMan.doEnable();
                                if (activeSelf)
                                    tempMan.doUnhide();
                                MakeRelation(window, UIRoot);
                                SetUILayer(window, winRec.before3D);
                                UIDelegate.ResetAnchor(window);//reset anchor to new layer

                                tempMan.ShowUI();

                                if (tempMan.ShowShadow)
                                    SysDelegate.showShadow(winRec.before3D, winRec.depthOffset);

                                if (tempMan.resetTopWindow)
                                {
                                    if (SysDelegate.hasTopWindow())
                                    {
                                        SysDelegate.ShowTopWindowContent(winRec.before3D, winRec.depthOffset);
                                    }
                                }
                                else if (tempMan.hideTopWindow)
                                {
                                    if (SysDelegate.hasTopWindow())
                                    {
                                        SysDelegate.HideTopWindow();
                                    }
                                }
                                SysDelegate.hideLoading();
                                SysDelegate.showLoadCollider();
                                // Shrinks the window being left; the swap of uiManager waits for
                                // the animation to end.
                                StartCoroutine(DoBackAni(uiManager.gameObject, uiManager.BackWindowAni, () =>
                                    {
                                        if (!tempMan.ShowShadow)
                                        {
                                            // Here this.uiManager is still the window being left,
                                            // so the shadow is hidden only when the old window
                                            // showed one and the target does not.
                                            if (this.uiManager.ShowShadow)
                                                SysDelegate.hideShadow();
                                        }
                                        if (tempMan.resetTopWindow)
                                        {
                                            if (SysDelegate.hasTopWindow())
                                            {
                                                SysDelegate.ShowTopWindowContent(winRec.before3D, winRec.depthOffset);
                                            }
                                        }
                                        else if (tempMan.hideTopWindow)
                                        {
                                            if (SysDelegate.hasTopWindow())
                                            {
                                                SysDelegate.HideTopWindow();
                                            }
                                        }
                                        tempMan.AfterEnable();
                                        tempMan.Show3D();
                                        // The old window is destroyed before uiManager is
                                        // switched, and then the state is restored from the
                                        // record.
                                        Recycle(uiManager.gameObject);

                                        uiManager = tempMan;
                                        currentWindow = name;
                                        currentDepthOffset = winRec.depthOffset;
                                        this.before3D = winRec.before3D;
                                        SysDelegate.hideLoadCollider();
                                        if (OnBack != null)
                                            OnBack();
                                    }));
                            });
                        }
                        else
                        {
                            Debug.LogError("no ui manager");
                            LocalUtils.Utils.Free(window);
                            isShowingWindow = false;
                        }
                    }, name);
                }
                else
                {
                    // The target still exists under the root, as after ShowWindow or
                    // ShowWindowWithOthersHide, so it is shown again without reloading or calling
                    // InitShow.
                    uiManager.dodisable();
                    uiManager.deactive();
                    DisableWindows(winsToDestroy);
                    RecycleWindows(winsToDestroy);
                    if (winRec.backShowWindows.Count > 0)
                    {
                        foreach (var windowName in winRec.backShowWindows)
                        {
                            Transform trans = FindChild(windowName);
                            trans.gameObject.SetActive(true);
                            UIManager win = trans.GetComponent<UIManager>();
                            win.doUnhide();
                            UIDelegate.Reshow(win.gameObject);
                        }
                    }

                    bool activeSelf = false;
                    if (!t.gameObject.activeSelf)
                    {
                        t.gameObject.SetActive(true);
                        activeSelf = true;
                    }
                    UIManager tempMan = t.GetComponent<UIManager>();
                    tempMan.doEnable();
                    if (activeSelf)
                        tempMan.doUnhide();
                    if (tempMan.ShowShadow)
                        SysDelegate.showShadow(winRec.before3D, winRec.depthOffset);
                    SysDelegate.hideLoadCollider();

                    // Finishes like the recreate path: the top window is handled, AfterEnable
                    // runs, the old window is recycled and the state is restored from the record.
                    Coroutine my = StartCoroutine(DoBackAni(uiManager.gameObject, uiManager.BackWindowAni, () =>
                        {
                            if (!tempMan.ShowShadow)
                            {
                                if (this.uiManager.ShowShadow)
                                    SysDelegate.hideShadow();
                            }
                            if (tempMan.resetTopWindow)
                            {
                                if (SysDelegate.hasTopWindow())
                                {
                                    SysDelegate.ShowTopWindowContent(winRec.before3D, winRec.depthOffset);
                                }
                            }
                            else if (tempMan.hideTopWindow)
                            {
                                if (SysDelegate.hasTopWindow())
                                {
                                    SysDelegate.HideTopWindow();
                                }
                            }
                            tempMan.AfterEnable();
                            Recycle(uiManager.gameObject);
                            uiManager = tempMan;
                            currentWindow = name;
                            currentDepthOffset = winRec.depthOffset;
                            this.before3D = winRec.before3D;
                            SysDelegate.hideLoadCollider();
                            if (OnBack != null)
                                OnBack();
                        }));
                }
            }
            else
            {
                // Out-of-range level: logs and releases the busy flag; OnBack is not called.
                Debug.Log("no window to return back or sender has not the same uimanager");
                isShowingWindow = false;
            }
        }
        else
        {
            Debug.Log("no window to return back or sender has not the same uimanager");
            isShowingWindow = false;
        }
    }

    /// <summary>
    /// Depth offset the next opened window would get, derived from the current window's panels.
    /// </summary>
    public int CalcDepthOffset()
    {
        return UIDelegate.CalcDepthOffset(uiManager.gameObject);
    }

    /// <summary>
    /// Keeps the old window's x and y and sets z one below the value CalcZOffset gives for that
    /// window.
    /// </summary>
    Vector3 CalcWindowPosition(GameObject oldWindow)
    {
        Vector3 pos = oldWindow.transform.localPosition;
		return new Vector3(pos.x,pos.y, CalcZOffset(oldWindow.transform) - 1);
    }

    /// <summary>
    /// Open animation: grows the window from 0.1 to 1 with an ease-out-back curve over ScaleTime
    /// real seconds, so a paused timeScale does not stall it, then snaps to exactly 1 and marks the
    /// panel changed. Without animation the scale is simply set to 1.
    /// </summary>
    private IEnumerator DoAni(GameObject obj, bool hasAni, System.Action onFinished)
	{
        if (hasAni)
        {
            Transform trans = obj.transform;
            float startTime = Time.realtimeSinceStartup;
            float endTime = startTime;

            while (endTime - startTime < ScaleTime)
            {
				// A back ease can pass above 1 before settling, which is why the final scale is
				// forced after the loop.
				float scale = LocalUtils.Animations.MyTween.EaseOutBack(0.1f,1,(endTime - startTime) / ScaleTime);
                trans.localScale = new Vector3(scale, scale, scale);
                yield return null;
                endTime = Time.realtimeSinceStartup;

            }
            trans.localScale = new Vector3(1, 1, 1);
            UIDelegate.MarkPanelChanged(obj);
        }
        else
        {
            Transform trans = obj.transform;
            trans.localScale = new Vector3(1, 1, 1);
        }
        onFinished();
	}

	/// <summary>
	/// Opens a window while hiding every active history window and deactivating the current one;
	/// their names go into the pushed record's backShowWindows so that ReturnBack re-shows them. An
	/// empty name means the sender's own object name, and this method checks and sets
	/// isShowingWindow itself.
	/// </summary>
	public void ShowWindowWithOthersHide(GameObject sender,string name,object[] pars, bool before3D, System.Action onFinished = null)
	{
        if (string.IsNullOrEmpty(name))
            name = sender.name;
        // Requests for the window already current are ignored before the busy check, so the flag
        // is left unchanged.
        if (name == currentWindow) //can't open the same as currentWindow
            return;
        if (isShowingWindow)
            return;
        isShowingWindow = true;
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false,groupName,null,()=>
        {
            GameObject window = SingletonBehaviour<ObjectCache>.instance.CreateObject(name,false) as GameObject;
            SetUILayer(window, before3D);
            // Only history windows that are active now are hidden, and only those are recorded for
            // re-showing.
            List<UIManager> windowsToHide = new List<UIManager>();
            for (int i = 0; i < Windows.Count; ++i)
            {
                Transform t = FindChild(Windows[i].windowName);
                if (t != null)
                {
                    if (t.gameObject.activeSelf)
                    {
                        UIManager man = t.GetComponent<UIManager>();
                        windowsToHide.Add(man);
                    }
                }
            }
            // The depth offset is taken from the current window before anything changes.
            int depthOffset = UIDelegate.CalcDepthOffset(uiManager.gameObject);
            UIDelegate.ResetPanelDepth(window, depthOffset);
            window.SetActive(true);
            UIDelegate.Reshow(window);
            LocalUtils.Utils.SetLayer(window, NoShow);

            UIManager tempUIManager = checkUIManager(window);
            if (tempUIManager != null)
            {
                SysDelegate.showLoading();
                tempUIManager.doactive();
                // The caller's pars are handed to the new window's InitShow.
                tempUIManager.InitShow(pars, () =>
                {
                    // doHide runs now, but the objects are deactivated only after the open
                    // animation.
                    for (int i = 0; i < windowsToHide.Count; ++i)
                    {
                        windowsToHide[i].doHide();
                    }
                    uiManager.dodisable();
                    MakeRelation(window, UIRoot);
                    SetUILayer(window, before3D);
                    UIDelegate.ResetAnchor(window);

                    tempUIManager.ShowUI();
                    tempUIManager.doEnable();
                    SysDelegate.hideLoading();

                    // The shadow uses the layer flag of the window being left, since this.before3D
                    // is updated only after the animation.
                    if (tempUIManager.ShowShadow)
                        SysDelegate.showShadow(this.before3D, depthOffset);
                    else
                        SysDelegate.hideShadow();

                    if (tempUIManager.resetTopWindow)
                    {
                        if (SysDelegate.hasTopWindow())
                        {
                            SysDelegate.ShowTopWindowContent(before3D, depthOffset);
                        }
                    }
                    else if (tempUIManager.hideTopWindow)
                    {
                        if (SysDelegate.hasTopWindow())
                        {
                            SysDelegate.HideTopWindow();
                        }
                    }
                    SysDelegate.showLoadCollider();
                    StartCoroutine(DoAni(tempUIManager.gameObject, tempUIManager.ShowWindowAni, () =>
                        {
                            tempUIManager.AfterEnable();
                            tempUIManager.Show3D();
                            for (int i = 0; i < windowsToHide.Count; ++i)
                            {
                                windowsToHide[i].gameObject.SetActive(false);
                            }
                            // The old window is deactivated but kept under the root, so ReturnBack
                            // can reuse it without reloading.
                            uiManager.dodisable();
                            uiManager.doHide();
                            uiManager.gameObject.SetActive(false);

                            // Records the window being left, with its depth offset and layer flag.
                            WindowRecord windowRecord = new WindowRecord();
                            windowRecord.windowName = currentWindow;
                            windowRecord.depthOffset = currentDepthOffset;
                            windowRecord.before3D = this.before3D;
                            for (int i = 0; i < windowsToHide.Count; ++i)
                            {
                                windowRecord.backShowWindows.Add(windowsToHide[i].gameObject.name);
                            }
                            Windows.Add(windowRecord);

                            currentWindow = name;
                            currentDepthOffset = depthOffset;

                            this.before3D = before3D;
                            uiManager = tempUIManager;

                            if (currentWindow == MainWindow)
                            { //when main window,clear all windows
                                Windows.Clear();
                            }
                            SysDelegate.hideLoadCollider();
                            isShowingWindow = false;
                            if (onFinished != null)
                                onFinished();
                        }));
                });
            }
            else
            {
                Debug.LogError("no ui manager");
                LocalUtils.Utils.Free(window);
                isShowingWindow = false;
            }
        }, name);
	}

    /// <summary>
    /// Performs the actual switch once the asset group is cached: it builds the new window, runs
    /// its InitShow, attaches and animates it, then pushes the old window onto the history.
    /// destoryOld decides whether the old window is destroyed or kept under the root for
    /// ReturnBack; clear trims the history to its bottom record and destroys every history window.
    /// </summary>
    void DoTransTo(string name, GameObject sender, object[] pars, bool before3D, bool destoryOld, System.Action onFinished = null,bool clear = false)
    {
        GameObject window = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
        SetUILayer(window, before3D);
        // Number of records that clear removes: all but the bottom one, or 0 for an empty history.
        int max = Windows.Count - 1;
        if (max < 0)
            max = 0;
        // Snapshot of every record, newest first, taken before trimming. The destroyed windows
        // therefore include the bottom one, which ReturnBack later recreates from the cache.
        WindowRecord[] winsToDestroy = new WindowRecord[Windows.Count];
        for(int i = 0;i < Windows.Count; ++i)
        {
            winsToDestroy[i] = Windows[Windows.Count - 1 - i];
        }
        // Example: history Main, X with Y current keeps just Main. The X and Main objects are
        // destroyed later, and since Y is not the main window nothing is pushed, so Main stays the
        // only record.
        if (clear)
        {
            for (int i = 0; i < max; ++i)
            {
                Windows.RemoveAt(Windows.Count - 1);
            }
        }

        //2.设置窗口的层级以及初始化位置
        int depthOffset = UIDelegate.CalcDepthOffset(uiManager.gameObject);
        UIDelegate.ResetPanelDepth(window, depthOffset);
		window.SetActive(true);
        UIDelegate.Reshow(window);
        LocalUtils.Utils.SetLayer(window, NoShow);


        UIManager tempUIManager = checkUIManager(window);

        if (tempUIManager != null)
        {
            SysDelegate.showLoading();
            tempUIManager.doactive();
            tempUIManager.InitShow(pars, () =>
            {
                //4.1设置为无焦点
                uiManager.dodisable();
                // When the old window is kept it is only disabled; when it will be destroyed it is
                // also deactivated.
                if (destoryOld || clear)
                    uiManager.deactive();
                if (clear)
                {
                    DisableWindows(winsToDestroy);
                    RecycleWindows(winsToDestroy);
                }
                //5建立层级关系,必须放在返回数据之后,否则会出现其他界面的消息获得返回数据的bug
                MakeRelation(window, UIRoot);
                SetUILayer(window, before3D);
                UIDelegate.ResetAnchor(window);
                tempUIManager.ShowUI();

                tempUIManager.doEnable();
                SysDelegate.hideLoading();

                if (tempUIManager.ShowShadow)
                    SysDelegate.showShadow(before3D, depthOffset);

                else
                    SysDelegate.hideShadow();

                if (tempUIManager.resetTopWindow)
                {
                    if (SysDelegate.hasTopWindow())
                    {
                        SysDelegate.ShowTopWindowContent(before3D, depthOffset);
                    }
                }
                else if (tempUIManager.hideTopWindow)
                {
                    if (SysDelegate.hasTopWindow())
                    {
                        SysDelegate.HideTopWindow();
                    }
                }
                SysDelegate.showLoadCollider();
                StartCoroutine(DoAni(tempUIManager.gameObject, tempUIManager.ShowWindowAni, () =>
                    {
                        tempUIManager.AfterEnable();
                        tempUIManager.Show3D();

                        //4.2加入窗口记录队列
                        if (clear)
                        {
                            // After clear, only the main window being replaced is added, so the
                            // history keeps the main window at its bottom and Home goes back to it.
                            if (MainWindow.Equals(currentWindow))
                            {
                                WindowRecord windowRecord = new WindowRecord();
                                windowRecord.windowName = currentWindow;
                                windowRecord.depthOffset = currentDepthOffset;
                                windowRecord.before3D = this.before3D;
                                Windows.Add(windowRecord);
                            }
                        }
                        else
                        {
                            // Without clear, the window being left is always pushed, with the
                            // depth offset and layer flag it was shown with.
                            WindowRecord windowRecord = new WindowRecord();
                            windowRecord.windowName = currentWindow;
                            windowRecord.depthOffset = currentDepthOffset;
                            windowRecord.before3D = this.before3D;
                            Windows.Add(windowRecord);
                        }
                        currentWindow = name;
                        currentDepthOffset = depthOffset;
                        this.before3D = before3D;
                        // Destroyed only after the new window has finished animating, just before
                        // uiManager is swapped.
                        if (destoryOld || clear)
                            Recycle(uiManager.gameObject);

                        uiManager = tempUIManager;

                        if (currentWindow == MainWindow)
                        { //当当前窗口是主窗口时，清除Windows历史队列
                            Windows.Clear();
                        }
                        SysDelegate.hideLoadCollider();

                        if (onFinished != null)
                            onFinished();
                    }));
            });
        }
        else
        {
            Debug.LogError("no ui manager");
            LocalUtils.Utils.Free(window);
            isShowingWindow = false;
        }
    }

    /// <summary>
    /// Resolves an empty name to the sender's object name and caches the asset group before calling
    /// DoTransTo; the caller has already set isShowingWindow.
    /// </summary>
    void TransTo(string windowName, GameObject sender,object[] pars, bool before3D, bool destoryOld, System.Action onFinished = null,bool clear = false)
	{
        var name = windowName;
        if (string.IsNullOrEmpty(windowName))
            name = sender.name;
        // Opening the current window again only releases the busy flag; onFinished is not called.
        if (name != currentWindow)
        {
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
            {
                DoTransTo(name, sender, pars, before3D, destoryOld, onFinished, clear);
            }, name);
        }
        else
        {
            isShowingWindow = false;
        }
	}

	/// <summary>
	/// Goes back level steps in the history; the call is ignored while another transition is
	/// running.
	/// </summary>
	public void ReturnBack(GameObject sender,int level, System.Action OnBack = null)
	{
        if (isShowingWindow)
            return;
        isShowingWindow = true;
        DoReturnBack(sender, level, () =>
            {
                isShowingWindow = false;
                if (OnBack != null)
                    OnBack();
            });
	}

	/// <summary>
	/// Goes back exactly one step.
	/// </summary>
	public void ReturnBack(GameObject sender,System.Action OnBack = null)
	{
        if (isShowingWindow)
            return;
        isShowingWindow = true;
        DoReturnBack(sender, 1, () =>
            {
                isShowingWindow = false;
                if (OnBack != null)
                    OnBack();
            });
	}

    /// <summary>
    /// Goes back to the oldest history record, passing the current window's own object as sender.
    /// </summary>
    public void ReturnHome()
    {
        if (isShowingWindow)
            return;
        isShowingWindow = true;
        DoReturnBack(uiManager.gameObject, Windows.Count, () =>
            {
                isShowingWindow = false;
            });
    }

    /// <summary>
    /// Lets callers check whether a transition is still running before they request another.
    /// </summary>
    public bool IsShowingWindow {
        get {
            return isShowingWindow;
        }
    }

    /// <summary>
    /// Same as ReturnHome but with a caller-supplied sender and callback. With history Main, A, B
    /// and C current, it destroys B and A, shows Main and empties the history.
    /// </summary>
    public void ReturnHome(GameObject sender,System.Action OnBackHome = null)
	{
        if (isShowingWindow)
            return;
        isShowingWindow = true;
        DoReturnBack(sender, Windows.Count, () =>
            {
                isShowingWindow = false;
                if (OnBackHome != null)
                    OnBackHome();
            });
	}
		
	/// <summary>
	/// Opens a window on top and keeps the current one under the root, disabled but not
	/// deactivated, so ReturnBack can reuse it.
	/// </summary>
	public void ShowWindow(GameObject sender,string windowName,object[] pars, bool before3D = false, System.Action onFinished = null)
	{
        if (isShowingWindow)
            return;
        isShowingWindow = true;
        TransTo(windowName,sender, pars, before3D, false, () =>
            {
                isShowingWindow = false;
                if (onFinished != null)
                    onFinished();
            });
	}

	/// <summary>
	/// Opens a window and destroys the current one after the animation, but still pushes it onto
	/// the history, so ReturnBack recreates it.
	/// </summary>
	public void TransTo(GameObject sender,string windowName,object[] pars, bool before3D = false, System.Action onFinished = null)
	{
        if (isShowingWindow)
            return;
        isShowingWindow = true;
		TransTo (windowName,sender, pars, before3D,true, () =>
            {
                isShowingWindow = false;
                if (onFinished != null)
                    onFinished();
            });
	}

	/// <summary>
	/// Like TransTo, but also trims the history to its bottom record and destroys the history
	/// windows.
	/// </summary>
	public void ChangeWindow(GameObject sender,string windowName,object[] pars, bool before3D = false, System.Action onFinished = null)
	{
        if (isShowingWindow)
            return;
        isShowingWindow = true;
		TransTo (windowName,sender, pars, before3D,true, () =>
            {
                isShowingWindow = false;
                if (onFinished != null)
                    onFinished();
            },true);
	}
		
	/// <summary>
	/// Z offset computed for the current window's transform.
	/// </summary>
	public float CalcZOffset()
	{
		return CalcZOffset(uiManager.transform);
	}

    /// <summary>
    /// Each event handler forwards the event to the current window only when the sender's nearest
    /// UIManager in its parents is that window, so events from hidden or background windows are
    /// dropped.
    /// </summary>
    public void OnSubmit(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnSubmit(sender, eventName);
    }

    public void OnSelect(GameObject sender,string eventName,bool selected)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnSelect(sender, eventName, selected);
    }

    public void OnClick(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnClick(sender, eventName);
    }

    public void OnDoubleClick(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnDoubleClick(sender, eventName);
    }

    public void OnHover(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnHover(sender, eventName);
    }

    public void OnLeave(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnLeave(sender, eventName);
    }

    public void OnPress(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnPress(sender, eventName);
    }

    public void OnRelease(GameObject sender,string eventName)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnRelease(sender, eventName);
    }

    /// <summary>
    /// Passes the input text along with the event name.
    /// </summary>
    public void OnInput(GameObject sender,string eventName,string text)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnInput(sender, eventName,text);
    }

    /// <summary>
    /// Passes the key code along with the event name.
    /// </summary>
    public void OnKey(GameObject sender, string eventName, KeyCode keyCode)
    {
        if (LocalUtils.Utils.FindInParents<UIManager>(sender) != uiManager)
            return;
        uiManager.OnKey(sender, eventName, keyCode);
    }
}
