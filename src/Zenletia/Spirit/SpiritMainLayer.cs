/*
 * Runs the spirit screen. On open it fetches the user's spirits and feed stock from the server,
 * stores the active spirit in the shared SpiritManager, and builds the model, satiety bar and feed
 * button. An intro coroutine then ends by enabling touch and feeding. Feeding is a chain of
 * callbacks: RequestFeed sends the request, SpiritEatAction plays the eating animations, UpdateExp
 * shows hearts or the level-up sequence, and UpdateSatiety refreshes the bar and re-enables input.
 * Most steps advance when the model reports that a feeling or spirit animation finished, so each
 * step replaces the model's OnFeelingAnimationFinished or OnSpiritAnimationFinished handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HTTP;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Menu;
using Zenletia.Tutorial;

namespace Zenletia.Spirit
{
    public class SpiritMainLayer : LayerManager
    {
        #region instance field

		////////////////////////////////////////////////////////////
		// refObj

        private GameObject wordBubble;
        private UISprite feedRatingIcon;
        private UIProgressBar feedRatingProgressbar;
        /// <summary>
        /// Separate Spine overlay played once per feed; FeedAnimAnimationFinished hides it again
        /// when its track completes.
        /// </summary>
        private Spine.Unity.SkeletonAnimation spiritBaseModelFeedAnim;
        /// <summary>
        /// Touch hit area; SetActiveTouchSpirit toggles it to block touches while a reaction or
        /// feed sequence is running.
        /// </summary>
        private GameObject spiritBaseModelTouch;
        private SpiritBaseModel spiritBaseModel;
        private GameObject menuButtons;
        private GameObject menuButtonFeed;

        // variable
        public List<UserSpirit> userSpirits;

        /// <summary>
        /// Feed items the user holds, as reported by the server; zero makes RequestFeed show a
        /// popup instead of sending, and keeps the feed button's collider off.
        /// </summary>
        private int userSpiritFeedCount;
        /// <summary>
        /// Level-up flag from the latest feed response; it selects which branch UpdateExp plays.
        /// </summary>
        private bool isSpiritLevelUp;
        /// <summary>
        /// Successful feeds since this layer opened; UpdateExp maps 1 to HEART_1, 2–4 to HEART_2
        /// and 5 or more to HEART_3.
        /// </summary>
        private int feedSpiritCount;
        /// <summary>
        /// Touches since the last irritated reaction; the tenth touch plays an irritated feeling
        /// and resets this to 0.
        /// </summary>
        private int touchSpiritCount;
        /// <summary>
        /// Satiety step saved just before a feed request, so UpdateSatiety can tell whether feeding
        /// raised the step.
        /// </summary>
        private int currentSpiritSatietyStep;

        #endregion

        #region instance method

        // initialize
        public override void Initialize(object[] param = null)
        {
            base.Initialize(param);

            // Show defers building the screen until the spirit data request succeeds.
            Show();
        }

        /// <summary>
        /// Paths must match the prefab hierarchy: Transform.Find returns null for a missing child,
        /// and the following .gameObject or GetComponent call then throws.
        /// </summary>
        protected override void GetRefObject()
        {
            Transform myTransform = transform;

            wordBubble              = myTransform.Find("Contents/FeedAndWord/Word").gameObject;
            feedRatingIcon          = myTransform.Find("Contents/FeedAndWord/FeedRating/Icon").GetComponent<UISprite>();
            feedRatingProgressbar   = myTransform.Find("Contents/FeedAndWord/FeedRating").GetComponent<UIProgressBar>();
            spiritBaseModelFeedAnim = myTransform.Find("Contents/SpiritBaseModelContainer/FeedAnim").GetComponent<Spine.Unity.SkeletonAnimation>();
            spiritBaseModelTouch    = myTransform.Find("Contents/SpiritBaseModelContainer/Touch").gameObject;
            menuButtons             = myTransform.Find("Menu").gameObject;
            menuButtonFeed          = myTransform.Find("Menu/Feed").gameObject;
        }

        /// <summary>
        /// The word bubble, satiety bar and menu start hidden; StartMainScene shows the menu, and
        /// the first SetWordBubble(false) shows the bar.
        /// </summary>
        protected override void SetActiveStatus()
        {
            wordBubble.SetActive(false);
            feedRatingProgressbar.gameObject.SetActive(false);
            menuButtons.SetActive(false);
        }

        /// <summary>
        ///  表示
        /// </summary>
        private void Show()
        {
            // Every Init step reads state that the response stored in SpiritManager, so they run
            // inside the success callback; on failure RequestSpiritInfos closes the layer instead.
            RequestSpiritInfos(() =>
            {
                SoundManager.instance.PlayBGM("spirit_bgm");

                InitFeedRating();
                InitFeedAnim();
                InitSpiritBaseModel();
                InitMenuButtonFeed();

                // コルーチン開始
                StartCoroutine(StartMainScene());

                Show(null, null);
            });
        }

        private void RequestSpiritInfos(Action callbackFunc = null)
        {
			// On success this stores the active spirit and its background in SpiritManager and
			// keeps the spirit list and feed count here. It also subscribes OnSetSpiritSatiety to
			// the manager's timer; OnDestroy removes that subscription.
			ApiRequest.Spirit().Call (    delegate(Result result) {
				SingletonGameobject<SpiritManager>.instance.SetUserActiveSpirit(result.userActiveSpirit);
				this.userSpirits = result.userSpirits;
				this.userSpiritFeedCount = result.userSpiritFeedCount;
				SingletonGameobject<SpiritManager>.instance.SetUserActiveSpiritBackground(result.userActiveSpiritBackground);
				SingletonGameobject<SpiritManager>.instance.onTimerCallbackFunc += OnSetSpiritSatiety;

				if (callbackFunc != null) {
					callbackFunc ();
				}
			}, delegate(ApiErrorType errorType) {
				TLog.Log(errorType.ToString());
				// A failed fetch closes the layer without running the callback, so none of the
				// Init steps run.
				Close ();
			});
        }

        /// <summary>
        /// 満腹度初期化
        /// </summary>
        private void InitFeedRating()
        {
            // Sets the bar directly with no tween; later changes go through the 0.5 s tween in
            // SetSpiritSatiety.
            feedRatingProgressbar.value = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyRatio();
        }

        /// <summary>
        /// フィードアニメ初期化
        /// </summary>
        private void InitFeedAnim()
        {
            // Complete is raised when the overlay's animation ends; the handler clears the track
            // and hides the overlay so the next feed can replay it.
            spiritBaseModelFeedAnim.state.Complete += FeedAnimAnimationFinished;
            spiritBaseModelFeedAnim.gameObject.SetActive(false);
        }

        /// <summary>
        /// スピリットベースモデル初期化
        /// </summary>
        private void InitSpiritBaseModel()
        {
            GameObject parent = transform.Find("Contents/SpiritBaseModelContainer").gameObject;

            // The manager attaches the base model under this container; Init and SetExpRatio then
            // load the active spirit, its background and the current experience ratio.
            spiritBaseModel = SingletonGameobject<SpiritManager>.instance.AttachBaseModel(parent);
            spiritBaseModel.Init(SingletonGameobject<SpiritManager>.instance.userActiveSpirit, SingletonGameobject<SpiritManager>.instance.userActiveSpiritBackground);
            spiritBaseModel.SetExpRatio(SingletonGameobject<SpiritManager>.instance.GetSpiritExpRatio(SingletonGameobject<SpiritManager>.instance.userActiveSpirit));
        }

        /// <summary>
        /// フードボタン初期化
        /// </summary>
        private void InitMenuButtonFeed()
        {
            SetMenuButtonFeed();
        }

        /// <summary>
        /// メイン画面開始
        /// </summary>
        private IEnumerator StartMainScene()
        {
            // Touch and feeding stay blocked for the whole intro and are only re-enabled by the
            // feeling callback at its end.
            StartCoroutine(SetActiveTouchSpirit(false));
            SetEnableMenuButtonFeed(false);

            // When the daily sleep display applies, the spirit sleeps with a ZZZ feeling for 3
            // seconds before the menu appears.
            if (ZenleTiaUtils.IsShowSpiritDailySleep())
            {
                spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.SLEEP);
                spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.ZZZ);

                yield return new WaitForSeconds(3.0f);
            }
            menuButtons.SetActive(true);

            SpiritSatiety currentSpiritSatiety = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyStep();
            // With no satiety step the intro stops here, and touch and the feed button stay
            // disabled.
            if(currentSpiritSatiety == null)
            {
                yield break;
            }

            // Idle animation chosen by satiety: IDLE_1 for step 2 or below, IDLE_2 above that.
            SetSpiritAnimIdle(currentSpiritSatiety);

            yield return new WaitForSeconds(2.0f);

            // アニメ
            if(currentSpiritSatiety.step <= 1)
            {
                // Intro feeling by step: step 1 or below gives RAIN_1, steps 2–3 give TWINKLE, and
                // 4 and up give NOTE; for example, step 3 shows TWINKLE.
                SetWordBubble(true, SpiritBaseModel.FeelingType.RAIN_1);
                spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.RAIN_1);
            }
            else if(currentSpiritSatiety.step <= 3)
            {
                SetWordBubble(true, SpiritBaseModel.FeelingType.TWINKLE);
                spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.TWINKLE);
            }
            else
            {
                SetWordBubble(true, SpiritBaseModel.FeelingType.NOTE);
                spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.NOTE);
            }

            // コールバック
            spiritBaseModel.OnFeelingAnimationFinished = () =>
            {
                // Runs when the intro feeling ends. It sets the icon to face0 for step 2 or below,
                // face1 for steps 3–4 and face2 above that.
                if (currentSpiritSatiety.step <= 2)
                {
                    feedRatingIcon.spriteName = "spirit_eat_level_face0";
                }
                else if (currentSpiritSatiety.step <= 4)
                {
                    feedRatingIcon.spriteName = "spirit_eat_level_face1";
                }
                else
                {
                    feedRatingIcon.spriteName = "spirit_eat_level_face2";
                }

                // Ends the intro: hides the bubble, shows the bar, enables touch after 1 second
                // and enables the feed button, which stays off if no feed is left.
                SetWordBubble(false);
                StartCoroutine(SetActiveTouchSpirit(true, 1.0f));
                SetEnableMenuButtonFeed(true);
            };
        }

        /// <summary>
        /// ワードバブルの表示処理
        /// </summary>
        /// <param name="isShow">If set to <c>true</c> is show.</param>
        /// <param name="feelingType">Feeling type.</param>
        private void SetWordBubble(bool isShow, SpiritBaseModel.FeelingType feelingType = SpiritBaseModel.FeelingType.NONE)
        {
            // Showing with NONE only hides the satiety bar, while hiding swaps the bubble back for
            // the bar, so this method never leaves both visible.
            if (isShow)
            {
                if (feelingType != SpiritBaseModel.FeelingType.NONE)
                {
                    wordBubble.SetActive(true);
                    UILabel word = wordBubble.transform.Find("Text").GetComponent<UILabel>();
                    // The key is built from the active spirit id and the enum name; for example,
                    // id 3 with TWINKLE gives Text.Spirit.Item.3.Word.TWINKLE.
                    word.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Word.{1}", SingletonGameobject<SpiritManager>.instance.userActiveSpirit.id, feelingType.ToString()));
                }

                feedRatingProgressbar.gameObject.SetActive(false);
            }
            else
            {
                wordBubble.SetActive(false);

                feedRatingProgressbar.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// スピリットア待機アニメ設定
        /// </summary>
        /// <param name="currentSpiritSatiety">Current spirit satiety.</param>
        private void SetSpiritAnimIdle(SpiritSatiety currentSpiritSatiety)
        {
            // Does nothing when the model or the step is null, so callers can pass the result of
            // GetSpiritSatietyStep unchecked.
            if (spiritBaseModel != null && currentSpiritSatiety != null)
            {
                if (currentSpiritSatiety.step <= 2)
                {
                    spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.IDLE_1);
                }
                else
                {
                    spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.IDLE_2);
                }
            }
        }

        /// <summary>
        /// スピリットタッチ
        /// </summary>
        private void TouchSpirit()
        {
            if(spiritBaseModel == null)
            {
                return;
            }
            // Touch is blocked at once so a reaction can't restart before TouchFinished re-enables
            // it.
            StartCoroutine(SetActiveTouchSpirit(false));

            // Touches 1–9 give a normal reaction; the 10th gives an irritated one and resets the
            // count.
            touchSpiritCount += 1;
            if(touchSpiritCount < 10)
            {
                SpiritSatiety currentSpiritSatiety = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyStep();
                if(currentSpiritSatiety != null)
                {
                    if(currentSpiritSatiety.step <= 1)
                    {
                        SetWordBubble(true, SpiritBaseModel.FeelingType.EAT);
                        spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.EAT);
                        // Invoke calls by method name, so renaming TouchFinished breaks this
                        // without a compile error. After 2.35 s it hides the bubble and re-enables
                        // touch.
                        Invoke("TouchFinished", 2.35f);
                        // The handler only clears itself, replacing any earlier handler, such as
                        // the intro's, so that one can't run again when this feeling ends.
                        spiritBaseModel.OnFeelingAnimationFinished = () =>
                        {
                            spiritBaseModel.OnFeelingAnimationFinished = null;
                        };
                    }
                    else
                    {
                        SpiritBaseModel.FeelingType[] touchWordBubbleTypes = new SpiritBaseModel.FeelingType[]
                        {
                            SpiritBaseModel.FeelingType.STAR,
                            SpiritBaseModel.FeelingType.SUNSET,
                            SpiritBaseModel.FeelingType.RAIN_2
                        };

                        // Random.Range with int arguments excludes the upper bound, so the index
                        // is 0, 1 or 2.
                        int randomIndex = UnityEngine.Random.Range(0, touchWordBubbleTypes.Length);
                        SetWordBubble(true, touchWordBubbleTypes[randomIndex]);
                        spiritBaseModel.SetFeeling(touchWordBubbleTypes[randomIndex]);

                        Invoke("TouchFinished", 2.35f);
                        spiritBaseModel.OnFeelingAnimationFinished = () =>
                        {
                            spiritBaseModel.OnFeelingAnimationFinished = null;
                        };
                    }
                }
            }
            else
            {
				// On the 10th touch one of ANGRY_1, ANGRY_2 or IRRITATION is picked at random.
				SpiritBaseModel.FeelingType[] irritationWordBubbleTypes = new SpiritBaseModel.FeelingType[]
				{
					SpiritBaseModel.FeelingType.ANGRY_1,
					SpiritBaseModel.FeelingType.ANGRY_2,
					SpiritBaseModel.FeelingType.IRRITATION
				};

				int randomIndex = UnityEngine.Random.Range(0, irritationWordBubbleTypes.Length);
				SetWordBubble(true, irritationWordBubbleTypes[randomIndex]);
				spiritBaseModel.SetFeeling(irritationWordBubbleTypes[randomIndex]);

                Invoke("TouchFinished", 2.35f);

                spiritBaseModel.OnFeelingAnimationFinished = () =>
                {
                    spiritBaseModel.OnFeelingAnimationFinished = null;
                };

                // Reset so the next nine touches get normal reactions again.
                touchSpiritCount = 0;
            }
        }

        /// <summary>
        /// スピリットタッチ判定の表示・非表示
        /// </summary>
        /// <param name="isActive">If set to <c>true</c> is active.</param>
        /// <param name="delayTime">Delay time.</param>
        private IEnumerator SetActiveTouchSpirit(bool isActive, float delayTime = 0)
        {
            // Later calls don't cancel pending ones, so whichever call's wait ends last sets the
            // final state. For example, a 1 s enable followed by a 0 s disable leaves touch
            // enabled after 1 s.
            yield return new WaitForSeconds(delayTime);

            spiritBaseModelTouch.SetActive(isActive);
        }

        /// <summary>
        /// タッチ終了
        /// </summary>
        private void TouchFinished()
        {
            // Ends a touch reaction: the bar comes back, and touch is usable again after 1 second.
            SetWordBubble(false);
            StartCoroutine(SetActiveTouchSpirit(true, 1.0f));
        }

        /// <summary>
        /// フード与える
        /// </summary>
        private void Feed()
        {
            if(spiritBaseModel == null)
            {
                return;
            }

            // The chain only starts when RequestFeed succeeds; its early returns (no feed, or the
            // spirit can't eat) skip the callback. Each later step runs from the previous step's
            // finish callback.
            RequestFeed(() =>
            {
                // Counted before UpdateExp, so the first feed of the session already counts as 1.
                feedSpiritCount++;
                SpiritEatAction(() =>
                {
                    UpdateExp(() =>
                    {
                        UpdateSatiety();
                    });
                });
            });
        }

        /// <summary>
        ///  フード与える
        /// </summary>
        /// <param name="callbackFunc"></param>
        private void RequestFeed(Action callbackFunc = null)
        {
            // With no feed left, a localized popup is shown and nothing is sent.
            if(userSpiritFeedCount <= 0)
            {
                string text = ScriptLocalization.Get("Text.Spirit.NoFeed");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, text);

                return;
            }

            // When the active spirit can't eat, each press toggles the no-eat bubble. A press
            // while no bubble is visible shows it for 3 seconds; a press while any bubble is
            // visible stops that coroutine and hides it.
            if(SingletonGameobject<SpiritManager>.instance.userActiveSpirit != null && !SingletonGameobject<SpiritManager>.instance.userActiveSpirit.isAbleEat)
            {
                if(!wordBubble.activeSelf)
                {
                    // Started by name so that StopCoroutine with the same string can stop it;
                    // renaming the method breaks both calls.
                    StartCoroutine("ShowWordBubbleNoEat");
                }
                else
                {
                    StopCoroutine("ShowWordBubbleNoEat");
                    HideWordBubbleNoEat();
                }

                return;
            }

            // Input stays blocked for the whole feed sequence; UpdateSatiety or the error callback
            // re-enables it.
            SetEnableMenuButtonFeed(false);
            StartCoroutine(SetActiveTouchSpirit(false));

            // そうしんまえの satietyを保存しておきます
            SpiritSatiety currentSpiritSatiety = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyStep();
            // Read before the request, because the response replaces the active spirit and with it
            // the step.
            currentSpiritSatietyStep = currentSpiritSatiety.step;

			Hashtable body = new Hashtable ();
			// Every feed request sends this same fixed feed id.
			body.Add ("feedId", "sf_0");
			ApiRequest.SpiritUseFeed (body).Call (    delegate(Result result) {
				SingletonGameobject<SpiritManager>.instance.SetUserActiveSpirit(result.userActiveSpirit);

				// Copies the response into the list entry with the same id; if none matches, only
				// SpiritManager is updated.
				UserSpirit userSpirit = userSpirits.Find(delegate(UserSpirit l) { return l.id == result.userActiveSpirit.id; });
				if(userSpirit != null)
				{
					userSpirit.mid = result.userActiveSpirit.mid;
					userSpirit.id = result.userActiveSpirit.id;
					userSpirit.level = result.userActiveSpirit.level;
					userSpirit.exp = result.userActiveSpirit.exp;
					userSpirit.satietyRemainSeconds = result.userActiveSpirit.satietyRemainSeconds;
					userSpirit.satietyEnd = result.userActiveSpirit.satietyEnd;
					userSpirit.appearProbability = result.userActiveSpirit.appearProbability;
					userSpirit.todayAppearCount = result.userActiveSpirit.todayAppearCount;
					userSpirit.todayEatCount = result.userActiveSpirit.todayEatCount;
					userSpirit.isAbleAppear = result.userActiveSpirit.isAbleAppear;
					userSpirit.isAbleEat = result.userActiveSpirit.isAbleEat;
					userSpirit.isActive = result.userActiveSpirit.isActive;
				}
				// SetMenuButtonFeed refreshes the count label and disables the button when the
				// count reaches 0.
				this.userSpiritFeedCount = result.userSpiritFeedCount;
				this.isSpiritLevelUp = result.isSpiritLevelUp;
				SetMenuButtonFeed();

				if (callbackFunc != null)
				{
					callbackFunc();
				}
			}, delegate(ApiErrorType errorType) {
				// On failure the feed chain never starts, so input is re-enabled here, with touch
				// back immediately rather than after the usual 1 second.
				TLog.Log(errorType.ToString());
				SetEnableMenuButtonFeed(true);
				StartCoroutine(SetActiveTouchSpirit(true));
			});
        }

        /// <summary>
        /// スピリット食べるアクション
        /// </summary>
        private void SpiritEatAction(Action callbackFunc = null)
        {
            if(spiritBaseModel == null)
            {
                return;
            }

            // Counts completed IDLE_3 animations inside the closure; each call gets its own
            // counter.
            int spiritAnimIdle3Count = 0;

            // SE再生
            SoundManager.instance.PlaySound("spirit_yummy");

            // アニメ再生
            spiritBaseModelFeedAnim.gameObject.SetActive(true);
            // Plays the overlay once on track 0; FeedAnimAnimationFinished hides it when it
            // completes.
            spiritBaseModelFeedAnim.state.SetAnimation(0, "animation", false);

            // Eat sequence: EAT_1, then EAT_2, then IDLE_3 three times. Each stage installs the
            // next handler when the model reports that its animation finished.
            spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.EAT_1);

            // コールバック
            spiritBaseModel.OnSpiritAnimationFinished = () =>
            {
                spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.EAT_2);

                // コールバック
                spiritBaseModel.OnSpiritAnimationFinished = () =>
                {
                    spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.IDLE_3);

                    // コールバック
                    spiritBaseModel.OnSpiritAnimationFinished = () =>
                    {
                        spiritAnimIdle3Count += 1;
                        // After the third IDLE_3 the handler is cleared, the idle animation is set
                        // from the new satiety step, and the chain continues to UpdateExp.
                        if (spiritAnimIdle3Count == 3)
                        {
                            spiritBaseModel.OnSpiritAnimationFinished = null;
                            SpiritSatiety currentSpiritSatiety = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyStep();
                            SetSpiritAnimIdle(currentSpiritSatiety);
                            if (callbackFunc != null)
                            {
                                callbackFunc();
                            }
                        }
                    };
                };
            };

        }

        /// <summary>
        /// 経験値更新
        /// </summary>
        private void UpdateExp(Action callbackFunc = null)
        {
            // Spirit metadata, used here only for maxLevel.
            Zenletia.Model.Spirit spirit = SingletonGameobject<SpiritManager>.instance.activeSpiritMeta;

            if (!isSpiritLevelUp)
            {
                SpiritBaseModel.FeelingType feelingType = SpiritBaseModel.FeelingType.HEART_1;
                // Hearts grow with feeds this session: feedSpiritCount 1 gives HEART_1, 3 gives
                // HEART_2 and 7 gives HEART_3.
                if(feedSpiritCount > 1 && feedSpiritCount < 5)
                {
                    feelingType = SpiritBaseModel.FeelingType.HEART_2;
                }
                else if(feedSpiritCount >= 5)
                {
                    feelingType = SpiritBaseModel.FeelingType.HEART_3;
                }

                SetWordBubble(true, feelingType);

                // At max level the experience bar and its sound are skipped; otherwise the bar
                // tweens to the new ratio over 0.5 s.
                if(spirit.maxLevel > SingletonGameobject<SpiritManager>.instance.userActiveSpirit.level)
                {
                    spiritBaseModel.SetExpRatio(SingletonGameobject<SpiritManager>.instance.GetSpiritExpRatio(SingletonGameobject<SpiritManager>.instance.userActiveSpirit), 0.5f);
                    SoundManager.instance.PlaySound("se_new_grade_2");
                }

                spiritBaseModel.SetFeeling(feelingType);

                // The chain continues once the heart feeling ends.
                spiritBaseModel.OnFeelingAnimationFinished = () =>
                {
                    SetWordBubble(false);

                    if (callbackFunc != null)
                    {
                        callbackFunc();
                    }
                };
            }
            else
            {
                SoundManager.instance.PlaySound("se_new_grade_2");
                // Level-up plays the growth animation with LIGHT and fills the experience bar to
                // 1.0 as the old level completes.
                spiritBaseModel.SetSpiritAnim(SpiritBaseModel.SpiritAnimType.GROWING_UP);
                SetWordBubble(true, SpiritBaseModel.FeelingType.LIGHT);
                spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.LIGHT);
                spiritBaseModel.SetExpRatio(1.0f, 0.5f);

                // After the growth animation: level-up sound, the bar tweened to the new ratio
                // unless at max level, the model reset via SetSpirit with the updated spirit, and
                // the menu image updated. FIREWORK then plays before the chain continues.
                spiritBaseModel.OnSpiritAnimationFinished = () =>
                {
                    spiritBaseModel.OnSpiritAnimationFinished = null;

                    SoundManager.instance.PlaySound("se_level_up_2");

                    if (spirit.maxLevel > SingletonGameobject<SpiritManager>.instance.userActiveSpirit.level)
                    {
                        spiritBaseModel.SetExpRatio(SingletonGameobject<SpiritManager>.instance.GetSpiritExpRatio(SingletonGameobject<SpiritManager>.instance.userActiveSpirit), 0.5f);
                    }

                    spiritBaseModel.SetSpirit(SingletonGameobject<SpiritManager>.instance.userActiveSpirit, false);
                    if (MenuManager.instance != null)
                    {
                        MenuManager.instance.UpdateSpiritMenuSpiritImage(SingletonGameobject<SpiritManager>.instance.userActiveSpirit);
                    }

                    SetWordBubble(true, SpiritBaseModel.FeelingType.FIREWORK);
                    spiritBaseModel.SetFeeling(SpiritBaseModel.FeelingType.FIREWORK);

                    // コールバック
                    spiritBaseModel.OnFeelingAnimationFinished = () =>
                    {
                        SetWordBubble(false);

                        if (callbackFunc != null)
                        {
                            callbackFunc();
                        }
                    };
                };
            }

        }

        /// <summary>
        /// 満腹度更新
        /// </summary>
        private void UpdateSatiety()
        {
            SpiritSatiety currentSpiritSatiety = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyStep();
            if(currentSpiritSatiety != null)
            {
                SetSpiritSatiety(currentSpiritSatiety);

                // Fires when the step rose above the one saved before feeding; since every step is
                // at least 2 or at most 4, the two clauses together reduce to that rise.
                if(currentSpiritSatiety.step > currentSpiritSatietyStep && currentSpiritSatiety.step >= 2
					|| currentSpiritSatiety.step > currentSpiritSatietyStep && currentSpiritSatiety.step <= 4)
                {
                    SoundManager.instance.PlaySound("boss_bonus_acquire");

                    // A rise plays a bonus sound and a random flower feeling (index 0–2), and
                    // input returns only after the feeling ends.
                    SpiritBaseModel.FeelingType[] wordBubbleTypes = new SpiritBaseModel.FeelingType[]
                    {
                        SpiritBaseModel.FeelingType.FLOWER_1,
                        SpiritBaseModel.FeelingType.FLOWER_2,
                        SpiritBaseModel.FeelingType.FLOWER_3
                    };

                    int randomIndex = UnityEngine.Random.Range(0, wordBubbleTypes.Length);
                    SetWordBubble(true, wordBubbleTypes[randomIndex]);
                    spiritBaseModel.SetFeeling(wordBubbleTypes[randomIndex]);

                    spiritBaseModel.OnFeelingAnimationFinished = () =>
                    {
                        SetWordBubble(false);
                        StartCoroutine(SetActiveTouchSpirit(true, 1.0f));
                        SetEnableMenuButtonFeed(true);
                        // Idle is set again from the new step once the flower feeling is over.
                        SetSpiritAnimIdle(currentSpiritSatiety);
                    };
                }
                else
                {
                    // No rise: the feed button returns at once and touch after 1 second.
                    SetWordBubble(false);
                    StartCoroutine(SetActiveTouchSpirit(true, 1.0f));
                    SetEnableMenuButtonFeed(true);
                }
            }
        }

        /// <summary>
        ///　満腹度設定
        /// </summary>
        /// <param name="currentSpiritSatiety"></param>
        private void SetSpiritSatiety(SpiritSatiety currentSpiritSatiety)
        {
            // The bar tweens over 0.5 s to the manager's current ratio through the
            // ProgressBarTweener on the same object.
            feedRatingProgressbar.GetComponent<ProgressBarTweener>().SetValue(SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyRatio(), 0.5f);

            if(currentSpiritSatiety != null)
            {
                // Icon: face0 for step 2 or below, face1 for step 3, face2 for step 4 and up.
                if (currentSpiritSatiety.step <= 2)
                {
                    feedRatingIcon.spriteName = "spirit_eat_level_face0";
                }
                else if (currentSpiritSatiety.step <= 3)
                {
                    feedRatingIcon.spriteName = "spirit_eat_level_face1";
                }
                else
                {
                    feedRatingIcon.spriteName = "spirit_eat_level_face2";
                }

                // The menu's satiety view is updated only when a MenuManager instance exists.
                if(MenuManager.instance != null)
                {
                    MenuManager.instance.UpdateSpiritMenuSpiritSatiety(currentSpiritSatiety);
                }
            }
        }

        /// <summary>
        /// スピリットの満腹度を取得してView更新
        /// </summary>
        private void OnSetSpiritSatiety()
        {
            // Timer callback from SpiritManager; keeps the bar, icon and menu in line with satiety
            // while the screen is open.
            SpiritSatiety currentSpiritSatiety = SingletonGameobject<SpiritManager>.instance.GetSpiritSatietyStep();

            SetSpiritSatiety(currentSpiritSatiety);
        }

        /// <summary>
        /// フード与えるボタンのボタン有効フラグ
        /// </summary>
        /// <param name="isEnable">If set to <c>true</c> is enable.</param>
        private void SetEnableMenuButtonFeed(bool isEnable)
        {
            // With no feed left the collider stays off whatever isEnable asks, so the button can't
            // be pressed.
            if (userSpiritFeedCount > 0)
            {
                menuButtonFeed.GetComponent<BoxCollider>().enabled = isEnable;
            }
            else
            {
                menuButtonFeed.GetComponent<BoxCollider>().enabled = false;
            }
        }

        /// <summary>
        /// スピリットボタン設定
        /// </summary>
        private void SetMenuButtonFeed()
        {
            UILabel label = menuButtonFeed.transform.Find("Amount").GetComponent<UILabel>();
            // Counts up to 999 are shown as is; 1000 or more are shown as 999+.
            if(userSpiritFeedCount < 1000)
            {
                label.text = userSpiritFeedCount.ToString();
            }
            else
            {
                label.text = "999+";
            }

            GameObject disable = menuButtonFeed.transform.Find("Disable").gameObject;
            // The Disable overlay shows at zero feed, and the collider is turned off with it.
            if(userSpiritFeedCount > 0)
            {
                disable.SetActive(false);
            }
            else
            {
                disable.SetActive(true);
                SetEnableMenuButtonFeed(false);
            }
        }

        /// <summary>
        /// バブルを消えて満腹度表示
        /// </summary>
        /// <returns>The word bubble and show satiety rating.</returns>
        private IEnumerator ShowWordBubbleNoEat()
        {
            // Shows the no-eat line for 3 seconds with the bar hidden; RequestFeed can stop it
            // early and call HideWordBubbleNoEat.
            wordBubble.SetActive(true);
            feedRatingProgressbar.gameObject.SetActive(false);
            UILabel word = wordBubble.transform.Find("Text").GetComponent<UILabel>();
            word.text = ScriptLocalization.Get(string.Format("Text.Spirit.Item.{0}.Word.NoEat", SingletonGameobject<SpiritManager>.instance.userActiveSpirit.id));

            yield return new WaitForSeconds(3.0f);

            HideWordBubbleNoEat();
        }

        /// <summary>
        /// Brings back the same bubble-hidden, bar-shown state that SetWordBubble(false) leaves.
        /// </summary>
        private void HideWordBubbleNoEat()
        {
            wordBubble.SetActive(false);
            feedRatingProgressbar.gameObject.SetActive(true);
        }

        #endregion

        ////////////////////////////////////////////////////////////
        // callback、callback、callback

        /// <summary>
        ///  フードアニメーション終了後
        /// </summary>
        /// <param name="trackEntry"></param>
        private void FeedAnimAnimationFinished(Spine.TrackEntry trackEntry)
        {
            // Ignores events without an animation; any other completion on this overlay ends it.
            if (trackEntry == null)
            {
                return;
            }
            if (trackEntry.animation == null)
            {
                return;
            }

            // Clearing track 0 and hiding the overlay lets the next SpiritEatAction start it from
            // the beginning.
            spiritBaseModelFeedAnim.state.ClearTrack(0);
            spiritBaseModelFeedAnim.gameObject.SetActive(false);
        }

        /// <summary>
        /// スピリット図鑑ボタンタップコールバック
        /// </summary>
        private void ShowSpiritBook()
        {
			// Opens the book layer, passing this layer as its parameter. Its onChangeSpirit event
			// then updates this model, and the menu image when a MenuManager exists.
			SpiritBookLayer spiritBookLayer = SceneManager.instance.ShowLayer("SpiritBookLayer", SceneManager.HidePrevLayerType.NONE, new object[]{ this }) as SpiritBookLayer;
			spiritBookLayer.onChangeSpirit += spiritBaseModel.SetSpirit;
			if (MenuManager.instance != null)
			{
				spiritBookLayer.onChangeSpirit += MenuManager.instance.UpdateSpiritMenuSpiritImage;
			}
        }

        /// <summary>
        /// スピリットグラウンドタップコールバック
        /// </summary>
        private void ShowSpiritGround()
        {
			// Same pattern for grounds: onChangeGround updates this model's ground, and the menu's
			// ground image when a MenuManager exists.
			SpiritGroundLayer layer = SceneManager.instance.ShowLayer("SpiritGroundLayer", SceneManager.HidePrevLayerType.NONE, new object[]{ this }) as SpiritGroundLayer;
			layer.onChangeGround += spiritBaseModel.SetGround;
			if (MenuManager.instance != null)
			{
				layer.onChangeGround += MenuManager.instance.UpdateSpiritMenuSpiritGroundImage;
			}
        }

        /// <summary>
        /// チュートリアル表示
        /// </summary>
        private void ShowTutorial()
        {
            ZenleTiaUtils.ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType.SPIRIT, null, true);
        }

        /// <summary>
        /// 終了
        /// </summary>
        private void Close()
        {
            // Once the layer is hidden, restores the BGM that Show replaced with spirit_bgm.
            SceneManager.instance.HideLayer(()=>
            {
                SoundManager.instance.RestoreBGM();
            });
        }

        private void OnDestroy()
        {
            // Removes the timer subscription added in RequestSpiritInfos, so the manager's event
            // no longer holds or calls this destroyed layer.
            SingletonGameobject<SpiritManager>.instance.onTimerCallbackFunc -= OnSetSpiritSatiety;
        }
    }
}
