/*
 * Singleton floating message with a top panel and a center panel. Show hides the other panel and
 * hands the chosen panel and label to DoShow. DoShow sets depth, text and layout, then restarts a
 * coroutine that fades the panel from alpha 1 toward 0.5 over showTime seconds and then hides it.
 * Hide stops the fade and hides whichever panel was shown last.
 */
using UnityEngine;
using System.Collections;

public class FloatView : SingletonBehaviour<FloatView> {
	private UILabel topContent;
	private UIPanel topWindow;
	private UILabel centerContent;
	private UIPanel centerWindow;
	private float showTime;
	private UIPanel currentWindow;

	protected override void Awake() {
		base.Awake();
		var labels = GetComponent<UILabelContainer>().labels;
		var panels = GetComponent<UIPanelContainer>().panels;

		// Label 0 and panel 0 form the top pair; label 1 and panel 1 form the center pair.
		topContent = labels[0];
		centerContent = labels[1];
		topWindow = panels[0];
		centerWindow = panels[1];
	}

	/// <summary>
	/// 显示浮动,center[屏幕中央,top:屏幕上方]
	/// </summary>
	public void Show(string content, bool center = false, float showTime = 3f) {
		if (center) {
			topWindow.gameObject.SetActive(false);
			DoShow(centerWindow, centerContent, content, showTime);
		} else {
			centerWindow.gameObject.SetActive(false);
			DoShow(topWindow, topContent, content, showTime);
		}
	}

	private void DoShow(UIPanel window, UILabel content, string hint, float showTime) {
		// The coroutine is started by name, so this stop works. A new message replaces the running
		// fade instead of two fades sharing currentWindow and showTime.
		StopCoroutine("DoShowFloatView");

		currentWindow = window;
		this.showTime = showTime;

		//set depth
		int depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 5;
		window.depth = depth;
		content.text = hint;
		// Texts of 10 or more characters wrap at width 320, grow in height and are left-aligned.
		// Shorter texts size freely and are centered.
		if (hint.Length >= 10) {
		    content.width = 320;
            content.overflowMethod = UILabel.Overflow.ResizeHeight;
            content.pivot = UIWidget.Pivot.Left;
		}
		else {
		    content.overflowMethod = UILabel.Overflow.ResizeFreely;
            content.pivot = UIWidget.Pivot.Center;
		}
        MarkChangedHelper.ResetAnchor(gameObject);
		window.gameObject.SetActive(true);
		window.alpha = 1;
		StartCoroutine("DoShowFloatView");
		
	}

	IEnumerator DoShowFloatView() {
		float time = 0;
		while (true) {
			time += Time.deltaTime;
			if (time > showTime) {
				break;
			}
			// For example, showTime 3 and time 1.5 give alpha 0.75; the panel never drops below
			// 0.5 before it is hidden.
			currentWindow.alpha = Mathf.Lerp(1, 0.5F, time / showTime);

			yield return null;
		}

		currentWindow.gameObject.SetActive(false);

	}

	public void Hide() {
		StopCoroutine("DoShowFloatView");
		// currentWindow stays null until the first Show.
		if(currentWindow != null) {
			currentWindow.gameObject.SetActive(false);
		}
	}
	
}
