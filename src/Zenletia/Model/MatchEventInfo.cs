using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 대결 이벤트 정보
    /// </summary>
    public class MatchEventInfo
    {
        /// <summary>
        /// 이벤트 시작 시간
        /// </summary>
        public long begin;

        /// <summary>
        /// 이벤트 종료 시간
        /// </summary>
        public long end;

        /// <summary>
        /// 팀 대결 이벤트 유무, 값이 true이면 팀vs팀 대결, 값이 false이면 개인 대결
        /// </summary>
        public bool teamMatch;

        /// <summary>
        /// 팀 대결 이벤트 보상 기간 from datetime
        /// </summary>
        public long teamRewardFromDtm;

        /// <summary>
        /// 팀 대결 이벤트 보상 기간 to datetime
        /// </summary>
        public long teamRewardToDtm;
        
        /// <summary>
        /// 내가 속한 배틀팀 타입, 대결 이벤트 시작할 때만 값이 들어옴
        /// </summary>
        public BattleTeamType teamType;

        /// <summary> 대결모드 적용 기간, 이벤트의 유무에 관계없이 항상 응답됨. </summary>
        public List<MatchEventSet> matchV2EventSets;
    }
    
    /// <summary>
    /// 대결모드 기간 정보
    /// </summary>
    public class MatchEventSet
    {
        /// <summary> 대결 기간 from datetime </summary>
        public long matchFromDtm;

        /// <summary> 대결 기간 to datetime </summary>
        public long matchToDtm;

        /// <summary> 주간 보상 from datetime </summary>
        public long weeklyRewardFromDtm;

        /// <summary> 주간 보상 to datetime </summary>
        public long weeklyRewardToDtm;

        /// <summary> 제공할 대결 모드 </summary>
        public MatchEventMode matchMode;
    }
}
