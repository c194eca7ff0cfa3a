/*
 * Holds game state shared across scenes on one scene MonoBehaviour, reached through the static
 * instance property. That property finds the object with FindObjectOfType, keeps it across scene
 * loads and seeds heart and spade defaults in the World scene. Most members are plain holders that
 * start null; only exploreInfo and products are created up front. Free-pass countdowns run as
 * coroutines started and stopped by method-name strings, so those strings must match the method
 * names. Opening the stage info layer may first refresh episode data from the server and route
 * through an episode entry or reward layer, with PlayerPrefs recording which normal episode
 * entries were already shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;
using UnityEngine.SceneManagement;
using Event = Zenletia.Model.Event;

namespace Zenletia.Support
{
    using Notice = Zenletia.Model.Notice;
    public class SharedData : MonoBehaviour
    {
        /// <summary>
        /// The instance getter forces isGameTestMode, isBattleTestMode and isGrandPrixTestMode to
        /// false when it first finds the object. isMapBalanceTestMode is not reset there and keeps
        /// whatever value it had.
        /// </summary>
        [HideInInspector]
        public bool isGameTestMode { get; set; }
        [HideInInspector]
        public bool isBattleTestMode { get; set; }
        [HideInInspector]
        public bool isGrandPrixTestMode { get; set; }
        [HideInInspector]
        public bool isMapBalanceTestMode { get; set; }

        [HideInInspector]
        public string currentSceneName { get; set; }
        [HideInInspector]
        public string nextSceneName { get; set; }
        [HideInInspector]
        public string gameKey { get; set; }
        [HideInInspector]
        public bool isEnableTimeBlock { get; set; }
        /// <summary>
        /// StageInfoLayer and OpenStageInfoLayer compare this against
        /// episodeInfo.nextNormalEpisodeStage and normalEpisode.startStageNum to decide on a
        /// refresh or an entry layer.
        /// </summary>
        [HideInInspector]
        public int stage { get; set; }
        [HideInInspector]
        public int stageBackup { get; set; }
        [HideInInspector]
        public bool isOpenNextStage { get; set; }
        [HideInInspector]
        public bool isPlayNextStage { get; set; }
        [HideInInspector]
        public bool isOpenGate { get; set; }
        [HideInInspector]
        public int goToCurrnentStage { get; set; }
        [HideInInspector]
        public bool isRetry { get; set; }
        /// <summary>
        /// Collections declared as auto-properties here have no initializer and start null. Readers
        /// must check for null before use, unlike products, which starts as an empty dictionary.
        /// </summary>
        [HideInInspector]
        public List<Product> inplayProducts { get; set; }
        [HideInInspector]
        public List<Product> timeExtendProducts { get; set; }
        [HideInInspector]
        public Dictionary<string, List<Product>> outplayProducts { get; set; }
        [HideInInspector]
        public List<Product> petProducts { get; set; }
        [HideInInspector]
        public Goods masterGift { get; set; }
        [HideInInspector]
        public StageReward stageArriveReward { get; set; }
        [HideInInspector]
        public StageSpecialGift specialGift { get; set; }
        [HideInInspector]
        public List<Event> events { get; set; }
        [HideInInspector]
        public List<Ranking> lastWeekStarRankgs { get; set; }

        [HideInInspector]
        public bool questWorldFirstCleared { get; set; }
        [HideInInspector]
        public List<GameResult.QuestWorldRewardResult> questWorldRewardResults { get; set; }
        [HideInInspector]
        public bool clearQuestWorld { get; set; }
        [HideInInspector]
        public int questWorldRemainSeconds { get; set; }
        [HideInInspector]
        public bool skipIntroAnimation { get; set; }
        [HideInInspector]
        public bool questWorldRun { get; set; }
        [HideInInspector]
        public string questWorldMapId { get; set; }
        [HideInInspector]
        public bool isShowSettingLayer { get; set; }
        [HideInInspector]
        public string assetBundleDownloadUrlBase { get; set; }
        [HideInInspector]
        public List<AssetBundleInfo> assetBundleInfos { get; set; }

        [HideInInspector]
        public List<LimitedSale> limitedSales { get; set; }
        [HideInInspector]
        public List<LimitedSale> specialSales { get; set; }
        [HideInInspector]
        public Dictionary<string, int> friendActiveStageNumDic { get; set; }

        [HideInInspector]
        public bool openNextStageInfoLayer { get; set; }

        [HideInInspector]
        public Goods randomBoxReward { get; set; }
        [HideInInspector]
        public BOX_TYPE randomBoxType { get; set; }

        [HideInInspector]
        public List<int> loadingTipList { get; set; }

        [HideInInspector]
        public bool isRequiredTutorialOpen { get; set; }
        /// <summary>
        /// A basicHeart below 1 makes the instance getter, when the active scene is named "World",
        /// set basicHeart 5, extendedHeart 7, basicSpade 5 and extendedSpade 7. In other scenes a
        /// zero stays zero.
        /// </summary>
        [HideInInspector]
        public int basicHeart { get; set; }
        [HideInInspector]
        public int extendedHeart { get; set; }
        [HideInInspector]
        public int basicSpade { get; set; }
        [HideInInspector]
        public int extendedSpade { get; set; }
        [HideInInspector]
        public bool todayFirstLogin { get; set; }

        // ランキング
        [HideInInspector]
        public bool displayLastWeekStarRanking { get; set; }

        // デバイスの地域情報(Iso例:"jp")
        [HideInInspector]
        public string deviceCountry { get; set; }

        // デバイスの日本語表示用の地域名
        [HideInInspector]
        public string deviceLanguage { get; set; }

        // ステージ特別クリアプレゼント
        [HideInInspector]
        public Dictionary<int, StageSpecialGift> stageSpecialGiftDic { get; set; }

        // GameServer Host設定
        [HideInInspector]
        public string gameServerHost { get; set; }

        // 購入情報登録のためにIAPException時に受け渡す用
        [HideInInspector]
        public Result resultAtPurchase { get; set; }

        // ボーナスステージ情報
        [HideInInspector]
        public BonusStage bonusStage { get; set; }

        // 戻るシーン遷移時に戻すシーン名
        [HideInInspector]
        public string beforeWorldSceneName { get; set; }

        // Login
        [HideInInspector]
        public Dictionary<string, AttendRewardItem> continuousLoginReward { get; set; }
        [HideInInspector]
        public Dictionary<string, AttendRewardItem> cumulativeLoginReward { get; set; }
        [HideInInspector]
        public Dictionary<string, NewUserAttendRewardItem> newUserCumulativeLoginReward { get; set; }

        // 起動時の準備
        [HideInInspector]
        public Action<Action> preloadApi { get; set; }

        [HideInInspector]
        public TutorialType tutorialType { get; set; }
        [HideInInspector]
        public bool tutorialReplay { get; set; }
        [HideInInspector]
        public Dictionary<int, TutorialType> tutorials { get; set; }

        /// <summary>
        /// Public fields like this one, unlike the auto-properties above, are serialized by Unity
        /// when their type allows it. HideInInspector only keeps them out of the Inspector.
        /// </summary>
        [HideInInspector]
        public string cdnTextInfoName;
        [HideInInspector]
        public List<Notice> bannerNotice;
        [HideInInspector]
        public bool isShowedBannerNotice;
        [HideInInspector]
        public List<Notice> fullNotice;
        [HideInInspector]
        public List<Notice> petNotice;
        [HideInInspector]
        public List<Notice> collaboNotice;
        [HideInInspector]
        public List<TutorialInfo> replayTutorials;

        // 新ステージ開放時に、そのワールドで遊んだことのないユーザー向け報酬
        [HideInInspector]
        public List<int> rewardExistWorlds {get; set; }

        [HideInInspector]
        public int lastPlayedStage { get; set; }
        [HideInInspector]
        public bool lastStageInWorld { get; set; }
        [HideInInspector]
        public List<string> friendsMids { get; set; }

        // エピソード要素
        [HideInInspector]
        public EpisodeINFO episodeInfo;

        [HideInInspector]
        public int lastStageNum { get; set; }

        // コラボイベント
        [HideInInspector]
        public bool collaboEventAvailable { get; set; }

        // サーバー時間
        [HideInInspector]
        public long currentMillis { get; set; }

        // スペシャルイベント
        [HideInInspector]
        public Event plus3SecEvent;
        [HideInInspector]
        public Event autoHintEvent;

        [HideInInspector]
        public bool isBlinkingSpeedEvent;
        [HideInInspector]
        public bool isBlinkingSpeedFreeEvent;

        [HideInInspector]
        public bool isShopPackageTag;
        [HideInInspector]
        public bool isShopNewTag;
        // トレジャーイベント(お宝ブロック)
        [HideInInspector]
        public Event treasureEvent { get; set; }

        [HideInInspector]
        public Dictionary<string, ItemAssetInfo> itemAssetInfos { get; set; }

        [HideInInspector]
        public MedalPointEvent medalPointEvent;
        [HideInInspector]
        public bool medalPointNew;

        [HideInInspector]
        public Model.MatchMode matchModeType;
        [HideInInspector]
        public bool isMatchWithFriend;
        [HideInInspector]
        public int matchModeMaxBlocks;
        [HideInInspector]
        public List<InfiniteMatch> blockGenerations;
        [HideInInspector]
        public List<MatchLastRanking> lastMatchTopRankings;
        [HideInInspector]
        public MatchLastMyRanking lastMatchRanking;
        [HideInInspector]
        public List<Goods> matchRankingCheckRewards;
        [HideInInspector]
        public List<MatchTeamRanking> lastMatchTeamTopRankings;
        [HideInInspector]
        public MatchTeamRanking lastMatchTeamRanking;
        [HideInInspector]
        public List<WorldNavigateInfo> worldNavigateInfos;
        [HideInInspector]
        public bool secondTimeExtendAvailable;
        [HideInInspector]
        public bool thirdTimeExtendAvailable;
        [HideInInspector]
        public TreasureBoxType ingameTreasureBoxType;
        [HideInInspector]
        public string lastObtainedTreasureID;
        [HideInInspector]
        public int difficultyRemovableBlocks;
        [HideInInspector]
        public int masterNpcRemovablePairs;
        [HideInInspector]
        public bool gameStart_EasyItemEquipped;
        [HideInInspector]
        public bool gameStart_Plus3SecItemEquipped;
        [HideInInspector]
        public bool gameStart_AutoHintItemEquipped;
        [HideInInspector]
        public bool gameStart_BlinkingSpeedEquipped;
        [HideInInspector]
        public BannedUser banUserInfo;
        [HideInInspector]
        public bool petSale;
        [HideInInspector]
        public bool costumeSale;
        [HideInInspector]
        public int giftShopRemainSec;
        [HideInInspector]
        public bool giftOnePlusOne;

        // アイテムイベント
        [HideInInspector]
        public Event ontimeEvent;
        [HideInInspector]
        public Event ontimeEvent2;
        [HideInInspector]
        public Event ontimeEvent4;
        [HideInInspector]
        public RewardGoods ontimeEvent4Reward;
        [HideInInspector]
        public Event dormantEvent;
        [HideInInspector]
        public Event luckyBagEvent;

        // 冒険状態、完了状態
        public ExploreInfo exploreInfo = new ExploreInfo();
        // 冒険完了
        public bool hasFinishedExplore;

        /// <summary>
        /// This is a count of seconds for the coroutine countdown, where -1 means no pass.
        /// SetTimer30MinFreePass starts a countdown for any value of 0 or more.
        /// </summary>
        [HideInInspector]
        public int plus3SecItem30MinFreePass;
        [HideInInspector]
        public int autoHintItem30MinFreePass;

        [HideInInspector]
        public HeartEvent heartFreeEvent;
        // パズル完了ハートプレゼント
        [HideInInspector]
        public HeartEvent firstClearRewardHeartEvent;
        [HideInInspector]
        public GameResult.StageClearReward stageClearReward;

        // レベルで選ばれたアイテムの表示状態
        [HideInInspector]
        public LevelItemDisplay levelItemDisplay;

        // パズル完了ハートプレゼント
        [HideInInspector]
        public bool firstClearRewardHeartEnable;

        // ミッションランキング
        [HideInInspector]
        public MissionRankingEvent missionRankingEvent;
        [HideInInspector]
        public UserRankReward missionRankingRankReward;
        [HideInInspector]
        public List<RankingMissionProgress> missionRankingMissions;
        [HideInInspector]
        public List<RankingMissionProgress> rankingMissionNotifications;
        [HideInInspector]
        public bool missionRankingNewAchieved;

        [HideInInspector]
        public Event gateOpenEvent;

        [HideInInspector]
        public PetProbabilityUpEvent petProbabilityUpEvent;
        [HideInInspector]
        public List<int> petProbabilityUpList;

        [HideInInspector]
        public Event premiumEvent;

        [HideInInspector]
        public Event costumeProbabilityUpEvent;
        [HideInInspector]
        public List<string> costumeProbabilityUpList;

        // グランプリ
        [HideInInspector]
        public bool clearGrandPrix;
        [HideInInspector]
        public GrandPrixInfo grandPrix;

        [HideInInspector]
        public UserGrandPrixRankReward userGrandPrixRankReward;
        [HideInInspector]
        public List<GrandPrixSingleRanking> grandPrixSingleRankings;
        [HideInInspector]
        public int grandPrixMySingleRanking;

        [HideInInspector]
        public GrandPrixRanking grandPrixMyRanking;
        [HideInInspector]
        public bool grandPrixFirstCleared;

        [HideInInspector]
        public bool masterHeartGift;
        [HideInInspector]
        public bool masterHeartPassGift;
        [HideInInspector]
        public Product hurdleItemProduct;
        [HideInInspector]
        public bool isGrandPrixJoined;

        [HideInInspector]
        public LimitedSale monthPackageSale;
        [HideInInspector]
        public BlockCollectionEvent blockCollectionEvent;
        [HideInInspector]
        public UserBlockCollection userBlockCollection;
        [HideInInspector]
        public Product specialDiamondDiscountProduct;

        [HideInInspector]
        public Product stageClearProduct;

        // ユーザー情報（少ない内容）
        [HideInInspector]
        public List<string> userMiniList;

        // フリーアイテム取得場所
        [HideInInspector]
        public GoodsType freeItemGoodsType;

        [HideInInspector]
        public bool isUseMissileItem;
        [HideInInspector]
        public bool isUseHintItem;
        [HideInInspector]
        public bool isUseShuffleItem;
        [HideInInspector]
        public bool isUseHammerItem;

        [HideInInspector]
        public bool isUseEasyModeItem;
        [HideInInspector]
        public bool isUsePlus3SecondsItem;
        [HideInInspector]
        public bool isUseAutoHintItem;

        [HideInInspector]
        public CheckAttendanceEvent checkAttendanceEvent;
        [HideInInspector]
        public List<UserCheckAttendanceReward> checkAttendanceEventRewardList;
        [HideInInspector]
        public RewardResult checkAttendanceEventReward;

        [HideInInspector]
        public UserComebackInfo userComebackInfo;

        /// <summary>
        /// This is the only dictionary created on construction, so it is never null unless
        /// reassigned. Unity does not serialize Dictionary, so its contents exist only at runtime.
        /// </summary>
        [HideInInspector]
        public Dictionary<string, Product> products = new Dictionary<string, Product>();

        /** シングルトンのインスタンス */
        static SharedData _instance = null;

        /// <summary>
        /// Finds the scene object on first access, resetting the screen-lock counters and test-mode
        /// flags once when it is found, and on every access marks it to survive scene loads.
        /// </summary>
        public static SharedData instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null. After the cached
                // object is destroyed, a later read searches again and runs the resets on any
                // SharedData it finds.
                if (_instance == null)
                {
                    // FindObjectOfType returns an active loaded object. If none exists yet, the
                    // cache stays null and the search repeats on the next read.
                    _instance = FindObjectOfType(typeof(SharedData)) as SharedData;
                    if (_instance != null)
                    {
                        // These resets run only when the object is first found, so values set
                        // through instance are kept across later reads.
                        _instance.screenLockPreventCount = 0;
                        _instance.revertSleepTimeoutToSystemSettingPending = false;
                        _instance.isGameTestMode = false;
                        _instance.isBattleTestMode = false;
                        _instance.isGrandPrixTestMode = false;
                    }
                }

                // Returning here means nothing is marked to survive scene loads and no defaults
                // are seeded, so callers must handle null.
                if (null == _instance)
                {
                    return null;
                }

                DontDestroyOnLoad(_instance);

                // This check runs on every read, not only the first. While the World scene is
                // active, any basicHeart value below 1 is pushed back to 5 and the other three
                // counts are reset with it. Example: basicHeart 0 read in World gives 5, 7, 5, 7.
                if (_instance != null && (_instance.basicHeart < 1))
                {
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("World"))
                    {
                        _instance.basicHeart = 5;
                        _instance.extendedHeart = 7;
                        _instance.basicSpade = 5;
                        _instance.extendedSpade = 7;
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Restarts both free-pass countdowns from their current values. The string form of
        /// StopCoroutine only stops coroutines started with the same string, which is why the
        /// starts below also use names.
        /// </summary>
        public void SetTimer30MinFreePass()
        {
            StopCoroutine("UpdatePlus3SecItem30MinFreePass");
            StopCoroutine("UpdateAutoHintItem30MinFreePass");

            // A value of 0 still starts a countdown; it ends one second later at -1.
            if (plus3SecItem30MinFreePass > -1)
            {
                StartCoroutine("UpdatePlus3SecItem30MinFreePass");
            }
            if (autoHintItem30MinFreePass > -1)
            {
                StartCoroutine("UpdateAutoHintItem30MinFreePass");
            }
        }

        public IEnumerator UpdatePlus3SecItem30MinFreePass()
        {
            // Decrements once per second of scaled game time (WaitForSeconds follows
            // Time.timeScale) and stops when the value reaches -1. For example, 2 becomes 1, 0,
            // then -1 after three seconds, so a value of N takes N+1 seconds.
            while (plus3SecItem30MinFreePass > -1)
            {
                yield return new WaitForSeconds(1f);
                plus3SecItem30MinFreePass--;
            }
        }

        public IEnumerator UpdateAutoHintItem30MinFreePass()
        {
            while (autoHintItem30MinFreePass > -1)
            {
                yield return new WaitForSeconds(1f);
                // This runs the same loop as the plus-3-second countdown, on its own counter.
                autoHintItem30MinFreePass--;
            }
        }

        /*
         * 高速化アイテム
         */

        // 高速化アイテム30分無料体験中のタイマーを開始する
        public void SetBlinkingItemTimer()
        {
            // Stopping first keeps a single countdown. The new one rereads LocalInfo's remaining
            // seconds, so calling again after that value changes restarts from the new value.
            StopCoroutine("UpdateBlinkingItemTimer");
            StartCoroutine("UpdateBlinkingItemTimer");
        }

        // 高速化アイテムを無料体験の残り時間がなくなるまでカウントダウンする　
        public IEnumerator UpdateBlinkingItemTimer()
        {
            // Zero or negative remaining time ends the coroutine without changing the value.
            if (LocalInfo.instance.User.blinkingSpeedFreePassRemainSec <= 0)
            {
                yield break;
            }

            float oneSecond = 1f;
            // The countdown runs on a local TimeSpan and writes it back as whole seconds after
            // each one-second wait. For example, 3 becomes 2, 1, 0 and then stops. Because each
            // tick overwrites LocalInfo's value, a change made elsewhere during the countdown is
            // replaced by the local count on the next tick.
            TimeSpan timeSpan = TimeSpan.FromSeconds(LocalInfo.instance.User.blinkingSpeedFreePassRemainSec);

            while (0 < timeSpan.TotalSeconds)
            {
                yield return new WaitForSeconds(oneSecond);
                timeSpan = timeSpan.Subtract(TimeSpan.FromSeconds(oneSecond));
                LocalInfo.instance.User.blinkingSpeedFreePassRemainSec = (long)timeSpan.TotalSeconds;
            }
        }

        public void OpenStageInfoLayer(STAGE_OPEN_TYPE openType, SceneManager.HidePrevLayerType stageInfoLayerHidePrevType)
        {
            // バックグランドで更新された可能性を考慮し、進行可能なStageがNextNormalEpisodeStageのnumと同じ場合通信更新する。
            if (instance.episodeInfo != null && instance.stage.Equals(instance.episodeInfo.nextNormalEpisodeStage))
            {
                // The layer opens only from the success callback, after the three refreshed fields
                // are copied into the existing episodeInfo. StageInfoLayer therefore decides its
                // flags from the server's current episode. Reads and writes go through instance
                // rather than this.
                ApiRequest.EpisodeNormal().Call((Zenletia.Model.Result result) =>
                {
                    instance.episodeInfo.normalEpisode = result.normalEpisode;
                    instance.episodeInfo.isEpisodeComplete = result.isEpisodeComplete;
                    instance.episodeInfo.nextNormalEpisodeStage = result.nextNormalEpisodeStage;

                    StageInfoLayer(openType, stageInfoLayerHidePrevType);
                },
                (ApiErrorType apiErrorType) =>
                {
                    // On an API error only a debug log is written and StageInfoLayer is not
                    // called, so no layer is opened by this request.
                    Logger.Debug(apiErrorType.ToString());
                });
            }
            else
            {
                StageInfoLayer(openType, stageInfoLayerHidePrevType);
            }
        }

        private void StageInfoLayer(STAGE_OPEN_TYPE openType, SceneManager.HidePrevLayerType stageInfoLayerHidePrevType)
        {
            // ノーマルエピソード：そのステージに入った時はEpisodeLayer表示
            //
            // コンプリート時はEpisodeRewardLayerを表示
            const String infoNormalKey = "normal_episode_id_number_{0}";
            bool flagNormal = false;

            bool flagComplete = false;

            // flagNormal needs an OPEN type and the current stage equal to the normal episode's
            // start stage. Otherwise flagComplete is set whenever a normal episode exists and
            // isEpisodeComplete is true, whatever the open type. For example, OPEN at start stage
            // 21 shows the entry layer even if the episode is complete. With normalEpisode null,
            // neither flag is set and only StageInfoLayer opens.
            if (instance.episodeInfo != null)
            {
                // 新規ステージに移動した場合のNormalエピソードエントリーチェック
                if (STAGE_OPEN_TYPE.OPEN.Equals(openType) && instance.episodeInfo.normalEpisode != null &&
                    instance.stage.Equals(instance.episodeInfo.normalEpisode.startStageNum))
                {
                    flagNormal = true;
                }
                else if (instance.episodeInfo.normalEpisode != null &&
                         instance.episodeInfo.isEpisodeComplete)
                {
                    flagComplete = true;
                }
            }

            // ステージじょうほならんを表示する
            System.Action forward = () =>
            {
                // Opens StageInfoLayer directly, hiding previous layers as the caller asked.
                SceneManager.instance.ShowLayer("StageInfoLayer", stageInfoLayerHidePrevType);
            };
            // フローにより、名前とレイヤーを渡して、Entry系Layerを起動
            System.Action<string> entryForward = (layerName) =>
            {
                // Opens the entry layer hiding one previous layer and passes false plus a callback
                // as arguments. StageInfoLayer itself opens only when the entry layer invokes that
                // callback.
                SceneManager.instance.ShowLayer(layerName, SceneManager.HidePrevLayerType.ONE, new object[] { false, new Action(() =>
                {
                    SceneManager.instance.ShowLayer("StageInfoLayer", stageInfoLayerHidePrevType);
                })});
            };

            // Normal画面入り口表示処理
            if (flagNormal == true)
            {
                // Key作成
                String k = String.Format(infoNormalKey, instance.episodeInfo.normalEpisode.num);
                // The key is per episode number; episode 3 gives "normal_episode_id_number_3".
                // Only the key's existence matters here, not the stored value.
                if (PlayerPrefs.HasKey(k))
                {
                    // 表示済=入り口表示なし
                    forward();
                }
                else
                {
                    // 未表示＝入り口表示対象
                    entryForward("EpisodeLayer");
                    // 表示済修正
                    PlayerPrefs.SetInt(k, instance.episodeInfo.normalEpisode.num);
                    // Saving right away persists the shown mark, so the entry layer appears at
                    // most once per episode number on this device unless PlayerPrefs is cleared.
                    PlayerPrefs.Save();
                }
            }
            // エピソードComplete片付け表示
            else if (flagComplete)
            {
                // No PlayerPrefs mark guards this branch, so EpisodeRewardLayer opens every time
                // while the episode stays complete and the OPEN-at-start-stage case does not
                // apply.
                entryForward("EpisodeRewardLayer");
            }
            else
            {
                forward();
            }
        }
        /// <summary>
        /// Stores the active scene's name in the singleton's beforeWorldSceneName.
        /// GetBeforeSceneName returns that field, which is null until it is set here or elsewhere.
        /// </summary>
        public void SetBeforeSceneName()
        {
            instance.beforeWorldSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        public string GetBeforeSceneName()
        {
            return instance.beforeWorldSceneName;
        }

        /// <summary>
        /// This and the members below are plain holders with no initializer. Because the object
        /// survives scene loads, their values persist across scenes until something assigns them.
        /// </summary>
        [HideInInspector]
        public ComebackRequest comebackRequest { get; set; }
        [HideInInspector]
        public bool friendsInviteEvent { get; set; }
        [HideInInspector]
        public Dictionary<string, string> bossStages { get; set; }
        [HideInInspector]
        public bool bossStageFirstCleared { get; set; }
        [HideInInspector]
        public bool isFirstTryCurrentBossStage { get; set; }

        [HideInInspector]
        public bool exposeFeedBlock;

        [HideInInspector]
        public LineStickerEvent lineStickerEvent { get; set; }

        [HideInInspector]
        public UserMagicTower magicTower { get; set; }
        [HideInInspector]
        public bool magicTowerAllClear { get; set; }
        [HideInInspector]
        public List<PlayMap> playMaps { get; set; }
        // 次に挑むステージ開放
        [HideInInspector]
        public bool isMagicTowerNextStageOpen { get; set; }
        [HideInInspector]
        public bool isMagicTowerNextAreaOpen { get; set; }
        // 1区画クリア報酬受取
        [HideInInspector]
        public bool isMagicTowerAreaRewardReceived { get; set; }
        // ファイナル報酬受取
        [HideInInspector]
        public bool isMagicTowerFinalRewardReceived { get; set; }
        // マジック塔クリア情報
        [HideInInspector]
        public bool isMagicTowerAlreadyCleared { get; set; }

        [HideInInspector]
        public List<QuestWorld.CommonRewardView> magicTowerArenaRewards { get; set; }
        [HideInInspector]
        public List<QuestWorld.CommonRewardView> magicTowerFinalRewards { get; set; }

        #region ScreenLockPrevention

        /// <summary>
        /// 現在 Screen.sleepTimeout を SleepTimeout.NeverSleep に変えている回数
        /// </summary>
        [HideInInspector]
        public int screenLockPreventCount { get; set; }

        /// <summary>
        /// SleepTimeout.NeverSleep に変えた Screen.sleepTimeout を
        /// システム設定することが必要かどうか
        /// （値に SleepTimeout.SystemSetting を渡せるのが Unity5.6 以降のため、暫定対応）
        /// </summary>
        [HideInInspector]
        public bool revertSleepTimeoutToSystemSettingPending { get; set; }

        #endregion ScreenLockPrevention

        #region マッチング

        /// <summary>
        /// Nothing in this class reads or resets the matching state below. For example, rematchKey
        /// and matchMode keep their last values across scene loads until other code clears them.
        /// </summary>
        [HideInInspector]
        public bool movedFromWorldToBattle { get; set; }
        // 対戦相手のキー
        [HideInInspector]
        public string rematchKey { get; set; }
        // マッチング中かどうかのフラグ
        [HideInInspector]
        public bool matchMode { get; set; }
        // もう一回戦う（新規で挑戦の場合false、もう一度戦うの場合true）
        [HideInInspector]
        public bool isPlayAgainANewMatch { get; set; }
        // 対戦の人数
        [HideInInspector]
        public int matchNumUser { get; set; }
        // 対戦のランクタイプ
        [HideInInspector]
        public MatchDifficulty matchDifficulty { get; set; }
        [HideInInspector]
        public bool isBattlePetShop { get; set; }

        [HideInInspector]
        public List<Goods> inviteFriendsForBattleRewards { get; set; }
        #endregion

        [HideInInspector]
        public LimitedSale conditionalPackageProduct;
    }
}
