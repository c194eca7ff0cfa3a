using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Support.SNS_
{
	/// <summary>
	/// Friend queries over the player's Facebook friends (CFaceBook_Manager's list): their ids for
	/// the world map, pages of them for the friend list, and the weekly star ranking among them
	/// from the game server.
	/// </summary>
	public class SNSFriend : ISNSFriend
	{
		/// <summary>
		/// Nothing to keep: the friends come from CFaceBook_Manager, not from the service.
		/// </summary>
		public void Initialize(ISNS sns)
		{
		}

		private static List<LineUser> Friends
		{
			get { return SingletonGameobject<CFaceBook_Manager>.instance.m_Friends; }
		}

		/// <summary>
		/// The friends' ids joined with commas (empty without friends).
		/// </summary>
		public void RequestFriendUserIds(Action<bool, string> onResponse)
		{
			List<string> ids = new List<string>();
			foreach (LineUser friend in Friends)
				ids.Add(friend.mid);
			if (onResponse != null)
				onResponse(true, string.Join(",", ids.ToArray()));
		}

		/// <summary>
		/// Page pageNo (from 1) of pageSize friends, in Result.lineFriendContainer.
		/// </summary>
		public void RequestFriendList(int pageNo, int pageSize, Action<Result> onResult)
		{
			List<LineUser> friends = Friends;
			int start = Math.Max(0, (pageNo - 1) * pageSize);
			int count = Math.Max(0, Math.Min(pageSize, friends.Count - start));

			LineFriendContainer container = new LineFriendContainer();
			container.start = start;
			container.count = count;
			container.total = friends.Count;
			container.lineFriends = count > 0 ? friends.GetRange(start, count) : new List<LineUser>();

			Result result = new Result();
			result.lineFriendContainer = container;
			if (onResult != null)
				onResult(result);
		}

		/// <summary>
		/// Page pageNo (from 1) of pageSize friends as game friends.
		/// </summary>
		public void RequestGameFriends(int pageNo, int pageSize, Action<GameFriendContainer> onResponse)
		{
			RequestFriendList(pageNo, pageSize, result =>
			{
				LineFriendContainer page = result.lineFriendContainer;
				GameFriendContainer container = new GameFriendContainer();
				container.start = page.start;
				container.count = page.count;
				container.total = page.total;
				container.gameFriends = new List<GameFriend>();
				foreach (LineUser friend in page.lineFriends)
				{
					GameFriend gameFriend = new GameFriend();
					gameFriend.mid = friend.mid;
					gameFriend.displayName = friend.displayName;
					gameFriend.pictureUrl = friend.pictureUrl;
					container.gameFriends.Add(gameFriend);
				}
				if (onResponse != null)
					onResponse(container);
			});
		}

		/// <summary>
		/// The star ranking of this week (or of last week) among the player and the friends, with
		/// the wake-up offers for dormant friends; null when the server call fails.
		/// </summary>
		public void RequestStarRanking(bool currentRanking, Action<StarRankingInfo> onResponse)
		{
			RequestFriendUserIds((success, friendMids) =>
			{
				Hashtable param = new Hashtable();
				param.Add("current", currentRanking);
				param.Add("friendMids", friendMids);

				ApiRequest.StarRanking(param).Call(result =>
				{
					StarRankingInfo info = new StarRankingInfo();
					info.rankings = (currentRanking ? result.starRanking : result.lastWeekStarRankings) ?? new List<Ranking>();
					info.nextScoreResetTime = DateTime.Now.AddSeconds(result.weeklyMissionResetRemainSeconds);
					info.dormantEvent = result.dormantEvent;
					info.wakeUpReward = result.wakeUpReward;
					info.wakeUpCount = result.wakeUpCount;
					info.maxWakeUpCount = result.maxWakeUpCount;
					info.cumulativeWakeUpCount = result.cumulativeWakeUpCount;
					info.cumulativeWakeUpRewardsMap = result.cumulativeWakeUpRewardsMap;
					info.cumulativeWakeUpReward = result.cumulativeWakeUpReward;
					if (onResponse != null)
						onResponse(info);
				}, errorType =>
				{
					if (onResponse != null)
						onResponse(null);
				});
			});
		}
	}
}
