/*
 * Shows a player's name, picture and frame on a set of optional UI widgets attached to this
 * component. The three public Refresh overloads each pull the same four values (display name,
 * picture URL, photo sprite name and frame sprite name) from their source object and pass them to
 * the private Refresh, which decides which widgets are active. A null source falls back to
 * SetEmpty instead. Any widget field may be left unassigned, so each one is checked before use.
 */
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia
{
    public class UserProfileUI : MonoBehaviour
    {
        public UITexture pictureUi;
        public UISprite photoUi;
        public UISprite frameUi;
        public GameObject defaultFrameUi;

        public UILabel userNameUi;
        public UITexture notFriendPicUi;

        /// <summary>
        /// Both flags are passed unchanged into every GetDisplayName call, so they shape the name
        /// text for all three source types.
        /// </summary>
        public bool isRankingUser = false;
        public bool ignoreShortNameIfLocalUser = false;

        public void Refresh(User user)
        {
            if (user == null) {
                SetEmpty();
                return;
            }

            Refresh(user.GetDisplayName(isRankingUser, ignoreShortNameIfLocalUser), user.pictureUrl, user.GetPictureSpriteName(), user.GetFrameSpriteName());
        }

        public void Refresh(LineUser lineUser)
        {
            if (lineUser == null) {
                SetEmpty();
                return;
            }

            Refresh(lineUser.GetDisplayName(isRankingUser, ignoreShortNameIfLocalUser), lineUser.pictureUrl, lineUser.GetPictureSpriteName(), lineUser.GetFrameSpriteName());
        }

        public void Refresh(GameFriend gameFriend)
        {
            if (gameFriend == null) {
                SetEmpty();
                return;
            }

            Refresh(gameFriend.GetDisplayName(isRankingUser, ignoreShortNameIfLocalUser), gameFriend.pictureUrl, gameFriend.GetPictureSpriteName(), gameFriend.GetFrameSpriteName());
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Loads an empty URL into pictureUi and shows it with the default frame, while hiding the
        /// sprite photo, custom frame and name label. notFriendPicUi is left in whatever state it
        /// already had.
        /// </summary>
        public void SetEmpty()
        {
            if (pictureUi) {
                ProfilePhotoManager.instance.LoadPhoto(string.Empty, pictureUi);
                pictureUi.gameObject.SetActive(true);
            }
            if (photoUi) {
                photoUi.gameObject.SetActive(false);
            }
            if (frameUi) {
                frameUi.gameObject.SetActive(false);
            }
            if (userNameUi) {
                userNameUi.gameObject.SetActive(false);
            }
            if (defaultFrameUi) {
                defaultFrameUi.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The name label is filled first and stays visible in both branches. The widgets then
        /// split on whether pictureURL is the NOT_FRIEND marker.
        /// </summary>
        private void Refresh(string userName, string pictureURL, string photoSpriteName, string frameSpriteName)
        {
            // userNameUi
            if (userNameUi != null) {
                userNameUi.text = userName;
                userNameUi.gameObject.SetActive(true);
            }

            // userprofile
            bool isClientProfile = pictureURL != "NOT_FRIEND";
            // Any value other than the marker takes the profile branch, including null or an empty
            // URL.
            if (isClientProfile) {
                // frame
                if (frameUi != null) {
                    // A null or empty name, or the NONE marker, means there is no custom frame, so
                    // frameUi is hidden.
                    if (!string.IsNullOrEmpty(frameSpriteName) && frameSpriteName != "NONE") {
                        frameUi.spriteName = frameSpriteName;
                        frameUi.gameObject.SetActive(true);
                    }
                    else {
                        frameUi.gameObject.SetActive(false);
                    }
                }

                if (defaultFrameUi != null) {
                    // Must run after the frame step: the default frame shows only when frameUi
                    // exists but ended up inactive. activeSelf is read so that an inactive
                    // parent does not affect the choice.
                    var defaultFrameUiShouldBeActive = frameUi != null && !frameUi.gameObject.activeSelf;
                    defaultFrameUi.gameObject.SetActive(defaultFrameUiShouldBeActive);
                }

                // photo
                var pictureUiShouldBeActive = false;
                // A usable sprite name takes priority over the URL: photoUi gets the sprite and
                // pictureUi stays hidden. Otherwise the URL is loaded into pictureUi and photoUi
                // is hidden, so when both exist exactly one ends up active.
                if (!string.IsNullOrEmpty(photoSpriteName) && photoSpriteName != "NONE") {
                    if (photoUi) {
                        photoUi.spriteName = photoSpriteName;
                    }
                }
                else {
                    pictureUiShouldBeActive = true;
                    if (pictureUi) {
                        // Inside this branch pictureURL cannot equal the marker, so the URL is
                        // always passed on as it is.
                        ProfilePhotoManager.instance.LoadPhoto(pictureURL != "NOT_FRIEND" ? pictureURL : null, pictureUi);
                    }
                }

                if (pictureUi) {
                    pictureUi.gameObject.SetActive(pictureUiShouldBeActive);
                }

                if (photoUi) {
                    photoUi.gameObject.SetActive(!pictureUiShouldBeActive);
                }

                // The not-friend placeholder belongs only to the marker branch, so a real profile
                // hides it.
                if (notFriendPicUi) {
                    notFriendPicUi.gameObject.SetActive(false);
                }
            }
            else {
                // For the marker, every profile visual is hidden and only the placeholder image is
                // shown beside the name.
                if (pictureUi) {
                    pictureUi.gameObject.SetActive(false);
                }

                if (photoUi) {
                    photoUi.gameObject.SetActive(false);
                }

                if (frameUi) {
                    frameUi.gameObject.SetActive(false);
                }

                if (defaultFrameUi) {
                    defaultFrameUi.gameObject.SetActive(false);
                }

                if (notFriendPicUi) {
                    notFriendPicUi.gameObject.SetActive(true);
                }
            }
        }
    }
}
