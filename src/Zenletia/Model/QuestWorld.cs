/*
 * Holds data for one quest world: its time window, availability, reward settings and per-stage
 * rewards. The specialGifts property builds its list once from clearRewards on first read, and
 * only when ZenleTiaUtils.IsQuestWorld() returns true. Later reads return that cached list until
 * the setter replaces it.
 */
using System.Collections.Generic;
using Zenletia.Support;

namespace Zenletia.Model
{
	public class QuestWorld
	{
		/// <summary>
		/// A flat reward row with a slot for each kind of reward id, next to goodsType and amount.
		/// </summary>
		public class CommonRewardView
		{
			public GoodsType goodsType;

			public int petCode;

			public string costumeId;

			public string treasureId;

			public string frameId;

			public int amount;
		}

		/// <summary>
		/// Backing cache for specialGifts. Null means it has not been built yet or was cleared
		/// through the setter.
		/// </summary>
		private List<StageSpecialGift> stageClearRewards;

		public long begin
		{
			get;
			set;
		}

		public long end
		{
			get;
			set;
		}

		public int remainSeconds
		{
			get;
			set;
		}

		public bool available
		{
			get;
			set;
		}

		public int rewardType
		{
			get;
			set;
		}

		public int pet
		{
			get;
			set;
		}

		public string costume
		{
			get;
			set;
		}

		public string questMapId
		{
			get;
			set;
		}

		public List<int> clearGrades
		{
			get;
			set;
		}

		public List<StageSpecialGift> specialGifts
		{
			get
			{
				// While the cache is null and IsQuestWorld() is false, this returns null. Once
				// building starts, clearRewards must be non-null. For example, clear rewards for
				// stages 3 and 5 give two gifts with those stage numbers and each reward's
				// goodsType and amount.
				if (stageClearRewards == null && ZenleTiaUtils.IsQuestWorld())
				{
					stageClearRewards = new List<StageSpecialGift>();
					using (List<GameResult.StageClearReward>.Enumerator enumerator = clearRewards.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							GameResult.StageClearReward current = enumerator.Current;
							stageClearRewards.Add(new StageSpecialGift
							{
								goodsType = current.reward.goodsType,
								stageNum = current.stageNum,
								amount = current.reward.amount
							});
						}
						return stageClearRewards;
					}
				}
				return stageClearRewards;
			}
			set
			{
				// Assigning null lets the next read rebuild the list from clearRewards.
				stageClearRewards = value;
			}
		}

		public List<StageReward> stageArriveRewards
		{
			get;
			set;
		}

		public RandomGoods randomGoods
		{
			get;
			set;
		}

		public List<CommonRewardView> commonRewardViewList
		{
			get;
			set;
		}

		public List<GameResult.StageClearReward> clearRewards
		{
			get;
			set;
		}
	}
}
