/*
 * Runs the world map scene. It builds stage and world lookups from a JSON asset and shows the map
 * through three pooled frames, each 1280 units tall, which are given other worlds as the panel
 * scrolls. Start sets up the frames and the scroll position, then asks for friend ids; the reply
 * calls the world API and starts ShowWorldInfo, which polls isInitWorldApi, a flag only the API
 * success callback sets. Most server data is copied into SharedData, where the popup chain, the
 * gate animations and the bear walk read it. When data is in, popups are chained in a fixed order,
 * or, if none apply, a gate unlock or bear walk runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Menu;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using Facebook.Unity;
using UnityEngine;

namespace Zenletia.World
{
	using Notice = Zenletia.Model.Notice;
	/// <summary>
	/// Scene singleton: other code reaches it through instance, which Awake sets and OnDestroy
	/// clears.
	/// </summary>
	public class WorldInitializer : MonoBehaviour
	{
		[HideInInspector]
		public static WorldInitializer instance;
		
		public GameObject worldPanel;
		public GameObject worldGrid;
		public GameObject bear;
		public GameObject noticePop;
		/// <summary>
		/// Filled from the world API response; stays null until CallWorldApi succeeds.
		/// </summary>
		public Dictionary<string, List<Goods>> gateOpenRewardMap;
		
		public WorldmapObjectManager worldmapObjectManager;
		
		/// <summary>
		/// Every world segment from the WorldMapNew asset, in asset order; GoWorld searches it by
		/// world num and orderInSameWorld.
		/// </summary>
		[HideInInspector]
		public List<WorldInfo> worldInfos;
		
		private List<LimitedSale> limitedSales;
		
		/// <summary>
		/// The three pooled frames; after ResetWorldItemPanel they are in WorldItem.Order order
		/// with panel depths 2, 3 and 4.
		/// </summary>
		private BetterList<WorldItem> worlds = new BetterList<WorldItem>();
		
		/// <summary>
		/// Maps each stage number to the segment holding it; a stage listed in two segments makes
		/// Start throw on Add.
		/// </summary>
		private Dictionary<int, WorldInfo> worldInfoDicByStageNum = new Dictionary<int, WorldInfo>();
		/// <summary>
		/// FindNextWorldInfo and FindPrevWorldInfo step this by plus or minus one, so orders must
		/// be contiguous from the first world to the last or the indexer throws.
		/// </summary>
		private Dictionary<int, WorldInfo> worldInfoDicByPositionOrder = new Dictionary<int, WorldInfo>();
		
		[HideInInspector]
		public Dictionary<int, StageSpecialGift> stageSpecialGiftDic = new Dictionary<int, StageSpecialGift>();
		
		/// <summary>
		/// First entry of the API's masterLocations; stays 0 when that list is null or empty.
		/// </summary>
		[HideInInspector]
		public int masterGiftStageNum;
		/// <summary>
		/// Stage of the first arrival reward; MoveBearNextStage hides the NPC at this stage's gate.
		/// </summary>
		[HideInInspector]
		public int npcStageNum;
		
		/// <summary>
		/// Clear grade per stage, keyed from 1 in the order of result.clearGrades.
		/// </summary>
		[HideInInspector]
		public Dictionary<int, int> stageClearGradeDic = new Dictionary<int, int>();
		
		/// <summary>
		/// Friends grouped under stage numbers as string keys; replaced by the API map only when
		/// that map is not null.
		/// </summary>
		[HideInInspector]
		public Dictionary<string, List<GameFriend>> friendsLocationDic = new Dictionary<string, List<GameFriend>>();
		
		[HideInInspector]
		public List<WorldClearRewardInfo> worldClearRewardInfos = new List<WorldClearRewardInfo>();
		
		/// <summary>
		/// Set only by the API success callback; ShowWorldInfo waits on it.
		/// </summary>
		private bool isInitWorldApi;
		/// <summary>
		/// Highest stage number found in the map asset; also copied to SharedData.
		/// </summary>
		private int lastStageNum;
		
		/// <summary>
		/// The same height appears as a literal 1280 in InitWorldInfo, MoveMyStage and MoveWorld.
		/// </summary>
		private int frameHeight = 1280;
		/// <summary>
		/// Half the total frame height: 1280 × 3 × 0.5 = 1920. A frame farther than this from the
		/// view center is moved by twice this, 3840, to the other end.
		/// </summary>
		private float extents;
		/// <summary>
		/// Panel corners, rewritten into worldGrid local space on each scroll.
		/// </summary>
		private Vector3[] corners;
		private Vector3 center;
		private UIScrollView scrollView;
		private UIPanel panel;
		
		private int activeWorldInfoPositionOrder;
		private float activeStagePositionY;
		
		/// <summary>
		/// Throws NullReferenceException when no WorldInitializer is alive, since OnDestroy clears
		/// instance.
		/// </summary>
		public static Dictionary<int, int> GetStageClearGradeDic()
		{
			return instance.stageClearGradeDic;
		}
		
		private void Awake()
		{
			AirArmorManager.instance.Check();
			// Holds the fade and blocks touch while the scene sets up; touch returns through the
			// EnableTouchScreen calls after popups or animations.
			SceneManager.instance.SetFadeModeToWait();
			SceneManager.instance.DisableTouchScreen();
			
			ZenleTiaUtils.LoadMenu(SceneManager.instance.gameObject);
			instance = this;
		}
		
		private void OnEnable()
		{
			// Reset then runs whenever the pool collects objects, sending the three frames back.
			GameObjectPool.instance.RegisterCollectObjectAction(Reset);
		}
		
		private void Reset()
		{
			// Copied first because Release empties worlds, which the loop could then no longer
			// read.
			List<WorldItem> worldItems = new List<WorldItem>(worlds.ToArray());
			
			worlds.Release();
			
			foreach(WorldItem worldItem in worldItems)
			{
				worldItem.Reset();
				
				GameObjectPool.instance.DestroyPoolObject(worldItem.gameObject);
			}
			
			worldItems.Clear();
		}
		
		public void OnDestroy()
		{
			instance = null;
		}
		
		/// <summary>
		/// Hooked to the panel's onClipMove in ShowWorldInfo, so frames start recycling only once
		/// the API data is in.
		/// </summary>
		public void OnMove(UIPanel panel)
		{
			ItemReposition();
		}
		
		private void ItemReposition()
		{
			// NGUI worldCorners are world space, ordered bottom-left, top-left, top-right,
			// bottom-right; moving them into the grid's space lets them compare with the frames'
			// localPosition.
			corners = panel.worldCorners;
			
			for(int i=0; i < 4; i++)
			{
				corners[i] = worldGrid.transform.InverseTransformPoint(corners[i]);
			}
			
			// Midpoint of bottom-left and top-right is the view center.
			center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			
			for(int i=0; i < worlds.size; i++)
			{
				Vector3 pos = worlds[i].gameObject.transform.localPosition;
				// Positive when the frame lies above the center.
				float distance = pos.y - center.y;
				
				// A frame more than 1920 below center jumps 3840 up and takes the world after the
				// top frame's. E.g. center y 0, frame at -2000: -2000 < -1920, so it moves to
				// 1840. Skipped once the top frame shows the last world.
				if (distance < -extents && !worlds[0].worldInfo.IsLastWorld())
				{
					worlds[i].gameObject.transform.localPosition += new Vector3(0, extents * 2, 0);
					WorldInfo worldInfo = FindNextWorldInfo(worlds[0].worldInfo);
					worlds[i].UpdateInfo(worldInfo, false, true, true);
					// Resorts with WorldItem.Order and resets depths after every move, before the
					// loop reads the next index.
					ResetWorldItemPanel();
				}
				else if (distance > extents && !worlds[worlds.size - 1].worldInfo.IsFirstWorld())
				{
					// Mirror case: a frame more than 1920 above center drops 3840 and takes the
					// world before the bottom frame's, unless that is already the first world.
					worlds[i].gameObject.transform.localPosition -= new Vector3(0, extents * 2, 0);
					WorldInfo worldInfo = FindPrevWorldInfo(worlds[worlds.size - 1].worldInfo);
					worlds[i].UpdateInfo(worldInfo, false, true, true);
					ResetWorldItemPanel();
				}
			}
		}
		
		private void ResetWorldItemPanel()
		{
			worlds.Sort(WorldItem.Order);
			
			for(int i=0; i<worlds.size; i++)
			{
				// Depth is index + 2, the same scheme Start uses.
				worlds[i].GetComponent<UIPanel>().depth = i + 2;
			}
		}

		private IEnumerator Start()
		{
			ZenleTiaUtils.ResetIngameMode();
			ZenleTiaUtils.ResetIngameInfo();
			SharedData.instance.beforeWorldSceneName = "World";
			
			ItemManager.SetItemAssetInfo();
			
			// Parses the map JSON, indexes segments by positionOrder and by each of their stage
			// numbers, and records the highest stage number.
			TextAsset worldMapTextAsset = AssetBundleManager.instance.LoadFrom<TextAsset>("data", "WorldMapNew", true);
			worldInfos = LitJson.JsonMapper.ToObject<List<WorldInfo>>(worldMapTextAsset.text);
			foreach (WorldInfo worldInfo in worldInfos)
			{
				worldInfoDicByPositionOrder.Add(worldInfo.positionOrder, worldInfo);
                foreach (Stage stage in worldInfo.stages)
				{
					worldInfoDicByStageNum.Add(stage.num, worldInfo);
					
					if (lastStageNum < stage.num)
					{
						lastStageNum = stage.num;
					}
				}
			}
			SharedData.instance.lastStageNum = lastStageNum;
			
			// Stacks the three frames downward at y 0, -1280 and -2560 with depths 2, 3 and 4.
			for(int i=0; i<3; i++)
			{
				GameObject go = GameObjectPool.instance.CreatePoolObject("world", "World", worldGrid.transform, true);
				
				go.transform.localPosition = new Vector3(0, -frameHeight * i);
				go.transform.localScale = Vector3.one;
				go.GetComponent<UIPanel>().depth = (i + 2);
				
				worlds.Add(go.GetComponent<WorldItem>());
			}
			
			extents = frameHeight * worlds.size * 0.5f;
			panel = worldPanel.GetComponent<UIPanel>();
			scrollView = worldPanel.GetComponent<UIScrollView>();
			
			// Runs after the frames and scroll view are set, since it fills the frames and scrolls
			// to the current stage.
			InitWorldInfo();
			
			yield return null;
			
			// The success flag is not read: the API gets whatever id string came back, possibly
			// empty, and ShowWorldInfo starts at once and waits for the API callback.
			SNS.instance.snsFriend.RequestFriendUserIds((bool success, string friendUserIds) =>
			{
				CallWorldApi(friendUserIds);
				StartCoroutine(ShowWorldInfo());
			});
		}
		
		private void GetIapProductInfo()
		{
			IAP.instance.RequestProductList(null);
		}
		
		private void InitWorldInfo()
		{
			int mostPlayStageNum = LocalInfo.instance.User.activeStage;
			int stageNum = SharedData.instance.stage;
			
			WorldInfo currentWorldInfo;
			
			// Stages above BONUS_STAGE_NUM up to 40000 are not opened on the map: it opens at
			// stageBackup when that is a normal stage below QUEST_STAGE_NUM, otherwise at the
			// user's activeStage.
			if (stageNum > Constant.BONUS_STAGE_NUM && stageNum <= 40000 && !SharedData.instance.isOpenNextStage)
			{
				if (SharedData.instance.stageBackup < Constant.QUEST_STAGE_NUM)
				{
					// 30000 ~ 40000 스테이지는 일반 모드로 변경함.
					stageNum = SharedData.instance.stageBackup;
				}
				else
				{
					stageNum = mostPlayStageNum;
				}
				
				currentWorldInfo = FindWorldInfo(stageNum);
			}
			else if (stageNum > 0 && stageNum < Constant.QUEST_STAGE_NUM && !SharedData.instance.isOpenNextStage)
			{
				// A normal stage from the last play is shown as it is.
				currentWorldInfo = FindWorldInfo(stageNum);
			}
			else
			{
				// Anything else, including 0, a quest stage or a pending isOpenNextStage, falls
				// back to activeStage.
				currentWorldInfo = FindWorldInfo(mostPlayStageNum);
			}

			WorldInfo nextWorldInfo = null;
			WorldInfo prevWorldInfo = null;
			
			// Frames hold worlds top to bottom in falling positionOrder. The first world goes in
			// the bottom frame with the next two above it, so no frame is left without a world.
			if (currentWorldInfo.IsFirstWorld())
			{
				worlds[2].Init(currentWorldInfo, true);
				nextWorldInfo = currentWorldInfo;
				
				for(int i=1; i>=0; i--)
				{
					nextWorldInfo = FindNextWorldInfo(nextWorldInfo);
					
					worlds[i].Init(nextWorldInfo, false);
				}
			}
			else if (currentWorldInfo.IsLastWorld())
			{
				// The last world goes in the top frame, with the two before it below.
				worlds[0].Init(currentWorldInfo, true);
				prevWorldInfo = currentWorldInfo;
				
				for(int i=1; i<worlds.size; i++)
				{
					prevWorldInfo = FindPrevWorldInfo(prevWorldInfo);
					
					worlds[i].Init(prevWorldInfo, false);
				}
			}
			else
			{
				// Middle case: next world on top, current in the middle, previous below. The next
				// world's flag is true when the stage is among the segment's first three (or not
				// found, index -1); the previous world's when among the last three, e.g. 10
				// stages, index 8: 8 + 3 >= 10.
				int loadExtraWorldItem = 3;
				int checkStageNum = stageNum > 0 ? stageNum : mostPlayStageNum;
				int index = currentWorldInfo.stages.FindIndex(delegate(Stage s) {
					return s.num == checkStageNum;
				});

				worlds[0].Init(FindNextWorldInfo(currentWorldInfo), index < loadExtraWorldItem);
				worlds[1].Init(currentWorldInfo, true);
				worlds[2].Init(FindPrevWorldInfo(currentWorldInfo), index + loadExtraWorldItem >= currentWorldInfo.stages.Count);
			}
			
			// Background offset from the top frame's order: with positionOrder 5, moveYPos = 4 ×
			// 1280 - 2560 = 2560, so the background sits at y -2560.
			float moveYPos = (worlds[0].worldInfo.positionOrder - 1) * 1280 - 1280 * 2;
			Vector3 moveBackgroundPosition = worldmapObjectManager.transform.localPosition;
			moveBackgroundPosition.y = -moveYPos;
			worldmapObjectManager.transform.localPosition = moveBackgroundPosition;

            // Offset to the current segment: 0 when it is the top frame, -1280 one frame down,
            // -2560 two down; the stage's y inside the segment is added unless it is stage 1.
            float moveWorldPositionY = (worlds[0].worldInfo.positionOrder - currentWorldInfo.positionOrder) * -1280;
			Stage effectiveStage;
			
			// Same test as above on the possibly rewritten stageNum, so a bonus stage mapped to
			// stageBackup centers on that backup stage.
			if (stageNum > 0 && stageNum < Constant.QUEST_STAGE_NUM && !SharedData.instance.isOpenNextStage)
			{
				effectiveStage = currentWorldInfo.GetStage(stageNum);
			}
			else
			{
				effectiveStage = currentWorldInfo.GetStage(mostPlayStageNum);
			}

			if (effectiveStage.num != 1)
			{
				moveWorldPositionY += effectiveStage.position.y;
			}

			// E.g. middle frame and a stage at y 400: -1280 + 400 = -880, so the view scrolls by
			// 880.
			scrollView.MoveRelative(new Vector3(0, -moveWorldPositionY, 0));
			
			activeWorldInfoPositionOrder = worlds[0].worldInfo.positionOrder;
			
			SceneManager.instance.SetFadeModeToIn();
			
			worlds.Sort(WorldItem.Order);
			
			StartCoroutine(LoadWorldAssets());
		}
		
		private IEnumerator LoadWorldAssets()
		{
			yield return new WaitForEndOfFrame();
		}
		
		private void CallWorldApi(string friendUserIds)
		{
			// 최초 로그인 수행이 될 시점에 갖고 있는 코인 및 다이아, 하트를 기억해둠
			ClientEvents.SaveMoneyDataBeforeAction();
			
			// The form carries the local pet, costume and spirit hashes and the userMiniList
			// count, 0 when that list is null; friend ids go in only when non-empty.
			Hashtable form = new Hashtable();
			form.Add("petHash", PetInspector.instance.petHash);
			form.Add("costumeHash", CostumeInspector.instance.costumeHash);
			form.Add("spiritHash", SingletonGameobject<SpiritManager>.instance.spiritHash);
			form.Add("userMiniCount", SharedData.instance.userMiniList != null ? SharedData.instance.userMiniList.Count : 0);
			
			if (!string.IsNullOrEmpty(friendUserIds))
				form.Add("friendMids", friendUserIds);
			
			ApiRequest.World(form).Call((result) =>
			{
				// Reserved coin starts from zero for this response; it is applied once and cleared
				// again at the end.
				ZenleTiaUtils.ResetReservedCoin();
				
				SharedData.instance.masterHeartGift = result.masterHeartGift;
				SharedData.instance.masterHeartPassGift = result.masterHeartPassGift;
				SharedData.instance.hurdleItemProduct = result.hurdleItemProduct;
				
				SharedData.instance.episodeInfo = new EpisodeINFO();
				if (SharedData.instance.episodeInfo != null)
				{
					SharedData.instance.episodeInfo.normalEpisode = result.normalEpisode;
					SharedData.instance.episodeInfo.isEpisodeComplete = result.isEpisodeComplete;
					SharedData.instance.episodeInfo.specialEpisode = result.specialEpisode;
					SharedData.instance.episodeInfo.isSpecialEpisodeComplete = result.isSpecialEpisodeComplete;
					SharedData.instance.episodeInfo.isSpecialEpisodeReward = result.isSpecialEpisodeReward;
					SharedData.instance.episodeInfo.nextNormalEpisodeStage = result.nextNormalEpisodeStage;
				}
				
				User user = LocalInfo.instance.User;

				// The master heart gift takes one heart off the local total; if hearts are then
				// below max and no regeneration timer runs, an 1800-second timer starts.
				if (SharedData.instance.masterHeartGift)
				{
					user.totalHeart--;
					
					if (!ZenleTiaUtils.IsHeartMax() && user.heartGenRemainSeconds <= 0)
					{
						user.heartGenRemainSeconds = 1800;
					}
				}
				
				// Pending rewards (master gift, stage arrival reward, consecutive-login reward,
				// attendance event reward) have their amounts taken off the local coin, diamond or
				// heart totals; the same reward data later drives the popups and the bear arrival.
				// Other goods types change nothing.
				if (SharedData.instance.masterGift != null && SharedData.instance.masterGift.goodsType != GoodsType.NONE)
				{
					switch (SharedData.instance.masterGift.goodsType)
					{
						case GoodsType.DIAMOND:
							user.totalDiamond -= SharedData.instance.masterGift.amount;
							break;
						case GoodsType.COIN:
							user.totalCoin -= SharedData.instance.masterGift.amount;
							break;
						case GoodsType.HEART:
							user.totalHeart -= SharedData.instance.masterGift.amount;
							break;
					}
				}
				
				if (SharedData.instance.stageArriveReward != null && SharedData.instance.stageArriveReward.goodsType != GoodsType.NONE)
				{
					switch (SharedData.instance.stageArriveReward.goodsType)
					{
						case GoodsType.DIAMOND:
							user.totalDiamond -= SharedData.instance.stageArriveReward.amount;
							break;
						case GoodsType.COIN:
							user.totalCoin -= SharedData.instance.stageArriveReward.amount;
							break;
						case GoodsType.HEART:
							user.totalHeart -= SharedData.instance.stageArriveReward.amount;
							break;
					}
				}

				// Each nullable block below overwrites its SharedData field, null included, so
				// nothing from an earlier response is kept.
				if (result.lastWeekStarRankings != null)
				{
					SharedData.instance.lastWeekStarRankgs = result.lastWeekStarRankings;
				}
				else
				{
					SharedData.instance.lastWeekStarRankgs = null;
				}

				// A ranking reward other than NONE becomes a STAR_RANKING random box, which
				// ProcessWorldPopupLayer queues after the star ranking popup.
				if (result.rankingCheckReward != null && result.rankingCheckReward.goodsType != GoodsType.NONE)
				{
					SharedData.instance.randomBoxType = BOX_TYPE.STAR_RANKING;
					SharedData.instance.randomBoxReward = result.rankingCheckReward;
				}

				if (result.lastMatchTopRankings != null)
				{
					SharedData.instance.lastMatchTopRankings = result.lastMatchTopRankings;
				}
				else
				{
					SharedData.instance.lastMatchTopRankings = null;
				}

				if (result.lastMatchRanking != null)
				{
					SharedData.instance.lastMatchRanking = result.lastMatchRanking;
				}
				else
				{
					SharedData.instance.lastMatchRanking = null;
				}

				if (result.lastMatchTeamTopRankings != null)
				{
					SharedData.instance.lastMatchTeamTopRankings = result.lastMatchTeamTopRankings;
				}
				else
				{
					SharedData.instance.lastMatchTeamTopRankings = null;
				}

				if (result.lastMatchTeamRanking != null)
				{
					SharedData.instance.lastMatchTeamRanking = result.lastMatchTeamRanking;
				}
				else
				{
					SharedData.instance.lastMatchTeamRanking = null;
				}

				if (result.continuousLoginReward != null)
				{
					SharedData.instance.continuousLoginReward = result.continuousLoginReward;
				}
				else
				{
					SharedData.instance.continuousLoginReward = null;
				}

				if (result.cumulativeLoginReward != null)
				{
					SharedData.instance.cumulativeLoginReward = result.cumulativeLoginReward;
				}
				else
				{
					SharedData.instance.cumulativeLoginReward = null;
				}

				if (result.newUserCumulativeLoginReward != null)
				{
					SharedData.instance.newUserCumulativeLoginReward = result.newUserCumulativeLoginReward;

					// Picks today's newbie reward by the login-day count as a string key; the
					// indexer throws if that day is missing. Its goods are added as reserved coin.
					NewUserAttendRewardItem rewardForTopLayers = SharedData.instance.newUserCumulativeLoginReward[result.user.newUserLoginDays.ToString()];
					if (rewardForTopLayers.goods != null)
					{
						ZenleTiaUtils.ReservedCoin(rewardForTopLayers.goods.goodsType, rewardForTopLayers.goods.amount);
					}
				}
				
				if (result.comebackRequest != null)
				{
					SharedData.instance.comebackRequest = result.comebackRequest;
				}
				else
				{
					SharedData.instance.comebackRequest = null;
				}
				
				if (result.lineStickerEvent != null)
				{
					SharedData.instance.lineStickerEvent = result.lineStickerEvent;
				}
				else
				{
					SharedData.instance.lineStickerEvent = null;
				}
				
				SharedData.instance.userComebackInfo = result.userComebackInfo;
				
				// Looks up the consecutive-login reward from the map stored just above.
				AttendRewardItem rewardForContinualLogin = GetContinualLoginRewardItem();
				if (rewardForContinualLogin != null)
				{
					switch (rewardForContinualLogin.goodsType)
					{
						case GoodsType.COIN:
							user.totalCoin -= rewardForContinualLogin.amount;
							break;
						case GoodsType.DIAMOND:
							user.totalDiamond -= rewardForContinualLogin.amount;
							break;
						case GoodsType.HEART:
							user.totalHeart -= rewardForContinualLogin.amount;
							break;
					}
				}

				if (result.clearGrades != null)
				{
					// Grades are stored by stage number, so result.clearGrades[0] belongs to stage
					// 1.
					for (int i = 1; i <= result.clearGrades.Count; i++)
					{
						stageClearGradeDic.Add(i, result.clearGrades[i - 1]);
					}
				}

				if (result.friendsLocations != null)
				{
					friendsLocationDic = result.friendsLocations;
				}
				
				Dictionary<string, int> friendActiveStageNumDic = new Dictionary<string, int>();
				// Inverts the per-stage friend lists into friend mid to stage number. Keys must
				// parse as integers, and Add throws if one mid appears under two stages.
				if (result.friendsLocations != null && result.friendsLocations.Count > 0)
				{
					foreach (KeyValuePair<string, List<GameFriend>> friendsLocation in result.friendsLocations)
					{
						for (int i=0; i<friendsLocation.Value.Count; i++)
						{
							friendActiveStageNumDic.Add(friendsLocation.Value[i].mid, int.Parse(friendsLocation.Key));
						}
					}
				}
				SharedData.instance.friendActiveStageNumDic = friendActiveStageNumDic;

				// Gifts keyed by stage number; the same dictionary object is then shared with
				// SharedData.
				foreach (StageSpecialGift stageSpecialGift in result.stageSpecialGifts)
				{
					stageSpecialGiftDic.Add(stageSpecialGift.stageNum, stageSpecialGift);
				}
				
				SharedData.instance.stageSpecialGiftDic = stageSpecialGiftDic;

				if (result.masterLocations != null && result.masterLocations.Count > 0)
				{
					// Only the first entry of each list is kept.
					masterGiftStageNum = result.masterLocations[0];
				}

				if (result.stageArriveRewards != null && result.stageArriveRewards.Count > 0)
				{
					npcStageNum = result.stageArriveRewards[0].stageNum;
				}
				
				SharedData.instance.bossStages = result.bossStages;
				
				gateOpenRewardMap = result.gateOpenRewardMap;
				
				SharedData.instance.rewardExistWorlds = result.rewardExistWorlds;

				SharedData.instance.friendsMids = result.friendsMids;

				SharedData.instance.currentMillis = result.currentMillis;

				SharedData.instance.banUserInfo = result.banUserInfo;

				SharedData.instance.limitedSales = result.limitedSales;
				SharedData.instance.specialSales = result.specialSales;

				SharedData.instance.treasureEvent = result.treasureEvent;
				SharedData.instance.plus3SecEvent = result.plus3SecEvent;
				SharedData.instance.medalPointEvent = result.medalPointEvent;
				SharedData.instance.medalPointNew = result.medalPointNew;
				SharedData.instance.autoHintEvent = result.autoHintEvent;
				SharedData.instance.ontimeEvent = result.ontimeEvent;
				SharedData.instance.ontimeEvent2 = result.ontimeEvent2;
				SharedData.instance.ontimeEvent4 = result.ontimeEvent4;
				SharedData.instance.ontimeEvent4Reward = result.ontimeEvent4Reward;
				SharedData.instance.dormantEvent = result.dormantEvent;
				SharedData.instance.luckyBagEvent = result.luckyBagEvent;
				SharedData.instance.heartFreeEvent = result.heartFreeEvent;
				SharedData.instance.firstClearRewardHeartEvent = result.firstClearRewardHeartEvent;
				SharedData.instance.levelItemDisplay = result.levelItemDisplay;
				SharedData.instance.missionRankingEvent = result.missionRankingEvent;
				SharedData.instance.missionRankingNewAchieved = result.missionRankingNewAchieved;
				SharedData.instance.missionRankingRankReward = result.missionRankingRankReward;

				// Empty string when there is no quest world.
				SharedData.instance.questWorldMapId = (result.questWorld != null) ? result.questWorld.questMapId : string.Empty;
				
				SharedData.instance.gateOpenEvent = result.gateOpenEvent;
				
				SharedData.instance.petProbabilityUpEvent = result.petProbabilityUpEvent;
				SharedData.instance.petProbabilityUpList = result.petProbabilityUpList;
				
				SharedData.instance.premiumEvent = result.premiumEvent;
				
				SharedData.instance.costumeProbabilityUpEvent = result.costumeProbabilityUpEvent;
				
				SharedData.instance.grandPrix = result.grandPrix;
                SharedData.instance.userGrandPrixRankReward = result.userGrandPrixRankReward;
				// Counted as joined whenever the response has a userGrandPrix entry.
				SharedData.instance.isGrandPrixJoined = result.userGrandPrix != null;
				
				SharedData.instance.monthPackageSale = result.monthPackageSale;
				SharedData.instance.blockCollectionEvent = result.blockCollectionEvent;
				
				SharedData.instance.stageClearProduct = result.stageClearProduct;
				SharedData.instance.specialDiamondDiscountProduct = result.specialDiamondDiscountProduct;
				
				SharedData.instance.checkAttendanceEvent = result.checkAttendanceEvent;
				SharedData.instance.checkAttendanceEventRewardList = result.checkAttendanceEventRewardList;
				SharedData.instance.checkAttendanceEventReward = result.checkAttendanceEventReward;
				// Only the first goods entry of the attendance reward is taken off the totals.
				if (SharedData.instance.checkAttendanceEventReward != null && SharedData.instance.checkAttendanceEventReward.goodsList != null && SharedData.instance.checkAttendanceEventReward.goodsList.Count > 0)
				{
					if (SharedData.instance.checkAttendanceEventReward.goodsList[0].goodsType == GoodsType.DIAMOND)
					{
						user.totalDiamond -= SharedData.instance.checkAttendanceEventReward.goodsList[0].amount;
					}
					else if (SharedData.instance.checkAttendanceEventReward.goodsList[0].goodsType == GoodsType.COIN)
					{
						user.totalCoin -= SharedData.instance.checkAttendanceEventReward.goodsList[0].amount;
					}
					else if (SharedData.instance.checkAttendanceEventReward.goodsList[0].goodsType == GoodsType.HEART)
					{
						user.totalHeart -= SharedData.instance.checkAttendanceEventReward.goodsList[0].amount;
					}
				}
				
				// 패키지 샵 광고 태그 여부 업데이트
				SharedData.instance.isShopPackageTag = result.isShopPackageTag;
				
				// 샵 광고 태그 여부 업데이트
				SharedData.instance.isShopNewTag = result.isShopNewTag;
				
				// 마법석 이벤트 체크
				SingletonGameobject<SpiritManager>.instance.isFirstSpiritEvent = result.isFirstSpiritEvent;
				SingletonGameobject<SpiritManager>.instance.isExistSpiritPresent = result.isExistSpiritPresent;
				// 유저 마법석 정보 갱신
				SingletonGameobject<SpiritManager>.instance.SetUserActiveSpirit(result.userActiveSpirit);
				SingletonGameobject<SpiritManager>.instance.SetUserActiveSpiritBackground(result.userActiveSpiritBackground);
				
				// 월드 클리어 보상
				worldClearRewardInfos.Clear();
				// Refilled from each response; stays empty when the response has none.
				if (result.worldClearRewardInfos != null)
				{
					worldClearRewardInfos.AddRange(result.worldClearRewardInfos);
				}
				
				MenuManager.instance.SetMenu(result);
				if (result.worldPromotionInfos != null)
				{
					MenuManager.instance.UpdatePromotionInfo(result.worldPromotionInfos);
				}
				
				SharedData.instance.matchModeType = result.matchMode;
				
				// Reserved coin is applied for this one coin refresh, then cleared.
				ZenleTiaUtils.SetReservedCoin();
				CoinManager.instance.UpdateCoins();
				ZenleTiaUtils.ResetReservedCoin();
				
				// ShowWorldInfo reads this on a later frame, so fields set after it in this
				// callback are ready too.
				isInitWorldApi = true;
				
				SharedData.instance.conditionalPackageProduct = result.conditionalPackageProduct;
			},
			(apiErrorType) =>
			{
				// On failure the player goes back to Intro with its animation skipped;
				// isInitWorldApi stays false, so ShowWorldInfo keeps waiting until the scene
				// unloads.
				Zenletia.Support.Logger.Debug("##### WorldInit Api Error : " + apiErrorType);
				
				SharedData.instance.skipIntroAnimation = true;
				SceneManager.instance.GoToScene("Intro", null);
			}, null);
		}
		
		private IEnumerator ShowWorldInfo()
		{
			while (!isInitWorldApi)
			{
				// Polls every 0.01 s.
				yield return new WaitForSeconds(0.01f);
			}
			
			for(int i=0; i<worlds.size; i++)
			{
				// Refreshes each frame with the world it holds; the last argument is true only for
				// the top frame.
				worlds[i].UpdateInfo(worlds[i].worldInfo, true, false, i == 0);
			}

			ProcessWorldPopupLayer();
			
			SoundManager.instance.PlayBGM("bgm_world");
			
			worldPanel.GetComponent<UIPanel>().onClipMove = OnMove;

			// The treasure book the Loading scene's worn treasures read (fetched once, after a delay).
			LoadData.instance.UpdateTreasureBook();
			
			// Entry tracking and an interstitial ad run once, guarded by WorldEntry_ONOFF, and
			// only on Android.
			if (!Appsflyer_Manager.instance.WorldEntry_ONOFF)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					Debug.Log("Entry 들어오기");
					Appsflyer_Manager.instance.Tracking_Entry_World(CFaceBook_Manager.instance.m_UserId);
				}

				if (Application.platform == RuntimePlatform.Android)
				{
					ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
				}
				Appsflyer_Manager.instance.WorldEntry_ONOFF = true;
			}

		}
		
		private void ProcessWorldPopupLayer()
		{
			// Popups are shown in the order added: the first opens and the rest are handed to it.
			List<WorldPopupType> worldPopupTypes = new List<WorldPopupType>();
			
			// 밴 체크가 가장 먼저 실행되어야 한다
			if (SharedData.instance.banUserInfo != null)
			{
				worldPopupTypes.Add(WorldPopupType.BANNED_USER);
			}
			
			User user = LocalInfo.instance.User;
			
			if (SharedData.instance.fullNotice != null && SharedData.instance.fullNotice.Count > 0)
			{
				// One FULL_NOTICE is queued if at least one full notice has not been dismissed.
				for (int i = 0; i < SharedData.instance.fullNotice.Count; i++)
				{
					if (!ZenleTiaUtils.GetDontShowNotice(Notice.NoticeType.FULL_SCREEN, SharedData.instance.fullNotice[i].contentTextureName))
					{
						worldPopupTypes.Add(WorldPopupType.FULL_NOTICE);
						break;
					}
				}
			}

			// The banner popup shows at most once while isShowedBannerNotice stays set.
			if (SharedData.instance.bannerNotice != null && SharedData.instance.bannerNotice.Count > 0 && !SharedData.instance.isShowedBannerNotice)
			{
				if (!ZenleTiaUtils.GetDontShowBannerNotice())
				{
					worldPopupTypes.Add(WorldPopupType.BANNER_NOTICE);
					SharedData.instance.isShowedBannerNotice = true;
				}
			}

			if (SharedData.instance.newUserCumulativeLoginReward != null)
			{
				worldPopupTypes.Add(WorldPopupType.NEWBIE_CUMULATIVE_LOGIN);
			}

			if (SharedData.instance.continuousLoginReward != null)
			{
				worldPopupTypes.Add(WorldPopupType.CONTINUOUS_LOGIN);
			}

			if (SharedData.instance.cumulativeLoginReward != null)
			{
				worldPopupTypes.Add(WorldPopupType.CUMULATIVE_LOGIN);
			}

			if (SharedData.instance.comebackRequest != null)
			{
				worldPopupTypes.Add(WorldPopupType.COMEBACK_REQUEST);
			}

			if (SharedData.instance.checkAttendanceEventReward != null)
			{
				worldPopupTypes.Add(WorldPopupType.LOGIN_EVENT);
			}

			// With last week's rankings and a non-NONE random box reward, both ranking and box are
			// queued; otherwise a non-guest's first login of the day queues the ranking alone.
			// Either path clears todayFirstLogin.
			if (SharedData.instance.lastWeekStarRankgs != null && SharedData.instance.randomBoxReward != null && SharedData.instance.randomBoxReward.goodsType != GoodsType.NONE)
			{
				worldPopupTypes.Add(WorldPopupType.LASTWEEK_STAR_RANKING);
				worldPopupTypes.Add(WorldPopupType.RANDOM_BOX);
				SharedData.instance.displayLastWeekStarRanking = true;
				SharedData.instance.todayFirstLogin = false;
            }
			else if (SharedData.instance.todayFirstLogin && !LocalInfo.instance.IsGuestUser)
			{
				worldPopupTypes.Add(WorldPopupType.LASTWEEK_STAR_RANKING);
				SharedData.instance.displayLastWeekStarRanking = false;
				SharedData.instance.todayFirstLogin = false;
            }

			if (SharedData.instance.lastMatchRanking != null)
			{
				// Battle ranking is queued only when it carries goods or pets.
				if ((SharedData.instance.lastMatchRanking.goodsList != null && SharedData.instance.lastMatchRanking.goodsList.Count > 0) || (SharedData.instance.lastMatchRanking.rewardPets != null && SharedData.instance.lastMatchRanking.rewardPets.Count > 0))
				{
					worldPopupTypes.Add(WorldPopupType.LASTWEEK_BATTLE_RANKING);
				}
			}

			if (SharedData.instance.lastMatchTeamRanking != null)
			{
				worldPopupTypes.Add(WorldPopupType.TEAM_BATTLE_RANKING);
			}

			if (SharedData.instance.levelItemDisplay != null && ZenleTiaUtils.IsDailyShowZenleTiaBonusPack())
			{
				worldPopupTypes.Add(WorldPopupType.ZENLETIA_BONUS_PACK);
			}

			if (SharedData.instance.masterHeartGift || SharedData.instance.masterHeartPassGift || SharedData.instance.hurdleItemProduct != null)
			{
				worldPopupTypes.Add(WorldPopupType.CHEERING_GIFT);
			}

			// Tutorial Open
			if (SharedData.instance.isRequiredTutorialOpen)
			{
				// Cleared as soon as it is queued, so the tutorial list opens once.
				SharedData.instance.isRequiredTutorialOpen = false;
				worldPopupTypes.Add(WorldPopupType.TUTORIAL_LIST);
			}

			// stage clear기반 할인상품
			if (SharedData.instance.stageClearProduct != null)
			{
				worldPopupTypes.Add(WorldPopupType.CONDITIONAL_SHOP);
			}

			// day discount
			if (SharedData.instance.specialDiamondDiscountProduct != null)
			{
				// Both products queue CONDITIONAL_SHOP, so ConditionalShopLayer can appear twice
				// in the chain.
				worldPopupTypes.Add(WorldPopupType.CONDITIONAL_SHOP);
			}

			if (SharedData.instance.rewardExistWorlds != null && SharedData.instance.rewardExistWorlds.Count > 0)
			{
				if (SharedData.instance.lastPlayedStage > 0 && SharedData.instance.lastPlayedStage < Constant.QUEST_STAGE_NUM)
				{
					WorldInfo worldInfo = FindWorldInfo(SharedData.instance.lastPlayedStage);
					// Needs enough cleared stages: 20 for world 1, else 20 + (num - 1) × 15, e.g.
					// world 3 needs 50; the last played world must also be in rewardExistWorlds.
					int reqStageClearNum = 20;
					if (worldInfo.num > 1)
					{
						reqStageClearNum = 20 + (worldInfo.num - 1) * 15;
					}
					if (user.maxClearedStage >= reqStageClearNum)
					{
						if (SharedData.instance.rewardExistWorlds.Exists(p => p == worldInfo.num))
						{
							worldPopupTypes.Add(WorldPopupType.STAR_COLLECTION_REWARD);
						}
					}
				}
			}

			// OnTimeEvent
			if (SharedData.instance.ontimeEvent != null)
			{
				// The three on-time events share OnTimeEventLayer.
				worldPopupTypes.Add(WorldPopupType.ON_TIME_EVENT);
			}
			
			// OnTimeEvent2
			if (SharedData.instance.ontimeEvent2 != null)
			{
				worldPopupTypes.Add(WorldPopupType.ON_TIME_EVENT2);
			}
			
			// OnTimeEvent4
			if (SharedData.instance.ontimeEvent4 != null)
			{
				worldPopupTypes.Add(WorldPopupType.ON_TIME_EVENT4);
			}
			
			// CostumeLoginBonus
			if (user.activeCostume != null && !string.IsNullOrEmpty(user.activeCostume.costumeId))
			{
				if (CostumeInspector.instance.costumeLoginReward != null)
				{
					worldPopupTypes.Add(WorldPopupType.COSTUME_LOGIN_BONUS);
				}
			}
			
			// MissionRanking
			if (SharedData.instance.missionRankingRankReward != null)
			{
				worldPopupTypes.Add(WorldPopupType.MISSION_RANKING_REWARD);
			}

			// GrandPrix
			if (SharedData.instance.userGrandPrixRankReward != null)
			{
				worldPopupTypes.Add(WorldPopupType.GRANDPRIX_REWARD_RESULT);
			}
			
			// 웰컴 백
			if (SharedData.instance.userComebackInfo != null && SharedData.instance.userComebackInfo.todayFirstLogin)
			{
				worldPopupTypes.Add(WorldPopupType.WELCOME_BACK);
			}
			
			// Conditioanl package shop
			if (SharedData.instance.conditionalPackageProduct != null)
			{
				worldPopupTypes.Add(WorldPopupType.CONDITIONAL_PACKAGE_SHOP_LAYER);
			}
			
			// 스페셜 에피소드
			if (SharedData.instance.episodeInfo != null && SharedData.instance.episodeInfo.specialEpisode != null)
			{
				bool showSpecialEpisodePopup = false;
				
				bool todayShow = false;
				
				// Skipped when the stored begin and end match this episode, so it shows once per
				// episode window; otherwise it shows only while now lies strictly between begin
				// and end, and that window is then stored.
				if (PlayerPrefs.HasKey("special_episode_notice_begin") && PlayerPrefs.HasKey("special_episode_notice_end"))
				{
					long prevNoticeBegin = 0;
					long prevNoticeEnd = 0;
					
					long.TryParse(PlayerPrefs.GetString("special_episode_notice_begin"), out prevNoticeBegin);
					long.TryParse(PlayerPrefs.GetString("special_episode_notice_end"), out prevNoticeEnd);
					
					todayShow = prevNoticeBegin == SharedData.instance.episodeInfo.specialEpisode.begin && prevNoticeEnd == SharedData.instance.episodeInfo.specialEpisode.end;
				}

				if (!todayShow)
				{
					DateTime begin = ZenleTiaUtils.JavaTimeStampToDateTime(SharedData.instance.episodeInfo.specialEpisode.begin);
					DateTime end = ZenleTiaUtils.JavaTimeStampToDateTime(SharedData.instance.episodeInfo.specialEpisode.end);
					DateTime now = DateTime.Now;

					double msSinceBegin = (now - begin).TotalMilliseconds;
					double msUntilEnd = (end - now).TotalMilliseconds;

					showSpecialEpisodePopup = 0 < msSinceBegin && 0 < msUntilEnd;
				}
				
				if (showSpecialEpisodePopup)
				{
					worldPopupTypes.Add(WorldPopupType.SPECIAL_EPISODE);
					
					PlayerPrefs.SetString("special_episode_notice_begin", SharedData.instance.episodeInfo.specialEpisode.begin.ToString());
					PlayerPrefs.SetString("special_episode_notice_end", SharedData.instance.episodeInfo.specialEpisode.end.ToString());
					PlayerPrefs.Save();
				}
			}
			
			// 마법석 타입 이벤트
			if (SingletonGameobject<SpiritManager>.instance.isFirstSpiritEvent)
			{
				worldPopupTypes.Add(WorldPopupType.SPIRIT_GET_EVENT_LAYER);
			}
			
			// Without a first boss clear, or when the last played stage is below maxClearedStage,
			// popups show at once. Otherwise the gate of maxClearedStage runs ShowBossBattleStage
			// with the popups as callback, and if that stage is not a key in bossStages they are
			// also shown here directly.
			if (SharedData.instance.bossStageFirstCleared == false)
			{
				ShowWorldPopupLayer(worldPopupTypes);
			}
			else
			{
				if (SharedData.instance.lastPlayedStage < user.maxClearedStage)
				{
					ShowWorldPopupLayer(worldPopupTypes);
				}
				else
				{
					StageGate stageGate = FindStageGate(user.maxClearedStage);
					bool isBossBattleStage = SharedData.instance.bossStages.ContainsKey(user.maxClearedStage.ToString());

					stageGate.ShowBossBattleStage(isBossBattleStage, () =>
					{
						ShowWorldPopupLayer(worldPopupTypes);
					});

					if (isBossBattleStage == false)
					{
						ShowWorldPopupLayer(worldPopupTypes);
					}
				}
			}
		}
		
		private void ShowWorldPopupLayer(List<WorldPopupType> worldPopupTypes)
		{
			if (worldPopupTypes.Count > 0)
			{
				List<string> layerNames = new List<string>();
				for(int i=0; i<worldPopupTypes.Count; i++)
				{
					// Types without a layer name are dropped; every type ProcessWorldPopupLayer
					// queues has one.
					string layerName = GetWorldPopupLayerName(worldPopupTypes[i]);
		
					if (!string.IsNullOrEmpty(layerName))
					{
						layerNames.Add(layerName);
					}
				}
				
				// The first name opens, hiding all other layers, and the remaining names are its
				// argument.
				string showLayerName = layerNames[0];
				layerNames.RemoveAt(0);
				
				SceneManager.instance.ShowLayer(showLayerName, SceneManager.HidePrevLayerType.ALL, new object[] { layerNames });
				SceneManager.instance.EnableTouchScreen();
			}
			else if (SharedData.instance.isOpenGate)
			{
				// With no popups, a pending gate unlock runs; otherwise the bear opening
				// animation, or plain touch enable.
				ShowLockEnable();
			}
			else
			{
				InitializeOpeningAnimation();
			}
		}
		
		private string GetWorldPopupLayerName(WorldPopupType worldPopupType)
		{
			// Stays empty for any type without a case.
			string layerName = string.Empty;
			
			switch (worldPopupType)
			{
				case WorldPopupType.BANNER_NOTICE:
					layerName = "EventNoticeBannerLayer";
					break;
					
				case WorldPopupType.FULL_NOTICE:
					layerName = "EventNoticeFullLayer";
					break;
					
				case WorldPopupType.CONTINUOUS_LOGIN:
					layerName = "ContinueAttendanceRewards_Layer";
					break;

				case WorldPopupType.CUMULATIVE_LOGIN:
					layerName = "CumulativeAttendanceRewards_Layer";
					break;
					
				case WorldPopupType.LIMITED_SHOP:
					layerName = "LimitedShopLayer";
					break;
					
				case WorldPopupType.CHEERING_GIFT:
					layerName = "CheeringGift_Layer";
					break;

				case WorldPopupType.LASTWEEK_STAR_RANKING:
					layerName = "StarRankingLayer";
					break;

				case WorldPopupType.RANDOM_BOX:
					layerName = "RandomBox_Layer";
					break;

				case WorldPopupType.SETTING:
					layerName = "SettingLayer";
					break;
				
				case WorldPopupType.STAR_COLLECTION_REWARD:
					layerName = "StarCollectionRewardLayer";
					break;

				case WorldPopupType.LASTWEEK_BATTLE_RANKING:
					layerName = "BattleRankingRewardLayer";
					break;

				case WorldPopupType.TEAM_BATTLE_RANKING:
					layerName = "BattleTeamRankingRewardLayer";
					break;

				case WorldPopupType.NEWBIE_CUMULATIVE_LOGIN:
					layerName = "NewbieAttendanceRewardsLayer";
					break;

				case WorldPopupType.COMEBACK_REQUEST:
					layerName = "ComebackRequestLayer";
					break;
					
				case WorldPopupType.BANNED_USER:
					layerName = "BannedUserPopupLayer";
					break;
					
				case WorldPopupType.COSTUME_LOGIN_BONUS:
					layerName = "CostumeLoginBonusLayer";
					break;
					
				case WorldPopupType.ON_TIME_EVENT:
					layerName = "OnTimeEventLayer";
					break;

				case WorldPopupType.ON_TIME_EVENT2:
					layerName = "OnTimeEventLayer";
					break;

				case WorldPopupType.ON_TIME_EVENT4:
					layerName = "OnTimeEventLayer";
					break;
					
				case WorldPopupType.ZENLETIA_BONUS_PACK:
					layerName = "ZenleTiaBonusPackLayer";
					break;
					
				case WorldPopupType.MISSION_RANKING_REWARD:
					layerName = "MissionRankingRewardResultLayer";
					break;

				case WorldPopupType.GRANDPRIX_REWARD_RESULT:
					layerName = "GrandPrixRewardResultLayer";
					break;

				case WorldPopupType.CONDITIONAL_SHOP:
					layerName = "ConditionalShopLayer";
					break;
				
				case WorldPopupType.LOGIN_EVENT:
					layerName = "LoginEventLayer";
					break;

				case WorldPopupType.SPECIAL_EPISODE:
					layerName = "EpisodeNoticeLayer";
					break;
					
				case WorldPopupType.WELCOME_BACK:
					layerName = "WelcomeBackLayer";
					break;
					
				case WorldPopupType.TUTORIAL_LIST:
					layerName = "TutorialListLayer";
					break;
					
				case WorldPopupType.CONDITIONAL_PACKAGE_SHOP_LAYER:
					layerName = "ConditionalPackageShopLayer";
					break;
					
				case WorldPopupType.SPIRIT_GET_EVENT_LAYER:
					layerName = "SpiritGetEventLayer";
					break;
			}
			
			return layerName;
		}

		public void GateOpen(int newActiveWorldNum)
		{
			StartCoroutine(PerformGateOpen(newActiveWorldNum));
		}

		public void ShowLockEnable()
		{
			User user = LocalInfo.instance.User;
			// FindWorldInfo throws if activeStage is not in the map.
			WorldInfo activeWorldInfo = FindWorldInfo(user.activeStage);
			
			// In the last world there is no gate to unlock, so only touch is restored.
			if (!activeWorldInfo.IsLastWorld())
			{
				StartCoroutine(PerformGateLockEnable(user.activeWorld));
			}
			else
			{
				SceneManager.instance.EnableTouchScreen();
			}
		}

		private IEnumerator PerformGateLockEnable(int newActiveWorldNum)
		{
			SceneManager.instance.DisableTouchScreen();
			
			// Frame with the active world's gate; after half a second its EnableGate runs, then
			// isOpenGate is cleared and GateOpenLayer opens with this component as argument.
			WorldItem worldItem = FindWorldItemWithGate(newActiveWorldNum);
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(worldItem.EnableGate());
			
			SharedData.instance.isOpenGate = false;
			SceneManager.instance.EnableTouchScreen();
			
			SceneManager.instance.ShowLayer("GateOpenLayer", SceneManager.HidePrevLayerType.ONE, new object[] { this });
		}

		private IEnumerator PerformGateOpen(int newActiveWorldNum)
		{
			SceneManager.instance.DisableTouchScreen();

			// The gate belongs to the world before the newly opened one, hence newActiveWorldNum -
			// 1. Frames already showing the new world lose their cloud before the gate opens.
			WorldItem openWorldItem = FindWorldItemWithGate(newActiveWorldNum - 1);
			for (int i = 0; i < worlds.size; i++)
			{
				if (worlds[i].worldInfo.num == newActiveWorldNum)
				{
					worlds[i].HideCloud();
				}
			}

			yield return StartCoroutine(openWorldItem.OpenGate());

			// Bear walks at depth 300 for 4 s with the panel following.
			MoveBearNextStage(300, 4.0f, true);
		}

		public void InitializeOpeningAnimation()
		{
			User user = LocalInfo.instance.User;
			
			// After a stage opens, the bear walks unless lastStageInWorld is set. Otherwise the
			// walk plays once on first launch at stage 1, marked by the gameStart PlayerPrefs key.
			if (SharedData.instance.isOpenNextStage && user.lastStageInWorld == false)
			{
				MoveBearNextStage(500, 2, false);
			}
			else
			{
				if (string.IsNullOrEmpty(PlayerPrefs.GetString("gameStart")) && user.activeStage == 1)
				{
					PlayerPrefs.SetString("gameStart", "gameStart");
					MoveBearNextStage(500, 3, false);
				}
				else
				{
					SceneManager.instance.EnableTouchScreen();
				}
			}
		}

		private void MoveBearNextStage(int depth, float moveTime, bool isMovePanel)
		{
			SceneManager.instance.DisableTouchScreen();
			
			// The walk goes from activeStage - 1 to activeStage; for stage 1 the start is 0, which
			// FindWorldItem reads as stage 1.
			int endStageNum = LocalInfo.instance.User.activeStage;
			int startStageNum = endStageNum - 1;

			StageGate endGate = FindStageGate(endStageNum);
			StageGate startGate = FindStageGate(startStageNum);

			// 진행중인 캐릭터 이미지 사라짐.
			if (endGate.myProfile != null)
			{
				endGate.myProfile.SetActive(false);
			}

			// 매니저 선물
			bool masterGiftReceived = (SharedData.instance.masterGift != null && SharedData.instance.masterGift.goodsType != GoodsType.NONE);
			if (masterGiftReceived)
			{
				endGate.ShowMasterGift(true, true);
			}

			// 스테이지 도착 보상
			bool stageArriveRewardReceived = (SharedData.instance.stageArriveReward != null && SharedData.instance.stageArriveReward.goodsType != GoodsType.NONE);
			GameObject nextStageNpc = null;
			if (stageArriveRewardReceived)
			{
				endGate.ShowNpc(true);
				// The NPC at npcStageNum is hidden now and handed to StageArriveLayer on arrival.
				StageGate npcGate = FindStageGate(npcStageNum);
				if (npcGate != null && npcGate.stageNpc != null)
				{
					nextStageNpc = npcGate.stageNpc;
					nextStageNpc.SetActive(false);
				}
			}

			BearMovePath bearMovePath = new BearMovePath();
			// Runs when the walk ends: restores touch, clears isOpenNextStage, syncs
			// SharedData.stage to activeStage and shows the end gate's number.
			bearMovePath.OnBearArrived = delegate()
			{
				SceneManager.instance.EnableTouchScreen();
				
				SharedData.instance.isOpenNextStage = false;
				SharedData.instance.stage = LocalInfo.instance.User.activeStage;
				endGate.ShowGateNum();

				if (endGate.stageNum == 1)
				{
					// Stage 1 gets a start arrow from the world asset bundle.
					GameObject arrowObj = NGUITools.AddChild(endGate.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("world", "WorldStartArrow", true));
					endGate.startArrow = arrowObj;
				}

				if (masterGiftReceived)
				{
					endGate.stageMaster.SetActive(false);

					// The master gift moves into a LUCKY random box reward and is cleared, so it
					// is not shown again.
					SharedData.instance.randomBoxType = BOX_TYPE.LUCKY;
					Goods goods = new Goods();
					goods.amount = SharedData.instance.masterGift.amount;
					goods.goodsType = SharedData.instance.masterGift.goodsType;
					SharedData.instance.randomBoxReward = goods;
					SharedData.instance.masterGift = null;

					// With a reward layer opening, a pending isPlayNextStage becomes
					// openNextStageInfoLayer; with no reward, the stage info opens at once below.
					if (SharedData.instance.isPlayNextStage)
					{
						SharedData.instance.isPlayNextStage = false;
						SharedData.instance.openNextStageInfoLayer = true;
					}

					SceneManager.instance.ShowLayer("RandomBox_Layer", SceneManager.HidePrevLayerType.ALL);
				}
				else if (stageArriveRewardReceived)
				{
					endGate.stageNpc.SetActive(false);

					if (SharedData.instance.isPlayNextStage)
					{
						SharedData.instance.isPlayNextStage = false;
						SharedData.instance.openNextStageInfoLayer = true;
					}

					SceneManager.instance.ShowLayer("StageArriveLayer", SceneManager.HidePrevLayerType.ALL, new object[] { nextStageNpc });
				}
				else
				{
					if (SharedData.instance.isPlayNextStage)
					{
						SharedData.instance.isPlayNextStage = false;
						SharedData.instance.OpenStageInfoLayer(STAGE_OPEN_TYPE.OPEN, SceneManager.HidePrevLayerType.ALL);
					}
				}
			};

			// The path is built in the frame holding the start stage.
			WorldItem worldItem = FindWorldItem(startStageNum);

			bearMovePath.CreateCharMove(worldItem.gameObject, startStageNum, worldItem.worldInfo, startGate, endGate, moveTime);

			StartCoroutine(BearMove(bearMovePath, depth, isMovePanel));
		}

		private IEnumerator BearMove(BearMovePath bmp, int depth, bool isMovePanel)
		{
			// Each frame the bear advances; while moving with isMovePanel, the panel scrolls by
			// the bear's vertical change the other way, e.g. bear y 100 to 130 scrolls by -30.
			// Road and bear are destroyed at END.
			Vector3 bearInitPosition = bmp.GetBearPosition();

			while (bmp.GetStaus() != BEAR_MOVE_STATUS.END)
			{
				Vector3 bearPosition = bmp.Move(depth);
				
				if (isMovePanel && bmp.GetStaus() == BEAR_MOVE_STATUS.MOVE)
				{
					worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, bearInitPosition.y - bearPosition.y, 0));
					
					bearInitPosition = bearPosition;
				}

				yield return null;
			}

			bmp.DestoryRoadAndBear();
		}

		public WorldInfo FindWorldInfo(int stageNum)
		{
			// Throws KeyNotFoundException for a stage not in the map.
			return worldInfoDicByStageNum[stageNum];
		}

		private WorldInfo FindPrevWorldInfo(WorldInfo currentWorldInfo)
		{
			// Null at the first world; FindNextWorldInfo likewise returns null at the last.
			if (currentWorldInfo.IsFirstWorld())
			{
				return null;
			}
			else
			{
				return worldInfoDicByPositionOrder[currentWorldInfo.positionOrder - 1];
			}
		}

		private WorldInfo FindNextWorldInfo(WorldInfo currentWorldInfo)
		{
			if (currentWorldInfo.IsLastWorld())
			{
				return null;
			}
			else
			{
                return worldInfoDicByPositionOrder[currentWorldInfo.positionOrder + 1];
			}
		}
		
		private StageGate FindStageGate(int stageNum)
		{
			// Null when the stage's world is in none of the three frames or no gate there has that
			// stage number.
			WorldItem worldItem = FindWorldItem(stageNum);
			if (worldItem == null)
			{
				return null;
			}
			else
			{
				for (int i = 0; i < worldItem.stageGates.Length; i++)
				{
					if (worldItem.stageGates[i].stageNum == stageNum)
					{
						return worldItem.stageGates[i];
					}
				}
				
				return null;
			}
		}
		
		public WorldItem FindWorldItemWithGate(int worldNum)
		{
			for(int i=0; i<worlds.size; i++)
			{
				// Only frames whose gate is set count.
				if (worlds[i].worldInfo.num == worldNum && worlds[i].gate != null)
				{
					return worlds[i];
				}
			}
			
			return null;
		}
		
		private WorldItem FindWorldItem(int stageNum)
		{
			// Stage 0 is read as stage 1; an unknown stage, or a world not in any frame, gives
			// null.
			if (stageNum == 0)
				stageNum = 1;

			if (!worldInfoDicByStageNum.ContainsKey(stageNum))
			{
				return null;
			}
			
			for(int i=0; i<worlds.size; i++)
			{
				if (worlds[i].worldInfo.positionOrder == worldInfoDicByStageNum[stageNum].positionOrder)
				{
					return worlds[i];
				}
			}
			
			return null;
		}

		public WorldItem FindPrevWorldItem(int stageNum)
		{
			// Frame one positionOrder below the stage's segment; unlike FindWorldItem, an unknown
			// stage makes the indexer throw.
			if (stageNum <= 0)
				stageNum = 1;

			for(int i=0; i<worlds.size; i++)
			{
				if (worlds[i].worldInfo.positionOrder == worldInfoDicByStageNum[stageNum].positionOrder-1)
				{
					return worlds[i];
				}
			}
			
			return null;
		}

		public void OpenLastWorldLayer()
		{
            // Passes the grade map and lastStageNum × 3.
            SceneManager.instance.ShowLayer("LastWorldLayer", SceneManager.HidePrevLayerType.ONE, new object[] { stageClearGradeDic, lastStageNum * 3 });
		}
		
		private IEnumerator MoveMyStage()
		{
			// Scrolls toward activeStagePositionY in whole 1280 steps plus the remainder, e.g. a
			// gap of 3000 gives two 1280 moves and one of 440; momentum is then zeroed so the
			// panel stops there.
			yield return new WaitForEndOfFrame();
			
			if (worldPanel.transform.localPosition.y < activeStagePositionY)
			{
				float diffrent = activeStagePositionY - worldPanel.transform.localPosition.y;
				
				int cnt = (int)(diffrent / 1280);
				float lastMove = diffrent - 1280 * cnt;
				
				for(int i=0; i<cnt; i++)
				{
					worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, 1280, 0));
				}
				
				worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, lastMove, 0));
			}
			else
			{
				float diffrent = activeStagePositionY - worldPanel.transform.localPosition.y;
				
				int cnt = (int)(diffrent * -1 / 1280);
				float lastMove = diffrent * -1 - 1280 * cnt;
				
				for(int i=0; i<cnt; i++)
				{
					worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -1280, 0));
				}
				
				worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -lastMove, 0));
			}
			
			scrollView.currentMomentum = Vector3.zero;
		}
		
		public void GoWorld(int worldNum)
		{
			// Uses the world's first segment (orderInSameWorld 1); target y is its positionOrder ×
			// frameHeight.
			int orderInSameWorld = 1;
			WorldInfo targetStageWorldInfo = worldInfos.Find(delegate(WorldInfo w) {
				return w.num == worldNum && w.orderInSameWorld == orderInSameWorld;
			});

			float targetWorldPositionY = targetStageWorldInfo.positionOrder * frameHeight;
			targetWorldPositionY += 100f; // add gap, BottomLayer and Stage 보정값

			StartCoroutine(MoveWorld(targetStageWorldInfo, targetWorldPositionY));
		}

		private IEnumerator MoveWorld(WorldInfo targetStageWorldInfo, float targetWorldPositionY)
		{
			// A zero move and a frame wait come before the panel position is read.
			worldPanel.GetComponent<UIScrollView>().MoveRelative(Vector3.zero);
			
			yield return new WaitForEndOfFrame();
			
			int height = 1280;
			WorldInfo nextWorldInfo = null;
			WorldInfo prevWorldInfo = null;
			
			// Only the remainder after whole frames is scrolled, e.g. gap 3000 gives 440; the
			// frames are then given the target and its neighbours in place, in InitWorldInfo's
			// top-to-bottom layout, and resorted a frame later.
			if (worldPanel.transform.localPosition.y < targetWorldPositionY)
			{
				float diffrent = targetWorldPositionY - worldPanel.transform.localPosition.y; // 차이

				int worldItemCount = (int)(diffrent / height); // worldPoolObject 갯수
				float lastMove = diffrent - height * worldItemCount;

				worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, lastMove, 0));
			}
			else
			{
				float diffrent = targetWorldPositionY - worldPanel.transform.localPosition.y; // 차이

				int cnt = (int)((diffrent * -1) / height);
				float lastMove = (diffrent * -1) - height * cnt;

				worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -lastMove, 0));
			}

			yield return new WaitForEndOfFrame();

			if (targetStageWorldInfo.IsFirstWorld())
			{
				worlds[2].UpdateInfo(targetStageWorldInfo, false, true, true);
				nextWorldInfo = targetStageWorldInfo;
				for (int i = 1; i >= 0; i--)
				{
					nextWorldInfo = FindNextWorldInfo(nextWorldInfo);
					worlds[i].UpdateInfo(nextWorldInfo, false, true, true);
				}
			}
			else if (targetStageWorldInfo.IsLastWorld())
			{
				worlds[0].UpdateInfo(targetStageWorldInfo, false, true, true);
				prevWorldInfo = targetStageWorldInfo;
				for (int i = 1; i < worlds.size; i++)
				{
					prevWorldInfo = FindPrevWorldInfo(prevWorldInfo);
					worlds[i].UpdateInfo(prevWorldInfo, false, true, true);
				}
			}
			else
			{
				worlds[0].UpdateInfo(FindNextWorldInfo(targetStageWorldInfo), false, true, true);
				worlds[1].UpdateInfo(targetStageWorldInfo, false, true, true);
				worlds[2].UpdateInfo(FindPrevWorldInfo(targetStageWorldInfo), false, true, true);
			}

			yield return new WaitForEndOfFrame();
			ResetWorldItemPanel();
		}
		
		private AttendRewardItem GetContinualLoginRewardItem()
		{
			User user = LocalInfo.instance.User;

			// Needs at least continualLoginDays entries; keys are 1-based day strings and day 0
			// reads as day 1, e.g. 3 days gives key "3". The indexer throws if that key is
			// missing.
			if (SharedData.instance.continuousLoginReward != null && SharedData.instance.continuousLoginReward.Count >= user.continualLoginDays)
			{
				int day = user.continualLoginDays - 1;
				if (day < 0)
				{
					day = 0;
				}

				return SharedData.instance.continuousLoginReward[(day+1).ToString()];
			}

			return null;
		}

		private AttendRewardItem GetMonthlyLoginRewardItem()
		{
			User user = LocalInfo.instance.User;

			// Same lookup, keyed by monthlyLoginDays on the cumulative map.
			if (SharedData.instance.cumulativeLoginReward != null && SharedData.instance.cumulativeLoginReward.Count >= user.monthlyLoginDays)
			{
				int day = user.monthlyLoginDays - 1;
				if (day < 0)
				{
					day = 0;
				}

				return SharedData.instance.cumulativeLoginReward[(day+1).ToString()];
			}

			return null;
		}
	}
}
