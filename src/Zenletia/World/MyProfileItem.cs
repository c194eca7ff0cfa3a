/*
 * Shows the local user's profile at a fixed spot, with a new mark when the user has a new profile
 * picture or frame. The picture and frame change handlers are subscribed only when the profile
 * layer is opened, and Init unsubscribes both before refreshing.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
    /// <summary>
    /// デュエル画面左下のプロフUI
    /// </summary>
    public class MyProfileItem : MonoBehaviour
    {
        public UserProfileUI profileUi;
        public GameObject newMarkUi;

        public void Init()
        {
            gameObject.transform.localPosition =  new Vector3(-98, -10, 0);
            GlobalEvent.onProfilePictureChanged -= OnPictureChanged; // プロフ画像が重ねて表示されないように解除しておく
            GlobalEvent.onProfileFrameChanged -= OnFrameChanged;
            RefreshData();
        }

        private void RefreshData()
        {
            var user = SingletonGameobject<LocalInfo>.instance.User;
            profileUi.Refresh(user);

            if (newMarkUi)
            {
                var newMark = user.HasNewProfilePicture || user.HasNewProfileFrame;
                newMarkUi.SetActive(newMark);
            }
        }

        private void OnPictureChanged(string id)
        {
            RefreshData();
        }

        private void OnFrameChanged(string id)
        {
            RefreshData();
        }

        private void ShowMyProfile()
        {
            // Each open adds both handlers again; they stay subscribed until the next Init.
            GlobalEvent.onProfilePictureChanged += OnPictureChanged;
            GlobalEvent.onProfileFrameChanged += OnFrameChanged;
            SceneManager.instance.ShowLayer("WorldMapProfileLayer");
        }
    }
}
