/*
 * Shows one heart-shop entry and forwards its purchase to ShopLayer. Init first hides every
 * optional widget. It then chooses one layout in priority order: discount, bundled item, bonus
 * amount, plain. A fixed set of limited product ids is then drawn over that layout as a single
 * item icon and name. Buy checks the same id set to pick its confirmation text. Init must
 * therefore have stored the product and layer first, and the id lists in both methods have to stay
 * identical.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
    public class ShopHeartItem : MonoBehaviour
    {
        public UILabel labelAmountNormal; 			//	x000
        public UILabel labelAmountAfter;			//	x000
        public UILabel labelAmountBefore;			//	0000 cancel
        public UISprite amountCancelBar;			//	bar

        public UILabel labelPriceNormal; 			//	000
        public UILabel labelPriceAfter;				//	000
        public UILabel labelPriceBefore;			//	0000 cancel
        public UISprite priceCancelBar;				//	bar

        public GameObject xNormal;				//	x
        public GameObject xBonus;					//	x

        public GameObject containerBonusRate;		//	(+0%)
        public UILabel labelBonusRate;				//	(+0%)

        public UISprite bundleItem;				//	icon
        public UILabel LabelbundleItemAmount;		//	000

        /// <summary>
        /// Serialized so this private label can still be wired in the inspector.
        /// </summary>
        [SerializeField]
        private UILabel bonusLabel;									//	Bonus This

        public UISprite badge;						//	NEW

        public GameObject limitedItemHeart;				//	Item Limited

        /// <summary>
        /// Set only by Init and read by Buy.
        /// </summary>
        Zenletia.Model.Product product;

        private ShopLayer shopLayer = null;

        public void Init(Zenletia.Model.Product product, ShopLayer shopLayer)
        {
            // set component
            this.product = product;
            this.shopLayer = shopLayer;

            this.gameObject.name = this.product.productId;

            // reset ----------------------------------------------------------------------------
            labelAmountAfter.gameObject.SetActive (false);			//	x000
            labelAmountBefore.gameObject.SetActive (false);			//	0000 cancel
            labelAmountNormal.gameObject.SetActive (false);			//	x000

            labelPriceAfter.gameObject.SetActive (false);			//	000
            labelPriceBefore.gameObject.SetActive (false);			//	0000 cancel
            labelPriceNormal.gameObject.SetActive (false);			//	000

            priceCancelBar.gameObject.SetActive (false);			//	bar
            amountCancelBar.gameObject.SetActive (false);			//	bar

            containerBonusRate.gameObject.SetActive (false);		//	(+0%)
            bundleItem.gameObject.SetActive (false);				//	icon
            badge.gameObject.SetActive (false);						//	NEW
            xNormal.SetActive (false);								//	x
            xBonus.SetActive (false);								//	x
            limitedItemHeart.SetActive (false);							//	Item

            bonusLabel.gameObject.SetActive (false);				//	Bonus This Amount
            // --------------------------------------------------------------------------------

            // display  -------------------------------------------
            if (product.discountRate != 0)
            {
                // Discount comes first, so a product with both a discount and a bundle item gets
                // this layout and no bundle icon. A nonzero bonusRate shows the original and total
                // amounts with a bonus line; otherwise only the total appears, with the plain x
                // marker.
                if (product.bonusRate != 0) {
                    labelAmountBefore.gameObject.SetActive (true);
                    labelAmountAfter.gameObject.SetActive (true);
                    bonusLabel.gameObject.SetActive (true);
                    amountCancelBar.gameObject.SetActive (false);
                    containerBonusRate.gameObject.SetActive (false);
                    xBonus.SetActive (false);

                    // {0:0} prints the amount without a group separator, so 1200 stays 1200.
                    labelAmountBefore.text = string.Format ("{0:0}", product.originalGoodsAmount);
                    labelAmountAfter.text = string.Format ("{0:0}", product.totalGoodsAmount);
                    amountCancelBar.width = labelAmountBefore.width;
                    // The rate container sits 55 units past the right edge of the original-amount
                    // label, keeping its own y. For example, x -100 with width 80 gives x 35.
                    containerBonusRate.transform.localPosition = new Vector3 (labelAmountBefore.transform.localPosition.x + labelAmountBefore.width + 55.0f, containerBonusRate.transform.localPosition.y, 0.0f);
                    labelBonusRate.text = "+" + product.bonusRate.ToString () + "%";
                    bonusLabel.text = string.Format ("+{0} {1}", ScriptLocalization.Get ("Text.Word.Bonus"), this.product.bonusAmount);
                }
                else {
                    xNormal.SetActive (true);
                    labelAmountNormal.gameObject.SetActive (true);
                    labelAmountNormal.text = string.Format ("{0:0}", product.totalGoodsAmount);
                }


                // A discount always gets the tag_1 badge and shows both prices, with the strike
                // bar sized to the original-price label so it covers that text.
                badge.gameObject.SetActive (true);
                badge.spriteName = "shop_event_tag_1";

                labelPriceBefore.gameObject.SetActive (true);
                labelPriceAfter.gameObject.SetActive (true);
                priceCancelBar.gameObject.SetActive (true);

                // Prices here are plain ToString of the product fields, not a store-formatted
                // string.
                labelPriceBefore.text = product.originalPrice.ToString ();
                labelPriceAfter.text = product.salePrice.ToString ();
                priceCancelBar.width = labelPriceBefore.width;
            }
            else if (this.product.bundleGoodsType != GoodsType.UNDEFINED)
            {
                // The bundle layout repeats the amount logic of the discount case. It differs by
                // showing a single sale price, the tag_2 badge and the bundled goods count, such
                // as x3 for an amount of 3.
                if (product.bonusRate != 0) {
                    labelAmountBefore.gameObject.SetActive (true);
                    labelAmountAfter.gameObject.SetActive (true);
                    bonusLabel.gameObject.SetActive (true);
                    amountCancelBar.gameObject.SetActive (false);
                    containerBonusRate.gameObject.SetActive (false);
                    labelBonusRate.gameObject.SetActive (true);
                    xBonus.SetActive (false);

                    labelAmountBefore.text = string.Format ("{0:0}", product.originalGoodsAmount);
                    labelAmountAfter.text = string.Format ("{0:0}", product.totalGoodsAmount);
                    amountCancelBar.width = labelAmountBefore.width;
                    containerBonusRate.transform.localPosition = new Vector3 (labelAmountBefore.transform.localPosition.x + labelAmountBefore.width + 55.0f, containerBonusRate.transform.localPosition.y, 0.0f);
                    labelBonusRate.text = "+" + product.bonusRate.ToString () + "%";
                    bonusLabel.text = string.Format ("+{0} {1}", ScriptLocalization.Get("Text.Word.Bonus"), this.product.bonusAmount);
                }
                else {
                    xNormal.SetActive (true);
                    labelAmountNormal.gameObject.SetActive (true);
                    labelAmountNormal.text = string.Format ("{0:0}", product.totalGoodsAmount);
                }

                badge.gameObject.SetActive (true);
                badge.spriteName = "shop_event_tag_2";

                labelPriceNormal.gameObject.SetActive (true);
                labelPriceNormal.text = product.salePrice.ToString();

                LabelbundleItemAmount.gameObject.SetActive (true);
                LabelbundleItemAmount.text = "x" + product.bundleGoodsAmount.ToString ();
                bundleItem.gameObject.SetActive (true);
                // Only hammer and hint items get a sprite here. Any other bundle type keeps
                // whatever sprite the widget already had.
                switch (product.bundleGoodsType) {
                case GoodsType.HAMMER_ITEM:
                    bundleItem.spriteName = "bs_s";
                    break;
                case GoodsType.HINT_ITEM:
                    bundleItem.spriteName = "hc_s";
                    break;
                }
            }
            else if(product.bonusAmount != 0)
            {	// 보너스
                // A bonus with no discount or bundle gets the tag_1 badge under a promotion and
                // tag_2 otherwise. Amounts and price follow the numbered steps.
                xBonus.SetActive (false);
                badge.gameObject.SetActive (true);
                if (product.promotionApplied)
                {
                    badge.spriteName = "shop_event_tag_1";
                }
                else
                {
                    badge.spriteName = "shop_event_tag_2";
                }

                labelAmountBefore.gameObject.SetActive (true);
                labelAmountAfter.gameObject.SetActive (true);
                bonusLabel.gameObject.SetActive (true);
                amountCancelBar.gameObject.SetActive (false);
                containerBonusRate.gameObject.SetActive (false);
                labelBonusRate.gameObject.SetActive (true);

                // 1) amount 			
                labelAmountBefore.text = string.Format ("{0:0}", product.originalGoodsAmount);
                labelAmountAfter.text = string.Format ("{0:0}", product.totalGoodsAmount);
                amountCancelBar.width = labelAmountBefore.width;

                // 2) % 			
                containerBonusRate.transform.localPosition = new Vector3 (labelAmountBefore.transform.localPosition.x + labelAmountBefore.width + 55.0f, containerBonusRate.transform.localPosition.y, 0.0f);
                labelBonusRate.text = "+" + product.bonusRate.ToString () + "%";

                // 3) bonus
                bonusLabel.text = string.Format ("+{0} {1}", ScriptLocalization.Get("Text.Word.Bonus"), this.product.bonusAmount);

                // 4) price 			
                labelPriceNormal.gameObject.SetActive (true);				//  가격
                labelPriceNormal.text = product.salePrice.ToString();
            }
            else
            {
                // 일반
                xNormal.SetActive (true);
                // The plain product shows only the total with the x marker and the sale price.
                labelAmountNormal.gameObject.SetActive (true);
                labelAmountNormal.text = string.Format ("{0:0}", product.totalGoodsAmount);

                labelPriceNormal.gameObject.SetActive (true);
                labelPriceNormal.text = product.salePrice.ToString();
            }

            // Limited ids override whichever layout was chosen. The amount groups, the bundle icon
            // and the product icon are hidden, and the item's icon and name for goodsType are
            // shown instead. These children are found by name, so renaming them in the prefab
            // makes this throw.
            if(
                product.productId == "HP003" ||
                product.productId == "HP005" ||
                product.productId == "HP006" ||
                product.productId == "HP007"
            )
            {
                limitedItemHeart.SetActive (true);
                transform.Find ("AmountNormal").gameObject.SetActive(false);
                transform.Find ("AmountBonus").gameObject.SetActive(false);
                bundleItem.gameObject.SetActive (false);
                transform.Find ("IconProduct").gameObject.SetActive(false);
                ItemManager.SetItemIcon (limitedItemHeart.transform.Find ("Icon").GetComponent<UISprite> (), product.goodsType);
                ItemManager.SetItemNameWithNewLine (limitedItemHeart.transform.Find ("Text").GetComponent<UILabel> (), product.goodsType);
            }
        }

        void Buy()
        {
            // Matches the id list in Init. Limited products get the free-pass prompt with the item
            // name and price; all others get the heart-set prompt with the total amount and price.
            if(
                product.productId == "HP003" ||
                product.productId == "HP005" ||
                product.productId == "HP006" ||
                product.productId == "HP007"
            )
            {
                shopLayer.Buy(this.product, string.Format(ScriptLocalization.Get("Text.Shop.Buy.HeartFreePass"), ItemManager.GetItemName(product.goodsType), this.product.salePrice.ToString()));
            }
            else
            {
                shopLayer.Buy(this.product, string.Format(ScriptLocalization.Get("Text.Shop.Buy.HeartSet"), this.product.totalGoodsAmount.ToString(), this.product.salePrice.ToString()));
            }
        }
    }
}
