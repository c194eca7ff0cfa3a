// Stand-in for NGUI's scroll views: UIScrollView (moving its panel's content), UIDragScrollView, SpringPanel and SpringPosition.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public Vector3 currentMomentum = Vector3.zero;

    /// <summary>Called when the player lets go of the content after dragging it.</summary>
    public OnDragNotification onDragFinished;

    /// <summary>Called when the content comes to rest after a drag.</summary>
    public OnDragNotification onStoppedMoving;

    protected bool mCalculatedBounds = false;
    Vector3 mBoundsMin, mBoundsMax;
    UIPanel mPanel;
    bool mPressed = false;
    bool mDragged = false;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    /// <summary>The box around the content's widgets in the scroll view's own space.</summary>
    public Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out mBoundsMin, out mBoundsMax);
            }
            Bounds b = new Bounds();
            b.SetMinMax(mBoundsMin, mBoundsMax);
            return b;
        }
    }

    public bool canMoveHorizontally
    {
        get
        {
            return (movement == Movement.Horizontal || movement == Movement.Unrestricted)
                && panel != null && bounds.size.x > panel.finalClipRegion.z;
        }
    }

    public bool canMoveVertically
    {
        get
        {
            return (movement == Movement.Vertical || movement == Movement.Unrestricted)
                && panel != null && bounds.size.y > panel.finalClipRegion.w;
        }
    }

    /// <summary>Moves the content by the offset in the scroll view's parent space; the clip region follows the other way.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
    }

    /// <summary>Stops the spring that is pulling the content back inside the panel.</summary>
    public void DisableSpring()
    {
        SpringPanel sp = NGUITools.Get<SpringPanel>(this);
        if (sp != null) sp.enabled = false;
    }

    /// <summary>Shows the part of the content at the fractions x (0 left, 1 right) and y (0 top, 1 bottom).
    /// With updateScrollbars only the clip region is placed, else the content is moved to match it.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (panel == null) return;
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
        float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
        bool moveX = canMoveHorizontally, moveY = canMoveVertically;
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (moveX) pos.x += clip.x - ox;
            if (moveY) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (moveX) clip.x = ox;
        if (moveY) clip.y = oy;
        Vector4 cr = panel.baseClipRegion;
        panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
    }

    /// <summary>Shows the content from the side that contentPivot names.</summary>
    public void ResetPosition()
    {
        mCalculatedBounds = false;
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
        SetDragAmount(pv.x, 1f - pv.y, true);
    }

    /// <summary>Pulls the content back inside the panel's visible region; false when it already is.</summary>
    public bool RestrictWithinBounds()
    {
        if (panel == null) return false;
        Bounds b = bounds;
        Vector3 offset = NGUIMath.ConstrainOffset(b.min, b.max, panel.finalClipRegion);
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        if (offset.sqrMagnitude < 0.1f) return false;
        MoveRelative(offset);
        return true;
    }

    /// <summary>A press on the content (from UIDragScrollView); letting go ends the drag.</summary>
    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        mCalculatedBounds = false;
        mPressed = pressed;
        if (pressed)
        {
            mDragged = false;
            currentMomentum = Vector3.zero;
            DisableSpring();
            return;
        }
        if (mDragged) RestrictWithinBounds();
        if (mDragged && onDragFinished != null) onDragFinished();
        if (mDragged && onStoppedMoving != null) onStoppedMoving();
        mDragged = false;
    }

    /// <summary>Drags the content by a screen delta in pixels (from UIDragScrollView).</summary>
    public void Drag(Vector2 delta)
    {
        if (!mPressed || !enabled || !gameObject.activeInHierarchy) return;
        mDragged = true;
        Vector3 offset = UICamera.ScreenDeltaToLocal(transform.parent, delta);
        if (movement == Movement.Horizontal) offset.y = 0f;
        else if (movement == Movement.Vertical) offset.x = 0f;
        offset.z = 0f;
        MoveRelative(offset);
    }
}

/// <summary>Passes presses and drags on its object to the scroll view that holds it.</summary>
public class UIDragScrollView : MonoBehaviour
{
    UIScrollView mScroll;

    UIScrollView FindScrollView()
    {
        if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(transform);
        return mScroll;
    }

    void OnPress(bool pressed)
    {
        UIScrollView sv = FindScrollView();
        if (sv != null && enabled) sv.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        UIScrollView sv = FindScrollView();
        if (sv != null && enabled) sv.Drag(delta);
    }
}

/// <summary>Eases a scroll view's panel to a target position.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        UIScrollView sv = NGUITools.Get<UIScrollView>(this);
        if (sv != null) sv.MoveRelative(after - before);
        else transform.localPosition = after;
    }
}

/// <summary>Eases an object to a local position and calls onFinished when it gets there.</summary>
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 pos = NGUIMath.SpringLerp(transform.localPosition, target, strength, Time.deltaTime);
        if ((pos - target).sqrMagnitude < 0.01f)
        {
            transform.localPosition = target;
            enabled = false;
            if (onFinished != null) onFinished();
            return;
        }
        transform.localPosition = pos;
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp;
        if (!go.TryGetComponent(out sp)) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
