/*
 * Drives one opponent's slot in the infinite-blocks battle view: a fill bar for block count, an
 * offline marker, a pet-skill effect and debuff animations. Init runs first for each match and
 * resets per-match state, while SetGameInfo supplies the maximum that the fill ratio divides by.
 * ShowPlayer, SetBlockCountChanged and SetInfiniteBlockCreated all feed RefreshBlockCount, which
 * stops moving the bar once SetNoBlankSpaceState has locked it full. AttackBy starts a debuff
 * animation and records it; NoBlankSpace is reverted by a 4-second timer, other debuffs at the
 * next infinite-block creation, and Clear cancels pending timers.
 */
using static Zenletia.Game.GameLogic;
using System;
using System.Collections.Generic;
using Zenletia.Inventory.PetShop;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>
    /// 블록 무한팡팡 배틀친구 클래스.
    /// </summary>
    public class BattleFriendForInfiniteBlocks : BattleFriend
    {
        [SerializeField] private ProgressBarTweener blockProgressBar = null;
        [SerializeField] private UserProfileUI profileUi = null;
        [SerializeField] private GameObject offlineUi = null;
        [SerializeField] private PetImageFrame petImageUi = null;
        [SerializeField] private AnimGroup petSkillAnimGroup = null;

        [SerializeField] private AnimGroupPair localPlayerAnim = null;
        [SerializeField] private AnimGroupPair openAnim = null;
        [SerializeField] private List<DebuffAnimGroup> debuffAnimGroups = null;
        /// <summary>
        /// Divisor for the fill ratio; while it is 0 the bar is drawn empty.
        /// </summary>
        private int maxBlockCount = 0;
        /// <summary>
        /// Once true, RefreshBlockCount ignores every update, so the bar stays full; only Init sets
        /// it back to false.
        /// </summary>
        private bool noBlankSpaceState = false;
        /// <summary>
        /// Debuffs whose animation was found and played; the same type can appear more than once if
        /// AttackBy repeats it.
        /// </summary>
        private List<DebuffType> applyingDebuffs;
        /// <summary>
        /// Maps a timed debuff to its TimerEvent handle so a repeat hit extends the running timer
        /// instead of starting a second one.
        /// </summary>
        private Dictionary<DebuffType, int> applyingDebuffTimerHandles;

        /// <summary>
        /// 열기/닫기 설정.
        /// </summary>
        public bool IsSlotOpen { get; private set; }

        public Transform EffectPosition { get { return profileUi.transform; } }
        public bool IsLocalUser { get; private set; }

        public override void Init(MatchPlayer player, int blocks)
        {
            this.mid = player.mid;
            this.playerInfo = player;
            // Marks the slot that belongs to the current user; only that slot shows pet skills in
            // SetInfiniteBlockCreated.
            this.IsLocalUser = ZenleTiaUtils.IsMyMid(mid);

            this.noBlankSpaceState = false;
            this.blockCreationCount = new Dictionary<string, int>();
            this.applyingDebuffs = new List<DebuffType>();
            this.applyingDebuffTimerHandles = new Dictionary<DebuffType, int>();

            if (player.userMatch != null)
            {
                profileUi.Refresh(player.userMatch.matchRanking.lineFriend);
            }

            PlayAnimGroupPair(this.localPlayerAnim, this.IsLocalUser);

            // Sets the bar instantly with no tween; if SetGameInfo has not run yet, maxBlockCount
            // may still be 0 and the bar shows empty.
            this.RefreshBlockCount(blocks, true);

            if (this.petImageUi != null)
            {
                this.petImageUi.gameObject.SetActive(false);
            }

            if (this.offlineUi != null)
            {
                this.offlineUi.SetActive(false);
            }
        }

        /// <summary>
        /// Cancels every pending debuff timer so no revert callback fires after the slot is
        /// cleared; animations already playing are left as they are.
        /// </summary>
        public override void Clear()
        {
            if(this.applyingDebuffTimerHandles != null)
            {
                foreach(var handle in this.applyingDebuffTimerHandles)
                {
                    TimerEvent.Instance.RemoveTimer(handle.Value);
                }
                this.applyingDebuffTimerHandles.Clear();
            }
        }

        /// <summary>
        /// 슬롯 열기 효과 시작
        /// </summary>
        public void OpenSlot()
        {
            IsSlotOpen = true;
            this.PlayAnimGroupPair(this.openAnim, true);
        }

        /// <summary>
        /// 슬롯 닫기 효과 시작
        /// </summary>
        public void CloseSlot()
        {
            IsSlotOpen = false;
            this.PlayAnimGroupPair(this.openAnim, false);
        }

        public void SetGameInfo(int maxBlockCount)
        {
            this.maxBlockCount = maxBlockCount;
        }

        [Serializable]
        public class AnimGroupPair
        {
            public AnimGroup play;
            public AnimGroup revert;

            /// <summary>
            /// A missing AnimGroup still invokes onDone, so callers waiting on the callback always
            /// continue.
            /// </summary>
            public void Play(Action onDone = null)
            {
                PlayAnimGroup(this.play, onDone);
            }

            public void Revert(Action onDone = null)
            {
                PlayAnimGroup(this.revert, onDone);
            }

            private void PlayAnimGroup(AnimGroup anim, Action onDone = null)
            {
                if(anim != null)
                {
                    anim.Play(onDone);
                }
                else
                {
                    onDone?.Invoke();
                }
            }
        }

        [Serializable]
        public class DebuffAnimGroup
        {
            public BattleFriend.DebuffType debuffType;
            public BattleFriendForInfiniteBlocks.AnimGroupPair animGroupPair = null;
        }

        /// <summary>
        /// Null pairs are ignored, so unset inspector fields cause no error.
        /// </summary>
        private void PlayAnimGroupPair(AnimGroupPair animGroupPair, bool play)
        {
            if (animGroupPair != null)
            {
                if (play == true)
                {
                    animGroupPair.Play();
                }
                else
                {
                    animGroupPair.Revert();
                }
            }
        }

        /// <summary>
        /// Example: blockCount 30 with maxBlockCount 60 gives 0.5, tweened over 0.05 seconds, or
        /// set at once when instanceSet is true.
        /// </summary>
        private void RefreshBlockCount(int blockCount, bool instanceSet = false)
        {
            if (this.noBlankSpaceState == true)
                return;

            // The guard avoids division by zero before SetGameInfo has given a maximum.
            float percent = (this.maxBlockCount > 0) ? (float)blockCount / this.maxBlockCount : 0;
            this.blockProgressBar.SetValue(percent, instanceSet ? 0 : 0.05f);
        }

        #region Refresh
        /// <summary>
        /// 플레이어 정보를 화면에 표시.
        /// </summary>
        public override void ShowPlayer(MatchPlayer player, PlayerStatus status, int rank, int totalGeneratedBlocks)
        {
            // The player counts as online only when online is true and over is false.
            var playerIsOver = true;
            bool isOnline = player.online && !(player.over == playerIsOver);
            this.ShowOnOffLine(isOnline);

            // Net blocks cleared by the player; for example removed 12 and added 2 gives 10, so 50
            // generated blocks show as 40 on the bar.
            int removeBlockCountForBeginner = player.removedBlocks - player.addedBlocks;
            this.RefreshBlockCount(totalGeneratedBlocks - removeBlockCountForBeginner, false);
        }

        /// <summary>
        /// 온라인 / 오프라인 표시 갱신.
        /// </summary>
        public override void ShowOnOffLine(bool isOnLine)
        {
            // While the slot is hidden the marker is not touched, so it keeps its last state until
            // the next call made while active.
            if (this.gameObject.activeInHierarchy == false)
                return;

            if (this.offlineUi != null)
            {
                this.offlineUi.SetActive(!isOnLine);
            }
        }
        #endregion

        #region Debuff
        /// <summary>
        /// 친구를 방해하는 동작 실행.
        /// </summary>
        public override void DebuffPlayer(DebuffType type)
        {
            // Only NoBlankSpace has an effect; any other type is ignored here.
            switch (type)
            {
                case DebuffType.NoBlankSpace:
                    this.AttackBy(type);
                    break;
            }
        }

        public void SetNoBlankSpaceState()
        {
            // Fills the bar instantly before setting the flag, because RefreshBlockCount returns
            // early once the flag is true.
            this.RefreshBlockCount(this.maxBlockCount, true);
            this.noBlankSpaceState = true;
        }

        public void AttackBy(DebuffType debuffType)
        {
            // Records the debuff only when a matching animation exists, so types with no
            // configured animation are never tracked.
            var animGroupPair = this.PlayAnimGroupPair(debuffType, true);
            if (animGroupPair != null)
            {
                this.applyingDebuffs.Add(debuffType);
            }
        }

        public void PetSkillCast(int petCode)
        {
            // Unlike Init, petImageUi is used here without a null check.
            this.petImageUi.Refresh(petCode);

            if (this.petSkillAnimGroup != null)
            {
                this.petSkillAnimGroup.Play();
            }
        }
        #endregion

        #region Block Change Callback
        /// <summary>
        /// Finds the first entry for the type and plays or reverts it; returns the entry or null,
        /// which callers use to decide whether to track or untrack the debuff.
        /// </summary>
        private DebuffAnimGroup PlayAnimGroupPair(DebuffType debuffType, bool play)
        {
            var debuffDuration = 0f;
            var foundDebuffAnimGroup = this.debuffAnimGroups.Find((ag) =>
            {
                return ag.debuffType == debuffType;
            });

            // Only NoBlankSpace has a duration; other types get 0 and no timer, so they stay until
            // reverted elsewhere.
            if(debuffType == DebuffType.NoBlankSpace)
            {
                debuffDuration = 4f;
            }

            if (foundDebuffAnimGroup != null)
            {
                if (play == true)
                {
                    foundDebuffAnimGroup.animGroupPair.Play();

                    // 지속시간 처리
                    if (debuffDuration > 0)
                    {
                        int timerHandle = 0;
                        // A second hit while the timer runs adds 4 more seconds to the same
                        // handle.
                        if (applyingDebuffTimerHandles.TryGetValue(debuffType, out timerHandle))
                        {
                            TimerEvent.Instance.AddTime(timerHandle, debuffDuration);
                        }
                        else
                        {
                            timerHandle = TimerEvent.Instance.NewTimer(debuffDuration, () =>
                            {
                                // On expiry the handle is dropped first, then the animation is
                                // reverted through this same method with play false.
                                this.applyingDebuffTimerHandles.Remove(debuffType);
                                this.PlayAnimGroupPair(debuffType, false);
                            });

                            // Only a positive handle is stored.
                            if(timerHandle > 0)
                            {
                                this.applyingDebuffTimerHandles.Add(debuffType, timerHandle);
                            }
                        }
                    }
                }
                else
                {
                    foundDebuffAnimGroup.animGroupPair.Revert();
                }
            }

            return foundDebuffAnimGroup;
        }

        public override void SetBlockCountChanged(int removedBlockCount, int addedBlockCount, int remainBlockCount)
        {
            this.RefreshBlockCount(remainBlockCount, false);
        }

        /// <summary>
        /// 무한 블럭이 추가되었을때 호출.
        /// </summary>
        public override void SetInfiniteBlockCreated(List<BlockCreationInfo> blockCreationInfos, int remainBlockCount)
        {
            if(blockCreationInfos == null || blockCreationInfos.Count == 0)
                return;

            // The pet skill is shown only in the local user's slot, using the first creation entry
            // with a non-zero PetCode.
            if (this.IsLocalUser == true)
            {
                var foundBlockCreationInfo = blockCreationInfos.Find((bc) => bc.PetCode != 0);
                if(foundBlockCreationInfo != null)
                {
                    this.petImageUi.Refresh(foundBlockCreationInfo.PetCode);

                    if (this.petSkillAnimGroup != null)
                    {
                        this.petSkillAnimGroup.Play();
                    }
                }
            }

            if(this.applyingDebuffs.Count > 0)
            {
                // Iterating backwards keeps indices valid while RemoveAt shrinks the list.
                for(var i = this.applyingDebuffs.Count - 1; i >= 0; --i)
                {
                    var debuffType = this.applyingDebuffs[i];
                    // NoBlankSpace is skipped because its timer reverts it.
                    if (debuffType == DebuffType.NoBlankSpace)
                        continue;

                    if (this.PlayAnimGroupPair(debuffType, false) != null)
                    {
                        this.applyingDebuffs.RemoveAt(i);
                    }
                }
            }

            // Runs after the debuffs are handled, and is still ignored if the no-blank-space lock
            // is on.
            this.RefreshBlockCount(remainBlockCount, false);
        }
        #endregion
    }
}
