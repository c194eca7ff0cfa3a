/*
 * Inspector references for the console test UI: three root objects and per-scene command panels.
 * SceneCommoandUi ties a list of scene names to one panel root that can be shown or hidden.
 * ISubWindow describes a window that is shown with a hide callback, toggled, asked to hide a
 * sub-window, and asked for its GameObject.
 */
using UnityEngine;
using System;



namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestUI : MonoBehaviour
    {
        [Serializable]
        public class SceneCommoandUi
        {
            public string[] sceneNames;
            public GameObject commandUiRoot;
            
            public void SetActive(bool active)
            {
                commandUiRoot.SetActive(active);
            }
            
            /// <summary>
            /// Exact, case-sensitive name match; a null list matches nothing.
            /// </summary>
            public bool Contains(string sceneName)
            {
                if (sceneNames != null)
                {
                    foreach (string item in sceneNames)
                    {
                        if (item == sceneName)
                            return true;
                    }
                }

                return false;
            }
        }

        public interface ISubWindow
        {
            void ShowWindow(Action onHideWindow);
            void SetActive(bool active);
            bool HideSubWindow();
            GameObject GetGameObject();
        }

        public GameObject uiRootObj;
        public GameObject testCommandRootObj;
        public GameObject windowRoot;
        public SceneCommoandUi[] sceneCommandUis;
    }
}
