/*
 * General helpers for Unity code, grouped in one static partial class: tolerance-based float and
 * vector comparison, byte swapping of numbers, transform parenting and activation, frame- or
 * time-driven interpolation coroutines, text, JSON and process I/O, and hashing. The methods are
 * mostly independent and share no mutable state beyond the public StreamingAssetsDir field and the
 * global Unity time settings that SetTimeScale changes. Several members route through sibling
 * helpers such as DoSetActive, Traverse and the predicate overload of Find, which live in another
 * part of this class. The IEnumerator methods do nothing until a caller hands them to
 * StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Pathfinding.Serialization.JsonFx;
using FileAccess = System.IO.FileAccess;

using System.Reflection;
using System.Text;
using System.Security.Cryptography;

namespace LocalUtils
{
  public static partial class Utils
  {

    /// <summary>
    /// Default tolerance (0.001) for every Equals and IsZero overload that takes an eps argument.
    /// </summary>
    private const float EPS = 1e-3f;
    /// <summary>
    /// Set from Application.temporaryCachePath when the class is first initialized; it is public
    /// and not readonly, so any caller can reassign it for everyone.
    /// </summary>
    public static string StreamingAssetsDir = UnityEngine.Application.temporaryCachePath;

    /// <summary>
    /// 判断两个point相等：x，y，z分量的差值都小于Eps
    /// </summary>
    public static bool Equals (this UnityEngine.Vector3 a, UnityEngine.Vector3 b, float eps=EPS)
    {
      // Compares each axis on its own, not by distance: (0,0,0) and (0.0009,0.0009,0.0009) count
      // as equal even though their distance is about 0.00156.
      return Equals(a.x, b.x, eps) && Equals(a.y, b.y, eps) && Equals(a.z, b.z, eps);
    }

    public static bool Equals (float a, float b, float eps=EPS)
    {
      // The test is strict, so a gap of 0.0005 passes with the default eps while 0.002 fails.
      return System.Math.Abs(a-b) < eps;
    }

    /// <summary>
    /// Determines whether is equals the specified a b.
    /// </summary>
    public static bool Equals(byte[] a, byte[] b)
    {
      // If both are null, we're done.
      if (a == b)
        return true;
  
      // Only one of the two is null here, because two nulls were already caught by the reference
      // test above.
      if (a == null || b == null)
        return false;
  
      // At this point we know that neither a nor b is null.
      if (a.Length != b.Length)
        return false;
  
      // Compares element by element and stops at the first mismatch, so arrays such as {1,2,3} and
      // {1,9,3} end at index 1.
      for (int i = 0; i < a.Length; i++)
      {
        if (a[i] != b[i])
        {
          return false;
        }
      }
      // If we've gotten here.
      return true;
    }

    /// <summary>
    /// 将两个 byte[] 连接起来
    /// </summary>
    public static byte[] Concat (byte[] a, byte[] b)
    {
      // The result holds all of a, followed directly by all of b: {1,2} and {3} give {1,2,3}.
      byte[] buf = new byte[a.Length+b.Length];
      Buffer.BlockCopy(a, 0, buf, 0, a.Length);
      Buffer.BlockCopy(b, 0, buf, a.Length, b.Length);
      return buf;
    }


    /// <summary>
    /// 判断一个值是不是在0值错eps范围内
    /// </summary>
    public static bool IsZero (float a, float eps=EPS)
    {
      // Uses the same strict test as Equals, so IsZero(0.0005f) is true and IsZero(0.001f) is
      // false with the default eps.
      return Math.Abs(a) < eps;
    }

    /// <summary>
    /// 更改一个向量的朝向，但是不改变这个向量长度
    /// </summary>
    public static void ChangeDir (ref UnityEngine.Vector2 v, UnityEngine.Vector2 newDir)
    {
      // Keeps the old length only when newDir has unit length; otherwise the length is also
      // multiplied by newDir.magnitude. For example, v of length 5 with newDir (0,1) becomes
      // (0,5).
      v = newDir * v.magnitude;
    }

    /// <summary>
    /// 互换
    /// </summary>
    public static void Swap<T> (ref T my, ref T other)
    {
      var temp = my;
      my = other;
      other = temp;
    }

    /// <summary>
    /// 调用名为 messageName 的 public 函数，参数是 sender
    /// </summary>
    public static bool Send (object obj, string messageName, object sender, BindingFlags flag = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
    {
      // Looks the method up on the runtime type, so methods declared on derived classes are found.
      // IgnoreCase in the default flags lets "onhit" match "OnHit".
      var type = obj.GetType();
      var sendMethod = type.GetMethod(messageName, flag);
      if (sendMethod == null)
        return false;

      // sender is passed as the only argument, so the target method must take exactly one
      // parameter that can accept it, or Invoke throws.
      sendMethod.Invoke(obj, new object[]{sender});
      return true;
    }


    /// <summary> 按字节序转换int </summary>
    public static int Encode(int i)
    {
      // Only bytes 0 and 3 trade places and the two middle bytes stay put, so applying the swap
      // twice gives back the original value.
      var buf = BitConverter.GetBytes(i);
      Swap(ref buf[0], ref buf[3]);
      return BitConverter.ToInt32(buf, 0);
    }
    /// <summary>
    /// Decode is the same swap as Encode, which is its own inverse.
    /// </summary>
    public static int Decode(int i) { return Encode(i); }

    /// <summary> 按字节序转换float </summary>
    public static float Encode(float f)
    {
      // For floats the swap is between bytes 0 and 2, with bytes 1 and 3 left unchanged.
      var buf = BitConverter.GetBytes(f);
      Swap(ref buf[0], ref buf[2]);
      return BitConverter.ToSingle(buf, 0);
    }
    public static float Decode(float f) { return Encode(f); }

    /// <summary> 按字节序转换Vector3 </summary>
    public static UnityEngine.Vector3 Encode (UnityEngine.Vector3 v)
    {
      // Each component goes through the float swap on its own.
      var x = Encode(v.x);
      var y = Encode(v.y);
      var z = Encode(v.z);
      return new UnityEngine.Vector3(x, y, z);
    }
    public static UnityEngine.Vector3 Decode (UnityEngine.Vector3 v) { return Encode(v); }


    /// <summary>
    /// 设置 scale
    /// </summary>
    public static void SetScale (this UnityEngine.Transform trans, float scaleX, float scaleY, float scaleZ)
    {
      trans.localScale = new UnityEngine.Vector3 (scaleX, scaleY, scaleZ);
    }


    /// <summary>
    /// 一个值乘上damp再乘上Time.deltaTime 再被限定在0~1之间
    /// 工作中常用来对alpha实现asymptote
    /// </summary>
    public static float AlphaBydeltaTime (float damp)
    {
      // Scaling by deltaTime makes a per-frame lerp factor that does not depend on frame rate:
      // damp 10 at 60 fps gives about 0.167. The clamp keeps a long frame from overshooting, since
      // a deltaTime of 0.2 would give 2 and is held to 1.
      return UnityEngine.Mathf.Clamp01(damp * UnityEngine.Time.deltaTime);
    }

    public static void LoadScene (string name, object msg)
    {
      // Needs an active object tagged "FadeScene". The name and msg travel together as one
      // object[] argument to that object's LoadScene method.
      UnityEngine.GameObject.FindWithTag("FadeScene").SendMessage("LoadScene", new object[]{name, msg});
    }

    /// <summary>
    /// 随机，机率判定
    /// </summary>
    public static void DoWith (float possibility, Action winAction, Action loseAction = null)
    {
      // Random.value lies in [0,1] inclusive. A possibility of 0.3 wins about 30% of calls, and
      // any value of 1 or more always wins.
      if (UnityEngine.Random.value <= possibility)
        winAction();
      else if (loseAction != null)
        loseAction();
    }

    /// <summary>
    /// Calls handler nCnt+1 times, one per frame, from 0 up to exactly 1: nCnt 4 gives 0, 0.25,
    /// 0.5, 0.75, 1.
    /// </summary>
    public static IEnumerator NLerp01 (int nCnt, Action<float> handler)
    {
      for (int i=0;i<=nCnt;++i)
      {
        var rate = i / (float)nCnt;
        handler(rate);
        yield return null;
      }
    }

    public static IEnumerator TimeLerp01 (float duringSec, bool userRealTime, Action<float> handler, bool force01=true)
    {
      float passedTime = 0f;
      // userRealTime picks realtimeSinceStartup, which ignores Time.timeScale and pauses;
      // otherwise scaled Time.time is used.
      float lastTime = userRealTime ? UnityEngine.Time.realtimeSinceStartup : UnityEngine.Time.time;
      while (true)
      {
        // The rate is worked out before the elapsed time is updated, so the first handler call
        // always gets 0.
        var rate = passedTime / duringSec;
        if (rate > 1f)
        {
          // Once the rate passes 1, one last clamped call hands the handler exactly 1. With
          // force01 false, the last value seen may be slightly below 1.
          if (force01)
            handler(UnityEngine.Mathf.Clamp01( rate ));
          break;
        }
        else
        {
          handler( rate );
          yield return null;
        }
        // Elapsed time builds up from per-frame differences measured after the yield, so each
        // frame adds the time between resumptions.
        float now = userRealTime ? UnityEngine.Time.realtimeSinceStartup : UnityEngine.Time.time;
        passedTime += now-lastTime;
        lastTime = now;
      }
    }

    public static void RequireGC ()
    {
      // Forces a full blocking collection, which can cause a visible frame hitch.
      System.GC.Collect();
    }

    public static T ParseEnum<T> (string value)
    {
      // Matching is case-sensitive, an unknown name throws ArgumentException, and numeric strings
      // such as "2" are accepted by Enum.Parse.
      return (T) Enum.Parse (typeof(T), value, ignoreCase : false);
    }

    /// <summary>
    /// 使两个Transform具有父子关系，并设置局部变量为0
    /// </summary>
    public static void MakeRelation (this UnityEngine.Transform son, UnityEngine.Transform parent)
    {
      // Setting parent keeps the world pose, so the position, rotation and lossy scale read next
      // are the child's world values, which are then written back as local offsets from the new
      // parent.
      son.parent=parent;
      son.localPosition=son.position;
      son.localRotation=son.rotation;
      son.localScale=son.lossyScale;
    }

    public static void MakeDirectRelation (UnityEngine.Transform son, UnityEngine.Transform parent)
    {
      // Snaps the child onto the parent's origin with no local rotation and unit scale.
      son.parent=parent;
      son.localPosition=UnityEngine.Vector3.zero;
      son.localRotation=UnityEngine.Quaternion.identity;
      son.localScale=UnityEngine.Vector3.one;
    }

    /// <summary>  
    /// 遍历该对象的所有父对象，一直向上，直到找到类型为T的对象，返回该对象
    /// </summary>  
    public static T FindInParents<T> (this UnityEngine.GameObject go) where T : UnityEngine.Component
    {
      // A destroyed GameObject also compares equal to null through Unity's operator, so it returns
      // null too.
      if (go == null) return null;
      var comp = go.GetComponent<T>();
  
      // The object itself is checked first, so the nearest match wins: its own component, then its
      // parent's, and so on up to the root.
      if (comp == null)
      {
        UnityEngine.Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
          comp = t.gameObject.GetComponent<T>();
          t = t.parent;
        }
      }
      return comp;
    } 

    /// <summary> 设置 pointsColNode 、WP 这种的节点对齐原有节点 </summary>
    private static void MakeUnitRelation (UnityEngine.Transform son, UnityEngine.Transform parent)
    {
      son.parent=parent;
      son.localPosition=UnityEngine.Vector3.zero;
      // Euler(0,0,0) equals Quaternion.identity, so this has the same effect as
      // MakeDirectRelation.
      son.localRotation=UnityEngine.Quaternion.Euler(0, 0, 0);
      son.localScale=UnityEngine.Vector3.one;
    }
    public static void MakeRelation (this UnityEngine.GameObject son,
        UnityEngine.GameObject parent,
        bool useTrans=true)
    {
      // The child is first given the parent's layer through SetLayer, whichever placement mode
      // follows.
      SetLayer(son, parent.layer);
      if (useTrans)
        MakeRelation(son.transform, parent.transform);
      else
        MakeUnitRelation(son.transform, parent.transform);
    }

    /// <summary> 获取对象的子对象 </summary>
    public static UnityEngine.Transform Find (UnityEngine.Transform root, string childName)
    {
      // Delegates to the predicate overload of Find with an exact, case-sensitive name match.
      return Find(root, (s) => s == childName);
    }

    /// <summary>
    /// 归零
    /// </summary>
    public static void Zero (UnityEngine.Transform trans)
    {
      // Resets world position and rotation only; localScale is left as it was.
      trans.position = UnityEngine.Vector3.zero;
      trans.rotation = UnityEngine.Quaternion.identity;
    }
  
    public static void ScreenShotToPNG (int power, string dir)
    {
      // Mipmaps are turned on so that Apply builds the smaller levels that GetPixels(power) reads
      // below.
      var texturePower = new UnityEngine.Texture2D (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.TextureFormat.RGB24, true);
      texturePower.ReadPixels (new UnityEngine.Rect (0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0, 0);
      texturePower.Apply ();
  
      // Values above 2 are held to 2, so the largest reduction is a quarter of the screen size.
      if (power > 2)
        power = 2;

      int size;
      // size is 2^power, matching the size of mip level power: at 1920x1080, power 1 reads level 1
      // into a 960x540 texture.
      switch (power)
      {
        case 0:   size=1;   break;
        case 1:   size=2;   break;
        case 2:   size=4;   break;
        default:  size=4;   break;
      }
      var textureSmall = new UnityEngine.Texture2D(texturePower.width/size, texturePower.height/size);
      textureSmall.SetPixels(texturePower.GetPixels(power));
      textureSmall.Apply();

      var pngBytes = textureSmall.EncodeToPNG();
      // dir is used as the full output file path, and an existing file there is overwritten.
      System.IO.File.WriteAllBytes(dir, pngBytes);

      // Both textures are destroyed immediately, so repeated screenshots do not leave textures
      // behind.
      UnityEngine.Object.DestroyImmediate(texturePower);
      UnityEngine.Object.DestroyImmediate(textureSmall);
    }

    public static string Md5(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        // MD5 of the UTF-8 bytes; the result is always 16 bytes.
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = string.Empty;

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so 0x0A turns into "0a" and 16 bytes
            // give 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }


        return hashString.PadLeft(32, '0');
    }

    public static string StrToUTF8(string str)
    {
        // Encodes with the platform default encoding and decodes the bytes as UTF-8. The text only
        // changes when the default encoding is something other than UTF-8.
        byte[] encodedBytes = System.Text.Encoding.Default.GetBytes(str);
        return System.Text.Encoding.UTF8.GetString(encodedBytes);
    }

    /// <summary>
    /// 释放资源，并设置为null，避免报错和泄漏
    /// </summary>
    public static void FreeAndNull (ref UnityEngine.Object obj)
    {
      if (obj!=null)
      {
        // After freeing, the caller's variable is cleared through ref, so it cannot go on pointing
        // at a destroyed object.
        Free(obj);
        obj=null;
      }
    }
    public static void FreeAndNull (ref UnityEngine.GameObject gb)
    {
      if (gb!=null)
      {
        Free(gb);
        gb=null;
      }
    }

    /// <summary>
    /// 释放对象
    /// </summary>
    public static void Free (this UnityEngine.Object obj)
    {
      if (obj!=null)
      {
        var gb = obj as UnityEngine.GameObject;
        if (gb!=null)
        {
          // Deactivating first takes the object out of updates and rendering right away, because
          // Destroy only takes effect at the end of the current frame.
          if (gb.activeSelf)
            SetActive(gb, false);
        }

        UnityEngine.Object.Destroy(obj);
      }
    }

    /// <summary>
    /// 查找对象的根 Transform
    /// </summary>
    public static UnityEngine.Transform FindRoot (UnityEngine.Transform child)
    {
      if (child == null)
        return null;

      if (child.parent == null)
        return child;

      // Walks up one parent at a time until it reaches a transform with no parent, which is
      // returned.
      return FindRoot(child.parent);
    }

    /// <summary>
    /// 设置 GameObject 的激活状态
    /// </summary>
    public static void SetActiveSelf (this UnityEngine.GameObject gb, bool active)
    {
      if (gb)
      {
        // SetActive is only called when the state actually changes.
        if (gb.activeSelf != active)
          gb.SetActive(active);
      }
    }

    /// <summary>
    /// 设置 GameObject 的 SetActive( , false) 状态
    /// </summary>
    public static void SetActive (UnityEngine.GameObject gb, bool active)
    {
      if (gb)
      {
        DoSetActive(gb, active);
      }
    }

    /// <summary>
    /// 设置根节点的激活状态
    /// </summary>
    public static void SetActiveHierarchy (UnityEngine.GameObject gb, bool active)
    {
      if (gb)
      {
        var root = FindRoot(gb.transform);
        // Applies the state to the top of the whole hierarchy, not to gb itself, so every sibling
        // under that root is affected as well.
        DoSetActive(root.gameObject, active);
      }
    }

    /// <summary>
    /// 设置所有子对象的激活状态
    /// </summary>
    public static void SetChildrenActive (UnityEngine.GameObject root, bool active)
    {
      // Affects direct children only, not deeper descendants.
      for (int i=0;i<root.transform.childCount;++i)
        SetActive(root.transform.GetChild(i).gameObject, active);
    }

    /// <summary>
    /// 打印Transform对象的层级信息
    /// </summary>
    public static void PrintTransform (UnityEngine.Transform root)
    {
      string str = string.Empty;
      // The text is built recursively from depth 0 and logged in a single Debug.Log call.
      DoPrintTransform(root, ref str, 0);
      UnityEngine.Debug.Log(str);
    }

    /// <summary>
    /// 设置时间轴的 scale
    /// </summary>
    public static void SetTimeScale (float scale)
    {
      UnityEngine.Time.timeScale = scale;
      // The physics step is scaled by the same factor from the stored starting value, so the
      // number of physics steps per game second stays the same: at scale 0.5 a starting value of
      // 0.02 gives 0.01.
      UnityEngine.Time.fixedDeltaTime = SingletonBehaviour<InitBehaviour>.instance.InitFixedDeltaTime * scale;
    }    


    /// <summary>
    /// 顾名思义：如果没有这个组件，就添加一个，有的话直接返回
    /// </summary>
    public static T GetOrAddComponent<T> (this UnityEngine.GameObject gb) where T : UnityEngine.Component
    {
      // Returns the existing component if there is one, so repeated calls never add a second one.
      var cam = gb.GetComponent<T>();
      if (cam!=null)
      {
        return cam;
      }
      else
      {
        cam = gb.AddComponent<T>();
        return cam;
      }
    }
    private static T[] FindActive<T>() where T:UnityEngine.Component
    {
      // FindObjectsOfType returns only active, loaded objects.
      return UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
    }
    /// <summary>
    /// 寻找某个层中激活着的Camera
    /// </summary>
    public static UnityEngine.Camera FindCameraForLayer(int layer)
    {
      // Layer 8 gives mask 256. The first enabled camera whose cullingMask includes that bit is
      // returned, or null if none does.
      int layerMask = 1 << layer;
      var cameras = FindActive<UnityEngine.Camera>();
  
      for (int i = 0, imax = cameras.Length; i < imax; ++i)
      {
        var cam = cameras[i];
        if (cam.enabled && (cam.cullingMask & layerMask) != 0)
          return cam;
      }
      return null;
    }

    /// <summary>
    /// 判断字符串是否相等，支持null
    /// </summary>
    public static bool IsStrEqual (string str1, string str2)
    {
      // Null and "" count as equal to each other, while "a" compared with null is false. Otherwise
      // the comparison is ordinal and case-sensitive.
      return (string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || (str1!=null && str2!=null && str1.Equals(str2));
    }

    #region 文件操作
    /// <summary>
    /// 启动进程，并且用参数
    /// </summary>
    public static void ExecuteSync (string cmd, string arguments)
    {
      Process p = new Process();
      p.StartInfo.FileName = cmd;
      p.StartInfo.Arguments = arguments;
      // Starts through the shell and returns right after Start, without waiting for the process to
      // exit.
      p.StartInfo.UseShellExecute = true;
      p.Start();
    }

    /// <summary>
    /// 保存文本
    /// </summary>
    public static void SaveText (string text, string fileName)
    {
      // The default StreamWriter encoding is UTF-8, and an existing file is replaced.
      using (var writer = new StreamWriter(fileName))
      {
        writer.Write(text);
      }
    }

    /// <summary>
    /// 载入文本
    /// </summary>
    public static string LoadText (string fileName)
    {
      string text = null;
      // A missing file throws from the StreamReader constructor instead of reaching the null
      // check.
      using (var reader = new StreamReader(fileName))
      {
        text = reader.ReadToEnd();
      }
      if (text == null)
      {
        UnityEngine.Debug.LogError("不能打开txt文件" + fileName);
        return null;
      }
      return text;
    }

    /// <summary>
    /// 遍历文件夹下面的全部文件
    /// </summary>
    public static void ForeachFile (string fileDir, Action<FileInfo> eachFile)
    {
      var dir = new DirectoryInfo(fileDir);
      var fileArr = dir.GetFiles();
      // Lists only the top-level files and visits them in reverse order of what GetFiles returned.
      for (int i=fileArr.Length-1; i>=0; --i)
        eachFile(fileArr[i]);
    }
    #endregion

    #region json 操作
    /// <summary>
    /// 载入PrefsData
    /// </summary>
    public static T LoadJson<T> (string fileName) where T : class
    {
      string text = null;
      using (var reader = new StreamReader(fileName))
      {
        text = reader.ReadToEnd();
      }
      if (text == null)
      {
        UnityEngine.Debug.LogError("不能打开json文件" + fileName);
        return null;
      }
      // The text is deserialized with the JsonFx reader into T.
      return JsonReader.Deserialize<T>(text);
    }

    /// <summary>
    /// 保存PrefsData
    /// </summary>
    public static void WriteJson<T> (T jsonObj, string fileName) where T : class
    {
      // Serialized with the JsonFx writer, and written only when text was produced.
      string text = JsonWriter.Serialize(jsonObj);
      if (text != null)
      {
        using (var writer = new StreamWriter(fileName))
        {
          writer.Write(text);
        }
      }
    }
    #endregion

    #region 进程操作
    public static string RunProcessSyncWithResult (string cmd, string arguments)
    {
      ProcessStartInfo psi = new ProcessStartInfo();
      psi.FileName = cmd;
      psi.Arguments =  arguments;
      psi.UseShellExecute = false;
      psi.RedirectStandardOutput = true;
      psi.RedirectStandardError = true;

      string output;
      using (var process = Process.Start(psi))
      {
        // Starts draining stderr asynchronously so that a full error pipe cannot block the child
        // while stdout is read. With no handler attached here, those lines are dropped.
        process.BeginErrorReadLine();
        using (var reader = process.StandardOutput)
        {
          output = reader.ReadToEnd();
        }
        // stdout has already reached end of stream here, so the wait only covers the final process
        // exit.
        process.WaitForExit();
      }
      return output;
    }

    public static string RunProcessSync (string cmd, string arguments)
    {
      ProcessStartInfo psi = new ProcessStartInfo();
      psi.FileName = cmd;
      psi.Arguments =  arguments;
      psi.UseShellExecute = false;
      psi.RedirectStandardOutput = true;
      psi.RedirectStandardError = true;

      string error = null;
      string output;
      using (var process = Process.Start(psi))
      {
        // Reading stderr on its own thread keeps both pipes draining, so neither can fill up and
        // stall the child.
        var errorReader = new System.Threading.Thread(() =>
        {
          using (var reader = process.StandardError)
          {
            error = reader.ReadToEnd();
          }
        });
        errorReader.Start();
        using (var reader = process.StandardOutput)
        {
          output = reader.ReadToEnd();
        }
        // Join ensures error has been assigned before the formatted result uses it.
        errorReader.Join();
        process.WaitForExit();
      }

      // Stderr is read on a separate thread while stdout is read.
      return string.Format("stdout: {0}\n stderr: {1}", output, error);
    }
    #endregion

    /// <summary>
    /// 尝试解析字符串为float，失败返回默认值
    /// </summary>
    public static float TryParse (string s, float defaultVal = -1)
    {
      float val;
      // Parsing uses the current culture. Input that fails, such as "abc" or null, returns
      // defaultVal, which is -1 unless one is given.
      if (!float.TryParse(s, out val))
      {
        val=defaultVal;
      }
      return val;
    }

    /// <summary>
    /// 尝试解析字符串为int，失败返回默认值
    /// </summary>
    public static int TryParse (string s, int defaultVal = -1)
    {
      int val;
      if (!int.TryParse(s, out val))
      {
        val=defaultVal;
      }
      return val;
    }

    /// <summary> 延时执行 </summary>
    private static IEnumerator DoWaitFor (float sec, Action onTime)
    {
      // WaitForSeconds counts scaled time, so Time.timeScale stretches the delay.
      yield return new UnityEngine.WaitForSeconds(sec);
      onTime();
    }
    /// <summary> 延时执行 </summary>
    public static void WaitFor (UnityEngine.MonoBehaviour mb, float sec, Action onTime)
    {
      // The coroutine belongs to mb, so if mb is disabled or destroyed first, onTime never runs.
      mb.StartCoroutine(DoWaitFor(sec, onTime));
    }

    /// <summary>
    /// 如果不满足条件，就输出日志
    /// </summary>
    public static void Assert (bool condition, string msg=null) 
    {
      // Only logs an error; execution continues either way.
      if (!condition)
        UnityEngine.Debug.LogError(msg==null ? "assert failed." : msg);
    }

    /// <summary>
    /// 安全的加载prefab方式，返回值即是克隆。不使用Resource/Loaded
    /// </summary>
    public static UnityEngine.GameObject DirectLoad (string gbName)
    {
      // gbName is a path relative to a Resources folder. Every call returns a new clone, never the
      // loaded asset itself.
      var gb = UnityEngine.Resources.Load(gbName) as UnityEngine.GameObject;
      return UnityEngine.Object.Instantiate(gb);
    }

    /// <summary>
    /// 将Vec3(x, 0, y) 转换为 Vec2(x,y)
    /// </summary>
    public static UnityEngine.Vector2 ToVec2 (this UnityEngine.Vector3 vec3)
    {
      // The y component is dropped; x and z become the 2D x and y.
      return new UnityEngine.Vector2(vec3.x, vec3.z);
    }
    /// <summary>
    /// 将Vec2(x,y) 转换为 Vec3(x, 0, y)
    /// </summary>
    public static UnityEngine.Vector3 ToVec3 (this UnityEngine.Vector2 vec2)
    {
      return new UnityEngine.Vector3(vec2.x, 0, vec2.y);
    }

 
    #region for PathUploadLevelBall
    // 粗略的预估一个数据对象，在磁盘上占用的容量
    public static int EstimateMemory (object data)
    {
      // Estimates the size of the data as the byte count of its JSON text after encoding it as
      // ASCII and then converting it again from the default encoding to ASCII.
      string scenarioString = JsonWriter.Serialize(data);
      byte[] @sbyte          = System.Text.Encoding.ASCII.GetBytes(scenarioString);
      byte[] asciiBytes     = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.ASCII, @sbyte);
      return asciiBytes.Length;
    }
    
    // Vector3 的无限值
    public static UnityEngine.Vector3 Infinity {
      get {
        // Every component is float.MaxValue, which is finite, not float.PositiveInfinity.
        return new UnityEngine.Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
      }
    }

    #endregion

    #region for ACTHouse
    // 查找所有带有 "AniScene" Tag 的节点
    private static Dictionary<UnityEngine.Transform, UnityEngine.Transform> FindAllAniSceneOf (UnityEngine.Transform root)
    {
      var dict = new Dictionary<UnityEngine.Transform, UnityEngine.Transform>();
      // Records each transform tagged "AniScene" together with its current parent, so it can be
      // put back afterwards.
      Traverse(root,
        (child) => {
          if (child.tag == "AniScene")
            dict.Add(child, child.parent);
        }
      );
      return dict;
    }

    /// <summary>
    /// 工作中常用，合并节点
    /// </summary>
    public static void Combine (this UnityEngine.GameObject scene)
    {
      // The tagged nodes are detached first so that static batching of scene leaves them out. Each
      // one keeps its world pose while it is unparented.
      var dict = FindAllAniSceneOf(scene.transform);
      foreach (var pair in dict)
        pair.Key.parent = null;

      // Combines the static meshes still under scene into batches.
      UnityEngine.StaticBatchingUtility.Combine(scene);

      // Each detached node goes back under the parent recorded for it before batching.
      foreach (var pair in dict)
        pair.Key.parent = pair.Value;
    }    
    #endregion
  }
}
