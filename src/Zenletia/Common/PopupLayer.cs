using System;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Common
{
    /// <summary>
    /// The message box that SceneManager.ShowPopup opens. Its parameters are the message, the
    /// PopupType, the OK callback, the cancel callback and the text pivot. GENERAL has only an OK
    /// button; CONFIRM and APPLICATION_QUIT ask OK or cancel. Either button closes the popup and
    /// then runs its callback.
    /// </summary>
    public class PopupLayer : LayerManager
    {
        public enum PopupType
        {
            GENERAL,
            CONFIRM,
            APPLICATION_QUIT
        }

        private UILabel message;
        private GameObject okButton;
        private GameObject cancelButton;

        private PopupType popupType;
        private Action okCallback;
        private Action cancelCallback;
        private bool closing;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            string msg = string.Empty;
            UIWidget.Pivot pivot = UIWidget.Pivot.Center;
            popupType = PopupType.GENERAL;
            okCallback = null;
            cancelCallback = null;
            closing = false;

            if (param != null)
            {
                if (param.Length > 0 && param[0] != null) msg = param[0].ToString();
                if (param.Length > 1 && param[1] is PopupType) popupType = (PopupType)param[1];
                if (param.Length > 2) okCallback = param[2] as Action;
                if (param.Length > 3) cancelCallback = param[3] as Action;
                if (param.Length > 4 && param[4] is UIWidget.Pivot) pivot = (UIWidget.Pivot)param[4];
            }

            message.text = msg;
            message.pivot = pivot;
            cancelButton.SetActive(popupType != PopupType.GENERAL);

            Show(null, null);
        }

        protected override void GetRefObject()
        {
            message = transform.Find("Body/Message").GetComponent<UILabel>();
            okButton = transform.Find("Body/Ok").gameObject;
            cancelButton = transform.Find("Body/Cancel").gameObject;
        }

        protected override void SetActiveStatus()
        {
            okButton.SetActive(true);
        }

        void Ok()
        {
            CloseWith(okCallback);
        }

        void Cancel()
        {
            CloseWith(cancelCallback);
        }

        private void CloseWith(Action callback)
        {
            // The scene manager refuses a hide while a show plays; such a tap leaves the popup closable.
            if (closing || SceneManager.instance.onPlayAnim)
                return;
            closing = true;
            SoundManager.instance.PlaySound("button_click");
            SceneManager.instance.HideLayer(callback);
        }
    }
}
