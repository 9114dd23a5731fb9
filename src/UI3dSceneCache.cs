/*
 * Persistent singleton exposing GameObjects in a public string-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI3dSceneCache : SingletonBehaviour<UI3dSceneCache>
{
    public Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();
}
