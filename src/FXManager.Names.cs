using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The rest of FXManager: particle search and the names other files call the PlayFX overloads by.
/// </summary>
public partial class FXManager
{
    /// <summary>
    /// Collects the particle systems of root and of all its children.
    /// </summary>
    void DoSearchParticle(Transform root, List<ParticleSystem> result)
    {
        LocalUtils.Utils.Traverse(root, (t) =>
        {
            ParticleSystem ps = t.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                result.Add(ps);
            }
        });
    }

    public GameObject A(string name, Transform trans, System.Func<bool> expire = null, System.Action onEnd = null)
    {
        return PlayFX(name, trans, expire, onEnd);
    }

    public GameObject A(string name, Vector3 pos, System.Func<bool> expire, System.Action onEnd)
    {
        return PlayFX(name, pos, expire, onEnd);
    }

    public GameObject A(string name, Vector3 pos, System.Action<GameObject, List<ParticleSystem>> onPrepared,
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        return PlayFX(name, pos, onPrepared, expire, onEnd, loop);
    }

    public GameObject Add(string name, Transform trans)
    {
        return PlayFX(name, trans, null, null);
    }

    public GameObject Create(string name, Transform trans)
    {
        return PlayFX(name, trans, null, null);
    }

    public GameObject CreateFX(string name, Transform trans, System.Func<bool> expire, System.Action onEnd)
    {
        return PlayFX(name, trans, expire, onEnd);
    }

    public GameObject CreateFX(string name, Transform trans, System.Action<GameObject, List<ParticleSystem>> onPrepared,
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        return PlayFX(name, trans, onPrepared, expire, onEnd, loop);
    }

    public GameObject CreateFX(string name, Vector3 pos, System.Action<GameObject, List<ParticleSystem>> onPrepared,
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        return PlayFX(name, pos, onPrepared, expire, onEnd, loop);
    }

    public GameObject Play(string name, Transform trans, Vector3 localPos, Quaternion localRot,
        System.Action<GameObject, List<ParticleSystem>> onPrepared, System.Func<bool> expire, System.Action onEnd = null,
        bool loop = false)
    {
        return PlayFX(name, trans, localPos, localRot, onPrepared, expire, onEnd, loop);
    }

    public GameObject PlayCustomFX(string name, Transform trans, System.Func<bool> expire, System.Action onEnd)
    {
        return PlayFX(name, trans, expire, onEnd);
    }

    public GameObject PlayCustomFX(string name, Vector3 pos, System.Func<bool> expire, System.Action onEnd)
    {
        return PlayFX(name, pos, expire, onEnd);
    }

    public GameObject Assemble(string name, Transform trans, System.Func<bool> expire, System.Action onEnd)
    {
        return PlayFX(name, trans, expire, onEnd);
    }

    public GameObject Assemble(string name, Transform trans, System.Action<GameObject, List<ParticleSystem>> onPrepared,
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        return PlayFX(name, trans, onPrepared, expire, onEnd, loop);
    }

    public GameObject Assemble(string name, Vector3 pos, System.Action<GameObject, List<ParticleSystem>> onPrepared,
        System.Func<bool> expire, System.Action onEnd, bool loop = false)
    {
        return PlayFX(name, pos, onPrepared, expire, onEnd, loop);
    }

    public GameObject Assemble(string name, Vector3 pos)
    {
        return PlayFX(name, pos, null, null);
    }

    public GameObject PlayLocalFx(string fxFullName, Transform parent, System.Action<GameObject, List<ParticleSystem>> onStart,
        System.Func<bool> userHalt, System.Action onFinish, bool needPs = false)
    {
        return PlayFX(fxFullName, parent, onStart, userHalt, onFinish, needPs);
    }

    /// <summary>
    /// One piece of a skill's flight trail at the transform's current place; when it dies, onTrigger gets the
    /// trail's target.
    /// </summary>
    public GameObject AddSkillExtTrail(string name, Transform trans, System.Action<Soldier> onTrigger, SkillExtTrailParam param, bool worldPos)
    {
        return PlayFX(name, trans.position, null, () =>
        {
            if (onTrigger != null)
            {
                onTrigger(param.target);
            }
        });
    }

    public void ReleaseWarmFX()
    {
        StopFXsImmediately();
    }

    public void ClearCache()
    {
        StopFXsImmediately();
    }

    public void CloseFX()
    {
        StopFXsImmediately();
    }

    public void A()
    {
        StopFXsImmediately();
    }
}
