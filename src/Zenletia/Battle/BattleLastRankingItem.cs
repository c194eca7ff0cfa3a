using Zenletia.Common;
using Zenletia.Model;

namespace Zenletia.Battle
{
	/// <summary>
	/// A row of last week's top players (BattleRankingRewardLayer's list): a MatchLastRanking's place (a medal for
	/// the first three), name and score.
	/// </summary>
	public class BattleLastRankingItem : GridItemBase
	{
		private MatchLastRanking lastRanking;
		private UISprite rankMark;
		private UILabel rank;
		private UILabel userName;
		private UILabel score;

		public override void Init(int index)
		{
			base.Init(index);
			rankMark = transform.Find("Rank").GetComponent<UISprite>();
			rank = transform.Find("Rank/Text").GetComponent<UILabel>();
			userName = transform.Find("Name").GetComponent<UILabel>();
			score = transform.Find("Score").GetComponent<UILabel>();
		}

		public override void SetData(object m)
		{
			base.SetData(m);
			lastRanking = (MatchLastRanking)m;
		}

		public override void UpdateData()
		{
			BattleRankingItem.ShowPlace(rankMark, rank, lastRanking.ranking);
			userName.text = lastRanking.lineFriend.GetDisplayName(true);
			score.text = lastRanking.score.ToString();
		}
	}
}
