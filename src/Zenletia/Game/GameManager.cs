/*
 * Sets up and runs one in-game board session as a Unity component. Awake adds the logic, grid and
 * time components to its own GameObject, plus the boss, battle or grand prix managers for the
 * matching mode, hands them to BoardController, then finds the header, footer, item and effect
 * objects by scene path. Start records a millisecond start time, runs Initialize, and launches the
 * start coroutine for the mode. SetGame is the shared build sequence used by every start path and
 * by ResetStage when moving to the next map. Update polls mouse and first-touch input each frame
 * and presses or releases the touched block through Block.OnPress.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;
using static Zenletia.Game.InfiniteBlocks;


namespace Zenletia.Game
{
    public partial class GameManager : MonoBehaviour, IGameManagerHelper
    {
        #region Event
        public event OnRemoveBlocks onRemoveBlocks;
        #endregion Event
        
        /// <summary>
        /// Four footer item slots filled by SetRefObject from Footer/&lt;type&gt;/Item1..Item4. The
        /// collider, label, icon and Free sprite arrays below are parallel, so index i always
        /// refers to the same slot.
        /// </summary>
        private GameObject[] userItems = new GameObject[4];
        private BoxCollider[] userItemCollider = new BoxCollider[4];
        private UILabel[] userItemLabel = new UILabel[4];
        private UISprite[] userItemIcon = new UISprite[4];
        private UISprite[] userItemFree = new UISprite[4];
        /// <summary>
        /// Filled in SetRefObject in fixed order: 0 Ready, 1 Go, 2 TimeOver, 3 Countdown, 4 Clear.
        /// hurryUp holds Bottom, Left, Right, Top. sideEffect holds the Star1 objects for those
        /// four sides at 0-3 and the Star2 objects in the same side order at 4-7.
        /// </summary>
        GameObject[] gameText = new GameObject[5];
        GameObject[] hurryUp = new GameObject[4];
        GameObject[] sideEffect = new GameObject[8];

        // for get reference
        GameLogic logicManager;
        /// <summary>
        /// logicManager, gridItem and timeManager are added in every mode. The manager fields that
        /// follow stay null unless Awake detects their mode.
        /// </summary>
        GridItem gridItem;
        TimeManager timeManager;
        BattleGameManager battleManager;
        BossGameManager bossGameManager;
        BossTimeManager bossTimeManager;
        GrandPrixGameManager grandPrixGameManager;
        GrandPrixTimeManager grandPrixTimeManager;
        GameObject blockGrid;
        GameObject floors;
        GameObject specialBlocks;
        GameObject header;
        GameObject footer;
        GameObject background;
        GameObject screenCamera;
        GameObject doorLayer;
        GameObject comboPrefab;
        GameObject gameTextRoot;
        GameObject borderObstacle;
        ResultAnimation resultAnimation;
        UILabel remainBlockLabel;
        GameObject remainBlockGO;
        UILabel removableBlockLabel;
        GameObject missionBlockGO;
        /// <summary>
        /// Assigned only in the Normal branch of SetRefObject, so it is null in battle, boss and
        /// grand prix games, and so is plusTime.
        /// </summary>
        FreezedClock freezedClock;
        GameObject blindItem;
        GameObject blockPlusItem;
        // for score
        [HideInInspector]
        public int missionComboCount;
        [HideInInspector]
        public int removedBlockCount;
        private int generatedBlockPairCount;
        [HideInInspector]
        public bool isCleared;
        // for result window
        [HideInInspector]
        public int removedExpBlockCount;
        [HideInInspector]
        public int removedTreasureExpBlockCount;
        [HideInInspector]
        public int clearSpadeBlockCount;
        [HideInInspector]
        public int clearHeartBlockCount;
        [HideInInspector]
        public int clearSpinSpadeBlockCount;
        [HideInInspector]
        public int clearSpinHeartBlockCount;
        [HideInInspector]
        public int clearGoldbarBlockCount;
        [HideInInspector]
        public List<string> usedItems = new List<string>();

        // for select block
        [HideInInspector]
        public List<GameObject> selectedBlockList = new List<GameObject>();
        GameObject pressedBlock;
        private List<GameObject> selectedQuestionBlock = new List<GameObject>();
        GameObject selectedBonusBlock;
        GameObject selectedItemBlock;
        GameObject selectedBombBlock;
        GameObject selectedDestinyBlock;
        GameObject selectedTreasureBlock;
        bool isRemovable;
        Block selectedNotMatchedBlock;
        bool isFreeShuffle;
        // for hint
        bool isFreeHammer;
        // for info window
        int remainBlock;
        // for info window
        int removableBlock;
        // for combo
        int combo;
        /// <summary>
        /// ResetPetSkill puts comboTime back to 1.5 on every stage reset, so any change to it lasts
        /// only until the next ResetStage.
        /// </summary>
        private int MAX_COMBO = 10;
        private float comboTime = 1.5f;
        // for fever mode
        private bool IsFeverMode => feverMode != null && feverMode.IsFeverMode;
        // for time
        private float freeHintTime = 10f;
        private float removeBlockTime;
        // for item count
        int hintItemCount;
        int shuffleItemCount;
        int hammerItemCount;
        int blindItemCount;
        int blockPlusItemCount;
        int missileItemCount;
        // for item effect
        bool isShowHintItemEffect;
        bool isShowShuffleItemEffect;
        bool isShowHammerItemEffect;
        // for item object pool
        GameObject[] blockScale;
        GameObject[] blockBorder;
        GameObject[] blockDestroy;
        GameObject[] blockBonus;
        GameObject[] blockItem;
        GameObject[] blockBomb;
        GameObject[] blockDestiny;
        GameObject[] blockTreasure;
        BlockMole[] blockMole;
        GameObject[] blockPet;
        GameObject[] blockNpc;
        GameObject[] blockNpcMover1;
        GameObject[] blockNpcMover2;
        GameObject[] blockNpcDust1;
        GameObject[] blockNpcDust2;
        GameObject[] blockNpcDestroy;
        GameObject[] bonusEffect;
        GameObject[] blockMedal;
        GameObject[] blockFirecracker;
        int blockScaleIndex;
        int blockBorderIndex;
        int blockDestroyIndex;
        int blockDestroyDefault = 8;
        int blockDestroyMax;
        int blockBonusIndex;
        int blockBonusMax;
        int blockItemIndex;
        int blockItemMax;
        int blockBombIndex;
        int blockBombMax;
        int blockDestinyMax;
        int blockDestinyIndex;
        int blockTreasureMax;
        int blockTreasureIndex;
        int blockMoleMax;
        int blockMoleIndex;
        int blockMedalIndex;
        int blockFirecrackerIndex;
        int bonusEffectIndex;
        GameObject originblockScale;
        // for mode
        bool isShuffleMode;
        bool isHammerMode;
        bool isHurryUpMode;
        bool isBlockSpaceWarning;
        float extendTimeByTimeBlock;
        float extendTimeByTreasure;
        // for item boost
        bool hasFreeHint;
        bool hasFreeDestroyBlock;
        bool reUseHint;
        bool reUseHammer;
        // for not-matched blocks
        GameObject[] notMatchedBlock;
        Vector3[] notMatchedBlockPos;
        TweenPosition[] notMatchedBlockTp;
        // for net worth block
        bool isBugFixForReady;

        // for touch
        List<GameObject> blinkBlockList = new List<GameObject>();
        GameObject touchBlock;
        GameObject selectedTouchBlock;
        /// <summary>
        /// New presses in TouchUpdate need both flags. Button touch starts false and block touch
        /// starts true, so no block can be pressed until button touch is switched on.
        /// </summary>
        bool isAvailableButtonTouch;
        bool isAvailableBlockTouch = true;
        bool isPressed;

        // for get map info
        List<int[]> npcBlockList = new List<int[]>();
        List<int[]> prevNpcBlock = new List<int[]>();
        List<int[]> nextNpcBlock = new List<int[]>();
        List<Vector3> prevBlockPos = new List<Vector3>();
        List<Vector3> nextBlockPos = new List<Vector3>();

        // for mission
        int missionCombo = 5;
        Dictionary<RankingMissionType, int> missionRankingMissions = new Dictionary<RankingMissionType, int>();
        RankingMissionType rankingMissionComboType;
        int rankingMissionCombo;
        RankingMissionType rankingMissionColorType;
        int rankingMissionColor;

        // for destiny block
        private Dictionary<int, BlockDestiny.BlockType> destinyBlockType = new Dictionary<int, BlockDestiny.BlockType>();

        // for item count
        private int usedHintItemCount;
        private int usedShuffleItemCount;
        private int usedHammerItemCount;
        private int usedBlindItemCount;
        private int usedPlusBlockItemCount;
        private int usedMissileItemCount;

        // for bomb block
        int showBombCount;
        GameObject showBombBlock;
        GameObject bombEffect;

        GameObject pause;
        private float blinkBlockBoost = 1f;

        // 펫 스킬
        private int destroyBlockByPetRatio;
        private bool isDestroyByPetMode;
        private bool isDestroyHintBlock;
        private bool isDestroyHammerBlock;
        private bool isMaxComboByHammer;
        private List<int[]> bombBlockList = new List<int[]>();

        // for map lock
        private bool isPressedItemsOrPause;
        private bool IsMapLocked;

        // for blink block boost
        bool blinkBlockBoostEnabled;

        // for battle
        GameObject[] pvpBombEffect = new GameObject[8];
        IngameItemButton buttonMissile;
        [HideInInspector]
        public PlusTime plusTime;
        [HideInInspector]
        public long startTime;
        private float adjustPauseTime;
        [HideInInspector]
        public int usedMissile;

        // for change stage
        GameObject changeStageAnim;

        [HideInInspector]
        public bool isUsedFreeItem;

        // for time
        private DateTime timeBeforePause = DateTime.MinValue;
        [HideInInspector]
        public int pauseLimitCount = 3;

        // for mission block
        GameObject[] missionBlockItemClone;
        UILabel[] missionBlockCountText;

        // for phase
        GameObject[] missionBlockSpine;
        GameObject phase11;
        GameObject phase12;
        GameObject phase13;
#region FEVER BLOCK 개선
        GameObject highlightRemovableBlock;
#endregion

        // for warning
        private FeverMode feverMode;
        private FeverModeUi feverModeUi;
        //for Highlights
        private GameObject[] highlightItems = new GameObject[4];
        bool _isShaking;

        /// <summary>
        /// Input is polled every frame rather than through collider events, so all press and
        /// release handling goes through TouchUpdate.
        /// </summary>
        private void Update()
        {
            TouchUpdate();
        }
        
        /// <summary>
        /// The checks form one else-if chain: mouse down, then mouse up, then the first touch. The
        /// touch branch runs only in frames where neither mouse condition holds. A new press needs
        /// both availability flags, but a release does not, so a block pressed before touch was
        /// disabled still gets released.
        /// </summary>
        private void TouchUpdate()
        {
            if (Input.GetMouseButtonDown(0) && isAvailableButtonTouch && isAvailableBlockTouch)
            {
                // for Recommend BlockS
                RecommendIfNoAction();
                // for Touch
                touchBlock = null;
                // Both references are cleared before the lookup so that a miss leaves touchBlock
                // null. That null later stops the release branch from calling OnPress on a block
                // from an earlier press.
                selectedTouchBlock = null;

                if (selectedBlockList.Count > 0)
                {
                    // The most recently selected block, the last item in selectedBlockList, is
                    // passed to the lookup as context. It stays null when nothing is selected.
                    selectedTouchBlock = selectedBlockList[selectedBlockList.Count - 1];
                }
                // The lookup gets the screen position, the last selection, and the hammer and
                // manual hint mode flags. A null result means the press hit no block, and nothing
                // is pressed.
                touchBlock = logicManager.GetTouchBlock(Input.mousePosition, selectedTouchBlock, isHammerMode, ManualHint.instance.isHintMode);
                    
                if (touchBlock != null)
                {
                    // isPressed is set only together with a non-null touchBlock. It gates the
                    // mouse-up branch, so each OnPress(true) is paired with at most one
                    // OnPress(false).
                    isPressed = true;
                    touchBlock.GetComponent<Block>().OnPress(true);
                }
            }
            else if (Input.GetMouseButtonUp(0) && isPressed)
            {
                // The release clears isPressed before notifying the block, so a second button-up
                // event cannot release the same block twice.
                if (touchBlock != null)
                {
                    isPressed = false;
                    touchBlock.GetComponent<Block>().OnPress(false);
                }
            }
            else if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began && isAvailableButtonTouch && isAvailableBlockTouch)
                {
                    // for Recommend BlockS
                    RecommendIfNoAction();
                    // for Touch
                    touchBlock = null;
                    selectedTouchBlock = null;
                    if (selectedBlockList.Count > 0)
                    {
                        selectedTouchBlock = selectedBlockList[selectedBlockList.Count - 1];
                    }
                    // Touch positions are two-dimensional, so they are widened to a Vector3 with z
                    // = 0, the same shape as Input.mousePosition in the mouse branch.
                    touchBlock = logicManager.GetTouchBlock(new Vector3(touch.position.x, touch.position.y, 0), selectedTouchBlock, isHammerMode, ManualHint.instance.isHintMode);
                    if (touchBlock != null)
                    {
                        isPressed = true;
                        touchBlock.GetComponent<Block>().OnPress(true);
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    // Canceled is treated like Ended. A touch the system interrupts still releases
                    // the block instead of leaving it pressed.
                    if (isPressed && touchBlock != null)
                    {
                        isPressed = false;
                        touchBlock.GetComponent<Block>().OnPress(false);
                    }
                }
            }
        }

        /// <summary>
        /// Exactly one mode branch can add its managers, checked in the order boss, battle, grand
        /// prix. The references passed to BoardController for modes that are not active are null.
        /// The test component is attached first, when any test flag is set, so it exists before the
        /// managers are created.
        /// </summary>
        void Awake()
        {
            if (SharedData.instance.isGameTestMode || SharedData.instance.isBattleTestMode || SharedData.instance.isGrandPrixTestMode || SharedData.instance.isMapBalanceTestMode)
            {
                var test = gameObject.AddComponent<TestCode>();
                test.Init();
            }
            AirArmorManager.instance.Check();
            AirArmorManager.instance.Popup();

            ClientEvents.GameStart();

            logicManager = gameObject.AddComponent<GameLogic>();
            gridItem = gameObject.AddComponent<GridItem>();
            timeManager = gameObject.AddComponent<TimeManager>();
            if (ZenleTiaUtils.IsBossIngame())
            {
                bossGameManager = gameObject.AddComponent<BossGameManager>();
                bossTimeManager = gameObject.AddComponent<BossTimeManager>();
            }
            else if (ZenleTiaUtils.IsBattleIngame())
            {
                battleManager = gameObject.AddComponent<BattleGameManager>();
            }
            else if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                grandPrixGameManager = gameObject.AddComponent<GrandPrixGameManager>();
                grandPrixTimeManager = gameObject.AddComponent<GrandPrixTimeManager>();
            }

            BoardController.instance.Initialize(this, logicManager, gridItem, timeManager, bossGameManager, bossTimeManager, grandPrixTimeManager);

            // In map balance test mode the scene lookups are skipped. Start also exits at once in
            // that mode, so Initialize never runs against the missing references.
            if (SharedData.instance.isMapBalanceTestMode)
                return;

            SetRefObject();
        }

        /// <summary>
        /// Start runs as a coroutine only so it can yield break. The mode coroutines are started
        /// without being awaited, so Start finishes while board setup continues.
        /// </summary>
        IEnumerator Start()
        {
            if (SharedData.instance.isMapBalanceTestMode)
            {
                yield break;
            }
            // baseDate is the Unix epoch and UtcNow is in UTC, so the tick difference divided by
            // TicksPerMillisecond (10,000) gives Unix time in milliseconds. For example,
            // 10,000,000 ticks after the epoch gives 1000.
            DateTime baseDate = new DateTime(1970, 1, 1);

            startTime = (DateTime.UtcNow.Ticks - baseDate.Ticks) / TimeSpan.TicksPerMillisecond;

            Initialize();

            // Battle starts its own coroutine and the remaining non-boss modes use StartGame. Boss
            // mode starts nothing here; the public StartGameForBoss is its entry for running
            // SetGame.
            if (ZenleTiaUtils.IsBattleIngame())
            {
                StartCoroutine(StartGameForBattle());
            }
            else if (ZenleTiaUtils.IsBossIngame())
            {
                yield break;
            }
            else
            {
                StartCoroutine(StartGame());
            }
            yield break;
        }

        /// <summary>
        /// This must run after SetRefObject, because ShowRefObject, SetPhase and the missile
        /// controller use the header, footer, missionBlockGO and buttonMissile found there. The
        /// singleton controllers are initialised before touch is disabled and the UI, item counts,
        /// phase display and ranking missions are set.
        /// </summary>
        void Initialize()
        {
            gridItem.Initialize();
            AutoHint.instance.Initialize(hasFreeHint, freeHintTime);
            ManualHint.instance.Initialize();
            // Easy mode effects are parented under the Layers child of this object's parent, the
            // same layer root that SetTutorial uses.
            EasyModeEffectController.Prepare(transform.parent.Find("Layers").gameObject);
            MagicMissileController.instance.Initialize(buttonMissile);
            FirecrackerController.instance.Initialize();
            BlockGearController.instance.Initialize();
            BlockJellyController.instance.Initialize();
            BlockCollectionController.instance.Initialize();
            BlockMissoinController.instance.Initiliaze();
            BlockExclamationMarkController.instance.Initialize();
            BlockSpinStopController.instance.Initialize();
            BlockSpiritFeedController.instance.Initialize();

            DisableTouch();
            ShowRefObject();
            SetItemCount();
            SetSpecialStage();
            SetPhase();
            SetChangeStageAnimation();
            CreateTreasureChest();
            InitMisionRankingMissions();
        }

        /// <summary>
        /// Each yield waits for the previous step. Logic is set up with the pet info before block
        /// objects are created, and those exist before the map is laid out. Item status, NPC
        /// blocks, mission blocks and fever mode are configured synchronously only after the map is
        /// ready.
        /// </summary>
        IEnumerator SetGame()
        {
            yield return StartCoroutine(logicManager.Init(GetPetInfo()));
            yield return StartCoroutine(SetBlockObject());
            yield return StartCoroutine(SetMap());
            CheckItemStatus();
            SetNpcBlock();
            SetMissionBlock();
#region FEVER BLOCK 개선
            InitializeFeverMode();
#endregion
        }

        /// <summary>
        /// The callbacks chain the start: the tutorial, if any, then the easy mode effect, then
        /// Ready. Ready therefore runs only after both have finished.
        /// </summary>
        IEnumerator StartGame()
        {
            yield return StartCoroutine(SetGame());
            yield return StartCoroutine(BlockCollectionController.instance.ShowStartAnimation());
            SetTutorial(() =>
            {
                EasyModeEffectController.Play(() =>
                {
                    Ready();
                });
            });
        }

        /// <summary>
        /// Waits one frame at a time until the battle manager reports that the match has started,
        /// then builds the board. It signals SetMatchServerStartd before the start animation. In
        /// battle test mode the pet info is played and Ready is called locally; otherwise the
        /// battle manager's StartGame takes over.
        /// </summary>
        IEnumerator StartGameForBattle()
        {
            battleManager.Init();
            while (!battleManager.GetIsStarted())
            {
                yield return null;
            }
            yield return StartCoroutine(SetGame());
            battleManager.SetMatchServerStartd();
            yield return StartCoroutine(BlockCollectionController.instance.ShowStartAnimation());
            if (SharedData.instance.isBattleTestMode)
            {
                StartCoroutine(ShowPetInfo(() =>
                {
                    Ready();
                }));
            }
            else
            {
                battleManager.StartGame();
            }
        }

        public IEnumerator StartGameForBoss()
        {
            yield return StartCoroutine(SetGame());
        }

        /// <summary>
        /// SetNextMap runs first so that the later SetGame builds the next map rather than the
        /// current one. Old block objects are removed and the floor is reset before SetGame creates
        /// new ones. The status and block animation are then set on the new board.
        /// </summary>
        public IEnumerator ResetStage()
        {
            MapData.instance.SetNextMap();

            yield return new WaitForSeconds(1f);

            logicManager.Reset();

            ResetStageData();

            yield return StartCoroutine(RemoveBlockObject());

            yield return StartCoroutine(ResetFloor());

            yield return StartCoroutine(SetGame());

            SetGameStatus();

            StartBlockAnimation();

            if (ZenleTiaUtils.IsBattleIngame())
            {
                // A local copy fetched with GetComponent shadows the field. It is the same
                // BattleGameManager that Awake added in battle mode.
                BattleGameManager battleManager = GetComponent<BattleGameManager>();
                battleManager.CreateNinja();
            }
        }

        /// <summary>
        /// Clears the per-stage selection, pet skill, blinking block and mission state. The
        /// mission, exclamation mark and spin stop controllers are cleared here, but Initialize is
        /// not called on them again.
        /// </summary>
        private void ResetStageData()
        {
            ClearSelectedBlockStack();
            ResetPetSkill();
            ResetBlinkBlock(false);
            ClearMissionBlock();
            BlockMissoinController.instance.Clear();
            BlockExclamationMarkController.instance.Clear();
            BlockSpinStopController.instance.Clear();
        }

        private void ResetPetSkill()
        {
            comboTime = 1.5f;
        }

        /// <summary>
        /// Lights the next segment of the phase gauge. The child index is currentPhase + 1. For a
        /// two-phase map at phase 0, this activates phase12/Phase1 and sets the sprite of
        /// phase12/Flags/Flag1. Phase counts other than 2 or 3 change nothing, and phase11 is never
        /// touched here.
        /// </summary>
        private void SetNextPhase()
        {
            if(ZenleTiaUtils.IsAvailableMultiPhaseIngame())
            {
                int currentPhase = MapData.instance.currentPhase + 1;
                if(MapData.instance.GetPhaseCount() == 2)
                {
                    Transform phase = phase12.transform.Find("Phase" + currentPhase);
                    if(phase != null)
                        phase.gameObject.SetActive(true);

                    UISprite sprite = phase12.transform.Find("Flags/Flag" + currentPhase).GetComponent<UISprite>();
                    if(sprite != null)
                        sprite.spriteName = "ingame_continue_gauge_flag2";
                }
                else if(MapData.instance.GetPhaseCount() == 3)
                {
                    Transform phase = phase13.transform.Find("Phase" + currentPhase);
                    if (phase != null)
                        phase.gameObject.SetActive(true);

                    UISprite sprite = phase13.transform.Find("Flags/Flag" + currentPhase).GetComponent<UISprite>();
                    if(sprite != null)
                        sprite.spriteName = "ingame_continue_gauge_flag2";
                }
            }
        }
        /// <summary>
        /// Touch is disabled and the timer is put in transition for the whole animation. Play and
        /// touch resume only after ShowChangeStage completes. AdjustComboTime runs between them,
        /// before the player can act again.
        /// </summary>
        public IEnumerator ChangeStageAnimation()
        {
            DisableTouch();
            timeManager.SetTransition();

            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(changeStageAnim.GetComponent<ChangeStageAnimation>().ShowChangeStage());
            
            timeManager.SetPlay();
            AdjustComboTime();
            EnableTouch();
        }

        /// <summary>
        /// Every branch calls action exactly once. It runs immediately unless the current stage
        /// maps to an in-game tutorial that has not been shown. In that case the TutorialLayer is
        /// loaded from the ingame bundle under Layers, and the tutorial is marked as shown before
        /// action runs, so it appears only once.
        /// </summary>
        private void SetTutorial(Action action)
        {
            if (SharedData.instance.tutorials != null && SharedData.instance.tutorials.ContainsKey(SharedData.instance.stage))
            {
                TutorialType tutorialType = SharedData.instance.tutorials[SharedData.instance.stage];
                if (ZenleTiaUtils.IsIngameTutorial(tutorialType))
                {
                    if (!ZenleTiaUtils.IsShowedTutorial(tutorialType))
                    {
                        GameObject tutorialLayerPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TutorialLayer", true);
                        TutorialLayer tutorial = NGUITools.AddChild(transform.parent.Find("Layers").gameObject, tutorialLayerPrefab).GetComponent<TutorialLayer>();
                        tutorial.ShowTutorial(tutorialType, () =>
                        {
                            ZenleTiaUtils.SetShowedTutorial(tutorialType);
                            action();
                        });
                    }
                    else
                    {
                        action();
                    }

                }
                else
                {
                    action();
                }
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Pet2 is hidden while the information animation plays, and the instance is destroyed
        /// before Pet2 is shown again. If the prefab has no IngamePetInformation component, the
        /// animation is skipped and action still runs. A null action is allowed.
        /// </summary>
        public IEnumerator ShowPetInfo(Action action)
        {
            GameObject pet2 = footer.transform.Find("Pet2").gameObject;
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "PetInformation", true);
            IngamePetInformation petInfo = NGUITools.AddChild(footer, prefab).GetComponent<IngamePetInformation>();
            if (petInfo != null)
            {
                pet2.SetActive(false);
                yield return StartCoroutine(petInfo.PlayPetInformation());
                Destroy(petInfo.gameObject);
                pet2.SetActive(true);
            }

            if (action != null)
            {
                action();
            }
        }

        private void SetRefObject()
        {
            // type selects the Header/<type> and Footer/<type> subtrees for every later lookup:
            // Battle, Boss, GrandPrix or Normal.
            string type = string.Empty;

            if (ZenleTiaUtils.IsBattleIngame())
            {
                type = "Battle";

                // Battle and boss both fill the eight Bomb1..Bomb8 effects. Only battle looks up
                // the Blind and BlockPlus items, so those stay null in every other mode.
                for (int i = 0; i < pvpBombEffect.Length; i++)
                {
                    pvpBombEffect[i] = SceneManager.instance.FindGameObject("Effect/PvpBomb/Bomb" + (i + 1));
                }

                blindItem = SceneManager.instance.FindGameObject("Footer/Battle/Blind");
                blockPlusItem = SceneManager.instance.FindGameObject("Footer/Battle/BlockPlus");
            }
            else if (ZenleTiaUtils.IsBossIngame())
            {
                type = "Boss";
                for (int i = 0; i < pvpBombEffect.Length; i++)
                {
                    pvpBombEffect[i] = SceneManager.instance.FindGameObject("Effect/PvpBomb/Bomb" + (i + 1));
                }
            }
            else if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                type = "GrandPrix";
            }
            else
            {
                type = "Normal";
                freezedClock = SceneManager.instance.FindGameObject("Header/" + type + "/FreezedClock").GetComponent<FreezedClock>();
                plusTime = SceneManager.instance.FindGameObject("Header/" + type + "/PlusTime").GetComponent<PlusTime>();
            }

            header = SceneManager.instance.FindGameObject("Header/" + type);
            footer = SceneManager.instance.FindGameObject("Footer/" + type);
            pause = SceneManager.instance.FindGameObject("Header/" + type + "/Pause");
            remainBlockLabel = SceneManager.instance.FindGameObject("Header/" + type + "/RemainBlock/Text").GetComponent<UILabel>();
            removableBlockLabel = SceneManager.instance.FindGameObject("Header/" + type + "/RemovableBlock/Text").GetComponent<UILabel>();
            remainBlockGO = SceneManager.instance.FindGameObject("Header/" + type + "/RemainBlock").gameObject;
            missionBlockGO = SceneManager.instance.FindGameObject("Header/" + type + "/MissionBlock").gameObject;
            // The fourth footer slot is also kept as the missile button and initialised with the
            // missile goods type. Initialize later passes it to MagicMissileController.
            buttonMissile = SceneManager.instance.FindGameObject("Footer/" + type + "/Item4").GetComponent<IngameItemButton>();
            buttonMissile.Initialize(GoodsType.MISSILE_ITEM);
            for (int i = 0; i < userItems.Length; i++)
            {
                userItems[i] = SceneManager.instance.FindGameObject("Footer/" + type + "/Item" + (i + 1));
            }
            blockGrid = SceneManager.instance.FindGameObject("BlockGrid");
            floors = SceneManager.instance.FindGameObject("BlockGrid/Floor1");
            specialBlocks = SceneManager.instance.FindGameObject("BlockGrid/SpecialBlocks");
            background = SceneManager.instance.FindGameObject("Background");
            screenCamera = SceneManager.instance.FindGameObject("Camera");
            doorLayer = SceneManager.instance.FindGameObject("Layers/DoorLayer");
            comboPrefab = SceneManager.instance.FindGameObject("Effect/Combo");
            gameTextRoot = SceneManager.instance.FindGameObject("Text");
            bombEffect = SceneManager.instance.FindGameObject("Effect/Bomb");

            // Grand prix uses its own border obstacle; every other mode shares Obstacle/Normal.
            if (ZenleTiaUtils.IsGrandPrixIngame())
            {
                borderObstacle = SceneManager.instance.FindGameObject("Obstacle/GrandPrix");
            }
            else
            {
                borderObstacle = SceneManager.instance.FindGameObject("Obstacle/Normal");
            }

            resultAnimation = SceneManager.instance.FindGameObject("ResultAnimation").GetComponent<ResultAnimation>();
            gameText[0] = SceneManager.instance.FindGameObject("Text/Ready");
            gameText[1] = SceneManager.instance.FindGameObject("Text/Go");
            gameText[2] = SceneManager.instance.FindGameObject("Text/TimeOver");
            gameText[3] = SceneManager.instance.FindGameObject("Text/Countdown");
            gameText[4] = SceneManager.instance.FindGameObject("Text/Clear");
            hurryUp[0] = SceneManager.instance.FindGameObject("Effect/HurryUp/Bottom");
            hurryUp[1] = SceneManager.instance.FindGameObject("Effect/HurryUp/Left");
            hurryUp[2] = SceneManager.instance.FindGameObject("Effect/HurryUp/Right");
            hurryUp[3] = SceneManager.instance.FindGameObject("Effect/HurryUp/Top");
            sideEffect[0] = SceneManager.instance.FindGameObject("Effect/SideEffect/Bottom/Star1");
            sideEffect[1] = SceneManager.instance.FindGameObject("Effect/SideEffect/Left/Star1");
            sideEffect[2] = SceneManager.instance.FindGameObject("Effect/SideEffect/Right/Star1");
            sideEffect[3] = SceneManager.instance.FindGameObject("Effect/SideEffect/Top/Star1");
            sideEffect[4] = SceneManager.instance.FindGameObject("Effect/SideEffect/Bottom/Star2");
            sideEffect[5] = SceneManager.instance.FindGameObject("Effect/SideEffect/Left/Star2");
            sideEffect[6] = SceneManager.instance.FindGameObject("Effect/SideEffect/Right/Star2");
            sideEffect[7] = SceneManager.instance.FindGameObject("Effect/SideEffect/Top/Star2");

            // Each slot must have Icon, Text and Free children. These arrays are filled only after
            // the loop above has assigned all four userItems.
            for (int i = 0; i < userItems.Length; i++)
            {
                userItemCollider[i] = userItems[i].GetComponent<BoxCollider>();
                userItemIcon[i] = userItems[i].transform.Find("Icon").GetComponent<UISprite>();
                userItemLabel[i] = userItems[i].transform.Find("Text").GetComponent<UILabel>();
                userItemFree[i] = userItems[i].transform.Find("Free").GetComponent<UISprite>();
            }

            if (ZenleTiaUtils.IsAvailableMultiPhaseIngame())
            {
                phase11 = SceneManager.instance.FindGameObject("Header/" + type + "/Phase/Phase11");
                phase12 = SceneManager.instance.FindGameObject("Header/" + type + "/Phase/Phase12");
                phase13 = SceneManager.instance.FindGameObject("Header/" + type + "/Phase/Phase13");
            }

            // Uses the same four Item1..Item4 children of the footer, so highlightItems[i] belongs
            // to userItems[i].
            for (int i = 0; i < 4; i++)
            {
                highlightItems[i] = footer.transform.Find("Item" + (i + 1) + "/Highlight").gameObject;
            }
#region FEVER BLOCK 개선
            highlightRemovableBlock = header.transform.Find("RemovableBlock/Highlight").gameObject;

            GameObject feverModeGo = SceneManager.instance.FindGameObject("FeverMode");
            // Unity's bool conversion of a GameObject is false for null, so a scene without a
            // FeverMode object leaves feverModeUi null.
            if (feverModeGo)
            {
                feverModeUi = feverModeGo.GetComponent<FeverModeUi>();
            }
#endregion
        }

        /// <summary>
        /// Infinite block mode shows the BattleInfiniteBlocks header instead of the mode header,
        /// which is left in its current state. The footer is always shown and the mission block
        /// display starts hidden.
        /// </summary>
        private void ShowRefObject()
        {
            if (ZenleTiaUtils.IsInfiniteBlockMode())
            {
                SceneManager.instance.FindGameObject("Header/BattleInfiniteBlocks").SetActive(true);
            }
            else
            {
                header.SetActive(true);
            }

            footer.SetActive(true);
            missionBlockGO.SetActive(false);
        }

        /// <summary>
        /// Copies the account's item counts into per-game fields. In-game spending changes these
        /// fields, not the User record read here.
        /// </summary>
        private void SetItemCount()
        {
            User user = LocalInfo.instance.User;

            hintItemCount = user.hintItem;
            shuffleItemCount = user.shuffleItem;
            hammerItemCount = user.hammerItem;
            blindItemCount = user.blindItem;
            blockPlusItemCount = user.plusBlockItemCount;
            missileItemCount = user.missileItem;
        }
    }
}
