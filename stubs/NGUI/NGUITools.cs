// Stand-in for NGUI's helpers NGUITools (children, widget colliders) and NGUIText (colour codes).
using System.Globalization;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child at the parent's origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject("GameObject");
        if (parent != null) Attach(go, parent);
        return go;
    }

    /// <summary>A copy of the prefab as a child at the parent's origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform, false) : Object.Instantiate(prefab);
        if (parent != null) Attach(go, parent);
        return go;
    }

    /// <summary>Sizes the box to the widget on its object (with nothing drawn, other objects' bounds are not known).</summary>
    public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive)
    {
        UIWidget w = box.GetComponent<UIWidget>();
        if (w != null) box.size = new Vector3(w.width, w.height, 0f);
    }

    static void Attach(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
}

public static class NGUIText
{
    /// <summary>The colour written as six hex digits (RRGGBB) at `offset`.</summary>
    public static Color ParseColor24(string text, int offset)
    {
        int rgb = int.Parse(text.Substring(offset, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f);
    }
}
