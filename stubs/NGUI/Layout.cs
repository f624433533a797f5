// Stand-in for NGUI's layout and scrolling (UIRoot, UIPanel, UIScrollView, UIViewport, SpringPanel, UIGrid, UITable, UICenterOnChild):
// they keep and compute positions and clip offsets; nothing is drawn or clipped.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Pixel-perfect, as NGUI's: scales itself by 2 / screen height, so that one unit of the UI below it is one
/// screen pixel seen through a UI camera of orthographic size 1.</summary>
public class UIRoot : MonoBehaviour
{
    void Awake()
    {
        float s = 2f / int.Parse(Settings.Get("UNITY_SCREEN_HEIGHT", "720"));
        transform.localScale = new Vector3(s, s, s);
    }
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    Vector2 mClipOffset;
    /// <summary>Clip region: centre (x, y) and size (z, w), in the panel's local space.</summary>
    Vector4 mClipRange;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>Bottom-left, top-left, top-right, bottom-right of the clip region, in world space.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            float x0 = mClipOffset.x + mClipRange.x - mClipRange.z * 0.5f, x1 = x0 + mClipRange.z;
            float y0 = mClipOffset.y + mClipRange.y - mClipRange.w * 0.5f, y1 = y0 + mClipRange.w;
            Transform t = cachedTransform;
            return new[] { t.TransformPoint(new Vector3(x0, y0)), t.TransformPoint(new Vector3(x0, y1)),
                t.TransformPoint(new Vector3(x1, y1)), t.TransformPoint(new Vector3(x1, y0)) };
        }
    }
}

/// <summary>Dragging moves the panel's transform one way and its clip offset the other; here only code moves it.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;
    Vector3 startPosition;
    Vector2 startClipOffset;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    void Awake()
    {
        startPosition = transform.localPosition;
        startClipOffset = panel.clipOffset;
    }

    /// <summary>Scrolls back to where the content started.</summary>
    public void ResetPosition()
    {
        transform.localPosition = startPosition;
        panel.clipOffset = startClipOffset;
    }

    internal void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        panel.clipOffset -= new Vector2(relative.x, relative.y);
    }
}

/// <summary>NGUI fits the camera's viewport between two corner transforms each frame; nothing is drawn, so it keeps them.</summary>
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
}

/// <summary>NGUI's spring that eases a scroll view to a target; moves here are immediate, so it only exists to be found and switched off.</summary>
public class SpringPanel : MonoBehaviour
{
}

/// <summary>Lays its active children out in cells of a fixed size.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Cells per row (or column); 0 means one line.</summary>
    public int maxPerLine;

    void Start() { Reposition(); }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int line = maxPerLine > 0 ? i / maxPerLine : 0, cell = maxPerLine > 0 ? i % maxPerLine : i;
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cell * cellWidth, -line * cellHeight, z)
                : new Vector3(line * cellWidth, -cell * cellHeight, z);
            i++;
        }
    }
}

/// <summary>Lays its active children out in rows of `columns` (0: one row), each column as wide and each row as tall
/// as its largest child widget.</summary>
public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow;

    void Start() { Reposition(); }

    void LateUpdate()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public virtual void Reposition()
    {
        var children = new List<Transform>();
        foreach (Transform child in transform) if (child.gameObject.activeSelf) children.Add(child);
        int perRow = columns > 0 ? columns : Mathf.Max(1, children.Count);
        var widths = new float[perRow];
        var heights = new float[(children.Count + perRow - 1) / perRow];
        for (int i = 0; i < children.Count; i++)
        {
            UIWidget w = children[i].GetComponent<UIWidget>();
            if (w == null) continue;
            widths[i % perRow] = Mathf.Max(widths[i % perRow], w.width);
            heights[i / perRow] = Mathf.Max(heights[i / perRow], w.height);
        }
        float y = 0f;
        for (int row = 0; row < heights.Length; row++)
        {
            float x = 0f;
            for (int col = 0; col < perRow && row * perRow + col < children.Count; col++)
            {
                Transform t = children[row * perRow + col];
                t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
                x += widths[col] + padding.x * 2f;
            }
            y -= heights[row] + padding.y * 2f;
        }
    }
}

/// <summary>Moves the scroll view it sits in so that a child is at the centre of the panel.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }

    void OnEnable() { Recenter(); }

    /// <summary>Centers on the active child nearest the scroll view's middle (the first, when none is nearer).</summary>
    public void Recenter()
    {
        UIScrollView view = GetComponentInParent<UIScrollView>();
        Vector3 middle = view != null ? (view.panel.worldCorners[0] + view.panel.worldCorners[2]) * 0.5f : transform.position;
        Transform nearest = null;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeInHierarchy && (nearest == null || (child.position - middle).sqrMagnitude < (nearest.position - middle).sqrMagnitude)) nearest = child;
        }
        if (nearest != null) CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        centeredObject = target != null ? target.gameObject : null;
        UIScrollView view = GetComponentInParent<UIScrollView>();
        if (target == null || view == null) return;
        Vector3[] corners = view.panel.worldCorners;
        Transform panelTrans = view.transform;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
        if (!view.canMoveHorizontally) offset.x = 0f;
        if (!view.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        view.MoveRelative(-offset);
    }
}
