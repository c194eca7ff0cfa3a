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
    }
}
