/*
 * Drives a mission screen with a daily tab and a weekly tab, fed by one server request that
 * returns both mission lists, their new-reward flags and their reset countdowns. Initialize starts
 * that request, and only its success callback builds the daily tab and makes the layer visible; a
 * failed request closes the layer. Each tab builds its rows once, by cloning a hidden item
 * template, and keeps those rows while its list container still has children. Each row is given
 * this layer and its list index, and the public claim and reward-exists methods work on the shared
 * lists and flags through those indexes. Once every regular mission of a period has been claimed,
 * those methods claim that period's all-clear reward and show it in an overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Menu;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
	public class DailyMissionLayer : LayerManager
	{
		/// <summary>
		/// The layer's own panel: the costume spine in the weekly all-clear overlay is attached
		/// with it, and its sortingOrder is the base for that spine's render order.
		/// </summary>
		private UIPanel _rootPanel;
		private GameObject _missionTabDailyActive;
		private GameObject _missionTabDailyDeactive;
		private GameObject _missionTabDailyNew;
		private GameObject _missionTabWeeklyActive;
		private GameObject _missionTabWeeklyDeactive;
		private GameObject _missionTabWeeklyNew;
		private GameObject _missionDaily;
		private GameObject _missionDailyMissionList;
		private GameObject _missionDailyRemainTimeDesc;
		private GameObject _missionWeekly;
		private GameObject _missionWeeklyAllClear;
		private GameObject _missionWeeklyMissionList;
		private GameObject _missionWeeklyMissionListNone;
		private GameObject _missionWeeklyRemainTimeDesc;
		/// <summary>
		/// Hidden template for mission rows. Rows are cloned from it into either list and then
		/// activated one by one, so the template itself stays inactive.
		/// </summary>
		private GameObject _missionMissionItem;
		private GameObject allClearResultRewardLayer;
		private UISprite allClearResultRewardIcon;
		private UITexture allClearResultRewardPetIcon;
		private GameObject allClearResultRewardCostumeIcon;
		private GameObject allClearResultRewardDescription;
		/// <summary>
		/// Positions in this server list are the indexes given to rows and to
		/// SetDailyMissionRewardExist; the single ALL_CLEAR entry holds the all-clear progress and
		/// reward.
		/// </summary>
		private List<DailyMission> dailyMissions;
		private bool hasNewDailyMissionReward;
		/// <summary>
		/// Seconds until the daily reset, as received from the server.
		/// UpdateDailyMissionResetRemainTime decrements it once per second, so it holds the live
		/// remaining time.
		/// </summary>
		private int dailyMissionResetRemainSeconds;
		/// <summary>
		/// Position of the ALL_CLEAR entry in dailyMissions. It is recorded while the daily rows
		/// are built and read when the all-clear reward is claimed and displayed.
		/// </summary>
		private int dailyMissionAllClearIndex;
		private bool dailyMissionAllClearRewardExists;
		/// <summary>
		/// Null means there are no weekly missions, and the weekly tab then shows its None
		/// placeholder; the entry with weeklyMissionType 0 is the all-clear entry.
		/// </summary>
		private List<UserWeeklyMission> weeklyMissions;
		private bool hasNewWeeklyMissionReward;
		private int weeklyMissionResetRemainSeconds;
		private int weeklyMissionAllClearIndex;
		private bool weeklyMissionAllClearRewardExists;

		/// <summary>
		/// The mission data is requested here, and the layer becomes visible only inside that
		/// request's success callback.
		/// </summary>
		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			GetMissionInfo();
		}

		/// <summary>
		/// Each Find path must match the prefab hierarchy. A missing node makes Find return null
		/// and the following gameObject or GetComponent access throws, so renaming a prefab node
		/// needs the matching string changed here.
		/// </summary>
		protected override void GetRefObject()
		{
			Transform transform = base.transform;
			_rootPanel = base.gameObject.GetComponent<UIPanel>();
			_missionTabDailyActive = transform.Find("Tab/Daily/Active").gameObject;
			_missionTabDailyDeactive = transform.Find("Tab/Daily/Deactive").gameObject;
			_missionTabDailyNew = transform.Find("Tab/Daily/New").gameObject;
			_missionTabWeeklyActive = transform.Find("Tab/Weekly/Active").gameObject;
			_missionTabWeeklyDeactive = transform.Find("Tab/Weekly/Deactive").gameObject;
			_missionTabWeeklyNew = transform.Find("Tab/Weekly/New").gameObject;
			_missionDaily = transform.Find("Contents/Daily").gameObject;
			_missionDailyMissionList = transform.Find("Contents/Daily/MissionList").gameObject;
			_missionDailyRemainTimeDesc = base.transform.Find("Contents/Daily/Description").gameObject;
			_missionWeekly = transform.Find("Contents/Weekly").gameObject;
			_missionWeeklyAllClear = transform.Find("Contents/Weekly/AllClear").gameObject;
			_missionWeeklyMissionList = transform.Find("Contents/Weekly/MissionList").gameObject;
			_missionWeeklyMissionListNone = transform.Find("Contents/Weekly/None").gameObject;
			_missionWeeklyRemainTimeDesc = base.transform.Find("Contents/Weekly/Description").gameObject;
			_missionMissionItem = transform.Find("Contents/MissionItem").gameObject;
			allClearResultRewardLayer = transform.Find("AllClearResultRewardLayer").gameObject;
			allClearResultRewardIcon = transform.Find("AllClearResultRewardLayer/Body/Item").GetComponent<UISprite>();
			allClearResultRewardPetIcon = transform.Find("AllClearResultRewardLayer/Body/Pet").GetComponent<UITexture>();
			allClearResultRewardCostumeIcon = transform.Find("AllClearResultRewardLayer/Body/Costume").gameObject;
			allClearResultRewardDescription = transform.Find("AllClearResultRewardLayer/Body/Reward_Description").gameObject;
		}

		/// <summary>
		/// Starting state before any data arrives: the daily tab is selected, both new badges are
		/// off, and the row template and the all-clear overlay are hidden.
		/// </summary>
		protected override void SetActiveStatus()
		{
			_missionTabDailyActive.SetActive(value: true);
			_missionTabDailyDeactive.SetActive(value: false);
			_missionTabDailyNew.SetActive(value: false);
			_missionTabWeeklyActive.SetActive(value: false);
			_missionTabWeeklyDeactive.SetActive(value: true);
			_missionTabWeeklyNew.SetActive(value: false);
			_missionDaily.SetActive(value: true);
			_missionWeekly.SetActive(value: false);
			_missionMissionItem.SetActive(value: false);
			allClearResultRewardLayer.SetActive(value: false);
		}

		private void GetMissionInfo()
		{
			// The stored usedItems string is sent with the request and cleared only after a
			// successful answer, so a failed request keeps it for the next attempt.
			Hashtable pars = new Hashtable
			{
                {
                    "unattendedItemsStr",
                    PlayerPrefs.GetString("usedItems")
                }
            };
			ApiRequest.DailyMissions(pars).Call(delegate (Result result)
			{
				// All six fields are replaced from the same result, so both tabs and both badges
				// reflect one server snapshot.
				dailyMissions = result.dailyMissions;
				hasNewDailyMissionReward = result.hasNewDailyMissionReward;
				dailyMissionResetRemainSeconds = result.dailyMissionResetRemainSeconds;
				weeklyMissions = result.weeklyMissions;
				hasNewWeeklyMissionReward = result.hasNewWeeklyMissionReward;
				weeklyMissionResetRemainSeconds = result.weeklyMissionResetRemainSeconds;
				PlayerPrefs.SetString("usedItems", string.Empty);
				PlayerPrefs.Save();
				Show();
			}, delegate
			{
				// Any failure of this fetch closes the layer rather than showing it without data.
				Close();
			});
		}

		private void Show()
		{
			// Badges are set before the daily tab is built, and the base Show overload, called
			// with null arguments, then makes the layer visible.
			SetNewMissionReward();
			SetDailyMission();
			Show(null, null);
		}

		private void SetNewMissionReward()
		{
			// Badge visibility follows the two flags directly. The flicker coroutine starts only
			// when at least one flag is set, while the menu's daily mission indicator is refreshed
			// in every case.
			_missionTabDailyNew.SetActive(hasNewDailyMissionReward);
			_missionTabWeeklyNew.SetActive(hasNewWeeklyMissionReward);
			if (hasNewDailyMissionReward || hasNewWeeklyMissionReward)
            {
				// Stopping by name first keeps a single flicker loop running when this method runs
				// again after a claim; stopping by name only works because the coroutine is also
				// started by name.
				StopCoroutine("FlickerNewIcon");
				StartCoroutine("FlickerNewIcon");
			}
			MenuManager.instance.RefreshMenuDailyMission();
		}

		private IEnumerator FlickerNewIcon()
		{
			// Suffix of the badge sprite name; it alternates between 2 and 3.
			int icon = 2;
			while (true)
			{
				if (hasNewDailyMissionReward)
				{
					_missionTabDailyNew.transform.Find("Icon").GetComponent<UISprite>().spriteName = "wm_badge_0" + icon;
				}
				else if (_missionTabDailyNew.activeSelf)
				{
					// A flag cleared by a claim hides its badge on the next tick of the loop.
					_missionTabDailyNew.SetActive(false);
				}
				if (hasNewWeeklyMissionReward)
				{
					_missionTabWeeklyNew.transform.Find("Icon").GetComponent<UISprite>().spriteName = "wm_badge_0" + icon;
				}
				else if (_missionTabWeeklyNew.activeSelf)
				{
					_missionTabWeeklyNew.SetActive(false);
				}
				// (2+1)%2+2 gives 3 and (3+1)%2+2 gives 2, so the badge swaps between wm_badge_02
				// and wm_badge_03 every half second.
				icon = (icon + 1) % 2 + 2;
				// The exit check comes after the hide pass, so once neither flag is set both
				// badges are already hidden when the loop ends.
				if (!hasNewDailyMissionReward && !hasNewWeeklyMissionReward)
				{
					break;
				}
				yield return new WaitForSeconds(0.5f);
			}
		}

		private void SetDailyMission()
		{
			_missionDaily.SetActive(value: true);
			_missionWeekly.SetActive(value: false);
			// Without data, only the panel switch above takes effect.
			if (dailyMissions == null)
			{
				return;
			}
			// Build-once guard: an existing child means the list is already filled, so returning
			// to this tab keeps the rows, and the countdown coroutine below is not started a
			// second time.
			if (_missionDailyMissionList.transform.childCount > 0)
			{
				return;
			}
			UISlider component = _missionDaily.transform.Find("AllClear/AllClearProgressbar").GetComponent<UISlider>();
			UILabel component2 = _missionDaily.transform.Find("AllClear/AllClearProgressbar/ProgressText").GetComponent<UILabel>();
			GameObject gameObject = _missionDaily.transform.Find("AllClear/AllClearRewardIcon").gameObject;
			GameObject gameObject2 = _missionDaily.transform.Find("AllClear/AllClearRewardAmount").gameObject;
			// i is the position in dailyMissions, not a row count, so skipping NONE entries keeps
			// each row's index aligned with the list.
			for (int i = 0; i < dailyMissions.Count; i++)
			{
				DailyMission dailyMission = dailyMissions[i];
				if (dailyMission.dailyMissionType == DailyMissionType.NONE)
				{
					continue;
				}
				if (dailyMission.dailyMissionType != DailyMissionType.ALL_CLEAR)
				{
					// AddChild clones the hidden template under the list. DailyMissionItem is
					// added only if the clone lacks it, and the clone must be activated because
					// the template is inactive.
					GameObject gameObject3 = NGUITools.AddChild(_missionDailyMissionList, _missionMissionItem);
					if (gameObject3.GetComponent<DailyMissionItem>() == null)
					{
						gameObject3.AddComponent<DailyMissionItem>();
					}
					gameObject3.SetActive(value: true);
					gameObject3.GetComponent<DailyMissionItem>().Init(i, dailyMission, this);
				}
				else
				{
					// Records whether the all-clear reward is still unclaimed, for
					// CheckDailyMissionRewardExists.
					dailyMissionAllClearRewardExists = dailyMission.rewardExists;
					// Stored so that the later all-clear claim and the result overlay can find
					// this entry.
					dailyMissionAllClearIndex = i;
					ItemManager.SetItemIcon(gameObject.transform.GetComponent<UISprite>(), dailyMission.rewardGoodsType);
					gameObject2.GetComponent<UILabel>().text = $"{dailyMission.rewardAmount}";
					// Zero progress hides the bar's foreground and shows "0 / max"; the max number
					// is wrapped in NGUI colour tags.
					if (dailyMission.progress == 0)
					{
						component.value = 0f;
						component.transform.Find("Foreground").gameObject.SetActive(value: false);
						component2.text = $"{dailyMission.progress} / [FFF900]{dailyMission.maxProgress}[-]";
					}
					else
					{
						// Negative progress is shown as maxProgress, that is, a full bar. The fill
						// has a floor of 0.091: 1 of 20 gives 0.05, which is raised to 0.091,
						// while 5 of 10 stays at 0.5.
						int num = ((dailyMission.progress > 0) ? dailyMission.progress : dailyMission.maxProgress);
						float num2 = (float)num / dailyMission.maxProgress;
						if (num2 < 0.091f)
						{
							num2 = 0.091f;
						}
						component.transform.Find("Foreground").gameObject.SetActive(value: true);
						component.value = num2;
						component2.text = $"{num} / [FFF900]{dailyMission.maxProgress}[-]";
					}
				}
			}
			// After the rows are added, the scroll view returns to its start and the grid lays out
			// the new children.
			_missionDailyMissionList.GetComponent<UIScrollView>().ResetPosition();
			_missionDailyMissionList.GetComponent<UIGrid>().Reposition();
			// This coroutine is started by reference, so a StopCoroutine call by name would not
			// stop it; the build-once guard above means it starts only when the rows are built.
			StartCoroutine(UpdateDailyMissionResetRemainTime());
		}

		/// <summary>
		/// Swaps the tab sprites to the daily state, then reuses or builds the daily content.
		/// </summary>
		private void SelectTabDailyMission()
		{
			_missionTabDailyActive.SetActive(value: true);
			_missionTabDailyDeactive.SetActive(value: false);
			_missionTabWeeklyActive.SetActive(value: false);
			_missionTabWeeklyDeactive.SetActive(value: true);
			SetDailyMission();
		}

		/// <summary>
		/// Tab button handler: plays the input sound, then switches to the daily tab.
		/// </summary>
		private void ShowDailyMission()
		{
			SoundManager.instance.PlaySound("input_common");
			SelectTabDailyMission();
		}

		private void SetWeeklyMission()
		{
			_missionDaily.SetActive(value: false);
			_missionWeekly.SetActive(value: true);
			// A null weekly list shows the None placeholder and hides the all-clear block and the
			// countdown; any existing rows are left untouched.
			if (weeklyMissions == null)
			{
				_missionWeeklyAllClear.SetActive(value: false);
				_missionWeeklyMissionListNone.SetActive(value: true);
				_missionWeeklyRemainTimeDesc.SetActive(value: false);
				return;
			}
			_missionWeeklyAllClear.SetActive(value: true);
			_missionWeeklyMissionListNone.SetActive(value: false);
			// Same build-once guard as the daily list. GetDailyMissionReward destroys these
			// children after its refresh, so the next visit rebuilds them from the refreshed list.
			if (_missionWeeklyMissionList.transform.childCount > 0)
			{
				return;
			}
			UISlider component = _missionWeekly.transform.Find("AllClear/Progressbar").GetComponent<UISlider>();
			UILabel component2 = _missionWeekly.transform.Find("AllClear/Progressbar/ProgressText").GetComponent<UILabel>();
			GameObject gameObject = _missionWeekly.transform.Find("AllClear/RewardItem").gameObject;
			GameObject gameObject2 = _missionWeekly.transform.Find("AllClear/RewardPet").gameObject;
			GameObject gameObject3 = _missionWeekly.transform.Find("AllClear/RewardCostume").gameObject;
			UILabel component3 = _missionWeekly.transform.Find("AllClear/RewardAmount").GetComponent<UILabel>();
			// All three reward icons start hidden, so the all-clear entry below turns on at most
			// one of them.
			gameObject.SetActive(value: false);
			gameObject2.SetActive(value: false);
			gameObject3.SetActive(value: false);
			for (int i = 0; i < weeklyMissions.Count; i++)
			{
				UserWeeklyMission userWeeklyMission = weeklyMissions[i];
				// Type 0 marks the all-clear entry; every other type becomes a row.
				if (userWeeklyMission.weeklyMissionType != 0)
				{
					GameObject gameObject4 = NGUITools.AddChild(_missionWeeklyMissionList, _missionMissionItem);
					if (gameObject4.GetComponent<DailyMissionItem>() == null)
					{
						gameObject4.AddComponent<DailyMissionItem>();
					}
					gameObject4.SetActive(value: true);
					gameObject4.GetComponent<DailyMissionItem>().Init(i, userWeeklyMission, this);
					continue;
				}
				weeklyMissionAllClearRewardExists = userWeeklyMission.rewardExists;
				weeklyMissionAllClearIndex = i;
				// The icon is picked in this order: a goodsType other than 0 shows the item and
				// its amount; otherwise a petId above -1 shows the pet texture; otherwise a
				// costumeId other than ct_0 shows the costume. Pets and costumes show an amount of
				// 1 at 0.65 scale, and if nothing matches, no icon is shown.
				if (userWeeklyMission.rewardGoods != null)
				{
					if (userWeeklyMission.rewardGoods.goodsType != 0)
					{
						gameObject.SetActive(value: true);
						ItemManager.SetItemIcon(gameObject.transform.Find("Icon").GetComponent<UISprite>(), userWeeklyMission.rewardGoods);
						component3.text = $"{userWeeklyMission.rewardGoods.amount}";
					}
					else if (userWeeklyMission.rewardGoods.petId > -1)
					{
						gameObject2.SetActive(value: true);
						UITexture component4 = gameObject2.transform.Find("Icon").GetComponent<UITexture>();
						component4.mainTexture = PetInspector.instance.GetTextureMedium(PetInspector.instance.GetPetInfo(userWeeklyMission.rewardGoods.petId).petString);
						component4.MakePixelPerfect();
						component4.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
						component3.text = "1";
					}
					else if (userWeeklyMission.rewardGoods.costumeId != "ct_0")
					{
						gameObject3.SetActive(value: true);
						UITexture component5 = gameObject3.transform.Find("Icon").GetComponent<UITexture>();
						component5.mainTexture = CostumeInspector.instance.GetCostumeTexture(userWeeklyMission.rewardGoods.costumeId);
						component5.MakePixelPerfect();
						component5.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
						component3.text = "1";
					}
				}
				// Same progress rules as the daily bar: 0 empties it, a negative value counts as
				// full, and any fill below 0.091 is raised to 0.091.
				if (userWeeklyMission.progress == 0)
				{
					component.value = 0f;
					component.transform.Find("Foreground").gameObject.SetActive(value: false);
					component2.text = $"{userWeeklyMission.progress} / [FFF900]{userWeeklyMission.maxProgress}[-]";
					continue;
				}
				int num = ((userWeeklyMission.progress > 0) ? userWeeklyMission.progress : userWeeklyMission.maxProgress);
				float num2 = (float)num / userWeeklyMission.maxProgress;
				if (num2 < 0.091f)
				{
					num2 = 0.091f;
				}
				component.transform.Find("Foreground").gameObject.SetActive(value: true);
				component.value = num2;
				component2.text = $"{num} / [FFF900]{userWeeklyMission.maxProgress}[-]";
			}
			_missionWeeklyMissionList.GetComponent<UIScrollView>().ResetPosition();
			_missionWeeklyMissionList.GetComponent<UIGrid>().Reposition();
			// Restarted by name on every rebuild, so the countdown begins from the
			// weeklyMissionResetRemainSeconds value set by the latest fetch.
			StopCoroutine("UpdateWeeklyMissionResetRemainTime");
			StartCoroutine("UpdateWeeklyMissionResetRemainTime");
		}

		private void SelectTabWeeklyMission()
		{
			_missionTabDailyActive.SetActive(value: false);
			_missionTabDailyDeactive.SetActive(value: true);
			_missionTabWeeklyActive.SetActive(value: true);
			_missionTabWeeklyDeactive.SetActive(value: false);
			SetWeeklyMission();
		}

		/// <summary>
		/// Tab button handler: plays the input sound, then switches to the weekly tab.
		/// </summary>
		private void ShowWeeklyMission()
		{
			SoundManager.instance.PlaySound("input_common");
			SelectTabWeeklyMission();
		}

		/// <summary>
		/// Claims one daily reward. The daily new flag is recomputed before the request while
		/// ignoring this mission, and hasMoreReward tells the server whether any daily or weekly
		/// reward would remain after this claim.
		/// </summary>
		public void GetDailyMissionReward(DailyMission dailyMission, Action succeedCallbackFunc, Action failedCallbackFunc)
		{
			// With two regular missions A and B both unclaimed, claiming A gives true because B
			// still has rewardExists set. Claiming B after A has been marked claimed gives false.
			hasNewDailyMissionReward = CheckDailyMissionMoreRewardExists(dailyMission);
			// Sent as the lowercase string true or false.
			bool hasMoreReward = hasNewDailyMissionReward || CheckWeeklyMissionMoreRewardExists();
			ClientEvents.SaveMoneyDataBeforeAction();
			Hashtable pars = new Hashtable
			{
                {
                    "dailyMissionType",
                    dailyMission.dailyMissionType
                },
                {
                    "hasMoreReward",
                    hasMoreReward.ToString().ToLower()
                }
            };
			ApiRequest.DailyMissionReward(pars).Call(delegate (Result result)
			{
				// A granted draw ticket attaches the spirit notice, and the menu's spirit bubble
				// is updated only when a MenuManager instance exists.
				if (result.givedSpiritDrawTicket)
				{
					SingletonGameobject<SpiritManager>.instance.AttachNoticePrefab();
					if (MenuManager.instance != null)
					{
						SingletonGameobject<SpiritManager>.instance.isExistSpiritPresent = true;
						MenuManager.instance.UpdateUpdateSpiritMenuSpiritBubble();
					}
				}
				SceneManager.instance.EnableTouchScreen();
				// A regular mission confirms with a popup showing the amount and item name, and
				// the success callback runs from that popup. The all-clear claim skips the popup
				// and runs the callback at once; SetDailyMissionAllClear uses that callback to
				// open the result overlay.
				if (dailyMission.dailyMissionType != DailyMissionType.ALL_CLEAR)
				{
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, string.Format(ScriptLocalization.Get("Text.DailyMission.Reward.Complete"), dailyMission.rewardAmount, ItemManager.GetItemName(dailyMission.rewardGoodsType)), UIWidget.Pivot.Center, succeedCallbackFunc);
				}
				else if (succeedCallbackFunc != null)
				{
					succeedCallbackFunc();
				}
				// The mission data is fetched again, but only its weekly fields are applied, so
				// the local daily list keeps its state. Destroying the weekly rows lets
				// SetWeeklyMission's child guard rebuild them from the new list.
				Hashtable pars2 = new Hashtable
				{
                    {
                        "unattendedItemsStr",
                        PlayerPrefs.GetString("usedItems")
                    }
                };
				ApiRequest.DailyMissions(pars2).Call(delegate (Result resultRefresh)
				{
					weeklyMissions = resultRefresh.weeklyMissions;
					hasNewWeeklyMissionReward = resultRefresh.hasNewWeeklyMissionReward;
					weeklyMissionResetRemainSeconds = resultRefresh.weeklyMissionResetRemainSeconds;
					PlayerPrefs.SetString("usedItems", string.Empty);
					PlayerPrefs.Save();
					SetNewMissionReward();
					NGUITools.DestroyChildren(_missionWeeklyMissionList.transform);
				}, delegate
				{
					Close();
				});
				// Reward logging is sent as soon as the refresh request is issued, without waiting
				// for its answer.
				SendGrowthyData(dailyMission);
			}, delegate
			{
				// Touch is re-enabled on both outcomes, and the failure callback runs only when
				// one was supplied.
				SceneManager.instance.EnableTouchScreen();
				if (failedCallbackFunc != null)
				{
					failedCallbackFunc();
				}
			});
		}

		/// <summary>
		/// Marks a daily mission as claimed locally, by the dailyMissions index that was given to
		/// its row; the reward-exists scans below read this flag.
		/// </summary>
		public void SetDailyMissionRewardExist(int missionIndex)
		{
			DailyMission dailyMission = dailyMissions[missionIndex];
			dailyMission.rewardExists = false;
		}

		/// <summary>
		/// Missions are matched by type rather than by reference, so every entry that shares the
		/// ignored type is skipped. Type 0 and ALL_CLEAR entries never count.
		/// </summary>
		private bool CheckDailyMissionMoreRewardExists(DailyMission ignoreDailyMission)
		{
			for (int i = 0; i < dailyMissions.Count; i++)
			{
				DailyMission dailyMission = dailyMissions[i];
				if (dailyMission.dailyMissionType != 0 && dailyMission.dailyMissionType != DailyMissionType.ALL_CLEAR && dailyMission.dailyMissionType != ignoreDailyMission.dailyMissionType && dailyMission.rewardExists)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The same scan with nothing ignored; the weekly claim uses it to fill hasMoreReward.
		/// </summary>
		private bool CheckDailyMissionMoreRewardExists()
		{
			for (int i = 0; i < dailyMissions.Count; i++)
			{
				DailyMission dailyMission = dailyMissions[i];
				if (dailyMission.dailyMissionType != 0 && dailyMission.dailyMissionType != DailyMissionType.ALL_CLEAR && dailyMission.rewardExists)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Auto-claims the daily all-clear. It returns if the all-clear reward is already gone or
		/// if any regular mission still has an unclaimed reward; otherwise it claims the all-clear
		/// entry.
		/// </summary>
		public void CheckDailyMissionRewardExists()
		{
			if (!dailyMissionAllClearRewardExists)
			{
				return;
			}
			for (int i = 0; i < dailyMissions.Count; i++)
			{
				DailyMission dailyMission = dailyMissions[i];
				if (dailyMission.dailyMissionType != 0 && dailyMission.dailyMissionType != DailyMissionType.ALL_CLEAR && dailyMission.rewardExists)
				{
					return;
				}
			}
			SetDailyMissionAllClear();
		}

		/// <summary>
		/// The success callback opens the all-clear overlay. No failure callback is passed, so a
		/// failed claim only re-enables touch.
		/// </summary>
		private void SetDailyMissionAllClear()
		{
			if (dailyMissionAllClearIndex > -1)
			{
				DailyMission dailyMission = dailyMissions[dailyMissionAllClearIndex];
				GetDailyMissionReward(dailyMission, delegate
				{
					ShowDailyMissionAllClearRewardItemLayer();
				}, null);
			}
		}

		/// <summary>
		/// Weekly counterpart of GetDailyMissionReward: it recomputes the weekly flag while
		/// ignoring this mission and sends a hasMoreReward value that covers both periods. Unlike
		/// the daily claim, it fetches no new data and only refreshes the badges after the
		/// response.
		/// </summary>
		public void GetWeeklyMissionReward(UserWeeklyMission weeklyMission, Action succeedCallbackFunc, Action failedCallbackFunc)
		{
			hasNewWeeklyMissionReward = CheckWeeklyMissionMoreRewardExists(weeklyMission);
			bool hasMoreReward = hasNewWeeklyMissionReward || CheckDailyMissionMoreRewardExists();
			ClientEvents.SaveMoneyDataBeforeAction();
			Hashtable pars = new Hashtable
			{
                {
                    "weeklyMissionType",
                    weeklyMission.weeklyMissionType
                },
                {
                    "hasMoreReward",
                    hasMoreReward.ToString().ToLower()
                }
            };
			ApiRequest.WeeklyMissionReward(pars).Call(delegate (Result result)
			{
				SceneManager.instance.EnableTouchScreen();
				// Type 0 is the all-clear entry, which runs the callback directly. A regular
				// mission shows the post-feed text when the server reports isSendPostReward, and
				// the amount-and-item-name text otherwise.
				if (weeklyMission.weeklyMissionType != 0)
				{
					if (result.isSendPostReward)
					{
						SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.Spirit.SendPostFeed"), UIWidget.Pivot.Center, succeedCallbackFunc);
					}
					else
					{
						SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, string.Format(ScriptLocalization.Get("Text.DailyMission.Reward.Complete"), weeklyMission.rewardGoods.amount, ItemManager.GetItemName(weeklyMission.rewardGoods)), UIWidget.Pivot.Center, succeedCallbackFunc);
					}
				}
				else if (succeedCallbackFunc != null)
				{
					succeedCallbackFunc();
				}
				// Updates the badges and restarts the flicker loop using the flag recomputed
				// before the request.
				SetNewMissionReward();
				SendGrowthyData(weeklyMission);
			}, delegate
			{
				SceneManager.instance.EnableTouchScreen();
				if (failedCallbackFunc != null)
				{
					failedCallbackFunc();
				}
			});
		}

		/// <summary>
		/// Unlike the daily version, this method does nothing when the weekly list is null.
		/// </summary>
		public void SetWeeklyMissionRewardExist(int missionIndex)
		{
			if (weeklyMissions != null)
			{
				UserWeeklyMission userWeeklyMission = weeklyMissions[missionIndex];
				userWeeklyMission.rewardExists = false;
			}
		}

		/// <summary>
		/// Returns false for a null list. Otherwise it scans like the daily version: type 0
		/// (all-clear) entries are excluded, and entries sharing the claimed type are skipped.
		/// </summary>
		private bool CheckWeeklyMissionMoreRewardExists(UserWeeklyMission ignoreWeeklyMission)
		{
			if (weeklyMissions == null)
			{
				return false;
			}
			for (int i = 0; i < weeklyMissions.Count; i++)
			{
				UserWeeklyMission userWeeklyMission = weeklyMissions[i];
				if (userWeeklyMission.weeklyMissionType != 0 && userWeeklyMission.weeklyMissionType != ignoreWeeklyMission.weeklyMissionType && userWeeklyMission.rewardExists)
				{
					return true;
				}
			}
			return false;
		}

		private bool CheckWeeklyMissionMoreRewardExists()
		{
			if (weeklyMissions == null)
			{
				return false;
			}
			for (int i = 0; i < weeklyMissions.Count; i++)
			{
				UserWeeklyMission userWeeklyMission = weeklyMissions[i];
				if (userWeeklyMission.weeklyMissionType != 0 && userWeeklyMission.rewardExists)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Auto-claims the weekly all-clear when its reward is still unclaimed and no regular
		/// weekly mission has a reward left.
		/// </summary>
		public void CheckWeeklyMissionRewardExists()
		{
			if (weeklyMissions != null && weeklyMissionAllClearRewardExists)
			{
				for (int i = 0; i < weeklyMissions.Count; i++)
				{
					UserWeeklyMission userWeeklyMission = weeklyMissions[i];
					if (userWeeklyMission.weeklyMissionType != 0 && userWeeklyMission.rewardExists)
					{
						return;
					}
				}
				SetWeeklyMissionAllClear();
			}
		}

		private void SetWeeklyMissionAllClear()
		{
			// As on the daily side, the success callback opens the overlay and no failure callback
			// is passed.
			if (weeklyMissionAllClearIndex > -1)
			{
				UserWeeklyMission weeklyMission = weeklyMissions[weeklyMissionAllClearIndex];
				GetWeeklyMissionReward(weeklyMission, delegate
				{
					ShowWeeklyMissionAllClearRewardItemLayer();
				}, null);
			}
		}

		/// <summary>
		/// Logs the claimed daily reward as an item event and as a money event tagged
		/// DAILY_MISSION.
		/// </summary>
		private void SendGrowthyData(DailyMission mission)
		{
			string itemId = ClientEvents.GetItemId(mission.rewardGoodsType);
			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.DAILY_MISSION_REWARD, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemId, mission.rewardAmount, string.Empty);
			ClientEvents.SendGrowthyGetMoneyData(mission.rewardGoodsType, GrowthyCode.MONEY_CODE.G_QUEST_REWARD, "DAILY_MISSION");
		}

		/// <summary>
		/// The same logging for a weekly claim, read from rewardGoods and tagged WEEKLY_MISSION.
		/// </summary>
		private void SendGrowthyData(UserWeeklyMission mission)
		{
			string itemId = ClientEvents.GetItemId(mission.rewardGoods.goodsType);
			ClientEvents.ItemLog(GrowthyCode.ITEM_CODE.DAILY_MISSION_REWARD, GrowthyCode.ITEM_CATEGORY.CONSUMPTION, itemId, mission.rewardGoods.amount, string.Empty);
			ClientEvents.SendGrowthyGetMoneyData(mission.rewardGoods.goodsType, GrowthyCode.MONEY_CODE.G_QUEST_REWARD, "WEEKLY_MISSION");
		}

		/// <summary>
		/// The overlay is activated first and then filled with the all-clear reward of the matching
		/// period.
		/// </summary>
		private void ShowDailyMissionAllClearRewardItemLayer()
		{
			allClearResultRewardLayer.SetActive(value: true);
			SetDailyMissionAllClearRewardItemLayer();
		}

		private void ShowWeeklyMissionAllClearRewardItemLayer()
		{
			allClearResultRewardLayer.SetActive(value: true);
			SetWeeklyMissionAllClearRewardItemLayer();
		}

		/// <summary>
		/// Only hides the overlay; the tab and list state are left as they are.
		/// </summary>
		private void HideAllClearRewardItemLayer()
		{
			allClearResultRewardLayer.SetActive(value: false);
		}

		/// <summary>
		/// Reads the index stored by SetDailyMission. The description format receives the item name
		/// first and the amount second, the reverse of the per-mission popup text.
		/// </summary>
		private void SetDailyMissionAllClearRewardItemLayer()
		{
			SoundManager.instance.PlaySound("result_global_ranking");
			DailyMission dailyMission = dailyMissions[dailyMissionAllClearIndex];
			allClearResultRewardIcon.gameObject.SetActive(value: true);
			allClearResultRewardPetIcon.gameObject.SetActive(value: false);
			allClearResultRewardCostumeIcon.SetActive(value: false);
			ItemManager.SetItemIcon(allClearResultRewardIcon, dailyMission.rewardGoodsType);
			allClearResultRewardDescription.GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.DailyMission.Reward.AllComplete.2"), ItemManager.GetItemName(dailyMission.rewardGoodsType), dailyMission.rewardAmount);
		}

		/// <summary>
		/// The reward is picked in the same order as in the weekly all-clear block: item, then pet,
		/// then costume. Here the pet uses the large texture at its pixel-perfect size, and the
		/// costume is an attached spine object rather than a texture.
		/// </summary>
		private void SetWeeklyMissionAllClearRewardItemLayer()
		{
			SoundManager.instance.PlaySound("result_global_ranking");
			UserWeeklyMission userWeeklyMission = weeklyMissions[weeklyMissionAllClearIndex];
			allClearResultRewardIcon.gameObject.SetActive(value: false);
			allClearResultRewardPetIcon.gameObject.SetActive(value: false);
			allClearResultRewardCostumeIcon.SetActive(value: false);
			if (userWeeklyMission.rewardGoods != null)
			{
				if (userWeeklyMission.rewardGoods.goodsType != 0)
				{
					allClearResultRewardIcon.gameObject.SetActive(value: true);
					ItemManager.SetItemIcon(allClearResultRewardIcon, userWeeklyMission.rewardGoods);
				}
				else if (userWeeklyMission.rewardGoods.petId > -1)
				{
					allClearResultRewardPetIcon.gameObject.SetActive(value: true);
					allClearResultRewardPetIcon.mainTexture = PetInspector.instance.GetTextureLarge(PetInspector.instance.GetPetInfo(userWeeklyMission.rewardGoods.petId).petString);
					allClearResultRewardPetIcon.MakePixelPerfect();
				}
				else if (userWeeklyMission.rewardGoods.costumeId != "ct_0")
				{
					allClearResultRewardCostumeIcon.SetActive(value: true);
					// Old spine children are removed first, so repeated displays do not stack
					// costumes.
					NGUITools.DestroyChildren(allClearResultRewardCostumeIcon.transform);
					GameObject gameObject = CostumeInspector.instance.AttachCostumeSpine(userWeeklyMission.rewardGoods.costumeId, allClearResultRewardCostumeIcon, _rootPanel);
					if (gameObject != null)
					{
						// The render order comes from the root panel's sortingOrder, so the mesh
						// is ordered relative to this layer's panel; the mesh sits 100 units below
						// the container's origin.
						gameObject.GetComponent<MeshRenderer>().sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder);
						gameObject.transform.localPosition = new Vector3(0f, -100f, 0f);
					}
				}
			}
			allClearResultRewardDescription.GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.DailyMission.Reward.AllComplete.2"), ItemManager.GetItemName(userWeeklyMission.rewardGoods), userWeeklyMission.rewardGoods.amount);
		}

		/// <summary>
		/// Shows hours and minutes while TotalHours is at most 23, and days and hours otherwise.
		/// 82800 s is exactly 23 h and uses the hour format; 84600 s (23.5 h) uses the day format
		/// with 0 days and 23 hours; 90000 s shows 1 day 1 hour. The loop also displays 0 and stops
		/// once the count reaches -1.
		/// </summary>
		private IEnumerator UpdateDailyMissionResetRemainTime()
		{
			UILabel missionDailyRemainTimeDesc = _missionDailyRemainTimeDesc.GetComponent<UILabel>();
			while (dailyMissionResetRemainSeconds > -1)
			{
				TimeSpan span = new TimeSpan(0, 0, dailyMissionResetRemainSeconds);
				if (span.TotalHours <= 23.0)
				{
					missionDailyRemainTimeDesc.text = string.Format(ScriptLocalization.Get("Text.DailyMission.Remain.Hour"), span.Hours, span.Minutes);
				}
				else
				{
					missionDailyRemainTimeDesc.text = string.Format(ScriptLocalization.Get("Text.DailyMission.Remain.Day"), span.Days, span.Hours);
				}
				dailyMissionResetRemainSeconds--;
				yield return new WaitForSeconds(1f);
			}
		}

		/// <summary>
		/// The same countdown for the weekly tab. When it ends, the None placeholder is shown and
		/// the countdown label is hidden.
		/// </summary>
		private IEnumerator UpdateWeeklyMissionResetRemainTime()
		{
			_missionWeeklyRemainTimeDesc.SetActive(value: true);
			UILabel missionWeeklyRemainTimeDesc = _missionWeeklyRemainTimeDesc.GetComponent<UILabel>();
			while (weeklyMissionResetRemainSeconds > -1)
			{
				TimeSpan span = new TimeSpan(0, 0, weeklyMissionResetRemainSeconds);
				if (span.TotalHours <= 23.0)
				{
					missionWeeklyRemainTimeDesc.text = string.Format(ScriptLocalization.Get("Text.DailyMission.Remain.Hour"), span.Hours, span.Minutes);
				}
				else
				{
					missionWeeklyRemainTimeDesc.text = string.Format(ScriptLocalization.Get("Text.DailyMission.Remain.Day"), span.Days, span.Hours);
				}
				weeklyMissionResetRemainSeconds--;
				yield return new WaitForSeconds(1f);
			}
			_missionWeeklyMissionListNone.SetActive(value: true);
			_missionWeeklyRemainTimeDesc.SetActive(value: false);
		}

		/// <summary>
		/// Hides the current layer through SceneManager; this runs whenever a mission fetch fails.
		/// </summary>
		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
