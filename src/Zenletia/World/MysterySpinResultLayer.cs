/*
 * Shows the outcome of one mystery-box draw and offers a second spin. Initialize takes the Product
 * and PurchaseResult handed over by MysterySpinLayer. Show fills the reward panel, displays the
 * layer without transition, and then logs the draw through ClientEvents. The retry button appears
 * only for product "SP005". When used, it buys the product again and reopens MysterySpinLayer with
 * the new result, so the two layers can alternate.
 */
using System.Collections;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Util;


using UnityEngine;

namespace Zenletia.World {
    public class MysterySpinResultLayer : LayerManager {

        //-------------------------------------------------------
        // インスタンス
        //--- レイヤー概観
        private UIPanel _rootPanel;
        private GameObject _rewardResultItem;
        private UISprite _rewardResultItemIcon;
	    private UILabel _rewardResultItemDescription;
        private GameObject _rewardResultOK;
        private GameObject _rewardResultRetry;
        private GameObject _rewardResultRetryNormalPrice;
        /// <summary>
        /// Retry sub-nodes: NormalPrice and SalePrice start hidden in SetActiveStatus and
        /// ShowReward turns on one of them; Sale holds the discount rate label.
        /// </summary>
        private GameObject _rewardResultRetrySalePrice;
        private GameObject _rewardResultRetryCoupon;
        private GameObject _rewardResultRetrySale;

        //-------------------------------------------------------
        // 引数
        private Product _product;
        private PurchaseResult _purchaseResult;

        //-------------------------------------------------------
        // 初期化処理

        public override void Initialize (object[] param) {

            base.Initialize (param);

            // Same layout as MysterySpinLayer: param[0] is the Product and param[1] the
            // PurchaseResult; with no parameters the player returns to the shop.
            if (param != null && param.Length > 0) {
                _product = param [0] as Product;
                _purchaseResult = param [1] as PurchaseResult;
            } else {
                Close ();
            }

            Show ();
        }

        //-------------------------------------------------------
        // 疑似コンストラクタ

        protected override void GetRefObject() {

            Transform rootTrans = transform;

            // ルートパネル
            _rootPanel = gameObject.GetComponent<UIPanel>();

            //--- レイヤー概観

            // ガチャ結果表示
            _rewardResultItem = rootTrans.Find("Reward/Result/Item").gameObject;
            _rewardResultItemIcon = _rewardResultItem.transform.Find("Icon").GetComponent<UISprite>();
		    _rewardResultItemDescription = _rewardResultItem.transform.Find("Description").GetComponent<UILabel>();
            _rewardResultOK = rootTrans.Find("Reward/Result/Button/OK").gameObject;
            _rewardResultRetry = rootTrans.Find("Reward/Result/Button/Retry").gameObject;
            _rewardResultRetryNormalPrice = rootTrans.Find("Reward/Result/Button/Retry/NormalPrice").gameObject;
            _rewardResultRetrySalePrice = rootTrans.Find("Reward/Result/Button/Retry/SalePrice").gameObject;
            _rewardResultRetryCoupon = rootTrans.Find("Reward/Result/Button/Retry/Coupon").gameObject;
            _rewardResultRetrySale = rootTrans.Find("Reward/Result/Button/Retry/Sale").gameObject;
        }

        //-------------------------------------------------------
        // 初期状態の設定

        protected override void SetActiveStatus() {

            // 通常価格表示
            _rewardResultRetryNormalPrice.SetActive(false);

            // セール価格表示
            _rewardResultRetrySalePrice.SetActive(false);
        }

        //-------------------------------------------------------
	    // 表示

        private void Show() {

            // ガチャ結果を表示する
            ShowReward();

            // 遷移パラメータ
            Hashtable transitParam = new Hashtable();

            // トランジション無し
            transitParam.Add("direction", LayerManager.Direction.NONE);

            // 遷移時間０秒
            transitParam.Add("duration", 0.0f);

            // ShowReward has already run, so the panel is filled when the layer appears; no
            // completion callback is needed.
            Show(null, transitParam);

            // 成長トラッキング開始
            SendGrowthyData();
        }

        //-------------------------------------------------------
        // 成長トラッキング
        private void SendGrowthyData() {
            // Maps the result to a log category and id. A costume uses its costume id, an item
            // uses its goods type and the result's amount, and a pet uses its pet. The amount
            // stays 1 for everything except items, and any other type is logged with category NONE
            // and an empty id.
            PurchaseResult.PurchaseResultType resultType = ZenleTiaUtils.GetPurchaseResultType(_purchaseResult);
            GrowthyCode.ITEM_CATEGORY category = GrowthyCode.ITEM_CATEGORY.NONE;
            string itemId = string.Empty;
            int amount = 1;
            switch (resultType) {
                case PurchaseResult.PurchaseResultType.COSTUME:
                    category = GrowthyCode.ITEM_CATEGORY.COSTUME;
                    itemId = ClientEvents.GetCostumeId(_purchaseResult.userCostume.costumeId);
                    break;
                case PurchaseResult.PurchaseResultType.ITEM:
                    category = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
                    itemId = ClientEvents.GetItemId(_purchaseResult.goodsType);
                    amount = _purchaseResult.amount;
                    break;
                case PurchaseResult.PurchaseResultType.PET:
                    category = GrowthyCode.ITEM_CATEGORY.PET;
                    itemId = ClientEvents.GetPetId(_purchaseResult.userPet.pet);
                    break;
            }
            // itemId is passed both in the id position and as the last argument.
            ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.GACHA_MYSTERY_ITEM, category, itemId, amount, itemId);
        }

        //-------------------------------------------------------
	    // 報酬表示

        private void ShowReward() {

            // 「もう一度」のレイアウト初期化
            if (_product != null && _product.productId == "SP005") {

                // Only product "SP005" keeps the retry button, and its coupon node is hidden in
                // that case.
                _rewardResultRetryCoupon.SetActive(false);

                // A positive discountRate shows original and sale prices plus a rate label, e.g.
                // discountRate 20 gives "20%"; otherwise only the normal price node is shown,
                // filled from salePrice.
                if (_product.discountRate > 0) {

                    _rewardResultRetryNormalPrice.SetActive(false);
                    _rewardResultRetrySalePrice.SetActive(true);
                    _rewardResultRetrySale.SetActive(true);

                    _rewardResultRetrySalePrice.transform.Find("OrigPrice").GetComponent<UILabel>().text = _product.originalPrice.ToString();
                    _rewardResultRetrySalePrice.transform.Find("SalePrice").GetComponent<UILabel>().text = _product.salePrice.ToString();

                    _rewardResultRetrySale.transform.Find("Rate").GetComponent<UILabel>().text = _product.discountRate + "%";

                } else {

                    _rewardResultRetryNormalPrice.SetActive(true);
                    _rewardResultRetrySalePrice.SetActive(false);
                    _rewardResultRetrySale.SetActive(false);

                    _rewardResultRetryNormalPrice.transform.Find("Price").GetComponent<UILabel>().text = _product.salePrice.ToString();
                }
            } else {

                // NOTE: [ANA-1469]切りやすいよう大本から修正
                _rewardResultRetry.SetActive(false);
                // With retry hidden, OK is moved to x = 0 with its y unchanged, centring it in its
                // parent.
                _rewardResultOK.transform.localPosition = new Vector3(0.0f, _rewardResultOK.transform.localPosition.y, 0.0f);
            }


            // Icon, description and sound depend on goodsType; with a null result or goodsType
            // NONE they keep whatever the prefab shows.
            if (_purchaseResult != null && _purchaseResult.goodsType != GoodsType.NONE) {

                // 報酬のアイコンを差し替え
                ItemManager.SetItemIcon(_rewardResultItemIcon, _purchaseResult.goodsType);

                // 報酬の説明文
			    _rewardResultItemDescription.text = string.Format(ScriptLocalization.Get("Text.RandomBox.Result.Description"),
                    ScriptLocalization.Get("Text.RandomBox.Got"), ItemManager.GetItemName(_purchaseResult.goodsType), _purchaseResult.amount);
                
                // 効果音再生
                SoundManager.instance.PlaySound("costume_capsule_item_b", false);

                // ゲーム中の場合はゲーム内の強化アイテムにも設定する
                if (ZenleTiaUtils.IsIngame() && _purchaseResult != null) {
                    // During a game the same goods type and amount are also added to the board's
                    // game manager, so the item is available in the running match.
                    SingletonGameobject<BoardController>.instance.GameManager.AddItem(_purchaseResult.goodsType, _purchaseResult.amount);
                }
            }
        }

        //-------------------------------------------------------
	    // ガチャリトライ

        private void RetrySpin() {

            // ガチャ消化
            UtilCommonBehaviour.BuyProduct(_product, null, (Result result)=> {

                //　抽選演出レイヤーを表示
                SceneManager.instance.ShowLayer("MysterySpinLayer", SceneManager.HidePrevLayerType.ALL,
                    new object[] { _product, result.purchaseResults[0] });
            });
        }

        //-------------------------------------------------------
	    // ガチャを閉じる

        private void Close(){

             // ショップに戻る
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { ProductGroup.SPECIAL });
        }
    }
}
