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
        /// shows; player.attendanceTaken tells that the day's were given.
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
            return true;
        }
    }
}
