/*
 * Creates one ScriptableObject of T lazily, on first access to instance or on Init, and calls
 * AfterCreate once right after creation.
 */
using UnityEngine;

public abstract class SingletonScriptable<T> : ScriptableObject
    where T:SingletonScriptable<T>
{
    private static T _instance;

    public static T instance
    {
        get{
            if(_instance == null)
            {
                _instance = ScriptableObject.CreateInstance<T>();
                _instance.AfterCreate();
            }
            return _instance;
        }
    }

    public static void Init()
    {
        if (_instance == null)
        {
            _instance = ScriptableObject.CreateInstance<T>();
            _instance.AfterCreate();
        }
    }

    /// <summary>
    /// Runs before instance returns the newly created object.
    /// </summary>
    protected virtual void AfterCreate()
    {
    }

    protected abstract void OnDestroy();
}
