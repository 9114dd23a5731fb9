// Plain stand-in for the device's screen and touch: the screen is the active UI as text (each visible object under a
// root with its label text, sprite name, input value, and whether it takes clicks); a touch is NGUI's click (or a
// swipe) on an object named by its path. The Player's command loop and the tests use the same calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Device
{
    /// <summary>What a camera draws: active objects on a layer some enabled camera culls in.</summary>
    static bool Visible(GameObject go)
    {
        foreach (Camera c in (Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
            if (c.enabled && (c.cullingMask & (1 << go.layer)) != 0) return true;
        return false;
    }

    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in Engine.Roots()) Dump(root, sb);
        return sb.ToString();
    }

    static void Dump(GameObject go, StringBuilder sb)
    {
        if (!go.activeInHierarchy) return;
        List<string> parts = new List<string>();
        UILabel label = go.GetComponent<UILabel>();
        if (label != null && label.enabled && !string.IsNullOrEmpty(label.text)) parts.Add("label=\"" + label.text + "\"");
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) parts.Add("sprite=" + sprite.spriteName);
        UIInput input = go.GetComponent<UIInput>();
        if (input != null) parts.Add("input=\"" + input.value + "\"");
        if (UICamera.IsClickable(go)) parts.Add("[click]");
        if (parts.Count > 0 && Visible(go)) sb.Append(Path(go)).Append("  ").Append(string.Join(" ", parts)).Append('\n');
        for (int i = 0; i < go.transform.childCount; i++) Dump(go.transform.GetChild(i).gameObject, sb);
    }

    static string Path(GameObject go)
    {
        return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }

    /// <summary>
    /// An active object by its full path, the end of its path, or its name when that is unique; "path#n" is the n-th
    /// of several such objects, in the order `screen` lists them (the rows of a list).
    /// </summary>
    public static GameObject Find(string path)
    {
        int n, hash = path.LastIndexOf('#');
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash); else n = 0;
        List<GameObject> found = new List<GameObject>();
        foreach (GameObject root in Engine.Roots()) Collect(root, path, found);
        if (n > 0) return n <= found.Count ? found[n - 1] : null;
        return found.Count == 1 ? found[0] : null;
    }

    static void Collect(GameObject go, string path, List<GameObject> found)
    {
        if (!go.activeInHierarchy) return;
        string p = Path(go);
        if (p == path || p.EndsWith("/" + path)) found.Add(go);
        for (int i = 0; i < go.transform.childCount; i++) Collect(go.transform.GetChild(i).gameObject, path, found);
    }

    /// <summary>A touch on the object, as NGUI's UICamera delivers it; false when it takes no clicks.</summary>
    public static bool Click(string path)
    {
        GameObject go = Find(path);
        return go != null && UICamera.Click(go);
    }

    /// <summary>A swipe on the object by dx, dy pixels.</summary>
    public static bool Drag(string path, float dx, float dy)
    {
        GameObject go = Find(path);
        return go != null && UICamera.Drag(go, new Vector2(dx, dy));
    }

    /// <summary>Types text into the object's UIInput.</summary>
    public static bool Input(string path, string text)
    {
        GameObject go = Find(path);
        UIInput input = go == null ? null : go.GetComponent<UIInput>();
        if (input == null) return false;
        input.value = text;
        return true;
    }

    /// <summary>Reads commands one a line until quit: screen, click path, drag path dx dy, input path text, wait seconds.</summary>
    public static void Run(TextReader commands, TextWriter output)
    {
        string line;
        // The game may quit itself (Application.Quit, e.g. the SDK's quit confirmed).
        while (!Application.quitRequested && (line = commands.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "quit": return;
                case "screen": output.Write(Screen()); break;
                case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": output.WriteLine(Click(arg) ? "clicked " + arg : "no clickable object " + arg); break;
                case "drag":
                    string[] pathDelta = arg.Split(' ');
                    bool dragged = pathDelta.Length == 3 && Drag(pathDelta[0], float.Parse(pathDelta[1], CultureInfo.InvariantCulture), float.Parse(pathDelta[2], CultureInfo.InvariantCulture));
                    output.WriteLine(dragged ? "dragged " + pathDelta[0] : "no draggable object " + arg);
                    break;
                case "input":
                    string[] pathText = arg.Split(new[] { ' ' }, 2);
                    output.WriteLine(Input(pathText[0], pathText.Length > 1 ? pathText[1] : "") ? "typed into " + pathText[0] : "no input " + pathText[0]);
                    break;
                default: output.WriteLine("commands: screen | click <path> | drag <path> <dx> <dy> | input <path> <text> | wait <seconds> | quit"); break;
            }
            output.Flush();
        }
    }
}
