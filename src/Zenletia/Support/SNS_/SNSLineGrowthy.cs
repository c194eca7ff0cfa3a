/*
 * Forwards game flow and economy events to the Growthy analytics library. Initialize calls
 * Growthy.initialize and subscribes handlers to ClientEvents. The flow handlers record each step
 * under INFLOW_SEQUENTIAL: splash, SDK login, notice, CDN download, and game login start and end.
 * The money, social and item handlers turn a log object into a keyed table, serialize it to JSON
 * and send it as a custom event. Growthy starts after game server login, stops when the
 * application pauses and starts again when it resumes.
 */
using System;
using System.Collections;
using Growthy;
using Zenletia.Model;
using UnityEngine;
using UnityJson;

namespace Zenletia.Support.SNS_
{
	public class SNSLineGrowthy : MonoBehaviour
	{
		public void Initialize(SNSLine sns)
		{
			Growthy.Growthy.initialize(string.Empty,string.Empty);
            UnityEngine.Debug.Log("growthy init!!!!!!!!!!!");
			// Each Initialize call adds these handlers again with +=. The three log events below
			// are assigned with = instead, so they keep only the latest handler.
			ClientEvents.onApplicationPauseEvent += this.OnApplicationPause;
			ClientEvents.onSplashPostEvent += this.OnSplashPost;
			ClientEvents.onLineLoginPrevEvent += this.OnLineLoginPrev;
			ClientEvents.onLineLoginPostEvent += this.OnLineLoginPost;
			ClientEvents.onNoticePrevEvent += this.OnNoticePrev;
			ClientEvents.onNoticePostEvent += this.OnNoticePost;
			ClientEvents.onGameServerLoginPrevEvent += this.OnGameServerLoginPrev;
			ClientEvents.onGameServerLoginPostEvent += this.OnGameServerLoginPost;
			ClientEvents.onResourceDownloadPrevEvent += this.OnResourceDownloadPrev;
			ClientEvents.onResourceDownloadPostEvent += this.OnResourceDownloadPost;
			ClientEvents.onGameStartEvent += this.OnGameStart;
			ClientEvents.onGameEndEvent += this.OnGameEnd;
			ClientEvents.onMoneyEvent = new Action<GrowthyMoneyLog>(this.OnMoneyLog);
			ClientEvents.onSocialEvent = new Action<GrowthySocialLog>(this.OnSocialLog);
			ClientEvents.onItemEvent = new Action<GrowthyItemLog>(this.OnItemLog);
		}

		/// <summary>
		/// Both StartGrowthy and StopGrowthy check isStarted first, so repeated pause or login
		/// events never start or stop Growthy twice.
		/// </summary>
		private void StartGrowthy()
		{
			if (!Growthy.Growthy.isStarted())
			{
				Growthy.Growthy.start();
			}
		}

		private void StopGrowthy()
		{
			if (Growthy.Growthy.isStarted())
			{
				Growthy.Growthy.stop();
			}
		}

		/// <summary>
		/// Every sequential step is flushed right after it is tracked rather than batched.
		/// </summary>
		private void TrackSequentialEvent(string seqValue, string seqName)
		{
			Growthy.Growthy.trackSequentialEvent(seqValue, seqName);
			Growthy.Growthy.flushAllEvents();
		}

		/// <summary>
		/// Pausing stops Growthy and resuming starts it. The method name matches Unity's
		/// OnApplicationPause message, so Unity can also call it directly on this component.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				this.StopGrowthy();
			}
			else
			{
				this.StartGrowthy();
			}
		}

		private void OnSplashPost()
		{
			this.TrackSequentialEvent("SPLASH", "INFLOW_SEQUENTIAL");
		}

		private void OnLineLoginPrev()
		{
			this.TrackSequentialEvent("SDK_LOGIN_S", "INFLOW_SEQUENTIAL");
		}

		private void OnLineLoginPost()
		{
			this.TrackSequentialEvent("SDK_LOGIN_E", "INFLOW_SEQUENTIAL");
		}

		private void OnNoticePrev()
		{
			this.TrackSequentialEvent("SDK_NOTICE_S", "INFLOW_SEQUENTIAL");
		}

		private void OnNoticePost()
		{
			this.TrackSequentialEvent("SDK_NOTICE_E", "INFLOW_SEQUENTIAL");
		}

		private void OnResourceDownloadPrev()
		{
			this.TrackSequentialEvent("CDN_DOWNLOAD_S", "INFLOW_SEQUENTIAL");
		}

		private void OnResourceDownloadPost()
		{
			this.TrackSequentialEvent("CDN_DOWNLOAD_E", "INFLOW_SEQUENTIAL");
		}

		private void OnGameServerLoginPrev()
		{
			this.TrackSequentialEvent("GAME_LOGIN_S", "INFLOW_SEQUENTIAL");
		}

		/// <summary>
		/// Guest users are reported as QUICK and all others as PLAY_LINE, keyed by the user's mid.
		/// Growthy starts only after the login user is set and the GAME_LOGIN_E step is tracked.
		/// </summary>
		private void OnGameServerLoginPost()
		{
			Growthy.Growthy.UserLoginType userType = Growthy.Growthy.UserLoginType.PLAY_LINE;
			if (SingletonGameobject<LocalInfo>.instance.IsGuestUser)
			{
				userType = Growthy.Growthy.UserLoginType.QUICK;
			}
			Growthy.Growthy.setLoginUser(SingletonGameobject<LocalInfo>.instance.User.mid, (int)userType);
			this.TrackSequentialEvent("GAME_LOGIN_E", "INFLOW_SEQUENTIAL");
			this.StartGrowthy();
		}

		/// <summary>
		/// The first game start, and separately the first game end, of this component's lifetime is
		/// tagged "_ini_"; later ones are tagged "_gl_".
		/// </summary>
		private void OnGameStart()
		{
			if (this.isFirstTimeOnGameStart)
			{
				this.TrackSequentialEvent("_gs_", "_ini_");
			}
			else
			{
				this.TrackSequentialEvent("_gs_", "_gl_");
			}
			this.isFirstTimeOnGameStart = false;
		}

		private void OnGameEnd()
		{
			if (this.isFirstTimeOnGameEnd)
			{
				this.TrackSequentialEvent("_ge_", "_ini_");
			}
			else
			{
				this.TrackSequentialEvent("_ge_", "_gl_");
			}
			this.isFirstTimeOnGameEnd = false;
		}

		/// <summary>
		/// L_FMONEY_C and L_FMONEY_A hold the free amount and total, and L_PMONEY_C and L_PMONEY_A
		/// the paid ones. The table is serialized with JsonMapper, sent as a "MONEY" custom event
		/// and flushed.
		/// </summary>
		private void OnMoneyLog(GrowthyMoneyLog log)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("L_TAG", log.tag.ToString());
			hashtable.Add("L_MRSN", log.code.ToString());
			hashtable.Add("L_MRSN_DTL", log.desc);
			hashtable.Add("L_ULV", log.maxClearedStage.ToString());
			hashtable.Add("L_FMONEY_C", log.freeAmount);
			hashtable.Add("L_FMONEY_A", log.freeTotal);
			hashtable.Add("L_PMONEY_C", log.paidAmount);
			hashtable.Add("L_PMONEY_A", log.paidTotal);
			// Every custom event is stamped with local time as an eight-digit date, a space and a
			// six-digit time.
			hashtable.Add("L_CDT", DateTime.Now.ToString("yyyyMMdd HHmmss"));
			Growthy.Growthy.trackCustomEvent(JsonMapper.ToJson(hashtable), "MONEY");
			Growthy.Growthy.flushCustomEvents();
		}

		private void OnSocialLog(GrowthySocialLog log)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("L_TAG", log.tag.ToString());
			hashtable.Add("L_RSN", log.code.ToString());
			hashtable.Add("L_ULV", log.maxClearedStage.ToString());
			hashtable.Add("L_FRN_MID", log.friendMid);
			hashtable.Add("L_CDT", DateTime.Now.ToString("yyyyMMdd HHmmss"));
			Growthy.Growthy.trackCustomEvent(JsonMapper.ToJson(hashtable), "SOCIAL");
			Growthy.Growthy.flushCustomEvents();
		}

		/// <summary>
		/// Item logs also carry the category, played stage, item id and name, amount, and the
		/// current and previous levels, sent under the "ITEM" category.
		/// </summary>
		private void OnItemLog(GrowthyItemLog log)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("L_TAG", log.tag.ToString());
			hashtable.Add("L_RSN", log.code.ToString());
			hashtable.Add("L_RSN_DTL", log.desc);
			hashtable.Add("L_ICAT", log.category.ToString());
			hashtable.Add("L_ULV", log.maxClearedStage.ToString());
			hashtable.Add("L_STR1", log.playedStage.ToString());
			hashtable.Add("L_ITEM", log.itemId);
			hashtable.Add("L_ITEM_NM", log.itemName);
			hashtable.Add("L_ITEM_C", log.amount);
			hashtable.Add("L_ILV", log.level);
			hashtable.Add("L_ILV_S", log.prevLevel);
			hashtable.Add("L_CDT", DateTime.Now.ToString("yyyyMMdd HHmmss"));
			Growthy.Growthy.trackCustomEvent(JsonMapper.ToJson(hashtable), "ITEM");
			Growthy.Growthy.flushCustomEvents();
		}

		private const string APP_ID = "YOUR_APP_ID";

		private const string CONFIG_KEY = "YOUR_CONFIG_KEY";

		/// <summary>
		/// Both flags start as true, so the first OnGameStart and OnGameEnd are tagged as initial.
		/// </summary>
		private bool isFirstTimeOnGameStart = true;

		private bool isFirstTimeOnGameEnd = true;
	}
}
