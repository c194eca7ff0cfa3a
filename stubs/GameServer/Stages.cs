// Stand-in for the game server's stage rules: a saved result's score, grade, clear coins and boss reward; the ready screen's items; the time extensions' price; the normal episode's progress; the gate keys and the gate's opening.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        // What a removed pair, a five-combo and a second left on the clock add to the score.
        private const int ScorePerPair = 100;
        private const int ScorePerFiveCombo = 500;
        private const int ScorePerSecond = 10;
        // The coins a clear earns for each grade it reaches.
        private const int CoinPerGrade = 10;

        /// <summary>
        /// The result of a played stage: the score from the pairs removed, the five-combos and the
        /// seconds left; the grade (cleared only) counts the stage's time grades that the seconds left
        /// still reach, one at least; the clear coins follow the grade and go to the user's coins.
        /// The next stage opens on the first clear of the user's active stage; a boss stage's first
        /// clear adds its reward's coins. The "clear" step then counts the stage with this grade.
        /// </summary>
        [Rule("/api/game/save")]
        private bool SaveGame(Dictionary<string, string> param, JsonData result)
        {
            bool cleared = param.ContainsKey("cleared") && param["cleared"].ToLower() == "true";
            int stage = int.Parse(param["stageNum"]);
            int remain = cleared && param.ContainsKey("remainSeconds") ? (int)double.Parse(param["remainSeconds"], System.Globalization.CultureInfo.InvariantCulture) : 0;
            int grade = 0;
            if (cleared && Data["stages"].ContainsKey(stage.ToString()))
            {
                JsonData timeGrade = Data["stages"][stage.ToString()]["playMap"]["timeGrade"];
                for (int i = 0; i < timeGrade.Count; i++)
                {
                    if (remain >= (int)Number(timeGrade[i]))
                    {
                        grade++;
                    }
                }
            }
            if (cleared)
            {
                grade = Math.Max(1, grade);
            }
            JsonData user = State["user"];
            JsonData gameResult = result["gameResult"];
            gameResult["score"] = IntParam(param, "clearedBlockPairCount") * ScorePerPair + IntParam(param, "fiveComboCount") * ScorePerFiveCombo + remain * ScorePerSecond;
            gameResult["clearGrade"] = grade;
            gameResult["clearCoin"] = grade * CoinPerGrade;
            gameResult["nextStageOpen"] = cleared && stage >= (int)Number(user["activeStage"]);
            Change("1", grade * CoinPerGrade);
            JsonData playMap = Data["stages"].ContainsKey(stage.ToString()) ? Data["stages"][stage.ToString()]["playMap"] : null;
            if (cleared && playMap != null && playMap.ContainsKey("bossStage") && (bool)playMap["bossStage"])
            {
                // A boss stage's clear: its reward (coins) on the first clear, and the chest shows it.
                bool first = stage > (int)Number(user["maxClearedStage"]);
                int amount = first ? (int)Number(playMap["bossStageInfo"]["rewardAmount"]) : 0;
                JsonData reward = new JsonData();
                reward["reward"] = first ? 1 : 0;
                reward["rewardAmount"] = amount;
                reward["reward2"] = 0;
                reward["eventReward"] = 0;
                gameResult["bossStageReward"] = reward;
                gameResult["bossFirstClear"] = first;
                Change("1", amount);
            }
            // The stages of the worlds beside the map count in their own state (Worlds.cs).
            SaveWorldStage(stage, grade, param, result);
            return grade > 0;
        }

        /// <summary>
        /// The stage's board (the "stage" step) with the products of the items the ready screen offers,
        /// the user's catalogue.
        /// </summary>
        [Rule("/api/stage")]
        private bool Stage(Dictionary<string, string> param, JsonData result)
        {
            result["productsMap"] = State["productsMap"];
            return false;
        }

        /// <summary>
        /// A game starts with the items equipped on the ready screen: each takes one of the user's
        /// (one equipped without any owned comes with a free event or pass).
        /// </summary>
        [Rule("/api/game/start")]
        private bool StartGame(Dictionary<string, string> param, JsonData result)
        {
            JsonData user = State["user"];
            bool changed = false;
            foreach (string item in new[] { "easyItem", "plus3SecItem", "autoHintItem" })
            {
                if (!param.ContainsKey(item) || param[item] != "true" || !user.ContainsKey(item) || (int)Number(user[item]) <= 0)
                {
                    continue;
                }
                user[item] = (int)Number(user[item]) - 1;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Ten more seconds: a 10-second coupon of the user's if any, else the product's price in diamonds.
        /// </summary>
        [Rule("/api/game/extend/time10")]
        private bool ExtendTime10(Dictionary<string, string> param, JsonData result)
        {
            return ExtendTime("time10", "timeExtend10Coupon");
        }

        /// <summary>
        /// Twenty more seconds: a 20-second coupon of the user's if any, else the product's price in diamonds.
        /// </summary>
        [Rule("/api/game/extend/time20")]
        private bool ExtendTime20(Dictionary<string, string> param, JsonData result)
        {
            return ExtendTime("time20", "timeExtend20Coupon");
        }

        /// <summary>
        /// Takes a coupon, or the price of the time extension product (by its id) that the game start
        /// offered; too few diamonds are refused (LACK_OF_DIAMOND).
        /// </summary>
        private bool ExtendTime(string productId, string coupon)
        {
            JsonData user = State["user"];
            if (user.ContainsKey(coupon) && (int)Number(user[coupon]) > 0)
            {
                user[coupon] = (int)Number(user[coupon]) - 1;
                return true;
            }
            JsonData products = Data["calls"]["/api/game/start"]["reply"]["timeExtendProducts"];
            for (int i = 0; i < products.Count; i++)
            {
                if ((string)products[i]["productId"] != productId)
                {
                    continue;
                }
                int price = (int)Number(products[i]["salePrice"]);
                if ((int)Number(user["totalDiamond"]) < price)
                {
                    throw new Refusal(909, "lack of diamond");
                }
                Change((string)Data["prices"][products[i]["purchaseMethod"].ToString()], -price);
                return true;
            }
            throw new Refusal(922, "no such product");
        }

        /// <summary>
        /// The normal episode that the World names, complete once the user has cleared its last stage;
        /// the stage of it the user plays next is the active stage while that lies in the episode.
        /// </summary>
        [Rule("/api/episode/normal")]
        private bool EpisodeNormal(Dictionary<string, string> param, JsonData result)
        {
            JsonData episode = Data["calls"]["/api/world"]["reply"]["normalEpisode"];
            JsonData user = State["user"];
            int active = (int)Number(user["activeStage"]);
            result["normalEpisode"] = episode;
            result["isEpisodeComplete"] = (int)Number(user["maxClearedStage"]) >= (int)Number(episode["endStageNum"]);
            result["nextNormalEpisodeStage"] = active >= (int)Number(episode["startStageNum"]) && active <= (int)Number(episode["endStageNum"]) ? active : 0;
            return false;
        }

        /// <summary>
        /// The World's episode progress, as the episode's call answers it.
        /// </summary>
        [Rule("/api/world")]
        private bool WorldEpisode(Dictionary<string, string> param, JsonData result)
        {
            JsonData episode = new JsonData();
            EpisodeNormal(param, episode);
            result["isEpisodeComplete"] = episode["isEpisodeComplete"];
            return false;
        }

        /// <summary>
        /// The keys friends sent for the gate of the user's active world, and the product that opens it.
        /// </summary>
        [Rule("/api/gate/keys")]
        private bool GateKeys(Dictionary<string, string> param, JsonData result)
        {
            result["gateKeys"] = KeysOfWorld((int)Number(State["user"]["activeWorld"]));
            result["product"] = Data["gates"][State["user"]["activeWorld"].ToString()]["product"];
            return false;
        }

        /// <summary>
        /// Opens the gate of the user's active world: with three of its
        /// keys (taken), a world open coupon, the product's price, or free from the gate tutorial (NONE).
        /// The user goes on to the next world and its first stage.
        /// </summary>
        [Rule("/api/gate/open")]
        private bool GateOpen(Dictionary<string, string> param, JsonData result)
        {
            JsonData user = State["user"];
            int world = (int)Number(user["activeWorld"]);
            JsonData keys = KeysOfWorld(world);
            string type = param.ContainsKey("gateOpenType") ? param["gateOpenType"] : "NONE";
            if (type == "KEY")
            {
                if (keys.Count < 3)
                {
                    throw new Refusal(911, "lack of keys");
                }
                JsonData kept = new JsonData();
                kept.SetJsonType(JsonType.Array);
                int taken = 0;
                foreach (JsonData key in State["gateKeys"])
                {
                    if (taken < 3 && (int)Number(key["worldNum"]) == world)
                    {
                        taken++;
                    }
                    else
                    {
                        kept.Add(key);
                    }
                }
                State["gateKeys"] = kept;
            }
            else if (type == "COUPON")
            {
                if ((int)Number(user["worldOpenCoupon"]) <= 0)
                {
                    throw new Refusal(907, "lack of coupon");
                }
                user["worldOpenCoupon"] = (int)Number(user["worldOpenCoupon"]) - 1;
            }
            else if (type == "PRODUCT")
            {
                JsonData product = Data["gates"][world.ToString()]["product"];
                int price = (int)Number(product["salePrice"]);
                if ((int)Number(user["totalDiamond"]) < price)
                {
                    throw new Refusal(909, "lack of diamond");
                }
                Change((string)Data["prices"][product["purchaseMethod"].ToString()], -price);
            }
            user["activeWorld"] = world + 1;
            user["activeStage"] = Math.Max((int)Number(user["activeStage"]), (int)Number(user["maxClearedStage"]) + 1);
            return true;
        }

        private JsonData KeysOfWorld(int world)
        {
            JsonData keys = new JsonData();
            keys.SetJsonType(JsonType.Array);
            if (State.ContainsKey("gateKeys"))
            {
                foreach (JsonData key in State["gateKeys"])
                {
                    if ((int)Number(key["worldNum"]) == world)
                    {
                        keys.Add(key);
                    }
                }
            }
            return keys;
        }

        private static int IntParam(Dictionary<string, string> param, string name)
        {
            int value;
            return param.ContainsKey(name) && int.TryParse(param[name], out value) ? value : 0;
        }

        /// <summary>
        /// The master's gifts and the arrival rewards still ahead of the user (data: masterGifts and
        /// stageArriveRewards, goods by stage), in stage order, where the map shows them.
        /// </summary>
        [Rule("/api/world")]
        private bool WorldStageGifts(Dictionary<string, string> param, JsonData result)
        {
            int active = (int)Number(State["user"]["activeStage"]);
            foreach (string table in new[] { "masterGifts", "stageArriveRewards" })
            {
                List<int> ahead = new List<int>();
                foreach (string stage in Data[table].Keys)
                {
                    if (int.Parse(stage) > active)
                    {
                        ahead.Add(int.Parse(stage));
                    }
                }
                ahead.Sort();
                JsonData list = new JsonData();
                list.SetJsonType(JsonType.Array);
                foreach (int stage in ahead)
                {
                    list.Add(table == "masterGifts" ? new JsonData(stage) : StageGift(table, stage));
                }
                result[table == "masterGifts" ? "masterLocations" : table] = list;
            }
            return false;
        }

        /// <summary>
        /// The first clear of the user's active stage takes the bear to the next stage: a master's gift
        /// or an arrival reward there is given to the user's goods (once, as that stage opens once) and
        /// the result names it.
        /// </summary>
        [Rule("/api/game/save")]
        private bool SaveStageGifts(Dictionary<string, string> param, JsonData result)
        {
            int stage = int.Parse(param["stageNum"]);
            // The stages of the worlds beside the map (10001 on) walk no bear to these.
            if (!param.ContainsKey("cleared") || param["cleared"].ToLower() != "true" || stage < (int)Number(State["user"]["activeStage"]) || stage > 10000)
            {
                return false;
            }
            bool given = false;
            foreach (string table in new[] { "masterGifts", "stageArriveRewards" })
            {
                if (!Data[table].ContainsKey((stage + 1).ToString()))
                {
                    continue;
                }
                JsonData gift = StageGift(table, stage + 1);
                Change(gift["goodsType"].ToString(), (int)Number(gift["amount"]));
                result["gameResult"][table == "masterGifts" ? "masterGift" : "stageArriveReward"] = gift;
                given = true;
            }
            return given;
        }

        // The goods of a stage's gift; an arrival reward names its stage.
        private JsonData StageGift(string table, int stage)
        {
            JsonData gift = Copy(Data[table][stage.ToString()]);
            if (table == "stageArriveRewards")
            {
                gift["stageNum"] = stage;
            }
            return gift;
        }
    }
}
