/*
 * Holds an exploration reward's slot and box types, the goods received and the treasure piece
 * result.
 */
using Zenletia.Extensions;

namespace Zenletia.Model
{
    public class ExploreRewardResult
    {
        public string exploreSlotType;
        public string exploreTreasureBoxType;

        public ExploreTreasureBoxType exploreTreasureBoxEnumType
        {
            get
            {
                // Parses the stored string on each read. Enum.Parse throws if the string is null
                // or does not match a member.
                return (ExploreTreasureBoxType)System.Enum.Parse(typeof(ExploreTreasureBoxType), exploreTreasureBoxType);
            }
        }

        public Goods goods;
        public TreasurePieceResult treasurePieceResult;
    }
}
