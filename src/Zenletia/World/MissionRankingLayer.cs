/*
 * Shows a mission ranking screen. Initialize asks the server for ranking data and stores the reply
 * in public fields. It then fills a top panel (currency buttons, event countdown, a four-piece
 * puzzle board, the first-place reward), a main panel for step missions and a repeat panel for
 * ranking progress. Which panel is in view is set by tweens: a record step of NONE pre-places the
 * layout so that forward play leads to the main panel, while any other step uses the prefab's own
 * tween values in the opposite direction. Accept and Change queue refreshes and reward popups as
 * (action, pause) pairs that one coroutine runs. _prevRankingMissionStep keeps the step shown
 * before the latest action until SetMissionStep, queued last, updates it. Heart timers, the event
 * countdown and the tooltip timer run beside this and are started and stopped by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Extensions;
using Zenletia.Menu;

namespace Zenletia
{
	namespace World
	{
		/// <summary>
		/// Layer built on LayerManager. The public missionRanking* fields hold the last server
		/// reply, and this instance is handed to list items and the bonus-point layer.
		/// </summary>
		public class MissionRankingLayer : LayerManager
		{
			/// <summary>
			/// Tier the player's rank falls in. GRADE1 to GRADE5 double as indexes into
			/// missionRankingRankRewards and are set by SetPointRankingGrade. GRADE_DEFAULT means
			/// no tier matched, either because there is no rank or because the rank lies beyond
			/// every rangeMax.
			/// </summary>
			private enum RankingGrade
			{
				GRADE1 = 0,
				GRADE2,
				GRADE3,
				GRADE4,
				GRADE5,
				GRADE_DEFAULT
			};

			// Root Panel
			private UIPanel _rootPanel;

			// Contents Panel
			private Transform _contentsPanel;

			// Top Panel
			private GameObject _topPanelButton;
			private GameObject _topPanelButtonDiamond;
			private UILabel _topPanelButtonDiamondAmount;
			private GameObject _topPanelButtonCoin;
			private UILabel _topPanelButtonCoinAmount;
			private GameObject _topPanelButtonHeart;
			private UILabel _topPanelButtonHeartAmount;
			private UILabel _topPanelButtonHeartTime;
			private UILabel _topPanelButtonPointBonusText;
			private GameObject _topPanelRemainTime;
			private UILabel _topPanelRemainTimeText;
			private GameObject _topPanelBoard;
			private UITexture _topPanelBoardPanel;
			private UISprite _topPanelBoardHolder;
			/// <summary>
			/// Four board pieces, one per mission step, found as Puzzle1 to Puzzle4. A piece is
			/// shown only while its step counts as achieved.
			/// </summary>
			private GameObject[] _topPanelBoardPuzzles = new GameObject[4];
			private GameObject _topPanelRankReward;
			private UITexture _topPanelRankRewardPetIcon;
			private GameObject _topPanelRankRewardCostume;
			private GameObject _topPanelRankRewardLight;
			private UIPanel _topPanelRankRewardTitle;
			private TweenPosition _contentsPanelTP;
			private TweenPosition _topPanelButtonTP;
			private TweenPosition _topPanelBoardTP;
			private TweenPosition _topPanelRemainTimeTP;
			private TweenScale _topPanelBoardTS;
			private TweenColor _topPanelBoardPanelTC;
			private TweenColor _topPanelBoardHolderTC;
			/// <summary>
			/// Color tweens of the same four pieces, in the same index order as
			/// _topPanelBoardPuzzles.
			/// </summary>
			private TweenColor[] _topPanelBoardPuzzleTCs = new TweenColor[4];
			private TweenPosition _topPanelRankRewardTP;
			private TweenScale _topPanelRankRewardTS;
			private TweenPosition _topPanelRankRewardTitleTP;
			private TweenScale _topPanelRankRewardTitleTS;

			// Main Panel
			private GameObject _mainPanelTips;
			private UILabel _mainPanelTipsTip1;
			private UILabel _mainPanelTipsTip2;
			private UILabel _mainPanelPointPointText;
			private UISprite _mainPanelPointRankingGrade;
			private UILabel _mainPanelPointRankingText;
			private GameObject _mainPanelSteps;
			private GameObject _mainPanelMissionListComplete;
			private GameObject _mainPanelMissionList;
			private GameObject _mainPanelMissionListItem;
			/// <summary>
			/// Controllers of the clones built by UpdateMainPanelMissions. The list is cleared and
			/// refilled on each rebuild.
			/// </summary>
			private List<MissionRankingListItem> _mainPanelMissionListItems = new List<MissionRankingListItem>();

			// Repeat Panel
			private GameObject _repeatPanelTips;
			private UILabel _repeatPanelTipsTip1;
			private UILabel _repeatPanelTipsTip2;
			private UILabel _repeatPanelPointPointText;
			private UISprite _repeatPanelPointRankingGrade;
			private UILabel _repeatPanelPointRankingText;
			private GameObject _repeatPanelRankingProgressPosition;
			private GameObject _repeatPanelMissionListNotComplete;
			private GameObject _repeatPanelMissionList;
			/// <summary>
			/// Never looked up by path. GetRefObject points it at the main panel's template, so
			/// both lists clone the same item.
			/// </summary>
			private GameObject _repeatPanelMissionListItem;
			private List<MissionRankingListItem> _repeatPanelMissionListItems = new List<MissionRankingListItem>();

			// Reward Item
			private GameObject _rewardItem;

			// Tool Tip Popup
			private GameObject _tooltipPopup;

			// Mission Ranking Info
			[HideInInspector] public List<RankingMissionProgress> missionRankingMissions;
			/// <summary>
			/// Keyed by "STEP1" to "STEP4". UpdateMainPanelSteps builds these keys from loop
			/// indexes, and the fallback in Accept builds them from step enum names.
			/// </summary>
			[HideInInspector] public Dictionary<string, RewardGoods> missionRankingStepRewards;
			[HideInInspector] public RankingRecord missionRankingRecord;
			[HideInInspector] public MissionRanking missionRankingRanking;
			[HideInInspector] public List<RankReward> missionRankingRankRewards;
			[HideInInspector] public int missionRankingChangeMaxCount;
			[HideInInspector] public int missionRankingChangeCount;
			[HideInInspector] public Dictionary<string, double> missionRankingBonusMap;

			// Ranking Grade
			private RankingGrade _rankingGrade;

			// In Game Info
			private List<WorldPromotionInfo> _worldPromotionInfos;

			// Tip
			private const int MISSION_RANKING_MAIN_TIP_COUNT = 2;
			private const int MISSION_RANKING_REPEAT_TIP_COUNT = 3;
			/// <summary>
			/// Seconds a tip takes to move 600 units. Each run's duration is scaled by the real
			/// distance it travels, so the scroll speed stays at 75 units per second.
			/// </summary>
			private const float MISSION_RANKING_TIP_DURATION = 8.0f; // 秒

			/// <summary>
			/// Text source for the two leapfrogging main tip labels. SetMainTipsScroll clears and
			/// refills it.
			/// </summary>
			private CircularList<string> _missionRankingMainPanelTipList = new CircularList<string>(); // メインパネルTipリスト
			private CircularList<string> _missionRankingRepeatPanelTipList = new CircularList<string>(); // リピートパネルTipリスト

			// Mission Step
			private RankingMissionStep _prevRankingMissionStep;

			// Is First View MainPanel
			private bool _isFirstViewMainPanel = true;


			/// <summary>
			/// 初期化
			/// </summary>
			public override void Initialize(object[] param)
			{
				// The base setup runs before the request. The request callback then draws into the
				// references this layer holds.
				base.Initialize(param);

				// ミッションランキング情報取得
				GetMissionRankingInfo();
			}

			/// <summary>
			/// 参照を取得
			/// </summary>
			protected override void GetRefObject()
			{
				// Every later method relies on these cached references. Paths are relative to the
				// Contents child, except Reward, which sits directly under this layer.
				Transform myTransform = this.transform;

				// Root Panel
				_rootPanel = myTransform.GetComponent<UIPanel>();

				// Contents Panel
				_contentsPanel = myTransform.Find("Contents");

				// Top Panel
				_topPanelButton = _contentsPanel.Find("TopPanel/Button").gameObject;
				_topPanelButtonDiamond = _contentsPanel.Find("TopPanel/Button/Diamond").gameObject;
				_topPanelButtonDiamondAmount = _contentsPanel.Find("TopPanel/Button/Diamond/Amount").GetComponent<UILabel>();
				_topPanelButtonCoin = _contentsPanel.Find("TopPanel/Button/Coin").gameObject;
				_topPanelButtonCoinAmount = _contentsPanel.Find("TopPanel/Button/Coin/Amount").GetComponent<UILabel>();
				_topPanelButtonHeart = _contentsPanel.Find("TopPanel/Button/Heart").gameObject;
				_topPanelButtonHeartAmount = _contentsPanel.Find("TopPanel/Button/Heart/Amount").GetComponent<UILabel>();
				_topPanelButtonHeartTime = _contentsPanel.Find("TopPanel/Button/Heart/Time").GetComponent<UILabel>();
				_topPanelButtonPointBonusText = _contentsPanel.Find("TopPanel/Button/PointBonus/Point/Text").GetComponent<UILabel>();
				_topPanelRemainTime = _contentsPanel.Find("TopPanel/RemainTime").gameObject;
				_topPanelRemainTimeText = _contentsPanel.Find("TopPanel/RemainTime/Text").GetComponent<UILabel>();
				_topPanelBoard = _contentsPanel.Find("TopPanel/Board").gameObject;
				_topPanelBoardPanel = _contentsPanel.Find("TopPanel/Board/Panel").GetComponent<UITexture>();
				_topPanelBoardHolder = _contentsPanel.Find("TopPanel/Board/Holder").GetComponent<UISprite>();
				// The loop bound of 4 matches the fixed sizes of both puzzle arrays.
				for(int i = 0; i < 4; i++)
				{
					_topPanelBoardPuzzles[i] = _contentsPanel.Find("TopPanel/Board/Puzzles/Puzzle" + (i + 1)).gameObject;
					_topPanelBoardPuzzleTCs[i] = _topPanelBoardPuzzles[i].GetComponent<TweenColor>();
				}
				_topPanelRankReward = _contentsPanel.Find("TopPanel/Reward").gameObject;
				_topPanelRankRewardPetIcon = _contentsPanel.Find("TopPanel/Reward/PetIcon").GetComponent<UITexture>();
				_topPanelRankRewardCostume = _contentsPanel.Find("TopPanel/Reward/Costume").gameObject;
				_topPanelRankRewardLight = _contentsPanel.Find("TopPanel/Reward/Light").gameObject;
				_topPanelRankRewardTitle = _contentsPanel.Find("TopPanel/RewardTitle").GetComponent<UIPanel>();
				_contentsPanelTP = _contentsPanel.GetComponent<TweenPosition>();
				_topPanelButtonTP = _topPanelButton.GetComponent<TweenPosition>();
				_topPanelRemainTimeTP = _topPanelRemainTime.GetComponent<TweenPosition>();
				_topPanelBoardTP = _topPanelBoard.GetComponent<TweenPosition>();
				_topPanelBoardTS = _topPanelBoard.GetComponent<TweenScale>();
				_topPanelBoardPanelTC = _topPanelBoardPanel.GetComponent<TweenColor>();
				_topPanelBoardHolderTC = _topPanelBoardHolder.GetComponent<TweenColor>();
				_topPanelRankRewardTP = _topPanelRankReward.GetComponent<TweenPosition>();
				_topPanelRankRewardTS = _topPanelRankReward.GetComponent<TweenScale>();
				_topPanelRankRewardTitleTP = _topPanelRankRewardTitle.GetComponent<TweenPosition>();
				_topPanelRankRewardTitleTS = _topPanelRankRewardTitle.GetComponent<TweenScale>();

				// Main Panel
				_mainPanelTips = _contentsPanel.Find("MainPanel/Tips").gameObject;
				_mainPanelTipsTip1 = _contentsPanel.Find("MainPanel/Tips/Tip1").GetComponent<UILabel>();
				_mainPanelTipsTip2 = _contentsPanel.Find("MainPanel/Tips/Tip2").GetComponent<UILabel>();
				_mainPanelPointPointText = _contentsPanel.Find("MainPanel/Point/Point/Text").GetComponent<UILabel>();
				_mainPanelPointRankingGrade = _contentsPanel.Find("MainPanel/Point/Ranking/Grade").GetComponent<UISprite>();
				_mainPanelPointRankingText = _contentsPanel.Find("MainPanel/Point/Ranking/Text").GetComponent<UILabel>();
				_mainPanelSteps = _contentsPanel.Find("MainPanel/Steps").gameObject;
				_mainPanelMissionListComplete = _contentsPanel.Find("MainPanel/MissionList/Complete").gameObject;
				_mainPanelMissionList = _contentsPanel.Find("MainPanel/MissionList/List").gameObject;
				_mainPanelMissionListItem = _contentsPanel.Find("MainPanel/MissionList/MissionListItem").gameObject;

				// Repeat Panel
				_repeatPanelTips = _contentsPanel.Find("RepeatPanel/Tips").gameObject;
				_repeatPanelTipsTip1 = _contentsPanel.Find("RepeatPanel/Tips/Tip1").GetComponent<UILabel>();
				_repeatPanelTipsTip2 = _contentsPanel.Find("RepeatPanel/Tips/Tip2").GetComponent<UILabel>();
				_repeatPanelPointPointText = _contentsPanel.Find("RepeatPanel/Point/Point/Text").GetComponent<UILabel>();
				_repeatPanelPointRankingGrade = _contentsPanel.Find("RepeatPanel/Point/Ranking/Grade").GetComponent<UISprite>();
				_repeatPanelPointRankingText = _contentsPanel.Find("RepeatPanel/Point/Ranking/Text").GetComponent<UILabel>();
				_repeatPanelRankingProgressPosition = _contentsPanel.Find("RepeatPanel/Ranking/Progress/Position").gameObject;
				_repeatPanelMissionListNotComplete = _contentsPanel.Find("RepeatPanel/MissionList/NotComplete").gameObject;
				_repeatPanelMissionList = _contentsPanel.Find("RepeatPanel/MissionList/List").gameObject;
				_repeatPanelMissionListItem = _mainPanelMissionListItem;

				// Reward Item
				_rewardItem = myTransform.Find("Reward").gameObject;

				// Tool Tip Popup
				_tooltipPopup = _contentsPanel.Find("ToolTipPopup").gameObject;
			}

			/// <summary>
			/// 初期化可視状態を決定
			/// </summary>
			protected override void SetActiveStatus()
			{
				// Hides the pieces until UpdateMainPanelSteps decides which steps are achieved.
				// The list template and tooltip start hidden so that only clones and toggled
				// popups appear.
				for(int i = 0; i < 4; i++)
				{
					// Mission Puzzle
					_topPanelBoardPuzzles[i].SetActive(false);
				}

				// Mission List Item
				_mainPanelMissionListItem.SetActive(false);

				// Rank Reward Light
				_topPanelRankRewardLight.SetActive(false);

				// Tool Tip Popup
				_tooltipPopup.SetActive(false);
			}

			/// <summary>
			/// 解像度調整
			/// </summary>
			private void SetResolution() { }

			#region MissionRanking Info

			/// <summary>
			/// ミッション、みんなのランキング
			/// </summary>
			private void GetMissionRankingInfo()
			{
				// Takes the same money snapshot that UpdateHeartTimer takes before its own server
				// call.
				ClientEvents.SaveMoneyDataBeforeAction();

				// The request carries the stored "usedItems" and "rankingMissions" preference
				// strings and an empty stage number.
				Hashtable ht = new Hashtable();
				// 未利用アイテム
				ht.Add("unattendedItemsStr", PlayerPrefs.GetString("usedItems"));
				ht.Add("unattendedItemsStageNum", string.Empty);
				// ミッションランキングミッション履歴
				ht.Add("rankingMissionsStr", PlayerPrefs.GetString("rankingMissions"));

				// On success every field is replaced from the reply before Show runs, because Show
				// and all panel setters read them. On any error the type is logged and the layer
				// closes without drawing.
				ApiRequest.MissionRanking(ht).Call(
					(result) =>
					{
						// res
						missionRankingMissions = result.missionRankingMissions;
						missionRankingStepRewards = result.missionRankingStepRewards;
						missionRankingRecord = result.missionRankingRecord;
						missionRankingRanking = result.missionRankingRanking;
						missionRankingRankRewards = result.missionRankingRankRewards;
						missionRankingChangeMaxCount = result.missionRankingChangeMaxCount;
						missionRankingChangeCount = result.missionRankingChangeCount;
						missionRankingBonusMap = result.missionRankingBonusMap;
						_worldPromotionInfos = result.worldPromotionInfos;
						// Starting the previous step equal to the current one means the first
						// Accept sees a new step only if the server has moved the record.
						_prevRankingMissionStep = missionRankingRecord.step; // 報酬処理終了時保持

						// 表示
						Show();
					},
					(errorType) =>
					{
						Zenletia.Support.Logger.Debug(errorType.ToString());
						Close();
					}
				);
			}

			#endregion

			#region Common

			/// <summary>
			/// ミッションランキングを表示
			/// </summary>
			private void Show()
			{
				// With step NONE, each animated element is placed at its tween's from value and
				// the from and to pairs are rewritten. The first view therefore shows the from
				// layout, and forward play moves to the to layout.
				if(missionRankingRecord.step == RankingMissionStep.NONE)
				{
					// メインパネルの初回ページ遷移は無効
					_isFirstViewMainPanel = false;

					// メインパネルの初回表示アニメーションを先に適用し、
					// StepがNoneの場合のページ遷移アニメーションを逆再生で再現する

					_contentsPanel.transform.localPosition = new Vector3(-720f, 0f, 0f);
					_contentsPanelTP.from = new Vector3(-720f, 0f, 0f);
					_contentsPanelTP.to = new Vector3(0f, 0f, 0f);
					_topPanelButton.transform.localPosition = new Vector3(720f, 0f, 0f);
					_topPanelButtonTP.from = new Vector3(720f, 0f, 0f);
					_topPanelButtonTP.to = new Vector3(0f, 0f, 0f);
					_topPanelRemainTime.transform.localPosition = new Vector3(720f, 515f, 0f);
					_topPanelRemainTimeTP.from = new Vector3(720f, 515f, 0f);
					_topPanelRemainTimeTP.to = new Vector3(0f, 515f, 0f);
					_topPanelBoard.transform.localPosition = new Vector3(360f, 395f, 0f);
					_topPanelBoard.transform.localScale = new Vector3(0.75f, 0.75f, 0f);
					_topPanelBoardTP.from = new Vector3(360f, 395f, 0f);
					_topPanelBoardTP.to = new Vector3(0f, 395f, 0f);
					_topPanelBoardTS.from = new Vector3(0.75f, 0.75f, 1f);
					_topPanelBoardTS.to = new Vector3(1f, 1f, 1f);
					// The board, holder and pieces start at a 0.47 gray and brighten to white when
					// their color tweens play forward.
					_topPanelBoardPanel.color = new Color(0.47f, 0.47f, 0.47f, 1.0f);
					_topPanelBoardPanelTC.from = new Color(0.47f, 0.47f, 0.47f, 1.0f);
					_topPanelBoardPanelTC.to = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					for(int i = 0; i < _topPanelBoardPuzzles.Length; i++)
					{
						_topPanelBoardPuzzles[i].GetComponent<UITexture>().color = new Color(0.47f, 0.47f, 0.47f, 1.0f);
						_topPanelBoardPuzzleTCs[i].from = new Color(0.47f, 0.47f, 0.47f, 1.0f);
						_topPanelBoardPuzzleTCs[i].to = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					}
					_topPanelBoardHolder.color = new Color(0.47f, 0.47f, 0.47f, 1.0f);
					_topPanelBoardHolderTC.from = new Color(0.47f, 0.47f, 0.47f, 1.0f);
					_topPanelBoardHolderTC.to = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					_topPanelRankReward.transform.localPosition = new Vector3(720f, 234f, 0f);
					_topPanelRankReward.transform.localScale = new Vector3(2f, 2f, 1f);
					_topPanelRankRewardTP.from = new Vector3(720f, 234f, 0f);
					_topPanelRankRewardTP.to = new Vector3(250f, 234f, 0f);
					_topPanelRankRewardTS.from = new Vector3(2f, 2f, 1f);
					_topPanelRankRewardTS.to = new Vector3(1f, 1f, 1f);
					_topPanelRankRewardTitle.transform.localPosition = new Vector3(720f, 225f, 0f);
					_topPanelRankRewardTitle.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
					_topPanelRankRewardTitleTP.from = new Vector3(720f, 225f, 0f);
					_topPanelRankRewardTitleTP.to = new Vector3(250f, 225f, 0f);
					_topPanelRankRewardTitleTS.from = new Vector3(1.2f, 1.2f, 1f);
					_topPanelRankRewardTitleTS.to = new Vector3(1f, 1f, 1f);
					// The light is on in this starting layout. ShowMainPanel switches it off when
					// it plays forward out of it.
					_topPanelRankRewardLight.SetActive(true);
				}

				// Panelで共通
				SetPointRankingGrade();
				SetTopPanel();
				SetMainPanel();
				SetRepeatPanel();

				// レイヤー設定
				UIPanel panel = _rewardItem.GetComponent<UIPanel>();
				// The reward popup's sorting layer comes from CostumeInspector, derived from the
				// root panel's layer.
				panel.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);

				// Show
				Show(
					() =>
					{
						// Tutorial
						CheckTutorial();
					}
				);
			}

			/// <summary>
			/// Opens the tutorial layer whenever the stored "ShowedMissionRankingTutorial" value is
			/// anything other than 1. A missing key reads as 0.
			/// </summary>
			private void CheckTutorial()
			{
				// Tutorial
				if(PlayerPrefs.GetInt("ShowedMissionRankingTutorial", 0) != 1)
				{
					ShowTutorial();
				}
			}

			#region Panel Setting

			/// <summary>
			/// TopPanel設定
			/// </summary>
			private void SetTopPanel()
			{
				// Button
				UpdateTopPanelButtonResource();

				// Remain Time
				StartCoroutine(SetRemainTime());

				// Rank 1
				if(missionRankingRankRewards.Count > 0)
				{
					// PetIcon
					if(missionRankingRankRewards[0].rewardPets.Count > 0)
					{
						// The first rank-reward entry is treated as the top prize. Only its first
						// pet and first costume are drawn, and both can appear together.
						Pet pet = PetInspector.instance.GetPetInfo(missionRankingRankRewards[0].rewardPets[0].pet, true);
						_topPanelRankRewardPetIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.petString);
						_topPanelRankRewardPetIcon.gameObject.MakeObjectSlopping();
					}

					// Costume
					if(missionRankingRankRewards[0].rewardCostumes.Count > 0)
					{
						// The costume spine is attached under the Costume holder. If the attach
						// returns null, nothing more is set up.
						GameObject go = CostumeInspector.instance.AttachCostumeSpine(missionRankingRankRewards[0].rewardCostumes[0].costumeId, _topPanelRankRewardCostume, _rootPanel);

						if(go != null)
						{
							MeshRenderer mesh = go.GetComponent<MeshRenderer>();
							// The sorting order is derived from the root panel's order. The spine
							// is placed at the holder's origin and scaled 100 on x and y.
							mesh.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder);
							go.transform.localPosition = new Vector3(0, 0, 0);
							go.transform.localScale = new Vector3(100, 100, 1);
						}
					}
				}

				// ポイントボーナス取得中の割合
				_topPanelButtonPointBonusText.text = string.Format("{0}%", missionRankingRecord.pointBonusRate);
			}

			/// <summary>
			/// ボタンのリソースを更新
			/// </summary>
			private void UpdateTopPanelButtonResource()
			{
				// ダイヤ
				UpdateDiamond();

				// コイン
				UpdateCoin();

				// ハート
				UpdateHeart();
			}

			/// <summary>
			/// ダイヤ更新
			/// </summary>
			private void UpdateDiamond()
			{
				// Above 9999 the label shows the cap with a plus, using the culture's group
				// separator. For example, 12000 shows "9,999+" and 2500 shows "2,500".
				string totalDiamondAmountStr =
					SingletonGameobject<LocalInfo>.instance.User.totalDiamond > 9999 ?
					9999.ToString("n0") + "+" :
					SingletonGameobject<LocalInfo>.instance.User.totalDiamond.ToString("n0");

				_topPanelButtonDiamondAmount.text = totalDiamondAmountStr;
			}

			/// <summary>
			/// コイン更新
			/// </summary>
			private void UpdateCoin()
			{
				// Same cap rule as diamonds, at 99999. For example, 150000 shows "99,999+".
				string totalCoinAmountStr =
					SingletonGameobject<LocalInfo>.instance.User.totalCoin > 99999 ?
					99999.ToString("n0") + "+" :
					SingletonGameobject<LocalInfo>.instance.User.totalCoin.ToString("n0");

				_topPanelButtonCoinAmount.text = totalCoinAmountStr;
			}

			/// <summary>
			/// ハート更新
			/// </summary>
			private void UpdateHeart()
			{
				var totalHeart = (int)SingletonGameobject<LocalInfo>.instance.User.totalHeart;
				var heartGenRemainSeconds = SingletonGameobject<LocalInfo>.instance.User.heartGenRemainSeconds;
				// The heart cap is the extended value when the user has extended hearts, otherwise
				// the basic value.
				var heartMax = SingletonGameobject<LocalInfo>.instance.User.heartExtended ? SharedData.instance.extendedHeart : SharedData.instance.basicHeart;
				var heartFreePassRemainSec = (int)SingletonGameobject<LocalInfo>.instance.User.heartFreePassRemainSec;

				// heartFreePassRemainSec starts as the player's own pass. A world that is neither
				// normal nor quest keeps it unchanged.
				if(ZenleTiaUtils.IsNormalWorld())
				{
					// In a normal world, only ALL or NORMAL heart events extend the free pass. In a
					// quest world, only ALL or QUEST events do. The longer of the event time and
					// the player's own pass is kept.
					if(SharedData.instance.heartFreeEvent != null && SharedData.instance.heartFreeEvent.remainSeconds > 0 )
					{
						if(SharedData.instance.heartFreeEvent.heartEventStageType == HeartEvent.HeartEventStageType.ALL
							||SharedData.instance.heartFreeEvent.heartEventStageType == HeartEvent.HeartEventStageType.NORMAL)
						{
							if(SharedData.instance.heartFreeEvent.remainSeconds > heartFreePassRemainSec)
							{
								heartFreePassRemainSec = SharedData.instance.heartFreeEvent.remainSeconds;
							}
						}
					}
				}
				else if(ZenleTiaUtils.IsQuestWorld())
				{
					if(SharedData.instance.heartFreeEvent != null && SharedData.instance.heartFreeEvent.remainSeconds > 0)
					{
						if(SharedData.instance.heartFreeEvent.heartEventStageType == HeartEvent.HeartEventStageType.ALL
							|| SharedData.instance.heartFreeEvent.heartEventStageType == HeartEvent.HeartEventStageType.QUEST)
						{
							if(SharedData.instance.heartFreeEvent.remainSeconds > heartFreePassRemainSec)
							{
								heartFreePassRemainSec = SharedData.instance.heartFreeEvent.remainSeconds;
							}
						}
					}
				}

				//一旦停止処理を入れる
				StopCoroutine("UpdateHeartFreePassTimer");
				// Both timers were started by name, so stopping them by name cancels any earlier
				// run before a new one starts. Without this, each UpdateMissionRanking call would
				// add another timer writing to the same label.
				StopCoroutine("UpdateHeartTimer");

				// Priority order is free pass, then exactly at cap, then over cap, then
				// regeneration countdown, then blank. For example, 7 hearts with a cap of 5 and no
				// pass shows "+2" as the time and 5 as the amount.
				if(heartFreePassRemainSec > 0)
				{
					StartCoroutine("UpdateHeartFreePassTimer", heartFreePassRemainSec);
				}
				else if(totalHeart == heartMax)
				{
					_topPanelButtonHeartTime.text = "MAX";
				}
				else if(totalHeart > heartMax)
				{
					_topPanelButtonHeartTime.text = "+" + (totalHeart - heartMax);
				}
				else if(heartGenRemainSeconds > -1)
				{
					// A value of -1 or lower means there is no countdown. A value of 0 starts a
					// timer that shows "00:00" once and then requests the heart.
					StartCoroutine("UpdateHeartTimer", heartGenRemainSeconds);
				}
				else
				{
					_topPanelButtonHeartTime.text = string.Empty;
				}

				// フリーパス有効時
				if(heartFreePassRemainSec > 0)
				{
					// 無限表示
					_topPanelButtonHeart.transform.Find("Infinite").gameObject.SetActive(true);
					// While any pass time remains, the Infinite icon replaces the numeric count.
					_topPanelButtonHeartAmount.text = string.Empty;
				}
				else
				{
					if(totalHeart > heartMax)
					{
						_topPanelButtonHeartAmount.text = heartMax.ToString();
					}
					else
					{
						_topPanelButtonHeartAmount.text = totalHeart.ToString();
					}
					_topPanelButtonHeart.transform.Find("Infinite").gameObject.SetActive(false);
				}
			}

			/// <summary>
			/// プロモーションボタン
			/// </summary>
			private void UpdatePromotionInfo()
			{
				// Each promotion turns on a Bonus or a Discount badge on its product's button and
				// writes the rate as a plain number. Groups other than diamond, coin and heart are
				// ignored, and badges are only ever switched on here.
				for(var i = 0; i < _worldPromotionInfos.Count; i++)
				{

					WorldPromotionInfo info = _worldPromotionInfos[i];
					switch(info.productGroup)
					{
						// ダイヤ
						case ProductGroup.DIAMOND:
							if(info.promotionType == PromotionType.BONUS)
							{
								_topPanelButtonDiamond.transform.Find("Event/Bonus").gameObject.SetActive(true);
								_topPanelButtonDiamond.transform.Find("Event/Bonus/Amount").GetComponent<UILabel>().text = info.rate.ToString();
							}
							else
							{
								_topPanelButtonDiamond.transform.Find("Event/Discount").gameObject.SetActive(true);
								_topPanelButtonDiamond.transform.Find("Event/Discount/Amount").GetComponent<UILabel>().text = info.rate.ToString();
							}
							break;
						// コイン
						case ProductGroup.COIN:
							if(info.promotionType == PromotionType.BONUS)
							{
								_topPanelButtonCoin.transform.Find("Event/Bonus").gameObject.SetActive(true);
								_topPanelButtonCoin.transform.Find("Event/Bonus/Amount").GetComponent<UILabel>().text = info.rate.ToString();
							}
							else
							{
								_topPanelButtonCoin.transform.Find("Event/Discount").gameObject.SetActive(true);
								_topPanelButtonCoin.transform.Find("Event/Discount/Amount").GetComponent<UILabel>().text = info.rate.ToString();
							}
							break;
						// ハート
						case ProductGroup.HEART:
							if(info.promotionType == PromotionType.BONUS)
							{
								_topPanelButtonHeart.transform.Find("Event/Bonus").gameObject.SetActive(true);
								_topPanelButtonHeart.transform.Find("Event/Bonus/Amount").GetComponent<UILabel>().text = info.rate.ToString();
							}
							else
							{
								_topPanelButtonHeart.transform.Find("Event/Discount").gameObject.SetActive(true);
								_topPanelButtonHeart.transform.Find("Event/Discount/Amount").GetComponent<UILabel>().text = info.rate.ToString();
							}
							break;
					}
				}
			}

			/// <summary>
			/// ハートフリーパスのタイマーを更新
			/// </summary>
			private IEnumerator UpdateHeartFreePassTimer(int leftTime)
			{
				while(leftTime > -1)
				{
					// The minute shown is rounded up by one: 90 seconds shows "2m" and 0 shows
					// "1m". Starting from 90, the values 90, 60, 30 and 0 are shown 30 seconds
					// apart, and -30 ends the loop after about two minutes.
					int minute = (leftTime / 60) + 1;
					_topPanelButtonHeartTime.text = minute + "m";

					leftTime = leftTime - 30;

					yield return new WaitForSeconds(30);
				}
				// When the pass runs out, a heart creation request is sent with no result
				// handling.
				ApiRequest.CreateHeart().Call();
			}

			/// <summary>
			/// ハートのタイマーを更新
			/// </summary>
			private IEnumerator UpdateHeartTimer(int leftTime)
			{
				while(leftTime > -1)
				{
					// Shows mm:ss once per second, so 125 shows "02:05". The loop counts down to
					// "00:00" and exits one second later.
					int min = (leftTime / 60);
					int sec = leftTime % 60;
					_topPanelButtonHeartTime.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
					leftTime--;

					yield return new WaitForSeconds(1.0f);
				}

				ClientEvents.SaveMoneyDataBeforeAction();

				// After the countdown, a heart is requested from the server. Only on success is an
				// automatic-regeneration money event sent.
				ApiRequest.CreateHeart().Call(
					(a) =>
					{
						ClientEvents.SendGrowthyGetMoneyData(GoodsType.HEART, GrowthyCode.MONEY_CODE.G_AUTO_REGENERATION);
					}
				);
			}

			/// <summary>
			/// 残り時間
			/// </summary>
			private IEnumerator SetRemainTime()
			{
				// Re-reads the shared remaining seconds on each pass instead of counting down
				// locally. The loop ends, and the layer closes, as soon as the event is null or
				// the value drops below 0, which can happen before anything is drawn.
				while(SharedData.instance.missionRankingEvent != null && SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd > -1)
				{
					// Hours come from TotalHours, floored and capped at 999, followed by the
					// minute part. For example, 90061 seconds gives 25 hours and 1 minute.
					System.TimeSpan span = new System.TimeSpan(0, 0, SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd);
					_topPanelRemainTimeText.text = string.Format(
						ScriptLocalization.Get("Text.MissionRanking.RemainTime"),
						Mathf.Min(999, Mathf.FloorToInt((float)span.TotalHours)),
						span.Minutes
					);

					yield return new WaitForSeconds(30.0f);
				}

				Close();
			}

			/// <summary>
			/// MainPanel設定
			/// </summary>
			private void SetMainPanel()
			{
				// Tips
				SetMainTipsScroll();

				// Point
				UpdateMainPanelPoint();

				// Steps
				UpdateMainPanelSteps();

				// Missions
				UpdateMainPanelMissions();
			}

			/// <summary>
			/// Tipsスクロール
			/// </summary>
			private void SetMainTipsScroll()
			{
				// Clearing first keeps repeated calls from duplicating the tip texts.
				_missionRankingMainPanelTipList.Clear();
				for(int i = 0; i < MISSION_RANKING_MAIN_TIP_COUNT; i++)
				{
					_missionRankingMainPanelTipList.Add(ScriptLocalization.Get("Text.MissionRanking.MainPanel.Tip." + (i + 1)));
				}

				// The trailing spaces widen each label. Because labels are laid end to end by
				// width, this padding is what leaves a gap between consecutive tips.
				_mainPanelTipsTip1.text = _missionRankingMainPanelTipList.Current() + "               ";
				_mainPanelTipsTip2.text = _missionRankingMainPanelTipList.Next() + "               ";

				// Tip1 starts at x = 600 and Tip2 sits right after it. The two labels then move
				// left independently.
				_mainPanelTipsTip1.transform.localPosition = new Vector3(600.0f, 0.0f, 0.0f);
				_mainPanelTipsTip2.transform.localPosition = new Vector3(_mainPanelTipsTip1.transform.localPosition.x + _mainPanelTipsTip1.width, 0.0f, 0.0f);

				SetMainTip1();
				SetMainTip2();
			}

			private void SetMainTip1()
			{
				// Each label moves from its current x to minus one and a half times its width, in
				// a time proportional to the distance. For example, a width of 400 starting at 600
				// ends at -600 after 1200 units, which takes 16 seconds. Width is an integer, so
				// width / 2 truncates: a width of 401 ends at -601.
				float from = _mainPanelTipsTip1.transform.localPosition.x;
				float to = -(_mainPanelTipsTip1.width + (_mainPanelTipsTip1.width / 2));
				float duration = ((_mainPanelTipsTip1.transform.localPosition.x - to) * MISSION_RANKING_TIP_DURATION) / 600.0f;

				var tp = _mainPanelTipsTip1.GetComponent<TweenPosition>();
				tp.ResetToBeginning();
				tp.from = new Vector3(from, 0.0f, 0.0f);
				tp.to = new Vector3(to, 0.0f, 0.0f);
				tp.duration = duration;
				// When a run finishes, the label takes the next tip, moves to just behind the
				// other label's current position and starts again. The handler list is cleared
				// first so that only the next run's handler stays registered.
				EventDelegate.Set(tp.onFinished, () =>
				{
					tp.onFinished.Clear();
					_mainPanelTipsTip1.text = _missionRankingMainPanelTipList.Next() + "               ";
					_mainPanelTipsTip1.transform.localPosition = new Vector3(_mainPanelTipsTip2.transform.localPosition.x + _mainPanelTipsTip2.width, 0.0f, 0.0f);
					SetMainTip1();
				});
				tp.PlayForward();
			}

			/// <summary>
			/// Mirrors SetMainTip1 with the two labels swapped, so each label always lines up
			/// behind the other.
			/// </summary>
			private void SetMainTip2()
			{
				float from = _mainPanelTipsTip2.transform.localPosition.x;
				float to = -(_mainPanelTipsTip2.width + (_mainPanelTipsTip2.width / 2));
				float duration = ((_mainPanelTipsTip2.transform.localPosition.x - to) * MISSION_RANKING_TIP_DURATION) / 600.0f;

				var tp = _mainPanelTipsTip2.GetComponent<TweenPosition>();
				tp.ResetToBeginning();
				tp.from = new Vector3(from, 0.0f, 0.0f);
				tp.to = new Vector3(to, 0.0f, 0.0f);
				tp.duration = duration;
				EventDelegate.Set(tp.onFinished, () =>
				{
					tp.onFinished.Clear();
					_mainPanelTipsTip2.text = _missionRankingMainPanelTipList.Next() + "               ";
					_mainPanelTipsTip2.transform.localPosition = new Vector3(_mainPanelTipsTip1.transform.localPosition.x + _mainPanelTipsTip1.width, 0.0f, 0.0f);
					SetMainTip2();
				});
				tp.PlayForward();
			}

			/// <summary>
			/// Point (メインパネル)
			/// </summary>
			private void UpdateMainPanelPoint()
			{
				// The point is shown unformatted. A rank of 0 or below shows "-".
				_mainPanelPointPointText.text = missionRankingRanking.point.ToString();
				_mainPanelPointRankingText.text = missionRankingRanking.rank > 0 ? missionRankingRanking.rank.ToString() : "-";
				_mainPanelPointRankingGrade.spriteName = GetPointRankingGrade();
				// Grade sprites differ in size, so the sprite is resized to its native dimensions
				// after the name changes.
				_mainPanelPointRankingGrade.MakePixelPerfect();
			}

			/// <summary>
			/// Steps (メインパネル)
			/// </summary>
			private void UpdateMainPanelSteps()
			{
				// Steps are visited as indexes 0 to 3. A step whose key is missing from the
				// rewards is skipped entirely and its widgets keep their previous state.
				for(int i = 0; i < 4; i++)
				{
					string stepStr = string.Format("STEP{0}", i + 1);
					if(missionRankingStepRewards.ContainsKey(stepStr))
					{
						Transform stepTrans = _mainPanelSteps.transform.Find(stepStr);
						// Steps 1 to 3 show a goods icon and "x" plus the amount (for example
						// "x3"). Step 4 shows a pet icon and the pet's grade sprite instead.
						if(i < 3)
						{
							// STEP1 to STEP3
							ItemManager.SetItemIcon(stepTrans.Find("Reward/Item").GetComponent<UISprite>(), missionRankingStepRewards[stepStr].goodsType);
							UILabel amountLabel = stepTrans.Find("Reward/Amount").GetComponent<UILabel>();
							amountLabel.text = string.Format("x{0}", missionRankingStepRewards[stepStr].amount);
						}
						else
						{
							// STEP4
							Pet petInfo = PetInspector.instance.GetPetInfo(missionRankingStepRewards[stepStr].petId, true);
							UITexture petIcon = stepTrans.Find("Reward/PetIcon").GetComponent<UITexture>();
							petIcon.mainTexture = PetInspector.instance.GetTextureMedium(petInfo.petString);
							petIcon.gameObject.MakeObjectSlopping();
							UISprite petGrade = stepTrans.Find("Reward/PetGrade").GetComponent<UISprite>();
							petGrade.spriteName = PetInspector.instance.GetGradeSpriteName(petInfo.grade);
						}

						GameObject active = stepTrans.Find("Puzzle/Active").gameObject;
						GameObject light = stepTrans.Find("Light").gameObject;

						// For example, "STEP3" parses to 3: indexes 0 and 1 become active and
						// indexes 2 and 3 inactive, and only STEP3 gets its light.
						string mrStepStr = missionRankingRecord.step.ToString();
						// Any step name longer than five characters, and "NONE", is treated here
						// as all steps achieved. Only names of the form "STEPn" reach
						// the Substring parse below, because int.Parse would throw on anything
						// else.
						if(mrStepStr.Length > 5 || missionRankingRecord.step == RankingMissionStep.NONE)
						{
							// STEP4
							active.SetActive(true);
							_topPanelBoardPuzzles[i].SetActive(true);
							_topPanelBoardPuzzles[i].GetComponent<UITexture>().MakePixelPerfect();
						}
						else
						{
							int currentStep = int.Parse(mrStepStr.Substring("STEP".Length));
							if(i < currentStep - 1)
							{
								// achieved
								active.SetActive(true);
								_topPanelBoardPuzzles[i].SetActive(true);
								_topPanelBoardPuzzles[i].GetComponent<UITexture>().MakePixelPerfect();
							}
							else
							{
								// nonachieved
								active.SetActive(false);
								_topPanelBoardPuzzles[i].SetActive(false);
							}
						}

						// The light marks only the current step. With step NONE no key matches, so
						// every light goes off.
						if(stepStr == mrStepStr)
						{
							// on Light
							light.SetActive(true);
						}
						else
						{
							// off Light
							light.SetActive(false);
						}
					}
				}
			}

			/// <summary>
			/// ミッションリスト更新 (メインパネル)
			/// </summary>
			private void UpdateMainPanelMissions()
			{
				// Step NONE shows the completed badge instead of the list. The repeat panel does
				// the opposite.
				if(missionRankingRecord.step == RankingMissionStep.NONE)
				{
					// ミッション全達成 → 達成済み表示
					_mainPanelMissionListComplete.SetActive(true);
					_mainPanelMissionList.SetActive(false);
				}
				else
				{
					// ミッション表示
					_mainPanelMissionListComplete.SetActive(false);
					_mainPanelMissionList.SetActive(true);
					_mainPanelMissionListItems.Clear();

					// アイテム削除
					NGUITools.DestroyChildren(_mainPanelMissionList.transform);

					// アイテムをグリッドに追加
					for(var i = 0; i < missionRankingMissions.Count; i++)
					{
						// Each clone of the template goes under the list grid and receives its
						// index into missionRankingMissions together with this layer. The earlier
						// DestroyChildren removes the clones from the last rebuild.
						GameObject listItem = NGUITools.AddChild(_mainPanelMissionList, _mainPanelMissionListItem);
						listItem.SetActive(true);
						MissionRankingListItem itemController = listItem.GetComponent<MissionRankingListItem>();
						itemController.Init(i, this);
						_mainPanelMissionListItems.Add(itemController);
					}

					// The scroll view is reset before the grid repositions its new children.
					_mainPanelMissionList.GetComponent<UIScrollView>().ResetPosition();
					_mainPanelMissionList.GetComponent<UIGrid>().Reposition();
				}
			}

			/// <summary>
			/// RepeatPanel設定
			/// </summary>
			private void SetRepeatPanel()
			{
				// Tips
				SetRepeatTipsScroll();

				// Point
				UpdateRepeatPanelPoint();

				// Ranking
				UpdateRepeatPanelRanking();

				// Missions
				UpdateRepeatPanelMissions();
			}

			/// <summary>
			/// Tipsスクロール
			/// </summary>
			private void SetRepeatTipsScroll()
			{
				_missionRankingRepeatPanelTipList.Clear();
				for(int i = 0; i < MISSION_RANKING_REPEAT_TIP_COUNT; i++)
				{
					_missionRankingRepeatPanelTipList.Add(ScriptLocalization.Get("Text.MissionRanking.RepeatPanel.Tip." + (i + 1)));
				}

				_repeatPanelTipsTip1.text = _missionRankingRepeatPanelTipList.Current() + "               ";
				_repeatPanelTipsTip2.text = _missionRankingRepeatPanelTipList.Next() + "               ";

				_repeatPanelTipsTip1.transform.localPosition = new Vector3(600.0f, 0.0f, 0.0f);
				_repeatPanelTipsTip2.transform.localPosition = new Vector3(_repeatPanelTipsTip1.transform.localPosition.x + _repeatPanelTipsTip1.width, 0.0f, 0.0f);

				SetRepeatTip1();
				SetRepeatTip2();
			}

			private void SetRepeatTip1()
			{
				float from = _repeatPanelTipsTip1.transform.localPosition.x;
				float to = -(_repeatPanelTipsTip1.width + (_repeatPanelTipsTip1.width / 2));
				float duration = ((_repeatPanelTipsTip1.transform.localPosition.x - to) * MISSION_RANKING_TIP_DURATION) / 600.0f;

				var tp = _repeatPanelTipsTip1.GetComponent<TweenPosition>();
				tp.ResetToBeginning();
				tp.from = new Vector3(from, 0.0f, 0.0f);
				tp.to = new Vector3(to, 0.0f, 0.0f);
				tp.duration = duration;
				EventDelegate.Set(tp.onFinished, () =>
				{
					tp.onFinished.Clear();
					_repeatPanelTipsTip1.text = _missionRankingRepeatPanelTipList.Next() + "               ";
					_repeatPanelTipsTip1.transform.localPosition = new Vector3(_repeatPanelTipsTip2.transform.localPosition.x + _repeatPanelTipsTip2.width, 0.0f, 0.0f);
					SetRepeatTip1();
				});
				tp.PlayForward();
			}

			private void SetRepeatTip2()
			{
				float from = _repeatPanelTipsTip2.transform.localPosition.x;
				float to = -(_repeatPanelTipsTip2.width + (_repeatPanelTipsTip2.width / 2));
				float duration = ((_repeatPanelTipsTip2.transform.localPosition.x - to) * MISSION_RANKING_TIP_DURATION) / 600.0f;

				var tp = _repeatPanelTipsTip2.GetComponent<TweenPosition>();
				tp.ResetToBeginning();
				tp.from = new Vector3(from, 0.0f, 0.0f);
				tp.to = new Vector3(to, 0.0f, 0.0f);
				tp.duration = duration;
				EventDelegate.Set(tp.onFinished, () =>
				{
					tp.onFinished.Clear();
					_repeatPanelTipsTip2.text = _missionRankingRepeatPanelTipList.Next() + "               ";
					_repeatPanelTipsTip2.transform.localPosition = new Vector3(_repeatPanelTipsTip1.transform.localPosition.x + _repeatPanelTipsTip1.width, 0.0f, 0.0f);
					SetRepeatTip2();
				});
				tp.PlayForward();
			}

			/// <summary>
			/// Point (リピートパネル)
			/// </summary>
			private void UpdateRepeatPanelPoint()
			{
				// Unlike the main panel, point and rank here use group separators, so 12345 shows
				// "12,345".
				_repeatPanelPointPointText.text = missionRankingRanking.point.ToString("n0");
				_repeatPanelPointRankingText.text = missionRankingRanking.rank > 0 ? missionRankingRanking.rank.ToString("n0") : "-";
				// Copies the main panel's sprite name, so it depends on UpdateMainPanelPoint
				// having run. When called from UpdateMissionRanking, it copies whatever the main
				// panel currently shows.
				_repeatPanelPointRankingGrade.spriteName = _mainPanelPointRankingGrade.spriteName;
				_repeatPanelPointRankingGrade.MakePixelPerfect();
			}

			/// <summary>
			/// Ranking
			/// </summary>
			private void UpdateRepeatPanelRanking()
			{
				// All four values stay at 0 for GRADE_DEFAULT, which skips the ratio step.
				int range = 0;
				float ratio = 0.0f;
				float rankingRatio = 0.0f;
				float rankingRatioToPoint = 0.0f;
				if(_rankingGrade < RankingGrade.GRADE_DEFAULT)
				{
					// The tier's width is rangeMax - rangeMin of the reward at the grade's index.
					// The marker then uses the rank's position inside that width.
					range = missionRankingRankRewards[(int)_rankingGrade].rangeMax - missionRankingRankRewards[(int)_rankingGrade].rangeMin;
					// ratio is 0 at rangeMin and 1 at rangeMax. For example, rangeMin 11, rangeMax
					// 50 and rank 30 give 19 / 39 ≈ 0.49.
					ratio = (float)(missionRankingRanking.rank - missionRankingRankRewards[(int)_rankingGrade].rangeMin) / range;
					if(float.IsNaN(range))
					{
						range = 0;
					}
					// A tier whose min equals its max, with the rank on that value, gives 0 / 0 =
					// NaN. The ratio then falls back to 0.
					if(float.IsNaN(ratio))
					{
						ratio = 0;
					}
				}

				// Each grade has a base x and slides left by up to 83 to 90 units across its tier.
				// Continuing the example, GRADE2 with ratio 0.49 gives 185 - 40.4 ≈ 144.6.
				switch(_rankingGrade)
				{
				case RankingGrade.GRADE1:
					rankingRatio = -90 * ratio;
					rankingRatioToPoint = 290 + rankingRatio;
					break;
				case RankingGrade.GRADE2:
					rankingRatio = -83 * ratio;
					rankingRatioToPoint = 185 + rankingRatio;
					break;
				case RankingGrade.GRADE3:
					rankingRatio = -83 * ratio;
					rankingRatioToPoint = 86 + rankingRatio;
					break;
				case RankingGrade.GRADE4:
					rankingRatio = -86 * ratio;
					rankingRatioToPoint = -12 + rankingRatio;
					break;
				case RankingGrade.GRADE5:
					rankingRatio = -85 * ratio;
					rankingRatioToPoint = -112 + rankingRatio;
					break;
				case RankingGrade.GRADE_DEFAULT:
					// No tier places the marker at the far left position of -245.
					rankingRatioToPoint = -245;
					break;
				default:
					rankingRatioToPoint = -245;
					break;
				}
				// Only x varies; y stays fixed at 30.
				_repeatPanelRankingProgressPosition.transform.localPosition = new Vector3(rankingRatioToPoint, 30f, 0f);
			}

			/// <summary>
			/// ミッションリスト更新 (リピートパネル)
			/// </summary>
			private void UpdateRepeatPanelMissions()
			{
				// The repeat list appears only once all steps are done, which is the reverse of
				// UpdateMainPanelMissions.
				if(missionRankingRecord.step == RankingMissionStep.NONE)
				{
					// ミッションリスト表示
					_repeatPanelMissionListNotComplete.SetActive(false);
					_repeatPanelMissionList.SetActive(true);
					_repeatPanelMissionListItems.Clear();

					// アイテム削除
					NGUITools.DestroyChildren(_repeatPanelMissionList.transform);

					// アイテムをグリッドに追加
					for(var i = 0; i < missionRankingMissions.Count; i++)
					{
						GameObject listItem = NGUITools.AddChild(_repeatPanelMissionList, _repeatPanelMissionListItem);
						listItem.SetActive(true);
						MissionRankingListItem itemController = listItem.GetComponent<MissionRankingListItem>();
						itemController.Init(i, this);
						_repeatPanelMissionListItems.Add(itemController);
					}

					// リセット
					_repeatPanelMissionList.GetComponent<UIScrollView>().ResetPosition();
					_repeatPanelMissionList.GetComponent<UIGrid>().Reposition();
				}
				else
				{
					// 未達成表示
					_repeatPanelMissionListNotComplete.SetActive(true);
					_repeatPanelMissionList.SetActive(false);
				}

			}

			/// <summary>
			/// ミッションランキング更新
			/// </summary>
			public void UpdateMissionRanking()
			{
				// Refreshes after Accept or Change. The main mission list is rebuilt only while
				// the previous step is past NONE in enum order. The repeat marker uses the
				// _rankingGrade computed in Show.
				UpdateTopPanelButtonResource();
				if(_prevRankingMissionStep > RankingMissionStep.NONE)
				{
					UpdateMainPanelMissions();
				}
				UpdateRepeatPanelPoint();
				UpdateRepeatPanelRanking();
				UpdateRepeatPanelMissions();

				// ミッション到達通知終了チェック
				CheckMisstionRankingNewAchieved();
			}

			/// <summary>
			/// ミッションステップ決定後のPrevRankingMissionStepを更新
			/// </summary>
			private void SetMissionStep()
			{
				// Runs as the last queued action in Accept and Change. Until then, the earlier
				// actions see the old step.
				_prevRankingMissionStep = missionRankingRecord.step;
			}

			#endregion

			#endregion

			#region Action

			/// <summary>
			/// 報酬受取決定
			/// </summary>
			public void Accept(GoodsType goods, int amount , RewardResult missionRankingStepReward)
			{
				// 表示を更新した後に報酬獲得演出を表示
				Dictionary<System.Action, float> callback = new Dictionary<System.Action, float>();

				// ミッションランキング更新
				callback.Add(() =>
				{
					// Each entry pairs an action with the pause that follows it. ShowReceiveReward
					// runs them in the dictionary's enumeration order.
					UpdateMissionRanking();
				}, 0.0f);

				// ミッション報酬表示
				callback.Add(() =>
				{
					SetReward(
						goods,
						-1,
						amount,
						"MISSION"
					);
				}, 1.8f);

				// Point更新
				callback.Add(() =>
				{
					UpdateMainPanelPoint();
				}, 0.2f);

				// Check Achievement
				if(_prevRankingMissionStep != missionRankingRecord.step)
				{
					// ステップ達成演出表示
					callback.Add(() =>
					{
						// Reads _prevRankingMissionStep when it runs, not when it is queued.
						// Because SetMissionStep is queued last, the field still holds the step
						// that was just completed.
						AchievedNewStep(_prevRankingMissionStep);
					}, 3.5f);

					// ステップ報酬表示
					string step = _prevRankingMissionStep.ToString();
					// A step reward returned by the server takes precedence. Otherwise the reward
					// comes from missionRankingStepRewards, keyed by the previous step's name, for
					// example "STEP2". That name is captured as soon as Accept runs.
					if(missionRankingStepReward != null && missionRankingStepReward.goodsList != null && missionRankingStepReward.goodsList.Count > 0)
					{
						// サーバーからステップ報酬情報が取得できた場合
						callback.Add(() =>
						{
							SetReward(
								missionRankingStepReward.goodsList[0].goodsType,
								-1,
								missionRankingStepReward.goodsList[0].amount,
								"STEP"
							);
						}, 1.8f);
					}
					else
					{
						// ステップ報酬情報が取得できなかった場合は、MissionRankingInfoで取得した情報を使用する
						callback.Add(() =>
						{
							// Only this fallback passes a pet id, so a STEP4 pet reward shows the
							// pet. The server-result path passes -1 and always shows an item icon.
							SetReward(
								missionRankingStepRewards[step].goodsType,
								missionRankingStepRewards[step].petId,
								missionRankingStepRewards[step].amount,
								"STEP"
							);
						}, 1.8f);
					}
				}

				// ミッションステップ更新
				if(_prevRankingMissionStep > RankingMissionStep.NONE)
				{
					// Step widgets are refreshed only while the previous step was past NONE, which
					// matches the condition in UpdateMissionRanking.
					callback.Add(() =>
					{
						UpdateMainPanelSteps();
					}, 0.0f);
				}

				// ミッションランキング終了チェック
				if(_prevRankingMissionStep == RankingMissionStep.STEP4 && missionRankingRecord.step == RankingMissionStep.NONE)
				{
					callback.Add(() =>
					{
						// A move from STEP4 to NONE means every step is done, so the view switches
						// to the repeat panel.
						ShowRepeatPanel();
					}, 0.0f);
				}

				callback.Add(() =>
				{
					SetMissionStep();
				}, 0.0f);

				// Starts the queue. The reward popups timed by these pauses run as their own
				// coroutines.
				StartCoroutine(ShowReceiveReward(callback));
			}

			/// <summary>
			/// ランキングがシャッフル
			/// </summary>
			public void Change()
			{
				// 表示を更新した後に報酬獲得演出を表示
				Dictionary<System.Action, float> callback = new Dictionary<System.Action, float>();

				// ミッションランキング更新
				callback.Add(() =>
				{
					// Same queue as Accept but without reward popups or achievement effects. The
					// pause after the point update is 0.5 seconds.
					UpdateMissionRanking();
				}, 0.0f);

				// Point更新
				callback.Add(() =>
				{
					UpdateMainPanelPoint();
				}, 0.5f);

				// ミッションステップ更新
				if(_prevRankingMissionStep > RankingMissionStep.NONE)
				{
					callback.Add(() =>
					{
						UpdateMainPanelSteps();
					}, 0.0f);
				}

				// ミッションランキング終了チェック
				if(_prevRankingMissionStep == RankingMissionStep.STEP4 && missionRankingRecord.step == RankingMissionStep.NONE)
				{
					callback.Add(() =>
					{
						ShowRepeatPanel();
					}, 0.0f);
				}

				callback.Add(() =>
				{
					SetMissionStep();
				}, 0.0f);

				StartCoroutine(ShowReceiveReward(callback));
			}

			/// <summary>
			/// 報酬獲得演出
			/// </summary>
			private IEnumerator ShowReceiveReward(Dictionary<System.Action, float> callbacks)
			{
				foreach(var dic in callbacks)
				{
					// Each action runs, then the coroutine waits that entry's seconds before
					// running the next one.
					dic.Key.Invoke();
					yield return new WaitForSeconds(dic.Value);
				}

				yield return null;
			}

			/// <summary>
			/// 報酬の表示
			/// </summary>
			private void SetReward(GoodsType goods, int petCode, int amount, string rewardType)
			{
				// The popup stays visible for 1.8 seconds, the same length as the pause queued
				// after each SetReward in Accept.
				StartCoroutine(SetRewardEffect());

				string title = ScriptLocalization.Get("Sprite.World.Text02.mr_text_rewardpop_missionreward");
				// rewardType "STEP" picks the step reward title. Any other string keeps the
				// mission reward title.
				if(rewardType == "STEP")
				{
					title = ScriptLocalization.Get("Sprite.World.Text02.mr_text_rewardpop_stepreward");
				}
				_rewardItem.transform.Find("Title/Text").GetComponent<UISprite>().spriteName = title;
				_rewardItem.transform.Find("Title/Text").GetComponent<UISprite>().MakePixelPerfect();

				UISprite icon = _rewardItem.transform.Find("Item/Icon").GetComponent<UISprite>();
				UITexture pet = _rewardItem.transform.Find("Item/Pet").GetComponent<UITexture>();
				// A pet code of -1 shows the goods icon. Any other code hides the icon and shows
				// that pet's large texture.
				if(petCode == -1)
				{
					icon.gameObject.SetActive(true);
					pet.gameObject.SetActive(false);
					ItemManager.SetItemIcon(icon, goods);
				}
				else
				{
					icon.gameObject.SetActive(false);
					pet.gameObject.SetActive(true);
					pet.mainTexture = PetInspector.instance.GetTextureLarge(PetInspector.instance.GetPetInfo(petCode, false).petString);
					pet.MakePixelPerfect();
				}
				// The amount is shown with a leading "x", so 5 shows "x5".
				_rewardItem.transform.Find("Item/Text").GetComponent<UILabel>().text = "x" + amount.ToString();
			}

			private IEnumerator SetRewardEffect()
			{
				_rewardItem.SetActive(true);

				// The spinning effect is reset before playing so that it restarts on each reward.
				TweenRotation360 tr = _rewardItem.transform.Find("Effect").GetComponent<TweenRotation360>();
				tr.ResetToBeginning();
				tr.PlayForward();

				SoundManager.instance.PlaySound("stamp_event", false);

				yield return new WaitForSeconds(1.8f);

				_rewardItem.SetActive(false);
			}

			/// <summary>
			/// ステップ達成演出
			/// </summary>
			private void AchievedNewStep(RankingMissionStep step)
			{
				// Each call creates a new effect instance on the root panel's sorting layer and
				// initializes it with the completed step.
				var newAchieved = SceneManager.instance.AttachPrefab("Layers", "world", "MissionRankingPuzzleEffect");

				// レイヤー設定
				UIPanel panel = newAchieved.GetComponent<UIPanel>();
				panel.sortingLayerName = _rootPanel.sortingLayerName;

				// 初期化
				MissionRankingPuzzleEffect effect = newAchieved.GetComponent<MissionRankingPuzzleEffect>();
				effect.Initialize(step);
			}

			/// <summary>
			/// ミッション到達通知チェック
			/// </summary>
			private void CheckMisstionRankingNewAchieved()
			{
				// Returns early if any mission is achieved but not yet confirmed. An empty list,
				// or one where every mission is confirmed, clears the shared flag.
				for(int i = 0; i < missionRankingMissions.Count; i++)
				{
					if(missionRankingMissions[i].achieved && !missionRankingMissions[i].confirmed)
					{
						return;
					}
				}

				//全部確認したのでフラグを折る
				SharedData.instance.missionRankingNewAchieved = false;
				if(MenuManager.instance != null && MenuManager.instance.worldEventPop != null)
				{
					// After the flag is cleared, the world menu pop, if present, refreshes its
					// new-item icon.
					MenuManager.instance.worldEventPop.GetComponent<WorldMenuEventPop>().SetNewIcon();
				}
			}

			private void ShowMainPanel()
			{
				// With the flag false, forward play moves from the NONE layout set in Show toward
				// the main layout and switches the light off. Otherwise the prefab's tweens are
				// played in reverse.
				if(!_isFirstViewMainPanel)
				{
					_contentsPanelTP.PlayForward();
					_topPanelButtonTP.PlayForward();
					_topPanelRemainTimeTP.PlayForward();
					_topPanelBoardTP.PlayForward();
					_topPanelBoardTS.PlayForward();
					_topPanelBoardPanelTC.PlayForward();
					_topPanelBoardHolderTC.PlayForward();
					for(int i = 0; i < _topPanelBoardPuzzleTCs.Length; i++)
					{
						_topPanelBoardPuzzleTCs[i].PlayForward();
					}
					_topPanelRankRewardTP.PlayForward();
					_topPanelRankRewardTS.PlayForward();
					_topPanelRankRewardTitleTP.PlayForward();
					_topPanelRankRewardTitleTS.PlayForward();
					_topPanelRankRewardLight.SetActive(false);
				}
				else
				{
					_contentsPanelTP.PlayReverse();
					_topPanelButtonTP.PlayReverse();
					_topPanelRemainTimeTP.PlayReverse();
					_topPanelBoardTP.PlayReverse();
					_topPanelBoardTS.PlayReverse();
					_topPanelBoardPanelTC.PlayReverse();
					_topPanelBoardHolderTC.PlayReverse();
					for(int i = 0; i < _topPanelBoardPuzzleTCs.Length; i++)
					{
						_topPanelBoardPuzzleTCs[i].PlayReverse();
					}
					_topPanelRankRewardTP.PlayReverse();
					_topPanelRankRewardTS.PlayReverse();
					_topPanelRankRewardTitleTP.PlayReverse();
					_topPanelRankRewardTitleTS.PlayReverse();
				}
			}

			private void ShowRepeatPanel()
			{
				if(!_isFirstViewMainPanel)
				{
					// In the NONE case, the light comes back on only after the reward scale tween
					// finishes reversing.
					_topPanelRankRewardTS.SetOnFinished(() =>
					{
						_topPanelRankRewardLight.SetActive(true);
					});

					_contentsPanelTP.PlayReverse();
					_topPanelButtonTP.PlayReverse();
					_topPanelRemainTimeTP.PlayReverse();
					_topPanelBoardTP.PlayReverse();
					_topPanelBoardTS.PlayReverse();
					_topPanelBoardPanelTC.PlayReverse();
					_topPanelBoardHolderTC.PlayReverse();
					for(int i = 0; i < _topPanelBoardPuzzleTCs.Length; i++)
					{
						_topPanelBoardPuzzleTCs[i].PlayReverse();
					}
					_topPanelRankRewardTP.PlayReverse();
					_topPanelRankRewardTS.PlayReverse();
					_topPanelRankRewardTitleTP.PlayReverse();
					_topPanelRankRewardTitleTS.PlayReverse();
				}
				else
				{
					_contentsPanelTP.PlayForward();
					_topPanelButtonTP.PlayForward();
					_topPanelRemainTimeTP.PlayForward();
					_topPanelBoardTP.PlayForward();
					_topPanelBoardTS.PlayForward();
					_topPanelBoardPanelTC.PlayForward();
					_topPanelBoardHolderTC.PlayForward();
					for(int i = 0; i < _topPanelBoardPuzzleTCs.Length; i++)
					{
						_topPanelBoardPuzzleTCs[i].PlayForward();
					}
					_topPanelRankRewardTP.PlayForward();
					_topPanelRankRewardTS.PlayForward();
					_topPanelRankRewardTitleTP.PlayForward();
					_topPanelRankRewardTitleTS.PlayForward();
				}
			}

			/// <summary>
			/// ポイントランキング状態決定
			/// </summary>
			private void SetPointRankingGrade()
			{
				// The grade is the index of the first reward whose rangeMax is at or above the
				// rank. For example, maxima of 1, 10 and 100 with rank 7 give index 1, which is
				// GRADE2.
				_rankingGrade = RankingGrade.GRADE_DEFAULT;
				if(missionRankingRanking.rank > 0)
				{
					for(int i = 0; i < missionRankingRankRewards.Count; i++)
					{
						if(missionRankingRanking.rank <= missionRankingRankRewards[i].rangeMax)
						{
							_rankingGrade = (RankingGrade)i;
							break;
						}
					}
				}
			}

			/// <summary>
			/// ポイントランキング状態取得
			/// </summary>
			private string GetPointRankingGrade()
			{
				// A higher tier gets a higher-numbered sprite: GRADE1 maps to 06 and no tier maps
				// to 01.
				string gradeStr = "mr_lv_01_s";
				switch(_rankingGrade)
				{
				case RankingGrade.GRADE1:
					gradeStr = "mr_lv_06_s";
					break;
				case RankingGrade.GRADE2:
					gradeStr = "mr_lv_05_s";
					break;
				case RankingGrade.GRADE3:
					gradeStr = "mr_lv_04_s";
					break;
				case RankingGrade.GRADE4:
					gradeStr = "mr_lv_03_s";
					break;
				case RankingGrade.GRADE5:
					gradeStr = "mr_lv_02_s";
					break;
				default:
					gradeStr = "mr_lv_01_s";
					break;
				}

				return gradeStr;
			}

			/// <summary>
			/// ランキングのポップアップを表示
			/// </summary>
			private void ShowRanking()
			{
				SceneManager.instance.ShowLayer("MissionRankingInfoLayer");
			}

			/// <summary>
			/// ボーナスポップアップを表示
			/// </summary>
			private void ShowPointBonus()
			{
				// Passes this layer so that the bonus layer can read its data, and keeps the
				// current layer in place.
				SceneManager.instance.ShowLayer("MissionRankingBonusPointLayer", SceneManager.HidePrevLayerType.NONE, new object[] { this });
			}

			/// <summary>
			/// チュートリアルを表示
			/// </summary>
			private void ShowTutorial()
			{
				SceneManager.instance.ShowLayer("MissionRankingTutorialLayer");
			}

			/// <summary>
			/// ランキング報酬のポップアップを表示
			/// </summary>
			private void ShowRankingReward()
			{
				// Passes the rank reward list to the reward popup.
				SceneManager.instance.ShowLayer("MissionRankingRewardLayer", SceneManager.HidePrevLayerType.NONE, new object[] { missionRankingRankRewards });
			}

			/// <summary>
			/// コインショップを表示
			/// </summary>
			private void ShowCoinShop()
			{
				// Opens the shop on the coin group, with a return action that reopens this layer.
				// In game the layer is reopened without a hide type; elsewhere
				// HidePrevLayerType.ONE is used.
				SceneManager.instance.ShowLayer(
					"ShopLayer",
					SceneManager.HidePrevLayerType.ONE,
					new object[] {
					ProductGroup.COIN,
					null,
					new System.Action(() =>
					{
						if(ZenleTiaUtils.IsIngame())
						{
							//ブロストの時はイキナリ、Home画面に持っていかない
							SceneManager.instance.ShowLayer("MissionRankingLayer");
						}
						else
						{
							SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.ONE);
						}
					})
					}
				);
			}

			/// <summary>
			/// ダイヤショップを表示
			/// </summary>
			private void ShowDiamondShop()
			{
				// Same flow as ShowCoinShop, for the diamond group.
				SceneManager.instance.ShowLayer(
					"ShopLayer",
					SceneManager.HidePrevLayerType.ONE,
					new object[] {
					ProductGroup.DIAMOND,
					null,
					new System.Action(() =>
					{
						if(ZenleTiaUtils.IsIngame())
						{
							//ブロストの時はイキナリ、Home画面に持っていかない
							SceneManager.instance.ShowLayer("MissionRankingLayer");
						}
						else
						{
							SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.ONE);
						}
					})
					}
				);
			}

			/// <summary>
			/// ハートショップを表示
			/// </summary>
			private void ShowHeartShop()
			{
				// Same flow as ShowCoinShop, for the heart group.
				SceneManager.instance.ShowLayer(
					"ShopLayer", SceneManager.HidePrevLayerType.ONE,
					new object[] {
					ProductGroup.HEART,
					null,
					new System.Action(() =>
					{
						if(ZenleTiaUtils.IsIngame())
						{
							//ブロストの時はイキナリ、Home画面に持っていかない
							SceneManager.instance.ShowLayer("MissionRankingLayer");
						}
						else
						{
							SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.ONE);
						}
					})
					}
				);
			}

			/// <summary>
			/// ツールチップポップアップ
			/// </summary>
			public void ToolTip(GameObject rewardPoint)
			{
				SoundManager.instance.PlaySound("input_common", false);

				// A second tap hides an open tooltip and cancels its auto-hide timer.
				if(_tooltipPopup.activeSelf)
				{
					StopCoroutine("ToolTipPopupTimer");
					_tooltipPopup.SetActive(false);
				}
				else
				{
					// The tooltip is moved to the reward point's world position, then offset by 80
					// right and 10 up in local space.
					_tooltipPopup.transform.position = rewardPoint.transform.position;
					_tooltipPopup.transform.localPosition = new Vector3(
						_tooltipPopup.transform.localPosition.x + 80.0f,
						_tooltipPopup.transform.localPosition.y + 10.0f,
						0.0f
					);
					_tooltipPopup.SetActive(true);

					// 文言更新
					UILabel tooltip = _tooltipPopup.transform.Find("Text").GetComponent<UILabel>();
					// The localized text takes the current point bonus rate as its only argument.
					tooltip.text = string.Format(ScriptLocalization.Get("Text.MissionRanking.Tooltip"), missionRankingRecord.pointBonusRate);

					// 5秒後に非表示
					StartCoroutine("ToolTipPopupTimer");
				}
			}

			private IEnumerator ToolTipPopupTimer()
			{
				// Started by name so that ToolTip can stop it when the tooltip is toggled off
				// early.
				yield return new WaitForSeconds(5.0f);
				_tooltipPopup.SetActive(false);
			}

			/// <summary>
			/// ページを閉じる
			/// </summary>
			private void Close()
			{
				// Used both after a failed request and when the event countdown ends.
				SceneManager.instance.HideLayer();
			}

			#endregion
		}
	}
}
