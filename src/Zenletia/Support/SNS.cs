using System;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Support.SNS_;

namespace Zenletia.Support
{
    /// <summary>
    /// The game's social facade: the LINE-like service on the device (its editor variant
    /// elsewhere), its events, the friend queries and the analytics that follow it. Screens reach
    /// sign-in, sign-out, the verification after login and the service's help, notice and terms
    /// pages through here.
    /// </summary>
    public class SNS : SingletonGameobject<SNS>
    {
        private ISNS sns;

        public SNSEvent snsEvent { get; private set; }
        public ISNSFriend snsFriend { get; private set; }

        public SnsState SnsState
        {
            get { return sns.SnsState; }
        }

        private void Awake()
        {
            _dontDestroyOnLoad();

            snsEvent = new SNSEvent();
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                sns = new SNSLine();
            else
                sns = new SNSLineEditor();

            snsFriend = new SNSFriend();
            snsFriend.Initialize(sns);

            gameObject.AddComponent<SNSLineGrowthy>().Initialize(sns as SNSLine);
        }

        /// <summary>
        /// Starts the service; onEnd gets whether a valid token is kept, the country and the
        /// language of the device.
        /// </summary>
        public void Initialize(Action<bool, string, string> onEnd)
        {
            sns.Initialize(snsEvent, gameObject, onEnd);
        }

        public void Login(bool autoLogin, Action<bool> onResult)
        {
            sns.Login(autoLogin, onResult);
        }

        public void Logout(Action<bool> onResult)
        {
            sns.Logout(onResult);
        }

        public void VerifyLine()
        {
            sns.VerifyLine();
        }

        /// <summary>
        /// Runs onLoginUser at once for a signed-in player. A guest is asked first to sign in
        /// (which restarts the game from the intro) and the action is dropped.
        /// </summary>
        public void SwitchToLoginUserIfGuest(Action onLoginUser)
        {
            if (!SingletonGameobject<LocalInfo>.instance.IsGuestUser)
            {
                if (onLoginUser != null)
                    onLoginUser();
                return;
            }

            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
                ScriptLocalization.Get("Text.Guest.SwitchToLogin"), UIWidget.Pivot.Center,
                () => sns.LeadToLogin(), null);
        }

        public void ShowSNSHelp()
        {
            sns.ShowSNSHelp();
        }

        public void ShowSNSNotice()
        {
            sns.ShowSNSNotice();
        }

        public void ShowSNSJagumTerms()
        {
            sns.ShowSNSJagumTerms();
        }

        public void ShowSNSTeukjungTerms()
        {
            sns.ShowSNSTeukjungTerms();
        }

        public void ShowSNSGachaProbabilityTable()
        {
            sns.ShowSNSGachaProbabilityTable();
        }
    }
}
