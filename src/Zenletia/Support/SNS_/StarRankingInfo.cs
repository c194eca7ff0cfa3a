/*
 * Plain data holder for star ranking results: the rankings, the next score reset time, a dormant
 * event, and wake-up counts with single and cumulative rewards, the latter keyed by string.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Support.SNS_
{
	public class StarRankingInfo
	{
		public StarRankingInfo()
		{
		}

		public List<Zenletia.Model.Ranking> rankings;

		public DateTime nextScoreResetTime;

		public Event dormantEvent;

		public Goods wakeUpReward;

		public int wakeUpCount;

		public int maxWakeUpCount;

		public int cumulativeWakeUpCount;

		public Dictionary<string, Goods> cumulativeWakeUpRewardsMap;

		public Goods cumulativeWakeUpReward;
	}
}
