/*
 * Holds a returning player's state: UserComebackInfo owns a list of daily reward entries, one gift
 * record and one package offer, each defined below as plain data.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class UserComebackInfo
    {
        public bool todayFirstLogin;
        public long remainSeconds;
        public List<UserComebackReward> userComebackReward;
        public UserComebackGift userComebackGift;
        public UserComebackPackage userComebackPackage;
    }

    public class UserComebackReward
    {
        public bool today;
        public bool complete;
        public List<Goods> rewards;
    }

    /// <summary>
    /// currentUseHeart and totalHeart are separate counts; nothing here keeps one within the other.
    /// </summary>
    public class UserComebackGift
    {
        public int step;
        public int currentUseHeart;
        public int totalHeart;
        public bool spinActive;
    }

    public class UserComebackPackage
    {
        public Product product;
        public List<RewardGoods> rewardGoods;
        public int remainBuyCount;
    }
}
