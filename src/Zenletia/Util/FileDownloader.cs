using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace Zenletia.Util
{
    /// <summary>
    /// Downloads a file (an asset bundle) through the engine's WWW into a folder under the
    /// persistent data path, unzipping it first when asked. Listeners hear the progress, the
    /// completion (by URL) or the error of each download. A file's checksum is its size: a
    /// saved file of another size is an error.
    /// </summary>
    public static class FileDownloader
    {
        public enum DownloadType
        {
            NORMAL,
            UNZIP
        }

        /// <summary>
        /// What a download was doing when it failed.
        /// </summary>
        public class RequestState
        {
            public string url;
            public string filePath;
            public long checksum;
            public DownloadType downloadType;
            public Exception internalException;
        }

        public static event Action<string> OnDownloadComplete;
        public static event Action<string, float> OnDownloadProgressChanged;
        public static event Action<RequestState> OnDownloadError;

        private class Runner : MonoBehaviour
        {
        }

        private static Runner runner;

        /// <summary>
        /// The size of the file in bytes, or -1 when there is none.
        /// </summary>
        public static long GetFilesize(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : -1;
        }

        /// <summary>
        /// Downloads url into directory/fileName (directory relative to the persistent data
        /// path). Without overwrite a file already there with the right size counts as done.
        /// </summary>
        public static void DownloadFile(string url, string directory, string fileName, long checksum, DownloadType downloadType, bool overwrite)
        {
            RequestState state = new RequestState();
            state.url = url;
            state.filePath = Path.Combine(Path.Combine(Application.persistentDataPath, directory), fileName);
            state.checksum = checksum;
            state.downloadType = downloadType;

            if (!overwrite && GetFilesize(state.filePath) == checksum)
            {
                if (OnDownloadComplete != null)
                    OnDownloadComplete(url);
                return;
            }

            if (runner == null)
            {
                GameObject go = new GameObject("FileDownloader");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(Download(state));
        }

        private static IEnumerator Download(RequestState state)
        {
            if (OnDownloadProgressChanged != null)
                OnDownloadProgressChanged(state.url, 0f);
            WWW www = new WWW(state.url);
            yield return www;

            try
            {
                if (!string.IsNullOrEmpty(www.error))
                    throw new IOException(www.error);

                Directory.CreateDirectory(Path.GetDirectoryName(state.filePath));
                if (state.downloadType == DownloadType.UNZIP)
                    Unzip(www.bytes, state.filePath);
                else
                    File.WriteAllBytes(state.filePath, www.bytes);

                long size = GetFilesize(state.filePath);
                if (state.checksum > 0 && size != state.checksum)
                    throw new IOException(string.Format("size {0} does not match checksum {1}", size, state.checksum));
            }
            catch (Exception e)
            {
                state.internalException = e;
            }

            if (state.internalException != null)
            {
                if (OnDownloadError != null)
                    OnDownloadError(state);
                yield break;
            }

            if (OnDownloadProgressChanged != null)
                OnDownloadProgressChanged(state.url, 1f);
            if (OnDownloadComplete != null)
                OnDownloadComplete(state.url);
        }

        /// <summary>
        /// Writes the archive's entry of the file's name (else its first file) to filePath.
        /// </summary>
        private static void Unzip(byte[] data, string filePath)
        {
            using (ZipArchive archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                ZipArchiveEntry entry = archive.GetEntry(Path.GetFileName(filePath));
                if (entry == null)
                {
                    foreach (ZipArchiveEntry e in archive.Entries)
                    {
                        if (!string.IsNullOrEmpty(e.Name))
                        {
                            entry = e;
                            break;
                        }
                    }
                }
                if (entry == null)
                    throw new InvalidDataException("empty archive");
                entry.ExtractToFile(filePath, true);
            }
        }
    }
}
