using System.Collections.Generic;
using Zenletia.Game;

#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class GameResult
    {
        public bool cleared { get; set; }
        public int score { get; set; }
        public int petScore { get; set; }
        public int clearCoin { get; set; }
        public int clearGradeCoin { get; set; }
        public int petCoin { get; set; }
        public int clearGrade { get; set; }
        public bool rankUp { get; set; }
        public System.Collections.Generic.List<Ranking> friendRankings { get; set; }
        public Ranking bestRanking { get; set; }
        public TreasurePieceResult treasurePieceResult;
        public System.Collections.Generic.List<Zenletia.Model.Goods> treasureRewards;
        public int treasureScore;
        public int treasureCoin;
        public bool nextStageOpen { get; set; }
        public GameFriend companion { get; set; }
        public bool becameTopRanker { get; set; }
        public bool firstClear { get; set; }
		public bool bossFirstClear;
        public int costumeScore;
        public int costumeCoin;
        public int medalPoint;
        public int medalPointTotal;
        public Goods masterGift { get; set; }
        public StageReward stageArriveReward { get; set; }
        public StageSpecialGift specialGift { get; set; }
        public bool gateOpenAvailable { get; set; }
        public Goods companionShareReward { get; set; }
        public Goods topRankShareReward { get; set; }
        public Goods rankupShareReward { get; set; }
        public List<Goods> firstClearEventRewards;
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Product>> itemProducts { get; set; }
        public System.Collections.Generic.List<LimitedSale> limitedSales { get; set; }
        public bool newScore;
        public double grandPrixMyTotalScore;
        public string grandPrixMyTotalScoreString;
        public List<GrandPrixSingleRanking> grandPrixSingleRankings;
        public int grandPrixMySingleRanking;
        public GrandPrixRanking grandPrixMyRanking;
        public bool grandPrixFirstCleared;
        public FailGuideType failGuideType;
        public bool questWorldFirstCleared { get; set; }
        public List<QuestWorldRewardResult> questWorldRewardResults { get; set; }
        public BossStageReward bossStageReward { get; set; }
        public StageClearReward stageClearRewardResult { get; set; }
        public List<Zenletia.Model.QuestWorld.CommonRewardView> magicTowerArenaRewards { get; set; }
        public List<Zenletia.Model.QuestWorld.CommonRewardView> magicTowerFinalRewards { get; set; }
        public UserBlockCollection userBlockCollection;
        public class QuestWorldRewardResult
        {
            public RewardType rewardType;

            public Zenletia.Model.QuestWorld.CommonRewardView reward;
        }

        public class StageClearReward
        {
            public int stageNum;

            public Zenletia.Model.QuestWorld.CommonRewardView reward;
        }

        public List<Goods> spinRewards;
        public RewardGoods feedReward;
        public bool givedSpiritDrawTicket;
    }
}
