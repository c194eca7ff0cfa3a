/*
 * Runs the loading screen shown between scenes. Awake picks a tip view or a pet-loadout view from
 * SharedData.instance.nextSceneName and sets a minimum display time in waitUntilTime. It then
 * starts MoveScene either at once or from the callback of SharedData's preload action. MoveScene
 * loads the target scene asynchronously and holds activation until the load reaches Unity's 0.9
 * progress mark and the minimum time has passed. Tip numbers are drawn from
 * SharedData.instance.loadingTipList, which outlives this object, so tips rotate across successive
 * loads. Update drives the dotted loading text and the bear sprite animation, and both are armed
 * only from the pet view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenletia.Support;
using Zenletia.Model;
using I2.Loc;
using Zenletia.Extensions;

namespace Zenletia.Loading
{
    public class SceneMover : MonoBehaviour
    {
        /// <summary>
        /// Percent threshold compared with Random.Range(0, 100) using &lt;=, so results 0 through
        /// 25 pass, which is 26 of the 100 possible values.
        /// </summary>
        private const int SHOW_COLLABO_PROBABLITY = 25;
        /// <summary>
        /// Players whose activeStage is at or below this value get the fixed beginner tip cycle
        /// instead of random tips.
        /// </summary>
        private const int BEGINNER_STAGE_FOR_TIP = 50;

        /// <summary>
        /// Inclusive bounds of tip numbers. Each number names both a child under the Image object
        /// and the suffix of a "Text.Loading.Tip." localization term.
        /// </summary>
        private const int ADVENTURE_BEGINNER_TIP_START_NUM = 1;
        private const int ADVENTURE_BEGINNER_TIP_END_NUM = 7;
        private const int ADVENTURE_TIP_START_NUM = 8;
        private const int ADVENTURE_TIP_END_NUM = 36;
        /// <summary>
        /// The battle bounds go to Unity's integer Random.Range, whose upper bound is exclusive, so
        /// battle tips come out as 101 through 106.
        /// </summary>
        private const int BATTLE_TIP_START_NUM = 101;
        private const int BATTLE_TIP_END_NUM = 107;

        private GameObject tipObject = null;
        private GameObject petObject = null;
        private GameObject tipImage = null;
        private UILabel tipLabel = null;
        private GameObject loading = null;

        private GameObject pandaDefault = null;
        private GameObject pandaCostume = null;
        private UILabel loadingLabel = null;
        private UISprite bearSprite = null;

        private Action<Action> preloadApi = null;
        /// <summary>
        /// Earliest Time.time at which MoveScene lets the new scene activate; Awake sets it.
        /// </summary>
        private float waitUntilTime = 0f;

        bool isShowCollabo = false;
        List<Pet> collaboPets = null;

        /// <summary>
        /// Tip number written by SelectTip and read by ShowTipImage; it keeps this start value if
        /// no selection branch assigns one.
        /// </summary>
        int tipNum = ADVENTURE_BEGINNER_TIP_START_NUM;
        /// <summary>
        /// Numbers skipped when the non-beginner tip pool is refilled.
        /// </summary>
        List<int> adventureTipExceptionList = new List<int>() { 16, 19 };

        float showLoadingTime = 0f;
        /// <summary>
        /// Dot state for the loading label: -1 keeps Update's text effect off, and 0 to 2 draw one
        /// to three dots.
        /// </summary>
        int showLoading = -1;

        bool playBearAnimation = false;
        float playBearAnimationTime = 0f;
        /// <summary>
        /// Frame numbers of the default bear animation, played forward and back. Update formats
        /// each one as two digits, so 3 becomes "treasure_loading_zenletia_03".
        /// </summary>
        int[] zenletiaAnimationFlow = { 1, 2, 3, 2, 1, 4, 5, 4 };
        int zenletiaAnimationIndex = 0;

        /// <summary>
        /// SetRefObject must run first because both view branches use the objects it finds. The
        /// collabo check must come before ShowTip, because ShowTipImage branches on isShowCollabo.
        /// </summary>
        void Awake()
        {
            SetRefObject();

            if (SharedData.instance.collaboEventAvailable)
            {
                ShowDecoCollabo();

                collaboPets = PetInspector.instance.GetCollaboPets();
                int random = UnityEngine.Random.Range(0, 100);
                // Checking the count first means ShowTipCollabo can index collaboPets without
                // meeting an empty list. isShowCollabo only has an effect on the tip path, not
                // when the next scene is "Ingame".
                if (collaboPets != null && collaboPets.Count > 0 && random <= SHOW_COLLABO_PROBABLITY)
                {
                    isShowCollabo = true;
                }
            }

            if (SharedData.instance.nextSceneName == "Ingame")
            {
                ShowPet();
                // The pet view stays at least 2.5 seconds. Tip views get 1 second, plus 0.5 more
                // when the collabo tip is shown.
                waitUntilTime = Time.time + 2.5f;
            }
            else
            {
                ShowTip();
                waitUntilTime = Time.time + 1f;

                if (isShowCollabo)
                {
                    waitUntilTime += 0.5f;
                }
            }

            SoundManager.instance.ClearBgmHistory(); // 배경음 시작하기 전에 배경음 히스토리 지우기 :(
            // When a preload action exists, scene loading waits until that action invokes the
            // callback; if it never calls back, MoveScene never starts.
            preloadApi = SharedData.instance.preloadApi;
            if (preloadApi != null)
            {
                preloadApi(() => {
                    StartCoroutine(MoveScene());
                });
            }
            else
            {
                StartCoroutine(MoveScene());
            }
        }

        /// <summary>
        /// Transform.Find returns null for a missing child, so a prefab lacking "Tip", "Pet",
        /// "Image", "Tip/Text" or "Loading" throws here.
        /// </summary>
        private void SetRefObject()
        {
            tipObject = transform.Find("Tip").gameObject;
            petObject = transform.Find("Pet").gameObject;
            tipImage = transform.Find("Image").gameObject;
            tipLabel = transform.Find("Tip/Text").GetComponent<UILabel>();
            loading = transform.Find("Loading").gameObject;
        }

        private void ShowTip()
        {
            tipObject.SetActive(true);
            petObject.SetActive(false);

            // SelectTip must run before ShowTipImage, which reads tipNum.
            SelectTip();
            ShowTipImage();
        }

        private void SelectTip()
        {
            // Battle tips are used when the next scene is "Battle" or when
            // ZenleTiaUtils.IsBattleIngame() is true; every other case uses adventure tips.
            if (SharedData.instance.nextSceneName == "Battle" || ZenleTiaUtils.IsBattleIngame())
            {
                SelectTipBattle();
            }
            else
            {
                SelectTipAdventure();
            }
        }

        private void SelectTipAdventure()
        {
            // The list lives on SharedData, so the tips left in it carry over from one loading
            // screen to the next.
            if (SharedData.instance.loadingTipList == null)
                SharedData.instance.loadingTipList = new List<int>();

            int activeStage = LocalInfo.instance.User.activeStage;
            if (activeStage <= BEGINNER_STAGE_FOR_TIP)
            {
                // Beginner tips are refilled as 1..7 in order and taken from the front, so they
                // repeat in a fixed cycle: 1, 2, up to 7, then 1 again.
                if (SharedData.instance.loadingTipList.Count == 0)
                {
                    for (int i = ADVENTURE_BEGINNER_TIP_START_NUM; i <= ADVENTURE_BEGINNER_TIP_END_NUM; i++)
                    {
                        SharedData.instance.loadingTipList.Add(i);
                    }
                }

                if (SharedData.instance.loadingTipList.Count > 0)
                {
                    tipNum = SharedData.instance.loadingTipList[0];
                    SharedData.instance.loadingTipList.RemoveAt(0);
                }
            }
            else
            {
                // The refill holds 8..36 minus the two exceptions, which is 27 numbers. Drawing a
                // random index and removing it shows each tip once before any repeats. The list is
                // not cleared when activeStage crosses 50, so numbers left over from the other
                // branch are drawn too until it empties.
                if (SharedData.instance.loadingTipList.Count == 0)
                {
                    for (int i = ADVENTURE_TIP_START_NUM; i <= ADVENTURE_TIP_END_NUM; i++)
                    {
                        if (adventureTipExceptionList.FindIndex(r => r == i) > -1)
                            continue;
                        SharedData.instance.loadingTipList.Add(i);
                    }
                }

                // On an empty list Range(0, 0) returns 0, and the Count check then leaves tipNum
                // unchanged.
                int index = UnityEngine.Random.Range(0, SharedData.instance.loadingTipList.Count);
                if (SharedData.instance.loadingTipList.Count > index)
                {
                    tipNum = SharedData.instance.loadingTipList[index];
                    SharedData.instance.loadingTipList.RemoveAt(index);
                }
            }
        }

        private void SelectTipBattle()
        {
            tipNum = UnityEngine.Random.Range(BATTLE_TIP_START_NUM, BATTLE_TIP_END_NUM);
        }

        private void ShowTipImage()
        {
            if (isShowCollabo)
            {
                ShowTipCollabo();
            }
            else
            {
                // A child named after the tip, such as "12", must exist under Image, or the
                // gameObject access throws.
                tipImage.transform.Find(tipNum.ToString()).gameObject.SetActive(true);
                int num;
                // Tip 19 picks one of several label variants. System.Random.Next excludes its
                // upper bound, so a localized count of "3" yields 19, 20 or 21. int.Parse throws
                // if that term is not an integer.
                if (tipNum == 19)
                {
                    num = new System.Random().Next(tipNum, tipNum + int.Parse(ScriptLocalization.Get("Text.Loading.Count")));
                }
                else
                {
                    num = tipNum;
                }
                tipLabel.text = ScriptLocalization.Get("Text.Loading.Tip." + num);
            }
        }

        private void ShowTipCollabo()
        {
            // The collabo prefab is added as a child of Image and placed 150 units above its
            // origin.
            GameObject source = AssetBundleManager.instance.LoadFrom<GameObject>("loading", "Collabo", true);
            GameObject tipCollabo = NGUITools.AddChild(tipImage, source);
            tipCollabo.transform.localPosition = new Vector3(0f, 150f, 0f);

            // collaboPets has at least one entry here, because Awake set isShowCollabo only when
            // Count > 0.
            int random = UnityEngine.Random.Range(0, collaboPets.Count);
            Pet collaboPet = collaboPets[random];
            DateTime start = ZenleTiaUtils.JavaTimeStampToDateTime(collaboPet.startDtm);
            DateTime end = ZenleTiaUtils.JavaTimeStampToDateTime(collaboPet.endDtm);

            UITexture petImage = tipCollabo.transform.Find("Pet").GetComponent<UITexture>();
            UITexture nameImage = tipCollabo.transform.Find("Name").GetComponent<UITexture>();
            // Texture names are built from the lowercased petString, so "Abc" gives
            // "ui_loading_image_abc". The name texture first goes through GetLocalizeTextureName,
            // and both textures load from the "collabo" bundle.
            string imageFileName = $"ui_loading_image_{collaboPet.petString.ToLower()}";
            string nameFileName = ZenleTiaUtils.GetLocalizeTextureName($"ui_loading_text_{collaboPet.petString.ToLower()}");
            petImage.mainTexture = AssetBundleManager.instance.LoadFrom<Texture>("collabo", imageFileName, true);
            nameImage.mainTexture = AssetBundleManager.instance.LoadFrom<Texture>("collabo", nameFileName, true);
            petImage.MakePixelPerfect();
            nameImage.MakePixelPerfect();

            // Shows the localized limited-time label, a colon, then the start and end dates in
            // month/day form separated by a dash.
            tipCollabo.transform.Find("Date").GetComponent<UILabel>().text = $"{ScriptLocalization.Get("Text.Loading.Tip.Limited")}: {start.ToString("MM/dd")} - {end.ToString("MM/dd")}";

            // Any {0} in the collabo template receives the pet's full name from the
            // "Text.Pet.<num>.FullName" term.
            tipLabel.text = string.Format(ScriptLocalization.Get("Text.Loading.Tip.Collabo"), ScriptLocalization.Get("Text.Pet." + collaboPet.num + ".FullName"));
        }

        private void ShowDecoCollabo()
        {
            GameObject decoCollabo = transform.Find("Collabo").gameObject;
            decoCollabo.SetActive(true);

            // The four decoration sprites named "1" to "4" are resized to their sprites' pixel
            // size by NGUI's MakePixelPerfect.
            for (int i = 1; i <= 4; i++)
            {
                decoCollabo.transform.Find(i.ToString()).GetComponent<UISprite>().MakePixelPerfect();
            }
        }

        IEnumerator MoveScene()
        {
            // Waits one frame so the UI set up in Awake gets a frame before LoadLevelPrevChange
            // runs.
            yield return null;

            // before next scene load
            MainController.instance.LoadLevelPrevChange(SharedData.instance.nextSceneName);

            yield return null;

            // While allowSceneActivation is false, Unity holds progress at 0.9. That is why the
            // loop below compares against 0.9 rather than 1.
            AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SharedData.instance.nextSceneName);
            op.allowSceneActivation = false;

            // Both conditions must hold. A load that finishes in 0.4 seconds still waits for
            // waitUntilTime, and a slow load keeps the screen up past it.
            while (op.progress < 0.9f || Time.time < waitUntilTime)
            {
                yield return null;
            }

            // after last scene destroy
            Resources.UnloadUnusedAssets();
            // The forced full collection runs before activation, so its pause falls while the
            // loading screen is still shown.
            GC.Collect();

            op.allowSceneActivation = true;
        }

        // pet

        private void ShowPet()
        {
            // The pet view hides the generic "Loading" object and uses the label under Bear
            // instead, which Update animates.
            tipObject.SetActive(false);
            petObject.SetActive(true);
            loading.SetActive(false);

            SetCostume();
            // InitializePetInfomation assigns loadingLabel, so it must run before showLoading
            // becomes 0; otherwise Update would write to a null label.
            InitializePetInfomation();

            showLoading = 0;
        }

        private void SetCostume()
        {
            // With the default costume, Update animates the bear by swapping sprite names. Any
            // other costume is a Spine object attached through CostumeInspector, and
            // playBearAnimation stays false.
            if (CostumeInspector.instance.IsDefaultCosumeByMe())
            {
                pandaDefault = petObject.transform.Find("Bear/Default").gameObject;
                bearSprite = pandaDefault.transform.Find("sprite").GetComponent<UISprite>();
                pandaDefault.SetActive(true);
                playBearAnimation = true;
            }
            else
            {
                pandaCostume = petObject.transform.Find("Bear/Costume").gameObject;
                pandaCostume.SetActive(true);
                CostumeInspector.instance.AttachCostumeObjectByMe(pandaCostume, "tantanshop_zenletia_spine", new Vector3(0f, -430f, 0f), new Vector3(70f, 70f, 0f));
            }
        }

        void Update()
        {
            // Every 0.3 seconds the label cycles "Loading.", "Loading..", "Loading...". It draws
            // showLoading + 1 dots, and the counter wraps modulo 3.
            if (showLoading >= 0 && Time.time >= showLoadingTime)
            {
                loadingLabel.text = string.Format("Loading{0}", new string('.', showLoading + 1));
                showLoading = (showLoading + 1) % 3;
                showLoadingTime = Time.time + 0.3f;
            }

            // At 0.07 seconds per frame, the eight-step flow loops in about 0.56 seconds.
            if (playBearAnimation && Time.time >= playBearAnimationTime)
            {
                bearSprite.spriteName = string.Format("treasure_loading_zenletia_{0:D2}", zenletiaAnimationFlow[zenletiaAnimationIndex]);
                zenletiaAnimationIndex = (zenletiaAnimationIndex + 1) % zenletiaAnimationFlow.Length;
                playBearAnimationTime = Time.time + 0.07f;
            }
        }

        /// <summary>
        /// Fills the three treasure slots, then either the battle team or the single equipped pet,
        /// from LocalInfo and PetInspector.
        /// </summary>
        private void InitializePetInfomation()
        {
            loadingLabel = petObject.transform.Find("Bear/text").GetComponent<UILabel>();

            User user = LocalInfo.instance.User;

            // 보물
            var userTreasures = user.activeTreasures;
            Transform treasureSlot;
            // Indices 0..2 map to the objects slot1..slot3. Index 0 is never locked, index 1 is
            // locked unless secondTreasureSlotPurchased, and index 2 unless
            // thirdTreasureSlotPurchased. A null treasures array, or one shorter than the index,
            // passes null, so the slot shows as empty or locked.
            for (int i = 0; i < 3; ++i)
            {
                treasureSlot = petObject.transform.Find(string.Format("Gem/slot{0}", i + 1));
                // Missing slot objects are skipped.
                if (treasureSlot)
                {
                    SetGemInfo(treasureSlot,
                               userTreasures != null && userTreasures.Length > i ? userTreasures[i] : null,
                               (i == 1 && !user.secondTreasureSlotPurchased) || (i == 2 && !user.thirdTreasureSlotPurchased));
                }
            }

            // 펫
            UserPet[] userPets = PetInspector.instance.GetBattlePets();
            // The team layout is chosen from the previous scene name, while SelectTip checks the
            // next one.
            if (SharedData.instance.GetBeforeSceneName().Equals("Battle") || ZenleTiaUtils.IsBattleIngame())
            {
                // 전투 편성
                petObject.transform.Find("PetBattle").gameObject.SetActive(true);
                petObject.transform.Find("PetSingle").gameObject.SetActive(false);

                // Battle pet i fills "PetBattle/slot(i+1)". Null pets and missing slots are
                // skipped and keep their prefab state.
                for (int i = 0; i < userPets.Length; ++i)
                {
                    treasureSlot = petObject.transform.Find(string.Format("PetBattle/slot{0}", i + 1));
                    if (treasureSlot && userPets[i] != null)
                    {
                        SetPetInfo(treasureSlot, userPets[i]);
                    }
                }
            }
            else
            {
                // 펫 장착 편성
                petObject.transform.Find("PetBattle").gameObject.SetActive(false);
                petObject.transform.Find("PetSingle").gameObject.SetActive(true);

                treasureSlot = petObject.transform.Find("PetSingle/slot1");
                // SetPetInfo and SetPetSkillInfo both handle a null userPet by showing their empty
                // state.
                UserPet userPet = PetInspector.instance.GetEquipPet();

                SetPetInfo(treasureSlot, userPet);
                SetPetSkillInfo(petObject.transform.Find("PetSingle/Information"), userPet);
            }
        }

        /// <summary>
        /// Shows either the pet's hint-skill description or a row of skill icons; a pet with a hint
        /// skill gets the description and the icon row is hidden.
        /// </summary>
        private void SetPetSkillInfo(Transform info, UserPet userPet)
        {
            GameObject blocks = info.Find("Box/Blocks").gameObject;
            GameObject coin = info.Find("Box/Blocks/Coin").gameObject;
            GameObject score = info.Find("Box/Blocks/Score").gameObject;
            GameObject time = info.Find("Box/Blocks/Time").gameObject;
            GameObject hint = info.Find("Box/Blocks/Hint").gameObject; ;
            GameObject shuffle = info.Find("Box/Blocks/Shuffle").gameObject;
            GameObject hammer = info.Find("Box/Blocks/Hammer").gameObject;
            GameObject treasure = info.Find("Box/Blocks/Treasure").gameObject;
            GameObject blinking = info.Find("Box/Blocks/Blink").gameObject;
            UILabel description = info.Find("Box/Description").GetComponent<UILabel>();
            UIGrid grid = info.Find("Box/Blocks").GetComponent<UIGrid>();

            // Every icon is hidden first, so only the ones matched below end up visible.
            coin.SetActive(false);
            score.SetActive(false);
            time.SetActive(false);
            hint.SetActive(false);
            shuffle.SetActive(false);
            hammer.SetActive(false);
            treasure.SetActive(false);
            blinking.SetActive(false);

            if (userPet != null)
            {
                Pet pet = PetInspector.instance.GetPetInfo(userPet.pet, true);
                if (pet.petSkills != null)
                {
                    PetSkill petSkillHint = null;
                    int count = 0;
                    foreach (var item in pet.petSkills)
                    {
                        // A HINT skill switches to the description text and ends the loop. Icons
                        // turned on by earlier skills stay active, but the blocks row is hidden
                        // below.
                        if (item.skillType == PET_SKILL_TYPE.HINT)
                        {
                            petSkillHint = item;
                            description.gameObject.SetActive(true);
                            // The localized description is a format string whose {0} receives the
                            // value returned by GetPetSkillPoint.
                            description.text = string.Format(ScriptLocalization.Get(petSkillHint.description), PetInspector.instance.GetPetSkillPoint(pet.num, item.skillType, false));
                            break;
                        }
                        else if (item.skillType == PET_SKILL_TYPE.COIN)
                        {
                            ++count;
                            coin.SetActive(true);
                        }
                        else if (item.skillType == PET_SKILL_TYPE.SCORE)
                        {
                            ++count;
                            score.SetActive(true);
                        }
                        else if (item.skillType == PET_SKILL_TYPE.TIME)
                        {
                            ++count;
                            time.SetActive(true);
                        }
                        else if (item.skillType == PET_SKILL_TYPE.CREATE_HINT)
                        {
                            ++count;
                            hint.SetActive(true);
                        }
                        else if (item.skillType == PET_SKILL_TYPE.CREATE_SHUFFLE)
                        {
                            ++count;
                            shuffle.SetActive(true);
                        }
                        else if (item.skillType == PET_SKILL_TYPE.CREATE_HAMMER)
                        {
                            ++count;
                            hammer.SetActive(true);
                        }

                        // TREASURE and the two blinking types are not in the if-chain above, so
                        // this switch handles them. Each skill item adds at most one to count.
                        switch (item.skillType)
                        {
                            case PET_SKILL_TYPE.TREASURE:
                                ++count;
                                treasure.SetActive(true);
                                break;
                            case PET_SKILL_TYPE.BLINKING:
                            case PET_SKILL_TYPE.BLINKING_BLOCK:
                                ++count;
                                blinking.SetActive(true);
                                break;
                        }
                    } // foreach end

                    // Shifts the row left by 50 units for each icon after the first, so count 3
                    // gives x = -100.
                    if (petSkillHint == null && count > 0)
                    {
                        Vector3 lp = blocks.transform.localPosition;
                        lp.x = (count - 1) * -50;
                        blocks.transform.localPosition = lp;
                    }
                    blocks.SetActive(petSkillHint == null);
                }
                // Tells the UIGrid to lay out its active children again after the visibility
                // changes.
                grid.repositionNow = true;
            }
            else
            {
                // With no pet, the description shows the no-pet text at font size 28.
                description.gameObject.SetActive(true);
                description.fontSize = 28;
                description.text = ScriptLocalization.Get("Text.Pet.Use.Description2");
            }
        }

        private void SetPetInfo(Transform slot, UserPet userPet)
        {
            GameObject notempty = slot.Find("NotEmpty").gameObject;
            GameObject empty = slot.Find("Empty").gameObject;
            UITexture file = slot.Find("NotEmpty/IconPet").GetComponent<UITexture>();
            UISprite grade = slot.Find("NotEmpty/SpGrade").GetComponent<UISprite>();
            UISprite background = slot.Find("NotEmpty/SpBG").gameObject.GetComponent<UISprite>();

            // A pet index below 0 is treated as empty, the same as a null userPet.
            if (userPet != null && userPet.pet >= 0)
            {
                empty.SetActive(false);
                notempty.SetActive(true);

                Pet pet = PetInspector.instance.GetPetInfo(userPet.pet, true);

                // 이미지
                file.mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
                file.MakePixelPerfect();

                file.gameObject.MakeObjectSlopping();

                // 등급
                grade.spriteName = PetInspector.instance.GetGradeSpriteName(pet.num);

                // 등급별 슬롯 이미지 + 유니크 추가
                switch (pet.grade)
                {
                    // UNIQUE and PLATINUM share "pet_bd_p". A grade not listed leaves the
                    // background sprite as it was.
                    case PET_GRADE.UNIQUE:
                        background.spriteName = "pet_bd_p";
                        break;
                    case PET_GRADE.PLATINUM:
                        background.spriteName = "pet_bd_p";
                        break;
                    case PET_GRADE.GOLD:
                        background.spriteName = "pet_bd_g";
                        break;
                    case PET_GRADE.SILVER:
                        background.spriteName = "pet_bd_s";
                        break;
                    case PET_GRADE.BRONZE:
                        background.spriteName = "pet_bd_b";
                        break;
                    case PET_GRADE.LEGEND:
                        background.spriteName = "pet_bd_legend";
                        break;
                }
            }
            else
            {
                background.spriteName = "pet_unlock_back_02";
                empty.SetActive(true);
                notempty.SetActive(false);
            }
        }

        private void SetGemInfo(Transform slot, UserTreasure userTreasure, bool locked)
        {
            GameObject activeBG1 = slot.Find("SpActivatedBG1").gameObject;
            GameObject activeBG2 = slot.Find("SpActivatedBG2").gameObject;
            GameObject spLocked = slot.Find("SpLocked").gameObject;
            UITexture file = slot.Find("Treasure").GetComponent<UITexture>();
            GameObject equiped = slot.Find("SpNotEquiped").gameObject;
            UILabel skill = slot.Find("skill").GetComponent<UILabel>();

            // A slot counts as filled only with a non-empty treasureId. The texture is scaled to
            // 0.55 after MakePixelPerfect, so it ends at 55% of its pixel size.
            if (userTreasure != null && !string.IsNullOrEmpty(userTreasure.treasureId))
            {
                // 보물
                file.mainTexture = TreasureInspector.instance.GetTextureLarge(userTreasure.treasureId);
                file.MakePixelPerfect();
                file.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
                activeBG1.SetActive(true);
                activeBG2.SetActive(true);
                equiped.SetActive(false);
                spLocked.SetActive(false);

                // 설명
                string skillTxt = string.Empty;
                // The effect is looked up by id and level. Skill types not listed below leave
                // skillTxt empty for both the Localize term and the label text.
                var effect = TreasureInspector.instance.GetTreasureEffect(userTreasure.treasureId, userTreasure.level);
                switch (effect.skillType)
                {
                    case TreasureSkillType.COIN:
                        skillTxt = "Text.Loading.PetSkill.Coin";
                        break;
                    case TreasureSkillType.EXP:
                        skillTxt = "Text.Loading.PetSkill.Exp";
                        break;
                    case TreasureSkillType.HEART:
                        skillTxt = "Text.Loading.PetSkill.Heart";
                        break;
                    case TreasureSkillType.SCORE:
                        skillTxt = "Text.Loading.PetSkill.Score";
                        break;
                    case TreasureSkillType.SPADE:
                        skillTxt = "Text.Loading.PetSkill.Spade";
                        break;
                    case TreasureSkillType.TIME:
                        skillTxt = "Text.Loading.PetSkill.Time";
                        break;
                    case TreasureSkillType.QUESTION:
                        skillTxt = "Text.Loading.PetSkill.Question";
                        break;
                    case TreasureSkillType.BLINKING:
                        skillTxt = "Text.Loading.PetSkill.Blinking";
                        break;
                    default:
                        break;
                }
                // Setting the I2 Localize term as well as the text keeps the component bound to
                // the same key as the shown label.
                skill.GetComponent<Localize>().Term = skillTxt;
                skill.text = ScriptLocalization.Get(skillTxt);
            }
            else
            {
                // An empty slot shows the lock sprite when locked and the not-equipped marker
                // otherwise. The texture and both active backgrounds are hidden.
                equiped.SetActive(!locked);
                spLocked.SetActive(locked);
                if (locked)
                {
                    skill.GetComponent<Localize>().Term = "Text.Loading.PetSkill.Lock";
                    skill.text = ScriptLocalization.Get("Text.Loading.PetSkill.Lock");
                }
                else
                {
                    skill.GetComponent<Localize>().Term = "Text.Loading.PetSkill.Empty";
                    skill.text = ScriptLocalization.Get("Text.Loading.PetSkill.Empty");
                }
                file.gameObject.SetActive(false);
                activeBG1.SetActive(false);
                activeBG2.SetActive(false);
            }
        }
    }
}
