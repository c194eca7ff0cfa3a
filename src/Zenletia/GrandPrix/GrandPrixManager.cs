/*
 * Builds and drives the grand prix world map scene. Awake publishes the static instance, loads the
 * menu and wires eight stage gates, the bear, four backgrounds and a main record panel into the
 * world panel. Start requests grand prix data from the server; the response fills shared event
 * state and the menu, then ShowGrandPrixInfo derives the active stage from the clear records, sets
 * each gate's state, places the profile marker and scrolls the map. When SharedData says the next
 * stage has just opened, the bear is walked along a path in Update and the stage info layer opens
 * on arrival, while a coroutine counts down the remaining seconds locally.
 */
using System;
using System.Collections;
using Zenletia.Common;
using Zenletia.Menu;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;
using UnityEngine.Assertions;

namespace Zenletia.GrandPrix
{
    public class GrandPrixManager : MonoBehaviour
    {
        /// <summary>
        /// Number of stages in one grand prix; sizes the stage and gate arrays and is the count at
        /// which the whole grand prix counts as cleared.
        /// </summary>
        private const int STAGE_COUNT = 8;
        private const int BACKGROUND_COUNT = 4;
        /// <summary>
        /// Set in Awake, so the last GrandPrixManager to wake is the one other code reaches through
        /// this field.
        /// </summary>
        [HideInInspector] public static GrandPrixManager instance;
        [HideInInspector] public GrandPrixInfo grandPrix;
        [HideInInspector] public UserGrandPrix userGrandPrix;
        [HideInInspector] public int activeStageNum;
        [HideInInspector] public GrandPrixRanking grandPrixMyRanking;
        [HideInInspector] public bool existNewGrandPrixMission;

        private GameObject worldPanel;
        private GameObject[] stages = new GameObject[STAGE_COUNT];
        /// <summary>
        /// Index i holds the gate for stage number i + 1, matching the stages array.
        /// </summary>
        private StageGate[] stageGates = new StageGate[STAGE_COUNT];
        private GameObject bear;
        private UISprite mainRecordFrameDeco;
        private UISprite mainRecordFrameWingLeft;
        private UISprite mainRecordFrameWingRight;
        private UILabel mainRecordStageClearProgress;
        private UILabel mainRecordTotalRecordTime;
        private GameObject cutScene;
        private GameObject initDim;
        private GameObject[] background = new GameObject[BACKGROUND_COUNT];

        private CharPathMgr charPathMgr;
        private bool isBearMove;

        private void Awake()
        {
            // Assigned before SetRefObject so other components can reach this manager during
            // setup.
            instance = this;
            ZenleTiaUtils.LoadMenu(SceneManager.instance.transform.gameObject);
            SetRefObject();
        }

        private IEnumerator Start()
        {
            // Records this scene as the previous scene name in shared state for later scene
            // changes.
            SharedData.instance.beforeWorldSceneName = "GrandPrix";
            GetGrandPrixInfo();

            // The BGM starts after a fixed 0.5 s delay regardless of whether the server response
            // has arrived yet.
            yield return new WaitForSeconds(0.5f);

            SetBGM();
        }

        private void SetRefObject()
        {
            worldPanel = SceneManager.instance.FindGameObject("WorldMap/WorldPanel");
            for (int i = 0; i < stages.Length; ++i)
            {
                // Stage panels are named from 0, while backgrounds below are named from 1; each
                // stage gets its own StageGate instance added as a child.
                stages[i] = worldPanel.transform.Find("World/StagePanel/" + i).gameObject;
                GameObject stageGate = AssetBundleManager.instance.LoadFrom<GameObject>("grandprix", "StageGate", true);
                stageGates[i] = NGUITools.AddChild(stages[i], stageGate).GetComponent<StageGate>();
            }
                
            bear = worldPanel.transform.Find("Bear").gameObject;
            for (int i = 0; i < background.Length; ++i)
            {
                background[i] = worldPanel.transform.Find("World/Background/" + (i + 1)).gameObject;
            }

            // The main record prefab is added under the menu's Top node and offset 140 units down;
            // its sprites and labels are cached for the animations and progress text.
            GameObject go = NGUITools.AddChild(SceneManager.instance.FindGameObject("Menu/Top"), AssetBundleManager.instance.LoadFrom<GameObject>("grandprix", "MainRecord", true));
            go.transform.localPosition = new Vector3(0, -140, 0);
            mainRecordFrameDeco = go.transform.Find("Frame/Deco").GetComponent<UISprite>();
            mainRecordFrameWingLeft = go.transform.Find("Frame/WingLeft").GetComponent<UISprite>();
            mainRecordFrameWingRight = go.transform.Find("Frame/WingRight").GetComponent<UISprite>();
            mainRecordStageClearProgress = go.transform.Find("Frame/StageClearProgress").GetComponent<UILabel>();
            mainRecordTotalRecordTime = go.transform.Find("Frame/TotalRecordTime").GetComponent<UILabel>();

            cutScene = SceneManager.instance.FindGameObject("CutScene");
            initDim = SceneManager.instance.FindGameObject("InitDim");
        }

        private void Update()
        {
            // The path manager only advances while a bear move is in progress; the arrival
            // callback clears isBearMove to stop it.
            if (charPathMgr != null && isBearMove)
            {
                charPathMgr.Update(500);
            }
        }

        private void GetGrandPrixInfo()
        {
            // Money data is saved before the request so the client can compare it after the
            // response.
            ClientEvents.SaveMoneyDataBeforeAction();

            ApiRequest.GrandPrix().Call((Result result) =>
            {
                grandPrix = result.grandPrix;
                userGrandPrix = result.userGrandPrix;
                existNewGrandPrixMission = result.existNewGrandPrixMission;

                // A null grandPrix means none is running: the event data is skipped and a popup
                // sends the player back to the World scene when confirmed.
                if (null != grandPrix)
                {
                    SharedData.instance.treasureEvent = result.treasureEvent;
                    SharedData.instance.plus3SecEvent = result.plus3SecEvent;
                    SharedData.instance.medalPointEvent = result.medalPointEvent;
                    SharedData.instance.medalPointNew = result.medalPointNew;
                    SharedData.instance.autoHintEvent = result.autoHintEvent;
                    SharedData.instance.luckyBagEvent = result.luckyBagEvent;
                    SharedData.instance.heartFreeEvent = result.heartFreeEvent;
                    SharedData.instance.firstClearRewardHeartEvent = result.firstClearRewardHeartEvent;
                    SharedData.instance.levelItemDisplay = result.levelItemDisplay;
                    SharedData.instance.missionRankingEvent = result.missionRankingEvent;
                    SharedData.instance.missionRankingNewAchieved = result.missionRankingNewAchieved;
                    SharedData.instance.gateOpenEvent = result.gateOpenEvent;
                    SharedData.instance.petProbabilityUpEvent = result.petProbabilityUpEvent;
                    SharedData.instance.petProbabilityUpList = result.petProbabilityUpList;
                    SharedData.instance.costumeProbabilityUpEvent = result.costumeProbabilityUpEvent;
                    SharedData.instance.userComebackInfo = result.userComebackInfo;
                    SingletonGameobject<SpiritManager>.instance.isExistSpiritPresent = result.isExistSpiritPresent;
                    SingletonGameobject<SpiritManager>.instance.SetUserActiveSpirit(result.userActiveSpirit);
                    SingletonGameobject<SpiritManager>.instance.SetUserActiveSpiritBackground(result.userActiveSpiritBackground);

                    // The countdown needs grandPrix to be non-null, which is why it is started
                    // only inside this branch.
                    StartCoroutine(UpdateRemainTime());
                    MenuManager.instance.SetMenu(result);
                    ShowGrandPrixInfo();
                }
                else
                {
                    string msg = ScriptLocalization.Get("Text.GrandPrix.NotAvailable");
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Center,
                    () =>
                    {
                        SceneManager.instance.GoToScene("World", null);
                    });
                }

                // Promotion info is applied whether or not a grand prix is running.
                if (result.worldPromotionInfos != null)
                    MenuManager.instance.UpdatePromotionInfo(result.worldPromotionInfos);

            }, (ApiErrorType a) =>
            {
                // On an API error the only action is hiding the initial dim; no grand prix data is
                // set.
                initDim.SetActive(false);
            });
        }

        private void ShowGrandPrixInfo()
        {
            // No clear records means the first visit: stage 1 is active and the cutscene plays
            // once, guarded by a PlayerPrefs flag saved before it starts.
            if (userGrandPrix.clearRecords == null || userGrandPrix.clearRecords.Count == 0)
            {
                if (PlayerPrefs.GetInt("skipGrandPrixCutScene", 0) == 0)
                {
                    PlayerPrefs.SetInt("skipGrandPrixCutScene", 1);
                    PlayerPrefs.Save();
                    cutScene.GetComponent<GrandPrixCutSceneAnimation>().ShowCutScene();
                }
                activeStageNum = 1;
            }
            else
            {
                // With records the active stage is one past the cleared count, for example 3
                // records give stage 4; at 8 records it stays at 8 and the grand prix is flagged
                // cleared.
                activeStageNum = userGrandPrix.clearRecords.Count + 1;
                if (userGrandPrix.clearRecords.Count >= STAGE_COUNT)
                {
                    activeStageNum = userGrandPrix.clearRecords.Count;
                    SharedData.instance.clearGrandPrix = true;
                }
            }

            for (int i = 0; i < stages.Length; ++i)
            {
                // Gates for stages already cleared show the rank grade from their record.
                if (userGrandPrix.clearRecords != null && i < userGrandPrix.clearRecords.Count)
                {
                    stageGates[i].SetGradeForRank(userGrandPrix.clearRecords[i].rank);
                }

                int stageNum = i + 1;
                if (stageNum == activeStageNum)
                {
                    // The active gate is CLEARED once all stages are done, CLOSED while the bear
                    // is about to walk to it, and OPEN otherwise; earlier stages are CLEARED and
                    // later ones CLOSED.
                    if (SharedData.instance.clearGrandPrix)
                    {
                        stageGates[i].Init(STAGE_OPEN_TYPE.CLEARED, stageNum);
                    }
                    else
                    {
                        if (SharedData.instance.isOpenNextStage)
                            stageGates[i].Init(STAGE_OPEN_TYPE.CLOSED, stageNum);
                        else
                            stageGates[i].Init(STAGE_OPEN_TYPE.OPEN, stageNum);
                    }
                   
                }
                else if (stageNum < activeStageNum)
                {
                    stageGates[i].Init(STAGE_OPEN_TYPE.CLEARED, stageNum);
                }
                else
                {
                    stageGates[i].Init(STAGE_OPEN_TYPE.CLOSED, stageNum);
                }
            }

            // Progress reads cleared count over 8, for example "3/8", with 0 when there are no
            // records.
            mainRecordStageClearProgress.text = string.Format("{0}/{1}",
                (userGrandPrix.clearRecords != null) ? userGrandPrix.clearRecords.Count : 0, STAGE_COUNT);
            mainRecordTotalRecordTime.text = userGrandPrix.totalClearRecord;

            GameObject myProfilePrefab = AssetBundleManager.instance.LoadFrom<GameObject>("grandprix", "MyProfile", true);
            // The profile marker is attached to the active stage's gate so MoveBearNextStage can
            // find and remove it by the name "MyProfile".
            GameObject myProfileObj = NGUITools.AddChild(stageGates[activeStageNum - 1].gameObject, myProfilePrefab);
            myProfileObj.name = "MyProfile";
            myProfileObj.GetComponent<MyProfileItem>().Init();

            SetPosition(activeStageNum);

            StartCoroutine(StartMainRecordWingAnim());
            StartCoroutine(StartMainRecordDecoAnim());

            // For example activeStageNum 4 gives 3, which is below 8 so the next-stage step runs;
            // activeStageNum 8 after a first clear gives 8 and reaches the all-clear branch
            // instead.
            int nextStageNum = activeStageNum - 1;
            if (SharedData.instance.grandPrixFirstCleared)
            {
                nextStageNum++;
            }
            if (nextStageNum < STAGE_COUNT)
            {
                GrandPrixStageCleardNextStep();
            }
            else
            {
                SharedData.instance.isOpenNextStage = false;
                // The all-clear layer shows only once, since grandPrixFirstCleared is reset before
                // the layer opens; this check reads the ranking stored in SharedData, not this
                // class's field.
                if (SharedData.instance.grandPrixFirstCleared && SharedData.instance.grandPrixMyRanking != null)
                {
                    SharedData.instance.grandPrixFirstCleared = false;
                    SceneManager.instance.ShowLayer("GrandPrixAllClearLayer", SceneManager.HidePrevLayerType.ONE, null, null);

                    SendGrowthyData();
                }
            }
        }

        private IEnumerator StartMainRecordWingAnim()
        {
            int count = 1;
            while (true)
            {
                mainRecordFrameWingLeft.spriteName = string.Format("main_record_wing{0}", count);
                mainRecordFrameWingRight.spriteName = string.Format("main_record_wing{0}", count);
                // Cycles the wing frame through 1, 2, 3 and back to 1, one frame every 0.1 s.
                count = (count % 3) + 1;
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator StartMainRecordDecoAnim()
        {
            int count = 1;
            while (true)
            {
                mainRecordFrameDeco.spriteName = string.Format("main_record_ani{0}", count);
                // Frames 1 to 5 each show for 0.1 s, except that after frame 5 the counter wraps
                // to 1 and the wait is 1.0 s, adding a pause between loops.
                count = (count % 5) + 1;
                if (count > 1)
                    yield return new WaitForSeconds(0.1f);
                else
                    yield return new WaitForSeconds(1.0f);
            }
        }

        private void GrandPrixStageCleardNextStep()
        {
            // The bear only walks when shared state says a new stage has just opened.
            if (SharedData.instance != null &&
                SharedData.instance.isOpenNextStage)
            {
                MoveBearNextStage();
            }
        }

        private void MoveBearNextStage()
        {
            charPathMgr = new CharPathMgr();
            SceneManager.instance.DisableTouchScreen();

            // The bear walks from the gate of the previous stage to the active one, so this relies
            // on activeStageNum being at least 2.
            int activeStageNumArrayIndex = activeStageNum - 1;
            StageGate currentStageGate = stageGates[activeStageNumArrayIndex - 1];
            StageGate nextStageGate = stageGates[activeStageNumArrayIndex];

            // Profile markers on both gates are removed so none is shown while the bear walks.
            if (nextStageGate.transform.Find("MyProfile") != null)
                NGUITools.Destroy(nextStageGate.transform.Find("MyProfile").gameObject);

            if (currentStageGate.transform.Find("MyProfile") != null)
                NGUITools.Destroy(currentStageGate.transform.Find("MyProfile").gameObject);

            // On arrival the opened-stage flag clears, touch returns, the path update stops, and
            // SharedData.stage is set to the active stage offset by Constant.GRAND_PRIX_STAGE_NUM
            // before StageInfoLayer opens.
            charPathMgr.OnBearArrived = () =>
            {
                SharedData.instance.isOpenNextStage = false;
                SceneManager.instance.EnableTouchScreen();
                isBearMove = false;
                SharedData.instance.stage = this.activeStageNum + Constant.GRAND_PRIX_STAGE_NUM;
                SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ALL, null, null);
            };

            charPathMgr.CreateCharMove(bear, activeStageNumArrayIndex, null, null, 0, 0, currentStageGate, nextStageGate);
            isBearMove = true;
        }

        private IEnumerator UpdateRemainTime()
        {
            // Counts the server-supplied seconds down once per second and stops once the value
            // reaches zero.
            while (grandPrix.remainSeconds > 0)
            {
                yield return new WaitForSeconds(1.0f);
                grandPrix.remainSeconds--;
            }
        }

        private void ShowDim()
        {
            initDim.SetActive(true);
        }

        private void HideDim()
        {
            TweenAlpha tweener = initDim.transform.Find("Dim").GetComponent<TweenAlpha>();
            tweener.PlayForward();
            // EventDelegate.Set replaces any earlier finish handlers, so repeated calls keep a
            // single handler that deactivates the dim once the fade ends.
            EventDelegate.Set(tweener.onFinished, delegate
            {
                initDim.SetActive(false);
            });
        }

        private void SetPosition(int stage)
        {
            // Centers the stage on a 640-unit offset and clamps to 0 to -1120; for example a stage
            // at local y 200 gives -840, and one at -800 gives 160, clamped to 0.
            float y = -stages[stage - 1].transform.localPosition.y - 640;
            if (y > 0)
                y = 0;
            else if (y < -1120)
                y = -1120;

            // MoveRelative shifts the panel by y from its current position rather than setting an
            // absolute position.
            worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, y));
        }

        private void SetBGM()
        {
            SoundManager.instance.PlayBGM("bgm_world_grandprix");
        }

        private void SendGrowthyData()
        {
        }
    }
}
