// Stand-in for the game server's battle calls: rankings and teams from the match records the players' states keep.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        /// <summary>
        /// The rank screen: the user's match record and team, and the ranking of the players this server keeps
        /// (the user among them) by score. A user without a team is put in the one with the fewest members (the
        /// lowest number first); its team's creation is shown once.
        /// </summary>
        [Rule("/api/match/ranking/friends")]
        private bool FriendsRanking(Dictionary<string, string> param, JsonData result)
        {
            bool changed = false;
            JsonData state = State;
            if (!state.ContainsKey("battleTeam") || state["battleTeam"] == null)
            {
                int teams = (int)Data["battle"]["teams"];
                int[] members = new int[teams + 1];
                foreach (JsonData other in Players())
                {
                    if (other.ContainsKey("battleTeam") && other["battleTeam"] != null)
                    {
                        members[(int)other["battleTeam"]["id"]]++;
                    }
                }
                int team = 1;
                for (int id = 2; id <= teams; id++)
                {
                    if (members[id] < members[team])
                    {
                        team = id;
                    }
                }
                state["battleTeam"] = new JsonData();
                state["battleTeam"]["id"] = team;
                state["battleTeam"]["battleTeamType"] = 0;
                state["battleTeam"]["needCreationEffect"] = true;
                changed = true;
            }
            result["userBattleTeam"] = Copy(state["battleTeam"]);
            if ((bool)state["battleTeam"]["needCreationEffect"])
            {
                state["battleTeam"]["needCreationEffect"] = false;
                changed = true;
            }
            result["matchFriendRankings"] = Ranking(state, result);
            result["nextMatchRankingRemainSec"] = RankingRemainSeconds();
            result["matchTeamRankingRewards"] = TeamRankingRewards();
            // The first ranking call of the match day (UTC) is the day's first attendance, kept.
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            result["firstAttendFromMatchDay"] = !state.ContainsKey("matchAttendDay") || (string)state["matchAttendDay"] != today;
            if ((bool)result["firstAttendFromMatchDay"])
            {
                state["matchAttendDay"] = today;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// The team rewards by the team's place (battle.teamRewards), each band with the rewards of the places within
        /// the team (battle.teamRankerRewards).
        /// </summary>
        private JsonData TeamRankingRewards()
        {
            JsonData individual = JsonMapper.ToObject("[]");
            for (int j = 0; j < Data["battle"]["teamRankerRewards"].Count; j++)
            {
                individual.Add(RankingReward(j + 1, Data["battle"]["teamRankerRewards"][j]));
            }
            JsonData bands = JsonMapper.ToObject("[]");
            for (int i = 0; i < Data["battle"]["teamRewards"].Count; i++)
            {
                JsonData band = new JsonData();
                band["teamRankingReward"] = RankingReward(i + 1, Data["battle"]["teamRewards"][i]);
                band["individualRankingRewards"] = individual;
                bands.Add(band);
            }
            return bands;
        }

        /// <summary>
        /// A place's reward (MatchRankingReward): its goods, no pets.
        /// </summary>
        private static JsonData RankingReward(int place, JsonData goods)
        {
            JsonData reward = new JsonData();
            reward["min"] = place;
            reward["max"] = place;
            reward["rewards"] = Copy(goods);
            reward["rewardPets"] = JsonMapper.ToObject("[]");
            return reward;
        }

        /// <summary>
        /// The weekly ranking tab: the players this server keeps by their score, the user's own record.
        /// </summary>
        [Rule("/api/match/ranking/weekly")]
        private bool WeeklyRanking(Dictionary<string, string> param, JsonData result)
        {
            result["matchRankings"] = Ranking(State, result);
            result["nextMatchRankingRemainSec"] = RankingRemainSeconds();
            return false;
        }

        /// <summary>
        /// The my team tab: the players of the user's team by their score, the user's own record.
        /// </summary>
        [Rule("/api/match/ranking/team/my")]
        private bool MyTeamRanking(Dictionary<string, string> param, JsonData result)
        {
            result["matchRankings"] = Ranking(State, result, Team(State));
            result["nextMatchRankingRemainSec"] = RankingRemainSeconds();
            return false;
        }

        /// <summary>
        /// The top team tab: the teams that have players, by the sum of their players' scores (then by number), each
        /// with its best player.
        /// </summary>
        [Rule("/api/match/ranking/team/top")]
        private bool TopTeamRanking(Dictionary<string, string> param, JsonData result)
        {
            Dictionary<int, int> scores;
            List<int> teams = TeamsByScore(Players(), player => Team(player), player => player["match"], out scores);
            JsonData rankings = new JsonData();
            rankings.SetJsonType(JsonType.Array);
            for (int i = 0; i < teams.Count; i++)
            {
                JsonData row = TeamRow(i + 1, teams[i], scores[teams[i]]);
                row["no1Ranker"] = Ranking(null, new JsonData(), teams[i])[0]["matchRanking"];
                rankings.Add(row);
            }
            result["matchTeamRankings"] = rankings;
            result["nextMatchRankingRemainSec"] = RankingRemainSeconds();
            return false;
        }

        /// <summary>
        /// Last week's battle ranking, once after the week ends: a player's state keeps its last week's record
        /// (lastWeekMatch: its place, score, level and grade, and its team if it had one) until the World's call gives it the weekly reward of
        /// its place (the reward table of /api/match/reward/weekly), answered as lastMatchRanking with the players'
        /// last week's records by place (lastMatchTopRankings).
        /// </summary>
        [Rule("/api/world")]
        private bool LastWeekMatchRanking(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("lastWeekMatch") || State["lastWeekMatch"] == null)
            {
                return false;
            }
            List<JsonData> players = Players().FindAll(p => p.ContainsKey("lastWeekMatch") && p["lastWeekMatch"] != null);
            players.Sort((a, b) => ((int)a["lastWeekMatch"]["ranking"]).CompareTo((int)b["lastWeekMatch"]["ranking"]));
            JsonData top = new JsonData();
            top.SetJsonType(JsonType.Array);
            foreach (JsonData player in players)
            {
                top.Add(LastWeekRow(player));
            }
            JsonData mine = LastWeekRow(State);
            mine["level"] = State["lastWeekMatch"]["level"];
            mine["matchGrade"] = State["lastWeekMatch"]["matchGrade"];
            GiveAll(mine["goodsList"]);
            if (Team(State["lastWeekMatch"]) != 0)
            {
                LastWeekTeamRanking(players, result);
            }
            State["lastWeekMatch"] = null;
            result["lastMatchRanking"] = mine;
            result["lastMatchTopRankings"] = top;
            return true;
        }

        /// <summary>
        /// The battle's mode this week (battle.match.matchMode: 0 classic, 1 infinite blocks), as the World shows it.
        /// </summary>
        [Rule("/api/world")]
        private bool WorldMatchMode(Dictionary<string, string> param, JsonData result)
        {
            result["matchMode"] = Data["battle"]["match"]["matchMode"];
            return false;
        }

        /// <summary>
        /// The teams of the players (team 0: none) by the sum of their players' scores in the record, then by number.
        /// </summary>
        private static List<int> TeamsByScore(IEnumerable<JsonData> players, Func<JsonData, int> team, Func<JsonData, JsonData> record, out Dictionary<int, int> scores)
        {
            List<int> teams = new List<int>();
            Dictionary<int, int> sums = new Dictionary<int, int>();
            foreach (JsonData player in players)
            {
                int id = team(player);
                if (id == 0) continue;
                if (!sums.ContainsKey(id))
                {
                    teams.Add(id);
                    sums[id] = 0;
                }
                sums[id] += (int)record(player)["score"];
            }
            teams.Sort((a, b) => sums[a] != sums[b] ? sums[b].CompareTo(sums[a]) : a.CompareTo(b));
            scores = sums;
            return teams;
        }

        /// <summary>
        /// A team's row of a team ranking: its place, score and team.
        /// </summary>
        private static JsonData TeamRow(int place, int team, int score)
        {
            JsonData row = new JsonData();
            row["ranking"] = place;
            row["score"] = score;
            row["battleTeam"] = new JsonData();
            row["battleTeam"]["id"] = team;
            row["battleTeam"]["battleTeamType"] = 0;
            return row;
        }

        /// <summary>
        /// Last week's team ranking (with the team of the user's last week's record): the teams of the players' last
        /// week's records by the sum of their scores
        /// (then by number), each with the team reward of its place (battle.teamRewards); the user's record in its
        /// team (its place among its team's players, with the reward of that place, battle.teamRankerRewards) as
        /// lastMatchTeamRanking. The user's team reward and its place's reward reach its goods.
        /// </summary>
        private void LastWeekTeamRanking(List<JsonData> players, JsonData result)
        {
            Dictionary<int, int> scores;
            List<int> teams = TeamsByScore(players, player => Team(player["lastWeekMatch"]), player => player["lastWeekMatch"], out scores);
            JsonData rewards = Data["battle"]["teamRewards"];
            JsonData top = new JsonData();
            top.SetJsonType(JsonType.Array);
            for (int i = 0; i < teams.Count; i++)
            {
                JsonData row = TeamRow(i + 1, teams[i], scores[teams[i]]);
                row["goodsList"] = i < rewards.Count ? Copy(rewards[i]) : JsonMapper.ToObject("[]");
                row["rewardPets"] = JsonMapper.ToObject("[]");
                if (teams[i] == Team(State["lastWeekMatch"]))
                {
                    GiveAll(row["goodsList"]);
                }
                top.Add(row);
            }
            int score = (int)State["lastWeekMatch"]["score"];
            JsonData mine = new JsonData();
            mine["ranking"] = 1 + players.FindAll(p => Team(p["lastWeekMatch"]) == Team(State["lastWeekMatch"]) && (int)p["lastWeekMatch"]["score"] > score).Count;
            mine["score"] = score;
            mine["battleTeam"] = Copy(State["lastWeekMatch"]["battleTeam"]);
            JsonData rankerRewards = Data["battle"]["teamRankerRewards"];
            mine["goodsList"] = (int)mine["ranking"] <= rankerRewards.Count ? Copy(rankerRewards[(int)mine["ranking"] - 1]) : JsonMapper.ToObject("[]");
            mine["rewardPets"] = JsonMapper.ToObject("[]");
            GiveAll(mine["goodsList"]);
            result["lastMatchTeamRanking"] = mine;
            result["lastMatchTeamTopRankings"] = top;
        }

        /// <summary>
        /// A player's row of last week's ranking: its place, score and profile, and the weekly reward of its place.
        /// </summary>
        private JsonData LastWeekRow(JsonData state)
        {
            int ranking = (int)state["lastWeekMatch"]["ranking"];
            JsonData row = RankingRow(state, ranking, (int)state["lastWeekMatch"]["score"]);
            row["goodsList"] = new JsonData();
            row["goodsList"].SetJsonType(JsonType.Array);
            row["rewardPets"] = new JsonData();
            row["rewardPets"].SetJsonType(JsonType.Array);
            foreach (JsonData reward in Data["calls"]["/api/match/reward/weekly"]["reply"]["matchRewards"])
            {
                if ((int)reward["min"] <= ranking && ranking <= (int)reward["max"])
                {
                    row["goodsList"] = Copy(reward["rewards"]);
                    row["rewardPets"] = Copy(reward["rewardPets"]);
                }
            }
            return row;
        }

        /// <summary>
        /// The number of a player's team (0 without one).
        /// </summary>
        private static int Team(JsonData player)
        {
            return player.ContainsKey("battleTeam") && player["battleTeam"] != null ? (int)player["battleTeam"]["id"] : 0;
        }

        /// <summary>
        /// A battle's game starts on the data's board: the match ends when a player has removed its blocks.
        /// </summary>
        [Rule("/api/match/game/start")]
        private bool BattleStart(Dictionary<string, string> param, JsonData result)
        {
            int blocks = 0;
            foreach (JsonData phase in result["matchStartResult"]["stagesInfo"])
            {
                blocks += (int)phase["matchRemovableBlocks"];
            }
            if (Match != null && param.ContainsKey("matchKey"))
            {
                Match.SetRemovableBlocks(param["matchKey"], blocks);
            }
            return false;
        }

        /// <summary>
        /// The result of an ended battle, from the match server's outcome: the players by their places (the
        /// winner first, then by the blocks they removed less those added), each one's record with the experience
        /// its removed blocks gave. Each player's match record counts the match once (at the first call about
        /// it): a win or a loss, the experience (a level every 100), and the score (its removed blocks, and 10 for
        /// each player it placed above).
        /// </summary>
        [Rule("/api/match/game/result")]
        private bool BattleResult(Dictionary<string, string> param, JsonData result)
        {
            string matchKey = param.ContainsKey("matchKey") ? param["matchKey"] : null;
            List<Dictionary<string, object>> outcome = Match == null ? null : Match.Outcome(matchKey);
            if (outcome == null)
            {
                throw new Refusal(10009, "the match is not over");
            }
            Func<Dictionary<string, object>, int> net = p => (int)p["removedBlocks"] - (int)p["addedBlocks"];
            outcome.Sort((a, b) => (bool)a["winner"] != (bool)b["winner"] ? ((bool)a["winner"] ? -1 : 1) : net(b).CompareTo(net(a)));

            bool changed = false;
            JsonData records = new JsonData();
            records.SetJsonType(JsonType.Array);
            for (int place = 1; place <= outcome.Count; place++)
            {
                Dictionary<string, object> player = outcome[place - 1];
                JsonData state = Players().Find(p => (string)p["user"]["mid"] == (string)player["mid"]);
                if (state == null)
                {
                    continue;
                }
                JsonData match = state["match"];
                if ((!match.ContainsKey("lastMatchKey") || (string)match["lastMatchKey"] != matchKey))
                {
                    match["lastMatchKey"] = matchKey;
                    match[place == 1 ? "win" : "lose"] = (int)match[place == 1 ? "win" : "lose"] + 1;
                    match["exp"] = (int)match["exp"] + net(player);
                    match["level"] = 1 + (int)match["exp"] / 100;
                    match["score"] = (int)match["score"] + net(player) + 10 * (outcome.Count - place);
                    changed = true;
                }
                JsonData record = new JsonData();
                JsonData userMatch = Copy(match);
                userMatch["matchRanking"] = RankingRow(state, place, (int)match["score"]);
                record["userMatch"] = userMatch;
                record["playerOver"] = (bool)player["over"];
                record["playTime"] = (int)player["playTime"];
                record["remainBlocks"] = (int)player["removableBlocks"] - net(player);
                record["gainExp"] = net(player);
                records.Add(record);
            }
            result["matchResult"] = new JsonData();
            result["matchResult"]["userMatchRecords"] = records;
            return changed;
        }

        /// <summary>
        /// A player's row in a ranking: its place, score and profile, and its pet and costume (none).
        /// </summary>
        private static JsonData RankingRow(JsonData state, int ranking, int score)
        {
            JsonData lineFriend = new JsonData();
            lineFriend["mid"] = state["user"]["mid"];
            lineFriend["displayName"] = state["user"]["displayName"];
            lineFriend["pictureUrl"] = state["user"]["pictureUrl"];
            lineFriend["costume"] = new JsonData();
            lineFriend["costume"]["costumeId"] = string.Empty;
            lineFriend["costume"]["level"] = 0;
            JsonData pet = new JsonData();
            pet["pet"] = -1;
            pet["level"] = 0;
            JsonData row = new JsonData();
            row["ranking"] = ranking;
            row["score"] = score;
            row["lineFriend"] = lineFriend;
            row["userPet"] = pet;
            return row;
        }

        /// <summary>
        /// The states of the players this server keeps: the data's own and the other signed-in users'.
        /// </summary>
        private List<JsonData> Players()
        {
            List<JsonData> players = new List<JsonData> { Data["player"] };
            if (Data.ContainsKey("users"))
            {
                foreach (string mid in Data["users"].Keys)
                {
                    // Only a user who signed in has a state of its own.
                    if (Data["users"][mid].ContainsKey("match"))
                    {
                        players.Add(Data["users"][mid]);
                    }
                }
            }
            return players;
        }

        /// <summary>
        /// The players' match records (UserMatch) by score, highest first (then by mid), numbered from 1; the user's own is
        /// marked and answered as userMatch too. With a team number, only that team's players.
        /// </summary>
        private JsonData Ranking(JsonData mine, JsonData result, int team = 0)
        {
            List<JsonData> players = Players().FindAll(p => team == 0 || Team(p) == team);
            players.Sort((a, b) => Number(a["match"]["score"]) != Number(b["match"]["score"]) ? Number(b["match"]["score"]).CompareTo(Number(a["match"]["score"]))
                : string.CompareOrdinal((string)a["user"]["mid"], (string)b["user"]["mid"]));
            JsonData ranking = new JsonData();
            ranking.SetJsonType(JsonType.Array);
            for (int i = 0; i < players.Count; i++)
            {
                JsonData record = Copy(players[i]["match"]);
                JsonData rank = RankingRow(players[i], i + 1, (int)record["score"]);
                rank["mine"] = players[i] == mine;
                record["matchRanking"] = rank;
                ranking.Add(record);
                if (players[i] == mine)
                {
                    result["userMatch"] = record;
                }
            }
            return ranking;
        }

        /// <summary>
        /// Seconds until the weekly ranking resets, on Monday at 0:00 UTC.
        /// </summary>
        private static long RankingRemainSeconds()
        {
            DateTime now = DateTime.UtcNow;
            DateTime next = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7);
            if (next <= now)
            {
                next = next.AddDays(7);
            }
            return (long)(next - now).TotalSeconds;
        }
    }
}
