/*
 * Builds the world event popup: a list of currently running events and a row of up to four timed
 * boost ("hot time") slots, all filled from SharedData when the layer initializes.
 * WorldEventPopLayer clones a hidden template row per active event and hands it the event type
 * plus its data object; the row picks its icon, title and description, and may start a blinking
 * badge and a once-per-second countdown coroutine. Hot time slots already exist in the scene, show
 * a placeholder until Init, and revert to it when their countdown passes zero. Remaining-time
 * values are read from shared objects on every tick, so they must be kept current outside these
 * classes.
 */
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.World
{
	/// <summary>
	/// One row in the event list, cloned from the template; Awake must run (the clone must be
	/// active) before Init, since Init uses the child references Awake looks up.
	/// </summary>
	public class WorldEventPopEventItem : MonoBehaviour
	{
		public enum EVENT_TYPE
		{
			LUCKY_BAG,
			ZENLETIA_BONUS_PACK,
			LIMITED_SHOP,
			MEDAL_SLOT,
			MISSION_RANKING,
			WORLD_CLEAR,
			ALPHABET_COLLECTION,
			EPISODE,
			SPECIAL_EPISODE,
			MISSION_STAMP,
			WELCOME_BACK,
		}

		/// <summary>
		/// Child widgets found by fixed paths under the row; a renamed child in the prefab makes
		/// Awake throw.
		/// </summary>
		private UISprite _icon;
		private Localize _iconTitle;
		private UILabel _remainTime;
		private GameObject _newIcon;
		private UISprite _newIconSprite;
		private UILabel _desc;

		/// <summary>
		/// Only the field matching the Init overload used is set; the others stay null, so the
		/// timer branches depend on which overload the caller picked.
		/// </summary>
		private EVENT_TYPE _eventType;
		private Model.Event _zenletiaEvent;
		private LevelItemDisplay _zenletiaBonusPackEvent;
		private LimitedSale _limitedSale;

		private void Awake()
		{
			_icon = transform.Find("Icon").GetComponent<UISprite>();
			_iconTitle = transform.Find("Icon/Title").GetComponent<Localize>();
			_remainTime = transform.Find("RemainTime").GetComponent<UILabel>();
			_newIcon = transform.Find("New").gameObject;
			_newIconSprite = transform.Find("New/Icon").GetComponent<UISprite>();
			_desc = transform.Find("Desc").GetComponent<UILabel>();
		}

		/// <summary>
		/// Each overload stores its data and calls Show right away, so the row is fully configured
		/// when Init returns.
		/// </summary>
		public void Init(EVENT_TYPE eventType, Model.Event zenletiaEvent)
		{
			_eventType = eventType;
			_zenletiaEvent = zenletiaEvent;
			Show();
		}

		public void Init(EVENT_TYPE eventType, LevelItemDisplay zenletiaBonusPackEvent)
		{
			_eventType = eventType;
			_zenletiaBonusPackEvent = zenletiaBonusPackEvent;
			Show();
		}

		public void Init(EVENT_TYPE eventType, LimitedSale limitedSale)
		{
			_eventType = eventType;
			_limitedSale = limitedSale;
			Show();
		}

		/// <summary>
		/// Used for types whose display needs no event object; such a type must not reach the
		/// timer's final fallback branch, which reads _zenletiaEvent.
		/// </summary>
		public void Init(EVENT_TYPE eventType)
		{
			_eventType = eventType;
			Show();
		}

		/// <summary>
		/// Hides the badge first so it only appears when a type-specific flag starts the blinker
		/// below. The countdown starts only if the remaining-time label is still active after the
		/// branch, so types that hide it get no timer.
		/// </summary>
		private void Show()
		{
			_newIcon.SetActive(false);
			if (_eventType == EVENT_TYPE.LUCKY_BAG)
			{
				_icon.spriteName = "worldeventpop_luckybag_icon";
				_icon.MakePixelPerfect();
				_iconTitle.gameObject.SetActive(false);
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.LuckyBag.Desc");
			}
			else if (_eventType == EVENT_TYPE.ZENLETIA_BONUS_PACK)
			{
				_icon.spriteName = "worldeventpop_tantanpack_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.worldeventpop_tantanpack_title");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.ZenleTiaBonusPack.Desc");
				// The badge shows only while the shared bonus-pack data reports a new reward; a
				// null shared object skips it.
				if (SharedData.instance.levelItemDisplay != null && SharedData.instance.levelItemDisplay.newReward)
				{
					StartCoroutine(FlickerNewIcon());
				}
				// The bonus pack has no countdown, so hiding the label here also keeps the timer
				// from starting.
				_remainTime.gameObject.SetActive(false);
			}
			else if (_eventType == EVENT_TYPE.LIMITED_SHOP)
			{
				_icon.spriteName = "worldeventpop_limitshop_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.worldeventpop_limitshop_title");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.LimitShop.Desc");
			}
			else if (_eventType == EVENT_TYPE.MEDAL_SLOT)
			{
				_icon.spriteName = "worldeventpop_medalslot_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.worldeventpop_medalslot_title");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.MedalSlot.Desc");
				if (SharedData.instance.medalPointNew)
				{
					StartCoroutine(FlickerNewIcon());
				}
			}
			else if (_eventType == EVENT_TYPE.MISSION_RANKING)
			{
				_icon.spriteName = "worldeventpop_missionranking_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.worldeventpop_missionranking_title");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.MissionRanking.Desc");
				if (SharedData.instance.missionRankingNewAchieved)
				{
					StartCoroutine(FlickerNewIcon());
				}
			}
			else if (_eventType == EVENT_TYPE.WORLD_CLEAR)
			{
				_icon.spriteName = "worldeventpop_worldclear_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.worldeventpop_worldclear_title");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.WorldClear.Desc");
			}
			else if (_eventType == EVENT_TYPE.ALPHABET_COLLECTION)
			{
				_icon.spriteName = "worldeventpop_abc_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.worldeventpop_abc_title");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.AlphabetCollection.Desc");
			}
			else if (EVENT_TYPE.EPISODE.Equals(_eventType))
			{
				_icon.spriteName = "episode_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.episode");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Episode.Desc");
				// Normal episodes hide the countdown; special episodes keep it and so fall into
				// the timer's general branch.
				_remainTime.gameObject.SetActive(false);
			}
			else if (EVENT_TYPE.SPECIAL_EPISODE.Equals(_eventType))
			{
				_icon.spriteName = "episode_specialicon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.World.Text03.special_episode");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Episode.Desc");
			}
			else if (EVENT_TYPE.MISSION_STAMP.Equals(_eventType))
			{
				_icon.spriteName = "collabo_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.WorldEventPop.Event.MissionStamp.collabo_icon_stamp");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.MissionStamp.Desc");
				_remainTime.gameObject.SetActive(false);
			}
			else if (EVENT_TYPE.WELCOME_BACK.Equals(_eventType))
			{
				_icon.spriteName = "welcome_world_icon";
				_icon.MakePixelPerfect();
				_iconTitle.SetTerm("Sprite.WorldEventPop.Event.WelcomeBack.welcome_world_icon");
				_desc.text = ScriptLocalization.Get("Text.WorldEventPop.Event.WelcomeBack.Desc");
				// userComebackInfo and its gift must be non-null here; SetEvents only creates this
				// row when userComebackInfo exists.
				if (SharedData.instance.userComebackInfo.userComebackGift.spinActive)
				{
					StartCoroutine(FlickerNewIcon());
				}
			}

			if (_remainTime.gameObject.activeSelf)
			{
				StartCoroutine(RemainTimer());
			}

		}

		/// <summary>
		/// Each branch rewrites the label once per second while its remaining count is zero or
		/// more, and stops at -1 or below without clearing the label. Except for WELCOME_BACK, the
		/// counts are not decremented here, so the display only moves if other code updates them.
		/// </summary>
		private IEnumerator RemainTimer()
		{
			if (_eventType == EVENT_TYPE.MISSION_RANKING)
			{
				// Mission ranking keeps its own end counter, so the stored event is cast to
				// MissionRankingEvent; passing any other Model.Event with this type throws
				// InvalidCastException.
				while (((MissionRankingEvent)_zenletiaEvent).remainSecondsMissionRankingEnd > -1)
				{
					_remainTime.text = GetRemainTime(new TimeSpan(0, 0, ((MissionRankingEvent)_zenletiaEvent).remainSecondsMissionRankingEnd));
					yield return new WaitForSeconds(1.0f);
				}
			}
			else if (_eventType == EVENT_TYPE.LIMITED_SHOP)
			{
				while (_limitedSale.remainSeconds > -1)
				{
					// The sale's remaining seconds are cast to int for the TimeSpan constructor.
					_remainTime.text = GetRemainTime(new TimeSpan(0, 0, (int)_limitedSale.remainSeconds));
					yield return new WaitForSeconds(1.0f);
				}
			}
			else if (_eventType == EVENT_TYPE.WELCOME_BACK)
			{
				while (SharedData.instance.userComebackInfo.remainSeconds > -1)
				{
					_remainTime.text = GetRemainTime(new TimeSpan(0, 0, (int)SharedData.instance.userComebackInfo.remainSeconds));
					yield return new WaitForSeconds(1.0f);
					// The comeback countdown is decremented here, once per second after each
					// refresh, which changes the shared value that SetEvents checked.
					SharedData.instance.userComebackInfo.remainSeconds--;
				}
			}
			else
			{
				// Reached for every type whose label stays visible and has no branch above. For
				// those types _zenletiaEvent must be non-null.
				while (_zenletiaEvent.remainSeconds > -1)
				{
					_remainTime.text = GetRemainTime(new TimeSpan(0, 0, _zenletiaEvent.remainSeconds));
					yield return new WaitForSeconds(1.0f);
				}
			}
		}

		/// <summary>
		/// Formats with hours and minutes up to 23 total hours, else days and hours. Example: 5400
		/// seconds gives TotalHours 1.5, so Hours 1, Minutes 30; 90000 seconds gives 25 hours, so
		/// Days 1, Hours 1. At 84600 seconds (23.5 hours) the day format applies with Days 0, Hours
		/// 23.
		/// </summary>
		private string GetRemainTime(TimeSpan time)
		{
			if (time.TotalHours <= 23)
			{
				return string.Format(ScriptLocalization.Get("Text.DateTime.Hour"), time.Hours, time.Minutes);
			}

			return string.Format(ScriptLocalization.Get("Text.DateTime.Day"), time.Days, time.Hours);
		}

		/// <summary>
		/// Swaps the badge sprite every half second until the badge object is deactivated.
		/// </summary>
		private IEnumerator FlickerNewIcon()
		{
			int i = 2;
			_newIcon.SetActive(true);
			while (true)
			{
				if (!_newIcon.activeSelf)
				{
					break;
				}

				// Traced: i starts at 2, so the sprite is "wm_badge_02"; then i becomes 3 and 2 +
				// 3 % 2 keeps it 3, giving "wm_badge_03"; then 4 becomes 2 + 0 = 2. The name
				// alternates between the two suffixes.
				_newIconSprite.spriteName = "wm_badge_0" + i;
				++i;
				i = 2 + i % 2;
				yield return new WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Opens the screen for this row's type, hiding one previous layer; no code shown here
		/// calls it.
		/// </summary>
		private void ShowEventLayer()
		{

			if (_eventType == EVENT_TYPE.LUCKY_BAG)
			{
				SceneManager.instance.ShowLayer("LuckyBagShopLayer", SceneManager.HidePrevLayerType.ONE);
			}
			else if (_eventType == EVENT_TYPE.ZENLETIA_BONUS_PACK)
			{
				SceneManager.instance.ShowLayer("ZenleTiaBonusPackLayer", SceneManager.HidePrevLayerType.ONE);
			}
			else if (_eventType == EVENT_TYPE.LIMITED_SHOP)
			{
				// The limited shop screen receives an empty string list as its extra parameter.
				SceneManager.instance.ShowLayer("LimitedShopLayer", SceneManager.HidePrevLayerType.ONE, new List<string>());
			}
			else if (_eventType == EVENT_TYPE.MEDAL_SLOT)
			{
				SceneManager.instance.ShowLayer("MedalSlotLayer", SceneManager.HidePrevLayerType.ONE);
			}
			else if (_eventType == EVENT_TYPE.MISSION_RANKING)
			{
				// The guest check runs first and this callback holds the rest of the flow.
				SNS.instance.SwitchToLoginUserIfGuest(()=> {
					// Any value other than true counts as not yet agreed, so the privacy text is
					// shown before entering.
					if (LocalInfo.instance.User.missionRankingTermsAgreed != true )
					{
						SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.ALL,
						msg: ScriptLocalization.Get("Text.MissionRanking.Privacy.Description"),
						pivot: UIWidget.Pivot.Center,
						okCallback: () => {
							// The ranking screen opens only after the agree request succeeds; on
							// an error the request is only logged and nothing opens.
							ApiRequest.MissionRankingPrivacyAgree().Call((result) =>
							{
								SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.ONE);
							}, (apiErrorType) =>
							{
								Support.Logger.Debug("##### MissionRanking StartGame Api Error : " + apiErrorType);
							});
						});
					}
					else
					{
						SceneManager.instance.ShowLayer("MissionRankingLayer", SceneManager.HidePrevLayerType.ONE);
					}
				});
			}
			else if (_eventType == EVENT_TYPE.WORLD_CLEAR)
			{
				SceneManager.instance.ShowLayer("WorldClearEventLayer", SceneManager.HidePrevLayerType.ONE);
			}
			else if (_eventType == EVENT_TYPE.ALPHABET_COLLECTION)
			{
				SceneManager.instance.ShowLayer("AlphabetCollectionLayer", SceneManager.HidePrevLayerType.ONE);
			}
			else if (EVENT_TYPE.EPISODE.Equals(_eventType) || EVENT_TYPE.SPECIAL_EPISODE.Equals(_eventType))
			{
				// Maps the completion flag to a screen: the reward screen when complete, otherwise
				// the episode screen.
				Func<bool, string> GetComplete = (bool isComplete) =>
				{
					return isComplete ? "EpisodeRewardLayer" : "EpisodeLayer";
				};

				// Picks the flag for this episode kind; any other type falls through to the normal
				// episode flag through the shared default label.
				Func<EVENT_TYPE, bool> GetType = (EVENT_TYPE type) =>
				{
					switch (type)
					{
						case EVENT_TYPE.EPISODE:
						default:
							return SharedData.instance.episodeInfo.isEpisodeComplete;
						case EVENT_TYPE.SPECIAL_EPISODE:
							return SharedData.instance.episodeInfo.isSpecialEpisodeComplete;
					}
				};

				// The boolean passed last tells the opened screen whether it is the special
				// episode.
				SceneManager.instance.ShowLayer(GetComplete(GetType(_eventType)), SceneManager.HidePrevLayerType.ONE, EVENT_TYPE.SPECIAL_EPISODE.Equals(_eventType));
			}
			else if (_eventType == EVENT_TYPE.MISSION_STAMP)
			{
				SceneManager.instance.ShowLayer("MissionStampLayer", SceneManager.HidePrevLayerType.ONE);
			}
			else if (_eventType == EVENT_TYPE.WELCOME_BACK)
			{
				SceneManager.instance.ShowLayer("WelcomeBackLayer", SceneManager.HidePrevLayerType.ONE);
			}
		}
	}

	/// <summary>
	/// One of the fixed boost slots, pre-placed in the layer; it shows its Deactive child until
	/// Init switches it to Active.
	/// </summary>
	public class WorldEventPopHotTimeEventItem : MonoBehaviour
	{
		public enum EVENT_TYPE
		{
			TREASURE_RATE_UP,
			PLUS_3SEC,
			AUTO_HINT,
			HEART_FREE,
			HEART_FIRST
		}

		private GameObject _active;
		private GameObject _deactive;
		private UISprite _icon;
		private UILabel _remainTime;
		private Localize _tag;

		private EVENT_TYPE _hotTimeEventType;
		private Model.Event _hotTimeEvent;

		/// <summary>
		/// Starting in the inactive state means slots that never receive Init stay as placeholders.
		/// </summary>
		private void Awake()
		{
			_active = transform.Find("Active").gameObject;
			_deactive = transform.Find("Deactive").gameObject;
			_icon = transform.Find("Active/Icon").GetComponent<UISprite>();
			_remainTime = transform.Find("Active/RemainTime").GetComponent<UILabel>();
			_tag = transform.Find("Active/Tag").GetComponent<Localize>();

			_active.SetActive(false);
			_deactive.SetActive(true);
		}

		/// <summary>
		/// Called at most once per slot by WorldEventPopLayer; the event object must be non-null
		/// because the timer reads it unconditionally.
		/// </summary>
		public void Init(EVENT_TYPE eventType, Model.Event hotTimeEvent)
		{
			_hotTimeEventType = eventType;
			_hotTimeEvent = hotTimeEvent;
			Show();
		}

		private void Show()
		{
			_active.SetActive(true);
			_deactive.SetActive(false);

			// TREASURE_RATE_UP and the heart types keep the icon's pixel-perfect size, while the
			// 3-second and auto-hint icons are shrunk to 85%.
			if (_hotTimeEventType == EVENT_TYPE.TREASURE_RATE_UP)
			{
				_icon.spriteName = "worldeventpop_treasure_rateup_icon";
				_icon.MakePixelPerfect();
			}
			else if (_hotTimeEventType == EVENT_TYPE.PLUS_3SEC)
			{
				_icon.spriteName = "worldeventpop_3sec_icon";
				_icon.MakePixelPerfect();
				_icon.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
			}
			else if (_hotTimeEventType == EVENT_TYPE.AUTO_HINT)
			{
				_icon.spriteName = "worldeventpop_autohint_icon";
				_icon.MakePixelPerfect();
				_icon.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
			}
			else if (_hotTimeEventType == EVENT_TYPE.HEART_FREE)
			{
				_icon.spriteName = "worldeventpop_heart_free_icon";
				_icon.MakePixelPerfect();

				// The tag term is set only while the shared heart event still has time left;
				// otherwise the tag keeps whatever term the prefab carries.
				if (SharedData.instance.heartFreeEvent != null && SharedData.instance.heartFreeEvent.remainSeconds > 0)
				{
					// CALENDAR maps to the advent tag, QUEST to the quest tag, and any other stage
					// type to the general tag.
					if (SharedData.instance.heartFreeEvent.heartEventStageType == HeartEvent.HeartEventStageType.CALENDAR)
					{
						_tag.SetTerm("Sprite.World.Text03.worldeventpop_tag_advent");
					}
					else if(SharedData.instance.heartFreeEvent.heartEventStageType == HeartEvent.HeartEventStageType.QUEST)
					{
						_tag.SetTerm("Sprite.World.Text03.worldeventpop_tag_quest");
					}
					else
					{
						_tag.SetTerm("Sprite.World.Text03.worldeventpop_tag_all");
					}
				}
			}
			else if (_hotTimeEventType == EVENT_TYPE.HEART_FIRST)
			{
				_icon.spriteName = "worldeventpop_heart_first_icon";
				_icon.MakePixelPerfect();

				// Same tag choice as for free hearts, read from the first-clear reward event.
				if (SharedData.instance.firstClearRewardHeartEvent != null && SharedData.instance.firstClearRewardHeartEvent.remainSeconds > 0)
				{
					if (SharedData.instance.firstClearRewardHeartEvent.heartEventStageType == HeartEvent.HeartEventStageType.CALENDAR)
					{
						_tag.SetTerm("Sprite.World.Text03.worldeventpop_tag_advent");
					}
					else if (SharedData.instance.firstClearRewardHeartEvent.heartEventStageType == HeartEvent.HeartEventStageType.QUEST)
					{
						_tag.SetTerm("Sprite.World.Text03.worldeventpop_tag_quest");
					}
					else
					{
						_tag.SetTerm("Sprite.World.Text03.worldeventpop_tag_all");
					}
				}
			}

			StartCoroutine(RemainTimer());
		}

		/// <summary>
		/// Same hour/day formatting as the event rows, written inline. Once the remaining seconds
		/// go below zero the slot flips back to its inactive look.
		/// </summary>
		private IEnumerator RemainTimer()
		{
			while (_hotTimeEvent.remainSeconds > -1)
			{
				TimeSpan span = new TimeSpan(0, 0, _hotTimeEvent.remainSeconds);
				if (span.TotalHours <= 23)
				{
					_remainTime.text = string.Format(ScriptLocalization.Get("Text.DateTime.Hour"), span.Hours, span.Minutes);
				}
				else
				{
					_remainTime.text = string.Format(ScriptLocalization.Get("Text.DateTime.Day"), span.Days, span.Hours);
				}

				yield return new WaitForSeconds(1.0f);
			}

			_active.SetActive(false);
			_deactive.SetActive(true);
		}

	}

	/// <summary>
	/// Popup layer that fills the event list and boost slots once, when initialized.
	/// </summary>
	public class WorldEventPopLayer : LayerManager
	{
		private GameObject _worldEventPopEventList;
		private GameObject _worldEventPopEventItem;
		private GameObject _worldEventPopEventNone;
		/// <summary>
		/// Slot components found in GetRefObject; SetHotTimeEvents indexes them by how many slots
		/// are already filled.
		/// </summary>
		private WorldEventPopHotTimeEventItem[] _hotTimeEventItems;

		/// <summary>
		/// Number of boost slots, matching the children named Event1 to Event4 under
		/// HotTimeEvent/List.
		/// </summary>
		private const int HOT_TIME_EVENT_COUNT_MAX = 4;

		/// <summary>
		/// Base initialization runs before Show, which expects the references from GetRefObject to
		/// be set.
		/// </summary>
		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			Show();
		}

		/// <summary>
		/// Slot children are found by one-based names, so index 0 holds "Event1".
		/// </summary>
		protected override void GetRefObject()
		{
			Transform trans = transform;
			_worldEventPopEventList = trans.Find("Event/List").gameObject;
			_worldEventPopEventItem = trans.Find("Event/EventItem").gameObject;
			_worldEventPopEventNone = trans.Find("Event/None").gameObject;
			_hotTimeEventItems = new WorldEventPopHotTimeEventItem[HOT_TIME_EVENT_COUNT_MAX];
			for (int i = 0; i < HOT_TIME_EVENT_COUNT_MAX; ++i)
			{
				_hotTimeEventItems[i] = trans.Find("HotTimeEvent/List/Event" + (i + 1)).GetComponent<WorldEventPopHotTimeEventItem>();
			}
		}

		/// <summary>
		/// Hides the row template so only its clones appear, and hides the empty-list message until
		/// SetEvents decides it is needed.
		/// </summary>
		protected override void SetActiveStatus()
		{
			_worldEventPopEventItem.SetActive(false);
			_worldEventPopEventNone.SetActive(false);
		}

		/// <summary>
		/// Both lists are filled before the base Show call with null arguments.
		/// </summary>
		private void Show()
		{
			SetEvents();
			SetHotTimeEvents();
			Show(null, null);
		}

		/// <summary>
		/// Adds one cloned row per active event in a fixed order, which is the order the grid shows
		/// them in. Each row is activated before Init so its Awake has run. Events with a
		/// remaining-time field need a positive value; the bonus pack, episodes and mission stamp
		/// need only non-null data.
		/// </summary>
		private void SetEvents()
		{
			int eventCount = 0;

			if (SharedData.instance.medalPointEvent != null && SharedData.instance.medalPointEvent.remainSeconds > 0)
			{
				// AddChild instantiates the template under the grid object, so the clone inherits
				// the grid's layout.
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.MEDAL_SLOT, SharedData.instance.medalPointEvent);
				++eventCount;
			}

			// Mission ranking is checked against its own end counter, not remainSeconds.
			if (SharedData.instance.missionRankingEvent != null && SharedData.instance.missionRankingEvent.remainSecondsMissionRankingEnd > 0)
			{
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.MISSION_RANKING, SharedData.instance.missionRankingEvent);
				++eventCount;
			}

			if (SharedData.instance.gateOpenEvent != null && SharedData.instance.gateOpenEvent.remainSeconds > 0)
			{
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.WORLD_CLEAR, SharedData.instance.gateOpenEvent);
				++eventCount;
			}

			if (SharedData.instance.levelItemDisplay != null)
			{
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.ZENLETIA_BONUS_PACK, SharedData.instance.levelItemDisplay);
				++eventCount;
			}

			if (SharedData.instance.blockCollectionEvent != null && SharedData.instance.blockCollectionEvent.remainSeconds > 0)
			{
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.ALPHABET_COLLECTION, SharedData.instance.blockCollectionEvent);
				++eventCount;
			}
			// episodeInfo can yield zero, one or two rows, one for each episode kind that is
			// present.
			if (SharedData.instance.episodeInfo != null)
			{
				if(SharedData.instance.episodeInfo.normalEpisode != null)
				{
					GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
					WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
					eventObject.SetActive(true);
					// The normal episode uses the overload without data, so its row relies on its
					// hidden countdown label.
					eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.EPISODE);
					++eventCount;
				}
				if (SharedData.instance.episodeInfo.specialEpisode != null)
				{
					GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
					WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
					eventObject.SetActive(true);
					eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.SPECIAL_EPISODE, SharedData.instance.episodeInfo.specialEpisode);
					++eventCount;
				}
			}
			if (SharedData.instance.lineStickerEvent != null)
			{
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.MISSION_STAMP, SharedData.instance.lineStickerEvent);
				++eventCount;
			}
			// Welcome-back uses the overload without data; its row reads userComebackInfo from
			// SharedData directly.
			if(SharedData.instance.userComebackInfo != null && SharedData.instance.userComebackInfo.remainSeconds > 0)
			{
				GameObject eventObject = NGUITools.AddChild(_worldEventPopEventList, _worldEventPopEventItem);
				WorldEventPopEventItem eventItem = eventObject.GetComponent<WorldEventPopEventItem>();
				eventObject.SetActive(true);
				eventItem.Init(WorldEventPopEventItem.EVENT_TYPE.WELCOME_BACK);
				++eventCount;
            }

			// With at least one row the grid lays them out; with none the list is hidden and the
			// empty message shown instead.
			if (eventCount > 0)
			{
				_worldEventPopEventList.GetComponent<UIGrid>().Reposition();
			}
			else
			{
				_worldEventPopEventList.SetActive(false);
				_worldEventPopEventNone.SetActive(true);
			}
		}

		/// <summary>
		/// Fills slots in order: 3-second bonus, auto hint, free hearts, first-clear hearts, then
		/// treasure rate. Each active event takes the next free slot, so with all five active the
		/// treasure event finds no slot, and unused slots keep their placeholder.
		/// </summary>
		private void SetHotTimeEvents()
		{
			int eventCount = 0;

			if (SharedData.instance.plus3SecEvent != null && SharedData.instance.plus3SecEvent.remainSeconds > 0 && eventCount < HOT_TIME_EVENT_COUNT_MAX)
			{
				_hotTimeEventItems[eventCount].Init(WorldEventPopHotTimeEventItem.EVENT_TYPE.PLUS_3SEC, SharedData.instance.plus3SecEvent);
				++eventCount;
			}

			if (SharedData.instance.autoHintEvent != null && SharedData.instance.autoHintEvent.remainSeconds > 0 && eventCount < HOT_TIME_EVENT_COUNT_MAX)
			{
				_hotTimeEventItems[eventCount].Init(WorldEventPopHotTimeEventItem.EVENT_TYPE.AUTO_HINT, SharedData.instance.autoHintEvent);
				++eventCount;
			}

			if (SharedData.instance.heartFreeEvent != null && SharedData.instance.heartFreeEvent.remainSeconds > 0 && eventCount < HOT_TIME_EVENT_COUNT_MAX)
			{
				_hotTimeEventItems[eventCount].Init(WorldEventPopHotTimeEventItem.EVENT_TYPE.HEART_FREE, SharedData.instance.heartFreeEvent);
				++eventCount;
			}

			if (SharedData.instance.firstClearRewardHeartEvent != null && SharedData.instance.firstClearRewardHeartEvent.remainSeconds > 0 && eventCount < HOT_TIME_EVENT_COUNT_MAX)
			{
				_hotTimeEventItems[eventCount].Init(WorldEventPopHotTimeEventItem.EVENT_TYPE.HEART_FIRST, SharedData.instance.firstClearRewardHeartEvent);
				++eventCount;
			}

			if (SharedData.instance.treasureEvent != null && SharedData.instance.treasureEvent.remainSeconds > 0 && eventCount < HOT_TIME_EVENT_COUNT_MAX)
			{
				_hotTimeEventItems[eventCount].Init(WorldEventPopHotTimeEventItem.EVENT_TYPE.TREASURE_RATE_UP, SharedData.instance.treasureEvent);
				++eventCount;
			}
		}

		/// <summary>
		/// Hides the topmost layer through the scene manager; no code shown here calls it.
		/// </summary>
		private void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
} // Zenletia.World
