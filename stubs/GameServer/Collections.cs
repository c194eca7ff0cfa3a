// Stand-in for the game server's rules of spirits, pets, costumes and treasures (see ApiServer).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        /// <summary>
        /// The element of a state list whose member equals value (null if none).
        /// </summary>
        private static JsonData CollectionElement(JsonData list, string member, string value)
        {
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (list[i][member] != null && list[i][member].ToString() == value)
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The element of a state list marked isActive (null if none).
        /// </summary>
        private static JsonData ActiveOne(JsonData list)
        {
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if ((bool)list[i]["isActive"])
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The spirit the player keeps out, its ground and whether a present waits: the World's menu shows them.
        /// </summary>
        [Rule("/api/world")]
        private bool WorldSpirit(Dictionary<string, string> param, JsonData result)
        {
            result["userActiveSpirit"] = Copy(ActiveOne(State["userSpirits"]));
            result["userActiveSpiritBackground"] = Copy(ActiveOne(State["userSpiritBackgrounds"]));
            result["isExistSpiritPresent"] = State["spiritPresent"] != null;
            return false;
        }

        /// <summary>
        /// The spirit screen: the player's spirits, the one out, its ground and the feed left.
        /// </summary>
        [Rule("/api/spirit")]
        private bool SpiritInfo(Dictionary<string, string> param, JsonData result)
        {
            WorldSpirit(param, result);
            result["userSpirits"] = Copy(State["userSpirits"]);
            result["userSpiritFeedCount"] = State["userSpiritFeedCount"];
            return false;
        }

        /// <summary>
        /// Feeding takes one feed: the spirit out gains the feed's exp (a level when it reaches the
        /// catalogue's next level) and satiety up to its last step, once more today up to its day's limit.
        /// </summary>
        [Rule("/api/spirit/feed")]
        private bool SpiritFeed(Dictionary<string, string> param, JsonData result)
        {
            JsonData spirit = ActiveOne(State["userSpirits"]);
            if ((int)Number(State["userSpiritFeedCount"]) <= 0)
            {
                throw new Refusal(911, "no feed left");
            }
            if (!param.ContainsKey("feedId") || !Data["spiritFeeds"].ContainsKey(param["feedId"]))
            {
                throw new Refusal(903, "no such feed");
            }
            JsonData meta = CollectionElement(Data["calls"]["/api/user/login2"]["reply"]["spiritMeta"], "id", (string)spirit["id"]);
            if (!(bool)spirit["isAbleEat"])
            {
                throw new Refusal(1023, "the spirit is full for today");
            }
            JsonData feed = Data["spiritFeeds"][param["feedId"]];
            State["userSpiritFeedCount"] = (int)Number(State["userSpiritFeedCount"]) - 1;

            JsonData satieties = meta["spiritSatieties"];
            int full = (int)Number(satieties[satieties.Count - 1]["second"]);
            spirit["satietyRemainSeconds"] = Math.Min(full, (int)Number(spirit["satietyRemainSeconds"]) + (int)Number(feed["satietySeconds"]));
            spirit["todayEatCount"] = (int)Number(spirit["todayEatCount"]) + 1;
            spirit["isAbleEat"] = (int)Number(spirit["todayEatCount"]) < (int)Number(meta["dayFoodLimit"]);

            int level = (int)Number(spirit["level"]);
            bool levelUp = false;
            if (level < (int)Number(meta["maxLevel"]))
            {
                int exp = (int)Number(spirit["exp"]) + (int)Number(feed["exp"]);
                spirit["exp"] = exp;
                JsonData next = CollectionElement(meta["spiritLevels"], "level", (level + 1).ToString());
                if (next != null && exp >= (int)Number(next["exp"]))
                {
                    spirit["level"] = level + 1;
                    levelUp = true;
                }
            }
            result["userActiveSpirit"] = Copy(spirit);
            result["userSpiritFeedCount"] = State["userSpiritFeedCount"];
            result["isSpiritLevelUp"] = levelUp;
            return true;
        }

        /// <summary>
        /// Puts out another of the player's spirits; the reply is the one now out.
        /// </summary>
        [Rule("/api/spirit/change")]
        private bool SpiritChange(Dictionary<string, string> param, JsonData result)
        {
            result["userActiveSpirit"] = Copy(ChooseActive(State["userSpirits"], param));
            return true;
        }

        /// <summary>
        /// The grounds the player owns, beside the ground products (productsMap's SPIRIT_GROUND, which /api/purchase sells).
        /// </summary>
        [Rule("/api/spirit/ground")]
        private bool SpiritGrounds(Dictionary<string, string> param, JsonData result)
        {
            result["userSpiritBackgrounds"] = Copy(State["userSpiritBackgrounds"]);
            result["products"] = Copy(State["productsMap"]["SPIRIT_GROUND"]);
            return false;
        }

        /// <summary>
        /// A bought ground (goods type 55) is the player's, not laid; the purchase result names it by its targetId.
        /// </summary>
        [Rule("/api/purchase")]
        private bool SpiritGroundPurchase(Dictionary<string, string> param, JsonData result)
        {
            if (!result.ContainsKey("product") || (int)result["product"]["goodsType"] != 55)
            {
                return false;
            }
            JsonData ground = new JsonData();
            ground["mid"] = (string)State["user"]["mid"];
            ground["productId"] = (string)result["product"]["productId"];
            ground["id"] = (string)result["product"]["targetId"];
            ground["isActive"] = false;
            State["userSpiritBackgrounds"].Add(ground);
            result["purchaseResults"][0]["targetId"] = (string)ground["id"];
            return true;
        }

        /// <summary>
        /// Lays another of the player's grounds under the spirit; the reply is the one now laid.
        /// </summary>
        [Rule("/api/spirit/ground/change")]
        private bool SpiritGroundChange(Dictionary<string, string> param, JsonData result)
        {
            result["userActiveSpiritBackground"] = Copy(ChooseActive(State["userSpiritBackgrounds"], param));
            return true;
        }

        /// <summary>
        /// Makes the element the parameter id names the only active one of the list.
        /// </summary>
        private static JsonData ChooseActive(JsonData list, Dictionary<string, string> param)
        {
            JsonData chosen = param.ContainsKey("id") ? CollectionElement(list, "id", param["id"]) : null;
            if (chosen == null)
            {
                throw new Refusal(903, "not owned");
            }
            for (int i = 0; i < list.Count; i++)
            {
                list[i]["isActive"] = list[i] == chosen;
            }
            return chosen;
        }

        /// <summary>
        /// The spirit's present, when one waits: its goods go to the player and it is gone.
        /// </summary>
        [Rule("/api/spirit/reward")]
        private bool SpiritReward(Dictionary<string, string> param, JsonData result)
        {
            JsonData present = State["spiritPresent"];
            if (present == null)
            {
                throw new Refusal(903, "no present");
            }
            Give(present);
            State["spiritPresent"] = null;
            result["rewardGoods"] = present;
            return true;
        }
            /// <summary>
        /// A pet spin of a summon type takes the price of its product, or of its retry's (refused when the player holds
        /// too little) and draws a pet of the catalogue among the type's grades: the draw is the
        /// spin count's seeded Random, so a run repeats. A pet the player had gains a level.
        /// </summary>
        [Rule("/api/pet/spin")]
        private bool PetSpin(Dictionary<string, string> param, JsonData result)
        {
            if (!param.ContainsKey("petSummonType") || !Data["petSummons"].ContainsKey(param["petSummonType"]))
            {
                throw new Refusal(903, "no such summon type");
            }
            JsonData summon = Data["petSummons"][param["petSummonType"]];
            bool retry = param.ContainsKey("retry") && param["retry"].ToLower() == "true";
            JsonData product = CollectionElement(Data["calls"]["/api/shop/petspin"]["reply"]["products"], "productId", (string)summon[retry ? "retryProductId" : "productId"]);
            PayForSpin(product);

            List<int> pool = SummonPets(summon);
            int spins = State.ContainsKey("petSpinCount") ? (int)State["petSpinCount"] : 0;
            State["petSpinCount"] = spins + 1;
            int drawn = pool[new Random(spins).Next(pool.Count)];

            JsonData newPets = new JsonData();
            newPets.Add(Copy(GainPet(drawn)));
            result["newPets"] = newPets;
            return true;
        }

        /// <summary>
        /// The pets a summon draws from: the codes of the catalogue's pets (login2's petMetas) of its grades, in order.
        /// </summary>
        private List<int> SummonPets(JsonData summon)
        {
            List<int> pets = new List<int>();
            JsonData metas = Data["calls"]["/api/user/login2"]["reply"]["petMetas"];
            foreach (string name in metas.Keys)
            {
                foreach (JsonData grade in summon["grades"])
                {
                    if ((int)grade == (int)metas[name]["grade"])
                    {
                        pets.Add((int)metas[name]["code"]);
                    }
                }
            }
            pets.Sort();
            return pets;
        }

        /// <summary>
        /// A pet gained (a spin's, a lucky bag's): one the user lacks joins its pets at level 1, one it has gains a
        /// level; the user's pet.
        /// </summary>
        private JsonData GainPet(int code)
        {
            JsonData pet = CollectionElement(State["user"]["ownPets"], "pet", code.ToString());
            if (pet == null)
            {
                pet = JsonMapper.ToObject("{\"pet\":" + code + ",\"level\":0,\"active\":false}");
                State["user"]["ownPets"].Add(pet);
            }
            pet["level"] = (int)pet["level"] + 1;
            return pet;
        }

        /// <summary>
        /// Takes a product's price in the goods its purchase method pays with; too little is refused
        /// with the lack's code (coins 910, diamonds 909).
        /// </summary>
        private void PayForSpin(JsonData product)
        {
            string method = product["purchaseMethod"].ToString();
            string goods = (string)Data["prices"][method];
            int price = (int)Number(product["salePrice"]);
            if ((int)Number(State["user"][(string)Data["goods"][goods][1]]) < price)
            {
                throw new Refusal(method == "1" ? 909 : 910, "too little to pay");
            }
            Change(goods, -price);
        }

        /// <summary>
        /// The costume catalogue, as the login sends it.
        /// </summary>
        private JsonData CostumeCatalogue
        {
            get { return Data["calls"]["/api/user/login2"]["reply"]["costumeMeta"]; }
        }

        /// <summary>
        /// The first login of the day gives the login goods of the costume the player wears, at its level.
        /// </summary>
        [Rule("/api/user/login2")]
        private bool CostumeLoginReward(Dictionary<string, string> param, JsonData result)
        {
            JsonData worn = State["user"].ContainsKey("activeCostume") ? State["user"]["activeCostume"] : null;
            if (worn == null || !(bool)result["todayFirstLogin"] || State.ContainsKey("costumeLoginRewarded"))
            {
                return false;
            }
            JsonData costume = CollectionElement(CostumeCatalogue, "id", (string)worn["costumeId"]);
            JsonData effect = CollectionElement(costume["effects"], "level", worn["level"].ToString());
            JsonData goods = effect["loginGoods"];
            Give(goods);
            State["costumeLoginRewarded"] = true;
            result["costumeLoginReward"] = Copy(goods);
            return true;
        }

        /// <summary>
        /// The costume spin's products, and whether the player already holds every costume at its last level.
        /// </summary>
        [Rule("/api/shop/costume")]
        private bool CostumeSpinProducts(Dictionary<string, string> param, JsonData result)
        {
            result["products"] = Copy(State["productsMap"]["COSTUME"]);
            bool allMax = true;
            foreach (JsonData costume in CostumeCatalogue)
            {
                JsonData owned = CollectionElement(State["user"]["ownCostumes"], "costumeId", (string)costume["id"]);
                allMax &= owned != null && (int)owned["level"] >= costume["effects"].Count;
            }
            result["costumeAllMax"] = allMax;
            return false;
        }

        /// <summary>
        /// A bought costume spin (priced by the purchase) draws a costume of the catalogue with the
        /// spin count's seeded Random: a new one at level 1, one the player had a level up to its last.
        /// The purchase results are the spin's goods, then the costume (an item, goods type 38).
        /// </summary>
        [Rule("/api/purchase")]
        private bool CostumeSpin(Dictionary<string, string> param, JsonData result)
        {
            if (!param.ContainsKey("productId") || CollectionElement(State["productsMap"]["COSTUME"], "productId", param["productId"]) == null)
            {
                return false;
            }
            int spins = State.ContainsKey("costumeSpinCount") ? (int)State["costumeSpinCount"] : 0;
            State["costumeSpinCount"] = spins + 1;
            JsonData costume = CostumeCatalogue[new Random(spins).Next(CostumeCatalogue.Count)];
            JsonData owned = CollectionElement(State["user"]["ownCostumes"], "costumeId", (string)costume["id"]);
            if (owned == null)
            {
                owned = JsonMapper.ToObject("{\"costumeId\":\"" + (string)costume["id"] + "\",\"level\":1}");
                State["user"]["ownCostumes"].Add(owned);
            }
            else if ((int)owned["level"] < costume["effects"].Count)
            {
                owned["level"] = (int)owned["level"] + 1;
            }
            JsonData results = JsonMapper.ToObject("[{\"goodsType\":" + result["product"]["goodsType"].ToJson() + ",\"amount\":" + result["product"]["totalGoodsAmount"].ToJson() + "}]");
            JsonData drawn = new JsonData();
            drawn["goodsType"] = 38;
            drawn["amount"] = 1;
            drawn["userCostume"] = Copy(owned);
            results.Add(drawn);
            result["purchaseResults"] = results;
            return true;
        }

        /// <summary>
        /// A stage whose data names a treasure box deals its treasure blocks: the start says the box,
        /// kept until the game's save.
        /// </summary>
        [Rule("/api/game/start")]
        private bool TreasureGameStart(Dictionary<string, string> param, JsonData result)
        {
            string stage = param.ContainsKey("stageNum") ? param["stageNum"] : "";
            JsonData box = Data["stages"].ContainsKey(stage) && Data["stages"][stage].ContainsKey("treasureBox") ? Data["stages"][stage]["treasureBox"] : null;
            if (box == null)
            {
                return false;
            }
            result["gameStartResult"]["treasureBoxType"] = box["boxType"];
            State["treasureGame"] = stage;
            return true;
        }

        /// <summary>
        /// A cleared treasure stage removed its treasure blocks: the box's treasure gains a piece (a
        /// level when the pieces reach its level's count in the book; the first piece of a treasure not
        /// owned yet unlocks it at level 1) and the opened chest gives the box's reward.
        /// </summary>
        [Rule("/api/game/save")]
        private bool TreasureGameSave(Dictionary<string, string> param, JsonData result)
        {
            string stage = param["stageNum"];
            if (!State.ContainsKey("treasureGame") || State["treasureGame"] == null || (string)State["treasureGame"] != stage)
            {
                return false;
            }
            State["treasureGame"] = null;
            if (param["cleared"].ToLower() != "true")
            {
                return true;
            }
            JsonData box = Data["stages"][stage]["treasureBox"];
            Give(box["reward"]);
            JsonData piece = TreasurePiece((string)box["treasureId"]);
            piece["type"] = box["type"];
            piece["boxType"] = box["boxType"];
            piece["rewardGood"] = Copy(box["reward"]);
            piece["rewardPet"] = -1;
            result["gameResult"]["treasurePieceResult"] = piece;
            return true;
        }

        /// <summary>
        /// A piece of the treasure won (a treasure stage's box, a medal slot prize): the treasure gains it.
        /// </summary>
        private JsonData TreasurePiece(string id)
        {
            JsonData effects = CollectionElement(Data["calls"]["/api/treasure/book"]["reply"]["treasureBook"], "id", id)["effects"];
            JsonData owned = CollectionElement(State["user"]["ownTreasures"], "treasureId", id);
            bool unlock = owned == null;
            if (unlock)
            {
                owned = JsonMapper.ToObject("{\"treasureId\":\"" + id + "\",\"level\":0,\"piece\":0,\"active\":false}");
                State["user"]["ownTreasures"].Add(owned);
            }
            int levelPiece = unlock ? 1 : (int)CollectionElement(effects, "level", owned["level"].ToString())["piece"];
            owned["piece"] = (int)owned["piece"] + 1;
            bool upgrade = (int)owned["piece"] >= levelPiece && (int)owned["level"] < effects.Count;
            if (upgrade)
            {
                owned["level"] = (int)owned["level"] + 1;
                owned["piece"] = 0;
            }
            JsonData next = CollectionElement(effects, "level", owned["level"].ToString());
            owned["nextLevel"] = Math.Min((int)owned["level"] + 1, effects.Count);
            owned["nextRemainPiece"] = (int)next["piece"] - (int)owned["piece"];
            JsonData piece = new JsonData();
            piece["treasureId"] = id;
            piece["level"] = owned["level"];
            piece["nextLevel"] = owned["nextLevel"];
            piece["levelUpgrade"] = upgrade;
            piece["piece"] = owned["piece"];
            piece["nextRemainPiece"] = owned["nextRemainPiece"];
            piece["oldLevelMaxPiece"] = levelPiece;
            piece["openTreasureBox"] = unlock;
            return piece;
        }

        /// <summary>
        /// A player with no spirit yet gets the catalogue's first (spiritMeta's lowest order) at its first level, put
        /// out: the World's first spirit event, once.
        /// </summary>
        [Rule("/api/world")]
        private bool FirstSpirit(Dictionary<string, string> param, JsonData result)
        {
            if (State["userSpirits"].Count > 0)
            {
                return false;
            }
            JsonData first = null;
            foreach (JsonData meta in Data["calls"]["/api/user/login2"]["reply"]["spiritMeta"])
            {
                first = first == null || (int)meta["order"] < (int)first["order"] ? meta : first;
            }
            JsonData spirit = JsonMapper.ToObject("{\"level\":1,\"exp\":0,\"satietyRemainSeconds\":0,\"appearProbability\":0.1,\"todayAppearCount\":0," +
                "\"todayEatCount\":0,\"isAbleAppear\":true,\"isAbleEat\":true,\"isActive\":true}");
            spirit["mid"] = State["user"]["mid"];
            spirit["id"] = first["id"];
            State["userSpirits"].Add(spirit);
            result["isFirstSpiritEvent"] = true;
            result["userActiveSpirit"] = Copy(spirit);
            return true;
        }

        /// <summary>
        /// For each pet summon of the data, whether the player already holds every pet of its grades at the last
        /// level (the game's PET_MAX_LEVEL, 10), in the reply member that the summon names: the pet spin products',
        /// and a spin's, after its draw.
        /// </summary>
        [Rule("/api/shop/petspin")]
        [Rule("/api/pet/spin")]
        private bool PetSpinAllMax(Dictionary<string, string> param, JsonData result)
        {
            foreach (string summon in Data["petSummons"].Keys)
            {
                bool allMax = true;
                foreach (int code in SummonPets(Data["petSummons"][summon]))
                {
                    JsonData owned = CollectionElement(State["user"]["ownPets"], "pet", code.ToString());
                    allMax &= owned != null && (int)owned["level"] >= 10;
                }
                result[(string)Data["petSummons"][summon]["allMax"]] = allMax;
            }
            return false;
        }
    }
}
