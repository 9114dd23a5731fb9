/*
 * Base for MonoBehaviour singletons. Each Awake stores itself as the static instance, so the last
 * one awakened wins, and the object survives scene loads.
 */
using UnityEngine;

class MultiObjectsOfSingletonBehaviourCreated<T> : System.Exception
    where T:SingletonBehaviour<T>
{
    public MultiObjectsOfSingletonBehaviourCreated() : base("Multi objects of Singleton Behaviour " + typeof(T).ToString() + " has been Created.")
    {
    }

    public static void Check()
    {
        // Outside the editor a duplicate is only logged; Check throws nothing.
        if (Application.isEditor) 
            return;

        Object[] objects = Object.FindObjectsOfType(typeof(T));
        if (objects.Length > 1) 
            Debug.LogError("Multi objects of singleton behaviour type " + typeof(T).ToString()
                + " has been created.Count:" + objects.Length);
    }
}

//This is a template class , make the derived class keep singleton!
public abstract class SingletonBehaviour<T> : MonoBehaviour
    where T:SingletonBehaviour<T>
{
    private static T _instance;

    /// <summary>
    /// Null until the first Awake of a T runs.
    /// </summary>
    public static  T instance
    {
        get
        {
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        MultiObjectsOfSingletonBehaviourCreated<T>.Check();
        _instance = this as T;
        DontDestroyOnLoad(gameObject);
    }
}
