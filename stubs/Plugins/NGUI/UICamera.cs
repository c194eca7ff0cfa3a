// Stand-in for NGUI's UICamera: delivers the Player's taps, clicks and drags to UI objects as OnPress/OnClick/OnDrag messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>On the UI camera's object it turns the Player's mouse (Input) into events each frame: a press on the object
/// under the pointer, drags while held, and on release a click if the pointer did not drag. The static entries do
/// the same at once: Tap a screen position, or Click/Press an object. Objects are hit-tested against the widgets
/// under each UIRoot as an orthographic UI camera over the screen sees them.</summary>
public class UICamera : MonoBehaviour
{
    const float DragThreshold = 10f;

    /// <summary>Screen position of the last touch.</summary>
    public static Vector2 lastTouchPosition = Vector2.zero;

    /// <summary>The object the last touch went to.</summary>
    public static GameObject hoveredObject;

    static GameObject mPressed;
    static Vector2 mPressPosition;
    static bool mDragged;
    static int mLastFrame = -1;

    void Update()
    {
        // Several UI cameras share one pointer.
        if (mLastFrame == Time.frameCount) return;
        mLastFrame = Time.frameCount;
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (Input.GetMouseButtonDown(0))
        {
            lastTouchPosition = mPressPosition = pos;
            mDragged = false;
            mPressed = Raycast(pos);
            Press(mPressed, true);
        }
        else if (Input.GetMouseButton(0) && mPressed != null)
        {
            Vector2 delta = pos - lastTouchPosition;
            lastTouchPosition = pos;
            if (!mDragged && (pos - mPressPosition).magnitude > DragThreshold) mDragged = true;
            if (mDragged && (delta.x != 0f || delta.y != 0f)) Notify(mPressed, "OnDrag", delta);
        }
        if (Input.GetMouseButtonUp(0) && mPressed != null)
        {
            GameObject go = mPressed;
            mPressed = null;
            lastTouchPosition = pos;
            Press(go, false);
            if (!mDragged && Raycast(pos) == go) Notify(go, "OnClick", null);
        }
    }

    /// <summary>Taps the screen at a position in pixels (origin bottom-left): clicks the top object there. Returns it, or null.</summary>
    public static GameObject Tap(Vector2 screenPos)
    {
        lastTouchPosition = screenPos;
        GameObject go = Raycast(screenPos);
        if (go != null) Click(go);
        return go;
    }

    /// <summary>Presses and releases the object: OnPress(true), OnPress(false), then OnClick.</summary>
    public static void Click(GameObject go)
    {
        Press(go, true);
        Press(go, false);
        Notify(go, "OnClick", null);
    }

    public static void Press(GameObject go, bool pressed)
    {
        hoveredObject = go;
        Notify(go, "OnPress", pressed);
    }

    static void Notify(GameObject go, string funcName, object arg)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The object that takes events at the screen position: of the objects with an enabled collider whose
    /// area (box collider, own widget, or widgets below) holds the point, inside their panels' clip regions, the one drawn on top (highest panel depth, then the depth of its
    /// widgets under the point); on a tie the later in the hierarchy, so a child wins over its parent.</summary>
    public static GameObject Raycast(Vector2 screenPos)
    {
        GameObject best = null;
        int bestDepth = int.MinValue;
        foreach (UIRoot root in UnityEngine.Object.FindObjectsOfType<UIRoot>())
        {
            float scale = (float)root.activeHeight / Screen.height;
            Vector3 world = root.transform.TransformPoint(new Vector3((screenPos.x - Screen.width * 0.5f) * scale, (screenPos.y - Screen.height * 0.5f) * scale, 0f));
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                GameObject go = t.gameObject;
                if (!TakesEvents(go)) continue;
                int depth;
                if (!Contains(t, world, out depth)) continue;
                if (depth >= bestDepth)
                {
                    best = go;
                    bestDepth = depth;
                }
            }
        }
        return best;
    }

    // As NGUI's raycast, only objects with an enabled collider take events (the board's blocks, without one,
    // are touched through the game's own hit test).
    static bool TakesEvents(GameObject go)
    {
        Collider col = NGUITools.Get<Collider>(go.transform);
        return col != null && col.enabled;
    }

    static bool Contains(Transform t, Vector3 world, out int depth)
    {
        depth = 0;
        Vector3 min, max;
        BoxCollider box = NGUITools.Get<BoxCollider>(t);
        UIWidget widget = NGUITools.Get<UIWidget>(t);
        if (box != null)
        {
            min = box.center - box.size * 0.5f;
            max = box.center + box.size * 0.5f;
        }
        else if (widget != null)
        {
            Vector4 r = widget.localRect;
            min = new Vector3(r.x, r.y, 0f);
            max = new Vector3(r.z, r.w, 0f);
        }
        else if (!NGUIMath.CalculateRelativeWidgetBounds(t, t, out min, out max))
        {
            return false;
        }
        Vector3 p = t.InverseTransformPoint(world);
        if (p.x < min.x || p.x > max.x || p.y < min.y || p.y > max.y) return false;

        UIPanel panel = NGUITools.FindInParents<UIPanel>(t);
        for (UIPanel pn = panel; pn != null; pn = pn.transform.parent != null ? NGUITools.FindInParents<UIPanel>(pn.transform.parent) : null)
        {
            if (!pn.isClipped) continue;
            Vector4 clip = pn.finalClipRegion;
            Vector3 pp = pn.transform.InverseTransformPoint(world);
            if (Mathf.Abs(pp.x - clip.x) > clip.z * 0.5f || Mathf.Abs(pp.y - clip.y) > clip.w * 0.5f) return false;
        }

        int widgetDepth = widget != null ? widget.depth : 0;
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled || w.depth <= widgetDepth) continue;
            Vector4 r = w.localRect;
            Vector3 wp = w.transform.InverseTransformPoint(world);
            if (wp.x >= r.x && wp.x <= r.z && wp.y >= r.y && wp.y <= r.w) widgetDepth = w.depth;
        }
        depth = (panel != null ? panel.depth : 0) * 100000 + widgetDepth;
        return true;
    }

    /// <summary>A screen movement in pixels as a movement in t's space.</summary>
    internal static Vector3 ScreenDeltaToLocal(Transform t, Vector2 delta)
    {
        UIRoot root = t != null ? NGUITools.FindInParents<UIRoot>(t) : null;
        if (root == null) return new Vector3(delta.x, delta.y, 0f);
        float scale = (float)root.activeHeight / Screen.height;
        Vector3 world = root.transform.TransformVector(new Vector3(delta.x * scale, delta.y * scale, 0f));
        return t.InverseTransformVector(world);
    }
}
