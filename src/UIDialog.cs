/*
 * Plays a scripted conversation with 3D talker models. The keyed Debate checks a local flag, looks
 * up the lines, and renames "player" talkers. The array overload caches each distinct talker's
 * model and animation assets under one group and creates the models. Talk then starts DoTalk,
 * which shows one line at a time. A screen click advances to the next line and a skip click ends
 * the conversation, both through clickBack. Afterwards DoTalk removes the camera, hides the UI,
 * destroys the models and cached group, and calls onFinished. Only one conversation runs at a
 * time, because Talk ignores calls while isFinished is false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 一场战斗有可能会有对话场景。
/// </summary>
public partial class UIDialog : SingletonBehaviour<UIDialog>
{
    /// <summary>
    /// The same group name is used when caching talker assets and when clearing them in
    /// DestroyResource, so the two must match.
    /// </summary>
    private const string groupName = "Dialog3D";

    /// <summary>
    /// self dialog
    /// </summary>
    private GameObject self;

    /// <summary>
    /// enemy(other) dialog
    /// </summary>
    private GameObject enemy;

    /// <summary>
    /// me dialog
    /// </summary>
    private GameObject me;

    // 三个dialog下的文本信息
    private UILabel selfText;
    private UILabel enemyText;
    private UILabel meText;

    // 名字
    private UILabel selfName;
    private UILabel enemyName;
    private UILabel meName;

    // onClick事件
    private OnClickWrapper screenClick;
    private OnClickWrapper selfSkipClick;
    private OnClickWrapper enemySkipClick;
    private OnClickWrapper meSkipClick;

    // 父节点
    private GameObject self3DRoot;
    private GameObject enemy3DRoot;
    private GameObject background;

    /// <summary>
    /// 用来存放所有的model3d，免去再次加载，key=ModelName
    /// </summary>
    private Dictionary<string, GameObject> gameObjs = new Dictionary<string, GameObject>();

    /// <summary>
    /// 用来做点击的回调
    /// </summary>
    private Action<bool> clickBack;

    /// <summary>
    /// 第一次显示的标志
    /// </summary>
    private bool isFirstShow = true;

    /// <summary>
    /// talk index计数器
    /// </summary>
    private int index;

    /// <summary>
    /// 上一个idnex，用来确定是否已经显示过了
    /// </summary>
    private int lastIndex = -1;

    /// <summary>
    /// 对话表
    /// </summary>
    private TalkItem[] talkItems;

    /// <summary>
    /// 是否显示完成.
    /// </summary>
    private bool isFinished = true;

    /// <summary>
    /// 3D对话专用摄像机.
    /// </summary>
    private GameObject camera3D;
    
    protected override void Awake()
    {
        base.Awake();

        // The container lists are read by fixed index, so the order of labels, click wrappers and
        // parents on the prefab must match these assignments.
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;

        // 三个状态的text
        selfText    = labels[0];
        enemyText   = labels[1];
        meText      = labels[2];

        // 三个状态的名字
        selfName    = labels[3];
        enemyName   = labels[4];
        meName      = labels[5];

        // onClick Wrapper
        screenClick     = onClicks[0];
        selfSkipClick   = onClicks[1];
        enemySkipClick  = onClicks[2];
        meSkipClick     = onClicks[3];

        // 对话框的父节点
        self    = pars[0];
        enemy   = pars[1];
        me      = pars[2];
        self3DRoot  = pars[3];
        enemy3DRoot = pars[4];
        background  = pars[5];


        // 设置SkipClick的OnClickEvent
        screenClick.onClick = OnScreenClick;
        selfSkipClick.onClick = OnSkipClick;
        enemySkipClick.onClick = OnSkipClick;
        meSkipClick.onClick = OnSkipClick;

        Hide();
    }

    /// <summary>
    /// Inits the camera.
    /// </summary>
    void InitCamera()
    {
        // Created lazily and destroyed at the end of DoTalk, so each conversation gets a fresh
        // camera.
        if (camera3D == null)
        {
            camera3D = new GameObject("DialogCam");
            Camera tempCamera = camera3D.AddComponent<Camera>();
            // Clearing only depth and rendering only the Dialog3D layer draws the talker models
            // over what lower-depth cameras drew; LoadCachedResource puts every model on that
            // layer.
            tempCamera.clearFlags = CameraClearFlags.Depth;
            tempCamera.depth = 6;
            tempCamera.cullingMask = 1 << LayerManager.Dialog3DLayer;
            tempCamera.farClipPlane = 500;
            // With an orthographic projection the negative near plane keeps objects from -500 to
            // 500 along the view axis visible, including those behind the camera position.
            tempCamera.nearClipPlane = -500;
            tempCamera.orthographic = true;

            camera3D.AddComponent<InitCamera>();
        }
    }

    /// <summary>
    /// 对话是否已经开始.
    /// </summary>
    /// <value><c>true</c> if is dialoging; otherwise, <c>false</c>.</value>
    public bool isDialoging
    {
        get
        {
            return !isFinished;
        }
    }

    /// <summary>
    /// 开始沟通.
    /// </summary>
    /// <param name="key">Key.</param>
    public void Debate(string key, Action initDebate, Action onFinished, string playerWuJiang = "", bool redialog=false)
    {
        // The key doubles as a local flag, set only after the whole conversation ends. A
        // conversation that never reaches its end therefore plays again, and redialog ignores the
        // flag but still sets it afterwards.
        bool isDialoged = LocalPlayerData.GetBool(key, false);
        if(redialog)//强制执行沟通
        {
            isDialoged = false;
        }
        if (isDialoged)
        {
            //已经showed,则执行反馈.
            if (onFinished != null) onFinished();
        }
        else
        {
            TalkItem[] items;
            items = SingletonScriptable<DialogManager>.instance.CheckDebateContent(key);
            // With no lines for the key, onFinished runs at once and the flag stays unset.
            if (items.Length > 0)
            {
                if (!string.IsNullOrEmpty(playerWuJiang))
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        // A talker of "player" in any letter case is replaced in place with
                        // playerWuJiang. The model loaded for that line is then the player's
                        // character.
                        if (items[i].Talker.ToLower().Equals("player"))
                        {
                            items[i].Talker = playerWuJiang;
                        }
                    }
                }

                if (initDebate != null)
                    initDebate();

                SingletonBehaviour<UIDialog>.instance.Debate(items, delegate()
                {
                    LocalPlayerData.SetBool(key, true);
                    if (onFinished != null)
                        onFinished();
                });
            }
            else
            {
                if (onFinished != null)
                    onFinished();
            }
        }
    }

    public void Debate(TalkItem[] items, Action onFinished)
    {
        // An empty array returns without calling onFinished.
        if (items.Length == 0)
            return;

        // Distinct non-empty talker names, in first-seen order, decide which models are loaded;
        // e.g. talkers A, B, A, "" give [A, B].
        List<string> names = new List<string>();
        for(int i = 0; i < items.Length; i++)
        {
            if (!string.IsNullOrEmpty(items[i].Talker))
            {
                if (!names.Contains(items[i].Talker))
                {
                    names.Add(items[i].Talker);
                }
            }
        }

        LoadCachedResource(delegate()
        {
            Talk(items, delegate()
            {
                onFinished();
            });
        }, names.ToArray());
    }

    void Talk(TalkItem[] items, Action onFinished)
    {
        // While a conversation runs, the call is dropped and its onFinished never runs.
        if (isFinished)
        {
            talkItems = items;
            index = 0;
            lastIndex = -1;
            isFinished = false;
            StartCoroutine(DoTalk(onFinished));
        }
    }

    IEnumerator DoTalk(Action onFinished)
    {
        InitCamera();
        InitShow();

        while (true)
        {
            // lastIndex guards against re-showing the same line every frame; it changes only when
            // a click advances index (past the last line the dialog is finished).
            if (lastIndex != index && !isFinished)
            {
                // A screen click increments index and a skip click sets isFinished. Advancing past
                // the last item also finishes; e.g. with 3 items, the third screen click makes
                // index 3 and ends the loop.
                TalkItem item = talkItems[index];
                lastIndex = index;
                ShowDialog(item.Talker, item.DType, item.Content, delegate(bool isSkip)
                {
                    if (isSkip)
                    {
                        isFinished = true;
                    }
                    else
                    {
                        index++;
                        if (index >= talkItems.Length)
                        {
                            isFinished = true;
                        }
                    }
                });
            }

            if (!isFinished)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }

        // The camera, UI, models and asset group are torn down first, and the caller's callback
        // runs last.
        if (camera3D != null)
        {
            Destroy(camera3D);
            camera3D = null;
        }

        Hide();
        DestroyResource();

        onFinished();
    }

    void OnScreenClick(GameObject sender)
    {
        clickBack(false);
    }

    void OnSkipClick(GameObject sender)
    {
        clickBack(true);
    }

    IEnumerator InitObj(GameObject obj, GameObject parent, Vector3 pos, Vector3 rotate, Vector3 scale)
    {
        // The model sits at x -100 while its animation is bound and started, and moves to the
        // requested position only after one frame.
        Vector3 showPos = new Vector3(-100, pos.y, pos.z);
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = showPos;
        obj.transform.localRotation = Quaternion.Euler(rotate);
        obj.transform.localScale = scale;
        obj.SetActive(true);

        string[] ani = LoadAni(obj.name);
        // Binds the "playing" action from the mainAni row named by obj.name. AniAsset added this
        // same action's asset to the cache list.
        AnimationBehaviour behaviour = ModelWrapper.BindAni(obj, 1, ani[0], .1f);
        behaviour.A((int)AnimationBehaviour.One.None, true);

        yield return null;

        obj.transform.localPosition = pos;
    }

    void AddAsset(string actionName, string fxName, string soundName, List<string> assets)
    {
        // The fx and sound are added only alongside an action, so a character with no action adds
        // nothing here.
        if (!string.IsNullOrEmpty(actionName))
        {
            AssetHelper.AddAsset(assets, actionName);
            AssetHelper.AddAsset(assets, fxName);
            AssetHelper.AddAsset(assets, soundName);
        }
    }

    string[] LoadAni(string characterName)
    {
        IResTable table = ResTableContainer.GetTable("mainAni");
        // Row holds the playing action and playing sound for the character; the action is
        // converted to its full name before being returned.
        string[] row = table.GetRow(characterName, "playing", "playingsound");
        row[0] = ResTableFullNameWrapper.AjustActionFullName(row[0]);
        return row;
    }

    void AniAsset(string characterName, List<string> assets)
    {
        string[] row = LoadAni(characterName);
        AddAsset(row[0], null, row[1], assets);
    }

    void LoadCachedResource(Action onFinished, params string[] names)
    {
        // Assets for all talkers are collected and cached as one group, and models are created
        // only after caching completes.
        List<string> assets = new List<string>();

        for (int i = 0; i < names.Length; i++)
        {
            if (string.IsNullOrEmpty(names[i]))
                continue;

            ModelWrapper.PrepareResOfModel(names[i], assets, false);
            AniAsset(names[i], assets);
        }

        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate()
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (string.IsNullOrEmpty(names[i]))
                    continue;
                // Existing models are reused, but DestroyResource empties this dictionary after
                // every conversation, so each conversation recreates them.
                if (!gameObjs.ContainsKey(names[i]))
                {
                    // Each model is created as camp A and renamed to its talker name so LoadAni
                    // finds its row. It is also moved to the dialog layer so only the dialog
                    // camera renders it.
                    GameObject obj = ModelWrapper.CreateModel3D(names[i], Soldier.CampType.A);
                    obj.name = names[i];

                    LocalUtils.Utils.SetLayer(obj, LayerManager.Dialog3DLayer);
                    gameObjs.Add(names[i], obj);
                }
            }
            
            onFinished();
        }, assets.ToArray());
    }

    void InitShow()
    {
        // Reset at the start of each conversation so OnFirstShow runs once, with the first line's
        // type.
        isFirstShow = true;
    }

    void ShowDialog(string talker, DialogType type, string content, Action<bool> onClickBack)
    {
        DoShow(talker, type, content);
        // Replaced on every line, so clicks always act on the line currently shown.
        clickBack = onClickBack;

        if (isFirstShow)
        {
            OnFirstShow(type);
            isFirstShow = false;
        }
    }

    void OnFirstShow(DialogType type)
    {
    }

    /// <summary>
    /// 销毁所有的model3d.
    /// </summary>
    void DestroyResource()
    {
        // Destroys every model and clears the asset group, so the next conversation loads its
        // assets again.
        foreach (KeyValuePair<string, GameObject> pair in gameObjs)
        {
            GameObject.Destroy(pair.Value);
        }
        gameObjs.Clear();
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
    }
}
