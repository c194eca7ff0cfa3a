using Zenletia.Common;
using Zenletia.Support;

namespace Zenletia
{
    /// <summary>
    /// Shows an error or exception that reached the log in a message box: its message and the
    /// first lines of its stack trace. One box at a time; errors while it is open are only logged.
    /// </summary>
    public static class ExceptionDialog
    {
        private const int STACK_LINES = 5;
        private static bool isShowing;

        public static void Show(string condition, string stackTrace)
        {
            if (isShowing || SceneManager.instance == null)
                return;

            string[] lines = (stackTrace ?? string.Empty).Split('\n');
            string message = condition + "\n" + string.Join("\n", lines, 0, System.Math.Min(STACK_LINES, lines.Length));

            isShowing = true;
            LayerManager layer = SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Left,
                () => isShowing = false, () => isShowing = false);
            if (layer == null)
                isShowing = false;
        }
    }
}
