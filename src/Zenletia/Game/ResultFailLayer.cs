/*
 * Runs the stage-fail result screen. Initialize reads the GameResult and the mission-ranking event
 * from the ResultManager on GameManager, sets up the mission-ranking badge, builds the lead-item
 * lists and attaches the costume spine. It then calls base.Show with an instant linear transition.
 * The Show callback runs ShowResultInfo, which advances the ad counter, fills either the quest
 * panel or the stage and ranking panels, and starts the delayed fail animation. Close hands
 * control back to ResultManager.NextStep, Retry opens StageInfoLayer, and ShowMissionRanking opens
 * the mission ranking over this layer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using Zenletia.Quest;
using Zenletia.Extensions;
using ChartboostSDK;

namespace Zenletia.Game
{ 
    public class ResultFailLayer : LayerManager
	{		
		public GameObject gameManager;
		public GameObject stageNum;
		public GameObject ranking;
		public GameObject quest;
		public Animator bodyAnimator;
		public GameObject pandaSpine;
		public GameObject pandaDefault;
		public UISprite retryButtonFrame;
		public UISprite retryButtonText;
		public UISprite closeButton;
		
		private GameObject missionRanking;
		private GameObject missionRankingNew;
		private GameResult result;
		private MissionRankingEvent missionRankingEvent;
		public GameObject frameBgNormalWorld;
		
		/// <summary>
		/// Filled from result.itemProducts, keyed by the item names HINT, SHUFFLE and HAMMER.
		/// </summary>
		private Dictionary<string, List<Product>> productsMap;
		/// <summary>
		/// Parallel to leadItemBuyItems: entry i of each list describes the same item, in the order
		/// HINT, SHUFFLE, HAMMER.
		/// </summary>
		private List<List<Product>> leadItemBuyProducts = new List<List<Product>>();
		private List<StageReadyItem> leadItemBuyItems = new List<StageReadyItem>();


		/// <summary>
		/// Initialize toggles these objects, so both child paths must exist under the layer.
		/// </summary>
		void Awake()
		{
			missionRanking = transform.Find("Center/MissionRanking").gameObject;
			missionRankingNew = transform.Find("Center/MissionRanking/New").gameObject;
		}
			
		protected override Vector3 GetInitPosition()
		{
			return new Vector3(0, 470, 0);
		}

		public override void Initialize (object[] param)
		{
			gameManager = GameObject.Find("GameManager").gameObject;
			// result must be set before ItemInfoJsonToObject runs further down, because that
			// method reads result.itemProducts.
			result = gameManager.GetComponent<ResultManager>().result;
			missionRankingEvent = gameManager.GetComponent<ResultManager>().missionRankingEvent;
			base.Initialize(param);
			// The mission-ranking block appears only while an event exists and has seconds left.
			// StopCoroutine runs before the start so two loops never swap the badge icon at once.
			if (missionRankingEvent != null && missionRankingEvent.remainSecondsMissionRankingEnd > 0) {
				missionRanking.SetActive(true);
				if (SharedData.instance.missionRankingNewAchieved) {
					missionRankingNew.SetActive(true);
					StopCoroutine ("MenuMissionRankingNewAnim");
					StartCoroutine ("MenuMissionRankingNewAnim");
				} else {
					missionRankingNew.SetActive(false);
				}
			} else {
				missionRanking.SetActive(false);
			}

            // Transition options for base.Show: no direction, zero duration and a linear method.
            var hash = new Hashtable();
			hash.Add("direction" , Direction.NONE);
			hash.Add("duration" , 0f);
			hash.Add("method" , UITweener.Method.Linear);

			ItemInfoJsonToObject();
			AttachSpine ();
			base.Show(()=>{
				ShowResultInfo();
			}, hash);
		}
		
		private void AttachSpine()
		{
			// If GetMyActiveCostumeId returns a non-empty value, the id is read from the user's
			// activeCostume. Otherwise "ct_0" is used, giving the spine name "fa_pan_ani_ct_0".
			string costumeId = !string.IsNullOrEmpty(CostumeInspector.instance.GetMyActiveCostumeId()) ? SingletonGameobject<LocalInfo>.instance.User.activeCostume.costumeId : "ct_0";
			string pandaName = string.Format("fa_pan_ani_{0}", costumeId);
			GameObject body = ZenleTiaUtils.AttachSpine(pandaSpine, "costume", pandaName);
			// The 100x scale is applied only when AttachSpine returns an object.
			if (body != null) {
				body.transform.localScale = new Vector3(100f, 100f, 1f);
			}
		}

		private void ShowResultInfo()
		{
			Debug.Log("Advertising_Num : " + SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num);
			// Ad counter. With m_Advertising_Count "3", the counter goes 1 to 2, then 2 to 3, and
			// on reaching 3 it shows the interstitial (Android only) and resets to 1. That is one
			// ad every third visit. int.Parse throws if the count string is not a number.
			if (SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num >= int.Parse(SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Count))
			{
				if (Application.platform == RuntimePlatform.Android) 
				{
					Chartboost.showInterstitial (CBLocation.HomeScreen);
				}
				SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num = 1;
			} else {
				SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num ++;
			}

			if(ZenleTiaUtils.IsQuestIngame())
			{
				ranking.SetActive(false);
				quest.SetActive(true);
				// A cleared quest world swaps in the boss sprite, enlarges the comment frame,
				// centres the text and hides the time row.
				if(SharedData.instance.clearQuestWorld)
				{
					quest.transform.Find("Boss/Char").GetComponent<UISprite>().spriteName = "lg_csc_boss";
					quest.transform.Find("Comment/Frame").GetComponent<UISprite>().height = 220;
					quest.transform.Find("Comment/Text").transform.localPosition = new Vector3(-170f, -33f, 0f);
					quest.transform.Find("Comment/Text").GetComponent<UILabel>().height = 190;
					quest.transform.Find("Comment/Text").GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
					quest.transform.Find("Comment/Text").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.QuestWorld.BossComment2");
					quest.transform.Find("Time").gameObject.SetActive(false);
				}
				else
				{
					// Example with 100000 seconds: allDays 1, hours (100000 % 86400) / 3600 = 3,
					// formatted with LeftTime1. Under a day, 5000 seconds gives hours 1 and
					// minutes (5000 % 3600) / 60 = 23, formatted with LeftTime2.
					int allDays = SharedData.instance.questWorldRemainSeconds / (24 * 3600);
					int hours;
					if(allDays > 0)
					{
						hours = (SharedData.instance.questWorldRemainSeconds % (24 * 3600)) / 3600;
						quest.transform.Find("Time/Text").GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), allDays, hours);
					}
					else
					{
						hours = SharedData.instance.questWorldRemainSeconds / 3600;
						int minutes = (SharedData.instance.questWorldRemainSeconds % 3600) / 60;
						quest.transform.Find("Time/Text").GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), hours, minutes);
					}
				
					// The boss comment depends on whether the quest world's reward type is
					// ALL_RANDOM.
					if((RewardType)QuestWorldManager.instance.questWorld.rewardType == RewardType.ALL_RANDOM)
					{
						quest.transform.Find("Comment/Text").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.QuestWorld.BossComment3");
					}
					else
					{
						quest.transform.Find("Comment/Text").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.QuestWorld.BossComment1");
					}
				}
			}
			else
			{
				stageNum.SetActive(true);
				stageNum.transform.Find("Num").GetComponent<UILabel>().text = ZenleTiaUtils.GetIngameCurrentStage().ToString();
				ranking.SetActive(true);
				quest.SetActive(false);
				// Outside quest play, the stage number and the friend rankings from the result are
				// shown.
				ranking.GetComponent<StageRanking>().ShowRanking(result.friendRankings, result.bestRanking);
			}
			StartCoroutine(PlayAnimation());
		}
		
		/// <summary>
		/// Waits one second after the layer appears, then swaps the static panda for the popping
		/// body, shakes the layer and plays the fail sound.
		/// </summary>
		IEnumerator PlayAnimation()
		{
			yield return new WaitForSeconds(1f);
			pandaDefault.SetActive(false);
			gameObject.Shake();
			bodyAnimator.Play("pop");
			SoundManager.instance.PlaySound("result_fail", false);
		}
		
		void Close()
		{
			// The target stage is set and the next result step runs only after the hide has
			// finished.
			SceneManager.instance.HideLayer(()=>{
				SharedData.instance.goToCurrnentStage = SharedData.instance.stage;
				gameManager.GetComponent<ResultManager>().NextStep();
			});
		}
		
		void Retry()
		{
			SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ONE, null, null);
		}

		/// <summary>
		/// Walks the three lead items in order and appends one item description and one product
		/// list per item. productsMap[itemName] throws if the result lacks any of the three keys.
		/// </summary>
		private void ItemInfoJsonToObject()
		{
			productsMap = result.itemProducts;
			string[] leadItems = {"HINT", "SHUFFLE", "HAMMER"};
			StageReadyItem leadItemInfo;
			foreach (string itemName in leadItems) 
			{
				leadItemInfo = GetStageReadyItemInfo (itemName);
				leadItemBuyItems.Add (leadItemInfo);
				leadItemBuyProducts.Add (productsMap[itemName]);
			}
		}
		
		/// <summary>
		/// Returns icon, title, frame and offset data for HINT, SHUFFLE or HAMMER, with open stages
		/// 7, 8 and 9. Any other key returns null.
		/// </summary>
		private StageReadyItem GetStageReadyItemInfo(string key)
		{
			StageReadyItem itemInfo = null;
			if( key == "HINT")
			{
				itemInfo = new StageReadyItem();
				itemInfo.goodsType = (int)GoodsType.HINT;
				itemInfo.smallIcon = "hc_s";
				itemInfo.largeIcon = "hc_l";
				itemInfo.title = "title_hint";
				itemInfo.frame = "prep_hint_ib";
				itemInfo.englishPositionX = -5;
				itemInfo.japanPositionX = -5;
				itemInfo.japanSpacingX = -5;
				itemInfo.limit = -1;
				itemInfo.openStage = 7;
				
			}else if( key == "SHUFFLE")
			{
				itemInfo = new StageReadyItem();
				itemInfo.goodsType = (int)GoodsType.SHUFFLE;
				itemInfo.smallIcon = "sh_s";
				itemInfo.largeIcon = "sh_l";
				itemInfo.title = "title_shuffle";
				itemInfo.frame = "prep_shuffle_ib";
				itemInfo.englishPositionX = -14;
				itemInfo.japanPositionX = -16;
				itemInfo.japanSpacingX = -6;
				itemInfo.limit = -1;
				itemInfo.openStage = 8;
			}else if( key == "HAMMER")
			{
				itemInfo = new StageReadyItem();
				itemInfo.goodsType = (int)GoodsType.HAMMERS;
				itemInfo.smallIcon = "bs_s";
				itemInfo.largeIcon = "bs_l";
				itemInfo.title = "title_hammer";                     //title
				itemInfo.frame = "prep_hammer_ib";
				itemInfo.englishPositionX = -14;                       //영어로 바꾸면 해머 위치가 이동
				itemInfo.japanPositionX= -5;                         //일어로 바꾸면 해머 위치가 이동
				itemInfo.japanSpacingX = -2;                         //일어로 바꾸면 해머의 수량이 이동
				itemInfo.limit = -1;
				itemInfo.openStage = 9;
			}
			return itemInfo;
		}

		/// <summary>
		/// Alternates the badge icon every 0.5 seconds while missionRankingNewAchieved stays true.
		/// num goes 2, then (3 % 2) + 2 = 3, then (4 % 2) + 2 = 2, so the icon is wm_badge_02,
		/// wm_badge_03, wm_badge_02 and so on. The badge is hidden once the flag clears.
		/// </summary>
		IEnumerator MenuMissionRankingNewAnim() {
			int num = 2;
			while (SharedData.instance.missionRankingNewAchieved) {
				missionRankingNew.transform.Find("Icon").GetComponent<UISprite>().spriteName = "wm_badge_0" + num; 
				num += 1;
				num = num % 2 + 2;
				yield return new WaitForSeconds(0.5f);
			}
			missionRankingNew.SetActive (false);
		}

		void ShowMissionRanking()
		{
			SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.NONE, null, null);
		}
	}
}
