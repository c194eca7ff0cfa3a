namespace Zenletia.Model
{
    /// <summary>
    /// A match ranking row; mine marks the local user.
    /// </summary>
    public class MatchRanking
    {
        /// <summary>
        /// ランク
        /// </summary>
        public int ranking { get; set; }

        /// <summary>
        /// スコア
        /// </summary>
        public int score { get; set; }

        /// <summary>
        /// LINEフレンド情報
        /// </summary>
        public LineUser lineFriend { get; set; }

        /// <summary>
        /// 自分かどうか
        /// </summary>
        public bool mine { get; set; }

        /// <summary>
        /// UserPet
        /// </summary>
        public UserPet userPet { get; set; }
    }
}
