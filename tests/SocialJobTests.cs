using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The friends, hearts, profile, settings and language, notices and analytics jobs from the Player's
/// start, with two Facebook friends the server stand-in knows (data/social.json).
/// </summary>
[Collection("engine")]
public class SocialJobTests : PlayerRun, IDisposable
{
    readonly List<KeyValuePair<string, string>> friendsBefore = FacebookAccount.Friends;
    readonly string tokenBefore = FacebookAccount.TokenString;

    public SocialJobTests()
    {
        FacebookAccount.Friends = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("u0002", "Alice"),
            new KeyValuePair<string, string>("u0003", "Bob")
        };
        FacebookAccount.TokenString = "t0001";
    }

    void IDisposable.Dispose()
    {
        Dispose();
        FacebookAccount.Friends = friendsBefore;
        FacebookAccount.TokenString = tokenBefore;
    }


    [Fact]
    public void TheMarkerOpensTheProfileWherePictureFrameAndNicknameChange()
    {
        Start("profile.txt");

        Assert.True(Player.RunUntil(() => Player.Elapsed >= 18.5f, 20f));
        // The friends' pictures at their stages on the map (the server's friendsLocations): Bob at 3, Alice at 7.
        Zenletia.World.FriendProfileItem[] friends = UnityEngine.Object.FindObjectsOfType<Zenletia.World.FriendProfileItem>();
        Assert.Equal(new[] { "3 Bob", "7 Alice" }, Array.ConvertAll(friends, f => f.GetComponentInParent<Zenletia.World.StageGate>().stageNum + " "
            + f.transform.Find("Profile/userNameUi").GetComponent<UILabel>().text).OrderBy(s => s).ToArray());
        // The tap on Bob's marker unfolded the list of the friends at stage 3; Alice's stays folded.
        Assert.Equal(new[] { "3 Bob" }, Array.ConvertAll(Array.FindAll(friends, f => f.transform.Find("List").gameObject.activeSelf), f => f.GetComponentInParent<Zenletia.World.StageGate>().stageNum
            + " " + f.transform.Find("List/Grid/Item/userNameUi").GetComponent<UILabel>().text));
        Assert.Equal("1", Label("UI Root/Layers/WorldMapProfileLayer/PanelWorldInfo/Stage/StageNum"));
        Player.RunSeconds(5f);

        // The sign-in's photo, then the pictures by order: the first owned and now worn, the third not owned.
        GameObject grid = GameObject.Find("UI Root/Layers/WorldMapProfileImageListLayer/gridUi");
        Assert.Equal("picture_photo_1", grid.transform.GetChild(1).Find("imageUi").GetComponent<UISprite>().spriteName);
        Assert.Equal("profile_select_bg", grid.transform.GetChild(1).Find("bgUi").GetComponent<UISprite>().spriteName);
        Assert.True(grid.transform.GetChild(3).Find("lockUi").gameObject.activeSelf);
        JsonData user = Kept()["user"];
        Assert.Equal("1", (string)user["activeUserProfilePicture"]["profilePictureId"]);
        Assert.False((bool)user["ownProfilePictures"][0]["newProfilePicture"]);

        // An empty nickname: the game's check closes the editor and sends nothing.
        Player.RunSeconds(5f);
        Assert.Null(GameObject.Find("UI Root/Layers/WorldMapProfileNickNameLayer"));
        Assert.Equal("Player", (string)Kept()["user"]["displayNickName"]);
        Player.RunSeconds(5f);
        Assert.Equal("Neko7", Label("UI Root/Layers/WorldMapProfileLayer/userNameUi"));
        Assert.Equal("Neko7", (string)Kept()["user"]["displayNickName"]);
        // The frames: the second, not owned, locked and not to be worn; the first worn, kept and shown on the profile.
        Player.RunSeconds(3f);
        Assert.True(GameObject.Find("UI Root/Layers/WorldMapProfileImageListLayer/gridUi").transform.GetChild(1).Find("lockUi").gameObject.activeSelf);
        Assert.False(GameObject.Find("UI Root/Layers/WorldMapProfileImageInfoLayer/equipBtnUi").GetComponent<BoxCollider>().enabled);
        Player.RunSeconds(5.5f);
        Assert.Equal("1", (string)Kept()["user"]["activeUserFrame"]["frameId"]);
        Assert.Equal("picture_frame_1", GameObject.Find("UI Root/Layers/WorldMapProfileLayer/frameUi").GetComponent<UISprite>().spriteName);
        // The coupon button: the coupons in the profile's place, none held.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/CouponInfoLayer/Body/Empty") != null, 4f));
        Assert.Null(GameObject.Find("UI Root/Layers/WorldMapProfileLayer"));
    }

    [Fact]
    public void SettingsKeepTheSwitchesAndTheLanguageSelectRestartsTheIntroInJapanese()
    {
        // The player holds a time extension coupon and two medal spin coupons.
        JsonData user = TestServerData.Read()["player"]["user"];
        user["timeExtend10Coupon"] = 1;
        user["medalCoupon"] = 2;
        Start("settings.txt", "player|user", user);

        Assert.True(Player.RunUntil(() => Player.Elapsed >= 19.5f, 20f));
        Assert.Equal("Version1.0.1", Label("UI Root/Layers/SettingLayer/Body/Bottom/Version/Text"));
        Assert.True(GameObject.Find("UI Root/Layers/SettingLayer/bgmOn").activeSelf);
        Player.RunSeconds(2f);
        Assert.True(GameObject.Find("UI Root/Layers/SettingLayer/bgmOff").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("BGMEnable", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEffectEnable", 1));
        Assert.False((bool)Kept()["user"]["recieveLineMsg"]);
        // The push notification switches: the push messages off on the server, the hearts' notification off on the
        // device, the explores' left on.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 24.8f, 5f));
        Assert.NotNull(GameObject.Find("UI Root/Layers/PushNotificationLayer/Body/Push/TogggleButton/Off"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/PushNotificationLayer/Body/Explore/TogggleButton/On"));
        Assert.False((bool)Kept()["user"]["recievePushMsg"]);
        Assert.Equal("false", PlayerPrefs.GetString("PUSH_HEART"));
        // The coupons held, then the purchase information: the diamonds, all free.
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/CouponInfoLayer/Body/Coupons/2/Count") == "x2", 4f));
        Assert.Equal("x1", Label("UI Root/Layers/CouponInfoLayer/Body/Coupons/1/Count"));
        Assert.Null(GameObject.Find("UI Root/Layers/CouponInfoLayer/Body/Coupons/3"));
        Assert.Null(GameObject.Find("UI Root/Layers/CouponInfoLayer/Body/Empty"));
        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/PurchaseInfo_Layer/Body/Diamond/Free") == "10", 4f));
        Assert.Equal("0", Label("UI Root/Layers/PurchaseInfo_Layer/Body/Diamond/Paid"));

        Assert.True(Player.RunUntil(() => scenes.Count == 5, 10f));
        Assert.Equal("Intro", scenes[4]);
        Assert.Equal("Japanese", PlayerPrefs.GetString("LANGUAGE"));
        Assert.Equal("Japanese", I2.Loc.LocalizationManager.CurrentLanguage);
        // The Intro signs in again by itself and returns to the World.
        Assert.True(Player.RunUntil(() => scenes.Count == 7 && ActiveScene() == "World", 10f));
    }

    [Fact]
    public void TheFriendListShowsTheFacebookFriendsAndMarksTheInvitedOne()
    {
        Start("friends.txt");

        Player.RunSeconds(23f);

        Assert.Equal("Alice", Label("UI Root/Layers/LineFriendLayer/Body/FriendList/Grid/0/userNameUi"));
        Assert.Equal("Bob", Label("UI Root/Layers/LineFriendLayer/Body/FriendList/Grid/1/userNameUi"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/LineFriendLayer/Body/FriendList/Grid/0/Invited"));
        Assert.Null(GameObject.Find("UI Root/Layers/LineFriendLayer/Body/FriendList/Grid/0/Invite"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/LineFriendLayer/Body/FriendList/Grid/1/Invite"));
        Assert.Null(GameObject.Find("UI Root/Layers/RewardHeartPopup_Layer"));
        // The server keeps the invitation and counts it: the rewards panel shows the count against the next tier, and
        // the first tier's 5 diamonds are given and shown.
        Assert.Equal(1, Zenletia.Support.LocalInfo.instance.User.inviteCount);
        Assert.Equal(new[] { "1/3", "x10" }, new[] { Label("UI Root/Layers/LineFriendLayer/Bottom/Guage/Count"), Label("UI Root/Layers/LineFriendLayer/Bottom/Guage/Gift/Amount") });
        Assert.NotNull(GameObject.Find("UI Root/Layers/RewardItemPopup_Layer"));
        JsonData kept = Kept();
        Assert.Equal("u0002", (string)kept["invitedFriends"][0]);
        Assert.Equal(15, (int)kept["user"]["totalDiamond"]);
    }

    [Fact]
    public void TheGameFriendsAreAskedForAKeyAtAGateOnceForAHeartFromTheShopAndSentOneFromTheBattleHeader()
    {
        // A user who cleared the first world's last stage, with one of the gate's three keys.
        JsonData player = TestServerData.Read()["player"];
        player["user"] = UserAt(12, 12);
        JsonData keys = new JsonData();
        keys.Add(player["gateKeys"][0]);
        player["gateKeys"] = keys;
        // Alice (u0002, the second player) answers the player's earlier key request, the second post in her mailbox.
        JsonData request = JsonMapper.ToObject("{\"postId\": \"k1\", \"postType\": 7, \"worldNum\": 1, \"remainSeconds\": 3600, \"postAttachments\": []}");
        request["sender"] = request["lineFriend"] = JsonMapper.ToObject("{\"mid\": \"u0001\", \"displayName\": \"Player\", \"pictureUrl\": \"\"}");
        server = ServerWith(("player", player), ("users", JsonMapper.ToObject("{\"u0002\": {\"posts\": [" + player["posts"][0].ToJson() + ", " + request.ToJson() + "]}}")));
        Start("gamefriends.txt", second: "gamefriends2.txt");

        string grid = "UI Root/Layers/GameFriend_Layer/Body/FriendList/Grid/";
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 26.5f, 30f));
        Assert.Equal(new[] { "Alice", "Bob" }, new[] { Label(grid + "0/userNameUi"), Label(grid + "1/userNameUi") });
        Assert.NotNull(GameObject.Find(grid + "0/Done"));
        Assert.NotNull(GameObject.Find(grid + "1/Button"));
        // The gate opened again shows Alice's key beside the first.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/GateOpenLayer/Buttons/OpenViaKey/ProfileImg2") != null, 5f));
        Assert.Null(GameObject.Find("UI Root/Layers/GateOpenLayer/Buttons/OpenViaKey/ProfileImg3"));
        // The key request waits in Alice's mailbox; asked again, the server refuses it.
        Assert.True(Player.RunUntil(() => Player.Elapsed >= 35.5f, 10f));
        JsonData mailbox = KeptData()["users"]["u0002"]["posts"];
        Assert.Equal(2, mailbox.Count);
        Assert.Equal(new[] { 7, 1 }, new[] { (int)mailbox[1]["postType"], (int)mailbox[1]["worldNum"] });
        Assert.Equal("u0001", (string)mailbox[1]["sender"]["mid"]);
        Assert.NotNull(GameObject.Find(grid + "0/Button"));
        // The heart shop's request: Bob is asked for a heart.
        Player.RunSeconds(8.5f);
        Assert.NotNull(GameObject.Find(grid + "1/Done"));
        Assert.Equal("u0003", (string)Kept()["heartsRequested"][0]);
        // The battle header's send button: Alice is sent a heart.
        Player.RunSeconds(14.5f);
        Assert.Equal("Battle", ActiveScene());
        Assert.NotNull(GameObject.Find(grid + "0/Done"));
        Assert.Equal("u0002", (string)Kept()["heartsSent"][0]);
    }

    [Fact]
    public void TheStarRankingRanksTheFriendsByStarsAndSendsAHeartOnceAndAFriendsProfileAsksForOne()
    {
        Start("hearts.txt");

        Player.RunSeconds(21f);

        string grid = "UI Root/Layers/StarRankingLayer/BodyPanel/CurrentRankingPanel/Grid/";
        Assert.Equal(new[] { "Alice", "Bob", "Player" }, new[] { Label(grid + "0/userNameUi"), Label(grid + "1/userNameUi"), Label(grid + "2/userNameUi") });
        Assert.Equal(new[] { "14", "2", "0" }, new[] { Label(grid + "0/score"), Label(grid + "1/score"), Label(grid + "2/score") });
        Assert.NotNull(GameObject.Find(grid + "0/doneButton"));
        Assert.Null(GameObject.Find(grid + "0/sendButton"));
        Assert.NotNull(GameObject.Find(grid + "1/sendButton"));
        JsonData kept = Kept();
        Assert.Equal("u0002", (string)kept["heartsSent"][0]);
        Assert.Equal(1, (int)kept["friends"][0]["hearts"]);

        // Stage 1's info ranks the friends by their scores on the stage; the first one's profile asks for a heart.
        Player.RunSeconds(3.5f);
        Assert.Equal(new[] { "Alice", "2,350" }, new[] { Label("UI Root/Layers/StageInfoLayer/rankingExist/Rank1/userNameUi"), Label("UI Root/Layers/StageInfoLayer/rankingExist/Rank1/Score") });
        Assert.Equal("Bob", Label("UI Root/Layers/StageInfoLayer/rankingExist/Rank2/userNameUi"));
        Assert.Null(GameObject.Find("UI Root/Layers/StageInfoLayer/rankingExist/Rank3"));
        Player.RunSeconds(4.5f);
        Assert.Equal("Alice", Label("UI Root/Layers/WorldMapProfileLayer/userNameUi"));
        // Her heart was sent: the profile no longer offers to send one.
        Assert.NotNull(GameObject.Find("UI Root/Layers/WorldMapProfileLayer/Button/Friend/Send_Heart/Done"));
        Assert.Null(GameObject.Find("UI Root/Layers/WorldMapProfileLayer/Button/Friend/Send_Heart/Send"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/WorldMapProfileLayer/Button/Friend/Request_Heart/Done"));
        Assert.Equal("u0002", (string)Kept()["heartsRequested"][0]);
    }

    [Fact]
    public void LastWeeksStarRankingShowsFirstAndGivesItsPlacesRandomBoxOnce()
    {
        // The player ended last week with 8 stars: second behind Alice's 12, before Bob's 3.
        Start("starreward.txt", "player|lastWeekStar", JsonMapper.ToObject("{\"stars\": 8}"));

        Assert.True(Player.RunUntil(() => Label("UI Root/Layers/StarRankingLayer/BodyPanel/LastRankingPanel/Grid/1/score") == "8", 19f));
        Assert.Equal("Player", Label("UI Root/Layers/StarRankingLayer/BodyPanel/LastRankingPanel/Grid/1/userNameUi"));
        Assert.Equal("Alice", Label("UI Root/Layers/StarRankingLayer/BodyPanel/LastRankingPanel/Grid/0/userNameUi"));
        // The second place's random box (5 diamonds), given by the server with the World's reply, once.
        Assert.Equal(Zenletia.World.BOX_TYPE.STAR_RANKING, Zenletia.Support.SharedData.instance.randomBoxType);
        Assert.Equal(5, Zenletia.Support.SharedData.instance.randomBoxReward.amount);
        JsonData kept = Kept();
        Assert.Equal(15, (int)kept["user"]["totalDiamond"]);
        Assert.True((bool)kept["lastWeekStar"]["rewarded"]);
        // The ranking's close goes on to the random box's layer.
        Assert.True(Player.RunUntil(() => GameObject.Find("UI Root/Layers/RandomBox_Layer") != null, 8f));
    }

    [Fact]
    public void TheSignInsNoticesShowOnTheWorldAndHelpOpensTheWebViewTheBackKeyCloses()
    {
        JsonData reply = JsonMapper.ToObject("{\"newUser\":false,\"todayFirstLogin\":true,\"tutorials\":{},\"petNotice\":[],\"collaboNotice\":[],"
            + "\"fullNotice\":[{\"orderId\":1,\"contentTextureName\":\"notice_1\",\"targetUrl\":\"\",\"enDateTime\":\"2026/12/14\"}],"
            + "\"bannerNotice\":[{\"orderId\":1,\"titleTextureName\":\"banner_title_1\",\"contentTextureName\":\"banner_1\",\"targetUrl\":\"\",\"enDateTime\":\"2026/12/01 - 12/31\"}]}");
        Start("notices.txt", "calls|/api/user/login2|reply", reply);

        Assert.True(Player.RunUntil(() => Player.Elapsed >= 17.5f, 20f));
        Assert.Equal("2026/12/14", Label("UI Root/Layers/EventNoticeFullLayer/Notice/DateTime"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/EventNoticeFullLayer/Notice/Texture").GetComponent<UITexture>().mainTexture);
        Player.RunSeconds(3f);
        Assert.Equal("2026/12/01 - 12/31", Label("UI Root/Layers/EventNoticeBannerLayer/BannerList/Table/EventNoticeBannerItem/DateTime"));
        Assert.NotNull(GameObject.Find("UI Root/Layers/EventNoticeFullLayer"));

        Assert.True(Player.RunUntil(() => Player.Elapsed >= 28f, 10f));
        Assert.StartsWith("https://cs.example/htmls/help/", GameObject.Find("WebViewObject").GetComponent<WebViewObject>().Url);
        Assert.EndsWith("&u=u0001&ts=t0001", GameObject.Find("WebViewObject").GetComponent<WebViewObject>().Url);
        Player.RunSeconds(1.5f);
        Assert.Null(GameObject.Find("WebViewObject"));
    }

    [Fact]
    public void ASecondStartSignsInByItselfTracksTheLoginAndSendsTheHeartbeat()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "player-kept-" + Guid.NewGuid().ToString("N"));
        try
        {
            Start("intro.txt");
            Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
            Dispose();
            scenes.Clear();
            AppsFlyer.TrackedEvents.Clear();
            Growthy.Growthy.FlushedEvents.Clear();
            RuntimeJNI.finishSession();

            Start("analytics.txt");
            Assert.True(Player.RunUntil(() => ActiveScene() == "World", 30f));
            Assert.Contains(AppsFlyer.TrackedEvents, e => e.Key == "af_login" && e.Value["af_userid"] == "u0001");
            Assert.True(RuntimeJNI.InSession);
            Assert.Equal("u0001", RuntimeJNI.UserId);
            Assert.Equal("u0001", Growthy.Growthy.LoginUserId);
            Assert.Contains(Growthy.Growthy.FlushedEvents, e => e.Value.Contains("GAME_LOGIN_E"));
            // Five minutes after the sign-in the heartbeat, sent to the outside host, reaches the server stand-in.
            Player.RunSeconds(300f);
            Assert.Equal(1, (int)Kept()["heartBeats"]["count"]);
            Assert.Equal("u0001", (string)Kept()["heartBeats"]["user_id"]);
        }
        finally
        {
            Dispose();
            Directory.Delete(dataFolder, true);
        }
    }
}
