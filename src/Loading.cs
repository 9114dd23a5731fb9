/*
 * Runs a single loading overlay (shadow) with a spinning xunhuan object, plus a separate collider
 * overlay that blocks input. Each overlay is raised above the current UI depth when shown.
 * ShowLoading and HideLoading keep a request count instead of toggling directly. LateUpdate hides
 * the shadow and stops the spin once the count drops to zero, so nested callers each need a
 * matching HideLoading, and HideAll clears them all at once. The collider has no count and is
 * shown or hidden directly.
 */
using System.Collections;
using System.Collections.Generic;
using U3D_Render;
using ModelSystem;
using UnityEngine;
using Assets.Scripts.Common.Agent;
using UnityEngine.Rendering;


public class Loading : SingletonBehaviour<Loading>
{
    public GameObject xunhuan;
    public GameObject shadow;
    public UIPanel shadowPanel;
    public GameObject collider;
    public UIPanel colliderPanel;
    /// <summary>
    /// Number of outstanding ShowLoading calls; HideLoading never takes it below zero.
    /// </summary>
    private int count;

    protected override void Awake()
    {
        base.Awake();
        // References are read by position, so the prefab's container order must be: objects
        // xunhuan, shadow, collider; panels shadow, collider.
        List<GameObject> gameobjects = base.GetComponent<GameObjectContainer>().pars;
        List<UIPanel> panels = base.GetComponent<UIPanelContainer>().panels;
        xunhuan = gameobjects[0];
        shadow = gameobjects[1];
        collider = gameobjects[2];
        shadowPanel = panels[0];
        colliderPanel = panels[1];
    }

    public void ShowCollider()
    {
        if (collider.activeSelf)
        {
            return;
        }
        // Puts the panel 50 above the depth offset the UI controller computes, so it draws over
        // the windows that are open.
        colliderPanel.depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 50;
        NGUITools.SetActive(collider, true);
        MarkChangedHelper.Reshow(gameObject);
    }
    public bool isLoading()
    {
        return collider.activeSelf || shadow.activeSelf;
    }

    public void HideCollider()
    {
        NGUITools.SetActive(collider, false);
    }

    public void ShowLoading()
    {
        // Counted before the early return, so a second call while the overlay is already shown
        // still needs its own HideLoading.
        this.count++;
        if (shadow.activeSelf)
        {
            return;
        }
        shadowPanel.depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 50;
        NGUITools.SetActive(shadow, true);
        MarkChangedHelper.Reshow(gameObject);
        // Started by name so that LateUpdate can stop it with the string overload.
        StartCoroutine("ShowLoadAni");
    }

    private IEnumerator ShowLoadAni()
    {
        // Turns the object 15 degrees about z each frame; the loop ends on its own once the object
        // is inactive in the hierarchy, for example after the shadow is hidden.
        while (xunhuan.activeInHierarchy)
        {
            Vector3 angles = xunhuan.transform.localRotation.eulerAngles;
            angles = new Vector3(angles.x, angles.y, angles.z - 15f);
            xunhuan.transform.localRotation = Quaternion.Euler(angles);
            yield return null;
        }

    }

    private void LateUpdate()
    {
        // Checked every frame. For example, two ShowLoading calls followed by two HideLoading
        // calls hide the shadow only at the end of the frame of the second hide.
        if (count <= 0)
        {
            StopCoroutine("ShowLoadAni");
            if (shadow.activeSelf)
            {
                NGUITools.SetActive(shadow, false);
            }
        }
    }

    public void HideAll()
    {
        count = 0;
    }

    public void HideLoading()
    {
        if (count > 0)
            count--;
    }
}
