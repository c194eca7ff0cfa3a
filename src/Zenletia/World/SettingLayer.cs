/*
 * Drives a settings popup with on/off toggles for background music, sound effects and line
 * messages. Initialize reads the current flags from SoundManager and the local user info, and lays
 * out the labels and toggle knobs to match. It then sends a heart API request and shows the layer
 * when that request either succeeds or fails. Each toggle flips its cached flag, swaps the On/Off
 * labels, slides the knob with a short tween and stores the change. Sound settings go to
 * SoundManager, and the line-message flag goes to the server through a config save. Other private
 * methods open further layers or run SNS and Facebook actions.
 */
using UnityEngine;

namespace Zenletia.World
{
    public class SettingLayer : WorldPopupLayer
    {
        public UILabel bgmOn;
        public UILabel bgmOff;
        public UISprite bgmToggleButton;
        public UILabel soundEffectOn;
        public UILabel soundEffectOff;
        public UISprite soundEffectToggleButton;
        public UILabel lineMessageOn;
        public UILabel lineMessageOff;
        public UISprite lineMessageToggleButton;

        private bool bgmEnable;
        private bool soundEffectEnable;
        private bool lineMessageEnable;

        /// <summary>
        /// Local x offsets of a toggle knob: +45 for on and -45 for off. ShowInfo places the knob
        /// directly, while the toggle methods tween between these two points.
        /// </summary>
        private Vector3 onPosition = new Vector3(45, 0, 0);
        private Vector3 offPosition = new Vector3(-45, 0, 0);

        /// <summary>
        /// Shown on the version label as "Version" followed by this string with no space, giving
        /// Version1.0.1.
        /// </summary>
        string m_CurVersion = "1.0.1";


        /// <summary>
        /// Starting local position returned to the base popup class, 450 units up on y.
        /// </summary>
        protected override Vector3 GetInitPosition()
        {
            return new Vector3(0f, 450f, 0f);
        }

        /// <summary>
        /// GetInfo must run before ShowInfo, because ShowInfo only renders the cached flags.
        /// </summary>
        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            GetInfo();
            ShowInfo();

            // The result and the error type are both ignored; only the request's completion
            // triggers Show.
            Support.ApiRequest.CreateHeart().Call((Model.Result result) =>
            {
                Show();
            }, (Support.ApiErrorType apiErrorType) =>
            {
                Show();
            });


        }

        /// <summary>
        /// Looks up the nine toggle widgets by path under Body/.../TogggleButton and overwrites any
        /// references already assigned. The path spelling must match the hierarchy exactly.
        /// </summary>
        private void SetRefObject()
        {

            bgmOn = transform.Find("Body/Bgm/TogggleButton/On").GetComponent<UILabel>();
            bgmOff = transform.Find("Body/Bgm/TogggleButton/Off").GetComponent<UILabel>();
            bgmToggleButton = transform.Find("Body/Bgm/TogggleButton/Button").GetComponent<UISprite>();
            soundEffectOn = transform.Find("Body/SoundEffect/TogggleButton/On").GetComponent<UILabel>();
            soundEffectOff = transform.Find("Body/SoundEffect/TogggleButton/Off").GetComponent<UILabel>();
            soundEffectToggleButton = transform.Find("Body/SoundEffect/TogggleButton/Button").GetComponent<UISprite>();
            lineMessageOn = transform.Find("Body/LineMessage/TogggleButton/On").GetComponent<UILabel>();
            lineMessageOff = transform.Find("Body/LineMessage/TogggleButton/Off").GetComponent<UILabel>();
            lineMessageToggleButton = transform.Find("Body/LineMessage/TogggleButton/Button").GetComponent<UISprite>();
        }

        /// <summary>
        /// Caches the three flags. Later toggles flip these cached copies instead of re-reading
        /// their sources.
        /// </summary>
        private void GetInfo()
        {
            lineMessageEnable = Support.LocalInfo.instance.User.recieveLineMsg;
			soundEffectEnable = 	SoundManager.instance.isEnableSE() ;
			bgmEnable = 	  SoundManager.instance.isEnableBGM() ; 

        }

        /// <summary>
        /// Sets each toggle's labels and knob position instantly, with no tween, so the popup opens
        /// already in its final state. It also sizes the coupon and purchase underlines to their
        /// text widths and writes the version label.
        /// </summary>
        private void ShowInfo()
        {
			if(lineMessageEnable)
            {
                lineMessageOn.gameObject.SetActive(true);
                lineMessageOff.gameObject.SetActive(false);
                lineMessageToggleButton.transform.localPosition = this.onPosition;
            }
            else
            {
                this.lineMessageOn.gameObject.SetActive(false);
                this.lineMessageOff.gameObject.SetActive(true);
                this.lineMessageToggleButton.transform.localPosition = this.offPosition;
            }

            if(soundEffectEnable)
            {
                this.soundEffectOn.gameObject.SetActive(true);
                this.soundEffectOff.gameObject.SetActive(false);
                this.soundEffectToggleButton.transform.localPosition = this.onPosition;
            }
            else
            {
                this.soundEffectOn.gameObject.SetActive(false);
                this.soundEffectOff.gameObject.SetActive(true);
                this.soundEffectToggleButton.transform.localPosition = this.offPosition;
            }
            if(bgmEnable)
            {
                this.bgmOn.gameObject.SetActive(true);
                this.bgmOff.gameObject.SetActive(false);
                this.bgmToggleButton.transform.localPosition = this.onPosition;
            }
            else
            {
                this.bgmOn.gameObject.SetActive(false);
                this.bgmOff.gameObject.SetActive(true);
                this.bgmToggleButton.transform.localPosition = this.offPosition;
            }

            //クーポン下線
            transform.Find("Body/Bottom/Coupon/Underline").GetComponent<UISprite>().width = transform.Find("Body/Bottom/Coupon/Text").GetComponent<UILabel>().width;

            //購入情報
            transform.Find("Body/Bottom/Purchase/Underline").GetComponent<UISprite>().width = transform.Find("Body/Bottom/Purchase/Text").GetComponent<UILabel>().width;


            //バージョン表示
            transform.Find("Body/Bottom/Version/Text").GetComponent<UILabel>().text = "Version" + m_CurVersion;

        }

        #region プッシュ通知
        /// <summary>
        /// プッシュ通知設定表示
        /// </summary>
        private void ShowPushNotification()
        {
            // HidePrevLayerType.NONE opens the new layer on top without hiding this settings
            // popup.
            SceneManager.instance.ShowLayer("PushNotificationLayer", SceneManager.HidePrevLayerType.NONE);
        }
        #endregion


        #region チュートリアル
        /// <summary>
        /// チュートリアル表示
        /// </summary>
        private void ShowTutorial()
        {
            SceneManager.instance.ShowLayer("TutorialListLayer", SceneManager.HidePrevLayerType.NONE);

        }
        #endregion

        #region SNS操作
        /// <summary>
        /// SNSヘルプ表示
        /// </summary>
        private void ShowHelp()
        {
            Support.SNS.instance.ShowSNSHelp();
        }

        /// <summary>
        /// SNSお知らせ表示
        /// </summary>
        private void ShowNotice()
        {
            Support.SNS.instance.ShowSNSNotice();
        }
        #endregion


        #region Facebook連携
        /// <summary>
        /// Facebookログアウト
        /// </summary>
        private void FBLogOut()
        {
            // Delegates entirely to the Facebook manager; this layer keeps no login state of its
            // own.
            Support.CFaceBook_Manager.instance.FBLogOut();
        }
        #endregion


        #region ニュース一覧

        /// <summary>
        /// ニュース一覧表示
        /// </summary>
        private void ShowEventNoticeBanner()
        {
            // Hands the banner layer a two-element parameter array holding null and false.
            SceneManager.instance.ShowLayer("EventNoticeBannerLayer", SceneManager.HidePrevLayerType.NONE, new object[] { null, false });
        }

        #endregion

        #region クーポン情報
        /// <summary>
        /// クーポン一覧表示
        /// </summary>
        private void ShowCouponInfo()
        {
            SceneManager.instance.ShowLayer("CouponInfoLayer", SceneManager.HidePrevLayerType.NONE, new object[] { true });
        }
        #endregion

        #region 購入情報
        /// <summary>
        /// 購入情報表示
        /// </summary>
        private void ShowPurchaseInfo()
        {
            SceneManager.instance.ShowLayer("PurchaseInfo_Layer", SceneManager.HidePrevLayerType.NONE, new object[] { true });
        }
        #endregion

		/// <summary>
		/// Slides a knob over 0.1 s by adding a fresh TweenPosition component. The tween destroys
		/// itself when it finishes, so finished tweens don't accumulate on the button.
		/// </summary>
		private void AddTweenPositionOnButton(GameObject go , Vector3 from, Vector3 to)
		{
			TweenPosition tw = go.AddComponent<TweenPosition>();
			tw.from = from;
			tw.to = to;
			tw.duration = 0.1f;
			tw.PlayForward();

			// EventDelegate.Set replaces any earlier onFinished handlers, leaving only the
			// self-destroy on this new tween.
			EventDelegate.Set(tw.onFinished, () =>
			{
				Destroy(tw);
			});
		}

		/// <summary>
		/// Flips the cached flag first, then updates the labels and knob, and finally passes the
		/// new state to SoundManager.
		/// </summary>
		private void ToggleSoundEffect()
		{
			soundEffectEnable = !soundEffectEnable;

			if(soundEffectEnable)
			{
				soundEffectOn.gameObject.SetActive(true);
				soundEffectOff.gameObject.SetActive(false);
                AddTweenPositionOnButton(soundEffectToggleButton.gameObject, offPosition, onPosition );
            }
			else
			{
				soundEffectOn.gameObject.SetActive(false);
				soundEffectOff.gameObject.SetActive(true);
                AddTweenPositionOnButton(soundEffectToggleButton.gameObject, onPosition, offPosition);
            }
			SoundManager.instance.SetEanbleSE(soundEffectEnable);
		}

        private void ToggleBgm()
        {
			bgmEnable = !bgmEnable;

			// The music state goes to SoundManager before the UI changes, the reverse of the sound
			// effect toggle's order.
			SoundManager.instance.SetEanbleBGM(bgmEnable, true);

            if(bgmEnable)
            {
                bgmOn.gameObject.SetActive(true);
                bgmOff.gameObject.SetActive(false);
                AddTweenPositionOnButton(bgmToggleButton.gameObject, offPosition , onPosition);
            }
            else
            {
                bgmOn.gameObject.SetActive(false);
                bgmOff.gameObject.SetActive(true);
				AddTweenPositionOnButton(bgmToggleButton.gameObject, onPosition, offPosition);
			}
        }


        /// <summary>
        /// This setting is saved to the server rather than to SoundManager. The UI changes before
        /// the request is sent.
        /// </summary>
        private void ToggleLineMessage()
        {
            this.lineMessageEnable = !this.lineMessageEnable;

            if(lineMessageEnable)
            {
                lineMessageOn.gameObject.SetActive(true);
                lineMessageOff.gameObject.SetActive(false);
                AddTweenPositionOnButton(lineMessageToggleButton.gameObject, offPosition , onPosition);
            }
            else
            {
                lineMessageOn.gameObject.SetActive(false);
                lineMessageOff.gameObject.SetActive(true);
				AddTweenPositionOnButton(lineMessageToggleButton.gameObject, onPosition, offPosition);
			}

            ServerUpdate();

        }

        /// <summary>
        /// Sends only the line-message flag, under the key receiveLineMsg. Call gets no callbacks,
        /// so the result isn't handled here and the local flag stays flipped either way.
        /// </summary>
        private void ServerUpdate()
        {
            var nameValues = new System.Collections.Hashtable();
            nameValues.Add("receiveLineMsg", lineMessageEnable);

            Support.ApiRequest.SaveConfig(nameValues)
                        .Call();
        }

        /// <summary>
        /// Opens the language selection layer without hiding this popup.
        /// </summary>
        private void ShowLanguageSelect()
        {
            SceneManager.instance.ShowLayer("LanguageSelectLayer", SceneManager.HidePrevLayerType.NONE);
        }


        /// <summary>
        /// Only defers to the base popup close. Nothing is saved here, because each toggle applies
        /// its change at once.
        /// </summary>
        protected override void Close()
        {
            base.Close();
        }
    }
}
