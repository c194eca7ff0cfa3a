/*
 * Shows a popup about a friend with a message, a banner chosen by item type and OK/Cancel buttons,
 * then hides itself through SceneManager. Initialize reads up to six positional arguments into
 * fields and then calls _show. _show writes the message, refreshes the profile picture and picks
 * the banner before calling Show. The UI references that _show reads come from GetRefObject, so
 * they must be filled before Initialize reaches _show. Ok and Cancel each pass their stored
 * callback, or null, to SceneManager.instance.HideLayer.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using Zenletia.Support;
using static Zenletia.Model.GrowthyCode;

namespace Zenletia.World
{
    public class RequestItemPopupLayer : LayerManager
    {
        /// <summary>
        /// Selects the banner sprite in _show; any value that is neither HEART nor KEY falls
        /// through to the gem banner.
        /// </summary>
        public enum ItemType
        {
            HEART,
            KEY,
        };

        /// <summary>
        /// Callbacks that Ok and Cancel hand to HideLayer; while null, the layer is only hidden.
        /// </summary>
        System.Action _actionOk = null;
        System.Action _actionCancel = null;

        UILabel _label_msg = null;
        string _str_msg;
        private Model.GameFriend _m_game_friend = null;
        private UserProfileUI profileUi;
        /// <summary>
        /// Defaults to HEART, so the heart banner shows when param[5] is missing or null.
        /// </summary>
        RequestItemPopupLayer.ItemType _itemType = ItemType.HEART;
        UISprite _banner = null;

        public RequestItemPopupLayer()
        {

        }

        /* Use this for finalization */
        public void OnDestroy()
        {

            // Drops the friend and callback references when the object is destroyed.
            _m_game_friend = null;
            _actionOk = null;
            _actionCancel = null;
        }

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);
            // 기본 초기화.

            if (param[0] == null)
            {
                string tmpStr = Convert.ToString(param[0]);
                try
                {
                    _label_msg.text = tmpStr;
                }
                catch (ArgumentException ae)
                {
                    Zenletia.Support.Logger.Debug(ae.Message);

                    byte[] utf32Bytes = System.Text.Encoding.UTF32.GetBytes(tmpStr);
                    byte[] utf8Bytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF32, System.Text.Encoding.UTF8, utf32Bytes);
                    _label_msg.text = System.Text.Encoding.UTF8.GetString(utf8Bytes);
                }

            }

            // Positional arguments are [0] GameFriend, [1] bool for the OK button variant, [2]
            // message text, [3] OK callback, [4] cancel callback and [5] ItemType. Each slot is
            // read only when the array is long enough and the entry is non-null, so a missing or
            // null entry keeps the field's default.
            if (param.Length > 0 && param[0] != null)
            {
                _m_game_friend = (Zenletia.Model.GameFriend)param[0];
            }

            if (param.Length > 1)
            {
                if (param[1] != null)
                {
                    // A value of true hides the plain OK child so the WithCoin variant stays;
                    // false hides WithCoin instead; null touches neither.
                    if ((bool)param[1] == true)
                    {
                        transform.Find("BtnOk").Find("Normal").gameObject.SetActive(false);
                    }
                    else
                    {
                        transform.Find("BtnOk").Find("WithCoin").gameObject.SetActive(false);
                    }
                }
            }

            if (param.Length > 2)
            {
                if (param[2] != null)
                {
                    _str_msg = (string)param[2];
                }
            }

            if (param.Length > 3)
            {
                if (param[3] != null)
                {
                    _actionOk = (System.Action)param[3];
                }
            }

            if (param.Length > 4)
            {
                if (param[4] != null)
                {
                    _actionCancel = (System.Action)param[4];
                }
            }

            if (param.Length > 5)
            {
                if (param[5] != null)
                {
                    _itemType = (RequestItemPopupLayer.ItemType)param[5];
                }
            }

            // Runs after every argument is read, since _show uses _str_msg, _m_game_friend and
            // _itemType.
            _show();
        }

        protected override void GetRefObject()
        {
            // Children are looked up by fixed paths; if one is renamed, Find returns null and the
            // GetComponent call throws.
            _label_msg = transform.Find("LabelMsg").GetComponent<UILabel>();

            profileUi = transform.Find("Picture").GetComponent<UserProfileUI>();

            _banner = transform.Find("BG/Banner").GetComponent<UISprite>();
        }

        protected override void SetActiveStatus()
        {
        }

        protected override Vector3 GetInitPosition()
        {
            // Initial position supplied to LayerManager: centered on x and 250 units up on y.
            return new Vector3(0.0f, 250.0f, 0);
        }

        void _show()
        {
            // Sets the label to the message from param[2], or to null when none was given.
            _label_msg.text = _str_msg;

            profileUi.Refresh(_m_game_friend);

            if (_itemType == RequestItemPopupLayer.ItemType.HEART)
            {
                _banner.spriteName = "ui_heart_popup_backimage";
            }
            else if (_itemType == RequestItemPopupLayer.ItemType.KEY)
            {
                _banner.spriteName = "ui_key_popup_backimage";
            }
            else
            {
                _banner.spriteName = "ui_gem_popup_backimage";
            }


            Show(null, null);
        }



        public void Ok()
        {
            // With a callback set, HideLayer receives it; otherwise the layer is hidden with null,
            // the same as _close.
            if (_actionOk != null)
            {
                SceneManager.instance.HideLayer(_actionOk);
            }
            else
            {
                _close();
            }
        }

        public void Cancel()
        {
            if (_actionCancel != null)
            {
                SceneManager.instance.HideLayer(_actionCancel);
            }
            else
            {
                SceneManager.instance.HideLayer(null);
            }
        }

        private void _close()
        {
            SceneManager.instance.HideLayer(null);
        }
    }
}
