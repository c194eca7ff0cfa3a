using System;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// Battle from the Player's start, with a second player (u0002) in the same run against the same servers.
/// </summary>
[Collection("engine")]
public class BattleJobTests : PlayerRun
{
    // Starts the Player as `--input INPUT --second-player u0002 SECOND` does; with a change to the server's data, against
    // a server (and match server) started on that data.
    void StartTwo(string input, string second, string dataPath = null, JsonData dataValue = null)
    {
        if (dataPath != null)
        {
            server = ServerWith((dataPath, dataValue));
            server.Match = GameServer.MatchServer.Start();
        }
        Start(input, second: second);
    }

    // The names the first player's waiting room shows, slot by slot.
    static string[] WaitingRoom()
    {
        GameObject list = GameObject.Find("UI Root/Battle/BattleWaitingRoomUI/List");
        return list == null ? new string[0] : Array.ConvertAll(list.GetComponentsInChildren<UILabel>(), n => n.text);
    }

    // The spades the server keeps for a user (-1 while it keeps none of its own).
    int Spades(string mid)
    {
        JsonData kept = KeptData();
        JsonData state = mid == "u0001" ? kept["player"] : kept.ContainsKey("users") && kept["users"].ContainsKey(mid) ? kept["users"][mid] : null;
        return state == null ? -1 : (int)state["user"]["totalSpade"];
    }

    [Fact]
    public void TwoPlayersMeetInARandomBattleFromTheWorldMenuPlayItAndSeeTheResult()
    {
        StartTwo("battle.txt", "battle2.txt");

        // A first battle: the battle tutorial's pages, then the rank screen and the team the server chose.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/TutorialPagesLayer") != null, 30f));
        Assert.Equal("Battle", ActiveScene());
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleTeamSelectLayer") != null, 10f));
        Assert.Contains("BattleTeamSelectLayer", SecondScreen());

        // Both look for a random battle of two: the waiting room shows them both, on both screens.
        Assert.True(Player.RunUntil(() => string.Join(",", WaitingRoom()) == "Player,Rival", 20f));
        Assert.True(Player.RunUntil(() => SecondScreen().Contains("userNameUi screen(360,640) [UILabel text=\"Player\"]"), 5f));
        Assert.Contains("userNameUi screen(360,640) [UILabel text=\"Rival\"]", SecondScreen());

        // The server keeps each user's data apart: each one's team (the one of fewest members: the first to ask gets 1) and the spade the battle took.
        Assert.True(Player.RunUntil(() => Spades("u0002") == 4 && Spades("u0001") == 4, 10f));
        JsonData kept = KeptData();
        // The battle's header shows the user's goods, the spade taken.
        Assert.True(Player.RunUntil(() => Label("UI Root/Battle/Header/Top/Spade/Spade_Amount") == "4", 2f));
        Assert.Equal(((int)kept["player"]["user"]["totalCoin"]).ToString("n0"), Label("UI Root/Battle/Header/Top/Coin/Coin_Amount"));
        int[] teams = { (int)kept["player"]["battleTeam"]["id"], (int)kept["users"]["u0002"]["battleTeam"]["id"] };
        Array.Sort(teams);
        Assert.Equal(new[] { 1, 2 }, teams);
        Assert.Equal(new[] { "u0001", "u0002" }, new[] { (string)kept["player"]["user"]["mid"], (string)kept["users"]["u0002"]["user"]["mid"] });

        // Both play the same deal: the first one joins its eight pairs first, which ends the match; each result lists
        // the winner, then the other with its 10 blocks left, and the server counts the win and the loss.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ResultBattleLayer/Body/Users/1") != null, 40f));
        Assert.Equal("Ingame", ActiveScene());
        Assert.Equal("10", GameObject.Find("UI Root/Layers/ResultBattleLayer/Body/Users/1/Blocks").GetComponent<UILabel>().text);
        Assert.True(Player.RunUntil(() => SecondScreen().Contains("ResultBattleLayer"), 5f));
        JsonData first = KeptData()["player"]["match"], second = KeptData()["users"]["u0002"]["match"];
        Assert.Equal(new[] { 1, 0, 26 }, new[] { (int)first["win"], (int)first["lose"], (int)first["score"] });
        Assert.Equal(new[] { 0, 1, 6 }, new[] { (int)second["win"], (int)second["lose"], (int)second["score"] });
    }

    [Fact]
    public void TwoPlayersPlayABattleOfInfiniteBlocksTheOneWhoseBoardFillsLoses()
    {
        StartTwo("battleinfinite.txt", "battleinfinite2.txt", "battle|match|matchMode", new JsonData(1));
        const string players = "UI Root/Header/BattleInfiniteBlocks/Players/";

        // Ingame's infinite blocks header: a BattleFriendForInfiniteBlocks for each player, the user's first.
        Assert.True(Player.RunUntil(() => GameObject.Find(players + "Player2/BattleFriendForInfiniteBlocks") != null, 45f));
        Assert.Equal(new[] { "Player", "Rival" }, new[] { Label(players + "Player1/BattleFriendForInfiniteBlocks/profileUi/userNameUi"),
            Label(players + "Player2/BattleFriendForInfiniteBlocks/profileUi/userNameUi") });

        // The generations make 24 blocks at 5 and 10 s: the rival's bar shows its 40 + 48 blocks less the pair it joined, of 110.
        UIProgressBar rival = GameObject.Find(players + "Player2/BattleFriendForInfiniteBlocks/blockProgressBar").GetComponent<UIProgressBar>();
        Assert.True(Player.RunUntil(() => Math.Abs(rival.value - 86f / 110f) < 0.001f, 15f), rival.value.ToString());

        // The third fills the rival's board (110): the match ends, the user's board holds 40 + 72 less its 8 blocks joined;
        // the result lists the user, who outlasted, then the rival with the 15 s it lasted.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/ResultBattleLayer/Body/Users/1") != null, 20f));
        Assert.Equal("104", Label("UI Root/Header/Battle/RemainBlock/Text"));
        Assert.Equal(new[] { "Player", "Rival", "15" }, new[] { Label("UI Root/Layers/ResultBattleLayer/Body/Users/0/userNameUi"),
            Label("UI Root/Layers/ResultBattleLayer/Body/Users/1/userNameUi"), Label("UI Root/Layers/ResultBattleLayer/Body/Users/1/Blocks") });
        JsonData kept = KeptData();
        Assert.Equal(new[] { 1, 0, 18 }, new[] { (int)kept["player"]["match"]["win"], (int)kept["player"]["match"]["lose"], (int)kept["player"]["match"]["score"] });
        Assert.Equal(new[] { 0, 1, 2 }, new[] { (int)kept["users"]["u0002"]["match"]["win"], (int)kept["users"]["u0002"]["match"]["lose"], (int)kept["users"]["u0002"]["match"]["score"] });
    }

    [Fact]
    public void AFriendBattleInvitationCancelledInTheWaitingRoomThenAcceptedFillsIt()
    {
        StartTwo("battlefriend.txt", "battlefriend2.txt");

        // The rank screen's row of the second player invites it: the inviter waits (with its close button), the
        // invitee sees the invitation.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Battle/BattleWaitingRoomUI/Title/Close") != null, 40f));
        Assert.True(Player.RunUntil(() => SecondScreen().Contains("RequestBattlePopupLayer screen"), 5f));
        // Cancelled in the waiting room: the inviter is back on the rank screen, the invitee told so by a popup.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Battle/BattleWaitingRoomUI") == null, 10f));
        Assert.True(Player.RunUntil(() => SecondScreen().Contains(" PopupLayer screen"), 10f));
        Assert.Null(GameObject.Find("UI Root/Battle/BattleWaitingRoomUI/List/BattleMatchingUserInfo"));

        // Invited again and accepted: both waiting rooms show both, and the match starts (a spade each).
        Assert.True(Player.RunUntil(() => string.Join(",", WaitingRoom()) == "Player,Rival", 15f));
        Assert.Contains("userNameUi screen(360,640) [UILabel text=\"Player\"]", SecondScreen());
        Assert.True(Player.RunUntil(() => Spades("u0002") == 4, 10f));
    }

    [Fact]
    public void TheRankScreensWeeklyAndTeamTabsListThePlayersAndTeamsByScore()
    {
        // Another player the server keeps, of team 2 with 30 points (the user is put in team 1, of the fewest).
        JsonData rival = JsonMapper.ToObject("{\"user\":{\"mid\":\"u0002\",\"displayName\":\"Rival\",\"displayNickName\":\"Rival\",\"pictureUrl\":\"\"},"
            + "\"match\":{\"level\":1,\"matchGrade\":1,\"exp\":0,\"win\":3,\"lose\":0,\"score\":30},\"battleTeam\":{\"id\":2,\"battleTeamType\":0,\"needCreationEffect\":false}}");
        Start("battlerank.txt", "users|u0002", rival);
        const string rank = "UI Root/Battle/BattleRankUI/Contents/";

        // The friends list first; the day's first visit (kept) shows the team battle's info, whose close goes on to the
        // weekly tab's list in the friends list's place, by score, with the weekly reward button.
        Assert.True(Player.RunUntil(() => GameObject.Find(rank + "FriendsScroll/Grid/item_1") != null, 30f));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleTeamInfoLayer/Beginning") != null, 10f));
        Assert.True(Player.RunUntil(() => GameObject.Find(rank + "WeeklyScroll/Grid/item_1") != null, 10f));
        Assert.Null(GameObject.Find(rank + "FriendsScroll"));
        Assert.Equal("Rival", Label(rank + "WeeklyScroll/Grid/item_1/Name"));
        Assert.Equal("Player", Label(rank + "WeeklyScroll/Grid/item_2/Name"));
        Assert.Equal("medal_1", GameObject.Find(rank + "WeeklyScroll/Grid/item_1/Rank").GetComponent<UISprite>().spriteName);
        Assert.Equal("battle_gift_btn", GameObject.Find(rank + "Frame/Top/RewardBtn").GetComponent<UISprite>().spriteName);

        // The reward button: the weekly rewards by place.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/WeeklyRewardLayer/Body/Reward/WeeklyRewardItem2") != null, 5f));
        Assert.Equal("2~3", Label("UI Root/Layers/WeeklyRewardLayer/Body/Reward/WeeklyRewardItem1/Body/Rank/Text"));

        // The team tab: the user's team holds only the user; the top teams: Rival's first, with its 30 points.
        Assert.True(Player.RunUntil(() => GameObject.Find(rank + "TeamScroll/MyTeamGrid/item_1") != null, 8f));
        Assert.Equal("Player", Label(rank + "TeamScroll/MyTeamGrid/item_1/Name"));
        Assert.False(GameObject.Find(rank + "TeamScroll/MyTeamGrid/item_2")?.activeInHierarchy ?? false);
        // The team rewards: a band for each team place of the battle data, its team's reward, then its first player's.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleTeamRewardLayer/Body/Contents/Grid/BattleTeamRewardList") != null, 5f));
        Assert.Equal(new[] { "x3", "x500", "x1", "x500" }, Array.ConvertAll(GameObject.Find("UI Root/Layers/BattleTeamRewardLayer/Body/Contents/Grid")
            .GetComponentsInChildren<Zenletia.Battle.BattleTeamRewardItem>(), item => item.transform.Find("Amount").GetComponent<UILabel>().text));
        Assert.True(Player.RunUntil(() => GameObject.Find(rank + "TeamScroll/TopTeamGrid/item_2") != null, 5f));
        Assert.Equal(new[] { "Rival", "30", "Player", "0" }, new[] { Label(rank + "TeamScroll/TopTeamGrid/item_1/No1"),
            Label(rank + "TeamScroll/TopTeamGrid/item_1/Score"), Label(rank + "TeamScroll/TopTeamGrid/item_2/No1"), Label(rank + "TeamScroll/TopTeamGrid/item_2/Score") });
        Assert.Equal("battle_team_mark_0_2", GameObject.Find(rank + "TeamScroll/TopTeamGrid/item_1/Team").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void LastWeeksBattleRankingShowsOnTheWorldAndItsRewardReachesTheGoods()
    {
        // The server keeps the player's place of last week: second, whose reward is 3000 coins, in team 3 (the first
        // team, whose reward is 3 diamonds; the player first in it: 500 coins).
        Start("battlereward.txt", "player|lastWeekMatch", JsonMapper.ToObject("{\"ranking\":2,\"score\":40,\"level\":2,\"matchGrade\":1,\"battleTeam\":{\"id\":3,\"battleTeamType\":0}}"));
        int coins = (int)base.Kept()["user"]["totalCoin"], diamonds = (int)base.Kept()["user"]["totalDiamond"];

        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleRankingRewardLayer") != null, 21f), Screen());
        Assert.Equal("2nd", Label("UI Root/Layers/BattleRankingRewardLayer/Banner/Rank"));
        Assert.Equal("Lv.2", Label("UI Root/Layers/BattleRankingRewardLayer/Banner/Level/Text"));
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleRankingRewardLayer/List/Grid/item_1") != null, 1f));
        Assert.Equal(new[] { "Player", "40" }, new[] { Label("UI Root/Layers/BattleRankingRewardLayer/List/Grid/item_1/Name"),
            Label("UI Root/Layers/BattleRankingRewardLayer/List/Grid/item_1/Score") });
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleRankingRewardPopup") != null, 3f), Screen());
        Assert.Equal("x3000", Label("UI Root/Layers/BattleRankingRewardPopup/Reward/1/Amount"));
        Assert.Equal(coins + 3500, (int)base.Kept()["user"]["totalCoin"]);
        Assert.Null(base.Kept()["lastWeekMatch"]);
        Assert.Equal(diamonds + 3, (int)base.Kept()["user"]["totalDiamond"]);

        // Then last week's team ranking: the player's team mark, and its reward.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleTeamRankingRewardLayer") != null, 5f), Screen());
        Assert.Equal("battle_team_mark_0_3", GameObject.Find("UI Root/Layers/BattleTeamRankingRewardLayer").GetComponent<Zenletia.Battle.BattleTeamRankingRewardLayer>().teamMarkUi.spriteName);
        // The team's and the player's rewards in their slots, and the top teams' list: team 3 first, with its reward.
        Assert.Equal(new[] { "x3", "x500" }, new[] { Label("UI Root/Layers/BattleTeamRankingRewardLayer/teamBonusRewardsUi/1/Count"),
            Label("UI Root/Layers/BattleTeamRankingRewardLayer/rankingBonusrewardsUi/1/Count") });
        Assert.Equal(new[] { "40", "x3" }, new[] { Label("UI Root/Layers/BattleTeamRankingRewardLayer/List/Grid/Row0/userScoreUi"),
            Label("UI Root/Layers/BattleTeamRankingRewardLayer/List/Grid/Row0/rewardsUi/1/Count") });
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleTeamRankingRewardPopup") != null, 3f), Screen());
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/BattleTeamRankingRewardPopup") == null, 3f), Screen());
    }

    static string Screen()
    {
        StringWriter dump = new StringWriter();
        Player.Dump(dump);
        return dump.ToString();
    }
}
