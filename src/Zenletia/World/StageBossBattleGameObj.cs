/*
 * Drives one boss-stage castle on the world map: it picks castle and flame sprites by world mode
 * and gate state, looks up the boss type for the gate's stage, and shows the TuTu character
 * idling, escaping or hidden. Awake caches the child nodes and hooks the TuTu animation events.
 * Init must come next, because it sets stageGate and bossType, which every later method reads.
 * Init then runs UpdateStage and starts an endless flame cycle. Events raised by the TuTu's clips
 * change the speech text, play sounds and run the final escape tween, which clears
 * bossStageFirstCleared and calls the optional callback.
 */
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Quest;

namespace Zenletia.World
{
    public class StageBossBattleGameObj : MonoBehaviour
    {
        /// <summary>
        /// castle and flame depths are always set as a pair, with the flame one above the castle:
        /// 407/408 normally, 207/208 for a gate in a world beyond the player's active world.
        /// </summary>
        private UISprite castle;
        private UISprite gate;
        private UISprite flame;

        /// <summary>
        /// Root of the TuTu character; each stage-state method decides whether it is active.
        /// </summary>
        private GameObject tutu;

        private UISprite tutuIdleBody1;
        private UISprite tutuIdleBody2;
        private UISprite tutuMoveBody;
        private UISprite tutuEscapeBody1;
        private UISprite tutuEscapeBody2;
        private UISprite tutuEscapeBody3;
        /// <summary>
        /// Plays the StageBossBattleIdle and StageBossBattleEscape states, and is disabled once the
        /// escape tween takes over.
        /// </summary>
        private Animator tutuAnimator;

        private UIWidget tutuSpeech;
        private UILabel tutuSpeechText;
        /// <summary>
        /// Starts at 2, so the first normal-world SetBossSpeech shows Speech1; after that each call
        /// flips between 1 and 2.
        /// </summary>
        private int bossSpeechType = 2;

        /// <summary>
        /// Assigned in Init and read by nearly every other method, so none of them can run before
        /// Init.
        /// </summary>
        private StageGate stageGate;

        /// <summary>
        /// "B" selects hat sprites, "C" wing sprites, and any other value, null included, basic
        /// sprites.
        /// </summary>
        private string bossType;

        /// <summary>
        /// Optional; Init(StageGate) leaves it null, and the escape tween calls it only when set.
        /// </summary>
        private System.Action onAnimFinished;

        private void Awake()
        {
            // Normal worlds use the plain node paths; quest worlds use the "/Normal" child, or
            // "/Collabo" on a collabo map, e.g. "Stage/Castle/Collabo".
            var suffix = string.Empty;
            if (ZenleTiaUtils.IsQuestWorld())
            {
                suffix = "/Normal";
                if (ZenleTiaUtils.IsQuestWorldMapTypeCollabo())
                {
                    suffix = "/Collabo";
                }
            }

            var t = transform;
            // transform.Find returns null for a missing path, so a prefab without the node for the
            // chosen suffix throws here.
            castle = t.Find("Stage/Castle" + suffix).GetComponent<UISprite>();
            gate = t.Find("Stage/Gate" + suffix).GetComponent<UISprite>();
            flame = t.Find("Stage/Flame" + suffix).GetComponent<UISprite>();

            tutu = t.Find("TuTu").gameObject;

            tutuIdleBody1 = t.Find("TuTu/Idle/Body1").GetComponent<UISprite>();
            tutuIdleBody2 = t.Find("TuTu/Idle/Body2").GetComponent<UISprite>();
            tutuMoveBody = t.Find("TuTu/Move/Body").GetComponent<UISprite>();
            tutuEscapeBody1 = t.Find("TuTu/Escape/Body1").GetComponent<UISprite>();
            tutuEscapeBody2 = t.Find("TuTu/Escape/Body2").GetComponent<UISprite>();
            tutuEscapeBody3 = t.Find("TuTu/Escape/Body3").GetComponent<UISprite>();
            tutuAnimator = tutu.GetComponent<Animator>();

            tutuSpeech = t.Find("TuTu/Idle/Speech").GetComponent<UIWidget>();
            tutuSpeechText = t.Find("TuTu/Idle/Speech/Text").GetComponent<UILabel>();

            // Routes every event raised by the TuTu's animation clips to OnAnimationTrigger.
            tutu.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;
            // Body3 stays hidden until the BossEscape event shows it for the fly-off tween.
            tutuEscapeBody3.gameObject.SetActive(false);
        }

        public void Init(StageGate stageGate)
        {
            // Same as the two-argument form, with no callback after the escape animation.
            Init(stageGate, null);
        }

        public void Init(StageGate stageGate, System.Action onAnimFinished)
        {
            this.stageGate = stageGate;

            // The lookup has no ContainsKey guard, so the gate's stage must be a key in
            // bossStages; normal stage 12 reads key "12".
            if (ZenleTiaUtils.IsNormalWorld())
            {
                // Quest stages share the same table but are shifted by QUEST_STAGE_NUM, so quest
                // stage 3 reads key (3 + QUEST_STAGE_NUM).
                this.bossType = SharedData.instance.bossStages[stageGate.stageNum.ToString()];
            }
            else
            {
                // クエボスフォルダと条件を分ける
                this.bossType = SharedData.instance.bossStages[(stageGate.stageNum + Constant.QUEST_STAGE_NUM).ToString()];
            }

            this.onAnimFinished = onAnimFinished;

            // Runs only after stageGate and bossType are assigned, because both are read inside
            // it.
            UpdateStage();

            // Each call to Init starts one more FlameAnim coroutine.
            StartCoroutine(FlameAnim());
        }

        /// <summary>
        /// Public so callers can refresh the castle after progress changes; it sets the sprites
        /// again and re-decides TuTu visibility and animation.
        /// </summary>
        public void UpdateStage()
        {
            if (ZenleTiaUtils.IsQuestWorld())
            {
                // Quest worlds draw all six TuTu body sprites at 1.2 times size.
                tutuIdleBody1.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                tutuIdleBody2.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                tutuMoveBody.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                tutuEscapeBody1.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                tutuEscapeBody2.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                tutuEscapeBody3.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);

                // In quest worlds the speech bubble is drawn at an alpha of 0.001, close to
                // invisible.
                tutuSpeech.alpha = 0.001f;
            }
            // SetGateImage decides the TuTu's visibility and animation; SetTuTuType then sets its
            // sprites and speech text.
            SetGateImage();
            SetTuTuType();
        }

        private void SetGateImage()
        {
            // Cleared and closed gates use icon01 and open gates use icon02. Sea and winter-island
            // quest maps use a map-specific name instead, e.g. map id 2 gives
            // "qm_02_bossstage_icon01". Only cleared gates show a grade.
            switch (stageGate.GetOpenType())
            {
                case STAGE_OPEN_TYPE.CLEARED:
                    castle.spriteName = "wm_bossstage_icon01";
                    //海の世界
                    if (ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland())
                    {
                        castle.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_bossstage_icon01";
                    }
                    SetClearedStage();
                    ShowClearedGrade();
                    break;
                case STAGE_OPEN_TYPE.OPEN:
                    castle.spriteName = "wm_bossstage_icon02";
                    //海の世界
                    if (ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland())
                    {
                        castle.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_bossstage_icon02";
                    }
                    SetOpenedStage();
                    break;
                case STAGE_OPEN_TYPE.CLOSED:
                    castle.spriteName = "wm_bossstage_icon01";
                    //海の世界
                    if (ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland())
                    {
                        castle.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_bossstage_icon01";
                    }
                    SetClosedStage();
                    break;
            }
        }

        /// <summary>
        /// Chooses a sprite set for all six TuTu bodies so every animation state matches the boss
        /// type.
        /// </summary>
        private void SetTuTuType()
        {
            // ここまでのロジックでbossTypeがnull以外で設定されます
            if (bossType == "B")
            {
                tutuIdleBody1.spriteName = "boss_worldmap_stage_front_tutu_1_hat";
                tutuIdleBody2.spriteName = "boss_worldmap_stage_front_tutu_2_hat";
                tutuMoveBody.spriteName = "boss_worldmap_stage_front_body_hat";
                tutuEscapeBody1.spriteName = "boss_worldmap_stage_clear_tutu_01_rotate_hat";
                tutuEscapeBody2.spriteName = "boss_worldmap_stage_clear_tutu_02_stand_hat";
                tutuEscapeBody3.spriteName = "boss_worldmap_stage_clear_tutu_03_back_hat";
            }
            else if (bossType == "C")
            {
                tutuIdleBody1.spriteName = "boss_worldmap_stage_front_tutu_1_wing";
                tutuIdleBody2.spriteName = "boss_worldmap_stage_front_tutu_2_wing";
                tutuMoveBody.spriteName = "boss_worldmap_stage_front_body_wing";
                tutuEscapeBody1.spriteName = "boss_worldmap_stage_clear_tutu_01_rotate_wing";
                tutuEscapeBody2.spriteName = "boss_worldmap_stage_clear_tutu_02_stand_wing";
                tutuEscapeBody3.spriteName = "boss_worldmap_stage_clear_tutu_03_back_wing";
            }
            else
            {
                tutuIdleBody1.spriteName = "boss_worldmap_stage_front_tutu_1_basic";
                tutuIdleBody2.spriteName = "boss_worldmap_stage_front_tutu_2_basic";
                tutuMoveBody.spriteName = "boss_worldmap_stage_front_body_basic";
                tutuEscapeBody1.spriteName = "boss_worldmap_stage_clear_tutu_01_rotate_basic";
                tutuEscapeBody2.spriteName = "boss_worldmap_stage_clear_tutu_02_stand_basic";
                tutuEscapeBody3.spriteName = "boss_worldmap_stage_clear_tutu_03_back_basic";
            }

            // Runs on every refresh, so in normal worlds each UpdateStage also moves the speech
            // alternation one step.
            SetBossSpeech();
        }

        /// <summary>
        /// The escape animation plays only when every condition holds: the first-clear flag is set,
        /// the last played stage is not behind the progress mark, and this gate is that mark and is
        /// a boss stage. Any other case hides the TuTu.
        /// </summary>
        private void SetClearedStage()
        {
            if (ZenleTiaUtils.IsNormalWorld())
            {
                if (!SharedData.instance.bossStageFirstCleared)
                {
                    tutu.SetActive(false);
                }
                else
                {
                    // 遊んだワールドのON/OFF管理
                    if (SharedData.instance.lastPlayedStage < LocalInfo.instance.User.maxClearedStage)
                    {
                        tutu.SetActive(false);
                    }
                    else
                    {
                        if (stageGate.stageNum == LocalInfo.instance.User.maxClearedStage &&
                            SharedData.instance.bossStages.ContainsKey(LocalInfo.instance.User.maxClearedStage.ToString()))
                        {
                            tutu.SetActive(true);
                            tutuAnimator.Play("StageBossBattleEscape");
                        }
                        else
                        {
                            tutu.SetActive(false);
                        }
                    }
                }
                // Only the normal-world branch sets cleared-gate depths; the quest branch leaves
                // them as they were.
                castle.depth = 407;
                flame.depth = 408;
            }
            else
            {
                if (!SharedData.instance.bossStageFirstCleared)
                {
                    tutu.SetActive(false);
                }
                else
                {
                    // One below the active quest stage is taken as the latest cleared stage, e.g.
                    // 5 gives 4.
                    int activeStageNum = QuestWorldManager.instance.activeStageNum - 1;

                    // 最後のクリア報酬
                    if (SharedData.instance.clearQuestWorld)
                    {
                        // Once the whole quest world is cleared, the active stage itself counts as
                        // the last cleared one, so 5 stays 5.
                        activeStageNum += 1;
                    }

                    // 遊んだワールドのON/OFF管理
                    if (SharedData.instance.lastPlayedStage < activeStageNum + Constant.QUEST_STAGE_NUM)
                    {
                        tutu.SetActive(false);
                    }
                    else
                    {
                        if (stageGate.stageNum == activeStageNum &&
                            SharedData.instance.bossStages.ContainsKey((activeStageNum + Constant.QUEST_STAGE_NUM).ToString()))
                        {
                            tutu.SetActive(true);
                            tutuAnimator.Play("StageBossBattleEscape");
                        }
                        else
                        {
                            tutu.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both world branches do the same thing: an open boss gate always shows the idling TuTu in
        /// front of the castle.
        /// </summary>
        private void SetOpenedStage()
        {
            if (ZenleTiaUtils.IsNormalWorld())
            {
                tutu.SetActive(true);
                tutuAnimator.Play("StageBossBattleIdle");
            }
            else
            {
                // 開いた時は必ず表示する
                tutu.SetActive(true);
                tutuAnimator.Play("StageBossBattleIdle");
            }

            castle.depth = 407;
            flame.depth = 408;
        }

        /// <summary>
        /// Shows the star grade above a cleared gate. The StageGrade prefab is created the first
        /// time it is needed and reused after that, raised 30 units and set to depth 408 so it
        /// draws with the flame.
        /// </summary>
        private void ShowClearedGrade()
        {
            if (ZenleTiaUtils.IsNormalWorld())
            {
                // Normal worlds show a grade only when the stage has an entry in
                // stageClearGradeDic; otherwise any existing grade object is hidden.
                if (WorldInitializer.instance.stageClearGradeDic.ContainsKey(stageGate.stageNum))
                {
                    if (stageGate.grades == null)
                    {
                        stageGate.grades = NGUITools.AddChild(stageGate.gameObject,
                            AssetBundleManager.instance.LoadFrom<GameObject>("world", "StageGrade", true));
                    }

                    stageGate.grades.SetActive(true);
                    stageGate.SetGrade(WorldInitializer.instance.stageClearGradeDic[stageGate.stageNum]);
                    stageGate.grades.transform.localPosition = new Vector3(0, 30, 0);
                    // Assumes the StageGrade prefab has at least three children, one sprite per
                    // grade mark.
                    for (var i = 0; i < 3; i++)
                    {
                        stageGate.grades.transform.GetChild(i).GetComponent<UISprite>().depth = 408;
                    }
                }
                else if (stageGate.grades != null)
                {
                    stageGate.grades.SetActive(false);
                }
            }
            else
            {
                // clearGrades is indexed from zero but stageNum from one, so stage 3 reads index
                // 2; stages beyond the list leave the grade object as it is.
                if (stageGate.stageNum <= QuestWorldManager.instance.questWorld.clearGrades.Count)
                {
                    int clearGrade = QuestWorldManager.instance.questWorld.clearGrades[stageGate.stageNum - 1];

                    // A grade of 0 counts as no grade; the object is hidden if it exists.
                    if (clearGrade > 0)
                    {
                        if (stageGate.grades == null)
                        {
                            stageGate.grades = NGUITools.AddChild(stageGate.gameObject,
                                AssetBundleManager.instance.LoadFrom<GameObject>("world", "StageGrade", true));
                        }

                        stageGate.grades.SetActive(true);
                        stageGate.SetGrade(clearGrade);
                        stageGate.grades.transform.localPosition = new Vector3(0, 30, 0);
                        for (var i = 0; i < 3; i++)
                        {
                            stageGate.grades.transform.GetChild(i).GetComponent<UISprite>().depth = 408;
                        }
                    }
                    else if (stageGate.grades != null)
                    {
                        stageGate.grades.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// A closed boss gate shows the idling TuTu only when the active stage is not itself a boss
        /// stage and this gate is the first boss stage after it. The TuTu then stands at the next
        /// boss ahead after a boss has been skipped.
        /// </summary>
        private void SetClosedStage()
        {
            if (ZenleTiaUtils.IsNormalWorld())
            {
                WorldInfo worldInfo = WorldInitializer.instance.FindWorldInfo(stageGate.stageNum);
                // A gate in a world the player has not reached is hidden and pushed behind, with
                // castle and flame at 207/208.
                if (worldInfo.num > LocalInfo.instance.User.activeWorld)
                {
                    tutu.SetActive(false);
                    castle.depth = 207;
                    flame.depth = 208;
                }
                else
                {
                    // 今開いているステージから、最後のステージまでを検索
                    // 21-32とか
                    var nextClosedStage = 0;
                    // Finds the first boss stage after the active one; nextClosedStage stays 0 if
                    // there is none up to lastStageNum.
                    for (var i = LocalInfo.instance.User.activeStage + 1; i <= SharedData.instance.lastStageNum; i++)
                    {
                        // ボスキャッスルがあった場合は抜ける
                        if (SharedData.instance.bossStages.ContainsKey(i.ToString()))
                        {
                            nextClosedStage = i;
                            break;
                        }
                    }

                    // 現在開いているステージにボスキャッスルがない かつ
                    // ボススキップのあとのステージが現在表示しているステージのとき
                    // -> 表示する
                    if (!SharedData.instance.bossStages.ContainsKey(LocalInfo.instance.User.activeStage.ToString()) &&
                        nextClosedStage == stageGate.stageNum)
                    {
                        tutu.SetActive(true);
                        tutuAnimator.Play("StageBossBattleIdle");
                    }
                    else
                    {
                        tutu.SetActive(false);
                    }
                    castle.depth = 407;
                    flame.depth = 408;
                }
            }
            else
            {
                // 今開いているステージから、最後のステージまでを検索
                // 21-32とか
                var nextClosedStage = 0;
                // The quest search begins one past the active quest stage and stops at stage 15,
                // testing offset keys.
                var currentActiveStageNum = QuestWorldManager.instance.activeStageNum + 1;
                for (var i = currentActiveStageNum; i <= 15; i++)
                {
                    // ボスキャッスルがあった場合は抜ける
                    if (SharedData.instance.bossStages.ContainsKey((i + Constant.QUEST_STAGE_NUM).ToString()))
                    {
                        nextClosedStage = i;
                        break;
                    }
                }

                // 現在開いているステージにボスキャッスルがない かつ
                // ボススキップのあとのステージが現在表示しているステージのとき
                // -> 表示する
                if (!SharedData.instance.bossStages.ContainsKey((QuestWorldManager.instance.activeStageNum + Constant.QUEST_STAGE_NUM).ToString()) &&
                    nextClosedStage == stageGate.stageNum)
                {
                    tutu.SetActive(true);
                    tutuAnimator.Play("StageBossBattleIdle");
                }
                else
                {
                    tutu.SetActive(false);
                }
            }
        }

        /// <summary>
        /// In quest worlds the text depends only on rewardType: 6 gives Speech1, anything else
        /// Speech2. Normal worlds alternate through bossSpeechType, so each BossSpeech event swaps
        /// the line.
        /// </summary>
        private void SetBossSpeech()
        {
            if (ZenleTiaUtils.IsQuestWorld())
            {
                if (QuestWorldManager.instance.questWorld.rewardType == 6)
                {
                    tutuSpeechText.text = ScriptLocalization.Get("Text.StageBossBattle.QuestWorld.Speech1");
                }
                else
                {
                    tutuSpeechText.text = ScriptLocalization.Get("Text.StageBossBattle.QuestWorld.Speech2");
                }
            }
            else
            {
                if (bossSpeechType != 1)
                {
                    tutuSpeechText.text = ScriptLocalization.Get("Text.StageBossBattle.World.Speech1");
                    bossSpeechType = 1;
                }
                else
                {
                    tutuSpeechText.text = ScriptLocalization.Get("Text.StageBossBattle.World.Speech2");
                    bossSpeechType = 2;
                }
            }
        }

        /// <summary>
        /// Cycles the flame sprite through frames 1, 2, 3 every 0.2 seconds, a full cycle each 0.6
        /// seconds, until the coroutine stops. The map type is checked again on every frame.
        /// </summary>
        IEnumerator FlameAnim()
        {
            var index = 1;
            while (true)
            {
                //海の世界
                if (ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland())
                {
                    flame.spriteName = string.Format("qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_bossstage_icon01_ef0{0}", index);
                }
                else
                {
                    // index 2 gives "wm_bossstage_icon01_ef02".
                    flame.spriteName = string.Format("wm_bossstage_icon01_ef0{0}", index);
                }

                index++;
                if (index > 3)
                {
                    index = 1;
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Runs for the TuTu animation events by their string parameter; unknown strings are
        /// ignored.
        /// </summary>
        private void OnAnimationTrigger(AnimationEvent e)
        {
            switch(e.stringParameter)
            {
                case "BossSpeech":
                    SetBossSpeech();
                    break;
                case "BossEscape":
                    // The animator stops driving the TuTu so that only the tween moves Body3,
                    // which replaces the two hidden escape bodies.
                    tutuAnimator.enabled = false;
                    tutuEscapeBody1.gameObject.SetActive(false);
                    tutuEscapeBody2.gameObject.SetActive(false);

                    // Distance and time scale with how far Body3 is below a world y of 1. Example:
                    // y 0.25 gives top 0.75, a target local y of 480 and a duration of 0.375
                    // seconds.
                    var top = 1f - tutuEscapeBody3.transform.position.y;
                    var fieldSize = 640;
                    var to = fieldSize * top;
                    var duration = 0.5f * top;
                    var tween = tutuEscapeBody3.GetComponent<TweenPosition>();
                    tween.from = new Vector3(0, -11, 0);
                    tween.to = new Vector3(0, to, 0);
                    tween.duration = duration;
                    // EventDelegate.Set replaces any earlier onFinished handlers, so repeated
                    // escapes do not stack callbacks.
                    EventDelegate.Set(tween.onFinished, delegate ()
                    {
                        // Clearing the flag makes later SetClearedStage calls hide the TuTu
                        // instead of replaying the escape.
                        SharedData.instance.bossStageFirstCleared = false;

                        tutuEscapeBody3.gameObject.SetActive(false);

                        if (onAnimFinished != null)
                        {
                            onAnimFinished();
                        }
                    });

                    // Body3 gets its from, to and duration before it is activated, so it appears
                    // with this tween's values.
                    tutuEscapeBody3.gameObject.SetActive(true);
                    SoundManager.instance.PlaySound("boss_tutu_clear_04", false);
                    break;
                // These events only play sounds; BossStageSound1 plays the first two clear clips
                // together.
                case "BossStageSound1":
                    SoundManager.instance.PlaySound("boss_tutu_clear_01", false);
                    SoundManager.instance.PlaySound("boss_tutu_clear_02", false);
                    break;
                case "BossStageSound2":
                    SoundManager.instance.PlaySound("boss_tutu_clear_02", false);
                    break;
                case "BossStageSound3":
                    SoundManager.instance.PlaySound("boss_tutu_clear_03", false);
                    break;
            }
        }
    }
}
