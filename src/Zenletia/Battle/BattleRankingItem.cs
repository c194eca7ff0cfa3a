using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
	/// <summary>
	/// A row of the rank screen's player lists (BattleRankUI's friends, weekly and my team lists): a
	/// UserMatch's place (a medal for the first three), name, level and score, and for another player
	/// the button that invites that player to a battle (BattleRankUI.InviteBattle).
	/// </summary>
	public class BattleRankingItem : GridItemBase
	{
		private UserMatch userMatch;
		private UISprite rankMark;
		private UILabel rank;
		private UILabel userName;
		private UISprite levelIcon;
		private UILabel level;
		private UILabel score;
		private GameObject invite;

		public override void Init(int index)
		{
			base.Init(index);
			rankMark = transform.Find("Rank").GetComponent<UISprite>();
			rank = transform.Find("Rank/Text").GetComponent<UILabel>();
			userName = transform.Find("Name").GetComponent<UILabel>();
			levelIcon = transform.Find("Level/Icon").GetComponent<UISprite>();
			level = transform.Find("Level/Text").GetComponent<UILabel>();
			score = transform.Find("Score").GetComponent<UILabel>();
			invite = transform.Find("Invite").gameObject;
		}

		public override void SetData(object m)
		{
			base.SetData(m);
			userMatch = (UserMatch)m;
		}

		public override void UpdateData()
		{
			MatchRanking matchRanking = userMatch.matchRanking;
			ShowPlace(rankMark, rank, matchRanking.ranking);
			userName.text = matchRanking.lineFriend.GetDisplayName(true);
			levelIcon.spriteName = ZenleTiaUtils.GetLevelSpriteName(userMatch.level, false);
			level.text = string.Format("Lv.{0}", userMatch.level);
			score.text = matchRanking.score.ToString();
			invite.SetActive(!ZenleTiaUtils.IsMyMid(matchRanking.lineFriend.mid));
		}

		/// <summary>
		/// A ranking row's place: the medal shows the first three places; from the fourth the number is
		/// written on the plain mark.
		/// </summary>
		internal static void ShowPlace(UISprite rankMark, UILabel rank, int ranking)
		{
			rankMark.spriteName = ImagePath.GetRankingMarkImage(ranking);
			rank.text = ranking > 3 ? ranking.ToString() : string.Empty;
		}

		/// <summary>
		/// The invite button's message: the rank screen opens the friend battle's options for this player.
		/// </summary>
		private void InviteBattle()
		{
			GetComponentInParent<BattleRankUI>().InviteBattle(userMatch.matchRanking.lineFriend.mid);
		}
	}
}
