using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia
{
    /// <summary>
    /// Downloads pictures (notices, banners, shop art) by URL through the engine's WWW and keeps
    /// them by URL until UnloadImages. A failed download answers null and is not kept, so a later
    /// request tries again.
    /// </summary>
    public class WebImageDownloader : MonoBehaviour
    {
        private Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

        public bool HasImage(string url)
        {
            return url != null && images.ContainsKey(url);
        }

        public Texture2D GetImage(string url)
        {
            Texture2D texture = null;
            if (url != null)
                images.TryGetValue(url, out texture);
            return texture;
        }

        public void Request(string url, Action<Texture2D> onEnd)
        {
            Request(url, null, onEnd);
        }

        /// <summary>
        /// Answers at once from the kept pictures, else downloads; onProgress gets 0 when it starts
        /// and 1 when it is done, and onEnd the picture (null on failure).
        /// </summary>
        public void Request(string url, Action<float> onProgress, Action<Texture2D> onEnd)
        {
            if (HasImage(url))
            {
                if (onEnd != null)
                    onEnd(images[url]);
                return;
            }
            StartCoroutine(Download(url, onProgress, onEnd));
        }

        private IEnumerator Download(string url, Action<float> onProgress, Action<Texture2D> onEnd)
        {
            if (onProgress != null)
                onProgress(0f);
            WWW www = new WWW(url);
            yield return www;

            Texture2D texture = null;
            if (string.IsNullOrEmpty(www.error))
            {
                texture = new Texture2D(2, 2);
                www.LoadImageIntoTexture(texture);
                images[url] = texture;
            }
            else
            {
                TLog.LogWarning("WebImageDownloader> ", url, ": ", www.error);
            }

            if (onProgress != null)
                onProgress(1f);
            if (onEnd != null)
                onEnd(texture);
        }

        /// <summary>
        /// Drops every kept picture.
        /// </summary>
        public void UnloadImages()
        {
            foreach (Texture2D texture in images.Values)
            {
                if (texture != null)
                    Destroy(texture);
            }
            images.Clear();
        }
    }
}
