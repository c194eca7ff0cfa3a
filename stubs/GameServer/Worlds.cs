// Stand-in for the game server's rules of the worlds beside the map: the quest world's progress and rewards, the grand
// prix's race against its racers and its rankings, the magic tower's floors and rewards.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        // The stage numbers of the quest world's stages follow this one (stage 1 is 10001), up to the bonus stages'.
        private const int QuestStageBase = 10000;
        private const int QuestStageEnd = 30000;
        // The stage numbers of the grand prix's stages follow this one (stage 1 is 50001).
        private const int GrandPrixStageBase = 50000;
        private const int GrandPrixStages = 8;
        // The stage numbers of the magic tower's floors follow this one (floor 1 is 60001).
        private const int MagicTowerStageBase = 60000;
        // The floors of one area of the tower, whose last floor's clear earns the area's rewards.
        private const int MagicTowerFloorsPerArea = 3;

        /// <summary>
        /// The quest world from the player's state: available while its time lasts, the grades of the stages
        /// cleared, the stages' clear rewards; its boss stages (none); the World's events for the menu's side buttons.
        /// </summary>
        [Rule("/api/questworld")]
        private bool QuestWorld(Dictionary<string, string> param, JsonData result)
        {
            JsonData quest = Copy(State["questWorld"]);
            quest["available"] = (int)Number(quest["remainSeconds"]) > 0;
            result["questWorld"] = quest;
            result["bossStages"] = new JsonData();
            result["bossStages"].SetJsonType(JsonType.Object);
            WorldEvents(result);
            return false;
        }

        /// <summary>
        /// The events the World's reply carries (the menu's side buttons read them on every map).
        /// </summary>
        private void WorldEvents(JsonData result)
        {
            JsonData events = Data["calls"]["/api/world"]["reply"];
            foreach (string name in events.Keys)
            {
                if (!result.ContainsKey(name))
                {
                    result[name] = Copy(events[name]);
                }
            }
        }

        /// <summary>
        /// The grand prix: the event the World names, the player's clear records (stage, rank, time) with their
        /// total, the World's events for the menu's side buttons.
        /// </summary>
        [Rule("/api/grandprix")]
        private bool GrandPrix(Dictionary<string, string> param, JsonData result)
        {
            result["grandPrix"] = Copy(Data["calls"]["/api/world"]["reply"]["grandPrix"]);
            result["userGrandPrix"] = UserGrandPrix();
            result["existNewGrandPrixMission"] = false;
            WorldEvents(result);
            return false;
        }

        /// <summary>
        /// The player's grand prix from the state: the clear records, their total time and its world rank.
        /// </summary>
        private JsonData UserGrandPrix()
        {
            JsonData user = new JsonData();
            JsonData records = Copy(State["grandPrix"]["clearRecords"]);
            double total = 0;
            foreach (JsonData record in records)
            {
                total += Number(record["clearSeconds"]);
            }
            JsonData mine = GrandPrixRankings(0, false)["grandPrixMyRanking"];
            user["clearRecords"] = records;
            user["totalClearSeconds"] = total;
            user["totalClearRecord"] = RecordString(total);
            user["ranking"] = mine == null ? 0 : (int)mine["rank"];
            return user;
        }

        /// <summary>
        /// A race of the grand prix: the player's time (the stage's grand prix time less the seconds left) against the three
        /// racers', and the first clear of a stage, or a faster one, kept in the clear records, which opens the
        /// stage after it; the total and its world rank follow.
        /// </summary>
        private void SaveGrandPrixStage(int stage, Dictionary<string, string> param, JsonData gameResult)
        {
            JsonData playMap = Data["stages"][stage.ToString()]["playMap"];
            bool cleared = Cleared(param);
            double mine = cleared ? Math.Round((int)Number(playMap["grandPrixTime"]) - RemainSeconds(param), 2) : 0;
            int myRank;
            gameResult["grandPrixSingleRankings"] = Race(stage, mine, out myRank);
            gameResult["grandPrixMySingleRanking"] = myRank;

            JsonData records = State["grandPrix"]["clearRecords"];
            int num = stage - GrandPrixStageBase;
            bool firstClear = cleared && num == records.Count + 1;
            bool faster = cleared && num <= records.Count && mine < Number(records[num - 1]["clearSeconds"]);
            if (firstClear)
            {
                records.Add(new JsonData());
            }
            if (firstClear || faster)
            {
                records[num - 1]["stageNum"] = num;
                records[num - 1]["rank"] = myRank;
                records[num - 1]["clearSeconds"] = mine;
            }
            JsonData user = UserGrandPrix();
            double total = Number(user["totalClearSeconds"]);
            gameResult["newScore"] = firstClear || faster;
            gameResult["grandPrixFirstCleared"] = firstClear;
            gameResult["nextStageOpen"] = firstClear && num < GrandPrixStages;
            gameResult["grandPrixMyTotalScore"] = total;
            gameResult["grandPrixMyTotalScoreString"] = RecordString(total);
            gameResult["grandPrixMyRanking"] = GrandPrixRankings(0, false)["grandPrixMyRanking"];
        }

        /// <summary>
        /// A stage's race: the player's time (0: retired, last) and the three racers', who finish in the stage's
        /// time less each of its time grades, ranked by time.
        /// </summary>
        private JsonData Race(int stage, double mine, out int myRank)
        {
            JsonData playMap = Data["stages"][stage.ToString()]["playMap"];
            List<JsonData> racers = new List<JsonData>();
            racers.Add(Racer(0, mine));
            JsonData timeGrade = playMap["timeGrade"];
            for (int i = 0; i < timeGrade.Count; i++)
            {
                racers.Add(Racer(i + 1, (int)Number(playMap["time"]) - (int)Number(timeGrade[i])));
            }
            racers.Sort((a, b) => RaceTime(a).CompareTo(RaceTime(b)));
            JsonData rankings = new JsonData();
            rankings.SetJsonType(JsonType.Array);
            myRank = 0;
            for (int i = 0; i < racers.Count; i++)
            {
                racers[i]["rank"] = i + 1;
                rankings.Add(racers[i]);
                if ((int)racers[i]["racerType"] == 0)
                {
                    myRank = i + 1;
                }
            }
            return rankings;
        }

        /// <summary>
        /// A racer of a race (0: the player, 1 to 3: the racers A to C) with its time; a time of 0 is retired.
        /// </summary>
        private static JsonData Racer(int racerType, double seconds)
        {
            JsonData racer = new JsonData();
            racer["racerType"] = racerType;
            racer["record"] = seconds;
            racer["recordString"] = seconds > 0 ? RecordString(seconds) : "Retire";
            return racer;
        }

        private static double RaceTime(JsonData racer)
        {
            double seconds = Number(racer["record"]);
            return seconds > 0 ? seconds : double.MaxValue;
        }

        /// <summary>
        /// The single ranking of the grand prix (all its stages the player cleared): the racers' times summed
        /// over those stages against the player's total.
        /// </summary>
        [Rule("/api/grandprix/ranking/single")]
        private bool GrandPrixRankingSingle(Dictionary<string, string> param, JsonData result)
        {
            JsonData records = State["grandPrix"]["clearRecords"];
            double[] totals = new double[4];
            for (int i = 0; i < records.Count; i++)
            {
                int rank;
                foreach (JsonData racer in Race(GrandPrixStageBase + i + 1, Number(records[i]["clearSeconds"]), out rank))
                {
                    totals[(int)racer["racerType"]] += Number(racer["record"]);
                }
            }
            List<JsonData> racers = new List<JsonData>();
            for (int i = 0; i < totals.Length; i++)
            {
                racers.Add(Racer(i, totals[i]));
            }
            racers.Sort((a, b) => RaceTime(a).CompareTo(RaceTime(b)));
            JsonData rankings = new JsonData();
            rankings.SetJsonType(JsonType.Array);
            for (int i = 0; i < racers.Count; i++)
            {
                racers[i]["rank"] = i + 1;
                rankings.Add(racers[i]);
            }
            result["grandPrixSingleRankings"] = rankings;
            return false;
        }

        /// <summary>
        /// A stage's single ranking: its race with the player's kept time.
        /// </summary>
        [Rule("/api/grandprix/stage/ranking/single")]
        private bool GrandPrixStageRankingSingle(Dictionary<string, string> param, JsonData result)
        {
            int stage = int.Parse(param["stageNum"]);
            JsonData records = State["grandPrix"]["clearRecords"];
            int num = stage - GrandPrixStageBase;
            int rank;
            result["grandPrixSingleRankings"] = Race(stage, num <= records.Count ? Number(records[num - 1]["clearSeconds"]) : 0, out rank);
            return false;
        }

        [Rule("/api/grandprix/ranking/world")]
        private bool GrandPrixRankingWorld(Dictionary<string, string> param, JsonData result)
        {
            Merge(result, GrandPrixRankings(0, false));
            return false;
        }

        [Rule("/api/grandprix/ranking/friends")]
        private bool GrandPrixRankingFriends(Dictionary<string, string> param, JsonData result)
        {
            Merge(result, GrandPrixRankings(0, true));
            return false;
        }

        [Rule("/api/grandprix/stage/ranking/world")]
        private bool GrandPrixStageRankingWorld(Dictionary<string, string> param, JsonData result)
        {
            Merge(result, GrandPrixRankings(int.Parse(param["stageNum"]) - GrandPrixStageBase, false));
            return false;
        }

        [Rule("/api/grandprix/stage/ranking/friends")]
        private bool GrandPrixStageRankingFriends(Dictionary<string, string> param, JsonData result)
        {
            Merge(result, GrandPrixRankings(int.Parse(param["stageNum"]) - GrandPrixStageBase, true));
            return false;
        }

        /// <summary>
        /// The world (or friends) ranking of a stage (0: the whole grand prix): the other players' times the data
        /// holds (their friends among them) and the player's kept ones; more stages cleared first, then the shorter
        /// total. grandPrixMyRanking is the player's entry, none before a first clear.
        /// </summary>
        private JsonData GrandPrixRankings(int num, bool friends)
        {
            List<JsonData> entries = new List<JsonData>();
            foreach (JsonData racer in Data["grandPrix"]["racers"])
            {
                if (!friends || (bool)racer["friend"])
                {
                    entries.Add(RankingEntry(racer["lineFriend"], racer["clearSeconds"], num, false));
                }
            }
            JsonData user = State["user"];
            JsonData me = new JsonData();
            me["mid"] = user["mid"];
            me["displayName"] = user["displayName"];
            me["pictureUrl"] = user["pictureUrl"];
            JsonData seconds = new JsonData();
            seconds.SetJsonType(JsonType.Array);
            foreach (JsonData record in State["grandPrix"]["clearRecords"])
            {
                seconds.Add(record["clearSeconds"]);
            }
            JsonData mine = RankingEntry(me, seconds, num, true);
            if (mine != null)
            {
                entries.Add(mine);
            }
            entries.RemoveAll(entry => entry == null);
            entries.Sort(GrandPrixOrder);
            JsonData rankings = new JsonData();
            rankings.SetJsonType(JsonType.Array);
            for (int i = 0; i < entries.Count; i++)
            {
                entries[i]["rank"] = i + 1;
                ((System.Collections.IDictionary)entries[i]).Remove("stages");
                rankings.Add(entries[i]);
            }
            JsonData result = new JsonData();
            result["grandPrixRankings"] = rankings;
            result["grandPrixMyRanking"] = mine;
            return result;
        }

        /// <summary>
        /// A ranking's entry from a player's clear times: of one stage, or the total of all (with how many); none
        /// where the player has not cleared it.
        /// </summary>
        private static JsonData RankingEntry(JsonData lineFriend, JsonData clearSeconds, int num, bool mine)
        {
            if (clearSeconds.Count == 0 || num > clearSeconds.Count)
            {
                return null;
            }
            double seconds = 0;
            for (int i = 0; i < clearSeconds.Count; i++)
            {
                if (num == 0 || num == i + 1)
                {
                    seconds += Number(clearSeconds[i]);
                }
            }
            JsonData entry = new JsonData();
            entry["stages"] = num == 0 ? clearSeconds.Count : 1;
            entry["record"] = seconds;
            entry["recordString"] = RecordString(seconds);
            entry["mine"] = mine;
            entry["lineFriend"] = Copy(lineFriend);
            return entry;
        }

        /// <summary>
        /// The grand prix's order of two ranking entries: more stages cleared first, then the shorter total.
        /// </summary>
        private static int GrandPrixOrder(JsonData a, JsonData b)
        {
            return (int)b["stages"] != (int)a["stages"] ? ((int)b["stages"]).CompareTo((int)a["stages"]) : Number(a["record"]).CompareTo(Number(b["record"]));
        }

        /// <summary>
        /// A time as the grand prix shows it: minutes, seconds and hundredths.
        /// </summary>
        private static string RecordString(double seconds)
        {
            int hundredths = (int)Math.Round(seconds * 100);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
        }

        /// <summary>
        /// The magic tower from the player's state: its floors, the grades of the floors cleared, the areas'
        /// rewards, whether this is the first visit (only the first answer says so) and the time left; it is
        /// all cleared when every floor is.
        /// </summary>
        [Rule("/api/magictower")]
        private bool MagicTower(Dictionary<string, string> param, JsonData result)
        {
            JsonData tower = State["magicTower"];
            result["magicTower"] = Copy(tower);
            result["magicTowerAllClear"] = tower["clearGrades"].Count >= (int)Number(tower["stageCount"]);
            if (!(bool)tower["firstVisit"])
            {
                return false;
            }
            tower["firstVisit"] = false;
            return true;
        }

        /// <summary>
        /// The stage info of a stage shows the grade kept for it: a map stage's kept grade (clearGrades), the quest
        /// world's and the magic tower's kept grades, the grand prix's from its kept clear time (the seconds it left of
        /// the stage's grand prix time) with the player's entry of the stage's ranking; 0 for a stage not cleared.
        /// </summary>
        [Rule("/api/stage")]
        private bool WorldStageGrade(Dictionary<string, string> param, JsonData result)
        {
            int stage = param.ContainsKey("stageNum") ? int.Parse(param["stageNum"]) : 0;
            bool map = stage > 0 && stage <= QuestStageBase;
            bool quest = stage > QuestStageBase && stage < QuestStageEnd;
            bool grandPrix = stage > GrandPrixStageBase && stage <= GrandPrixStageBase + GrandPrixStages;
            if (!result.ContainsKey("stageStatus") || !map && !quest && !grandPrix && stage <= MagicTowerStageBase)
            {
                return false;
            }
            JsonData kept = map ? Member(State, "clearGrades", JsonType.Array) : quest ? State["questWorld"]["clearGrades"] : grandPrix ? State["grandPrix"]["clearRecords"] : State["magicTower"]["clearGrades"];
            int num = stage - (map ? 0 : quest ? QuestStageBase : grandPrix ? GrandPrixStageBase : MagicTowerStageBase);
            if (num > kept.Count)
            {
                return false;
            }
            if (grandPrix)
            {
                result["grandPrixMyRanking"] = GrandPrixRankings(num, false)["grandPrixMyRanking"];
            }
            double grandPrixTime = grandPrix ? Number(Data["stages"][stage.ToString()]["playMap"]["grandPrixTime"]) : 0;
            result["stageStatus"]["clearGrade"] = grandPrix ? Grade(stage, (int)(grandPrixTime - Number(kept[num - 1]["clearSeconds"]))) : (int)Number(kept[num - 1]);
            return false;
        }

        /// <summary>
        /// A saved stage of the worlds beside the map (from Stages' save rule, with the grade it computed).
        /// A magic tower floor cleared for the first time is the next floor: its grade is kept and the floor
        /// after it opens; the clear of an area's last floor earns that area's rewards, the clear of the
        /// tower's last floor its final rewards too, and both reach the user's goods.
        /// </summary>
        private void SaveWorldStage(int stage, int grade, Dictionary<string, string> param, JsonData result)
        {
            if (stage > QuestStageBase && stage < QuestStageEnd)
            {
                SaveQuestStage(stage, grade, result["gameResult"]);
                return;
            }
            if (stage > GrandPrixStageBase && stage <= GrandPrixStageBase + GrandPrixStages)
            {
                SaveGrandPrixStage(stage, param, result["gameResult"]);
                return;
            }
            if (stage <= MagicTowerStageBase)
            {
                return;
            }
            JsonData tower = State["magicTower"];
            JsonData grades = tower["clearGrades"];
            int floor = stage - MagicTowerStageBase;
            bool firstClear = grade > 0 && floor == grades.Count + 1;
            JsonData gameResult = result["gameResult"];
            gameResult["nextStageOpen"] = firstClear && floor < (int)Number(tower["stageCount"]);
            if (grade > 0 && floor <= grades.Count)
            {
                grades[floor - 1] = Math.Max((int)Number(grades[floor - 1]), grade);
            }
            if (!firstClear)
            {
                return;
            }
            grades.Add(grade);
            bool last = floor == (int)Number(tower["stageCount"]);
            if (floor % MagicTowerFloorsPerArea == 0 || last)
            {
                gameResult["magicTowerArenaRewards"] = Rewards(tower["areaRewards"][(floor - 1) / MagicTowerFloorsPerArea]);
            }
            if (last)
            {
                gameResult["magicTowerFinalRewards"] = Rewards(tower["finalRewards"]);
            }
        }

        /// <summary>
        /// A quest world stage cleared for the first time is the next stage: its grade is kept, the stage after
        /// it opens and its clear reward and the arrival reward of the stage it opens (where the quest world
        /// has them) are answered and given; the first
        /// clear of the last stage clears the quest world, whose reward is answered and given.
        /// </summary>
        private void SaveQuestStage(int stage, int grade, JsonData gameResult)
        {
            JsonData quest = State["questWorld"];
            JsonData grades = quest["clearGrades"];
            int num = stage - QuestStageBase;
            bool firstClear = grade > 0 && num == grades.Count + 1;
            bool last = num == (int)Number(quest["stageCount"]);
            gameResult["nextStageOpen"] = firstClear && !last;
            gameResult["questWorldFirstCleared"] = firstClear && last;
            if (grade > 0 && num <= grades.Count)
            {
                grades[num - 1] = Math.Max((int)Number(grades[num - 1]), grade);
            }
            if (!firstClear)
            {
                return;
            }
            grades.Add(grade);
            foreach (JsonData clearReward in quest["clearRewards"])
            {
                if ((int)Number(clearReward["stageNum"]) == stage)
                {
                    gameResult["stageClearRewardResult"] = Copy(clearReward);
                    Give(clearReward["reward"]);
                }
            }
            // The stage it opens may hold an arrival reward, given as the bear arrives.
            foreach (JsonData arriveReward in quest["stageArriveRewards"])
            {
                if ((int)Number(arriveReward["stageNum"]) == stage + 1)
                {
                    gameResult["stageArriveReward"] = Copy(arriveReward);
                    Give(arriveReward);
                }
            }
            if (last)
            {
                JsonData rewardResult = new JsonData();
                rewardResult["rewardType"] = quest["rewardType"];
                rewardResult["reward"] = Copy(quest["reward"]);
                gameResult["questWorldRewardResults"] = new JsonData();
                gameResult["questWorldRewardResults"].Add(rewardResult);
                Give(quest["reward"]);
            }
        }

        /// <summary>
        /// Gives the user a list of rewards (goodsType, amount) and answers a copy of it.
        /// </summary>
        private JsonData Rewards(JsonData rewards)
        {
            GiveAll(rewards);
            return Copy(rewards);
        }

        /// <summary>
        /// Gives the user each reward (goodsType, amount) of a list.
        /// </summary>
        private void GiveAll(JsonData rewards)
        {
            foreach (JsonData reward in rewards)
            {
                Give(reward);
            }
        }

        /// <summary>
        /// Gives the user one reward (goodsType, amount).
        /// </summary>
        private void Give(JsonData reward)
        {
            Change(reward["goodsType"].ToString(), (int)Number(reward["amount"]));
        }

        /// <summary>
        /// Last period's grand prix, once after it ends: the player's state keeps its clear times of that period
        /// (lastGrandPrix) until the World's call gives the reward of its rank among the racers' (more stages
        /// cleared first, then the shorter total; grandPrix.rankRewards), answered as userGrandPrixRankReward with
        /// its total time.
        /// </summary>
        [Rule("/api/world")]
        private bool LastGrandPrix(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("lastGrandPrix") || State["lastGrandPrix"] == null)
            {
                return false;
            }
            JsonData mine = RankingEntry(State["user"], State["lastGrandPrix"], 0, true);
            int rank = 1;
            foreach (JsonData racer in Data["grandPrix"]["racers"])
            {
                JsonData other = RankingEntry(racer["lineFriend"], racer["clearSeconds"], 0, false);
                if (other != null && GrandPrixOrder(other, mine) < 0)
                {
                    rank++;
                }
            }
            JsonData reward = RankReward(Data["grandPrix"]["rankRewards"], rank);
            reward["record"] = mine["record"];
            State["lastGrandPrix"] = null;
            result["userGrandPrixRankReward"] = reward;
            return true;
        }
    }
}
