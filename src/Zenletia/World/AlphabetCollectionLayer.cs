using UnityEngine;
using Zenletia.Game;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The alphabet collection event (SharedData.blockCollectionEvent) with the player's progress,
	/// which the server answers when the layer opens: each step's word with the letters gained in
	/// their colours (the others at half opacity), its reward, the steps done and the current one,
	/// and the rewards received of the event's rewardCount.
	/// </summary>
	public class AlphabetCollectionLayer : LayerManager
	{
		private UILabel rewardCount;
		private Transform steps;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			ApiRequest.BlockCollection().Call((result) =>
			{
				Show(result.userBlockCollection);
			}, (errorType) =>
			{
				Zenletia.Support.Logger.Debug("AlphabetCollection Api Error : " + errorType);
			});
		}

		protected override void GetRefObject()
		{
			rewardCount = transform.Find("RewardCount").GetComponent<UILabel>();
			steps = transform.Find("Collection");
		}

		private void Show(UserBlockCollection collection)
		{
			BlockCollectionEvent blockCollectionEvent = SharedData.instance.blockCollectionEvent;
			int received = 0;
			for (int i = 0; i < collection.userWords.Count; i++)
			{
				Transform step = steps.Find("Step" + (i + 1));
				for (int j = 0; j < collection.userWords[i].blockList.Count; j++)
				{
					BlockCollectionLayer.SetBlock(step.Find("BlockList/Block" + (j + 1)).gameObject, ZenleTiaUtils.GetParseCollectionBlock(collection.userWords[i].blockList[j]));
				}
				RewardGoods reward = blockCollectionEvent.blockCollectionRewards[i];
				ItemManager.SetItemIcon(step.Find("Reward/Item").GetComponent<UISprite>(), reward.goodsType);
				step.Find("Reward/Amount").GetComponent<UILabel>().text = "x" + reward.amount;
				step.Find("Complete").gameObject.SetActive(collection.receivedReward[i]);
				step.Find("On").gameObject.SetActive(i == collection.currentStep);
				if (collection.receivedReward[i])
				{
					received++;
				}
			}
			rewardCount.text = string.Format("{0}/{1}", received, blockCollectionEvent.rewardCount);
			Show(null, null);
		}

		void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
