/*
 * Picks and loads game resources (config and notice text, language data, code bytes, resource
 * tables and asset bundles) from either a downloaded copy or the packaged local copy. On Awake it
 * walks the PathManager download directory recursively and records every non-.meta file path in an
 * in-memory index. Each loader then asks FromLocal, which returns true when the expected download
 * path is absent from that index, and in that case reads from LocalResourcePath instead. The index
 * is a snapshot, so files written later are seen only after Refresh. Bundles are looked up in a
 * BundleCache first; otherwise a coroutine loads them from disk, fills the cache and invokes the
 * caller's callback.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : SingletonBehaviour<ResourceManager>
{
    /// <summary>
    /// Created in Awake, so LoadBundle and GarbageCollect must not run before this object has
    /// awakened.
    /// </summary>
    private BundleCache cache;

    //第一个string是地址//
    private Dictionary<string, bool> files = new Dictionary<string, bool>();

    protected override void Awake()
    {
        base.Awake();
        cache = new BundleCache();
        cacheFileNames();
    }

	public void Refresh()
	{
		// Clearing first is required because Add throws on a key already present.
		files.Clear();
		cacheFileNames();
	}

    private void cacheFileNames()
    {
        string dir = SingletonScriptable<PathManager>.instance.DownloadPath;

        cacheFileNames(dir);
    }

    private void cacheFileNames(string path)
    {
        // A missing download directory leaves the index empty, so every loader falls back to local
        // resources.
        if (!Directory.Exists(path)) return;

        string[] filenames = Directory.GetFiles(path);
        for (int i = 0; i < filenames.Length; i++)
        {
            if (!filenames[i].EndsWith(".meta"))
                files.Add(filenames[i], true);
        }

        string[] dirs = Directory.GetDirectories(path);
        for (int i = 0; i < dirs.Length; i++)
        {
            cacheFileNames(dirs[i]);
        }
    }

    // you should control lifetime of the bundle by yourself
    public void GarbageCollect(bool force = false)
    {
        cache.GarbageCollect(force);
    }

    // 文件是否存在
    private bool FileExist(string path)
    {
        if (files.ContainsKey(path)) return true;

        return false;
    }

    /// <summary>
    /// True means read the packaged copy. For example, "config.json" with Resource_Config looks up
    /// DownloadPath + SubDir(Resource_Config) + "config.json" and returns true if that key is
    /// missing.
    /// </summary>
    private bool FromLocal(string fileName, ResourceType type)
    {
        PathManager path = SingletonScriptable<PathManager>.instance;
        string fileFullPath = path.DownloadPath + path.SubDir(type) + fileName;
        return !FileExist(fileFullPath);
    }

    /// <summary>
    /// Checks the download index first and only then asks AndroidFileReader about the packaged
    /// path; returns false only when neither exists.
    /// </summary>
    public bool LanguageExist(string language)
    {
        language += SingletonScriptable<PathManager>.instance.LanguageExtension;
        PathManager path = SingletonScriptable<PathManager>.instance;
        ResourceType type = ResourceType.Resource_Language;
        string fileFullPath = path.DownloadPath + path.SubDir(type) + language;
        if (FileExist(fileFullPath))
        {
            return true;
        }
        else
        {
            string fullLocalPath = path.LocalResourcePath + path.SubDir(type) + language;
            if (AndroidFileReader.FileExist(fullLocalPath))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes into the download directory without updating the index, so LoadConfig keeps reading
    /// the packaged copy until Refresh rescans.
    /// </summary>
    private void saveConfig(string str, string fileName)
    {
        MyStrHelper.SaveStrToFile(str, SingletonScriptable<PathManager>.instance.DownloadPath +
            SingletonScriptable<PathManager>.instance.SubDir(ResourceType.Resource_Config) + fileName, false);
    }

    public void saveConfig(string str)
    {
        this.saveConfig (str, "config.json");
    }

    public void saveNotice(string str)
    {
        this.saveConfig(str, "notice.txt");
    }

    private string LoadConfig(string fileName)
    {
        if (FromLocal(fileName, ResourceType.Resource_Config))
        {
            return MyStrHelper.ReadAssetStr(SingletonScriptable<PathManager>.instance.LocalResourcePath +
                SingletonScriptable<PathManager>.instance.SubDir(ResourceType.Resource_Config) + fileName, false);
        }
        
        return MyStrHelper.ReadStr(SingletonScriptable<PathManager>.instance.DownloadPath +
            SingletonScriptable<PathManager>.instance.SubDir(ResourceType.Resource_Config) + fileName, false);
    }

    public string LoadNotice()
    {
        return LoadConfig("notice.txt");
    }

    public string LoadConfig()
    {
        return LoadConfig("config.json");
    }

    public byte[] LoadLanguage(string language)
    {
        PathManager path = SingletonScriptable<PathManager>.instance;
        // The extension is appended before FromLocal so the index lookup uses the full file name.
        language += path.LanguageExtension;
        string fileFullPath = path.DownloadPath + path.SubDir(ResourceType.Resource_Language) + language;
        if (FromLocal(language, ResourceType.Resource_Language))
        {
            return MyStrHelper.ReadAssetBytes(path.LocalResourcePath + path.SubDir(ResourceType.Resource_Language) + language, false);
        }
        
        return MyStrHelper.ReadBytes(fileFullPath, false);
    }

    public byte[] LoadCode()
    {
        PathManager path = SingletonScriptable<PathManager>.instance;
        if (FromLocal(path.codeFile, ResourceType.Resource_Code))
        {
            return MyStrHelper.ReadAssetBytes(path.LocalResourcePath + path.SubDir(ResourceType.Resource_Code) + path.codeFile, false);
        }

        return MyStrHelper.ReadBytes(path.DownloadPath + path.SubDir(ResourceType.Resource_Code) + path.codeFile, false);
    }

    /// <summary>
    /// Same local-or-download choice with the table extension appended; decode is passed through to
    /// the protobuf reader.
    /// </summary>
    public T LoadResTable<T>(string tblName, bool decode)
    {
        PathManager path = SingletonScriptable<PathManager>.instance;
        tblName += path.ResTableExtension;
        if (FromLocal(tblName, ResourceType.Resource_ResTable))
        {
            return MyPBFileHelper.ReadAssetPbFile<T>(path.LocalResourcePath + path.SubDir(ResourceType.Resource_ResTable) + tblName, decode);
        }
        else
        {
            return MyPBFileHelper.ReadPbFile<T>(path.DownloadPath + path.SubDir(ResourceType.Resource_ResTable) + tblName, decode);
        }

    }

    private IEnumerator DoLoadBundle(string path, string bundleName, Action<AssetBundle> bundleLoaded)
    {
        using (WWW bww = new WWW(path))
        {
            yield return bww;

            // On error the bundle is null, yet it is still cached under bundleName and passed to
            // the callback before the WWW is disposed.
            AssetBundle bundle = bww.error != null ? null : bww.assetBundle;

            // app will set some record of assetbundle
            // so only app can update asset bundle
            cache.AddCache(bundleName, bundle);

            bundleLoaded(bundle);
        }
    }

    // 加载bundle
    // bundle为null时发生错误, 例如网络错误或者其他
    public void LoadBundle(string bundleName, Action<AssetBundle> bundleLoaded)
    {
        // A cache hit refreshes the entry through UpdateBundle and calls back synchronously, while
        // a miss calls back later from the coroutine, so callers must handle both timings.
        AssetBundle b = cache.FindBundle(bundleName);
        if (b != null)
        {
            cache.UpdateBundle(bundleName);
            bundleLoaded(b);
        }
        else
        {
            PathManager path = SingletonScriptable<PathManager>.instance;
            string bundleFileName = bundleName + path.BundleExtension;

            // A bundle with no downloaded file is never loaded from packaged resources:
            // netWrongFunc is told and the callback gets null at once.
            if (FromLocal(bundleFileName, ResourceType.Resource_Bundle))
            {
                ControlManager.Instance.netWrongFunc("先加载本地资源，所以还是使用老的资源包; name:" + bundleFileName);
                bundleLoaded(null);
                return;
            }
            string bundleFullPath = path.DownloadPath + path.SubDir(ResourceType.Resource_Bundle) + bundleFileName;
            StartCoroutine(DoLoadBundle("file://" + bundleFullPath, bundleName, bundleLoaded));
        }
    }

    public void LoadBundleByPrefabName(string prefabName, Action<AssetBundle> bundleLoaded)
    {
        // Null or empty names call back with null immediately; otherwise the prefab name is used
        // directly as the bundle name.
        if (String.IsNullOrEmpty(prefabName))
            bundleLoaded(null);
        else
        {
            LoadBundle(prefabName, bundleLoaded);
        }
    }

}
