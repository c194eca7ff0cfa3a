using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// Two players on loopback, each a copy of the game with its own engine (the second one loaded
/// into its own load context), making a battle through MatchLobby, the Match*Mode, MatchClient and
/// PushClient, against the API, match and push server stand-ins.
/// </summary>
[Collection("engine")]
public class BattleMatchTests
{
    /// <summary>
    /// One player: its lobby and room listener writes what it hears as lines.
    /// </summary>
    public class Side : IMatchLobbyListener, IMatchRoomListener
    {
        private readonly List<string> heard = new List<string>();
        private MatchRoom room;

        public void Start(string apiUrl)
        {
            EngineLoop.Reset();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Battle");
            Frame();
            new GameObject("SharedData").AddComponent<SharedData>();
            SharedData.instance.gameServerHost = apiUrl;
            ApiRequest.Login2(new Hashtable { { "accessToken", "t" } }).Call(r => heard.Add("login"));
            MatchLobby.instance.AddListener(this);
        }

        public void Frame() { EngineLoop.Frame(1f / 60f); }
        public bool Heard(string line) { return heard.Contains(line); }
        public string Dump() { return string.Join(", ", heard); }
        public bool PushReady() { return PushClient.instance.isClientReady; }
        public void WaitInvitations() { MatchLobby.instance.isReady = true; MatchLobby.instance.Init(true); }
        public void MatchMaking() { MatchLobby.instance.Init(false); MatchLobby.instance.MatchMaking(MatchDifficulty.EASY, 2); }
        public void Invite(string mid) { MatchLobby.instance.Invite(MatchDifficulty.EASY, mid); }
        public void Accept() { MatchLobby.instance.Accept(); }
        public void Deny() { MatchLobby.instance.Deny(); }
        public void Progress(int removed) { room.removedBlocks = removed; }

        /// <summary>
        /// As the game scene does: the room takes the match and the player says it is ready.
        /// </summary>
        public void EnterRoom()
        {
            MatchLobby.instance.PrepareForIngame();
            room = new GameObject("GameManager").AddComponent<MatchRoom>();
            room.AddListener(this);
            room.SetReadyParameter("{}");
        }

        public void OnInvitationSuccess(string matchKey, Result result) { heard.Add("invited"); }
        public void OnInvitationError(string matchKey, ApiErrorType errorType) { heard.Add("invitation error"); }
        public void OnInvitationArrive(MatchInvitation invitation) { heard.Add("arrive " + invitation.inviterMid); }
        public void OnInvitationDeny(MatchInvitation invitation) { heard.Add("deny " + invitation.denyReason); }
        public void OnInvitationCancel(string matchKey) { heard.Add("cancel"); }
        public void OnModeChange() { }
        public void OnMatchStateChange(MatchMode matchMode) { heard.Add("state " + matchMode.matchState.code); }
        public void OnMatchEstablish() { heard.Add("establish"); }
        public void OnMatchCancel() { heard.Add("match cancel"); }
        public void OnDuplicatedUser() { heard.Add("duplicated"); }
        public void OnError(int code) { heard.Add("error " + code); }
        public void OnCountdown(float remain) { if (remain <= 0) heard.Add("start"); }
        public void OnTimer(float elapsed) { }
        public void OnBroadcast(MatchPlayer fromPlayer, string msg) { }
        public void OnEnd(List<MatchPlayer> matchPlayers) { heard.Add("end"); }
        public void OnSave() { }
        public void OnWaitingRematch() { }
        public void OnRematch(string rematchKey) { }
        public void OnClose() { }
        public void OnCancel() { }

        public void OnProgressChange(MatchState matchState)
        {
            foreach (MatchPlayer player in matchState.players)
            {
                heard.Add("progress " + player.mid + " " + player.removedBlocks);
            }
        }
    }

    /// <summary>
    /// The second player's copy of the game, engine and stand-ins, so its statics are its own.
    /// </summary>
    private class SecondPlayer : AssemblyLoadContext
    {
        private readonly AssemblyDependencyResolver resolver = new AssemblyDependencyResolver(typeof(Side).Assembly.Location);

        protected override Assembly Load(AssemblyName name)
        {
            if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name.StartsWith("xunit"))
            {
                return null;
            }
            string path = resolver.ResolveAssemblyToPath(name);
            return path == null ? null : LoadFromAssemblyPath(path);
        }
    }

    /// <summary>
    /// Calls a Side of either copy by name.
    /// </summary>
    private class Remote
    {
        private readonly object side;

        public Remote(Type type) { side = Activator.CreateInstance(type); }
        public object Call(string method, params object[] args) { return side.GetType().GetMethod(method).Invoke(side, args); }
        public bool Heard(string line) { return (bool)Call("Heard", line); }
    }

    private readonly MatchServer match = MatchServer.Start();
    private readonly Remote a = new Remote(typeof(Side));
    private readonly Remote b = new Remote(new SecondPlayer().LoadFromAssemblyPath(typeof(Side).Assembly.Location).GetType(typeof(Side).FullName));

    private ApiServer StartApi(string mid)
    {
        ApiServer api = ApiServer.Start(TestServerData.FolderWith(data => data["player"]["user"]["mid"] = mid));
        api.Match = match;
        return api;
    }

    private void Until(Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++)
        {
            a.Call("Frame");
            b.Call("Frame");
            Thread.Sleep(2);
        }
        Assert.True(done(), "a: " + a.Call("Dump") + " / b: " + b.Call("Dump"));
    }

    private void Run(Action play)
    {
        ApiServer apiA = StartApi("u0001"), apiB = StartApi("u0002");
        try
        {
            a.Call("Start", apiA.Url);
            b.Call("Start", apiB.Url);
            Until(() => a.Heard("login") && b.Heard("login"));
            play();
        }
        finally
        {
            apiA.Stop();
            apiB.Stop();
            match.Stop();
            // The first player's objects (its SharedData naming the stopped server) go, as the Player's shutdown does.
            EngineLoop.Reset();
        }
    }

    [Fact]
    public void RandomMatchReachesTheRoomAndBothSeeTheOthersProgress()
    {
        Run(() =>
        {
            a.Call("MatchMaking");
            Until(() => a.Heard("state WAITING_MM"));
            b.Call("MatchMaking");
            Until(() => a.Heard("establish") && b.Heard("establish"));

            a.Call("EnterRoom");
            b.Call("EnterRoom");
            Until(() => a.Heard("start") && b.Heard("start"));
            Until(() => a.Heard("progress u0001 0") && b.Heard("progress u0002 0"));

            a.Call("Progress", 6);
            b.Call("Progress", 4);
            Until(() => b.Heard("progress u0001 6") && a.Heard("progress u0002 4"));
        });
    }

    [Fact]
    public void AcceptedInvitationMakesTheMatch()
    {
        Run(() =>
        {
            b.Call("WaitInvitations");
            Until(() => (bool)b.Call("PushReady"));
            a.Call("Invite", "u0002");
            Until(() => a.Heard("invited") && b.Heard("arrive u0001"));

            b.Call("Accept");
            Until(() => a.Heard("establish") && b.Heard("establish"));
        });
    }

    [Fact]
    public void DeniedInvitationReachesTheInviter()
    {
        Run(() =>
        {
            b.Call("WaitInvitations");
            Until(() => (bool)b.Call("PushReady"));
            a.Call("Invite", "u0002");
            Until(() => b.Heard("arrive u0001") && (bool)a.Call("PushReady"));

            b.Call("Deny");
            Until(() => a.Heard("deny deny"));
            Assert.False(a.Heard("establish"));
        });
    }
}
