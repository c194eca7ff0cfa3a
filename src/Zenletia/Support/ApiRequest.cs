using System;
using System.Collections;
using System.Text;
using BestHTTP;
using LitJson;
using Zenletia.Model;

namespace Zenletia.Support
{
	/// <summary>
	/// The game server's API. Each call builds a request of its parameters; Call posts it with the
	/// session of the last login, reads the reply into a Result, applies what the reply carries to
	/// the client's state and then answers onSuccess, or onError with the ApiErrorType of the
	/// failure.
	/// </summary>
	public class ApiRequest
	{
		/// <summary>
		/// Bytes sent and received by all calls since start.
		/// </summary>
		public static long TotalUploadBytes;
		/// <summary>
		/// Only bodies are counted: form fields or raw data going up, reply data coming down, never
		/// headers. Nothing here resets them.
		/// </summary>
		public static long TotalDownloadBytes;

		/// <summary>
		/// The session that Login2 opened, sent with every later call.
		/// </summary>
		private static string sessionMid;
		/// <summary>
		/// Written only in Apply, and only from a reply whose user carries a non-empty sessionKey,
		/// so a reply without one keeps the earlier session.
		/// </summary>
		private static string sessionKey;

		private readonly string path;
		private readonly Hashtable param;
		private byte[] rawData;
		private bool storeForResend;
		private Action<JsonData> applyRaw;

		/// <summary>
		/// param may be null; then Call sends no body unless SetRawData gave one.
		/// </summary>
		private ApiRequest(string path, Hashtable param)
		{
			this.path = path;
			this.param = param;
		}

		#region calls

		/// <summary>
		/// The server answers with its service window and the version it serves.
		/// </summary>
		public static ApiRequest MainTenance()
		{
			// applyRaw is set only here, so this is the only call that also reads the reply as raw
			// JSON.
			return new ApiRequest("/api/maintenance", null) { applyRaw = ApplyMaintenance };
		}
		public static ApiRequest Advertising_count() { return new ApiRequest("/api/advertising/count", null); }
		public static ApiRequest CheckService() { return new ApiRequest("/api/service/check", null); }
		public static ApiRequest Login2(Hashtable param) { return new ApiRequest("/api/user/login2", param); }
		public static ApiRequest World(Hashtable param) { return new ApiRequest("/api/world", param); }
		public static ApiRequest WorldClearEvent() { return new ApiRequest("/api/world/clear/event", null); }
		public static ApiRequest Stage(Hashtable param) { return new ApiRequest("/api/stage", param); }
		public static ApiRequest Map(Hashtable param) { return new ApiRequest("/api/stage/map", param); }
		public static ApiRequest DissmissBonusStage() { return new ApiRequest("/api/stage/bonus/dismiss", null); }
		public static ApiRequest StartGame(Hashtable param) { return new ApiRequest("/api/game/start", param); }

		/// <summary>
		/// With storeForResend the parameters are kept (GameResultTemporaryStorage) before they
		/// are sent, so a result that never reached the server is sent again at the next start;
		/// the caller deletes it once the save succeeded.
		/// </summary>
		public static ApiRequest SaveGame(object param, bool storeForResend)
		{
			// A param that is not a Hashtable becomes null, so nothing is stored for resend and no
			// fields are sent.
			return new ApiRequest("/api/game/save", param as Hashtable) { storeForResend = storeForResend };
		}

		public static ApiRequest ExtendTime10(Hashtable param) { return new ApiRequest("/api/game/extend/time10", param); }
		public static ApiRequest ExtendTime20(Hashtable param) { return new ApiRequest("/api/game/extend/time20", param); }
		public static ApiRequest ExtendSecondTime10(Hashtable param) { return new ApiRequest("/api/game/extend/second10", param); }
		public static ApiRequest ExtendSecondTime20(Hashtable param) { return new ApiRequest("/api/game/extend/second20", param); }
		public static ApiRequest ExtendThirdTime15(Hashtable param) { return new ApiRequest("/api/game/extend/third15", param); }
		public static ApiRequest CreateHeart() { return new ApiRequest("/api/user/heart", null); }
		public static ApiRequest CreateSpade() { return new ApiRequest("/api/user/spade", null); }
		public static ApiRequest ChangeNickName(Hashtable param) { return new ApiRequest("/api/user/nickname", param); }
		public static ApiRequest ChangeProfilePicture(Hashtable param) { return new ApiRequest("/api/user/profile/picture", param); }
		public static ApiRequest ChangeProfileFrame(Hashtable param) { return new ApiRequest("/api/user/profile/frame", param); }
		public static ApiRequest ProfilePictureMeta() { return new ApiRequest("/api/user/profile/picture/meta", null); }
		public static ApiRequest ProfileFrameMeta() { return new ApiRequest("/api/user/profile/frame/meta", null); }
		public static ApiRequest SaveConfig(Hashtable param) { return new ApiRequest("/api/user/config", param); }
		public static ApiRequest MarketReview() { return new ApiRequest("/api/user/review", null); }
		public static ApiRequest PushToken() { return new ApiRequest("/api/push/token", null); }
		public static ApiRequest Post() { return new ApiRequest("/api/post", null); }
		public static ApiRequest RecvPost(Hashtable param) { return new ApiRequest("/api/post/receive", param); }
		public static ApiRequest GameFriendProfile(Hashtable param) { return new ApiRequest("/api/friend/profile", param); }
		public static ApiRequest GameFriendsWakeUp(Hashtable param) { return new ApiRequest("/api/friend/wakeup", param); }
		public static ApiRequest ComebackGift(Hashtable param) { return new ApiRequest("/api/comeback/gift", param); }
		public static ApiRequest SendHeart(Hashtable param) { return new ApiRequest("/api/friend/heart/send", param); }
		public static ApiRequest RequestHeart(Hashtable param) { return new ApiRequest("/api/friend/heart/request", param); }
		public static ApiRequest RequestKey(Hashtable param) { return new ApiRequest("/api/friend/key/request", param); }
		public static ApiRequest ShareCompanion(Hashtable param) { return new ApiRequest("/api/friend/companion/share", param); }
		public static ApiRequest StarRanking(Hashtable param) { return new ApiRequest("/api/friend/ranking/star", param); }
		public static ApiRequest LineFriends(Hashtable param) { return new ApiRequest("/api/friend/list", param); }
		public static ApiRequest InviteFriend(Hashtable param) { return new ApiRequest("/api/friend/invite", param); }
		public static ApiRequest ComebackRequest(Hashtable param) { return new ApiRequest("/api/comeback/request", param); }
		public static ApiRequest ShareRankUp(Hashtable param) { return new ApiRequest("/api/stage/share/rankup", param); }
		public static ApiRequest ShareGlobalTopRank(Hashtable param) { return new ApiRequest("/api/stage/share/toprank", param); }
		public static ApiRequest EpisodeNormal() { return new ApiRequest("/api/episode/normal", null); }
		public static ApiRequest EpisodeSpecial() { return new ApiRequest("/api/episode/special", null); }
		public static ApiRequest EpisodeReward(bool special) { return new ApiRequest(special ? "/api/episode/special/reward" : "/api/episode/normal/reward", null); }
		public static ApiRequest QuestWorld() { return new ApiRequest("/api/questworld", null); }
		public static ApiRequest RequestMagicTower() { return new ApiRequest("/api/magictower", null); }
		public static ApiRequest GateKeys() { return new ApiRequest("/api/gate/keys", null); }
		public static ApiRequest OpenGate(Hashtable param) { return new ApiRequest("/api/gate/open", param); }
		public static ApiRequest TreasureBook() { return new ApiRequest("/api/treasure/book", null); }
		public static ApiRequest DailyMissions(Hashtable param) { return new ApiRequest("/api/mission/daily", param); }
		public static ApiRequest DailyMissionReward(Hashtable param) { return new ApiRequest("/api/mission/daily/reward", param); }
		public static ApiRequest WeeklyMissionReward(Hashtable param) { return new ApiRequest("/api/mission/weekly/reward", param); }
		public static ApiRequest MissionRanking(Hashtable param) { return new ApiRequest("/api/mission/ranking", param); }
		public static ApiRequest MissionRankingMissionChange(int slotNum) { return new ApiRequest("/api/mission/ranking/change", new Hashtable { { "slotNum", slotNum } }); }
		public static ApiRequest MissionRankingMissionReward(int slotNum) { return new ApiRequest("/api/mission/ranking/reward", new Hashtable { { "slotNum", slotNum } }); }
		public static ApiRequest MissionRankingPrivacyAgree() { return new ApiRequest("/api/mission/ranking/privacy/agree", null); }
		/// <summary>
		/// shopType becomes the last path segment as given.
		/// </summary>
		public static ApiRequest Shop(string shopType, Hashtable param) { return new ApiRequest("/api/shop/" + shopType, param); }
		public static ApiRequest NewShop() { return new ApiRequest("/api/shop/new", null); }
		public static ApiRequest CostumeShop(Hashtable param) { return new ApiRequest("/api/shop/costume", param); }
		public static ApiRequest Purchase(Hashtable param) { return new ApiRequest("/api/purchase", param); }
		public static ApiRequest PurchaseLimited(Hashtable param) { return new ApiRequest("/api/purchase/limited", param); }
		public static ApiRequest Verify(Hashtable param) { return new ApiRequest("/api/purchase/verify", param); }
		public static ApiRequest IapReserve(Hashtable param) { return new ApiRequest("/api/purchase/reserve", param); }
		public static ApiRequest CodaPay_Result(Hashtable param) { return new ApiRequest("/api/purchase/codapay/result", param); }
		public static ApiRequest LuckyBagBuy(Hashtable param) { return new ApiRequest("/api/luckybag/buy", param); }
		public static ApiRequest MedalSlot() { return new ApiRequest("/api/medalslot", null); }
		public static ApiRequest MedalSlotSpin(Hashtable param) { return new ApiRequest("/api/medalslot/spin", param); }
		public static ApiRequest BlockCollection() { return new ApiRequest("/api/blockcollection", null); }
		public static ApiRequest LineSticker() { return new ApiRequest("/api/linesticker", null); }
		public static ApiRequest ZenleTiaBonusPack() { return new ApiRequest("/api/bonuspack", null); }
		public static ApiRequest ZenleTiaBonusPackAccept(Hashtable param) { return new ApiRequest("/api/bonuspack/accept", param); }
		public static ApiRequest PetSpinSummon(Hashtable param) { return new ApiRequest("/api/pet/spin", param); }
		public static ApiRequest RecvPetCollectionReward(Hashtable param) { return new ApiRequest("/api/pet/collection/reward", param); }
		public static ApiRequest Spirit() { return new ApiRequest("/api/spirit", null); }
		public static ApiRequest SpiritChange(Hashtable param) { return new ApiRequest("/api/spirit/change", param); }
		public static ApiRequest SpiritUseFeed(Hashtable param) { return new ApiRequest("/api/spirit/feed", param); }
		public static ApiRequest SpiritGiveReward() { return new ApiRequest("/api/spirit/reward", null); }
		public static ApiRequest SpiritGroundList() { return new ApiRequest("/api/spirit/ground", null); }
		public static ApiRequest SpiritGroundChange(Hashtable param) { return new ApiRequest("/api/spirit/ground/change", param); }
		public static ApiRequest GrandPrix() { return new ApiRequest("/api/grandprix", null); }
		public static ApiRequest GrandPrixRankingSingle() { return new ApiRequest("/api/grandprix/ranking/single", null); }
		public static ApiRequest GrandPrixRankingWorld() { return new ApiRequest("/api/grandprix/ranking/world", null); }
		public static ApiRequest GrandPrixRankingFriends() { return new ApiRequest("/api/grandprix/ranking/friends", null); }
		public static ApiRequest GrandPrixStageRankingSingle(Hashtable param) { return new ApiRequest("/api/grandprix/stage/ranking/single", param); }
		public static ApiRequest GrandPrixStageRankingWorld(Hashtable param) { return new ApiRequest("/api/grandprix/stage/ranking/world", param); }
		public static ApiRequest GrandPrixStageRankingFriends(Hashtable param) { return new ApiRequest("/api/grandprix/stage/ranking/friends", param); }
		public static ApiRequest BattlePrivacyAgree() { return new ApiRequest("/api/match/privacy/agree", null); }
		public static ApiRequest BattleStartGame(Hashtable param) { return new ApiRequest("/api/match/game/start", param); }
		public static ApiRequest BattleResult(Hashtable param) { return new ApiRequest("/api/match/game/result", param); }
		public static ApiRequest BattleInviteFriend(Hashtable param) { return new ApiRequest("/api/match/friend/invite", param); }
		public static ApiRequest BattleFriendsRanking(Hashtable param) { return new ApiRequest("/api/match/ranking/friends", param); }
		public static ApiRequest BattleWeeklyRanking(Hashtable param) { return new ApiRequest("/api/match/ranking/weekly", param); }
		public static ApiRequest BattleMyTeamRanking(Hashtable param) { return new ApiRequest("/api/match/ranking/team/my", param); }
		public static ApiRequest BattleTopTeamRanking(Hashtable param) { return new ApiRequest("/api/match/ranking/team/top", param); }
		public static ApiRequest WeeklyMatchReward() { return new ApiRequest("/api/match/reward/weekly", null); }
		public static ApiRequest CreateMatch(Hashtable param) { return new ApiRequest("/api/match/create", param); }
		public static ApiRequest InviteMatch(Hashtable param) { return new ApiRequest("/api/match/invite", param); }
		public static ApiRequest Rematch(Hashtable param) { return new ApiRequest("/api/match/rematch", param); }
		public static ApiRequest AcceptInvitation(Hashtable param) { return new ApiRequest("/api/match/invitation/accept", param); }
		public static ApiRequest DenyInvitation(Hashtable param) { return new ApiRequest("/api/match/invitation/deny", param); }

		#endregion calls

		/// <summary>
		/// Sends this text as the body instead of the parameters (a stored result sent again).
		/// </summary>
		public ApiRequest SetRawData(string json)
		{
			// Once set, this body takes precedence over param in Call; param is still stored first
			// when storeForResend is set.
			rawData = Encoding.UTF8.GetBytes(json);
			return this;
		}

		/// <summary>
		/// Sends the request. onErrorResponse sees a failure first, with the server's reply or null
		/// when there is none, and returns true when it handled it; otherwise onError gets it.
		/// </summary>
		public void Call(Action<Result> onSuccess = null, Action<ApiErrorType> onError = null, Func<ApiResponse, bool> onErrorResponse = null)
		{
			// Every Call builds a new HTTPRequest, so calling the same ApiRequest again sends the
			// same path, param and raw data again.
			HTTPRequest request = new HTTPRequest(new Uri(BaseUrl() + path), HTTPMethods.Post, (req, res) =>
			{
				OnFinished(res, onSuccess, onError, onErrorResponse);
			});

			// Stored before sending, so the result is kept even when no reply ever comes. Every
			// Call stores it again.
			if (storeForResend && param != null)
			{
				GameResultTemporaryStorage.SaveResultData(JsonMapper.ToJson(param));
			}

			// Until a reply has carried a session, no session headers are sent; mid is sent only
			// together with a key.
			if (!string.IsNullOrEmpty(sessionKey))
			{
				request.SetHeader("mid", sessionMid);
				request.SetHeader("sessionKey", sessionKey);
			}

			if (rawData != null)
			{
				// With raw data, the form fields are skipped entirely.
				request.SetHeader("Content-Type", "application/json");
				request.RawData = rawData;
				TotalUploadBytes += rawData.Length;
			}
			else if (param != null)
			{
				foreach (DictionaryEntry entry in param)
				{
					// For name "slotNum" and value 3, this adds 7 + 1 + 2 = 10 bytes; escaped
					// characters count in their %XX form, so a space counts as 3.
					string name = entry.Key.ToString();
					// A null value is sent as an empty field, not dropped.
					string value = entry.Value == null ? string.Empty : entry.Value.ToString();
					request.AddField(name, value);
					// Counted as the url-encoded form sends it: name=value&
					TotalUploadBytes += Uri.EscapeDataString(name).Length + Uri.EscapeDataString(value).Length + 2;
				}
			}

			request.Send();
		}

		/// <summary>
		/// SharedData.gameServerHost (set by the sign-in, or pointed at a local server) takes
		/// precedence; a bare host is reached over https.
		/// </summary>
		private static string BaseUrl()
		{
			string host = SharedData.instance.gameServerHost;
			if (string.IsNullOrEmpty(host))
			{
				// With no host configured, the fixed real host with the SSL port is used and then
				// given the https scheme.
				host = Constant.GAME_SERVER_HOST_REAL + ":" + Constant.GAME_SERVER_PORT_SSL;
			}
			if (!host.Contains("://"))
			{
				host = "https://" + host;
			}
			return host.TrimEnd('/');
		}

		private void OnFinished(HTTPResponse res, Action<Result> onSuccess, Action<ApiErrorType> onError, Func<ApiResponse, bool> onErrorResponse)
		{
			// No response: the server was not reached or the connection failed.
			if (res == null)
			{
				Fail(ApiErrorType.UNKNOWN_ERROR, null, onError, onErrorResponse);
				return;
			}

			if (res.Data != null)
			{
				// Counted before the status check, so failed replies add to the download total
				// too.
				TotalDownloadBytes += res.Data.Length;
			}

			// Only 2xx replies are parsed. Any other status becomes the ApiErrorType of the same
			// number when one is defined, else UNKNOWN_ERROR, and onErrorResponse gets null.
			if (res.StatusCode < 200 || 300 <= res.StatusCode)
			{
				Fail(ToErrorType(res.StatusCode), null, onError, onErrorResponse);
				return;
			}

			ApiResponse response;
			try
			{
				// A reply that cannot be mapped becomes UNKNOWN_ERROR, so the caller still gets an
				// answer.
				response = JsonAliasMapper.ToObject<ApiResponse>(res.DataAsText);
			}
			catch (Exception e)
			{
				Logger.Error("ApiRequest> unreadable reply of " + path + ": " + e.Message);
				Fail(ApiErrorType.UNKNOWN_ERROR, null, onError, onErrorResponse);
				return;
			}

			// The code in the body decides success, not the HTTP status; here onErrorResponse sees
			// the parsed reply.
			if (response.code != (int)ApiErrorType.SUCCESS)
			{
				Fail(ToErrorType(response.code), response, onError, onErrorResponse);
				return;
			}

			// A success without a result still hands Apply and onSuccess a non-null Result.
			if (response.result == null)
			{
				response.result = new Result();
			}
			if (applyRaw != null)
			{
				// The text is parsed a second time because the maintenance fields are not part of
				// Result. A reply without "result" passes null, and ApplyMaintenance then sets
				// every field to null.
				JsonData reply = JsonMapper.ToObject(res.DataAsText);
				applyRaw(reply.ContainsKey("result") ? reply["result"] : null);
			}
			// applyRaw runs first, then Apply, and both run before onSuccess, so the callback sees
			// the updated client state.
			Apply(response.result);

			if (onSuccess != null)
			{
				onSuccess(response.result);
			}
		}

		private void Fail(ApiErrorType errorType, ApiResponse response, Action<ApiErrorType> onError, Func<ApiResponse, bool> onErrorResponse)
		{
			Logger.Warn("ApiRequest> " + path + " failed: " + errorType);

			// When onErrorResponse returns true, onError is skipped; the warning is logged either
			// way.
			if (onErrorResponse != null && onErrorResponse(response))
			{
				return;
			}
			if (onError != null)
			{
				onError(errorType);
			}
		}

		private static ApiErrorType ToErrorType(int code)
		{
			// Codes with no ApiErrorType member fall back to UNKNOWN_ERROR instead of becoming an
			// undefined enum value.
			return Enum.IsDefined(typeof(ApiErrorType), code) ? (ApiErrorType)code : ApiErrorType.UNKNOWN_ERROR;
		}

		/// <summary>
		/// What a reply carries for the whole client: the user with its goods, the session, the
		/// pet, costume, spirit and treasure catalogues when the server sent them (the pet, costume
		/// and spirit ones when the hash the client sent differed), and the magic tower, minis,
		/// limited sales and a game start's further time extensions that screens read back from
		/// SharedData. The test modes' replies
		/// (ApiRequestTest) are applied through it too.
		/// </summary>
		internal static void Apply(Result result)
		{
			if (result.user != null)
			{
				// Only a reply with a session key replaces the session; the user itself is applied
				// regardless.
				if (!string.IsNullOrEmpty(result.user.sessionKey))
				{
					sessionMid = result.user.mid;
					sessionKey = result.user.sessionKey;
				}
				LocalInfo.instance.SetUser(result.user);
				// CoinManager.instance is checked for null; the coins refresh only when it exists.
				if (CoinManager.instance != null)
				{
					CoinManager.instance.UpdateCoins();
				}
			}

			// The pet catalogue needs both lists; a reply carrying only one of them leaves the
			// pets unchanged.
			if (result.petMetas != null && result.petSkillMetas != null)
			{
				PetInspector.instance.Initialize(result.petMetas, result.petSkillMetas, result.petHash);
			}

			if (result.costumeMeta != null)
			{
				CostumeInspector.instance.Initialize(result.costumeMeta, result.costumeHash);
			}

			if (result.spiritMeta != null)
			{
				SpiritManager.instance.spiritList = result.spiritMeta;
				SpiritManager.instance.spiritHash = result.spiritHash;
			}

			if (result.treasureBook != null)
			{
				TreasureInspector.instance.Initialize(result.treasureBook);
			}

			if (result.userExplore != null)
			{
				SharedData.instance.exploreInfo.userExplore = result.userExplore;
			}

			if (result.magicTower != null)
			{
				SharedData.instance.magicTower = result.magicTower;
				SharedData.instance.magicTowerAllClear = result.magicTowerAllClear;
			}

			if (result.userMiniList != null)
			{
				SharedData.instance.userMiniList = result.userMiniList;
			}

			if (result.limitedSales != null)
			{
				SharedData.instance.limitedSales = result.limitedSales;
			}

			// The extension flags are read only alongside a game start result, so other replies
			// leave them as they were.
			if (result.gameStartResult != null)
			{
				SharedData.instance.secondTimeExtendAvailable = result.secondTimeExtendAvailable;
				SharedData.instance.thirdTimeExtendAvailable = result.thirdTimeExtendAvailable;
			}
		}

		/// <summary>
		/// The maintenance reply is not a Result: it carries the service window, the message and
		/// the server's version, which the intro reads from MainController.
		/// </summary>
		private static void ApplyMaintenance(JsonData result)
		{
			// MainController.instance must exist when this reply arrives.
			MainController main = MainController.instance;
			main.Start_Time = ReadString(result, "Start_Time");
			main.End_Time = ReadString(result, "End_Time");
			main.Message = ReadString(result, "Message");
			main.Android_ServerTest = ReadString(result, "Android_ServerTest");
			main.iOS_ServerTest = ReadString(result, "iOS_ServerTest");
			main.Android_Server_Version = ReadString(result, "Android_Server_Version");
			main.Android_Server_Shop_Close_Msg = ReadString(result, "Android_Server_Shop_Close_Msg");
		}

		private static string ReadString(JsonData data, string key)
		{
			// Missing data, a value that is not an object, a missing key or a JSON null all read
			// as null; any other value is turned into text with ToString.
			if (data == null || !data.IsObject || !data.ContainsKey(key) || data[key] == null)
			{
				return null;
			}
			return data[key].ToString();
		}
	}
}
