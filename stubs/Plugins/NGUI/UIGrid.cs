// Stand-in for NGUI's layout containers: UIGrid and UITable place their children, UIWrapContent recycles them as the panel scrolls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places its children in cells of a fixed size, in rows (or columns) of maxPerLine, from the pivot corner.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    bool mReposition = false;

    /// <summary>Setting it lays the children out again on the grid's next update.</summary>
    public bool repositionNow
    {
        set
        {
            if (!value) return;
            mReposition = true;
            enabled = true;
        }
    }

    void Start()
    {
        Reposition();
        enabled = false;
    }

    void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>The children to lay out, in layout order (inactive ones left out when hideInactive).</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }

    public void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (arrangement == Arrangement.Horizontal) { maxX = Mathf.Max(maxX, x); maxY = Mathf.Max(maxY, y); }
            else { maxX = Mathf.Max(maxX, y); maxY = Mathf.Max(maxY, x); }
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        if (pivot == UIWidget.Pivot.TopLeft) return;
        // Moves the block of cells so that the pivot point of the block sits at the grid's origin.
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
        float fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            pos.x -= fx;
            pos.y -= fy;
            t.localPosition = pos;
        }
    }
}

/// <summary>Places its children in columns, each cell as large as the widgets of the largest child in its row and column.</summary>
public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    void Start() { Reposition(); }

    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }
        int count = list.Count;
        if (count == 0) return;
        int cols = columns > 0 ? columns : count;
        int rows = (count + cols - 1) / cols;
        Vector3[] mins = new Vector3[count], maxs = new Vector3[count];
        float[] colWidth = new float[cols], rowHeight = new float[rows];
        for (int i = 0; i < count; ++i)
        {
            NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i], out mins[i], out maxs[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], maxs[i].x - mins[i].x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], maxs[i].y - mins[i].y);
        }
        float y = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < count; ++c)
            {
                int i = r * cols + c;
                Vector3 pos = list[i].localPosition;
                pos.x = x + padding.x - mins[i].x;
                pos.y = direction == Direction.Down ? -(y + padding.y + maxs[i].y) : y + padding.y - mins[i].y;
                list[i].localPosition = pos;
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
    }
}

/// <summary>Keeps a few children in a row or column covering the panel's view: a child that scrolls out on one side
/// moves to the other and is handed its new data index through onInitializeItem.</summary>
public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    /// <summary>The range of data indices (0 down to negative ones in a vertical list); equal values mean no limit.</summary>
    public int minIndex = 0;
    public int maxIndex = 0;
    public OnInitializeItem onInitializeItem;

    UIPanel mPanel;
    UIScrollView mScroll;
    bool mHorizontal = false;
    List<Transform> mChildren = new List<Transform>();

    void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mPanel != null) mPanel.onClipMove += OnMove;
    }

    void OnMove(UIPanel panel) { WrapContent(); }

    bool CacheScrollView()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(transform);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        mHorizontal = mScroll.movement != UIScrollView.Movement.Vertical;
        return true;
    }

    /// <summary>Orders the children by their place along the scroll direction, lines them up from the origin and initializes each.</summary>
    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeInHierarchy) mChildren.Add(t);
        }
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    /// <summary>Moves the children that left the view to the other end, within the index range.</summary>
    public void WrapContent()
    {
        if (mPanel == null || mChildren.Count == 0) return;
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        Vector3 centre = transform.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
        bool limited = minIndex != maxIndex;
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            // A large jump may need several wraps of the same child.
            for (int guard = 0; guard < 1000; ++guard)
            {
                Vector3 pos = t.localPosition;
                float distance = mHorizontal ? pos.x - centre.x : pos.y - centre.y;
                float shift;
                if (distance < -extents) shift = extents * 2f;
                else if (distance > extents) shift = -extents * 2f;
                else break;
                if (mHorizontal) pos.x += shift; else pos.y += shift;
                int realIndex = RealIndex(pos);
                if (limited && (realIndex < minIndex || realIndex > maxIndex)) break;
                t.localPosition = pos;
                UpdateItem(t, i);
            }
        }
    }

    int RealIndex(Vector3 pos)
    {
        // Down a vertical list the index counts 0, -1, -2...
        return Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
    }

    void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem != null) onInitializeItem(item.gameObject, index, RealIndex(item.localPosition));
    }
}
