/*
 * Gathers in one object the many separately optional values a single reply can carry: user and map
 * state, shop products and sales, events, rankings, missions, rewards, pets, costumes and metadata
 * tables. The class has no constructor and no logic, and no member reads another, so each one is
 * independent. Whatever is not assigned stays null for references, false for bools and zero for
 * numbers, so code reading a member has to treat null or zero as not supplied rather than as a
 * real value. Members are a mix of auto-properties and public fields, and both kinds are freely
 * writable.
 */
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Battle;

namespace Zenletia.Model
{
    public class Result
    {
        /// <summary>
        /// User's item-count and display-name methods also read the SharedData and LocalInfo
        /// singletons, not just this object.
        /// </summary>
        public User user { get; set; }
        public PlayMap playMap { get; set; }
        public StageStatus stageStatus { get; set; }
        /// <summary>
        /// Indexing this map with a missing key throws KeyNotFoundException, so look keys up with
        /// TryGetValue; the same holds for every string-keyed map below.
        /// </summary>
        public Dictionary<string, List<GameFriend>> friendsLocations { get; set; }
        public List<int> clearGrades { get; set; }
        /// <summary>
        /// limitedSales, specialSales, specialShop, monthPackageSale and conditionalPackageProduct
        /// all use LimitedSale, and only the member name tells them apart.
        /// </summary>
        public List<LimitedSale> limitedSales { get; set; }
        public List<LimitedSale> specialSales { get; set; }
        public GameStartResult gameStartResult { get; set; }
        public MatchResult matchResult { get; set; }
        public List<WeeklyRewardItem> matchRewards { get; set; }
        public Post post { get; set; }
        public GameResult gameResult { get; set; }
        /// <summary>
        /// An unset value reads 0, the same as an explicit zero, so 0 cannot signal absence here.
        /// </summary>
        public int itemSuggestTerm { get; set; }

        public InviteReward inviteReward { get; set; }

        public LineFriendContainer lineFriendContainer { get; set; }
        public GameFriendContainer gameFriendContainer { get; set; }
        public GameFriend gameFriend { get; set; }

        /// <summary>
        /// Product also types product, products, hurdleItemProduct, inplayProducts,
        /// timeExtendProducts, specialDiamondDiscountProduct and stageClearProduct; each slot is
        /// independent and none is derived from this map.
        /// </summary>
        public Dictionary<string, List<Product>> productsMap { get; set; }
        public Product product { get; set; }
        public List<Product> products { get; set; }

        /// <summary>
        /// An int that sits beside the newPets list; this class does not keep the two in step.
        /// </summary>
        public int newPet { get; set; }

        public List<Post> posts { get; set; }

        public List<UserPet> userPets { get; set; }
        public List<UserPet> newPets { get; set; }

        public List<int> masterLocations { get; set; }
        public bool masterHeartGift { get; set; }
        public bool masterHeartPassGift { get; set; }

        public Product hurdleItemProduct { get; set; }

        public bool matchEvent { get; set; }
        /// <summary>
        /// Reads 0 when unset, so a zero here does not by itself say whether matchEvent is on.
        /// </summary>
        public long matchEventRemainSeconds { get; set; }

        public List<StageSpecialGift> stageSpecialGifts { get; set; }
        public Dictionary<string, List<Goods>> gateOpenRewardMap { get; set; }

        public List<PurchaseResult> purchaseResults { get; set; }
        public List<Product> inplayProducts { get; set; }
        public List<Product> timeExtendProducts { get; set; }

        public bool exploreFinished;

        public MatchStartResult matchStartResult { get; set; }

        public long lastNoticeTime { get; set; }

        public Event marketReviewEvent { get; set; }
        public List<Event> events { get; set; }
        public List<GateKey> gateKeys { get; set; }

        /// <summary>
        /// The continuous and cumulative rewards share AttendRewardItem, while the new-user map
        /// uses NewUserAttendRewardItem.
        /// </summary>
        public Dictionary<string, AttendRewardItem> continuousLoginReward { get; set; }
        public Dictionary<string, AttendRewardItem> cumulativeLoginReward { get; set; }
        public Dictionary<string, NewUserAttendRewardItem> newUserCumulativeLoginReward { get; set; }

        /// <summary>
        /// These reset countdowns are ints, while the other remaining-seconds members in this
        /// class, such as nextRewardRemainSec, are longs.
        /// </summary>
        public int dailyMissionResetRemainSeconds { get; set; }
        public int weeklyMissionResetRemainSeconds { get; set; }
        public List<DailyMission> dailyMissions { get; set; }
        public List<UserWeeklyMission> weeklyMissions { get; set; }
        public string assetBundleDownloadUrlBase { get; set; }
        public List<AssetBundleInfo> assetBundleInfos { get; set; }
        public List<Ranking> starRanking { get; set; }
        /// <summary>
        /// Stored next to nextRewardTimestamp; nothing here derives one from the other, so both
        /// need setting. nextMatchRankingRemainSec and its timestamp work the same way.
        /// </summary>
        public long nextRewardRemainSec { get; set; }
        public long nextRewardTimestamp { get; set; }
        public List<Ranking> lastWeekStarRankings { get; set; }
        public Goods rankingCheckReward { get; set; }
        public List<StageReward> stageArriveRewards { get; set; }

        /// <summary>
        /// Both keys and values are strings, so any number inside must be parsed by the reader.
        /// </summary>
        public Dictionary<string, string> bossStages { get; set; }

        public Dictionary<string, InviteReward> cumulativeInviteRewards { get; set; }

        public List<int> rewardExistWorlds { get; set; }
        public WorldClearReward worldClearReward { get; set; }
        public List<WorldClearRewardInfo> worldClearRewardInfos;

        public List<string> friendsMids { get; set; }

        public GameFriendProfile gameFriendProfile { get; set; }

        /// <summary>
        /// An absent key differs from one stored with 0: the indexer throws for the first and
        /// returns 0 for the second.
        /// </summary>
        public Dictionary<string, int> tutorials { get; set; }

        public bool collaboEventAvailable { get; set; }
        public Event treasureEvent { get; set; }


        public List<WorldInfo> updatedWorldInfos { get; set; }

        /// <summary>
        /// Kept as raw text rather than a typed object, so it needs parsing before use; petJsonData
        /// is held the same way.
        /// </summary>
        public string stageReadyJson { get; set; }

        /// <summary>
        /// petHash, costumeHash and spiritHash are opaque strings, and this class neither computes
        /// nor compares them.
        /// </summary>
        public string petHash { get; set; }

        public Dictionary<string, PetMeta> petMetas { get; set; }

        public Dictionary<string, PetSkillMeta> petSkillMetas { get; set; }

        /// <summary>
        /// A long kept separate from the date field further down; nothing here converts between
        /// them.
        /// </summary>
        public long currentMillis { get; set; }

        public MatchMode matchMode;
        public List<MatchTeamRanking> matchTeamRankings;
        public BattleTeam userBattleTeam;
        public bool questWorldRun { get; set; }
        public QuestWorld questWorld { get; set; }

        public List<Goods> tutorialRewardGoods { get; set; }
        public long nextMatchRankingRemainSec { get; set; }
        public long nextMatchRankingTimestamp { get; set; }

        /// <summary>
        /// A UserMatch, whose state reads -1 until assigned while its other ints start at 0;
        /// matchRankings and matchFriendRankings hold more of the same type.
        /// </summary>
        public UserMatch userMatch { get; set; }

        public List<UserMatch> matchRankings { get; set; }

        public List<UserMatch> matchFriendRankings { get; set; }

        public PushLoginToken pushLoginToken { get; set; }

        public MatchJoinToken matchJoinToken { get; set; }

        public string petJsonData { get; set; }

        /// <summary>
        /// treasureBook and costumeMeta are arrays, unlike the lists used elsewhere; an unset one
        /// is null, so check it before reading Length.
        /// </summary>
        public Treasure[] treasureBook { get; set; }

        public Costume[] costumeMeta { get; set; }

        /// <summary>
        /// updateRequired, updateRecommended and underMaintenance are independent bools; nothing
        /// here stops two of them being true together.
        /// </summary>
        public bool updateRequired { get; set; }
        public bool updateRecommended { get; set; }
        public bool underMaintenance { get; set; }
        /// <summary>
        /// The begin and end values are plain strings, not parsed times.
        /// </summary>
        public string maintenanceBegin { get; set; }
        public string maintenanceEnd { get; set; }

        public List<WorldPromotionInfo> worldPromotionInfos { get; set; }
        public MatchEventInfo matchEventInfo;
        public bool todayFirstLogin { get; set; }
        public string iapReserveOrderId { get; set; }

        public int displayBonusPlatinumPetNums;
        public int bonusPlatinumPetNums;
        public int giftPostExpireDays;
        public bool secondTimeExtendAvailable;
        public bool thirdTimeExtendAvailable;
        /// <summary>
        /// Separate from the User property of the same name; setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool hasNewDailyMissionReward;
        public bool hasNewWeeklyMissionReward;
        public List<Goods> rewards { get; set; }
        public Event dailymissionEvent { get; set; }
        public ComebackRequest comebackRequest { get; set; }
        public List<Goods> inviteMatchReward { get; set; }
        public bool friendsInviteEvent { get; set; }
        public bool bossFirstClear { get; set; }
        public string costumeHash { get; set; }
        public List<MatchTeamRankingRewards> matchTeamRankingRewards;
        public int ongoingEventSetIndex;

        public bool firstAttendFromMatchDay;
        public string cdnTextInfoName;

        public LimitedSale monthPackageSale { get; set; }

        public List<Notice> bannerNotice;
        public List<Notice> fullNotice;
        public List<Notice> petNotice;
        public List<Notice> collaboNotice;

        public List<MatchLastRanking> lastMatchTopRankings;

        public MatchLastMyRanking lastMatchRanking;

        public List<Goods> matchRankingCheckRewards;

        public List<MatchTeamRanking> lastMatchTeamTopRankings;

        public MatchTeamRanking lastMatchTeamRanking;

        public List<PetCollectionInfo> petCollections { get; set; }

        /// <summary>
        /// RewardGoods extends Goods with optional pet, costume, treasure, picture and frame ids;
        /// ontimeEvent4Reward uses the same type.
        /// </summary>
        public RewardGoods rewardGoods { get; set; }

        public UserComebackInfo userComebackInfo;

        /// <summary>
        /// Uses the info type nested inside LocalPushManager.
        /// </summary>
        public List<LocalPushManager.LocalPushInfo> localPushes;

        public Event plus3SecEvent;
        /// <summary>
        /// LineStickerEvent derives from Event and adds nothing, so this value can be used wherever
        /// an Event is expected.
        /// </summary>
        public LineStickerEvent lineStickerEvent;

        public BannedUser banUserInfo;

        public Episode normalEpisode { get; set; }
        public bool isEpisodeComplete { get; set; }
        public SpecialEpisodeEvent specialEpisode { get; set; }
        public bool isSpecialEpisodeComplete { get; set; }
        public bool isSpecialEpisodeReward { get; set; }
        /// <summary>
        /// RewardResult groups goods, pet and costume lists, any of which may be null;
        /// rewardResult, missionRankingStepReward and checkAttendanceEventReward share this type.
        /// </summary>
        public RewardResult episodeReward { get; set; }
        public int nextNormalEpisodeStage { get; set; }
        public bool isBlinkingSpeedEvent { get; set; }
        public bool isBlinkingSpeedFreeEvent { get; set; }
        public Event eventSuperPremium7;
        public List<LimitedSale> specialShop { get; set; }
        public Goods costumeLoginReward;
        public bool costumeAllMax;
        public bool petSale;
        public bool costumeSale;
        public bool isShopPackageTag { get; set; }
        public bool isShopNewTag { get; set; }

        public MedalPointEvent medalPointEvent;
        public List<MedalPointRewardGoods> medalPointGoods;
        public int medalPoint;
        public int medalPointResetCount;
        public bool medalPointNew;

        public Event autoHintEvent;

        public bool newUser;

        public Event ontimeEvent;
        public Event ontimeEvent2;

        public Event ontimeEvent4;
        public RewardGoods ontimeEvent4Reward;

        /// <summary>
        /// Keyed by string; dormantWakeUpInfo below holds a single value of the same type.
        /// </summary>
        public Dictionary<string, DormantWakeUpInfo> dormantFriends;

        public Event dormantEvent;
        public Event dormantCumulativeEvent;
        public Goods wakeUpReward;
        /// <summary>
        /// wakeUpCount, maxWakeUpCount and cumulativeWakeUpCount are separate ints, and no limit
        /// between them is enforced here.
        /// </summary>
        public int wakeUpCount;
        public int maxWakeUpCount;
        public int cumulativeWakeUpCount;
        public Dictionary<string, Goods> cumulativeWakeUpRewardsMap;
        public Goods cumulativeWakeUpReward;
        public DormantWakeUpInfo dormantWakeUpInfo;
       
        public PetSummonType petPremiumSummonType;
        public PetSummonType petSuperPremiumSummonType;
        public Event luckyBagEvent;
        public Dictionary<string, LuckyBagReward> luckyBagMap;
        public List<string> luckyBagAvailable;

        public List<ExploreMeta> exploreMeta;
        public UserExplore userExplore;
        public List<ExploreTreasureProb> exploreTreasureProbList;
        public ExploreRewardResult exploreRewardResult;
        public Event exploreEventTime;
        public Event exploreEventExpose;
        public int plus3SecItem30MinFreePass;
        public int autoHintItem30MinFreePass;
        /// <summary>
        /// A long whose unit this class does not fix.
        /// </summary>
        public long date;

        public HeartEvent heartFreeEvent;
        public HeartEvent firstClearRewardHeartEvent;
        public BonusStage bonusStage;
        public bool bonusStageEvent;
        public LevelItemDisplay levelItemDisplay;
        public LevelItemEvent levelItemEvent;
        public RewardResult rewardResult;
        /// <summary>
        /// Five spin-related flags, each set independently of the others.
        /// </summary>
        public bool petNormalSpinAllMax;
        public bool petPremiumSpinAllMax;
        public bool petSuperPremiumSpinAllMax;
        public bool petNormalSixSpinAllMax;
        public bool petPremiumSixAllMax;
        public bool firstClearRewardHeartEnable;
        public bool dailyMissionAllClear;
        public bool questWorldAllClear;

        public MissionRankingEvent missionRankingEvent;
        public List<RankingMissionProgress> missionRankingMissions;
        public Dictionary<string, RewardGoods> missionRankingStepRewards;

        public RankingRecord missionRankingRecord;

        public MissionRanking missionRankingRanking;
        public List<MissionRanking> missionRankingRankings;

        public List<RankReward> missionRankingRankRewards;

        /// <summary>
        /// Stores the maximum and the current count; nothing here keeps missionRankingChangeCount
        /// at or below the maximum.
        /// </summary>
        public int missionRankingChangeMaxCount;

        public int missionRankingChangeCount;
        public UserRankReward missionRankingRankReward;

        /// <summary>
        /// The only map in this class with double values, so readers must handle fractional
        /// numbers.
        /// </summary>
        public Dictionary<string, double> missionRankingBonusMap;
        public List<RankingMissionProgress> rankingMissionNotifications;
        public bool missionRankingNewAchieved;
        public RewardResult missionRankingStepReward;
        public string lineEventPageUrl;
        public Event gateOpenEvent;
        public GateOpen gateOpen;
        public GateOpenEventReward gateOpenEventReward;

        public PetProbabilityUpEvent petProbabilityUpEvent;
        public List<int> petProbabilityUpList;
        public Event premiumEvent;

        public Event costumeProbabilityUpEvent;
        public List<string> costumeProbabilityUpList;

        public GrandPrixInfo grandPrix;
        public UserGrandPrix userGrandPrix;
        public UserGrandPrixRankReward userGrandPrixRankReward { get; set; }
        public List<UserGrandPrixMission> userGrandPrixMission;
        public List<GrandPrixSingleRanking> grandPrixSingleRankings;
        public List<GrandPrixRanking> grandPrixRankings;
        public GrandPrixRanking grandPrixMyRanking;
        public List<RankReward> grandPrixRankReward;
        public bool existNewGrandPrixMission;

        public BlockCollectionEvent blockCollectionEvent;
        public UserBlockCollection userBlockCollection;
        public Product specialDiamondDiscountProduct;
        public Product stageClearProduct;

        public List<string> userMiniList;
        public bool isNewPetCollection;

        public CheckAttendanceEvent checkAttendanceEvent;
        public List<UserCheckAttendanceReward> checkAttendanceEventRewardList;
        public RewardResult checkAttendanceEventReward;
        public UserLineSticker userLineSticker;

        public bool isFirstSpiritEvent;
        public bool isExistSpiritPresent;
        public string spiritHash;

        public List<Spirit> spiritMeta;
        public UserSpirit userActiveSpirit;
        public List<UserSpirit> userSpirits;
        public int userSpiritFeedCount;
        public UserSpiritBackground userActiveSpiritBackground;
        public List<UserSpiritBackground> userSpiritBackgrounds;
        public bool isSpiritLevelUp;

        public bool givedSpiritDrawTicket;
        public bool isSendPostReward;

        public List<UserProfilePicture> userProfilePictureMeta;
        public List<ProfilePicture> profilePictureMeta;

        public List<UserFrame> userFrameMeta;
        public List<Frame> frameMeta;

        public LimitedSale conditionalPackageProduct { get; set; }
        public UserMagicTower magicTower { get; set; }
        /// <summary>
        /// playMaps is a list, while playMap near the top holds a single PlayMap; nothing links the
        /// two.
        /// </summary>
        public List<PlayMap> playMaps { get; set; }
        public bool magicTowerAllClear { get; set; }
    }
}
