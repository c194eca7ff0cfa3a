/*
 * Runs one multiplayer block battle scene, in either a staged mode with a removable-block goal per
 * phase or an infinite-blocks mode where each player's board keeps filling up. Init finds the
 * scene objects, fills the four player slots from the match state, records pet-skill debuff
 * victims in the ready info sent to the match room, and in infinite mode builds the block
 * generator and its pet-skill hooks. After that, MatchRoom calls the listener methods: OnCountdown
 * and StartGame start play, OnTimer drives the time bar, OnProgressChange re-ranks players,
 * OnBroadcast applies blind, plus-block, bomb and ninja attacks from others, and OnEnd finishes
 * the battle. playStatus, the rank dictionaries, readyInfo and the battleFriends slots are state
 * that many of these callbacks share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Model;
using Zenletia.Support;
using Logger = Zenletia.Support.Logger;

namespace Zenletia.Game
{
    /// <summary>
    /// MatchRoom is added as a component in Init and gets this object as its listener, so the On*
    /// methods below run whenever the room reports countdown, timer, progress, broadcast, rematch
    /// or end events.
    /// </summary>
    public class BattleGameManager : MonoBehaviour, IMatchRoomListener
    {
        /// <summary>
        /// Only SetNextStage, StartGame and OnEnd change playStatus: READY until the pet info
        /// finishes in StartGame, PLAY during play, TRANSITION while a phase change animates,
        /// FINISH once OnEnd arrives.
        /// </summary>
        enum PlayType
        {
            READY = 0,
            PLAY,
            PAUSE,
            TRANSITION,
            FINISH
        }

        private GameManager gameManager;
        private GameLogic gameLogic;
        private TimeManager timeManager;
        private MatchRoom matchRoom;
        private BattlePetInformation petInformation;
        private BattleResultAnimation battleResultAnimation;

        private GameObject loading;

        private GameObject header;
        private GameObject footer;
        private GameObject battleTimeBar;
        private GameObject battleFriendsRoot;
        /// <summary>
        /// Four player slots. In staged mode they are created inactive and only the slots for real
        /// players are switched on; in infinite mode all four are active and the unused ones are
        /// closed. Later lookups index the slots by position, so this size caps how many players
        /// fit in a match.
        /// </summary>
        private GameObject[] battleFriends = new GameObject[4];
        private UILabel myRankLabel;
        private UILabel totalRankLabel;
        private GameObject rankingEffect;
        private GameObject timeGauge;
        private GameObject hurryUp;

        private GameObject lackBlockSpacesEffect;

        private GameObject blindIcon;
        private GameObject blindEffect;
        private GameObject blockPlusIcon;
        private GameObject blockPlusEffect;
        private GameObject blindSmokeRoot;
        /// <summary>
        /// Sized to match the scene children named "1" to "4" under the footer smoke root, which
        /// SetRefObject looks up by number.
        /// </summary>
        private GameObject[] blindSmoke = new GameObject[4];
        private GameObject blindBullet;
        private GameObject blindBulletSmokeRoot;
        /// <summary>
        /// Sized to match the six numbered smoke children under the time bar, looked up by number
        /// in SetRefObject.
        /// </summary>
        private GameObject[] blindBulletSmoke = new GameObject[6];
        private GameObject blindCooldown;
        private GameObject blockPlusCooldown;

        private GameObject debuffBlind;
        private GameObject debuffBlindAttacker;
        private GameObject debuffBlindAttackerBackground;
        private GameObject debuffBlindAttackerChar;
        private UserProfileUI debuffBlindAttackerProfileUi;

        private GameObject goal;

        private GameObject sideEffectTop;

        /// <summary>
        /// Set from the match in InitMatch and passed to the result layer when OnSave shows the
        /// result.
        /// </summary>
        private string matchKey = null;
        private int matchTimeLimit;
        private readonly List<MatchPlayer> playerSort = new List<MatchPlayer>();
        /// <summary>
        /// Player mid to rank from the last ShowPlayers call. It is compared against the next
        /// ranking to choose forward or backward arrows, and DebuffBlindToPlayer uses it to pick a
        /// blind target.
        /// </summary>
        private Dictionary<string, int> prevPlayerRank = new Dictionary<string, int>();
        private Dictionary<string, int> currentPlayerRank = new Dictionary<string, int>();
        /// <summary>
        /// Seconds left on the match clock at which OnTimer turns on hurry-up mode, staged mode
        /// only.
        /// </summary>
        private int hurryUpTime = 7;
        /// <summary>
        /// Cumulative removal target for the phases reached so far. It starts at the first phase's
        /// count and SetNextStage adds each new phase's count.
        /// </summary>
        private int removableBlockCount = 0;
        /// <summary>
        /// Removable blocks over the whole battle. A player's remaining count is this minus
        /// removedBlocks plus addedBlocks, used for ranking, the hurry-up check and the time-over
        /// check.
        /// </summary>
        private int totalRemovableBlockCount = 0;
        /// <summary>
        /// When any opponent's remaining count reaches this value or less, StageProgress shows the
        /// hurry-up warning.
        /// </summary>
        private int someoneWillEndBlockCount = 14;
        /// <summary>
        /// Stays 0 until ShowPlayers finds the local player in the ranking. DebuffBlindToPlayer
        /// reads it to choose which rank to attack.
        /// </summary>
        private int myRank = 0;
        /// <summary>
        /// Guards ShowDebuffBlindAnim so a second blind arriving while one is playing does not
        /// restart the animation. The tween's finish handler clears it.
        /// </summary>
        private bool isAttackedBlind = false;
        private bool isSomeoneWillEndMode = false;
        /// <summary>
        /// Starts true and becomes false in OnClose. SetReMatch then schedules a failure, and
        /// IsFriendMatch reports it.
        /// </summary>
        private bool isAvailableReMatch = true;
        private bool isWaitingReMatch = false;
        /// <summary>
        /// Added to the 4-second base, so both item cooldowns run for 5 seconds.
        /// </summary>
        private float debuffBlineTimeDelay = 1f;

        /// <summary>
        /// Set only by ReadyAttackedBomb, when the bomb target is the local player.
        /// </summary>
        [HideInInspector]
        public bool isAttackedBomb;

        public int MatchTimeLimit { get { return matchTimeLimit; } }

        /// <summary>
        /// Order matters: MatchRoom must exist and be listening before InitMatch reads its match
        /// and matchState, and SetRefObject must run before InitMatch,
        /// InitializeInfiniteBlockCreator and ShowLoading, which use the objects it finds.
        /// </summary>
        public void Init()
        {
            gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            gameLogic = SingletonGameobject<BoardController>.instance.LogicManager;
            timeManager = SingletonGameobject<BoardController>.instance.TimeManager;
            matchRoom = gameObject.AddComponent<MatchRoom>();
            matchRoom.AddListener(this);
            // Seeds the staged-mode target with the current phase's removable count.
            // SetRemovedBlocks compares against it.
            removableBlockCount = MapData.instance.GetBattleRemovableBlocks();
            SharedData.instance.bonusStage = null;

            SetRefObject();
            SetSideEffect();

            InitMatch();

            // readyInfo is created before CastBattlePetSkils because that call adds debuff victims
            // to it. The result is serialized on the next line, so victims added after
            // SetReadyParameter would not be part of this ready parameter.
            readyInfo = new MatchReadyInfo
            {
                mid = LocalInfo.instance.User.mid
            };
            CastBattlePetSkils();
            matchRoom.SetReadyParameter(JsonMapper.ToJson(readyInfo));

            // Must come after SetRefObject because the infinite-mode setup attaches
            // BattleFriendEffect to header and hands it battleFriends.
            InitializeInfiniteBlockCreator();

            ShowLoading();

            // The plus-block effect prefabs are only used by PlayBlockPlusEffect, which runs only
            // when infiniteBlocks is null, so infinite mode skips loading them.
            if (!ZenleTiaUtils.IsInfiniteBlockMode())
            {
                // pre load effect prefabs
                plusBlockEffectPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BattleEffectPlusBlockAttack");
                plusBlockBeingAttackedEffectPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BattleEffectPlusBlockBeAttacked");
            }
        }

        /// <summary>
        /// Slots that were never created or are inactive are skipped. In staged mode the unused
        /// slots stay inactive and are not cleared.
        /// </summary>
        public void Clear()
        {
            if (battleFriendEffect != null)
            {
                battleFriendEffect.Clear();
            }

            if (infiniteBlocks != null)
            {
                infiniteBlocks.Clear();
            }

            foreach (var friendObject in battleFriends)
            {
                if (!friendObject)
                {
                    continue;
                }
                if (!friendObject.activeInHierarchy)
                {
                    continue;
                }

                var bf = friendObject.GetComponent<BattleFriend>();
                if (bf)
                {
                    bf.Clear();
                }
            }
        }

        /// <summary>
        /// The header root depends on the mode. The time bar, rank labels and smoke objects are
        /// always looked up under Header/Battle, whichever mode is active.
        /// </summary>
        private void SetRefObject()
        {
            loading = SceneManager.instance.FindGameObject("BattleLoading");

            if (ZenleTiaUtils.IsInfiniteBlockMode())
            {
                header = SceneManager.instance.FindGameObject("Header/BattleInfiniteBlocks");
                lackBlockSpacesEffect = SceneManager.instance.FindGameObject("Effect/LackOfBlockSpace");
            }
            else
            {
                header = SceneManager.instance.FindGameObject("Header/Battle");
            }

            footer = SceneManager.instance.FindGameObject("Footer/Battle");
            battleTimeBar = SceneManager.instance.FindGameObject("Header/Battle/TimeBar");
            battleFriendsRoot = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Friends");
            myRankLabel = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Rank/My").GetComponent<UILabel>();
            totalRankLabel = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Rank/Total").GetComponent<UILabel>();
            rankingEffect = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/RankingEffect");
            timeGauge = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Gauge");
            hurryUp = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/HurryUp");
            petInformation = SceneManager.instance.FindGameObject("BattlePetInformation").GetComponent<BattlePetInformation>();
            battleResultAnimation = SceneManager.instance.FindGameObject("BattleResultAnimation").GetComponent<BattleResultAnimation>();

            if (ZenleTiaUtils.IsInfiniteBlockMode())
            {
                // Infinite mode puts one slot prefab under each of Player1 to Player4 and leaves
                // all four active. InitMatch later opens or closes them.
                for (int i = 0; i < 4; i++)
                {
                    var parentObj = SceneManager.instance.FindGameObject("Header/BattleInfiniteBlocks/Players/Player" + (i + 1));
                    var added = NGUITools.AddChild(parentObj, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BattleFriendForInfiniteBlocks"));
                    added.SetActive(true);
                    battleFriends[i] = added;
                }
            }
            else
            {
                // Staged mode places all four slots under the time bar's Friends root, hidden
                // until InitMatch activates one per player.
                for (int i = 0; i < 4; i++)
                {
                    battleFriends[i] = NGUITools.AddChild(battleFriendsRoot, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BattleFriend"));
                    battleFriends[i].SetActive(false);
                }
            }

            for (int i = 0; i < blindSmoke.Length; i++)
            {
                blindSmoke[i] = SceneManager.instance.FindGameObject("Footer/Battle/Blind/Smoke/" + (i + 1));
            }

            for (int i = 0; i < blindBulletSmoke.Length; i++)
            {
                blindBulletSmoke[i] = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Smoke/" + (i + 1));
            }

            blindIcon = SceneManager.instance.FindGameObject("Footer/Battle/Blind/Icon");
            blindEffect = SceneManager.instance.FindGameObject("Footer/Battle/Blind/Effect");
            blockPlusIcon = SceneManager.instance.FindGameObject("Footer/Battle/BlockPlus/Icon");
            blockPlusEffect = SceneManager.instance.FindGameObject("Footer/Battle/BlockPlus/Effect");
            blindSmokeRoot = SceneManager.instance.FindGameObject("Footer/Battle/Blind/Smoke");
            blindBullet = SceneManager.instance.FindGameObject("Footer/Battle/Blind/Bullet");
            blindBulletSmokeRoot = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Smoke");
            blindCooldown = SceneManager.instance.FindGameObject("Footer/Battle/Blind/Cooldown");
            blockPlusCooldown = SceneManager.instance.FindGameObject("Footer/Battle/BlockPlus/Cooldown");


            debuffBlind = SceneManager.instance.FindGameObject("BattleDebuffAnimation/Blind");
            debuffBlindAttacker = SceneManager.instance.FindGameObject("BattleDebuffAnimation/Blind/Attacker");
            debuffBlindAttackerChar = SceneManager.instance.FindGameObject("BattleDebuffAnimation/Blind/Char");
            debuffBlindAttackerProfileUi = SceneManager.instance.FindGameObject("BattleDebuffAnimation/Blind/Attacker").GetComponent<UserProfileUI>();
            debuffBlindAttackerBackground = SceneManager.instance.FindGameObject("BattleDebuffAnimation/Blind/Background");

            goal = SceneManager.instance.FindGameObject("Header/Battle/TimeBar/Goal");
            sideEffectTop = SceneManager.instance.FindGameObject("Effect/SideEffect/Top");
        }

        private void SetSideEffect()
        {
            var anchor = sideEffectTop.GetComponent<UIAnchor>();
            anchor.enabled = true;
        }

        /// <summary>
        /// Copies the key and time limit, picks a time bar background and fills the slots.
        /// rand.Next(1, 3) returns 1 or 2, so one of two background sprites is used.
        /// </summary>
        private void InitMatch()
        {
            matchKey = matchRoom.match.matchKey;
            matchTimeLimit = matchRoom.match.timeLimit;

            var rand = new System.Random();
            int num = rand.Next(1, 3);
            battleTimeBar.transform.Find("Background").GetComponent<UISprite>().spriteName = "vs_ingame_bg_" + num; ;

            if (ZenleTiaUtils.IsInfiniteBlockMode())
            {
                // The local player always takes slot 0 and opponents fill slots 1 upward in list
                // order. For example, players [A, me, B] put A in slot 1, me in slot 0 and B in
                // slot 2; slot 3 is then closed by the loop below.
                var playerCount = matchRoom.matchState.players.Count;
                var opponentSlotIndex = 1;
                for (int i = 0; i < playerCount; i++)
                {
                    var each = matchRoom.matchState.players[i];
                    var isMe = ZenleTiaUtils.IsMyMid(each.mid);
                    var slotIndex = (isMe == true ? 0 : opponentSlotIndex);

                    var bf = battleFriends[slotIndex].GetComponent<BattleFriendForInfiniteBlocks>();
                    bf.Init(each, matchRoom.removableBlocks);

                    bf.SetGameInfo(SharedData.instance.matchModeMaxBlocks);
                    bf.OpenSlot();

                    if (isMe == false)
                    {
                        opponentSlotIndex++;
                    }
                }

                // Closes every slot from the player count up. With 2 players, slots 2 and 3 are
                // closed.
                for (int i = playerCount; i < battleFriends.Length; i++)
                {
                    var bf = battleFriends[i].GetComponent<BattleFriendForInfiniteBlocks>();
                    bf.CloseSlot();
                }
            }
            else
            {
                // In staged mode the slot index equals the player's position in
                // matchState.players, so the local player can be in any slot.
                for (int i = 0; i < matchRoom.matchState.players.Count; i++)
                {
                    battleFriends[i].SetActive(true);
                    battleFriends[i].GetComponent<BattleFriend>().Init(matchRoom.matchState.players[i], matchRoom.removableBlocks);
                }
            }

            totalRankLabel.text = "/" + matchRoom.matchState.players.Count.ToString();

            // Read after the slots are set up. From here on it is the fixed base for every
            // remaining-block calculation in this class.
            totalRemovableBlockCount = MapData.instance.GetBattleTotalRemovableBlocks();
        }

        #region --- Infinite Block View

        private bool lackBlockSpaces = false;
        private bool noBlankSpaceState = false;
        private MatchReadyInfo readyInfo = null;
        private InfiniteBlocks infiniteBlocks = null;
        private BattleFriendEffect battleFriendEffect = null;

        private GameObject plusBlockEffectPrefab;
        private GameObject plusBlockBeingAttackedEffectPrefab;

        /// <summary>
        /// Runs on every Init, but the generator and its callbacks are built only once, while
        /// infiniteBlocks is still null. noBlankSpaceState is reset even in staged mode, where it
        /// stays false.
        /// </summary>
        private void InitializeInfiniteBlockCreator()
        {
            noBlankSpaceState = false;

            if (ZenleTiaUtils.IsInfiniteBlockMode() == false)
            {
                return;
            }

            if (infiniteBlocks == null)
            {
                infiniteBlocks = gameObject.GetOrAddCompopent<InfiniteBlocks>();
                // The first callback decides whether a pet skill fires: the three PvP attack and
                // hint skills go through gameLogic's probability roll, and any other skill type
                // always fires.
                infiniteBlocks.Initialize(gameManager, (Pet pet, PetSkill petSkill) =>
                {
                    var petSkillType = petSkill.skillType;

                    if (petSkillType == PET_SKILL_TYPE.PVP_CREATE_HINT ||
                        petSkillType == PET_SKILL_TYPE.PVP_TUTU_BLOCK ||
                        petSkillType == PET_SKILL_TYPE.PVP_BOMB_ATTACK)
                    {
                        return gameLogic.CanApplySkillProbability(pet, petSkill);
                    }

                    return true;

                }, null, (List<InfiniteBlockPetSkillApplier.PetSkillInfo> petSkillInfos) =>
                {
                    // -100 marks that no skill has applied yet, so the pet number of the first
                    // applied skill in list order is kept. That single pet then gets one cast
                    // effect after the loop, even when several skills apply.
                    int highestPetNumber = -100;

                    foreach (var petSkillInfo in petSkillInfos)
                    {
                        TLog.LogFormat("InfiniteBlocks> apply pet skill. type: {0}, value: {1}",
                                petSkillInfo.petSkillType.ToString(), petSkillInfo.applyValue.ToString());

                        switch (petSkillInfo.petSkillType)
                        {
                            case PET_SKILL_TYPE.PVP_BOMB_ATTACK:
                            case PET_SKILL_TYPE.PVP_TUTU_BLOCK:
                                // Bomb and ninja skills become broadcasts to the other players
                                // through ApplyPetSkill instead of changing the local board.
                                ApplyPetSkill(petSkillInfo.petSlotIndex, petSkillInfo.petNumber, petSkillInfo.petSkillType);

                                if (highestPetNumber == -100)
                                {
                                    highestPetNumber = petSkillInfo.petNumber;
                                }
                                break;

                            case PET_SKILL_TYPE.PVP_CREATE_HINT:
                                // A hint block is queued on the local board with no source mid,
                                // passing 2 as the delay argument, the same value used for blocks
                                // from other players in OnBroadcast.
                                infiniteBlocks.AppendDelayCreation("", GameLogic.BlockCreationInfo.CreateWithPet(GameLogic.Blocks.PVP_HINT, petSkillInfo.petNumber), 2);

                                if (highestPetNumber == -100)
                                {
                                    highestPetNumber = petSkillInfo.petNumber;
                                }
                                break;

                            case PET_SKILL_TYPE.PVP_COMBO:
                                gameManager.AddComboTime(petSkillInfo.applyValue);

                                if (highestPetNumber == -100)
                                {
                                    highestPetNumber = petSkillInfo.petNumber;
                                }
                                break;

                            case PET_SKILL_TYPE.PvP_FEVER_TIME:
                                gameManager.AddFeverTime(petSkillInfo.applyValue);

                                if (highestPetNumber == -100)
                                {
                                    highestPetNumber = petSkillInfo.petNumber;
                                }
                                break;

                        }
                    }

                    if (highestPetNumber != -100)
                    {
                        battleFriendEffect.LocalUserPetSkillCast(highestPetNumber);
                    }

                });

                // The generation settings come from SharedData, which SetNewMatch and OnRematch
                // fill from the previous match before reloading the scene.
                infiniteBlocks.SetBlockGenerationInfo(SharedData.instance.blockGenerations);
                infiniteBlocks.onBlockCreation += (List<GameLogic.BlockCreationInfo> blockCreationInfos) =>
                {
                    SetInfiniteBlockCreated(blockCreationInfos);
                };

                // These hooks keep block generation paused and resumed in step with the match
                // timer. The end hook checks the component first, and Unity's bool check also
                // fails for a destroyed component.
                timeManager.onTimerPause += () => { infiniteBlocks.Pause(); };
                timeManager.onTimerResume += () => { infiniteBlocks.Resume(); };
                timeManager.onTimerEnd += (bool endWith) =>
                {
                    if (infiniteBlocks)
                    {
                        infiniteBlocks.Pause();
                    }
                };

                // The effect component sits on the infinite-mode header and drives attack and cast
                // animations across the same four slots.
                battleFriendEffect = header.GetOrAddCompopent<BattleFriendEffect>();
                battleFriendEffect.Initialize(battleFriends);
            }
        }
        #endregion

        private void ShowLoading()
        {
            loading.SetActive(true);

            // Each tween is reset before it is played, so the hammer spins from its start each
            // time loading is shown.
            loading.transform.Find("Image/Hammer").GetComponent<TweenRotation360>().ResetToBeginning();
            loading.transform.Find("Image/Hammer").GetComponent<TweenRotation360>().PlayForward();
        }

        private void HideLoading()
        {
            loading.SetActive(false);
        }

        /// <summary>
        /// Only infinite mode has a generator to start. In staged mode this does nothing.
        /// </summary>
        public void SetMatchServerStartd()
        {
            if (infiniteBlocks)
            {
                infiniteBlocks.StartGame();
            }
        }

        public void PlayBattleAnim()
        {
            battleTimeBar.transform.Find("Background").GetComponent<TweenPosition>().PlayForward();

            // Covers all four slots, including inactive ones in staged mode.
            for (int i = 0; i < battleFriends.Length; i++)
            {
                battleFriends[i].GetComponent<BattleFriend>().ShowOnOffLine(true);
            }
        }

        private PlayType playStatus = PlayType.READY;

        public bool IsPlay()
        {
            if (playStatus == PlayType.PLAY)
                return true;

            return false;
        }

        public bool IsTransition()
        {
            if (playStatus == PlayType.TRANSITION)
                return true;

            return false;
        }

        public bool IsFinish()
        {
            if (playStatus == PlayType.FINISH)
                return true;

            return false;
        }

        public bool DidForceGameEnd()
        {
            // True only after OnEnd or a forced end set FINISH and the room reports a forced game
            // end. A missing room counts as not forced.
            return IsFinish() && (matchRoom != null ? matchRoom.ForceGameEnd : false);
        }

        /// <summary>
        /// Does nothing on the last phase. Otherwise it sets TRANSITION, resets the passed time,
        /// advances the phase, and runs the board reset and pet info beside the stage-change
        /// animation, waiting only for that animation.
        /// </summary>
        IEnumerator SetNextStage()
        {
            if (MapData.instance.IsLastPhase() == false)
            {
                playStatus = PlayType.TRANSITION;

                SoundManager.instance.PlaySound("se_stage_change", false);

                timeManager.ResetPassedTime();
                MapData.instance.SetNextPhase();

                StartCoroutine(gameManager.ResetStage());
                StartCoroutine(petInformation.ShowBattlePetInfo(MapData.instance.currentPhase));
                yield return StartCoroutine(gameManager.ChangeStageAnimation());

                // The next phase's count is added only after the animation, so SetRemovedBlocks
                // cannot fire a second transition during it. For example, phases of 30 and 40
                // blocks give a target of 30, then 70.
                removableBlockCount += MapData.instance.GetBattleRemovableBlocks();
                gameManager.AdjustComboTime();
                gameManager.StartBlockAnimation();

                // If OnEnd arrived while the animation ran, playStatus is already FINISH, and
                // touch is disabled instead of play resuming.
                if (playStatus == PlayType.FINISH)
                {
                    gameManager.DisableTouch();
                }
                else
                {
                    playStatus = PlayType.PLAY;
                }
            }

            yield return null;
        }

        /// <summary>
        /// The counts are cumulative for the battle and are stored on matchRoom as well as shown on
        /// the local slot.
        /// </summary>
        public void SetRemovedBlocks(int removedBlockCount, int addedBlockCount, int remainBlock)
        {
            matchRoom.removedBlocks = removedBlockCount;
            matchRoom.addedBlocks = addedBlockCount;

            var my = GetMyInfo();
            if (my != null)
            {
                my.SetBlockCountChanged(removedBlockCount, addedBlockCount, remainBlock);
            }

            if (ZenleTiaUtils.IsInfiniteBlockMode() == false)
            {
                // Staged mode advances only when the cumulative removals reach the target for the
                // phases so far and the board is empty. With a target of 30, removing 30 with 2
                // blocks still on the board waits until those are gone too.
                if (matchRoom.removedBlocks >= removableBlockCount && remainBlock <= 0)
                {
                    StartCoroutine(SetNextStage());
                }
            }
        }

        /// <summary>
        /// Infinite mode has no finish line, so it returns at once. In staged mode the first
        /// opponent whose remaining count is 14 or less turns on hurry-up; for example a total of
        /// 120 with 110 removed and 3 added leaves 13.
        /// </summary>
        void StageProgress(List<MatchPlayer> matchPlayers)
        {
            if (infiniteBlocks != null)
            {
                return;
            }

            foreach (MatchPlayer player in matchPlayers)
            {
                if (ZenleTiaUtils.IsMyMid(player.mid) == false)
                {
                    if ((totalRemovableBlockCount - player.removedBlocks) + player.addedBlocks <= someoneWillEndBlockCount)
                    {
                        SetSomeoneWillEnd();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ranks players by remaining blocks, fewest first, then updates each slot with its rank
        /// and a forward, backward or normal arrow against the previous ranking.
        /// </summary>
        void ShowPlayers(MatchState matchState)
        {
            List<MatchPlayer> matchPlayers = matchState.players;

            playerSort.Clear();
            currentPlayerRank.Clear();

            for (int i = 0; i < matchPlayers.Count; i++)
                playerSort.Add(matchPlayers[i]);

            playerSort.Sort((MatchPlayer x, MatchPlayer y) =>
            {
                int lhs = (totalRemovableBlockCount - x.removedBlocks) + x.addedBlocks;
                int rhs = (totalRemovableBlockCount - y.removedBlocks) + y.addedBlocks;
                return lhs.CompareTo(rhs);
            });

            // Rank is position plus one and only changes when removedBlocks differs from the
            // previous sorted player, so equal removals share a rank. For example, removals 50,
            // 50, 40 in sorted order give ranks 1, 1 and 3.
            int prevRemovedBlocks = 1;
            for (int i = 0; i < playerSort.Count; i++)
            {
                if (i > 0 && playerSort[i].removedBlocks != playerSort[i - 1].removedBlocks)
                {
                    prevRemovedBlocks = i + 1;
                }

                // Dictionary.Add throws if two players share a mid.
                currentPlayerRank.Add(playerSort[i].mid, prevRemovedBlocks);
            }

            int index = -1;
            for (int i = 0; i < battleFriends.Length; i++)
            {
                var mid = battleFriends[i].GetComponent<BattleFriend>().mid;

                // Slots whose mid is not in the current match state are skipped, such as unused
                // slots with no player.
                if (currentPlayerRank.TryGetValue(mid, out int rank) == false)
                {
                    continue;
                }

                // A mid seen for the first time gets 0 here. A lower rank number is better, so a
                // drop from 3 to 2 counts as FORWARD.
                prevPlayerRank.TryGetValue(mid, out int beforerank);

                BattleFriend.PlayerStatus status;
                if (rank < beforerank)
                {
                    status = BattleFriend.PlayerStatus.FORWARD;
                }
                else if (rank > beforerank)
                {
                    status = BattleFriend.PlayerStatus.BACKWARD;
                }
                else
                {
                    status = BattleFriend.PlayerStatus.NORMAL;
                }

                if (ZenleTiaUtils.IsMyMid(mid))
                {
                    myRank = rank;

                    // On the first ranking the previous rank is 0, so the local player's arrow is
                    // forced to normal and the rank effect is not played.
                    if (beforerank == 0)
                    {
                        status = BattleFriend.PlayerStatus.NORMAL;
                    }

                    if (status != BattleFriend.PlayerStatus.NORMAL)
                    {
                        ShowRank(rank);
                    }
                }

                // Matched by mid to pass this player's latest state, because the slot order
                // differs from the sorted order.
                index = playerSort.FindIndex(r => r.mid == mid);
                battleFriends[i].GetComponent<BattleFriend>().ShowPlayer(playerSort[index], status, rank, matchState.totalGeneratedBlocks);
            }

            // Copied into a new dictionary because currentPlayerRank is cleared at the start of
            // the next call.
            prevPlayerRank = new Dictionary<string, int>(currentPlayerRank);
        }

        /// <summary>
        /// Restarts every tween of the rank effect from its beginning and picks the number sprite
        /// by appending the rank to a fixed prefix. Effect1's alpha finish hides the whole effect.
        /// </summary>
        void ShowRank(int rank)
        {
            myRankLabel.text = rank.ToString();
            rankingEffect.SetActive(true);


            rankingEffect.transform.Find("Outer").GetComponent<TweenAlpha>().ResetToBeginning();
            rankingEffect.transform.Find("Outer").GetComponent<TweenAlpha>().PlayForward();

            rankingEffect.transform.Find("Inner").GetComponent<TweenAlpha>().ResetToBeginning();
            rankingEffect.transform.Find("Inner").GetComponent<TweenAlpha>().PlayForward();

            rankingEffect.transform.Find("Rank/Effect1").GetComponent<TweenRotation360>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect1").GetComponent<TweenRotation360>().PlayForward();
            rankingEffect.transform.Find("Rank/Effect1").GetComponent<TweenAlpha>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect1").GetComponent<TweenAlpha>().PlayForward();

            rankingEffect.transform.Find("Rank/Effect2").GetComponent<TweenScale>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect2").GetComponent<TweenScale>().PlayForward();
            rankingEffect.transform.Find("Rank/Effect2").GetComponent<TweenAlpha>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect2").GetComponent<TweenAlpha>().PlayForward();

            rankingEffect.transform.Find("Rank/Effect3").GetComponent<TweenScale>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect3").GetComponent<TweenScale>().PlayForward();
            rankingEffect.transform.Find("Rank/Effect3").GetComponent<TweenRotation360>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect3").GetComponent<TweenRotation360>().PlayForward();
            rankingEffect.transform.Find("Rank/Effect3").GetComponent<TweenAlpha>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Effect3").GetComponent<TweenAlpha>().PlayForward();

            rankingEffect.transform.Find("Rank/Num").GetComponent<TweenScale>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Num").GetComponent<TweenScale>().PlayForward();
            rankingEffect.transform.Find("Rank/Num").GetComponent<TweenAlpha>().ResetToBeginning();
            rankingEffect.transform.Find("Rank/Num").GetComponent<TweenAlpha>().PlayForward();
            rankingEffect.transform.Find("Rank/Num").GetComponent<UISprite>().spriteName = "effect_vs_ingame_ranking_text_0" + rank;

            // EventDelegate.Set replaces any earlier finish handler, so repeated rank changes do
            // not stack hide handlers.
            EventDelegate.Set(rankingEffect.transform.Find("Rank/Effect1").GetComponent<TweenAlpha>().onFinished, delegate ()
            {
                rankingEffect.SetActive(false);
            });
        }

        public void ShowBlindEffect()
        {
            blindIcon.GetComponent<TweenScale>().ResetToBeginning();
            blindIcon.GetComponent<TweenScale>().PlayForward();

            blindEffect.SetActive(true);
            blindEffect.GetComponent<TweenScale>().ResetToBeginning();
            blindEffect.GetComponent<TweenScale>().PlayForward();
            blindEffect.GetComponent<TweenAlpha>().ResetToBeginning();
            blindEffect.GetComponent<TweenAlpha>().PlayForward();
        }

        /// <summary>
        /// Disabling the tween and resetting the scale leaves the icon at rest even if the scale
        /// tween was stopped partway.
        /// </summary>
        public void HideBlindEffect()
        {
            blindIcon.GetComponent<TweenScale>().enabled = false;
            blindIcon.transform.localScale = Vector3.one;

            blindEffect.SetActive(false);
        }

        /// <summary>
        /// In staged mode the target is hit when the bullet animation lands; in infinite mode it is
        /// hit at once. Either way the item is used and a 5-second cooldown (4 plus
        /// debuffBlineTimeDelay) starts.
        /// </summary>
        private void ActiveBlind()
        {
            if (ZenleTiaUtils.IsInfiniteBlockMode() == false)
            {
                ShowBlindSmokeAnim();
                ShowBulletAnim();
            }
            else
            {
                // infinite block mode, debuff right away.
                DebuffBlindToPlayer();
            }

            gameManager.UseItem(GoodsType.BLIND_ITEM);

            StartCoroutine(CooldownBlind(4f + debuffBlineTimeDelay));

            SoundManager.instance.StopSound("se_combo_max");
            SoundManager.instance.PlaySound("se_combo_pig", false);
        }

        /// <summary>
        /// All smoke pieces restart together, and the first piece's position tween finishing hides
        /// the whole smoke root.
        /// </summary>
        void ShowBlindSmokeAnim()
        {
            blindSmokeRoot.SetActive(true);
            for (int i = 0; i < blindSmoke.Length; i++)
            {
                blindSmoke[i].GetComponent<TweenPosition>().ResetToBeginning();
                blindSmoke[i].GetComponent<TweenPosition>().PlayForward();

                blindSmoke[i].GetComponent<TweenAlpha>().ResetToBeginning();
                blindSmoke[i].GetComponent<TweenAlpha>().PlayForward();

                blindSmoke[i].GetComponent<TweenScale>().ResetToBeginning();
                blindSmoke[i].GetComponent<TweenScale>().PlayForward();
            }

            EventDelegate.Set(blindSmoke[0].GetComponent<TweenPosition>().onFinished, delegate ()
            {
                blindSmokeRoot.SetActive(false);
            });
        }

        /// <summary>
        /// Flies the bullet from the footer's blind button up to the time bar. The X target is the
        /// sum of both horizontal offsets and the Y target the sum of both vertical offsets; for
        /// example, offsets of -100 and 150 give an X of 250.
        /// </summary>
        void ShowBulletAnim()
        {
            float startX = Math.Abs(footer.transform.Find("Blind").localPosition.x) + Math.Abs(battleTimeBar.transform.Find("Frame").localPosition.x);
            float endY = Math.Abs(footer.transform.localPosition.y) + Math.Abs(header.transform.localPosition.y);

            blindBullet.SetActive(true);
            blindBullet.transform.Find("Char").gameObject.SetActive(true);
            blindBullet.GetComponent<TweenPosition>().ResetToBeginning();
            blindBullet.GetComponent<TweenPosition>().from = Vector3.zero;
            blindBullet.GetComponent<TweenPosition>().to = new Vector3(startX, endY, 0);
            blindBullet.GetComponent<TweenPosition>().PlayForward();

            // The debuff is only applied and broadcast when the bullet arrives, so the target
            // change follows the animation.
            EventDelegate.Set(blindBullet.GetComponent<TweenPosition>().onFinished, delegate ()
            {
                ShowBulletSmokeAnim();
                DebuffBlindToPlayer();
            });
        }

        void ShowBulletSmokeAnim()
        {
            blindBullet.transform.Find("Char").gameObject.SetActive(false);
            blindBulletSmokeRoot.SetActive(true);

            for (int i = 0; i < blindBulletSmoke.Length; i++)
            {
                blindBulletSmoke[i].GetComponent<TweenPosition>().ResetToBeginning();
                blindBulletSmoke[i].GetComponent<TweenPosition>().PlayForward();

                blindBulletSmoke[i].GetComponent<TweenAlpha>().ResetToBeginning();
                blindBulletSmoke[i].GetComponent<TweenAlpha>().PlayForward();
            }

            EventDelegate.Set(blindBulletSmoke[0].GetComponent<TweenPosition>().onFinished, delegate ()
            {
                blindBulletSmokeRoot.SetActive(false);
                blindBullet.SetActive(false);
            });
        }

        /// <summary>
        /// When the local player is first, a random rank from 2 to the number of ranked players is
        /// chosen; otherwise the target is the player one rank above.
        /// </summary>
        void DebuffBlindToPlayer()
        {
            int selectEnemyRank;
            if (myRank == 1)
            {
                var rand = new System.Random();
                selectEnemyRank = rand.Next(2, prevPlayerRank.Count + 1);
            }
            else
            {
                // If ShowPlayers has not ranked the local player yet, myRank is 0 and this gives
                // -1. The loop then falls straight through to choosing among all opponents.
                selectEnemyRank = myRank - 1;
            }

            List<int> index = new List<int>();

            // Shared ranks can leave gaps, so the wanted rank is lowered until some opponent holds
            // it. If no opponent has any rank in prevPlayerRank, any opponent may be picked.
            while (index.Count <= 0)
            {
                for (int i = 0; i < battleFriends.Length; i++)
                {
                    var mid = battleFriends[i].GetComponent<BattleFriend>().mid;
                    if (!ZenleTiaUtils.IsMyMid(mid))
                    {
                        if (prevPlayerRank.TryGetValue(mid, out int rank) == true)
                        {
                            if (rank == selectEnemyRank)
                            {
                                index.Add(i);
                            }
                        }
                    }
                }

                if (index.Count <= 0)
                {
                    // For example, with the local player at rank 3 and opponents tied at rank 1,
                    // rank 2 finds no one, so the search drops to rank 1 and finds both.
                    selectEnemyRank--;
                    if (selectEnemyRank < 1)
                    {
                        for (int i = 0; i < battleFriends.Length; i++)
                        {
                            var mid = battleFriends[i].GetComponent<BattleFriend>().mid;
                            if (!string.IsNullOrEmpty(mid) && !ZenleTiaUtils.IsMyMid(mid))
                            {
                                index.Add(i);
                            }
                        }
                        break;
                    }
                }
            }

            if (index.Count <= 0)
            {
                return;
            }

            // One of the matching opponents is chosen at random, so tied players have an equal
            // chance.
            var rand1 = new System.Random();
            var indexCount = rand1.Next(0, index.Count);

            var battleFriend = battleFriends[index[indexCount]].GetComponent<BattleFriend>();

            if (infiniteBlocks)
            {
                battleFriendEffect.AttackPlayers(BattleFriend.DebuffType.BLIND, battleFriend.mid);
            }
            else
            {
                battleFriend.DebuffPlayer(BattleFriend.DebuffType.BLIND);
            }

            // The broadcast names the victim and a 4-second duration. Every receiver runs
            // ShowDebuffBlindAnim, which only plays on the named player's client.
            var bi = new BroadcastInfo
            {
                debuffType = BattleFriend.DebuffType.BLIND,
                toPlayer = battleFriend.playerInfo,
                debuffTime = 4,
            };

            SendBroadcast(bi);
        }

        /// <summary>
        /// Plays only when the broadcast names the local player, or names no one. The attacker's
        /// profile is shown, and every tween is given the broadcast duration.
        /// </summary>
        void ShowDebuffBlindAnim(MatchPlayer fromPlayer, MatchPlayer toPlayer, float time)
        {
            if (toPlayer == null || ZenleTiaUtils.IsMyMid(toPlayer.mid))
            {
                if (isAttackedBlind == false)
                {
                    SoundManager.instance.PlaySound("se_combo_debuff",true);
                    ShowBulletSmokeAnim();
                    isAttackedBlind = true;

                    debuffBlind.SetActive(true);

                    debuffBlindAttacker.GetComponent<TweenPosition>().ResetToBeginning();
                    debuffBlindAttacker.GetComponent<TweenPosition>().duration = time;
                    debuffBlindAttacker.GetComponent<TweenPosition>().PlayForward();

                    debuffBlindAttackerBackground.GetComponent<TweenAlpha>().ResetToBeginning();
                    debuffBlindAttackerBackground.GetComponent<TweenAlpha>().duration = time;
                    debuffBlindAttackerBackground.GetComponent<TweenAlpha>().PlayForward();

                    debuffBlindAttackerChar.transform.Find("Body").GetComponent<TweenAlpha>().ResetToBeginning();
                    debuffBlindAttackerChar.transform.Find("Body").GetComponent<TweenAlpha>().duration = time;
                    debuffBlindAttackerChar.transform.Find("Body").GetComponent<TweenAlpha>().PlayForward();

                    debuffBlindAttackerChar.transform.Find("Left/Hand").GetComponent<TweenAlpha>().ResetToBeginning();
                    debuffBlindAttackerChar.transform.Find("Left/Hand").GetComponent<TweenAlpha>().duration = time;
                    debuffBlindAttackerChar.transform.Find("Left/Hand").GetComponent<TweenAlpha>().PlayForward();

                    debuffBlindAttackerChar.transform.Find("Left/Tool").GetComponent<TweenAlpha>().ResetToBeginning();
                    debuffBlindAttackerChar.transform.Find("Left/Tool").GetComponent<TweenAlpha>().duration = time;
                    debuffBlindAttackerChar.transform.Find("Left/Tool").GetComponent<TweenAlpha>().PlayForward();

                    debuffBlindAttackerChar.transform.Find("Right/Arm").GetComponent<TweenAlpha>().ResetToBeginning();
                    debuffBlindAttackerChar.transform.Find("Right/Arm").GetComponent<TweenAlpha>().duration = time;
                    debuffBlindAttackerChar.transform.Find("Right/Arm").GetComponent<TweenAlpha>().PlayForward();

                    debuffBlindAttackerChar.transform.Find("Right/Hand").GetComponent<TweenAlpha>().ResetToBeginning();
                    debuffBlindAttackerChar.transform.Find("Right/Hand").GetComponent<TweenAlpha>().duration = time;
                    debuffBlindAttackerChar.transform.Find("Right/Hand").GetComponent<TweenAlpha>().PlayForward();

                    debuffBlindAttackerProfileUi.Refresh(fromPlayer.userMatch.matchRanking.lineFriend);

                    // The position tween finishing stops the looping debuff sound and clears
                    // isAttackedBlind so a later blind can play.
                    EventDelegate.Set(debuffBlindAttacker.GetComponent<TweenPosition>().onFinished, delegate ()
                    {
                        SoundManager.instance.StopSound("se_combo_debuff");
                        debuffBlind.SetActive(false);
                        isAttackedBlind = false;
                    });
                }
            }
        }

        public const float debuffBlindTime = 4f;

        /// <summary>
        /// Touch on the item is turned off first. If no items are left the method returns with it
        /// still off, so an empty item stays disabled.
        /// </summary>
        public IEnumerator CooldownBlind(float cooldownTime)
        {
            gameManager.EnableTouchBlindItem(false);

            if (gameManager.GetBlindItemCount() <= 0)
            {
                yield break;
            }

            // Fill drops by 0.05 / cooldownTime every 0.05 seconds. For a 5-second cooldown that
            // is 0.01 per step, about 100 steps, before touch is turned back on.
            var diff = 0.05f / cooldownTime;
            var fill = 1f;

            blindCooldown.SetActive(true);

            while (true)
            {
                if (fill <= 0f)
                {
                    blindCooldown.SetActive(false);
                    gameManager.EnableTouchBlindItem(true);
                    break;
                }

                blindCooldown.GetComponent<UISprite>().fillAmount = fill;
                yield return new WaitForSeconds(0.05f);
                fill -= diff;
            }
        }

        /// <summary>
        /// The stage value is the pet slot index from CastBattlePetSkils and is matched against the
        /// current phase in CheckMyDebuff. Stage 0 names a random opponent; other stages leave the
        /// victim empty, and CheckMyDebuff treats an empty victim as any player.
        /// </summary>
        public void DebuffBombToPlayer(int stage)
        {
            if (stage == 0)
            {
                // With no opponent to pick, no victim is recorded.
                var mid = SelectRandomPlayer();
                if (string.IsNullOrEmpty(mid))
                {
                    return;
                }
                readyInfo.AddVictim(mid, stage, BattleFriend.DebuffType.BOMB);
            }
            else
            {
                readyInfo.AddVictim(string.Empty, stage, BattleFriend.DebuffType.BOMB);
            }
        }

        public void DebuffNinjaToPlayer(int stage)
        {
            if (stage == 0)
            {
                var mid = SelectRandomPlayer();
                if (string.IsNullOrEmpty(mid))
                {
                    return;
                }
                readyInfo.AddVictim(mid, stage, BattleFriend.DebuffType.NINJA);
            }
            else
            {
                readyInfo.AddVictim(string.Empty, stage, BattleFriend.DebuffType.NINJA);
            }
        }

        /// <summary>
        /// Collects the mids of every slot holding a player other than the local one and returns a
        /// shuffled pick, or null when there are none.
        /// </summary>
        private string SelectRandomPlayer()
        {
            var candidates = new List<string>();
            for (int i = 0; i < battleFriends.Length; i++)
            {
                var mid = battleFriends[i].GetComponent<BattleFriend>().mid;
                if (string.IsNullOrEmpty(mid))
                {
                    continue;
                }

                if (!ZenleTiaUtils.IsMyMid(mid))
                {
                    candidates.Add(mid);
                }
            }

            if (candidates.Count > 0)
            {
                var shuffled = candidates.Shuffle();
                return shuffled[0];
            }

            return null;
        }

        private List<int> debuffBombPlayer = new List<int>();

        /// <summary>
        /// Records every slot index whose mid matches the target, and sets isAttackedBomb when the
        /// target is the local player.
        /// </summary>
        void ReadyAttackedBomb(MatchPlayer fromPlayer, MatchPlayer toPlayer)
        {
            for (int i = 0; i < battleFriends.Length; i++)
            {
                if (battleFriends[i].GetComponent<BattleFriend>().mid == toPlayer.mid)
                {
                    debuffBombPlayer.Add(i);
                }
            }

            if (ZenleTiaUtils.IsMyMid(toPlayer.mid))
            {
                isAttackedBomb = true;
            }
        }

        /// <summary>
        /// Slots without playerInfo are skipped, so this returns null until a slot holding the
        /// local player's mid has been filled.
        /// </summary>
        private BattleFriend GetMyInfo()
        {
            foreach (var obj in battleFriends)
            {
                if (obj == null)
                {
                    continue;
                }

                var bf = obj.GetComponent<BattleFriend>();
                if (bf == null)
                {
                    continue;
                }

                if (bf.playerInfo == null)
                {
                    continue;
                }

                if (ZenleTiaUtils.IsMyMid(bf.mid))
                {
                    return bf;
                }
            }

            return null;
        }

        public void ShowBlockPlusEffect()
        {
            blockPlusIcon.GetComponent<TweenScale>().ResetToBeginning();
            blockPlusIcon.GetComponent<TweenScale>().PlayForward();

            blockPlusEffect.SetActive(true);
            blockPlusEffect.GetComponent<TweenScale>().ResetToBeginning();
            blockPlusEffect.GetComponent<TweenScale>().PlayForward();
            blockPlusEffect.GetComponent<TweenAlpha>().ResetToBeginning();
            blockPlusEffect.GetComponent<TweenAlpha>().PlayForward();
        }

        public void HideBlockPlusEffect()
        {
            blockPlusIcon.GetComponent<TweenScale>().enabled = false;
            blockPlusIcon.transform.localScale = Vector3.one;

            blockPlusEffect.SetActive(false);
        }

        /// <summary>
        /// Works like CooldownBlind: touch off, early return with touch still off when no items are
        /// left, otherwise fill drops from 1 to 0 over cooldownTime and touch comes back on.
        /// </summary>
        public IEnumerator CooldownBlockPlus(float cooldownTime)
        {
            gameManager.EnableTouchBlockPlusItem(false);

            if (gameManager.GetBlockPlusItemCount() <= 0)
            {
                yield break;
            }

            var diff = 0.05f / cooldownTime;
            var fill = 1f;

            blockPlusCooldown.SetActive(true);

            while (true)
            {
                if (fill <= 0f)
                {
                    blockPlusCooldown.SetActive(false);
                    gameManager.EnableTouchBlockPlusItem(true);
                    break;
                }

                blockPlusCooldown.GetComponent<UISprite>().fillAmount = fill;
                yield return new WaitForSeconds(0.05f);
                fill -= diff;
            }
        }

        /// <summary>
        /// The broadcast carries no victim, because every other player gets the plus blocks.
        /// Locally, infinite mode animates through the effect component, and staged mode flies an
        /// effect from the footer button to each other active slot.
        /// </summary>
        private void OnPlusBlockItemClicked()
        {
            gameManager.UseItem(GoodsType.PLUS_BLOCK_ITEM);

            StartCoroutine(CooldownBlockPlus(4f + debuffBlineTimeDelay));

            SoundManager.instance.StopSound("se_combo_max");
            SoundManager.instance.PlaySound("se_combo_pig", false);

            var bi = new BroadcastInfo
            {
                debuffType = BattleFriend.DebuffType.PLUSB_LOCK,
            };

            SendBroadcast(bi);

            if (infiniteBlocks)
            {
                battleFriendEffect.AttackPlayers(BattleFriend.DebuffType.PLUSB_LOCK);
            }
            else
            {
                PlayBlockPlusEffect(LocalInfo.instance.User.mid, null);
            }
        }

        /// <summary>
        /// Handles a plus-block broadcast from another player. Infinite mode changes blocks at
        /// once; staged mode waits until the incoming effect has reached the local slot.
        /// </summary>
        private void ApplyBlockCreationItem(MatchPlayer itemUser)
        {
            if (itemUser == null)
            {
                return;
            }

            // except me
            if (ZenleTiaUtils.IsMyMid(itemUser.mid))
            {
                return;
            }

            var lineUser = itemUser.userMatch.matchRanking.lineFriend;

            if (infiniteBlocks)
            {
                battleFriendEffect.AttackedByOtherPlayer(itemUser.mid, BattleFriend.DebuffType.PLUSB_LOCK);
                gameManager.ChangeBlock(GameLogic.Blocks.PLUS_BLOCK, 2, lineUser);

            }
            else
            {
                // If lineUser is null the attacker id is null, and PlayBlockPlusEffect runs the
                // callback at once without an effect.
                PlayBlockPlusEffect(lineUser?.mid, () =>
                {
                    gameManager.ChangeBlock(GameLogic.Blocks.PLUS_BLOCK, 2, lineUser);
                });
            }
        }

        /// <summary>
        /// If the local player attacked, one effect flies from the footer button to every other
        /// active slot; otherwise one effect flies from the attacker's slot to the local slot.
        /// onDone runs once all effects end, or at once when there is no source or target.
        /// </summary>
        private void PlayBlockPlusEffect(string attackerId, System.Action onDone)
        {
            if (string.IsNullOrEmpty(attackerId))
            {
                if (onDone != null)
                {
                    onDone();
                }
                return;
            }

            bool amIAttacker = ZenleTiaUtils.IsMyMid(attackerId);
            Transform fromTransform = null;
            List<Transform> toTransforms = new List<Transform>();

            if (amIAttacker)
            {
                fromTransform = footer.transform.Find("BlockPlus/Icon");

                foreach (var friendObject in battleFriends)
                {
                    if (!friendObject.activeInHierarchy)
                    {
                        continue;
                    }

                    var bf = friendObject.GetComponent<BattleFriend>();
                    if (bf.mid != attackerId)
                    {
                        toTransforms.Add(bf.transform);
                    }
                }
            }
            else
            {
                // attacker
                var bf = FindActiveBattleFriend(attackerId);
                if (bf != null)
                {
                    fromTransform = bf.transform;
                }

                // others (me)
                bf = FindActiveBattleFriend(LocalInfo.instance.User.mid);
                if (bf != null)
                {
                    toTransforms.Add(bf.transform);
                }
            }

            var effectParentTransform = header.transform;

            if (fromTransform == null || toTransforms.Count == 0)
            {
                // something wrong...
                if (onDone != null)
                {
                    onDone();
                }
                return;
            }

            // The checker is created with the number of targets and calls onDone after that many
            // ActionDone calls.
            var countChecker = ActionCountChecker.NewChecker(toTransforms.Count, onDone);

            // create some effects
            foreach (var eachToTransform in toTransforms)
            {
                GameObject effectPrefab = amIAttacker ? plusBlockEffectPrefab : plusBlockBeingAttackedEffectPrefab;

                GameObject effectObj = NGUITools.AddChild(effectParentTransform.gameObject, effectPrefab);
                var moveAnim = effectObj.GetOrAddCompopent<ObjectMoveAnim>();
                // A prefab without a move component still counts one action as done, so the
                // checker reaches its count and onDone still runs.
                if (moveAnim == null)
                {
                    TLog.LogWarning("invalid effect prefab... need ObjectMoveAnim component. prefab name: ", effectPrefab.name);
                    countChecker.ActionDone();
                    continue;
                }

                moveAnim.Move(fromTransform, eachToTransform, onPlayDone: () =>
                {
                    countChecker.ActionDone();
                });
            }
        }

        /// <summary>
        /// Only active slots are searched, so in staged mode the hidden slots of absent players
        /// never match.
        /// </summary>
        private BattleFriend FindActiveBattleFriend(string mid)
        {
            if (!string.IsNullOrEmpty(mid) && battleFriends != null)
            {
                foreach (var friendObject in battleFriends)
                {
                    if (!friendObject.activeInHierarchy)
                    {
                        continue;
                    }

                    var bf = friendObject.GetComponent<BattleFriend>();
                    if (bf.mid == mid)
                    {
                        return bf;
                    }
                }
            }

            return null;
        }
        #region --- Infinite Mode

        /// <summary>
        /// In infinite mode blocks are clickable only until the board has been marked full; staged
        /// mode always allows clicks.
        /// </summary>
        public bool CanBlockClickable()
        {
            var blockClickable = true;
            if (infiniteBlocks != null)
            {
                return noBlankSpaceState != blockClickable;
            }

            return true;
        }

        /// <summary>
        /// Infinite mode only. The first time the board has no blank cell while playing, it pauses
        /// the timer, blocks touch and marks the local slot full. If more than two players in the
        /// last ranking are not over, it asks the room to process a stage change.
        /// </summary>
        public void RefreshBlockSpaceWarning()
        {
            if (infiniteBlocks)
            {
                if (noBlankSpaceState == false && gameLogic.blankBlockCount == 0 && playStatus == PlayType.PLAY)
                {
                    TLog.LogWarning("full blocks.... pause play.");

                    noBlankSpaceState = true;
                    timeManager.SetPause();

                    gameManager.DisableBlockTouch();
                    SceneManager.instance.DisableTouchScreen();

                    var me = GetMyInfo() as BattleFriendForInfiniteBlocks;
                    if (me)
                    {
                        me.SetNoBlankSpaceState();
                    }

                    // Counts from playerSort, which is the ranking from the last ShowPlayers call,
                    // not a fresh match state.
                    int remainCount = 0;
                    foreach (var p in playerSort)
                    {
                        if (p.over == false)
                        {
                            remainCount++;
                        }
                    }

                    if (remainCount > 2)
                    {
                        matchRoom.SetForceProcessStageChange();
                    }
                }
                else
                {
                    // In every other case, including after the board was marked full, the warning
                    // shows when 30 or fewer blank cells remain and hides otherwise.
                    var showEffect = (gameLogic.blankBlockCount <= 30f);
                    ShowLackBlockSpacesEffect(showEffect);
                }
            }
        }

        public void SetBlockSpaceWarningOff()
        {
            ShowLackBlockSpacesEffect(false);
        }

        /// <summary>
        /// Returns early when the state is unchanged, so the looping warning sound is not restarted
        /// on every refresh. In staged mode infiniteBlocks is null and this does nothing.
        /// </summary>
        private void ShowLackBlockSpacesEffect(bool show)
        {
            if (infiniteBlocks == false || lackBlockSpaces == show)
            {
                return;
            }

            lackBlockSpaces = show;

            if (lackBlockSpacesEffect)
            {
                lackBlockSpacesEffect.SetActive(show);
            }

            if (show)
            {
                SoundManager.instance.PlaySound("close_soon", true);
            }
            else
            {
                SoundManager.instance.StopSound("close_soon");
            }
        }
        #endregion

        /// <summary>
        /// Decides clear or fail, stops play, marks the winner's slot and plays the mode's result
        /// sequence. ForceExitGame calls it with no players, no result and a forced fail.
        /// </summary>
        private void FinishBattle(List<MatchPlayer> matchPlayers, bool showResult = true, bool forceFail = false)
        {
            var didClear = gameManager.GetRemainBlock() <= 0;

            // In infinite mode the result does not depend on remaining blocks: a player wins by
            // not being over. If the local player is missing from the list, the full-board flag
            // decides instead.
            if (infiniteBlocks)
            {
                // my blocks is remain. I'm the loser...
                var me = matchPlayers?.Find(mp => mp.mid == LocalInfo.instance.User.mid);
                if (me != null)
                {
                    didClear = (me.over == false);
                }
                else
                {
                    TLog.LogWarning("fail to find my player info in MatchPlayers.");
                    didClear = (noBlankSpaceState == false);
                }
            }

            if (forceFail)
            {
                didClear = false;
            }

            if (didClear)
            {
                gameManager.SetCleared(true);
                timeManager.SetClear();
            }
            else
            {
                gameManager.SetCleared(false);
                timeManager.SetFail();
            }

            gameManager.PausePlay();
            gameManager.ReleaseHint();
            gameManager.ReleaseHammerMode();
            gameManager.DisableBlockTouch();

            HideBlindEffect();
            HideBlockPlusEffect();

            battleTimeBar.transform.Find("Background").GetComponent<TweenPosition>().enabled = false;

            if (showResult == true)
            {
                // Only the first slot whose player is flagged winner is shown as winning; the loop
                // stops there.
                for (int i = 0; i < battleFriends.Length; i++)
                {
                    MatchPlayer player = matchPlayers.Find(r => r.winner && r.mid == battleFriends[i].GetComponent<BattleFriend>().mid);

                    if (player != null)
                    {
                        battleFriends[i].GetComponent<BattleFriend>().ShowPlayer(player, BattleFriend.PlayerStatus.WIN, 0, 0);
                        break;
                    }
                }
            }

            // Stopping by name works because OnTimer starts this coroutine by the same string
            // name.
            StopCoroutine("SetTimeForBattle");

            if (showResult == true)
            {
                if (ZenleTiaUtils.IsInfiniteBlockMode() == false)
                {
                    // 일반 배틀 모드
                    bool isTimeOver = true;

                    // It counts as a time over unless some player has zero blocks remaining. For
                    // example, a total of 100 with 100 removed and 0 added is a finish at the goal
                    // instead.
                    foreach (MatchPlayer player in matchPlayers)
                    {
                        if (totalRemovableBlockCount - player.removedBlocks + player.addedBlocks == 0)
                        {
                            isTimeOver = false;
                            break;
                        }
                    }

                    if (isTimeOver)
                    {
                        SceneManager.instance.ChangeDimDepth(29);
                        timeGauge.SetActive(false);
                        battleResultAnimation.ShowTimeOver(delegate ()
                        {
                            battleResultAnimation.Show(true, true);
                        });
                    }
                    else
                    {
                        SoundManager.instance.PlaySound("se_finish_1", false);

                        // The flag is drawn at depth 25 during the goal effect, and the old depth
                        // is restored when the scale tween ends, before the result animation
                        // starts.
                        var currentDepth = goal.transform.Find("Flag").GetComponent<UISprite>().depth;
                        goal.transform.Find("Flag").GetComponent<UISprite>().depth = 25;
                        EventDelegate.Set(goal.GetComponent<TweenScale>().onFinished, delegate ()
                        {
                            goal.transform.Find("Effect").gameObject.SetActive(false);
                            goal.transform.Find("Flag").GetComponent<UISprite>().depth = currentDepth;
                            SceneManager.instance.ChangeDimDepth(29);
                            StartCoroutine(ShowResultAnimation());
                        });

                        goal.transform.Find("Effect").gameObject.SetActive(true);
                        goal.GetComponent<TweenScale>().PlayForward();
                    }
                }
                else
                {
                    // 무한대전 모드
                    battleResultAnimation.ShowInfiniteBattleResult(didClear, () =>
                    {
                        SoundManager.instance.PlaySound("se_finish_1", false);
                        SceneManager.instance.ChangeDimDepth(29);
                        battleResultAnimation.ShowBattleResult(didClear);
                    });
                }
            }

            StartCoroutine("HintForEnd");
        }

        /// <summary>
        /// Only when blocks are left on the board: after 3.5 seconds the last hint is shown for 2
        /// seconds, then touch on the board is disabled again.
        /// </summary>
        IEnumerator HintForEnd()
        {
            if (gameManager.GetRemainBlock() <= 0)
            {
                yield break;
            }

            yield return new WaitForSeconds(3.5f);
            StartCoroutine(SingletonGameobject<ManualHint>.instance.UseLastHint());

            yield return new WaitForSeconds(2f);
            SingletonGameobject<ManualHint>.instance.ReleaseHint();
            gameManager.DisableBlockTouch();
        }

        IEnumerator ShowResultAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            battleResultAnimation.Show(true, true);
        }

        void ShowResult()
        {
            SceneManager.instance.ShowLayer("ResultBattleLayer", SceneManager.HidePrevLayerType.ALL, new object[] { matchKey });
        }

        /// <summary>
        /// The battle is finished as a fail with no result shown before the room is left, then the
        /// optional callback runs.
        /// </summary>
        public void ForceExitGame(System.Action onDone)
        {
            FinishBattle(null, false, true);
            matchRoom.ForceLeaveRoom();

            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// The current match settings are copied into SharedData before the Battle scene reloads,
        /// so the next Init, including the block generation settings, starts from them.
        /// </summary>
        public void SetNewMatch()
        {
            SharedData.instance.isPlayAgainANewMatch = true;
            SharedData.instance.matchNumUser = matchRoom.match.numUser;
            SharedData.instance.matchDifficulty = matchRoom.match.difficulty;
            SharedData.instance.matchModeType = matchRoom.match.matchMode;
            SharedData.instance.blockGenerations = matchRoom.match.blockGenerations;
            SceneManager.instance.GoToScene("Battle");
        }

        /// <summary>
        /// If the room has already closed, failure is reported after 5 seconds. Otherwise the
        /// answer comes from OnRematch, or from OnClose, which calls FailReMatch because
        /// isWaitingReMatch is set.
        /// </summary>
        public void SetReMatch()
        {
            SceneManager.instance.ShowLoading();
            isWaitingReMatch = true;
            matchRoom.SetRematch();

            if (isAvailableReMatch == false)
            {
                StartCoroutine(WaitingReMatchToFail());
            }
        }

        IEnumerator WaitingReMatchToFail()
        {
            yield return new WaitForSeconds(5f);
            FailReMatch();
        }

        private void FailReMatch()
        {
            TLog.LogWarning("FailReMatch()");

            SharedData.instance.isMatchWithFriend = false;
            SceneManager.instance.HideLoading();

            var message = ScriptLocalization.Get("Text.Battle.FailReMatch");
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message);
        }
        /// <summary>
        /// Shrinks the 344-pixel gauge by elapsed/limit and adds a 12-pixel minimum. With a
        /// 60-second limit and 15 seconds elapsed, 15 × 5.733 truncates to 86, giving 12 + 258 =
        /// 270 pixels. Each tick also adds a second to the time manager, and each OnTimer restarts
        /// this from the server's elapsed time.
        /// </summary>
        IEnumerator SetTimeForBattle(float elapsed)
        {
            int minWidth = 12;
            while (true)
            {
                timeGauge.GetComponent<UISprite>().width = minWidth + ((int)344 - (int)(elapsed * ((float)344 / (float)matchTimeLimit)));
                elapsed++;

                timeManager.AddPassedTime(1f);

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// The flag makes this run once per battle, so the looping timeup sound is started only
        /// once.
        /// </summary>
        void SetSomeoneWillEnd()
        {
            if (isSomeoneWillEndMode == false)
            {
                isSomeoneWillEndMode = true;

                hurryUp.SetActive(true);
                hurryUp.transform.Find("Inner").GetComponent<TweenAlpha>().PlayForward();
                hurryUp.transform.Find("Outer").GetComponent<TweenAlpha>().PlayForward();

                SoundManager.instance.PlaySound("se_timeup", true);
            }
        }

        /// <summary>
        /// The tweens are disabled and reset so that a later SetSomeoneWillEnd plays them from the
        /// start.
        /// </summary>
        void ReleaseSomeoneWillEnd()
        {
            hurryUp.SetActive(false);

            hurryUp.transform.Find("Inner").GetComponent<TweenAlpha>().enabled = false;
            hurryUp.transform.Find("Outer").GetComponent<TweenAlpha>().enabled = false;
            hurryUp.transform.Find("Inner").GetComponent<TweenAlpha>().ResetToBeginning();
            hurryUp.transform.Find("Outer").GetComponent<TweenAlpha>().ResetToBeginning();

            SoundManager.instance.StopSound("se_timeup");
        }

        void PauseBattle()
        {
            gameManager.Pause();
        }

        /// <summary>
        /// The message is JSON with debuffType as an int, debuffTime, targetStage, and a toPlayer
        /// object holding only the mid when a victim is named. OnBroadcast reads it back as
        /// BroadcastInfo.
        /// </summary>
        void SendBroadcast(BroadcastInfo info)
        {
            Hashtable to = null;
            if (info.toPlayer != null)
            {
                to = new Hashtable();
                to.Add("mid", info.toPlayer.mid);
            }

            Hashtable param = new Hashtable();
            param.Add("debuffType", (int)info.debuffType);
            param.Add("debuffTime", info.debuffTime);

            if (to != null)
            {
                param.Add("toPlayer", to);
            }

            param.Add("targetStage", info.targetStage);

            matchRoom.Broadcast(JsonMapper.ToJson(param));
        }

        public void SetClientState(int removedExpBlockCount, int removedTreasureExpBlockCount)
        {
            Hashtable param = new Hashtable();
            param.Add("expRemovedBlocks", removedExpBlockCount);
            param.Add("treasureRemovedBlocks", removedTreasureExpBlockCount);

            matchRoom.SetClientState(JsonMapper.ToJson(param));
        }

        private bool isStarted = false;

        /// <summary>
        /// If progress arrives before the countdown has reached zero, the game is treated as
        /// started.
        /// </summary>
        void FixCountdownTimer()
        {
            if (isStarted == false)
            {
                OnCountdown(0);
            }
        }

        public bool IsFriendMatch() { return isAvailableReMatch; }
        public bool GetIsStarted() { return isStarted; }

        /// <summary>
        /// The remaining time is floored, so any value under 1 second, such as 0.7, counts as
        /// started.
        /// </summary>
        public void OnCountdown(float remain)
        {
            Logger.Debug("========> onCountDown:" + remain);
            var elapsed = System.Math.Floor(remain);
            if (elapsed <= 0)
            {
                isStarted = true;
            }
        }

        /// <summary>
        /// Ninja debuffs aimed at this phase are placed before loading hides. PLAY is only set once
        /// the pet info sequence finishes.
        /// </summary>
        public void StartGame()
        {
            CreateNinja();

            HideLoading();
            StartCoroutine(petInformation.ShowBattlePetInfo(MapData.instance.currentPhase, () =>
            {
                gameManager.Ready();
                playStatus = PlayType.PLAY;
            }));
        }

        /// <summary>
        /// Each server tick restarts the time bar from the server's elapsed time. In staged mode
        /// hurry-up starts when 7 or fewer whole seconds remain; for example, a 90-second limit at
        /// 83.4 seconds elapsed leaves 7.
        /// </summary>
        public void OnTimer(float elapsed)
        {
            // Timer start
            StopCoroutine("SetTimeForBattle");
            StartCoroutine("SetTimeForBattle", elapsed);

            if(infiniteBlocks == null)
            {
                if (matchTimeLimit - (int)elapsed <= hurryUpTime)
                {
                    gameManager.SetHurryUp();
                }
            }
        }

        public void OnEnd(List<MatchPlayer> matchPlayers)
        {
            Logger.Debug("========> onEnd");
            // Set before FinishBattle, so a SetNextStage coroutine still animating sees FINISH and
            // keeps touch disabled instead of resuming play.
            playStatus = PlayType.FINISH;

            ReleaseSomeoneWillEnd();
            gameManager.ReleaseHurryUp();
            SetBlockSpaceWarningOff();

            FinishBattle(matchPlayers, true);
        }

        public void OnProgressChange(MatchState matchState)
        {
            Logger.Debug("========> onProgressChange> removed: " + matchRoom.removedBlocks + ", added: ", matchRoom.addedBlocks);

            FixCountdownTimer();

            // Ranks are updated before StageProgress checks whether any opponent is close to
            // finishing.
            ShowPlayers(matchState);
            StageProgress(matchState.players);
        }

        public void OnClose()
        {
            Logger.Debug("========> onClose");

            // After the room closes, rematch is no longer possible; a rematch request already
            // waiting fails at once.
            isAvailableReMatch = false;
            if (isWaitingReMatch == true)
            {
                FailReMatch();
            }
        }

        public void OnCancel()
        {
            Logger.Debug("========> onCancel");
        }

        public void OnWaitingRematch()
        {
            Logger.Debug("========> onWaitingRematch");
        }

        public void OnRematch(string rematchKey)
        {
            Logger.Debug("========> onRematchKey:" + rematchKey);

            // The rematch key and match settings are stored in SharedData before the Battle scene
            // is reloaded for the rematch.
            SharedData.instance.rematchKey = rematchKey;
            SharedData.instance.matchNumUser = matchRoom.match.numUser;
            SharedData.instance.matchDifficulty = matchRoom.match.difficulty;
            SharedData.instance.matchModeType = matchRoom.match.matchMode;
            SharedData.instance.blockGenerations = matchRoom.match.blockGenerations;
            SceneManager.instance.GoToScene("Battle");
        }

        public void OnSave()
        {
            Logger.Debug("========> onSave");

            ShowResult();
        }

        /// <summary>
        /// Messages with no sender, no text or unparsable JSON are logged and dropped. Blind and
        /// plus-block are handled in both modes; bomb and ninja become delayed blocks in infinite
        /// mode, and in staged mode they are marked as used in the attacker's ready data.
        /// </summary>
        public void OnBroadcast(MatchPlayer fromPlayer, string msg)
        {
            Logger.Debug("========> onBroadcast:" + (fromPlayer != null ? fromPlayer.mid : string.Empty) + "/" + (!string.IsNullOrEmpty(msg) ? msg : string.Empty));

            if (fromPlayer == null)
            {
                TLog.LogWarning("fromPlayer is null");
                return;
            }

            if (string.IsNullOrEmpty(msg))
            {
                TLog.LogWarning("message is null");
                return;
            }

            var info = JsonMapper.ToObject<BroadcastInfo>(msg);
            if (info == null)
            {
                TLog.LogWarning("fail to parse BroadcastInfo");
                return;
            }

            if (info.debuffType == BattleFriend.DebuffType.BLIND)
            {
                ShowDebuffBlindAnim(fromPlayer, info.toPlayer, (float)info.debuffTime);
            }

            if (info.debuffType == BattleFriend.DebuffType.PLUSB_LOCK)
            {
                ApplyBlockCreationItem(fromPlayer);
            }

            // In infinite mode bomb and ninja arrive as broadcasts from ApplyPetSkill with no
            // victim, so every receiver queues the matching block credited to the sender.
            if (infiniteBlocks)
            {
                var blocks = GameLogic.Blocks.NORMAL;
                switch (info.debuffType)
                {
                    case BattleFriend.DebuffType.NINJA:
                        blocks = GameLogic.Blocks.PVP_NPC;
                        break;

                    case BattleFriend.DebuffType.BOMB:
                        blocks = GameLogic.Blocks.PVP_BOMB;
                        break;
                }

                if (blocks != GameLogic.Blocks.NORMAL)
                {
                    infiniteBlocks.AppendDelayCreation(fromPlayer.mid, GameLogic.BlockCreationInfo.CreateWithOtherUser(blocks, fromPlayer.mid), 2);

                    battleFriendEffect.AttackedByOtherPlayer(fromPlayer.mid, info.debuffType);
                }
            }
            else
            {
                // In staged mode the victim broadcasts the attacker's mid as toPlayer (see
                // CheckMyDebuff). Every client then finds the attacker's slot and nulls the
                // entries for that stage and type aimed at the victim or at anyone, so they do not
                // fire again.
                if (info.debuffType == BattleFriend.DebuffType.BOMB || info.debuffType == BattleFriend.DebuffType.NINJA)
                {
                    if (battleFriends != null)
                    {
                        for (int i = 0; i < battleFriends.Length; i++)
                        {
                            if (battleFriends[i] == null)
                            {
                                continue;
                            }

                            BattleFriend bf = battleFriends[i].GetComponent<BattleFriend>();
                            if (bf == null)
                            {
                                continue;
                            }

                            if (bf.playerInfo == null)
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(bf.playerInfo.readyParam))
                            {
                                continue;
                            }

                            if (info.toPlayer.mid != bf.mid)
                            {
                                continue;
                            }

                            var targetReadyInfo = JsonAliasMapper.ToObject<MatchReadyInfo>(bf.playerInfo.readyParam);
                            if (targetReadyInfo.debuffMerGung != null)
                            {
                                for (int j = 0; j < targetReadyInfo.debuffMerGung.Count; j++)
                                {
                                    if (targetReadyInfo.debuffMerGung[j].debuffType == info.debuffType &&
                                        targetReadyInfo.debuffMerGung[j].targetStage == info.targetStage)
                                    {
                                        if (string.IsNullOrEmpty(targetReadyInfo.debuffMerGung[j].toPlayer) ||
                                            targetReadyInfo.debuffMerGung[j].toPlayer == fromPlayer.mid)
                                        {
                                            targetReadyInfo.debuffMerGung[j] = null;
                                        }
                                    }
                                }
                            }

                            // The edited entries are written back into readyParam, which later
                            // CheckMyDebuff calls parse again; they skip the nulled entries.
                            bf.playerInfo.readyParam = JsonMapper.ToJson(targetReadyInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CheckMyDebuff also broadcasts that the ninja debuff was used, so the block is created
        /// only once per phase.
        /// </summary>
        public void CreateNinja()
        {
            if (CheckMyDebuff(BattleFriend.DebuffType.NINJA) == BattleFriend.DebuffType.NINJA)
            {
                gameLogic.CreateNinjaBlock();
            }
        }

        /// <summary>
        /// Refreshes each slot's player data by mid. In infinite mode a local player marked over
        /// leaves the room and gets screen touch back; a full board not yet marked over asks the
        /// room again to process the stage change.
        /// </summary>
        public void UpdatePlayers(List<MatchPlayer> matchPlayers)
        {
            if (matchPlayers == null)
            {
                return;
            }

            for (int i = 0; i < battleFriends.Length; i++)
            {
                var bf = battleFriends[i].GetComponent<BattleFriend>();
                if (bf == null)
                {
                    continue;
                }

                var foundOne = matchPlayers.Find(m => m.mid == bf.mid);
                if (foundOne != null)
                {
                    bf.playerInfo = foundOne;
                }
            }

            if (infiniteBlocks)
            {
                var me = matchPlayers.Find(m => ZenleTiaUtils.IsMyMid(m.mid));
                if (me != null)
                {
                    if (me.over == true)
                    {
                        TLog.Log("--- infinite mode.. force game over.");
                        matchRoom.ForceLeaveRoom();

                        SceneManager.instance.EnableTouchScreen();
                    }
                    else
                    {
                        if (noBlankSpaceState == true)
                        {
                            matchRoom.SetForceProcessStageChange();

                            TLog.LogWarning("no remain blank block space... but player.over is not true..");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans each opponent's ready data for a debuff entry set for the current phase and aimed
        /// at the local player or at anyone, optionally filtered by type. The first match is
        /// announced to everyone with the attacker as toPlayer, and its type is returned.
        /// </summary>
        public BattleFriend.DebuffType CheckMyDebuff(BattleFriend.DebuffType baseType = BattleFriend.DebuffType.None)
        {
            if (battleFriends == null)
            {
                return BattleFriend.DebuffType.None;
            }

            for (int i = 0; i < battleFriends.Length; i++)
            {
                if (battleFriends[i] == null)
                {
                    continue;
                }

                BattleFriend bf = battleFriends[i].GetComponent<BattleFriend>();
                if (bf == null)
                {
                    continue;
                }

                if (bf.playerInfo == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(bf.playerInfo.readyParam))
                {
                    continue;
                }

                if (ZenleTiaUtils.IsMyMid(bf.mid))
                {
                    continue;
                }

                var readyInfo = JsonAliasMapper.ToObject<MatchReadyInfo>(bf.playerInfo.readyParam);
                if (readyInfo.debuffMerGung != null)
                {
                    foreach (var matchDebuffItem in readyInfo.debuffMerGung)
                    {
                        if (matchDebuffItem == null || ZenleTiaUtils.IsMyMid(readyInfo.mid))
                        {
                            continue;
                        }

                        if (baseType != BattleFriend.DebuffType.None && matchDebuffItem.debuffType != baseType)
                        {
                            continue;
                        }

                        // For example, an opponent whose pet slot 1 rolled a bomb records a stage
                        // 1 entry with no victim, which fires for every other player when the
                        // current phase is 1.
                        if (matchDebuffItem.targetStage == MapData.instance.currentPhase)
                        {
                            if (string.IsNullOrEmpty(matchDebuffItem.toPlayer) || ZenleTiaUtils.IsMyMid(matchDebuffItem.toPlayer))
                            {
                                var bi = new BroadcastInfo
                                {
                                    debuffType = matchDebuffItem.debuffType,
                                    toPlayer = new MatchPlayer { mid = readyInfo.mid },
                                    targetStage = matchDebuffItem.targetStage,
                                    debuffTime = 0,
                                };

                                SendBroadcast(bi);
                                return matchDebuffItem.debuffType;
                            }
                        }
                    }
                }
            }

            return BattleFriend.DebuffType.None;
        }

        /// <summary>
        /// Staged mode only. Each of the three pet slots rolls its ninja and bomb skills, and the
        /// slot index 0 to 2 becomes the target stage. rand.Next(1, 100) gives 1 to 99, so a skill
        /// point of 30 succeeds on 30 of 99 values.
        /// </summary>
        private void CastBattlePetSkils()
        {
            if (ZenleTiaUtils.IsInfiniteBlockMode())
            {
                // no longer need it. all set in server info.
                return;
            }

            for (int i = 0; i < 3; i++)
            {
                Pet pet = PetInspector.instance.GetPetBySlotIndex(i + 1);
                if (pet == null || pet.num < 0)
                {
                    continue;
                }

                PetSkill[] petSkills = PetInspector.instance.GetPetSkills(pet.num);
                if (petSkills == null || petSkills.Length <= 0)
                {
                    continue;
                }

                for (int j = 0; j < petSkills.Length; j++)
                {
                    if (petSkills[j].skillType == PET_SKILL_TYPE.PVP_TUTU_BLOCK)
                    {
                        float result = PetInspector.instance.GetPetSkillPoint(pet.num, petSkills[j].skillType);
                        System.Random rand = new System.Random();
                        int randPoint = rand.Next(1, 100);
                        if (randPoint <= result)
                        {
                            DebuffNinjaToPlayer(i);
                        }
                    }
                    else if (petSkills[j].skillType == PET_SKILL_TYPE.PVP_BOMB_ATTACK)
                    {
                        float result = PetInspector.instance.GetPetSkillPoint(pet.num, petSkills[j].skillType);
                        System.Random rand = new System.Random();
                        int randPoint = rand.Next(1, 100);
                        if (randPoint <= result)
                        {
                            DebuffBombToPlayer(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the pet skill to a debuff, broadcasts it without a victim so every other player's
        /// OnBroadcast queues the block, and plays the local attack effect. Any other skill type
        /// only logs a warning.
        /// </summary>
        public void ApplyPetSkill(int petSlotIndex, int petNumber, PET_SKILL_TYPE petSkillType)
        {
            var debuffType = BattleFriend.DebuffType.None;
            switch (petSkillType)
            {
                case PET_SKILL_TYPE.PVP_TUTU_BLOCK:
                    debuffType = BattleFriend.DebuffType.NINJA;
                    break;

                case PET_SKILL_TYPE.PVP_BOMB_ATTACK:
                    debuffType = BattleFriend.DebuffType.BOMB;
                    break;

                default:
                    TLog.LogWarningFormat("invalid pet skill {0} to apply...", petSkillType.ToString());
                    break;
            }

            if (debuffType != BattleFriend.DebuffType.None)
            {
                var bi = new BroadcastInfo();
                bi.debuffType = debuffType;

                SendBroadcast(bi);
                battleFriendEffect.AttackPlayers(debuffType);
            }
        }

        /// <summary>
        /// Passes newly created blocks and the board's remaining count to the local slot, if it has
        /// been filled.
        /// </summary>
        public void SetInfiniteBlockCreated(List<GameLogic.BlockCreationInfo> blockCreationInfos)
        {
            var my = GetMyInfo();
            if (my != null)
            {
                my.SetInfiniteBlockCreated(blockCreationInfos, gameLogic.remainBlock);
            }
        }
    }
}
