using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// A row of a long list whose few row objects are reused while it scrolls: Reposition binds
    /// the row to another entry (index, data), UpdateInfo redraws it and ShowPicture loads the
    /// friend's photo from profileUrl into picture.
    /// </summary>
    public class ListReuseItem : MonoBehaviour
    {
        public UILabel nameLabel;
        public GameObject picture;

        public string profileUrl;

        public virtual void Reposition(int index, object data)
        {
        }

        public virtual void UpdateInfo()
        {
        }

        public virtual void ShowPicture()
        {
            if (picture != null && !string.IsNullOrEmpty(profileUrl))
                ProfilePhotoManager.instance.LoadPhoto(profileUrl, picture.GetComponent<UITexture>());
        }

        public void DisplayName(string name)
        {
            ZenleTiaUtils.DisplayName(nameLabel, name);
        }
    }
}
