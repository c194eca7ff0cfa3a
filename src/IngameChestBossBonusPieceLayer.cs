/*
 * Presents the result of a treasure piece won in game. Initialize takes a TreasurePieceResult.
 * Start waits for it and then fills two panels: a result panel with the fragment art, a segmented
 * bar toward the next level, and the next level or its reward, and a gem panel. It then shows the
 * layer with the main animator on Done. After that, animation events drive the flow: the main
 * animator's events re-enable touch, arm a five second auto open and animate the segmented bar,
 * and the gem panel's events drive the unlock, upgrade and max-level display. Closing moves to the
 * next result step unless the piece unlocked the treasure or raised its level; in that case the
 * gem panel sequence runs first, including fragments that orbit and fly into the gem inside
 * Update. Both animators' handlers and the click methods share isPlayingAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using DataTable;
using Zenletia.Model;
using Zenletia.Storage;
using Zenletia.Support;
using Zenletia;
using Zenletia.Packet;
using Zenletia.Android.Storage;

public class IngameChestBossBonusPieceLayer : LayerManager
{
    Animator animationController;
    Animator infoAnimationController;

    AnimationEventReceiver eventReceiver;
    AnimationEventReceiver infoEventReceiver;
    /// <summary>
    /// True while a state started by RaiseStatue, OnClickStatue, ShowGemStone or the gem panel
    /// plays. Any event from either animator clears it, so it blocks clicks only until the next
    /// event fires, not until the clip ends.
    /// </summary>
    bool isPlayingAnimation;

    GameObject objArrow;
    GameObject chestPivot;
    GameManager gameManager;
    IngameTreasureChest treasureChest;

    TreasurePieceResult treasurePieceResult;

    // For result GemStone panel
    UITexture gemStoneTexture;
    UITexture gemStoneTextureFront;
    GameObject remainGemStoneRemainInfoTreasure;
    UIProgressBar remainGemStoneRemainInfoProgressbar;
    GameObject remainGemStoneRemainInfoLevel;
    GameObject remainGemStoneRemainInfoReward;
    GameObject remainGemStoneRemainInfoProgressbarEffect;
    UILabel gemStoneNameLabel;
    /// <summary>
    /// Fill ratios of the result panel bar before and after this piece. CreateStone sets them, and
    /// GemStoneRemainInfoProgressbarAnim animates between them.
    /// </summary>
    float gemStoneRemainInfoProgressbarStartRatio;
    float gemStoneRemainInfoProgressbarEndRatio;

    // For GemPanel
    UITexture gemTexture;
    UITexture progressbarGemStone;
    UILabel title;

    UITexture gemGrade;
    UILabel gemName;
    UILabel gemStory;
    UILabel gemLevelCurrent;
    UILabel gemLevelNext;
    UILabel gemPieceCount;
    GameObject ribbon;

    UILabel resultTitle;
    UIProgressBar progressbar;

    GameObject progressbarLocked;
    GameObject progressbarUnlocked;

    GameObject rotationGemPivot;
    GameObject rotationGemPrefab;
    GameObject gemLock;

    /// <summary>
    /// Fragment textures created in the orbit sequence. Update resets each one's world orientation
    /// every frame, and their parent pivots carry the rotation tweens.
    /// </summary>
    List<GameObject> billboardObjects = new List<GameObject>();
    /// <summary>
    /// Seconds per full turn for orbit tweens. Update lowers it toward 1 while fragments spin, and
    /// nothing here raises it again, so a later run starts from the lowered value.
    /// </summary>
    float rotationSpeed = 3f;
    bool initialized = false;
    bool autoTimerEnabled = false;
    /// <summary>
    /// Deadline in Time.time seconds for the automatic statue open; 0 means not yet set.
    /// </summary>
    float autoTimerTime;

    /// <summary>
    /// Fragments spawned so far in the current orbit run.
    /// </summary>
    int gemCount = 0;
    /// <summary>
    /// createGems keeps the spawning and spinning block in Update running, and goGems switches it
    /// to moving fragments inward. Update clears both when a fragment reaches its pivot, which also
    /// ends the wait in CreateRotationGemStones.
    /// </summary>
    bool createGems = false;
    bool goGems = false;
    /// <summary>
    /// Most recent fragment; its angle decides when Update spawns the next one.
    /// </summary>
    GameObject lastGem;

    /// <summary>
    /// Holds the name read by the delayed PlaySound call.
    /// </summary>
    string soundFilename;

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);

        // Accepts only a non-null TreasurePieceResult as the first argument, and only once the
        // treasure book list is loaded; otherwise the layer closes straight away.
        if (param.Length > 0 && param[0] is TreasurePieceResult && (param[0] as TreasurePieceResult) != null && TreasureInspector.instance.treasureBookList != null)
        {
            treasurePieceResult = (TreasurePieceResult)param[0];
        }
        else
        {
            Close();
        }

        // Set on the Close path too, so Start leaves its wait only if treasurePieceResult was also
        // stored.
        initialized = true;
    }

    IEnumerator Start()
    {
        if (SceneManager.instance != null)
        {
            // Touch stays off until the main animator sends ShowComplete or ScreenCoverComplete.
            SceneManager.instance.DisableTouchScreen();
        }

        // Waits frame by frame until Initialize has run and stored a result, because both panels
        // read it. If the parameter was rejected, the loop keeps yielding.
        while (!initialized || treasurePieceResult == null)
        {
            yield return null;
        }

        // CreateStone must run before the ScreenCoverComplete event, because it stores the ratios
        // that event animates.
        CreateStone(treasurePieceResult.treasureId);
        InitializeGemPanel();

        Treasure t = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);
        
        if (t != null)
        {
            // NGUI colour tags give the fragment name and the x1 suffix different colours.
            gemStoneNameLabel.text = string.Format("[fff000]{0} [ffffff]x1[-]", TreasureInspector.instance.GetTreasureFragmentName(treasurePieceResult.treasureId));
        }

        

        // No direction and zero duration make Show appear at once, and the callback starts the
        // main animator on Done.
        Hashtable ht = new Hashtable();
        ht.Add("direction", Direction.NONE);
        ht.Add("duration", 0.0f);

        Show((() =>
        {
            animationController.Play("Done");
        }), ht);
    }

    /// <summary>
    /// Resolves every widget by a fixed child path. If a node is renamed in the prefab, Find
    /// returns null and the chained GetComponent or gameObject access throws.
    /// </summary>
    protected override void GetRefObject()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Transform centerTransform = transform.Find("Center/AnimationRoot");
        Transform gemPanelTransform = transform.Find("Center/GemPanel");

        title = centerTransform.Find("Texts/Found").GetComponent<UILabel>();

        objArrow = centerTransform.Find("Arrow").gameObject;
        chestPivot = centerTransform.Find("Statue/ShakeParent/ChestPivot").gameObject;

        animationController = centerTransform.GetComponent<Animator>();
        eventReceiver = animationController.gameObject.GetComponent<AnimationEventReceiver>();

        gemStoneTexture = centerTransform.Find("ResultGemStone/GemStone/GameObject").GetComponent<UITexture>();
        gemStoneTextureFront = centerTransform.Find("ResultGemStone/GemStone/GameObject2").GetComponent<UITexture>();
        remainGemStoneRemainInfoTreasure = centerTransform.Find("ResultGemStone/Texts/RemainInfo/Treasure").gameObject;
        remainGemStoneRemainInfoProgressbar = centerTransform.Find("ResultGemStone/Texts/RemainInfo/Progressbar").GetComponent<UIProgressBar>();
        remainGemStoneRemainInfoLevel = centerTransform.Find("ResultGemStone/Texts/RemainInfo/Level").gameObject;
        remainGemStoneRemainInfoReward = centerTransform.Find("ResultGemStone/Texts/RemainInfo/Reward").gameObject;
        remainGemStoneRemainInfoProgressbarEffect = centerTransform.Find("ResultGemStone/Texts/RemainInfo/Progressbar/Effect").gameObject;
        gemStoneNameLabel = centerTransform.Find("ResultGemStone/Texts/GenStoneName").GetComponent<UILabel>();


        // Events from the statue and chest animator arrive in OnAnimationTrigger.
        eventReceiver.OnAnimationTrigger += OnAnimationTrigger;

        infoAnimationController = gemPanelTransform.GetComponent<Animator>();
        infoEventReceiver = gemPanelTransform.gameObject.GetComponent<AnimationEventReceiver>();


        gemTexture = gemPanelTransform.Find("Gem/Texture").GetComponent<UITexture>();
        progressbarGemStone = gemPanelTransform.Find("Progressbar/locked/gem_stone").GetComponent<UITexture>();
        gemGrade = gemPanelTransform.Find("Info/Grade").GetComponent<UITexture>();
        gemName = gemPanelTransform.Find("Info/name").GetComponent<UILabel>();
        gemStory = gemPanelTransform.Find("Info/story").GetComponent<UILabel>();
        gemLevelCurrent = gemPanelTransform.Find("Progressbar/unlocked/level_new/label").GetComponent<UILabel>();
        gemLevelNext = gemPanelTransform.Find("Progressbar/unlocked/level_next").GetComponent<UILabel>();
        gemPieceCount = gemPanelTransform.Find("Progressbar/label").GetComponent<UILabel>();
        ribbon = gemPanelTransform.Find("Ribbon").gameObject;
        progressbarLocked = gemPanelTransform.Find("Progressbar/locked").gameObject;
        progressbarUnlocked = gemPanelTransform.Find("Progressbar/unlocked").gameObject;
        progressbar = gemPanelTransform.Find("Progressbar").GetComponent<UIProgressBar>();

        rotationGemPivot = gemPanelTransform.Find("Gem/pivot").gameObject;
        rotationGemPrefab = gemPanelTransform.Find("Gem/pivot/p").gameObject;
        gemLock = gemPanelTransform.Find("Lock").gameObject;
        resultTitle = gemPanelTransform.Find("Text").GetComponent<UILabel>();

        // Events from the gem panel animator arrive in OnInfoAnimationTrigger.
        infoEventReceiver.OnAnimationTrigger += OnInfoAnimationTrigger;
    }

    /// <summary>
    /// Loads the chest prefab from the ingame asset bundle, parents it under ChestPivot and sets
    /// its box type. OnClickStatue and ShowGemStone use the chest stored here.
    /// </summary>
    void CreateTreasureChest(TreasureBoxType type)
    {
        GameObject tmpObj = NGUITools.AddChild(chestPivot, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TreasureChest", true));
        treasureChest = tmpObj.GetComponent<IngameTreasureChest>();

        treasureChest.InitializeChest(type);
    }

    void CreateStone(string stoneID)
    {
        // t is used below without a null check, so the treasure id must be known to
        // TreasureInspector.
        Treasure t = TreasureInspector.instance.GetTreasureByID(stoneID);

        gemStoneTexture.mainTexture = TreasureInspector.instance.GetTextureFragmentBackground(t.grade);
        gemStoneTexture.MakePixelPerfect();
        // Depth 250 keeps the grade background under the fragment art, which is drawn at 300.
        gemStoneTexture.depth = 250;
        

        gemStoneTextureFront.mainTexture = TreasureInspector.instance.GetTextureLarge(stoneID);
        gemStoneTextureFront.MakePixelPerfect();
        gemStoneTextureFront.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
        gemStoneTextureFront.depth = 300;

        UITexture iconTexture = remainGemStoneRemainInfoTreasure.transform.Find("texture").GetComponent<UITexture>();
        
        // The small icon reuses the large texture at 0.3 scale instead of loading another one.
        iconTexture.mainTexture = gemStoneTextureFront.mainTexture;
        iconTexture.MakePixelPerfect();
        iconTexture.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        iconTexture.depth = 300;


        // The segmented bar and next step info appear only for a plain piece. An unlock or level
        // up hides them and is shown later by the gem panel instead.
        if (!treasurePieceResult.openTreasureBox && !treasurePieceResult.levelUpgrade)
        {
            remainGemStoneRemainInfoTreasure.SetActive(true);

            // Total pieces for the next level: those now held, including this one, plus those
            // still needed.
            int maxPiece = treasurePieceResult.piece + treasurePieceResult.nextRemainPiece;

            // Ratios before and after this piece. With piece 3 and nextRemainPiece 2, maxPiece is
            // 5, so the bar goes from 2/5 = 0.4 to 3/5 = 0.6.
            gemStoneRemainInfoProgressbarStartRatio = ((float)(treasurePieceResult.piece - 1)) / maxPiece;
            gemStoneRemainInfoProgressbarEndRatio = ((float)treasurePieceResult.piece) / maxPiece;

            remainGemStoneRemainInfoProgressbar.value = gemStoneRemainInfoProgressbarStartRatio;


            UISprite foregroundSprite = remainGemStoneRemainInfoProgressbar.transform.Find("Foreground").GetComponent<UISprite>();
            GameObject subLine = remainGemStoneRemainInfoProgressbar.transform.Find("Bar").gameObject;

            // The template divider stays hidden; only its clones are shown.
            subLine.SetActive(false);

            // Splits the foreground width into maxPiece segments and places maxPiece - 1 dividers
            // between them. With width 200 and maxPiece 5, segments are 40 wide and dividers sit
            // at x = 43, 83, 123 and 163, each shifted by 3.
            float innerSegmentWidth = ((float)foregroundSprite.width) / maxPiece;

            for (int i = 0; i < maxPiece - 1; ++i)
            {
                GameObject subLineClone = NGUITools.AddChild(remainGemStoneRemainInfoProgressbar.gameObject, subLine);
                subLineClone.SetActive(true);
                subLineClone.transform.localPosition = new Vector3(innerSegmentWidth * (i + 1) + 3f, 0f, 0f);
            }

            UILabel progressText = remainGemStoneRemainInfoProgressbar.transform.Find("ProgressText").GetComponent<UILabel>();
            progressText.text = string.Format("({0}/{1})", treasurePieceResult.piece, maxPiece);


            // Magic stage and magic match pieces show the next level number; every other stage
            // type shows what the next level gives.
            if (treasurePieceResult.type == TreasureStageType.MAGIC_STAGE || treasurePieceResult.type == TreasureStageType.MAGIC_MATCH)
            {
                remainGemStoneRemainInfoLevel.SetActive(true);
                remainGemStoneRemainInfoReward.SetActive(false);

                UILabel levelText = remainGemStoneRemainInfoLevel.transform.Find("Text").GetComponent<UILabel>();

                levelText.text = string.Format("Lv{0}", treasurePieceResult.nextLevel);
            }
            else
            {
                remainGemStoneRemainInfoLevel.SetActive(false);
                remainGemStoneRemainInfoReward.SetActive(true);

                UISprite rewardItemSprite = remainGemStoneRemainInfoReward.transform.Find("Item/Icon").GetComponent<UISprite>();
                UITexture rewardPetTexture = remainGemStoneRemainInfoReward.transform.Find("Pet/Icon").GetComponent<UITexture>();
                UILabel rewardAmountLabel = remainGemStoneRemainInfoReward.transform.Find("Amount").GetComponent<UILabel>();

                // The effect of the next level picks the icon. A goods type shows its item icon
                // and amount; otherwise a pet index of zero or more shows that pet with no amount.
                // If there is no effect, or it has neither, the icons keep their prefab state.
                TreasureEffect te = TreasureInspector.instance.GetTreasureEffect(treasurePieceResult.treasureId, treasurePieceResult.nextLevel);

                if (te != null)
                {
                    if (te.goodsType != GoodsType.NONE)
                    {
                        rewardItemSprite.gameObject.SetActive(true);
                        rewardPetTexture.gameObject.SetActive(false);

                        ItemManager.SetItemIcon(rewardItemSprite, te.goodsType);

                        rewardAmountLabel.gameObject.SetActive(true);
                        rewardAmountLabel.text = string.Format("x{0}", te.val);
                    }
                    else if (te.pet > -1)
                    {
                        rewardItemSprite.gameObject.SetActive(false);
                        rewardPetTexture.gameObject.SetActive(true);

                        Pet p = PetInspector.instance.GetPetInfo(te.pet, true);
                        
                        if (p != null)
                        {
                            rewardPetTexture.mainTexture = PetInspector.instance.GetTextureMedium(p.petString);
                            rewardPetTexture.MakePixelPerfect();
                        }

                        rewardAmountLabel.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // Hides all four parts, including the bar itself, for an unlock or level up.
            remainGemStoneRemainInfoTreasure.SetActive(false);
            remainGemStoneRemainInfoProgressbar.gameObject.SetActive(false);

            remainGemStoneRemainInfoLevel.SetActive(false);
            remainGemStoneRemainInfoReward.SetActive(false);
        }
    }

    void InitializeGemPanel()
    {
        string id = treasurePieceResult.treasureId;

        Treasure t = TreasureInspector.instance.GetTreasureByID(id);

        // Stays null for box types other than gold, silver and bronze, which leaves the title's
        // prefab term in place.
        string titleTextTerm = null;

        switch (treasurePieceResult.boxType)
        {
            case TreasureBoxType.GOLD:
                titleTextTerm = "Text.Ingame.Treasure.Found.GoldChest";
                break;
            case TreasureBoxType.SILVER:
                titleTextTerm = "Text.Ingame.Treasure.Found.SilverChest";
                break;
            case TreasureBoxType.BRONZE:
                titleTextTerm = "Text.Ingame.Treasure.Found.BronzeChest";
                break;
        }

        if (!string.IsNullOrEmpty(titleTextTerm))
        {
            title.GetComponent<I2.Loc.Localize>().Term = titleTextTerm;
        }

        gemTexture.mainTexture = TreasureInspector.instance.GetTextureLarge(id);
        gemTexture.depth = 180;
        gemTexture.MakePixelPerfect();
        gemTexture.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);

        // A treasure this piece unlocks is drawn at 70 percent opacity until LockBroken in
        // OnInfoAnimationTrigger sets it back to white.
        if (treasurePieceResult.openTreasureBox)
        {
            gemTexture.color = new Color(1f, 1f, 1f, 0.7f);
        }
        else
        {
            gemTexture.color = Color.white;
        }

        progressbarGemStone.mainTexture = TreasureInspector.instance.GetTextureFragment(id);
        progressbarGemStone.depth = 180;
        progressbarGemStone.MakePixelPerfect();
        progressbarGemStone.transform.localScale = new Vector3(0.6f, 0.6f, 1f);

        gemGrade.mainTexture = TreasureInspector.instance.GetTextureGrade(t.grade);
        gemGrade.depth = 200;
        gemGrade.MakePixelPerfect();

        
        gemName.text = TreasureInspector.instance.GetTreasureNameString(id, true);
        // Story and level labels start one level below the result so the upgrade animation can
        // step them up. Mathf.Max keeps the skill lookup at level 1 or higher.
        gemStory.text = TreasureInspector.instance.GetTreasureSkillString(id, Mathf.Max(1, treasurePieceResult.level - 1));

        if (treasurePieceResult.openTreasureBox)
        {
            gemStory.color = new Color(0.8745098f, 0.8313726f, 0.69019610f, 0.5f);
        }
        else
        {
            gemStory.color = new Color(0.8745098f, 0.8313726f, 0.69019610f, 1.0f);
        }

        // With level 4 and nextLevel 5 the labels read Lv.3 and Lv.4. When nextLevel equals level
        // the next label keeps that value, so level 5 with nextLevel 5 gives Lv.4 and Lv.5.
        gemLevelCurrent.text = string.Format("Lv.{0}", treasurePieceResult.level - 1);
        gemLevelNext.text = string.Format("Lv.{0}", treasurePieceResult.nextLevel == treasurePieceResult.level ? treasurePieceResult.nextLevel : treasurePieceResult.nextLevel - 1);

        // Shows the old level just short of full with one piece missing, such as 9/10.
        // DropStoneComplete later fills it to 10/10.
        progressbar.value = 0.92f;
        gemPieceCount.text = string.Format("{0}/{1}", treasurePieceResult.oldLevelMaxPiece - 1, treasurePieceResult.oldLevelMaxPiece);
        // The locked part shows only for an unlock, and the unlocked part only for a level up
        // without an unlock. A plain piece shows neither.
        progressbarLocked.SetActive(treasurePieceResult.openTreasureBox);
        progressbarUnlocked.SetActive(!treasurePieceResult.openTreasureBox && treasurePieceResult.levelUpgrade);
        gemLock.SetActive(treasurePieceResult.openTreasureBox);

        string colorType = string.Empty;

        // The stage type picks which ribbon child to turn on; the other children keep their prefab
        // state.
        switch (treasurePieceResult.type)
        {
            case TreasureStageType.MAGIC_MATCH:
                colorType = "battle";
                break;
            case TreasureStageType.MAGIC_STAGE:
                colorType = "adventure";
                break;
            case TreasureStageType.REWARD:
                colorType = "reward";
                break;
        }

        if (!string.IsNullOrEmpty(colorType))
        {
            Transform child = ribbon.transform.Find(colorType);

            if (child)
            {
                child.gameObject.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Waits half a second, then raises the bar by a tenth of the gap every 0.02 s and clamps the
    /// last step at endValue. With ratios 0.4 and 0.6 each step adds 0.02, so ten steps take about
    /// 0.2 s after the wait.
    /// </summary>
    IEnumerator GemStoneRemainInfoProgressbarAnim(float startValue, float endValue)
    {
        yield return new WaitForSeconds(0.5f);

        remainGemStoneRemainInfoProgressbarEffect.SetActive(true);

        float value = startValue;
        float diffValue = gemStoneRemainInfoProgressbarEndRatio - gemStoneRemainInfoProgressbarStartRatio;
        
        // The loop tests the bar's own value, so it stops as soon as the clamped end value has
        // been written.
        while (remainGemStoneRemainInfoProgressbar.value < endValue)
        {
            yield return new WaitForSeconds(0.02f);

            value += diffValue / 10f;
            if (value > endValue)
            {
                value = endValue;
            }

            remainGemStoneRemainInfoProgressbar.value = value;
        }
    }

    #region Get animation event from gem / treasure chest
    void OnAnimationTrigger(AnimationEvent e)
    {
        // Cleared for every event, including ones not handled below.
        isPlayingAnimation = false;

        switch(e.stringParameter)
        {
            case "ShowComplete":
                // ShowComplete: the layer is ready, so touch returns and Update starts the five
                // second countdown that opens the statue by itself.
                SceneManager.instance.EnableTouchScreen();
                autoTimerEnabled = true;
                break;
            case "OpenArms":
                // OpenArms: half a second later, ShowGemStone opens the chest and plays Done.
                Invoke("ShowGemStone", 0.5f);
                break;
            case "ScreenCoverComplete":
                SceneManager.instance.EnableTouchScreen();

                // Grade 4 and above gets its own sound, then the result bar animates from the old
                // ratio to the new one.
                Treasure t = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);


                if (t != null && t.grade >= 4) {
                    SoundManager.instance.PlaySound("box_getitem", false);
                } else {
                    SoundManager.instance.PlaySound("treasure_get", false);
                }

                StartCoroutine(GemStoneRemainInfoProgressbarAnim(gemStoneRemainInfoProgressbarStartRatio, gemStoneRemainInfoProgressbarEndRatio));
                break;
            case "DropStoneComplete":
                // DropStoneComplete: the statue animator is hidden a second later, and the gem
                // panel bar shows the old level as complete.
                Invoke("HideAnimationController", 1.0f);
                progressbar.value = 1.0f;
                gemPieceCount.text = string.Format("{0}/{0}", treasurePieceResult.oldLevelMaxPiece);

                break;
        }
        
    }

    void HideAnimationController()
    {
        animationController.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts the Up state from its first frame and reactivates the animator object if
    /// HideAnimationController turned it off. Does nothing while another clip is flagged as
    /// playing.
    /// </summary>
    void RaiseStatue()
    {
        if (!animationController || isPlayingAnimation) return;

        if (!animationController.gameObject.activeSelf)
        {
            animationController.gameObject.SetActive(true);
        }

        isPlayingAnimation = true;
        animationController.Play("Up", 0, 0);

        SoundManager.instance.PlaySound("treasure_Appearance", false);
    }

    void OnClickStatue()
    {
        // Stops the auto timer before the guard, so a click during an animation still cancels the
        // pending automatic open.
        autoTimerEnabled = false;

        if (!animationController || isPlayingAnimation) return;

        objArrow.gameObject.SetActive(false);
        isPlayingAnimation = true;
        animationController.Play("Open Arms");
        SoundManager.instance.PlaySound("treasure_open", false);

        // The chest unlock runs alongside Open Arms. onChestUnlockComplete does nothing; the next
        // step comes from the OpenArms event instead.
        treasureChest.UnlockChest( onChestUnlockComplete );
    }

    void onChestUnlockComplete()
    {
    }

    void ShowGemStone()
    {
        treasureChest.OpenChest();

        isPlayingAnimation = true;
        animationController.Play("Done");
    }


    /// <summary>
    /// An unlock or level up first shows the gem panel sequence, whose own close button,
    /// OnClickCloseInfo, leaves later. A plain piece leaves at once.
    /// </summary>
    void OnClickClose()
    {
        if ( treasurePieceResult.levelUpgrade || treasurePieceResult.openTreasureBox )
        {
            PlayShowAnimation();
        }
        else
        {
            Close();
        }
    }

    void Close()
    {
        // Passes HideLayer a callback that moves ResultManager on to its next step.
        SceneManager.instance.HideLayer((() =>
        {
            gameManager.GetComponent<Zenletia.Game.ResultManager>().NextStep();
        }));
    }
    #endregion

    #region Billboarding

    void Update()
    {
        if (autoTimerEnabled)
        {
            // The first enabled frame sets the deadline five seconds ahead. Once it passes, the
            // timer resets and the statue opens as if clicked.
            if (autoTimerTime == 0f)
            {
                autoTimerTime = Time.time + 5f;
            }
            else if (Time.time >= autoTimerTime)
            {
                autoTimerTime = 0f;

                autoTimerEnabled = false;

                OnClickStatue();
            }
        }

        // Billboarding UI elements that the camera cannot see.
        if (billboardObjects != null && billboardObjects.Count > 0)
        {
            // Looking at a point with the same x and y but z = 1 undoes the parent's spin, so each
            // fragment keeps a fixed world orientation while its pivot turns.
            foreach (GameObject obj in billboardObjects)
            {
                // Rotation workaround. 
                obj.transform.LookAt(new Vector3(obj.transform.position.x, obj.transform.position.y, 1f));
            }
        }


        if (createGems) {
            // At most 10 fragments are spawned, however many pieces the old level needed.
            int counter = Mathf.Min(10, treasurePieceResult.oldLevelMaxPiece);
            if (gemCount < counter) {
                // A new fragment is added once the last one's local z angle shows it has turned
                // about 360/(counter + 1) degrees, about 32.7 for a counter of 10. This spaces the
                // fragments around the circle.
                if (lastGem == null || (360 - lastGem.transform.localRotation.eulerAngles.z) >= (360f/(counter+1))) {
                    lastGem = CreateRotationGemStone();
                    gemCount++;
                    // The bar drains as fragments leave it: with 10 to spawn, the third one sets
                    // the value to 0.7.
                    progressbar.value = (counter - gemCount) * (1f / counter);
                    // Pieces per fragment use integer division. With oldLevelMaxPiece 20 and
                    // counter 10, each fragment stands for 2, so after three the label reads
                    // 14/20.
                    gemPieceCount.text = string.Format("{0}/{1}", treasurePieceResult.oldLevelMaxPiece - (Mathf.CeilToInt(gemCount * (treasurePieceResult.oldLevelMaxPiece / counter))), treasurePieceResult.oldLevelMaxPiece);
                    progressbar.ForceUpdate();
                    
                    // Runs only on the frame the last fragment appears, because gemCount < counter
                    // is false after that. Half a second later, GoGems starts the inward flight.
                    if (gemCount >= counter && !goGems) {
                        SoundManager.instance.PlaySound("treasure_fragment_2", false);
                        Invoke("GoGems", 0.5f);
                    }
                }
            }
            
            foreach (GameObject x in billboardObjects) {
                TweenRotation360 tr = x.transform.parent.GetComponent<TweenRotation360>();
                // Each frame lowers rotationSpeed by 0.7 per second once per fragment, with a
                // floor of 1, so the orbit speeds up faster as more fragments exist. Every tween
                // then takes the new duration.
                rotationSpeed = Mathf.Max(rotationSpeed - Time.deltaTime*0.7f, 1);
                tr.duration = rotationSpeed;
            }

            if (goGems) {
                foreach (GameObject x in billboardObjects) {
                    // Fragments move toward their pivot at 2 world units per second and are
                    // re-oriented as they move.
                    x.transform.position = Vector3.MoveTowards(x.transform.position, x.transform.parent.position, Time.deltaTime * 2f );
                    x.transform.LookAt(new Vector3(x.transform.position.x, x.transform.position.y, 1f));

                    // The first fragment within 0.01 of its pivot ends the whole sequence for all
                    // of them.
                    if (Vector3.Distance(x.transform.parent.position, x.transform.position) < 0.01f) {
                        createGems = false;
                        goGems = false;
                    }
                }
            }
        }
    }

    void GoGems() {
        goGems = true;
    }

    #endregion

    /// <summary>
    /// Handles the gem panel animator's events. Like OnAnimationTrigger, it clears
    /// isPlayingAnimation for every event.
    /// </summary>
    void OnInfoAnimationTrigger(AnimationEvent e)
    {
        isPlayingAnimation = false;

        switch(e.stringParameter)
        {
            case "Shown":
                // Shown schedules the same step as GemPanelShown, 0.3 s after the panel appears;
                // an unlock takes precedence over a level up.
                if (treasurePieceResult.openTreasureBox) {
                    Invoke("PlayUnlockAnimation", 0.3f);
                } else if (treasurePieceResult.levelUpgrade) {
                    Invoke("PlayUpgradeAnimation", 0.3f);
                }
                break;
            case "PlayUnlockSound":
                SoundManager.instance.PlaySound("treasure_unlock", false);
                break;
            case "ProgressbarHighlighted":
                break;
            case "LockBroken":
                // Moves the labels to the new level and sets the dimmed gem back to full opacity.
                ShowNextLevel();
                gemTexture.color = Color.white;
                break;
            case "UnlockComplete":
                SceneManager.instance.EnableTouchScreen();

                break;
            case "CreateRotationGemStone":
                // Starts the orbit sequence, which Update drives and which ends with the Boom
                // state.
                StartCoroutine(CreateRotationGemStones());
                break;
            case "PlayLevelupSound":
                SoundManager.instance.PlaySound("treasure_gauge", false);
                break;
            case "ShowNextLevel":
                gemPieceCount.text = string.Format("{0}/{1}", 0, treasurePieceResult.nextRemainPiece);
                gemLevelCurrent.text = string.Format("Lv.{0}", treasurePieceResult.level);
                gemLevelNext.text = string.Format("Lv.{0}", treasurePieceResult.nextLevel);
                // The story now uses the actual new level.
                gemStory.text = TreasureInspector.instance.GetTreasureSkillString(treasurePieceResult.treasureId, Mathf.Max(1, treasurePieceResult.level));

                // Equal levels mean the top level was reached, so the next level label is hidden
                // and MaxLevel plays.
                if (treasurePieceResult.level == treasurePieceResult.nextLevel) {
                    gemLevelNext.gameObject.SetActive(false);
                    infoAnimationController.Play("MaxLevel");
                    SoundManager.instance.PlaySound("treasure_level_max", false);
                } else {
                    SoundManager.instance.PlaySound("treasure_gauge", false);
                }

                break;
            case "UpgradeComplete":
                SceneManager.instance.EnableTouchScreen();
                break;
        }

    }


    /// <summary>
    /// Turns on spawning in Update and waits each frame until Update clears createGems. It then
    /// destroys every fragment's pivot, hides the pivot root and plays Boom with a sound chosen by
    /// grade.
    /// </summary>
    IEnumerator CreateRotationGemStones()
    {
        billboardObjects.Clear();
        gemCount = 0;
        createGems = true;
        while (createGems) {
            yield return null;
        }

        // Destroying the parent pivot also removes the fragment and the sparkle under it.
        billboardObjects.ForEach(delegate(GameObject g) {
            Destroy(g.transform.parent.gameObject);
        });

        billboardObjects.Clear();
        rotationGemPivot.SetActive(false);
        isPlayingAnimation = true;
        infoAnimationController.Play("Boom");

        Treasure t = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);

        if (t != null && t.grade >= 4) {
            SoundManager.instance.PlaySound("summon_platinum", false);
        } else {
            SoundManager.instance.PlaySound("summon_basic", false);
        }
    }

    /// <summary>
    /// Clones the hidden prefab under the pivot root, gives it the fragment texture and places it
    /// on the bar. worldCorners[0] is the foreground's bottom-left corner, and the x offset is the
    /// bar's current value times 250, so later fragments start further left as the bar drains.
    /// </summary>
    GameObject CreateRotationGemStone()
    {
        Vector3 v = progressbar.foregroundWidget.worldCorners[0];

        GameObject pivot = NGUITools.AddChild(rotationGemPivot, rotationGemPrefab);
        UITexture gemStoneTexture = pivot.transform.Find("gemstone").GetComponent<UITexture>();
        gemStoneTexture.mainTexture = progressbarGemStone.mainTexture;
        // The sparkle takes the fragment's starting world position.
        GameObject sparkeParticle = pivot.transform.Find("sparke").gameObject;

        gemStoneTexture.transform.localPosition = gemStoneTexture.transform.InverseTransformVector(v) + new Vector3(progressbar.value * 250, 0f, 0f);
        sparkeParticle.transform.position = gemStoneTexture.transform.position;

        if (gemStoneTexture)
        {
            gemStoneTexture.mainTexture = progressbarGemStone.mainTexture;
            gemStoneTexture.depth = 220;
            gemStoneTexture.MakePixelPerfect();
        }

        // Loops a z rotation from 1 to 360 degrees, using the current rotationSpeed as its
        // duration.
        TweenRotation360 tr = pivot.AddComponent<TweenRotation360>();
        tr.from = new Vector3(0f, 0f, 1f);
        tr.to = new Vector3(0f, 0f, 360f);
        tr.style = UITweener.Style.Loop;
        tr.duration = rotationSpeed;



        // Only the fragment, not its pivot, goes into billboardObjects; Update reaches the tween
        // through its parent.
        billboardObjects.Add(gemStoneTexture.gameObject);
        pivot.SetActive(true);
        SoundManager.instance.PlaySound("treasure_fragment", false);
        return gemStoneTexture.gameObject;
    }

    void PlayUnlockAnimation()
    {
        isPlayingAnimation = true;

        infoAnimationController.Play("Unlock");
    }

    /// <summary>
    /// Keeps the name in soundFilename until PlaySound runs. A second call within the delay
    /// replaces the first name, so both invokes play the second sound.
    /// </summary>
    void PlaySoundWithDelay(string filename, float delay)
    {
        soundFilename = filename;
        Invoke("PlaySound", delay);
    }

    void PlaySound()
    {
        if (!string.IsNullOrEmpty(soundFilename))
        {
            SoundManager.instance.PlaySound(soundFilename, false);
        }
    }

    void PlayUpgradeAnimation()
    {
        isPlayingAnimation = true;

        infoAnimationController.Play("Upgrade");
    }

    /// <summary>
    /// Sets the same label values as the ShowNextLevel event and resets the bar to 0.2 for the new
    /// level; called on LockBroken.
    /// </summary>
    void ShowNextLevel()
    {
        gemPieceCount.text = string.Format("{0}/{1}", 0, treasurePieceResult.nextRemainPiece);
        gemLevelCurrent.text = string.Format("Lv.{0}", treasurePieceResult.level);
        gemLevelNext.text = string.Format("Lv.{0}", treasurePieceResult.nextLevel);
        progressbar.value = 0.2f;
    }

    /// <summary>
    /// Close button of the gem panel.
    /// </summary>
    void OnClickCloseInfo()
    {
        Close();
    }

    /// <summary>
    /// Loops the result panel fragment (the field, not the orbit copies) one full turn every half
    /// second. Each call adds another tween component to its parent.
    /// </summary>
    void SpinGemstone()
    {
        TweenRotation360 tr = gemStoneTexture.gameObject.transform.parent.gameObject.AddComponent<TweenRotation360>();
        tr.from = new Vector3(0f, 0f, 0f);
        tr.to = new Vector3(0f, 0f, 360f);
        tr.duration = 0.5f;
        tr.style = UITweener.Style.Loop;
        tr.PlayForward();
        
    }

    /// <summary>
    /// Runs the gem panel sequence for an unlock or level up: touch goes off, the result title term
    /// is set, and the statue plays DropStone with the fragment spinning. The gem panel then fades
    /// in, and the fade's finish callback calls GemPanelShown.
    /// </summary>
    void PlayShowAnimation()
    {
        SceneManager.instance.DisableTouchScreen();

        if (treasurePieceResult.openTreasureBox)
        {
            resultTitle.GetComponent<I2.Loc.Localize>().Term = "Text.Ingame.Treasure.UNLOCK.Title";
        }
        else
        {
            resultTitle.GetComponent<I2.Loc.Localize>().Term = "Text.Ingame.Treasure.UPGRADE.Title";
        }

        SpinGemstone();
        isPlayingAnimation = true;
        animationController.Play("DropStone");
        SoundManager.instance.PlaySound("treasure_fragment_3", false);

        infoAnimationController.gameObject.SetActive(true);
        TweenAlpha ta = infoAnimationController.gameObject.GetComponent<TweenAlpha>();
        ta.SetOnFinished(new EventDelegate.Callback(() => {
            GemPanelShown();
        }));
        ta.PlayForward();

      
    }

    /// <summary>
    /// Schedules Unlock or Upgrade 0.3 s after the panel is shown, and nothing for a plain piece.
    /// </summary>
    void GemPanelShown()
    {
        if (treasurePieceResult.openTreasureBox) {
            Invoke("PlayUnlockAnimation", 0.3f);
        } else if (treasurePieceResult.levelUpgrade) {
            Invoke("PlayUpgradeAnimation", 0.3f);
        }
    }
}
