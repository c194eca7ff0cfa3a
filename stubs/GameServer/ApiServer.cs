// Stand-in for the game's API server: one player's data in a JSON file, answered on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Answers each call (a POST to its path) from data/player.json, which is copied to a working
    /// folder per start. Its members:
    /// - "player": the stored state (user, posts, products...), in the members of the reply.
    /// - "stages": per stage number, what the stage calls answer (playMap, stageStatus).
    /// - "calls": per path (else "default"), what the reply holds and what the call stores:
    ///   "reply" literal members; "player" state members copied in; "stage" merges
    ///   stages[stageNum]; "code" answers that error code instead; "echo" fills a (dotted) member
    ///   the data leaves out from a parameter; "store" writes parameters to user members; "spend"
    ///   takes goods (type: amount); "buy" finds the product named by productId in a state list
    ///   (or map of lists), takes its price and gives its goods (answered as purchaseResults), refusing
    ///   a store product and a price above the balance; "remove" takes the element that
    ///   the parameter names out of a state list, answers it as "as" and gives its "gain" goods;
    ///   "save" keeps the parameters in a state member by stageNum; "clear" (a dotted member of
    ///   the reply, the grade), where the parameter cleared is true, counts stageNum cleared with
    ///   that grade in clearGrades (the best kept) and maxClearedStage, and opens the stage after it.
    /// - "goods": the user members a goods type counts in; "prices": the goods type each purchase
    ///   method pays with.
    /// "{url}" and "{ws}" in a reply become this server's address. GET /bundles/NAME_V{version}.unity3d.zip
    /// serves the asset bundles that /api/service/check lists; any path ending in .png a blank image (the
    /// pictures of the outside hosts that the Player sends here).
    /// The data's other files (data/*.json, by name) add their members to player.json's, one area of the game each.
    /// A call whose reply follows a rule of the server (a score, a draw, a ranking) has a [Rule(path)] method
    /// in this class's other files: it fills the reply from the parameters and State, after the steps above and
    /// before "clear", and tells whether it changed the state; it throws Refusal to answer an error code.
    /// </summary>
    public partial class ApiServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;
        private readonly JsonData data;
        private readonly object gate = new object();

        public string Url { get; private set; }

        /// <summary>
        /// Where the calls about matches and pushes go, with this player's user (see MatchServer).
        /// </summary>
        public MatchServer Match { get; set; }

        /// <summary>
        /// The working copy of the data, as the calls have changed it.
        /// </summary>
        public string DataFile { get { return dataFile; } }

        private ApiServer(string dataFile)
        {
            this.dataFile = dataFile;
            data = JsonMapper.ToObject(File.ReadAllText(dataFile));
            foreach (System.Reflection.MethodInfo method in typeof(ApiServer).GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                foreach (RuleAttribute rule in method.GetCustomAttributes(typeof(RuleAttribute), false))
                {
                    Func<Dictionary<string, string>, JsonData, bool> next = (Func<Dictionary<string, string>, JsonData, bool>)method.CreateDelegate(typeof(Func<Dictionary<string, string>, JsonData, bool>), this);
                    Func<Dictionary<string, string>, JsonData, bool> before;
                    // Two areas' rules of one call both run, in turn.
                    rules[rule.Path] = rules.TryGetValue(rule.Path, out before) ? (param, result) => before(param, result) | next(param, result) : next;
                }
            }
        }

        private readonly Dictionary<string, Func<Dictionary<string, string>, JsonData, bool>> rules = new Dictionary<string, Func<Dictionary<string, string>, JsonData, bool>>();

        /// <summary>
        /// Marks a method (Dictionary&lt;string, string&gt; param, JsonData result) → bool as the rule of the call at Path.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
        protected sealed class RuleAttribute : Attribute
        {
            public readonly string Path;
            public RuleAttribute(string path) { Path = path; }
        }

        /// <summary>
        /// Thrown by a rule: the call answers this error code.
        /// </summary>
        protected sealed class Refusal : Exception
        {
            public readonly int Code;
            public Refusal(int code, string message) : base(message) { Code = code; }
        }

        /// <summary>
        /// The stored state of the player the call is for: "player" for the data's own user and for a
        /// call that names none; another signed-in user's is users[mid], made at its first call as
        /// a copy of "player" under its own mid, with what the data's users[mid] already held over it.
        /// </summary>
        protected JsonData State
        {
            get
            {
                JsonData player = data["player"];
                if (caller == null || caller == (string)player["user"]["mid"])
                {
                    return player;
                }
                if (!data.ContainsKey("users"))
                {
                    data["users"] = new JsonData();
                    data["users"].SetJsonType(JsonType.Object);
                }
                JsonData users = data["users"];
                if (!users.ContainsKey(caller) || !users[caller].ContainsKey("user") || !users[caller]["user"].ContainsKey("mid"))
                {
                    // JsonData.ToJson() keeps the text of its first call: a writer takes the state as it is now.
                    JsonWriter copy = new JsonWriter();
                    player.ToJson(copy);
                    JsonData state = JsonMapper.ToObject(copy.ToString());
                    state["user"]["mid"] = caller;
                    state["user"]["sessionKey"] = "s" + caller;
                    if (users.ContainsKey(caller))
                    {
                        MergeInto(state, users[caller]);
                    }
                    users[caller] = state;
                }
                return users[caller];
            }
        }

        /// <summary>
        /// The user the call being answered is for: the sign-in's userId, else the session's mid header.
        /// </summary>
        private string caller;

        /// <summary>
        /// The whole data: State, stages, calls, goods, prices and the other areas' members.
        /// </summary>
        protected JsonData Data { get { return data; } }

        /// <summary>
        /// player.json with the members of the folder's other data files (by name) added: an object's
        /// members are merged, anything else is replaced.
        /// </summary>
        public static JsonData ReadData(string dataFolder)
        {
            JsonData merged = JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataFolder, "player.json")));
            string[] files = Directory.GetFiles(dataFolder, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Path.GetFileName(file) != "player.json")
                {
                    MergeInto(merged, JsonMapper.ToObject(File.ReadAllText(file)));
                }
            }
            return merged;
        }

        private static void MergeInto(JsonData to, JsonData from)
        {
            foreach (string key in from.Keys)
            {
                if (to.ContainsKey(key) && to[key] != null && to[key].IsObject && from[key] != null && from[key].IsObject)
                {
                    MergeInto(to[key], from[key]);
                }
                else
                {
                    to[key] = from[key];
                }
            }
        }

        /// <summary>
        /// dataFolder holds player.json (default: the data folder next to this assembly); it is
        /// copied to a fresh working folder, so the run never changes it.
        /// </summary>
        public static ApiServer Start(string dataFolder = null)
        {
            if (dataFolder == null)
            {
                dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
            }
            string work = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            string file = Path.Combine(work, "player.json");
            JsonWriter merged = new JsonWriter();
            ReadData(dataFolder).ToJson(merged);
            File.WriteAllText(file, merged.ToString());

            ApiServer server = new ApiServer(file);
            server.Url = "http://127.0.0.1:" + Listener.Start(server.listener, "ApiServer", context =>
            {
                // A reply to a client that went away, or after Stop, is dropped.
                try { server.Answer(context); }
                catch (ObjectDisposedException) { }
                catch (HttpListenerException) { }
                catch (InvalidOperationException) { }
            });
            return server;
        }

        /// <summary>
        /// Closes the port and drops the working copy of the data.
        /// </summary>
        public void Stop()
        {
            listener.Close();
            lock (gate)
            {
                Directory.Delete(Path.GetDirectoryName(dataFile), true);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string path = context.Request.Url.AbsolutePath;
            byte[] bytes;
            try
            {
                lock (gate)
                {
                    Dictionary<string, string> param = ReadParams(body, context.Request.ContentType);
                    caller = param.ContainsKey("userId") && param["userId"].Length > 0 ? param["userId"] : context.Request.Headers["mid"];
                    bytes = path.StartsWith("/bundles/") ? BundleFile(path.Substring("/bundles/".Length))
                        : path.EndsWith(".png") ? BlankImage
                        : Match != null && Match.Answers(path) ? Encoding.UTF8.GetBytes(Match.Reply(path, param, State["user"], data["battle"]["match"]))
                        : Encoding.UTF8.GetBytes(Reply(path, param).Replace("{url}", Url).Replace("{ws}", "ws" + Url.Substring(4)));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ApiServer> " + path + ": " + e.Message);
                context.Response.StatusCode = 500;
                context.Response.Close();
                return;
            }
            if (bytes == null || !path.StartsWith("/bundles/"))
            {
                Console.WriteLine("[GameServer] " + path + (bytes == null ? " 404" : string.Empty));
            }
            if (bytes == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            context.Response.ContentType = path.StartsWith("/bundles/") ? "application/zip" : path.EndsWith(".png") ? "image/png" : "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// A form (name=value&amp;...) or a JSON object (a stored result sent again; text before
        /// its first brace is skipped).
        /// </summary>
        private static Dictionary<string, string> ReadParams(string body, string contentType)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            int brace = body.IndexOf('{');
            if (contentType != null && contentType.StartsWith("application/json") && brace >= 0)
            {
                JsonData json = JsonMapper.ToObject(body.Substring(brace));
                foreach (string key in json.Keys)
                {
                    result[key] = json[key] == null ? string.Empty : json[key].ToString();
                }
                return result;
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                result[name] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return result;
        }

        private string Reply(string path, Dictionary<string, string> param)
        {
            JsonData calls = data["calls"];
            JsonData call = calls.ContainsKey(path) ? calls[path] : calls["default"];
            JsonData player = State;

            if (call.ContainsKey("code"))
            {
                return Response((int)call["code"], "error", null);
            }

            bool changed = false;
            if (call.ContainsKey("store"))
            {
                foreach (string name in call["store"].Keys)
                {
                    if (param.ContainsKey(name))
                    {
                        player["user"][(string)call["store"][name]] = Value(param[name]);
                        changed = true;
                    }
                }
            }
            if (call.ContainsKey("spend"))
            {
                foreach (string goods in call["spend"].Keys)
                {
                    Change(goods, -(int)call["spend"][goods]);
                }
                changed = true;
            }
            if (call.ContainsKey("save") && param.ContainsKey("stageNum"))
            {
                string member = (string)call["save"];
                if (!player.ContainsKey(member))
                {
                    player[member] = new JsonData();
                    player[member].SetJsonType(JsonType.Object);
                }
                JsonData saved = new JsonData();
                saved.SetJsonType(JsonType.Object);
                foreach (KeyValuePair<string, string> kv in param)
                {
                    saved[kv.Key] = kv.Value;
                }
                player[member][param["stageNum"]] = saved;
                changed = true;
            }

            JsonData result = new JsonData();
            result.SetJsonType(JsonType.Object);
            if (call.ContainsKey("buy"))
            {
                JsonData product = Find(player[(string)call["buy"]], "productId", param);
                if (product == null)
                {
                    return Response(922, "no such product", null);
                }
                // A store product is paid at the store, which never pays here; the others are refused when
                // the user holds less than the price, as the server keeps balances from going below zero.
                string method = product["purchaseMethod"].ToString();
                if (!data["prices"].ContainsKey(method))
                {
                    return Response(922, "a store product", null);
                }
                string price = (string)data["prices"][method];
                if (Balance(price) < Number(product["salePrice"]))
                {
                    return Response(price == "1" ? 910 : 909, "too few goods", null);
                }
                JsonData sale = SaleOf(player[(string)call["buy"]], product);
                if (sale != null && !CountBuy(sale))
                {
                    return Response(926, "bought up to the limit", null);
                }
                Change(price, -(int)Number(product["salePrice"]));
                Change(product["goodsType"].ToString(), (int)Number(product["totalGoodsAmount"]));
                result["product"] = product;
                // What the purchase gave, as the client lists it.
                result["purchaseResults"] = JsonMapper.ToObject("[{\"goodsType\":" + product["goodsType"].ToJson() + ",\"amount\":" + product["totalGoodsAmount"].ToJson() + "}]");
                changed = true;
            }
            if (call.ContainsKey("remove"))
            {
                JsonData remove = call["remove"];
                JsonData list = player[(string)remove["list"]];
                string key = (string)remove["key"];
                JsonData kept = new JsonData();
                kept.SetJsonType(JsonType.Array);
                for (int i = 0; i < list.Count; i++)
                {
                    if (param.ContainsKey(key) && list[i][key].ToString() == param[key])
                    {
                        result[(string)remove["as"]] = list[i];
                        if (remove.ContainsKey("gain") && list[i].ContainsKey((string)remove["gain"]))
                        {
                            foreach (JsonData goods in list[i][(string)remove["gain"]])
                            {
                                Change(goods["attachmentType"].ToString(), (int)Number(goods["amount"]));
                            }
                        }
                    }
                    else
                    {
                        kept.Add(list[i]);
                    }
                }
                player[(string)remove["list"]] = kept;
                changed = true;
            }
            if (call.ContainsKey("player"))
            {
                foreach (JsonData name in call["player"])
                {
                    if (player.ContainsKey((string)name))
                    {
                        result[(string)name] = player[(string)name];
                    }
                }
            }
            if (call.ContainsKey("stage") && param.ContainsKey("stageNum") && data["stages"].ContainsKey(param["stageNum"]))
            {
                Merge(result, data["stages"][param["stageNum"]]);
            }
            if (call.ContainsKey("reply"))
            {
                Merge(result, call["reply"]);
            }
            if (call.ContainsKey("echo"))
            {
                foreach (string member in call["echo"].Keys)
                {
                    string name = (string)call["echo"][member];
                    if (param.ContainsKey(name))
                    {
                        Echo(result, member, Value(param[name]));
                    }
                }
            }

            Func<Dictionary<string, string>, JsonData, bool> rule;
            if (rules.TryGetValue(path, out rule))
            {
                try
                {
                    changed |= rule(param, result);
                }
                catch (Refusal refusal)
                {
                    return Response(refusal.Code, refusal.Message, null);
                }
            }

            if (call.ContainsKey("clear") && param.ContainsKey("stageNum") && param.ContainsKey("cleared") && param["cleared"].ToLower() == "true")
            {
                JsonData grade = result;
                foreach (string part in ((string)call["clear"]).Split('.'))
                {
                    grade = grade[part];
                }
                Clear(param["stageNum"], (int)Number(grade));
                changed = true;
            }

            if (changed)
            {
                // JsonData.ToJson() keeps the text of its first call, which misses later changes.
                JsonWriter writer = new JsonWriter();
                data.ToJson(writer);
                // Written aside and moved in, so that a reader never finds the file half written.
                File.WriteAllText(dataFile + ".tmp", writer.ToString());
                File.Move(dataFile + ".tmp", dataFile, true);
            }
            return Response(200, string.Empty, result);
        }

        /// <summary>
        /// Counts a stage cleared with a grade: player.clearGrades holds the best grade a stage from
        /// stage 1 (0 for one not cleared), where the stage info reads it (Worlds.cs), and the user's
        /// maxClearedStage and activeStage move on to it and the stage after it.
        /// </summary>
        private void Clear(string stageNum, int grade)
        {
            JsonData player = State;
            JsonData user = player["user"];
            int stage = int.Parse(stageNum);
            // The quest world's stages (10001 on), the grand prix's and the magic tower's count in their own state (Worlds.cs).
            if (stage > QuestStageBase)
            {
                return;
            }
            if (!player.ContainsKey("clearGrades"))
            {
                player["clearGrades"] = new JsonData();
                player["clearGrades"].SetJsonType(JsonType.Array);
            }
            while (player["clearGrades"].Count < stage)
            {
                player["clearGrades"].Add(0);
            }
            player["clearGrades"][stage - 1] = Math.Max((int)Number(player["clearGrades"][stage - 1]), grade);
            user["maxClearedStage"] = Math.Max((int)Number(user["maxClearedStage"]), stage);
            user["activeStage"] = Math.Max((int)Number(user["activeStage"]), stage + 1);
        }

        /// <summary>
        /// An asset bundle file NAME_V{version}.unity3d.zip of the list that service/check answers:
        /// a zip of NAME.unity3d holding as many (blank) bytes as the list's checksum, the size the
        /// client checks.
        /// </summary>
        private byte[] BundleFile(string fileName)
        {
            foreach (JsonData info in data["calls"]["/api/service/check"]["reply"]["assetBundleInfos"])
            {
                if (fileName != (string)info["bundleName"] + "_V" + (int)info["version"] + ".unity3d.zip")
                {
                    continue;
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    using (Stream entry = zip.CreateEntry((string)info["bundleName"] + ".unity3d").Open())
                    {
                        entry.Write(new byte[(int)info["checksum"]], 0, (int)info["checksum"]);
                    }
                    return stream.ToArray();
                }
            }
            return null;
        }

        private static string Response(int code, string msg, JsonData result)
        {
            JsonData response = new JsonData();
            response.SetJsonType(JsonType.Object);
            response["code"] = code;
            response["msg"] = msg;
            response["result"] = result;
            return response.ToJson();
        }

        /// <summary>
        /// Copies the members of from into to (a copy, so later changes of the reply do not reach
        /// the data).
        /// </summary>
        private static void Merge(JsonData to, JsonData from)
        {
            foreach (string key in from.Keys)
            {
                to[key] = Copy(from[key]);
            }
        }

        /// <summary>
        /// A copy of a part of the data, as it is now (JsonData.ToJson() keeps the text of its first call),
        /// so that a reply does not share the state's objects.
        /// </summary>
        protected static JsonData Copy(JsonData value)
        {
            if (value == null)
            {
                return null;
            }
            JsonWriter writer = new JsonWriter();
            value.ToJson(writer);
            return JsonMapper.ToObject("[" + writer.ToString() + "]")[0];
        }

        /// <summary>
        /// Sets a dotted member ("gameResult.cleared") only where the data left it out.
        /// </summary>
        private static void Echo(JsonData result, string member, JsonData value)
        {
            string[] parts = member.Split('.');
            JsonData node = result;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!node.ContainsKey(parts[i]) || node[parts[i]] == null)
                {
                    node[parts[i]] = new JsonData();
                    node[parts[i]].SetJsonType(JsonType.Object);
                }
                node = node[parts[i]];
            }
            string last = parts[parts.Length - 1];
            if (!node.ContainsKey(last) || node[last] == null)
            {
                node[last] = value;
            }
        }

        /// <summary>
        /// Adds delta (negative: takes) to each user member that the data's "goods" lists for this
        /// goods type.
        /// </summary>
        private void Change(string goodsType, int delta)
        {
            JsonData user = State["user"];
            if (!data["goods"].ContainsKey(goodsType))
            {
                return;
            }
            foreach (JsonData member in data["goods"][goodsType])
            {
                user[(string)member] = (int)Number(user[(string)member]) + delta;
            }
        }

        /// <summary>
        /// How many of a goods type the user holds: the most that a user member of it counts.
        /// </summary>
        private double Balance(string goodsType)
        {
            double most = 0;
            foreach (JsonData member in data["goods"][goodsType])
            {
                most = Math.Max(most, Number(State["user"][(string)member]));
            }
            return most;
        }

        private static double Number(JsonData value)
        {
            return value.IsDouble ? (double)value : value.IsLong ? (long)value : (int)value;
        }

        /// <summary>
        /// The element of list (or of the lists of a map) whose key member equals the parameter
        /// of the same name; of a list of limited sales, the product that a sale holds.
        /// </summary>
        private static JsonData Find(JsonData list, string key, Dictionary<string, string> param)
        {
            if (list != null && list.IsObject)
            {
                foreach (string name in list.Keys)
                {
                    JsonData found = Find(list[name], key, param);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            for (int i = 0; list != null && i < list.Count; i++)
            {
                // A limited sale holds its product.
                JsonData item = list[i].ContainsKey("product") ? list[i]["product"] : list[i];
                if (param.ContainsKey(key) && item[key].ToString() == param[key])
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The limited sale of list (a list of limited sales; else none) that holds product.
        /// </summary>
        private static JsonData SaleOf(JsonData list, JsonData product)
        {
            for (int i = 0; list.IsArray && i < list.Count; i++)
            {
                if (list[i].ContainsKey("product") && ReferenceEquals(list[i]["product"], product))
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts one more buy of a limited sale, sold up to its limitedBuyCount times (0: no limit); past it,
        /// false and nothing counted.
        /// </summary>
        private static bool CountBuy(JsonData sale)
        {
            if ((int)sale["limitedBuyCount"] > 0 && (int)sale["userBoughtCount"] >= (int)sale["limitedBuyCount"])
            {
                return false;
            }
            sale["userBoughtCount"] = (int)sale["userBoughtCount"] + 1;
            return true;
        }

        /// <summary>
        /// A form value as JSON: true/false as a bool, a whole number as a number, else text.
        /// </summary>
        private static JsonData Value(string text)
        {
            bool b;
            int n;
            if (bool.TryParse(text, out b))
            {
                return new JsonData(b);
            }
            if (int.TryParse(text, out n))
            {
                return new JsonData(n);
            }
            return new JsonData(text);
        }
    }
}
