using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Support
{
    /// <summary>
    /// A row of reward slots: the goods first, then the pets, one per slot; slots left over are
    /// hidden, rewards beyond the slots are not shown.
    /// </summary>
    public class ItemInfoListUI : MonoBehaviour
    {
        public ItemInfoUI[] itemUis;

        public void Refresh(List<Goods> goodsList, List<RewardPet> rewardPets)
        {
            int slot = 0;
            if (goodsList != null)
            {
                for (int i = 0; i < goodsList.Count && slot < itemUis.Length; i++, slot++)
                {
                    itemUis[slot].SetActive(true);
                    itemUis[slot].Refresh(goodsList[i]);
                }
            }
            if (rewardPets != null)
            {
                for (int i = 0; i < rewardPets.Count && slot < itemUis.Length; i++, slot++)
                {
                    itemUis[slot].SetActive(true);
                    itemUis[slot].Refresh(rewardPets[i]);
                }
            }
            for (; slot < itemUis.Length; slot++)
                itemUis[slot].SetActive(false);
        }
    }
}
