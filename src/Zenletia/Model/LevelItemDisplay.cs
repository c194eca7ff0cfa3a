namespace Zenletia.Model
{
    /// <summary>
    /// レベルアイテム画面用の情報
    /// </summary>
    public class LevelItemDisplay
    {
        /// <summary>
        /// Set when a level reward is newly available to show.
        /// </summary>
        public bool newReward;
    }
}
