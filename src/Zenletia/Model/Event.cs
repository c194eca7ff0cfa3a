/*
 * Data containers for game events. The Event base carries the type, begin and end values,
 * remaining seconds, goods and an active flag. Each subclass adds the fields for one kind of
 * event, and some also declare enums and nested classes. None of these classes has methods, so
 * every value is set from outside.
 */
namespace Zenletia.Model
{
    public class Event
    {
        public EventType eventType { get; set; }
        public long begin { get; set; }
        public long end { get; set; }
        public int remainSeconds { get; set; }
        public GoodsType goodsType { get; set; }
        public System.Collections.Generic.List<Goods> goodsList { get; set; }
        public int amount { get; set; }
        public bool active { get; set; }
    }

    public class HeartEvent : Event
    {
        /// <summary>
        /// Members have explicit integer values, so numeric conversions depend on those values
        /// rather than on declaration order.
        /// </summary>
        public enum HeartEventStageType
        {
            ALL = -1,
            NORMAL = 0,
            QUEST = 10000,
            MAGIC_TOWER = 10001,
            CALENDAR = 10002
        };

        public HeartEventStageType heartEventStageType;
    }

    public class MissionRankingEvent : Event
    {
        public long missionRankingEndAndRewardBegin;
        public int remainSecondsMissionRankingEnd;
    }

    public class PetProbabilityUpEvent : Event
    {
        public string petProbabilityUpType;
    }

    public class MedalPointEvent : Event
    {
        /// <summary>
        /// The event stores medalPointType as a string, and no conversion to this enum is made
        /// here.
        /// </summary>
        public enum MedalPointType
        {
            SLOTMACHINE,    // 패티코인 이벤트
            BOX,            // 패티박스 이벤트
        };

        public int resetCount;
        public string medalPointType;
    }

    public class BlockCollectionEvent : Event
    {
        public enum BlockType
        {
            NONE,
            ALPHABET,
        }

        public enum BlockColorType
        {
            NONE,
            RED,
            ORANGE,
            YELLOW,
            GREEN,
            BLUE,
        }

        public class Word
        {
            public System.Collections.Generic.List<string> blockList;
        }
        public class GainBlock
        {
            public int index;
            public string block;
        }

        /// <summary>
        /// Inside BlockCollectionEvent, the name Block refers to this nested class rather than to
        /// Zenletia.Model.Block.
        /// </summary>
        public class Block
        {
            public BlockType type;
            public string character;
            public BlockColorType color;
        }

        public BlockType blockType;
        public int rewardCount;
        public System.Collections.Generic.List<Word> words;
        public System.Collections.Generic.List<RewardGoods> blockCollectionRewards;        
    }

    /// <summary>
    /// Adds an attendance type, either continuous or cumulative, and a term in days.
    /// </summary>
    public class CheckAttendanceEvent : Event
    {
        public enum CheckAttendanceType
        {
            CONTINUOUS,
            CUMULATIVE
        }

        public CheckAttendanceType checkAttendanceType;
        public int termDays; //기간

    }
}
