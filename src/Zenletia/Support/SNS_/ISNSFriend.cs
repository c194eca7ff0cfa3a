/*
 * Declares friend queries on an ISNS given to Initialize. The two list requests take a page number
 * and a page size, and every request answers through a callback rather than a return value.
 */
using System;
using LitJson;
using Zenletia.Model;
using Zenletia.World;

namespace Zenletia.Support.SNS_
{
	public interface ISNSFriend
	{
		void Initialize(ISNS sns);

		void RequestFriendList(int pageNo, int pageSize, Action<Result> onResult);

		void RequestGameFriends(int pageNo, int pageSize, Action<GameFriendContainer> onResponse);

		void RequestFriendUserIds(Action<bool, string> onResponse);

		void RequestStarRanking(bool currentRanking, Action<StarRankingInfo> onResponse);
	}
}
