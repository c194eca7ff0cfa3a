// Stand-in for the game server's friends, key requests, profile, review and settings calls (and the stage info's friend ranking), and
// for the outside hosts the Player sends here (their pictures, the heartbeat).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        /// <summary>
        /// A blank 1 x 1 PNG: every picture of the outside hosts.
        /// </summary>
        private static readonly byte[] BlankImage =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x02, 0x00,
            0x00, 0x05, 0x00, 0x01, 0x7A, 0x5E, 0xAB, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
            0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>
        /// The heartbeat the game posts every few minutes after sign-in (to the outside host this server stands
        /// for): counted in the heartBeats of the state of the user it names (user_id), with that user.
        /// </summary>
        [Rule("/user/v1/heart-beat")]
        private bool HeartBeat(Dictionary<string, string> param, JsonData result)
        {
            caller = param.ContainsKey("user_id") ? param["user_id"] : null;
            if (!State.ContainsKey("heartBeats"))
            {
                State["heartBeats"] = new JsonData();
                State["heartBeats"].SetJsonType(JsonType.Object);
                State["heartBeats"]["count"] = 0;
            }
            State["heartBeats"]["count"] = (int)State["heartBeats"]["count"] + 1;
            State["heartBeats"]["user_id"] = param.ContainsKey("user_id") ? param["user_id"] : string.Empty;
            return true;
        }

        /// <summary>
        /// The friend of that mid among the state's friends (what the server knows of the player's friends), or null.
        /// </summary>
        private JsonData Friend(string mid)
        {
            if (State.ContainsKey("friends"))
            {
                foreach (JsonData friend in State["friends"])
                {
                    if ((string)friend["mid"] == mid)
                    {
                        return friend;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A state list of mids (heartsSent, heartsRequested), made empty when missing.
        /// </summary>
        private JsonData Mids(string name)
        {
            return Member(State, name, JsonType.Array);
        }

        private static bool Holds(JsonData list, string mid)
        {
            foreach (JsonData item in list)
            {
                if ((string)item == mid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The player's stars: the sum of the grades of the cleared stages.
        /// </summary>
        private int Stars()
        {
            int stars = 0;
            if (State.ContainsKey("clearGrades"))
            {
                foreach (JsonData grade in State["clearGrades"])
                {
                    stars += (int)Number(grade);
                }
            }
            return stars;
        }

        private static string Text(JsonData of, string name)
        {
            return of.ContainsKey(name) && of[name] != null ? of[name].ToString() : string.Empty;
        }

        /// <summary>
        /// A GameFriend of the reply: the player (from user) or a friend (from friends), with whether a heart may
        /// still be sent to or asked of the friend.
        /// </summary>
        private JsonData GameFriend(string mid)
        {
            JsonData user = State["user"];
            bool mine = mid == (string)user["mid"];
            JsonData of = mine ? user : Friend(mid);
            if (of == null)
            {
                throw new Refusal(923, "no such user");
            }
            JsonData friend = new JsonData();
            friend.SetJsonType(JsonType.Object);
            foreach (string name in new[] { "mid", "displayName", "displayNickName", "pictureUrl", "statusMessage", "activeProfilePictureId", "activeFrameId" })
            {
                friend[name] = Text(of, name);
            }
            friend["activeStage"] = (int)Number(of["activeStage"]);
            friend["enableHeartSend"] = !mine && !Holds(Mids("heartsSent"), mid);
            friend["enableHeartRequest"] = !mine && !Holds(Mids("heartsRequested"), mid);
            JsonData costume = new JsonData();
            costume.SetJsonType(JsonType.Object);
            costume["costumeId"] = of.ContainsKey("costume") ? Text(of["costume"], "costumeId") : string.Empty;
            costume["level"] = of.ContainsKey("costume") ? (int)Number(of["costume"]["level"]) : 0;
            friend["costume"] = costume;
            if (!mine && Holds(Mids("dormantFriends"), mid))
            {
                // A dormant friend (the state's dormantFriends): who asked it to wake up, and for how long the ask
                // still stands (a day from the player's ask, which the state keeps in wakeUps).
                JsonData info = new JsonData();
                info["wakeupMid"] = Holds(Mids("wakeUps"), mid) ? (string)user["mid"] : string.Empty;
                info["remainSeconds"] = Holds(Mids("wakeUps"), mid) ? 86400 : 0;
                friend["dormantWakeUpInfo"] = info;
            }
            return friend;
        }

        /// <summary>
        /// The week's star ranking among the player and the friends it names (friendMids, by comma): each one's
        /// stars (the player's from the grades of its cleared stages), the most first, equal stars sharing a rank.
        /// Last week's ranking is the data's (lastWeekStarRankings of the call's reply) unless the player keeps a record
        /// of last week (LastWeekStarRanking below).
        /// </summary>
        [Rule("/api/friend/ranking/star")]
        private bool StarRanking(Dictionary<string, string> param, JsonData result)
        {
            result["starRanking"] = Rankings(StarScores(param, Stars(), "stars"));
            result["wakeUpCount"] = Mids("wakeUps").Count;
            return false;
        }

        /// <summary>
        /// The player's stars (mine) and those of the friends the call names (friendMids, by comma) that the server
        /// knows with that member.
        /// </summary>
        private List<KeyValuePair<string, int>> StarScores(Dictionary<string, string> param, int mine, string member)
        {
            List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>();
            scores.Add(new KeyValuePair<string, int>((string)State["user"]["mid"], mine));
            foreach (string mid in FriendMids(param))
            {
                JsonData friend = Friend(mid);
                if (friend != null && friend.ContainsKey(member))
                {
                    scores.Add(new KeyValuePair<string, int>(mid, (int)Number(friend[member])));
                }
            }
            return scores;
        }

        /// <summary>
        /// The friends a call names (friendMids, by comma).
        /// </summary>
        private static string[] FriendMids(Dictionary<string, string> param)
        {
            return (param.ContainsKey("friendMids") ? param["friendMids"] : string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// A dormant friend (friendMid) asked to wake up: once for each friend, at most the star ranking's
        /// maxWakeUpCount; the player gets the dormant event's first reward, and the wake-ups counted since the
        /// event began (the ranking's cumulativeWakeUpCount and the player's) may reach a tier of its rewards.
        /// </summary>
        [Rule("/api/friend/wakeup")]
        private bool WakeUp(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("friendMid") ? param["friendMid"] : string.Empty;
            JsonData ranking = Data["calls"]["/api/friend/ranking/star"]["reply"];
            if (Friend(mid) == null || !Holds(Mids("dormantFriends"), mid))
            {
                throw new Refusal(923, "no such dormant friend");
            }
            if (Holds(Mids("wakeUps"), mid))
            {
                throw new Refusal(919, "this friend was asked to wake up already");
            }
            int max = ranking.ContainsKey("maxWakeUpCount") ? (int)Number(ranking["maxWakeUpCount"]) : 0;
            if (Mids("wakeUps").Count >= max)
            {
                throw new Refusal(919, "no wake-up left");
            }
            Mids("wakeUps").Add(mid);
            JsonData reward = ranking["dormantEvent"]["goodsList"][0];
            Give(reward);
            result["wakeUpReward"] = reward;
            result["wakeUpCount"] = Mids("wakeUps").Count;
            int cumulative = (ranking.ContainsKey("cumulativeWakeUpCount") ? (int)Number(ranking["cumulativeWakeUpCount"]) : 0) + Mids("wakeUps").Count;
            result["cumulativeWakeUpCount"] = cumulative;
            if (ranking.ContainsKey("cumulativeWakeUpRewardsMap") && ranking["cumulativeWakeUpRewardsMap"].ContainsKey(cumulative.ToString()))
            {
                JsonData tier = ranking["cumulativeWakeUpRewardsMap"][cumulative.ToString()];
                Give(tier);
                result["cumulativeWakeUpReward"] = tier;
            }
            result["dormantWakeUpInfo"] = GameFriend(mid)["dormantWakeUpInfo"];
            return true;
        }

        /// <summary>
        /// Rankings of the players' scores (mid, score): the best first, equal scores sharing a rank, the player's own marked.
        /// </summary>
        private JsonData Rankings(List<KeyValuePair<string, int>> scores)
        {
            scores.Sort((a, b) => b.Value.CompareTo(a.Value));
            JsonData rankings = new JsonData();
            rankings.SetJsonType(JsonType.Array);
            for (int i = 0; i < scores.Count; i++)
            {
                JsonData ranking = new JsonData();
                ranking["rank"] = i > 0 && scores[i].Value == scores[i - 1].Value ? (int)rankings[i - 1]["rank"] : i + 1;
                ranking["score"] = scores[i].Value;
                ranking["mine"] = scores[i].Key == (string)State["user"]["mid"];
                ranking["petCode"] = -1;
                ranking["gameFriend"] = GameFriend(scores[i].Key);
                rankings.Add(ranking);
            }
            return rankings;
        }

        /// <summary>
        /// The stage info's friend ranking: the friends the server knows who have a score on the stage and the
        /// player's best kept score on it (StageScores), the best first, equal scores sharing a rank; its first is the
        /// stage's best (bestRanking), as a clear answers it.
        /// </summary>
        [Rule("/api/stage")]
        private bool StageFriendRanking(Dictionary<string, string> param, JsonData result)
        {
            if (!result.ContainsKey("stageStatus") || !param.ContainsKey("stageNum"))
            {
                return false;
            }
            string stage = param["stageNum"];
            JsonData kept = State.ContainsKey("stageScores") ? State["stageScores"] : null;
            JsonData rankings = StageRankings(StageScores(stage, kept != null && kept.ContainsKey(stage) ? (int)Number(kept[stage]) : 0));
            result["stageStatus"]["friendRankings"] = rankings;
            result["stageStatus"]["bestRanking"] = rankings.Count > 0 ? rankings[0] : null;
            return false;
        }

        /// <summary>
        /// The scores on a stage of the friends who have one (their stageScores) and, beside them, the player's best
        /// (mine; left out where it is 0).
        /// </summary>
        private List<KeyValuePair<string, int>> StageScores(string stage, int mine)
        {
            List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>();
            JsonData friends = State.ContainsKey("friends") ? State["friends"] : JsonMapper.ToObject("[]");
            foreach (JsonData friend in friends)
            {
                if (friend.ContainsKey("stageScores") && friend["stageScores"].ContainsKey(stage))
                {
                    scores.Add(new KeyValuePair<string, int>((string)friend["mid"], (int)Number(friend["stageScores"][stage])));
                }
            }
            if (mine > 0)
            {
                scores.Add(new KeyValuePair<string, int>((string)State["user"]["mid"], mine));
            }
            return scores;
        }

        /// <summary>
        /// A stage's ranking as the stage info and a clear show it: the first three of the scores, and the player's
        /// own as a fourth row where it is below them.
        /// </summary>
        private JsonData StageRankings(List<KeyValuePair<string, int>> scores)
        {
            JsonData all = Rankings(scores);
            JsonData shown = new JsonData();
            shown.SetJsonType(JsonType.Array);
            for (int i = 0; i < all.Count; i++)
            {
                if (i < 3 || (bool)all[i]["mine"])
                {
                    shown.Add(all[i]);
                }
            }
            return shown;
        }

        /// <summary>
        /// A heart sent to a friend (receiverMid): once a day for each friend; the friend's hearts count it.
        /// </summary>
        [Rule("/api/friend/heart/send")]
        private bool SendHeart(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("receiverMid") ? param["receiverMid"] : string.Empty;
            JsonData friend = Friend(mid);
            if (friend == null)
            {
                throw new Refusal(923, "no such user");
            }
            if (Holds(Mids("heartsSent"), mid))
            {
                throw new Refusal(919, "a heart was sent to this friend today");
            }
            Mids("heartsSent").Add(mid);
            friend["hearts"] = (friend.ContainsKey("hearts") ? (int)Number(friend["hearts"]) : 0) + 1;
            return true;
        }

        /// <summary>
        /// Page pageNo (from 1) of pageSize of the platform's friends that the client sends (friends, a JSON list of
        /// mid and displayName), each marked invited when the player invited it (the state's invitedFriends), with
        /// the invitation rewards' tiers (the data's cumulativeInviteRewards, by invite count).
        /// </summary>
        [Rule("/api/friend/list")]
        private bool LineFriends(Dictionary<string, string> param, JsonData result)
        {
            JsonData friends = JsonMapper.ToObject(param.ContainsKey("friends") ? param["friends"] : "[]");
            int size = int.Parse(param["pageSize"]);
            int start = (int.Parse(param["pageNo"]) - 1) * size;
            JsonData page = new JsonData();
            page.SetJsonType(JsonType.Array);
            for (int i = start; i < Math.Min(friends.Count, start + size); i++)
            {
                friends[i]["invited"] = Holds(Mids("invitedFriends"), (string)friends[i]["mid"]);
                page.Add(friends[i]);
            }
            JsonData container = new JsonData();
            container["start"] = start;
            container["count"] = page.Count;
            container["total"] = friends.Count;
            container["lineFriends"] = page;
            result["lineFriendContainer"] = container;
            result["cumulativeInviteRewards"] = Data["cumulativeInviteRewards"];
            return false;
        }

        /// <summary>
        /// An invitation sent to a friend (receiverMid): once for each friend, kept in invitedFriends and counted in the
        /// user's inviteCount; the count reaching a tier of cumulativeInviteRewards gives that tier's diamonds
        /// (rewardType 4), answered as inviteReward.
        /// </summary>
        [Rule("/api/friend/invite")]
        private bool Invite(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("receiverMid") ? param["receiverMid"] : string.Empty;
            if (mid.Length == 0)
            {
                throw new Refusal(923, "no such user");
            }
            if (Holds(Mids("invitedFriends"), mid))
            {
                throw new Refusal(919, "this friend was invited already");
            }
            Mids("invitedFriends").Add(mid);
            JsonData user = State["user"];
            user["inviteCount"] = (int)Number(user["inviteCount"]) + 1;
            string count = user["inviteCount"].ToString();
            if (Data["cumulativeInviteRewards"].ContainsKey(count))
            {
                JsonData tier = Data["cumulativeInviteRewards"][count];
                if ((int)tier["rewardType"] == 4)
                {
                    Change("2", (int)Number(tier["amount"]));
                }
                result["inviteReward"] = tier;
            }
            return true;
        }

        /// <summary>
        /// A heart asked of a friend (receiverMid): once a day for each friend, kept in heartsRequested.
        /// </summary>
        [Rule("/api/friend/heart/request")]
        private bool RequestHeart(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("receiverMid") ? param["receiverMid"] : string.Empty;
            if (Friend(mid) == null)
            {
                throw new Refusal(923, "no such user");
            }
            if (Holds(Mids("heartsRequested"), mid))
            {
                throw new Refusal(919, "a heart was asked of this friend today");
            }
            Mids("heartsRequested").Add(mid);
            return true;
        }

        /// <summary>
        /// The profile of the player or of a friend (friendMid): the GameFriend with its stars and battle record.
        /// </summary>
        [Rule("/api/friend/profile")]
        private bool FriendProfile(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("friendMid") ? param["friendMid"] : string.Empty;
            bool mine = mid == (string)State["user"]["mid"];
            JsonData profile = GameFriend(mid);
            JsonData of = mine ? State["user"] : Friend(mid);
            JsonData adventure = new JsonData();
            adventure["star"] = mine ? Stars() : (int)Number(of["stars"]);
            profile["adventureModeProfile"] = adventure;
            JsonData match = new JsonData();
            foreach (string name in new[] { "win", "lose", "level" })
            {
                match[name] = of.ContainsKey(name) ? (int)Number(of[name]) : 0;
            }
            profile["matchModeProfile"] = match;
            result["gameFriendProfile"] = profile;
            return false;
        }

        /// <summary>
        /// The pictures a player may wear (the data's profilePictures) and those the player owns.
        /// </summary>
        [Rule("/api/user/profile/picture/meta")]
        private bool ProfilePictureMeta(Dictionary<string, string> param, JsonData result)
        {
            result["profilePictureMeta"] = Data["profilePictures"];
            result["userProfilePictureMeta"] = State["user"]["ownProfilePictures"];
            return false;
        }

        /// <summary>
        /// Wears an owned picture (id; empty: the sign-in's photo again); it is no longer new.
        /// </summary>
        [Rule("/api/user/profile/picture")]
        private bool ChangeProfilePicture(Dictionary<string, string> param, JsonData result)
        {
            string id = param.ContainsKey("id") ? param["id"] : string.Empty;
            JsonData user = State["user"];
            JsonData owned = null;
            foreach (JsonData picture in user["ownProfilePictures"])
            {
                if ((string)picture["profilePictureId"] == id)
                {
                    owned = picture;
                }
            }
            if (id.Length > 0 && owned == null)
            {
                throw new Refusal(903, "the player does not own this picture");
            }
            if (owned != null)
            {
                owned["newProfilePicture"] = false;
            }
            user["activeUserProfilePicture"] = owned;
            user["activeProfilePictureId"] = id;
            return true;
        }

        /// <summary>
        /// A new nickname (displayNickName), refused when its length is outside the data's nicknameLength.
        /// </summary>
        [Rule("/api/user/nickname")]
        private bool ChangeNickName(Dictionary<string, string> param, JsonData result)
        {
            string name = param.ContainsKey("displayNickName") ? param["displayNickName"] : string.Empty;
            if (name.Length < (int)Data["nicknameLength"]["min"] || name.Length > (int)Data["nicknameLength"]["max"])
            {
                throw new Refusal(1026, "nickname length");
            }
            State["user"]["displayNickName"] = name;
            return true;
        }

        /// <summary>
        /// A stage's rank up shared on the timeline: the share's reward (the data's shareRewards), once for the
        /// rank up the stage's saved result found (sharesDue).
        /// </summary>
        [Rule("/api/stage/share/rankup")]
        private bool ShareRankUp(Dictionary<string, string> param, JsonData result)
        {
            return ClaimShare("rankup", param);
        }

        /// <summary>
        /// A stage's top of the friend ranking shared: its reward, once for the result that reached it.
        /// </summary>
        [Rule("/api/stage/share/toprank")]
        private bool ShareTopRank(Dictionary<string, string> param, JsonData result)
        {
            return ClaimShare("toprank", param);
        }

        /// <summary>
        /// The friend met on the stage the clear opened, told: its reward, once for that clear.
        /// </summary>
        [Rule("/api/friend/companion/share")]
        private bool ShareCompanion(Dictionary<string, string> param, JsonData result)
        {
            return ClaimShare("companion", param);
        }

        private bool ClaimShare(string kind, Dictionary<string, string> param)
        {
            string stage = param.ContainsKey("stageNum") ? param["stageNum"] : string.Empty;
            if (!State.ContainsKey("sharesDue") || !State["sharesDue"].ContainsKey(kind) || State["sharesDue"][kind].ToString() != stage || stage.Length == 0)
            {
                throw new Refusal(922, "no reward waits");
            }
            State["sharesDue"][kind] = string.Empty;
            JsonData reward = Data["shareRewards"][kind];
            Give(reward);
            return true;
        }

        /// <summary>
        /// Where the friends the World names (friendMids, by comma) are on the map: the friends the server knows, by
        /// their activeStage (friendsLocations: stage number to its friends).
        /// </summary>
        [Rule("/api/world")]
        private bool FriendsLocations(Dictionary<string, string> param, JsonData result)
        {
            JsonData locations = new JsonData();
            locations.SetJsonType(JsonType.Object);
            foreach (string mid in FriendMids(param))
            {
                JsonData friend = Friend(mid);
                if (friend != null)
                {
                    Member(locations, friend["activeStage"].ToString(), JsonType.Array).Add(GameFriend(mid));
                }
            }
            result["friendsLocations"] = locations;
            return false;
        }


        /// <summary>
        /// Last week's star ranking among the player and the friends the call names (friendMids, by comma), by the
        /// stars each had when the week ended (the player's lastWeekStar record, the friends' lastWeekStars), with the
        /// player's place; null when the player keeps no record of last week.
        /// </summary>
        private JsonData LastWeekStarRankings(Dictionary<string, string> param, out int place)
        {
            place = 0;
            if (!State.ContainsKey("lastWeekStar") || State["lastWeekStar"] == null)
            {
                return null;
            }
            JsonData rankings = Rankings(StarScores(param, (int)Number(State["lastWeekStar"]["stars"]), "lastWeekStars"));
            foreach (JsonData ranking in rankings)
            {
                place = (bool)ranking["mine"] ? (int)ranking["rank"] : place;
            }
            return rankings;
        }

        /// <summary>
        /// Last week's star ranking (current false), from the player's record of last week.
        /// </summary>
        [Rule("/api/friend/ranking/star")]
        private bool LastWeekStarRanking(Dictionary<string, string> param, JsonData result)
        {
            int place;
            JsonData rankings = LastWeekStarRankings(param, out place);
            if (rankings != null && param.ContainsKey("current") && param["current"].ToLower() == "false")
            {
                result["lastWeekStarRankings"] = rankings;
            }
            return false;
        }

        /// <summary>
        /// Last week's star ranking, once after the week ends: the World's call answers it (lastWeekStarRankings) with
        /// the random box of the player's place (rankingCheckReward, the data's starRankingRewards by place; none past
        /// them), given to the player; the record keeps that it was given (rewarded).
        /// </summary>
        [Rule("/api/world")]
        private bool LastWeekStarReward(Dictionary<string, string> param, JsonData result)
        {
            int place;
            JsonData rankings = LastWeekStarRankings(param, out place);
            if (rankings == null || (State["lastWeekStar"].ContainsKey("rewarded") && (bool)State["lastWeekStar"]["rewarded"]))
            {
                return false;
            }
            State["lastWeekStar"]["rewarded"] = true;
            result["lastWeekStarRankings"] = rankings;
            if (place <= Data["starRankingRewards"].Count)
            {
                JsonData reward = Data["starRankingRewards"][place - 1];
                Give(reward);
                result["rankingCheckReward"] = reward;
            }
            return true;
        }

        /// <summary>
        /// A list (posts, gateKeys) of a user's state, made empty when missing: the main player's own, another user's
        /// users[mid], which the user's first call keeps over its copy of the player's state.
        /// </summary>
        private JsonData ListOf(string mid, string name)
        {
            JsonData of = mid == (string)Data["player"]["user"]["mid"] ? Data["player"] : Member(Member(Data, "users"), mid);
            return Member(of, name, JsonType.Array);
        }

        /// <summary>
        /// A user's profile as a post's or a key's sender or a friend's shows it: mid, names and picture.
        /// </summary>
        private static JsonData Profile(JsonData user)
        {
            JsonData profile = new JsonData();
            foreach (string name in new[] { "mid", "displayName", "displayNickName", "pictureUrl" })
            {
                profile[name] = Text(user, name);
            }
            return profile;
        }

        /// <summary>
        /// A key for the gate of the player's active world asked of a friend (receiverMid): a KEY_REQUEST post from
        /// the player in the friend's mailbox, once for each world while it waits there.
        /// </summary>
        [Rule("/api/friend/key/request")]
        private bool RequestKey(Dictionary<string, string> param, JsonData result)
        {
            string mid = param.ContainsKey("receiverMid") ? param["receiverMid"] : string.Empty;
            if (Friend(mid) == null)
            {
                throw new Refusal(923, "no such user");
            }
            int world = (int)Number(State["user"]["activeWorld"]);
            JsonData mailbox = ListOf(mid, "posts");
            foreach (JsonData waiting in mailbox)
            {
                if ((int)waiting["postType"] == 7 && (string)waiting["sender"]["mid"] == (string)State["user"]["mid"] && (int)waiting["worldNum"] == world)
                {
                    throw new Refusal(919, "a key for this gate was asked of this friend already");
                }
            }
            JsonData post = JsonMapper.ToObject("{\"title\": \"\", \"content\": \"\", \"sendDtm\": 0, \"remainSeconds\": 86400, \"postAttachments\": []}");
            post["postId"] = "key" + world + "-" + (string)State["user"]["mid"];
            post["postType"] = 7;
            post["worldNum"] = world;
            post["sender"] = Profile(State["user"]);
            post["lineFriend"] = Profile(State["user"]);
            mailbox.Add(post);
            return true;
        }

        /// <summary>
        /// A friend's key request received from the mailbox (a KEY_REQUEST post taken): the friend who asked gets the
        /// key, from the player, for the gate of the world it asked for (its gateKeys).
        /// </summary>
        [Rule("/api/post/receive")]
        private bool SendKey(Dictionary<string, string> param, JsonData result)
        {
            if (!result.ContainsKey("post") || (int)result["post"]["postType"] != 7)
            {
                return false;
            }
            JsonData key = new JsonData();
            key["worldNum"] = result["post"]["worldNum"];
            key["sender"] = Profile(State["user"]);
            ListOf((string)result["post"]["sender"]["mid"], "gateKeys").Add(key);
            return true;
        }

        /// <summary>
        /// The store review that the review popup sends: kept once (the user's reviewed), with the reward of the
        /// review event that the gate's opening offers (its goodsType and amount); another is refused.
        /// </summary>
        [Rule("/api/user/review")]
        private bool Review(Dictionary<string, string> param, JsonData result)
        {
            JsonData user = State["user"];
            if (user.ContainsKey("reviewed") && (bool)user["reviewed"])
            {
                throw new Refusal(936, "reviewed already");
            }
            user["reviewed"] = true;
            JsonData review = Data["calls"]["/api/gate/open"]["reply"]["marketReviewEvent"];
            Give(review);
            return true;
        }

        /// <summary>
        /// The frames a player may wear (the data's profileFrames) and those the player owns.
        /// </summary>
        [Rule("/api/user/profile/frame/meta")]
        private bool ProfileFrameMeta(Dictionary<string, string> param, JsonData result)
        {
            result["frameMeta"] = Data["profileFrames"];
            result["userFrameMeta"] = State["user"]["ownFrames"];
            return false;
        }

        /// <summary>
        /// Wears an owned frame (id); it is no longer new. A frame the player does not own is refused.
        /// </summary>
        [Rule("/api/user/profile/frame")]
        private bool ChangeProfileFrame(Dictionary<string, string> param, JsonData result)
        {
            string id = param.ContainsKey("id") ? param["id"] : string.Empty;
            JsonData user = State["user"];
            JsonData owned = CollectionElement(user["ownFrames"], "frameId", id);
            if (owned == null)
            {
                throw new Refusal(903, "the player does not own this frame");
            }
            owned["newFrame"] = false;
            user["activeUserFrame"] = owned;
            user["activeFrameId"] = id;
            return true;
        }
    }
}
