/*
 * Recursive helpers over a Transform tree. All walks are depth-first and pre-order: a node is
 * handled before its children, which go in child-index order. The bool Traverse stops the whole
 * walk as soon as visit returns true, and Find builds on it by storing the first name match in a
 * closure. Recursion goes one call deeper per level.
 */
using System;

namespace LocalUtils
{
  /// <summary>
  /// The part of Utils that walks a Transform hierarchy.
  /// </summary>
  public static partial class Utils
  {
    /// <summary>
    /// 设置对象及其所有子对象的层
    /// </summary>
    public static void SetLayer (this UnityEngine.GameObject go, int layer)
    {
      go.layer = layer;
      for (int i=0;i<go.transform.childCount;++i)
        SetLayer(go.transform.GetChild(i).gameObject, layer);
    }

    /// <summary>
    /// 先序遍历 root 及其所有子对象
    /// </summary>
    public static void Traverse (UnityEngine.Transform root, Action<UnityEngine.Transform> visit)
    {
      visit(root);
      for (int i=0;i<root.childCount;++i)
        Traverse(root.GetChild(i), visit);
    }

    /// <summary>
    /// 先序遍历，visit 返回 true 时停止；返回是否停止过
    /// </summary>
    public static bool Traverse (UnityEngine.Transform root, Func<UnityEngine.Transform, bool> visit)
    {
      // A true from any descendant propagates up through every caller, so no later sibling is
      // visited.
      if (visit(root))
        return true;
      for (int i=0;i<root.childCount;++i)
        if (Traverse(root.GetChild(i), visit))
          return true;
      return false;
    }

    /// <summary>
    /// 先序遍历中第一个名字满足 match 的对象，没有则为 null
    /// </summary>
    public static UnityEngine.Transform Find (UnityEngine.Transform root, Func<string, bool> match)
    {
      UnityEngine.Transform found = null;
      Traverse(root, (t) => {
        if (!match(t.name))
          return false;
        found = t;
        return true;
      });
      return found;
    }

    private static void DoSetActive (UnityEngine.GameObject gb, bool active)
    {
      gb.SetActive(active);
    }

    private static void DoPrintTransform (UnityEngine.Transform root, ref string str, int depth)
    {
      // Each level indents by two more spaces, so a root with one child A appends "root\n  A\n".
      str += new string(' ', depth * 2) + root.name + "\n";
      for (int i=0;i<root.childCount;++i)
        DoPrintTransform(root.GetChild(i), ref str, depth + 1);
    }

    public static bool IsNan (float f)
    {
      return float.IsNaN(f);
    }

    /// <summary>
    /// 同 ToVec2
    /// </summary>
    public static UnityEngine.Vector2 x_2d (this UnityEngine.Vector3 v)
    {
      return ToVec2(v);
    }
  }
}
