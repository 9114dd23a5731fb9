/*
 * Lets callers register one callback per GameObject and runs it when a left-click raycast hits
 * that object or any of its descendants. Create attaches or reuses the component and sets the
 * camera. Awake builds the listener map. Update raycasts on each click, climbs from the hit
 * transform to its top object, and looks that object up in the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ObjectPicker : MonoBehaviour
{
    private Camera mainCam;
    private Dictionary<GameObject, Action<GameObject>> listener;

    public static ObjectPicker Create(GameObject owner, Camera mainCam)
    {
        ObjectPicker op = owner.GetComponent<ObjectPicker>();
        if (null == op)
        {
            op = owner.AddComponent<ObjectPicker>();
        }
        op.mainCam = mainCam;
        return op;
    }

    void Awake()
    {
        listener = new Dictionary<GameObject, Action<GameObject>>();
    }

    private Transform Root3D()
    {
        return UI3DManager.instance.gameObject.transform;
    }

    /// <summary>
    /// Stops at a transform with no parent or whose parent is the UI3DManager root, so a hit on a
    /// grandchild of that root resolves to the root's direct child.
    /// </summary>
    private Transform FindRoot(Transform child)
    {
        if (null == child)
        {
            return null;
        }
        if (null == child.parent || child.parent == Root3D())
        {
            return child;
        }
        else
        {
            return FindRoot(child.parent);
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // The camera's culling mask is used as the layer mask, so only layers that camera
            // renders can be hit, with no distance limit.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mainCam.cullingMask))
            {
                Transform root = FindRoot(hit.transform);
                if (null != root)
                {
                    Action<GameObject> callback;
                    if (listener.TryGetValue(root.gameObject, out callback))
                    {
                        callback(root.gameObject);
                    }
                }
            }
        }
    }

    public void Listen(GameObject tag, Action<GameObject> callback)
    {
        // Indexer assignment replaces any earlier callback for the same object instead of adding a
        // second one.
        listener[tag] = callback;
    }

    public void Remove(GameObject tag)
    {
        // Removing an object that was never registered does nothing.
        listener.Remove(tag);
    }
}
