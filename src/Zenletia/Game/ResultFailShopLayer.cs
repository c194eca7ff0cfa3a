/*
 * Runs the stage-fail screen that recommends one item or a pet for the next try. The constructor
 * maps each FailGuideType to a tip number. Initialize takes the ResultManager from GameManager and
 * reads the mission-ranking event and the result's failGuideType. After base.Initialize it looks
 * up its child objects first, because every later step uses them, then attaches the costume spine,
 * fills the recommendation, the mission-ranking badge and the stage info, and calls base.Show with
 * no callback or options. Close, Retry and ShowMissionRanking lead to the next result step, the
 * stage info layer, or the mission ranking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Network;
using Zenletia.Support;
using Zenletia.World;
using Zenletia.Quest;
using Zenletia.Extensions;

namespace Zenletia.Game
{ 
    public class ResultFailShopLayer : LayerManager
	{
		private ResultManager resultManager;
		private GameObject stageNum;
		private Animator bodyAnimator;
		private GameObject pandaSpine;
		private GameObject pandaDefault;
		private GameObject recommendItemPet;
		private UISprite recommendItemIcon;
		private UILabel recommendItemName;
		private UILabel recommendItemDescription;
		private GameObject missionRanking;
		private GameObject missionRankingNew;
		
		private MissionRankingEvent missionRankingEvent;
		private FailGuideType failGuideType;
		/// <summary>
		/// Tip numbers that ShowRecommendItem appends to "Text.Loading.Tip.". For example HINT_ITEM
		/// gives "Text.Loading.Tip.8".
		/// </summary>
		private Dictionary<FailGuideType, int> itemDescription;


		public ResultFailShopLayer()
		{
			itemDescription = new Dictionary<FailGuideType, int>();
			itemDescription.Add(FailGuideType.PET, 91);
			itemDescription.Add(FailGuideType.MISSILE_ITEM, 24);
			itemDescription.Add(FailGuideType.HINT_ITEM, 8);
			itemDescription.Add(FailGuideType.HAMMER_ITEM, 10);
			itemDescription.Add(FailGuideType.SHUFFLE_ITEM, 9);
			itemDescription.Add(FailGuideType.EASY_ITEM, 26);
			itemDescription.Add(FailGuideType.PLUS3SEC_ITEM, 27);
			itemDescription.Add(FailGuideType.AUTO_HINT_ITEM, 28);
			itemDescription.Add(FailGuideType.GAME_FREEZER, 11);
		}
		
		public override void Initialize (object[] param)
		{
			// ResultManager is kept so Close can call NextStep without searching again.
			resultManager = GameObject.Find("GameManager").GetComponent<ResultManager>();
			missionRankingEvent = resultManager.missionRankingEvent;
			failGuideType = resultManager.result.failGuideType;
			base.Initialize (param);
			// Must run before the calls below, which all use the child references it fills.
			SetRefObject();
			AttachSpine();
			ShowRecommendItem();
			SetMissionRanking ();
			ShowResultInfo();
			
			base.Show(null, null);
		}
		
		/// <summary>
		/// Every path is resolved from this layer's own transform, so the layer's child hierarchy
		/// must match these names.
		/// </summary>
		private void SetRefObject()
		{
			stageNum = transform.Find("Top/Top/StageNum").gameObject;
			bodyAnimator = transform.Find("Top/Top/Body").GetComponent<Animator>();
			pandaSpine = transform.Find("Top/Top/Body/Panda").gameObject;
			pandaDefault = transform.Find("Top/Top/Frame/PandaDefault").gameObject;
			recommendItemPet = transform.Find("Contents/RecommendItem/Item/Pet").gameObject;
			recommendItemIcon = transform.Find("Contents/RecommendItem/Item/Icon").GetComponent<UISprite>();
			recommendItemName = transform.Find("Contents/RecommendItem/Description/Title/Text").GetComponent<UILabel>();
			recommendItemDescription = transform.Find("Contents/RecommendItem/Description/Text").GetComponent<UILabel>();
			missionRanking = transform.Find("Bottom/MissionRanking").gameObject;
			missionRankingNew = transform.Find("Bottom/MissionRanking/New").gameObject;
		}
		
		private void AttachSpine()
		{
			// Same rule as the other fail layer: the id is read from the user's activeCostume only
			// when GetMyActiveCostumeId is non-empty, otherwise "ct_0".
			string costumeId = !string.IsNullOrEmpty(CostumeInspector.instance.GetMyActiveCostumeId()) ? SingletonGameobject<LocalInfo>.instance.User.activeCostume.costumeId : "ct_0";
			string pandaName = string.Format("fa_pan_ani_{0}", costumeId);
			GameObject body = ZenleTiaUtils.AttachSpine(pandaSpine, "costume", pandaName);
			if (body != null) {
				body.transform.localScale = new Vector3(100f, 100f, 1f);
			}
		}
		
		private void ShowResultInfo()
		{
			// Only the non-quest branch writes to the UI, filling the stage number. Both branches
			// end by starting the fail animation.
			if(ZenleTiaUtils.IsQuestIngame())
			{
				if(SharedData.instance.clearQuestWorld) {
				} else {
					int allDays = SharedData.instance.questWorldRemainSeconds / (24 * 3600);
					int hours;
					if(allDays > 0)
					{
						hours = (SharedData.instance.questWorldRemainSeconds % (24 * 3600)) / 3600;
					}
					else
					{
						hours = SharedData.instance.questWorldRemainSeconds / 3600;
						int minutes = (SharedData.instance.questWorldRemainSeconds % 3600) / 60;
					}
				}
			}
			else
			{
				stageNum.SetActive(true);
				stageNum.transform.Find("Num").GetComponent<UILabel>().text = ZenleTiaUtils.GetIngameCurrentStage().ToString();
			}
			StartCoroutine(PlayAnimation());
		}
		
		/// <summary>
		/// After one second, hides the static panda, shakes the layer, plays the body's "pop" state
		/// and the fail sound.
		/// </summary>
		IEnumerator PlayAnimation()
		{
			yield return new WaitForSeconds(1f);
			pandaDefault.SetActive(false);
			gameObject.Shake();
			bodyAnimator.Play("pop");
			SoundManager.instance.PlaySound("result_fail", false);
		}
		
		private void ShowRecommendItem()
		{
			// A pet recommendation shows the pet object and a fixed title instead of an item icon.
			// Every other type is converted to a goods type for the icon and the name.
			if(failGuideType == FailGuideType.PET)
			{
				recommendItemPet.SetActive(true);
				recommendItemIcon.gameObject.SetActive(false);
				recommendItemName.text = ScriptLocalization.Get("Text.Loading.Title.Pet");
				
			}else
			{
				recommendItemPet.SetActive(false);
				recommendItemIcon.gameObject.SetActive(true);
				ItemManager.SetItemIcon(recommendItemIcon, ItemManager.ConvertFailGuideTypeToGoods(failGuideType));
				ItemManager.SetItemName(recommendItemName, ItemManager.ConvertFailGuideTypeToGoods(failGuideType));
			}
			
			// Indexing the map throws if failGuideType is not one of the nine registered types.
			recommendItemDescription.text = ScriptLocalization.Get("Text.Loading.Tip."+itemDescription[failGuideType]);
		}

		IEnumerator MenuMissionRankingNewAnim() {
			int num = 2;
			while (SharedData.instance.missionRankingNewAchieved) {
				// Post-increment gives the same alternation: 02, then (3 % 2) + 2 = 3, then (4 %
				// 2) + 2 = 2, every 0.5 seconds until the flag clears.
				missionRankingNew.transform.Find("Icon").GetComponent<UISprite>().spriteName = "wm_badge_0" + num++; 
				num = num % 2 + 2;
				yield return new WaitForSeconds(0.5f);
			}
			missionRankingNew.SetActive (false);
		}

		void SetMissionRanking()
		{
			// Shown only while an event exists with time left. The badge loop is stopped before
			// starting so only one runs.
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
		}

		void ShowMissionRanking()
		{
			SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.NONE, null, null);
		}
		
		void Retry()
		{
			SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.ONE, null, null);
		}
		
		void Close()
		{
			// goToCurrnentStage is set and NextStep called only after the hide completes.
			SceneManager.instance.HideLayer(()=>{
				SharedData.instance.goToCurrnentStage = SharedData.instance.stage;
				resultManager.NextStep();
			});
		}
	}
}
