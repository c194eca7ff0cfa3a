namespace Zenletia.Model
{
    /// <summary>
    /// An episode covers stages startStageNum through endStageNum of world worldNum.
    /// </summary>
    public class Episode
    {
        public int num;
        public EpisodeType episodeType;
        public int petId;
        public Zenletia.Model.RewardGoods rewardGoods;
        public int startStageNum;
        public int endStageNum;
        public int worldNum;
    }

    /// <summary>
    /// A time-limited special episode; it also carries the base Event timing and state.
    /// </summary>
    public class SpecialEpisodeEvent : Event
    {
        public EpisodeSpecialType episodeSpecialType;
        public RewardGoods rewardGoods;
        public int petId;
    }

    public class EpisodeINFO
    {
        public Episode normalEpisode; // 메인 에피소드
        public bool isEpisodeComplete; // 메인 에피소드 독점 보상 획득 완료 여부

        public SpecialEpisodeEvent specialEpisode;  // 특수 에피소드
        public bool isSpecialEpisodeComplete;       // 특수 에피소드 독점 보상 획득 완료 여부
        public bool isSpecialEpisodeReward;         // 특수 에피소드 종료 후 카멜레온 코인 획득 완료 여부
        public int nextNormalEpisodeStage;          // 특수 에피소드 중 현재 이용가능한 일반 스테이지 (단 에피소드 스페셜 스테이지는 포함하지 않음)
    }
}
