/*
 * Stores five treasure box probabilities for one exploration slot type.
 */
namespace Zenletia.Model
{
    public class ExploreTreasureProb
    {
        public string exploreSlotType;
        public double jadeProb;
        public double goldProb;
        public double silverProb;
        public double bronzeProb;
        public double ironProb;
    }
}
