/*
 * Runs in-game purchases of products paid by app-store purchase, diamonds or coins, and refreshes
 * the coin displays afterwards. A BuyProduct overload stores the product and the caller's
 * callbacks, optionally asks for confirmation, then hands off to CheckProcessPurchase. That method
 * refreshes hearts from the server and branches on the payment method: it either starts the store
 * flow or checks the local balance before calling Purchase. Purchase sends the request, and
 * OnSuccessPurchase or OnFailPurchase restores the UI, shows a result popup and, once it closes,
 * runs the callbacks and clears the IAP_Manager's pending purchase state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Common;
using Zenletia.Menu;
using Zenletia.World;


public class CoinManager : MonoBehaviour {

    /// <summary>
    /// Callback type used by the dialogue-based BuyProduct; it receives the server's purchase
    /// results once the completion popup is closed.
    /// </summary>
    public delegate void DelegateOnComplete(List<PurchaseResult> r);
    public delegate void DelegateOnFail();

    // コルーチン入った時のコールバック
    public DelegateOnComplete OnComplete = null;
    /// <summary>
    /// Set only by the dialogue-based BuyProduct and cleared by the other overloads, so a later
    /// purchase never reruns an earlier caller's delegates.
    /// </summary>
    public DelegateOnFail OnFail = null;

    /// <summary>
    /// Assigned in Start and cleared in OnDestroy, so it is null before the first Start and after
    /// this component is destroyed.
    /// </summary>
    public static CoinManager instance = null;

    /// <summary>
    /// Found by SetRefObject: the menu is looked up in normal, quest, grand prix and magic tower
    /// worlds, the header in the battle world; either may stay null.
    /// </summary>
    private GameObject menu = null;
    private GameObject header = null;

    /// <summary>
    /// Action-based callbacks used by the popup-based BuyProduct overloads; the dialogue-based
    /// overload resets them to null.
    /// </summary>
    private Action<List<PurchaseResult>> successCallback = null;
    private Action errorCallback = null;

    /// <summary>
    /// Recipient of a gift purchase; set by the GameFriend overload and cleared by Purchase once
    /// its mid has been sent.
    /// </summary>
    private GameFriend gameFriend;
    /// <summary>
    /// Product of the purchase in progress; every later step reads it, so only one purchase can be
    /// in flight at a time.
    /// </summary>
    private Product product;

    /// <summary>
    /// Flags read and reset by SendGrowthyData to pick which money code is reported; a diamond
    /// purchase sets the second one.
    /// </summary>
    private bool useCashOnPurchase = false;
    private bool useDiamondOnPurchase = false;

    void Start() {
        instance = this;
        // Lookups are skipped while in game, so UpdateCoins then finds no menu or header and does
        // nothing.
        SetRefObject();
    }

    void OnDestroy() {
        instance = null;
        this.menu = null;
        this.header = null;
        this.OnComplete = null;
        this.OnFail = null;

        this.successCallback = null;
        this.errorCallback = null;
    }

    /*
	 * 参照をセット.
	 */
    private void SetRefObject() {
        // Nothing is looked up in game, leaving both references null.
        if (ZenleTiaUtils.IsIngame()) { return; }

        if (ZenleTiaUtils.IsNormalWorld() || ZenleTiaUtils.IsQuestWorld() || ZenleTiaUtils.IsGrandPrix() || ZenleTiaUtils.IsMagicTower()) {
            this.menu = this.transform.Find("Menu").gameObject;
        } else if (ZenleTiaUtils.IsBattleWorld() || ZenleTiaUtils.IsMagicTower()) {
            this.header = this.transform.Find("Header").gameObject;
        }
    }

    /*
	 * 表示更新.
	 */
    public void UpdateCoins() {
        // The world checks mirror SetRefObject, so each world only touches the object that was
        // found for it.
        if (ZenleTiaUtils.IsNormalWorld() || ZenleTiaUtils.IsQuestWorld() || ZenleTiaUtils.IsGrandPrix() || ZenleTiaUtils.IsMagicTower()) {
            if (this.menu != null) {
                this.menu.GetComponent<MenuManager>().UpdateCoins();
            }
        } else if (ZenleTiaUtils.IsBattleWorld()) {
            if (this.header != null) {
                this.header.GetComponent<Header>().UpdateDiamond();
                this.header.GetComponent<Header>().UpdateCoin();
                this.header.GetComponent<Header>().UpdateSpade();
            }
        }
    }

    /// <summary>
    /// コインを使用したときに、所持しているコインが足りているか
    /// </summary>
    /// <returns></returns>
    /// <param name="coin">Coin.</param>
    private bool isAvailableCoin(int coin) {
        // Amounts are signed changes, negative for a cost, and the sum is only tested, not stored.
        // Example: 100 coins with coin = -150 gives -50, so the shortage popup appears and false
        // is returned.
        var now = SingletonGameobject<LocalInfo>.instance.User.totalCoin;
        if (now + coin >= 0) {
            now += coin;
            return true;
        } else {
            // コイン不足
            string message = ScriptLocalization.Get("Text.CoinLack");
            // Confirming the shortage popup opens the shop on the coin product group.
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center,
                delegate () { SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, new object[] { ProductGroup.COIN }); });
            return false;
        }
    }

    /// <summary>
    /// ダイヤモンドを使用したときに、所持しているコインが足りているか
    /// </summary>
    /// <param name="diamond">Diamond.</param>
    public bool isAvailableDiamond(int diamond, Action cancelAction = null, SceneManager.HidePrevLayerType hidePrevLayerType = SceneManager.HidePrevLayerType.NONE) {
        var now = SingletonGameobject<LocalInfo>.instance.User.totalDiamond;
        if (now + diamond >= 0) {
            now += diamond;
            return true;
        } else {
            // ダイヤモンド不足
            string message = ScriptLocalization.Get("Text.DiamondLack");

            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center,
                delegate () {
                    // If the shop is already the top layer, a second one is not stacked; it just
                    // switches to its gem panel.
                    LayerManager toppestLayerManager = SceneManager.instance.GetToppestLayer();
                    if (toppestLayerManager != null && toppestLayerManager.name.Equals("ShopLayer")) {
                        // すでにショップ起動中の場合はパネルを切り替える
                        ShopLayer sl = (ShopLayer)toppestLayerManager;
                        sl.ShowGemShop();
                    } else {
                        // ショップを起動
                        SceneManager.instance.ShowLayer("ShopLayer", hidePrevLayerType, new object[] { ProductGroup.DIAMOND,
                            new Action(delegate () {
                                if (cancelAction != null) {
                                    cancelAction();
                                }
                            }) });
                    }
                },
                new Action(delegate () {
                    if (cancelAction != null) {
                        cancelAction();
                    }
                }));
            return false;
        }
    }

    /// <summary>
    /// Signed check as for coins. A shortage shows only an information popup, with no shop link.
    /// </summary>
    private bool isAvailableHeart(int heart) {
        int now = SingletonGameobject<LocalInfo>.instance.User.totalHeart;
        if (now + heart >= 0) {
            now += heart;
            return true;
        } else {
            // ハート不足
            string message = ScriptLocalization.Get("Text.HeartLack");
            SceneManager.instance.ShowLayer("PopupLayer", SceneManager.HidePrevLayerType.NONE, new string[] { message });
            return false;
        }
    }

    /// <summary>
    /// ダイアログを起動して課金
    /// </summary>
    /// <param name="prefabName">Prefab name.</param>
    /// <param name="prd">Prd.</param>
    /// <param name="msg">Message.</param>
    /// <param name="callBackOnComplete">Call back on complete.</param>
    /// <param name="callBackOnFail">Call back on fail.</param>
    /// <param name="faile">Faile.</param>
    /// <param name="costumeConfirmAction">Costume confirm action.</param>
    public DialoguePurchaseSlot BuyProduct(
        string prefabName,
        Product prd,
        string msg,
        DelegateOnComplete callBackOnComplete,
        DelegateOnFail callBackOnFail,
        DialogueWindowBase.DelegateCallBack faile = null,
        DialogueWindowBase.DelegateCallBack costumeConfirmAction = null,
        SceneManager.HidePrevLayerType hidePrevLayerType = SceneManager.HidePrevLayerType.NONE
    ) {
        // Delegate callbacks replace the Action callbacks, so only this pair fires for this
        // purchase.
        this.OnComplete = callBackOnComplete;
        this.OnFail = callBackOnFail;

        this.successCallback = null;
        this.errorCallback = null;

        this.product = prd;

        // A null message skips the dialogue and starts purchasing at once. Null is returned then,
        // and also when the dialogue or its slot cannot be obtained.
        if (msg == null) {
            this.CheckProcessPurchase(hidePrevLayerType);
            return null;
        }

        DialogueWindowBase dialog = SceneManager.instance.ShowDialogue(prefabName);
        if (dialog == null) {
            TLog.LogWarning("CoinManager:BuyProduct> fail to get dialog: ", prefabName);
            return null;
        }

        DialoguePurchaseSlot slot = dialog.GetComponent<DialoguePurchaseSlot>();
        if (slot == null) {
            TLog.LogWarning("CoinManager:BuyProduct> fail to get dialog: ", prefabName);
            return null;
        }

        // A custom confirm action replaces the default purchase start, so the caller must start
        // the purchase itself.
        if (costumeConfirmAction != null) {
            slot.onConfirm += costumeConfirmAction;
        } else {
            // Binds the parameterless overload, so a purchase confirmed here always uses
            // HidePrevLayerType.NONE.
            slot.onConfirm += new DialogueWindowBase.DelegateCallBack(CheckProcessPurchase);
        }

        // faile is only attached to cancel; purchase failures go to callBackOnFail through OnFail.
        slot.onCancel += faile;
        slot.SetMainText(msg);
        slot.SetPrice(prd.originalPrice, prd.salePrice);

        return slot;
    }

    /// <summary>
    /// 標準ダイアログを使用して課金
    /// 所有ゲストの課金は gameFriend の引数に ゲストのインスタンスを渡す
    /// </summary>
    /// <param name="_product">Product.</param>
    /// <param name="msg">Message.</param>
    /// <param name="_successCallback">Successc allback.</param>
    /// <param name="_errorCallback">Errorc allback.</param>
    public void BuyProduct(Product _product, string msg, Action<List<PurchaseResult>> _successCallback = null, Action _errorCallback = null, SceneManager.HidePrevLayerType hidePrevLayerType = SceneManager.HidePrevLayerType.NONE) {
        OnComplete = null;
        OnFail = null;

        successCallback = _successCallback;
        errorCallback = _errorCallback;
        product = _product;

        if (msg == null) {
            CheckProcessPurchase(hidePrevLayerType);
        } else {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Center,
                delegate () { this.CheckProcessPurchase(hidePrevLayerType); }, _errorCallback);
        }
    }

    /// <summary>
    /// Stores the gift recipient before the shared path runs; Purchase then sends its mid as
    /// receiverMid.
    /// </summary>
    public void BuyProduct(GameFriend _gameFriend, Product _product, string msg, Action<List<PurchaseResult>> _successCallback = null, Action _errorCallback = null, SceneManager.HidePrevLayerType hidePrevLayerType = SceneManager.HidePrevLayerType.NONE) {
        this.gameFriend = _gameFriend;
        BuyProduct(_product, msg, _successCallback, _errorCallback, hidePrevLayerType);
    }

    /// <summary>
    /// 課金手続き.
    /// </summary>
    private void CheckProcessPurchase() {
        this.CheckProcessPurchase(SceneManager.HidePrevLayerType.NONE);
    }

    private void CheckProcessPurchase(SceneManager.HidePrevLayerType hidePrevLayerType) {
        // Touch stays disabled until OnSuccessPurchase or OnFailPurchase re-enables it.
        SceneManager.instance.DisableTouchScreen();

        // 最新のハート数を取りに行く
        ApiRequest.CreateHeart().Call(delegate (Result a) {
            switch (product.purchaseMethod) {
                case PurchaseMethod.IAP:
                    SingletonGameobject<IAP_Manager>.instance.m_IAPpurchase.InitializePurchasing(product);
                    // Store results are routed back here: success goes to Purchase and failure to
                    // OnFailPurchase.
                    SingletonGameobject<IAP_Manager>.instance.InAppPurchase_Success = Purchase;
                    SingletonGameobject<IAP_Manager>.instance.InAppPurchase_Fail = OnFailPurchase;
                    // The manager's current product and friend are overwritten only when one of
                    // them is empty. The manager keeps them until the result popup is closed.
                    if (SingletonGameobject<IAP_Manager>.instance.m_CurProduct == null || SingletonGameobject<IAP_Manager>.instance.m_GameFriend == null) {
                        SingletonGameobject<IAP_Manager>.instance.m_CurProduct = product;
                        SingletonGameobject<IAP_Manager>.instance.m_GameFriend = gameFriend;
                    }
                    StartCoroutine(GooglePayStart());
                    break;
                case PurchaseMethod.DIAMOND:
                    // The sale price is turned into a negative change. Example: salePrice 30
                    // becomes -30, checked against totalDiamond. On a shortage the error callback
                    // becomes the cancel action.
                    if (isAvailableDiamond(-int.Parse(product.salePrice.ToString()), errorCallback, hidePrevLayerType)) {
                        useDiamondOnPurchase = true;
                        Purchase();
                    }
                    break;
                case PurchaseMethod.COIN:
                    if (isAvailableCoin(-int.Parse(product.salePrice.ToString()))) {
                        Purchase();
                    }
                    break;
            }
        });
    }

    /// <summary>
    /// Shows loading, waits three seconds after store initialization has been requested, then asks
    /// the store to buy the product's IAP id.
    /// </summary>
    IEnumerator GooglePayStart() {
        SceneManager.instance.ShowLoading();
        yield return new WaitForSeconds(3);
        SingletonGameobject<IAP_Manager>.instance.m_IAPpurchase.Buy(product.iapProductId);
    }

    /// <summary>
    /// A failure with a message first shows that message and fails only after it is closed; a
    /// failure without a message fails at once.
    /// </summary>
    void OnCompleteIAP(bool success, string returnMessage) {
        if (success) {
            Purchase();
        } else {
            if (!String.IsNullOrEmpty(returnMessage)) {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, returnMessage, UIWidget.Pivot.Left, delegate () { OnFailPurchase(); });
                return;
            }
            OnFailPurchase();
        }
    }

    /// <summary>
    /// 課金処理.
    /// </summary>
    private void Purchase() {
        // Cleared first so a failed request cannot leave an earlier purchase's result in the
        // shared data.
        SharedData.instance.resultAtPurchase = null;

        Hashtable obj = new Hashtable();
        obj.Add("productId", product.productId);

        // For store purchases, the receipt fields saved by IAP_Manager go along for server
        // verification.
        if (product.purchaseMethod == PurchaseMethod.IAP) {
            obj.Add("iap_id", SingletonGameobject<IAP_Manager>.instance.iap_id);
            obj.Add("token", SingletonGameobject<IAP_Manager>.instance.token);
            obj.Add("packageName", SingletonGameobject<IAP_Manager>.instance.packageName);
        }

        if (gameFriend != null) {
            obj.Add("receiverMid", gameFriend.mid);
            // Cleared after use so the next purchase is not sent as a gift by mistake.
            gameFriend = null;
        }

        // LIMITED and SPECIAL products use a separate endpoint; both endpoints share the same
        // success and failure handlers.
        if (product.productGroup != ProductGroup.LIMITED && product.productGroup != ProductGroup.SPECIAL) {
            ApiRequest.Purchase(obj).Call(
                delegate (Result result) {
                    this.OnSuccessPurchase(result);
                },
                delegate (ApiErrorType e) {
                    this.OnFailPurchase();
                }
            );
        } else {
            ApiRequest.PurchaseLimited(obj).Call(
                delegate (Result result) {
                    this.OnSuccessPurchase(result);
                },
                delegate (ApiErrorType e) {
                    this.OnFailPurchase();
                }
            );
        }
    }

    private void OnSuccessPurchase(Result result) {
        TLog.Log(Zenletia.Util.UtilFunc.ParseObjcectToLog(result.user));

        // Tracking for store purchases reads the IAP manager's current product, so it runs before
        // that product is cleared in the popup callback below.
        if (product.purchaseMethod == PurchaseMethod.IAP) {
            SingletonGameobject<Appsflyer_Manager>.instance.Tracking_IAP(
                SingletonGameobject<CFaceBook_Manager>.instance.m_UserId,
                SingletonGameobject<IAP_Manager>.instance.m_CurProduct
            );
        }

        if (Application.platform == RuntimePlatform.Android &&
            product.purchaseMethod == PurchaseMethod.IAP) {
            SingletonGameobject<CKDDI_Manager>.instance.PurchaseEvent(product.productId, 1, product.originalPriceDollar, product.originalPriceMMR);
        }

        SceneManager.instance.HideLoading();
        // The server's returned user replaces the local one, which updates the balances the
        // availability checks read.
        SingletonGameobject<LocalInfo>.instance.SetUser(result.user);
        SharedData.instance.resultAtPurchase = result;

        SceneManager.instance.SetIsNotProcessIAP();
        SceneManager.instance.EnableTouchScreen();
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL
            , SceneManager.HidePrevLayerType.NONE
            , ScriptLocalization.Get("Text.Complete")
            , UIWidget.Pivot.Center
            , delegate () {
                // On close, successCallback runs before the IAP state is cleared, and OnComplete
                // runs after it. Only the overload that set them has non-null callbacks.
                if (successCallback != null) {
                    successCallback(result.purchaseResults);
                }

                SingletonGameobject<IAP_Manager>.instance.m_IAPpurchase.m_StoreController = null;
                SingletonGameobject<IAP_Manager>.instance.m_IAPpurchase.m_StoreExtensionProvider = null;
                SingletonGameobject<IAP_Manager>.instance.m_CurProduct = null;
                SingletonGameobject<IAP_Manager>.instance.m_GameFriend = null;
                SingletonGameobject<IAP_Manager>.instance.iap_id = null;
                SingletonGameobject<IAP_Manager>.instance.token = null;
                SingletonGameobject<IAP_Manager>.instance.packageName = null;

                if (OnComplete != null) {
                    // コルーチンコールバックがセットされていたら実行
                    OnComplete(result.purchaseResults);
                }
            });
    }

    /// <summary>
    /// 成功時の　グロースデータの　送信をするやつ
    /// </summary>
    /// <param name="purchaseResults">Purchase results.</param>
    private void SendGrowthyData(List<PurchaseResult> purchaseResults) {
        ClientEvents.SendGrowthyPayMoneyData(product.productId);

        GrowthyCode.MONEY_CODE code = GrowthyCode.MONEY_CODE.NONE;

        if (useCashOnPurchase) {
            code = GrowthyCode.MONEY_CODE.G_BUY_AT_SHOP;
            useCashOnPurchase = false;
        } else if (useDiamondOnPurchase) {
            code = GrowthyCode.MONEY_CODE.G_BUY_BY_1ST;
            useDiamondOnPurchase = false;
        }

        if (code != GrowthyCode.MONEY_CODE.NONE && purchaseResults != null) {
            for (int i = 0; i < purchaseResults.Count; i++) {
                ClientEvents.SendGrowthyGetMoneyData(purchaseResults[i].goodsType, code, product.productId);
            }
        }
    }

    /// <summary>
    /// Undoes the purchase UI state (IAP processing flag, loading, touch lock) before showing the
    /// error, so the popup can be dismissed.
    /// </summary>
    private void OnFailPurchase() {
        SceneManager.instance.SetIsNotProcessIAP();
        SceneManager.instance.HideLoading();
        SceneManager.instance.EnableTouchScreen();
        Debug.Log("onfailpurchase!!!!!!!!!!!!!!!!");

        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.PurchaseError"), UIWidget.Pivot.Center,
            delegate () {
                // The error callback runs before the IAP state is cleared, and OnFail runs after
                // it, the same order as on success.
                if (errorCallback != null) {
                    errorCallback();
                    Debug.Log("onfailpurchase!!!!!!!!!!!!!!!!2");

                }

                SingletonGameobject<IAP_Manager>.instance.m_IAPpurchase.m_StoreController = null;
                SingletonGameobject<IAP_Manager>.instance.m_IAPpurchase.m_StoreExtensionProvider = null;
                SingletonGameobject<IAP_Manager>.instance.m_CurProduct = null;
                SingletonGameobject<IAP_Manager>.instance.m_GameFriend = null;
                SingletonGameobject<IAP_Manager>.instance.iap_id = null;
                SingletonGameobject<IAP_Manager>.instance.token = null;
                SingletonGameobject<IAP_Manager>.instance.packageName = null;

                if (OnFail != null) {
                    Debug.Log("onfailpurchase!!!!!!!!!!!!!!!!3");

                    OnFail();
                    Debug.Log("onfailpurchase!!!!!!!!!!!!!!!!4");

                }
            });
    }
}
