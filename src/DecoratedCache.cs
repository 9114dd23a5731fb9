/*
 * Pools inactive GameObjects keyed by their name. Cache detaches and deactivates an object and
 * pushes it onto its name's list. Get pops the most recently cached one, or returns null. Clear
 * frees every pooled object and Recycle hands each one to ObjectCache instead; both then empty the
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using LocalUtils;

public class DecoratedCache : SingletonBehaviour<DecoratedCache> {

	private Dictionary<string, List<GameObject>> cache;

	protected override void Awake()
	{
		base.Awake ();
		this.cache = new Dictionary<string, List<GameObject>> ();
	}

	public void Cache(GameObject gb)
	{
		List<GameObject> list;
		// Objects with the same name share one list, so an object's name is the key Get must be
		// called with.
		if (!this.cache.TryGetValue (gb.name, out list)) {
			list = new List<GameObject>();
			this.cache.Add(gb.name, list);
		}
		gb.transform.parent = null;
		Utils.SetActive(gb, false);
		list.Add (gb);
	}
	
	public GameObject Get(string gbName)
	{
		List<GameObject> list;
		if (!this.cache.TryGetValue (gbName, out list) || list.Count == 0) {
			return null;
		}
		// Taking from the end makes Get last-in first-out and avoids shifting the list.
		GameObject gb = list[list.Count - 1];
		list.RemoveAt (list.Count - 1);
		return gb;
	}
	
	public void Clear()
	{
		AOTSafe.Foreach(this.cache, pair => {
			for (int i = 0; i < pair.Value.Count; i++) {
				Utils.Free(pair.Value[i]);
			}
		});
		this.cache.Clear ();
	}

	public void Recycle()
	{
		AOTSafe.Foreach(this.cache, pair => {
			for (int i = 0; i < pair.Value.Count; i++) {
				ObjectCache.instance.Recycle (pair.Value [i]);
			}
		});
		this.cache.Clear ();
	}
}
