/*
 * A singleton behaviour builds a perspective camera and requests the dljm scene and its day
 * lightmap through ObjectCache, parenting both under its own transform. The cache callback creates
 * the scene inactive on the MainScene layer, and ShowScene then switches the camera and the scene
 * on or off together. The isShow flag links the two paths, so a show request made before the scene
 * exists is remembered and replayed once the callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using LocalUtils;

public class MainSceneLoader : SingletonBehaviour<MainSceneLoader>
{
    const string groupName="MainScene";
    const string SceneName="dljm";
    private GameObject scene;
    private GameObject cfwCam;
    private bool isShow;

    protected override void Awake()
    {
        base.Awake();
    }
    void Start()
    {
        // The camera must exist before any ShowScene call, because ShowScene activates cfwCam
        // without a null check.
        LoadCamera();
        Load();
    }

    void Load()
    {
        List<string> assetPaths=new List<string>();

        string sceneFullName=ResTableFullNameWrapper.GetSceneFullName(SceneName);

        string lightmapFullName=ResTableFullNameWrapper.GetLightmapFullName(sceneFullName,LightmapTime.Day);
        AssetHelper.AddAsset(assetPaths,sceneFullName);
        AssetHelper.AddAsset(assetPaths,lightmapFullName);


        ObjectCache cache=ObjectCache.instance;
        cache.CacheAssets(true,groupName,null,delegate
            {
                // The null check keeps a repeated callback from instantiating a second copy of the
                // scene.
                if(scene==null)
                {
                    scene=cache.CreateObject(sceneFullName,false) as GameObject;
                    scene.transform.MakeRelation(this.transform);
                    scene.transform.localPosition=Vector3.zero;
                    scene.transform.localRotation=Quaternion.Euler(Vector3.zero);
                    scene.transform.localScale=Vector3.one;
                    scene.SetLayer(LayerManager.MainScene);
                    // The scene is created hidden, so only ShowScene turns it on, after the
                    // lightmap has been bound.
                    scene.SetActive(false);
                    if(isShow)
                    {
                        // The flag is reset first because ShowScene ignores a call that matches
                        // the current isShow value; without the reset, the deferred show would do
                        // nothing.
                        isShow=false;
                        ShowScene(true);
                    }
                }                     
            },assetPaths.ToArray());
    }

    void LoadCamera()
    {
        cfwCam=new GameObject("MainCam");
        cfwCam.transform.MakeRelation(this.transform);

        Camera cam=cfwCam.AddComponent<Camera>();
        // With a depth of -1 and depth-only clearing, this camera renders before any higher-depth
        // camera. Its mask limits it to the MainScene layer, which is why the loaded scene is
        // placed on that layer.
        cam.clearFlags=CameraClearFlags.Depth;
        cam.depth=-1;
        cam.cullingMask=1<<LayerManager.MainScene;
        
        cam.fieldOfView=30;
        cam.nearClipPlane=0.01f;
        cam.farClipPlane=500;
        
        
        cam.transform.localPosition=new Vector3(0,1.75f,7.7f);
        cam.transform.localRotation=Quaternion.Euler(2,180,0);
        cam.rect=new Rect(0,0,1,1);
        cam.orthographic=false;

        // The camera stays inactive until ShowScene(true) is called.
        cfwCam.SetActive(false);
    }

    public void ShowScene(bool show)
    {
        // A repeated call with the same value does nothing.
        if(show!=isShow)
        {
            isShow=show;
            if(isShow)
            {
                // Calling this with true before the load callback has run leaves scene null; the
                // callback then shows the scene once it is loaded.
                cfwCam.SetActive(true);
                if(scene==null)
                    return;
                // The wrapper's lightmaps are cleared and this scene's day set is bound again on
                // every show.
                LightmapWrapper.Clear();
                LightmapWrapper.Bind(scene,LightmapTime.Day);
                LocalUtils.Utils.SetActive(scene,true);
                scene.Combine();
            }
            else
            {
                cfwCam.SetActive(false);
                if(scene!=null)
                    scene.SetActive(false);
            }
        }
    }   
}
