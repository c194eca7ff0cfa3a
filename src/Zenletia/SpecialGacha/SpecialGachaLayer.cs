/*
 * Runs a three-tab gacha screen for normal pets, premium pets and costumes, and each tab has its
 * own background, content panel and Spine animation. Initialize reads the starting tab and a close
 * callback. Show lays out the tabs and asks the server for products, and it reveals the layer only
 * after the spin buttons are refreshed. A tab switch lowers a blind tween, fetches products for
 * the new tab while the scene is covered, swaps the visible content and raises the blind again;
 * _isMovingSceneBlind guards this cycle. A spin button goes through GachaPet to a confirm layer
 * and then to a summon request. The summon result updates the PetInspector flags and plays either
 * the egg animation with the result layer or the spin layer directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Menu;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Util;

namespace Zenletia.SpecialGacha
{
    /// <summary>
    /// スペシャルガチャレイヤー
    /// </summary>
    public class SpecialGachaLayer : LayerManager
    {
        private GameObject _contentsRoot;
        /// <summary>
        /// Blind tween: PlayForward covers the scene and PlayReverse uncovers it. It holds a single
        /// OnFinished callback, which is replaced before each play.
        /// </summary>
        private TweenPosition _sceneBlindTP;
        private GameObject _sceneNormalBg;
        private GameObject _scenePremiumBg;
        private GameObject _sceneCostumeBg;
        private GameObject _tabMenuNormalPetDeactive;
        private GameObject _tabMenuNormalPetActive;
        private GameObject _tabMenuPremiumPetDeactive;
        private GameObject _tabMenuPremiumPetActive;
        private GameObject _tabMenuCostumeDeactive;
        private GameObject _tabMenuCostumeActive;
        private GameObject _tabContentsNormalPet;
        /// <summary>
        /// Spine instances are kept only for the two pet tabs, because StartGachaScene,
        /// TouchContents and ShowPetGachaResultLayer drive them; the costume instance is not
        /// stored.
        /// </summary>
        private SpecialGachaSpine _tabContentsNormalPetSpine;
        private GameObject _tabContentsPremiumPet;
        private SpecialGachaSpine _tabContentsPremiumPetSpine;
        private GameObject _tabContentsCostume;
        /// <summary>
        /// Set active during a blind cycle and during a pet summon. It is set inactive when the
        /// blind finishes rising, on a summon error, or when the result layer closes without a
        /// retry.
        /// </summary>
        private GameObject _tabContentsTouch;

        /// <summary>
        /// Current tab, PREMIUM_PET unless Initialize supplies one. Each tab setter writes it
        /// before CloseSceneBlind, so RequestProduct and OpenSceneBlind read the new tab.
        /// </summary>
        private SpecialGachaType specialGachaType = SpecialGachaType.PREMIUM_PET;
        /// <summary>
        /// True from the moment the blind starts dropping until its reverse tween finishes;
        /// CloseSceneBlind and TouchContents return early while it is set.
        /// </summary>
        private bool _isMovingSceneBlind = false;
        private bool _isOpenedSceneBlind;
        /// <summary>
        /// Chosen in GachaPet from the pressed button's autoProductType. GetPetGacha and
        /// GetSuperPetSpin map it to a summon type, and it is passed to every confirm and result
        /// layer.
        /// </summary>
        private string _petGachaProductID;
        /// <summary>
        /// newPets from the latest summon response; StartGachaScene animates only its first entry.
        /// </summary>
        private List<UserPet> _gainUserPets;
        private bool _isNoRetry;
        /// <summary>
        /// Coupon counts captured just before a first-spin summon, for comparison in
        /// IsUsePetGachaCoupon.
        /// </summary>
        private int _normalPetSpinCoupon;
        private int _premiumPetSpinCoupon;

        /// <summary>
        /// Filled from the costume shop response under key "TP015" and handed to
        /// CostumeSpinConfirmLayer.
        /// </summary>
        private Product _costumeSpinProduct;
        private System.Action onClose;

        public SpecialGachaLayer()
        {
        }

        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            // Both parameters are optional: a null array, a short array or a null entry keeps the
            // default. A present value of the wrong type makes the explicit cast throw
            // InvalidCastException.
            if (param != null && 0 < param.Length && param[0] != null) {
                specialGachaType = (SpecialGachaType)param[0];
            }

            if (param != null && 1 < param.Length && param[1] != null) {
                this.onClose = (System.Action)param[1];
            }

            // Called last because Show branches on specialGachaType, which must already be set.
            Show();
        }

        /// <summary>
        /// Caches the scene objects by hierarchy path. If a path is missing, Find returns null and
        /// the following .gameObject or GetComponent call throws.
        /// </summary>
        protected override void GetRefObject()
        {
            Transform cachedTransform = transform;
            _contentsRoot = cachedTransform.Find("Contents").gameObject;
            _sceneBlindTP = cachedTransform.Find("Contents/Scene/Blind/Image").GetComponent<TweenPosition>();
            _sceneNormalBg = cachedTransform.Find("Contents/Scene/NormalBg").gameObject;
            _scenePremiumBg = cachedTransform.Find("Contents/Scene/PremiumBg").gameObject;
            _sceneCostumeBg = cachedTransform.Find("Contents/Scene/CostumeBg").gameObject;
            _tabMenuNormalPetDeactive = cachedTransform.Find("Contents/TabMenu/Normal/Deactive").gameObject;
            _tabMenuNormalPetActive = cachedTransform.Find("Contents/TabMenu/Normal/Active").gameObject;
            _tabMenuPremiumPetDeactive = cachedTransform.Find("Contents/TabMenu/Premium/Deactive").gameObject;
            _tabMenuPremiumPetActive = cachedTransform.Find("Contents/TabMenu/Premium/Active").gameObject;
            _tabMenuCostumeDeactive = cachedTransform.Find("Contents/TabMenu/Costume/Deactive").gameObject;
            _tabMenuCostumeActive = cachedTransform.Find("Contents/TabMenu/Costume/Active").gameObject;
            _tabContentsNormalPet = cachedTransform.Find("Contents/TabContents/Normal").gameObject;
            _tabContentsPremiumPet = cachedTransform.Find("Contents/TabContents/Premium").gameObject;
            _tabContentsCostume = cachedTransform.Find("Contents/TabContents/Costume").gameObject;
            _tabContentsTouch = cachedTransform.Find("Contents/TabContents/Touch").gameObject;
        }

        /// <summary>
        /// Starting state with every content panel hidden; Show and OpenSceneBlind later turn on
        /// only the panel for the current tab.
        /// </summary>
        protected override void SetActiveStatus()
        {
            _tabContentsNormalPet.SetActive(false);
            _tabContentsPremiumPet.SetActive(false);
            _tabContentsCostume.SetActive(false);
            _tabContentsTouch.SetActive(false);
        }

        /// <summary>
        /// Replaces the current BGM with the gacha BGM, which Close later restores. It creates the
        /// Spine instances before setting the active objects.
        /// </summary>
        private void Show()
        {
            SoundManager.instance.StopBgmWithRemoveHistory();
            SoundManager.instance.PlayBGM("gacha_bgm");  // ガチャ画面専用BGMを再生
            // Spine差し込み
            AttachSpecialGachaSpine();
            // タブUIの初期設定
            if (specialGachaType == SpecialGachaType.NORMAL_PET) {
                specialGachaType = SpecialGachaType.NORMAL_PET;
                _tabMenuNormalPetDeactive.SetActive(false);
                _tabMenuNormalPetActive.SetActive(true);
                _tabMenuPremiumPetDeactive.SetActive(true);
                _tabMenuPremiumPetActive.SetActive(false);
                _tabMenuCostumeDeactive.SetActive(true);
                _tabMenuCostumeActive.SetActive(false);
                _sceneNormalBg.SetActive(true);
                _scenePremiumBg.SetActive(false);
                _sceneCostumeBg.SetActive(false);
                _tabContentsNormalPet.SetActive(true);
                _tabContentsPremiumPet.SetActive(false);
                _tabContentsCostume.SetActive(false);
            }
            else if (specialGachaType == SpecialGachaType.PREMIUM_PET) {
                specialGachaType = SpecialGachaType.PREMIUM_PET;
                _tabMenuNormalPetDeactive.SetActive(true);
                _tabMenuNormalPetActive.SetActive(false);
                _tabMenuPremiumPetDeactive.SetActive(false);
                _tabMenuPremiumPetActive.SetActive(true);
                _tabMenuCostumeDeactive.SetActive(true);
                _tabMenuCostumeActive.SetActive(false);
                _sceneNormalBg.SetActive(false);
                _scenePremiumBg.SetActive(true);
                _sceneCostumeBg.SetActive(false);
                _tabContentsNormalPet.SetActive(false);
                _tabContentsPremiumPet.SetActive(true);
                _tabContentsCostume.SetActive(false);
            }
            else {
                // Any value other than NORMAL_PET or PREMIUM_PET lands here and is stored as
                // COSTUME, so later checks match exactly one tab.
                specialGachaType = SpecialGachaType.COSTUME;
                _tabMenuNormalPetDeactive.SetActive(true);
                _tabMenuNormalPetActive.SetActive(false);
                _tabMenuPremiumPetDeactive.SetActive(true);
                _tabMenuPremiumPetActive.SetActive(false);
                _tabMenuCostumeDeactive.SetActive(false);
                _tabMenuCostumeActive.SetActive(true);
                _sceneNormalBg.SetActive(false);
                _scenePremiumBg.SetActive(false);
                _sceneCostumeBg.SetActive(true);
                _tabContentsNormalPet.SetActive(false);
                _tabContentsPremiumPet.SetActive(false);
                _tabContentsCostume.SetActive(true);
            }
            // The Result argument is ignored. base.Show waits for the shop reply so the buttons
            // first appear with fresh flags; on a pet shop error RequestProduct passes null and
            // the layer still opens.
            RequestProduct((Result) => {
                RefreshSpinButtons();
                base.Show();
            });
        }

        /// <summary>
        /// Loads the prefab from the "specialgacha" asset bundle, adds one copy under each content
        /// panel with NGUITools.AddChild, and initializes each copy with its own tab type.
        /// </summary>
        private void AttachSpecialGachaSpine()
        {
            GameObject specialGachaSpine = AssetBundleManager.instance.LoadFrom<GameObject>("specialgacha", "SpecialGachaSpine");

            _tabContentsNormalPetSpine = NGUITools.AddChild(_tabContentsNormalPet, specialGachaSpine).GetComponent<SpecialGachaSpine>();
            _tabContentsNormalPetSpine.Init(SpecialGachaType.NORMAL_PET);

            _tabContentsPremiumPetSpine = NGUITools.AddChild(_tabContentsPremiumPet, specialGachaSpine).GetComponent<SpecialGachaSpine>();
            _tabContentsPremiumPetSpine.Init(SpecialGachaType.PREMIUM_PET);

            SpecialGachaSpine costumeGachaSpine = NGUITools.AddChild(_tabContentsCostume, specialGachaSpine).GetComponent<SpecialGachaSpine>();
            costumeGachaSpine.Init(SpecialGachaType.COSTUME);
        }

        /// <summary>
        /// Moves the tab highlight at once; the matching background and content change waits for
        /// OpenSceneBlind after the blind is down.
        /// </summary>
        private void SetTabNormalPet()
        {
            specialGachaType = SpecialGachaType.NORMAL_PET;

            SoundManager.instance.PlaySound("input_common");

            _tabMenuNormalPetDeactive.SetActive(false);
            _tabMenuNormalPetActive.SetActive(true);
            _tabMenuPremiumPetDeactive.SetActive(true);
            _tabMenuPremiumPetActive.SetActive(false);
            _tabMenuCostumeDeactive.SetActive(true);
            _tabMenuCostumeActive.SetActive(false);
            CloseSceneBlind();
        }

        /// <summary>
        /// Same as SetTabNormalPet, but it selects the premium pet tab.
        /// </summary>
        private void SetTabPremiumPet()
        {
            specialGachaType = SpecialGachaType.PREMIUM_PET;

            SoundManager.instance.PlaySound("input_common");

            _tabMenuNormalPetDeactive.SetActive(true);
            _tabMenuNormalPetActive.SetActive(false);
            _tabMenuPremiumPetDeactive.SetActive(false);
            _tabMenuPremiumPetActive.SetActive(true);
            _tabMenuCostumeDeactive.SetActive(true);
            _tabMenuCostumeActive.SetActive(false);
            CloseSceneBlind();
        }

        /// <summary>
        /// Same as SetTabNormalPet, but it selects the costume tab.
        /// </summary>
        private void SetTabCostume()
        {
            specialGachaType = SpecialGachaType.COSTUME;

            SoundManager.instance.PlaySound("input_common");

            _tabMenuNormalPetDeactive.SetActive(true);
            _tabMenuNormalPetActive.SetActive(false);
            _tabMenuPremiumPetDeactive.SetActive(true);
            _tabMenuPremiumPetActive.SetActive(false);
            _tabMenuCostumeDeactive.SetActive(false);
            _tabMenuCostumeActive.SetActive(true);
            CloseSceneBlind();
        }

        #region ■Blind TweenPosition
        /// <summary>
        /// Blindの上下移動
        /// </summary>
        private void CloseSceneBlind()
        {
            // Stops a second press during a running cycle from replacing the tween's OnFinished
            // callback partway through.
            if (_isMovingSceneBlind) {
                return;
            }
            _isMovingSceneBlind = true;
            _tabContentsTouch.SetActive(true);
            // When the blind is fully down, products for the selected tab are fetched first, so
            // OpenSceneBlind's button refresh uses that data.
            _sceneBlindTP.SetOnFinished(() => {
                RequestProduct((result) => {
                    OpenSceneBlind();
                });
            });
            _sceneBlindTP.PlayForward();
            SoundManager.instance.PlaySound("gacha_change_1");
        }
        /// <summary>
        /// Calls onEnd with the response when the request succeeds. On a pet shop error it calls
        /// onEnd with null, and on a costume shop error it only logs.
        /// </summary>
        private void RequestProduct(System.Action<Result> onEnd)
        {
            // ペットガチャ系の商品情報取得
            if (specialGachaType == SpecialGachaType.NORMAL_PET || specialGachaType == SpecialGachaType.PREMIUM_PET) {
                Hashtable param = new Hashtable();
                param.Add("petHash", PetInspector.instance.petHash);
                ApiRequest.Shop("petspin", param).Call((Result result) => {
                    // Both pet tabs share the "petspin" shop. The shared product table is cleared
                    // and refilled with entries keyed by productId.
                    SharedData.instance.products.Clear();
                    for (int i = 0; i < result.products.Count; i++) {
                        SharedData.instance.products.Add(result.products[i].productId, result.products[i]);
                    }

                    // These flags feed GachaPet's completed check (isSpinMax) and the choice of
                    // spin-button set in RefreshSpinButtons.
                    PetInspector.instance.petNormalSpinAllMax = result.petNormalSpinAllMax;
                    PetInspector.instance.petPremiumSpinAllMax = result.petPremiumSpinAllMax;
                    PetInspector.instance.petSuperPremiumSpinAllMax = result.petSuperPremiumSpinAllMax;
                    PetInspector.instance.petNormalSixSpinAllMax = result.petNormalSixSpinAllMax;
                    PetInspector.instance.petPremiumSixAllMax = result.petPremiumSixAllMax;
                    PetInspector.instance.petPremiumSummonType = result.petPremiumSummonType;
                    PetInspector.instance.petSuperPremiumSummonType = result.petSuperPremiumSummonType;
                    PetInspector.instance.displayBonusPlatinumPetNums = result.displayBonusPlatinumPetNums;
                    onEnd(result);
                }, (ApiErrorType errorType) => {
                    TLog.Log(errorType.ToString());
                    onEnd(null);
                });
            }
            // コスチュームガチャの商品情報取得
            else if (specialGachaType == SpecialGachaType.COSTUME) {
                Hashtable param = new Hashtable();
                param.Add("costumeHash", CostumeInspector.instance.costumeHash);
                ApiRequest.CostumeShop(param).Call((Result result) => {
                    // An empty or null product list leaves the previous product table,
                    // _costumeSpinProduct and costumeProbabilityUpList unchanged; costumeAllMax is
                    // still updated.
                    if (result.products != null && 0 < result.products.Count) {
                        SharedData.instance.products.Clear();
                        for (int i = 0; i < result.products.Count; i++) {
                            SharedData.instance.products.Add(result.products[i].productId, result.products[i]);
                        }
                        // The indexer needs "TP015" among the products that were just added.
                        _costumeSpinProduct = SharedData.instance.products["TP015"];
                        SharedData.instance.costumeProbabilityUpList = result.costumeProbabilityUpList;
                    }
                    CostumeInspector.instance.costumeAllMax = result.costumeAllMax;
                    onEnd(result);
                }, (ApiErrorType errorType) => {
                    Zenletia.Support.Logger.Debug(errorType.ToString());
                });
            }
        }
        /// <summary>
        /// 表示コンテンツの入れ替え
        /// </summary>
        private void OpenSceneBlind()
        {
            if (specialGachaType == SpecialGachaType.NORMAL_PET) {
                _sceneNormalBg.SetActive(true);
                _scenePremiumBg.SetActive(false);
                _sceneCostumeBg.SetActive(false);
                _tabContentsNormalPet.SetActive(true);
                _tabContentsPremiumPet.SetActive(false);
                _tabContentsCostume.SetActive(false);
                RefreshSpinButtons();
                _sceneBlindTP.SetOnFinished(() => {
                    _isMovingSceneBlind = false;
                    _tabContentsTouch.SetActive(false);
                    SoundManager.instance.PlaySound("gacha_change_2");
                });
                _sceneBlindTP.PlayReverse();
            }
            else if (specialGachaType == SpecialGachaType.PREMIUM_PET) {
                _sceneNormalBg.SetActive(false);
                _scenePremiumBg.SetActive(true);
                _sceneCostumeBg.SetActive(false);
                _tabContentsNormalPet.SetActive(false);
                _tabContentsPremiumPet.SetActive(true);
                _tabContentsCostume.SetActive(false);
                RefreshSpinButtons();
                _sceneBlindTP.SetOnFinished(() => {
                    _isMovingSceneBlind = false;
                    _tabContentsTouch.SetActive(false);
                    SoundManager.instance.PlaySound("gacha_change_2");
                });
                _sceneBlindTP.PlayReverse();
            }
            else if (specialGachaType == SpecialGachaType.COSTUME) {
                _sceneNormalBg.SetActive(false);
                _scenePremiumBg.SetActive(false);
                _sceneCostumeBg.SetActive(true);
                _tabContentsNormalPet.SetActive(false);
                _tabContentsPremiumPet.SetActive(false);
                _tabContentsCostume.SetActive(true);
                RefreshSpinButtons();
                _sceneBlindTP.SetOnFinished(() => {
                    _isMovingSceneBlind = false;
                    _tabContentsTouch.SetActive(false);
                    SoundManager.instance.PlaySound("gacha_change_2");
                });
                _sceneBlindTP.PlayReverse();
            }
        }
        #endregion

        /// <summary>
        /// The selected panel must contain the children "SpinButtons/NormalSpin" and
        /// "SpinButtons/EventSpin".
        /// </summary>
        private void RefreshSpinButtons()
        {
            GameObject target = null;
            if (specialGachaType == SpecialGachaType.NORMAL_PET) {
                target = _tabContentsNormalPet;
            } else if (specialGachaType == SpecialGachaType.PREMIUM_PET) {
                target = _tabContentsPremiumPet;
            } else {
                target = _tabContentsCostume;
            }
            GameObject normalSpinButtons = target.transform.Find("SpinButtons/NormalSpin").gameObject;
            GameObject eventSpinButtons = target.transform.Find("SpinButtons/EventSpin").gameObject;
            RefreshSpinButtons(normalSpinButtons, eventSpinButtons);
        }

        /// <summary>
        /// On pet tabs the normal set shows only while petSuperPremiumSummonType as an int is below
        /// 3: a value of 2 shows NormalSpin and 3 shows EventSpin. The costume tab always shows the
        /// normal set.
        /// </summary>
        private void RefreshSpinButtons(GameObject normalSpinButtons, GameObject eventSpinButtons)
        {
            bool isNormalSpinButtonActive = true;
            if (specialGachaType == SpecialGachaType.NORMAL_PET || specialGachaType == SpecialGachaType.PREMIUM_PET) {
                isNormalSpinButtonActive = (int)PetInspector.instance.petSuperPremiumSummonType < 3;
            }
            normalSpinButtons.SetActive(isNormalSpinButtonActive);
            eventSpinButtons.SetActive(!isNormalSpinButtonActive);
            // Only buttons in the set just made visible are refreshed, and each one receives
            // GachaPet as its handler.
            GameObject target = (isNormalSpinButtonActive) ? normalSpinButtons : eventSpinButtons;
            SpecialGachaSpinButton[] spinButtons = target.GetComponentsInChildren<SpecialGachaSpinButton>();
            if (spinButtons != null) {
                foreach (SpecialGachaSpinButton s in spinButtons) {
                    s.Refresh(GachaPet);
                }
            }
        }

        private void GachaPet(SpecialGachaSpinButton spinButton)
        {
            // With no coupon, the spin stops unless the product can be bought; with a coupon,
            // buyability is not checked.
            if (spinButton.couponCount == 0 && !UtilCommonBehaviour.CanBuyProduct(spinButton.spinProduct)) {
                return;
            }

            // A button type not listed in the switch keeps the previous _petGachaProductID, and
            // isSpinMax stays false.
            bool isSpinMax = false;
            switch (spinButton.autoProductType) {
                case SpecialGachaSpinButton.ProductType.Normal:
                    _petGachaProductID = "TP002";
                    isSpinMax = PetInspector.instance.petNormalSpinAllMax;
                    break;
                case SpecialGachaSpinButton.ProductType.Premium:
                    _petGachaProductID = "TP001";
                    isSpinMax = PetInspector.instance.petPremiumSpinAllMax;
                    break;
                case SpecialGachaSpinButton.ProductType.SuperPremium:
                    _petGachaProductID = "TP005";
                    isSpinMax = PetInspector.instance.petSuperPremiumSpinAllMax;
                    break;
                case SpecialGachaSpinButton.ProductType.Premium6:
                    _petGachaProductID = "TP012";
                    isSpinMax = PetInspector.instance.petPremiumSixAllMax;
                    break;
                case SpecialGachaSpinButton.ProductType.Costume:
                    _petGachaProductID = "TP015";
                    isSpinMax = CostumeInspector.instance.costumeAllMax;
                    break;   
                case SpecialGachaSpinButton.ProductType.Normal6:
                    _petGachaProductID = "TP017";
                    isSpinMax = PetInspector.instance.petNormalSixSpinAllMax;
                    break;    
            }

            // ペットガチャ
            if (specialGachaType == SpecialGachaType.NORMAL_PET || specialGachaType == SpecialGachaType.PREMIUM_PET) {
                // 排出予定ペットがすべて所持状態の場合は「全種類コンプリート」のレイヤーを表示し、処理を終了
                if (isSpinMax) {
                    // Everything this product can drop is already owned, so only the completion
                    // popup opens and no request is sent.
                    SceneManager.instance.ShowLayer("PetAllPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _petGachaProductID }, null);
                    return;
                }

                // 選択したガチャが通常か天才の場合
                if (spinButton.autoProductType == SpecialGachaSpinButton.ProductType.Normal
                    || spinButton.autoProductType == SpecialGachaSpinButton.ProductType.Premium) {
                    // 注意文章
                    SceneManager.instance.ShowLayer("PetSpinConfirmLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _petGachaProductID, new System.Action(() => { GetPetGacha(false); }) }, null);
                } 
                // それ以外の場合は2回転目の処理へ
                else {
                    // Every other pet product, for example SuperPremium (TP005) or Premium6
                    // (TP012), skips the egg animation and goes through GetSuperPetSpin to
                    // PetSpinLayer.
                    SceneManager.instance.ShowLayer("PetSpinConfirmLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _petGachaProductID, new System.Action(() => { GetSuperPetSpin(); }) }, null);
                }
            }

            // コスチュームのレギュラーガチャ
            if (specialGachaType == SpecialGachaType.COSTUME) {
                // ガチャ排出予定のアイテムがすべて所持状態の場合は「全種類コンプリート」のレイヤーを表示し、処理を終了
                if (isSpinMax) {
                    SceneManager.instance.ShowLayer("CostumeAllPopupLayer", SceneManager.HidePrevLayerType.NONE, null, null);
                    return;
                }
                // The confirm layer receives the cached costume product and a callback that
                // refreshes the buttons when it is done.
                SceneManager.instance.ShowLayer("CostumeSpinConfirmLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _costumeSpinProduct, new System.Action(() => { RefreshSpinButtons(); }) }, null);
            }
        }

        /// <summary>
        /// ペットの回転(最初の1回転目)
        /// </summary>
        private void GetPetGacha(bool isReGacha)
        {
            // The coupon snapshot is taken before the request, so the result layer can tell
            // whether a coupon was spent on this summon.
            ClientEvents.SaveMoneyDataBeforeAction();
            SavePetCouponCount();
            _tabContentsTouch.SetActive(true);

            PetSummonType petSummonType = PetSummonType.NORMAL;
            bool retry = isReGacha;
            // Only TP002 and TP003 give NORMAL; every other ID, such as TP001, gives PREMIUM.
            // retry is true only when the result layer asks for another spin.
            if (_petGachaProductID == "TP002" || _petGachaProductID == "TP003") {
                petSummonType = PetSummonType.NORMAL;
            } else {
                petSummonType = PetSummonType.PREMIUM;
            }
            Hashtable param = new Hashtable();
            param.Add("petSummonType", petSummonType.ToString());
            param.Add("retry", retry);
            ApiRequest.PetSpinSummon(param).Call((Result result) => {
                // ガチャ結果のペットの表示
                _gainUserPets = result.newPets;
                PetInspector.instance.petNormalSpinAllMax = result.petNormalSpinAllMax;
                PetInspector.instance.petPremiumSpinAllMax = result.petPremiumSpinAllMax;
                PetInspector.instance.petSuperPremiumSpinAllMax = result.petSuperPremiumSpinAllMax;
                PetInspector.instance.petNormalSixSpinAllMax = result.petNormalSixSpinAllMax;
                PetInspector.instance.petPremiumSixAllMax = result.petPremiumSixAllMax;
                PetInspector.instance.petPremiumSummonType = result.petPremiumSummonType;
                PetInspector.instance.displayBonusPlatinumPetNums = result.displayBonusPlatinumPetNums;
                // The buttons are refreshed before the animation starts, so a flag that changed
                // with this summon, for example an all-max flag, is already reflected.
                RefreshSpinButtons();
                StartGachaScene();

            }, (ApiErrorType apiErrorType) => {
                // Hides the touch panel again so the screen is not left in its summoning state
                // after a failed request.
                _tabContentsTouch.SetActive(false);
            });
        }

        /// <summary>
        /// ペットの回転(2回転目)
        /// </summary>
        private void GetSuperPetSpin()
        {
            // TP012 maps to PREMIUM_SIX and TP017 to NORMAL_SIX; any other ID, such as TP005, uses
            // the summon type the server last sent. retry is always false here.
            ClientEvents.SaveMoneyDataBeforeAction();

            PetSummonType petSummonType;
            // 最初に押下したボタンに応じて、ペットガチャタイプを設定
            if (_petGachaProductID == "TP012") {
                petSummonType = PetSummonType.PREMIUM_SIX;
            } else if (_petGachaProductID == "TP017") {
                petSummonType = PetSummonType.NORMAL_SIX;
            } else {
                petSummonType = PetInspector.instance.petSuperPremiumSummonType;
            }
            Hashtable param = new Hashtable();
            param.Add("petSummonType", petSummonType.ToString());
            param.Add("retry", false);
            ApiRequest.PetSpinSummon(param).Call((Result result) => {
                // ガチャ結果のペットの表示
                _gainUserPets = result.newPets;
                PetInspector.instance.petNormalSpinAllMax = result.petNormalSpinAllMax;
                PetInspector.instance.petPremiumSpinAllMax = result.petPremiumSpinAllMax;
                PetInspector.instance.petSuperPremiumSpinAllMax = result.petSuperPremiumSpinAllMax;
                PetInspector.instance.petNormalSixSpinAllMax = result.petNormalSixSpinAllMax;
                PetInspector.instance.petPremiumSixAllMax = result.petPremiumSixAllMax;
                PetInspector.instance.petPremiumSummonType = result.petPremiumSummonType;
                // Unlike the first spin, this also stores petSuperPremiumSummonType, which can
                // swap the visible button set in the next RefreshSpinButtons.
                PetInspector.instance.petSuperPremiumSummonType = result.petSuperPremiumSummonType;
                RefreshSpinButtons();
                // The result is shown at once in PetSpinLayer, with no coupon snapshot and no egg
                // animation.
                SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _petGachaProductID, null, _gainUserPets }, null);

            }, (ApiErrorType apiErrorType) => {
                
            });
        }

        /// <summary>
        /// ガチャシーンの開始
        /// </summary>
        private void StartGachaScene()
        {
            // スピン開始
            if (_gainUserPets != null && 0 < _gainUserPets.Count && _gainUserPets[0] != null) {
                // Only the first gained pet decides the animation. Nothing plays on the costume
                // tab or when the list is empty or starts with null.
                Pet getPet = PetInspector.instance.GetPetInfo(_gainUserPets[0].pet, true);
                if (specialGachaType == SpecialGachaType.NORMAL_PET) {
                    _tabContentsNormalPetSpine.SetGachaAnimPurchase(getPet, ShowPetGachaResultLayer);
                } else if (specialGachaType == SpecialGachaType.PREMIUM_PET) {
                    _tabContentsPremiumPetSpine.SetGachaAnimPurchase(getPet, ShowPetGachaResultLayer);
                }
            }
        }

        /// <summary>
        /// ペットたまご　タッチ
        /// </summary>
        private void TouchContents()
        {
            // Touches during a blind cycle are ignored; otherwise the touch goes to the Spine of
            // the visible pet tab.
            if (_isMovingSceneBlind) {
                return;
            }

            if (specialGachaType == SpecialGachaType.NORMAL_PET) {
                _tabContentsNormalPetSpine.Touch();
            } else if (specialGachaType == SpecialGachaType.PREMIUM_PET) {
                _tabContentsPremiumPetSpine.Touch();
            }
        }

        /// <summary>
        /// Called by the Spine when the purchase animation finishes. The result layer gets the
        /// product ID, the pets, the onFunc callback and a flag saying whether a coupon was used.
        /// </summary>
        private void ShowPetGachaResultLayer()
        {
            System.Action<bool> onFunc = (isReGacha) => {
                // If the player does not spin again, the egg animation is reset and the touch
                // panel hidden. If they do, GetPetGacha runs with retry set to true.
                if (!isReGacha) {
                    if (specialGachaType == SpecialGachaType.NORMAL_PET) {
                        _tabContentsNormalPetSpine.SetGachaAnimInitialize();
                    } else if (specialGachaType == SpecialGachaType.PREMIUM_PET) {
                        _tabContentsPremiumPetSpine.SetGachaAnimInitialize();
                    }
                    _tabContentsTouch.SetActive(false);
                } else {
                    GetPetGacha(isReGacha);
                }
            };

            SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _petGachaProductID, _gainUserPets, onFunc, false, null, IsUsePetGachaCoupon() }, null);
            // Reports the gained pets after the result layer has been requested.
            ClientEvents.SpinPets(_gainUserPets);
        }

        /// <summary>
        /// レアペットドロップに使用するチケットを取得
        /// </summary>
        private void SavePetCouponCount()
        {
            // Called at the start of GetPetGacha, just before its summon request.
            _normalPetSpinCoupon = LocalInfo.instance.User.normalPetSpinCoupon;
            _premiumPetSpinCoupon = LocalInfo.instance.User.premiumPetSpinCoupon;
        }
        /// <summary>
        /// レアペットドロップチケットを使用したかチェック
        /// </summary>
        private bool IsUsePetGachaCoupon()
        {
            // Returns true when either coupon count differs from the snapshot. For example, a
            // normal count of 3 before and 2 when the result shows gives true.
            if (_normalPetSpinCoupon != LocalInfo.instance.User.normalPetSpinCoupon
                || _premiumPetSpinCoupon != LocalInfo.instance.User.premiumPetSpinCoupon) {
                return true;
            }

            return false;
        }

        private void ShowProbabilityTable()
        {
        }

        /// <summary>
        /// After the layer is hidden, it updates the menu, restores the BGM that Show replaced and
        /// calls onClose if one was passed.
        /// </summary>
        private void Close()
        {
            SceneManager.instance.HideLayer(() => {
                MenuManager.instance.UpdateMenu();
                SoundManager.instance.RestoreBGM();
                if (onClose != null) {
                    onClose();
                }
            });
        }
    }

}
