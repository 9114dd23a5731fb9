/*
 * Base MonoBehaviour for a UI window. Public entry points forward to protected virtual hooks that
 * subclasses override, navigation calls go to UIController.instance, and dialogs and guide checks
 * go to SysDelegate. UI events arrive as a sender and a handler name, and reflection calls the
 * method of that name on the concrete window, with empty DoWhenNoMethod overloads when none
 * matches.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{

    public bool ShowWindowAni = false;

    public bool BackWindowAni = false;

    public bool ShowShadow = false;

    public bool resetTopWindow = false;

    /// <summary>
    /// When true, AfterEnable skips SysDelegate.BindValue.
    /// </summary>
    public bool hideTopWindow = false;
    
    public string dir = "Assets/Scripts/UI/";

    #region Init and UnInit

    /// <summary>
    /// Unity calls Awake once per instance; subclasses set up through InitOther instead of hiding
    /// Awake.
    /// </summary>
    private void Awake()
    {
        InitOther();
    }

    protected virtual void InitOther()
    {
    }

    #endregion

    #region GameObject
    
	/// <summary>
	/// Each public lowercase entry point only calls its protected virtual hook, whose base body is
	/// empty.
	/// </summary>
	public void doactive()
	{
		DoActive ();
	}
	
	protected virtual void DoActive()
	{
	}

	public void deactive()
	{
		DeActive ();
	}
	
	protected virtual void DeActive()
	{
	}
	
	protected virtual void DoAfterEnable()
	{
	}

    //已经切换到windows里触发
	public void AfterEnable()
	{
        // Order matters: values are bound before the subclass hook runs, and the window-change
        // notice comes last.
        if (!hideTopWindow)
        {
            SysDelegate.BindValue();
        }
		DoAfterEnable ();
        DoAfterChangeWindow();
	}

    //切换到window的触发
    protected virtual void DoAfterChangeWindow()
    {
        // Overrides that do not call the base version skip the guide notice.
        if (SysDelegate.hasNewGuide())
        {
            SysDelegate.changeWindow(this);
        }
    }

	public void doEnable()
	{
		DoEnable ();
        // Reshow runs after the subclass hook, with this window's GameObject.
        UIDelegate.Reshow(this.gameObject);
	}
	
	protected virtual void DoEnable()
	{
	}
	
	public virtual void doHide()
	{
	}
	
	public virtual void doUnhide()
	{
	}
	
	public  void dodisable()
	{
		DoDisable ();
	}
	
	protected virtual void DoDisable()
	{
	}
	
	/// <summary>
	/// Null or empty names and duplicates are skipped, keeping first-seen order; Contains is a
	/// linear search.
	/// </summary>
	protected void AddAsset(System.Collections.Generic.List<string> assets, string asset)
	{
		if (string.IsNullOrEmpty (asset))
						return;
		if (!assets.Contains (asset))
						assets.Add (asset);
	}
	
	/// <summary>
	/// Same rules per entry: adding "a", "", "a", "b" to an empty list gives ["a", "b"].
	/// </summary>
	protected void AddAsset(System.Collections.Generic.List<string> assets, params string[] pars)
	{
		for (int i = 0; i < pars.Length; i++) {
						if (string.IsNullOrEmpty (pars [i])) {
								continue;
						}
						if (!assets.Contains (pars [i])) {
								assets.Add (pars [i]);
						}
				}
	}
	
	#endregion
	
	#region 与面板打交道
    //show this from last window
	public void ShowUI()
	{
		DoShowUI ();
	}
	
	protected virtual void DoShowUI()
	{
		// activeSelf ignores parents, so an inactive parent keeps the window hidden.
		if (!this.gameObject.activeSelf)
			this.gameObject.SetActive(true);
	}

	public void Show3D(){
		DoShow3D();
	}
	
	protected virtual void DoShow3D(){
		
	}
	#endregion
	
    //init this window before turn in
	public void InitShow(object[] pars,System.Action onFinished)
	{
		DoInitShow(pars, onFinished);
	}
	
	protected virtual void DoInitShow(object[] pars,System.Action onFinished)
	{
		// The base calls onFinished at once; an override that does not call the base must call it
		// itself.
		if(onFinished!=null){
			onFinished();	
		}
	}
	
	#region 有限状态机相关

	protected void EnableButton(GameObject btn)
	{
		// Only the first BoxCollider found on the button or its children is toggled.
		BoxCollider collider = btn.GetComponentInChildren<BoxCollider>();
		if(collider!=null){
			collider.enabled = true;
		}
	}
	
	protected void DisableButton(GameObject btn)
	{
		BoxCollider collider = btn.GetComponentInChildren<BoxCollider>();
		if(collider!=null){
			collider.enabled = false;
		}
	}
	
	protected void HideGameObject(GameObject obj)
	{
		obj.SetActive(false);
	}
	
	protected void ShowGameObject(GameObject obj)
	{
		obj.SetActive(true);
	}
	
	protected void HideChildren(GameObject obj)
	{
		LocalUtils.Utils.SetChildrenActive(obj, false);
	}
	
	protected void ShowChildren(GameObject obj)
	{
		LocalUtils.Utils.SetChildrenActive(obj, true);
	}
	#endregion
	
	#region 要与UIController打交道

    //if (before3D) then turn into window after 3D is showed
	public  void TransTo(GameObject sender, string windowName , object[] pars = null , bool before3D = false ,System.Action onFinished = null)
	{
		// Thin pass-throughs to the UIController.instance singleton, which must exist when called.
		UIController.instance.TransTo(sender, windowName , pars , before3D , onFinished);
	}
	
    //if (before3D) then turn into window after 3D is showed
    public  void ShowWindow(GameObject sender, string windowName , object[] pars = null, bool before3D = false, System.Action onFinished = null)
	{
		UIController.instance.ShowWindow(sender, windowName, pars, before3D, onFinished);
	}
	
    //if (before3D) then turn into window after 3D is showed
    public  void ChangeWindow(GameObject sender, string windowName , object[] pars = null, bool before3D = false ,System.Action onFinished = null)
	{
        UIController.instance.ChangeWindow(sender, windowName, pars, before3D , onFinished);
	}
	
    public  void ReturnBack(GameObject sender ,System.Action onFinished = null)
	{
		UIController.instance.ReturnBack(sender, onFinished);
	}

    public void ReturnBack(GameObject sender, int level, System.Action onFinished = null)
    {
        UIController.instance.ReturnBack(sender, level, onFinished);
    }
 
    public void ReturnHome(GameObject sender, System.Action onFinished = null)
    {
        UIController.instance.ReturnHome(sender , onFinished);
    }

	/// <summary>
	/// 新手引导时收起顶部栏
	/// </summary>
	public void HideTopNav()
	{
		// Asks SysDelegate first, so HideTopWindow is called only when a top window exists.
		if (SysDelegate.hasTopWindow())
		{
			SysDelegate.HideTopWindow();
		}
	}

	public virtual void AfterReloadValue()
	{

	}

    public void ShowAlertView(string title, string content, string canceltitle,
        System.Action OnCancelClickMethod, string suretitle, System.Action OnSureClickMethod, bool is3DFX = false)
    {
        SysDelegate.showAlertView(title, content, canceltitle, OnCancelClickMethod, suretitle, OnSureClickMethod, is3DFX);
    }

    public void ShowWarning(string title, string content, string btntitle,
        System.Action OnBackClickMethod, bool is3DFX = false)
    {
        SysDelegate.showWarning(title, content, btntitle, OnBackClickMethod, is3DFX);
    }

    public void ShowBuyCountAlertView(string title, string content, int cost, string canceltitle,
        System.Action OnCancelClickMethod, string suretitle, System.Action OnSureClickMethod, bool is3DFX = false,string iconSpriteName = "ui_com_yuanbao1")
    {
        SysDelegate.showBuyCountAlertView(title, content, cost, canceltitle, OnCancelClickMethod, suretitle, OnSureClickMethod, is3DFX , iconSpriteName);
    }

    public void ShowWindowWithOthersHide(GameObject sender, string windowName, object[] pars, bool before3D = false, System.Action onFinished = null)
    {
        UIController.instance.ShowWindowWithOthersHide(sender, windowName, pars, before3D, onFinished);
    }
	#endregion
	
	#region EventListener related operation
	/// <summary>
	/// Being empty and non-virtual, these overloads leave an event with no matching handler
	/// silently ignored; there is one per Invoke signature.
	/// </summary>
	protected void DoWhenNoMethod(object sender, string eventName)
	{
	}
	
	protected void DoWhenNoMethod(object sender, string eventName, bool val) 
	{
	}
	
	protected void DoWhenNoMethod(object sender, string eventName, string text) 
	{
	}
	
	protected void DoWhenNoMethod(object sender, string eventName, KeyCode code) 
	{
	}
	
	
	
	private void Invoke(object sender, string eventName){
		// The lookup is case-insensitive over public and non-public instance methods of the
		// concrete type; a name shared by overloads makes GetMethod throw AmbiguousMatchException.
		MethodInfo method = GetType().GetMethod(eventName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.IgnoreCase);
		if(method != null){
			// The handler must take exactly one parameter that accepts the sender, or
			// MethodInfo.Invoke throws.
			method.Invoke(this,new object[]{sender});
		}else{
			DoWhenNoMethod(sender,eventName);
		}
	}
	
	private void Invoke(object sender, string eventName, bool val)
	{
		MethodInfo method = GetType().GetMethod(eventName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.IgnoreCase);
		if(method != null){
			// Here the handler must take the sender and a bool.
			method.Invoke(this,new object[]{sender,val});
		}else{
			DoWhenNoMethod(sender,eventName,val);
		}
	}
	
	private void Invoke(object sender, string eventName, string text)
	{
		MethodInfo method = GetType().GetMethod(eventName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.IgnoreCase);
		if(method != null){
			method.Invoke(this,new object[]{sender,text});
		}else{
			DoWhenNoMethod(sender,eventName,text);
		}
	}
	
	
	private void Invoke(object sender, string eventName, KeyCode code)
	{
		MethodInfo method = GetType().GetMethod(eventName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.IgnoreCase);
		if(method != null){
			method.Invoke(this,new object[]{sender,code});
		}else{
			DoWhenNoMethod(sender,eventName,code);
		}
	}
	
	/// <summary>
	/// The clicked value is passed as the sender, so the handler gets the item, not a GameObject.
	/// </summary>
	public void OnItemClick(object val, string methodName){
		Invoke(val, methodName);
	}
	
	public void OnSubmit(GameObject sender, string eventName){
		Invoke(sender, eventName);
	}

	public void OnSelect(GameObject sender, string eventName, bool selected){
		// The selected flag is forwarded, so the handler gets the sender and the flag.
		Invoke(sender, eventName, selected);
	}
	
	public void OnClick(GameObject sender, string eventName){
		// OnClick(btn, "OnBuy") calls OnBuy(btn), or onbuy(btn), on the concrete window.
		Invoke(sender, eventName);
	}

	public void OnDoubleClick(GameObject sender, string eventName){
		Invoke(sender, eventName);
	}
	
	public void OnHover(GameObject sender, string eventName){
        Invoke(sender, eventName);
    }
	
	public void OnLeave(GameObject sender, string eventName){
        Invoke(sender, eventName);
    }
	
	public void OnPress(GameObject sender, string eventName){
        Invoke(sender, eventName);
    }
	
	public void OnRelease(GameObject sender, string eventName){
        Invoke(sender, eventName);
    }
	
	public void OnInput(GameObject sender, string eventName, string text){
		Invoke(sender, eventName, text);
	}
	
	public void OnKey(GameObject sender, string eventName, KeyCode keyCode){
		// The handler named here must take the sender and a KeyCode.
		Invoke(sender, eventName, keyCode);
	}
	#endregion
}
