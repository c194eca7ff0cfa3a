using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 대결 모드 프로필
    /// </summary>
    public class MatchModeProfile
    {
        /// <summary>
        /// 승리횟수
        /// </summary>
        public int win { get; set; }

        /// <summary>
        /// 패배횟수
        /// </summary>
        public int lose { get; set; }

        /// <summary>
        /// 대결 모드 등급
        /// </summary>
        public MatchGrade matchGrade { get; set; }

        /// <summary>
        /// 대결 모드 레벨
        /// </summary>
        public int level { get; set; }

        /// <summary>
        /// 대결 모드 펫
        /// </summary>
        public List<UserPet> activePets { get; set; }
    }
}
