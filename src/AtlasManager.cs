/*
 * Loads an atlas prefab through ObjectCache's Atlas group and, once caching finishes, gives the
 * callback the UIAtlas that the cache holds under that name.
 */
using System;
using UnityEngine;

/// <summary>
/// 按名字加载图集 prefab（经 ObjectCache），回调里给出它的 UIAtlas
/// </summary>
public class AtlasManager : SingletonBehaviour<AtlasManager>
{
	private const string groupName = "Atlas";

	public void LoadAtlas(string atlasName, Action<UIAtlas> onLoaded)
	{
		ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;
		cache.CacheAssets(false, groupName, null, () =>
		{
			if (onLoaded != null)
				onLoaded(cache.GetComponent<UIAtlas>(atlasName));
		}, atlasName);
	}
}
