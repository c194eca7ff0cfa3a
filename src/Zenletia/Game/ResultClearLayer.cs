/*
 * Shows the stage-clear screen. Initialize takes the GameResult and mission ranking event from
 * ResultManager on the GameManager object and fills in the panels and buttons for the current
 * mode: quest, bonus world, magic tower or normal. It then runs a timed chain of coroutines: the
 * stars are revealed, then a score or coin count-up runs with each bonus shown in turn. Every
 * count-up uses one shared set of fields that Update drives, so each step starts one with
 * StartUpdateLabel and yields while isDisplaying is true. Bonus popups set waiting and block until
 * OnCompleteBonusAnimation clears it. Retry, NextStage and Close hand control back through
 * ResultManager.NextStep.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Quest;
using Zenletia.Sugoroku;
using Zenletia.Support;
using Zenletia.World;
using Zenletia.Extensions;
using Zenletia.Magictower;
using ChartboostSDK;

namespace Zenletia.Game {
	/// <summary>
	/// The public fields are widgets wired in the scene. The private widget fields are looked up by
	/// hierarchy path in SetRefObject.
	/// </summary>
	public class ResultClearLayer : LayerManager {
		public GameObject gameManager;
		public GameObject resultAnimation;
		public GameObject stageNum;
		public GameObject[] stars;
		public GameObject[] particles;
		public UILabel score;
		public UILabel coin;
		public UILabel diamond;
		public GameObject diamondObject;
		public UISprite diamondSprite;
		public UILabel blockForBonusWorld;
		public UILabel coinForBonusWorld;
		public UILabel diamondForBonusWorld;
		public GameObject diamondObjectForBonusWorld;
		public UISprite diamondSpriteForBonusWorld;
		/// <summary>
		/// SetCostume turns on either the Default child or the Costume child of this object.
		/// </summary>
		GameObject panda;
		public GameObject ranking;
		public GameObject quest;
		public GameObject retry;
		public GameObject next;
		public GameObject home;
		public GameObject borderForNormal;
		public GameObject bottomPanelForBonusWorld;
		public GameObject borderForBonusWorld;
		public GameObject bonus;
		public GameObject bossBonus;
		public GameObject petBonus;
		public GameObject specialBonus;
		public GameObject eventBonus;
		public GameObject costumeBonus;
		public GameObject starBonus;
		public ParticleSystem bonusParticle;
		public ParticleSystem scoreBonusParticle;
		public ParticleSystem bonusParticleForBonusWorld;
		public GameObject frameBgNormalWorld;
		public GameObject frameBgBonusWorld;
		public GameObject textXForBonusWorld;
		public UIGrid treasureBonusGrid;

		/// <summary>
		/// Read from ResultManager in Initialize. ShowButton and every display step read it, so it
		/// must be assigned before they run.
		/// </summary>
		GameResult result;
		MissionRankingEvent missionRankingEvent;
		GameObject medalFrame;
		GameObject medalEffect;
		UILabel medalAmount;
		GameObject medalNew;
		UISprite medalNewIcon;
		GameObject missionRanking;
		GameObject missionRankingNew;
		GameObject spiritFeed;

		/// <summary>
		/// Local positions for the bonus particle. The normal spot is used for coin gains and the
		/// special-stage spot for a special gift that is not coins.
		/// </summary>
		Vector3 bonusParticleNormalPosition = new Vector3(-85f, -75f, 0f);
		Vector3 bonusParticleSpecialStagePosition = new Vector3(75f, -75f, 0f);

		/// <summary>
		/// Set true before each bonus popup, and the running coroutine yields until
		/// OnCompleteBonusAnimation resets it. If that callback never fires, the sequence stops at
		/// that bonus.
		/// </summary>
		bool waiting = false;
		public GameObject magictower;
		public GameObject _magictowerBg_Normal;
		public GameObject _magictowerBg_AllClear;

		/// <summary>
		/// Start position handed to the base LayerManager for this layer.
		/// </summary>
		protected override Vector3 GetInitPosition () {
			return new Vector3(0f, 470f, 0f);
		}

		/// <summary>
		/// Count-up state shared by StartUpdateLabel and Update. Only one label can animate at a
		/// time, so callers wait for isDisplaying to turn false before starting the next.
		/// </summary>
		private UILabel upgradeLabel;
		private int targetValue;
		private int startValue;
		private int displayValue;
		private float displayStartTime;
		/// <summary>
		/// Length of every count-up, in seconds.
		/// </summary>
		private float duration = 0.5f;
		private bool isDisplaying;
		/// <summary>
		/// When true, Update prints the value as minutes:seconds instead of a grouped number.
		/// </summary>
		private bool isTime;

		/// <summary>
		/// The result is read before ShowButton, which needs it. SetRefObject must run before the
		/// mission ranking and spirit feed blocks, because they use the objects it finds.
		/// </summary>
		public override void Initialize (object[] param) {
			gameManager = GameObject.Find ("GameManager");
			resultAnimation = GameObject.Find ("ResultAnimation");
			result = gameManager.GetComponent<ResultManager> ().result;
			missionRankingEvent = gameManager.GetComponent<ResultManager> ().missionRankingEvent;

			base.Initialize (param);

			SetRefObject ();

			ShowButton ();

			// The bonus popups stay hidden until the score sequence turns them on one at a time.
			bonus.SetActive (false);
			petBonus.SetActive (false);
			specialBonus.SetActive (false);
			eventBonus.SetActive (false);

			borderForNormal.SetActive (false);
			bottomPanelForBonusWorld.SetActive (false);
			borderForBonusWorld.SetActive (false);

			textXForBonusWorld.SetActive (false);

			// ミッションランキング
			if (missionRankingEvent != null && missionRankingEvent.remainSecondsMissionRankingEnd > 0) {
				this.missionRanking.SetActive (true);
				if (SharedData.instance.missionRankingNewAchieved) {
					this.missionRankingNew.SetActive (true);
					// The named coroutine is stopped before it is started, so repeated calls keep
					// only one blink loop running.
					StopCoroutine ("MenuMissionRankingNewAnim");
					StartCoroutine ("MenuMissionRankingNewAnim");
				} else {
					this.missionRankingNew.SetActive (false);
				}
			} else {
				this.missionRanking.SetActive (false);
			}

			// The feed reward icon and amount appear only when the result carries one.
			if (result.feedReward == null) {
				spiritFeed.SetActive(false);
			} else {
				spiritFeed.SetActive (true);
				ItemManager.SetItemIcon(spiritFeed.transform.Find ("Icon").GetComponent<UISprite> (), result.feedReward);
				spiritFeed.transform.Find ("Amount").GetComponent<UILabel> ().text = result.feedReward.amount.ToString ();
			}

			// No direction and zero duration make the layer appear at once. The result display
			// then starts from the Show callback.
			Hashtable showParams = new Hashtable ();
			showParams.Add ("direction", LayerManager.Direction.NONE);
			showParams.Add ("duration", 0f);
			Show (() => {
				ShowResultInfo ();

				// The ticket notice is attached after the result info has started.
				if (result.givedSpiritDrawTicket) {
					SingletonGameobject<SpiritManager>.instance.AttachNoticePrefab ();
				}
			}, showParams);
		}

		/// <summary>
		/// Each lookup uses a fixed child path. If a child is renamed or moved, Find returns null
		/// and the following member access throws.
		/// </summary>
		private void SetRefObject () {
			panda = transform.Find ("Top/Body/Panda").gameObject;
			medalFrame = transform.Find ("Top/Body/Medal/Body").gameObject;
			medalEffect = transform.Find ("Top/Body/Medal/Body/Effect").gameObject;
			medalAmount = transform.Find ("Top/Body/Medal/Body/Amount").GetComponent<UILabel> ();
			medalNew = transform.Find ("Top/Body/Medal/Body/New").gameObject;
			medalNewIcon = transform.Find ("Top/Body/Medal/Body/New/Icon").GetComponent<UISprite> ();
			missionRanking = transform.Find ("Top/MissionRanking").gameObject;
			missionRankingNew = transform.Find ("Top/MissionRanking/New").gameObject;
			spiritFeed = transform.Find ("Top/Body/SpiritFeed").gameObject;
		}

		/// <summary>
		/// The default costume just turns on a child. Any other costume is attached to the Costume
		/// child at a fixed position and scale and put on this layer's sorting layer. A shadow
		/// prefab is added, and the child named after the active costume id is shown; if there is
		/// none, a copy of "ct_5" is renamed to that id and placed at a fixed offset.
		/// </summary>
		private void SetCostume () {
			if (CostumeInspector.instance.IsDefaultCosumeByMe ()) {
				panda.transform.Find("Default").gameObject.SetActive(true);
			} else {
				Vector3 position = new Vector3(220f, -500f, 0f);
				Vector3 scale = new Vector3(70f, 70f, 0f);

				panda.transform.Find("Costume").gameObject.SetActive(true);
				var costumeObj = CostumeInspector.instance.AttachCostumeObjectByMe(panda.transform.Find("Costume").gameObject, "tantanshop_zenletia_spine", position, scale,null);
				ZenleTiaUtils.SetToSameSortingLayer (costumeObj, gameObject);
				GameObject shadowObject = NGUITools.AddChild (panda.transform.Find ("Costume").gameObject, (AssetBundleManager.instance.LoadFrom<GameObject> ("costume", "ResultClearShadow", true)));
				Transform obj = shadowObject.transform.Find(CostumeInspector.instance.GetMyActiveCostumeId());
				if (obj != null) {
					obj.gameObject.SetActive(true);
				} else {
					var newShadow = NGUITools.AddChild (shadowObject, shadowObject.transform.Find ("ct_5").gameObject);
					newShadow.name = CostumeInspector.instance.GetMyActiveCostumeId ();
					newShadow.SetActive (true);
					newShadow.transform.localPosition = new Vector3 (212f, -415f, 0f);
					newShadow.transform.localScale = new Vector3 (1.3f, 1.0f, 1.0f);
				}
			}
		}

		/// <summary>
		/// Exactly one button is turned on: home in the bonus world, next on a first clear, retry
		/// otherwise.
		/// </summary>
		private void ShowButton () {
            if (ZenleTiaUtils.IsBonusIngame ()) {
				home.SetActive (true);
			} else if (result.firstClear) {
                next.SetActive(true);
			} else {
                retry.SetActive (true);
			}
		}

		
		/// <summary>
		/// Interstitial counter. m_Advertising_Count is a string parsed on every call, and a
		/// non-numeric value throws. With a count of "3", the number goes 1→2→3, and on the third
		/// call the ad shows and the number resets to 1. This only happens on Android; on other
		/// platforms the number stays at the threshold and is not incremented again.
		/// </summary>
		private void ShowResultInfo () {
			Debug.Log("Advertising_Num : " + SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num);
			//インタースティシャル広告
			if (SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num >= int.Parse (SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Count)) {
				if (Application.platform == RuntimePlatform.Android) {
					//Chartboost
					Chartboost.showInterstitial(CBLocation.HomeScreen);
					SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num = 1;
				}
			} else {
				SingletonGameobject<CFaceBook_Manager>.instance.m_Advertising_Num++;
			}

			// All three mode panels are hidden first, then the branch below turns on the one for
			// this mode.
			ranking.SetActive (false);
			quest.SetActive (false);
			magictower.SetActive (false);

			if (ZenleTiaUtils.IsQuestIngame ()) {
				quest.SetActive (true);
				borderForNormal.SetActive (true);
				
				// After the quest world is cleared, the comment box is resized and recentred for
				// the boss text and the time display is hidden.
				if (SharedData.instance.clearQuestWorld) {
					quest.transform.Find ("Boss/Char").GetComponent<UISprite> ().spriteName = "lg_csc_boss";
					quest.transform.Find ("Comment/Frame").GetComponent<UISprite> ().height = 220;
					quest.transform.Find ("Comment/Text").transform.localPosition = new Vector3 (-170f, -33f,0f);
					quest.transform.Find ("Comment/Text").GetComponent<UILabel> ().height = 190;
					quest.transform.Find ("Comment/Text").GetComponent<UILabel> ().pivot = UIWidget.Pivot.Center;
					quest.transform.Find ("Comment/Text").GetComponent<UILabel> ().text = ScriptLocalization.Get ("Text.QuestWorld.BossComment2");
					quest.transform.Find ("Time").gameObject.SetActive (false);
				} else {
					// Splits the remaining seconds into days and hours. For example, 190000
					// seconds gives 2 days and 17200/3600 = 4 hours. Under one day, 5000 seconds
					// gives 1 hour and 1400/60 = 23 minutes.
					int remainDays = SharedData.instance.questWorldRemainSeconds / 86400;

					if (remainDays > 0) {
						int remainHours = (SharedData.instance.questWorldRemainSeconds % 86400) / 3600;
						quest.transform.Find ("Time/Text").GetComponent<UILabel> ().text = string.Format (ScriptLocalization.Get ("Text.QuestWorld.LeftTime1"), remainDays, remainHours);                        

					} else {
						int remainHours = SharedData.instance.questWorldRemainSeconds / 3600;
						int remainMinutes = (SharedData.instance.questWorldRemainSeconds % 3600) / 60;
						quest.transform.Find ("Time/Text").GetComponent<UILabel> ().text = string.Format (ScriptLocalization.Get ("Text.QuestWorld.LeftTime2"), remainHours, remainMinutes);
					}    
					// Reward type 6 fills the boss comment with the pet word; any other type uses
					// the treasure word.
					if (QuestWorldManager.instance.questWorld.rewardType == 6) {
						quest.transform.Find ("Comment/Text").GetComponent<UILabel> ().text = string.Format (ScriptLocalization.Get ("Text.QuestWorld.BossComment3"), ScriptLocalization.Get ("Text.Word.Pet"));
					} else {
						quest.transform.Find ("Comment/Text").GetComponent<UILabel> ().text = string.Format (ScriptLocalization.Get ("Text.QuestWorld.BossComment1"), ScriptLocalization.Get ("Text.Word.Treasure"));
					}
				}
			} else if (ZenleTiaUtils.IsBonusIngame ()) {
				borderForBonusWorld.SetActive (true);
				bottomPanelForBonusWorld.SetActive (true);
			} else if (ZenleTiaUtils.IsMagicTowerIngame ()) {
				magictower.SetActive (true);
				// The all-clear background is used when the tower is flagged cleared or the
				// current stage has reached stageCount.
				if (SharedData.instance.magicTowerAllClear || SharedData.instance.magicTower.stageCount <= ZenleTiaUtils.GetIngameCurrentStage ()) {
					_magictowerBg_Normal.SetActive(false);
					_magictowerBg_AllClear.SetActive(true);
				} else {
					_magictowerBg_Normal.SetActive(true);
					_magictowerBg_AllClear.SetActive(false);
				}

				// Magic tower shows the stage number but no ranking.
				stageNum.SetActive (true);
				stageNum.transform.Find ("Num").GetComponent<UILabel> ().text = ZenleTiaUtils.GetIngameCurrentStage ().ToString ();

				borderForNormal.SetActive (true);
			} else {
				// A normal stage shows the stage number and the friend ranking.
				stageNum.SetActive (true);
				stageNum.transform.Find ("Num").GetComponent<UILabel> ().text = ZenleTiaUtils.GetIngameCurrentStage ().ToString ();
				int tmpStage = int.Parse ( stageNum.transform.Find ("Num").GetComponent<UILabel> ().text);
				ranking.SetActive (true);
				borderForNormal.SetActive (true);
				ranking.GetComponent<StageRanking> ().ShowRanking (result.friendRankings, result.bestRanking);
			}

			// Treasure and spin rewards are shown as one list, with one grid entry per goods type
			// after merging.
			List<Goods> rewards = MergeRewards (result.treasureRewards, result.spinRewards);

			if (rewards != null && rewards.Count > 0) {
				foreach (Goods g in rewards) {
					DisplayGoods.FromGoods (g, treasureBonusGrid.gameObject, true);
				}

				// Makes the grid lay out the entries just added.
				treasureBonusGrid.repositionNow = true;
			}

			// ここから順番に表示する
			ChangeFrameBG ();
			// The costume is set up before the star coroutine starts. From here on, everything
			// runs on timers.
			SetCostume ();
			StartCoroutine (PerformStarAnimation ());
		}

		/// <summary>
		/// If one list is null, the other is returned; if both are null, null is returned.
		/// Otherwise list1 is changed in place: each entry absorbs the amount of the first list2
		/// entry with the same goodsType, that entry is removed from list2, and whatever is left in
		/// list2 is appended. For example, [COIN 10] and [COIN 5, HEART 2] become [COIN 15, HEART
		/// 2]. The result's own lists are therefore modified.
		/// </summary>
		private List<Goods> MergeRewards (List<Goods> list1, List<Goods> list2) {
			if (list1 == null && list2 == null) {
				return null;
			}

			if (list1 == null) {
				return list2;
			}

			if (list2 == null) {
				return list1;
			}

			for (int i = 0; i < list1.Count; i++) {
				int index = list2.FindIndex ((Goods r) => r.goodsType == list1[i].goodsType);

				if (index > -1) {
					list1 [i].amount += list2 [index].amount;
					list2.RemoveAt (index);
				}
			}

			list1.AddRange (list2);

			return list1;
		}

		/// <summary>
		/// Exactly one frame background is shown: the bonus-world frame in the bonus world, the
		/// normal frame otherwise.
		/// </summary>
		private void ChangeFrameBG () {
			frameBgNormalWorld.SetActive (false);
			frameBgBonusWorld.SetActive (false);

			if (ZenleTiaUtils.IsBonusIngame ()) {
				frameBgBonusWorld.SetActive (true);
			} else {
				frameBgNormalWorld.SetActive (true);
			}
		}

		/// <summary>
		/// After one second, clearGrade stars are revealed, each with its own sound followed by a
		/// 0.35 s wait and a shake. The mode sequence and the medal display then start together,
		/// because StartCoroutine does not wait for the sequence to finish.
		/// </summary>
		private IEnumerator PerformStarAnimation () {
			yield return new WaitForSeconds (1f);
			for (int i = 0; i < result.clearGrade; i++) {
				stars [i].SetActive (true);
				SoundManager.instance.PlaySound("result_success_star_" + (i + 1), false);
				yield return new WaitForSeconds (0.35f);
				gameObject.Shake ();
			}

			// ごちそうワールドなら（コイン計算）
			if (ZenleTiaUtils.IsBonusIngame ()) {
				StartCoroutine (PerformBonusWorldAnimation ());
			} else {
				StartCoroutine (PerformScoreAnimation ());
			}

			if (result.medalPoint > 0) {
				ShowCollectedMedal ();
			}
		}

		/// <summary>
		/// The earned points are shown first. When the position tween finishes, the label switches
		/// to the running total and the effect turns on.
		/// </summary>
		private void ShowCollectedMedal () {
			SoundManager.instance.PlaySound ("medal_info", false);
			medalFrame.SetActive (true);
			medalAmount.text = result.medalPoint.ToString ();
			TweenPosition tp = medalFrame.GetComponent<TweenPosition> ();
			tp.AddOnFinished (new EventDelegate.Callback (() => {
				SoundManager.instance.PlaySound ("medal_score", false);
				medalEffect.SetActive (true);
				medalAmount.text = result.medalPointTotal.ToString ();
			}));
			tp.PlayForward ();
			ShowMedalPointNew ();
		}

		/// <summary>
		/// Also called back from the medal slot layer, so it both starts and stops the blink
		/// depending on the current flag.
		/// </summary>
		private void ShowMedalPointNew () {
			if (SharedData.instance.medalPointNew) {
				medalNew.SetActive (true);
				StartCoroutine ("BlinkMedalPointNew");
			} else {
				StopCoroutine ("BlinkMedalPointNew");
				medalNew.SetActive (false);
			}
		}

		/// <summary>
		/// Index alternates 1→2→1, so the first sprite shown is event_new_2. The loop never ends by
		/// itself; it runs until it is stopped by name.
		/// </summary>
		private IEnumerator BlinkMedalPointNew () {
			int index = 1;
			while (true) {
				index = (index % 2) + 1;
				medalNewIcon.spriteName = "event_new_" + index;
				yield return new WaitForSeconds (0.5f);
			}
		}

		/// <summary>
		/// Turns on the particle at index 0 of particles.
		/// </summary>
		public void FirstStarParticle () {
			particles [0].SetActive (true);
		}

		/// <summary>
		/// Turns on the particle at index 1 of particles.
		/// </summary>
		public void SecondStarParticle () {
			particles [1].SetActive (true);
		}

		/// <summary>
		/// Turns on the particle at index 2 of particles.
		/// </summary>
		public void ThirdStarParticle () {
			particles [2].SetActive (true);
		}

		/// <summary>
		/// The score first counts up without the pet, treasure and costume scores, and each bonus
		/// then adds its share back. For example, a score of 1000 with petScore 100 and
		/// treasureScore 50 counts 0→850, then 850→950, then 950→1000. Coins start from clearCoin.
		/// </summary>
		private IEnumerator PerformScoreAnimation () {
			eventBonus.SetActive (false);
			petBonus.SetActive (false);
			specialBonus.SetActive (false);

			yield return new WaitForSeconds (1f);
			int gameScore = result.score;
			// These hold the value reached by the latest bonus. After each bonus block the running
			// totals are raised to them, so the next bonus counts up from where the last one
			// ended.
			int nextGameScore = 0;
			int gameCoin = result.clearCoin;
			int nextGameCoin = 0;

			if (result.petScore > 0) {
				gameScore -= result.petScore;
			}
			if (result.treasureScore > 0) {
				gameScore -= result.treasureScore;
			}
			if (result.costumeScore > 0) {
				gameScore -= result.costumeScore;
			}

			StartUpdateLabel (score, gameScore, 0, false);
			while (isDisplaying) {
				yield return null;
			}

			StartUpdateLabel (coin, gameCoin, 0, false);
			while (isDisplaying) {
				yield return null;
			}

			// The boss reward only adds coins; a null reward or a zero amount skips the popup.
			if (result.bossStageReward != null) {
				if (result.bossStageReward.rewardAmount > 0) {
					waiting = true;
					bossBonus.SetActive (true);
					SoundManager.instance.PlaySound ("pet_special_reward", false);
					PlayBonusAnimation ();
					while (waiting) {
						yield return null;
					}

					// The popup is hidden before the count-up, so the particle and the number
					// change follow the popup rather than overlapping it.
					bonus.SetActive (false);
					bossBonus.SetActive (false);
					gameObject.Shake ();

					if (result.bossStageReward.rewardAmount > 0) {
						nextGameCoin = gameCoin + result.bossStageReward.rewardAmount;

						bonusParticle.gameObject.transform.localPosition = bonusParticleNormalPosition;
						bonusParticle.Play ();
						StartUpdateLabel (coin, nextGameCoin, gameCoin, false);
						while (isDisplaying) {
							yield return null;
						}
					}
				}
			}

			if (nextGameCoin > gameCoin) {
				gameCoin = nextGameCoin;
			}

			// The pet bonus adds to the score first and then to coins; either amount alone is
			// enough to show the popup.
			if (result.petCoin > 0 || result.petScore > 0) {
				waiting = true;
				petBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				petBonus.SetActive (false);
				gameObject.Shake ();

				if (result.petScore > 0) {
					nextGameScore = gameScore + result.petScore;

					scoreBonusParticle.Play ();
					StartUpdateLabel (score, nextGameScore, gameScore, false);
					while (isDisplaying) {
						yield return null;
					}
				}

				if (result.petCoin > 0) {
					nextGameCoin = gameCoin + result.petCoin;

					bonusParticle.gameObject.transform.localPosition = bonusParticleNormalPosition;
					bonusParticle.Play ();
					StartUpdateLabel (coin, nextGameCoin, gameCoin, false);
					while (isDisplaying) {
						yield return null;
					}
				}
			}

			if (nextGameScore > gameScore) {
				gameScore = nextGameScore;
			}
			if (nextGameCoin > gameCoin) {
				gameCoin = nextGameCoin;
			}

			// The treasure bonus follows the same score-then-coin pattern, starting from the
			// totals left by the pet bonus.
			if (result.treasureCoin > 0 || result.treasureScore > 0) {
				waiting = true;
				eventBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				eventBonus.SetActive (false);
				gameObject.Shake ();

				if (result.treasureScore > 0) {
					nextGameScore = gameScore + result.treasureScore;

					scoreBonusParticle.Play ();
					StartUpdateLabel (score, nextGameScore, gameScore, false);
					while (isDisplaying) {
						yield return null;
					}
				}

				if (result.treasureCoin > 0) {
					nextGameCoin = gameCoin + result.treasureCoin;

					bonusParticle.gameObject.transform.localPosition = bonusParticleNormalPosition;
					bonusParticle.Play ();
					StartUpdateLabel (coin, nextGameCoin, gameCoin, false);
					while (isDisplaying) {
						yield return null;
					}
				}
			}

			if (nextGameScore > gameScore) {
				gameScore = nextGameScore;
			}
			if (nextGameCoin > gameCoin) {
				gameCoin = nextGameCoin;
			}

			// The costume bonus follows the same pattern, starting from the totals left by the
			// treasure bonus.
			if (result.costumeCoin > 0 || result.costumeScore > 0) {
				waiting = true;
				costumeBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				costumeBonus.SetActive (false);
				gameObject.Shake ();

				if (result.costumeScore > 0) {
					nextGameScore = gameScore + result.costumeScore;

					scoreBonusParticle.Play ();
					StartUpdateLabel (score, nextGameScore, gameScore, false);
					while (isDisplaying) {
						yield return null;
					}
				}

				if (result.costumeCoin > 0) {
					nextGameCoin = gameCoin + result.costumeCoin;

					bonusParticle.gameObject.transform.localPosition = bonusParticleNormalPosition;
					bonusParticle.Play ();
					StartUpdateLabel (coin, nextGameCoin, gameCoin, false);
					while (isDisplaying) {
						yield return null;
					}
				}
			}

			if (nextGameScore > gameScore) {
				gameScore = nextGameScore;
			}
			if (nextGameCoin > gameCoin) {
				gameCoin = nextGameCoin;
			}

			// A coin gift continues the coin count-up. Any other gift sets the diamond label with
			// the gift's icon. When no gift is present, only the first-clear rewards are shown.
			if (result.specialGift != null && result.specialGift.amount > 0) {
				ItemManager.SetItemIcon (diamondSprite, result.specialGift.goodsType);

				waiting = true;
				specialBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				specialBonus.SetActive (false);

				if (result.specialGift.goodsType == GoodsType.COIN) {
					bonusParticle.gameObject.transform.localPosition = bonusParticleNormalPosition;
				} else {
					bonusParticle.gameObject.transform.localPosition = bonusParticleSpecialStagePosition;
				}

				bonusParticle.Play ();
				gameObject.Shake ();

				if (result.specialGift.goodsType == GoodsType.COIN) {
					nextGameCoin = gameCoin + result.specialGift.amount;
					StartUpdateLabel (coin, nextGameCoin, gameCoin, false);
					while (isDisplaying) {
						yield return null;
					}
				} else {
					// For a HEART gift, first-clear HEART rewards are added. For example, a gift
					// of 3 with a first-clear reward of 2 shows 5, overwriting the 2 that
					// ShowFirstClearEventReward wrote.
					int eventDiamond = result.specialGift.amount;

					if (result.specialGift.goodsType == GoodsType.HEART) {
						eventDiamond += ShowFirstClearEventReward ();
					}

					diamond.text = eventDiamond.ToString ();
					diamondObject.SetActive (true);
				}
			} else {
				ShowFirstClearEventReward ();
			}
		}
			
		// 初回クリアだったら、初回クリア時にもらったダイヤを表示する
		private int ShowFirstClearEventReward () {
			if (result.firstClearEventRewards != null) {
				int eventDiamond = 0;

				for (int i = 0; i < result.firstClearEventRewards.Count; i++ ) {
					if (result.firstClearEventRewards [i].goodsType == GoodsType.HEART) {
						eventDiamond += result.firstClearEventRewards [i].amount;
						ItemManager.SetItemIcon (diamondSprite, result.firstClearEventRewards [i].goodsType);
					}
				}
				diamond.text = eventDiamond.ToString ();
				diamondObject.SetActive (true);

				return eventDiamond;
			}

			return 0;
		}

		/// <summary>
		/// Counts the removed blocks and then the coins. Each bonus counts from the previous
		/// cumulative sum to the new one, built straight from the result fields. For example,
		/// clearCoin 100, clearGradeCoin 20 and petCoin 30 give 0→100, 100→120, then 120→150.
		/// </summary>
		private IEnumerator PerformBonusWorldAnimation () {
			eventBonus.SetActive (false);
			petBonus.SetActive (false);
			specialBonus.SetActive (false);
			starBonus.SetActive (false);

			yield return new WaitForSeconds (1f);

			textXForBonusWorld.SetActive (true);

			// The block count comes from the GameManager component, not from the result.
			StartUpdateLabel (blockForBonusWorld, gameManager.GetComponent<GameManager> ().removedBlockCount, 0, false);
			while (isDisplaying) {
				yield return null;
			}
				
			StartUpdateLabel (coinForBonusWorld, result.clearCoin, 0, false);
			while (isDisplaying) {
				yield return null;
			}

			if (result.clearGradeCoin > 0) {
				waiting = true;
				starBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				starBonus.SetActive (false);
				gameObject.Shake ();

				bonusParticleForBonusWorld.gameObject.transform.localPosition = bonusParticleNormalPosition;
				bonusParticleForBonusWorld.Play ();
				StartUpdateLabel (coinForBonusWorld, result.clearGradeCoin + result.clearCoin, result.clearCoin, false);
				while (isDisplaying) {
					yield return null;
				}
			}

			if (result.petCoin > 0) {
				waiting = true;
				petBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				petBonus.SetActive (false);
				gameObject.Shake ();

				bonusParticleForBonusWorld.gameObject.transform.localPosition = bonusParticleNormalPosition;
				bonusParticleForBonusWorld.Play ();
				StartUpdateLabel (coinForBonusWorld, result.petCoin + result.clearGradeCoin + result.clearCoin, result.clearGradeCoin + result.clearCoin, false);
				while (isDisplaying) {
					yield return null;
				}
			}

			if (result.treasureCoin > 0) {
				waiting = true;
				eventBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				eventBonus.SetActive (false);
				gameObject.Shake ();

				bonusParticleForBonusWorld.gameObject.transform.localPosition = bonusParticleNormalPosition;
				bonusParticleForBonusWorld.Play ();
				StartUpdateLabel (coinForBonusWorld, result.treasureCoin + result.petCoin + result.clearGradeCoin + result.clearCoin, result.petCoin + result.clearGradeCoin + result.clearCoin, false);
				while (isDisplaying) {
					yield return null;
				}
			}

			// A coin gift extends the coin total. Any other gift only fills the bonus-world
			// diamond label.
			if (result.specialGift != null && result.specialGift.amount > 0) {
				ItemManager.SetItemIcon (diamondSpriteForBonusWorld, result.specialGift.goodsType);

				waiting = true;
				specialBonus.SetActive (true);
				SoundManager.instance.PlaySound ("pet_special_reward", false);
				PlayBonusAnimation ();
				while (waiting) {
					yield return null;
				}

				bonus.SetActive (false);
				specialBonus.SetActive (false);

				if (result.specialGift.goodsType == GoodsType.COIN) {
					bonusParticleForBonusWorld.gameObject.transform.localPosition = bonusParticleNormalPosition;
				} else {
					bonusParticleForBonusWorld.gameObject.transform.localPosition = bonusParticleSpecialStagePosition;
				}

				bonusParticleForBonusWorld.Play ();
				gameObject.Shake ();

				if (result.specialGift.goodsType == GoodsType.COIN) {
					StartUpdateLabel (coinForBonusWorld, result.treasureCoin + result.clearGradeCoin + result.petCoin + result.clearCoin + result.specialGift.amount, result.treasureCoin + result.clearGradeCoin + result.petCoin + result.clearCoin, false);
					while (isDisplaying) {
						yield return null;
					}
				} else {
					diamondForBonusWorld.text = result.specialGift.amount.ToString ();
					diamondObjectForBonusWorld.SetActive (true);
				}
			}
		}

		/// <summary>
		/// Every tweener on the bonus object is rewound before it plays, so the popup replays from
		/// the start each time it is reused.
		/// </summary>
		private void PlayBonusAnimation () {
			bonus.SetActive (true);

			UITweener[] tweens = bonus.GetComponents<UITweener> ();

			foreach (UITweener tw in tweens) {
				tw.ResetToBeginning ();
				tw.PlayForward ();
			}
		}

		/// <summary>
		/// Only records the target. Update does the animating from the next frame, and the caller
		/// must wait while isDisplaying is true.
		/// </summary>
		private void StartUpdateLabel (UILabel label, int to, int from, bool time) {
			upgradeLabel = label;
			targetValue = to;
			startValue = from;
			displayStartTime = Time.time;

			isDisplaying = true;
			isTime = time;
		}

		/// <summary>
		/// Lerp clamps its fraction to 0..1, and CeilToInt rounds up. Counting 100→120 reads 110 at
		/// 0.25 s and lands on 120 at 0.5 s. If the target is below the start, the first frame
		/// already satisfies the check and jumps straight to the target. In time mode, 125 shows as
		/// "02:05".
		/// </summary>
		private void Update () {
			if (isDisplaying) {
				displayValue = Mathf.CeilToInt ( Mathf.Lerp (startValue, targetValue, (Time.time - displayStartTime) / duration ));

				if (displayValue >= targetValue) {
					displayValue = targetValue;
					isDisplaying = false;
				}

				if (isTime) {
					upgradeLabel.text = string.Format ("{0:D2}:{1:D2}", (displayValue / 60), (displayValue % 60));
				} else {
					upgradeLabel.text = displayValue.ToString ("N0");
				}
			}
		}

		/// <summary>
		/// The shared flags are written inside the hide callback, before NextStep, so the next step
		/// sees them.
		/// </summary>
		private void Close () {
			SceneManager.instance.HideLayer(() => {
				SharedData.instance.goToCurrnentStage = SharedData.instance.stage;
                SharedData.instance.isMagicTowerNextStageOpen = true;
                SharedData.instance.isMagicTowerAreaRewardReceived = false;
				gameManager.GetComponent<ResultManager>().NextStep();
            });
		}

		/// <summary>
		/// Advances without hiding this layer, unlike Close.
		/// </summary>
		private void Retry () {
			SharedData.instance.isRetry = true;
			gameManager.GetComponent<ResultManager> ().NextStep ();
		}

		/// <summary>
		/// The next-stage flag must be set before Close runs NextStep.
		/// </summary>
		private void NextStage () {
			SharedData.instance.isPlayNextStage = true;
			Close ();
		}

		/// <summary>
		/// Releases the coroutine waiting on the current bonus popup.
		/// </summary>
		public void OnCompleteBonusAnimation () {
			waiting = false;
		}

		/// <summary>
		/// Index goes 2→3→2: after an increment of 3, (3%2)+2 = 3, and 4 gives 2. The sprite
		/// therefore alternates between badge 02 and 03 until the flag clears, and then the badge
		/// is hidden.
		/// </summary>
		private IEnumerator MenuMissionRankingNewAnim () {
			int index = 2;
			while (SharedData.instance.missionRankingNewAchieved) {
				missionRankingNew.transform.Find ("Icon").GetComponent<UISprite> ().spriteName = "wm_badge_0" + index;
				index++;
				index = (index % 2) + 2;
				yield return new WaitForSeconds (0.5f);
			}
			missionRankingNew.SetActive (false);
		}

		/// <summary>
		/// Opens the ranking layer without hiding this one.
		/// </summary>
		private void ShowMissionRanking () {
			SceneManager.instance.ShowLayer ("MissionRankingLayer", SceneManager.HidePrevLayerType.NONE, null, null);
		}

		/// <summary>
		/// Passes the medal label along with a callback that re-runs ShowMedalPointNew, which
		/// refreshes the NEW badge from SharedData whenever the slot layer invokes it.
		/// </summary>
		private void ShowMedalSlot () {
			SceneManager.instance.ShowLayer ("MedalSlotLayer", 
			                                 SceneManager.HidePrevLayerType.NONE,
			                                 new object[] {
													medalAmount,
													new Action (() => {
														ShowMedalPointNew ();
													})
												},
			                                 null);
		}
	}
}
