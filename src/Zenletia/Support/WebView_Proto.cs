/*
 * Subclasses the plugin's WebViewObject, adding a second WebViewObject reference and an empty,
 * parameterless Init.
 */
using UnityEngine;

namespace Zenletia.Support
{
    public class WebView_Proto : WebViewObject
    {
        public WebViewObject m_WebViewObject;

        public void Init()
        {

        }
    }
}
