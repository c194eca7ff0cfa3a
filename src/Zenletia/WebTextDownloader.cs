using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia
{
    /// <summary>
    /// Downloads a text file (the notice list of the CDN) by URL through the engine's WWW and
    /// keeps it by URL. onEnd gets the text, or null when the download failed.
    /// </summary>
    public class WebTextDownloader : MonoBehaviour
    {
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public void Request(string url, Action<string> onEnd)
        {
            string text;
            if (url != null && texts.TryGetValue(url, out text))
            {
                if (onEnd != null)
                    onEnd(text);
                return;
            }
            StartCoroutine(Download(url, onEnd));
        }

        private IEnumerator Download(string url, Action<string> onEnd)
        {
            WWW www = new WWW(url);
            yield return www;

            string text = null;
            if (string.IsNullOrEmpty(www.error))
            {
                text = www.text;
                texts[url] = text;
            }
            else
            {
                TLog.LogWarning("WebTextDownloader> ", url, ": ", www.error);
            }

            if (onEnd != null)
                onEnd(text);
        }
    }
}
