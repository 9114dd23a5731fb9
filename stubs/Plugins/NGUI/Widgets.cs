// Plain stand-in for NGUI (Tasharen Entertainment's UI library): the widgets. A widget is a rectangle of width x
// height around its transform, placed by its pivot; a label measures its text (one font size per full-width
// character, half for ASCII) so width and height follow the text as NGUI's resize modes do. Nothing is drawn.
using System;
using System.Text;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: the offset in pixels from the target's side.</summary>
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public int depth;
    public Pivot pivot = Pivot.Center;
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    /// <summary>Share of the size left of / below the transform: (0,0) bottom left, (1,1) top right.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
            Transform t = transform;
            return new Vector3[] {
                t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
        }
    }

    /// <summary>Without source art the size stays as the prefab set it.</summary>
    public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Effect { None, Shadow, Outline }

    public int fontSize = 20;
    /// <summary>Fits the text unless the prefab says otherwise: callers read width right after setting text.</summary>
    public Overflow overflowMethod = Overflow.ResizeFreely;
    public Effect effectStyle;
    public Color effectColor = new Color(0f, 0f, 0f);
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] string textValue = "";

    public string text
    {
        get { return textValue; }
        set
        {
            textValue = value ?? "";
            Measure();
        }
    }

    /// <summary>ResizeFreely fits the box to the text; ResizeHeight wraps at the width and fits the height.</summary>
    void Measure()
    {
        string[] lines = StripTags(textValue).Split('\n');
        if (overflowMethod == Overflow.ResizeFreely)
        {
            int w = 0;
            foreach (string line in lines) w = Math.Max(w, LineWidth(line));
            width = w;
            height = lines.Length * fontSize;
        }
        else if (overflowMethod == Overflow.ResizeHeight)
        {
            int rows = 0;
            foreach (string line in lines) rows += Math.Max(1, (LineWidth(line) + width - 1) / Math.Max(1, width));
            height = rows * fontSize;
        }
    }

    int LineWidth(string line)
    {
        int w = 0;
        foreach (char c in line) w += c < 128 ? fontSize / 2 : fontSize;
        return w;
    }

    /// <summary>NGUI's colour and style tags ([ff0000], [-], [b], …) take no room.</summary>
    static string StripTags(string s)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            int close = s[i] == '[' ? s.IndexOf(']', i) : -1;
            if (close > i && close - i <= 9) { i = close; continue; }
            sb.Append(s[i]);
        }
        return sb.ToString();
    }
}

public class UIAtlas : MonoBehaviour
{
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
    float mFillAmount = 1f;
    /// <summary>As in NGUI, the fill is kept within 0..1.</summary>
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
