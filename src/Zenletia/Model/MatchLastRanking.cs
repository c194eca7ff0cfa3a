/*
 * Adds goods and pet reward lists to a MatchRanking entry.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class MatchLastRanking : MatchRanking
    {
        public List<Goods> goodsList { get; set; }
        public List<PetAmount> rewardPets{ get; set; }
    }
}
