/*
 * A static toolbox for the game's scenes and UI. It answers "where are we" questions from two
 * sources: the active Unity scene name, and stage numbers in SharedData compared against the
 * Constant stage ranges. It also keeps small per-device records in PlayerPrefs, such as notice
 * suppression, tutorials already shown, once-a-day popups, the collaboration state and the app
 * version. Wallet reservations are applied to the LocalInfo user. NGUI panel, Spine and particle
 * sorting layers are shifted by parsing the number after LayerPrefix. The mutable state it touches
 * lives in those singletons, in PlayerPrefs, and in one static flag used by WaitForTweerDone.
 */
using BestHTTP;
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Zenletia.MagicTower;
using Zenletia.Menu;
using Zenletia.Model;
using static Zenletia.Model.BlockCollectionEvent;
using Zenletia.Quest;
using Zenletia.Tutorial;
using Zenletia.UpgradePacks;
using UnityEngine;

namespace Zenletia.Support
{
	using Notice = Zenletia.Model.Notice;
	using Block = Zenletia.Model.BlockCollectionEvent.Block;
	public class ZenleTiaUtils
	{

		/// <summary>
		/// Languages GetGameLanguage can report; any stored language other than Japanese or Chinese
		/// maps to ENGLISH.
		/// </summary>
		public enum GAME_LANGUAGE
		{
			ENGLISH,
			JAPANESE,
			CHINESE
		}

		public const string Advertising_Key = "YOUR_ADVERTISING_KEY";

		/// <summary>
		/// Sorting layer names handled here have the form LayerPrefix followed by an integer, such
		/// as "Layer3"; GetSortingLayerNumber and AddSortingLayerNumber parse and rebuild that
		/// suffix.
		/// </summary>
		public const string LayerPrefix = "Layer";

        /// <summary>
        /// Stored in PlayerPrefs as its int value (NONE 0, FIRST 1, MORE 2), so reordering members
        /// would change the meaning of values already saved on devices.
        /// </summary>
        public enum CollaboEventAvailable
        {
            NONE,
            FIRST,
            MORE
        }

		/// <summary>
		/// Splits a second count into two-digit minute and second strings, for example 125 gives
		/// {"02","05"}; minutes are not wrapped at 60, so 6000 gives "100".
		/// </summary>
		public static string[] GetTimeFromSecond(int second)
		{
			string[] time = new string[2];
			time[0] = string.Format("{0:D2}", (second / 60));
			time[1] = string.Format("{0:D2}", (second % 60));

			return time;
		}

		/// <summary>
		/// Returns a number from 0 to 99,999,999 as text, drawn from a new System.Random on each
		/// call.
		/// </summary>
		public static string GetRandNumString(int range)
		{
			System.Random rnd 	= new System.Random();
			int num				= rnd.Next(0, 100000000);

			return num.ToString();
		}

		/// <summary>
		/// Fetches an image asynchronously through BestHTTP; the callback runs later with null when
		/// there is no response or the status is above 400, otherwise with the decoded texture.
		/// </summary>
		public static void GetHttpTexture(string uri, Action<Texture2D> callback)
		{
			HTTPRequest request = new HTTPRequest(new Uri(uri), HTTPMethods.Get, true, false,
				(req, res) =>
				{
					if(res == null)
					{
						callback.Invoke(null);
						return;
					}

					if(res.StatusCode > 400)
					{
						callback.Invoke(null);
						return;
					}

					callback.Invoke(res.DataAsTexture2D);
				}
			);
			request.Send();
		}

		/// <summary>
		/// A null list and a list with zero items both count as empty.
		/// </summary>
		public static bool isListEmpty<T>(List<T> lists)
		{
			if(lists == null)
				return true;
			if(lists.Count == 0)
				return true;
			return false;
		}

		public static bool isListNotEmpty<T>(List<T> lists)
		{
			bool flag = isListEmpty<T>(lists);
			if(flag)
				return false;
			return true;
		}

		public static bool isArrayEmpty<T>(T[] objects)
		{
			if(objects == null)
				return true;
			if(objects.Length == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Returns the current quest map id parsed as an int, or 0 outside the QuestWorld scene or
		/// when no quest world is loaded; int.Parse throws if questMapId is not numeric.
		/// </summary>
		public static int GetQuestWorldMapId()
		{
			if(IsQuestWorld())
			{
				if(QuestWorldManager.instance.questWorld != null)
				{
					return int.Parse(QuestWorldManager.instance.questWorld.questMapId);
				}
			}

			return 0;
		}

        /// <summary>
        /// Unlike the sea and winter checks, this reads the map id from SharedData, and only while
        /// the collaboration event flag is set; map id 5 is the collaboration map.
        /// </summary>
        public static bool IsQuestWorldMapTypeCollabo()
        {
            if (IsQuestWorld())
            {
                if (SharedData.instance.collaboEventAvailable && SharedData.instance.questWorldMapId != null)
                {
                    int mapId = int.Parse(SharedData.instance.questWorldMapId);
                    if (mapId == 5)
                        return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Quest maps 6 and 7 are the sea maps.
		/// </summary>
		public static bool IsQuestWorldMapTypeSea()
		{
			if(IsQuestWorld())
			{
				if(QuestWorldManager.instance.questWorld != null)
				{
					switch(int.Parse(QuestWorldManager.instance.questWorld.questMapId))
					{
						case 6:
						case 7:
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Quest maps 8 and 9 are the winter island maps.
		/// </summary>
		public static bool IsQuestWorldMapTypeWinterIsland()
		{
			if(IsQuestWorld())
			{
				if(QuestWorldManager.instance.questWorld != null)
				{
					switch(int.Parse(QuestWorldManager.instance.questWorld.questMapId))
					{
						case 8:
						case 9:
							return true;
					}
				}
			}

			return false;
		}

		public static bool IsIntro()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Intro")
				return true;

			return false;
		}

		public static bool IsNormalWorld()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "World")
				return true;

			return false;
		}

		/// <summary>
		/// Only the scene named "QuestWorld" returns true.
		/// </summary>
		public static bool IsQuestWorld()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "World")
				return false;

			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "QuestWorld")
				return true;

			return false;
		}

		public static bool IsBattleWorld()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Battle")
				return true;

			return false;
		}

		public static bool IsMagicTower ()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MagicTower")
				return true;

			return false;
		}

		public static bool IsTutorialWorld()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial")
				return true;

			return false;
		}

		/// <summary>
		/// True for the four world-like scenes: normal world, quest world, battle and grand prix.
		/// </summary>
		public static bool IsWorld()
		{
			switch(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
			{
				case "World":
				case "QuestWorld":
				case "Battle":
				case "GrandPrix":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Besides the GrandPrix scene, any scene other than World or QuestWorld counts as grand
		/// prix when the stage lies strictly between GRAND_PRIX_STAGE_NUM and MAGICTOWER_STAGE_NUM.
		/// </summary>
		public static bool IsGrandPrix()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "World" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "QuestWorld")
				return false;

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GrandPrix" || (SharedData.instance.stage > Constant.GRAND_PRIX_STAGE_NUM && SharedData.instance.stage < Constant.MAGICTOWER_STAGE_NUM))
				return true;

			return false;
		}

		public static bool IsIngame()
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ingame")
				return true;

			return false;
		}
		/// <summary>
		/// Is stage ingame.
		/// 필드 일반스테이지
		/// </summary>
		/// <returns><c>true</c>, if stage ingame was ised, <c>false</c> otherwise.</returns>
		public static bool IsStageIngame()
		{
			// A plain field stage is one numbered below QUEST_STAGE_NUM that is also not a battle
			// match, a boss stage or a playable bonus stage.
			if(IsIngame() && SharedData.instance.stage < Constant.QUEST_STAGE_NUM && !IsBattleIngame() && !IsBossIngame() && !IsBonusIngame())
				return true;

			return false;
		}
		/// <summary>
		/// Is quest ingame.
		/// 퀘스트 스테이지
		/// </summary>
		/// <returns><c>true</c>, if quest ingame was ised, <c>false</c> otherwise.</returns>
		public static bool IsQuestIngame()
		{
			// Both bounds are exclusive, so a stage equal to QUEST_STAGE_NUM or BONUS_STAGE_NUM is
			// not a quest stage.
			if(IsIngame() && SharedData.instance.stage > Constant.QUEST_STAGE_NUM && SharedData.instance.stage < Constant.BONUS_STAGE_NUM)
				return true;

			return false;
		}
		/// <summary>
		/// Is bonus ingame.
		/// 퀘스트 티비 스테이지
		/// </summary>
		/// <returns><c>true</c>, if bonus ingame was ised, <c>false</c> otherwise.</returns>
		public static bool IsBonusIngame()
		{
			if(IsIngame() && SharedData.instance.bonusStage != null && SharedData.instance.bonusStage.bonusStagePlayable)
				return true;

			return false;
		}
		/// <summary>
		/// Is battle ingame.
		/// 배틀 매치
		/// </summary>
		/// <returns><c>true</c>, if battle ingame was ised, <c>false</c> otherwise.</returns>
		public static bool IsBattleIngame()
		{
			if(IsIngame() && SharedData.instance.matchMode)
				return true;

			return false;
		}
		/// <summary>
		/// Is boss ingame.
		/// 보스 스테이지
		/// </summary>
		/// <returns><c>true</c>, if boss ingame was ised, <c>false</c> otherwise.</returns>
		public static bool IsBossIngame()
		{
			if(IsIngame() && MapData.instance.isBossStage)
				return true;

			return false;
		}

		/// <summary>
		/// Is grand prix ingame.
		/// 그랑프리
		/// </summary>
		/// <returns><c>true</c>, if grand prix ingame was ised, <c>false</c> otherwise.</returns>
		public static bool IsGrandPrixIngame()
		{
			// Uses the same exclusive stage range as IsGrandPrix, but only inside the Ingame
			// scene.
			if(IsIngame() && SharedData.instance.stage > Constant.GRAND_PRIX_STAGE_NUM && SharedData.instance.stage < Constant.MAGICTOWER_STAGE_NUM)
				return true;

			return false;
		}

		/// <summary>
		/// Is MAGIC TOWER
		/// 마법의 탑
		/// </summary>
		/// <returns><c>true</c>, if MAGIC TOWER was ised, <c>false</c> otherwise.</returns>
		public static bool IsMagicTowerIngame()
		{
			// Every stage above MAGICTOWER_STAGE_NUM counts, with no upper bound.
			if(IsIngame() && SharedData.instance.stage > Constant.MAGICTOWER_STAGE_NUM)
				return true;

			return false;
		}

		public static bool IsInfiniteBlockMode()
		{
			return SharedData.instance.matchMode && SharedData.instance.matchModeType == Model.MatchMode.INFINITE;
		}

		/// <summary>
		/// Fever mode is applied only in the infinite-block match mode.
		/// </summary>
		public static bool ApplyFeverMode()
		{
			return IsInfiniteBlockMode();
		}

		/// <summary>
		/// Clears the match flag, the boss and block generation tables and the boss flag, so the
		/// in-game mode checks above report a plain stage again.
		/// </summary>
		public static void ResetIngameMode()
		{
			SharedData.instance.matchMode = false;
			SharedData.instance.bossStages = null;
			SharedData.instance.blockGenerations = null;
			MapData.instance.isBossStage = false;
		}

		/// <summary>
		/// Clears the four pre-game item flags so that items equipped for one run do not carry into
		/// the next.
		/// </summary>
		public static void ResetIngameInfo()
		{
			SharedData.instance.gameStart_EasyItemEquipped = false;
			SharedData.instance.gameStart_Plus3SecItemEquipped = false;
			SharedData.instance.gameStart_AutoHintItemEquipped = false;
			SharedData.instance.gameStart_BlinkingSpeedEquipped = false;
		}

		public static string GetBossWorldType()
		{
			return MapData.instance.bossStageInfo.bossType;
		}

		/// <summary>
		/// Picks boss image names by boss type and by use. Type "A", "B" and "C" select index 0, 1
		/// and 2, and any other type falls back to 0. The use must be "CLEAR", "BLIND", "OPENING"
		/// or "TIMEBAR"; any other value gets a two-element array of nulls. Some slots hold
		/// string.Empty where that type has no image. For example, type "B" with "OPENING" yields
		/// {"result_boss_helmet", string.Empty}.
		/// </summary>
		public static string[] GetBossImageName(string which)
		{
			string bossWorldType = GetBossWorldType();

			string[] clear_basic_hat_wing	= {"boss_ingame_clear_tutu_normal_stun", string.Empty};
			string[] clear_hat				= {"boss_ingame_clear_tutu_hat_01", "boss_ingame_clear_tutu_hat_02"};
			string[] clear_wing				= {"boss_ingame_clear_tutu_wing_01", "boss_ingame_clear_tutu_wing_02"};
			string[][] clear =
			{
				clear_basic_hat_wing,
				clear_hat,
				clear_wing
			};

			string[] blind_basic_hat_wing	= {string.Empty, string.Empty};
			string[] blind_hat				= {"boss_effect_body_hat_01", "boss_effect_body_hat_02"};
			string[] blind_wing				= {"boss_effect_body_wing_01", "boss_effect_body_wing_02"};
			string[][] blind =
			{
				blind_basic_hat_wing,
				blind_hat,
				blind_wing
			};

			string[] opening_basic_hat_wing	= {string.Empty, string.Empty};
			string[] opening_hat			= {"result_boss_helmet", string.Empty};
			string[] opening_wing			= {"result_boss_angel_01", "result_boss_angel_02"};
			string[][] opening =
			{
				opening_basic_hat_wing,
				opening_hat,
				opening_wing
			};

			string[] time_bar_basic			= {"boss_tutu_img", "boss_attack_tutu_stun_basic"};
			string[] time_bar_hat			= {"boss_tutu_img_hat", "boss_attack_tutu_stun_hat"};
			string[] time_bar_wing			= {"boss_tutu_img_wing", "boss_attack_tutu_stun_wing"};
			string[][] time_bar =
			{
				time_bar_basic,
				time_bar_hat,
				time_bar_wing
			};

			int ret = 0;
			switch(bossWorldType)
			{
				case "A":
					ret = 0;
					break;
				case "B":
					ret = 1;
					break;
				case "C":
					ret = 2;
					break;
			}

			switch(which)
			{
				case "CLEAR":
					return clear[ret];
				case "BLIND":
					return blind[ret];
				case "OPENING":
					return opening[ret];
				case "TIMEBAR":
					return time_bar[ret];
			}

			return new string[2];
		}

		/// <summary>
		/// Sets the label text; if the label throws ArgumentException, the string is converted to
		/// UTF-32 bytes, then to UTF-8 bytes, decoded again and assigned once more.
		/// </summary>
		public static void DisplayName(UILabel target, string str)
		{
			try
			{
				target.text = str;
			}
			catch (ArgumentException ae)
			{
				byte[] utf32Bytes = Encoding.UTF32.GetBytes(str);
				byte[] utfBytes = Encoding.Convert(Encoding.UTF32, Encoding.UTF8, utf32Bytes);

				string utfString = Encoding.UTF8.GetString(utfBytes);
				target.text = utfString;
			}
		}

		/// <summary>
		/// Returns str.Substring, and on ArgumentException retries on the text after the same
		/// UTF-32 to UTF-8 round trip; if the range is still out of bounds, that second Substring
		/// throws to the caller.
		/// </summary>
		public static string Substring(string str, int startIndex, int length)
		{
			string result = string.Empty;
			try
			{
				result = str.Substring(startIndex, length);
			}
			catch(ArgumentException ae)
			{
				byte[] utf32Bytes = Encoding.UTF32.GetBytes(str);
				byte[] utfBytes = Encoding.Convert(Encoding.UTF32, Encoding.UTF8, utf32Bytes);

				result = Encoding.UTF8.GetString(utfBytes).Substring(startIndex, length);
			}

			return result;
		}

		/// <summary>
		/// Stores today's short date in the current culture's format; GetDontShowBannerNotice
		/// compares against the same format, so the suppression lasts until the date changes.
		/// </summary>
		public static void SetDontShowBannerNotice()
		{
			PlayerPrefs.SetString("BannerNoticeMgt", DateTime.Today.ToString("d"));
			PlayerPrefs.Save();
		}

		public static bool GetDontShowBannerNotice()
		{
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("BannerNoticeMgt")))
			{
				string todayDateString = PlayerPrefs.GetString("BannerNoticeMgt");
				if (todayDateString == DateTime.Today.ToString("d"))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Notice suppressions are stored as comma-separated "key=date" pairs under one PlayerPrefs
		/// key, with the pet notices kept under a separate key. This keeps only the pairs dated
		/// today and skips malformed entries that lack exactly one '='. It rewrites the stored
		/// value with the kept pairs, or deletes the key when none are left. It only prunes and
		/// never adds.
		/// </summary>
		public static void ArrangeDontShowNotice(Notice.NoticeType noticeType)
		{
			string playerPrefsKey		= "FullNoticeMgt";
			if(noticeType == Notice.NoticeType.PET)
				playerPrefsKey			= "PetNoticeMgt";

			if(!string.IsNullOrEmpty(PlayerPrefs.GetString(playerPrefsKey)))
			{
				StringBuilder sb		= new StringBuilder();
				string value			= PlayerPrefs.GetString(playerPrefsKey);
				string[] noticeArray	= value.Split(',');
				for(int i=0; i<noticeArray.Length; i++)
				{
					string[] spNotice	= noticeArray[i].Split('=');
					if (spNotice.Length != 2) continue;

					if(spNotice[1] == DateTime.Today.ToString("d"))
					{
						sb.Append(noticeArray[i]);
						if(i < noticeArray.Length-1)
							sb.Append(",");
					}
				}

				if(!string.IsNullOrEmpty(sb.ToString()))
				{
					PlayerPrefs.SetString(playerPrefsKey, sb.ToString());
					PlayerPrefs.Save();
				}
				else
				{
					PlayerPrefs.DeleteKey(playerPrefsKey);
				}
			}
		}

		/// <summary>
		/// Appends "key=today" to the existing list, or starts the list with it; an existing entry
		/// for the same key is not replaced, so duplicates can accumulate until
		/// ArrangeDontShowNotice prunes the old dates.
		/// </summary>
		public static void SetDontShowNotice(Notice.NoticeType noticeType, string key)
		{
			string playerPrefsKey		= "FullNoticeMgt";
			if(noticeType == Notice.NoticeType.PET)
				playerPrefsKey			= "PetNoticeMgt";

			StringBuilder noticeString	= new StringBuilder();
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString(playerPrefsKey)))
			{
				string getString		= PlayerPrefs.GetString(playerPrefsKey);
				noticeString.AppendFormat("{0},{1}={2}", getString, key, DateTime.Today.ToString("d"));
				PlayerPrefs.SetString(playerPrefsKey, noticeString.ToString());
				PlayerPrefs.Save();
			}
			else
			{
				noticeString.AppendFormat("{0}={1}", key, DateTime.Today.ToString("d"));
				PlayerPrefs.SetString(playerPrefsKey, noticeString.ToString());
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Matches on the key alone and ignores the stored date, so a pair from an earlier day
		/// still suppresses the notice until ArrangeDontShowNotice has removed it.
		/// </summary>
		public static bool GetDontShowNotice(Notice.NoticeType noticeType, string key)
		{
			string playerPrefsKey		= "FullNoticeMgt";
			if(noticeType == Notice.NoticeType.PET)
				playerPrefsKey			= "PetNoticeMgt";

			if(!string.IsNullOrEmpty(PlayerPrefs.GetString(playerPrefsKey)))
			{
				string value			= PlayerPrefs.GetString(playerPrefsKey);
				string[] noticeArray	= value.Split(',');
				for(int i=0; i<noticeArray.Length; i++)
				{
					string[] spNotice	= noticeArray[i].Split('=');
					if(spNotice[0] == key)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true only on the first call of each day, because that call also writes today's
		/// date; the default of "0" makes the very first call return true.
		/// </summary>
		public static bool IsShowSpiritDailySleep()
		{
			string playerPrefsKey = "SpiritDailySleep";
			string value 		  = PlayerPrefs.GetString(playerPrefsKey, "0");
			string todayDate	  = DateTime.Today.ToString("d");

			if(value != todayDate)
			{
				PlayerPrefs.SetString(playerPrefsKey, todayDate);
				PlayerPrefs.Save();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Converts the global stage number into the number within its mode by subtracting that
		/// mode's base. For example, a stage equal to QUEST_STAGE_NUM + 7 played as a quest gives
		/// 7. Quest is tested before bonus and magic tower, and any other stage is returned
		/// unchanged.
		/// </summary>
		public static int GetIngameCurrentStage()
		{
			int stage;
			if(IsQuestIngame())
				stage = SharedData.instance.stage - Constant.QUEST_STAGE_NUM;
			else if(IsBonusIngame())
				stage = SharedData.instance.stage - Constant.BONUS_STAGE_NUM;
			else if (IsMagicTowerIngame ())
				stage = SharedData.instance.stage - Constant.MAGICTOWER_STAGE_NUM;
			else
				stage = SharedData.instance.stage;

			return stage;
		}

		/// <summary>
		/// The cap is extendedHeart when the user has extended hearts and basicHeart otherwise. The
		/// result is true once totalHeart reaches the cap, so with a cap of 5, a total of 5 or 6
		/// gives true and 4 gives false.
		/// </summary>
		public static bool IsHeartMax()
		{
			int userHeart = SharedData.instance.basicHeart;
			if(SingletonGameobject<LocalInfo>.instance.User.heartExtended)
				userHeart = SharedData.instance.extendedHeart;

			if(userHeart > SingletonGameobject<LocalInfo>.instance.User.totalHeart)
				return false;

			return true;
		}

		/// <summary>
		/// Always appends the English suffix, so "banner" becomes "banner_en".
		/// </summary>
		public static string GetLocalizeTextureName(string textureName)
		{
			return textureName + "_en";
		}

		public static bool IsMyMid(string mid)
		{
			if(mid == SingletonGameobject<LocalInfo>.instance.User.mid)
				return true;

			return false;
		}

		/// <summary>
		/// Returns the first UITweener on go whose tweenGroup matches. If none matches it falls
		/// back to the first tweener, and if go has no tweeners at all the tweens[0] access throws.
		/// </summary>
		public static UITweener GetTweenFromGroup(GameObject go, int groupNum)
		{
			UITweener[] tweens = go.GetComponents<UITweener>();
			foreach(UITweener tween in tweens)
			{
				if(tween.tweenGroup == groupNum)
					return tween;
			}
			return tweens[0];
		}

		/// <summary>
		/// Reports only whether the "REVISIT_USER2" preference key exists, not its value.
		/// </summary>
		public static bool IsAuthUser ()
		{
			return PlayerPrefs.HasKey ("REVISIT_USER2");
		}

		/// <summary>
		/// Maps a level to one of twelve badge sprites: levels 1 to 4 use 1, levels 5 to 10 use 2,
		/// and each further band of ten adds one up to 100. Anything else, including levels above
		/// 100, zero or negatives, uses 12. For example, level 37 gives "vs_lv_05_s", and
		/// "vs_lv_05_b" with isBig.
		/// </summary>
		public static string GetLevelSpriteName(int level, bool isBig = false)
		{
			int spriteNumber = 1;
			if(level >= 1 && level <= 4)
				spriteNumber = 1;
			else if(level > 4 && level <= 10)
				spriteNumber = 2;
			else if(level > 10 && level <= 20)
				spriteNumber = 3;
			else if(level > 20 && level <= 30)
				spriteNumber = 4;
			else if(level > 30 && level <= 40)
				spriteNumber = 5;
			else if(level > 40 && level <= 50)
				spriteNumber = 6;
			else if(level > 50 && level <= 60)
				spriteNumber = 7;
			else if(level > 60 && level <= 70)
				spriteNumber = 8;
			else if(level > 70 && level <= 80)
				spriteNumber = 9;
			else if(level > 80 && level <= 90)
				spriteNumber = 10;
			else if(level > 90 && level <= 100)
				spriteNumber = 11;
			else
				spriteNumber = 12;

			return string.Format("vs_lv_{0}_{1}", spriteNumber.ToString("00"), (isBig? "b" : "s"));
		}

		/// <summary>
		/// Uses the same level bands as GetLevelSpriteName, so the grade equals that sprite number;
		/// level 0 or below also gives 12.
		/// </summary>
		public static int GetConvertGrade(int level)
		{
			int grade = 1;
			if(level >= 1 && level <= 4)
				grade = 1;
			else if(level > 4 && level <= 10)
				grade = 2;
			else if(level > 10 && level <= 20)
				grade = 3;
			else if(level > 20 && level <= 30)
				grade = 4;
			else if(level > 30 && level <= 40)
				grade = 5;
			else if(level > 40 && level <= 50)
				grade = 6;
			else if(level > 50 && level <= 60)
				grade = 7;
			else if(level > 60 && level <= 70)
				grade = 8;
			else if(level > 70 && level <= 80)
				grade = 9;
			else if(level > 80 && level <= 90)
				grade = 10;
			else if(level > 90 && level <= 100)
				grade = 11;
			else
				grade = 12;

			return grade;
		}

		/// <summary>
		/// Treats the value as milliseconds since the Unix epoch. The epoch DateTime has an
		/// unspecified kind, which ToLocalTime treats as UTC, so the result is local time.
		/// </summary>
		public static DateTime JavaTimeStampToDateTime(long javaTimeStamp)
		{
			DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			time = time.AddMilliseconds(javaTimeStamp).ToLocalTime();

			return time;
		}

		/// <summary>
		/// The reverse of JavaTimeStampToDateTime: the local time is measured from the epoch
		/// converted to local time. For example, at UTC+9 the epoch is 09:00 local, so 09:00:01
		/// local on that day gives 1000.
		/// </summary>
		public static long DateTimeToJavaTimestamp(DateTime datetime)
		{
			return (long)((datetime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds * 1000);
		}

		/// <summary>
		/// True for the twelve tutorial types that run inside a stage rather than on a menu.
		/// </summary>
		public static bool IsIngameTutorial(TutorialType tutorialType)
		{
			if(tutorialType == TutorialType.TUTU_BLOCK		||
				tutorialType == TutorialType.OCTOPUS_BLOCK	||
				tutorialType == TutorialType.DESTINY_BLOCK	||
				tutorialType == TutorialType.MOLE_BLOCK 	||
				tutorialType == TutorialType.FIRE_CRACKER_BLOCK	||
				tutorialType == TutorialType.RUNAWAY_TUTU_BLOCK ||
				tutorialType == TutorialType.JELLY_BLOCK ||
				tutorialType == TutorialType.GEAR_BLOCK ||
				tutorialType == TutorialType.EXCLAMATION_MARK_BLOCK ||
				tutorialType == TutorialType.MISSION_BLOCK ||
				tutorialType == TutorialType.PHASES_STAGE ||
				tutorialType == TutorialType.STOP_BLOCK)
				return true;

			return false;
		}

		/// <summary>
		/// A boss tutorial applies when the boss stage table has an entry keyed by the stage number
		/// as text.
		/// </summary>
		public static bool IsIngameBossTutorial(int stage)
		{
			if(SharedData.instance.bossStages != null && SharedData.instance.bossStages.ContainsKey(stage.ToString()))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shown tutorials are stored as one comma-separated list of enum names, and an entry must
		/// match the name exactly.
		/// </summary>
		public static bool IsShowedTutorial(TutorialType tutorialType)
		{
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("ShowedTutorials")))
			{
				string tutorials = PlayerPrefs.GetString("ShowedTutorials");
				string[] tutoArray = tutorials.Split(',');

				for(int i=0; i<tutoArray.Length; i++)
				{
					if(tutorialType.ToString() == tutoArray[i])
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Appends without checking for an existing entry; a repeated name is harmless because
		/// IsShowedTutorial only tests membership.
		/// </summary>
		public static void SetShowedTutorial(TutorialType tutorialType)
		{
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("ShowedTutorials")))
			{
				string tutorials = PlayerPrefs.GetString("ShowedTutorials");
				tutorials = string.Format("{0},{1}", tutorials, tutorialType.ToString());
				PlayerPrefs.SetString("ShowedTutorials", tutorials);
				PlayerPrefs.Save();
			}
			else
			{
				string tutorials = string.Format("{0}", tutorialType.ToString());
				PlayerPrefs.SetString("ShowedTutorials", tutorials);
				PlayerPrefs.Save();
			}
		}

		public static bool IsShowedTreasureTutorial()
		{
			if(PlayerPrefs.GetInt("ShowedTreasureTutorial", 0) == 1)
			{
				Debug.Log("PlayerPrefs.GetInt : " + PlayerPrefs.GetInt("ShowedTreasureTutorial"));
				return true;
			}
			return false;
		}

		public static void SetShowedTreasureTutorial(bool isShow)
		{
			PlayerPrefs.SetInt("ShowedTreasureTutorial", (isShow? 1 : 0));
			PlayerPrefs.Save();
		}

        public static CollaboEventAvailable GetCollaboEventAvailable()
        {
            return (CollaboEventAvailable)PlayerPrefs.GetInt("CollaboEvent", 0);
        }

        /// <summary>
        /// Passing false resets the state to NONE. Passing true moves NONE to FIRST, and FIRST or
        /// MORE to MORE, so callers can tell the first time the event is available from later
        /// times.
        /// </summary>
        public static void SetCollaboEventAvailable(bool collaboEventAvailable)
        {
            if (!collaboEventAvailable)
                PlayerPrefs.SetInt("CollaboEvent", (int)CollaboEventAvailable.NONE);
            else
            {
                if (GetCollaboEventAvailable() == CollaboEventAvailable.NONE)
                    PlayerPrefs.SetInt("CollaboEvent", (int)CollaboEventAvailable.FIRST);
                else
                    PlayerPrefs.SetInt("CollaboEvent", (int)CollaboEventAvailable.MORE);
            }
            PlayerPrefs.Save();
        }

		/// <summary>
		/// Returns true once per calendar day, on the first call, and records the day as a
		/// culture-independent yyyyMMdd string.
		/// </summary>
		public static bool IsDailyShowZenleTiaBonusPack()
		{
			string prefsKey		= "ZenleTiaBonusPackDailyShow";
			string getString	= PlayerPrefs.GetString(prefsKey, "INIT");
			string today		= DateTime.Today.ToString("yyyyMMdd");

			if(getString != today)
			{
				PlayerPrefs.SetString(prefsKey, today);
				PlayerPrefs.Save();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Parses a hex colour such as "#FF8000" and takes red, green and blue from the low 24
		/// bits, with alpha always 1. That example gives red 1, green 128/255 (about 0.5) and blue
		/// 0. Any bits above the low 24 are ignored.
		/// </summary>
		public static Color ColorFromString(string color)
		{
			int argb = Int32.Parse(color.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
			return new Color(((argb >> 16) & 0xFF) / 255f,
										((argb >> 8) & 0xFF) / 255f,
										(argb & 0xFF) / 255f);
		}

		/// <summary>
		/// The premium pet list is used only when the argument equals "premiumPetNums", and the
		/// normal list otherwise. The result is true when every pet in that list is owned at
		/// PET_MAX_LEVEL; an empty list gives true.
		/// </summary>
		public static bool IsUserOwnedAllPetMaxiumLevel(string targetPetNumString)
		{
			List<UserPet> pets 	= SingletonGameobject<LocalInfo>.instance.User.ownPets;
			bool returnValue 	= true;
			List<int> compareList = null;

			compareList = "premiumPetNums" == targetPetNumString ? PetInspector.instance.PremiumPetList : PetInspector.instance.NormalPetList;

			for(int i=0; i<compareList.Count; i++)
			{
				UserPet userPet = FindUserPet(pets, compareList[i]);

				if(userPet == null)
				{
					returnValue = false;
					break;
				}
				
				if(userPet.level < Constant.PET_MAX_LEVEL)
				{
					returnValue = false;
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Counts platinum and gold pets in the super premium list that are not owned or are below
		/// PET_MAX_LEVEL. It returns true as soon as at least 5 gold and enough platinum pets
		/// remain. Enough means 2 platinum when more than one bonus platinum pet is displayed, and
		/// 1 otherwise. An empty list or too few remaining pets gives false.
		/// </summary>
		public static bool IsSuperPremiumPetSpinSpace()
		{
			List<Pet> pets 		 = PetInspector.instance.SuperPremiumPetList;
			int remainPlatinumPetNum = 0;
			int remainGoldPetNum = 0;
			bool displayAll = false;

			if(PetInspector.instance.displayBonusPlatinumPetNums > 1)
			{
				displayAll = true;
			}
			for(int i=0; i<pets.Count; i++)
			{
				Pet pet = pets[i];
				UserPet userPet = FindUserPet(pet);
				if(pet.grade == PET_GRADE.PLATINUM)
				{
					if(userPet == null)
						remainPlatinumPetNum += 1;
					else
					{
						if(userPet.level < Constant.PET_MAX_LEVEL)
							remainPlatinumPetNum += 1;
					}
				}
				else if(pet.grade == PET_GRADE.GOLD)
				{
					if(userPet == null)
						remainGoldPetNum += 1;
					else
					{
						if(userPet.level < Constant.PET_MAX_LEVEL)
							remainGoldPetNum += 1;
					}
				}
				if (displayAll && remainGoldPetNum >= 5 && remainPlatinumPetNum >= 2)
				{
					return true;
				}

				if (!displayAll && remainGoldPetNum >= 5 && remainPlatinumPetNum >= 1)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Linear search of the local user's owned pets for the first whose pet number equals
		/// petNum; null when none is owned.
		/// </summary>
		private static UserPet FindUserPet(List<UserPet> userPets, int petNum)
		{
			List<UserPet> pets 	= SingletonGameobject<LocalInfo>.instance.User.ownPets;

			for(int i=0; i<pets.Count; i++)
			{
				if(pets[i].pet == petNum)
				{
					return pets[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Same search as the other overload, keyed by pet.num; the pet argument must not be null.
		/// </summary>
		private static UserPet FindUserPet(Pet pet)
		{
			List<UserPet> pets 	= SingletonGameobject<LocalInfo>.instance.User.ownPets;

			for(int i=0; i<pets.Count; i++)
			{
				if(pets[i].pet == pet.num)
				{
					return pets[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Clears all three reservation counters; SetReservedCoin does not clear them, so call this
		/// after applying or a later apply subtracts the same amounts again.
		/// </summary>
		public static void ResetReservedCoin()
		{
			User user				= SingletonGameobject<LocalInfo>.instance.User;
			user.reservedCoin 		= 0;
			user.reservedDiamond	= 0;
			user.reservedHeart		= 0;
		}

		/// <summary>
		/// Accumulates an amount to be taken later for coin, diamond or heart; other goods types
		/// are ignored.
		/// </summary>
		public static void ReservedCoin(GoodsType goodsType, int amount)
		{
			User user				= SingletonGameobject<LocalInfo>.instance.User;
			switch(goodsType)
			{
				case GoodsType.COIN:
					user.reservedCoin += amount;
					break;
				case GoodsType.DIAMOND:
					user.reservedDiamond += amount;
					break;
				case GoodsType.HEART:
					user.reservedHeart += amount;
					break;
			}
		}

		/// <summary>
		/// Deducts the reserved amounts from the user's totals and clamps each total at zero. For
		/// example, 100 coins with 150 reserved leaves 0.
		/// </summary>
		public static void SetReservedCoin()
		{
			User user		= SingletonGameobject<LocalInfo>.instance.User;
			user.totalCoin 		-= user.reservedCoin;
			user.totalDiamond 	-= user.reservedDiamond;
			user.totalHeart 	-= user.reservedHeart;

			if(user.totalCoin < 0)
				user.totalCoin = 0;

			if(user.totalDiamond < 0)
				user.totalDiamond = 0;

			if(user.totalHeart < 0)
				user.totalHeart = 0;
		}

		/// <summary>
		/// Adds amount to the matching total without clamping, so a negative amount can drive a
		/// total below zero; other goods types are ignored.
		/// </summary>
		public static void SetCoin(GoodsType goodsType, int amount)
		{
			User user = SingletonGameobject<LocalInfo>.instance.User;
			switch(goodsType)
			{
				case GoodsType.COIN:
					user.totalCoin += amount;
					break;
				case GoodsType.DIAMOND:
					user.totalDiamond += amount;
					break;
				case GoodsType.HEART:
					user.totalHeart += amount;
					break;
			}

		}

		/// <summary>
		/// Opens the pet spin result layer without hiding the previous layer; the layer reads its
		/// arguments by position, so the order in the object array must stay as it is.
		/// </summary>
		public static void ShowPetSpinResult(List<UserPet> pets)
		{
			string ShowType = "MATCH_GIFT";
			Action callback = null;
			bool useCostumeLayer = true;
			SceneManager.instance.ShowLayer ("PetSpinResultLayer",
				SceneManager.HidePrevLayerType.NONE,
				new object[]{ ShowType, pets, callback, useCostumeLayer,null,false },
				null);
		}

		/// <summary>
		/// The emission module is a struct view onto the particle system, so setting enabled on
		/// this copy takes effect on the system itself.
		/// </summary>
		public static void EnableEmission(ParticleSystem particleSystem, bool enabled)
		{
			var eMod = particleSystem.emission;
			eMod.enabled = enabled;
		}

		public static float GetEmissionRate(ParticleSystem particleSystem)
		{
			return particleSystem.emission.rate.constantMax;
		}

		/// <summary>
		/// rate is a MinMaxCurve struct, so it must be edited and assigned back to the module for
		/// the change to apply.
		/// </summary>
		public static void SetEmissionRate(ParticleSystem particleSystem, float emissionRate)
		{
			var eMod = particleSystem.emission;

			var rate = eMod.rate;
			rate.constantMax = emissionRate;
			eMod.rate = rate;
		}

		/// <summary>
		/// The medal point event is shown outside battle scenes and matches, and only when the
		/// server provided event data.
		/// </summary>
		public static bool IsOpenMedalPointEvent()
		{
			if(!IsBattleWorld() && ! IsBattleIngame() && SharedData.instance.medalPointEvent != null)
				return true;

			return false;
		}

		/// <summary>
		/// A bonus stage always counts as a first play. A field stage counts when it equals the
		/// user's active stage, and a quest stage counts when its offset from QUEST_STAGE_NUM
		/// equals the quest world's active stage.
		/// </summary>
		public static bool IsFirstPlayStage()
		{
			if(IsBonusIngame())
				return true;

			if(IsStageIngame())
			{
				if(SingletonGameobject<LocalInfo>.instance.User.activeStage == SharedData.instance.stage)
					return true;
			}
			else if(IsQuestIngame())
			{
				if(SharedData.instance.stage - Constant.QUEST_STAGE_NUM == QuestWorldManager.instance.activeStageNum)
					return true;
			}

			return false;
		}

		public static bool IsFirstClearHeartEvent()
		{
			if(SharedData.instance.firstClearRewardHeartEnable)
				return true;

			return false;
		}

		/// <summary>
		/// Raises showObj's sorting layers above baseObj's. The base object's layer number plus one
		/// is added to every panel, Spine renderer and particle renderer under showObj. Nothing
		/// happens when either object is null, and the method only logs when the base has no panel
		/// or renderer.
		/// </summary>
		public static void ShowAbovePanel(GameObject baseObj, GameObject showObj)
		{
			if (baseObj == null || showObj == null)
				return;

			string layerName			= GetSortingLayerName(baseObj);
			if(!string.IsNullOrEmpty(layerName))
			{
				int layerNumber			= GetSortingLayerNumber(layerName);

				// 현재 층수보다 +1 한다.
				if(layerNumber >= 0)
				{
					AddSortingLayerNumber(showObj, layerNumber + 1);
				}
			}
			else
			{
				TLog.Log("ShowAbovePanel> need UIPanel.");
			}
		}

		/// <summary>
		/// Returns the integer after LayerPrefix, so "Layer3" gives 3. A name that is empty or
		/// lacks the prefix gives 0, and so does one whose suffix is not a number.
		/// </summary>
		public static int GetSortingLayerNumber(string layerName)
		{
			if(string.IsNullOrEmpty(layerName) || !layerName.StartsWith(ZenleTiaUtils.LayerPrefix))
				return 0;

			string layerValueString		= layerName.Remove(0, ZenleTiaUtils.LayerPrefix.Length);

			int layerValue				= 0;
			int.TryParse(layerValueString, out layerValue);
			return layerValue;
		}

		/// <summary>
		/// Adds addValue to the current layer number of each child, so children keep their relative
		/// order. For example, with addValue 4, "Layer0" becomes "Layer4" and "Layer1" becomes
		/// "Layer5". Inactive children are included. A name without the prefix is treated as 0.
		/// </summary>
		public static void AddSortingLayerNumber(GameObject obj, int addValue)
		{
			// UIPanel
			UIPanel[] parentPanels		= obj.GetComponentsInChildren<UIPanel>(true);
			if(parentPanels != null)
			{
				foreach(UIPanel p in parentPanels)
				{
					int pLayerNumber	= GetSortingLayerNumber(p.sortingLayerName);
					p.sortingLayerName	= ZenleTiaUtils.LayerPrefix + (pLayerNumber + addValue);
				}
			}

			// Skeleton
			SkeletonAnimation[] spines		= obj.GetComponentsInChildren<SkeletonAnimation>(true);
			if(spines != null)
			{
				foreach(SkeletonAnimation skel in spines)
				{
					Renderer render			= skel.gameObject.GetComponent<Renderer>();
					if(render != null)
					{
						int pLayerNumber	= GetSortingLayerNumber(render.sortingLayerName);
						render.sortingLayerName	= ZenleTiaUtils.LayerPrefix + (pLayerNumber + addValue);
					}
				}
			}

			// particles
			ParticleSystem[] particleSystems		= obj.GetComponentsInChildren<ParticleSystem>(true);
			if(particleSystems != null)
			{
				foreach(ParticleSystem particle in particleSystems)
				{
					Renderer render			= particle.gameObject.GetComponent<Renderer>();
					if(render != null)
					{
						int pLayerNumber	= GetSortingLayerNumber(render.sortingLayerName);
						render.sortingLayerName	= ZenleTiaUtils.LayerPrefix + (pLayerNumber + addValue);
					}
				}
			}
		}

		/// <summary>
		/// Copies only the layer name found on referenceObj onto changeObj itself, not onto its
		/// children; an empty name leaves changeObj unchanged.
		/// </summary>
		public static void SetToSameSortingLayer(GameObject changeObj, GameObject referenceObj)
		{
			SetSortingLayer(changeObj, GetSortingLayerName(referenceObj));
		}

		/// <summary>
		/// Prefers a UIPanel on the object, then the first one in its children, then a Renderer
		/// found in the same order; string.Empty when none exists.
		/// </summary>
		private static string GetSortingLayerName(GameObject obj)
		{
			if(obj == null)
				return string.Empty;

			UIPanel panel		= obj.GetComponent<UIPanel>();
			if(panel == null)
				panel			= obj.GetComponentInChildren<UIPanel>();

			if(panel != null)
			{
				return panel.sortingLayerName;
			}
			else
			{
				Renderer render		= obj.GetComponent<Renderer>();
				if(render == null)
					render			= obj.GetComponentInChildren<Renderer>();

				if(render != null)
				{
					return render.sortingLayerName;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Sets the layer on the object's own UIPanel, or on its Renderer if it has no panel;
		/// children are not changed.
		/// </summary>
		private static void SetSortingLayer(GameObject obj, string sortingLayerName)
		{
			if(obj == null || string.IsNullOrEmpty(sortingLayerName))
				return;

			UIPanel panel		= obj.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.sortingLayerName			= sortingLayerName;
			}
			else
			{
				Renderer render					= obj.GetComponent<Renderer>();
				if(render != null)
				{
					render.sortingLayerName		= sortingLayerName;
				}
			}
		}

		/// <summary>
		/// Shared by every running WaitForTweerDone coroutine; when any registered tween finishes
		/// it sets this flag, which ends each wait currently looping.
		/// </summary>
		private static bool isTweenWaitEnd = false;

		private static void SetTweenWaitDone()
		{
			isTweenWaitEnd = true;
		}

		/// <summary>
		/// Yields each frame until the tweener's onFinished fires; the handler is registered as
		/// one-shot. With maxWaitTime 0 it waits indefinitely. With a positive value it gives up
		/// after that many seconds and removes the handler. The final yield adds one more frame
		/// before the caller resumes.
		/// </summary>
		public static IEnumerator WaitForTweerDone(UITweener tweener, float maxWaitTime = 0.0f)
		{
			if (tweener == null)
				yield break;

			isTweenWaitEnd = false;
			EventDelegate.Add(tweener.onFinished, SetTweenWaitDone, true);

			float timer = 0.0f;
			while (false == isTweenWaitEnd)
			{
				yield return null;

				if (maxWaitTime > 0.0f)
				{
					timer += Time.deltaTime;
					if (timer >= maxWaitTime) {  
						EventDelegate.Remove(tweener.onFinished, SetTweenWaitDone);
						break;
					}
				}
			}

			yield return null;
		}

		/// <summary>
		/// Steps through Enum.GetValues order, which is sorted by underlying value; for
		/// GAME_LANGUAGE, ENGLISH gives JAPANESE. A value not in the enum throws
		/// InvalidEnumArgumentException, and the last member throws ArgumentException.
		/// </summary>
		public static T GetEnumNextValues<T>(T e)
		{
			T[] values = (T[])Enum.GetValues (typeof (T));
			int idx = Array.IndexOf (values, e);
			if (idx < 0)
				throw new System.ComponentModel.InvalidEnumArgumentException ();
			if (idx == values.Length - 1)
				throw new ArgumentException ("No more value");
			return values [idx + 1];
		}

		/// <summary>
		/// Mirror of GetEnumNextValues; the first member throws ArgumentException.
		/// </summary>
		public static T GetEnumPrevValues<T>(T e)
		{
			T[] values = (T[])Enum.GetValues (typeof (T));
			int idx = Array.IndexOf (values, e);
			if (idx < 0)
				throw new System.ComponentModel.InvalidEnumArgumentException ();
			if (idx == 0)
				throw new ArgumentException ("No more value");
			return values [idx - 1];
		}

		public static void ShowRankingMissionNotification()
		{
			SceneManager.instance.AttachPrefab("Layers", "world", "MissionRankingProgressPopup");
		}

		/// <summary>
		/// Builds an English ordinal. Ranks ending in 11, 12 or 13 take "th", so 112 gives "112th";
		/// otherwise the last digit decides, so 21 gives "21st", 102 gives "102nd" and 44 gives
		/// "44th".
		/// </summary>
		public static string GetRankSuffix(int rank)
		{
			string s = rank.ToString();
			int t = rank % 100;

			if (t == 11 || t == 12 || t == 13) 
			{
				s += "th";
			} else 
			{
				t = rank % 10;

				if(t == 1)
					s += "st";
				else if(t == 2)
					s += "nd";
				else if(t == 3)
					s += "rd";
				else
					s += "th";
			}

			return s;
		}

		/// <summary>
		/// Japanese and Chinese use the localized "Text.Battle.MyPlace" format with the rank as
		/// {0}; every other language gets the English ordinal.
		/// </summary>
		public static string GetRankSuffixLocalization(int rank)
		{
			string s;
			string language = PlayerPrefs.GetString("LANGUAGE");
			if(language == SystemLanguage.Japanese.ToString() || language == SystemLanguage.Chinese.ToString())
				s = string.Format(ScriptLocalization.Get("Text.Battle.MyPlace"), rank);
			else
				s = GetRankSuffix(rank);

			return s;
		}

		/// <summary>
		/// When goodsType is not ITEM, the result is ITEM. Otherwise the first of these that is
		/// present wins: a pet number of at least 0, a costume id other than "ct_0", then a
		/// treasure id. With none present, the result is ITEM.
		/// </summary>
		public static PurchaseResult.PurchaseResultType GetPurchaseResultType(PurchaseResult purchaseResult)
		{
			PurchaseResult.PurchaseResultType purchaseResultType = PurchaseResult.PurchaseResultType.ITEM;
			if (Zenletia.Model.GoodsType.ITEM != (Zenletia.Model.GoodsType)purchaseResult.goodsType)			purchaseResultType = PurchaseResult.PurchaseResultType.ITEM;
			else if (purchaseResult.userPet != null && purchaseResult.userPet.pet > -1)					purchaseResultType = PurchaseResult.PurchaseResultType.PET;
			else if (purchaseResult.userCostume != null && purchaseResult.userCostume.costumeId != "ct_0")	purchaseResultType = PurchaseResult.PurchaseResultType.COSTUME;
			else if (purchaseResult.treasurePieceResult != null && !string.IsNullOrEmpty(purchaseResult.treasurePieceResult.treasureId))	purchaseResultType = PurchaseResult.PurchaseResultType.TREASURE;

			return purchaseResultType;
		}

		/// <summary>
		/// Requests the product list and waits one frame before showing the loading screen. It then
		/// polls every 0.1 seconds until products arrive or the counter passes 10, about one
		/// second. The loading screen is hidden and the callback runs in both cases, even when no
		/// products have arrived.
		/// </summary>
		public static IEnumerator RequestIapProductList(Action callback)
		{
			SingletonGameobject<IAP>.instance.RequestProductList(null);
			yield return null;

			SceneManager.instance.ShowLoading();

			int timer = 0;
			while (true)
			{
				timer++;

				if (SingletonGameobject<IAP>.instance.ProductCount > 0)
				{
					break;
				}
				else if (timer > 10)
				{
					break;
				}
				else
				{
					yield return new WaitForSeconds(0.1f);
				}
			}

			SceneManager.instance.HideLoading();
			if (callback != null) callback();
		}

		/// <summary>
		/// Parses "TYPE_character_COLOR". The first and third parts must be exact enum member names
		/// or Enum.Parse throws, and fewer than three parts throws on the array index; any parts
		/// after the third are ignored.
		/// </summary>
		public static Block GetParseCollectionBlock(string str)
		{
			char delimiter 	= '_';
			string[] stArrData = str.Split(delimiter);

			Block block = new Block();
			block.type = (BlockType)Enum.Parse(typeof(BlockType), stArrData[0]);
			block.character = stArrData[1];
			block.color = (BlockColorType)Enum.Parse(typeof(BlockColorType), stArrData[2]);

			return block;
		}

		/// <summary>
		/// Panels already using a sorting order keep theirs; the others, inactive ones included,
		/// switch to sorting order mode at -1.
		/// </summary>
		public static void EnableSortOrderInUIPanel(GameObject go)
		{
			UIPanel[] panels = go.transform.GetComponentsInChildren<UIPanel>(true);
			for(int i=0; i<panels.Length; i++)
			{
				if(!panels[i].useSortingOrder)
				{
					panels[i].useSortingOrder = true;
					panels[i].sortingOrder = -1;
				}
			}
		}

		/// <summary>
		/// Loads the prefab from the named asset bundle and instantiates it as a child of parent
		/// using NGUI's layer and transform setup.
		/// </summary>
		public static GameObject AttachSpine(GameObject parent, string assetBundleName, string prefabName)
		{
			return NGUITools.AddChild(parent, AssetBundleManager.instance.LoadFrom<GameObject>(assetBundleName, prefabName));
		}

		public static bool IsAvailableMultiPhaseIngame()
		{
			if(IsStageIngame() || IsQuestIngame())
				return true;

			return false;
		}

		/// <summary>
		/// Logs the hierarchy path of each sprite, inactive ones included, that uses the named
		/// atlas. Each path is built by walking up the parents until "UI Root" or the scene root.
		/// </summary>
		public static void FindAtlasComponents(string atlasName)
		{
			UISprite[] sprites = SceneManager.instance.transform.GetComponentsInChildren<UISprite>(true);
			Debug.Log("==========================");
			for(int i=0; i<sprites.Length; i++)
			{
				if(sprites[i].atlas != null && sprites[i].atlas.name == atlasName)
				{
					Transform tr = sprites[i].transform;
					string path = tr.name;
					while(true)
					{
						tr = tr.parent;
						if(tr == null || tr.name == "UI Root")
							break;
						
						path = tr.name + "/" + path;
					}
					
					Debug.Log(">> "+"UI Root/"+path);
				}
			}
			Debug.Log("==========================");
		}

		/// <summary>
		/// Same path logging as FindAtlasComponents, but it matches on sprite name and needs only
		/// some atlas to be assigned.
		/// </summary>
		public static void FindSpriteName(string spriteName)
		{
			UISprite[] sprites = SceneManager.instance.transform.GetComponentsInChildren<UISprite>(true);
			Debug.Log("==========================");
			for(int i=0; i<sprites.Length; i++)
			{
				if(sprites[i].atlas != null && sprites[i].spriteName == spriteName)
				{
					Transform tr = sprites[i].transform;
					string path = tr.name;
					while(true)
					{
						tr = tr.parent;
						if(tr == null || tr.name == "UI Root")
							break;
						
						path = tr.name + "/" + path;
					}
					
					Debug.Log(">> "+"UI Root/"+path);
				}
			}
			Debug.Log("==========================");
		}

		/// <summary>
		/// Fits the camera to a 9:16 (0.5625) portrait aspect. On a narrower screen it letterboxes:
		/// 1080x2400 gives a ratio of 0.45, a scale of 0.8 and a rect at y 0.1 with height 0.8. On
		/// a wider screen it pillarboxes: 1536x2048 gives a ratio of 0.75, a scale of 0.75 and a
		/// rect at x 0.125 with width 0.75.
		/// </summary>
		public static void SetResolution(Camera camera)
		{
			float goalHeight = 0.5625f;
			float volumeH = (float)Screen.width / Screen.height;
			float scaleH = volumeH / goalHeight;

			if (scaleH <= 1)
			{
				camera.rect = new Rect(0f, (1f - scaleH)/2f, 1f, scaleH);
			} 
			else 
			{
				scaleH = goalHeight / volumeH;
				camera.rect = new Rect((1f - scaleH)/2f, 0f, scaleH, 1f);
			}
		}

		/// <summary>
		/// "0.0.0" is returned before any version has been stored.
		/// </summary>
		public static string GetPlayerPrefsAppVersion()
		{
			return PlayerPrefs.GetString("AppVersion", "0.0.0");
		}

		public static void SetPlayerPrefsAppVersion()
		{
			PlayerPrefs.SetString("AppVersion", SingletonGameobject<LocalInfo>.instance.AppVersion);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Besides comparing versions, a match marks the logo step on the Facebook manager as
		/// complete, so this call has a side effect.
		/// </summary>
		public static bool IsSameAppVersion()
		{
			bool isSame = false;
			if(GetPlayerPrefsAppVersion() == SingletonGameobject<LocalInfo>.instance.AppVersion)
			{
				isSame = true;
				SingletonGameobject<CFaceBook_Manager>.instance.m_LogoComplete = true;
			}
			return isSame;
		}

		/// <summary>
		/// The layer reads the tutorial type, close callback and review-window flag by position in
		/// the object array.
		/// </summary>
		public static void ShowTutorialPagesLayer(TutorialPagesLayer.TutorialType tutorialType, Action onClose = null, bool showOnReviewWindow = false)
		{
			SceneManager.instance.ShowLayer("TutorialPagesLayer", 
				SceneManager.HidePrevLayerType.NONE,
				new object[] { 
					tutorialType,
					onClose,
					showOnReviewWindow
				}, null);
		}

		public static void StopTutorialPagesLayer()
		{
			TutorialPagesLayer pagesLayer = UnityEngine.Object.FindObjectOfType<TutorialPagesLayer>();
			if(pagesLayer != null)
				pagesLayer.HideWindow();
		}

		/// <summary>
		/// Instantiates the common Menu prefab under root and attaches the manager that matches the
		/// scene. Normal world is tested before quest world, and quest world before grand prix; any
		/// other scene gets the menu without a manager.
		/// </summary>
		public static void LoadMenu(GameObject root)
		{
			GameObject menu = NGUITools.AddChild(root, AssetBundleManager.instance.LoadFrom<GameObject>("common", "Menu"));
			if(IsNormalWorld())
			{
				menu.AddComponent<WorldMenuManager>();
			}
			else if(IsQuestWorld())
			{
				menu.AddComponent<QuestWorldMenuManager>();
			}
			else if(IsGrandPrix())
			{
				menu.AddComponent<GrandPrixMenuManager>();
			}
		}

		public static Texture GetRewardGoodsMiniMiniTexture(string id)
		{
			return AssetBundleManager.instance.LoadFrom<Texture>("minimini", id);
		}

		public static string GetRewardGoodsMiniMiniName(string id)
		{
			return ScriptLocalization.Get(string.Format("Text.MiniMini.Name.{0}", id));
		}

		/// <summary>
		/// True when any listed product exists in SharedData with a discount rate above zero.
		/// </summary>
		public static bool IsOnPetSaleEvent()
		{
			string[] petSaleKeys = new string[] {
				"TP002",
				"TP003",
				"TP001",
				"TP004",
				"TP005",
				"TP007",
				"TP005",
				"TP005",
				"TP007",
				"TP005"
			};

			for(int i=0; i<petSaleKeys.Length; i++)
			{
				if(SharedData.instance.products.ContainsKey(petSaleKeys[i]) &&
					SharedData.instance.products[petSaleKeys[i]] != null &&
					SharedData.instance.products[petSaleKeys[i]].discountRate > 0)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Reads the stored language name; an unset preference comes back as an empty string and
		/// maps to ENGLISH.
		/// </summary>
		public static GAME_LANGUAGE GetGameLanguage()
		{
			string language = PlayerPrefs.GetString("LANGUAGE");
			GAME_LANGUAGE gameLanguage = GAME_LANGUAGE.ENGLISH;
			
			if(language.Equals(SystemLanguage.Japanese.ToString()))
			{
				gameLanguage = GAME_LANGUAGE.JAPANESE;
			}
			else if(language.Equals(SystemLanguage.Chinese.ToString()))
			{
				gameLanguage = GAME_LANGUAGE.CHINESE;
			}
			else
			{
				gameLanguage = GAME_LANGUAGE.ENGLISH;
			}
			
			return gameLanguage;
		}
		
		public static bool IsEnglishGameLanguage()
		{
			return GetGameLanguage() == GAME_LANGUAGE.ENGLISH;
		}
		
		public static bool IsJapaneseGameLanguage()
		{
			return GetGameLanguage() == GAME_LANGUAGE.JAPANESE;
		}
		
		public static bool IsChineseGameLanguage()
		{
			return GetGameLanguage() == GAME_LANGUAGE.CHINESE;
		}

		/// <summary>
		/// Decodes _Input from Base64 and decrypts it with AES in ECB mode with PKCS7 padding, then
		/// returns the plaintext as UTF-8. The key is the UTF-8 bytes of _Key. A byte length that
		/// is not a valid AES key size throws on assignment. Bad padding or a wrong key throws when
		/// the CryptoStream is disposed.
		/// </summary>
		public static string AESDecrypt256(string _Input, string _Key)
		{
			RijndaelManaged rijndaelCipher = new RijndaelManaged();
			rijndaelCipher.KeySize = 256;
			rijndaelCipher.BlockSize = 128;
			rijndaelCipher.Mode = CipherMode.ECB;
			rijndaelCipher.Padding = PaddingMode.PKCS7;
			rijndaelCipher.Key = Encoding.UTF8.GetBytes(_Key);
			rijndaelCipher.IV = Encoding.UTF8.GetBytes("951d6be7559597d6");
			ICryptoTransform transform = rijndaelCipher.CreateDecryptor();
			byte[] keyData = null;
			using (System.IO.MemoryStream _Stream = new System.IO.MemoryStream())
			{
				using (CryptoStream stream = new CryptoStream(_Stream, transform, CryptoStreamMode.Write))
				{
					byte[] ivData = Convert.FromBase64String(_Input);
					stream.Write(ivData, 0, ivData.Length);
				}
				keyData = _Stream.ToArray();
			}
			string ret = Encoding.UTF8.GetString(keyData);
			return ret;
		}

	}
}
