/*
 * Installs a single far lightmap for a scene, looked up in the object cache by scene name and
 * lightmap time, or removes all lightmaps.
 */
using UnityEngine;

public static class LightmapWrapper
{
    static void AssignLightmapIndex(Transform root, int lmId)
    {
        LocalUtils.Utils.Traverse(root, trans =>
        {
            if (trans.renderer != null)
            {
                // Only renderers pointing at slot 0 are moved to lmId; renderers with any other
                // index keep theirs.
                if (trans.renderer.lightmapIndex == 0)
                {
                    trans.renderer.lightmapIndex = lmId;
                }
            }
        });
    }


    public static void Bind(GameObject scene, LightmapTime time)
    {
        LightmapData[] datas = new LightmapData[1];
        datas[0] = new LightmapData();
        datas[0].lightmapNear = null;
        datas[0].lightmapFar = SingletonBehaviour<ObjectCache>.instance.SharedObject(ResTableFullNameWrapper.GetLightmapFullName(scene.name, time)) as Texture2D;

        // On a failed lookup the method returns before assigning, so the lightmaps set before stay
        // in place.
        if (datas[0].lightmapFar == null)
        {
            Debug.LogError("scene " + scene.name + " has no lightmap.");
            return;
        }

        LightmapSettings.lightmaps = datas;
    }

    public static void Clear()
    {
        LightmapSettings.lightmaps = null;
    }
}
