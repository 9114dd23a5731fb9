/*
 * Plain window settings record; the constructor ensures backShowWindows starts empty, not null.
 */
using UnityEngine;

using System.Collections.Generic;

public class WindowRecord
{
    public string windowName;
    public int depthOffset;
    public bool before3D;
    public List<string> backShowWindows;
    public WindowRecord()
    {
        backShowWindows = new List<string>();
    }
}
