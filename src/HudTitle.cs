/*
 * Anchors a pooled title above a 3D target. BindGameObject swaps in a title object from
 * ObjectCache and binds its values. Each frame, Update projects the target through the game camera
 * into UI space, then asks the HudTitleBase whether to hide or move. The holder stays inactive
 * after binding until UpdateValue activates it.
 */
using System;
using UnityEngine;

public class HudTitle : MonoBehaviour
{

    private Transform target;


    public Transform Target
    {
        get
        {
            return target;
        }

        set
        {
            target = value;
        }
    }
    [HideInInspector]
    public Camera gameCamera;
    [HideInInspector]
    public Camera uiCamera;


    public bool disableIfInvisible = true;

    private bool mIsVisible = false;
    private HudTitleBase title;
    private float height;

    private void RecycleChildren()
    {
        ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;
        // Walking from the last child keeps the indices of unvisited children valid if recycling
        // detaches them.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            cache.Recycle(transform.GetChild(i).gameObject);
        }
    }

    public void ClearTitle()
    {
        RecycleChildren();
    }



    public void BindGameObject(Camera targetCamera, Camera hudCamera, string title, object[] pars, float height, Type itemType)
    {
        gameCamera = targetCamera;
        uiCamera = hudCamera;
        RecycleChildren();
        // Created active: this object's own active state shows and hides the title.
        GameObject obj = (GameObject)SingletonBehaviour<ObjectCache>.instance.CreateObject(title, true);
        LocalUtils.Utils.MakeRelation(obj, gameObject);
        obj.transform.localPosition = Vector3.zero;
        // The caller supplies the component type, and it is added if the prefab lacks it. It must
        // derive from HudTitleBase or the cast throws.
        Component component = obj.GetComponent(itemType);
        if (component == null)
        {
            component = obj.AddComponent(itemType);
        }
        this.title = (HudTitleBase)component;
        gameObject.SetActive(false);
        this.title.BindValue(pars);
        this.height = height;
        // Starts the title's hide timer from binding time.
        this.title.LastTime = Time.realtimeSinceStartup;
    }

    public void UpdateValue(object[] pars)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        this.title.UpdateValue(pars);
        this.title.LastTime = Time.realtimeSinceStartup;
        // Calling Update now places the title in this frame rather than the next one.
        Update();
    }

    private Vector3 CalcPos(out bool isVisible)
    {
        if (this.target == null)
        {
            isVisible = false;
            // A title without a target is pushed far off-screen.
            return new Vector3(-10000f, 0f, 0f);
        }

        Vector3 pos = this.target.position;
        // Height replaces the target's y, so it is an absolute world height, not an offset.
        pos.y = this.height;
        pos = this.gameCamera.WorldToViewportPoint(pos);

        isVisible = (gameCamera.isOrthoGraphic || pos.z > 0f) && (!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));

        if (mIsVisible != isVisible)
        {
            SetVisible(isVisible);
        }

        float curScale = SingletonBehaviour<ScaleManager>.instance.Scale;

        pos = uiCamera.ViewportToWorldPoint(pos);
        // Dividing by the UI scale and flooring snaps the title to whole units.
        pos.x = Mathf.FloorToInt(pos.x / curScale);
        pos.y = Mathf.FloorToInt(pos.y / curScale);
        pos.z = 0f;

        return pos;
    }

    void Update()
    {
        if (!this.title.enabled || !this.title.gameObject.activeInHierarchy)
        {
            return;
        }
        bool isVisible=true;
        Vector3 pos = CalcPos(out isVisible);
        float time = Time.realtimeSinceStartup;
        if (title.ShouldHide(pos, time))
        {

            // A hidden title stays inactive until the next UpdateValue.
            this.gameObject.SetActive(false);
        }
        else if(title.ShouldUpdatePos())
        {
            this.gameObject.transform.localPosition = pos;
            this.title.AfterUpdatePos(pos);
        }
    }

    void SetVisible(bool val)
    {
        mIsVisible = val;
    }
}
