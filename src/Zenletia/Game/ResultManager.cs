/*
 * Drives the end-of-game result flow. Init either loads a canned response in test mode or calls
 * GetGameResult, which sends the game's statistics and a checksum to the save API. The save's
 * success callback fills result, the clear/fail flags and many SharedData fields. ShowGameResult
 * waits for both the result and isFinishAnimation, then calls NextStep. NextStep shows at most one
 * screen or animation per call and records progress in result and the flags, so the next call
 * moves on. After a clear, reward analytics are logged through ClientEvents.
 */
using System;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using UnityEngine.UI;

namespace Zenletia.Game
{
	public class ResultManager : MonoBehaviour
	{
		public GameResult result; // ゲーム結果
		public MissionRankingEvent missionRankingEvent;
		/// <summary>
		/// Not set in this class; ShowGameResult does not proceed until it is true.
		/// </summary>
		[HideInInspector]
		public bool isFinishAnimation; // アニメーションが終了しているかどうか

		/// <summary>
		/// Consumed by NextStep: each flag is reset once its screen is shown, so later calls fall
		/// through to the remaining steps.
		/// </summary>
		bool isClear = false; // クリアしているかどうか
		bool isFail = false; // 失敗しているかどうか
		int leadItemBuyNextStep = 0; // 「ずっと使えるで得するアイテム」をプレイヤーに①教える、②すすめる、③購入させるまでの段階

		// ゲームの結果を取得する
		public void Init()
		{
			SharedData.instance.isPlayNextStage = false;
			SharedData.instance.goToCurrnentStage = 1;
			// The test branch takes a canned save response and sets the flags itself, skipping the
			// request and the SharedData updates done by GetGameResult.
			if (SharedData.instance.isGameTestMode)
			{
				// テスト用の結果を返す
				string result = ApiRequestTest.GetApiTest("/api/game/save").text;
				ApiResponse apiResponse = JsonAliasMapper.ToObject<ApiResponse>(result);
				this.result = apiResponse.result.gameResult;
				
				if (this.result.cleared) isClear = true;
				else isFail = true;

				StartCoroutine(ShowGameResult());
				return;
			}
			// ゲームが終わったらゲームの結果を取得する
			GetGameResult();
			
			// Started right after the request is issued; the coroutine polls, so it does not
			// matter that the callback fills result later.
			StartCoroutine(ShowGameResult());
		}
		
		public void GetGameResult()
		{
			if (SharedData.instance.isGrandPrixTestMode)
			{
				// In grand prix test mode only result is filled, from the canned save response; no
				// request is sent and SharedData is not updated.
				string result = ApiRequestTest.GetApiTest("/api/game/save").text;
				ApiResponse apiResponse = JsonAliasMapper.ToObject<ApiResponse>(result);
				this.result = apiResponse.result.gameResult;
			}
			else
			{
				GameManager gameManager = BoardController.instance.GameManager;
				TimeManager timeManager = BoardController.instance.TimeManager;

				int stage = SharedData.instance.stage;
				// bool.ToString gives "True"/"False", lowered to "true"/"false" for the request
				// and checksum; each flag below is converted the same way.
				string cleared = gameManager.GetCleared().ToString().ToLower();
				string remainSeconds = timeManager.remainSeconds;
				string timeExtendItem10Used = timeManager.isTimeExtendItem10Used.ToString().ToLower();
				string timeExtendItem20Used = timeManager.isTimeExtendItem20Used.ToString().ToLower();
				// Read before the usedItems key is cleared further down, which would otherwise
				// send an empty string.
				string usedItemsStr = PlayerPrefs.GetString("usedItems");
				int usedItemCount = gameManager.usedItems.Count;
				int fiveComboCount = gameManager.missionComboCount;
				int clearedBlockPairCount = gameManager.removedBlockCount;
				int clearedMatchExpPairCount = gameManager.removedExpBlockCount;
				string timeExtend2Item10Used = timeManager.isTimeExtend2Item10Used.ToString().ToLower();
				string timeExtend2Item20Used = timeManager.isTimeExtend2Item20Used.ToString().ToLower();
				int clearedSpadePairCount = gameManager.clearSpadeBlockCount; // 枚数を取得する
				int clearedHeartPairCount = gameManager.clearHeartBlockCount; // 枚数を取得する
				int clearedGoldbarPairCount = gameManager.clearGoldbarBlockCount; // 枚数を取得する
				string rankingMissionsStr = gameManager.GetMissionRankingMissions();
				string useFreeItem = gameManager.isUsedFreeItem.ToString().ToLower();
				string timeExtend3Item15Used = timeManager.isTimeExtend3Item15Used.ToString().ToLower();
				int clearedSpinSpadePairCount = gameManager.clearSpinSpadeBlockCount;
				int clearedSpinHeartPairCount = gameManager.clearSpinHeartBlockCount;

				// Milliseconds since the Unix epoch: UTC ticks minus the epoch's ticks, divided by
				// 10,000 ticks per millisecond.
				long ticks = DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks;
				long endTick = ticks / TimeSpan.TicksPerMillisecond;

				Hashtable nParams = new Hashtable();
				nParams.Add("gamekey", SharedData.instance.gameKey);
				nParams.Add("stageNum", stage);
				// Digest over 13 of the values, colon-joined in this fixed order, e.g.
				// "12:true:30:1:false:false:..."; any change to the order or text form of a value
				// changes the digest.
				nParams.Add("checksum", HashUtil.digest(stage + ":" + cleared + ":" + remainSeconds + ":" + usedItemCount + ":" + timeExtendItem10Used
					+ ":" + timeExtendItem20Used + ":" + fiveComboCount + ":" + clearedBlockPairCount + ":" + clearedMatchExpPairCount
					+ ":" + timeExtend2Item10Used + ":" + timeExtend2Item20Used + ":" + clearedSpadePairCount + ":" + clearedHeartPairCount));
				nParams.Add("remainSeconds", remainSeconds);
				nParams.Add("cleared", cleared);
				nParams.Add("timeExtendItem10Used", timeExtendItem10Used);
				nParams.Add("timeExtendItem20Used", timeExtendItem20Used);
				nParams.Add("usedItemsStr", usedItemsStr);
				nParams.Add("fiveComboCount", fiveComboCount);
				nParams.Add("clearedBlockPairCount", clearedBlockPairCount);
				nParams.Add("clearedMatchExpPairCount", clearedMatchExpPairCount);
				nParams.Add("timeExtend2Item10Used", timeExtend2Item10Used);
				nParams.Add("timeExtend2Item20Used", timeExtend2Item20Used);
				nParams.Add("clearedSpadePairCount", clearedSpadePairCount);
				nParams.Add("clearedHeartPairCount", clearedHeartPairCount);
				nParams.Add("clearedGoldbarPairCount", clearedGoldbarPairCount);
				nParams.Add("rankingMissionsStr", rankingMissionsStr);
				nParams.Add("useFreeItem", useFreeItem);
				nParams.Add("timeExtend3Item15Used", timeExtend3Item15Used);
				nParams.Add("clearedSpinSpadePairCount", clearedSpinSpadePairCount);
				nParams.Add("clearedSpinHeartPairCount", clearedSpinHeartPairCount);
				nParams.Add("startTime", gameManager.startTime.ToString());
				nParams.Add("endTime", endTick.ToString());

				// 消したブロック情報をリセットする
				PlayerPrefs.SetString("usedItems", string.Empty);
				PlayerPrefs.SetString("rankingMissions", string.Empty);
				// Saved before the request is sent, so both keys stay cleared whether or not it
				// succeeds.
				PlayerPrefs.Save();

				// Per-game state is reset here too, also before any response.
				SharedData.instance.ingameTreasureBoxType = TreasureBoxType.NONE;

				SingletonGameobject<BlockCollectionController>.instance.ResetData();
				ClientEvents.SaveMoneyDataBeforeAction();

				// On success the callback fills result, the flags and SharedData; on failure
				// result stays null, so ShowGameResult keeps polling while the failure handler
				// changes scene.
				ApiRequest.SaveGame(nParams, true).Call((r) =>
				{
					leadItemBuyNextStep = r.itemSuggestTerm;

					result = r.gameResult;
					missionRankingEvent = r.missionRankingEvent;

					if (result.cleared)
						isClear = true;
					else
						isFail = true;

					SharedData.instance.masterGift = result.masterGift;
					SharedData.instance.stageArriveReward = result.stageArriveReward;
					SharedData.instance.specialGift = result.specialGift;
					SharedData.instance.isOpenNextStage = result.nextStageOpen;
					SharedData.instance.isOpenGate = result.gateOpenAvailable;
					SharedData.instance.questWorldFirstCleared = result.questWorldFirstCleared;
					SharedData.instance.questWorldRewardResults = result.questWorldRewardResults;
					SharedData.instance.bossStageFirstCleared = result.bossFirstClear;

					SharedData.instance.missionRankingNewAchieved = r.missionRankingNewAchieved;

					SharedData.instance.medalPointNew = r.medalPointNew;

					SharedData.instance.grandPrixSingleRankings = result.grandPrixSingleRankings;
					SharedData.instance.grandPrixMySingleRanking = result.grandPrixMySingleRanking;
					SharedData.instance.grandPrixMyRanking = result.grandPrixMyRanking;
					SharedData.instance.grandPrixFirstCleared = result.grandPrixFirstCleared;

					SharedData.instance.userBlockCollection = result.userBlockCollection;
					SharedData.instance.stageClearReward = result.stageClearRewardResult;

					SharedData.instance.magicTowerArenaRewards = result.magicTowerArenaRewards;
					SharedData.instance.magicTowerFinalRewards = result.magicTowerFinalRewards;

					if (result.cleared)
					{
						// A boss piece takes precedence over a stage piece; with neither, the ID
						// is set to null. On a failed game the previous ID is kept.
						if (result.bossStageReward != null && result.bossStageReward.bossTreasurePieceResult != null)
							SharedData.instance.lastObtainedTreasureID = result.bossStageReward.bossTreasurePieceResult.treasureId;
						else if (result.treasurePieceResult != null)
							SharedData.instance.lastObtainedTreasureID = result.treasurePieceResult.treasureId;
						else
							SharedData.instance.lastObtainedTreasureID = null;
					}

					// ゲームをクリアしたら、チュートリアルのステージクリア判定に渡す
					if (result.cleared)
					{
						// Only cleared games report the stage to TuneManager and log reward
						// analytics.
						TuneManager.instance.ClearStage(SharedData.instance.stage);
						SendGrowthyData();
					}

					// セーブしているデータを消す
					GameResultTemporaryStorage.DeleteResultData();
				}, (_) =>
				{
					// On a failed save the scene changes to QuestWorld for a quest game, otherwise
					// to World.
					if (ZenleTiaUtils.IsQuestIngame())
						SceneManager.instance.GoToScene("QuestWorld");
					else
						SceneManager.instance.GoToScene("World");
				});
			}
		}

		// ゲームの結果を表示する
		IEnumerator ShowGameResult()
		{
			// Polls every 0.1 s until the save result exists and the result animation has
			// finished, in either order.
			while (result == null || !isFinishAnimation)
				yield return new WaitForSeconds(0.1f);

			// ローディングアニメーションを止める
			GameObject.Find("ResultAnimation").GetComponent<ResultAnimation>().HideLoadingAnimation();

			NextStep();
		}

		// ゲーム終了後のリザルト画面を表示する
		public void NextStep()
		{
			// 失敗した場合は失敗画面を表示する
			if (isFail)
			{
				// ゲームをクリアしていない時はFalseにする。
				isFail = false;

				// Failure comes before every other step; isFail is reset first so a later call
				// skips this branch. A FailGuideType other than NONE selects the shop variant.
				if (result.failGuideType == FailGuideType.NONE)
				{
					SceneManager.instance.ShowLayer("ResultFailLayer");
				}
				else
				{
					SceneManager.instance.ShowLayer("ResultFailShopLayer");
				}

				// Ranking mission notifications follow both the fail and the clear screens after a
				// 2 s delay.
				StartCoroutine(ShowRankingMissionNotification());

				return;
			}

			// The piece result takes two calls: the first shows the piece and marks
			// resultDisplayed, the second shows the reward if any. The field is then nulled so
			// later calls skip this block. A rewardPet of 0 or more, or a rewardGood that is not
			// NONE, counts as a reward.
			if (isClear && result.treasurePieceResult != null)
			{
				// お宝のピース獲得状況を表示
				if (result.treasurePieceResult.resultDisplayed == false)
				{
					SceneManager.instance.ShowLayer("IngameChestPieceLayer", SceneManager.HidePrevLayerType.ONE, new object[] { result.treasurePieceResult });
					result.treasurePieceResult.resultDisplayed = true;
					return;
				}
				// 報酬があるなら獲得状況を表示
				else if (result.treasurePieceResult.rewardPet >= 0 || (result.treasurePieceResult.rewardGood != null && result.treasurePieceResult.rewardGood.goodsType != GoodsType.NONE))
				{
					SceneManager.instance.ShowLayer("IngameChestRewardLayer", SceneManager.HidePrevLayerType.ONE, new object[] { result.treasurePieceResult });
					result.treasurePieceResult = null;
					return;
				}
				result.treasurePieceResult = null;
			}

			// While the block collection reports a set block, NextStep plays its finish animation
			// and returns, leaving later steps for another call.
			if (isClear && SingletonGameobject<BlockCollectionController>.instance.IsSetCollectionBlock())
			{
				SingletonGameobject<BlockCollectionController>.instance.ShowFinishAnimation();
				return;
			}

			// ボスステージの報酬結果を表示
			if (isClear && result.bossStageReward != null)
			{
				// resultDisplayed advances NONE → REWARD2 → PIECE → EVENT_REWARD → END. Each stage
				// is set to its successor before its layer is shown, so the next call resumes
				// after it. A stage with nothing to show is advanced and passed in the same call.
				// E.g. with only reward2 set, one call moves to REWARD2, shows that reward and
				// leaves PIECE; the next call moves on to END and reaches the clear screen.
				if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.NONE && result.bossStageReward.reward != GoodsType.NONE)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.REWARD2;
					SceneManager.instance.ShowLayer("IngameChestBossBonusLayer", SceneManager.HidePrevLayerType.ONE, new object[] { result.bossStageReward });
					return;
				}
				else if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.NONE)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.REWARD2;
				}

				if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.REWARD2 && result.bossStageReward.reward2 != GoodsType.NONE)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.PIECE;
					// The same layer is opened for reward2 and eventReward, with the step passed
					// as the second parameter.
					SceneManager.instance.ShowLayer("IngameChestBossBonusRewardLayer", SceneManager.HidePrevLayerType.ONE, new object[] { result.bossStageReward, BossBonusResultDisplayStep.REWARD2 });
					return;
				}
				else if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.REWARD2)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.PIECE;
				}

				if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.PIECE && result.bossStageReward.bossTreasurePieceResult != null)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.EVENT_REWARD;
					// The piece layer receives the piece result itself, not the boss reward.
					SceneManager.instance.ShowLayer("IngameChestBossBonusPieceLayer", SceneManager.HidePrevLayerType.ONE, new object[] { result.bossStageReward.bossTreasurePieceResult });
					return;
				}
				else if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.PIECE)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.EVENT_REWARD;
				}

				if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.EVENT_REWARD && result.bossStageReward.eventReward != GoodsType.NONE)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.END;
					SceneManager.instance.ShowLayer("IngameChestBossBonusRewardLayer", SceneManager.HidePrevLayerType.ONE, new object[] { result.bossStageReward, BossBonusResultDisplayStep.EVENT_REWARD });
					return;
				}
				else if (result.bossStageReward.resultDisplayed == BossBonusResultDisplayStep.EVENT_REWARD)
				{
					result.bossStageReward.resultDisplayed = BossBonusResultDisplayStep.END;
				}
			}

			// 成功してクリア画面を表示する
			if (isClear)
			{
				// Reset before showing, so the next call goes down the else-if chain instead of
				// reopening this screen.
				isClear = false;

				// 最後に到達したステージ状態を保存
				SharedData.instance.lastPlayedStage = SharedData.instance.stage;

				// remainSeconds is read from a TimeManager on this GameObject and handed to the
				// clear layer.
				SceneManager.instance.ShowLayer("ResultClearLayer", SceneManager.HidePrevLayerType.ONE, new object[] { GetComponent<TimeManager>().remainSeconds });

				StartCoroutine(ShowRankingMissionNotification());

				return;
			}
			else if (result.rankUp || result.becameTopRanker)
			{
				// Reached once isClear and isFail are both false. This branch and those below form
				// one chain tried in order: rank-up layer, friend layer, retry back to stage info,
				// then a return scene chosen from the quest state and beforeWorldSceneName,
				// defaulting to World.
				SceneManager.instance.ShowLayer("ResultRankUpLayer");
			}
			else if (result.companion != null && result.companion.mid != "NOBODY")
			{
				// A companion whose mid is "NOBODY" counts as no companion.
				SceneManager.instance.ShowLayer("ResultFriendLayer");
			}
			else if (SharedData.instance.isRetry) // リトライボタンを押してステージ情報に戻る時
			{
				// isRetry is consumed here so it affects only one return.
				SharedData.instance.isRetry = false;
				SceneManager.instance.ShowLayer("StageInfoLayer");
			}
			else if(ZenleTiaUtils.IsQuestIngame())
			{
				SceneManager.instance.GoToScene("QuestWorld");
			}
			else if (SharedData.instance.beforeWorldSceneName == "QuestWorld")
			{
				SceneManager.instance.GoToScene("QuestWorld");
			}
			else if (SharedData.instance.beforeWorldSceneName == "GrandPrix")
			{
				SceneManager.instance.GoToScene("GrandPrix");
			}
			else if (SharedData.instance.beforeWorldSceneName == "MagicTower")
			{
				// The scene change waits for RequestMagicTower to succeed.
				ApiRequest.RequestMagicTower().Call((result) =>
				{
					SceneManager.instance.GoToScene("MagicTower");
				}, (errorType) =>
				{
					
				});
			}
			else
			{
				SceneManager.instance.GoToScene("World");
			}
		}

		private IEnumerator ShowRankingMissionNotification()
		{
			// 通知が終わってから表示させる
			yield return new WaitForSeconds(2.0f);

			ZenleTiaUtils.ShowRankingMissionNotification();
		}
		
		private void SendGrowthyData()
		{
			// Bonus stages log coin and heart under the bonus-stage code with no amount passed;
			// other games use the quest or stage code and explicit amounts.
			if (ZenleTiaUtils.IsBonusIngame())
			{
				ClientEvents.SendGrowthyGetMoneyData(GoodsType.COIN, GrowthyCode.MONEY_CODE.G_BONUS_STAGE_REWARD);
				ClientEvents.SendGrowthyGetMoneyData(GoodsType.HEART, GrowthyCode.MONEY_CODE.G_BONUS_STAGE_REWARD);
			}
			else
			{
				GrowthyCode.MONEY_CODE code = ZenleTiaUtils.IsQuestIngame() ? GrowthyCode.MONEY_CODE.G_QUEST_PLAY : GrowthyCode.MONEY_CODE.G_STAGE_PLAY;

				// Total coin from five sources, e.g. 100 clear + 50 grade + 20 pet + 0 costume +
				// 30 treasure = 200, logged as one entry.
				int coin = result.clearCoin + result.clearGradeCoin + result.petCoin + result.costumeCoin + result.treasureCoin;
				ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(GoodsType.COIN), code, coin);

				string itemID;
				// Gift and arrival rewards are logged only when present with an amount above 0,
				// each as an item entry plus a money entry carrying the item ID.
				if (result.masterGift != null && result.masterGift.amount > 0)
				{
					itemID = ClientEvents.GetItemId(result.masterGift.goodsType);
					ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.LUCKYGIFTBOX_ITEM, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemID, result.masterGift.amount);
					ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(result.masterGift.goodsType), GrowthyCode.MONEY_CODE.G_LUCKYGIFTBOX_REWARD, result.masterGift.amount, true, itemID);
				}
				if (result.stageArriveReward != null && result.stageArriveReward.amount > 0)
				{
					itemID = ClientEvents.GetItemId(result.stageArriveReward.goodsType);
					ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.ARRIVAL_STAGE_REWARD, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemID, result.stageArriveReward.amount);
					ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(result.stageArriveReward.goodsType), GrowthyCode.MONEY_CODE.G_ARRIVAL_STAGE_REWARD, result.stageArriveReward.amount, true, itemID);
				}
				// Special gifts use the complete-stage codes, as do first-clear event rewards,
				// which are logged one by one without an amount check.
				if (result.specialGift != null && result.specialGift.amount > 0)
				{
					ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.COMPLETE_STAGE_REWARD, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(result.specialGift.goodsType), result.specialGift.amount);
					ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(result.specialGift.goodsType), GrowthyCode.MONEY_CODE.G_COMPLETE_STAGE_REWARD, result.specialGift.amount);
				}
				if (result.firstClearEventRewards != null)
				{
					for (int i = 0; i < result.firstClearEventRewards.Count; i++)
					{
						ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.COMPLETE_STAGE_REWARD, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(result.firstClearEventRewards[i].goodsType), result.firstClearEventRewards[i].amount);
						ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(result.firstClearEventRewards[i].goodsType), GrowthyCode.MONEY_CODE.G_COMPLETE_STAGE_REWARD, result.firstClearEventRewards[i].amount);
					}
				}
				if (result.treasurePieceResult != null)
				{
					SendGrowthyTreasureData(result.treasurePieceResult);
				}
				// The boss reward amount is logged under the stage or quest code chosen above; the
				// boss piece is logged like a stage piece.
				if (result.bossStageReward != null)
				{
					if (result.bossStageReward.rewardAmount > 0)
					{
						ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(result.bossStageReward.reward), code, result.bossStageReward.rewardAmount);
					}
					if (result.bossStageReward.bossTreasurePieceResult != null)
					{
						SendGrowthyTreasureData(result.bossStageReward.bossTreasurePieceResult);
					}
				}
			}
		}

		private void SendGrowthyTreasureData(TreasurePieceResult treasure)
		{
			// MAGIC_STAGE and MAGIC_MATCH map to the magic category, and REWARD and EXPLORE to the
			// reward category; any other type stays NONE.
			GrowthyCode.ITEM_CATEGORY category = GrowthyCode.ITEM_CATEGORY.NONE;
			switch (treasure.type)
			{
				case TreasureStageType.MAGIC_STAGE:
				case TreasureStageType.MAGIC_MATCH:
					category = GrowthyCode.ITEM_CATEGORY.TREASURE_MAGIC;
					break;
				case TreasureStageType.REWARD:
				case TreasureStageType.EXPLORE:
					category = GrowthyCode.ITEM_CATEGORY.TREASURE_REWARD;
					break;
			}
			// One piece is logged for every treasure result; a level upgrade or opened box adds a
			// treasure entry.
			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.GET_TREASURE_PIECE, category, ClientEvents.GetTreasureId(treasure.treasureId), 1);
			if (treasure.levelUpgrade || treasure.openTreasureBox)
			{
				ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.GET_TREASURE, category, ClientEvents.GetTreasureId(treasure.treasureId), 1);
				
				string id = string.Empty;
				int amount = 1;
				// Only REWARD treasures log what the box gave: a pet when rewardPet is above -1,
				// otherwise goods with their amount and a money entry. With neither, the second
				// entry uses an empty id, amount 1 and the reward category.
				if (treasure.type == TreasureStageType.REWARD)
				{
					if (treasure.rewardPet > -1)
					{
						category = GrowthyCode.ITEM_CATEGORY.PET;
						id = ClientEvents.GetPetId(treasure.rewardPet);
					}
					else if (treasure.rewardGood != null && treasure.rewardGood.goodsType != GoodsType.NONE)
					{
						category = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
						id = ClientEvents.GetItemId(treasure.rewardGood.goodsType);
						amount = treasure.rewardGood.amount;

						ClientEvents.MoneyLogFullyManual(ClientEvents.GetMoneyTag(treasure.rewardGood.goodsType), GrowthyCode.MONEY_CODE.G_LEVEL_UP_TREASURE, amount, true, id);
					}
					ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.GET_TREASURE, category, id, amount);
				}
			}
		}
	}
}
