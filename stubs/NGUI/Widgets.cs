// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UIBasicSprite, UISprite, UITexture) and UIAtlas:
// they keep their state (text, color, sprite, size, depth, alpha); nothing is drawn.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
    public Transform cachedTransform { get { return transform; } }
    /// <summary>Anchors follow other rects' drawn bounds; with nothing drawn there is nothing to follow.</summary>
    public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
    protected Color mColor = Color.white;
    protected int mWidth = 100;
    protected int mHeight = 100;
    protected int mDepth;
    public bool autoResizeBoxCollider;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    public void SetDimensions(int w, int h) { mWidth = w; mHeight = h; }

    /// <summary>A widget draws with its material's texture; none is made here. Only UITexture lets it be set.</summary>
    public virtual Texture mainTexture
    {
        get { return null; }
        set { throw new InvalidOperationException(GetType() + " has no mainTexture setter"); }
    }

    /// <summary>Snaps the widget to whole pixels; a textured widget also takes its texture's size.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
    }
}

public class UILabel : UIWidget
{
    string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public abstract class UIBasicSprite : UIWidget
{
    protected float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    UIAtlas mAtlas;
    string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}

public class UITexture : UIBasicSprite
{
    Texture mTexture;

    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    /// <summary>Takes the texture's size.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mTexture == null) return;
        mWidth = mTexture.width;
        mHeight = mTexture.height;
    }
}

public class UIAtlas : MonoBehaviour
{
}
