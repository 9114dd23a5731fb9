/*
 * Static helpers that read resource tables to gather resource names and to build a character's
 * model, animations and weapons. The Prepare methods only append names to a list the caller owns.
 * Names resolve from the character name to job and modName in the actor table, then to full names
 * through ResTableFullNameWrapper. PrepareResOfModel and CreateModel3D derive the model and
 * material names the same way, and the remaining methods create and decorate the objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LocalUtils;

public static class ModelWrapper
{
    public static void PrepareResOfBuff(List<string> list)
    {
        IResTable tbl = ResTableContainer.Get("skill_buff_res");
        // Reads the rows keyed "0" through "40" and keeps only the non-empty fxFullName cells.
        for (int i = 0; i < 41; i++)
        {
            string fxFullName = tbl.Get(i.ToString(), "fxFullName");
            if (!string.IsNullOrEmpty(fxFullName))
            {
                list.Add(fxFullName);
            }
        }
    }

    public static void PrepareSpecialRes(List<string> resNames)
    {
        resNames.Add("sh_aim");
        resNames.Add("sh_banyuan");
        resNames.Add("sh_juxing");
        resNames.Add("sh_sanxing90");
        resNames.Add("sh_yuan");
        resNames.Add("sh_zhixian");
        // SpecialFX appends its own names after these fixed ones.
        SpecialFX.AddToList(resNames);
    }

    public static void PrepareResOfSkill(string characterName, List<SkillData> skill, List<string> list)
    {
        IResTable actorTbl = ResTableContainer.Get("actor");
        // The job is looked up once and combined with each skill name to form the skill_res row
        // key.
        string job = actorTbl.Get(characterName, "job");
        for (int i = 0; i < skill.Count; ++i)
        {
            string skillFullName = ResTableFullNameWrapper.GetSkillFullName(job, skill[i].name);

            IResTable skillResTable = ResTableContainer.Get("skill_res");
            List<string> vallist = new List<string>();
            List<string> fieldlist = new List<string>();

            if (skillResTable.GetRowAll(skillFullName, vallist, fieldlist))
            {
                for (int j = 0; j < vallist.Count; ++j)
                {
                    if (!string.IsNullOrEmpty(vallist[j]))
                    {
                        // A field such as actionFullName matches both tests, so the ctionFull
                        // check comes first and sends its value through AjustActionFullName. Other
                        // fields containing FullName are added as they are, and any remaining
                        // fields are skipped.
                        if (fieldlist[j].Contains("ctionFull"))
                        {
                            string actionFullName = ResTableFullNameWrapper.AjustActionFullName(vallist[j]);
                            list.Add(actionFullName);
                        }
                        else if (fieldlist[j].Contains("FullName"))
                        {
                            list.Add(vallist[j]);
                        }
                    }
                }
            }
            else
            {
                // A missing row is only logged, and the loop moves on to the next skill.
                Debug.LogError("no row find with key name " + skillFullName + " in skill_res tbl");
            }
        }
    }

    public static void PrepareResOfModel(string characterName, List<string> list, bool withDefaultState = false)
    {
        IResTable actorTbl = ResTableContainer.Get("actor");
        string job = actorTbl.Get(characterName, "job");
        string modName = actorTbl.Get(characterName, "modName");

        string modFullName = ResTableFullNameWrapper.GetModFullName(job, modName);
        // The model itself comes first, followed by its materials.
        list.Add(modFullName);

        IResTable modTbl = ResTableContainer.Get("actor_mod");
        string[] mats = modTbl.GetRow(modFullName, "allMatFullName", "headMatFullName", "bodyMatFullName");
        // A non-empty allMatFullName means one material for the whole model; otherwise the head
        // and body material cells are added.
        if (!string.IsNullOrEmpty(mats[0]))
        {
            list.Add(mats[0]);
        }
        else
        {
            list.Add(mats[1]);
            list.Add(mats[2]);
        }

        if (withDefaultState)
        {
            // Default-state resources: the job's actions from its state table, then its effects,
            // some of which the character's own actor_res row can replace.
            string[] actionFullNames = ResTableFullNameWrapper.GetResFullNamesFromStateTbl(job, ResType.Action);
            for (int i = 0; i < actionFullNames.Length; i++)
            {
                if (!string.IsNullOrEmpty(actionFullNames[i]))
                {
                    list.Add(actionFullNames[i]);
                }
            }
            string[] fxFullNames = ResTableFullNameWrapper.GetResFullNamesFromStateTbl(job, ResType.Fx);

            IResTable wjResTable = ResTableContainer.Get("actor_res");
            string[] wjFxFullNames = wjResTable.GetRowAll(characterName);
            if (wjFxFullNames != null)
            {
                for (int i = 0; i < fxFullNames.Length; i++)
                {
                    // Effect slots 0, 1, 2 and 16 are replaced by actor_res columns 0 to 3 when
                    // those are non-empty. continue skips the job default for that slot, while
                    // break falls through to it. E.g. slot 16 with a non-empty fourth column adds
                    // that column instead of fxFullNames[16].
                    switch (i)
                    {
                        case 0:
                            if (!string.IsNullOrEmpty(wjFxFullNames[0])) { list.Add(wjFxFullNames[0]); continue; } break;
                        case 1:
                            if (!string.IsNullOrEmpty(wjFxFullNames[1])) { list.Add(wjFxFullNames[1]); continue; } break;
                        case 2:
                            if (!string.IsNullOrEmpty(wjFxFullNames[2])) { list.Add(wjFxFullNames[2]); continue; } break;
                        case 16:
                            if (!string.IsNullOrEmpty(wjFxFullNames[3])) { list.Add(wjFxFullNames[3]); continue; } break;
                    }

                    if (!string.IsNullOrEmpty(fxFullNames[i]))
                    {
                        list.Add(fxFullNames[i]);
                    }
                }
            }
            else
            {
                // Without an actor_res row, every non-empty job default is added.
                for (int i = 0; i < fxFullNames.Length; i++)
                {
                    if (!string.IsNullOrEmpty(fxFullNames[i]))
                    {
                        list.Add(fxFullNames[i]);
                    }
                }
            }
            
            
        }

        // The same two lists are passed to both the sound_state and dub_res lookups; only values
        // whose field name contains FullName are kept.
        List<string> vallist = new List<string>();
        List<string> fieldlist = new List<string>();
        
        IResTable soundTbl = ResTableContainer.Get("sound_state");
        if (soundTbl.GetRowAll(characterName, vallist, fieldlist))
        {
            for (int j = 0; j < vallist.Count; ++j)
            {
                if (!string.IsNullOrEmpty(vallist[j]))
                {
                    if (fieldlist[j].Contains("FullName"))
                    {
                        list.Add(vallist[j]);
                    }
                }
            }
        }

        IResTable dubTbl = ResTableContainer.Get("dub_res");
        if (dubTbl.GetRowAll(characterName, vallist, fieldlist))
        {
            for (int j = 0; j < vallist.Count; ++j)
            {
                if (!string.IsNullOrEmpty(vallist[j]))
                {
                    if (fieldlist[j].Contains("FullName"))
                    {
                        list.Add(vallist[j]);
                    }
                }
            }
        }
    }

    public static void PrepareResOfFxOfModel(string characterName, int star, List<string> list)
    {
        IResTable fxtbl = ResTableContainer.Get("wujiangfx");

        // The row key is the character name, an underscore and the star, e.g. star 3 gives the
        // name followed by "_3".
        string[] wepFullNames = fxtbl.GetRowAll(characterName + "_" + star);
        if (wepFullNames != null)
        {
            // Walks the columns from last to first, so names are appended in reverse column order
            // and empty cells are skipped.
            for (int i = wepFullNames.Length - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(wepFullNames[i]))
                {
                    list.Add(wepFullNames[i]);
                }
            }
        }
    }

    public static void PrepareResOfEquip(string equipFullName, List<string> list)
    {
        IResTable wepTbl = ResTableContainer.Get("equip_mod");

        List<string> vallist = new List<string>();
        List<string> fieldlist = new List<string>();
        if (wepTbl.GetRowAll(equipFullName, vallist, fieldlist))
        {
            // Also in reverse order; only fields whose name contains "Name" are considered.
            for (int i = vallist.Count - 1; i >= 0; i--)
            {
                if (fieldlist[i].Contains("Name"))
                {
                    if (!string.IsNullOrEmpty(vallist[i]))
                    {
                        list.Add(vallist[i]);
                    }
                }
            }
        }
    }


    public static GameObject CreateModel3D(string characterName, Soldier.CampType camp = Soldier.CampType.A)
    {
        IResTable actorTbl = ResTableContainer.Get("actor");
        string job = actorTbl.Get(characterName, "job");
        string modName = actorTbl.Get(characterName, "modName");

        string modFullName = ResTableFullNameWrapper.GetModFullName(job, modName);        
        // The same modFullName that PrepareResOfModel puts first in its list.
        UnityEngine.Object obj = SingletonBehaviour<ObjectCache>.instance.CreateObject(modFullName, true);
        GameObject gb = obj as GameObject;

        IResTable modTbl = ResTableContainer.Get("actor_mod");
        string[] mats = modTbl.GetRow(modFullName, "allMatFullName", "headMatFullName", "bodyMatFullName");
        if (!string.IsNullOrEmpty(mats[0]))
        {
            // A whole model is one child whose name contains "_all". It is moved to the camp's
            // body layer and gets the shared material.
            Transform allPart = Utils.Find(gb.transform, (name) => { return name.Contains("_all"); });
            allPart.gameObject.layer = LayerManager.GetBodyLayer(camp);
            MatBinder allMatBinder = MatBinder.Decorate(allPart.gameObject, mats[0]);
        }
        else
        {
            // A split model uses a head child and a body child; each gets the camp layer and its
            // own shared material.
            Transform headPart = Utils.Find(gb.transform, (name) => { return name.Contains("_head"); });
            Transform bodyPart = Utils.Find(gb.transform, (name) => { return name.Contains("_body"); });
            headPart.gameObject.layer = LayerManager.GetBodyLayer(camp);
            bodyPart.gameObject.layer = LayerManager.GetBodyLayer(camp);
            MatBinder headMatBinder = MatBinder.Decorate(headPart.gameObject, mats[1]);
            MatBinder bodyMatBinder = MatBinder.Decorate(bodyPart.gameObject, mats[2]);
        }
        return gb;
    }

    public static AnimationBehaviour BindAni(GameObject gb, int id, string actionName, float fadeLength = 0.1f)
    {
        // All ids of a model go on one behaviour, so the one returned plays any of them.
        AnimationBehaviour ab = gb.GetComponent<AnimationBehaviour>() ?? AnimationBehaviour.Decorate<AnimationBehaviour>(gb);
        // Unlike BindState, no effect name is passed, so only the action is bound to the id.
        ab.Bind(id, actionName, fadeLength, null);
        return ab;
    }

    public static AnimationBehaviour BindState(GameObject gb, int id, string characterName, string stateName, float fadeLength = 0.1f)
    {
        IResTable actorTbl = ResTableContainer.Get("actor");
        string job = actorTbl.Get(characterName, "job");

        // Both names come from the job's state table for stateName, so the id is bound to the
        // action and the effect together.
        string actionFullName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Action);
        string fxFullName = ResTableFullNameWrapper.GetResFullNameFromStateTbl(job, stateName, ResType.Fx);

        // All ids of a model go on one behaviour, so the one returned plays any of them.
        AnimationBehaviour ab = gb.GetComponent<AnimationBehaviour>() ?? AnimationBehaviour.Decorate<AnimationBehaviour>(gb);
        ab.Bind(id, actionFullName, fadeLength, fxFullName);
        return ab;
    }

    public static WeaponBinder EquipWeapon(GameObject gb, string wepFullName, bool isRightHand)
    {
        // isRightHand picks the descendant named PropR, otherwise PropL; this overload always uses
        // camp A.
        Transform prop = !isRightHand ? Utils.Find(gb.transform, "PropL") : Utils.Find(gb.transform, "PropR");
        return WeaponBinder.Decorate(prop.gameObject, wepFullName, Soldier.CampType.A);
    }


    public static WeaponBinder EquipWeapon(GameObject gb, WeaponData wepData, bool isRightHand,
                                            Soldier.CampType camp = Soldier.CampType.A, bool withColldier = true)
    {
        Transform prop = !isRightHand ? Utils.Find(gb.transform, "PropL") : Utils.Find(gb.transform, "PropR");
        WeaponBinder wepBinder = WeaponBinder.Decorate(prop.gameObject, wepData, camp, withColldier);

        IResTable wepTbl = ResTableContainer.Get("equip_mod");
        // Each scale axis comes from equip_mod for the weapon name, with 1.0 passed to
        // Utils.TryParse as the fallback.
        float scaleX = Utils.TryParse(wepTbl.Get(wepData.weaponName, "scaleX"), 1.0f);
        float scaleY = Utils.TryParse(wepTbl.Get(wepData.weaponName, "scaleY"), 1.0f);
        float scaleZ = Utils.TryParse(wepTbl.Get(wepData.weaponName, "scaleZ"), 1.0f);

        wepBinder.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
        string fxFullName = wepTbl.Get(wepData.weaponName, "fxName");
        if (!string.IsNullOrEmpty(fxFullName))
        {
            // The effect is created only when fxName is set, and the weapon's transform is passed
            // to it.
            SingletonBehaviour<FXManager>.instance.Create(fxFullName, wepBinder.transform);
        }

        return wepBinder;
    }

}
