/*
 * Shows a log file as a recycling scroll list of first lines, with a detail pane for the chosen
 * entry's full text. Start hooks the wrap-content item callback and gives every pre-built row the
 * selection handler. Show loads the file into logFile, then DelayRefresh sets the wrap index range
 * one frame later. Rows ask for text by index through OnWrapContentInitializeItem, and a selection
 * pulls every line of that entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestLogFileViewer : MonoBehaviour
    {
        public UIScrollView logScrollUi;
        public UIWrapContent logWrapContent;
        public UIScrollView detailScrollUi;
        public UILabel detailTextUi;
        public LogColor logColor;

        LogFileReader logFile;

        void Start()
        {
            // Init wrap content
            this.logWrapContent.onInitializeItem += OnWrapContentInitializeItem;

            // Passing true includes inactive children, so rows that start disabled still receive
            // the selection callback.
            var entities = logWrapContent.gameObject.GetComponentsInChildren<ConsoleTestLogFileViewerEntity>(true);
            foreach (var e in entities)
            {
                e.Initialize(OnLogEntitySelected);
            }
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }

        public void Show(string filePath)
        {
            // The detail pane is cleared first, so text from an earlier file never stays; on a
            // failed load it is replaced by the error message.
            this.detailTextUi.text = string.Empty;
            this.logFile = new LogFileReader();
            if(false == this.logFile.Load(filePath))
            {
                this.detailTextUi.text = "fail to load log file: " + filePath;
                return;
            }
            StartCoroutine(this.DelayRefresh());
        }

        IEnumerator DelayRefresh()
        {
            yield return null;
            if (this.logScrollUi.movement == UIScrollView.Movement.Vertical)
            {
                // Vertical lists use non-positive indices. With LogCount 5, the range is -4 to 0,
                // and OnWrapContentInitializeItem negates each index back to 0 to 4.
                this.logWrapContent.minIndex = this.logFile.LogCount * -1 + 1;
                this.logWrapContent.maxIndex = 0;
            } else
            {
                // Horizontal lists use 0 to LogCount-1 directly; minIndex is left unchanged.
                this.logWrapContent.maxIndex = this.logFile.LogCount - 1;
            }
            this.logWrapContent.SortBasedOnScrollMovement();
            this.logScrollUi.ResetPosition();
        }

        void OnWrapContentInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            // Turns the wrap index into a data index. In vertical mode, realIndex -3 becomes 3.
            var realIndexAbs = realIndex;
            if (this.logScrollUi.movement == UIScrollView.Movement.Vertical)
                realIndexAbs *= -1;

            var entityUi = go.GetComponent<ConsoleTestLogFileViewerEntity>();
            entityUi.SetData
            (
                 this.logFile != null ? this.logFile.GetLogFirstLine(realIndexAbs) : string.Empty
                , realIndexAbs
                , this.logColor
            );
        }

        void OnLogEntitySelected(int dataIndex)
        {
            var detailLogText = this.logFile.GetLogAllLine(dataIndex);
            this.detailTextUi.text = detailLogText;
            // The panel is constrained first, then the scroll is reset, so the new text is seen
            // from its start.
            this.detailScrollUi.GetComponent<UIPanel>().ConstrainTargetToBounds(this.transform, true);
            this.detailScrollUi.ResetPosition();
        }

        void OnLogDownClicked()
        {
            // Total list height is itemSize × LogCount. With itemSize 30, 100 logs and a 600-high
            // view, moveSize is 3000 - 600 = 2400.
            float visibleArea = this.logWrapContent.itemSize * this.logFile.LogCount;
            float moveSize = visibleArea - this.logScrollUi.bounds.size.y;
            this.logScrollUi.MoveRelative(new Vector3(0,moveSize,0));
        }

        [Serializable]
        public class LogColor
        {
            public Color defaultColor;
            public ColorInfo[] colorInfos;

            /// <summary>
            /// The input is lowercased and compared exactly to each logType, so entries must be
            /// stored in lower case. The first match wins. With no match, color is defaultColor and
            /// the result is false.
            /// </summary>
            public bool FindColor(string logType, out Color color)
            {
                color = this.defaultColor;
                var localLt = logType.ToLower();
                foreach(var info in colorInfos)
                {
                    if(localLt == info.logType)
                    {
                        color = info.color;
                        return true;
                    }
                }
                return false;
            }

            [Serializable]
            public class ColorInfo
            {
                [Tooltip("lower case.")]
                public string logType;
                public Color color;
            }
        }
    } // class ConsoleTestLogFileViewer
} // namespace Valvador.Shanghai.ConsoleTest
