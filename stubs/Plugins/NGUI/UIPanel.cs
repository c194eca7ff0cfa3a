// Stand-in for NGUI's UIPanel, UIRoot and UIAnchor: clip regions, the root's scale and anchoring, without drawing.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public delegate void OnClippingMoved(UIPanel panel);

    /// <summary>Called whenever the clip offset changes, e.g. as a scroll view moves.</summary>
    public OnClippingMoved onClipMove;

    public bool useSortingOrder = false;
    public int sortingOrder = 0;
    public string sortingLayerName;

    [SerializeField] int mDepth = 0;
    [SerializeField] float mAlpha = 1f;
    // Centre x, y and size z, w in the panel's space; a zero size means the panel is not clipped.
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset.x == value.x && mClipOffset.y == value.y) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    internal bool isClipped { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

    /// <summary>The visible region in the panel's space: centre x, y (the clip offset included) and size z, w.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            if (isClipped) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
            // An unclipped panel sees the whole screen, centred on its root.
            UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
            Vector3 centre = root != null ? transform.InverseTransformPoint(root.transform.position) : Vector3.zero;
            return new Vector4(centre.x, centre.y, size.x, size.y);
        }
    }

    /// <summary>The clip size, or the screen's size in UI units when the panel is not clipped.</summary>
    public Vector2 GetViewSize()
    {
        if (isClipped) return new Vector2(mClipRange.z, mClipRange.w);
        UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
        float h = root != null ? root.activeHeight : Screen.height;
        return new Vector2(h * Screen.width / Screen.height, h);
    }

    /// <summary>Corners of the visible region in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)),
                t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y0, 0f))
            };
        }
    }

    /// <summary>Moves the target so that its widgets lie inside the visible region (or as much of them as fits).</summary>
    public void ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Vector3 min, max;
        if (!NGUIMath.CalculateRelativeWidgetBounds(transform, target, out min, out max)) return;
        Vector3 offset = NGUIMath.ConstrainOffset(min, max, finalClipRegion);
        if (offset.x == 0f && offset.y == 0f) return;
        Vector3 world = transform.TransformPoint(offset) - transform.TransformPoint(Vector3.zero);
        target.position += world;
    }
}

/// <summary>The root of a UI: scales itself so that one unit of its space is one pixel of a screen manualHeight pixels tall.</summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    public int activeHeight { get { return manualHeight; } }

    void Start() { UpdateScale(); }

    void Update() { UpdateScale(); }

    void UpdateScale()
    {
        float s = 2f / activeHeight;
        Vector3 ls = transform.localScale;
        if (ls.x != s || ls.y != s || ls.z != s) transform.localScale = new Vector3(s, s, s);
    }
}

/// <summary>Places its object at a side of a container widget or panel, or of the screen.</summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public GameObject container = null;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    bool mStarted = false;

    void Start()
    {
        mStarted = true;
        Update();
    }

    public void ScreenSizeChanged()
    {
        if (mStarted && runOnlyOnce) Update();
    }

    void Update()
    {
        Vector3[] corners = ContainerCorners();
        if (corners == null) return;
        Vector3 bl = corners[0], tr = corners[2];
        float fx = (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) ? 0f
            : (side == Side.TopRight || side == Side.Right || side == Side.BottomRight) ? 1f : 0.5f;
        float fy = (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) ? 0f
            : (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) ? 1f : 0.5f;
        Vector3 size = tr - bl;
        Vector3 pos = new Vector3(bl.x + size.x * (fx + relativeOffset.x), bl.y + size.y * (fy + relativeOffset.y), transform.position.z);
        Transform parent = transform.parent;
        if (parent != null)
        {
            Vector3 local = parent.InverseTransformPoint(pos);
            local.x = Mathf.Round(local.x + pixelOffset.x);
            local.y = Mathf.Round(local.y + pixelOffset.y);
            local.z = transform.localPosition.z;
            transform.localPosition = local;
        }
        else
        {
            transform.position = pos;
        }
        if (runOnlyOnce) enabled = false;
    }

    Vector3[] ContainerCorners()
    {
        if (container != null)
        {
            UIWidget w = NGUITools.Get<UIWidget>(container.transform);
            if (w != null) return w.worldCorners;
            UIPanel p = NGUITools.Get<UIPanel>(container.transform);
            if (p != null) return p.worldCorners;
        }
        UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
        if (root == null) return null;
        Transform rt = root.transform;
        float h = root.activeHeight * 0.5f, w2 = h * Screen.width / Screen.height;
        return new Vector3[] { rt.TransformPoint(new Vector3(-w2, -h, 0f)), rt.TransformPoint(new Vector3(-w2, h, 0f)), rt.TransformPoint(new Vector3(w2, h, 0f)), rt.TransformPoint(new Vector3(w2, -h, 0f)) };
    }
}
