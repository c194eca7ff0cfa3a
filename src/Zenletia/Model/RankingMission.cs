/*
 * Holds one ranking mission: its id, epic and assign flags, type, difficulty, extra info, achieve
 * value, and trophy and goods rewards.
 */
namespace Zenletia.Model
{
	public class RankingMission
	{
		public int id;

		public bool epic;

		public bool assign;

		public RankingMissionType type;

		public string extraInfo;

		public RankingMissionDifficulty difficulty;

		public int achieveValue;

		public int rewardTrophy;

		public GoodsType rewardGoodsType;

		public int rewardGoodsAmount;
	}
}
