/*
 * Static hooks that let window code call back into the UI layer by GameObject; each is null until
 * assigned, and UIManager.doEnable calls Reshow directly.
 */
using UnityEngine;

public class UIDelegate
{
    public static System.Action<GameObject>  MarkChanged;

    public static System.Action<GameObject>  CreatePanel;

    public static System.Action<GameObject>  MarkPanelChanged;

    public static System.Action<GameObject>  Invalidate;

    public static System.Action<GameObject>  Update;

    public static System.Action<GameObject>  LateUpdate;

    public static System.Action<GameObject>  ResetAnchor;

    public static System.Action<GameObject> Reshow;

    public static System.Action              RebuildMesh;

    public static System.Func<GameObject, int> CalcDepthOffset;
    
    public static System.Action<GameObject, int> ResetPanelDepth;
}
