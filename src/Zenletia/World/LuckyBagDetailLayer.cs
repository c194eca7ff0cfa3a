/*
 * Shows what a lucky bag contains, using a Product and a LuckyBagReward passed at initialization.
 * SetLuckyBagShopInfo clones hidden template icons into grids for each pet and item reward, fills
 * the costume section, and sizes the item area by the number of rows. It then calls Show. Pet
 * textures load asynchronously, so pet icons may be filled in after the layer is already visible.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Extensions;

namespace Zenletia.World
{
    public class LuckyBagDetailLayer : LayerManager
    {
        // Root Panel
        private UIPanel _rootPanel;
        // Reward Pet
        private GameObject _rewardPet;
        private UIGrid _rewardPetGrid;
        private GameObject _rewardPetIcon;
        private UILabel _rewardPetDesc;
        // Reward Costume
        private GameObject _rewardCostume;
        private UITexture _rewardCostumeIcon;
        private UILabel _rewardCostumeDesc;
        // Reward Item
        private GameObject _rewardItem;
        private UIGrid _rewardItemGrid;
        private GameObject _rewardItemIcon;
        private UILabel _rewardItemDesc;
        private UISprite _rewardItemBackgroundImage;

        private Product _product;
        private LuckyBagReward _luckyBagReward;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            // Missing or mistyped parameters leave the fields null. SetLuckyBagShopInfo reads
            // _luckyBagReward without a check, so param[1] must be a LuckyBagReward.
            if (param != null && param.Length > 0)
            {
                _product = param[0] as Product;
            }
            if (param != null && param.Length > 1)
            {
                _luckyBagReward = param[1] as LuckyBagReward;
            }

            SetLuckyBagShopInfo();
        }

        protected override void GetRefObject()
        {
            Transform trans = this.transform;
            this._rootPanel = this.gameObject.GetComponent<UIPanel>();
            this._rewardPet = trans.Find("Reward/RewardPet").gameObject;
            this._rewardPetGrid = trans.Find("Reward/RewardPet/Grid").GetComponent<UIGrid>();
            this._rewardPetIcon = trans.Find("Reward/RewardPet/Grid/Pet").gameObject;
            this._rewardPetDesc = trans.Find("Reward/RewardPet/Description").GetComponent<UILabel>();

            this._rewardCostume = trans.Find("Reward/RewardCostume").gameObject;
            this._rewardCostumeIcon = trans.Find("Reward/RewardCostume/Costume/Icon").GetComponent<UITexture>();
            this._rewardCostumeDesc = trans.Find("Reward/RewardCostume/Description").GetComponent<UILabel>();

            this._rewardItem = trans.Find("Reward/RewardItem").gameObject;
            this._rewardItemGrid = trans.Find("Reward/RewardItem/Grid").GetComponent<UIGrid>();
            this._rewardItemIcon = trans.Find("Reward/RewardItem/Grid/Item").gameObject;
            this._rewardItemDesc = trans.Find("Reward/RewardItem/Description").GetComponent<UILabel>();
            this._rewardItemBackgroundImage = trans.Find("Reward/RewardItem/Background/Image").GetComponent<UISprite>();
        }

        /// <summary>
        /// Hides the pet and item templates so only their clones appear in the grids; each clone is
        /// activated explicitly.
        /// </summary>
        protected override void SetActiveStatus()
        {
            _rewardPetIcon.SetActive(false);
            _rewardItemIcon.SetActive(false);
        }

        private void SetLuckyBagShopInfo()
        {
            if (_luckyBagReward.rewardPets != null && _luckyBagReward.rewardPets.Count > 0)
            {
                for (int i = 0; i < _luckyBagReward.rewardPets.Count; i++)
                {
                    var petId = _luckyBagReward.rewardPets[i].pet;
                    var pet = PetInspector.instance.GetPetInfo(petId, true);
                    // Each pet gets its own copy of the hidden template under the grid.
                    GameObject go = NGUITools.AddChild(_rewardPetGrid.gameObject, _rewardPetIcon);
                    if (go != null)
                    {
                        go.SetActive(true);
                        // The texture arrives in a callback, so the icon assignment and
                        // MakeObjectSlopping run later on the clone captured here.
                        PetInspector.instance.GetTextureMediumByAsync(pet.petString, tex =>
                        {
                            var icon = go.transform.Find("Icon").GetComponent<UITexture>();
                            icon.mainTexture = tex;
                            go.MakeObjectSlopping();
                        });
                    }
                }
                _rewardPetGrid.Reposition();
                // The key uses the product id without its first two characters, so _product must
                // be set. An id shorter than two characters makes Substring throw.
                _rewardPetDesc.text = ScriptLocalization.Get("Text.LuckyBag.Detail.Pet." + _product.productId.Substring(2) + ".Desc");
            }

            // The costume section is filled only when a costume id is given; otherwise its icon
            // and text are left as they are in the layout.
            if (!string.IsNullOrEmpty(_luckyBagReward.rewardCostumeId))
            {
                _rewardCostumeIcon.mainTexture = CostumeInspector.instance.GetCostumeTexture(_luckyBagReward.rewardCostumeId);
                _rewardCostumeIcon.gameObject.MakeObjectSlopping();
                _rewardCostumeDesc.text = string.Format(ScriptLocalization.Get("Text.LuckyBag.Detail.Costume.Desc"), CostumeInspector.instance.GetCostumeNameString(_luckyBagReward.rewardCostumeId));
            }

            // Bonus rewards are shown only when there is at least one regular reward.
            if (_luckyBagReward.rewards != null && _luckyBagReward.rewards.Count > 0)
            {
                int rewardCount = _luckyBagReward.rewards.Count;
                for (int i = 0; i < _luckyBagReward.rewards.Count; i++)
                {
                    GameObject go = NGUITools.AddChild(_rewardItemGrid.gameObject, _rewardItemIcon);
                    if (go != null)
                    {
                        go.SetActive(true);
                        var icon = go.transform.Find("Icon").GetComponent<UISprite>();
                        ItemManager.SetItemIcon(icon, _luckyBagReward.rewards[i].goodsType);
                        // Raises the icon 5 units inside the cell, above the amount label.
                        icon.transform.localPosition = new Vector3(0f, 5f, 0f);
                        var amount = go.transform.Find("Amount").GetComponent<UILabel>();
                        amount.text = string.Format("x{0}", _luckyBagReward.rewards[i].amount);
                    }
                }

                // Add Bonus reward
                if (_luckyBagReward.bonusRewards != null && _luckyBagReward.bonusRewards.Count > 0)
                {
                    // Counts every bonus entry, including zero-amount ones that get no icon, so
                    // the layout below sizes for all of them.
                    rewardCount += _luckyBagReward.bonusRewards.Count;

                    for (int i = 0; i < _luckyBagReward.bonusRewards.Count; i++)
                    {
                        if (_luckyBagReward.bonusRewards[i].amount > 0) //Exclude 0 amount
                        {
                            GameObject go = NGUITools.AddChild(_rewardItemGrid.gameObject, _rewardItemIcon);
                            if (go != null)
                            {
                                go.SetActive(true);
                                var icon = go.transform.Find("Icon").GetComponent<UISprite>();
                                ItemManager.SetItemIcon(icon, _luckyBagReward.bonusRewards[i].goodsType);
                                icon.transform.localPosition = new Vector3(0f, 5f, 0f);
                                var amount = go.transform.Find("Amount").GetComponent<UILabel>();
                                amount.text = string.Format("x{0}", _luckyBagReward.bonusRewards[i].amount);
                                // Only bonus clones turn on their Bonus marker; regular clones
                                // keep the template's state.
                                go.transform.Find("Bonus").gameObject.SetActive(true);
                            }
                        }
                    }
                }

                _rewardItemGrid.Reposition();
                _rewardItemDesc.text = string.Format(ScriptLocalization.Get("Text.LuckyBag.Detail.Item.Desc"));
                // Adds 115 units per extra row of five, using integer division of rewardCount
                // minus one. Counts 1 to 5 give y -84 and height 240; counts 6 to 10 give y -199
                // and height 355.
                _rewardItemDesc.transform.localPosition = new Vector3(0f, -84 - ((rewardCount - 1) / 5 * 115), 0f);
                _rewardItemBackgroundImage.height = 240 + ((rewardCount - 1) / 5 * 115);
            }

            Show();
        }

        private void Show()
        {
            // Repositions both grids again right before display, so the clones added by
            // SetLuckyBagShopInfo are laid out.
            _rewardPetGrid.Reposition();
            _rewardItemGrid.Reposition();

            Show(null, null);
        }

        private void Close()
        {
            // Closes through SceneManager's HideLayer instead of this layer's own close.
            SceneManager.instance.HideLayer(null);
        }
    }
}
