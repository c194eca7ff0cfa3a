using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 게임 시작 요청에 대한 결과
    /// </summary>
    public class MatchStartResult
    {
        /// <summary>
        /// match key
        /// </summary>
        public string matchKey;

        /// <summary>
        /// 대결 모드 여부
        /// </summary>
        public bool matchMode;

        /// <summary>
        /// 스테이지 정보
        /// </summary>
        public List<Game.PlayMapBattle> stagesInfo;
    }
}
