/*
 * Holds boss stage data: a reward and an event reward with their amounts, a treasure id, a boss
 * type, and a list of skill patterns, each giving a second, a skill type and an amount.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class BossStageInfo
    {
        public RewardType reward { get; set; }
        public int rewardAmount { get; set; }
        public string bossTreasureId { get; set; }
        public RewardType eventReward { get; set; }
        public int eventRewardAmount { get; set; }
        public string bossType { get; set; }
        public List<BossSkillPattern> bossSkillPatterns { get; set; }
    }

    public class BossSkillPattern
    {
        public int sec { get; set; }
        public string bossStageSkillType { get; set; }
        public int amount { get; set; }
    }
}
