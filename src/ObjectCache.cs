/*
 * Loads named assets from a bundle, or from Resources under "art/" if the bundle has none, and
 * keeps each one in the assets dictionary with a permanence flag, group names and a last-use time.
 * A second dictionary, objClones, holds inactive clones for each name. CacheAssets runs a
 * coroutine that spreads the loads over frames and reports progress. CreateObject takes a pooled
 * clone or makes a new one, and Recycle puts GameObjects back in the pool. The Clear methods drop
 * records, free their pooled clones and then ask for a rate-limited garbage collection. Awake must
 * run before any other call, because it creates both dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;

public sealed class ObjectCache : SingletonBehaviour<ObjectCache> {

	/// <summary>
	/// Runs at most once per second of real time, measured with minCacheIntervalSec. For example,
	/// if a Clear at t=10.0 collects, a Clear at t=10.5 does nothing here.
	/// </summary>
	void DoGC()
	{
		float now = Time.realtimeSinceStartup;
		if (now - lastCacheTime > minCacheIntervalSec) {
			lastCacheTime = now;
			ResourceManager.instance.GarbageCollect (true);
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}

	private void DoCacheAsset(bool isPermanent, string groupName, string assetName, System.Action onfinished)
	{
		if (!assets.ContainsKey(assetName)) {
			// The callback checks assets again at TryGetValue, because another request for the
			// same name may have added the record before this callback runs.
			ResourceManager.instance.LoadBundleByPrefabName (assetName, bundle => {
				Object res = null;
				if(bundle != null)
				{
					if(assetName.Contains("fx_person")){
						res = bundle.Load(assetName, typeof(GameObject));
					}else{
						res = bundle.Load(assetName);
					}
				}

				if(res == null)
				{
					// If the bundle is missing or lacks the asset, the same name is tried under
					// the Resources folder "art/".
					string connectPath = "art/" + assetName;
					if(assetName.Contains("fx_person")){
						res = Resources.Load(connectPath, typeof(GameObject));
					}else{
						res = Resources.Load (connectPath); 
					}
				}

				
				if (res != null) {

					if (res is GameObject)
					{
						// A GameObject whose name has '@' is replaced in the cache by a copy of
						// its animation's default clip, renamed to the asset name. Default and
						// Once wrap modes become ClampForever, so the clip holds its last frame.
						if (assetName.Contains("@"))
						{
							AnimationClip tClip = Instantiate((res as GameObject).animation.clip);
							tClip.name = assetName;
							if (tClip.wrapMode == WrapMode.Default || tClip.wrapMode == WrapMode.Once)
							{
								tClip.wrapMode = WrapMode.ClampForever;
							}
							res = tClip;
						}
					}

					ObjectCacheRec cache;
					if (assets.TryGetValue(assetName, out cache)) {
						cache.addGroupName(groupName);
						// Permanence only ever turns on: once any request marks a record
						// permanent, later non-permanent requests keep it permanent.
						cache.isPermanent = cache.isPermanent || isPermanent;
						cache.LastTime = Time.realtimeSinceStartup;
					} else {
						cache = new ObjectCacheRec();
						cache.CachedObject = res;
						cache.isPermanent = isPermanent;
						cache.addGroupName(groupName);
						cache.LastTime = Time.realtimeSinceStartup;
						assets.Add(assetName, cache);
					}
				} else {
					Debug.LogError("asset " + assetName + " is not found in disk. nothing to load.");
				}
				// This runs on success and on failure so that callers' counters still advance,
				// which means onfinished must not be null.
				onfinished();
			});

		} else {
			ObjectCacheRec cache = assets[assetName];
			cache.addGroupName(groupName); // 不同组名对应一个资源名 
			cache.isPermanent = cache.isPermanent || isPermanent;
			cache.LastTime = Time.realtimeSinceStartup;
			onfinished();
		}
	}

	IEnumerator DoCacheAssets(bool isPermanent, string groupName, string[] assetNames, System.Action<float> onCaching, System.Action onfinished)
	{
		// 全部已缓存时当场完成，不等一帧 (WuJiangDetailUIBase.CreateObj 在调用内就要对象)
		if (System.Array.TrueForAll(assetNames, n => !string.IsNullOrEmpty(n) && assets.ContainsKey(n)))
		{
			// Calls DoCacheAsset again on names that are already cached, only to merge the group
			// name and permanence and to refresh LastTime.
			foreach (string n in assetNames)
				DoCacheAsset(isPermanent, groupName, n, () => { });
			if (null != onCaching)
				onCaching(1);
			if (null != onfinished)
				onfinished();
			yield break;
		}

		int TotalCount = assetNames.Length;
		int curschCount = 0;
		// Batch size is a fifth of the count, minus one. With 20 names this gives 3, so the loop
		// yields after indexes 3, 6, 9, 12, 15 and 18, then at 19. Fewer than 10 names give
		// TotalCount-1, so all loads start in one frame.
		int HandleCountPerFrame = TotalCount / 5;

		//每帧至少处理一个资源
		if (HandleCountPerFrame > 1)
		{
			HandleCountPerFrame -= 1;
		}
		else
		{
			HandleCountPerFrame = TotalCount - 1;
		}
		int LastSchedule = HandleCountPerFrame;

		if (null == onCaching)
		{
			// Without a progress callback there are no batches: every load starts at once, and the
			// only yield point is at the last index.
			HandleCountPerFrame = 0;
			LastSchedule = TotalCount - 1;
		}



		for (int i = 0; i < TotalCount; i++)
		{
			if (string.IsNullOrEmpty(assetNames[i]) )
			{
				Debug.LogError(string.Format("assetName {0} is null !", assetNames[i]));
				// An empty name counts as done so that the final wait can still finish.
				curschCount++;
			}
			else
			{
				// Progress is completions over the array length; for example, 3 of 12 done reports
				// 0.25.
				DoCacheAsset(isPermanent, groupName, assetNames[i], () => { curschCount++; if (null != onCaching) onCaching((float)curschCount / assetNames.Length); });
			}



			if (i >= LastSchedule)
			{
				LastSchedule = Mathf.Min(TotalCount - 1, LastSchedule + HandleCountPerFrame);

				// Waits until at least i loads have reported back before going on, since a load
				// may finish in a later frame.
				while (curschCount < i)
				{
					yield return null;
				}

				//1/5 处理
				yield return null;
			}
		}
		while (curschCount < TotalCount)
			yield return null;

		if (null != onCaching)
			onCaching(1);

		if (null != onfinished)
			onfinished ();
	}

	public void CacheAssets(bool isPermanent, string groupName, System.Action<float> onCaching, System.Action onfinished, params string[] assetNames)
	{
		StartCoroutine (DoCacheAssets (isPermanent, groupName, assetNames, onCaching, onfinished));  // 1：是否持久 // 2：组名 
	}

	public void CacheAssets(System.Action<float> onCaching, System.Action onfinished, params string[] assetNames)
	{
		// 不持久，不带组名
		StartCoroutine (DoCacheAssets (false, null, assetNames, onCaching, onfinished));
	}

	/// <summary>
	/// Fills the pool up to count. With 2 clones already pooled and count 5, three new inactive
	/// clones are made; a pool already at count or above gets none.
	/// </summary>
	void DoWarmupGameObject(string name, GameObject refGb, int count)
	{
		List<Object> objlist;
		if (objClones.TryGetValue (name, out objlist)) {
			count -= objlist.Count;
		} else {
			objlist = new List<Object>();
			objClones.Add(name, objlist);
		}

		for (int i = 0; i < count; i++) {
			GameObject gb = Object.Instantiate (refGb);
			gb.name	= name;
			gb.SetActiveSelf(false);
			objlist.Add(gb);
		}
	}

	void DestroyDecorate(GameObject gb)
	{
		// Passing true also reaches inactive children, so pooled, deactivated objects are covered.
		foreach (var decorate in gb.GetComponentsInChildren<DecorateBehaviour>(true)) {
			decorate.Free();
		}
	}
	
	public void WarmupGameObject(string name, int count)
	{
		if (string.IsNullOrEmpty (name))
			return;
		ObjectCacheRec cache;
		if (!assets.TryGetValue (name, out cache)) {
			Debug.LogError("No asset named by " + name);
			return;
		}
		if (!(cache.CachedObject is GameObject)) {
			Debug.LogError("asset " + name + " is not a GameObject. can't be warm up.");
			return;
		}

		DoWarmupGameObject (name, cache.CachedObject as GameObject, count);
	}

	public void Recycle(Object go)
	{
		if (go == null)
			return;

		// Non-GameObjects, and GameObjects whose name is not a cached key, are freed instead of
		// pooled. Pooling depends on the clone's name matching its asset key.
		if (!(go is GameObject)) {
			go.Free();
			return;
		}

		var gb = go as GameObject;

		if (!assets.ContainsKey (gb.name)) {
			DestroyDecorate(gb);
			gb.Free();// 说明是非预加载的对象，由于需要特效同步，统一用对象池管理
			return;
		}

		List<Object> objlist;
		if (!objClones.TryGetValue (go.name, out objlist)) {
			objlist = new List<Object>();
			objClones.Add(go.name, objlist);
		}
		// Detaching stops a pooled clone from being destroyed along with its former parent.
		gb.transform.parent = null;
		gb.SetActiveSelf(false);

		DestroyDecorate(gb);
		objlist.Add(go);
	}
	
	public UnityEngine.Object SharedObject(string name)
	{
		if (string.IsNullOrEmpty (name)) {
			Debug.LogError("null name Asset");
			return null;
		}
		ObjectCacheRec cache;
		if (!assets.TryGetValue (name, out cache)) {
			Debug.LogError("Object " + name + " is not found.");
			return null;
		}
		if (cache.CachedObject is GameObject) {
			Debug.LogError(name + " is a game object(which can't be shared). Please use 'CreateObject(string name)' instead.");
			return null;
		}
		cache.LastTime = Time.realtimeSinceStartup;
		// Returns the cached instance itself, so every caller shares one object.
		return cache.CachedObject;
	}

    public T GetComponent<T>(string name) where T : Component
    {
        ObjectCacheRec cache;
        if (!assets.TryGetValue(name, out cache))
        {
            Debug.LogError("Object " + name + " is not found.");
            return null;
        }
        GameObject res = cache.CachedObject as GameObject;
        if (res == null)
        {
            Debug.LogError(name + " is not a Component object");
            return null;
        }

        // The component comes from the cached prefab, not from an instance.
        T target = res.GetComponent<T>();
        if (target == null)
        {
            Debug.LogError(string.Format("GameObject {0} has no component of type {1} attached.", name, typeof(T).Name));
            return null;
        }
        cache.LastTime = Time.realtimeSinceStartup;
        return target;
    }

	public UnityEngine.Object CreateObject(string name, bool createActive = false)
	{
		ObjectCacheRec cache;
		if (!assets.TryGetValue (name, out cache)) {
			Debug.LogError("Object " + name + " is not found.");
			return null;
		}
		cache.LastTime = Time.realtimeSinceStartup;
		Object obj;

		List<Object> objlist;
		if (objClones.TryGetValue (name, out objlist)) {
			if (objlist.Count > 0)
			{
				// The pool is used last-in first-out. Pooled clones already carry the asset name
				// from when they were made.
				obj = objlist[objlist.Count - 1];
				objlist.RemoveAt(objlist.Count - 1);

				GameObject gobj = obj as GameObject;
				if (gobj != null)
				{
					gobj.transform.localScale = Vector3.one; // 保证localScale是正确的，unity的pose比较迷惑人...
					Utils.SetActive(gobj, createActive);
				}
				return obj;
			}
		}
		GameObject res = cache.CachedObject as GameObject;
		if(res == null)
			obj = UnityEngine.Object.Instantiate(cache.CachedObject);
		else {
			obj = Object.Instantiate(res); 
			Utils.SetActive((GameObject)obj, createActive);
		}
		// Instantiate adds "(Clone)" to the name, so renaming back to the key lets Recycle find
		// the pool later.
		obj.name = name;
		return obj;
	}

	private delegate bool SelectFunc(KeyValuePair<string, ObjectCacheRec> pair);

	void Clear(SelectFunc select)
	{
		// Keys are gathered first, and removal runs only after the walk over assets ends.
		var toClear = new List<string>();
		
		assets.Foreach (pair => {
			if (select(pair)) {
				toClear.Add(pair.Key);
			}
		});

		Clear (toClear.ToArray ());
	}
	
	public void Clear(params string[] names)
	{
		// Only the record and its pooled clones are removed; clones already handed out by
		// CreateObject are left alone.
		for (int i = names.Length - 1; i >= 0; i--) {
			assets.Remove(names[i]);
			List<Object> objlist;
			if (objClones.TryGetValue (names[i], out objlist)) {
				for (int j = objlist.Count - 1; j >= 0; j--) {
					objlist[j].Free ();
				}
				objClones.Remove(names[i]);
			}
		}

		// This may do nothing if a collection ran less than a second ago.
		DoGC(); // 有清理，顺带做下垃圾回收
	}

	static bool InPermanentPred(KeyValuePair<string, ObjectCacheRec> pair)
	{
		return !pair.Value.isPermanent;
	}

	public void ClearImpermanent() // 清理不持久的资源
	{
		Clear (InPermanentPred);
	}

	public void ClearGroup(string groupName, bool withPermanent = false) // 清理组名中的资源
	{
		// The predicate removes the group from every record it scans, including records that are
		// kept. A record in groups A and B survives ClearGroup("A") but keeps only B.
		Clear (pair => {
			pair.Value.removeGroupName(groupName);
			if (withPermanent) {
				if (!pair.Value.hasGroupName())
					return true;
			} else {
				if (!pair.Value.hasGroupName() && !pair.Value.isPermanent)
					return true;
			}
			return false;
		});
	}

	public void ClearTimeOut()	// 清理过期且不持久的资源
	{
		var collected = new List<string>();
		assets.Foreach (pair => {
			if (pair.Value.IsDated)
				if (!pair.Value.isPermanent)
					collected.Add(pair.Key);
		});

		Clear (collected.ToArray ());
	}

	/// <summary>
	/// Both dictionaries are keyed by asset name; objClones maps each name to a stack of inactive
	/// clones.
	/// </summary>
	Dictionary<string, ObjectCacheRec> assets;
	Dictionary<string, List<UnityEngine.Object>> objClones;

	protected override void Awake ()
	{
		base.Awake ();
		
		assets = new Dictionary<string, ObjectCacheRec> ();
		objClones = new Dictionary<string, List<Object>> ();
	}
	
	/// <summary>
	/// Starting at zero lets the first DoGC run once more than a second has passed since startup.
	/// </summary>
	float lastCacheTime = 0;
	const float minCacheIntervalSec = 1;

}
