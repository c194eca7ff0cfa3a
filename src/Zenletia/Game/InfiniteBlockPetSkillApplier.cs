/*
 * Turns the skills of the player's battle pets into game effects during an endless-mode round and
 * announces them through the onApplyPetSkill event. Initialize supplies the probability roll.
 * StartGame resets state and at once applies the start-of-game skill types. Update then runs one
 * timed application per pet slot at 10, 20 and 30 seconds of unpaused play. A shared ignore list
 * carries state between these steps: a skill type applied at start, or PVP_EXP once it is met, is
 * skipped by every later application.
 */
namespace Zenletia.Game
{
    using System.Collections.Generic;
    using Zenletia.Model;
    using Zenletia.Support;
    using UnityEngine;

    using Random = UnityEngine.Random;
    using System;

    /// <summary> 생존 모드에서 펫 스킬에 대한 처리를 담당하는 클래스.</summary>
    public class InfiniteBlockPetSkillApplier : MonoBehaviour
    {
        public class PetSkillInfo
        {
            public PetSkillInfo(int petSlotIndex, int petNumber, PET_SKILL_TYPE petSkillType, float applyValue)
            {
                this.petSlotIndex = petSlotIndex;
                this.petNumber = petNumber;
                this.petSkillType = petSkillType;
                this.applyValue = applyValue;
            }
            public int petSlotIndex { get; private set; }
            public int petNumber { get; private set; }
            public PET_SKILL_TYPE petSkillType { get; private set; }
            public float applyValue { get; private set; }
            public void AddApplyValue(float addValue)
            {
                this.applyValue += addValue;
            }
        }
        public delegate void OnApplyPetSkill(List<PetSkillInfo> petSkillInfos);
        public event OnApplyPetSkill onApplyPetSkill;
        /// <summary>
        /// Cumulative thresholds on a single timer that is never reset between them. The index into
        /// this array also serves as the pet slot applied at that time.
        /// </summary>
        private readonly float[] PetSkillApplySeconds = new float[] { 10f, 20f, 30f };
        private bool checkTime = false;
        private float timer = 0f;
        private int petSkillSecondIndex;
        /// <summary>
        /// Skill types applied at game start. If their start roll fails they are not put on the
        /// ignore list, so the timed applications can still apply them later.
        /// </summary>
        private readonly List<PET_SKILL_TYPE> PetSkillsOnStartGame = new List<PET_SKILL_TYPE>()
        {
            PET_SKILL_TYPE.PvP_FEVER_TIME,
            PET_SKILL_TYPE.PVP_COMBO
        };
        private List<PET_SKILL_TYPE> ignorePetSkills = null;
        private List<PetSkillInfo> tempPetSkillInfos = null;
        private System.Func<Pet, PetSkill, bool> checkProbabilityFunc = null;

        public void Initialize(System.Func<Pet, PetSkill, bool> checkProbabilityFunc)
        {
            this.checkProbabilityFunc = checkProbabilityFunc;
        }
        /// <summary>
        /// Requires Initialize first, because the start-game pass calls checkProbabilityFunc.
        /// </summary>
        public void StartGame()
        {
            this.ignorePetSkills = new List<PET_SKILL_TYPE>();
            this.tempPetSkillInfos = new List<PetSkillInfo>();

            this.checkTime = true;
            this.timer = 0f;
            this.petSkillSecondIndex = 0;
            
            ApplyPetSkillOnGameStart();
        }
        public void Clear()
        {
            this.checkTime = false;
        }
        public void Pause()
        {
            this.checkTime = false;
        }
        public void Resume()
        {
            this.checkTime = true;
        }

        private void Update()
        {
            if(this.checkTime == false)
                return;

            // After the third threshold the timer is switched off. A later Resume turns it back
            // on, but this check switches it off again on the next frame.
            if(this.petSkillSecondIndex >= this.PetSkillApplySeconds.Length)
            {
                this.checkTime = false;
                return;
            }

            this.timer += Time.deltaTime;
            // Only one slot is handled per frame, so if one long frame passes two thresholds, the
            // second one fires on the following frame.
            if(this.timer < this.PetSkillApplySeconds[this.petSkillSecondIndex])
            {
                return;
            }
            
            ApplyPetSkill(this.petSkillSecondIndex);
            ++this.petSkillSecondIndex;
        }

        /// <summary>
        /// Walks every battle pet and every start-game skill it has. The first pet whose roll
        /// succeeds claims that type for the whole round. The value applied is the sum of that
        /// skill's points over all battle pets, not the claiming pet's own points.
        /// </summary>
        private void ApplyPetSkillOnGameStart()
        {
            var userPets = PetInspector.instance.GetBattlePets();
            if (userPets == null || userPets.Length == 0)
                return;

            this.tempPetSkillInfos.Clear();
            for(int i = 0; i < userPets.Length; ++i)
            {
                var userPet = userPets[i];
                if (userPet == null)
                    continue;

                var petInfo = PetInspector.instance.GetPetInfo(userPet.pet, false);
                if(petInfo == null)
                    continue;

                var petSkills = PetInspector.instance.GetPetSkills(petInfo.num, true, false);
                if(petSkills == null || petSkills.Length == 0)
                    continue;

                foreach(var petSkill in petSkills)
                {
                    var petSkillType = petSkill.skillType;
                    if(petSkillType == PET_SKILL_TYPE.NONE ||
                       this.ignorePetSkills.Contains(petSkillType) == true ||
                       this.PetSkillsOnStartGame.Contains(petSkillType) == false)
                        continue;

                    if(this.checkProbabilityFunc.Invoke(petInfo, petSkill) == false)
                        continue;

                    this.ignorePetSkills.Add(petSkillType);
                    var applyValue = GetAllPetSkillValue(petSkill.skillType);

                    var petSkillInfo = this.tempPetSkillInfos.Find((psi) => psi.petSkillType == petSkillType);
                    if (petSkillInfo != null) 
                    {
                        petSkillInfo.AddApplyValue(applyValue);
                    }
                    else
                    {
                        // The slot recorded is that of the pet whose roll succeeded.
                        this.tempPetSkillInfos.Add(new PetSkillInfo(i, petInfo.num, petSkillType, applyValue));
                    }
                }
                
            }
            if (this.onApplyPetSkill != null && this.tempPetSkillInfos.Count > 0)
            {
                this.onApplyPetSkill.Invoke(this.tempPetSkillInfos);
            }
        }

        /// <summary>
        /// Applies the skills of the pet in the given slot that are not on the ignore list and that
        /// pass the roll. Each uses that pet's own skill points, except PVP_EXP.
        /// </summary>
        private void ApplyPetSkill(int petSlotIndex)
        {
            var userPets = PetInspector.instance.GetBattlePets();
            if (userPets == null || userPets.Length == 0)
                return;

            if(petSlotIndex >= userPets.Length)
            {
                // If there are fewer battle pets than thresholds, a warning is logged for the
                // missing slot and nothing is applied.
                TLog.LogWarning("InfiniteBlockPetSkillApplier> invalid pet slot index: ", petSlotIndex.ToString());
                return;
            }

            if (userPets[petSlotIndex] == null)
                return;

            var petInfo = PetInspector.instance.GetPetInfo(userPets[petSlotIndex].pet, false);
            if(petInfo == null)
                return;

            var petSkills = PetInspector.instance.GetPetSkills(petInfo.num, true, false);
            if(petSkills == null || petSkills.Length == 0)
                return;

            this.tempPetSkillInfos.Clear();

            foreach(var petSkill in petSkills)
            {
                if(petSkill.skillType == PET_SKILL_TYPE.NONE)
                    continue;

                if(this.ignorePetSkills.Contains(petSkill.skillType) == true)
                    continue;

                if(this.checkProbabilityFunc.Invoke(petInfo, petSkill) == false)
                    continue;

                float addSkillPointValue = 0f;

                // PVP_EXP goes on the ignore list as soon as it passes a roll in any slot, but it
                // is applied only from slot 0, using the total over all pets. If slot 0 does not
                // apply it, a later slot that rolls it only blocks it, so it is applied at most
                // once.
                if(petSkill.skillType == PET_SKILL_TYPE.PVP_EXP)
                {
                    //EXP는 항상 lineSlot 0의 펫이 적용.
                    this.ignorePetSkills.Add(PET_SKILL_TYPE.PVP_EXP);
                    if(petSlotIndex != 0)
                        continue;
                    addSkillPointValue = GetAllPetSkillValue(petSkill.skillType);
                }
                else
                {
                    addSkillPointValue = PetInspector.instance.GetPetSkillPoint(petInfo.num, petSkill.skillType, true);
                }

                this.tempPetSkillInfos.Add(new PetSkillInfo(petSlotIndex, petInfo.num, petSkill.skillType, addSkillPointValue));
            }

            // Handlers receive tempPetSkillInfos itself, which the next application clears and
            // refills, so they must copy anything they want to keep.
            if (this.onApplyPetSkill != null && this.tempPetSkillInfos.Count > 0)
            {
                this.onApplyPetSkill.Invoke(this.tempPetSkillInfos);
            }

        }

        /// <summary>
        /// Sums the points of the given skill type across all battle pets, skipping empty slots and
        /// negative pet values. For example, pets with PVP_COMBO points 3 and 5 give 8.
        /// </summary>
        private float GetAllPetSkillValue(PET_SKILL_TYPE petSkillType)
        {
            float totalValue = 0f;
            var userPets = PetInspector.instance.GetBattlePets();
            foreach(var userPet in userPets)
            {
                if (userPet == null || userPet.pet < 0)
                    continue;

                var petSkills = PetInspector.instance.GetPetSkills(userPet.pet, true);
                if(petSkills == null || petSkills.Length == 0)
                    continue;

                foreach(var petSkill in petSkills)
                {
                    if(petSkill.skillType == petSkillType)
                    {
                        totalValue += PetInspector.instance.GetPetSkillPoint(userPet.pet, petSkill.skillType, true);
                    }
                }
            }
            return totalValue;
        }
    }
}
