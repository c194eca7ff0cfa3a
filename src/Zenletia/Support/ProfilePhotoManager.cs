/*
 * Creates itself on first use and loads profile images from URLs into UITexture targets. A default
 * image is shown first, and each downloaded Texture2D is cached in memory by URL. A cache hit is
 * applied at once; a miss starts a download coroutine that fills the cache and the target.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Zenletia.Support
{
    public class ProfilePhotoManager : MonoBehaviour
    {
        static ProfilePhotoManager _instance;
        Dictionary<string, Texture2D> _dic;

        /// <summary>
        /// The first access creates the hosting GameObject and the cache dictionary.
        /// </summary>
        public static ProfilePhotoManager instance
        {
            get
            {
                if (null == _instance) {
                    _instance = new GameObject("ProfilePhotoManager").AddComponent<ProfilePhotoManager>();
                    _instance._dic = new Dictionary<string, Texture2D>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The default thumbnail from Resources stays visible while the download runs, and also
        /// when the URL is empty or the download fails.
        /// </summary>
        public void LoadPhoto(string url, UITexture target)
        {
            if (null == target) {
                return;
            }

            target.mainTexture = Resources.Load<Texture>("Images/DefaultProfileThumbnail");
            target.gameObject.SetActive(true);

            _loadPhoto(url, target);
        }

        public void LoadPhoto(string url, UITexture target, Texture defaultImage)
        {
            if (null == target) {
                return;
            }

            target.mainTexture = defaultImage;
            target.gameObject.SetActive(true);

            _loadPhoto(url, target);
        }

        private Texture2D _find(string url)
        {
            if (!_dic.ContainsKey(url)) {
                return null;
            }

            return _dic[url];
        }

        /// <summary>
        /// Replaces any entry for the same URL, since two requests made before the first download
        /// ends each download and store a texture.
        /// </summary>
        private void _addCache(string url, Texture2D t2d)
        {
            if (_dic.ContainsKey(url)) {
                _dic.Remove(url);
            }

            _dic.Add(url, t2d);
        }

        /// <summary>
        /// A null or empty URL leaves the default image in place.
        /// </summary>
        private void _loadPhoto(string url, UITexture target)
        {
            if (null == url || string.Empty == url) {
                return;
            }

            var tex = instance._find(url);
            if (null != tex) {
                target.mainTexture = tex;
            } else {
                if (null != url && string.Empty != url) {
                    StartCoroutine(_loadPhotoCoroutine(url, target));
                }
            }
        }

        private IEnumerator _loadPhotoCoroutine(string url, UITexture target)
        {
            var tex = new Texture2D(0, 0, TextureFormat.ASTC_RGB_8x8, false);
            WWW www = new WWW(url);

            yield return www;

            // On error nothing is cached and the target keeps its default. The null check also
            // covers a UITexture destroyed during the wait, since a destroyed Unity object
            // compares equal to null.
            if (string.IsNullOrEmpty(www.error)) {
                www.LoadImageIntoTexture(tex);

                instance._addCache(url, tex);

                if (target != null) {
                    target.mainTexture = tex;
                }
            }

            yield return null;
        }
    }
}
