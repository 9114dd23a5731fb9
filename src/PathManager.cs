using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Where resources live: root/Download holds what updates brought (root/DownloadBack the background
/// download), LocalResourcePath what ships with the app. SubDir starts and ends with "/", the folders
/// have no trailing "/", so paths are built as folder + SubDir + name.
/// </summary>
public class PathManager : SingletonScriptable<PathManager>
{
	public string root;
	public string DownloadPath;
	public string DownloadBackPath;
	public string LocalResourcePath;

	public string ResTableExtension = ".res";
	public string BundleExtension = ".assetbundle";
	public string LanguageExtension = ".txt";
	// An update file ending in ".lua" counts as code (DownloadManager).
	public string codeFile = "code.lua";

	protected override void AfterCreate()
	{
		root = Application.persistentDataPath;
		DownloadPath = root + "/Download";
		DownloadBackPath = root + "/DownloadBack";
		LocalResourcePath = Application.dataPath + "/LocalResource.bundle";

		// Saving the config and copying back files expect the folders to exist.
		foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
		{
			Directory.CreateDirectory(DownloadPath + SubDir(type));
		}
		Directory.CreateDirectory(DownloadBackPath);
	}

	public string SubDir(ResourceType type)
	{
		switch (type)
		{
		case ResourceType.Resource_Bundle: return "/Bundle/";
		case ResourceType.Resource_Language: return "/Language/";
		case ResourceType.Resource_ResTable: return "/ResTable/";
		case ResourceType.Resource_Code: return "/Code/";
		case ResourceType.Resource_Config: return "/Config/";
		default: return "/";
		}
	}

	protected override void OnDestroy()
	{
	}
}
