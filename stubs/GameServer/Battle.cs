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
            return changed;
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
        /// The players' match records (UserMatch) by score, highest first, numbered from 1; the user's own is
        /// marked and answered as userMatch too.
        /// </summary>
        private JsonData Ranking(JsonData mine, JsonData result)
        {
            List<JsonData> players = Players();
            players.Sort((a, b) => Number(b["match"]["score"]).CompareTo(Number(a["match"]["score"])));
            JsonData ranking = new JsonData();
            ranking.SetJsonType(JsonType.Array);
            for (int i = 0; i < players.Count; i++)
            {
                JsonData user = players[i]["user"];
                JsonData record = Copy(players[i]["match"]);
                JsonData lineFriend = new JsonData();
                lineFriend["mid"] = user["mid"];
                lineFriend["displayName"] = user["displayName"];
                lineFriend["pictureUrl"] = user["pictureUrl"];
                JsonData rank = new JsonData();
                rank["ranking"] = i + 1;
                rank["score"] = record["score"];
                rank["lineFriend"] = lineFriend;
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

        private static JsonData Copy(JsonData value)
        {
            JsonWriter writer = new JsonWriter();
            value.ToJson(writer);
            return JsonMapper.ToObject(writer.ToString());
        }
    }
}
