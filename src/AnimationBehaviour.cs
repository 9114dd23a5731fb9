/*
 * Plays legacy Animation clips and their linked effects by integer id. AddAnimation (or Bind)
 * registers each id once in aniDict, loading a missing clip from ObjectCache into the Animation
 * component. The play methods look an id up and hand its AniInfo to the private PlayAni, which
 * sets curAni, speed and start time and raises _playIndex. The coroutine variants wait each frame
 * until the clip time reaches its length, an endTag returns false, or a newer play request changes
 * _playIndex, then run onFinish. PauseAni and PlayAni() freeze and resume the current clip, and
 * the short-named methods forward to these.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class RoutineId_AB : RoutineId_CB
{
  public const int End_AB = 3;
}

public class AnimationBehaviour : CoroutineBehaviour
{
  public const int defaultFadeInTime = 30;

  /// <summary>
  /// Keyed by id and created in Awake, so AddAnimation and every lookup need Awake to have run;
  /// only the first binding of an id is kept.
  /// </summary>
  private Dictionary<int, AniInfo> aniDict;
  /// <summary>
  /// Binds an id to a clip name, its AnimationState (null when the name is empty), a fade length
  /// and an optional effect name.
  /// </summary>
  public class AniInfo
  {
    public int id;
    public string aniName;
    public AnimationState state;
    public float fadeLength;
    public string fxName;
    /// <summary>
    /// Returns the same AnimationState as state.
    /// </summary>
    public AnimationState vj { get { return state; } }

    public AniInfo(int id, string aniName, AnimationState state, float fadeLength, string fxName)
    {
      this.id = id;
      this.aniName = aniName;
      this.state = state;
      this.fadeLength = fadeLength;
      this.fxName = fxName;
    }
  };

  /// <summary>
  /// Entry last started through the private PlayAni; wait loops read it every frame and OnDisable
  /// clears it.
  /// </summary>
  protected AniInfo curAni;

  #region UP/DOWN
  /// <summary>
  /// True while paused by PauseAni; clips started in this state get speed 0.
  /// </summary>
  private bool _isDown = false;
  /// <summary>
  /// Raised by every call to the private PlayAni, even one that returns early; a waiting coroutine
  /// saves it and stops once it changes, because a newer play request took over.
  /// </summary>
  private int _playIndex = 0;
  /// <summary>
  /// Half the factor requested at the last clip start; PlayAni() restores it on resume.
  /// </summary>
  private float _aniSpeed = 1f;
  #endregion

  protected override void Awake()
  {
    base.Awake();

    aniDict = new Dictionary<int, AniInfo>();
  }

  protected override void OnDisable()
  {
    // With curAni cleared, the next play of the same id restarts instead of counting as already
    // running, and CurAniIdEqualsTo returns false.
    curAni = null;
    base.OnDisable();
  }

  /// <summary>
  /// Ends at once, without onFinish, if the id is unknown or has no clip; isFxPlay picks CrossFade
  /// over Play for the clip.
  /// </summary>
  public IEnumerator AsyncPlayAni(int id, bool needPlayEndFx, Action<GameObject, List<ParticleSystem>> setParticleSystems, Func<AnimationState, bool> endTag, Action onFinish, bool isFxPlay = true, float aniSpeed = 1f)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info) || info.state == null)
    {
      Debug.LogError("no animation of id " + id);
      yield break;
    }

    bool isPlayingDoing = true;
    if (!string.IsNullOrEmpty(info.fxName))
    {
      // The predicate reads isPlayingDoing, so it turns true only after the wait below ends;
      // without needPlayEndFx no predicate is passed.
      if (needPlayEndFx)
        FXManager.instance.PlayFX(info.fxName, transform, setParticleSystems, () =>
        {

          return !isPlayingDoing;
        }, null, setParticleSystems != null);
      else
        FXManager.instance.PlayFX(info.fxName, transform, setParticleSystems, null, null, setParticleSystems != null);
    }
    PlayAni(info, false, isFxPlay, aniSpeed);
    // Saved after PlayAni, so any later play request, which raises _playIndex, ends this wait.
    int index = _playIndex;
    float length = curAni.state.length;
    while (true)
    {
      if (index != _playIndex)
      {
        break;
      }
      if (curAni.state == null)
      {
        break;
      }
      // Length is read once before the loop; with the halved speed a 1.5 s clip at aniSpeed 1
      // (speed 0.5) needs about 3 s of game time to reach it.
      if (curAni.state.time >= length)
      {
        break;
      }
      // endTag is polled each frame with the current state; returning false stops the wait early.
      if (endTag != null && !endTag(curAni.state))
      {
        break;
      }

      yield return null;
    }

    // Makes the effect predicate above return true before onFinish runs.
    isPlayingDoing = false;
    if (onFinish != null)
      onFinish();
  }

  /// <summary>
  /// Returns immediately; the wait runs as a coroutine on this component and onFinish fires later.
  /// </summary>
  public void AsyncPlayAni(int id, Action<AnimationState> startTag, Func<AnimationState, bool> endTag = null, Action onFinish = null, bool isFxPlay = true, float aniSpeed = 1f)
  {
    StartCoroutine(asyncPlayAni(id, startTag, endTag, onFinish, isFxPlay, aniSpeed));
  }

  public string InfoString()
  {
    if (curAni != null)
      return string.Format("aniName {0}, wrapMode {1}, nowTime {2}, nowNormalizedTime {3}, length {4}", curAni.aniName, curAni.state.wrapMode, curAni.state.time, curAni.state.normalizedTime, curAni.state.length);
    return "Nothing Playing";
  }

  /// <summary>
  /// Same wait as the public coroutine, but with no effect, separate errors for an unknown id and a
  /// null state, and startTag called once right after the clip is prepared.
  /// </summary>
  IEnumerator asyncPlayAni(int id, Action<AnimationState> startTag, Func<AnimationState, bool> endTag, Action onFinish, bool isFxPlay, float aniSpeed)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info))
    {
      Debug.LogError("no animation of id " + id);
      yield break;
    }

    if (info.state == null)
    {
      Debug.LogError(string.Format("id {0}, aniName {1} fxName {2}. info.state == null", id, info.aniName, info.fxName));
      yield break;
    }

    PlayAni(info, false, isFxPlay, aniSpeed);
    if (startTag != null)
      startTag(info.state);
    int index = _playIndex;
    float length = curAni.state.length;
    while (true)
    {
      if (index != _playIndex)
      {
        break;
      }
      if (curAni.state == null)
      {
        break;
      }
      if (curAni.state.time >= length)
      {
        break;
      }
      if (endTag != null)
      {
        if (!endTag(curAni.state))
        {
          break;
        }
      }

      yield return null;
    }

    if (onFinish != null)
      onFinish();
  }

  public bool CurAniIdEqualsTo(int id)
  {
    return curAni != null && curAni.id == id;
  }

  /// <summary>
  /// Raises _playIndex first so coroutines waiting on the previous request stop, even when the clip
  /// itself keeps going.
  /// </summary>
  private void PlayAni(AniInfo info, bool randomStart = false, bool isCrossFade = true, float aniSpeed = 1f)
  {
    ++_playIndex;

    if (curAni != null)
    {
      // Re-requesting the current id: a ClampForever clip is rewound to 0 and a Loop clip left
      // running, with speed and playback untouched; other wrap modes restart fully below.
      if (curAni.id == info.id &&
          (curAni.state.wrapMode == WrapMode.ClampForever || curAni.state.wrapMode == WrapMode.Loop)
         )
      {
        if (curAni.state.wrapMode == WrapMode.ClampForever)
        {
          curAni.state.time = 0f;
          return;
        }
        else if (curAni.state.wrapMode == WrapMode.Loop)
        {
          return;
        }
      }
    }

    curAni = info;

    // Example: aniSpeed 2 gives speed 1, the default 1 gives 0.5.
    _aniSpeed = (0.5f) * aniSpeed;
    // While paused the clip starts frozen, but _aniSpeed keeps the value for resume.
    curAni.state.speed = _isDown ? 0 : _aniSpeed;

    if (randomStart)
    {
      curAni.state.time = UnityEngine.Random.Range(0f, curAni.state.length);
    }
    else
    {
      curAni.state.time = 0f;
    }

    // Cross-fade blends over 0.2 s; the other branch stops every other clip and plays this one at
    // once.
    if (isCrossFade)
    {
      animation.CrossFade(info.aniName, 0.2f);
    }
    else
    {
      animation.Play(info.aniName, PlayMode.StopAll);
    }
  }

  protected void PauseAni()
  {
    // Already paused, so repeated calls change nothing.
    if (_isDown)
    {
      return;
    }

    _isDown = true;

    if (curAni != null)
    {
      curAni.state.speed = 0;
    }
  }

  protected void PlayAni()
  {
    if (!_isDown)
    {
      return;
    }

    _isDown = false;

    if (curAni != null)
    {
      // This resumes at the speed set when the clip started.
      curAni.state.speed = _aniSpeed;
    }
  }

  // 按照设置循环播放指定动画
  public void PlayAni(int id, bool randomStart = false, bool isCrossFade = true)
  {
    // Same id as current: a ClampForever clip is rewound here and still goes through the lookup
    // and private PlayAni, which raises _playIndex; a Loop clip returns here without raising it,
    // so coroutines waiting on it keep waiting.
    if (curAni != null)
    {
      if (curAni.id == id)
      {
        if (curAni.state.wrapMode == WrapMode.ClampForever)
        {
          curAni.state.time = 0f;
        }
        else if (curAni.state.wrapMode == WrapMode.Loop)
        {
          return;
        }
      }
    }


    AniInfo info;
    if (!aniDict.TryGetValue(id, out info) || info.state == null)
    {
      Debug.LogError("no animation of id " + id);
      return;
    }

    // Uses the default aniSpeed 1, so speed becomes 0.5.
    PlayAni(info, randomStart, isCrossFade);
  }

  // 播放指定动画, 放完即停止
  public void PlayAniOnce(int id, bool randomStart = false)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info) || info.state == null)
    {
      Debug.LogError("no animation of id " + id);
      return;
    }

    PlayAni(info, randomStart);

    // True once another id is current or curAni was cleared in OnDisable; the effect receives it
    // as its loop predicate.
    System.Func<bool> isEnd = () =>
    {
      return !CurAniIdEqualsTo(id);
    };
    LoopPlayingFx(info, isEnd, null);
  }

  /// <summary>
  /// Spawns the effect at a world position rather than on this transform without playing the clip;
  /// null for an unknown id or an id without an effect name.
  /// </summary>
  public GameObject CreateFxByAniId(int id, Vector3 pos, Action<GameObject, List<ParticleSystem>> setParticleSystems, Func<bool> loopTag, Action onFinish)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info))
    {
      Debug.LogError("no fx of id " + id);
      return null;
    }

    GameObject fx = null;
    if (!string.IsNullOrEmpty(info.fxName))
    {
      fx = FXManager.instance.PlayFX(info.fxName, pos, setParticleSystems, loopTag, onFinish, false);
    }
    return fx;
  }

  /// <summary>
  /// Null both for an unknown id (logged) and for an id bound without an effect.
  /// </summary>
  public string GetFxNameById(int id)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info))
    {
      Debug.LogError("no fx of id " + id);
      return null;
    }

    return info.fxName;
  }

  /// <summary>
  /// Unknown ids only log a warning here and in GetAnimationState, returning null.
  /// </summary>
  public AniInfo GetAnimationInfo(int id)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info))
    {
      Debug.LogWarning("no fx of id " + id);
      return null;
    }

    return info;
  }

  public AnimationState GetAnimationState(int id)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info))
    {
      Debug.LogWarning("no fx of id " + id);
      return null;
    }

    return info.state;
  }

  /// <summary>
  /// Does nothing for an id without an effect name.
  /// </summary>
  void LoopPlayingFx(AniInfo info, Func<bool> loopTag, Action onFinish)
  {
    if (!string.IsNullOrEmpty(info.fxName))
    {
      FXManager.instance.PlayFX(info.fxName, transform, loopTag, onFinish);
    }
  }

  // 短名
  public IEnumerator A(int id, bool needPlayEndFx, Action<GameObject, List<ParticleSystem>> setParticleSystems, Func<AnimationState, bool> endTag, Action onFinish, bool isFxPlay = true, float aniSpeed = 1f)
  {
    // This and the following A and C overloads forward their arguments unchanged to the
    // longer-named methods.
    return AsyncPlayAni(id, needPlayEndFx, setParticleSystems, endTag, onFinish, isFxPlay, aniSpeed);
  }

  public void A(int id, Action<AnimationState> startTag, Func<AnimationState, bool> endTag = null, Action onFinish = null, bool isFxPlay = true, float aniSpeed = 1f)
  {
    AsyncPlayAni(id, startTag, endTag, onFinish, isFxPlay, aniSpeed);
  }

  public void A(int id, bool randomStart = false, bool isCrossFade = true)
  {
    PlayAni(id, randomStart, isCrossFade);
  }

  public GameObject A(int id, Vector3 pos, Action<GameObject, List<ParticleSystem>> setParticleSystems, Func<bool> loopTag, Action onFinish)
  {
    return CreateFxByAniId(id, pos, setParticleSystems, loopTag, onFinish);
  }

  public bool C(int id)
  {
    return DoesHaveAnimation(id);
  }

  /// <summary>
  /// Forwards to AddAnimation, so rebinding an existing id is ignored.
  /// </summary>
  public void Bind(int id, string aniName, float fadeLength, string fxName)
  {
    AddAnimation(id, aniName, fadeLength, fxName);
  }

  // 界面里的名字：BindAni 绑的是 1 号动画
  public enum One
  {
    None = 1,
  }

  /// <summary>
  /// Play and PlayOnce below start the same coroutine through AsyncPlayAni.
  /// </summary>
  public void Play(int id, Action<AnimationState> startTag, Func<AnimationState, bool> endTag = null, Action onFinish = null, bool isFxPlay = true, float aniSpeed = 1f)
  {
    AsyncPlayAni(id, startTag, endTag, onFinish, isFxPlay, aniSpeed);
  }

  public void PlayOnce(int id, Action<AnimationState> startTag, Func<AnimationState, bool> endTag = null, Action onFinish = null, bool isFxPlay = true, float aniSpeed = 1f)
  {
    AsyncPlayAni(id, startTag, endTag, onFinish, isFxPlay, aniSpeed);
  }

  /// <summary>
  /// This and the next three methods forward to PlayAni(int, bool, bool); SetWrapMode leaves the
  /// wrap mode as it is.
  /// </summary>
  public void Play(int id, bool randomStart = false, bool isCrossFade = true)
  {
    PlayAni(id, randomStart, isCrossFade);
  }

  public void PlayCycle(int id, bool randomStart = false, bool isCrossFade = true)
  {
    PlayAni(id, randomStart, isCrossFade);
  }

  public void SetWrapMode(int id, bool randomStart, bool isCrossFade)
  {
    PlayAni(id, randomStart, isCrossFade);
  }

  public void PlayPartialAni(int id, bool randomStart, bool isCrossFade)
  {
    PlayAni(id, randomStart, isCrossFade);
  }

  #region Animation dict

  /// <summary>
  /// True even for entries with an empty clip name, unlike DoesHaveAnimation.
  /// </summary>
  public bool IsInDict(int id)
  {
    return aniDict.ContainsKey(id);
  }

  public void AddAnimation(int id, string aniName, float fadeLength)
  {
    AddAnimation(id, aniName, fadeLength, null);
  }

  private void PrintAniDict()
  {
    Debug.Log("----------PrintAniDict----------");
    foreach (var info in aniDict)
    {
      Debug.Log(string.Format("({0}, {1}, {2})", info.Key, info.Value.aniName, info.Value.state));
    }
    Debug.Log("----------EndAniDict----------");
  }

  /// <summary>
  /// False for an unknown id and for an effect-only entry whose clip name is null or empty.
  /// </summary>
  public bool DoesHaveAnimation(int id)
  {
    AniInfo info;
    if (!aniDict.TryGetValue(id, out info))
    {
      return false;
    }

    return !string.IsNullOrEmpty(info.aniName);
  }

  /// <summary>
  /// Later calls with an already bound id are ignored even if their names differ.
  /// </summary>
  public void AddAnimation(int id, string aniName, float fadeLength, string fxName)
  {
    if (aniDict.ContainsKey(id))
    {
      return;
    }

    AnimationState state = null;
    // An empty name makes an effect-only entry with a null state, which the play methods reject
    // with an error.
    if (!string.IsNullOrEmpty(aniName))
    {
      state = animation[aniName];
      // Clip not yet on the Animation component: it is taken from ObjectCache and added under
      // aniName so later lookups find it.
      if (state == null)
      {
        AnimationClip clip = ObjectCache.instance.SharedObject(aniName) as AnimationClip;
        // Only a warning: a 0.3 s clip bound with fadeLength 0.5 is still added.
        if (clip.length < fadeLength)
        {
          Debug.LogWarning(string.Format("animation({0}, {1})'s length({2}) < fadeLength({3})", id, clip.name, clip.length, fadeLength));
        }
        animation.AddClip(clip, aniName);
        state = animation[aniName];
      }
    }
    aniDict.Add(id, new AniInfo(id, aniName, state, fadeLength, fxName));
  }

  #endregion

  /// <summary>
  /// Returns the object's AnimationBehaviour, adding one if it has none.
  /// </summary>
  public static AnimationBehaviour GetAnimationBehaviour(GameObject gameObject)
  {
    AnimationBehaviour aniBhvr = gameObject.GetComponent<AnimationBehaviour>();
    if (aniBhvr == null)
    {
      aniBhvr = gameObject.AddComponent<AnimationBehaviour>();
    }

    return aniBhvr;
  }
}
