/*
 * Keeps an instantiated shadow plane level with the descendant whose name ends in Spine1, in x and
 * z. Decorate adds the component once, Bind creates the plane and finds that pivot, and Update
 * then follows the pivot every frame. OnDestroy frees the plane.
 */
using System;
using UnityEngine;

public sealed class PlaneShadow : DecorateBehaviour
{
    GameObject shadow = null;
    Transform pivot = null;
    Transform owner = null;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        LocalUtils.Utils.Free(shadow);
        base.OnDestroy();
    }

    private void Update()
    {
        Vector3 pos = pivot.position;
        // The height is fixed at 0.02 whatever the pivot's height, so the plane stays flat just
        // above y=0.
        shadow.transform.position = new Vector3(pos.x, 0.02f, pos.z);
    }

    public static PlaneShadow Decorate(GameObject gb)
    {
        PlaneShadow ps = gb.GetComponent<PlaneShadow>();
        if (!ps)
        {
            ps = Decorate<PlaneShadow>(gb);
            // Bind runs only when the component is newly added here.
            ps.Bind(gb);
        }

        return ps;
    }

    void Bind(GameObject gb)
    {
        GameObject shadowPrefab = Resources.Load("PlaneShadow/ShadowPlane") as GameObject;
        shadow = Instantiate(shadowPrefab);

        owner = gb.transform;
        transform.rotation = Quaternion.identity;
        LocalUtils.Utils.MakeRelation(shadow, gb, true);

        pivot = LocalUtils.Utils.Find(owner, (name) => name.EndsWith("Spine1"));
    }

    public void Hide()
    {
        if (shadow != null)
        {
            LocalUtils.Utils.SetActive(shadow, false);
        }
    }
}
