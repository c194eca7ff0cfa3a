/*
 * Fills one gem-shop entry from a Product and forwards its purchase to the owning ShopLayer. Awake
 * resolves the child widgets by path and hides the optional badges, costume panel and high-tier
 * panel. Init, called afterwards, stores the product and layer, picks the icon, and builds either
 * the bonus layout or the plain layout. It then shows the store price and applies the
 * bundle-costume overlay last. Buy reads only what Init stored, so Init must run before any
 * purchase.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
    public class ShopGemItem : MonoBehaviour
    {
        public GameObject bonusAmountObj;
        public GameObject normalAmountObj;
        /// <summary>
        /// Unlike the public widgets above, the private references from here on are resolved by
        /// path in Awake rather than assigned in the inspector.
        /// </summary>
        GameObject _etcBadge;
        GameObject _bundleBadge;

        public UILabel normalAmount;
        public UILabel totalAmount;
        public UILabel originalAmount;
        UILabel _bonusAmount;
        public UILabel normalPrice;
        UISprite _gemIcon;
        GameObject _background;

        GameObject _bundleCostume;
        UITexture _bundleCostumeIcon;

        GameObject _highTierProduct;

        Zenletia.Model.Product product;

        private ShopLayer shopLayer = null;

        void Awake()
        {
            // transform.Find returns null for a missing child, so renaming any of these prefab
            // nodes makes Awake throw, and Init depends on every reference found here.
            _gemIcon = transform.Find("Gem_Icon").GetComponent<UISprite>();
            _background = transform.Find ("Background").gameObject;
            _bonusAmount = transform.Find ("BonusAmount/BonusAmount").GetComponent<UILabel>();
            _etcBadge = transform.Find ("Badge/EtcBonus").gameObject;
            _bundleBadge = transform.Find ("Badge/BundleBonus").gameObject;

            _bundleCostume = transform.Find ("BundleCostume").gameObject;
            _bundleCostumeIcon = transform.Find ("BundleCostume/Icon").GetComponent<UITexture>();

            _highTierProduct = transform.Find ("HighTierProduct").gameObject;

            // The entry starts from the plain look, with the background on and every overlay off,
            // so Init only switches on what the product needs.
            _background.SetActive (true);
            _etcBadge.SetActive (false);
            _bundleBadge.SetActive (false);
            _bundleCostume.SetActive (false);
            _highTierProduct.SetActive (false);
        }

        public void Init(Zenletia.Model.Product product, ShopLayer shopLayer)
        {
            this.product = product;
            this.shopLayer = shopLayer;

            this.gameObject.name = this.product.productId;

            // The icon suffix is the id's last character, so "DP003" gives "shop_gem_ico_3". DP010
            // and DP009 would give 0 and 9, so both are mapped to icon 1 explicitly. An empty id
            // makes Substring throw.
            if (this.product.productId == "DP010") {
                _gemIcon.spriteName = "shop_gem_ico_1";
            } else if(this.product.productId == "DP009") {
                _gemIcon.spriteName = "shop_gem_ico_1";
            } else {
                _gemIcon.spriteName = string.Format ("shop_gem_ico_{0}", this.product.productId.Substring(this.product.productId.Length - 1));
            }
            _gemIcon.MakePixelPerfect ();


            // A nonzero bonusAmount selects the bonus layout. DP008 gets the separate high-tier
            // panel instead of the standard bonus row.
            if (product.bonusAmount != 0)
            {
                // Bonus!
                if (product.productId != "DP008") {
                    normalAmountObj.SetActive (false);
                    bonusAmountObj.SetActive (true);
                    // Under a promotion the bundle badge shows the rate. Otherwise the generic
                    // badge shows it, and the total takes the plain amount's colour.
                    if (product.promotionApplied) {
                        _etcBadge.SetActive (false);
                        _bundleBadge.SetActive (true);
                        _bundleBadge.transform.Find ("Rate").GetComponent<UILabel> ().text = string.Format ("+{0}%", this.product.bonusRate);
                    } else {
                        _etcBadge.SetActive (true);
                        _etcBadge.transform.Find ("Rate").GetComponent<UILabel> ().text = string.Format ("+{0}%", this.product.bonusRate);
                        totalAmount.color = normalAmount.color;
                    }
                    // The 0,0 format inserts group separators, so 12000 prints as 12,000.
                    originalAmount.text = string.Format ("{0:0,0}", this.product.originalGoodsAmount);
                    totalAmount.text = string.Format ("{0:0,0}", this.product.totalGoodsAmount);
                    _bonusAmount.text = string.Format ("+{0} {1}", ScriptLocalization.Get("Text.Word.Bonus"), this.product.bonusAmount);
                } else {
                    // 최고등급상품
                    _background.SetActive (false);
                    _highTierProduct.SetActive (true);
                    // These locals share the fields' names but point at the labels inside the
                    // high-tier panel.
                    UILabel totalAmount = _highTierProduct.transform.Find ("TotalAmount").GetComponent<UILabel>();
                    totalAmount.text = string.Format ("{0:0,0}", this.product.totalGoodsAmount);
                    UILabel originalAmount = _highTierProduct.transform.Find ("OriginalAmount").GetComponent<UILabel>();
                    originalAmount.text = string.Format ("{0:0,0}", this.product.originalGoodsAmount);
                    UILabel bonusAmount = _highTierProduct.transform.Find ("BonusAmount").GetComponent<UILabel>();
                    bonusAmount.text = string.Format ("+{0} {1}", ScriptLocalization.Get("Text.Word.Bonus"), this.product.bonusAmount);
                }

                // DP001 and DP009 are moved to fixed world positions through transform.position,
                // not localPosition. Every other id keeps its current position.
                if (product.productId == "DP001") {
                    this.gameObject.transform.position = new Vector3 (0f, -130f, 0f);
                } else if (product.productId == "DP009") {
                    this.gameObject.transform.position = new Vector3 (0f, 0f, 0f);
                }

                DisplayPrice ();
            }
            else    // 보너스 젬이 없음.
            {
                normalAmountObj.SetActive (true);
                bonusAmountObj.SetActive (false);
                normalAmount.text = string.Format ("{0:0,0}", this.product.totalGoodsAmount);

                if (product.productId == "DP001")
                {
                    this.gameObject.transform.position = new Vector3 (0f, -130f, 0f);
                }
                else if (product.productId == "DP009")
                {
                    this.gameObject.transform.position = new Vector3 (0f, 0f, 0f);
                }

                _etcBadge.SetActive (false);
                _bundleBadge.SetActive (false);

                DisplayPrice ();
            }

            // 번들코스튬
            if (!string.IsNullOrEmpty (product.bundleCostumeId)) {
                _etcBadge.SetActive (false);
                if (_bundleBadge != null && _bundleBadge.activeSelf) {
                    _bundleBadge.transform.Find ("Rate").GetComponent<UILabel> ().text = string.Format ("+{0}%", this.product.bonusRate);
                }
                _background.SetActive (false);
                _bundleCostume.SetActive (true);
                _bundleCostumeIcon.mainTexture = CostumeInspector.instance.GetCostumeTexture (this.product.bundleCostumeId);
            }
        }

        void DisplayPrice()
        {
            // 가격
            normalPrice.text = SingletonGameobject<IAP>.instance.GetPriceString(this.product, " ");

            string branch = SharedData.instance.deviceCountry;
        }

        void Buy()
        {
            // The localized BuyGem template is filled with the total amount and the sale price,
            // then passed with the product to ShopLayer. shopLayer is null until Init has run.
            shopLayer.Buy(this.product, string.Format(ScriptLocalization.Get("Text.Question.BuyGem"), this.product.totalGoodsAmount.ToString(), this.product.salePrice.ToString()));
        }

        void CodaPay_Shop_Go()
        {
            // Opens a fixed web page in the system browser and uses no product data.
            Application.OpenURL("https://www.codashop.com/mm/");
        }
    }
}
