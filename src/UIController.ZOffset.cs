using UnityEngine;

public partial class UIController
{
    /// <summary>
    /// 窗口所在的 z，新窗口放在它前面一格
    /// </summary>
    float CalcZOffset(Transform t)
    {
        return t.localPosition.z;
    }
}
