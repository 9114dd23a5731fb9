/*
 * Runs scripted tutorial guides over the game's UI windows. InitGuide builds each guide and its
 * ordered steps from resource tables. CheckGuide syncs finished and unlock state with the server
 * through HttpWrapper, then check moves steps forward or back by their returnStep. Each
 * ChangeWindow picks the active guide, unlocking one if needed, finds the current step's click
 * targets in the new window, and either hints at once or polls a condition method on the window's
 * UIManager by reflection. A hint puts a clickable copy of the target in an overlay with an arrow
 * and label. Clicking the copy marks that target done, runs the real handler, reports to the
 * server when the step's targets are all done, and moves on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class NewGuideController : SingletonBehaviour<NewGuideController>
{
	/// <summary>
	/// Name of the effect prefab, cached from the "Guide" asset group in Awake and cloned onto each
	/// hinted copy.
	/// </summary>
	private const string fxPrefabName = "fx_ui_zhiying";
	/// <summary>
	/// Awake takes the overlay pieces by index from the GameObjectContainer, so the container's
	/// order (arrow, hint, parent, window) must match.
	/// </summary>
	private GameObject arrow;
	private GameObject hint;
	private UILabel hintLabel;
	/// <summary>
	/// Holds the cloned targets; Recycle destroys all of its children.
	/// </summary>
	private GameObject parent;
	private GameObject window;
	private GameObject fxPrefab;

	/// <summary>
	/// Filled by InitGuide with one Guide per row of the guide table, each with its steps sorted by
	/// step number.
	/// </summary>
	private List<Guide> guideList = new List<Guide> ();
	private Guide currentGuide = null;
	/// <summary>
	/// Step of currentGuide whose targets are in currentGuideSteps; null when the current window
	/// has no step.
	/// </summary>
	private GuideItem currentGuideItem = null;
	/// <summary>
	/// Clickable targets of currentGuideItem; the item counts as done only when every entry is
	/// finished.
	/// </summary>
	private List<GuideStepItem> currentGuideSteps = new List<GuideStepItem> ();
	private string winName;
	private UIManager manager;
	private GameObject clickObj;

	/// <summary>
	/// Target shown by the latest hint; onClick marks it finished and doClick runs its handler.
	/// </summary>
	private GuideStepItem currentHint = null;
	/// <summary>
	/// Polling coroutine for conditional hints, kept so checkHintable can stop the previous one.
	/// </summary>
	private Coroutine co = null;
	/// <summary>
	/// Time.timeScale saved when a pausing step shows its hint, restored by doClick.
	/// </summary>
	private float timeScale = 0;
	/// <summary>
	/// True while the overlay is shown and while doClick runs the real handler; checkCondHint
	/// raises no hint while it is true.
	/// </summary>
	private bool isHint = false;

	/// <summary>
	/// Decides unlocking; with none set, isUnlocked returns false and checkUnLock starts no guide.
	/// </summary>
	private INewGuideHelper guideHelper = null;

	protected override void Awake ()
	{
		base.Awake ();
		List<UILabel> labels = GetComponent<UILabelContainer> ().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer> ().pars;

		arrow = pars [0];
		hint = pars [1];
		parent = pars [2];
		window = pars [3];
		hintLabel = labels [0];

		ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;
		// fxPrefab is assigned only when this load callback runs, not during Awake itself.
		cache.CacheAssets (true, "Guide", null, () => {
			fxPrefab = (GameObject)(object)cache.CreateObject (fxPrefabName, false);
		}, fxPrefabName);
	}

	/// <summary>
	/// Returns 0 when no guide is active.
	/// </summary>
	public int CurrentGuideID {
		get {
			if (currentGuide == null)
				return 0;
			return currentGuide.index;
		}
	}

	public INewGuideHelper GuideHelper {
		set {
			guideHelper = value;
		}
	}

    /// <summary>
    /// Rebuilds all guides from tables and drops all progress, including the current guide and
    /// step; server state is merged in later by CheckGuide.
    /// </summary>
    public void InitGuide()
    {
        guideList.Clear();
        currentGuideSteps.Clear();
        currentGuideItem = null;
        currentGuide = null;
        // The guide table's index column lists the guides; each guide's steps come from a table
        // named "guide_" plus that index, keyed by step.
        IResTable table = ResTableContainer.ecj("guide");
        string[] indexList = table.GetCol("index");
        for (int i = 0; i < indexList.Length; ++i)
        {
            Guide guide = new Guide();
            guide.index = int.Parse(indexList[i]);
            IResTable subTable = ResTableContainer.ecj("guide_" + indexList[i]);
            string[] stepList = subTable.GetCol("step");
            for (int j = 0; j < stepList.Length; ++j)
            {
                // The ten columns are read in this order, so values[0] to values[9] map by
                // position onto the fields set below.
                string[] values = subTable.GetRow(stepList[j], new string[] { "windowName", "objName", "hintCond", "hint", "returnStep", "count", "pause", "sub", "dialogName", "skipReset" });
                GuideItem item = new GuideItem();
                item.step = int.Parse(stepList[j]);
                item.windowName = values[0];
                item.objName = values[1];
                item.hintCond = values[2];
                item.hint = values[3];
                // A blank or non-numeric returnStep, count or sub becomes 0, which later means no
                // return jump, all children, and no single child.
                int ival = 0;
                if (int.TryParse(values[4], out ival))
                    item.returnStep = ival;
                else
                    item.returnStep = 0;
                ival = 0;
                if (int.TryParse(values[5], out ival))
                    item.count = ival;
                else
                    item.count = 0;
                // Only the exact text "1" turns pause (and skipReset below) on.
                if (values[6] == "1")
                    item.pause = true;
                else
                    item.pause = false;
                ival = 0;
                if (int.TryParse(values[7], out ival))
                    item.sub = ival;
                else
                    item.sub = 0;
                item.parent = guide;
                item.dialogName = values[8];
                if (values[9] == "1")
                    item.skipReset = true;
                else
                    item.skipReset = false;

                guide.steps.Add(item);
            }
            // Sorting makes list position follow step order; checkUnLock and checkItem also use
            // returnStep - 1 as a list position.
            guide.steps.Sort(delegate(GuideItem x, GuideItem y)
            {
                return x.step - y.step;
            });
            guideList.Add(guide);
        }
    }

	/// <summary>
	/// Sends local progress to the server, applies the server's answer, realigns steps with
	/// check(), then calls onFinished; nothing runs until the response arrives.
	/// </summary>
	public void CheckGuide (System.Action onFinished = null)
	{
		CheckFinished (() => {
			check ();
			if (onFinished != null)
				onFinished ();
		});
	}

    /// <summary>
    /// Acts only on an unlocked, unfinished guide: finds the last finished step before the first
    /// unfinished one and applies that step's returnStep.
    /// </summary>
    private void check(Guide guideItem)
    {
        if(guideItem == null)
            return;
        if (guideItem.isUnlocked && !guideItem.isFinished)
        {
            int index = -1;
            for (int i = 0; i < guideItem.steps.Count; ++i)
            {
                if (!guideItem.steps[i].finished)
                {
                    index = i;
                    break;
                }
            }
            // index becomes the position just before the first unfinished step. If the first step
            // is unfinished it becomes -1; if all are finished it becomes -2; either way nothing
            // changes.
            index--;
            if (index >= 0)
            {
                int retPos = guideItem.steps[index].returnStep;
                int retIndex = -1;
                for (int j = 0; j < guideItem.steps.Count; ++j)
                {
                    if (guideItem.steps[j].step == retPos)
                    {
                        retIndex = j;
                        break;
                    }
                }
                // A return point ahead marks the steps in between as finished. Example: steps 1 to
                // 5, steps 1 and 2 finished, step 2 has returnStep 5: index 1, retIndex 4, so
                // steps 3 and 4 are marked finished.
                if (retIndex > index)
                {
                    retIndex = Mathf.Min(retIndex, guideItem.steps.Count);
                    for (int i = index + 1; i < retIndex; ++i)
                        guideItem.steps[i].finished = true;
                }
                else if (retIndex >= 0)
                {
                    // A return point at or behind the last finished step rewinds: those steps are
                    // unfinished again so the guide replays them, except steps flagged skipReset.
                    // An unknown return step (retIndex -1) rewinds nothing.
                    for (int i = retIndex; i <= index; ++i)
                    {
                        if (!guideItem.steps[i].skipReset)
                            guideItem.steps[i].finished = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the per-guide realignment to every loaded guide.
    /// </summary>
    private void check()
    {
        for (int i = 0; i < guideList.Count; ++i)
        {
            check(guideList[i]);
        }
    }

	/// <summary>
	/// Linear search by guide index; null when no guide has it.
	/// </summary>
	private Guide FindGuide (int index)
	{
		for (int i = 0; i < guideList.Count; ++i) {
			if (guideList [i].index == index)
				return guideList [i];
		}
		return null;
	}

	/// <summary>
	/// Linear search by step number within one guide; null when absent.
	/// </summary>
	private GuideItem FindGuideItem (Guide guide, int step)
	{
		for (int i = 0; i < guide.steps.Count; ++i) {
			if (guide.steps [i].step == step)
				return guide.steps [i];
		}
		return null;
	}

	/// <summary>
	/// Snapshot of every guide's finished flag and each step's finished flag, used for the sync
	/// request and for step reports; unlock state is not included.
	/// </summary>
	private GuideListPB TransToPB ()
	{
		GuideListPB guildListPB = new GuideListPB ();
		for (int i = 0; i < guideList.Count; ++i) {
			GuidePB guidePB = new GuidePB ();
			guidePB.index = guideList [i].index;
			guidePB.finished = guideList [i].isFinished;
			for (int j = 0; j < guideList[i].steps.Count; ++j) {
				GuideItemPB guideItemPB = new GuideItemPB ();
				guideItemPB.step = guideList [i].steps [j].step;
				guideItemPB.finished = guideList [i].steps [j].finished;
				guidePB.steps.Add (guideItemPB);
			}
			guildListPB.guides.Add (guidePB);
		}
		return guildListPB;
	}

    /// <summary>
    /// The response overwrites the finished flags and unlock level data of each guide and step it
    /// lists; guides and steps it leaves out keep their local state.
    /// </summary>
    private void CheckFinished(System.Action onFinished)
    {
        GuideListPB req = TransToPB();
        SingletonBehaviour<HttpWrapper>.instance.CheckGuide(req, (GuideListPB resp) => 
        {
            for (int i = 0; i < resp.guides.Count; ++i)
            {
                Guide guide = FindGuide(resp.guides[i].index);
                guide.isFinished = resp.guides[i].finished;
                guide.unlockLevel = resp.guides[i].unlockLevel;
                guide.unlockLevelId = resp.guides[i].unlockLevelId;
                for (int j = 0; j < resp.guides[i].steps.Count; ++j)
                {
                    GuideItem item = FindGuideItem(guide, resp.guides[i].steps[j].step);
                    item.finished = resp.guides[i].steps[j].finished;
                }
            }
            // onFinished runs only from inside the response callback, so callers go on only after
            // the server answers.
            onFinished();
        }, null);
    }

	/// <summary>
	/// Each target starts unfinished; its onClick is the original handler that doClick later runs.
	/// </summary>
	private void addStep (GuideItem currentGuideItem, GameObject obj, System.Action onClick)
	{
		GuideStepItem item = new GuideStepItem ();
		item.clickObj = obj;
		item.finished = false;
		item.onClick = onClick;
		currentGuideSteps.Add (item);
	}

	/// <summary>
	/// A UIEvent anywhere under obj wins over an OnClickWrapper; an object with neither adds no
	/// target.
	/// </summary>
	private void addObj (GuideItem currentGuideItem, GameObject obj)
	{
		OnClickWrapper clickWrapper = obj.GetComponentInChildren<OnClickWrapper> ();
		UIEvent uiEvent = obj.GetComponentInChildren<UIEvent> ();
		if (uiEvent != null) {
			addStep (currentGuideItem, uiEvent.gameObject, uiEvent.OnClick);
		} else if (clickWrapper != null)
			addStep (currentGuideItem, clickWrapper.gameObject, clickWrapper.OnClick);
	}

    /// <summary>
    /// Example: count 3 on a grid with 5 children adds the first three; count 0, or any count of 5
    /// or more, adds all five.
    /// </summary>
    private void addChildren(GameObject parent, GuideItem currentGuideItem)
    {
        int count = 0;
        if (currentGuideItem.count == 0)
        {
            count = parent.transform.childCount;
        }
        else
        {
            count = Mathf.Min(parent.transform.childCount, currentGuideItem.count);
        }
        for (int i = 0; i < count; ++i)
        {
            GameObject obj = parent.transform.GetChild(i).gameObject;
            addObj(currentGuideItem, obj);
        }
    }

	/// <summary>
	/// Also true when there are no targets.
	/// </summary>
	private bool GuideItemFinished ()
	{
		for (int i = 0; i < currentGuideSteps.Count; ++i) {
			if (!currentGuideSteps [i].finished) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// World-space box around every widget under obj, inactive ones included, returned as
	/// [lower-left, upper-right] from worldCorners 0 and 2; obj needs at least one widget.
	/// </summary>
	private Vector3[] Range (GameObject obj)
	{
		UIWidget[] widgets = obj.GetComponentsInChildren<UIWidget> (true);
		Vector3 leftBottom = widgets [0].worldCorners [0];
		Vector3 rightTop = widgets [0].worldCorners [2];
		foreach (var item in widgets) {
			Vector3[] corners = item.worldCorners;
			if (leftBottom.x > corners [0].x) {
				leftBottom.x = corners [0].x;
			}
			if (leftBottom.y > corners [0].y) {
				leftBottom.y = corners [0].y;
			}
			if (rightTop.x < corners [2].x) {
				rightTop.x = corners [2].x;
			}
			if (rightTop.y < corners [2].y) {
				rightTop.y = corners [2].y;
			}
		}
		return new Vector3[] { leftBottom, rightTop };
	}

	/// <summary>
	/// Vertical shift that keeps the hint label, centered at pos.y, inside a frame of half the
	/// screen height each way from 0. Example: height 720, label 100 tall, pos.y 330: 330 + 50 &gt;
	/// 360, so the offset is (360 - 330 - 50) / Scale - 5, moving it down.
	/// </summary>
	private float calcYOffset (Vector3 pos)
	{
		float yOffset = 0;
		Vector3[] r = Range (hint);
		if (pos.y + (r [1].y - r [0].y) / 2 > Screen.height / 2) {
			yOffset = (Screen.height / 2 - pos.y - (r [1].y - r [0].y) / 2) / SingletonBehaviour<ScaleManager>.instance.Scale - 5;
		} else if (pos.y - (r [1].y - r [0].y) / 2 < -Screen.height / 2) {
			yOffset = (-Screen.height / 2 - pos.y + (r [1].y - r [0].y) / 2) / SingletonBehaviour<ScaleManager>.instance.Scale + 5;
		} else {
			yOffset = 0;
		}
		return yOffset;
	}

	/// <summary>
	/// Same clamp as calcYOffset along x, using Screen.width.
	/// </summary>
	private float calcXOffset (Vector3 pos)
	{
		float xOffset = 0;
		Vector3[] r = Range (hint);
		if (pos.x + (r [1].x - r [0].x) / 2 > Screen.width / 2) {
			xOffset = (Screen.width / 2 - pos.x - (r [1].x - r [0].x) / 2) / SingletonBehaviour<ScaleManager>.instance.Scale - 5;
		} else if (pos.x - (r [1].x - r [0].x) / 2 < -Screen.width / 2) {
			xOffset = (-Screen.width / 2 - pos.x + (r [1].x - r [0].x) / 2) / SingletonBehaviour<ScaleManager>.instance.Scale + 5;
		} else {
			xOffset = 0;
		}
		return xOffset;
	}

	/// <summary>
	/// Turns on the first UIButton under btn, if there is one, so the copy takes clicks.
	/// </summary>
	private void EnableButton (GameObject btn)
	{
		UIButton bt = btn.GetComponentInChildren<UIButton> ();
		if (bt != null)
			bt.isEnabled = true;
	}

    /// <summary>
    /// Clones the effect under parent, puts it on parent's layer, and sets its render queue 100
    /// above the nearest enclosing UIPanel's starting queue.
    /// </summary>
    private void PlayFx(GameObject fxPrefab, Transform parent)
    {
        GameObject obj = Instantiate(fxPrefab);
        LocalUtils.Utils.MakeDirectRelation(obj.transform, parent);

		LocalUtils.Utils.SetLayer(obj, parent.gameObject.layer);
		
		UIPanel panel = LocalUtils.Utils.FindInParents<UIPanel> (parent.gameObject);

        List<ParticleSystem> particles = new List<ParticleSystem>();
        LocalUtils.Utils.Traverse(obj.transform, (trans) =>
        {
			// Particle systems are gathered for resizing below; other renderers are re-queued only
			// when a panel exists.
			if (trans.particleSystem != null) {
				particles.Add (trans.particleSystem);
			} else if (trans.renderer != null) {
				if (panel != null) {
					trans.renderer.material.renderQueue = panel.startingRenderQueue + 100;
				}
			}
        });

		foreach (var particle in particles) {
			// Particle size is multiplied by the UI scale factor to match the scaled widgets.
			particle.startSize = SingletonBehaviour<ScaleManager>.instance.Scale * particle.startSize;
			if (panel != null) {
				particle.renderer.material.renderQueue = panel.startingRenderQueue + 100;
			} else {
				particle.renderer.material.renderQueue = 3100;
			}
		}

        LocalUtils.Utils.SetActive(obj, true);
    }

	/// <summary>
	/// Raises the overlay above the current UI, may freeze time, and shows a clickable copy of the
	/// target with arrow and label.
	/// </summary>
	private void DoHint (GuideStepItem step)
	{
		UIPanel panel = window.GetComponent<UIPanel> ();
		// Ten above the UIController's depth offset puts the overlay panel over the open windows.
		panel.depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset () + 10;
		currentHint = step;
		
		// For a pausing step, game time stops here and the saved value comes back in doClick.
		if (currentGuideItem.pause) {
			timeScale = Time.timeScale;
			Time.timeScale = 0;
		}
		
		// The copy takes the click, not the original: its UIEvent and UIDragScrollView are removed
		// so only the OnClickWrapper routed to onClick reacts.
		GameObject clonedObj = Instantiate (step.clickObj);
		UIEvent uiEvent = clonedObj.GetComponent<UIEvent> ();
		if (uiEvent != null) {
			Destroy (uiEvent);
		}
		
		UIDragScrollView uidragScroll = clonedObj.GetComponent<UIDragScrollView> ();
		if (uidragScroll != null) {
			Destroy (uidragScroll);
		}
		
		OnClickWrapper clickWrapper = clonedObj.GetComponent<OnClickWrapper> ();
		if (clickWrapper == null) {
			clickWrapper = clonedObj.AddComponent<OnClickWrapper> ();
		}
		clickWrapper.onClick = onClick;
				
		// The copy goes under the overlay parent at the original's world position and scale, so it
		// sits over the real target until Recycle destroys it.
		clonedObj.transform.parent = parent.transform;
		LocalUtils.Utils.SetLayer(clonedObj, parent.layer);
		clonedObj.transform.position = step.clickObj.transform.position;
		clonedObj.transform.localScale = step.clickObj.transform.localScale;
		
		clonedObj.SetActive (true);

		PlayFx(fxPrefab, clonedObj.transform);
		
		YaoShuiPropItem ysIcon = clonedObj.GetComponent<YaoShuiPropItem> ();
		if (ysIcon != null) {
			ysIcon.HideBtn ();
		}
		
		Vector3[] range = Range (clonedObj);
		Vector3 mid = (range [0] + range [1]) / 2;
		float height = range [1].y - range [0].y;
		float width = range [1].x - range [0].x;
		// Placement depends on the copy's size in scaled units. A target taller than 300 and wider
		// than 500 gets the arrow inside it, 30 below center, with the label 50 above the arrow.
		if (height > 300 * SingletonBehaviour<ScaleManager>.instance.Scale && width > 500 * SingletonBehaviour<ScaleManager>.instance.Scale) {
			arrow.transform.localRotation = Quaternion.Euler (0, 0, 0);
			arrow.transform.position = mid + new Vector3 (0, -30, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
			hint.transform.position = arrow.transform.position + new Vector3 (0, 50, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;

		} else if (height + 300 * SingletonBehaviour<ScaleManager>.instance.Scale > 600 * SingletonBehaviour<ScaleManager>.instance.Scale) {
			// Reached when height + 300 > 600, that is height > 300: the arrow sits beside the
			// target on the side facing x = 0, and the label beyond it is clamped vertically.
			if (mid.x < 0) {
				arrow.transform.localRotation = Quaternion.Euler (0, 0, 90 * 3);
				arrow.transform.position = mid + new Vector3 ((range [1].x - range [0].x) / 2, 0, 0) + new Vector3 (30, 0, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
				hint.transform.position = arrow.transform.position + new Vector3 ((range [1].x - range [0].x) / 2, 0, 0) + new Vector3 (135, calcYOffset (mid), 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
			} else {
				arrow.transform.localRotation = Quaternion.Euler (0, 0, 90);
				arrow.transform.position = mid + new Vector3 (-(range [1].x - range [0].x) / 2, 0, 0) + new Vector3 (0, -30, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
				hint.transform.position = arrow.transform.position + new Vector3 (-(range [1].x - range [0].x) / 2, 0, 0) + new Vector3 (-135, calcYOffset (mid), 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
			}
		} else {
			// Other targets get the arrow above them when below y = 0 and under them otherwise,
			// with the label clamped horizontally.
			if (mid.y < 0) {
				arrow.transform.localRotation = Quaternion.Euler (0, 0, 0);
				arrow.transform.position = mid + new Vector3 (0, (range [1].y - range [0].y) / 2, 0) + new Vector3 (0, 30, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
				hint.transform.position = arrow.transform.position + new Vector3 (calcXOffset (mid), 50, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
			} else {
				arrow.transform.localRotation = Quaternion.Euler (0, 0, 180);
				arrow.transform.position = mid + new Vector3 (0, -(range [1].y - range [0].y) / 2, 0) + new Vector3 (0, -30, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
				hint.transform.position = arrow.transform.position + new Vector3 (calcXOffset (mid), -50, 0) * SingletonBehaviour<ScaleManager>.instance.Scale;
			}
		}
		hintLabel.text = currentGuideItem.hint;
		
		Show ();
		
		EnableButton (clonedObj);
	}

	/// <summary>
	/// When the step names a dialog not yet shown, the dialog plays first and the hint appears from
	/// its completion callback; dialoged stops it playing again for this item.
	/// </summary>
	private void Hint (GuideStepItem step)
	{
        if(!string.IsNullOrEmpty(currentGuideItem.dialogName))
        {
            if (!currentGuideItem.dialoged)
            {
                SingletonBehaviour<UIDialog>.instance.Debate(currentGuideItem.dialogName, null, () => 
                {
                    currentGuideItem.dialoged = true;
					if (manager != null)
						manager.HideTopNav();
                    DoHint(step);
                }, SingletonBehaviour<HttpWrapper>.instance.BattleFormation.wuJiangs[0].wuJiang, true);
                return;
            }
        }
        DoHint(step);
    }

	private void Show ()
	{
		isHint = true;
		LocalUtils.Utils.SetActive(window, true);
		MarkChangedHelper.Update(gameObject);
		MarkChangedHelper.LateUpdate(gameObject);
	}

	/// <summary>
	/// Reports whether a hint is on screen or the real handler is running.
	/// </summary>
	public bool IsHinting {
		get {
			return isHint;
		}
	}

	private void Hide ()
	{
		isHint = false;
		window.SetActive (false);
	}

	/// <summary>
	/// Calls the hintCond method on the window's UIManager, found by name in any case, public or
	/// not, with the target; it has to take a GameObject and return bool, else the call or cast
	/// throws. A missing method counts as false.
	/// </summary>
	private bool Invoke (GameObject sender, string eventName)
	{
		MethodInfo method = manager.GetType ().GetMethod (eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
		if (method != null) {
			return (bool)method.Invoke (manager, new System.Object[]{
				sender
			});
		}
		return false;
	}

	/// <summary>
	/// Polls once per frame while no hint is showing. Each step index is hinted at most once per
	/// coroutine run, so a condition that stays true does not raise the hint again. The loop never
	/// exits by itself; checkHintable stops it when it starts the next one.
	/// </summary>
	private IEnumerator checkCondHint ()
	{
		bool everyFinished = false;
		List<int> hinted = new List<int> ();
		while (true) {
			yield return null;
			if (!isHint) {
				everyFinished = true;
				for (int i = 0; i < currentGuideSteps.Count; ++i) {
					if (!currentGuideSteps [i].finished)
						everyFinished = false;
				}
				if (!everyFinished) {
					int trueIndex = -1;
					for (int i = 0; i < currentGuideSteps.Count; ++i) {
						// Once the item itself is finished the scan stops, so no further hint
						// comes up.
						if (!currentGuideItem.finished) {
							// Only the first unfinished target whose condition holds is hinted;
							// the rest wait for a later frame.
							if (!currentGuideSteps [i].finished && Invoke (currentGuideSteps [i].clickObj, currentGuideItem.hintCond)) {
								trueIndex = i;
								break;
							}
						} else {
							break;
						}
					}
					if (trueIndex >= 0) {
						if (!hinted.Contains (trueIndex)) {
							hinted.Add (trueIndex);
							Hint (currentGuideSteps [trueIndex]);
						}
					}
				}
			}
		}
	}

	private void checkHintable ()
	{
		if (string.IsNullOrEmpty (currentGuideItem.hintCond)) {
			int index = -1;
			for (int i = 0; i < currentGuideSteps.Count; ++i) {
				if (!currentGuideSteps [i].finished) {
					index = i;
					break;
				}
			}
			// With every target done, nothing is hinted here.
			if (index >= 0)
				Hint (currentGuideSteps [index]);
		} else {
			// Steps with a condition are hinted by polling. Steps without one are hinted right
			// away, starting with the first unfinished target. The polling of the step before
			// ends here, so an earlier poll cannot take a condition that changes state (the
			// prologue's stage) without hinting it.
			if (co != null)
				StopCoroutine (co);
			co = StartCoroutine (checkCondHint ());
		}
	}

	/// <summary>
	/// Fallback target lookup: calls a parameterless method on the window's UIManager named like
	/// objName, in any case, that returns the GameObject; null if there is no such method.
	/// </summary>
	private GameObject CheckGameObj (string eventName)
	{
		MethodInfo method = manager.GetType ().GetMethod (eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
		if (method != null) {
			GameObject obj = (GameObject)method.Invoke (manager, new object[0]);
			return obj;
		}
		return null;
	}

	/// <summary>
	/// Picks the current step for this window, gathers its click targets and starts hinting;
	/// isChangeWindow lets checkItem follow returnStep jumps.
	/// </summary>
	private void doRefresh (bool isChangeWindow)
	{
		currentGuideItem = checkItem (winName, isChangeWindow);
		currentGuideSteps.Clear ();
		if (currentGuideItem != null) {
			// objName is first tried as a child path under the window; a name with no "/" that is
			// not found is then tried as a method through CheckGameObj.
			Transform newObj = manager.transform.FindChild (currentGuideItem.objName);
			GameObject gameObj = null;
			if (newObj != null) {
				gameObj = newObj.gameObject;
			} else if (currentGuideItem.objName.IndexOf ("/") < 0) {
				gameObj = CheckGameObj (currentGuideItem.objName);
			}
			// With no object found, currentGuideItem stays set but has no targets, so nothing is
			// hinted until the next refresh.
			if (gameObj == null) {
				return;
			}
			UIEvent uiEvent = gameObj.GetComponent<UIEvent> ();
			OnClickWrapper clickWrapper = gameObj.GetComponent<OnClickWrapper> ();
			// A UIGrid under the object wins: sub picks one child, counted from 1, otherwise
			// children up to count. Example: sub 2 with 4 children targets child 1; sub 5 with 4
			// children falls back to addChildren.
			UIGrid grid = gameObj.GetComponentInChildren<UIGrid> ();
			if (grid != null) {
                if (currentGuideItem.sub > 0 && grid.transform.childCount >= currentGuideItem.sub)
                {
                    addObj(currentGuideItem, grid.transform.GetChild(currentGuideItem.sub - 1).gameObject);
                }
                else
                {
                    addChildren(grid.gameObject, currentGuideItem);
                }
			} else if (uiEvent != null) {
				addStep (currentGuideItem, gameObj, uiEvent.OnClick);
			} else if (clickWrapper != null) {
				addStep (currentGuideItem, gameObj, clickWrapper.OnClick);
			} else {
                // Otherwise the object's own children are used, by the same sub and count rules.
                if (currentGuideItem.sub > 0 && gameObj.transform.childCount >= currentGuideItem.sub)
                {
                    addObj(currentGuideItem, gameObj.transform.GetChild(currentGuideItem.sub - 1).gameObject);
                }
                else
                {
                    addChildren(gameObj, currentGuideItem);
                }
			}
			checkHintable ();
		}
	}

	private bool hasUnlockedButUnFinished ()
	{
		return currentGuide != null && currentGuide.isUnlocked && !currentGuide.isFinished;
	}

	/// <summary>
	/// Passes the unlock level data from the last server sync to the helper.
	/// </summary>
	private bool isUnlocked (Guide guide)
	{
        if (guideHelper != null)
        {
            return guideHelper.checkUnlock(guide.index, guide.unlockLevel, guide.unlockLevelId);
        }
        return false;
	}

	/// <summary>
	/// Chooses the first locked, unfinished guide that can start in this window and that the helper
	/// reports unlocked, then marks it unlocked and current; with none, currentGuide becomes null.
	/// </summary>
	private void checkUnLock (string winName, System.Action onFinished)
	{
		int unLockIndex = -1;
		for (int i = 0; i < guideList.Count; ++i) {
			if (!guideList [i].isUnlocked) {
				if (!guideList [i].isFinished) {
					// A locked, unfinished guide starts here if its first step belongs to this
					// window, or if the first step's returnStep (past 1 and in range) points to a
					// step in this window. For example returnStep 3 on a 5-step guide checks
					// steps[2].
					if (guideList [i].steps [0].windowName.Equals (winName) ||
						(guideList [i].steps [0].returnStep > 1 && 
							guideList [i].steps [0].returnStep <= guideList [i].steps.Count &&
							guideList [i].steps [guideList [i].steps [0].returnStep - 1].windowName.Equals (winName))) {
						if (isUnlocked (guideList [i])) {
							// Starting through returnStep marks every earlier step finished; for
							// returnStep 3 that is steps[0] and steps[1].
							if (!guideList [i].steps [0].windowName.Equals (winName)) {
								for (int j = 0; j < guideList [i].steps [0].returnStep - 1; ++j) {
									guideList [i].steps [j].finished = true;
								}
							}
							unLockIndex = i;
							break;
						}
					}
				}
			}
		}
		if (unLockIndex >= 0) {
			currentGuide = guideList [unLockIndex];
			currentGuide.isUnlocked = true;
		} else {
			currentGuide = null;
		}
		// onFinished runs at once in every case.
		onFinished ();
	}

	/// <summary>
	/// Looks only at the first unfinished step and returns it if it belongs to windowName.
	/// Otherwise, on a window change, its returnStep may move to a step in this window, skipping
	/// forward or rewinding like check(Guide).
	/// </summary>
	private GuideItem checkItem (string windowName, bool isChangeWindow)
	{
		if (currentGuide == null)
			return null;
		int index = -1;
		for (int i = 0; i < currentGuide.steps.Count; ++i) {
			if (!currentGuide.steps [i].finished) {
				if (currentGuide.steps [i].windowName.Equals (windowName)) {
					index = i;
					break;
				}
			}
			if (!currentGuide.steps [i].finished) {
				if (isChangeWindow) {
					// A returnStep equal to i + 1 points at this step itself and is ignored.
					if (currentGuide.steps [i].returnStep != i + 1) {
						if (currentGuide.steps [i].returnStep > 0 && currentGuide.steps [i].returnStep <= currentGuide.steps.Count) {
							if (currentGuide.steps [currentGuide.steps [i].returnStep - 1].windowName.Equals (winName)) {
								index = currentGuide.steps [i].returnStep - 1;
								// Example: first unfinished at position 1 with returnStep 4 in
								// this window: positions 1 and 2 become finished and position 3 is
								// returned. With returnStep 1, positions 0 and 1 are reset unless
								// skipReset.
								if (index > i) {
									for (int j = i; j < index; ++j) {
										currentGuide.steps [j].finished = true;
									}
								} else {
									for (int j = index; j <= i; ++j) {
										if (!currentGuide.steps [j].skipReset)
											currentGuide.steps [j].finished = false;
									}
								}
								break;
							}
						}
					}
				}
				// Whether or not a redirect matched, the scan ends at the first unfinished step.
				break;
			}
		}
		if (index >= 0) {
			return currentGuide.steps [index];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Called when a UI window becomes current: clears the old overlay and step, then refreshes
	/// with window jumps allowed. An active guide is kept; otherwise one may be unlocked for this
	/// window.
	/// </summary>
	public void ChangeWindow (UIManager window)
	{
		Hide ();
		Recycle ();
		currentGuideSteps.Clear ();
		currentGuideItem = null;
		manager = window;
		winName = window.gameObject.name;
		if (hasUnlockedButUnFinished ()) {
			doRefresh (true);
		} else {
			checkUnLock (winName, () => {
				doRefresh (true);
			});
		}
	}

	/// <summary>
	/// Marks the guide finished once all of its steps are, then sends the full snapshot to the
	/// server.
	/// </summary>
	private void OnGuideItemFinished ()
	{
		Guide parent = currentGuideItem.parent;
		bool guideFinished = true;
		for (int i = 0; i < parent.steps.Count; ++i) {
			if (!parent.steps [i].finished) {
				guideFinished = false;
				break;
			}
		}
		if (guideFinished)
			parent.isFinished = true;
		GuideListPB req = TransToPB ();
		SingletonBehaviour<HttpWrapper>.instance.GuideStepFinished (req);
	}

	private void Recycle ()
	{
		for (int i = parent.transform.childCount - 1; i >= 0; --i) {
			Destroy (parent.transform.GetChild (i).gameObject);			
		}
	}

	/// <summary>
	/// Restores time for a pausing step, removes the overlay, then runs the original handler with
	/// isHint held true so IsHinting reports true during it.
	/// </summary>
	private void doClick ()
	{
		if (currentGuideItem.pause)
			Time.timeScale = timeScale;
		Hide ();
		Recycle ();
		isHint = true;
		currentHint.onClick ();
		isHint = false;
	}

    /// <summary>
    /// Drops onClick calls that arrive while one is already being handled.
    /// </summary>
    private bool isInClick;
	/// <summary>
	/// Called by the copy's OnClickWrapper.
	/// </summary>
	private void onClick (GameObject obj)
	{
        if (currentGuideItem != null)
        {
            if (!isInClick)
            {
                isInClick = true;
                currentHint.finished = true;
                // When this was the last target, the step is marked finished and reported before
                // the handler runs.
                if (GuideItemFinished())
                {
                    currentGuideItem.finished = true;
                    OnGuideItemFinished();
                    // The handler can replace currentGuideItem, for instance through ChangeWindow;
                    // the refresh runs only when it is null or still names the same window.
                    string rWinName = currentGuideItem.windowName;
                    doClick();
                    isInClick = false;
                    if (currentGuideItem == null || rWinName == currentGuideItem.windowName)
                        doRefresh(false);
                }
                else
                {
                    doClick();
                    isInClick = false;
                    if (currentGuideItem != null)
                    {
                        // Steps without a condition hint their next unfinished target right away;
                        // conditional ones are left to the running poll.
                        if (string.IsNullOrEmpty(currentGuideItem.hintCond))
                            checkHintable();
                    }
                }
            }
        }
	}
}
