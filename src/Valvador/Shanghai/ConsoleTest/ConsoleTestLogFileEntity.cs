/*
 * Fills one row of a log-file list from a file path: name and byte length come from FileInfo, with
 * the size made readable. The row's toggle is reset, so Selected reads false until the user checks
 * it.
 */
using System.IO;
using UnityEngine;
using Zenletia.Util;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestLogFileEntity : MonoBehaviour
    {
        public UIToggle toggleUi;
        public UILabel fileNameUi;
        public UILabel fileSizeUi;

        public bool Selected
        {
            get { return toggleUi.value; }
        }

        public void SetData(string filePath)
        {
            // FileInfo reads the file lazily; Length throws FileNotFoundException if the path does
            // not exist.
            FileInfo fileInfo = new FileInfo(filePath);
            fileNameUi.text = fileInfo.Name;
            fileSizeUi.text = UtilFunc.GetReadableSize(fileInfo.Length);
            // Clearing the toggle here stops a reused row from keeping the previous file's
            // selection.
            toggleUi.value = false;
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }
    } // class ConsoleTestLogFileEntity
} // namespace Valvador.Shanghai.ConsoleTest
