/*
 * One selectable row in a log list. It shows a line prefixed with its one-based index and, when a
 * LogColor is given, colours the text by the type read from the line. Initialize supplies the
 * selection callback and SetData fills the row. The toggle's onChange, hooked in Awake, calls that
 * callback with the row's dataIndex only when the toggle turns on.
 */
using UnityEngine;
using System;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestLogFileViewerEntity : MonoBehaviour
    {
        public UIToggle toggleUi;
        public UILabel logUi;

        Action<int> onSelect = null;

        void Awake()
        {
            EventDelegate.Add(toggleUi.onChange, OnClick);
        }

        public int dataIndex { get; private set; }

        public void Initialize(Action<int> onSelect)
        {
            this.onSelect = onSelect;
        }

        public void SetData(string log, int dataIndex, ConsoleTestLogFileViewer.LogColor logColor)
        {
            this.dataIndex = dataIndex;

            // Without a LogColor the whole line is shown uncoloured. With one, a parsed line shows
            // only the text after its type bracket, while an unparsed line is shown whole and
            // coloured as type "log". If FindColor finds nothing, the label keeps its previous
            // colour.
            if (logColor != null)
            {
                string logTypeString = null;
                var cutLog = ParseLog(log, out logTypeString);

                bool parsed = string.IsNullOrEmpty(logTypeString) == false;
                if (parsed)
                {
                    logUi.text = string.Format("{0}> {1}", dataIndex + 1, cutLog);
                }
                else
                {
                    logTypeString = "log";
                }

                Color color;
                if (logColor.FindColor(logTypeString, out color))
                {
                    logUi.color = color;
                }

                if (parsed)
                {
                    return;
                }
            }

            logUi.text = string.Format("{0}> {1}", dataIndex + 1, log);
        }

        string ParseLog(string log, out string logTypeString)
        {
            logTypeString = null;

            // For "12.5] [Warning] text", startIndex is 4 and endIndex is 14, so the type is
            // "Warning" and the returned text is " text" with its leading space.
            var startIndex = log.IndexOf("] [");
            if (startIndex < 0)
            {
                return log;
            }

            var endIndex = log.IndexOf(']', startIndex + 1);
            if (endIndex < 0)
            {
                return log;
            }

            logTypeString = log.Substring(startIndex + 3, endIndex - startIndex - 3);
            return log.Substring(endIndex + 1);
        }

        void OnClick()
        {
            // UIToggle.current is the toggle that fired; a toggle turning off is ignored, so
            // deselecting a row reports nothing.
            if (UIToggle.current == null || UIToggle.current.value == false)
            {
                return;
            }

            if (onSelect != null)
            {
                onSelect(dataIndex);
            }
        }
    }
}
