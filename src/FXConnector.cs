/*
 * Stretches an effect object between its parent and another transform. Connect adds the component
 * to the source object or reuses it there, points it at the target, and lifts it by a height.
 * Update, gated by an EveryDeltaTime timer built with 0.1, recomputes the rotation and length only
 * when either end has moved.
 */
using UnityEngine;
using LocalUtils;

public class FXConnector : MonoBehaviour
{
    private LocalUtils.EveryDeltaTime edt = new LocalUtils.EveryDeltaTime(0.1f);
    Transform otherside;
    Vector3 pos1;
    Vector3 pos2;

    #region Unity Msg
    void Start()
    {
        // Sentinel positions that can never match, so the first ready update always recomputes.
        pos1 = pos2 = Vector3.one * float.MaxValue;
    }

    // Update is called once per frame
    void Update()
    {
        if (otherside != null)
        {
            if (edt.IsReady)
            {
                Vector3 thispos = transform.parent.position;
                Vector3 otherpos = otherside.position;
                // Either end moving beyond the 0.1 passed to the comparison triggers a recompute;
                // smaller jitter is ignored.
                if (!pos1.Equals(thispos, 0.1f) || !pos2.Equals(otherpos, 0.1f))
                {
                    pos1 = thispos;
                    pos2 = otherpos;
                    Vector3 dist = pos1 - pos2;
                    var distmag = dist.magnitude;
                    transform.rotation = Quaternion.LookRotation(dist);
                    // Depth scale is the distance, divided by the parent's x scale so the world
                    // length matches it when the parent scales uniformly; width is fixed at 3.
                    transform.localScale = new Vector3(3, 1, distmag) / transform.parent.localScale.x;
                }
            }
        }
    }
    #endregion

    void ConnectTo(Transform other, float height)
    {
        otherside = other;
        // Calling Connect again on the same source retargets the existing component.
        transform.localPosition = new Vector3(0, height, 0);
    }

    public static FXConnector Connect(Transform from, Transform to, float height)
    {
        FXConnector com = from.gameObject.GetOrAddComponent<FXConnector>();
        com.ConnectTo(to, height);
        return com;
    }
}
