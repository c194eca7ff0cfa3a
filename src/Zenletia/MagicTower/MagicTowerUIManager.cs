/*
 * Runs the tower scene: a wrap-content scroll view with one page per three stages, a reward panel
 * and progress bar for the page in view, a countdown timer and one-time events. Awake builds the
 * reward slots and page bounds. Start fills the panel, scrolls to the current page, and runs
 * Process_EventSequence, which may open MagicTowerResultRewardLayer (passing itself so it can
 * later call ShowOpenAreaEvent), play the first-visit intro, or animate the next stage item. When
 * scrolling stops, the page is worked out again from the clip offset and the panel is refreshed.
 * State is shared with other layers through SharedData flags.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using Zenletia.MagicTower;
using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Menu;
using System;
using Zenletia.Model;
using Zenletia;
using static Zenletia.Model.QuestWorld;
using System.Collections.Generic;

namespace Zenletia.MagicTower
{
	/**
	 * @details 마법의 탑 Scene. Wrap Content를 이용해 스크롤 한다.
	 */
	public class MagicTowerUIManager : MonoBehaviour
	{
		/*FIELD*/
        public MagicTowerWrapContent wrapContentUi;

		public UIScrollView scrollUi;

		/// <summary>
		/// Zero-based index of the last page, used as the wrap content's maxIndex.
		/// </summary>
		private int pageCount	= 0;
		public int currentPage	= 0;
		private int beforePage	= 0;

		/// <summary>
		/// Filled from clearGrades.Count in Initialize; the page math divides it by 3.
		/// </summary>
		public int currentStage	= 1; /*현재 최대 스테이지*/

		/* rewardInfo */
		public UILabel _areaRewardTitleLabel;
		public UISprite _rewardProgressBar;
		public UILabel _rewardProgressLabels;

		/* OpenAreaEvent */
		public GameObject _openAreaDim;
		public GameObject _openArea;
		public UILabel _openAreaLabel;
		public MagicTowerItem _nextStageItem;

		public UIGrid _grid;

		private StringBuilder	_builder	= new StringBuilder();

		/// <summary>
		/// Divisor for page math and the number of reward slots MakeRewardIcon creates.
		/// </summary>
		public readonly int PAGE_PER_STAGE = 3;

		/// <summary>
		/// Page whose rewards the panel currently shows; -1 forces the next SetRewardIcon to
		/// rebuild.
		/// </summary>
		public int _oldPage = 0;

		/* check CLEAR */
		public GameObject _clear;

		/* Limit Time */
		long magicTowerRemainSeconds;
		public UILabel magicTowerRemainTime;

		/* TUTU Intro */
		public TweenAlpha _tweenTutu;
		public GameObject _balloonTutu;

		/* FIRST_VISIT INTRO */
		public bool _waitforFirstVisit = false;
		/// <summary>
		/// Needs five elements; SetIntro puts them at their start positions and the intro tweens
		/// them to their end positions.
		/// </summary>
		public TweenPosition[] _tpIntroObj;

		/* MagicTowerItemGroup Array */
		public MagicTowerItemGroup[] _itemGroupQueue;

		private void Awake()
		{
			// 마법의 탑 스테이지가 6개 이하일 경우, 스크롤이 불필요하기 때문에.
			// 스크롤 최적화에 필요한 더미를 처리하지 않는다.
			if(SharedData.instance.magicTower.stageCount <= 6)
			{
				// With at most 6 stages, pageCount is at most 1, so ShowFirstVisitEvent takes its
				// two-group branch and reads only index 1.
				UnityEngine.Object.DestroyImmediate(_itemGroupQueue[2].gameObject);
			}

			MakeRewardIcon ();

			Initialize();
		}

		void Start()
		{
			// SetForceRefreshIcon must run before SetRewardIcon: _oldPage starts at 0, so on page
			// 0 the panel would otherwise never be filled.
			SetIntro ();

			SetForceRefreshIcon ();
			SetRewardIcon();
			SetProgress ();
			Show ();
			Process_EventSequence ();

			// Menu setup and BGM wait until CoinManager.instance exists, polling once per frame.
			StartCoroutine (WaitCoinManagerEnable (() => 
			{
				EnableStart();
			}));
		}
		
		void Initialize()
		{
			wrapContentUi.onInitializeItem += OnInitializeItem;
			// Item groups are filled as they wrap, and the reward panel follows the page after
			// each scroll stop.
			scrollUi.onStoppedMoving += OnMomentumMove;

			//스테이지 정보 클리어때문에
			SharedData.instance.beforeWorldSceneName = "MagicTower";
			ZenleTiaUtils.ResetIngameMode();
			ZenleTiaUtils.ResetIngameInfo();

			// Example: 9 stages gives floor(3) - 1 = 2, so pages 0 to 2.
			pageCount			= Mathf.FloorToInt(SharedData.instance.magicTower.stageCount / 3f) - 1;
			wrapContentUi.minIndex	= 0;
			wrapContentUi.maxIndex	= pageCount;

			currentStage = SharedData.instance.magicTower.clearGrades.Count;
			// Example with 9 stages: all 9 cleared gives page 3, which the check below caps at 9 /
			// 3 - 1 = 2.
			currentPage = Mathf.FloorToInt (currentStage / 3f);
			if((SharedData.instance.magicTower.stageCount / PAGE_PER_STAGE) -1 < currentPage)
			{
				currentPage = (SharedData.instance.magicTower.stageCount / PAGE_PER_STAGE) -1;
			}
		}

		/// <summary>
		/// The start positions match the from values of the intro tweens, so nothing jumps when
		/// they begin; input stays blocked until the intro's final MovePage callback.
		/// </summary>
		void SetIntro()
		{
			//마법의 탑에 처음 입장할 경우
			if (SharedData.instance.magicTower.firstVisit)
			{
				_waitforFirstVisit = false;
				SceneManager.instance.disable.SetActive (true);

				_tpIntroObj [0].transform.localPosition = new Vector3(_tpIntroObj[0].transform.localPosition.x, -444f, 0);
				_tpIntroObj [1].transform.localPosition = new Vector3(_tpIntroObj[1].transform.localPosition.x, -444f, 0);
				_tpIntroObj [2].transform.localPosition = new Vector3(-329f, 94f, 0);
				_tpIntroObj [3].transform.localPosition = new Vector3(325f, 170f, 0);
				_tpIntroObj [4].transform.localPosition = new Vector3(362f, 92f, 0);
			}
		}

		void EnableStart()
		{
			// Find returns null if the child named Menu is missing.
			this.transform.Find("Menu").gameObject.AddComponent<MagicTowerMenuManager> ();
			CoinManager.instance.UpdateCoins ();
			MenuManager.instance.SetMenu (null);

			SoundManager.instance.ClearBgmHistory ();
			SoundManager.instance.PlayBGM ("tower_bgm");
		}

		/// <summary>
		/// Stores the previous frame's y in after and ends once y has dropped by 160 units or more
		/// within a single frame.
		/// </summary>
		IEnumerator EnumeratorFirstVisitEvent()
		{
			float before = scrollUi.transform.localPosition.y;
			float after = scrollUi.transform.localPosition.y;
			float distanceDelta = 0f;
			while(true)
			{
				before = scrollUi.transform.localPosition.y;
				distanceDelta = after - before;
				after = before;
				if(distanceDelta >= 160f)
				{
					distanceDelta = 0f;
					yield break;
				}
				yield return null;
			}
		}

		void Process_EventSequence()
		{
			//스테이지 클리어후 신규지역 오픈
			if(SharedData.instance.isMagicTowerNextStageOpen && currentStage != 0 && (currentStage % PAGE_PER_STAGE) == 0 && !SharedData.instance.magicTowerAllClear
				&& !SharedData.instance.isMagicTowerAlreadyCleared)
			{
				SharedData.instance.isMagicTowerNextStageOpen = true;
				SharedData.instance.isMagicTowerAreaRewardReceived = true;
				SceneManager.instance.ShowLayer("MagicTowerResultRewardLayer",SceneManager.HidePrevLayerType.NONE, new object[] { this });
				return;
			}
			else if(SharedData.instance.isMagicTowerNextStageOpen && !SharedData.instance.isMagicTowerAlreadyCleared && SharedData.instance.magicTowerAllClear)
			{
				if(currentStage == SharedData.instance.magicTower.stageCount)
				{
					SharedData.instance.isMagicTowerFinalRewardReceived = true;
					SharedData.instance.isMagicTowerAreaRewardReceived = true;
					SharedData.instance.isMagicTowerNextStageOpen = false;
					SceneManager.instance.ShowLayer("MagicTowerResultRewardLayer",SceneManager.HidePrevLayerType.NONE, new object[] { this });
				}
				return;
			}

			//마법의 탑에 처음 입장할 경우
			if(SharedData.instance.magicTower.firstVisit)
			{
				// Jumps toward the top first, so that MovePage(0) below scrolls back down through
				// the tower during the reveal.
				SetPositionMaxStage();

				//튜토 스피치 버블 인트로 이펙트
				IntroEffect(_tweenTutu, 0.5f, 1f, new EventDelegate(() =>
				{
					_balloonTutu.SetActive(true);

					// 탑 스테이지 등장 이펙트
					IntroEffect(_tweenTutu, 0.5f, 1f, new EventDelegate(() =>
					{
						// Example: pageCount 2 gives 1.7 * 1.25 = 2.125 s of scrolling, and each
						// intro tween lasts 3.025 s.
						float duration = 1.7f * (1f + ((pageCount -1) * 0.25f));
						IntroMoveEffect(_tpIntroObj[0], duration + 0.9f, 0f, 
							new Vector3( _tpIntroObj[0].transform.localPosition.x, -444f, 0),
							new Vector3( _tpIntroObj[0].transform.localPosition.x, -294f, 0), null);

						IntroMoveEffect(_tpIntroObj[1], duration + 0.9f, 0f, 
							new Vector3( _tpIntroObj[1].transform.localPosition.x, -444f, 0),
							new Vector3( _tpIntroObj[1].transform.localPosition.x, -294f, 0), null);

						IntroMoveEffect(_tpIntroObj[2], duration + 0.9f, 0f, 
							new Vector3( -329f, 94f, 0),
							new Vector3( -329f, 240f, 0), null);

						IntroMoveEffect(_tpIntroObj[3], duration + 0.9f, 0f, 
							new Vector3( 325f, 170f, 0),
							new Vector3( 325f, 263f, 0), null);

						IntroMoveEffect(_tpIntroObj[4], duration + 0.9f, 0f, 
							new Vector3( 362f, 92f, 0),
							new Vector3( 362f, 124f, 0), null);

						// The callback runs only after the group reveal has finished, so the
						// scroll starts after the stage items appear.
						StartCoroutine(ShowFirstVisitEvent(() => {
							_waitforFirstVisit= true;

							MovePage(0, duration, () => {
								_waitforFirstVisit = false;
								SetForceRefreshIcon();
								RefreshPageInfo();
								SceneManager.instance.disable.SetActive (false);
								SharedData.instance.magicTower.firstVisit = false;

							});
						}));
					}), false);

				}), true);
			}
			//마법의 탑에서 지역 오픈 이후, AREA_RWARD Layer로 접속할 경우
			else if(SharedData.instance.isMagicTowerNextStageOpen && !SharedData.instance.isMagicTowerAreaRewardReceived && !SharedData.instance.isMagicTowerAlreadyCleared 
				&& _nextStageItem != null)
			{
				_nextStageItem.EnableAnimation();
			}
		}

		/// <summary>
		/// Chooses the item group that holds page 0 by rotating {2,0,1} right by pageCount mod 3.
		/// Example: pageCount 2 rotates twice to {0,1,2} and gives group 0; pageCount 3 leaves the
		/// array as it is and gives group 2.
		/// </summary>
		IEnumerator ShowFirstVisitEvent(Action callback)
		{
            if (pageCount > 1)
            {
                int moveCount = pageCount % 3;
                int[] indexArr = new int[] { 2, 0, 1 };
                ShiftRightArray(indexArr, moveCount);

                yield return ProcessEvent(indexArr[0]);
            }
            else
            {
                int[] indexArr = new int[] { 1, 0 };
                yield return ProcessEvent(indexArr[0]);
            }

			if(callback != null)
				callback();
		}

		/// <summary>
		/// Reveals items 2, 1, 0 of the group with 0.3 s between them, so each group needs three
		/// items.
		/// </summary>
		IEnumerator ProcessEvent(int index)
		{	
			for (int j = 2; j >= 0; j--)
			{
				_itemGroupQueue[index]._magicTowerItemList[j].ShowFirstVisitEvent();
				_itemGroupQueue[index]._magicTowerItemList[j]._isFirstVisit = true;

				yield return new WaitForSeconds(0.3f);
			}
		}

		/// <summary>
		/// Each pass moves the last element to the front; Array.Copy handles the overlapping source
		/// and destination as if it copied through a temporary buffer.
		/// </summary>
		void ShiftRightArray(int[] array, int shiftCount)
		{
			for (int i = 0; i < shiftCount; i++) 
			{
				int lastElement = array[array.Length - 1];
				Array.Copy (array, 0, array, 1, array.Length - 1);
				array[0] = lastElement;
			}
		}

		/// <summary>
		/// No Play call is made; enabling the tweener is what makes it run.
		/// </summary>
		void IntroMoveEffect(TweenPosition tp, float duration, float delay, Vector3 from, Vector3 to, EventDelegate callback)
		{
			tp.enabled = true;
			tp.delay = delay;
			tp.ResetToBeginning();
			tp.onFinished.Clear();
			tp.SetOnFinished(callback);
			
			tp.from = from;
			tp.to = to;
			tp.method = UITweener.Method.EaseIn;
			tp.duration = duration;
		}

		// 마법의 탑에서 탑 스테이지 끝까지 플레이 후 다음 게이지에 진입할 때
		public void ShowOpenAreaEvent()
		{
			StartCoroutine (ShowOpenAreaDelay (() => 
				{
					if(_nextStageItem != null)
					{
						_nextStageItem.EnableAnimation();
					}
				}));
		}

		/// <summary>
		/// Showing fades the dim from 0 to 0.7 and bounces the banner to y 0, both after 0.5 s.
		/// Hiding fades both out, and only the banner fade's finish deactivates them, re-enables
		/// input and runs the callback.
		/// </summary>
		void ShowOpenAreaEvent(bool isShow, Action callback = null)
		{
			if(isShow)
			{
				_openAreaDim.SetActive(true);
				_openArea.SetActive(true);
				// currentPage is zero-based, so page 1 reads AREA 2.
				_openAreaLabel.text = "AREA " + (currentPage + 1);
			}

			TweenAlpha ta = _openAreaDim.GetComponent<TweenAlpha>();
			ta.enabled = true;
			ta.onFinished.Clear();
			ta.SetOnFinished(new EventDelegate(() => {
				ta.enabled = false;
			}));
			
			ta.ResetToBeginning();
			
			if(isShow)
			{
				ta.from = 0f;
				ta.to = 0.7f;
				ta.delay = 0.5f;
			}
			else
			{
				_openAreaDim.GetComponent<UISprite>().alpha = 0.7f;
				ta.from = 0.7f;
				ta.to = 0f;
				ta.delay = 0f;
			}
			ta.duration = 0.3f;
			ta.method = UITweener.Method.EaseIn;
			ta.tweenGroup = 1;
			ta.PlayForward();

			if(isShow)
			{
				TweenPosition tp = _openArea.GetComponent<TweenPosition>();
				tp.enabled = true;
				tp.onFinished.Clear();
				tp.SetOnFinished(new EventDelegate(() => {
					tp.enabled = false;
				}));
				tp.ResetToBeginning();
				
				tp.from = new Vector3(0f, _openArea.transform.localPosition.y, 0);
				tp.to = new Vector3(0f, 0f, 0);
				tp.duration = 0.5f;
				tp.delay = 0.5f;
				tp.method = UITweener.Method.BounceIn;
				tp.tweenGroup = 1;
				tp.PlayForward();
			}
			else
			{
				TweenAlpha fadeOut = _openArea.GetComponent<TweenAlpha>();
				fadeOut.enabled = true;
				fadeOut.onFinished.Clear();
				fadeOut.SetOnFinished(new EventDelegate(() => {
					fadeOut.enabled = false;
				
					_openAreaDim.SetActive(false);
					_openArea.SetActive(false);
					SceneManager.instance.disable.SetActive(false);

					if(callback != null)
						callback();
				}));
				
				fadeOut.ResetToBeginning();
				fadeOut.from = 1f;
				fadeOut.to = 0f;
				fadeOut.duration = 0.3f;
				fadeOut.method = UITweener.Method.EaseIn;
				fadeOut.tweenGroup = 1;
				fadeOut.PlayForward();
			}
		}

		public IEnumerator ShowOpenAreaDelay(Action callback)
		{
			// Input stays blocked from here until the hide fade finishes.
			SceneManager.instance.disable.SetActive (true);

			ShowOpenAreaEvent(true, null);
			// Real-time seconds, so the banner stays up 4 s even when timeScale is changed.
			yield return new WaitForSecondsRealtime (4f);

			ShowOpenAreaEvent(false, callback);
		}

		void SetPositionMaxStage()
		{
			// Example: 9 stages set currentPage to 3 and scroll by -itemSize * 2 from the current
			// position; the intro's MovePage(0) later sets the page again.
			currentPage = Mathf.FloorToInt (SharedData.instance.magicTower.stageCount / 3f);

			if(currentPage > 0)
			{
				scrollUi.MoveRelative(new Vector3 (0, -wrapContentUi.itemSize * (currentPage-1), 0));
			}
		}
		
		IEnumerator WaitCoinManagerEnable(Action callback)
		{
			while (true)
			{
				if(CoinManager.instance != null)
				{
					callback();
					break;
				}
				yield return null;
			}
		}
		
		void SetForceRefreshIcon()
		{
			// -1 is never a page index, so the next SetRewardIcon always rebuilds.
			_oldPage = -1;
		}
		
		//페이지가 변경될 때, 정보 변경
		void SetRewardIcon()
		{
			// Skips the rebuild when the page is unchanged or past the last page.
			if (_oldPage == currentPage || pageCount < currentPage)
				return;

			_oldPage = currentPage;

			_clear.SetActive (false);

			// The clear mark shows once every stage of the page is counted. Example: page 1 needs
			// currentStage of 6 or more.
			if ((currentPage+1) * PAGE_PER_STAGE <= currentStage)
			{
				_clear.SetActive (true);
			}

			// Every slot is hidden first, so a page with fewer rewards leaves the extra slots
			// hidden.
			foreach(Transform item in _grid.transform)
			{
				item.gameObject.SetActive(false);
			}

			_builder.Remove(0, _builder.Length);
			_areaRewardTitleLabel.text = string.Format(ScriptLocalization.Get("Text.MagicTower.ClearReward"), currentPage + 1);
			// Reuses the slots from MakeRewardIcon by child index, so this count must not exceed
			// the number of grid children.
			int count = SharedData.instance.magicTower.areaRewards [currentPage].Count;

			for(int i = 0; i < count; i++)
			{
				Transform reward = _grid.transform.GetChild(i);

				reward.gameObject.SetActive(true);
				CommonRewardView item = SharedData.instance.magicTower.areaRewards [currentPage] [i];
				reward.GetComponent<MagicTowerRewardItem>().SetIcon(item);
				reward.SetParent(_grid.transform, false);
				reward.localScale = new Vector3(1f, 1f, 1f);
			}

			_grid.Reposition ();
		}

		void MakeRewardIcon()
		{
			for(int i = 0; i < PAGE_PER_STAGE; i++)
			{
				GameObject rewardItem = NGUITools.AddChild(_grid.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("magictower","MagicTowerRewardItem"));
			}
			_grid.Reposition ();
		}
		
		//마법의 탑 남은 시간 갱신
		void Show()
		{
			long RemainTime = SharedData.instance.magicTower.remainSeconds;
			magicTowerRemainSeconds = RemainTime;

			// Stopping by name only affects coroutines started by name, which is how this one is
			// started; a repeat call therefore does not leave two timers running.
			this.StopCoroutine ("UpdateMagicTowerTimer");
			this.StartCoroutine ("UpdateMagicTowerTimer");
			
			// On a first visit the intro does the scrolling instead.
			if(currentPage > 0 && !SharedData.instance.magicTower.firstVisit)
			{
				scrollUi.MoveRelative(new Vector3 (0f, -wrapContentUi.itemSize * currentPage, 0f));
			}
		}
		
		//탑 진행도 게이지
		void SetProgress()
		{
			if(pageCount < currentPage)
				return;

			_builder.Remove(0, _builder.Length);
			
			// Example: currentStage 7 and pageCount 2 give 2 cleared areas, a fill of 2 / 3 and a
			// label showing 2 of 3.
			int rewardPage = Mathf.FloorToInt (currentStage / 3f);
			
			_rewardProgressBar.fillAmount = (float) Mathf.FloorToInt (currentStage / 3) / (pageCount + 1);
			_rewardProgressLabels.text = string.Format(ScriptLocalization.Get(("Text.MagicTower.Area")), rewardPage, (pageCount + 1));
		}

		public void SetCurrentPage(int page)
		{
			currentPage = page;
		}

		public void OnMoveNextPage()
		{
			// Adds one, then clamps to the last page.
			if((currentPage+=1) > pageCount)
				currentPage = pageCount;
			
			beforePage = currentPage-1;
			MovePage(currentPage, 0.3f);
		}

		public void OnMovePrevPage()
		{
			// Subtracts one, then clamps to 0.
			if((currentPage-=1)<0)
				currentPage = 0;

			beforePage = currentPage+1;
			MovePage(currentPage, 0.3f);
		}

		void MovePage(int nPage, float duration, ScrollViewHelper.OnFinished callback=null, ScrollViewHelper.OnMove moveCallback=null)
		{
			currentPage = nPage;

			// Page n sits at y = -itemSize * n; callback runs when the helper finishes moving.
			float nPos = -wrapContentUi.itemSize * currentPage;
			
			ScrollViewHelper scrollHelper = ScrollViewHelper.Begin(scrollUi.gameObject ,new Vector3(0f , nPos),1f);
			scrollHelper.onFinished = callback;
			scrollHelper.onMove = moveCallback;
			scrollHelper.interval = duration;
		}

		void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
		{
			// realIndex can be negative in the wrap content; its absolute value is used as the
			// page index.
			int index			= UnityEngine.Mathf.Abs(realIndex);

			MagicTowerItemGroup magicTowerItemGroup = go.GetComponent<MagicTowerItemGroup>();
			string param = go.name;
			
			if(magicTowerItemGroup != null)
			{
				if(SharedData.instance.magicTower.firstVisit && _waitforFirstVisit)
				{
					magicTowerItemGroup.RefreshData(index, false, true);
				}
				else if(SharedData.instance.magicTower.firstVisit)
				{
					magicTowerItemGroup.RefreshData(index, true, false);
				}
				else
				{
					magicTowerItemGroup.RefreshData(index, false, false);
				}
			}
		}

		void RefreshPageInfo()
		{
			// Rounds to the nearest page. Example: itemSize 600 and offset 900 give 1.5 + 0.5,
			// floored to page 2. Only the lower bound is clamped here; SetRewardIcon and
			// SetProgress skip pages past pageCount.
			int pageIndex = Mathf.FloorToInt(scrollUi.panel.clipOffset.y / wrapContentUi.itemSize + 0.5f);
			pageIndex = Mathf.Max(pageIndex, 0);
			currentPage = pageIndex;
			
			SetRewardIcon();
			SetProgress();
		}
		
		void OnMomentumMove()
		{
			RefreshPageInfo();
		}
		
		// 마법의 탑 한 개의 버튼
		public void OnClickMagicTowerItem(MagicTowerItem item)
		{
			Debug.Log("[OnClickMagicTowerItem] = " + item._stageLabel.text);

			// Example: 250 seconds left gives day 0, hour 0 and minute 4, so the confirm popup
			// appears and the stage opens only if the player confirms.
			int hour = (int)(magicTowerRemainSeconds / 3600);
			int day = hour / 24;

			if(day == 0)
			{
				hour %= 24;
			}
			
			int minute = (int)((magicTowerRemainSeconds % 3600) / 60);				
			if (minute < 5 && day == 0 && hour == 0)
			{
				SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.ONE , ScriptLocalization.Get("Text.Tower.Popup.Alert"), UIWidget.Pivot.Center,
					() => {MoveToStageInfo(item);},
					() => {});
			}
			else
			{
				MoveToStageInfo(item);
			}
		}
		
		void MoveToStageInfo(MagicTowerItem item)
		{
			SharedData.instance.isMagicTowerAlreadyCleared = false;

			List<int> clearGrades = SharedData.instance.magicTower.clearGrades;//마법의 탑 클리어 각인 갯수
			int count = SharedData.instance.magicTower.clearGrades.Count; //게임을 클리어한 마법의 탑 스테이지갯수
			// Stage numbers are 1-based. With clearGrades {3,0}, stage 2 has an entry, but its
			// value 0 means it is not counted as already cleared.
			if(SharedData.instance.magicTower.clearGrades.Count >= item.GetStageNum() &&
				SharedData.instance.magicTower.clearGrades[item.GetStageNum() - 1] > 0)
			{
				SharedData.instance.isMagicTowerAlreadyCleared = true;
			}

			// The stage is stored with the tower's offset added, then the info layer is opened.
			SharedData.instance.stage = Constant.MAGICTOWER_STAGE_NUM + item.GetStageNum();
			SceneManager.instance.ShowLayer("StageInfoLayer", SceneManager.HidePrevLayerType.NONE);
		}
		
		void IntroEffect(TweenAlpha ta, float duration, float delay, EventDelegate callback, bool enable)
		{
			// Activates the object; the enable flag picks whether the tween fades in or fades out.
			ta.gameObject.SetActive(true);
			
			for(int i = 0; i < 2; i++)
			{
				ta.enabled = true;
				ta.delay = delay;
				ta.ResetToBeginning();
				ta.onFinished.Clear();
				ta.SetOnFinished(callback);
				
				if(enable)
				{
					ta.from = 0;
					ta.to = 1;
				}
				else
				{
					ta.from = 1;
					ta.to = 0f;
				}
				
				ta.method = UITweener.Method.EaseIn;
				ta.duration = duration;
			}
		}
		
		public void OnClickClose()
		{
			Close();
		}

		void Close()
		{
			// The next-stage flags are cleared before returning to the World scene.
			SharedData.instance.isOpenNextStage = false;
			SharedData.instance.isPlayNextStage = false;
			SceneManager.instance.GoToScene("World", null);
		}

		public void OnClickFinalRewardPreView()
		{
			SceneManager.instance.MagicTowerShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, 
			                            string.Empty, UIWidget.Pivot.Center, 
			                            () => {}); 
		}

		public void OnClickHelp()
		{
			SceneManager.instance.ShowLayer("MagicTowerHelpLayer", SceneManager.HidePrevLayerType.NONE);
		}
		
		IEnumerator UpdateMagicTowerTimer()
		{
			// Ticks once per second down to 0 and stops when the count drops below 0.
			while(magicTowerRemainSeconds > -1)
			{
				TimeSpan span = new TimeSpan (0, 0, (int)magicTowerRemainSeconds);
				
				_builder.Remove (0,_builder.Length);
				
				// Example: 23.5 hours left is over 23, so it shows 0 days and 23 hours; 90000 s
				// shows 1 day and 1 hour.
				if(span.TotalHours <= 23)
				{
					string bufferStr = ScriptLocalization.Get("Text.QuestWorld.LeftTime2");
					
					magicTowerRemainTime.text = _builder.AppendFormat (bufferStr, span.Hours, span.Minutes).ToString ();
				}
				else
				{
					string bufferStr = ScriptLocalization.Get("Text.QuestWorld.LeftTime1");
					
					magicTowerRemainTime.text = _builder.AppendFormat (bufferStr, span.Days, span.Hours).ToString ();
				}
				
				magicTowerRemainSeconds--;
				yield return new WaitForSeconds(1);
			}
		}
	}
}
