/*
 * Holds a player's block-collection state: the current step, words, a list of received flags, the
 * block type, the gained block, rewards and a result flag.
 */
using System.Collections.Generic;
using static Zenletia.Model.BlockCollectionEvent;

namespace Zenletia.Model
{
    public class UserBlockCollection
    {
        public int currentStep;
        public List<Word> userWords;
        public List<bool> receivedReward;
        public BlockType blockType;
        public BlockCollectionEvent.GainBlock gainBlock;
        public List<RewardGoods> blockCollectionRewards;
        public bool isRewardResult;
    }
}
