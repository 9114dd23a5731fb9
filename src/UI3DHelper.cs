/*
 * Manages the 3D objects shown under a UI root: scenes, character models, weapons and the effects
 * attached to them. Each loading entry point collects asset names into a list and passes that list
 * to ObjectCache.CacheAssets with a callback. The callback builds the objects and places and
 * activates them through InitObj. Scene instances are kept in UI3dSceneCache, keyed by full name,
 * and the recycle methods use that key to tell scenes apart from other children of Root. Several
 * steps are deferred by one frame through coroutines, so final placement may come after a method
 * returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LocalUtils;


/// <summary>
/// 本类负责实现与3D渲染设施相关的功能：模型加载、装备加载、攻击元素加载等
/// 所有的资源加载都使用ObjectCache实现，本类仅负责对资源的调用
/// </summary>
public class UI3DHelper : SingletonBehaviour<UI3DHelper>
{
    /// <summary>
    /// Cache group name used for asset loads here whenever a caller does not supply its own group;
    /// it is virtual so a subclass can keep its assets in a separate group.
    /// </summary>
    public virtual string UI3DGroup {
        get {
            return "UI3DGroup";
        }
    }
    /// <summary>
    /// Parent for every object that InitObj places; the recycle methods walk its direct children.
    /// </summary>
    public virtual GameObject Root {
        get {
            return UI3DManager.instance.gameObject;
        }
    }

    #region 框架集合

    /// <summary>
    /// Returns scene instances to ObjectCache and drops them from UI3dSceneCache, frees every other
    /// child of Root, then clears the cache group. A child counts as a scene only when its
    /// GameObject name equals a key in the scene dictionary, that is, the full scene name.
    /// </summary>
    public void RecycleAll()
    {
        Transform rootTrans = Root.transform;
        // Walks from the last child to the first, so removing a child from Root leaves the indices
        // still to be visited valid.
        for (int i = rootTrans.childCount - 1; i >= 0; --i) {
            Transform child = rootTrans.GetChild(i);
            if (UI3dSceneCache.instance.scenes.ContainsKey(child.gameObject.name)) {
                ObjectCache.instance.Recycle(child.gameObject);
                // Removing the entry means a later ShowScene creates a fresh instance instead of
                // reusing the recycled one.
                UI3dSceneCache.instance.scenes.Remove(child.gameObject.name);
            } else {
                Utils.Free(child.gameObject);
            }
        }
        ObjectCache.instance.ClearGroup(UI3DGroup, false);
    }

    /// <summary>
    /// Parents the object under Root, then sets the world position but the local rotation and
    /// scale. It activates the object last, so it appears already placed. A null object is ignored.
    /// </summary>
    private void InitObj(GameObject obj, Vector3 pos, Vector3 rotate, Vector3 scale)
    {
        if (obj == null) return;

        obj.transform.parent = Root.transform;
        obj.transform.position = pos;
        obj.transform.localRotation = Quaternion.Euler(rotate);
        obj.transform.localScale = scale;
        Utils.SetActive(obj, true);
    }

    IEnumerator DoShowScene(string name, Vector3 pos, Vector3 rotate, LightmapTime day)
    {
        string sceneFullName = ResTableFullNameWrapper.GetSceneFullName(name);
        if (!UI3dSceneCache.instance.scenes.ContainsKey(sceneFullName)) {
            // Load3DSence adds the key under the same full name, so the lookup below finds it; a
            // scene that is already cached is reused as is.
            Load3DSence(name, day);
        }
        GameObject sceneObj = UI3dSceneCache.instance.scenes[sceneFullName];

        // Clears any previous lightmap binding before placing the scene; with LightmapTime.None
        // the scene is shown with no lightmap bound.
        LightmapWrapper.Clear();
        InitObj(sceneObj, pos, rotate, Vector3.one);

        if (day != LightmapTime.None) {
            LightmapWrapper.Bind(sceneObj, day);
        }

        yield return null;  // wait that GameObject.SetActive work done

        // Combining runs only after that frame has passed, on the scene object that is now active.
        Utils.Combine(sceneObj);
    }

    /// <summary>
    /// The coroutine runs synchronously up to its first yield, so the scene is loaded and placed
    /// before this returns, but it is combined one frame later.
    /// </summary>
    public void ShowScene(string name, Vector3 pos, Vector3 rotate, LightmapTime day = LightmapTime.Day)
    {
        StartCoroutine(DoShowScene(name, pos, rotate, day));
    }

    #endregion

    #region 3D模型

    /// <summary>
    /// Creates the scene instance through ObjectCache only on the first request and caches it by
    /// full name; later calls do nothing. The entry is stored whatever CreateObject returns.
    /// </summary>
    public void Load3DSence(string name, LightmapTime day = LightmapTime.Day)
    {
        string sceneFullName = ResTableFullNameWrapper.GetSceneFullName(name);
        if (!UI3dSceneCache.instance.scenes.ContainsKey(sceneFullName)) {
            GameObject sceneObj = ObjectCache.instance.CreateObject(sceneFullName, false) as GameObject;
            UI3dSceneCache.instance.scenes.Add(sceneFullName, sceneObj);
        }
    }

    /// <summary>
    /// Like RecycleAll, but it leaves scene instances in place and in UI3dSceneCache, freeing only
    /// the other children of Root before clearing the cache group.
    /// </summary>
    public void RecycleAll3DModel()
    {
        Transform rootTrans = Root.transform;
        for (int i = rootTrans.childCount - 1; i >= 0; --i) {
            Transform child = rootTrans.GetChild(i);
            if (UI3dSceneCache.instance.scenes.ContainsKey(child.gameObject.name) == false) {
                Utils.Free(child.gameObject);
            }
        }
        ObjectCache.instance.ClearGroup(UI3DGroup, false);
    }

    /// <summary>
    /// Frees only a direct child of Root named by the model's full name; when no child matches, the
    /// cache group is still cleared.
    /// </summary>
    public void Recycle3DModel(string name)
    {
        string modFullName = ResTableFullNameWrapper.GetModFullName(name);
        var child = Root.transform.FindChild(modFullName);
        if ( child != null) {
            Utils.Free(child.gameObject);
        }
        ObjectCache.instance.ClearGroup(UI3DGroup, false);
    }

    #endregion

    #region 装备武器

    /// <summary>
    /// Waits one frame, gathers the equip's assets, and builds the weapon once ObjectCache runs the
    /// callback.
    /// </summary>
    IEnumerator DoLoad3DEquip(string weapon,
        Vector3 pos, Vector3 rotate, Vector3 scale, bool ispermanent, Action<GameObject> onFinished = null
    )
    {
        yield return null;
        var assets = new List<string>();
        ModelWrapper.PrepareResOfEquip(weapon, assets);
        ObjectCache oc = ObjectCache.instance;
        oc.CacheAssets(ispermanent, UI3DGroup, null, () => {
            // equip
            var tableEquip = ResTableContainer.Get("equip_mod");
            string modFullName = tableEquip.Get(weapon, "modFullName");
            string matFullName = tableEquip.Get(weapon, "matFullName");
            GameObject weaponObj = ObjectCache.instance.CreateObject(modFullName,true) as GameObject;
            weaponObj.transform.rotation = Quaternion.Euler(0, -90f, 90f);
            // The weapon is put on the weapon layer and its material is bound from the equip_mod
            // row before InitObj places and activates it.
            weaponObj.layer = LayerManager.Weapon;
            var mb = MatBinder.Decorate(weaponObj, matFullName, true);
            InitObj(weaponObj, pos, rotate, scale);

            if (onFinished != null) 
                onFinished(weaponObj);
        }, assets.ToArray());
    }

    /// <summary>
    /// Starts the load and returns at once; the created weapon is not handed back to the caller.
    /// </summary>
    public void Load3DEquip(string weapon, Vector3 pos, Vector3 rotate, Vector3 scale, bool ispermanent = false)
    {
        Coroutine r = StartCoroutine(DoLoad3DEquip(weapon, pos, rotate, scale, ispermanent, (GameObject obj) => {}));
    }

    #endregion

    #region 动作

    /// <summary>
    /// Adds the effect and sound only when the state has an action name; empty names and duplicates
    /// are skipped by the list overload.
    /// </summary>
    void AddAsset(string actionName, string fxName, string soundName, List<string> assets)
    {
        if (!string.IsNullOrEmpty(actionName)) {
            AddAsset(assets, actionName);
            AddAsset(assets, fxName);
            AddAsset(assets, soundName);
        }
    }
    /// <summary>
    /// Resolves the character's job from the actor table, then adds that job's action, effect and
    /// sound full names for each state name. Its signature matches the aniAsset delegate of
    /// DoLoad3DModel.
    /// </summary>
    void AniAsset(string characterName, string[] stateNames, List<string> assets)
    {
        var actorTbl = ResTableContainer.Get("actor");
        string job = actorTbl.Get(characterName, "job");
        for (int i = 0; i < stateNames.Length; i++) {
            string stateName = stateNames[i];
            string actionName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Action);
            string fxName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Fx);
            string soundName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Sound);
            AddAsset(actionName, fxName, soundName, assets);
        }
    }

    #endregion

    #region 装备绑定特效
    /// <summary>
    /// Looks up the weapon's effect in equip_mod, and caches nothing when no effect is configured.
    /// Otherwise the effect is cached in the given group, or in UI3DGroup when the group is empty,
    /// and attached under obj once it is ready.
    /// </summary>
    public void LoadWeaponFx(GameObject obj, string weaponName, string groupName, bool isPermanent)
    {
        string fxName = ResTableFullNameWrapper.GetItem("equip_mod", weaponName, "fxName");
        if (string.IsNullOrEmpty(fxName)) return;

        string group = groupName;
        if (string.IsNullOrEmpty(group)) {
            group = UI3DGroup;
        }
        ObjectCache.instance.CacheAssets(isPermanent, group, null, ()=> {
            PlayLocal(fxName, obj.transform);
        }, fxName);
    }

    /// <summary>
    /// 装载武器
    /// </summary>
    public GameObject EquipWeapon(GameObject obj, int weaponHandType, string weapon, string assistWeapon, bool clear = true)
    {
        // Uses UI3DGroup and non-permanent caching.
        return EquipWeapon(obj, UI3DGroup, weaponHandType, weapon, assistWeapon, false, true);
    }

    /// <summary>
    /// Waits one frame after the weapons are bound, then loads their effects onto the binder
    /// objects, each only when its weapon name is set.
    /// </summary>
    IEnumerator DoLoadWeaponFx(
        WeaponBinder wb, WeaponBinder assistWeaponBinder,
        string groupName, string weapon, string assistWeapon, bool ispermanent
    )
    {
        yield return null;
        if (!string.IsNullOrEmpty(weapon)) {
            UI3DHelper.instance.LoadWeaponFx(wb.gameObject, weapon, groupName, ispermanent);
        }
        if (!string.IsNullOrEmpty(assistWeapon)) {
            UI3DHelper.instance.LoadWeaponFx(assistWeaponBinder.gameObject, assistWeapon, groupName, ispermanent);
        }
    }
    

    /// <summary>
    /// 装载武器
    /// </summary>
    public GameObject EquipWeapon(GameObject obj, string groupName,
        int weaponHandType, string weapon, string assistWeapon, 
        bool ispermanent, bool clear
    )
    {
        // Clearing first empties the carry nodes, so the new weapons do not stack on old ones.
        if (clear) ClearWeapon(obj);

        // The assets of both weapons go into one list, so a single CacheAssets call covers them.
        var assets = new List<string>();
        if (!string.IsNullOrEmpty(weapon)) {
            ModelWrapper.PrepareResOfEquip(weapon, assets);
        }
        if (!string.IsNullOrEmpty(assistWeapon)) {
            ModelWrapper.PrepareResOfEquip(assistWeapon, assets);
        }

        WeaponBinder wb = null;
        WeaponBinder assistWeaponBinder = null;
        ObjectCache oc = ObjectCache.instance;
        oc.CacheAssets(ispermanent, groupName, null, () => {
            // equip
            if (!string.IsNullOrEmpty(weapon)) {
                // The flag passed is true for any weaponHandType other than 1: for example, 0 or 2
                // give true and 1 gives false. The assist weapon always gets false.
                wb = ModelWrapper.EquipWeapon(obj, weapon, weaponHandType != 1);
            }
            if (!string.IsNullOrEmpty(assistWeapon)) {
                assistWeaponBinder = ModelWrapper.EquipWeapon(obj, assistWeapon, false);
            }

            var k = StartCoroutine(DoLoadWeaponFx(
                wb, assistWeaponBinder, groupName, weapon, assistWeapon, ispermanent));
        }, assets.ToArray());

        // wb is set only inside the callback. A non-null result therefore needs CacheAssets to
        // have run that callback before returning, with a main weapon name given; otherwise the
        // caller gets null.
        if (wb != null) {
            return wb.gameObject;
        }

        return null;
    }

    #endregion


    /// <summary>
    /// Keeps the list free of empty names and duplicates; Contains makes each add a linear scan.
    /// </summary>
    public void AddAsset(List<string> assets, string asset)
    {
        if (string.IsNullOrEmpty(asset)) return;
        if (!assets.Contains(asset))
            assets.Add(asset);
    }

    /// <summary>
    /// An alternative to AniAsset for the aniAsset delegate: it adds the adjusted full name of each
    /// action.
    /// </summary>
    public void ActionAniAsset(string wuJiang, string[] actions, List<string> assets)
    {
        for (int i = 0; i < actions.Length; i++) {
            string a = actions[i];
            AddAsset(assets, ResTableFullNameWrapper.AjustActionFullName(a));
        }
    }

    /// <summary>
    /// 装载模型
    /// </summary>
    public void DoLoad3DModel(string groupName, string name, int weaponHandType, string weapon, string assistWeapon,
        Vector3 pos, Vector3 rotate, Vector3 scale, 
        bool ispermanent, 
        string[] actionNames, Action<string, string[], List<string>> aniAsset, 
        Action<GameObject> onFinished = null
    )
    {
        // The model's own resources and the animation assets chosen by aniAsset are cached
        // together before anything is built.
        var assets = new List<string>();
        ModelWrapper.PrepareResOfModel(name, assets, false);
        aniAsset(name, actionNames, assets);
        ObjectCache oc = ObjectCache.instance;
        oc.CacheAssets(ispermanent, UI3DGroup, null, () => {
            // The model is built with camp A, equipped with clear set so its carry nodes are
            // emptied, and given a plane shadow. InitObj then places and activates it before
            // onFinished sees it.
            GameObject modelObj = ModelWrapper.CreateModel3D(name, Soldier.CampType.A);
            GameObject weaponObj = EquipWeapon(modelObj, UI3DGroup, weaponHandType, weapon, assistWeapon, ispermanent, true);
            var ps = PlaneShadow.Decorate(modelObj);
            InitObj(modelObj, pos, rotate, scale);

            if (onFinished != null)
                onFinished(modelObj);
        }, assets.ToArray());
    }

    public IEnumerator SetPosition(GameObject obj, Vector3 pos) 
    {
        yield return null;
        if (obj != null) { // workaround of GameObject.Translate's result
            obj.transform.position = pos;
        }
    }

    /// <summary>
    /// 装载动画模型
    /// </summary>
    /// <param name="pos"> y,z</param>
    public void Load3DAniModel(string name, int weaponHandType, string weapon, string assistWeapon, string aniName,
        Vector3 pos, Vector3 rotate, Vector3 scale, Action<GameObject> onFinished = null, bool ispermanent = false
    )
    {
        // Builds the model at x = -100 while keeping the requested y and z. For example, pos (2,
        // 0, 5) first becomes (-100, 0, 5), and SetPosition applies the real position one frame
        // later.
        Vector3 aPos = new Vector3(-100f, pos.y, pos.z);
        DoLoad3DModel(UI3DGroup, name, weaponHandType, weapon, assistWeapon, aPos, rotate, scale, ispermanent, 
            new string[]{ aniName }, 
            AniAsset,
            (GameObject obj) => {
                if (obj != null){
                    // Binds the single requested animation to state 1 and starts playing it before
                    // the model is moved into view.
                    var ab = ModelWrapper.BindState(obj, 1, name, aniName, 0.1f);
                    ab.PlayPartialAni(1, true, true);
                    var k = StartCoroutine(SetPosition(obj, pos));
                    if (onFinished != null)
                        onFinished(obj);
                }
            }
        );
    }

    /// <summary>
    /// Looks up the row keyed as name, underscore, star; for example, "abc" with star 3 gives
    /// "abc_3". It adds the seven body-part effect names and skips empty ones; an unknown key adds
    /// nothing.
    /// </summary>
    public void CheckWuJiangFxAssets(List<string> assets, string wuJiang, int star)
    {
        var tbl = ResTableContainer.Get("wujiangfx");
        if (tbl.HasKey(wuJiang + "_" + star)) {
            string[] infos = tbl.GetRow(wuJiang + "_" + star,
                new string[] { "head", "chest", "shoulderL", "shoulderR", "waist", "forearmL", "forearmR" });
            for (int i = 0; i < infos.Length; i++) {
                AddAsset(assets, infos[i]);
            }
        }
    }

    /// <summary>
    /// Instantiates a cached effect, attaches it to parent through Utils.MakeDirectRelation, and
    /// activates it.
    /// </summary>
    void PlayLocal(string fxFullName, Transform parent)
    {
        GameObject fxObj = ObjectCache.instance.CreateObject(fxFullName ,false) as GameObject;
        Utils.MakeDirectRelation(fxObj.transform, parent);
        Utils.SetActive(fxObj, true);
    }

    /// <summary>
    /// Removes existing fx_person_ objects, then walks the whole hierarchy and attaches each
    /// configured effect to its bone. The column order fixes the index: Head maps to head, Spine1
    /// to chest, ShoulderL and ShoulderR to the shoulders, Spine to waist, and L Forearm and R
    /// Forearm to the forearms.
    /// </summary>
    public void ShowWuJiangFx(GameObject obj, string wuJiang, int star)
    {
        clearWuJiangFx(obj);
        var tbl = ResTableContainer.Get("wujiangfx");
        if (tbl.HasKey(wuJiang + "_" + star)) {
            string[] infos = tbl.GetRow(wuJiang + "_" + star,
                new string[] { "head", "chest", "shoulderL", "shoulderR", "waist", "forearmL", "forearmR" });

            // Names ending in Spine1 do not end in Spine, so chest and waist bones never collide;
            // every matching bone gets its own effect instance.
            Utils.Traverse(
                obj.transform, (trans)=> {
                    string name = trans.name;
                    if (name.EndsWith("Head")) {
                        if (!string.IsNullOrEmpty(infos[0])) PlayLocal(infos[0], trans);
                    } else if (name.EndsWith("Spine1")) {
                        if (!string.IsNullOrEmpty(infos[1])) PlayLocal(infos[1], trans);
                    } else if (name.Equals("ShoulderL")) {
                        if (!string.IsNullOrEmpty(infos[2])) PlayLocal(infos[2], trans);
                    } else if (name.Equals("ShoulderR")) {
                        if (!string.IsNullOrEmpty(infos[3])) PlayLocal(infos[3], trans);
                    } else if (name.EndsWith("Spine")) {
                        if (!string.IsNullOrEmpty(infos[4])) PlayLocal(infos[4], trans);
                    } else if (name.EndsWith("L Forearm")) {
                        if (!string.IsNullOrEmpty(infos[5])) PlayLocal(infos[5], trans);
                    } else if (name.EndsWith("R Forearm")) {
                        if (!string.IsNullOrEmpty(infos[6])) PlayLocal(infos[6], trans);
                    }
                }
            );
        }   

    }

    /// <summary>
    /// 武将特效名称从表格读取，格式为“武将名称_武将等级”
    /// </summary>
    public void LoadWuJiangFx(GameObject obj, string name, int star, string groupName = "") {
        // Caches the effects first and shows them only once they are ready; a key with no
        // non-empty effects returns before touching the cache.
        var assets = new List<string>();
        CheckWuJiangFxAssets(assets, name, star);
        if (assets.Count == 0) {
            return;
        }
        string group = groupName;
        if (string.IsNullOrEmpty(group)) {
            group = UI3DGroup;
        }
        ObjectCache.instance.CacheAssets(false, group, null, ()=> {
            ShowWuJiangFx(obj, name, star);
        }, assets.ToArray());
    }

    /// <summary>
    /// Destroys every transform in the hierarchy whose name starts with fx_person_. Unity defers
    /// Destroy to the end of the frame, so the traversal is not disturbed.
    /// </summary>
    public void clearWuJiangFx(GameObject obj)
    {
        Transform objTrans = obj.transform; 
        Utils.Traverse(
            objTrans, (trans)=> {
                string name = trans.name;
                if (name.StartsWith("fx_person_")) {
                    GameObject.Destroy(trans.gameObject);
                }
            }
        );
    }
    #region internal

    /// <summary>
    /// Destroys every child of any node whose name contains LCarry or RCarry, keeping the carry
    /// nodes themselves. Because Unity defers Destroy, the old children still exist until the frame
    /// ends.
    /// </summary>
    public void ClearWeapon(GameObject obj)
    {
        Transform objTrans = obj.transform;
        Utils.Traverse(
            objTrans, (trans)=> {
                string name = trans.name;
                if (name.Contains("LCarry") || name.Contains("RCarry")) {
                    for (int i = trans.childCount - 1; i >= 0; --i) {
                        Transform child = trans.GetChild(i);
                        GameObject.Destroy(child.gameObject);
                    }
                }
            }
        );
    }

    #endregion
}
