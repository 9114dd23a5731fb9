using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cached asset of ObjectCache: the groups that asked for it, whether it stays cached, and when it
/// was last used (dated after 300 s of real time, as BundleCacheRec).
/// </summary>
public class ObjectCacheRec
{
	public const float DatedTime = 300.0f;

	public Object CachedObject;
	public bool isPermanent;
	public float LastTime;

	private HashSet<string> groupNames = new HashSet<string>();

	public bool IsDated
	{
		get { return Time.realtimeSinceStartup - LastTime > DatedTime; }
	}

	public void addGroupName(string groupName)
	{
		groupNames.Add(groupName);
	}

	public void removeGroupName(string groupName)
	{
		groupNames.Remove(groupName);
	}

	public bool hasGroupName()
	{
		return groupNames.Count > 0;
	}
}
