/*
 * A sub-window component for the console test UI that holds labels for combo scores, bomb, hammer
 * and hint item scores, fever score and fever time. It meets the sub-window contract by switching
 * its GameObject on and off and returning that object.
 */
using UnityEngine;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestWindowFeverMode : MonoBehaviour, ConsoleTestUI.ISubWindow
    {
        public UILabel[] comboScoreUis;
        public UILabel bombItemScoreUi;
        public UILabel hammerItemScoreUi;
        public UILabel hintItemScoreUi;
        public UILabel feverScoreUi;
        public UILabel feverTimeUi;

        System.Action onHideWindow;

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
    } // class ConsoleTestWindowFeverMode
} // namespace Valvador.Shanghai.ConsoleTest
