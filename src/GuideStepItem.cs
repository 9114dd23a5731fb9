using System;
using UnityEngine;

/// <summary>
/// Plain data holder with no logic; fields start null or false.
/// </summary>
public class GuideStepItem
{

    public GameObject clickObj;  // 引导按钮

    public Action onClick;  //  点击回调

    public bool finished;// 是否完成

}
