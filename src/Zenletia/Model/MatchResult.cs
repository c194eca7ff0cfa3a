using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 대결 결과와 관련된 정보
    /// </summary>
    public class MatchResult
    {
        /// <summary>
        /// 플레이어 결과 리스트
        /// </summary>
        public List<UserMatchRecord> userMatchRecords { get; set; }

        /// <summary>
        /// 현재 대결 모드 파라미터
        /// </summary>
        public MatchResultParam currentParam { get; set; }

        /// <summary>
        /// 과거 대결 모드 파라미터
        /// </summary>
        public MatchResultParam pastParam { get; set; }

        /// <summary>
        /// 대결 레벨업 여부
        /// </summary>
        public bool levelUp { get; set; }

        /// <summary>
        /// 대결 레벨업 보상
        /// </summary>
        public List<Goods> levelUpRewards { get; set; }
    }

    /// <summary>
    /// 대결 파라미터 결과
    /// </summary>
    public class MatchResultParam
    {
        /// <summary>
        /// 등급
        /// </summary>
        public MatchGrade grade { get; set; }

        /// <summary>
        /// 레벨
        /// </summary>
        public int level { get; set; }

        /// <summary>
        /// 증감 경험치
        /// </summary>
        public int relativeExp { get; set; }

        /// <summary>
        /// 현재 획득 경험치
        /// </summary>
        public int levelExp { get; set; }

        /// <summary>
        /// 다음 등급
        /// </summary>
        public MatchGrade nextGrade { get; set; }

        /// <summary>
        /// 다음 레벨
        /// </summary>
        public int nextLevel { get; set; }
    }
}
