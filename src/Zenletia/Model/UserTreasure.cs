/// <summary>
/// ユーザの持つ宝物
/// </summary>
namespace Zenletia.Model
{
    /// <summary>
    /// A player's holding of one treasure, linked to Treasure by treasureId rather than by no.
    /// </summary>
    public class UserTreasure
    {
        public string treasureId;
        public int level;
        public int piece;
        public int nextLevel;
        public int nextRemainPiece;
        public bool active;
    }

}
