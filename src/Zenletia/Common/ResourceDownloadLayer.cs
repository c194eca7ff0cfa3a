using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Common
{
    /// <summary>
    /// Downloads the expired asset bundles one after another with a gauge of the whole, then
    /// records their versions and calls back. A failed download asks to retry it.
    /// </summary>
    public class ResourceDownloadLayer : MonoBehaviour
    {
        public UILabel progressLabel;
        public UIProgressBar gauge;

        private List<AssetBundleInfo> infos;
        private int index;
        private Action onComplete;

        public void StartDownload(List<AssetBundleInfo> expiredInfos, Action onComplete)
        {
            this.infos = expiredInfos;
            this.onComplete = onComplete;
            index = 0;
            gameObject.SetActive(true);
            DownloadNext();
        }

        private void DownloadNext()
        {
            if (index >= infos.Count)
            {
                // Versions are recorded only after every bundle is done. An empty list records
                // them and calls back at once.
                AssetBundleManager.instance.SetAssetBundleInfos();
                gameObject.SetActive(false);
                if (onComplete != null)
                    onComplete();
                return;
            }

            ShowProgress(0f);
            // Only success moves index on. On an error both popup buttons call DownloadNext with
            // the same index, so that bundle is tried again.
            AssetBundleManager.instance.DownloadAssetBundle(infos[index], ShowProgress, info =>
            {
                index++;
                DownloadNext();
            }, error =>
            {
                TLog.LogWarning("ResourceDownloadLayer> ", infos[index].bundleName, ": ", error != null ? error.Message : string.Empty);
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE,
                    ScriptLocalization.Get("Text.Error.Network"), UIWidget.Pivot.Center, DownloadNext, DownloadNext);
            });
        }

        private void ShowProgress(float progress)
        {
            // For example, with 4 bundles, index 1 and progress 0.5, whole is 0.375 and the label
            // reads "2/4 (37%)".
            float whole = (index + Mathf.Clamp01(progress)) / Mathf.Max(1, infos.Count);
            gauge.value = whole;
            progressLabel.text = string.Format("{0}/{1} ({2}%)", Mathf.Min(index + 1, infos.Count), infos.Count, (int)(whole * 100f));
        }
    }
}
