// Stand-in for the game's match server and push server: websocket endpoints /match and /push on 127.0.0.1, and the API calls that make matches and invitations.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Keeps the rooms of the matches and the players' push connections; shared by the API servers
    /// of all players (each ApiServer is one player, and passes its calls about matches here with
    /// that player's user). A room takes the players who join with the token that the API gave,
    /// relays each player's ready, progress, broadcasts and states to the others, counts the
    /// countdown and the time limit, and ends when the time is up or a player has removed the
    /// match's blocks. A room of the infinite blocks mode (the battle's match settings, battle.match
    /// of the API server's data: matchMode, maxBlocks, blockGenerations) counts the blocks its
    /// generations have made since the start; a player with maxBlocks on its board is over, and the
    /// match ends when one player is left. The push side delivers invitations and denies to the player they name.
    /// </summary>
    public class MatchServer
    {
        // MatchStateCode of the client, by number.
        private const int EMPTY = 0, CANCELED = 1, CLOSED = 2, END = 3, PLAYING = 4, READY0 = 5, READY1 = 6,
            WAITING_INVITEES = 7, WAITING_MM = 8, WAITING_REMATCH_PLAYERS = 9;

        private const int INFINITE = 1;

        private const int SUCCESS = 200;
        private const int MP_INVAILD_OR_EXPIRED_TOKEN = 10003;
        private const int MP_MATCH_IS_FULL = 10007;
        private const int MP_NOT_MATCH_PLAYER = 10009;
        private const int MP_REQUIRES_LOGIN = 10012;

        private const int TIME_LIMIT = 60;
        private const int REMOVABLE_BLOCKS = 40;
        private const int COUNTDOWN_MS = 3000;
        private const double INVITATION_TIMEOUT = 30;

        private class Connection
        {
            public WebSocket socket;
            public readonly object sendLock = new object();
            public string mid;
            public Room room;
        }

        private class Player
        {
            public string mid;
            public JsonData user;
            public bool ready;
            public string readyParam;
            public int removedBlocks;
            public int addedBlocks;
            public bool winner;
            public bool over;
            public long playTime;
            public bool rematch;
            public Connection connection;
        }

        private class Room
        {
            public string matchKey;
            public int matchType;
            public int difficulty;
            public int numUser;
            public string inviterMid;
            public string inviteeMid;
            public int code;
            public long beginTime;
            public long endTime;
            public int seq;
            public string nextMatchKey;
            public int removableBlocks = REMOVABLE_BLOCKS;
            public JsonData settings;
            public int totalGeneratedBlocks;
            public Timer timer;
            public Timer generationTimer;
            public readonly List<Player> players = new List<Player>();
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private readonly Dictionary<string, string[]> joinTokens = new Dictionary<string, string[]>();
        private readonly Dictionary<string, JsonData> users = new Dictionary<string, JsonData>();
        private readonly Dictionary<string, string> pushTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Connection> pushConnections = new Dictionary<string, Connection>();
        private int lastId;

        public string Url { get; private set; }

        public static MatchServer Start()
        {
            MatchServer server = new MatchServer();
            server.Url = "ws://127.0.0.1:" + Listener.Start(server.listener, "MatchServer", server.Run);
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// The API calls that this server answers for the API server.
        /// </summary>
        public bool Answers(string path)
        {
            return path.StartsWith("/api/match/") && !path.StartsWith("/api/match/game/") && !path.StartsWith("/api/match/ranking")
                && !path.StartsWith("/api/match/reward") && !path.StartsWith("/api/match/privacy") && !path.StartsWith("/api/match/friend")
                || path == "/api/push/token";
        }

        /// <summary>
        /// Answers an API call of the player whose user (mid, displayName, pictureUrl) is given, with
        /// the battle's match settings for a new room: a whole reply, code and result.
        /// </summary>
        public string Reply(string path, Dictionary<string, string> param, JsonData user, JsonData settings)
        {
            lock (gate)
            {
                string mid = (string)user["mid"];
                users[mid] = user;
                Dictionary<string, object> result = new Dictionary<string, object>();
                Room room;
                switch (path)
                {
                    case "/api/push/token":
                        string pushToken = NewId("p");
                        pushTokens[pushToken] = mid;
                        result["pushLoginToken"] = new Dictionary<string, object> { { "uri", Url + "/push" }, { "token", pushToken } };
                        break;

                    case "/api/match/create":
                        room = param.ContainsKey("maxPlayer") ? FindOrOpenRandomRoom(int.Parse(param["maxPlayer"]), settings) : OpenRoom(2, 2, WAITING_INVITEES, mid, settings);
                        result["matchJoinToken"] = JoinToken(room, mid);
                        break;

                    case "/api/match/invite":
                        if (!rooms.TryGetValue(Param(param, "matchKey"), out room) || room.inviterMid != mid)
                        {
                            return Response(MP_NOT_MATCH_PLAYER, "no such match", null);
                        }
                        room.inviteeMid = Param(param, "inviteeMid");
                        Push(room.inviteeMid, "onMatchInvitationArrive", Invitation(room, null));
                        break;

                    case "/api/match/invitation/accept":
                        if (!rooms.TryGetValue(Param(param, "matchKey"), out room) || room.inviteeMid != mid || room.code != WAITING_INVITEES)
                        {
                            return Response(MP_MATCH_IS_FULL, "invitation closed", null);
                        }
                        result["matchJoinToken"] = JoinToken(room, mid);
                        break;

                    case "/api/match/invitation/deny":
                        if (rooms.TryGetValue(Param(param, "matchKey"), out room) && room.inviteeMid == mid)
                        {
                            Push(room.inviterMid, "onMatchInvitationDeny", Invitation(room, Param(param, "reason")));
                            room.inviteeMid = null;
                        }
                        break;

                    case "/api/match/rematch":
                        if (!rooms.TryGetValue(Param(param, "matchKey"), out room) || room.nextMatchKey == null)
                        {
                            return Response(MP_NOT_MATCH_PLAYER, "no rematch", null);
                        }
                        result["matchJoinToken"] = JoinToken(rooms[room.nextMatchKey], mid);
                        break;
                }
                return Response(SUCCESS, string.Empty, result);
            }
        }

        /// <summary>
        /// The game of the match starts on the board the API server dealt: a player who removes its blocks ends it
        /// (the infinite blocks mode deals its board itself).
        /// </summary>
        public void SetRemovableBlocks(string matchKey, int removableBlocks)
        {
            lock (gate)
            {
                Room room;
                if (matchKey != null && rooms.TryGetValue(matchKey, out room) && !Infinite(room))
                {
                    room.removableBlocks = removableBlocks;
                }
            }
        }

        /// <summary>
        /// The players of an ended match (mid, removedBlocks, addedBlocks, winner, over and the seconds it played, the match's removableBlocks), none while it is not over.
        /// </summary>
        public List<Dictionary<string, object>> Outcome(string matchKey)
        {
            lock (gate)
            {
                Room room;
                if (matchKey == null || !rooms.TryGetValue(matchKey, out room) || room.code != END && room.code != WAITING_REMATCH_PLAYERS && room.code != CLOSED)
                {
                    return null;
                }
                return room.players.ConvertAll(p => new Dictionary<string, object>
                {
                    { "mid", p.mid }, { "removedBlocks", p.removedBlocks }, { "addedBlocks", p.addedBlocks }, { "winner", p.winner }, { "removableBlocks", room.removableBlocks },
                    { "over", p.over }, { "playTime", (int)(p.playTime - room.beginTime) / 1000 },
                });
            }
        }

        private static string Param(Dictionary<string, string> param, string name)
        {
            return param.ContainsKey(name) ? param[name] : null;
        }

        private string NewId(string prefix)
        {
            return prefix + (++lastId).ToString("D4");
        }

        private Room OpenRoom(int matchType, int numUser, int code, string inviterMid, JsonData settings)
        {
            Room room = new Room { matchKey = NewId("m"), matchType = matchType, numUser = numUser, code = code, inviterMid = inviterMid, settings = settings };
            rooms[room.matchKey] = room;
            return room;
        }

        /// <summary>
        /// A random match waiting for players of this number, else a new one.
        /// </summary>
        private Room FindOrOpenRandomRoom(int numUser, JsonData settings)
        {
            foreach (Room room in rooms.Values)
            {
                if (room.code == WAITING_MM && room.numUser == numUser && room.players.Count + Reserved(room) < numUser)
                {
                    return room;
                }
            }
            return OpenRoom(1, numUser, WAITING_MM, null, settings);
        }

        private int Reserved(Room room)
        {
            int count = 0;
            foreach (string[] token in joinTokens.Values)
            {
                if (token[0] == room.matchKey && room.players.Find(p => p.mid == token[1]) == null)
                {
                    count++;
                }
            }
            return count;
        }

        private Dictionary<string, object> JoinToken(Room room, string mid)
        {
            string token = NewId("t");
            joinTokens[token] = new[] { room.matchKey, mid };
            return new Dictionary<string, object>
            {
                { "matchKey", room.matchKey }, { "uri", Url + "/match" }, { "token", token },
                { "key", Convert.ToBase64String(new byte[16]) },
            };
        }

        private Dictionary<string, object> Invitation(Room room, string denyReason)
        {
            JsonData inviter = users.ContainsKey(room.inviterMid) ? users[room.inviterMid] : null;
            return new Dictionary<string, object>
            {
                { "matchKey", room.matchKey }, { "difficulty", room.difficulty }, { "inviterMid", room.inviterMid },
                { "inviteeMid", room.inviteeMid }, { "timeout", INVITATION_TIMEOUT }, { "denyReason", denyReason },
                { "inviterDisplayName", inviter != null && inviter.ContainsKey("displayName") ? (string)inviter["displayName"] : room.inviterMid },
                { "inviterPictureUrl", inviter != null && inviter.ContainsKey("pictureUrl") ? (string)inviter["pictureUrl"] : string.Empty },
            };
        }

        private void Push(string mid, string name, object content)
        {
            Connection connection;
            if (mid != null && pushConnections.TryGetValue(mid, out connection))
            {
                Send(connection, new Dictionary<string, object>
                {
                    { "method", "onPush" }, { "time", Now() }, { "pushChannel", "match" },
                    { "pushContent", new Dictionary<string, object> { { name, content } } },
                });
            }
        }

        #region websocket

        private void Run(HttpListenerContext context)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            bool push = context.Request.Url.AbsolutePath == "/push";
            Connection connection = new Connection();
            try
            {
                connection.socket = context.AcceptWebSocketAsync(null).GetAwaiter().GetResult().WebSocket;
                byte[] buffer = new byte[64 * 1024];
                StringBuilder text = new StringBuilder();
                while (connection.socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult received = connection.socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        lock (connection.sendLock)
                        {
                            connection.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).GetAwaiter().GetResult();
                        }
                        break;
                    }
                    text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                    if (!received.EndOfMessage)
                    {
                        continue;
                    }
                    JsonData request = JsonMapper.ToObject(text.ToString());
                    text.Clear();
                    lock (gate)
                    {
                        if (push)
                        {
                            OnPushRequest(connection, request);
                        }
                        else
                        {
                            OnMatchRequest(connection, request);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("MatchServer> " + e.Message);
            }
            lock (gate)
            {
                OnDisconnect(connection, push);
            }
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private void Send(Connection connection, Dictionary<string, object> message)
        {
            // A writer of one's own writes the JsonData in the message (the match settings) as it writes the rest.
            JsonWriter writer = new JsonWriter();
            JsonMapper.ToJson(message, writer);
            byte[] bytes = Encoding.UTF8.GetBytes(writer.ToString());
            try
            {
                lock (connection.sendLock)
                {
                    connection.socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Answer(Connection connection, JsonData request, int code, object result)
        {
            Send(connection, new Dictionary<string, object>
            {
                { "id", long.Parse(request["id"].ToString()) }, { "time", Now() }, { "code", code },
                { "msg", code == SUCCESS ? string.Empty : "error " + code }, { "result", result },
            });
        }

        private static JsonData Param(JsonData request, string name)
        {
            JsonData param = request.ContainsKey("param") ? request["param"] : null;
            return param != null && param.IsObject && param.ContainsKey(name) ? param[name] : null;
        }

        #endregion

        #region push

        private void OnPushRequest(Connection connection, JsonData request)
        {
            switch ((string)request["method"])
            {
                case "login":
                    string mid;
                    JsonData token = Param(request, "token");
                    if (token == null || !pushTokens.TryGetValue((string)token, out mid) || mid != (string)Param(request, "mid"))
                    {
                        Answer(connection, request, MP_INVAILD_OR_EXPIRED_TOKEN, null);
                        return;
                    }
                    Connection old;
                    if (pushConnections.TryGetValue(mid, out old) && old != connection)
                    {
                        Send(old, new Dictionary<string, object> { { "method", "onDuplicatedUser" }, { "time", Now() }, { "param", new Dictionary<string, object>() } });
                    }
                    connection.mid = mid;
                    pushConnections[mid] = connection;
                    Answer(connection, request, SUCCESS, new Dictionary<string, object> { { "pingInterval", 10.0 } });
                    break;

                case "setReady":
                case "ping":
                    Answer(connection, request, SUCCESS, null);
                    break;

                default:
                    Answer(connection, request, connection.mid == null ? MP_REQUIRES_LOGIN : SUCCESS, null);
                    break;
            }
        }

        #endregion

        #region match

        private void OnMatchRequest(Connection connection, JsonData request)
        {
            string method = (string)request["method"];
            if (method == "ping")
            {
                Answer(connection, request, SUCCESS, null);
                return;
            }
            if (method == "join")
            {
                Join(connection, request);
                return;
            }
            Room room = connection.room;
            Player me = room == null ? null : room.players.Find(p => p.mid == connection.mid);
            if (me == null)
            {
                Answer(connection, request, MP_REQUIRES_LOGIN, null);
                return;
            }
            switch (method)
            {
                case "setReadyEx":
                    me.ready = true;
                    me.readyParam = (string)Param(request, "readyParam");
                    Answer(connection, request, SUCCESS, null);
                    if (room.code == READY0 && room.players.TrueForAll(p => p.ready))
                    {
                        room.code = READY1;
                        room.beginTime = Now() + COUNTDOWN_MS;
                        room.timer = new Timer(_ => { lock (gate) { Begin(room); } }, null, COUNTDOWN_MS, Timeout.Infinite);
                    }
                    NotifyState(room, null, false);
                    break;

                case "setProgress":
                    me.removedBlocks = (int)Param(request, "removedBlocks");
                    me.addedBlocks = (int)Param(request, "addedBlocks");
                    Answer(connection, request, SUCCESS, null);
                    if (room.code != PLAYING)
                    {
                        break;
                    }
                    if (!Infinite(room) && me.removedBlocks - me.addedBlocks >= room.removableBlocks)
                    {
                        End(room);
                    }
                    else
                    {
                        NotifyState(room, null, true);
                    }
                    break;

                case "broadcast":
                    Answer(connection, request, SUCCESS, null);
                    room.seq++;
                    foreach (Player other in room.players)
                    {
                        if (other != me && other.connection != null)
                        {
                            Send(other.connection, new Dictionary<string, object>
                            {
                                { "method", "onBroadcast" }, { "time", Now() },
                                { "param", new Dictionary<string, object> { { "seq", room.seq }, { "from", me.mid }, { "message", (string)Param(request, "message") } } },
                            });
                        }
                    }
                    break;

                case "setRematch":
                    Answer(connection, request, SUCCESS, null);
                    if (room.code != END && room.code != WAITING_REMATCH_PLAYERS)
                    {
                        break;
                    }
                    me.rematch = true;
                    room.code = WAITING_REMATCH_PLAYERS;
                    if (room.players.TrueForAll(p => p.rematch))
                    {
                        room.code = CLOSED;
                        room.nextMatchKey = OpenRoom(room.matchType, room.numUser, WAITING_INVITEES, room.inviterMid, room.settings).matchKey;
                    }
                    NotifyState(room, null, false);
                    break;

                default:
                    Answer(connection, request, SUCCESS, null);
                    break;
            }
        }

        private void Join(Connection connection, JsonData request)
        {
            string[] token;
            JsonData tokenText = Param(request, "token");
            if (tokenText == null || !joinTokens.TryGetValue((string)tokenText, out token)
                || token[0] != (string)Param(request, "matchKey") || token[1] != (string)Param(request, "mid"))
            {
                Answer(connection, request, MP_INVAILD_OR_EXPIRED_TOKEN, null);
                return;
            }
            Room room = rooms[token[0]];
            Player me = room.players.Find(p => p.mid == token[1]);
            if (me == null)
            {
                if (room.players.Count >= room.numUser || (room.code != WAITING_INVITEES && room.code != WAITING_MM))
                {
                    Answer(connection, request, MP_MATCH_IS_FULL, null);
                    return;
                }
                me = new Player { mid = token[1], user = users.ContainsKey(token[1]) ? users[token[1]] : null };
                room.players.Add(me);
            }
            else if (me.connection != null && me.connection != connection)
            {
                Send(me.connection, new Dictionary<string, object> { { "method", "onDuplicatedUser" }, { "time", Now() }, { "param", new Dictionary<string, object>() } });
                me.connection.room = null;
            }
            me.connection = connection;
            connection.mid = me.mid;
            connection.room = room;
            if (room.players.Count == room.numUser && (room.code == WAITING_INVITEES || room.code == WAITING_MM))
            {
                room.code = READY0;
            }
            Answer(connection, request, SUCCESS, new Dictionary<string, object>
            {
                { "match", Match(room) }, { "matchState", State(room) },
                { "pingInterval", 10.0 }, { "progressInterval", 1.0 }, { "progressInitialDelay", 0.0 }, { "saveDelay", 1.0 },
            });
            NotifyState(room, me, false);
        }

        private void Begin(Room room)
        {
            if (room.code != READY1)
            {
                return;
            }
            room.code = PLAYING;
            room.endTime = room.beginTime + TIME_LIMIT * 1000L;
            room.timer = new Timer(_ => { lock (gate) { End(room); } }, null, (int)Math.Max(0, room.endTime - Now()), Timeout.Infinite);
            if (Infinite(room))
            {
                room.totalGeneratedBlocks = room.removableBlocks;
                room.generationTimer = new Timer(_ => { lock (gate) { Generate(room); } }, null, 1000, 1000);
            }
            NotifyState(room, null, true);
        }

        private static bool Infinite(Room room)
        {
            return (int)room.settings["matchMode"] == INFINITE;
        }

        /// <summary>
        /// Once a second of an infinite blocks match: the blocks of the generations whose second has come; a
        /// player whose board holds maxBlocks (what it was dealt and was made, and what it added, less what it
        /// removed) is over, and the match ends when one player or none is left.
        /// </summary>
        private void Generate(Room room)
        {
            if (room.code != PLAYING)
            {
                return;
            }
            int total = room.removableBlocks;
            foreach (JsonData generation in room.settings["blockGenerations"])
            {
                if ((int)generation["second"] * 1000L <= Now() - room.beginTime)
                {
                    foreach (string category in generation["blockCategory"].Keys)
                    {
                        total += (int)generation["blockCategory"][category];
                    }
                }
            }
            room.totalGeneratedBlocks = total;
            foreach (Player player in room.players)
            {
                if (!player.over && total + player.addedBlocks - player.removedBlocks >= (int)room.settings["maxBlocks"])
                {
                    player.over = true;
                    player.playTime = Now();
                }
            }
            if (room.players.FindAll(p => !p.over).Count <= 1)
            {
                End(room);
            }
            else
            {
                NotifyState(room, null, true);
            }
        }

        /// <summary>
        /// The match ends: the player who removed the most blocks (less those added) wins; in the infinite
        /// blocks mode, of those not over.
        /// </summary>
        private void End(Room room)
        {
            if (room.code != PLAYING)
            {
                return;
            }
            room.code = END;
            if (room.generationTimer != null)
            {
                room.generationTimer.Dispose();
            }
            Player best = null;
            foreach (Player player in room.players)
            {
                if (!player.over)
                {
                    player.playTime = Now();
                }
                if (best == null || best.over && !player.over
                    || best.over == player.over && player.removedBlocks - player.addedBlocks > best.removedBlocks - best.addedBlocks)
                {
                    best = player;
                }
            }
            if (best != null)
            {
                best.winner = true;
            }
            NotifyState(room, null, true);
        }

        private void OnDisconnect(Connection connection, bool push)
        {
            if (push)
            {
                Connection current;
                if (connection.mid != null && pushConnections.TryGetValue(connection.mid, out current) && current == connection)
                {
                    pushConnections.Remove(connection.mid);
                }
                return;
            }
            Room room = connection.room;
            Player me = room == null ? null : room.players.Find(p => p.connection == connection);
            if (me == null)
            {
                return;
            }
            me.connection = null;
            if (room.code == WAITING_INVITEES || room.code == WAITING_MM)
            {
                room.players.Remove(me);
                if (room.code == WAITING_INVITEES && me.mid == room.inviterMid && room.inviteeMid != null)
                {
                    Push(room.inviteeMid, "onMatchInvitationCancel", room.matchKey);
                    room.inviteeMid = null;
                }
            }
            NotifyState(room, null, false);
        }

        /// <summary>
        /// Sends the room's state to its players (but except); with blocks, the players' counts too.
        /// </summary>
        private void NotifyState(Room room, Player except, bool blocks)
        {
            Dictionary<string, object> param = new Dictionary<string, object> { { "matchState", State(room) } };
            if (blocks)
            {
                List<object> removed = new List<object>();
                List<object> added = new List<object>();
                foreach (Player player in room.players)
                {
                    removed.Add(player.removedBlocks);
                    added.Add(player.addedBlocks);
                }
                param["removedBlocks"] = removed;
                param["addedBlocks"] = added;
                param["totalBlocks"] = room.totalGeneratedBlocks;
            }
            foreach (Player player in room.players)
            {
                if (player != except && player.connection != null)
                {
                    Send(player.connection, new Dictionary<string, object> { { "method", "onMatchStateChange" }, { "time", Now() }, { "param", param } });
                }
            }
        }

        private Dictionary<string, object> Match(Room room)
        {
            return new Dictionary<string, object>
            {
                { "matchKey", room.matchKey }, { "uri", Url + "/match" }, { "matchType", room.matchType }, { "difficulty", room.difficulty },
                { "inviterMid", room.inviterMid }, { "numUser", room.numUser }, { "timeLimit", TIME_LIMIT },
                { "removableBlocks", room.removableBlocks }, { "matchMode", room.settings["matchMode"] }, { "maxBlocks", room.settings["maxBlocks"] },
                { "blockGenerations", room.settings["blockGenerations"] }, { "existMapBorderOfInfiniteMode", room.settings["existMapBorderOfInfiniteMode"] },
            };
        }

        private Dictionary<string, object> State(Room room)
        {
            List<object> players = new List<object>();
            foreach (Player player in room.players)
            {
                Dictionary<string, object> userMatch = UserMatch(player);
                players.Add(new Dictionary<string, object>
                {
                    { "mid", player.mid }, { "ready", player.ready }, { "online", player.connection != null },
                    { "removedBlocks", player.removedBlocks }, { "addedBlocks", player.addedBlocks }, { "winner", player.winner },
                    { "over", player.over }, { "readyParam", player.readyParam }, { "userMatchJson", JsonMapper.ToJson(userMatch) }, { "userMatch", userMatch },
                });
            }
            return new Dictionary<string, object>
            {
                { "code", room.code }, { "players", players }, { "inviterMid", room.inviterMid }, { "maxPlayer", room.numUser },
                { "timeLimit", TIME_LIMIT }, { "removableBlocks", room.removableBlocks }, { "beginTime", room.beginTime }, { "endTime", room.endTime },
                { "rematchable", room.code == CLOSED && room.nextMatchKey != null }, { "savable", room.code == END }, { "totalGeneratedBlocks", room.totalGeneratedBlocks },
            };
        }

        /// <summary>
        /// The player as the others see it: level and the profile of its user.
        /// </summary>
        private static Dictionary<string, object> UserMatch(Player player)
        {
            JsonData user = player.user;
            Dictionary<string, object> lineFriend = new Dictionary<string, object>
            {
                { "mid", player.mid },
                { "displayName", user != null && user.ContainsKey("displayName") ? (string)user["displayName"] : player.mid },
                { "pictureUrl", user != null && user.ContainsKey("pictureUrl") ? (string)user["pictureUrl"] : string.Empty },
            };
            return new Dictionary<string, object>
            {
                { "level", 1 }, { "matchGrade", 1 },
                { "matchRanking", new Dictionary<string, object> { { "ranking", 0 }, { "score", 0 }, { "lineFriend", lineFriend } } },
            };
        }

        #endregion

        private static string Response(int code, string msg, object result)
        {
            return JsonMapper.ToJson(new Dictionary<string, object> { { "code", code }, { "msg", msg }, { "result", result } });
        }
    }
}
