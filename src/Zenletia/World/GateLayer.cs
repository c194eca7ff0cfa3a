/*
 * Shows the gate screen where the player opens the next world by paying a product price, spending
 * a world-open coupon or using three gate keys sent by friends. Initialize starts the GateKeys
 * request and a coroutine that polls until the response has filled gateKeys and product.
 * AttachGateKey then fills the sender portraits, prices and button states from that data and the
 * local user's coupon and money totals. Each open handler stores gateOpenType and calls OpenGate;
 * any reward result layer runs first and then hands off to GateOpen. GateOpen finishes the
 * transition and logs the item consumption.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Model;

namespace Zenletia.World
{
    // ==================================================
    // GateLayer : ゲートレイヤー
    // ==================================================
    public class GateLayer : LayerManager
    {
        /// <summary>
        /// Hidden by AttachGateKey when fewer than three keys are held and shown again by
        /// ShowNextButton; the gate tutorial also retargets its button message.
        /// </summary>
        public GameObject nextWorldButton = null;
        public GameObject tutorial        = null;
        public GameObject closeBtn        = null;

        /// <summary>
        /// Three portrait slots for key senders; each starts hidden and is shown only when a key
        /// exists at that index.
        /// </summary>
        UserProfileUI[] profileUis;

        //オブジェクト
        GameObject openViaProductButton           = null;
        GameObject openViaCouponButton            = null;
        GameObject openViaKeyButton               = null;
        GameObject requestCouponButton            = null;
        UILabel    gateOpenPrice                  = null;
        UILabel    labelCurrentCoupon             = null;

        /// <summary>
        /// Chosen by the handler the player used, sent to the server as the enum name, and read
        /// again by SendGrowthyData after the gate opens, so it must be set before any request is
        /// made.
        /// </summary>
        GateOpenType gateOpenType = GateOpenType.NONE;

        //ゲートキー
        List<GateKey> gateKeys = null;

        //商品
        Product       product = null;

        //JSON取得までの制御
        bool isInit = false;

        //=====================================================================
        // 解放方法
        //=====================================================================
        public enum GateOpenType
        {
            /// <summary>
            /// Sent by NextWorld; SendGrowthyData writes no item log for it.
            /// </summary>
            NONE,

            PRODUCT,    //商品
            COUPON,     //クーポン
            KEY,        //鍵
        }

        //==================================================
        // OnDestroy : データ・参照をクリア
        //==================================================
        public void OnDestroy()
        {
            nextWorldButton       = null;
            tutorial              = null;
            closeBtn              = null;
            openViaProductButton  = null;
            openViaCouponButton   = null;
            openViaKeyButton      = null;
            requestCouponButton   = null;
            gateOpenPrice         = null;
            labelCurrentCoupon    = null;

            // Empties the list before dropping the reference, so any other holder of the same list
            // also sees it empty.
            if(gateKeys != null)
            {
                gateKeys.Clear();
            }
            gateKeys              = null;

            product               = null;

            isInit                = false;
        }

        //==================================================
        // Initialize : 初期化
        //==================================================
        public override void Initialize(object[] param)
        {
            // The base setup runs before the key request and the display coroutine start.
            base.Initialize(param);

            // The request is asynchronous, so the Show coroutine cannot rely on gateKeys or
            // product until isInit turns true.
            GetGateKey();

            StartCoroutine(Show());
        }

        //==================================================
        // GetRefObject : 参照取得
        //==================================================
        protected override void GetRefObject()
        {
            // The slot count is fixed at three, the number of keys needed to open the gate; the
            // paths are ProfileImg1 to ProfileImg3.
            profileUis = new UserProfileUI[3];
            for (int idx = 0; idx < profileUis.Length; ++idx)
            {
                //アイコン
                profileUis[idx]       = transform.Find("Buttons/OpenViaKey/ProfileImg"
                                                            + (idx + 1))
                                                .GetComponent<UserProfileUI>();
                // Kept hidden until AttachGateKey knows how many keys arrived.
                profileUis[idx].SetActive(false);
            }

            openViaProductButton      = transform.Find("Buttons/OpenViaProduct").gameObject;
            openViaCouponButton       = transform.Find("Buttons/OpenViaCoupon").gameObject;
            openViaKeyButton          = transform.Find("Buttons/OpenViaKey").gameObject;
            requestCouponButton       = transform.Find("Buttons/RequestCoupon").gameObject;

            gateOpenPrice             = openViaProductButton.transform.Find("Area/LabelCost")
                                                            .GetComponent<UILabel>();

            labelCurrentCoupon        = openViaCouponButton
                                        .transform.Find("CouponArea/LabelCurrentCoupon")
                                        .GetComponent<UILabel>();

            // The coupon button is hidden only until AttachGateKey shows it in both of its coupon
            // branches; the request coupon button stays hidden here.
            openViaCouponButton.gameObject.SetActive(false);
            requestCouponButton.gameObject.SetActive(false);
        }

        //==================================================
        // GetGateKey : キー取得
        //==================================================
        void GetGateKey()
        {
            // One response supplies both the received keys and the product used for the paid way
            // of opening.
            ApiRequest.GateKeys().Call(result =>
            {
                gateKeys   = result.gateKeys;
                product    = result.product;

                // Set only after both fields are stored, so the waiting coroutine never reads
                // half-filled data.
                isInit     = true;
            },
            apiErrorType =>
            {
                // On an API error the layer is hidden and isInit stays false, so the Show
                // coroutine does not go on to AttachGateKey.
                Close();
            });
        }

        //==================================================
        // Show : 表示
        //==================================================
        IEnumerator Show()
        {
            // Polls every 0.01 seconds instead of running in the request callback, so the layout
            // waits for the response without blocking the frame.
            while(!isInit)
            {
                yield return new WaitForSeconds(0.01f);
            }

            // Fills the layout from the response before the layer itself is shown.
            AttachGateKey();
            Show(null, null);
        }

        //==================================================
        // AttachGateKey : ゲートキー配置
        //==================================================
        void AttachGateKey()
        {
            // With two keys, slots 0 and 1 show their senders and slot 2 stays hidden; keys past
            // the third are ignored.
            for(int i = 0; i < 3; ++i)
            {
                if(gateKeys != null && i < gateKeys.Count)
                {
                    profileUis[i].SetActive(true);
                    profileUis[i].Refresh(gateKeys[i].sender);
                }
            }

            //Via商品のアイコンテキスト
            string productButtonText = string.Empty;
            // Only coin and diamond have a caption; any other purchase method leaves the text
            // empty while the icon is still set from the method.
            if(product.purchaseMethod == PurchaseMethod.COIN)
            {
                productButtonText = ScriptLocalization.Get("Text.GateOpen.OpenWithCoin");
            }
            else if(product.purchaseMethod == PurchaseMethod.DIAMOND)
            {
                productButtonText = ScriptLocalization.Get("Text.GateOpen.OpenWithGem");
            }
            // The icon follows the purchase method, so a coin product shows a coin icon beside the
            // coin caption.
            ItemManager.SetItemIcon(openViaProductButton.transform.Find("Area/Icon").GetComponent<UISprite>(),
                                                                     product.purchaseMethod);

            openViaProductButton.transform.Find("Area/Text").GetComponent<UILabel>().text
                                        = productButtonText;


            //鍵がそろっているときは扉解除ボタンのテキストを変更する
            if(gateKeys != null && gateKeys.Count >= 3)
            {
                //扉解除ボタンのテキスト
                ChangeStateOpenViaKeyButton(true);
            }
            else
            {
                // With fewer than three keys the next-world button is hidden and the key button
                // asks friends for keys instead.
                nextWorldButton.SetActive(false);
                ChangeStateOpenViaKeyButton(false);
            }

            // The shown price is the product's sale price, the same value OpenViaProduct checks
            // against the user's totals.
            gateOpenPrice.text = product.salePrice.ToString();

            // With at least one coupon the button is enabled and highlighted; for example two
            // coupons show "X2".
            if(LocalInfo.instance.User.worldOpenCoupon > 0)
            {
                labelCurrentCoupon.text = "X" + LocalInfo.instance.User.worldOpenCoupon;
                openViaCouponButton.gameObject.SetActive(true);
                // The collider is what makes the button tappable, so enabling it is what lets
                // OpenViaCoupon be reached.
                openViaCouponButton.GetComponent<BoxCollider>().enabled = true;
                openViaCouponButton
                    .transform.Find("Change_Button").GetComponent<UISprite>().spriteName = "btn_01_2";
                //エフェクトをつける
                openViaCouponButton.transform.Find("CouponArea").Find("light").gameObject.SetActive(true);
                openViaCouponButton.transform.Find("CouponArea").Find("Icon_coupon")
                                .gameObject.GetComponent<TweenScale>().enabled = true;
                openViaCouponButton.transform.Find("CouponArea").Find("Icon_coupon").gameObject
                            .GetComponent<UISprite>().alpha = 1;
            }
            else
            {
                // With no coupons the button stays visible but loses its collider, its effect and
                // its tween, and its icon is dimmed to half alpha.
                openViaCouponButton.gameObject.SetActive(true);
                openViaCouponButton.GetComponent<BoxCollider>().enabled = false;
                openViaCouponButton
                    .transform.Find("Change_Button").GetComponent<UISprite>().spriteName = "btn_05";
                openViaCouponButton.transform.Find("CouponArea").Find("light")
                                .gameObject.SetActive(false);
                openViaCouponButton.transform.Find("CouponArea").Find("Icon_coupon")
                                .gameObject.GetComponent<TweenScale>().enabled = false;
                openViaCouponButton.transform.Find("CouponArea").Find("Icon_coupon").gameObject
                                .GetComponent<UISprite>().alpha = 0.5f;

                // Shows the zero count, "X0", on the disabled button.
                labelCurrentCoupon.text = "X" + LocalInfo.instance.User.worldOpenCoupon;
            }
        }

        //==================================================
        // ChangeStateOpenViaKeyButton : 扉開放（鍵ver)ボタンの変更
        //==================================================
        void ChangeStateOpenViaKeyButton(bool hasKey)
        {
            string buttonText;
            // True means three or more keys are held, so tapping the button opens the gate; false
            // means it asks friends for keys.
            if(hasKey)
            {
                buttonText = ScriptLocalization.Get("Text.GateOpen.OpenWithKey");
            }
            else
            {
                buttonText = ScriptLocalization.Get("Text.GateOpen.RequestKeysToFriends");
            }

            openViaKeyButton.transform.Find("Text").GetComponent<UILabel>().text = buttonText;
        }

        //==================================================
        // NextWorld : 次のワールドに進む
        //==================================================
        public void NextWorld()
        {
            // Opens without a payment type, so no item consumption is logged afterwards.
            gateOpenType = GateOpenType.NONE;

            Hashtable gateOpenInitData = new Hashtable();
            gateOpenInitData.Add("gateOpenType", gateOpenType.ToString());
            // The result goes straight to GateOpen; reward layers are not handled on this path.
            ApiRequest.OpenGate(gateOpenInitData).Call(result =>
            {
                GateOpen(result.marketReviewEvent);
            },
            apiErrorType =>
            {

            });
        }

        //==================================================
        // ShowTutorial : チュートリアル表示
        //==================================================
        void ShowTutorial()
        {
            tutorial.SetActive(true);
        }

        public void ShowNextButton()
        {
            // Called by the gate tutorial once its check animation ends.
            nextWorldButton.SetActive(true);
        }

        //==================================================
        // RequestKey : フレンドからキーをもらう
        //==================================================
        void RequestKey()
        {
            // Guests are first switched to a logged-in user, because the friend list needs an
            // account; the layer opens only inside that callback.
            SingletonGameobject<SNS>.instance.SwitchToLoginUserIfGuest
            (() =>
            {
                // Opens the friend layer in key-request mode and hides one previous layer.
                SceneManager.instance.ShowLayer(
                    "GameFriend_Layer",
                    SceneManager.HidePrevLayerType.ONE,
                    new object[]{ GAMEFRIENDLAYER_TYPE.REQUEST_KEY }
                );
            });

        }

        //==================================================
        // RequestCoupon : クーポンレイヤ表示
        //==================================================
        void RequestCoupon()
        {
            SingletonGameobject<SNS>.instance.SwitchToLoginUserIfGuest
            (() =>
            {
                // The coupon friend layer takes no parameters.
                SceneManager.instance.ShowLayer(
                    "LineFriendLayer",
                    SceneManager.HidePrevLayerType.ONE,
                    null
                );
            });

        }

        //==================================================
        // OpenViaCoupon : クーポンのOK
        //==================================================
        public void OpenViaCoupon()
        {
            // The coupon type is stored before the confirm popup, because the popup's OK callback
            // reads the field when it sends the request.
            gateOpenType = GateOpenType.COUPON;
            RequestOpenGate(ScriptLocalization.Get("Text.GateOpen.Coupon.Confirm"));
        }

        //==================================================
        // OpenViaProduct :
        //==================================================
        public void OpenViaProduct()
        {
            gateOpenType = GateOpenType.PRODUCT;
            string confirmMsg = string.Empty;

            // Any method other than coin gets the gem confirm text; either message has the sale
            // price filled in.
            if(product.purchaseMethod == PurchaseMethod.COIN)
            {
                confirmMsg = string.Format(ScriptLocalization.Get("Text.GateOpen.Coin.Confirm"),
                                                                   product.salePrice);
            }
            else
            {
                confirmMsg = string.Format(ScriptLocalization.Get("Text.GateOpen.Gem.Confirm"),
                                                                   product.salePrice);
            }

            //扉開放に足ないとき(別ルートから帰って来た人なども含む)
            //足りないときはポップアップを表示しない
            if((product.purchaseMethod == PurchaseMethod.COIN &&
                                product.salePrice > LocalInfo.instance.User.totalCoin)
                ||
                (product.purchaseMethod == PurchaseMethod.DIAMOND &&
                                product.salePrice > LocalInfo.instance.User.totalDiamond))
            {
                // When the user cannot afford the price, for example 30 coins against 20 held, the
                // purchase flow is shown with the message instead of the confirm popup.
                CoinManager.instance.BuyProduct(product,
                                    confirmMsg,
                                    null,
                                    null,
                                    SceneManager.HidePrevLayerType.NONE);
            }
            else
            {
                // The user can afford the price, or the method is neither coin nor diamond, so the
                // gate request goes through the confirm popup.
                RequestOpenGate(confirmMsg);
            }
        }

        //==================================================
        // OpenViaKey : 鍵で開ける
        //==================================================
        public void OpenViaKey()
        {
            // The same three-key threshold AttachGateKey used to pick the button text, so the
            // button's label matches what tapping it does.
            if(gateKeys != null && gateKeys.Count >= 3)
            {
                gateOpenType = GateOpenType.KEY;

                Hashtable gateOpenInitData = new Hashtable();
                gateOpenInitData.Add("gateOpenType", gateOpenType.ToString());
                ApiRequest.OpenGate(gateOpenInitData).Call(result =>
                {
                    // Rewards are checked in a fixed order: none, items, pets, then costumes; only
                    // the first non-empty kind is shown, and every branch ends in GateOpen.
                    if (result.gateOpenEventReward == null)
                    {
                        GateOpen(result.marketReviewEvent);
                    }
                    else if(result.gateOpenEventReward.rewards != null
                        && result.gateOpenEventReward.rewards.Count > 0)
                    {
                        // GateOpen is deferred into the result layer's callback, so the world
                        // transition happens only after the reward is dismissed.
                        Action callback = () =>
                        {
                            GateOpen(result.marketReviewEvent);
                        };
                        SceneManager.instance.ShowLayer(
                            "ItemResultLayer",
                            SceneManager.HidePrevLayerType.NONE,
                            new object[]{ result.gateOpenEventReward.rewards[0],
                                          callback}
                        );
                    }
                    else if(result.gateOpenEventReward.rewardPets != null
                        && result.gateOpenEventReward.rewardPets.Count > 0)
                    {
                        //ルーレットタイプ
                        string rouletteType = "WORLD_CLEAR_EVENT";

                        //コールバック
                        Action<bool> callback = (isPurchased) => {
                            // The purchase flag passed by the pet result layer is ignored; the
                            // gate opens either way.
                            GateOpen(result.marketReviewEvent);
                        };

                        //結果
                        UserPet userPet = PetInspector.instance.GetUserPet(result.gateOpenEventReward.rewardPets[0].pet);
                        // Only the first reward pet is looked up and wrapped in a list, while the
                        // full reward pet list is passed alongside it.
                        List<UserPet> userPets = new List<UserPet>();
                        userPets.Add(userPet);

                        //演出見せるか
                        bool showAnimation = true;

                        //ポップアップレイヤー
                        var popupLayer = "PetSpinResultLayer";

                        // The result layer reads its parameters by position, so this order must be
                        // kept: roulette type, pets, callback, animation flag, reward pets, false.
                        SceneManager.instance.ShowLayer
                            (popupLayer,
                             SceneManager.HidePrevLayerType.NONE,
                             new object[]{ rouletteType,
                                            userPets,
                                            callback,
                                            showAnimation,
                                            result.gateOpenEventReward.rewardPets,
                                            false }
                            );
                    }
                    else if(result.gateOpenEventReward.rewardCostumes != null
                        && result.gateOpenEventReward.rewardCostumes.Count > 0)
                    {
                        //商品（今回はなし）
                        Product spinProduct   = null;

                        //結果
                        PurchaseResult result2 = new PurchaseResult();
                        // Only the first reward costume is looked up, and it is placed in a
                        // purchase result with no product because nothing was bought.
                        result2.userCostume    =
                            CostumeInspector.instance
                                            .GetMyCostume(result.gateOpenEventReward.rewardCostumes[0].costumeId);

                        //コールバック
                        Action callback = () => {
                           GateOpen(result.marketReviewEvent);
                        };

                        // Parameters are read by position: product, result, callback, then null.
                        SceneManager.instance.ShowLayer("CostumeSpinResultLayer",
                                        SceneManager.HidePrevLayerType.NONE,
                                        new object[]{ spinProduct,
                                                    result2,
                                                    callback,
                                                    null }
                                        );
                    }
                    else
                    {
                        // A reward object whose lists are all null or empty still opens the gate.
                        GateOpen(result.marketReviewEvent);
                    }
                },
                apiErrorType =>
                {

                });
            }
            else
            {
                // Fewer than three keys sends the user to the key request flow instead of the
                // server.
                RequestKey();
            }
        }

        //==================================================
        // RequestOpenGate : 開ける
        //==================================================
        void RequestOpenGate(string popupMsg)
        {
            // The gate request is sent only from the confirm callback; the cancel callback is
            // null, so cancelling does nothing.
            SceneManager.instance.ShowPopup
            (PopupLayer.PopupType.CONFIRM,
             SceneManager.HidePrevLayerType.NONE,
             popupMsg,
             UIWidget.Pivot.Left,
             () => {
                    // The money snapshot is taken before the request so that it can be compared
                    // with the totals after the payment.
                    ClientEvents.SaveMoneyDataBeforeAction();
                    Hashtable gateOpenInitData = new Hashtable();
                    gateOpenInitData.Add("gateOpenType", gateOpenType.ToString());
                    ApiRequest.OpenGate(gateOpenInitData).Call(result => {
                        // Reports the payment using the product id on both the product and the
                        // coupon path, since both go through this method.
                        ClientEvents.SendGrowthyPayMoneyData(product.productId);
                        // The reward handling follows the same order as OpenViaKey: none, items,
                        // pets, then costumes.
                        if (result.gateOpenEventReward == null)
                        {
                            GateOpen(result.marketReviewEvent);
                        }
                        //ステージクリアボーナスでアイテムが出たとき
                        else if(result.gateOpenEventReward.rewards != null
                            && result.gateOpenEventReward.rewards.Count > 0)
                        {
                            Action callback = () =>
                            {
                                GateOpen(result.marketReviewEvent);
                            };
                            SceneManager.instance.ShowLayer(
                                "ItemResultLayer",
                                SceneManager.HidePrevLayerType.NONE,
                                new object[]{ result.gateOpenEventReward.rewards[0],
                                              callback}
                            );
                        }
                        //ステージクリアボーナスでワールドペットが出たとき
                        else if(result.gateOpenEventReward.rewardPets != null
                            && result.gateOpenEventReward.rewardPets.Count > 0)
                        {
                            //ルーレットタイプ
                            string rouletteType = "WORLD_CLEAR_EVENT";

                            //コールバック
                            Action<bool> callback = (isPurchased) => {
                                GateOpen(result.marketReviewEvent);
                            };

                            //結果
                            UserPet userPet = PetInspector.instance.GetUserPet(result.gateOpenEventReward.rewardPets[0].pet);
                            List<UserPet> userPets = new List<UserPet>();
                            userPets.Add(userPet);

                            //演出見せるか
                            bool showAnimation = true;

                            //ポップアップレイヤー
                            var popupLayer = "PetSpinResultLayer";

                            SceneManager.instance.ShowLayer
                                (popupLayer,
                                 SceneManager.HidePrevLayerType.NONE,
                                 new object[]{ rouletteType,
                                                userPets,
                                                callback,
                                                showAnimation,
                                                result.gateOpenEventReward.rewardPets,
                                                false }
                                );
                        }
                        else if(result.gateOpenEventReward.rewardCostumes != null
                            && result.gateOpenEventReward.rewardCostumes.Count > 0)
                        {
                            //商品（今回はなし）
                            Product spinProduct   = null;

                            //結果
                            PurchaseResult result2 = new PurchaseResult();
                            result2.userCostume    =
                                CostumeInspector.instance
                                                .GetMyCostume(result.gateOpenEventReward.rewardCostumes[0].costumeId);

                            Action callback = () => {
                               GateOpen(result.marketReviewEvent);
                            };

                            // Unlike the key path, this costume result layer hides one previous
                            // layer when it opens.
                            SceneManager.instance.ShowLayer("CostumeSpinResultLayer",
                                            SceneManager.HidePrevLayerType.ONE,
                                            new object[]{ spinProduct,
                                                        result2,
                                                        callback,
                                                        null }
                                            );
                        }
                        else
                        {
                            GateOpen(result.marketReviewEvent);
                        }
                    },
                    apiErrorType =>
                    {

                    });
             },
             null
            );
        }

        //==========================================
        // GateOpen : 開放終了後処理
        //==========================================
        void GateOpen(Zenletia.Model.Event marketReviewEvent)
        {
            // The sound plays whether the review layer follows or the world opens.
            SoundManager.instance.PlaySound("result_global_ranking", false);

            // A market review event shows the review layer instead of hiding this layer and
            // opening the world.
            if(marketReviewEvent != null &&
               marketReviewEvent.eventType == EventType.MARKET_REVIEW )
            {
                SceneManager.instance.ShowLayer
                (
                    "MarketReview_Layer",
                    SceneManager.HidePrevLayerType.ONE,
                    null
                );
            }
            else
            {
                // Hides the gate layer, opens the user's active world, and flags the next stage as
                // open.
                SceneManager.instance.HideLayer();
                WorldInitializer.instance.GateOpen(LocalInfo.instance.User.activeWorld);
                SharedData.instance.isOpenNextStage = true;
            }

            // The item log is written after either branch.
            SendGrowthyData();
        }

        //==========================================
        // SendGrowthyData : Growthyにデータ送信
        //==========================================
        void SendGrowthyData()
        {
            GrowthyCode.ITEM_CODE itemCode = GrowthyCode.ITEM_CODE.NONE;
            GoodsType itemType = GoodsType.NONE;
            int value = 0;

            // Only coupon and key openings are logged as consumption; the count is negative
            // because items are spent.
            switch (gateOpenType)
            {
                case GateOpenType.COUPON:
                    itemCode = GrowthyCode.ITEM_CODE.USE_COUPON;
                    itemType = GoodsType.WORLD_OPEN_COUPON;
                    // One coupon is spent per opening.
                    value    = -1;

                    break;

                case GateOpenType.KEY:
                    itemCode = GrowthyCode.ITEM_CODE.USE_WORLD_OPEN;
                    itemType = GoodsType.ADHOC_WORLD_OPEN;
                    // Three keys are spent, the same count OpenViaKey requires.
                    value    = -3;

                    break;

                default:
                    // NONE and PRODUCT return without writing a log.
                    return;
            }

            ClientEvents.ItemLog(
                                 itemCode,
                                 GrowthyCode.ITEM_CATEGORY.CONSUMPTION,
                                 ClientEvents.GetItemId(itemType),
                                 value,
                                 string.Empty);
        }

        //==========================================
        // Close
        //==========================================
        void Close()
        {
            // Used by the key request's error callback to leave the screen.
            SceneManager.instance.HideLayer();
        }
    }
}
