// Stand-in for the game server's stage rules: a saved result's score, grade, clear coins and boss reward; the ready screen's items; the time extensions' price; the normal and special episodes' progress and rewards; the gate keys and the gate's opening; the alphabet collection event's progress, its letters gained and rewards.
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
        /// clear adds its reward. The "clear" step then counts the stage with this grade.
        /// </summary>
        [Rule("/api/game/save")]
        private bool SaveGame(Dictionary<string, string> param, JsonData result)
        {
            bool cleared = Cleared(param);
            int stage = int.Parse(param["stageNum"]);
            int remain = cleared ? (int)RemainSeconds(param) : 0;
            int grade = cleared ? Grade(stage, remain) : 0;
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
                // A boss stage's clear: its reward (the goods its data names) on the first clear, and the chest shows it.
                bool first = stage > (int)Number(user["maxClearedStage"]);
                int amount = first ? (int)Number(playMap["bossStageInfo"]["rewardAmount"]) : 0;
                JsonData reward = new JsonData();
                reward["reward"] = first ? (int)Number(playMap["bossStageInfo"]["reward"]) : 0;
                reward["rewardAmount"] = amount;
                reward["reward2"] = 0;
                reward["eventReward"] = 0;
                gameResult["bossStageReward"] = reward;
                gameResult["bossFirstClear"] = first;
                Change(playMap["bossStageInfo"]["reward"].ToString(), amount);
            }
            // The stages of the worlds beside the map count in their own state (Worlds.cs).
            SaveWorldStage(stage, grade, param, result);
            return grade > 0;
        }

        /// <summary>
        /// A clear's grade: the stage's time grades that the seconds left still reach, one at least.
        /// </summary>
        private int Grade(int stage, int remain)
        {
            int grade = 0;
            if (Data["stages"].ContainsKey(stage.ToString()))
            {
                foreach (JsonData timeGrade in Data["stages"][stage.ToString()]["playMap"]["timeGrade"])
                {
                    grade += remain >= (int)Number(timeGrade) ? 1 : 0;
                }
            }
            return Math.Max(1, grade);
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
            // The second and third time-overs offer more time on every stage with a time limit.
            JsonData stage = param.ContainsKey("stageNum") && Data["stages"].ContainsKey(param["stageNum"]) ? Data["stages"][param["stageNum"]] : null;
            foreach (string chance in new[] { "secondTimeExtendAvailable", "thirdTimeExtendAvailable" })
            {
                result[chance] = stage != null && (int)Number(stage["playMap"]["time"]) > 0;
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
        /// The second time-over's ten or twenty more seconds: a coupon of the user's if any, else the product's price.
        /// </summary>
        [Rule("/api/game/extend/second10")]
        private bool ExtendSecondTime10(Dictionary<string, string> param, JsonData result)
        {
            return ExtendTime("time2_10", "timeExtend10Coupon");
        }

        [Rule("/api/game/extend/second20")]
        private bool ExtendSecondTime20(Dictionary<string, string> param, JsonData result)
        {
            return ExtendTime("time2_20", "timeExtend20Coupon");
        }

        /// <summary>
        /// The third time-over's fifteen more seconds, for the product's price (no coupon serves it).
        /// </summary>
        [Rule("/api/game/extend/third15")]
        private bool ExtendThirdTime15(Dictionary<string, string> param, JsonData result)
        {
            return ExtendTime("time3_15", null);
        }

        /// <summary>
        /// Takes a coupon, or the price of the time extension product (by its id) that the game start
        /// offered; too few diamonds are refused (LACK_OF_DIAMOND).
        /// </summary>
        private bool ExtendTime(string productId, string coupon)
        {
            JsonData user = State["user"];
            if (coupon != null && user.ContainsKey(coupon) && (int)Number(user[coupon]) > 0)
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

        // The user member that each item code of the used items (GameManager.UseItem's codes) counts in.
        private static readonly Dictionary<string, string> UsedItemMembers = new Dictionary<string, string>
        {
            { "HINT", "hintItem" }, { "SHUFFLE", "shuffleItem" }, { "HAMMER", "hammerItem" },
            { "BLIND", "blindItem" }, { "PLUS_BLOCK", "plusBlockItemCount" }, { "MISSILE", "missileItem" }
        };

        /// <summary>
        /// The items used in a stage, sent as their codes each followed by a comma: with the saved result
        /// (usedItemsStr), or, for a stage left without a save, with the next of these calls (unattendedItemsStr).
        /// Each code takes one of the user's items.
        /// </summary>
        [Rule("/api/game/save")]
        [Rule("/api/stage")]
        [Rule("/api/mission/daily")]
        [Rule("/api/mission/ranking")]
        [Rule("/api/match/ranking/friends")]
        private bool TakeUsedItems(Dictionary<string, string> param, JsonData result)
        {
            string used;
            if (!param.TryGetValue("usedItemsStr", out used) && !param.TryGetValue("unattendedItemsStr", out used))
            {
                return false;
            }
            JsonData user = State["user"];
            bool changed = false;
            foreach (string code in used.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string member;
                if (UsedItemMembers.TryGetValue(code, out member) && user.ContainsKey(member) && (int)Number(user[member]) > 0)
                {
                    user[member] = (int)Number(user[member]) - 1;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// The normal episode that the World names, complete once the user has cleared its last stage;
        /// the stage of it the user plays next is the active stage while that lies in the episode.
        /// Once its reward was given (rewardedEpisode) it is over: none follows in the data.
        /// </summary>
        [Rule("/api/episode/normal")]
        private bool EpisodeNormal(Dictionary<string, string> param, JsonData result)
        {
            JsonData episode = Data["calls"]["/api/world"]["reply"]["normalEpisode"];
            JsonData user = State["user"];
            int active = (int)Number(user["activeStage"]);
            if (State.ContainsKey("rewardedEpisode") && (int)State["rewardedEpisode"] >= (int)Number(episode["num"]))
            {
                result["normalEpisode"] = null;
                result["isEpisodeComplete"] = false;
                result["nextNormalEpisodeStage"] = 0;
                return false;
            }
            result["normalEpisode"] = episode;
            result["isEpisodeComplete"] = (int)Number(user["maxClearedStage"]) >= (int)Number(episode["endStageNum"]);
            result["nextNormalEpisodeStage"] = active >= (int)Number(episode["startStageNum"]) && active <= (int)Number(episode["endStageNum"]) ? active : 0;
            return false;
        }

        /// <summary>
        /// The World's episode progress, as the episode calls answer it.
        /// </summary>
        [Rule("/api/world")]
        private bool WorldEpisode(Dictionary<string, string> param, JsonData result)
        {
            JsonData episode = new JsonData();
            EpisodeNormal(param, episode);
            EpisodeSpecial(param, episode);
            result["normalEpisode"] = episode["normalEpisode"];
            result["isEpisodeComplete"] = episode["isEpisodeComplete"];
            result["specialEpisode"] = episode["specialEpisode"];
            result["isSpecialEpisodeComplete"] = episode["isSpecialEpisodeComplete"];
            result["isSpecialEpisodeReward"] = episode["isSpecialEpisodeReward"];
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
        /// The user goes on to the next world and its first stage. The review event is offered to a user who has not reviewed.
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
            GateOpenEventReward(world, result);
            if (user.ContainsKey("reviewed") && (bool)user["reviewed"])
            {
                result["marketReviewEvent"] = null;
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

        /// <summary>
        /// The seconds left a saved result sends: whole, or with two decimals from the grand prix's clock.
        /// </summary>
        private static double RemainSeconds(Dictionary<string, string> param)
        {
            double remain;
            double.TryParse(param.ContainsKey("remainSeconds") ? param["remainSeconds"] : "0", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out remain);
            return remain;
        }

        private static int IntParam(Dictionary<string, string> param, string name)
        {
            int value;
            return param.ContainsKey(name) && int.TryParse(param[name], out value) ? value : 0;
        }

        /// <summary>
        /// Whether a saved result (its cleared parameter) is a clear.
        /// </summary>
        private static bool Cleared(Dictionary<string, string> param)
        {
            return param.ContainsKey("cleared") && param["cleared"].ToLower() == "true";
        }

        /// <summary>
        /// The in-play products a game start offers (the in-game items' shop, the no-match layer's hammer): the
        /// user's catalogue's INPLAY list, where a purchase finds them.
        /// </summary>
        [Rule("/api/game/start")]
        private bool InplayProducts(Dictionary<string, string> param, JsonData result)
        {
            result["inplayProducts"] = State["productsMap"]["INPLAY"];
            return false;
        }

        // The stages from which the game opens the hammer (GameManager.IsAvailableHammerItem) and the ready
        // screen's items (EquipItemButton's openStage); FailGuideType's HAMMER_ITEM and PLUS3SEC_ITEM.
        private const int HammerOpenStage = 8;
        private const int ReadyItemsOpenStage = 9;
        private const int GuideHammer = 4;
        private const int GuidePlus3Sec = 8;

        /// <summary>
        /// What follows a saved result (after SaveGame above, whose score it reads). A fail's guide from its cause:
        /// seconds left, the board had no pair left (the no-match layer closed), which a hammer breaks; none left,
        /// the time ran out, which the +3 seconds item lengthens; each only from the stage where the game opens it.
        /// A clear keeps the user's best score on the stage (stageScores), ranked with the friends' kept scores on
        /// it (friendRankings, the first as bestRanking); where the best passes a friend's score that the last best
        /// did not, the ranking moved up (rankUp), to the top too (becameTopRanker), and the share's reward waits
        /// (sharesDue). The friend whose stage the clear opens is met there (companion), and that share's reward waits too.
        /// </summary>
        [Rule("/api/game/save")]
        private bool SaveGameFollowUps(Dictionary<string, string> param, JsonData result)
        {
            bool cleared = Cleared(param);
            string stage = param["stageNum"];
            JsonData gameResult = result["gameResult"];
            if (!cleared)
            {
                bool stuck = RemainSeconds(param) > 0;
                int guide = stuck ? (int.Parse(stage) >= HammerOpenStage ? GuideHammer : 0) : (int.Parse(stage) >= ReadyItemsOpenStage ? GuidePlus3Sec : 0);
                gameResult["failGuideType"] = guide;
                return false;
            }
            JsonData user = State["user"];
            JsonData kept = Member(State, "stageScores");
            int before = kept.ContainsKey(stage) ? (int)Number(kept[stage]) : 0;
            int best = Math.Max(before, (int)Number(gameResult["score"]));
            kept[stage] = best;
            List<KeyValuePair<string, int>> scores = StageScores(stage, best);
            int aboveBefore = 0, aboveNow = 0;
            JsonData friends = State.ContainsKey("friends") ? State["friends"] : JsonMapper.ToObject("[]");
            foreach (KeyValuePair<string, int> score in scores)
            {
                aboveBefore += score.Key != (string)user["mid"] && score.Value >= before ? 1 : 0;
                aboveNow += score.Key != (string)user["mid"] && score.Value >= best ? 1 : 0;
            }
            if (scores.Count > 0)
            {
                JsonData rankings = StageRankings(scores);
                gameResult["friendRankings"] = rankings;
                gameResult["bestRanking"] = rankings[0];
            }
            JsonData due = Member(State, "sharesDue");
            if (aboveNow < aboveBefore)
            {
                gameResult["rankUp"] = true;
                gameResult["becameTopRanker"] = aboveNow == 0;
                gameResult["rankupShareReward"] = Data["shareRewards"]["rankup"];
                gameResult["topRankShareReward"] = Data["shareRewards"]["toprank"];
                due["rankup"] = stage;
                due["toprank"] = aboveNow == 0 ? stage : string.Empty;
            }
            int opened = int.Parse(stage) >= (int)Number(user["activeStage"]) ? int.Parse(stage) + 1 : 0;
            foreach (JsonData friend in friends)
            {
                if ((int)Number(friend["activeStage"]) == opened)
                {
                    gameResult["companion"] = GameFriend((string)friend["mid"]);
                    gameResult["companionShareReward"] = Data["shareRewards"]["companion"];
                    due["companion"] = stage;
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// The member of that name (of a state, of the data), made empty of its type (an object unless named) when
        /// missing.
        /// </summary>
        private static JsonData Member(JsonData of, string name, JsonType type = JsonType.Object)
        {
            if (!of.ContainsKey(name))
            {
                of[name] = new JsonData();
                of[name].SetJsonType(type);
            }
            return of[name];
        }

        /// <summary>
        /// The player's progress in the alphabet collection event (player.blockCollection: the current step,
        /// each step's word with the letters gained in their colours and NONE for the others, the rewards received).
        /// </summary>
        [Rule("/api/blockcollection")]
        private bool BlockCollection(Dictionary<string, string> param, JsonData result)
        {
            result["userBlockCollection"] = Copy(State["blockCollection"]);
            return false;
        }

        /// <summary>
        /// A game started while the alphabet collection event is on (the /api/world reply's blockCollectionEvent with
        /// remainSeconds left, a step left) hides on its board a letter of the current step's word, drawn among those
        /// not gained yet: the start answers the step with the letter to find (gainBlock), whose pair the game deals,
        /// and the letter is kept (hiddenLetter) for the game's save.
        /// </summary>
        [Rule("/api/game/start")]
        private bool HideLetter(Dictionary<string, string> param, JsonData result)
        {
            JsonData collection;
            int step;
            JsonData word = LetterWord(out collection, out step);
            State["hiddenLetter"] = null;
            if (word == null)
            {
                return true;
            }
            List<int> missing = new List<int>();
            for (int i = 0; i < word.Count; i++)
            {
                if (((string)word[i]).EndsWith("_NONE"))
                {
                    missing.Add(i);
                }
            }
            int index = missing[Draw(missing.Count)];
            State["hiddenLetter"] = index;
            result["userBlockCollection"] = LetterStep(collection, step, index, false);
            return true;
        }

        /// <summary>
        /// A stage cleared, its board's letter found (the hiddenLetter of its start), while the event is on gains that
        /// letter of the current step's word; the word complete gives the step's reward and the next step begins. The
        /// save answers the step with the letter gained (gainBlock) and whether its reward was given (isRewardResult).
        /// </summary>
        [Rule("/api/game/save")]
        private bool GainLetter(Dictionary<string, string> param, JsonData result)
        {
            JsonData collection;
            int step;
            JsonData word = LetterWord(out collection, out step);
            JsonData hidden = State.ContainsKey("hiddenLetter") ? State["hiddenLetter"] : null;
            State["hiddenLetter"] = null;
            if (hidden == null || !Cleared(param) || word == null)
            {
                return hidden != null;
            }
            int index = (int)hidden;
            JsonData progress = State["blockCollection"];
            word[index] = collection["words"][step]["blockList"][index];
            bool complete = true;
            foreach (JsonData letter in word)
            {
                complete &= !((string)letter).EndsWith("_NONE");
            }
            if (complete)
            {
                Give(collection["blockCollectionRewards"][step]);
                progress["receivedReward"][step] = true;
            }
            result["gameResult"]["userBlockCollection"] = LetterStep(collection, step, index, complete);
            progress["currentStep"] = complete ? step + 1 : step;
            return true;
        }

        /// <summary>
        /// The alphabet collection event (the /api/world reply's blockCollectionEvent), the player's current step and its
        /// word as the player has it; no word where the event is off (no remainSeconds left) or no step is left.
        /// </summary>
        private JsonData LetterWord(out JsonData collection, out int step)
        {
            collection = Data["calls"]["/api/world"]["reply"]["blockCollectionEvent"];
            step = (int)State["blockCollection"]["currentStep"];
            return (int)collection["remainSeconds"] <= 0 || step >= collection["words"].Count ? null : State["blockCollection"]["userWords"][step]["blockList"];
        }

        /// <summary>
        /// The player's progress in a step as the game reads it: the letter to find or gained (gainBlock: its index in
        /// the word and its block), the event's block type and rewards, whether the step's reward was given.
        /// </summary>
        private JsonData LetterStep(JsonData collection, int step, int index, bool rewarded)
        {
            JsonData answer = Copy(State["blockCollection"]);
            answer["blockType"] = collection["blockType"];
            answer["gainBlock"] = JsonMapper.ToObject("{\"index\":" + index + ",\"block\":\"" + collection["words"][step]["blockList"][index] + "\"}");
            answer["blockCollectionRewards"] = Copy(collection["blockCollectionRewards"]);
            answer["isRewardResult"] = rewarded;
            return answer;
        }

        /// <summary>
        /// The special episode that the World names (none in the default data), while it runs (from its begin to its
        /// end, in milliseconds since 1970): the special quest episode is complete once the quest world's stages are
        /// all cleared; isSpecialEpisodeReward once its reward was given.
        /// </summary>
        [Rule("/api/episode/special")]
        private bool EpisodeSpecial(Dictionary<string, string> param, JsonData result)
        {
            JsonData world = Data["calls"]["/api/world"]["reply"];
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            bool running = world.ContainsKey("specialEpisode") && world["specialEpisode"] != null
                && Number(world["specialEpisode"]["begin"]) <= now && now < Number(world["specialEpisode"]["end"]);
            result["specialEpisode"] = running ? Copy(world["specialEpisode"]) : null;
            result["isSpecialEpisodeComplete"] = running && State["questWorld"]["clearGrades"].Count >= (int)Number(State["questWorld"]["stageCount"]);
            result["isSpecialEpisodeReward"] = State.ContainsKey("specialEpisodeRewarded");
            return false;
        }

        [Rule("/api/episode/normal/reward")]
        private bool EpisodeNormalReward(Dictionary<string, string> param, JsonData result)
        {
            return EpisodeReward(EpisodeNormal, "normalEpisode", "isEpisodeComplete", param, result);
        }

        [Rule("/api/episode/special/reward")]
        private bool EpisodeSpecialReward(Dictionary<string, string> param, JsonData result)
        {
            return EpisodeReward(EpisodeSpecial, "specialEpisode", "isSpecialEpisodeComplete", param, result);
        }

        /// <summary>
        /// A complete episode's reward, given once: its goods reach the user's (episodeReward lists them) and the
        /// episode's progress after it is answered as its call answers it. Refused where the episode is not
        /// complete or its reward was given.
        /// </summary>
        private bool EpisodeReward(Func<Dictionary<string, string>, JsonData, bool> progress, string name, string complete, Dictionary<string, string> param, JsonData result)
        {
            progress(param, result);
            bool special = name == "specialEpisode";
            if (!(bool)result[complete] || (special && (bool)result["isSpecialEpisodeReward"]))
            {
                throw new Refusal(936, "no episode reward waits");
            }
            JsonData reward = result[name]["rewardGoods"];
            Give(reward);
            if (special)
            {
                State["specialEpisodeRewarded"] = true;
            }
            else
            {
                State["rewardedEpisode"] = (int)Number(result[name]["num"]);
            }
            JsonData goods = new JsonData();
            goods["goodsType"] = reward["goodsType"];
            goods["amount"] = reward["amount"];
            result["episodeReward"] = new JsonData();
            result["episodeReward"]["goodsList"] = new JsonData();
            result["episodeReward"]["goodsList"].Add(goods);
            progress(param, result);
            return true;
        }

        /// <summary>
        /// The gate open event (a gateOpenEvent in the World's reply): a gate of data "gates" with eventRewards gives
        /// them when it opens while the event runs (gateOpenEventReward: the event's gates, those the user opened,
        /// counted in eventGates, and the rewards).
        /// </summary>
        private void GateOpenEventReward(int world, JsonData result)
        {
            JsonData gate = Data["gates"].ContainsKey(world.ToString()) ? Data["gates"][world.ToString()] : null;
            if (!GateOpenEventRuns() || gate == null || !gate.ContainsKey("eventRewards"))
            {
                return;
            }
            Mids("eventGates").Add(world.ToString());
            GiveAll(gate["eventRewards"]);
            JsonData reward = new JsonData();
            reward["rangeMax"] = EventGateRewards(0).Count;
            reward["gateCount"] = Mids("eventGates").Count;
            reward["rewards"] = gate["eventRewards"];
            result["gateOpenEventReward"] = reward;
        }

        /// <summary>
        /// Whether the gate open event runs: the World's reply holds it with remainSeconds left.
        /// </summary>
        private bool GateOpenEventRuns()
        {
            JsonData world = Data["calls"]["/api/world"]["reply"];
            return world.ContainsKey("gateOpenEvent") && world["gateOpenEvent"] != null && (int)Number(world["gateOpenEvent"]["remainSeconds"]) > 0;
        }

        /// <summary>
        /// The event's rewards of the gates of worlds from the given one on (by world).
        /// </summary>
        private JsonData EventGateRewards(int fromWorld)
        {
            JsonData map = new JsonData();
            map.SetJsonType(JsonType.Object);
            foreach (string world in Data["gates"].Keys)
            {
                if (int.Parse(world) >= fromWorld && Data["gates"][world].ContainsKey("eventRewards"))
                {
                    map[world] = Data["gates"][world]["eventRewards"];
                }
            }
            return map;
        }

        /// <summary>
        /// While the gate open event runs, the rewards of its gates that the user has still to open (gateOpenRewardMap).
        /// </summary>
        [Rule("/api/world")]
        private bool GateOpenRewardMap(Dictionary<string, string> param, JsonData result)
        {
            if (GateOpenEventRuns())
            {
                result["gateOpenRewardMap"] = EventGateRewards((int)Number(State["user"]["activeWorld"]));
            }
            return false;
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
            if (!Cleared(param) || stage < (int)Number(State["user"]["activeStage"]) || stage > QuestStageBase)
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
                Give(gift);
                result["gameResult"][table == "masterGifts" ? "masterGift" : "stageArriveReward"] = gift;
                given = true;
            }
            return given;
        }

        /// <summary>
        /// The goods of a stage's gift; an arrival reward names its stage.
        /// </summary>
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
