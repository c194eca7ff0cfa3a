/*
 * Shows one reward entry as either an item icon or a pet badge texture, plus an "x" amount. Init
 * must be called once with the reward, after which it finds its child widgets and fills them.
 */
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Battle
{
    public class BattleTeamRewardItem : MonoBehaviour
    {
        private RewardGoods rewardGoods;

        private UISprite itemIcon;
        private UITexture petIcon;
        private UILabel amount;

        public void Init(RewardGoods rewardGoods)
        {
            this.rewardGoods = rewardGoods;

            SetRefObject();
            SetData();
        }

        private void SetRefObject()
        {
            itemIcon = this.transform.Find("ItemIcon").GetComponent<UISprite>();
            petIcon = this.transform.Find("PetIcon").GetComponent<UITexture>();
            amount = this.transform.Find("Amount").GetComponent<UILabel>();
        }

        private void SetData()
        {
            // Any type other than PET shows the item icon. A PET with a petId of -1 or below
            // toggles neither icon, leaving them as the prefab set them, though the amount is
            // still written.
            if (rewardGoods.goodsType != GoodsType.PET)
            {
                itemIcon.gameObject.SetActive(true);
                petIcon.gameObject.SetActive(false);

                ItemManager.SetItemIcon(itemIcon, rewardGoods.goodsType);
            }
            else if (rewardGoods.petId > -1)
            {
                itemIcon.gameObject.SetActive(false);
                petIcon.gameObject.SetActive(true);

                petIcon.mainTexture = PetInspector.instance.GetTextureBadge(PetInspector.instance.GetPetInfo(rewardGoods.petId).petString);
            }
            // For example, an amount of 5 is shown as "x5".
            amount.text = "x" + rewardGoods.amount;
        }
    }

}
