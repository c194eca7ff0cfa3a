using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The mission ranking's rank rewards ("MissionRankingRewardLayer"), which MissionRankingLayer opens with
	/// its missionRankingRankRewards: a row a rank range, made from the template beside the list, with its
	/// places ("1", or "2~10" for a range), its goods ("Goods1"..: icon and amount) and its first pet and
	/// costume; shown until its close button.
	/// </summary>
	public class MissionRankingRewardLayer : LayerManager
	{
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			List<RankReward> rankRewards = (List<RankReward>)param[0];
			GameObject list = transform.Find("Body/List").gameObject;
			GameObject item = transform.Find("Body/Item").gameObject;
			item.SetActive(false);
			for (int i = 0; i < rankRewards.Count; i++)
			{
				RankReward rankReward = rankRewards[i];
				GameObject row = NGUITools.AddChild(list, item);
				row.name = (i + 1).ToString();
				row.SetActive(true);
				row.transform.Find("Rank").GetComponent<UILabel>().text = rankReward.rangeMin == rankReward.rangeMax ?
					rankReward.rangeMin.ToString() : rankReward.rangeMin + "~" + rankReward.rangeMax;
				for (int j = 0; j < rankReward.rewards.Count; j++)
				{
					Transform goods = row.transform.Find("Goods" + (j + 1));
					ItemManager.SetItemIcon(goods.Find("Icon").GetComponent<UISprite>(), rankReward.rewards[j].goodsType);
					goods.Find("Amount").GetComponent<UILabel>().text = "x" + rankReward.rewards[j].amount;
				}
				if (rankReward.rewardPets.Count > 0)
				{
					Pet pet = PetInspector.instance.GetPetInfo(rankReward.rewardPets[0].pet, true);
					row.transform.Find("PetIcon").GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
				}
				if (rankReward.rewardCostumes.Count > 0)
				{
					CostumeInspector.instance.AttachCostumeSpine(rankReward.rewardCostumes[0].costumeId, row.transform.Find("Costume").gameObject, GetComponent<UIPanel>());
				}
			}
			list.GetComponent<UIGrid>().Reposition();

			Show(null, null);
		}

		void Close()
		{
			SceneManager.instance.HideLayer(null);
		}
	}
}
