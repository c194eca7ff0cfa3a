// Stand-in for the embedded web view plugin: keeps the URL, history, margins and visibility, and hands the page address to its callback when a script asks for it; no page is loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onJS;
    readonly List<string> history = new List<string>();

    public string Url { get; private set; }
    public bool Visible { get; private set; }
    public int MarginLeft { get; private set; }
    public int MarginTop { get; private set; }
    public int MarginRight { get; private set; }
    public int MarginBottom { get; private set; }

    public void Init(Action<string> cb = null, bool enableWKWebView = false, string wkContentMode = "")
    {
        onJS = cb;
        Url = "about:blank";
    }

    public void LoadURL(string url)
    {
        Url = url;
        history.Add(url);
    }

    /// <summary>
    /// No script runs; a script that hands location.href to the game gets the current URL sent to the callback.
    /// </summary>
    public void EvaluateJS(string js)
    {
        if (onJS != null && js.Contains("location.href"))
        {
            onJS(Url);
        }
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        MarginLeft = left;
        MarginTop = top;
        MarginRight = right;
        MarginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        Visible = v;
    }

    public bool CanGoBack()
    {
        return history.Count > 1;
    }

    public void GoBack()
    {
        if (CanGoBack())
        {
            history.RemoveAt(history.Count - 1);
            Url = history[history.Count - 1];
        }
    }

    public void ClearCookies()
    {
    }
}
