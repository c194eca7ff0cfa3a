// Stand-in for NGUI's widgets (UIWidget, UISprite, UITexture, UILabel) and the atlas/font assets they name: state only, nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha { get { return mColor.a; } set { mColor.a = value; } }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    public int width { get { return mWidth; } set { mWidth = value; } }

    public int height { get { return mHeight; } set { mHeight = value; } }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public virtual Texture mainTexture { get { return null; } set { } }

    /// <summary>The widget's rectangle in its own space, from its size and pivot: left, bottom, right, top.</summary>
    internal Vector4 localRect
    {
        get
        {
            Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
            float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 r = localRect;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(r.x, r.y, 0f)),
                t.TransformPoint(new Vector3(r.x, r.w, 0f)),
                t.TransformPoint(new Vector3(r.z, r.w, 0f)),
                t.TransformPoint(new Vector3(r.z, r.y, 0f))
            };
        }
    }

    /// <summary>Sizes the widget to its texture's pixels where it has one.</summary>
    public virtual void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex != null)
        {
            width = tex.width;
            height = tex.height;
        }
    }
}

public class UISprite : UIWidget
{
    // Atlases and fonts are assets that the widget refers to, not objects under it.
    [HideInInspector] [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] float mFillAmount = 1f;
    [SerializeField] bool mInvert = false;
    [SerializeField] bool mGray = false;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

    public bool invert { get { return mInvert; } set { mInvert = value; } }

    /// <summary>Draws the sprite in grey or in its colours (the game's own addition, kept as state).</summary>
    public void GrayScale(bool gray) { mGray = gray; }

    // The atlas's sprite sizes are not known here, so the sprite keeps its size.
    public override void MakePixelPerfect() { }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] int mSpacingX = 0;
    [HideInInspector] [SerializeField] UIFont mFont;
    [SerializeField] Font mTrueTypeFont;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

    /// <summary>The size the text is printed at; text is not measured here, so it is the set size.</summary>
    public int finalFontSize { get { return mFontSize; } }

    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }

    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

    public int spacingX { get { return mSpacingX; } set { mSpacingX = value; } }

    public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }

    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
}

/// <summary>A sprite atlas asset; its texture and sprite rectangles are art and not kept here.</summary>
public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
