// Stand-in for NGUI's helpers: NGUITools, NGUIMath, RealTime and BetterList<T>, working on the engine stand-in's objects.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of the parent, at its origin and on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>An instance of the prefab as a child of the parent, named as the prefab, at the parent's origin and on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }

    /// <summary>A new child holding a component of type T, named after the type.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>Destroys the object; a GameObject leaves its parent at once, so the parent no longer lists it.</summary>
    public static void Destroy(UnityEngine.Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }

    public static void DestroyChildren(Transform t)
    {
        while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    /// <summary>A random integer from min to max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max) return min;
        return UnityEngine.Random.Range(min, max + 1);
    }

    /// <summary>The component of type T on the object if it has one; unlike GetComponent, it makes none on a placeholder.</summary>
    internal static T Get<T>(Component c) where T : Component
    {
        T comp;
        c.TryGetComponent(out comp);
        return comp;
    }

    internal static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T comp = Get<T>(t);
            if (comp != null) return comp;
        }
        return null;
    }
}

public static class NGUIMath
{
    /// <summary>The pivot as a fraction of the rectangle: x 0 (left) to 1 (right), y 0 (bottom) to 1 (top).</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>Moves from toward to, closing the same share of the gap per second whatever the frame step.</summary>
    internal static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        float t = 1f - Mathf.Exp(-strength * deltaTime);
        return from + (to - from) * t;
    }

    /// <summary>The box around the active widgets under content, in relativeTo's space; false when there are none.</summary>
    internal static bool CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 v = relativeTo.InverseTransformPoint(corner);
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
                any = true;
            }
        }
        if (!any) min = max = Vector3.zero;
        return any;
    }

    /// <summary>How far to move a box (min, max) so that it sits inside the area (centre x, y, size z, w);
    /// a box larger than the area is moved only to cover it, keeping its top and left edges first.</summary>
    internal static Vector3 ConstrainOffset(Vector3 min, Vector3 max, Vector4 area)
    {
        float aMinX = area.x - area.z * 0.5f, aMaxX = area.x + area.z * 0.5f;
        float aMinY = area.y - area.w * 0.5f, aMaxY = area.y + area.w * 0.5f;
        Vector3 offset = Vector3.zero;
        if (max.x - min.x > area.z)
        {
            if (min.x > aMinX) offset.x = aMinX - min.x;
            else if (max.x < aMaxX) offset.x = aMaxX - max.x;
        }
        else
        {
            if (min.x < aMinX) offset.x = aMinX - min.x;
            else if (max.x > aMaxX) offset.x = aMaxX - max.x;
        }
        if (max.y - min.y > area.w)
        {
            if (max.y < aMaxY) offset.y = aMaxY - max.y;
            else if (min.y > aMinY) offset.y = aMinY - min.y;
        }
        else
        {
            if (max.y > aMaxY) offset.y = aMaxY - max.y;
            else if (min.y < aMinY) offset.y = aMinY - min.y;
        }
        return offset;
    }
}

/// <summary>Time that ignores the time scale.</summary>
public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }

    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

/// <summary>A list over a growing array whose used length is <c>size</c>.</summary>
public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer;
    public int size = 0;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, buffer == null ? 32 : buffer.Length * 2);
        buffer[size++] = item;
    }

    /// <summary>Empties the list and drops its array.</summary>
    public void Release()
    {
        size = 0;
        buffer = null;
    }

    public T[] ToArray()
    {
        T[] result = new T[size];
        if (size > 0) Array.Copy(buffer, result, size);
        return result;
    }

    /// <summary>Sorts in place; items that compare equal keep their order.</summary>
    public void Sort(Comparison<T> comparer)
    {
        for (int i = 1; i < size; ++i)
        {
            T item = buffer[i];
            int j = i - 1;
            for (; j >= 0 && comparer(buffer[j], item) > 0; --j) buffer[j + 1] = buffer[j];
            buffer[j + 1] = item;
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i) yield return buffer[i];
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
