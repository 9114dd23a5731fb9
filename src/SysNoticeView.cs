/*
 * Shows a scrolling system-notice ticker. While started, a coroutine asks the server for notices
 * every 180 seconds, and each reply replaces the pending list. A second coroutine scrolls the
 * notices one at a time across the label, removing each as it shows it and chaining to the next.
 * Resuming after an application pause refreshes with HttpWrapper and then fetches again, but only
 * while started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SysNoticeView : SingletonBehaviour<SysNoticeView> {
	UILabel notice;
	GameObject window;
	
	const int max_sys_notices = 20;
	float noticeEnd = -100;
	float noticeStart = 240;
	
	bool isLabelMoving = false;
	
	List<string> sysNoticeList = new List<string> ();
	/// <summary>
	/// Sent unchanged as accStr with every notice request.
	/// </summary>
	string lastNoticeTime = "180";
	
	const float syncNoticeDeltaTime = 180f;
	
	bool started = false;
	protected override void Awake ()	{
		base.Awake();
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		notice = labels [0];
		window = pars [0];
	}
	public void StartMove ()	{
		notice.text = string.Empty;
		window.SetActive (true);
		// Started by name so that EndMove can stop it with StopCoroutine using the same name.
		StartCoroutine ("getSysNotice");
		started= true;
	}
	
	public void EndMove () {
		StopCoroutine ("getSysNotice");
		window.SetActive (false);
		started= false;
	}
	bool isPaused = false;
	void OnApplicationPause () {
		isPaused = true;
	}
	void OnApplicationFocus () {
		if(isPaused) {
			if(started) {
				isPaused = false;
				SingletonBehaviour<HttpWrapper>.instance.RefreshOrder(()=>{
													DoGetNotice ();
												});
			}
			
		}
	}
	
	void DoGetNotice ()	{
		ServerAccept sa = new ServerAccept ();
		sa.accStr = lastNoticeTime;
		SingletonBehaviour<HttpWrapper>.instance.syncSysInfo (sa, x => {
			if(x.noticeList == null) {
				return;
			}
			sysNoticeList = x.noticeList;
			//数据刷新则重新拉取Notice数据
			if(!isLabelMoving) {
				if(gameObject.activeSelf) {
					StartCoroutine (noticeLabelMoving ());
				}
			}
			SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
		});
	}
	float lastTime;
	IEnumerator getSysNotice () {
		while (true)	{
			lastTime = 0;
			DoGetNotice ();
			// Counts scaled frame time, so the 180-second interval stretches when Time.timeScale
			// is lowered.
			while (lastTime < syncNoticeDeltaTime)	{
				lastTime += Time.deltaTime;
				yield return null;
			}
		}
	}
	
	IEnumerator noticeLabelMoving ()	{
		if (sysNoticeList.Count == 0)	{
			yield break;
		}
		notice.text = sysNoticeList[0];
		if (sysNoticeList.Count > 0)	{
			sysNoticeList.RemoveAt (0);
		}
		isLabelMoving = true;
		float startTime = Time.realtimeSinceStartup;
		float speed = 60;
		// The duration uses realtime, so scrolling ignores timeScale. For a 300-wide label it is
		// (240 + 300) / 60 = 9 seconds, moving from x 240 to x -400.
		float deltaTime = (noticeStart + notice.width) / speed;
		
		Vector3 startPos = new Vector3 (noticeStart, 0, 0);
		Vector3 endPos = new Vector3 (noticeEnd - notice.width, 0, 0);
		while (Time.realtimeSinceStartup - startTime < deltaTime)	{
			notice.transform.localPosition = Vector3.Lerp (startPos, endPos, (Time.realtimeSinceStartup - startTime)/deltaTime);
			yield return null;
		}
		
		notice.transform.localPosition = endPos;
		isLabelMoving = false;
		if (sysNoticeList == null)	{
			yield break;
		}
		if (sysNoticeList.Count > 0)	{
			if(gameObject.activeSelf) {
				// Chains the next notice, which sets isLabelMoving again while it scrolls.
				StartCoroutine (noticeLabelMoving ());
			}
		}
	}
}
