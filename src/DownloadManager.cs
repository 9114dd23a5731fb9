/*
 * Checks the server for resource updates and applies them as zip packages unpacked onto local
 * storage. RequireResource drives the foreground update: it sends the local and background
 * versions and branches on the returned update type. Along the way it may copy a previously
 * fetched background package into the download folder, or ask the user before downloading and
 * unpacking a new package, and it records the resulting versions in LocalVerison.
 * RequireBackResource starts a loop that runs only on Wi-Fi and outside battle, and it fetches
 * packages into the background folder for a later foreground update to copy. Both flows share the
 * InBattle flag and the LocalVerison numbers, download through DownLoadFile and unpack through
 * SaveDownloadStream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Net;

public class DownloadManager : SingletonBehaviour<DownloadManager>
{
    /// <summary>
    /// Values of CheckDownloadResp.updateType tested in RequireResource; any value other than None
    /// or FromStore takes the FromServer branch, and Back and Mix add the copy from the background
    /// folder.
    /// </summary>
    public const int update_None = 0; //无更新
    public const int update_FromStore = 1; //从apstore更新
    public const int update_FromServer = 2; //从下载服务器更新
    public const int update_FromBack = 3; //从后台文件夹更新
	public const int update_FromMix = 4; //后台文件夹和下载都有
	
    /// <summary>
    /// Set from outside through InBattle; while true, the background loop sends no check and holds
    /// back its unpacking until it turns false.
    /// </summary>
    private bool inBattle = false; //是否在战斗中
	
	protected override void Awake () 
	{
		base.Awake ();
	}
	
	/// <summary>
	/// onFinished is called only when the error string is null and must not be null; onError may be
	/// null, in which case a failure is dropped.
	/// </summary>
	private void CheckDownload (CheckDownloadReq req, Action<CheckDownloadResp> onFinished, Action<string> onError)
	{
		SingletonBehaviour<HttpBehaviour>.instance.Request<CheckDownloadReq, CheckDownloadResp> ("update/checkDownload", req, 
            delegate(string error, CheckDownloadResp resp) {
			    if (error == null) {
				    onFinished (resp);
			    } else {
                    if (onError != null)
                    {
                        onError(error);
                    }
			    }
		    }, true, true, true, false, false, false);
	}
	
    /// <summary>
    /// 检查后台更新
    /// </summary>
	private void CheckDownloadBack (CheckDownloadBackReq req, Action<CheckDownloadBackResp> onFinished, Action<string> onError)
	{
		// Same callback handling as CheckDownload for the background check; only
		// doRequireBackResource consumes the response.
		SingletonBehaviour<HttpBehaviour>.instance.Request<CheckDownloadBackReq, CheckDownloadBackResp> ("update/checkDownloadBack", req, 
            delegate(string error, CheckDownloadBackResp resp) {
			    if (error == null) {
				    onFinished (resp);
			    } else {
                    if (onError != null)
                    {
                        onError(error);
                    }
			    }
            }, true, true, false, false, false, false);
	}
	
	/// <summary>
	/// Coroutine that fetches url with WWW and reports progress after every frame it waits. On
	/// success it hands the raw bytes to onFinished. On failure it shows a warning whose retry
	/// button starts the same download again with the same callbacks, so onFinished still runs if a
	/// retry succeeds.
	/// </summary>
	IEnumerator DoDownLoadFile (string url, Action<byte[]> onFinished, Action<string> onError, Action<float> progress)
	{
		WWW download = new WWW (url);
		
		while (!download.isDone) 
		{
			yield return null;

			if (progress != null) 
			{
				progress (download.progress);
			}
		}

		if (string.IsNullOrEmpty (download.error)) 
		{
			onFinished (download.bytes);
		} 
		else 
		{
            SysDelegate.showWarning(SysDelegate.getLocalStr("networking_cannotConnect"), SysDelegate.getLocalStr("800"), SysDelegate.getLocalStr("networking_retry"), delegate() {
                DownLoadFile(url, onFinished, onError, progress);
            }, false);	
		}
	}

	void DownLoadFile (string url, Action<byte[]> onFinished, Action<string> onError, Action<float> progress)
	{
		// Runs on this behaviour, so the download stops if this object is deactivated or
		// destroyed.
		StartCoroutine (DoDownLoadFile (url, onFinished, onError, progress));
	}

    public bool InBattle
    {
        set
        {
            inBattle = value;
        }
        get
        {
            return inBattle;
        }
    }
	
	/// <summary>
    /// 检查路径是否存在,不存在就建立路径
    /// </summary>
    /// <param name="path">路径</param>
    private void CheckDirectory(string path)
    {
        // path must start with root plus one separator, or Substring throws when path is too
        // short. Folders are then created one level at a time; e.g. root "/r" and path "/r/a/b"
        // give detailPath "a/b" and create "/r/a", then "/r/a/b", where missing.
        string root = SingletonScriptable<PathManager>.instance.root;
        string detailPath = path.Substring(root.Length + 1);
        detailPath = detailPath.Trim(new char[] { '/' });
        String[] pathArray = detailPath.Split(new char[] { '/' }); //从根路径开始一层一层的建立

        path = root;
        for (int i = 0; i < pathArray.Length; i++)
        {
            path = path + "/" + pathArray[i];
            if (!Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }
    }

	/// <summary>
    /// 删除文件
    /// </summary>
    private void DeleteFiles(string path)
    {
        // Empties the folder but keeps it, so the path stays valid for later writes; a missing
        // folder is a no-op.
        if (!Directory.Exists(path))
        {
            return;
        }

        string[] files = System.IO.Directory.GetFiles(path);
        foreach (var file in files)
        {
            System.IO.File.Delete(file);
        }

        string[] dirs = System.IO.Directory.GetDirectories(path);
        foreach (var dir in dirs)
        {
            System.IO.Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// 获取文件名
    /// </summary>
    /// <param name="pathName"></param>
    /// <returns></returns>
    private string CheckFileName(string pathName)
    {
        // With no '/' LastIndexOf returns -1 and the whole string comes back; a trailing '/'
        // yields an empty string.
        int pos = pathName.LastIndexOf("/");
        return pathName.Substring(pos + 1);
    }

    /// <summary>
    /// 判断文件路径是否位于指定目录内
    /// </summary>
    private bool IsInsideFolder(string baseDir, string filePath)
    {
        // Rejects entry names such as "../x" that resolve outside baseDir; an empty baseDir counts
        // as the filesystem root. One separator is appended after trimming so a sibling with a
        // longer name cannot match: base "/data/dl" becomes "/data/dl/", so "/data/dl2/x" fails
        // while "/data/dl/a/x" passes. The comparison is ordinal and case-sensitive.
        string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "/" : baseDir);
        baseFull = baseFull.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(filePath);
        return fullPath.StartsWith(baseFull, StringComparison.Ordinal);
    }

    /// <summary>
    /// Coroutine that unpacks the zip held in resource under path. Escaping entries and directory
    /// entries are skipped. Each file is written after its parent folders exist and any old copy is
    /// deleted, and it is copied in 4096-byte blocks. hasCode turns true once any written entry
    /// ends in ".lua". onFinished runs after the zip is closed, and only if no exception left the
    /// loop.
    /// </summary>
    IEnumerator SaveDownloadStream(byte[] resource, string path, Action<UpdateState, int, int> showDownloadState, Action<bool> onFinished)
    {
        Debug.Log("SaveDownloadStream path = " + path);

        ICSharpCode.SharpZipLib.Zip.ZipFile zip = null;
        bool hasCode = false; //是否下载包含脚本

        try
        {
            MemoryStream memStream = new MemoryStream(resource);
            System.IO.Stream gzipStream;
            int totalBytes = 0;
            int bytesDownloaded = 0;
            byte[] buf = new byte[4096];
            int size = 0;

            zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(memStream);

            // The zip owns the memory stream, so closing it in the finally also releases the
            // stream, including when an entry throws.
            zip.IsStreamOwner = true;

            System.Collections.IEnumerator enumerations = zip.GetEnumerator();

            while (enumerations.MoveNext())
            {
                ICSharpCode.SharpZipLib.Zip.ZipEntry entry = (ICSharpCode.SharpZipLib.Zip.ZipEntry)enumerations.Current;
                string fileName = entry.Name;
                string filePath = path + "/" + fileName;

                // Checked before IsFile so no escaping name ever reaches CheckDirectory or
                // File.Create.
                if (!IsInsideFolder(path, filePath))
                {
                    Debug.LogWarning("SaveDownloadStream skip entry = " + fileName);
                    continue;
                }

                if (!entry.IsFile)
                {
                    continue;
                }

                gzipStream = zip.GetInputStream(entry);

                if (fileName.EndsWith(".lua"))
                {
                    hasCode = true;
                }

                // filePath always contains path plus "/", so a separator is always found; e.g.
                // entry "a/b.txt" gives path + "/a". CheckDirectory needs this folder to lie under
                // PathManager.root.
                string dir = filePath.Substring(0, filePath.LastIndexOf("/"));

                CheckDirectory(dir);

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                FileStream byteWriter = File.Create(filePath);

                while (true)
                {
                    bytesDownloaded = gzipStream.Read(buf, 0, 4096);

                    if (bytesDownloaded > 0)
                    {
                        byteWriter.Write(buf, 0, bytesDownloaded);
                        // size is never reset between entries, so the reported unzip progress is
                        // cumulative over the whole archive.
                        size += bytesDownloaded;
                        if (showDownloadState != null)
                        {
                            showDownloadState(UpdateState.unZip, size, totalBytes);
                        }
                    }
                    else
                    {
                        byteWriter.Close();
                        // Yields a frame after each finished file so a large archive is spread
                        // over several frames.
                        yield return null;
                        break;
                    }
                }
            }
        }
        finally
        {
            if (zip != null)
            {
                zip.IsStreamOwner = true;
                zip.Close();
            }
        }

        if (onFinished != null)
        {
            onFinished(hasCode);
        }
    }

    /// <summary>
    /// 是否可以下载后台文件
    /// </summary>
    /// <returns></returns>
    private bool canDownloadBackFile()
    {
        ReachWrapper rw = SingletonBehaviour<ReachWrapper>.instance;
        return rw.IsInternetReachable && rw.IsWiFi; //只有WiFi下才会下载后台文件
    }

    IEnumerator saveDownloadBackFile(byte[] resource, Action onFinished)
    {
        // Polls once per frame until battle ends, then unpacks into DownloadBackPath; the code
        // flag is dropped here, since CopyBackFile works it out later from the copied names.
        while (true)
        {
            if (!InBattle)
            {
                StartCoroutine(SaveDownloadStream(resource, SingletonScriptable<PathManager>.instance.DownloadBackPath, null, 
                    delegate(bool hasCode) {
                        if (onFinished != null)
                        {
                            onFinished();
                        }
                    }));

                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each round waits a frame and, only on Wi-Fi and outside battle, asks for a background update
    /// from the stored background version. A request error, or a precondition failing before the
    /// request, leaves endless true so another round follows. Any other answer ends the loop: no
    /// update, Wi-Fi lost or battle begun by the time the answer arrives, or a finished update.
    /// Versions are recorded after the package is unpacked, or at once when the answer carries no
    /// url.
    /// </summary>
    IEnumerator doRequireBackResource()
    {
        // endless and responded are captured by the callbacks below, which set them in later
        // frames; the wait at the end of each round holds until responded is set.
        bool endless = true; //短时间内认为不会出错，所以采用无限循环方式
        while (endless)
        {
            yield return null;

            bool responded = false;

            if (canDownloadBackFile())
            {
                if (!InBattle)
                {
                    CheckDownloadBackReq req = new CheckDownloadBackReq();
                    req.majorVersion = (int)SingletonScriptable<LocalVerison>.instance.BackMainVersion;
                    req.subVersion = (int)SingletonScriptable<LocalVerison>.instance.BackSubVersion;
                    req.macroVersion = (int)SingletonScriptable<LocalVerison>.instance.BackMacroVersion;
                    CheckDownloadBack(req, delegate(CheckDownloadBackResp resp)
                    {
                        if (resp.update)
                        {
                            if (canDownloadBackFile())
                            {
                                if (!InBattle)
                                {
                                    if (!string.IsNullOrEmpty(resp.url))
                                    {
                                        DownLoadFile(resp.url, delegate (byte[] respFile) {

                                            StartCoroutine(saveDownloadBackFile(respFile, delegate() {


                                                SingletonScriptable<LocalVerison>.instance.BackMainVersion = (uint)resp.majorVersion;
                                                SingletonScriptable<LocalVerison>.instance.BackSubVersion = (uint)resp.subVersion;
                                                SingletonScriptable<LocalVerison>.instance.BackMacroVersion = (uint)resp.macroVersion;

                                                // Both flags are set inside the unpack callback, so
                                                // this round keeps waiting until the files are
                                                // written, which happens only once battle is over.
                                                endless = false;
                                                responded = true;

                                            }));
                                            
                                        }, delegate (string error) {
                                            responded = true;
                                        }, null);
                                    }
                                    else
                                    {
                                        SingletonScriptable<LocalVerison>.instance.BackMainVersion = (uint)resp.majorVersion;
                                        SingletonScriptable<LocalVerison>.instance.BackSubVersion = (uint)resp.subVersion;
                                        SingletonScriptable<LocalVerison>.instance.BackMacroVersion = (uint)resp.macroVersion;
                                        endless = false;
                                        responded = true;
                                    }
                                }
                                else
                                {
                                    endless = false;
                                    responded = true;
                                }
                            }
                            else
                            {
                                endless = false;
                                responded = true;
                            }
                        }
                        else
                        {
                            endless = false;
                            responded = true;
                        }
                    }, delegate (string error) {
                        responded = true;
                    });
                }
                else
                {
                    // Battle or no Wi-Fi skips this round without a request; the next round tries
                    // again a frame later, so the loop polls every frame until conditions allow.
                    responded = true;
                }
            }
            else
            {
                responded = true;
            }

            while (!responded)
            {
                yield return null;
            }
        }
    }

    public void RequireBackResource()
    {
        // A coroutine cannot start on an inactive object, so the call is skipped then, and nothing
        // here retries it later.
        if (gameObject.activeSelf)
        {
            StartCoroutine(doRequireBackResource());
        }
    }

    private void ShowAlert(int totalBytes, int majorVersion, int subVersion, int macroVersion, Action<bool> toDownload)
    {
        // Bytes to megabytes rounded to three decimals; e.g. 1,000,000 bytes is 0.95367 MB, times
        // 1000 rounds to 954, giving 0.954.
        float showMB = totalBytes / 1024.0f / 1024.0f;
        showMB = (Mathf.RoundToInt(showMB * 1000)) / 1000.0f; //保留3位小数

        // E.g. versions 1, 2 and 3 give "1.2.3" for the formatted message.
        string version = majorVersion.ToString() + "." + subVersion.ToString() + "." + macroVersion.ToString();

        SysDelegate.showAlertView(SysDelegate.getLocalStr("downloadFromStoreTitle"), string.Format(SysDelegate.getLocalStr("download"), version, showMB),
                        SysDelegate.getLocalStr("cancel"), delegate () {
                                                toDownload(false);
                                            },
                        SysDelegate.getLocalStr("sure"), delegate () {
                                            toDownload(true);
                                        }, false);
    }

    /// <summary>
    /// Recursively copies the background folder tree to the same relative place under the download
    /// folder, overwriting existing files. fileName is the relative subfolder, with empty meaning
    /// the root. Returns true when any copied file ends with PathManager.codeFile. A file at
    /// back/a/b/x is reached through calls with "", "a" and "a/b".
    /// </summary>
    private bool CopyBackFile(string fileName)
    {
        bool hasCode = false;

        PathManager pm = SingletonScriptable<PathManager>.instance;
        string dpath = pm.DownloadPath;
        string dbPath = pm.DownloadBackPath;
        string dbPathDir;
        string dpathDir;
        
        if (string.IsNullOrEmpty(fileName))
        {
            dbPathDir = dbPath;
            dpathDir = dpath;
        }
        else
        {
            dbPathDir = dbPath + "/" + fileName;
            dpathDir = dpath + "/" + fileName;
        }

        
        // Created first because File.Copy does not create the target folder; CreateDirectory does
        // nothing if the folder already exists.
        System.IO.Directory.CreateDirectory(dpathDir);
        string[] files = System.IO.Directory.GetFiles(dbPathDir);
        foreach (var file in files)
        {
            string pureFileName = CheckFileName(file);

            if (pureFileName.EndsWith(SingletonScriptable<PathManager>.instance.codeFile))
            {
                hasCode = true;
            }

            System.IO.File.Copy(file, dpathDir + "/" + pureFileName, true);
        }

        string[] dirs = System.IO.Directory.GetDirectories(dbPathDir);
        foreach (var dir in dirs)
        {
            // Takes the last segment of the returned path as the subfolder name and recurses with
            // the relative path built from it.
            string dirName = CheckFileName(dir.Trim(new char[] { '/' }));
            if (string.IsNullOrEmpty(fileName))
            {
                // The result is OR-ed in so one code file anywhere in the tree keeps hasCode true.
                hasCode = CopyBackFile(dirName) ? true : hasCode;
            }
            else
            {
                hasCode = CopyBackFile(fileName + "/" + dirName) ? true : hasCode;
            }

        }

        return hasCode;
    }

    private void DeleteBackFile()
    {
        // Only the contents are removed; DownloadBackPath itself stays for later background
        // unpacking.
        DeleteFiles(SingletonScriptable<PathManager>.instance.DownloadBackPath);
    }

    private CheckDownloadReq CreateCheckDownloadReq()
    {
        CheckDownloadReq req = new CheckDownloadReq();

        // The unsigned versions are cast to int for the message; both the local and background
        // sets are sent, and the answer's updateType decides whether the background copy is used.
        req.majorVersion = (int)SingletonScriptable<LocalVerison>.instance.LocalMainVersion;
        req.subVersion = (int)SingletonScriptable<LocalVerison>.instance.LocalSubVersion;
        req.macroVersion = (int)SingletonScriptable<LocalVerison>.instance.LocalMacroVersion;

        req.backMajorVersion = (int)SingletonScriptable<LocalVerison>.instance.BackMainVersion;
        req.backSubVersion = (int)SingletonScriptable<LocalVerison>.instance.BackSubVersion;
        req.backMacroVersion = (int)SingletonScriptable<LocalVerison>.instance.BackMacroVersion;

        return req;
    }

    /// <summary>
    /// Entry point of the foreground update. updateDone's first argument is false only for
    /// update_None, and its second is true when copied or unpacked files included code.
    /// update_FromStore goes to updateFromStore with no further work here. showDownloadState
    /// reports CheckResource first, then Update while downloading and unZip while unpacking.
    /// </summary>
    public void RequireResource(Action<UpdateState, int, int> showDownloadState, Action<string> updateError, Action<bool, bool> updateDone, Action updateFromStore)
    {
        showDownloadState(UpdateState.CheckResource, 0, 0);

        CheckDownloadReq req = CreateCheckDownloadReq();

        CheckDownload(req, delegate(CheckDownloadResp resp) {
            if (resp.updateType == update_None)
            {
                updateDone(false, false);
            }
            else if (resp.updateType == update_FromStore)
            {
                updateFromStore();
            }
            else
            {
                bool codeUpdated = false;

                // For Back and Mix, the background package is copied first and the Back versions
                // are promoted to Local, since those files now sit in the download folder.
                if (resp.updateType == update_FromBack || resp.updateType == update_FromMix)
                {
                    //从后台拷贝文件
                    codeUpdated = CopyBackFile(string.Empty);

                    SingletonScriptable<LocalVerison>.instance.LocalMainVersion = SingletonScriptable<LocalVerison>.instance.BackMainVersion;
                    SingletonScriptable<LocalVerison>.instance.LocalSubVersion = SingletonScriptable<LocalVerison>.instance.BackSubVersion;
                    SingletonScriptable<LocalVerison>.instance.LocalMacroVersion = SingletonScriptable<LocalVerison>.instance.BackMacroVersion;
                }

                // Runs after the copy so background files are removed only once in place; it also
                // runs for FromServer, discarding a background package that was not copied.
                DeleteBackFile();

                //删除后台文件

                if (!string.IsNullOrEmpty(resp.url))
                {
                    // Only Mix and Server prompt for a download; a url with FromBack or any other
                    // type ends with the copied files alone.
                    if (resp.updateType == update_FromMix || resp.updateType == update_FromServer)
                    {
                        ShowAlert(resp.size, resp.mainVersion, resp.subVersion, resp.macroVersion, delegate(bool download) {
                            if (download)
                            {
                                DownLoadFile(resp.url, delegate(byte[] downloadResp) {
                                    //下载成功
                                    StartCoroutine(
                                        SaveDownloadStream(downloadResp, SingletonScriptable<PathManager>.instance.DownloadPath, showDownloadState, delegate (bool hasCode) {
                                            // Local and Back versions both take the downloaded
                                            // version, so the next background check starts from
                                            // it.
                                            SingletonScriptable<LocalVerison>.instance.LocalMainVersion = (uint)resp.mainVersion;
                                            SingletonScriptable<LocalVerison>.instance.LocalSubVersion = (uint)resp.subVersion;
                                            SingletonScriptable<LocalVerison>.instance.LocalMacroVersion = (uint)resp.macroVersion;

                                            SingletonScriptable<LocalVerison>.instance.BackMainVersion = (uint)resp.mainVersion;
                                            SingletonScriptable<LocalVerison>.instance.BackSubVersion = (uint)resp.subVersion;
                                            SingletonScriptable<LocalVerison>.instance.BackMacroVersion = (uint)resp.macroVersion;

                                            updateDone(true, codeUpdated || hasCode);
                                        })
                                    );
                                }, delegate(string error) {
                                    updateError(error);
                                }, delegate(float progress) {
                                    // Maps WWW progress onto resp.size; e.g. size 2,000,000 at
                                    // 0.25 reports 500,000 of 2,000,000.
                                    showDownloadState(UpdateState.Update, (int)(resp.size * (progress)), resp.size);
                                });
                            }
                            else
                            {
                                // Cancelling the prompt is reported through updateError with this
                                // code instead of through updateDone.
                                updateError("911");
                            }
                        });
                    }
                    else
                    {
                        updateDone(true, codeUpdated);
                    }
                }
                else
                {
                    updateDone(true, codeUpdated);
                }

            }
        }, delegate(string error) {
            // A failed check goes straight to updateError; no version number or file has changed
            // at that point.
            updateError(error);
        });
    }
	
}
