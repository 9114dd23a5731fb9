/*
 * Shows a rule popup. Show reads title1, title2 and content from the Rule table row keyed by the
 * rule type, sets panel depths, and wires both the stretch area and the close button to hide the
 * view. ShowRuleView either reactivates an existing object or loads the "rule" assets and creates
 * one.
 */
using UnityEngine;
using LocalUtils;

public class RuleView : MonoBehaviour
{
	public UIPanel panel;
	public UILabel title1;
	public UILabel title2;
	public UILabel content;
    public UIScrollView scrollView;
	public OnClickWrapper onStretchClick;
	public OnClickWrapper onCloseBtnClick;

    private void Awake()
    {
		var labels = GetComponent<UILabelContainer>().labels;
		var containers = GetComponent<GameObjectContainer>().pars;
		var onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		var panels = GetComponent<UIPanelContainer>().panels;
		panel = panels[0];
		title1 = labels[0];
		title2 = labels[1];
        content = labels[2];
        // The scroll view is added at runtime on the first container object, and Show gives its
        // panel the higher depth.
        scrollView = containers[0].AddComponent<UIScrollView>();
		onStretchClick = onClickWrappers[0];
		onCloseBtnClick = onClickWrappers[1];
    }

	public void Show(ERuleType ruleType)
	{
		var resTable = ResTableContainer.Get(RuleTbl.Rule_table);
		// The row key is the enum's numeric value as text, so a type with value 3 reads row "3".
		// The results are read by index in the order the columns were requested.
		var ruleInfo = resTable.GetRow(((int)ruleType).ToString(), new string[] { RuleTbl.Rule_title1, RuleTbl.Rule_title2, RuleTbl.Rule_content });
		title1.text = ruleInfo[0];
		title2.text = ruleInfo[1];
		content.text = ruleInfo[2];

        int depthOffset = SingletonBehaviour<UIController>.instance.CalcDepthOffset();
        MarkChangedHelper.ResetAnchor(gameObject);
        panel.depth = depthOffset - 1;
        scrollView.panel.depth = depthOffset;

		onStretchClick.onClick = OnCloseBtnClick;
		onCloseBtnClick.onClick = OnCloseBtnClick;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnCloseBtnClick(GameObject sender)
	{
		Hide();
	}

	public static GameObject ShowRuleView(GameObject parent, GameObject viewObj, ERuleType ruleType)
	{
		if (viewObj != null)
		{
			// An existing view is only reactivated and Show is not called, so it keeps the rule
			// text from its last Show.
			viewObj.SetActive(true);
		}
		else
		{
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, "rule", null,
				() =>
				{
					var ruleGo = SingletonBehaviour<ObjectCache>.instance.CreateObject("ui_win_rule", false) as GameObject;
					ruleGo.MakeRelation(parent, true);
					ruleGo.SetActive(true);
					// The object is already active, so AddComponent runs Awake before Show reads
					// the labels.
					var ruleView = ruleGo.AddComponent<RuleView>();
                    ruleView.Show(ruleType);
					viewObj = ruleGo;
				}, "ui_win_rule"
			);
		}
		return viewObj;
	}
}
