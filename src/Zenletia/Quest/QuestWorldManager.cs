using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Grid;
using Zenletia.Model;
using Zenletia.Menu;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Quest
{
	public class QuestWorldManager : MonoBehaviour
	{
		public static QuestWorldManager instance;

		[HideInInspector]
		public QuestWorld questWorld;

		[HideInInspector]
		public int activeStageNum;

		public enum QUESTWORLD_MAP_TYPE
		{
			SKY_ISLAND_DAY = 1,
			SKY_ISLAND_NIGHT = 2,
			CLOUD_DAY = 3,
			DOLL_NIGHT = 4,
			COLLABO_DAY = 5,
			UNDER_THE_SEA_DAY = 6,
			UNDER_THE_SEA_NIGHT = 7,
			WINTER_ISLAND_DAY = 8,
			WINTER_ISLAND_NIGHT = 9
		}

		private GameObject worldPanel;
		private GameObject[] stages = new GameObject[15];
		private StageGate[] stageGates = new StageGate[15];
		private GameObject[] background = new GameObject[5];
		private GameObject bear;
		private GameObject reward;
		private GameObject rewardVarious;
		private GameObject clearPanel;
		private GameObject clear;
		private GameObject rewardPet;
		private GameObject rewardCostume;
		private GameObject rewardBox;
		private GameObject rewardItem;
		private GameObject mapObject;
		private UILabel leftTime;
		private GameObject cutScene;
		private GameObject initDim;
		private CharPathMgr charPathMgr;
		private bool isBearMove;
		private int questWorldReward;
		private GameObject specialEpisodeTag;
		private GameObject stageClear;
		private GameObject stageClearRewardPet;
		private GameObject stageClearRewardCostume;
		private GameObject stageClearRewardItem;
		private bool isShowSecondRewardResult;
		private Dictionary <int, StageSpecialGift> stageSpecialGiftDic = new Dictionary <int, StageSpecialGift>();

		void Awake()
		{
			instance = this;
			SceneManager.instance.SetFadeModeToWait ();
			ZenleTiaUtils.LoadMenu(SceneManager.instance.transform.gameObject);
		}

		private IEnumerator Start()
		{
			ZenleTiaUtils.ResetIngameMode ();
			ZenleTiaUtils.ResetIngameInfo ();
			SetRefObject();
			SharedData.instance.beforeWorldSceneName = "QuestWorld";
			ShowDim();
			GetQuestWorldInfo();
			// The half-second wait gives the scene time to load before the fade-in; the server
			// reply may still be pending when it ends.
			yield return new WaitForSeconds(0.5f);
			SceneManager.instance.SetFadeModeToIn ();
			SetBGM();
		}

		private void Update()
		{
			if (charPathMgr != null && isBearMove)
			{
				charPathMgr.Update(500);
			}
		}

		private void SetRefObject()
		{
			worldPanel = SceneManager.instance.FindGameObject("WorldMap/WorldPanel");
			for (int i = 0; i < stages.Length; i++)
			{
				stages[i] = worldPanel.transform.Find ("World/StagePanel/" + i).gameObject;
				stageGates[i] = NGUITools.AddChild(stages[i], AssetBundleManager.instance.LoadFrom<GameObject>("questworld", "StageGate", true)).GetComponent<StageGate>();
			}
			bear = worldPanel.transform.Find ("Bear").gameObject;
			reward = worldPanel.transform.Find ("Reward/Gift/Item").gameObject;
			rewardVarious = worldPanel.transform.Find ("Reward/Gift/various_items").gameObject;
			clearPanel = worldPanel.transform.Find ("Reward/ClearPanel").gameObject;
			clear = worldPanel.transform.Find ("Clear").gameObject;
			rewardPet = worldPanel.transform.Find("Clear/Pet").gameObject;
			rewardCostume = worldPanel.transform.Find("Clear/Costume").gameObject;
			rewardBox = worldPanel.transform.Find("Clear/RandomBox").gameObject;
			rewardItem = worldPanel.transform.Find("Clear/Item").gameObject;
			for (int i = 0; i < background.Length; i++)
				background [i] = worldPanel.transform.Find ("World/Background/" + (i + 1)).gameObject;
			mapObject = SceneManager.instance.FindGameObject("WorldMap/WorldmapObjects");
			GameObject questTitle = NGUITools.AddChild(SceneManager.instance.FindGameObject("Menu/Top"), AssetBundleManager.instance.LoadFrom<GameObject>("questworld", "QuestTitle", true));
			questTitle.transform.localPosition = new Vector3(0, -140f, 0);
			leftTime = questTitle.transform.Find ("Time").GetComponent<UILabel>();
			specialEpisodeTag = questTitle.transform.Find ("SpecialEpisode").gameObject;
			cutScene = SceneManager.instance.FindGameObject("CutScene");
			initDim = SceneManager.instance.FindGameObject("InitDim");
			stageClear = worldPanel.transform.Find ("StageClearReward").gameObject;
			stageClearRewardPet = worldPanel.transform.Find("StageClearReward/Pet").gameObject;
			stageClearRewardCostume = worldPanel.transform.Find("StageClearReward/Costume").gameObject;
			stageClearRewardItem = worldPanel.transform.Find("StageClearReward/Item").gameObject;
		}

		private void ShowDim()
		{
			initDim.SetActive(true);
		}

		private void HideDim()
		{
			TweenAlpha tweenAlpha = initDim.transform.Find("Dim").GetComponent<TweenAlpha>();
			tweenAlpha.PlayForward();
			EventDelegate.Set(tweenAlpha.onFinished, delegate()
			              {
				initDim.SetActive(false);
			});
		}

		private void SetPosition(int stage)
		{
			// Scrolls the stage to 640 units below the panel top, clamped to 0 .. -1770 so the
			// view stays inside the map; a stage at y = 100 gives -740.
			float newPos = -stages[stage - 1].transform.localPosition.y -(640);
			if (newPos > 0)
			{
				newPos = 0;
			}
			else if (newPos < -1770)
			{
				newPos = -1770;
			}
			worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, newPos, 0));
		}

		private void GetQuestWorldInfo()
		{
			ClientEvents.SaveMoneyDataBeforeAction ();
			ApiRequest.QuestWorld().Call(delegate(Result result) {
				questWorld = result.questWorld;
				if (questWorld != null && questWorld.available) {
					SharedData.instance.bossStages = result.bossStages;
					// ゲストユーザリセット時に前回のイベント情報が残り、不正なデータが生じるのを防ぐ データ取得時にイベント情報をリセット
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
					SpiritManager.instance.isExistSpiritPresent = result.isExistSpiritPresent;
					SpiritManager.instance.SetUserActiveSpirit(result.userActiveSpirit);
					SpiritManager.instance.SetUserActiveSpiritBackground(result.userActiveSpiritBackground);
					// The arrival reward amount is taken back out of the local totals, so the
					// amount granted is not counted twice when it is added again on arrival.
					if (SharedData.instance.stageArriveReward != null && SharedData.instance.stageArriveReward.goodsType != GoodsType.NONE)
					{
						switch (SharedData.instance.stageArriveReward.goodsType)
						{
						case GoodsType.DIAMOND:
							LocalInfo.instance.User.totalDiamond -= SharedData.instance.stageArriveReward.amount;
							break;
						case GoodsType.COIN:
							LocalInfo.instance.User.totalCoin -= SharedData.instance.stageArriveReward.amount;
							break;
						case GoodsType.HEART:
							LocalInfo.instance.User.totalHeart -= SharedData.instance.stageArriveReward.amount;
							break;
						}
					}
					MenuManager.instance.SetMenu(result);
					ShowQuestWorldInfo();
				} else {
					string message = ScriptLocalization.Get("Text.QuestWorld.NotAvailable");
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center, delegate() {
						SceneManager.instance.GoToScene("World", null);
					});
				}
				if (null != result.worldPromotionInfos) {
					// ワールド遷移のデバイス内キャッシュがなかったり宣伝情報の更新などであれば宣伝用タグを更新
					MenuManager.instance.UpdatePromotionInfo(result.worldPromotionInfos);
				}
			}, delegate(ApiErrorType a) {
				initDim.SetActive(false);
			});
		}

		private void SetBGM()
		{
			if (!ZenleTiaUtils.IsQuestWorldMapTypeCollabo()) {
				SoundManager.instance.PlayBGM("bgm_world_event");
			} else {
				SoundManager.instance.PlayBGM("bgm_collabo_questworld");
			}
		}

		private void SetBackground()
		{
			string strAtlas = "questworldbg";
			if (ZenleTiaUtils.IsQuestWorldMapTypeCollabo()) {
				strAtlas = "collabo";
			}
			for (int i = 0; i < background.Length; i++)
			{
				background[i].GetComponent<UITexture>().mainTexture = AssetBundleManager.instance.LoadFrom<Texture>(strAtlas, "QuestBg_0" + questWorld.questMapId + "-" + (i + 1) + "_Img", true);
			}
			if (null != mapObject.transform.Find(questWorld.questMapId))
				mapObject.transform.Find(questWorld.questMapId).gameObject.SetActive(true); 
		}

		private void SetCutSceneBoss()
		{
			cutScene.GetComponent<CutSceneAnimation>().Init(questWorld.questMapId, questWorldReward);
		}

		private void SetSpecialStage()
		{
			//リストに直す
			foreach(StageSpecialGift gift in questWorld.specialGifts){
				stageSpecialGiftDic.Add(gift.stageNum,gift);
			}
			SharedData.instance.stageSpecialGiftDic = stageSpecialGiftDic;
		}

		private void ShowQuestWorldInfo()
		{
			SetBackground();
			SetSpecialStage();
			SetReward();
			SetCutSceneBoss();
			// With no grades the player is at the start. The intro cut scene plays only the first
			// time, then only the gift animation; the flag is cleared once any stage has a grade,
			// so a new event shows the cut scene again.
			if (questWorld.clearGrades == null || questWorld.clearGrades.Count == 0)
			{
				if (PlayerPrefs.GetInt("skipCutScene", 0) == 0)
				{
					PlayerPrefs.SetInt("skipCutScene", 1);
					PlayerPrefs.Save();
					cutScene.GetComponent<CutSceneAnimation>().ShowCutScene();
				}
				else
				{
					cutScene.GetComponent<CutSceneAnimation>().PlayGiftAnim();
				}
				activeStageNum = 1;
			} else {
				PlayerPrefs.SetInt("skipCutScene", 0);
				PlayerPrefs.Save();
				cutScene.GetComponent<CutSceneAnimation>().PlayGiftAnim();
				// The active stage is the first one without a grade: with 4 grades stage 5 is
				// active. Once every one of the 15 stages has a grade there is no next stage, so
				// the last stage stays active and the world is marked cleared.
				activeStageNum = questWorld.clearGrades.Count + 1;
				if (questWorld.clearGrades.Count >= stages.Length) {
					activeStageNum = questWorld.clearGrades.Count;
					SharedData.instance.clearQuestWorld = true;
				}
			}
			for (int i = 0; i < stages.Length; i++){
				if (questWorld.clearGrades != null && i < questWorld.clearGrades.Count) {
					stageGates[i].SetGrade(questWorld.clearGrades [i]);
				}
				int stageNum = i + 1;
				STAGE_OPEN_TYPE type;
				if (stageNum == activeStageNum) {
					if(SharedData.instance.clearQuestWorld){
						type = STAGE_OPEN_TYPE.CLEARED;
					} else if(SharedData.instance.isOpenNextStage){
						type = STAGE_OPEN_TYPE.CLOSED;
					} else {
						type = STAGE_OPEN_TYPE.OPEN;
					}
				} else if (stageNum < activeStageNum) {
					type = STAGE_OPEN_TYPE.CLEARED;
				} else {
					type = STAGE_OPEN_TYPE.CLOSED;
				}
				stageGates[i].Init(type, stageNum);
				//特別機会
				StageSpecialGift gift = null;
				gift = questWorld.specialGifts.Find(r => r.stageNum == Constant.QUEST_STAGE_NUM + i + 1);
				if(null != gift){ // リストにゴールデンプレゼントの情報があるならGateにオブジェクトを追加
					// specialGifts entries carry stage numbers offset by 10000; subtracting it
					// here turns the entry into a plain 1-based stage number. This mutates the
					// shared list item, so running this loop twice on the same questWorld would
					// leave 10000 + i + 1 unmatched and the gift unattached.
					gift.stageNum-=Constant.QUEST_STAGE_NUM; //基準を足しているのでここで戻す
					AttachStageSpecialGift(stageGates[i],gift);
				}
				//ステージ到達報酬
				StageReward sReward = null;
				sReward = questWorld.stageArriveRewards.Find(r => r.stageNum == Constant.QUEST_STAGE_NUM + i + 1);
				if(null != sReward){ //リストにステージ到達報酬の情報があるならGateにオブジェクトを追加
					// Same 10000 offset as the special gifts: stage 3 arrives as 10003 and becomes
					// 3 here, so the equality check in AttachStageArriveReward compares like with
					// like.
					sReward.stageNum-=Constant.QUEST_STAGE_NUM; //基準を足しているのでここで戻す
					AttachStageArriveReward(stageGates[i],sReward);
				}
				//ステージボス戦
				AttachStageBossStage(stageGates[i]);
			}
			GameObject myProfileObj = AssetBundleManager.instance.LoadFrom<GameObject>("questworld", "MyProfile", true);
			// activeStageNum is 1-based and always between 1 and stages.Length after the branch
			// above, so this index stays inside stageGates.
			GameObject obj = NGUITools.AddChild(stageGates[activeStageNum - 1].gameObject, myProfileObj);
			obj.name = "MyProfile";
			obj.GetComponent<MyProfileItem>().Init();
			ShowLeftTime();
			SetPosition(activeStageNum);
			HideDim();

			//ボスキャラが進化しているかチェック
			if (!SharedData.instance.bossStageFirstCleared) {
				//進化していなかったら(ボスキャラ出現アニメーション無し)QuestWorldStageClreadNextStepへ
				QuestWorldStageClreadNextStep();
			} else {
				//進化していたら成長アニメーションを再生
				int comingStageNum = activeStageNum - 1;
				if(SharedData.instance.clearQuestWorld){
					comingStageNum ++;
				}

				// SharedData.instance.stage uses the same 10000 offset, so stage 10005 with
				// comingStageNum 5 means the clear has been recorded and the boss growth animation
				// may play.
				if(SharedData.instance.stage < comingStageNum+Constant.QUEST_STAGE_NUM){
					//クリア判定が終わっていないとき
					//進行状況からステージが成長を行わないステージかをチェック
					//成長を行わないステージならQuestWorldStageClreadNextStepへ
					QuestWorldStageClreadNextStep();
				} else {
					int stageObjectIndex = activeStageNum - 1;
					if (SharedData.instance.bossStages.ContainsKey((comingStageNum+Constant.QUEST_STAGE_NUM).ToString()))
					{
						// Touch stays disabled until the boss animation's callback runs, so the
						// bear move and reward animations in QuestWorldStageClreadNextStep cannot
						// start before it ends.
						SceneManager.instance.DisableTouchScreen();
						//成長ステージであればQuestWorldStageClreadNextStep実行後にアニメーション再生
						if (null == stageGates[stageObjectIndex].stageBossBattle)
						{
							stageGates[stageObjectIndex].stageBossBattle = NGUITools.AddChild(stageGates[stageObjectIndex].gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("world", "StageBossBattle", true));
						}
						stageGates[stageObjectIndex].stageBossBattle.SetActive(true);
						stageGates[stageObjectIndex].stageBossBattle.GetComponent<StageBossBattleGameObj>().Init(stageGates[stageObjectIndex], delegate() {
							SceneManager.instance.EnableTouchScreen();
							QuestWorldStageClreadNextStep();
						});
					} else {
						if (null != stageGates[stageObjectIndex].stageBossBattle)
						{
							stageGates[stageObjectIndex].stageBossBattle.SetActive(false);				
						}
						QuestWorldStageClreadNextStep();
					}
				}
			}

			if( null != specialEpisodeTag )
			{
				bool active = SharedData.instance.episodeInfo != null && null != SharedData.instance.episodeInfo.specialEpisode;
				specialEpisodeTag.SetActive( active );
			}
		}
		//ステージクリア・ランダムボックス・報酬の共通処理 (Q)
		private void QuestWorldStageClreadNextStep()
		{
			//ステージクリアの演出
			if (SharedData.instance!=null && SharedData.instance.isOpenNextStage)
			{
				if (SharedData.instance.stageClearReward != null)
				{
					// stageClearReward.stageNum is offset by 10000; the reward is shown only when
					// it belongs to the stage the bear is leaving (activeStageNum - 1). Every path
					// ends in MoveBearNextStage, directly or as the animation's callback.
					if(SharedData.instance.stageClearReward.reward!=null && (activeStageNum-1).Equals(SharedData.instance.stageClearReward.stageNum - Constant.QUEST_STAGE_NUM))
					{
						//ステージクリア報酬を表示
						GameResult.StageClearReward stageClearReward = SharedData.instance.stageClearReward;
						switch (CheckType(stageClearReward.reward))
						{
						case RETURN_TYPE.PET:
							stageClear.SetActive (true);
							stageClearRewardPet.GetComponent<RewardPetAnimation>().ShowPet(stageClearReward.reward.petCode,MoveBearNextStage);
							break;
						case RETURN_TYPE.COSTUME:
							stageClear.SetActive (true);
							stageClearRewardCostume.GetComponent<RewardCostumeAnimation>().ShowCostume(stageClearReward.reward.costumeId,MoveBearNextStage);
							break;
						case RETURN_TYPE.CONSUMPTION:
							stageClear.SetActive (true);
							stageClearRewardItem.GetComponent<RewardItemAnimation>().ShowItem(RewardType.NONE,stageClearReward.reward.goodsType,stageClearReward.reward.amount,MoveBearNextStage);
							break;
						default:
							MoveBearNextStage ();
							break;
						}
					} else {
						MoveBearNextStage ();
					}
				} else {
					MoveBearNextStage ();
				}
			}
			//クエストワールドクリアの演出
			if (SharedData.instance.questWorldFirstCleared) {
				clear.SetActive(true);
				List <GameResult.QuestWorldRewardResult> rewardResults = SharedData.instance.questWorldRewardResults;
				if (null != rewardResults && 0 < rewardResults.Count) {
					GameResult.QuestWorldRewardResult result = rewardResults [0];
					ShowReward(result);
					SendGrowthyData ();
				}
				// Reset so the clear rewards are shown only once; SendGrowthyData above reads this
				// flag, so it must stay true until after that call.
				SharedData.instance.questWorldFirstCleared = false;
			}
		}

		//クエストワールド報酬の演出
		private void ShowReward(GameResult.QuestWorldRewardResult rewardResult ) {
			//報酬の表示
			switch(rewardResult.rewardType)
			{
			case RewardType.PET:
				rewardPet.GetComponent<RewardPetAnimation>().ShowPet(rewardResult.reward.petCode,OpenSpecialEpisodeRewardLayer);
				break;
			case RewardType.COSTUME:
				rewardCostume.GetComponent<RewardCostumeAnimation>().ShowCostume(rewardResult.reward.costumeId,OpenSpecialEpisodeRewardLayer);
				break;
			case RewardType.MYSTERIOUS_RANDOMBOX:
			case RewardType.QWORLD_RANDOMBOX:
			case RewardType.HIDDEN_RANDOMBOX:
			case RewardType.QUEST_REWARD_BOX4:
			case RewardType.QUEST_REWARD_BOX5:
				rewardBox.GetComponent<RewardBoxAnimation>().ShowBox(rewardResult.rewardType,rewardResult.reward.goodsType,rewardResult.reward.amount,questWorld.randomGoods,OpenSpecialEpisodeRewardLayer);
				break;
			default:
				rewardItem.GetComponent<RewardItemAnimation>().ShowItem(rewardResult.rewardType,rewardResult.reward.goodsType,rewardResult.reward.amount,OpenSpecialEpisodeRewardLayer);
				break;
			}
		}

		/// <summary>
		/// Callback of the first reward animation. A second reward result, if present, is shown
		/// once before the special episode is fetched; isShowSecondRewardResult keeps the second
		/// callback from looping back here.
		/// </summary>
		public void OpenSpecialEpisodeRewardLayer()
		{
			List <GameResult.QuestWorldRewardResult> rewardResults = SharedData.instance.questWorldRewardResults;
			if (!isShowSecondRewardResult && null != rewardResults && 1 < rewardResults.Count) {
				clear.SetActive(true);
				rewardPet.SetActive(false);
				rewardCostume.SetActive(false);
				rewardBox.SetActive(false);
				rewardItem.SetActive(false);
				GameResult.QuestWorldRewardResult result = rewardResults [1];
				ShowReward(result);
				isShowSecondRewardResult = true;
			} else {
				ApiRequest.EpisodeSpecial().Call(delegate(Result result) {
					SharedData.instance.episodeInfo.specialEpisode = result.specialEpisode;
					SharedData.instance.episodeInfo.isSpecialEpisodeComplete = result.isSpecialEpisodeComplete;
					SharedData.instance.episodeInfo.isSpecialEpisodeReward = result.isSpecialEpisodeReward;
					if(SharedData.instance.episodeInfo.isSpecialEpisodeComplete){
						if (EpisodeSpecialType.SPECIAL_QUEST.Equals(SharedData.instance.episodeInfo.specialEpisode.episodeSpecialType)) {
							SceneManager.instance.ShowLayer ("EpisodeRewardLayer", SceneManager.HidePrevLayerType.ONE, new object[]{ true });
						}
					}
				},delegate(ApiErrorType apiErrorType) {
					Zenletia.Support.Logger.Debug(apiErrorType.ToString());
				});
			}
		}

		private void ShowLeftTime()
		{
			// Stopping first keeps a repeated call from running two timers that would each
			// decrement remainSeconds.
			StopCoroutine("UpdateQuestWorldTimer");
			StartCoroutine("UpdateQuestWorldTimer");
		}

		private IEnumerator UpdateQuestWorldTimer()
		{
			// Counts down one per second and also writes the value to SharedData; the loop ends
			// after the label has shown 0 and the count has reached -1.
			while (questWorld.remainSeconds > -1)
			{
				// Above one day the label shows days and hours, below it hours and minutes; 90061
				// seconds gives 1 day 1 hour, and 3725 seconds gives 1 hour 2 minutes.
				int day = questWorld.remainSeconds / 86400;
				if (day > 0)
				{
					int hour = (questWorld.remainSeconds % 86400) / 3600;
					leftTime.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), day, hour);
				}
				else
				{
					int hour = questWorld.remainSeconds / 3600;
					int min = (questWorld.remainSeconds % 3600) / 60;
					leftTime.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), hour, min);
				}
				questWorld.remainSeconds--;
				SharedData.instance.questWorldRemainSeconds = questWorld.remainSeconds;
				yield return new WaitForSeconds(1.0f);
			}
		}

		//ステージにゴールデンプレゼントのオブジェクトを付ける
		private void AttachStageSpecialGift(StageGate stageGate,StageSpecialGift gift){
			//リストを確認して対象ステージにゴールデンプレゼントがあるならアタッチする
			if (null != gift && gift.stageNum == stageGate.stageNum && activeStageNum <= gift.stageNum && !GoodsType.NONE.Equals(gift.goodsType)) {
				//設置するステージにオブジェクトが存在するか確認
				Transform specialGiftObj = stageGate.transform.Find ("SpecialGift");
				if (null != specialGiftObj) {
					//イベント対象の石やカードがあった時にphotoフレームが表示できていないバグ対策。(photoフレームの表示がOFFになってしまうため)
					specialGiftObj.GetComponent<StageSpecialGiftItem> ().ActivateSpecialGift (gift);
				} else {
					GameObject specialGift = AssetBundleManager.instance.LoadFrom<GameObject> ("questworld", "StageSpecialGift", true);
					GameObject obj = NGUITools.AddChild (stageGate.gameObject, specialGift);
					obj.GetComponent<StageSpecialGiftItem> ().Init (gift, stageGate.GetOpenType ());
				}
			} else {
				//Giftがない時にもしオブジェクトを削除
				Transform specialGiftObj =stageGate.transform.Find("SpecialGift");
				if (specialGiftObj != null) {
					NGUITools.Destroy(specialGiftObj.gameObject);	
				}
			}
			//レスキュー対応
			if(null != gift){
				//特別機会にトロフィーが含まれているか確認
				GameResult.StageClearReward clearReward = questWorld.clearRewards.Find(element => (element.stageNum-Constant.QUEST_STAGE_NUM).Equals(gift.stageNum));
				if(null != clearReward){
					System.Action<string> showObj = (prefabName)=>{
						GameObject resultAnimationObj = AssetBundleManager.instance.LoadFrom<GameObject>("questworld", prefabName, true);
						GameObject obj = NGUITools.AddChild(stageGate.gameObject, resultAnimationObj);
						obj.transform.localPosition = new Vector3(38,-58,0);
						obj.transform.localScale = new Vector3(100,100,1);
					};
					switch(CheckType(clearReward.reward)){
						case RETURN_TYPE.PET : 
							showObj("rescue_pet");
							break;
						case RETURN_TYPE.COSTUME :
							showObj("rescue_costume");
							break;
						default:
							break;
					}
				}
			}
		}
		//ステージにステージ到着報酬に到着報酬オブジェクトを付ける
		private void AttachStageArriveReward(StageGate stageGate,StageReward stageReward){
			// The arrival NPC appears only on the stage right after the active one, the next stage
			// the bear can reach.
			if (null != stageReward && stageReward.stageNum == stageGate.stageNum && activeStageNum+1 == stageReward.stageNum) {
				if(null == stageGate.stageNpc)
				{
					GameObject stageNpc = AssetBundleManager.instance.LoadFrom<GameObject>("world", "StageNpc", true);
					stageGate.stageNpc = NGUITools.AddChild(stageGate.gameObject, stageNpc);
				}
				stageGate.stageNpc.SetActive(true);
			} else {
				if(null != stageGate.stageNpc)
				{
					stageGate.stageNpc.SetActive(false);				
				}	
			}
		}

		//成長ステージイベントを確認
		private void AttachStageBossStage(StageGate stageGate)
		{
			if (null != SharedData.instance.bossStages)
			{
				// bossStages is keyed by the offset stage number as a string, for example "10003"
				// for stage 3.
				if (SharedData.instance.bossStages.ContainsKey((stageGate.stageNum + Constant.QUEST_STAGE_NUM).ToString()))
				{
					if(null == stageGate.stageBossBattle)
					{
						stageGate.stageBossBattle = NGUITools.AddChild(stageGate.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("questworld", "StageBossBattle", true));
					}
					stageGate.stageBossBattle.SetActive(true);
					stageGate.stageBossBattle.GetComponent<StageBossBattleGameObj>().Init(stageGate);
					return;
				}
			}
			if(null != stageGate.stageBossBattle)
			{
				stageGate.stageBossBattle.SetActive(false);				
			}
		}

		private void MoveBearNextStage()
		{
			//ベアを次のステージに移動する処理
			charPathMgr = new CharPathMgr();
			SceneManager.instance.DisableTouchScreen();
			// The bear walks from the stage before the active one to the active one. startStage is
			// 1-based, so startGate is index startStage - 1 and endGate is index startStage;
			// activeStageNum must be at least 2 here.
			int startStage = activeStageNum - 1;
			StageGate startGate = stageGates[startStage - 1];
			StageGate endGate = stageGates[startStage];
			//myProfile削除
			if (endGate.transform.Find ("MyProfile") != null) {
				NGUITools.Destroy (endGate.transform.Find ("MyProfile").gameObject);
			}
			if (startGate.transform.Find ("MyProfile") != null) {
				NGUITools.Destroy (startGate.transform.Find ("MyProfile").gameObject);
			}
			// A pending arrival reward puts the NPC on the end gate during the walk and hides the
			// next gate's NPC, which StageArriveLayer receives to handle.
			bool stageArriveRewardReceived = SharedData.instance.stageArriveReward != null && SharedData.instance.stageArriveReward.goodsType != GoodsType.NONE;
			GameObject nextStageNpc = null;
			//ステージ到着報酬を受け取ったらnpcをつける

			//npcをつける
			if (stageArriveRewardReceived) {
				if (null == endGate.stageNpc) {
					endGate.stageNpc = NGUITools.AddChild (endGate.gameObject, AssetBundleManager.instance.LoadFrom<GameObject> ("world", "StageNpc", true));
				}
				endGate.stageNpc.SetActive (true);
				if (activeStageNum < stages.Length) {
					StageGate stageGate = stageGates [activeStageNum];
					if (null != stageGate && null != stageGate.stageNpc) {
						nextStageNpc = stageGate.stageNpc;
						nextStageNpc.SetActive (false);
					}
				}
			} 

			charPathMgr.OnBearArrived = delegate() {
				SharedData.instance.isOpenNextStage = false;
				SceneManager.instance.EnableTouchScreen();
				isBearMove = false;
				// The reached stage is stored with the 10000 offset, as the boss check in
				// ShowQuestWorldInfo compares it that way.
				SharedData.instance.stage = Constant.QUEST_STAGE_NUM + activeStageNum;
				if (null != endGate.stageBossBattle && endGate.stageBossBattle.activeSelf)
				{
					endGate.stageBossBattle.GetComponent<StageBossBattleGameObj>().UpdateStage();
				}
				if (stageArriveRewardReceived) {
					endGate.stageNpc.SetActive (false);
					if (SharedData.instance.isPlayNextStage) {
						SharedData.instance.isPlayNextStage = false;
						SharedData.instance.openNextStageInfoLayer = true;
					}
					SceneManager.instance.ShowLayer("StageArriveLayer", SceneManager.HidePrevLayerType.ALL, new object[] { nextStageNpc });
				} else {
					SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ALL);
				}
			};
			charPathMgr.CreateCharMove(bear,startStage,null,null,0,0,startGate,endGate);
			// Set after CreateCharMove so Update only advances the path once it exists;
			// OnBearArrived clears it.
			isBearMove = true;
		}

		//クエストワールドの報酬表示
		private void SetReward(){
			string resultItem = string.Empty;

			RewardType rewardType = (RewardType)questWorld.rewardType;
			switch (rewardType) {
				case RewardType.PET :
				case RewardType.VARIOUS : 
				// questWorldReward is passed to the cut scene: 1 for pet, costume, various and
				// coupon rewards, 2 for box rewards and the default.
				questWorldReward = 1;
				break;
			case RewardType.COSTUME : 
				questWorldReward = 1;
				break;
			case RewardType.MYSTERIOUS_RANDOMBOX : 
				resultItem = "rd_box_b_01";
				questWorldReward = 2;
				break;
			case RewardType.QWORLD_RANDOMBOX : 
				resultItem = "rd_box_dia_01";
				questWorldReward = 2;
				break;
			case RewardType.HIDDEN_RANDOMBOX : 
				resultItem = "rd_box_c_01";
				questWorldReward = 2;
				break;
			case RewardType.QUEST_REWARD_BOX4 : 
				resultItem = "rd_box_e_01";
				questWorldReward = 2;
				break;
			case RewardType.QUEST_REWARD_BOX5 : 
				resultItem = "rd_box_f_01";
				questWorldReward = 2;
				break;
			case RewardType.PREMIUM_PET_SPIN_COUPON :
				resultItem = "sshop_pco";
				questWorldReward = 1;
				break;
			default :
				resultItem = "rd_box_dia_01";
				questWorldReward = 2;
				break;
			}

			GameObject obj;
			if (rewardType == RewardType.PET)
			{
				Pet pet = PetInspector.instance.GetPetInfo(questWorld.pet, true);
				obj = reward.transform.Find("Pet").gameObject;
				obj.SetActive(true);
				obj.GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureMedium(pet.petString);
				obj.GetComponent<UITexture>().MakePixelPerfect();
			} else if (rewardType == RewardType.COSTUME)
			{
				obj = reward.transform.Find("Costume").gameObject;
				obj.SetActive(true);
				obj.GetComponent<UITexture>().mainTexture = CostumeInspector.instance.GetCostumeTexture(questWorld.costume);
				obj.GetComponent<UITexture>().MakePixelPerfect();
			} else if (RewardType.VARIOUS.Equals (rewardType)) {
				// At most two reward views are shown, matching Item_1 and Item_2 under
				// various_items.
				for(int i=0; i < questWorld.commonRewardViewList.Count && i < 2; i++) {
					var targetKey = "";
					Texture iconTexture = null;
					string resultItemVar = string.Empty;
					bool isNeedToSetTexture = false;
					bool isNeedToSetResultItem = false;
					QuestWorld.CommonRewardView result = questWorld.commonRewardViewList[i];
					//各アイコンの画像を読み分ける
					switch(CheckType(result))
					{
					case RETURN_TYPE.PET:
						targetKey = "Pet";
						isNeedToSetTexture = true;
						Pet pet = PetInspector.instance.GetPetInfo(result.petCode, true);
						iconTexture = PetInspector.instance.GetTextureMedium(pet.petString);	
						break;
					case RETURN_TYPE.COSTUME:
						targetKey = "Costume";
						isNeedToSetTexture = true;
						iconTexture = CostumeInspector.instance.GetCostumeTexture(result.costumeId);
						break;
					default:
						targetKey = "Item";
						isNeedToSetResultItem = true;
						//VARIOUSしか設定されないので、計算式やコード修正まで始めからVARIOUSで対応
						resultItemVar = "rd_box_dia_01";
						break;
					}
					//画像のセット
					Transform tObj = rewardVarious.transform.Find(string.Format("Item_{0}/{1}", (i + 1), targetKey));
					if(null != tObj){
						obj = tObj.gameObject;
						obj.SetActive (true);
						if(isNeedToSetTexture)
						{
							UITexture texture = obj.GetComponent<UITexture>();
							texture.mainTexture = iconTexture;
							texture.MakePixelPerfect();
						} else if(isNeedToSetResultItem) {
							UISprite sprite = obj.GetComponent<UISprite>();
							sprite.spriteName =resultItemVar; 
							sprite.MakePixelPerfect();
						}
					}
				}
			} else {
				obj = reward.transform.Find("Item").gameObject;
				obj.SetActive(true);
				obj.GetComponent<UISprite>().spriteName = resultItem;
				obj.GetComponent<UISprite>().MakePixelPerfect();
				obj.transform.localScale = new Vector3(0.6f, 0.6f, 1);
			}

			// With all stages graded the gift preview is replaced by the clear panel.
			if (questWorld.clearGrades != null && questWorld.clearGrades.Count >= stages.Length) {
				worldPanel.transform.Find ("Reward/Gift").gameObject.SetActive (false);
				clearPanel.SetActive (true);
			}
		} 

		private void SendGrowthyData()
		{
			if (SharedData.instance.questWorldFirstCleared) {
				// Logs every reward result, not only the first two shown; only consumable rewards
				// also send a money log.
				foreach (GameResult.QuestWorldRewardResult result in SharedData.instance.questWorldRewardResults) {
					GrowthyCode.ITEM_CATEGORY itemCategory = GrowthyCode.ITEM_CATEGORY.NONE;
					string itemId;
					switch (result.rewardType) {
					case RewardType.PET:
						itemCategory = GrowthyCode.ITEM_CATEGORY.PET;
						itemId = ClientEvents.GetPetId (questWorld.pet);
						break;
					case RewardType.VARIOUS:
						switch (CheckType (result.reward)) {
						case RETURN_TYPE.PET:
							itemCategory = GrowthyCode.ITEM_CATEGORY.PET;
							itemId = ClientEvents.GetPetId (result.reward.petCode);
							break;
						case RETURN_TYPE.COSTUME:
							itemCategory = GrowthyCode.ITEM_CATEGORY.COSTUME;
							itemId = ClientEvents.GetCostumeId (result.reward.costumeId);
							break;
						case RETURN_TYPE.TREASURE:
							itemCategory = GrowthyCode.ITEM_CATEGORY.TREASURE_REWARD;
							itemId = ClientEvents.GetTreasureId (result.reward.treasureId);
							break;
						default:
							itemCategory = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
							itemId = ClientEvents.GetItemId (result.reward.goodsType);
							break;
						}
						break;
					default:
						itemCategory = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
						itemId = ClientEvents.GetItemId (result.reward.goodsType);
						break;
					}
					ClientEvents.ItemLog (GrowthyCode.ITEM_CODE.QUESTWORLD_CLEAR_REWARD, itemCategory, itemId, result.reward.amount);
					if (itemCategory == GrowthyCode.ITEM_CATEGORY.CONSUMPTION) {
						ClientEvents.SendGrowthyGetMoneyData (result.reward.goodsType, GrowthyCode.MONEY_CODE.G_QUEST_REWARD, "QUEST_WORLD");
					}
				}
			}
		}

		/// <summary>
		/// 報酬の内容から報酬の種類を返します
		/// </summary>
		/// <returns>報酬の内容</returns>
		/// <param name="reward">報酬の表示</param>
		public RETURN_TYPE CheckType(QuestWorld.CommonRewardView reward)
		{
			// Checked in order pet, costume, treasure, so a reward with both a pet code and a
			// costume counts as a pet. A costume id ending in CostumeConstant.NONE_COSTUME_ID
			// counts as no costume.
			if (0 < reward.petCode)
			{
				return RETURN_TYPE.PET;
			}
			if (!string.IsNullOrEmpty(reward.costumeId) && !StringUtils.EndsWith(reward.costumeId,CostumeConstant.NONE_COSTUME_ID))
			{
				return RETURN_TYPE.COSTUME;
			}
			if (!string.IsNullOrEmpty(reward.treasureId))
			{
				return RETURN_TYPE.TREASURE;
			}
			return RETURN_TYPE.CONSUMPTION;
		}

		public enum RETURN_TYPE
		{
			PET,			// とらーたん	ペット
			COSTUME,		// きんいろ	コスチューム
			TREASURE,		// 袋			レアトレジャー
			CONSUMPTION		// 報酬アイテム	アイテム類
		}
	}
}
