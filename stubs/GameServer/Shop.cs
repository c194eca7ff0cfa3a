// Stand-in for the game's API server: the rules of the shop area's calls (missions, lucky draws, attendance, the mission stamp event's LINE sticker).
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        /// <summary>
        /// The daily and weekly missions the player holds, with their progress (the all-clear missions' counted
        /// first); a tab is marked new while a reward of its list waits.
        /// </summary>
        [Rule("/api/mission/daily")]
        private bool Missions(Dictionary<string, string> param, JsonData result)
        {
            bool changed = CountAllClear(State["dailyMissions"], "dailyMissionType", 1) | CountAllClear(State["weeklyMissions"], "weeklyMissionType", 0);
            result["dailyMissions"] = State["dailyMissions"];
            result["weeklyMissions"] = State["weeklyMissions"];
            result["hasNewDailyMissionReward"] = RewardWaits(State["dailyMissions"]);
            result["hasNewWeeklyMissionReward"] = RewardWaits(State["weeklyMissions"]);
            return changed;
        }

        /// <summary>
        /// Gives the reward of the daily mission of dailyMissionType (the all-clear mission is type 1).
        /// </summary>
        [Rule("/api/mission/daily/reward")]
        private bool DailyMissionReward(Dictionary<string, string> param, JsonData result)
        {
            // The client names the all-clear mission by its name, the others by number.
            if (param.ContainsKey("dailyMissionType") && param["dailyMissionType"] == "ALL_CLEAR")
            {
                param["dailyMissionType"] = "1";
            }
            JsonData mission = Mission(State["dailyMissions"], "dailyMissionType", param);
            Change(mission["rewardGoodsType"].ToString(), (int)mission["rewardAmount"]);
            return true;
        }

        /// <summary>
        /// The same for a weekly mission (weeklyMissionType; the all-clear mission is type 0), whose reward
        /// is its rewardGoods.
        /// </summary>
        [Rule("/api/mission/weekly/reward")]
        private bool WeeklyMissionReward(Dictionary<string, string> param, JsonData result)
        {
            JsonData mission = Mission(State["weeklyMissions"], "weeklyMissionType", param);
            Give(mission["rewardGoods"]);
            return true;
        }

        private static bool RewardWaits(JsonData missions)
        {
            for (int i = 0; i < missions.Count; i++)
            {
                if ((bool)missions[i]["rewardExists"])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The mission of the type the parameter names, whose reward waits; it is received.
        /// </summary>
        private static JsonData Mission(JsonData missions, string key, Dictionary<string, string> param)
        {
            JsonData mission = Find(missions, key, param);
            if (mission == null || !(bool)mission["rewardExists"])
            {
                throw new Refusal(922, "no reward waits");
            }
            mission["rewardExists"] = false;
            return mission;
        }

        /// <summary>
        /// The all-clear mission (of allClearType) counts the regular missions that reached their maxProgress; its reward
        /// waits once its own maxProgress is counted. One reached already (received or waiting) stays; true if counted.
        /// </summary>
        private static bool CountAllClear(JsonData missions, string key, int allClearType)
        {
            JsonData allClear = null;
            int reached = 0;
            for (int i = 0; i < missions.Count; i++)
            {
                if ((int)missions[i][key] == allClearType)
                {
                    allClear = missions[i];
                }
                else if ((int)missions[i]["progress"] >= (int)missions[i]["maxProgress"])
                {
                    reached++;
                }
            }
            if (allClear == null || (int)allClear["progress"] >= (int)allClear["maxProgress"])
            {
                return false;
            }
            allClear["progress"] = reached;
            allClear["rewardExists"] = reached >= (int)allClear["maxProgress"];
            return true;
        }

        /// <summary>
        /// The day's first world call gives the login rewards of the day (data "attendance": the
        /// consecutive days' table by continualLoginDays, kept on its last day beyond it; the month's by
        /// monthlyLoginDays; a new user's by newUserLoginDays) and answers the tables, which the client
        /// shows; and the day of the login event (data "loginEvent", day player.loginEventDays);
        /// player.attendanceTaken tells that the day's were given.
        /// </summary>
        [Rule("/api/world")]
        private bool Attendance(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("attendanceTaken") || (bool)State["attendanceTaken"])
            {
                return false;
            }
            State["attendanceTaken"] = true;
            JsonData user = State["user"];
            JsonData tables = Data["attendance"];
            foreach (string table in tables.Keys)
            {
                string days = table == "continuousLoginReward" ? "continualLoginDays" : table == "cumulativeLoginReward" ? "monthlyLoginDays" : "newUserLoginDays";
                int day = System.Math.Min((int)user[days], tables[table].Count);
                JsonData reward = tables[table][day.ToString()];
                // A new user's day holds its goods; the others are goods themselves.
                JsonData goods = reward.ContainsKey("goods") ? reward["goods"] : reward;
                if (goods != null)
                {
                    Give(goods);
                }
                result[table] = tables[table];
            }
            // The login event of data "loginEvent": the day player.loginEventDays of its rewards is given.
            JsonData loginEvent = Data["loginEvent"];
            int loginDay = (int)State["loginEventDays"];
            JsonData eventDays = new JsonData();
            eventDays.SetJsonType(JsonType.Array);
            for (int i = 0; i < loginEvent["rewards"].Count; i++)
            {
                JsonData reward = JsonMapper.ToObject("{\"attendanceDay\":" + (i + 1) + ",\"isNowLocation\":" + (i + 1 == loginDay ? "true" : "false") + "}");
                reward["rewardGoods"] = loginEvent["rewards"][i];
                eventDays.Add(reward);
            }
            JsonData todays = loginEvent["rewards"][loginDay - 1];
            Give(todays);
            result["checkAttendanceEvent"] = loginEvent["checkAttendanceEvent"];
            result["checkAttendanceEventRewardList"] = eventDays;
            result["checkAttendanceEventReward"] = JsonMapper.ToObject("{\"goodsList\":[" + todays.ToJson() + "]}");
            return true;
        }

        /// <summary>
        /// The medal slot: the medals the player holds, the spin's product and the rewards on the slot
        /// (with the treasure book where one is a treasure).
        /// </summary>
        [Rule("/api/medalslot")]
        private bool MedalSlot(Dictionary<string, string> param, JsonData result)
        {
            JsonData slot = State["medalSlot"];
            result["product"] = Data["medalSlotProducts"]["TP008"];
            result["medalPoint"] = slot["medalPoint"];
            result["medalPointResetCount"] = slot["medalPointResetCount"];
            result["medalPointGoods"] = slot["medalPointGoods"];
            // A treasure on the slot shows from the treasure book, which comes with the reply.
            foreach (JsonData reward in slot["medalPointGoods"])
            {
                if (reward.ContainsKey("treasureId"))
                {
                    result["treasureBook"] = Data["calls"]["/api/treasure/book"]["reply"]["treasureBook"];
                }
            }
            return false;
        }

        /// <summary>
        /// A spin of the medal slot (productId TP008, or TP011 for the box, whose rewards each come once):
        /// it takes a medal coupon, else the product's price in medals (too few are refused); its reward is
        /// drawn from the slot's rewards and given (a treasure on the slot: a piece of it).
        /// </summary>
        [Rule("/api/medalslot/spin")]
        private bool MedalSlotSpin(Dictionary<string, string> param, JsonData result)
        {
            JsonData slot = State["medalSlot"];
            JsonData user = State["user"];
            int price = (int)Data["medalSlotProducts"][param["productId"]]["salePrice"];
            bool box = param["productId"] == "TP011";
            if (user.ContainsKey("medalCoupon") && (int)user["medalCoupon"] > 0)
            {
                user["medalCoupon"] = (int)user["medalCoupon"] - 1;
            }
            else if ((int)slot["medalPoint"] < price)
            {
                throw new Refusal(907, "too few medals");
            }
            else
            {
                slot["medalPoint"] = (int)slot["medalPoint"] - price;
            }
            List<JsonData> rewards = new List<JsonData>();
            foreach (JsonData reward in slot["medalPointGoods"])
            {
                if (!box || !(bool)reward["receive"])
                {
                    rewards.Add(reward);
                }
            }
            JsonData prize = rewards[Draw(rewards.Count)];
            if (box)
            {
                prize["receive"] = true;
            }
            Give(prize);
            result["purchaseResults"] = JsonMapper.ToObject("[{\"goodsType\":" + prize["goodsType"].ToJson() + ",\"amount\":" + prize["amount"].ToJson() + "}]");
            if (prize.ContainsKey("treasureId"))
            {
                result["purchaseResults"][0]["treasurePieceResult"] = TreasurePiece((string)prize["treasureId"]);
            }
            result["medalPoint"] = slot["medalPoint"];
            result["medalPointResetCount"] = slot["medalPointResetCount"];
            result["medalPointGoods"] = slot["medalPointGoods"];
            result["medalPointNew"] = false;
            return true;
        }

        /// <summary>
        /// A draw among count prizes: a System.Random seeded with the number of draws the player made
        /// before (player.draws), so that a run repeats.
        /// </summary>
        private int Draw(int count)
        {
            int draws = State.ContainsKey("draws") ? (int)State["draws"] : 0;
            State["draws"] = draws + 1;
            return new System.Random(draws).Next(count);
        }

        /// <summary>
        /// A lucky bag of the special shop bought with diamonds (too few are refused, and past the sale's limit): it
        /// gives the bag's rewards (player.luckyBagMap), one of its bonus rewards, drawn, and its pets; the purchase is counted.
        /// </summary>
        [Rule("/api/luckybag/buy")]
        private bool LuckyBagBuy(Dictionary<string, string> param, JsonData result)
        {
            JsonData sale = SaleOf(State["specialShop"], Find(State["specialShop"], "productId", param));
            if (sale == null || !State["luckyBagMap"].ContainsKey(param["productId"]))
            {
                throw new Refusal(922, "no such lucky bag");
            }
            int price = (int)Number(sale["product"]["salePrice"]);
            if (Balance("2") < price)
            {
                throw new Refusal(909, "too few diamonds");
            }
            if (!CountBuy(sale))
            {
                throw new Refusal(926, "bought up to the limit");
            }
            Change("2", -price);
            JsonData bag = State["luckyBagMap"][param["productId"]];
            JsonData given = new JsonData();
            given.SetJsonType(JsonType.Array);
            foreach (JsonData goods in bag["totalRewards"])
            {
                given.Add(goods);
            }
            given.Add(bag["bonusRewards"][Draw(bag["bonusRewards"].Count)]);
            // The bag's pets, each gained.
            foreach (JsonData rewardPet in bag["rewardPets"])
            {
                JsonData petResult = JsonMapper.ToObject("{\"goodsType\":59,\"amount\":1}");
                petResult["userPet"] = Copy(GainPet((int)rewardPet["pet"]));
                given.Add(petResult);
            }
            GiveAll(given);
            result["purchaseResults"] = given;
            return true;
        }

        /// <summary>
        /// The mission ranking: the player's record and missions, the event's rewards (data
        /// "missionRankingData"), and the player's rank among the other players' points of the board
        /// (data "missionRankingBoard"): one more than the players with more points.
        /// </summary>
        [Rule("/api/mission/ranking")]
        private bool MissionRanking(Dictionary<string, string> param, JsonData result)
        {
            JsonData ranking = State["missionRanking"];
            int point = (int)ranking["record"]["point"];
            int rank = BoardRank(point);
            result["missionRankingRecord"] = ranking["record"];
            result["missionRankingMissions"] = ranking["missions"];
            result["missionRankingChangeCount"] = ranking["changeCount"];
            result["missionRankingRanking"] = JsonMapper.ToObject("{\"rank\":" + rank + ",\"point\":" + point + ",\"mine\":true}");
            foreach (string name in Data["missionRankingData"].Keys)
            {
                result[name] = Data["missionRankingData"][name];
            }
            return false;
        }

        /// <summary>
        /// A point's rank on the mission ranking's board (data "missionRankingBoard"): one more than the players with
        /// more points.
        /// </summary>
        private int BoardRank(int point)
        {
            int rank = 1;
            foreach (JsonData other in Data["missionRankingBoard"])
            {
                rank += (int)other > point ? 1 : 0;
            }
            return rank;
        }

        /// <summary>
        /// The mission ranking's terms agreed: kept on the user, so they are asked once.
        /// </summary>
        [Rule("/api/mission/ranking/privacy/agree")]
        private bool MissionRankingPrivacyAgree(Dictionary<string, string> param, JsonData result)
        {
            State["user"]["missionRankingTermsAgreed"] = true;
            return true;
        }

        /// <summary>
        /// A mystery box (goods type 42) bought in the special shop: its prize is drawn from data
        /// "mysteryBox" and given.
        /// </summary>
        [Rule("/api/purchase/limited")]
        private bool MysteryBox(Dictionary<string, string> param, JsonData result)
        {
            if (!result.ContainsKey("product") || (int)result["product"]["goodsType"] != 42)
            {
                return false;
            }
            JsonData prize = Data["mysteryBox"][Draw(Data["mysteryBox"].Count)];
            Give(prize);
            result["purchaseResults"] = JsonMapper.ToObject("[" + prize.ToJson() + "]");
            return true;
        }

        /// <summary>
        /// A special package bought in the special shop gives the goods of its sale's specialPackageGoods (each of its
        /// rewards lists), answered as the purchase results.
        /// </summary>
        [Rule("/api/purchase/limited")]
        private bool SpecialPackage(Dictionary<string, string> param, JsonData result)
        {
            JsonData sale = result.ContainsKey("product") ? SaleOf(State["specialShop"], result["product"]) : null;
            if (sale == null || !sale.ContainsKey("specialPackageGoods"))
            {
                return false;
            }
            JsonData given = new JsonData();
            given.SetJsonType(JsonType.Array);
            foreach (string list in sale["specialPackageGoods"].Keys)
            {
                foreach (JsonData goods in Rewards(sale["specialPackageGoods"][list]))
                {
                    given.Add(goods);
                }
            }
            result["purchaseResults"] = given;
            return true;
        }

        /// <summary>
        /// The world reply's limited sales carry the buys counted of the special shop's sales of their products.
        /// </summary>
        [Rule("/api/world")]
        private bool LimitedSales(Dictionary<string, string> param, JsonData result)
        {
            for (int i = 0; result.ContainsKey("limitedSales") && i < result["limitedSales"].Count; i++)
            {
                JsonData shown = result["limitedSales"][i];
                foreach (JsonData sale in State["specialShop"])
                {
                    if (shown.ContainsKey("product") && (string)shown["product"]["productId"] == (string)sale["product"]["productId"])
                    {
                        shown["userBoughtCount"] = sale["userBoughtCount"];
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A player back after a while (player.comeback): the first world call gives the comeback event's
        /// rewards of today (data "comeback") and answers the event, whose welcome back popup shows once.
        /// </summary>
        [Rule("/api/world")]
        private bool Comeback(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("comeback") || !(bool)State["comeback"])
            {
                return false;
            }
            State["comeback"] = false;
            foreach (JsonData day in Data["comeback"]["userComebackReward"])
            {
                if ((bool)day["today"])
                {
                    GiveAll(day["rewards"]);
                }
            }
            result["userComebackInfo"] = ComebackInfo();
            return true;
        }

        /// <summary>
        /// The comeback event (data "comeback") with the heart gift's progress the player keeps (comebackGift, at
        /// first the data's): its spin is active once the hearts used reach the step's totalHeart.
        /// </summary>
        private JsonData ComebackInfo()
        {
            if (!State.ContainsKey("comebackGift"))
            {
                State["comebackGift"] = Copy(Data["comeback"]["userComebackGift"]);
            }
            JsonData gift = State["comebackGift"];
            gift["spinActive"] = (int)gift["currentUseHeart"] >= (int)gift["totalHeart"];
            JsonData info = Copy(Data["comeback"]);
            info["userComebackGift"] = Copy(gift);
            return info;
        }

        /// <summary>
        /// The hearts a game start spends (its call's spend of goods 10) count toward the welcome back's heart gift
        /// of a player the comeback event was shown to (comebackGift's currentUseHeart).
        /// </summary>
        [Rule("/api/game/start")]
        private bool ComebackHeartsUsed(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("comebackGift"))
            {
                return false;
            }
            JsonData gift = State["comebackGift"];
            gift["currentUseHeart"] = (int)gift["currentUseHeart"] + (int)Number(Data["calls"]["/api/game/start"]["spend"]["10"]);
            return true;
        }

        /// <summary>
        /// The world clear event (data "worldClearEvent": its worlds and rewards): the player's world is
        /// the user's activeWorld, and the reward waits once the player's world is past the event's last.
        /// </summary>
        [Rule("/api/world/clear/event")]
        private bool WorldClearEvent(Dictionary<string, string> param, JsonData result)
        {
            JsonData gateOpen = JsonMapper.ToObject(Data["worldClearEvent"].ToJson());
            int activeWorld = (int)State["user"]["activeWorld"];
            gateOpen["activeWorldNum"] = activeWorld;
            gateOpen["hasReward"] = activeWorld > (int)gateOpen["endWorldNum"];
            result["gateOpen"] = gateOpen;
            return false;
        }

        /// <summary>
        /// A ranking mission's reward (slotNum), given once, when the mission is achieved: its goods, and its
        /// points with the record's point bonus rate (rounded as the mission list shows them) added to the
        /// record. Answers as the ranking does, with the rank of the new points.
        /// </summary>
        [Rule("/api/mission/ranking/reward")]
        private bool MissionRankingReward(Dictionary<string, string> param, JsonData result)
        {
            JsonData ranking = State["missionRanking"];
            JsonData mission = ranking["missions"][RankingSlot(ranking["missions"], param)];
            if (!(bool)mission["achieved"] || (bool)mission["confirmed"])
            {
                throw new Refusal(922, "no reward waits");
            }
            mission["confirmed"] = true;
            Change(mission["rewardGoodsType"].ToString(), (int)mission["rewardGoodsAmount"]);
            int trophy = (int)mission["rewardTrophy"];
            JsonData record = ranking["record"];
            record["point"] = (int)record["point"] + trophy + (int)System.Math.Round(trophy * (Number(record["pointBonusRate"]) / 100d));
            MissionRanking(param, result);
            return true;
        }

        /// <summary>
        /// Changes the mission of a slot (slotNum) for one of data "missionRankingMissionPool" that the player
        /// doesn't hold, drawn; the changes are counted, and refused past missionRankingChangeMaxCount.
        /// Answers as the ranking does.
        /// </summary>
        [Rule("/api/mission/ranking/change")]
        private bool MissionRankingChange(Dictionary<string, string> param, JsonData result)
        {
            JsonData ranking = State["missionRanking"];
            if ((int)ranking["changeCount"] >= (int)Data["missionRankingData"]["missionRankingChangeMaxCount"])
            {
                throw new Refusal(903, "no change left");
            }
            JsonData missions = ranking["missions"];
            int index = RankingSlot(missions, param);
            List<JsonData> others = new List<JsonData>();
            foreach (JsonData mission in Data["missionRankingMissionPool"])
            {
                if (CollectionElement(missions, "id", mission["id"].ToString()) == null)
                {
                    others.Add(mission);
                }
            }
            JsonData drawn = Copy(others[Draw(others.Count)]);
            drawn["slot"] = missions[index]["slot"];
            drawn["currentValue"] = 0;
            drawn["achieved"] = false;
            drawn["confirmed"] = false;
            missions[index] = drawn;
            ranking["changeCount"] = (int)ranking["changeCount"] + 1;
            MissionRanking(param, result);
            return true;
        }

        /// <summary>
        /// The index of the ranking mission in the slot that slotNum names.
        /// </summary>
        private static int RankingSlot(JsonData missions, Dictionary<string, string> param)
        {
            for (int i = 0; i < missions.Count; i++)
            {
                if (missions[i]["slot"].ToString() == param["slotNum"])
                {
                    return i;
                }
            }
            throw new Refusal(903, "no such slot");
        }

        /// <summary>
        /// The mission stamp event's LINE sticker (data "lineSticker": the goal stage, the official account's
        /// followUrl and the sticker): the stages the player cleared of the goal's, whether it follows the account
        /// (player.lineStickerFollowed), and the sticker once both are done.
        /// </summary>
        [Rule("/api/linesticker")]
        private bool LineSticker(Dictionary<string, string> param, JsonData result)
        {
            JsonData sticker = Data["lineSticker"];
            int cleared = (int)Number(State["user"]["maxClearedStage"]);
            bool followed = (bool)State["lineStickerFollowed"];
            JsonData progress = new JsonData();
            progress["followUrl"] = sticker["followUrl"];
            progress["isFollowed"] = followed;
            progress["currentStageNum"] = cleared;
            progress["maxClearStageNum"] = sticker["goalStage"];
            progress["isComplete"] = followed && cleared >= (int)sticker["goalStage"];
            if ((bool)progress["isComplete"])
            {
                progress["stickerUrl"] = sticker["stickerUrl"];
                progress["stickerId"] = sticker["stickerId"];
            }
            result["userLineSticker"] = progress;
            return false;
        }

        /// <summary>
        /// The on-time events (data "ontimeEvents", by their member of the /api/world reply: ontimeEvent, ontimeEvent2,
        /// ontimeEvent4): the first world call while one runs (remainSeconds left) gives its reward, once
        /// (player.ontimeEventsTaken), and answers the event, whose popup shows it: the event's goods, or of
        /// ontimeEvent4 one of them drawn (ontimeEvent4Reward).
        /// </summary>
        [Rule("/api/world")]
        private bool OnTimeEvents(Dictionary<string, string> param, JsonData result)
        {
            if (!Data.ContainsKey("ontimeEvents"))
            {
                return false;
            }
            bool changed = false;
            foreach (string name in Data["ontimeEvents"].Keys)
            {
                if (Holds(Mids("ontimeEventsTaken"), name) || (int)Number(Data["ontimeEvents"][name]["remainSeconds"]) <= 0)
                {
                    continue;
                }
                Mids("ontimeEventsTaken").Add(name);
                JsonData goodsList = Data["ontimeEvents"][name]["goodsList"];
                if (name == "ontimeEvent4")
                {
                    result["ontimeEvent4Reward"] = Copy(goodsList[Draw(goodsList.Count)]);
                    goodsList = JsonMapper.ToObject("[" + result["ontimeEvent4Reward"].ToJson() + "]");
                }
                GiveAll(goodsList);
                result[name] = Copy(Data["ontimeEvents"][name]);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Last period's mission ranking, once after it ends: the player's state keeps its points of that period
        /// (lastMissionRanking) until the World's call gives the reward of its rank among the board's points (one more
        /// than the players with more; missionRankingData's missionRankingRankRewards), answered as
        /// missionRankingRankReward.
        /// </summary>
        [Rule("/api/world")]
        private bool LastMissionRanking(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("lastMissionRanking") || State["lastMissionRanking"] == null)
            {
                return false;
            }
            int point = (int)State["lastMissionRanking"]["point"];
            JsonData reward = RankReward(Data["missionRankingData"]["missionRankingRankRewards"], BoardRank(point));
            reward["point"] = point;
            State["lastMissionRanking"] = null;
            result["missionRankingRankReward"] = reward;
            return true;
        }

        /// <summary>
        /// The reward of a rank in a table of rank rewards: a copy of the row whose range holds it (past the table, no
        /// goods) with the rank; its goods are given.
        /// </summary>
        private JsonData RankReward(JsonData table, int rank)
        {
            JsonData reward = JsonMapper.ToObject("{\"rewards\":[],\"rewardPets\":[],\"rewardCostumes\":[]}");
            foreach (JsonData row in table)
            {
                if ((int)row["rangeMin"] <= rank && rank <= (int)row["rangeMax"])
                {
                    reward = Copy(row);
                }
            }
            GiveAll(reward["rewards"]);
            reward["rank"] = rank;
            return reward;
        }

        /// <summary>
        /// The welcome back's heart gift of the step the player is at (step), once its spin is active: the step's
        /// goods of data "comebackGifts" given, the next step begun with the hearts used past the last one. Answers
        /// the comeback event as it now is, the gift and the pet spin's products.
        /// </summary>
        [Rule("/api/comeback/gift")]
        private bool ComebackGift(Dictionary<string, string> param, JsonData result)
        {
            ComebackInfo();
            JsonData gift = State["comebackGift"];
            int step = (int)gift["step"];
            if (!(bool)gift["spinActive"] || !param.ContainsKey("step") || param["step"] != step.ToString() || step > Data["comebackGifts"].Count)
            {
                throw new Refusal(922, "no gift waits");
            }
            JsonData goods = Data["comebackGifts"][step - 1];
            Give(goods);
            gift["step"] = step + 1;
            gift["currentUseHeart"] = (int)gift["currentUseHeart"] - (int)gift["totalHeart"];
            result["userComebackInfo"] = ComebackInfo();
            result["purchaseResults"] = JsonMapper.ToObject("[" + goods.ToJson() + "]");
            result["products"] = Copy(Data["calls"]["/api/shop/petspin"]["reply"]["products"]);
            return true;
        }

        /// <summary>
        /// A friend away for long (the state's comebackFriends) that the player hasn't asked back yet (comebackRequests):
        /// the World offers to ask it back, for data "comebackRequestReward".
        /// </summary>
        [Rule("/api/world")]
        private bool ComebackRequestOffer(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("comebackFriends"))
            {
                return false;
            }
            foreach (JsonData mid in State["comebackFriends"])
            {
                JsonData friend = Friend((string)mid);
                if (friend != null && !Holds(Mids("comebackRequests"), (string)mid))
                {
                    JsonData request = new JsonData();
                    request["friendProfile"] = Profile(friend);
                    request["reward"] = Copy(Data["comebackRequestReward"]);
                    result["comebackRequest"] = request;
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// The player asked a friend of comebackFriends back (friendMid): once a friend, kept in comebackRequests;
        /// the player gets data "comebackRequestReward".
        /// </summary>
        [Rule("/api/comeback/request")]
        private bool ComebackRequest(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("friendMid") ? param["friendMid"] : string.Empty;
            if (!State.ContainsKey("comebackFriends") || !Holds(State["comebackFriends"], mid))
            {
                throw new Refusal(923, "no such friend away");
            }
            if (Holds(Mids("comebackRequests"), mid))
            {
                throw new Refusal(919, "this friend was asked back already");
            }
            Mids("comebackRequests").Add(mid);
            JsonData reward = Data["comebackRequestReward"];
            Give(reward);
            return true;
        }

        /// <summary>
        /// While the bonus pack event runs (data "bonusPack" with remainSeconds): whether a reward waits for the
        /// player, who bought the pack (bonusPackBought), at a stage cleared and not yet accepted.
        /// </summary>
        [Rule("/api/world")]
        private bool BonusPackDisplay(Dictionary<string, string> param, JsonData result)
        {
            if ((int)Data["bonusPack"]["remainSeconds"] <= 0)
            {
                return false;
            }
            bool waits = false;
            foreach (JsonData detail in BonusPackDetails())
            {
                waits |= BonusPackWaits(detail);
            }
            result["levelItemDisplay"] = new JsonData();
            result["levelItemDisplay"]["newReward"] = waits;
            return false;
        }

        /// <summary>
        /// The bonus pack: its stages' rewards, those the player accepted marked received, and its product while
        /// the player hasn't bought it (the store pays nothing here: a test may set bonusPackBought).
        /// </summary>
        [Rule("/api/bonuspack")]
        private bool BonusPack(Dictionary<string, string> param, JsonData result)
        {
            result["levelItemEvent"] = new JsonData();
            result["levelItemEvent"]["allowStage"] = Data["bonusPack"]["allowStage"];
            result["levelItemEvent"]["levelItemDetails"] = BonusPackDetails();
            result["products"] = JsonMapper.ToObject(BonusPackBought() ? "[]" : "[" + Data["bonusPack"]["product"].ToJson() + "]");
            return false;
        }

        /// <summary>
        /// A bought bonus pack's reward of a cleared stage (stageNum), given once: its goods and sub goods, kept in
        /// bonusPackAccepted.
        /// </summary>
        [Rule("/api/bonuspack/accept")]
        private bool BonusPackAccept(Dictionary<string, string> param, JsonData result)
        {
            JsonData detail = CollectionElement(BonusPackDetails(), "stage", param.ContainsKey("stageNum") ? param["stageNum"] : string.Empty);
            if (detail == null || !BonusPackWaits(detail))
            {
                throw new Refusal(922, "no reward waits");
            }
            Mids("bonusPackAccepted").Add((int)detail["stage"]);
            JsonData goodsList = new JsonData();
            goodsList.SetJsonType(JsonType.Array);
            foreach (string[] goods in new[] { new[] { "rewardGoodsType", "rewardAmount" }, new[] { "rewardSubGoodsType", "rewardSubAmount" } })
            {
                if ((int)detail[goods[0]] != 0)
                {
                    Change(detail[goods[0]].ToString(), (int)detail[goods[1]]);
                    goodsList.Add(JsonMapper.ToObject("{\"goodsType\":" + detail[goods[0]].ToJson() + ",\"amount\":" + detail[goods[1]].ToJson() + "}"));
                }
            }
            result["rewardResult"] = new JsonData();
            result["rewardResult"]["goodsList"] = goodsList;
            return true;
        }

        private bool BonusPackBought()
        {
            return State.ContainsKey("bonusPackBought") && (bool)State["bonusPackBought"];
        }

        /// <summary>
        /// Whether the reward of a bonus pack's stage waits: the pack bought, the stage cleared, not yet accepted.
        /// </summary>
        private bool BonusPackWaits(JsonData detail)
        {
            return BonusPackBought() && !(bool)detail["receive"] && (int)detail["stage"] <= (int)State["user"]["maxClearedStage"];
        }

        /// <summary>
        /// The bonus pack's stages (data), each marked received where the player accepted it.
        /// </summary>
        private JsonData BonusPackDetails()
        {
            JsonData details = Copy(Data["bonusPack"]["levelItemDetails"]);
            foreach (JsonData detail in details)
            {
                bool received = false;
                foreach (JsonData stage in Mids("bonusPackAccepted"))
                {
                    received |= (int)stage == (int)detail["stage"];
                }
                detail["receive"] = received;
            }
            return details;
        }

        /// <summary>
        /// The master's cheering gifts the player keeps (masterHeartGift: a heart, masterHeartPassGift: a heart
        /// free pass, hurdleItemProduct: a one-time offer): each is answered by the next world call once, the
        /// gift given.
        /// </summary>
        [Rule("/api/world")]
        private bool CheeringGift(Dictionary<string, string> param, JsonData result)
        {
            bool changed = false;
            foreach (string[] gift in new[] { new[] { "masterHeartGift", "10" }, new[] { "masterHeartPassGift", "11" } })
            {
                if (State.ContainsKey(gift[0]) && (bool)State[gift[0]])
                {
                    State[gift[0]] = false;
                    Change(gift[1], 1);
                    result[gift[0]] = true;
                    changed = true;
                }
            }
            if (State.ContainsKey("hurdleItemProduct") && State["hurdleItemProduct"] != null)
            {
                result["hurdleItemProduct"] = State["hurdleItemProduct"];
                State["hurdleItemProduct"] = null;
                changed = true;
            }
            return changed;
        }
    }
}
