/*
 * Plays visual effects and tracks them until they finish. Each PlayFX overload takes an instance
 * from ObjectCache and starts the DoPlayFX coroutine. That coroutine registers the instance in
 * _fxs, places or parents it, collects its particle systems, runs onPrepared and activates it. It
 * then polls every frame until the object is gone or inactive, expire returns true, or its
 * non-looping particles have died; after that it unregisters the object, calls onEnd and frees it.
 * The two stop methods end all coroutines at once and then either free or deactivate whatever is
 * still tracked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A Singleton fx manager
/// </summary>
public partial class FXManager : SingletonBehaviour<FXManager>
{
    /// <summary>
    /// Effects whose playback coroutine is still running. Each coroutine removes its own entry when
    /// it ends, but the stop methods clear the whole list because stopping the coroutines skips
    /// those removals.
    /// </summary>
    List<GameObject> _fxs = new List<GameObject>(512);

    /// <summary>
    /// Stop all fxs immediately
    /// </summary>
    public void StopFXsImmediately()
    {
        // Coroutines are stopped first so no playback loop touches an object after it is freed;
        // their onEnd callbacks are therefore never invoked.
        base.StopAllCoroutines();
        for (int i = _fxs.Count - 1; i >= 0; --i)
        {
            LocalUtils.Utils.Free(_fxs[i]);
        }
        _fxs.Clear();
    }

    /// <summary>
    /// Stop all fxs softly.
    /// Disactive all fx gameobjects which are still alive.
    /// </summary>
    private void StopFXSoftly()
    {
        // Unlike StopFXsImmediately, objects are only deactivated, not freed, and entries already
        // destroyed are skipped by the null check.
        base.StopAllCoroutines();
        for (int i = _fxs.Count - 1; i >= 0; --i)
        {
            if (_fxs[i] != null)
            {
                LocalUtils.Utils.SetActive(_fxs[i], false);
            }
        }
        _fxs.Clear();
    }

    /// <summary>
    /// Play a fx(until all particles are dead)
    /// </summary>
    /// <param name="name">FX Name</param>
    /// <returns>The fx gameobject</returns>
    public GameObject PlayFX(string name, Vector3 pos, System.Func<bool> expire, System.Action onEnd)
    {
        // Every overload follows this pattern: fetch an instance from ObjectCache, log and return
        // null if none exists, otherwise start the playback coroutine and return the object at
        // once, before playback finishes.
        var go = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
        if (go == null)
        {
            Debug.LogError("no fx with name " + name);
            return null;
        }

        // A null parent means the object is placed at pos and left unparented.
        StartCoroutine(DoPlayFX(go, pos, Quaternion.identity, null, null, expire, onEnd, false));

        return go;
    }

    public GameObject PlayFX(string name, Vector3 pos, System.Action<GameObject, List<ParticleSystem>> onPrepared, 
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        GameObject go = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
        if (go == null)
        {
            Debug.LogError("no fx with name " + name);
            return null;
        }

        StartCoroutine(DoPlayFX(go, pos, Quaternion.identity, null, onPrepared, expire, onEnd, loop));

        return go;
    }

    /// <summary>
    /// Play a fx on the transform(until all particles are dead)
    /// </summary>
    public GameObject PlayFX(string name, Transform trans, System.Func<bool> expire, System.Action onEnd)
    {
        var go = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
        if (go == null)
        {
            Debug.LogError("no fx with name " + name);
            return null;
        }

        // The object is first placed at the world origin with identity rotation and then attached
        // to trans through MakeRelation.
        StartCoroutine(DoPlayFX(go, Vector3.zero, Quaternion.identity, trans, null, expire, onEnd, false));

        return go;
    }

    public GameObject PlayFX(string name, Transform trans, Vector3 localPos, Quaternion localRot, 
        System.Action<GameObject, List<ParticleSystem>> onPrepared, System.Func<bool> expire, System.Action onEnd, 
        bool loop = false)
    {
        GameObject go = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
        if (go == null)
        {
            Debug.LogError("no fx with name " + name);
            return null;
        }

        StartCoroutine(DoPlayFX(go, localPos, localRot, trans, onPrepared, expire, onEnd, loop));

        return go;
    }

    public GameObject PlayFX(string name, Transform trans, System.Action<GameObject, List<ParticleSystem>> onPrepared, 
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        GameObject go = SingletonBehaviour<ObjectCache>.instance.CreateObject(name, false) as GameObject;
        if (go == null)
        {
            Debug.LogError("no fx with name " + name);
            return null;
        }

        StartCoroutine(DoPlayFX(go, Vector3.zero, Quaternion.identity, trans, onPrepared, expire, onEnd, loop));

        return go;
    }

    IEnumerator DoPlayFX(GameObject fx, Vector3 wpos, Quaternion wrot, Transform parent, 
        System.Action<GameObject, List<ParticleSystem>> onPrepared, System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        if (fx != null)
        {
            // Registered so StopFXsImmediately or StopFXSoftly can reach it while it plays.
            _fxs.Add(fx);

            fx.transform.position = wpos;
            fx.transform.rotation = wrot;
            if (parent != null)
            {
                LocalUtils.Utils.MakeRelation(fx.transform, parent);
            }
            // Particles are collected and onPrepared runs before SetActive(fx, true), so the
            // callback can adjust the object and its particle list before activation.
            List<ParticleSystem> children = new List<ParticleSystem>(8);
            DoSearchParticle(fx.transform, children);

            if (onPrepared != null)
            {
                onPrepared(fx, children);
            }
            LocalUtils.Utils.SetActive(fx, true);

            // An effect with no particle systems counts as looping, so it ends only through expire
            // or when the object is destroyed or deactivated; for example, a prefab holding only a
            // mesh plays until expire returns true.
            bool noParticle = children == null || children.Count <= 0;
            // If any one system loops, the whole effect is treated as looping and IsAlive is never
            // consulted for it.
            bool loopTemp = noParticle ? true : IsLoop(children);
            // Unity's == reports a destroyed object as null, so destroying or deactivating the
            // effect from outside also ends this loop.
            while (fx != null && fx.activeInHierarchy)
            {
                if (expire != null && expire())
                {
                    break;
                }
                // Checked once per frame, so a one-shot effect ends on the first frame after all
                // its particles have died.
                if (loopTemp || IsAlive(children))
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            // onEnd runs only if the object still exists, and it runs before Free, so the callback
            // can still read the object.
            _fxs.Remove(fx);
            if (fx != null)
            {
                if (onEnd != null)
                {
                    onEnd();
                }
                LocalUtils.Utils.Free(fx);
            }
        }
        yield break;
    }

    IEnumerator DoPlayPermanentFX(GameObject fx, Vector3 wpos, Quaternion wrot, Transform parent,
        System.Action<GameObject, List<ParticleSystem>> onPrepared, System.Func<bool> expire, System.Action onEnd, bool permanent = false)
    {
        if (fx != null)
        {
            permanent = true;

            _fxs.Add(fx);

            fx.transform.position = wpos;
            fx.transform.rotation = wrot;

            if (parent != null)
            {
                LocalUtils.Utils.MakeRelation(fx.transform, parent);
            }

            // Here the object is activated before particles are collected and before onPrepared
            // runs, the reverse of the order in DoPlayFX.
            LocalUtils.Utils.SetActive(fx, true);

            // onEnd is handed to DestroyOnDisable.Decorate instead of being called when the loop
            // exits.
            DestroyOnDisable.Decorate(fx, onEnd);

            List<ParticleSystem> children;
            if (permanent)
            {
                children = new List<ParticleSystem>(8);
                DoSearchParticle(fx.transform, children);
            }
            else
            {
                children = null;
            }
            if (onPrepared != null)
            {
                onPrepared(fx, children);
            }
            bool noParticle = children == null || children.Count <= 0;

            bool loopTemp = noParticle ? true : IsLoop(children);
            // Only destruction, expire, or the death of all particles in a non-looping effect
            // stops this loop; unlike DoPlayFX, a deactivated object keeps being polled.
            while (fx != null)
            {
                if (expire != null && expire() ||
                    !loopTemp && !IsAlive(children))
                {
                    break;
                }

                yield return null;
            }
            _fxs.Remove(fx);
            if (fx != null)
            {
                // At the end the object is deactivated, not freed.
                LocalUtils.Utils.SetActive(fx, false);
            }
        }
        yield break;
    }

    bool IsAlive(List<ParticleSystem> systems)
    {
        // Returns true as soon as one non-null system is alive; null entries, such as systems
        // destroyed in the meantime, are skipped, and an empty list gives false.
        for (int i = systems.Count - 1; i >= 0; --i)
        {
            if (systems[i] != null)
            {
                if (systems[i].IsAlive())
                {
                    return true;
                }
            }
        }
        return false;
    }

    bool IsLoop(List<ParticleSystem> systems)
    {
        // Same scan as IsAlive, reading each non-null system's loop flag instead.
        for (int i = systems.Count - 1; i >= 0; --i)
        {
            if (systems[i] != null)
            {
                if (systems[i].loop == true)
                {
                    return true;
                }
            }
        }
        return false;
    }

    void Stop(List<ParticleSystem> systems)
    {
        // Calls Stop on each non-null system and leaves the list itself unchanged.
        for (int i = systems.Count - 1; i >= 0; --i)
        {
            if (systems[i] != null)
            {
                systems[i].Stop();
            }
        }
    }
}
