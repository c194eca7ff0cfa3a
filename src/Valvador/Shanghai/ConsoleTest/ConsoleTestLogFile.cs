/*
 * A sub-window component for the console test UI that holds references to a log-file list (root
 * object, grid, row template) and a file viewer. The sub-window contract is met by switching this
 * component's GameObject on and off and handing that object back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestLogFile : MonoBehaviour, ConsoleTestUI.ISubWindow
    {
        public GameObject listRootUi;
        public UIGrid gridUi;
        public ConsoleTestLogFileEntity listEntityUi;
        public ConsoleTestLogFileViewer fileViewr;

        List<ConsoleTestLogFileEntity> entityUis;
        List<string> filePaths;
        string logFieDir;

        public void ShowWindow(System.Action onHideWindow)
        {
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }

        /// <summary>
        /// Returns true no matter what state the window is in.
        /// </summary>
        public bool HideSubWindow()
        {
            return true;
        }

        public GameObject GetGameObject()
        {
            return this.gameObject;
        }
    } // class ConsoleTestLogFile
} // namespace Valvador.Shanghai.ConsoleTest
