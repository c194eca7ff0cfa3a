/*
 * Runs the layer shown before entering the grand prix. Initialize shows the layer, hides an
 * optional GameObject passed as the first parameter, starts the looping medal animation and
 * downloads a localized background image while a loading indicator is visible. MoveToGrandPrix
 * checks the player's active stage against the bracket of the current grand prix, shows a
 * restriction popup when it does not fit, and otherwise enters the GrandPrix scene, first asking
 * for privacy agreement once and remembering it in PlayerPrefs. Close hides the layer and stops
 * the medal coroutine in the hide callback.
 */
using System;
using System.Collections;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class GrandPrixJoinLayer : LayerManager
    {
        /// <summary>
        /// Medal frames shown in order, one every 0.04 s; after the last one the animation pauses
        /// 1.5 s and restarts at the first.
        /// </summary>
        private string[] spriteNames =
        {
            "TimeRecord_title_ani0",
            "TimeRecord_title_ani1",
            "TimeRecord_title_ani2",
            "TimeRecord_title_ani3",
            "TimeRecord_title_ani4",
            "TimeRecord_title1",
        };
        
        private GameObject loading;
        private UISprite medalSprite;
        private UITexture noticeTexture;
        private Coroutine coMedalAnimation;
        private Button readyButton;
        /// <summary>
        /// Position in spriteNames for the next medal frame; reset to 0 in Initialize and on each
        /// wrap.
        /// </summary>
        private int index;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            Show(null, null);

            if (param != null)
            {
                for (int i = 0; i < param.Length; i++)
                {
                    // Only the first parameter is used; it is deactivated when it is a GameObject
                    // and ignored otherwise.
                    if (0.Equals(i))
                    {
                        GameObject param0 = param[i] as GameObject;
                        if (null != param0)
                        {
                            param0.SetActive(false);
                        }
                    }
                }
            }

            index = 0;
            coMedalAnimation = StartCoroutine(MedalAnimation());

            if (null != loading)
            {
                loading.SetActive(true);
                // The loading indicator stays visible until the image arrives, and the download is
                // requested only when the Loading child was found.
                LoadWebImage("grandprix/grandprix_join_bg");
            }

            readyButton.soundOnClick = "grandprix_join";
        }

        protected override void GetRefObject()
        {
            Transform root = transform;
            medalSprite = root.Find("Top/Roof/Medal").gameObject.GetComponent<UISprite>();
            loading = root.Find("Loading").gameObject;
            noticeTexture = root.Find("Body/Background").gameObject.GetComponent<UITexture>();
            readyButton = root.Find("Body/Ready").gameObject.GetComponent<Button>();
        }

        private void MoveToGrandPrix()
        {
            int activeStage = SingletonGameobject<LocalInfo>.instance.User.activeStage;
            bool isEligibility = false;
            string restrictionMessage = string.Empty;
            // Eligibility is judged by the user's active stage; a join type not listed here lets
            // everyone in.
            switch (SharedData.instance.grandPrix.grandPrixJoinType)
            {
                case GrandPrixJoinType.JUNIOR:
                    int junior = 300;
                    // Junior allows stages up to 300 inclusive.
                    isEligibility = activeStage <= junior;
                    restrictionMessage = string.Format(ScriptLocalization.Get("Text.GrandPrix.Join.Participation.Restriction.message_1"), junior);
                    break;
                case GrandPrixJoinType.SENIOR:
                    int seniorMin = 301;
                    int seniorMax = 1000;
                    // Senior allows 301 up to 999, since 1000 itself is excluded here and belongs
                    // to Pro; for example stage 1000 fails this check but passes the Pro one.
                    isEligibility = seniorMin <= activeStage && activeStage < seniorMax;
                    restrictionMessage = string.Format(ScriptLocalization.Get("Text.GrandPrix.Join.Participation.Restriction.message_2"), seniorMin, seniorMax);
                    break;
                case GrandPrixJoinType.PRO:
                    int pro = 1000;
                    // Pro allows stage 1000 and above.
                    isEligibility = pro <= activeStage;
                    restrictionMessage = string.Format(ScriptLocalization.Get("Text.GrandPrix.Join.Participation.Restriction.message_3"), pro);
                    break;
                default:
                    isEligibility = true;
                    break;
            }

            if (!isEligibility)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, restrictionMessage, UIWidget.Pivot.Center,
                () =>
                {
                }, () =>
                {
                });
                return;
            }

            // The PlayerPrefs key is only written after the server accepts the privacy agreement,
            // so its presence skips the consent popup.
            if (PlayerPrefs.HasKey("GrandPrixJoinAgree"))
            {
                SceneManager.instance.GoToScene("GrandPrix", null);
            }
            else
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.GrandPrix.Privacy.Description"), UIWidget.Pivot.Center,
                () =>
                {
                    // The first popup callback sends the agreement; the flag is stored and the
                    // scene changes only when the request succeeds.
                    ApiRequest.BattlePrivacyAgree().Call((Result result) =>
                    {
                        PlayerPrefs.SetInt("GrandPrixJoinAgree", 1);
                        PlayerPrefs.Save();
                        SceneManager.instance.GoToScene("GrandPrix", null);
                    }, (apiErrorType) =>
                    {
                        // On failure the error is only logged, so no flag is stored and the
                        // consent popup appears again on the next attempt.
                        Zenletia.Support.Logger.Debug("##### BattleRank StartGame Api Error : " + apiErrorType);
                    });
                }, () =>
                {
                });
            }            
        }

        private void LoadWebImage(string url)
        {
            // The address is the CDN base plus the localized texture name with a png extension.
            string textureUrl = string.Format("{0}.{1}", "http://game-cdn.example/prod/img/" + ZenleTiaUtils.GetLocalizeTextureName(url), "png");
            SingletonGameobject<MainController>.instance.webImageDownloader.Request(textureUrl, null, (Texture2D texture) =>
            {
                // A null texture leaves the loading indicator showing and the background hidden.
                if (null != texture)
                {
                    if (null != loading)
                    {
                        loading.SetActive(false);
                    }
                    if (null != noticeTexture)
                    {
                        noticeTexture.mainTexture = texture;
                        noticeTexture.gameObject.SetActive(true);
                    }
                }
            });
        }
        
        private void Close()
        {
            SceneManager.instance.HideLayer(() =>
            {
                // The medal coroutine is stopped inside the hide callback, once the layer has
                // finished hiding.
                StopCoroutine(coMedalAnimation);
            });
        }

        private IEnumerator MedalAnimation()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.04f);

                if (null != medalSprite)
                {
                    medalSprite.spriteName = spriteNames[index];
                    ++index;
                    // After the last frame the index wraps to 0 and the loop waits an extra 1.5 s
                    // before the 0.04 s frame wait.
                    if (spriteNames.Length <= index)
                    {
                        index = 0;
                        yield return new WaitForSeconds(1.5f);
                    }
                }
            }
        }
    }
}
