using UnityEngine;

/// <summary>
/// Message codes; each value must stay unique.
/// </summary>
public class SysMsgDef : MonoBehaviour
{
    // base
    public const int Notify_Base = 0;

    // when font's atlas be changed
    public const int Notify_FontTextureChanged = 1;

	public const int Notify_SessionExpired = 2;

    public const int Notify_Battle_Recyle = 3;
}
