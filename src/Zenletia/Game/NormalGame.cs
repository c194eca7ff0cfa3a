/*
 * Two NGUI layers for in-game interruptions, both reaching the GameManager through the
 * BoardController singleton and hiding themselves through SceneManager before they act. PauseLayer
 * reads the sound settings from SoundManager, lets the player toggle SE and BGM, shows the pause
 * count, and leaves by continuing, by retrying through StageInfoLayer, or by returning to a scene
 * chosen by the current game mode. TimeOverLayer runs a 30-second countdown offering up to two
 * time-extension products for the chance TimeManager reports (first, second or third). It pays for
 * them with a coupon or diamonds, calls the matching API, and then applies the extra seconds
 * through TimeManager and GameManager; if the countdown runs out, the stage fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{

    // [START] UI : Pause
    public class PauseLayer : LayerManager
    {
        /// <summary>
        /// Taken from the BoardController singleton in SetRefObject; the continue, retry and leave
        /// actions all go through it.
        /// </summary>
        private GameManager gameManager;

        private GameObject seStatus;
        private GameObject seStroke;
        private GameObject bgmStatus;
        private GameObject bgmStroke;

        private GameObject retry;
        private GameObject sound;
        private GameObject pauseLimit;

        private UILabel pauseLimitCount;

        /// <summary>
        /// Mirror the SoundManager settings read in GetInfo; the toggles flip them and write them
        /// back.
        /// </summary>
        private bool onSE;
        private bool onBGM;

        public PauseLayer()
        {
        }

        /// <summary>
        /// The layer sits lower in battle mode (y 280 instead of 370), matching the shorter frame
        /// set in Initialize.
        /// </summary>
        protected override Vector3 GetInitPosition()
        {
            if (ZenleTiaUtils.IsBattleIngame())
            {
                return new Vector3(0f, 280f, 0f);
            }
            return new Vector3(0f, 370f, 0f);
        }

        public override void Initialize(object[] param)
        {
            // References are looked up before base.Initialize, and GetInfo runs before Show,
            // because ShowInfo needs both the sound flags and the UI objects.
            this.SetRefObject();
            base.Initialize(param);
            this.GetInfo();
            // Battle mode shrinks the frame to a height of 550, moves the sound block up to y
            // -450, and hides Retry and the pause counter, so only the sound toggles and the other
            // buttons remain.
            if (ZenleTiaUtils.IsBattleIngame())
            {
                base.transform.Find("Frame/Body").GetComponent<UISprite>().height = 550;
                this.sound.transform.localPosition = new Vector3(0f, -450f, 0f);
                this.retry.SetActive(false);
                this.pauseLimit.SetActive(false);
            }
            // ShowInfo has to run before base.Show so the toggles and the counter are correct when
            // the layer appears.
            this.Show();
        }

        private void SetRefObject()
        {
            this.gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            this.seStatus = base.transform.Find("Body/Sound/SE/Text").gameObject;
            this.seStroke = base.transform.Find("Body/Sound/SE/Stroke").gameObject;
            this.bgmStatus = base.transform.Find("Body/Sound/BGM/Text").gameObject;
            this.bgmStroke = base.transform.Find("Body/Sound/BGM/Stroke").gameObject;
            this.retry = base.transform.Find("Body/Retry").gameObject;
            this.sound = base.transform.Find("Body/Sound").gameObject;
            this.pauseLimit = base.transform.Find("Body/PauseLimit").gameObject;
            this.pauseLimitCount = base.transform.Find("Body/PauseLimit/Limit/Text").GetComponent<UILabel>();
        }

        private void Show()
        {
            this.ShowInfo();
            base.Show(null, null);
        }

        private void GetInfo()
        {
            this.onSE = SoundManager.instance.isEnableSE();
            this.onBGM = SoundManager.instance.isEnableBGM();
        }

        /// <summary>
        /// Each flag is inverted first because ToggleSE and ToggleBGM invert it again, so the
        /// stored setting comes back unchanged and is reapplied to both the sprites and
        /// SoundManager. For example, with SE on: onSE becomes false, ToggleSE makes it true, shows
        /// "pa_on" and re-enables SE.
        /// </summary>
        private void ShowInfo()
        {
            this.onSE = !this.onSE;
            this.onBGM = !this.onBGM;
            this.ToggleSE();
            this.ToggleBGM();
            this.ShowPauseTimerLimit();
            // In bonus mode, Retry stays visible but its collider is disabled and its frame and
            // icon are greyed out, so it cannot be tapped.
            if (ZenleTiaUtils.IsBonusIngame())
            {
                this.retry.GetComponent<BoxCollider>().enabled = false;
                this.retry.transform.Find("Frame").GetComponent<UISprite>().GrayScale(true);
                this.retry.transform.Find("Icon").GetComponent<UISprite>().GrayScale(true);
                this.retry.transform.Find("Text").GetComponent<UILabel>().effectColor = Color.black;
            }
        }

        /// <summary>
        /// The first step of the ActionList ends at once; the second hides this layer, closes the
        /// door, and only then changes scene. Quest, battle and grand-prix modes return to their
        /// own scenes. Any other mode goes back to QuestWorld if that was the world scene before
        /// the game, and to World otherwise.
        /// </summary>
        private void GoWorld()
        {
            ActionList.NewActionList().Add(delegate (Action<bool> onEndAction)
            {
                onEndAction(true);
            }, true).Add(delegate (Action<bool> onEndAction)
            {
                this.Close(delegate
                {
                    this.gameManager.CloseDoor(delegate
                    {
                        // The ActionList step is reported as done before the scene change is
                        // requested.
                        onEndAction(true);
                        if (ZenleTiaUtils.IsQuestIngame())
                        {
                            SceneManager.instance.GoToScene("QuestWorld", null);
                        }
                        else if (ZenleTiaUtils.IsBattleIngame())
                        {
                            SceneManager.instance.GoToScene("Battle", null);
                        }
                        else if (ZenleTiaUtils.IsGrandPrixIngame())
                        {
                            SceneManager.instance.GoToScene("GrandPrix", null);
                        }
                        else if (SharedData.instance.beforeWorldSceneName == "QuestWorld")
                        {
                            SceneManager.instance.GoToScene("QuestWorld", null);
                        }
                        else
                        {
                            SceneManager.instance.GoToScene("World", null);
                        }
                    });
                });
            }, true).Run(null);
        }

        /// <summary>
        /// The layer is hidden first, and the game resumes only from the HideLayer callback.
        /// </summary>
        private void Continue()
        {
            this.Close(delegate
            {
                this.gameManager.Continue(true);
            });
        }

        /// <summary>
        /// The layer is hidden and the door is closed before anything else. The UI is then reset
        /// unless this is a boss stage, and StageInfoLayer is shown over the board, hiding one
        /// previous layer.
        /// </summary>
        private void Retry()
        {
            this.Close(delegate
            {
                this.gameManager.CloseDoor(delegate
                {
                    if (!ZenleTiaUtils.IsBossIngame())
                    {
                        this.gameManager.ResetUI();
                    }
                    SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ONE, null, null);
                });
            });
        }

        /// <summary>
        /// Enabled shows the "pa_on" sprite with the strike-through hidden; disabled shows "pa_off"
        /// with the strike-through visible.
        /// </summary>
        private void ToggleButton(GameObject status, GameObject stroke, bool isEnable)
        {
            if (isEnable)
            {
                status.GetComponent<UISprite>().spriteName = "pa_on";
                stroke.SetActive(false);
                return;
            }
            status.GetComponent<UISprite>().spriteName = "pa_off";
            stroke.SetActive(true);
        }

        /// <summary>
        /// Flips the SE setting, redraws its button and stores the new value in SoundManager;
        /// ShowInfo relies on the double flip described there.
        /// </summary>
        private void ToggleSE()
        {
            this.onSE = !this.onSE;
            this.ToggleButton(this.seStatus, this.seStroke, this.onSE);
            SoundManager.instance.SetEanbleSE(this.onSE);
        }

        /// <summary>
        /// Same as ToggleSE for background music; the second argument passed to SetEanbleBGM is
        /// always false here.
        /// </summary>
        private void ToggleBGM()
        {
            this.onBGM = !this.onBGM;
            this.ToggleButton(this.bgmStatus, this.bgmStroke, this.onBGM);
            SoundManager.instance.SetEanbleBGM(this.onBGM, false);
        }

        /// <summary>
        /// HideLayer runs the given action once the layer is hidden; a null action just hides the
        /// layer.
        /// </summary>
        private void Close(Action action)
        {
            SceneManager.instance.HideLayer(delegate
            {
                if (action != null)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// Shows the GameManager pause count over a fixed 3, for example "2/3" when pauseLimitCount
        /// is 2.
        /// </summary>
        private void ShowPauseTimerLimit()
        {
            this.pauseLimitCount.text = this.gameManager.pauseLimitCount + "/" + 3;
        }
    }
    // [END] UI : Pause


    // [START] UI : Timeover
    public class TimeOverLayer : LayerManager
    {
        /// <summary>
        /// Countdown length in seconds; it sets both the gauge fill and the displayed seconds in
        /// Update.
        /// </summary>
        private float TIME_LIMIT = 30f;

        private GameManager gameManager;
        private TimeManager timeManager;

        private GameObject normalZenletia;
        private GameObject bossZenletia;
        private GameObject zenletiaSpine;

        private UILabel time;
        private UISprite timeGauge;

        private UIGrid bonusList;

        private bool onTimer;
        private float deltaTime;
        /// <summary>
        /// Last displayed second; when the displayed second changes, the clock pulse animation is
        /// replayed.
        /// </summary>
        private int beforeSec;

        private int currentSec;
        /// <summary>
        /// When the displayed second reaches this value, the "close_soon" sound is requested.
        /// </summary>
        private int hurryUpSec = 29;

        /// <summary>
        /// Slot 0 and slot 1 hold the two offers for the current chance; on the third chance only
        /// slot 0 is used and slot 1 stays null.
        /// </summary>
        private Product[] timeExtendProducts = new Product[2];
        /// <summary>
        /// Either flag freezes the countdown in Update and blocks further item or close presses.
        /// </summary>
        private bool isPressedItem;
        private bool isPressedClose;

        private IngameTreasureChest ingameTreasureChest;

        /// <summary>
        /// Set when a coupon pays for the item; it decides which log entries SendGrowthyData
        /// writes.
        /// </summary>
        private bool isUseCoupon;
        /// <summary>
        /// "3" on the third chance and "1" otherwise; it picks the Clock and Item sub-trees used in
        /// every path lookup.
        /// </summary>
        private string seq;

        public TimeOverLayer()
        {
        }

        /// <summary>
        /// The remaining time is deltaTime counted down from TIME_LIMIT. With deltaTime at 0.4, the
        /// gauge is at (30 - 0.4) / 30, about 0.987, and the label shows (int)29.6 + 1 = 30. Once
        /// deltaTime passes 30, the label shows 0, the timer stops and the layer closes as a
        /// failure.
        /// </summary>
        private void Update()
        {
            if (this.isPressedItem || this.isPressedClose)
            {
                return;
            }
            if (this.onTimer)
            {
                this.deltaTime += Time.deltaTime;
                if (this.deltaTime <= this.TIME_LIMIT)
                {
                    this.timeGauge.fillAmount = (this.TIME_LIMIT - this.deltaTime) / this.TIME_LIMIT;
                    this.currentSec = (int)(this.TIME_LIMIT - this.deltaTime) + 1;
                    this.time.text = this.currentSec.ToString();
                    if (this.currentSec != this.beforeSec)
                    {
                        this.ShowTimerAnim();
                        this.beforeSec = this.currentSec;
                    }
                    if (this.currentSec == this.hurryUpSec)
                    {
                        SoundManager.instance.PlaySound("close_soon", true);
                    }
                    return;
                }
                this.time.text = "0";
                this.onTimer = false;
                this.Close();
            }
        }

        protected override Vector3 GetInitPosition()
        {
            return new Vector3(0f, 300f, 0f);
        }

        public override void Initialize(object[] param)
        {
            this.gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            this.timeManager = SingletonGameobject<BoardController>.instance.TimeManager;
            base.Initialize(param);
            // seq must be set before SetRefObject, because the clock label and gauge paths depend
            // on it.
            this.seq = (this.timeManager.IsThirdChance() ? "3" : "1");
            this.SetRefObject();
            this.ShowObject();
            this.InitAnim();
            this.ShowInfo();
            // InitAnim runs before ShowInfo so the bonus icons are already in place; ShowInfo is
            // what starts the timer.
            this.Show(null, null);
        }

        private void SetRefObject()
        {
            this.normalZenletia = base.transform.Find("Body/Zenletia/Normal").gameObject;
            this.bossZenletia = base.transform.Find("Body/Zenletia/Boss").gameObject;
            this.time = base.transform.Find("Body/Clock/" + this.seq + "/Time").GetComponent<UILabel>();
            this.timeGauge = base.transform.Find("Body/Clock/" + this.seq + "/Gauge").GetComponent<UISprite>();
            this.bonusList = base.transform.Find("Body/BonusList").GetComponent<UIGrid>();
        }

        /// <summary>
        /// On the first try of a boss stage, the boss figure is shown and no costume spine is
        /// attached; in all other cases the normal figure is shown with the player's costume.
        /// </summary>
        private void ShowObject()
        {
            if (ZenleTiaUtils.IsBossIngame() && SharedData.instance.isFirstTryCurrentBossStage)
            {
                this.normalZenletia.SetActive(false);
                this.bossZenletia.SetActive(true);
                return;
            }
            this.normalZenletia.SetActive(true);
            this.bossZenletia.SetActive(false);
            this.AttachSpine();
        }

        private void AttachSpine()
        {
            // If no costume is active, "ct_0" is used, giving the bone name "to_cha_spine_ct_0".
            // Otherwise the active costume id from LocalInfo is used.
            string arg = string.IsNullOrEmpty(CostumeInspector.instance.GetMyActiveCostumeId()) ?
                "ct_0" : SingletonGameobject<LocalInfo>.instance.User.activeCostume.costumeId;
            string boneName = string.Format("to_cha_spine_{0}", arg);
            GameObject spineObject = ZenleTiaUtils.AttachSpine(this.normalZenletia, "costume", boneName);
            // The spine is scaled by 100 in x and y only when one was attached.
            if (spineObject != null) 
                spineObject.transform.localScale = new Vector3(100f, 100f, 1f);
        }

        /// <summary>
        /// Selects the offers for the current chance. A product missing from the shared list gives
        /// null from List.Find, and its slot is then skipped. Only the matching Clock and Item
        /// sub-trees are made visible. This method is also called again from the BuyItem callback,
        /// so it must tolerate running more than once.
        /// </summary>
        private void ShowInfo()
        {
            List<Product> products = SharedData.instance.timeExtendProducts;
            if (this.timeManager.IsFirstChance())
            {
                this.timeExtendProducts[0] = products.Find((Product r) =>
                {
                    return r.goodsType == GoodsType.ADHOC_TIME_EXTENDER_10;
                });
                this.timeExtendProducts[1] = products.Find((Product r) =>
                {
                    return r.goodsType == GoodsType.ADHOC_TIME_EXTENDER_20;
                });
            }
            else if (this.timeManager.IsSecondChance())
            {
                this.timeExtendProducts[0] = products.Find((Product r) =>
                {
                    return r.goodsType == GoodsType.ADHOC_TIME_EXTENDER_2_10;
                });
                this.timeExtendProducts[1] = products.Find((Product r) =>
                {
                    return r.goodsType == GoodsType.ADHOC_TIME_EXTENDER_2_20;
                });
            }
            else if (this.timeManager.IsThirdChance())
            {
                this.timeExtendProducts[0] = products.Find((Product r) =>
                {
                    return r.goodsType == GoodsType.ADHOC_TIME_EXTENDER_3_15;
                });
                this.timeExtendProducts[1] = null;
            }
            base.transform.Find("Body/Clock/1").gameObject.SetActive(false);
            base.transform.Find("Body/Clock/3").gameObject.SetActive(false);
            base.transform.Find("Body/Clock/" + this.seq).gameObject.SetActive(true);
            base.transform.Find("Body/Item/1").gameObject.SetActive(false);
            base.transform.Find("Body/Item/3").gameObject.SetActive(false);
            base.transform.Find("Body/Item/" + this.seq).gameObject.SetActive(true);
            for (int i = 0; i < this.timeExtendProducts.Length; i++)
            {
                if (this.timeExtendProducts[i] != null)
                {
                    GameObject gameObject = base.transform.Find(string.Concat(new object[]
                    {
                        "Body/Item/",
                        this.seq,
                        "/Item",
                        i + 1,
                        "/Buy/Gem/Normal"
                    })).gameObject;
                    GameObject gameObject2 = base.transform.Find(string.Concat(new object[]
                    {
                        "Body/Item/",
                        this.seq,
                        "/Item",
                        i + 1,
                        "/Buy/Gem/Sale"
                    })).gameObject;
                    GameObject gameObject3 = base.transform.Find(string.Concat(new object[]
                    {
                        "Body/Item/",
                        this.seq,
                        "/Item",
                        i + 1,
                        "/Buy/Coupon"
                    })).gameObject;
                    // Each slot shows exactly one price form: a coupon if the player holds the
                    // matching coupon, a struck-through sale price if discountRate is non-zero,
                    // and otherwise the normal gem price.
                    if (this.HasCoupon(i))
                    {
                        gameObject.SetActive(false);
                        gameObject2.SetActive(false);
                        gameObject3.SetActive(true);
                    }
                    else if (this.timeExtendProducts[i].discountRate != 0)
                    {
                        gameObject.SetActive(false);
                        gameObject2.SetActive(true);
                        gameObject3.SetActive(false);
                        gameObject2.transform.Find("OriginalPrice").GetComponent<UILabel>().text = this.timeExtendProducts[i].originalPrice.ToString();
                        gameObject2.transform.Find("SalePrice").GetComponent<UILabel>().text = this.timeExtendProducts[i].salePrice.ToString();
                        gameObject2.transform.Find("Cancel").GetComponent<UISprite>().width = gameObject2.transform.Find("OriginalPrice").GetComponent<UILabel>().width + 12;
                    }
                    else
                    {
                        gameObject.SetActive(true);
                        gameObject2.SetActive(false);
                        gameObject3.SetActive(false);
                        gameObject.transform.Find("Text").GetComponent<UILabel>().text = this.timeExtendProducts[i].salePrice.ToString();
                    }
                    // If there is no bundled item, the bundle icon is hidden and the time label
                    // moves to y 55 to fill its place. Otherwise the icon and the amount of the
                    // bundled goods are shown.
                    if (this.timeExtendProducts[i].bundleGoodsType == GoodsType.NONE)
                    {
                        base.transform.Find(string.Concat(new object[]
                        {
                            "Body/Item/",
                            this.seq,
                            "/Item",
                            i + 1,
                            "/Item"
                        })).gameObject.SetActive(false);
                        base.transform.Find(string.Concat(new object[]
                        {
                            "Body/Item/",
                            this.seq,
                            "/Item",
                            i + 1,
                            "/Time"
                        })).localPosition = new Vector3(0f, 55f, 0f);
                    }
                    else
                    {
                        ItemManager.SetItemIcon(base.transform.Find(string.Concat(new object[]
                        {
                            "Body/Item/",
                            this.seq,
                            "/Item",
                            i + 1,
                            "/Item/Frame"
                        })).GetComponent<UISprite>(), this.timeExtendProducts[i].bundleGoodsType);
                        base.transform.Find(string.Concat(new object[]
                        {
                            "Body/Item/",
                            this.seq,
                            "/Item",
                            i + 1,
                            "/Item/Amount"
                        })).GetComponent<UILabel>().text = this.timeExtendProducts[i].bundleGoodsAmount.ToString();
                    }
                }
            }
            base.transform.Find("Body/Info/Amount").GetComponent<UILabel>().text = SingletonGameobject<LocalInfo>.instance.User.totalDiamond.ToString();
            // The countdown starts only after the offers are drawn.
            this.onTimer = true;
        }

        /// <summary>
        /// Coupons apply only on the first or second chance. Index 0 checks the 10-second coupon
        /// count and index 1 checks the 20-second count; any count above zero counts as holding a
        /// coupon. The third chance never uses a coupon.
        /// </summary>
        private bool HasCoupon(int index)
        {
            if (this.timeManager.IsFirstChance() || this.timeManager.IsSecondChance())
            {
                List<int> list = new List<int>
                {
                    SingletonGameobject<LocalInfo>.instance.User.timeExtend10Coupon,
                    SingletonGameobject<LocalInfo>.instance.User.timeExtend20Coupon
                };
                if (list[index] > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each animation adds its child to bonusList, so Reposition must come last to lay them
        /// out.
        /// </summary>
        private void InitAnim()
        {
            this.TreasureBoxAnim();
            this.BlockCollectionAnim();
            this.SpiritFeedAnim();
            this.bonusList.Reposition();
        }

        /// <summary>
        /// The chest is kept so that CloseWithAnimation can play its disappear animation; with no
        /// treasure box the reference is cleared.
        /// </summary>
        private void TreasureBoxAnim()
        {
            if (SharedData.instance.ingameTreasureBoxType != TreasureBoxType.NONE)
            {
                GameObject gameObject = NGUITools.AddChild(this.bonusList.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TreasureChest", true));
                gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
                IngameTreasureChest component = gameObject.GetComponent<IngameTreasureChest>();
                component.InitializeChest(SharedData.instance.ingameTreasureBoxType);
                component.PlayIdleAnimation();
                this.ingameTreasureChest = component;
                return;
            }
            this.ingameTreasureChest = null;
        }

        private void BlockCollectionAnim()
        {
            SingletonGameobject<BlockCollectionController>.instance.ShowBlockInTimeover(this.bonusList.gameObject);
        }

        private void SpiritFeedAnim()
        {
            SingletonGameobject<BlockSpiritFeedController>.instance.ShowBlockInTimeover(this.bonusList.gameObject);
        }

        private void ShowTimerAnim()
        {
            string text = this.timeManager.IsThirdChance() ? "3" : "1";
            TweenRotation360 component = base.transform.Find("Body/Clock/" + text + "/Circle").GetComponent<TweenRotation360>();
            TweenScale component2 = base.transform.Find("Body/Clock/" + text + "/Circle").GetComponent<TweenScale>();
            TweenAlpha component3 = base.transform.Find("Body/Clock/" + text + "/Circle").GetComponent<TweenAlpha>();
            component.ResetToBeginning();
            component.PlayForward();
            component2.ResetToBeginning();
            component2.PlayForward();
            component3.ResetToBeginning();
            component3.PlayForward();
        }

        /// <summary>
        /// Ignored while a purchase is in progress. Touch is disabled until CloseWithAnimation
        /// finishes, and isPressedClose stops the countdown and item presses.
        /// </summary>
        private void Close()
        {
            if (this.isPressedItem)
            {
                return;
            }
            this.isPressedClose = true;
            SceneManager.instance.DisableTouchScreen();
            base.StartCoroutine(this.CloseWithAnimation());
        }

        /// <summary>
        /// The chest disappear animation and, for a first-try boss, the "TimeoverFinish" animation
        /// plus a one-second wait must finish before touch comes back. The failure is reported to
        /// GameManager only after the layer is hidden.
        /// </summary>
        private IEnumerator CloseWithAnimation()
        {
            SoundManager.instance.StopSound("close_soon");
            if (this.ingameTreasureChest != null)
            {
                SoundManager.instance.PlaySound("treasure_time", true);
                yield return base.StartCoroutine(this.ingameTreasureChest.PlayDisappearAnimation());
            }
            if (ZenleTiaUtils.IsBossIngame() && SharedData.instance.isFirstTryCurrentBossStage)
            {
                this.bossZenletia.GetComponent<Animator>().Play("TimeoverFinish");
                yield return new WaitForSeconds(1f);
            }
            SceneManager.instance.EnableTouchScreen();
            SceneManager.instance.HideLayer(delegate
            {
                this.gameManager.FailByTimeOverLayer();
            });
            yield break;
        }

        private void SelectItem1()
        {
            this.SelectItem(0);
        }

        private void SelectItem2()
        {
            this.SelectItem(1);
        }

        /// <summary>
        /// Stops the countdown and locks input before paying. Once payment is accepted, the API
        /// call is chosen by chance and slot: first chance 10 or 20 seconds, second chance its own
        /// 10 or 20 seconds, third chance 15 seconds.
        /// </summary>
        private void SelectItem(int itemIndex)
        {
            if (this.isPressedItem || this.isPressedClose)
            {
                return;
            }
            this.onTimer = false;
            this.isPressedItem = true;
            this.BuyItem(itemIndex, delegate
            {
                Hashtable hashtable = new Hashtable();
                hashtable.Add("stageNum", SharedData.instance.stage);
                ApiRequest apiRequest = null;
                if (this.timeManager.IsFirstChance())
                {
                    apiRequest = ((itemIndex == 0) ? ApiRequest.ExtendTime10(hashtable) : ApiRequest.ExtendTime20(hashtable));
                }
                else if (this.timeManager.IsSecondChance())
                {
                    apiRequest = ((itemIndex == 0) ? ApiRequest.ExtendSecondTime10(hashtable) : ApiRequest.ExtendSecondTime20(hashtable));
                }
                else if (this.timeManager.IsThirdChance())
                {
                    apiRequest = ApiRequest.ExtendThirdTime15(hashtable);
                }
                if (apiRequest == null)
                {
                    this.Close();
                    return;
                }
                // The completion text depends on whether a coupon covers this slot.
                string popupMessage = ScriptLocalization.Get("Text.Complete");
                if (this.HasCoupon(itemIndex))
                {
                    popupMessage = ScriptLocalization.Get("Text.Complete.FreeCoupon");
                }
                apiRequest.Call(delegate (Result a)
                {
                    // Both the confirm and the close callbacks of the popup go to SuccessCallback,
                    // so the extension is applied whichever way the popup is dismissed.
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ONE, popupMessage, UIWidget.Pivot.Center, delegate
                    {
                        this.SuccessCallback(this.timeExtendProducts[itemIndex]);
                    }, delegate
                    {
                        this.CloseCallback(this.timeExtendProducts[itemIndex]);
                    });
                    this.isPressedItem = false;
                }, delegate (ApiErrorType a)
                {
                    this.gameManager.FailByTimeOverLayer();
                    this.isPressedItem = false;
                }, null);
            });
        }

        /// <summary>
        /// A coupon skips the diamond check and marks the purchase as coupon-paid. Otherwise the
        /// sale price is checked as a negative diamond amount; the callback passed with it restarts
        /// the countdown, the warning sound and the offers. If the check returns false, only the
        /// item lock is released.
        /// </summary>
        private void BuyItem(int itemIndex, Action action)
        {
            SoundManager.instance.StopSound("close_soon");
            if (this.HasCoupon(itemIndex))
            {
                this.isUseCoupon = true;
                action();
                return;
            }
            if (CoinManager.instance.isAvailableDiamond(-int.Parse(this.timeExtendProducts[itemIndex].salePrice.ToString()), delegate
            {
                this.onTimer = true;
                SoundManager.instance.PlaySound("close_soon", true);
                this.ShowInfo();
            }, SceneManager.HidePrevLayerType.NONE))
            {
                action();
                return;
            }
            this.isPressedItem = false;
        }

        /// <summary>
        /// The goods type sets the extra seconds: 10 for both 10-second extenders, 20 for both
        /// 20-second ones, 15 for the third-chance one. With a positive value, the time is
        /// extended, the bundled goods are added and the game is readied to continue; any other
        /// type closes the layer.
        /// </summary>
        private void SuccessCallback(Product product)
        {
            this.SendGrowthyData(product);
            int timeExtendSec = 0;
            switch (product.goodsType)
            {
                case GoodsType.ADHOC_TIME_EXTENDER_10:
                case GoodsType.ADHOC_TIME_EXTENDER_2_10: timeExtendSec = 10; break;
                case GoodsType.ADHOC_TIME_EXTENDER_20:
                case GoodsType.ADHOC_TIME_EXTENDER_2_20: timeExtendSec = 20; break;
                case GoodsType.ADHOC_TIME_EXTENDER_3_15: timeExtendSec = 15; break;
                default: break;
            }
            if (timeExtendSec > 0)
            {
                this.timeManager.UseExtendTimeItem(timeExtendSec);
                this.gameManager.AddItem(product.bundleGoodsType, product.bundleGoodsAmount);
                this.gameManager.ReadyForExtendTime();
            }
            else
            {
                this.Close();
            }
        }

        private void CloseCallback(Product product)
        {
            this.SuccessCallback(product);
        }

        /// <summary>
        /// A coupon-paid item logs only a coupon use with a negative amount. A diamond purchase
        /// logs the payment, then a buy of the total amount and a use of the same amount.
        /// </summary>
        private void SendGrowthyData(Product product)
        {
            GrowthyCode.ITEM_CATEGORY category = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
            string itemId = ClientEvents.GetItemId(product.goodsType);
            int totalGoodsAmount = product.totalGoodsAmount;
            if (this.isUseCoupon)
            {
                ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.USE_COUPON, category, itemId, -totalGoodsAmount, string.Empty);
                return;
            }
            ClientEvents.SendGrowthyPayMoneyData(product.productId);
            ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.BUY_ITEM, category, itemId, totalGoodsAmount, string.Empty);
            ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.USE_ITEM, category, itemId, -totalGoodsAmount, string.Empty);
        }
    }
    // [END] UI : Timeover

}
