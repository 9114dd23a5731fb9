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

    public GameObject Add(string name, Transform trans)
    {
        return PlayFX(name, trans, null, null);
    }

    public GameObject Create(string name, Transform trans)
    {
        return PlayFX(name, trans, null, null);
    }

    public GameObject Play(string name, Transform trans, Vector3 localPos, Quaternion localRot,
        System.Action<GameObject, List<ParticleSystem>> onPrepared, System.Func<bool> expire, System.Action onEnd = null,
        bool loop = false)
    {
        return PlayFX(name, trans, localPos, localRot, onPrepared, expire, onEnd, loop);
    }

    public GameObject Assemble(string name, Vector3 pos)
    {
        return PlayFX(name, pos, null, null);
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
}
