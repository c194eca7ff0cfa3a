// Stand-in for the game's API server: the rules of the shop area's calls (missions, lucky draws, attendance).
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        /// <summary>
        /// The daily and weekly missions the player holds, with their progress; a tab is marked new
        /// while a reward of its list waits.
        /// </summary>
        [Rule("/api/mission/daily")]
        private bool Missions(Dictionary<string, string> param, JsonData result)
        {
            result["dailyMissions"] = State["dailyMissions"];
            result["weeklyMissions"] = State["weeklyMissions"];
            result["hasNewDailyMissionReward"] = RewardWaits(State["dailyMissions"]);
            result["hasNewWeeklyMissionReward"] = RewardWaits(State["weeklyMissions"]);
            return false;
        }

        /// <summary>
        /// Gives the reward of the daily mission of dailyMissionType; each regular mission received counts
        /// towards the all-clear mission (type 1), whose reward then waits once all are received.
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
            CountTowardsAllClear(State["dailyMissions"], "dailyMissionType", 1, mission);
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
            Change(mission["rewardGoods"]["goodsType"].ToString(), (int)mission["rewardGoods"]["amount"]);
            CountTowardsAllClear(State["weeklyMissions"], "weeklyMissionType", 0, mission);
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

        private static void CountTowardsAllClear(JsonData missions, string key, int allClearType, JsonData received)
        {
            if ((int)received[key] == allClearType)
            {
                return;
            }
            for (int i = 0; i < missions.Count; i++)
            {
                JsonData allClear = missions[i];
                if ((int)allClear[key] == allClearType && (int)allClear["progress"] < (int)allClear["maxProgress"])
                {
                    allClear["progress"] = (int)allClear["progress"] + 1;
                    allClear["rewardExists"] = (int)allClear["progress"] >= (int)allClear["maxProgress"];
                }
            }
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
                    Change(goods["goodsType"].ToString(), (int)goods["amount"]);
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
            Change(todays["goodsType"].ToString(), (int)todays["amount"]);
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
            Change(prize["goodsType"].ToString(), (int)prize["amount"]);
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
        /// A lucky bag of the special shop bought with diamonds (too few are refused): it gives the bag's
        /// rewards (player.luckyBagMap) and one of its bonus rewards, drawn; the purchase is counted.
        /// </summary>
        [Rule("/api/luckybag/buy")]
        private bool LuckyBagBuy(Dictionary<string, string> param, JsonData result)
        {
            JsonData sale = null;
            foreach (JsonData limitedSale in State["specialShop"])
            {
                if ((string)limitedSale["product"]["productId"] == param["productId"])
                {
                    sale = limitedSale;
                }
            }
            if (sale == null || !State["luckyBagMap"].ContainsKey(param["productId"]))
            {
                throw new Refusal(922, "no such lucky bag");
            }
            int price = (int)Number(sale["product"]["salePrice"]);
            if (Balance("2") < price)
            {
                throw new Refusal(909, "too few diamonds");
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
            foreach (JsonData goods in given)
            {
                Change(goods["goodsType"].ToString(), (int)goods["amount"]);
            }
            sale["userBoughtCount"] = (int)sale["userBoughtCount"] + 1;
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
            int rank = 1;
            foreach (JsonData other in Data["missionRankingBoard"])
            {
                if ((int)other > point)
                {
                    rank++;
                }
            }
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
            Change(prize["goodsType"].ToString(), (int)prize["amount"]);
            result["purchaseResults"] = JsonMapper.ToObject("[" + prize.ToJson() + "]");
            return true;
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
                    foreach (JsonData goods in day["rewards"])
                    {
                        Change(goods["goodsType"].ToString(), (int)goods["amount"]);
                    }
                }
            }
            result["userComebackInfo"] = Data["comeback"];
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
    }
}
