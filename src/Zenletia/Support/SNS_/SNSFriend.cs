using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Zenletia.Model;

namespace Zenletia.Support.SNS_
{
	/// <summary>
	/// Friend queries over the player's Facebook friends (CFaceBook_Manager's list): their ids for
	/// the world map, and from the game server pages of them for the friend list and the weekly
	/// star ranking among them.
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
		/// The game server's Result for page pageNo (from 1) of pageSize of the friends (sent as a
		/// JSON list of mid and name): the page in lineFriendContainer, with the invitation rewards.
		/// </summary>
		public void RequestFriendList(int pageNo, int pageSize, Action<Result> onResult)
		{
			JsonData friends = new JsonData();
			friends.SetJsonType(JsonType.Array);
			foreach (LineUser friend in Friends)
			{
				JsonData row = new JsonData();
				row["mid"] = friend.mid;
				row["displayName"] = friend.displayName;
				friends.Add(row);
			}

			Hashtable param = new Hashtable();
			param.Add("pageNo", pageNo);
			param.Add("pageSize", pageSize);
			param.Add("friends", friends.ToJson());
			ApiRequest.LineFriends(param).Call(result =>
			{
				if (onResult != null)
					onResult(result);
			});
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
