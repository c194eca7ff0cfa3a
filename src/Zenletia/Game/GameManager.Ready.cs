/*
 * Runs the start-of-round sequence for the puzzle board and the timed effects that hang off it.
 * Ready plays the READY text, whose finish opens the door through ReadyToOpenDoor, and the door
 * then calls Go, which starts the mode's timer, music, hints, pet skills and special-block
 * animations. ReadyForExtendTime and ReadyForNoMatch resume play through a COUNTDOWN animation,
 * and BugFixForReady calls Continue itself after three seconds if the countdown's callback has not
 * set isBugFixForReady by then. The remaining methods apply the equipped or battle pet's skills,
 * refresh the remaining and removable block counters, gate screen and block touch, and highlight a
 * move or item after five seconds without input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Zenletia.Game.InfiniteBlocks;
using LitJson;

using System.Linq;
using Facebook.Unity;

using Zenletia.Model;
using Zenletia.Model.Log;
using Zenletia.View.Evolution;
using Zenletia.Service;
using Zenletia.Service.IAP.Simple;

using Zenletia.Support;
using Zenletia.BugReport;
using Zenletia.StageDetail;

namespace Zenletia.Game
{
    public partial class GameManager : MonoBehaviour, IGameManagerHelper
    {
        /// <summary>
        /// Removes the NPC blocks with a screen shake; the two callbacks decide whether the NPC
        /// leaves the map (destoryFinishAction) or stays and the board is re-evaluated
        /// (destoryLoseFinishAction).
        /// </summary>
        private void DestroyNpcBlock(BlockNpc.NpcType type ,bool moveTutu = true)
        {
            StartCoroutine(ShakeScreen());
            // Clears both NPC flags in MapData before removing the NPC blocks, so anything reading
            // MapData afterwards sees no NPC.
            System.Action destoryFinishAction = delegate () {
                MapData.instance.SetNpc(false);
                MapData.instance.SetNpcRunAway(false);
                RemoveNpcBlocks();
            };

            // Runs when a runaway NPC survives: optionally moves it (moveTutu) and then recounts
            // removable and remaining blocks, because the board has changed.
            System.Action destoryLoseFinishAction = delegate () {
                if(moveTutu == true)
                    MoveNpcBlock();

                ResetBlockStatus();
            };
            // A runaway NPC has two blocks. Only the second RemoveBlock call gets a callback, so
            // the finish or lose action is handed over once for the pair.
            if(type == BlockNpc.NpcType.RUNAWAY)
            {
                BlockNpcRunAway blockNpcRunAway = blockNpc[0].GetComponent<BlockNpcRunAway>();
                if(blockNpcRunAway.IsTotallyDestroyedBlock() == true)
                {

                    blockNpc[0].GetComponent<BlockNpcRunAway>().RemoveBlock(blockNpcDestroy[0], null);
                    blockNpc[1].GetComponent<BlockNpcRunAway>().RemoveBlock(blockNpcDestroy[1], destoryFinishAction);
                }
                else
                {
                    blockNpc[0].GetComponent<BlockNpcRunAway>().RemoveBlock(blockNpcDestroy[0], null);
                    blockNpc[1].GetComponent<BlockNpcRunAway>().RemoveBlock(blockNpcDestroy[1], destoryLoseFinishAction);

                    blockNpc[0].GetComponent<BlockNpcRunAway>().PlayAnim();
                    blockNpc[1].GetComponent<BlockNpcRunAway>().PlayAnim();
                }
            }
            else
            {
                // Other NPC types hand destoryFinishAction to every element. The first block gets
                // blockNpcDust1 and every later index gets blockNpcDust2.
                for(int i = 0; i < blockNpc.Length; i++)
                {
                    blockNpc[i].GetComponent<BlockNpc>().DestroyAnim(blockNpcDestroy[i], (i == 0 ? blockNpcDust1 : blockNpcDust2), destoryFinishAction);
                }
            }
        }

        /// <summary>
        /// Returns the pet that applies to this round and, as a side effect, loads that pet's
        /// skills into the game state. In battle the pet comes from the phase slot, and in other
        /// modes it is the equipped pet.
        /// </summary>
        private Pet GetPetInfo()
        {
            if(ZenleTiaUtils.IsBattleIngame() == true)
            {
                // Infinite-block battles use no pet, so no skills are applied.
                if(ZenleTiaUtils.IsInfiniteBlockMode() == true)
                    return null;

                // Slots are numbered from 1 while currentPhase starts at 0, so phase 0 reads slot
                // 1.
                Pet battlePetInfo = PetInspector.instance.GetPetBySlotIndex(MapData.instance.currentPhase + 1, true);
                var battlePetSkilList = PetInspector.instance.GetPetSkills(battlePetInfo.num, true, true);

                foreach(var battlePetSkill in battlePetSkilList)
                {
                    if(battlePetSkill.skillType == PET_SKILL_TYPE.PVP_COMBO)
                    {
                        // Adds to comboTime instead of assigning it, so each PVP_COMBO skill, and
                        // each call of this method, extends the combo window further.
                        comboTime += PetInspector.instance.GetPetSkillPoint(battlePetInfo.num, battlePetSkill.skillType, true);
                    }
                }
                return battlePetInfo;
            }
            else
            {
                var pet = PetInspector.instance.GetEquipPet();
                // A pet value of -1 means no pet is equipped, so the footer pet picture is cleared
                // and hidden.
                if(pet == null || pet.pet == -1)
                {
                footer.transform.Find("Pet2").GetComponent<UITexture>().mainTexture = null;
                footer.transform.Find("Pet2").gameObject.SetActive(false);
                } 
                else
                {
                    var petInfo = PetInspector.instance.GetPetInfo(pet.pet, true);
                    var petSkills = PetInspector.instance.GetPetSkills(petInfo.num, false, true);

                    if(petInfo != null)
                    {
                        footer.transform.Find("Pet2").gameObject.SetActive(true);
                        footer.transform.Find("Pet2").GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureMedium(petInfo.petString);
                    }
                    else
                    {
                        footer.transform.Find("Pet2").GetComponent<UITexture>().mainTexture = null;
                        footer.transform.Find("Pet2").gameObject.SetActive(false);
                    }


                    // Each skill type writes its own field. A later skill of the same type
                    // overwrites the earlier value.
                    foreach(var petSkill in petSkills)
                    {
                        if(petSkill.skillType == Model.PET_SKILL_TYPE.HINT)
                        {
                            // Sets the hint flag and duration, then passes both to AutoHint,
                            // because AutoHint keeps its own copy of the free-hint settings.
                            hasFreeHint = true;
                            freeHintTime = PetInspector.instance.GetPetSkillPoint(petInfo.num, petSkill.skillType, false);

                            AutoHint.instance.InitFreeHintINFO(hasFreeHint, freeHintTime);
                        }
                        else if(petSkill.skillType == Model.PET_SKILL_TYPE.TIME)
                        {
                            // The skill point is cast to int, so any fractional part of the time
                            // bonus is dropped.
                            extendTimeByTimeBlock = (int)PetInspector.instance.GetPetSkillPoint(petInfo.num, petSkill.skillType, false);
                        }
                        else if(petSkill.skillType == PET_SKILL_TYPE.DESTROY)
                        {
                            // destroyBlockByPetRatio is read by SetDestroyBlockByPet as a
                            // percentage threshold for each attempt.
                            hasFreeDestroyBlock = true;
                            destroyBlockByPetRatio = (int)PetInspector.instance.GetPetSkillPoint(petInfo.num, petSkill.skillType, false);
                        }
                    }

                    return petInfo;
                }
            }

            // Reached only when no pet is equipped; in that case no skills are applied.
            return null;
        }
        
        /// <summary>
        /// Polls once a second and makes up to petLevel / 5 + 1 destroy attempts, one for each 10
        /// seconds of play. For example, a level 12 pet allows 12 / 5 + 1 = 3 attempts, at 10, 20
        /// and 30 seconds. The loop stops early when the round is cleared or failed.
        /// </summary>
        IEnumerator SetDestroyBlockByPet()
        {
            int passedTime = 0;
            int increaseCountPerLevel = 5;
            int destroyBlockPerSecond = 10;
            int count = 0;
            int petLevel = PetInspector.instance.GetEquipPet().level;
            string petName = PetInspector.instance.GetPetInfo(PetInspector.instance.GetEquipPet().pet, true).petString;

            // Loads the skill-pop picture for the equipped pet once, before the loop, so
            // DestroyBlockByPet only has to show it.
            footer.transform.Find("Pet2Skill/Pet").GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureSkill(petName);

            while(count < petLevel / increaseCountPerLevel + 1 &&
                timeManager.IsClear() == false && timeManager.IsFail() == false)
            {
                // Boss rounds keep time in bossTimeManager, so elapsed time is read from whichever
                // manager runs this mode.
                if(ZenleTiaUtils.IsBossIngame())
                    passedTime = bossTimeManager.GetPassedTime();
                else
                    passedTime = timeManager.GetPassedTime();

                // Makes at most one attempt per poll, even if several 10-second marks have passed.
                // For example, at passedTime 25 with count 1, the check 1 < 2 passes once and
                // count becomes 2.
                if(count < passedTime / destroyBlockPerSecond)
                {
                    System.Random rnd = new System.Random();
                    // Next(1, 100) returns 1 to 99, so a ratio of 30 succeeds when luck is 30 or
                    // less, which is 30 of the 99 values.
                    int luck = rnd.Next(1, 100);

                    if(luck <= destroyBlockByPetRatio)
                        StartCoroutine(DestroyBlockByPet());

                    count++;
                }

                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Called from Go. It does nothing unless GetPetInfo found a DESTROY skill on the equipped
        /// pet.
        /// </summary>
        public void StartDestroyBlockByPet()
        {
            if(hasFreeDestroyBlock)
                StartCoroutine(SetDestroyBlockByPet());
        }

        /// <summary>
        /// Asks logicManager for a removable pair and plays the pet skill effect over it. It then
        /// removes the pair through the normal combo path and clears the player's selection if it
        /// contained either block.
        /// </summary>
        IEnumerator DestroyBlockByPet()
        {
            // blocks is read as two rows of grid coordinates, one row per block. Each row holds
            // the three values that GetGameObjectByPos and GetPosition take.
            var blocks = logicManager.GetHintByDestoryPet();

            if(blocks == null)
                yield break;

            GameObject block1 = gridItem.GetGameObjectByPos(blocks[0, 0], blocks[0, 1], blocks[0, 2]);
            GameObject block2 = gridItem.GetGameObjectByPos(blocks[1, 0], blocks[1, 1], blocks[1, 2]);

            GameObject pet = footer.transform.Find("Pet2").gameObject;
            GameObject petSkill = footer.transform.Find("Pet2Skill").gameObject;

            // The effect plays only if both coordinates still map to live block objects.
            if(block1 != null && block2 != null)
            {
                SoundManager.instance.PlaySound("pet_special_reward", false);

                pet.SetActive(false);

                petSkill.SetActive(true);
                petSkill.GetComponent<TweenScale>().PlayForward();
                petSkill.GetComponent<TweenPosition>().PlayForward();
                // When the skill pop finishes, the footer pet comes back only if blocks remain,
                // and both tweens are rewound so the next use starts from the beginning.
                EventDelegate.Add(petSkill.GetComponent<TweenScale>().onFinished, () =>
                {
                    if(remainBlock > 0)
                        pet.SetActive(true);

                    petSkill.SetActive(false);
                    petSkill.GetComponent<TweenScale>().ResetToBeginning();
                    petSkill.GetComponent<TweenPosition>().ResetToBeginning();
                });


                // A short pause lets the skill pop start before the marks appear on the board.
                yield return new WaitForSeconds(0.1f);

                if(blockPet != null)
                {
                    for(int i = 0; i < blockPet.Length; i++)
                    {
                        blockPet[i].SetActive(true);
                        // Places each pet mark on its block by turning that block's grid
                        // coordinates into a local position.
                        blockPet[i].transform.localPosition = gridItem.GetPosition(blocks[i, 0], blocks[i, 1], blocks[i, 2]);
                        blockPet[i].GetComponent<TweenScale>().PlayForward();
                        blockPet[i].GetComponent<TweenAlpha>().PlayForward();
                    }
                }

                // isDestroyByPetMode is true only while ManageCombo is being called, so code that
                // reads the flag during that call can tell a pet removal from a player match.
                isDestroyByPetMode = true;
                ManageCombo(block1, delegate
                {
                    RemoveBlocks(block1, block2);
                });
                isDestroyByPetMode = false;

                // Hides and rewinds all pet marks when the first mark's fade finishes.
                EventDelegate.Add(blockPet[0].GetComponent<TweenAlpha>().onFinished, ()=> 
                {
                    if(blockPet != null)
                    {
                        for(int i = 0; i < blockPet.Length; i++)
                        {
                            blockPet[i].SetActive(false);
                            blockPet[i].GetComponent<TweenScale>().ResetToBeginning();
                            blockPet[i].GetComponent<TweenAlpha>().ResetToBeginning();
                        }
                    }
                });

                // If the player had pressed or selected one of the removed blocks, the selection
                // would point at a block that is gone, so the selection stack is cleared.
                if(pressedBlock == block1 || pressedBlock == block2)
                {
                    ClearSelectedBlockStack();
                }

                for(int i = 0; i < selectedBlockList.Count; i++)
                {
                    if(selectedBlockList[i] == block1)
                    {
                        ClearSelectedBlockStack();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the grid and then waits 0.1 seconds, so a coroutine that yields on this one
        /// resumes only after that pause.
        /// </summary>
        IEnumerator SetMap()
        {
            gridItem.SetMap();
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Stages listed in stageSpecialGiftDic show the Special background instead of Normal.
        /// Other stages keep whatever background is already active.
        /// </summary>
        private void SetSpecialStage()
        {
            if(SharedData.instance.stageSpecialGiftDic != null &&
                SharedData.instance.stageSpecialGiftDic.ContainsKey(SharedData.instance.stage))
            {
                background.transform.Find("Normal").gameObject.SetActive(false);
                background.transform.Find("Special").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the indicator for the current phase count (1, 2 or 3) and hides the other two. Any
        /// other count leaves all three as they are.
        /// </summary>
        private void SetPhase()
        {
            if(ZenleTiaUtils.IsAvailableMultiPhaseIngame())
            {
                if(MapData.instance.GetPhaseCount() == 1)
                {
                    phase11.SetActive(true);
                    phase12.SetActive(false);
                    phase13.SetActive(false);
                }
                else if(MapData.instance.GetPhaseCount() == 2)
                {
                    phase11.SetActive(false);
                    phase12.SetActive(true);
                    phase13.SetActive(false);
                }
                else if(MapData.instance.GetPhaseCount() == 3)
                {
                    phase11.SetActive(false);
                    phase12.SetActive(false);
                    phase13.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The stage-change animation is created only for multi-phase stages or battle rounds,
        /// because only those switch phases during play.
        /// </summary>
        private void SetChangeStageAnimation()
        {
            if(MapData.instance.GetPhaseCount() < 2 && ZenleTiaUtils.IsBattleIngame() == false)
                return;
            
            changeStageAnim = NGUITools.AddChild(transform.parent.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "ChangeStageAnimation", true));
        }

        /// <summary>
        /// Starts the opening sequence. READY's finish calls ReadyToOpenDoor, which leads on to Go.
        /// Battle and boss rounds start no timer here, while grand prix and normal rounds
        /// initialise timeManager and start its timer loop before play begins.
        /// </summary>
        public void Ready()
        {
            SoundManager.instance.PlaySound("voice_ready_jpn", false);
            PlayTextAnim(Texts.READY, ReadyToOpenDoor);

            if(ZenleTiaUtils.IsBattleIngame() == true || ZenleTiaUtils.IsBossIngame() == true)
            {
            }
            else if(ZenleTiaUtils.IsGrandPrixIngame() == true)
            {
                timeManager.Init();
                StartCoroutine(timeManager.SetTimer());

                grandPrixTimeManager.Init();
            }
            else
            {
                timeManager.Init();
                StartCoroutine(timeManager.SetTimer());

                if(LocalInfo.instance.User.gameFreezerPurchased == true)
                {
                    // Players who bought the game freezer get a 5-second frozen clock. Go later
                    // freezes the main timer and runs this clock.
                    freezedClock.SetClockTimer(5);
                    freezedClock.Initialize();
                }
            }
        }

        /// <summary>
        /// Shows or hides the footer pet, chest and collection items together. Pet1 is left alone
        /// in boss rounds, and each footer child is changed only if it exists.
        /// </summary>
        private void VisibleFooterPet(bool show)
        {
            Transform pet = footer.transform.Find("Pet1");
            Transform pet2 = footer.transform.Find("Pet2");
            Transform chest = footer.transform.Find("Chest");

            if(pet && ZenleTiaUtils.IsBossIngame() == false)
                pet.gameObject.SetActive(show);

            if(pet2)
                pet2.gameObject.SetActive(show);

            if(chest)
                chest.gameObject.SetActive(show);

            BlockCollectionController.instance.ShowBlocksInFooter(show);

            BlockSpiritFeedController.instance.ShowBlocksInFooter(show);
        }

        /// <summary>
        /// Resumes play after extra time is granted. Touch is disabled during the countdown, and
        /// Continue re-applies any hint or hammer that was in use before the pause.
        /// </summary>
        public void ReadyForExtendTime()
        {
            DisableTouch();
            CheckItemStatus();
            // Started before the countdown as a fallback. It enables block touch at once, and
            // three seconds later runs the same resume steps if the countdown path has not set
            // isBugFixForReady.
            StartCoroutine(BugFixForReady("NORMAL"));
            VisibleFooterPet(true);
            PlayTextAnim(Texts.COUNTDOWN, delegate ()
            {
                Continue(delegate ()
                {
                    if(reUseHint == true)
                        UseFreeHint();

                    if(reUseHammer == true)
                    {
                        StartCoroutine(SetHammerMode());
                    }

                    EnableBlockTouch();
                    // Marks that this resume path has completed, so the BugFixForReady fallback
                    // skips its own Continue.
                    isBugFixForReady = true;
                });
            });

            // Boss rounds are timed by bossTimeManager, so only the normal timer loop is restarted
            // here.
            if(ZenleTiaUtils.IsBossIngame() == false)
                StartCoroutine(timeManager.SetTimer());
        }

        /// <summary>
        /// Resumes after a no-match state. The resume step grants a free hammer instead of
        /// restoring a hint or hammer.
        /// </summary>
        public void ReadyForNoMatch()
        {
            DisableTouch();
            CheckItemStatus();
            StartCoroutine(BugFixForReady("NOMATCH"));
            PlayTextAnim(Texts.COUNTDOWN, delegate ()
            {
                Continue(delegate ()
                {
                    UseFreeHammer();
                    EnableBlockTouch();
                    isBugFixForReady = true;
                });
            });
        }

        /// <summary>
        /// Fallback for the resume flow. Its first line runs as soon as StartCoroutine is called,
        /// before any wait. After three seconds it re-enables screen touch and, if the countdown
        /// callback never set isBugFixForReady, calls Continue itself with the same steps for the
        /// given type.
        /// </summary>
        IEnumerator BugFixForReady(string type)
        {
            EnableBlockTouch();
            yield return new WaitForSeconds(3f);

            EnableTouch();
            if(isBugFixForReady == false)
            {
                Continue(delegate ()
                {
                    if(type == "NOMATCH")
                    {
                        UseFreeHammer();
                    }
                    else
                    {
                        if(reUseHint == true)
                            UseFreeHint();

                        if(reUseHammer == true)
                            StartCoroutine(SetHammerMode());
                    }
                });

                yield break;
            }

            yield break;
        }

        /// <summary>
        /// Starts play once the door is ready: sets up obstacles and stage status, opens the door,
        /// shows the chest and plays GO, whose finish starts the mode's clock and every in-play
        /// system.
        /// </summary>
        private void Go()
        {
            SoundManager.instance.PlaySound("voice_go_jpn", false);

            SetGameStatus();

            OpenDoor(null);

            PlayChestAnimation();

            PlayTextAnim(Texts.GO, delegate ()
            {
                // The first matching case picks the timer start. Battle and grand prix start
                // timeManager directly, and battle also starts its blind and block-plus cooldowns.
                // A purchased freezer freezes timeManager and runs the frozen clock. The Plus 3
                // seconds item plays plusTime instead of calling SetPlay here. Every other round
                // calls SetPlay.
                if(ZenleTiaUtils.IsBattleIngame() == true)
                {
                    timeManager.SetPlay();
                    GetComponent<BattleGameManager>().PlayBattleAnim();
                    StartCoroutine(GetComponent<BattleGameManager>().CooldownBlind(1));
                    StartCoroutine(GetComponent<BattleGameManager>().CooldownBlockPlus(1));
                }
                else if(ZenleTiaUtils.IsGrandPrixIngame() == true)
                {
                    timeManager.SetPlay();
                }
                else if(LocalInfo.instance.User.gameFreezerPurchased == true)
                {
                    timeManager.SetTimerFreezed();
                    StartCoroutine(freezedClock.StartClockTimer());
                }
                else if(SharedData.instance.gameStart_Plus3SecItemEquipped == true)
                {
                    plusTime.Play();
                }
                else
                {
                    timeManager.SetPlay();
                }

                // Touch is enabled only after GO finishes, so no input is possible while the text
                // is still animating.
                EnableTouch();

                StartCoroutine(PlayStartBGM());

                AutoHint.instance.StartAutoHint();
                this.StartDestroyBlockByPet();

                CheckMasterHelp();
                StartBlockAnimation();
                RecommendIfNoAction();
            });
        }

        /// <summary>
        /// Shows the border obstacle to match logicManager, then checks stage status. Go calls this
        /// before opening the door.
        /// </summary>
        public void SetGameStatus()
        {
            SetBorderObstacle();
            CheckStageStatus();
        }

        /// <summary>
        /// Starts the animation of every special block type and then plays the matching sound cue
        /// once for the whole set.
        /// </summary>
        public void StartBlockAnimation()
        {
            SetSpecialBlock();
            StartBonusBlockAnimation();
            StartItemBlockAnimation();
            StartBombBlockAnimation();
            StartTreasureBlockAnimation();
            StartBlinkBlockAnimation();
            StartMedalBlockAnimation();
            StartFirecrackerBlockAnimation();
            StartMissionBlockAnimation();
            StartSpiritFeedAnimation();
            StartBlinkToNormalBlockAnimation();
            StartQuestionToNormalBlockAnimation();

            PlayBlockAnimationSound();
        }

        /// <summary>
        /// Creates the chest hidden, 200 units above the text root's origin. Its fixed name lets
        /// PlayChestAnimation find it later.
        /// </summary>
        private void CreateTreasureChest()
        {
            if(SharedData.instance.ingameTreasureBoxType == TreasureBoxType.NONE)
                return;

            GameObject treasureChest = NGUITools.AddChild(gameTextRoot, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TreasureChest", true));
            treasureChest.name = "IngameTreasureChest";

            treasureChest.transform.localPosition = new Vector3(0, 200, 0);

            IngameTreasureChest chestComponent = treasureChest.GetComponent<IngameTreasureChest>();
            chestComponent.InitializeChest(SharedData.instance.ingameTreasureBoxType);

            treasureChest.SetActive(false);
        }

        /// <summary>
        /// The master helper controller is created only when SharedData allows at least one
        /// removable pair for it.
        /// </summary>
        public void CheckMasterHelp()
        {
            if(SharedData.instance.masterNpcRemovablePairs > 0)
            {
                BoardController.instance.CreateChildController<HelpMasterController>().Initialize(this,
                    timeManager, bossTimeManager, logicManager,
                    transform.parent.Find("Layers").gameObject);
            }
        }

        /// <summary>
        /// Shows and animates the chest made by CreateTreasureChest. If no chest type is set, or
        /// the chest object is missing, nothing happens.
        /// </summary>
        public void PlayChestAnimation()
        {
            if(SharedData.instance.ingameTreasureBoxType == TreasureBoxType.NONE)
                return;

            Transform treasureChestTransform = gameTextRoot.transform.Find("IngameTreasureChest");
            if(treasureChestTransform)
            {
                treasureChestTransform.gameObject.SetActive(true);

                IngameTreasureChest chestComponent = treasureChestTransform.GetComponent<IngameTreasureChest>();
                StartCoroutine(chestComponent.PlayIngameTreasureAnimation());
            }
        }

        private void StartBonusBlockAnimation()
        {
            for(int i = 0; i < blockBonus.Length; i++)
            {
                blockBonus[i].GetComponent<BlockBonus>().StartChangeEffect();
                blockBonus[i].GetComponent<BlockBonus>().StartEffectAnim();
            }
        }

        private void StartItemBlockAnimation()
        {
            for(int i = 0; i < blockItem.Length; i++)
            {
                blockItem[i].GetComponent<BlockItem>().StartChangeEffect();
            }
        }

        /// <summary>
        /// Elements of blockBomb may be null, so each one is checked before use.
        /// </summary>
        private void StartBombBlockAnimation()
        {
            for(int i = 0; i < blockBomb.Length; i++)
            {
                if(blockBomb[i] != null)
                {
                    blockBomb[i].GetComponent<BlockBomb>().StartChangeEffect();
                    blockBomb[i].GetComponent<BlockBomb>().StartBombBlock();
                }
            }
        }

        private void StartTreasureBlockAnimation()
        {
            if(blockTreasure != null)
            {
                for(int i = 0; i < blockTreasure.Length; i++)
                {
                    blockTreasure[i].GetComponent<BlockTreasure>().StartChangeEffect();
                }
            }
            // Reserved ingame skills are invoked here whether or not any treasure blocks exist.
            IngameSkillController.instance.InvokeReservedSkill();
        }

        /// <summary>
        /// Blinded blink blocks are used only when the boost is on and there is at least one blink
        /// block.
        /// </summary>
        private void StartBlinkBlockAnimation()
        {
            if(this.blinkBlockBoostEnabled && this.blinkBlockList != null && this.blinkBlockList.Count > 0)
            {
                MakeBlinkBlocksBlinded(true);
            }
        }

        /// <summary>
        /// Medal blocks animate only outside bonus rounds, while the medal point event is open, and
        /// only in the first phase.
        /// </summary>
        public void StartMedalBlockAnimation()
        {
            if(ZenleTiaUtils.IsBonusIngame() == false && ZenleTiaUtils.IsOpenMedalPointEvent() && MapData.instance.IsFirstPhase())
            {
                for(int i = 0; i < blockMedal.Length; i++)
                {
                    blockMedal[i].GetComponent<Block>().StartChangeAnim();
                }
                
                SoundManager.instance.PlaySound("medal_block", false);
            }
        }

        public void StartFirecrackerBlockAnimation()
        {
            if(MapData.instance.HasFirecracker() == false)
                return;

            for(int i = 0; i < blockFirecracker.Length; i++)
            {
                blockFirecracker[i].GetComponent<Block>().StartChangeAnim();
            }

            SoundManager.instance.PlaySound("firework_block", false);
        }

        /// <summary>
        /// The collection sound plays only when spirit feed blocks are set.
        /// </summary>
        public void StartSpiritFeedAnimation()
        {
            if(BlockSpiritFeedController.instance.IsSetSpiritFeedBlock() == true)
            {
                BlockSpiritFeedController.instance.ShowCreateBlockEffect();

                SoundManager.instance.PlaySound("collection_block", false);
            }
        }

        /// <summary>
        /// Mission collection blocks show their create effect only in the first phase.
        /// </summary>
        private void StartMissionBlockAnimation()
        {
            if(BlockCollectionController.instance.IsSetCollectionBlock() && MapData.instance.IsFirstPhase())
            {
                BlockCollectionController.instance.ShowCreateBlockEffect();

                SoundManager.instance.PlaySound("collection_block", false);
            }
        }

        private void StartBlinkToNormalBlockAnimation()
        {
            FirecrackerController.instance.RemoveBlock(null, blinkBlockList, FirecrackerController.BlockType.SKILL);
        }

        private void StartQuestionToNormalBlockAnimation()
        {
            BlockExclamationMarkController.instance.RemoveBlock(BlockExclamationMarkController.BlockType.SKILL);
        }

        /// <summary>
        /// Plays at most two sound cues for the block animations. A treasure box in the first phase
        /// plays only the treasure sound. Otherwise, bonus or item blocks play the pair sound, and
        /// bomb blocks or boosted blink blocks play the sequence sound; both can play together.
        /// </summary>
        private void PlayBlockAnimationSound()
        {
            bool existsPetPairBlock = false;
            List<GameObject[]> petPairBlocks = new List<GameObject[]>
            {
                blockBonus, blockItem
            };

            for(int i = 0; i < petPairBlocks.Count; i++)
            {
                if(petPairBlocks[i].Length > 0)
                    existsPetPairBlock = true;
            }

            bool existsPetSeqBlock = false;
            List<GameObject[]> petSeqBlocks = new List<GameObject[]>
            {
                blockBomb
            };

            for(int i = 0; i < petSeqBlocks.Count; i++)
            {
                if(petSeqBlocks[i].Length > 0)
                    existsPetSeqBlock = true;
            }

            if(this.blinkBlockBoostEnabled && this.blinkBlockList != null && this.blinkBlockList.Count > 0)
                existsPetSeqBlock = true;


            if(SharedData.instance.ingameTreasureBoxType != TreasureBoxType.NONE && MapData.instance.IsFirstPhase() == true)
                SoundManager.instance.PlaySound("treasure_block", false);
            else
            {
                if(existsPetPairBlock == true)
                    SoundManager.instance.PlaySound("se_petblock_1", false);

                if(existsPetSeqBlock == true)
                    SoundManager.instance.PlaySound("se_petblock_2", false);
            }
        }

        /// <summary>
        /// Replaces the floor container. Unity's Destroy takes effect at the end of the frame, so
        /// the 0.1-second wait lets the old Floor1 go before a new Floor1 is created and looked up
        /// by the same path.
        /// </summary>
        IEnumerator ResetFloor()
        {
            Destroy(floors);

            yield return new WaitForSeconds(0.1f);

            GameObject floor = NGUITools.AddChild(blockGrid);
            floor.name = "Floor1";
            floor.transform.localPosition = new Vector3(-340, 470, 0);

            floors = SceneManager.instance.FindGameObject("BlockGrid/Floor1");
        }

        /// <summary>
        /// Waits one second after GO so the background music starts after the GO voice.
        /// </summary>
        public IEnumerator PlayStartBGM()
        {
            yield return new WaitForSeconds(1f);
            SoundManager.instance.PlayIngameBGM();
        }

        /// <summary>
        /// Sets blinkBlockBoost to 2.0 when the boost is enabled and back to 1.0 when it is
        /// disabled.
        /// </summary>
        public void SetBlinkBlockBoostEnabled(bool enabled)
        {
            this.blinkBlockBoostEnabled = enabled;

            if(this.blinkBlockBoostEnabled)
            {
                this.blinkBlockBoost = 2.0f;
            }
            else
            {
                this.blinkBlockBoost = 1.0f;
            }
        }

        /// <summary>
        /// While a boss round is paused, the screen stays untouchable, so nothing here can bypass
        /// the pause.
        /// </summary>
        public void EnableTouch()
        {
            if(ZenleTiaUtils.IsBossIngame() == true && bossTimeManager.IsPause() == true)
                return;

            SceneManager.instance.EnableTouchScreen();
            isAvailableButtonTouch = true;
        }

        public void DisableTouch()
        {
            SceneManager.instance.DisableTouchScreen();
            isAvailableButtonTouch = false;
        }

        /// <summary>
        /// In battle, battleManager can refuse block touch. In that case the call is only logged
        /// and isAvailableBlockTouch keeps its old value.
        /// </summary>
        public void EnableBlockTouch()
        {
            if(battleManager != null)
            {
                if(battleManager.CanBlockClickable() == false)
                {
                    TLog.Log("ignore EnableBlockTouch..");

                    return;
                }
            }

            isAvailableBlockTouch = true;
        }

        public void DisableBlockTouch()
        {
            isAvailableBlockTouch = false;
        }

        public void SetBorderObstacle()
        {
            if(logicManager.borderObstacle)
            {
                borderObstacle.SetActive(true);
            }
            else
            {
                borderObstacle.SetActive(false);
            }
        }

        /// <summary>
        /// Waits for the door to finish its ready animation and then calls Go. Ready uses this as
        /// the callback for the READY text.
        /// </summary>
        private void ReadyToOpenDoor()
        {
            StartCoroutine(doorLayer.GetComponent<DoorLayer>().ReadyToOpen(delegate ()
            {
                Go();
            }));
        }

        public void OpenDoor(System.Action action)
        {
            doorLayer.GetComponent<DoorLayer>().Open(action);
        }

        /// <summary>
        /// Disables touch and marks the timer as failed before the door starts closing.
        /// </summary>
        public void CloseDoor(System.Action action)
        {
            DisableTouch();
            timeManager.SetFail();
            doorLayer.GetComponent<DoorLayer>().Close(action);
        }

        /// <summary>
        /// Plays a text animation by index: 0 is READY, 1 is GO and 2 is COUNTDOWN. Any other index
        /// plays nothing and never calls the action.
        /// </summary>
        public void SetTextAnim(int index, System.Action action)
        {
            switch(index)
            {
                case 0:
                    PlayTextAnim(Texts.READY, action);
                    break;

                case 1:
                    PlayTextAnim(Texts.GO, action);
                    break;

                case 2:
                    PlayTextAnim(Texts.COUNTDOWN, action);
                    break;
            }
        }

        /// <summary>
        /// Plays one of the opening texts, with the Texts value used as the index into gameText.
        /// Each call adds new tween components to the text object instead of reusing existing ones.
        /// </summary>
        private void PlayTextAnim(Texts textName, System.Action action)
        {
            TweenScale ts2;
            int index = (int)textName;

            gameText[index].SetActive(true);

            switch(textName)
            {
                case Texts.READY:
                    // READY scales up from 0 to 1.3 in 0.5 seconds and then settles back to 1 in
                    // 0.1 seconds. The action runs only after the settle step.
                    TweenScale ts = gameText[index].AddComponent<TweenScale>();
                    ts.from = new Vector3(0f, 0f, 0f);
                    ts.to = new Vector3(1.3f, 1.3f, 0f);
                    ts.duration = 0.5f;
                    EventDelegate.Set(ts.onFinished, delegate ()
                    {
                        ts2 = gameText[index].AddComponent<TweenScale>();
                        ts2.from = new Vector3(1.3f, 1.3f, 0f);
                        ts2.to = new Vector3(1f, 1f, 0f);
                        ts2.duration = 0.1f;
                        EventDelegate.Add(ts2.onFinished, delegate ()
                        {
                            action();
                        });
                        ts2.PlayForward();
                    });
                    ts.PlayForward();
                    break;

                case Texts.GO:
                    ts = gameText[index].AddComponent<TweenScale>();
                    ts.from = new Vector3(1f, 1f, 0f);
                    ts.to = new Vector3(2f, 2f, 0f);
                    ts.duration = 0.3f;
                    // GO grows from 1 to 2 and fades out over 0.3 seconds. The action runs before
                    // the text is hidden.
                    EventDelegate.Set(ts.onFinished, delegate ()
                    {
                        action();
                        gameText[index].SetActive(false);
                    });

                    TweenAlpha ta = gameText[index].AddComponent<TweenAlpha>();
                    ta.from = 1f;
                    ta.to = 0f;
                    ta.duration = 0.3f;
                    ta.PlayForward();

                    // Also shrinks the READY text away. GetComponent returns the first tween on
                    // READY, so this expects READY to have been played earlier.
                    ts2 = gameText[(int)Texts.READY].GetComponent<TweenScale>();
                    ts2.from = new Vector3(1f, 1f, 0f);
                    ts2.to = new Vector3(0f, 0f, 0f);
                    ts2.duration = 0.1f;
                    EventDelegate.Set(ts2.onFinished, delegate ()
                    {
                        gameText[(int)Texts.READY].SetActive(false);
                    });
                    ts2.PlayForward();
                    break;

                case Texts.COUNTDOWN:
                    ts = gameText[index].AddComponent<TweenScale>();
                    ts.from = new Vector3(1f, 1f, 0f);
                    ts.to = new Vector3(2f, 2f, 0f);
                    ts.duration = 0.5f;
                    ts.method = UITweener.Method.EaseOut;
                    // Created disabled so it does not play by itself; Countdown restarts a scale
                    // tween on each step.
                    ts.enabled = false;
                    EventDelegate.Set(ts.onFinished, delegate ()
                    {
                        gameText[index].SetActive(false);
                    });

                    StartCoroutine(Countdown(gameText[index], 3, delegate ()
                    {
                        action();
                    }));
                    break;
            }
        }

        /// <summary>
        /// Shows one sprite per half second for time + 1 steps. With time = 3 that is ig_tp_text_3,
        /// ig_tp_text_2, ig_tp_text_1 and then ig_gate_go, about 2 seconds in total, after which
        /// the object is hidden and the action runs.
        /// </summary>
        private IEnumerator Countdown(GameObject go, int time, System.Action action)
        {
            int i = 0;
            string js = string.Empty;

            while(i <= time)
            {
                if(i == time)
                {
                    js = "ig_gate_go";
                    SoundManager.instance.PlaySound("voice_go_jpn", false);
                }
                else
                {
                    js = string.Format("{0}{1}", "ig_tp_text_", time - i);
                    SoundManager.instance.PlaySound("time_extend", false);
                }

                go.SetActive(true);
                go.GetComponent<UISprite>().spriteName = js;
                // The digit and GO sprites differ in size, so the sprite is resized to its native
                // pixels before each pulse.
                go.GetComponent<UISprite>().MakePixelPerfect();
                go.GetComponent<TweenScale>().ResetToBeginning();
                go.GetComponent<TweenScale>().PlayForward();

                i++;

                yield return new WaitForSeconds(0.5f);
            }

            go.SetActive(false);
            action();
        }

        /// <summary>
        /// Copies logicManager's remaining count into the field and label. In battle it also
        /// reports to BattleGameManager, doubling the pair counts to turn them into block counts;
        /// for example, 5 removed pairs are reported as 10 blocks.
        /// </summary>
        private int UpdateRemainBlock()
        {
            remainBlock = logicManager.remainBlock;

            remainBlockLabel.text = remainBlock.ToString();

            if(ZenleTiaUtils.IsBattleIngame() == true)
                GetComponent<BattleGameManager>().SetRemovedBlocks(removedBlockCount * 2, generatedBlockPairCount * 2, remainBlock);

            UpdateMissionBlock();

            return remainBlock;
        }

        public int GetRemainBlock()
        {
            return remainBlock;
        }

        /// <summary>
        /// On mission-block stages, updates each mission counter. When a count reaches zero or
        /// below, that mission block's spine is disabled.
        /// </summary>
        private void UpdateMissionBlock()
        {
            if(MapData.instance.GetStageDetailType() == StageDetailType.MISSION_BLOCK)
            {
                int[] blockInfo = BlockMissoinController.instance.GetBlockCountList();
                for(int i = 0; i < blockInfo.Length; i++)
                {
                    if(missionBlockCountText[i] != null)
                    {
                        missionBlockCountText[i].text = blockInfo[i].ToString();
                        if(blockInfo[i] <= 0)
                        {
                            missionBlockSpine[i].GetComponent<BlockMission>().Disable();
                        }
                    }
                }
            }
        }

        private int UpdateRemovableBlock()
        {
            removableBlock = logicManager.removableBlock;
            removableBlockLabel.text = removableBlock.ToString();

            return removableBlock;
        }

        /// <summary>
        /// Each logicManager count is recalculated before it is copied to the UI, so the labels
        /// never show an old value.
        /// </summary>
        public void ResetBlockStatus()
        {
            logicManager.UpdateRemovableBlock();
            UpdateRemovableBlock();
            logicManager.UpdateRemainBlock();
            UpdateRemainBlock();
        }

        /// <summary>
        /// Restarts the idle timer. StopCoroutine with a name only stops coroutines started by
        /// name, so both calls use the string form, and each call moves the 5-second wait back to
        /// the start.
        /// </summary>
        public void RecommendIfNoAction()
        {
            if(ZenleTiaUtils.IsBattleIngame() == true)
                return;

            if(AutoHint.instance.HasAutoHint())
                return;

            StopCoroutine("HighlightAction");
            StartCoroutine("HighlightAction");
        }

        /// <summary>
        /// After 5 idle seconds, a removable count of 1 highlights the removable block and a count
        /// of 2 or more highlights an item; a count of 0 highlights nothing. Two seconds later it
        /// re-arms through RecommendIfNoAction, which checks the battle and auto-hint conditions
        /// again.
        /// </summary>
        IEnumerator HighlightAction()
        {
            yield return new WaitForSeconds(5f);

            if(logicManager.removableBlock == 1)
            {
                HighlightRemovableBlock();
            }
            else if(logicManager.removableBlock >= 2)
            {
                HighlightItem();
            }

            yield return new WaitForSeconds(2f);

            RecommendIfNoAction();

            yield break;
        }

        private void HighlightRemovableBlock()
        {
            StartCoroutine(StartHighlightObject(highlightRemovableBlock));
        }

        /// <summary>
        /// Highlights only the first item in the list that is both usable and in stock.
        /// </summary>
        private void HighlightItem()
        {
            // 미슬, 해머, 힌트, 섞기
            bool[] itemStatus = new bool[]
            {
                IsAvailableMissileItem() && missileItemCount > 0,
                IsAvailableHammerItem() && hammerItemCount > 0,
                IsAvailableHintItem() && hintItemCount > 0,
                IsAvailableShuffleItem() && shuffleItemCount > 0
            };

            // Lines up with itemStatus by position. For example, if only the hammer is usable and
            // in stock, index 1 matches and highlightItems[2] is highlighted.
            GameObject[] highlightTargets = new GameObject[]
            {
                highlightItems[3],
                highlightItems[2],
                highlightItems[0],
                highlightItems[1]
            };

            for(int i = 0; i < itemStatus.Length; i++)
            {
                if(itemStatus[i])
                {
                    StartCoroutine(StartHighlightObject(highlightTargets[i]));
                    break;
                }
            }
        }
    }
}
