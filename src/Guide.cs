using System.Collections.Generic;

/// <summary>
/// One tutorial: its steps from table "guide_&lt;index&gt;", in step order, and its state.
/// </summary>
public class Guide
{

    public int index;

    public List<GuideItem> steps = new List<GuideItem>();

    public bool isFinished;

    public bool isUnlocked;

    public int unlockLevel;

    public int unlockLevelId;

}

/// <summary>
/// One step of a tutorial, as table "guide_&lt;index&gt;" gives it.
/// </summary>
public class GuideItem
{

    public int step;

    public string windowName;  // 所在窗口

    public string objName;  // 提示的对象

    public string hintCond;

    public string hint;  // 提示文字

    public int returnStep;

    public int count;

    public bool pause;

    public int sub;

    public Guide parent;

    public string dialogName;

    public bool skipReset;

    public bool finished;

    public bool dialoged;

}
