using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;

namespace Zenletia.Battle
{
	/// <summary>
	/// A row of the rank screen's top team list (BattleRankUI's TopTeamGrid): a MatchTeamRanking's place (a
	/// medal for the first three), the team's mark, its score and the name of its first player.
	/// </summary>
	public class BattleTeamRankingItem : GridItemBase
	{
		private MatchTeamRanking teamRanking;
		private UISprite rankMark;
		private UILabel rank;
		private UISprite teamMark;
		private UILabel score;
		private UILabel no1Name;

		public override void Init(int index)
		{
			base.Init(index);
			rankMark = transform.Find("Rank").GetComponent<UISprite>();
			rank = transform.Find("Rank/Text").GetComponent<UILabel>();
			teamMark = transform.Find("Team").GetComponent<UISprite>();
			score = transform.Find("Score").GetComponent<UILabel>();
			no1Name = transform.Find("No1").GetComponent<UILabel>();
		}

		public override void SetData(object m)
		{
			base.SetData(m);
			teamRanking = (MatchTeamRanking)m;
		}

		public override void UpdateData()
		{
			BattleRankingItem.ShowPlace(rankMark, rank, teamRanking.ranking);
			teamMark.spriteName = ImagePath.GetTeamMarkImage(teamRanking.battleTeam.battleTeamType, teamRanking.battleTeam.id);
			score.text = teamRanking.score.ToString();
			no1Name.text = teamRanking.no1Ranker != null ? teamRanking.no1Ranker.lineFriend.GetDisplayName(true) : string.Empty;
		}
	}
}
