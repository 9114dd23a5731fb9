/*
 * Keeps loaded Unity asset bundles by name, with the real time each was last added or touched.
 * AddCache and UpdateBundle refresh that time. GarbageCollect unloads either every bundle or only
 * those idle longer than DatedTime.
 */
using UnityEngine;

using System.Collections.Generic;



internal class BundleCacheRec

{

	/// <summary>
	/// Idle limit in seconds, compared against Time.realtimeSinceStartup.
	/// </summary>
	public const float DatedTime = 300.0f;



	private float lastTime = 0.0f;

	private AssetBundle bundle;



	public float LastTime

	{

		get { return lastTime; }

		set { lastTime = value; }

	}

		

	public AssetBundle Bundle

	{

		get { return bundle; }

		set { bundle = value; }

	}

		

	public bool IsDated

	{

		// Uses real time, so Time.timeScale does not affect it. For example, a record last touched
		// at 100 s becomes dated once the clock passes 400 s.
		get { return Time.realtimeSinceStartup - lastTime > DatedTime; }

	}

}



internal class BundleCache

{

	private Dictionary<string, BundleCacheRec> bundleCache;



	public BundleCache()

	{

		bundleCache = new Dictionary<string, BundleCacheRec>();	

	}

		

	private BundleCacheRec GetBundleCacheRec(string name)

	{

		if (bundleCache.ContainsKey(name))

		{

			return bundleCache[name];

		}



		return null;

	}

		

	public AssetBundle FindBundle(string name)

	{

		BundleCacheRec rec = GetBundleCacheRec(name);

		if (rec != null)

		{

			return rec.Bundle;

		}



		return null;

	}



	/// <summary>
	/// A name that is already cached keeps its first bundle. In that case the bundle argument is
	/// ignored and only the timestamp is refreshed.
	/// </summary>
	public void AddCache(string name, AssetBundle bundle)

	{

		BundleCacheRec rec = GetBundleCacheRec(name);

		if (rec == null)

		{

			rec = new BundleCacheRec();

			rec.Bundle = bundle;

	

			bundleCache.Add(name, rec);

		}



		rec.LastTime = Time.realtimeSinceStartup;

	}

		

	public void UpdateBundle(string name)

	{

		BundleCacheRec rec = GetBundleCacheRec(name);

		if (rec != null)

		{

			rec.LastTime = Time.realtimeSinceStartup;

		}

	}



	public void GarbageCollect(bool force)

	{

		if (force)

		{

			foreach (BundleCacheRec rec in bundleCache.Values)

			{

				// Unload(false) releases the bundle but keeps assets already loaded from it.
				rec.Bundle.Unload(false);

			}



			bundleCache.Clear();

		}

		else

		{

			// Dated keys are collected first and removed in a second loop, because removing from a
			// Dictionary while enumerating its Keys throws.
			List<string> removeKeys = new List<string>();



			foreach (string key in bundleCache.Keys)

			{

				BundleCacheRec rec = bundleCache[key];

		

				if (rec.IsDated)

				{

					removeKeys.Add(key);

				}

			}



			foreach (string key in removeKeys)

			{

				bundleCache[key].Bundle.Unload(false);



				bundleCache.Remove(key);

			}

		}

	}

}
