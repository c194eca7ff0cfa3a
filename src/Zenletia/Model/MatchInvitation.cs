namespace Zenletia.Model
{
    /// <summary>
    /// 대결 초대와 관련된 정보
    /// </summary>
    public class MatchInvitation
    {
        /// <summary>
        /// match key
        /// </summary>
        public string matchKey;

        /// <summary>
        /// 대결 난이도
        /// </summary>
        public MatchDifficulty difficulty;

        /// <summary>
        /// 방장 mid
        /// </summary>
        public string inviterMid;

        /// <summary>
        /// 초대받는 사용자 mid
        /// </summary>
        public string inviteeMid;

        /// <summary>
        /// 초대 수신 시간
        /// </summary>
        public double timeout;

        /// <summary>
        /// 초대를 거절할 때 사유
        /// </summary>
        public string denyReason;

        /// <summary>
        /// 초대 승락/거절
        /// </summary>
        public bool accepted;

        /// <summary>
        /// 방장의 디스플레이 닉네임
        /// </summary>
        public string inviterDisplayName;

        /// <summary>
        /// 방장의 사진 URI
        /// </summary>
        public string inviterPictureUrl;
    }
}
