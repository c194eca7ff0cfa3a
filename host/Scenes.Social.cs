// The Player's part for friends, profile, settings and language, notices, notifications: the prefabs' shapes
// the code relies on (their buttons, filled arrays) and the language source the game loads.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterSocial()
    {
        Placeholder.PrefabContents["LanguageSourceList"] = LanguageSources;
        Placeholder.PrefabContents["I2Languages"] = Languages;
        Placeholder.PrefabContents["SettingLayer"] = Settings;
        Placeholder.PrefabContents["LanguageSelectLayer"] = LanguageSelect;
        Placeholder.PrefabContents["PushNotificationLayer"] = PushNotifications;
        Placeholder.PrefabContents["CouponInfoLayer"] = CouponInfo;
        Placeholder.PrefabContents["PurchaseInfo_Layer"] = prefab => SocialButton(prefab.AddComponent<Zenletia.World.PurchaseInfo_Layer>().gameObject, "Close", "Close");
        Placeholder.PrefabContents["MyProfile"] = MyProfile;
        Placeholder.PrefabContents["StarRankingLayer"] = StarRanking;
        Placeholder.PrefabContents["DormantWakeUpPopupLayer"] = WakeUpPopup;
        Placeholder.PrefabContents["LineFriendLayer"] = FriendList;
        Placeholder.PrefabContents["RewardHeartPopup_Layer"] = InvitePopup;
        Placeholder.PrefabContents["RewardItemPopup_Layer"] = InviteRewardPopup;
        Placeholder.PrefabContents["RequestItemPopupLayer"] = HeartPopup;
        Placeholder.PrefabContents["EventNoticeFullLayer"] = FullNotice;
        Placeholder.PrefabContents["EventNoticeBannerLayer"] = BannerNotices;
        // The friend list adds its invitation rewards panel to its bottom itself.
        Placeholder.NotMadeOnLookup.Add(typeof(Zenletia.World.InvitationRewardsPanel));
        Placeholder.PrefabContents["WorldMapProfileLayer"] = Profile;
        Placeholder.PrefabContents["WorldMapProfileImageListLayer"] = ProfileImageList;
        Placeholder.PrefabContents["WorldMapProfileImageInfoLayer"] = ProfileImageInfo;
        Placeholder.PrefabContents["WorldMapProfileNickNameLayer"] = ProfileNickName;
        Placeholder.PrefabContents["StageInfoLayer"] = StageInfoRanking;
        Placeholder.PrefabContents["GameFriend_Layer"] = GameFriends;
    }

    // A button of a layer's prefab (or of a row): its area, and the message a click sends to the layer's object.
    static GameObject SocialButton(GameObject layer, string path, string functionName)
    {
        return Button(MadeAt(layer, path), functionName, new Vector3(100f, 60f, 0f), layer);
    }

    // Resources/Prefabs/LanguageSourceList: every scene uses the one language source of Resources/I2Languages.
    static void LanguageSources(GameObject prefab)
    {
        LanguageSourceList list = prefab.AddComponent<LanguageSourceList>();
        list.defaultLanguageInfo = new LanguageSourceList.LanguageInfo
        {
            sceneName = string.Empty,
            path = "I2Languages",
            bundleName = string.Empty,
            dependencyBundleNames = new List<string>()
        };
    }

    // The language source: the languages the game offers (WorldLanguageSelectLayer), no terms of its own.
    static void Languages(GameObject prefab)
    {
        I2.Loc.LanguageSource source = prefab.AddComponent<I2.Loc.LanguageSource>();
        source.mLanguages.Add(new I2.Loc.LanguageData { Name = SystemLanguage.English.ToString(), Code = "en" });
        source.mLanguages.Add(new I2.Loc.LanguageData { Name = SystemLanguage.Japanese.ToString(), Code = "ja" });
        source.mLanguages.Add(new I2.Loc.LanguageData { Name = SystemLanguage.Chinese.ToString(), Code = "zh" });
    }

    // SettingLayer (of its name): its switches and the buttons to the other pages.
    static void Settings(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.SettingLayer>();
        SocialButton(prefab, "Body/Bgm/TogggleButton", "ToggleBgm");
        SocialButton(prefab, "Body/SoundEffect/TogggleButton", "ToggleSoundEffect");
        SocialButton(prefab, "Body/LineMessage/TogggleButton", "ToggleLineMessage");
        SocialButton(prefab, "Body/Language", "ShowLanguageSelect");
        SocialButton(prefab, "Body/Tutorial", "ShowTutorial");
        SocialButton(prefab, "Body/Help", "ShowHelp");
        SocialButton(prefab, "Body/Notice", "ShowNotice");
        SocialButton(prefab, "Body/News", "ShowEventNoticeBanner");
        SocialButton(prefab, "Body/PushNotification", "ShowPushNotification");
        SocialButton(prefab, "Body/Bottom/Coupon", "ShowCouponInfo");
        SocialButton(prefab, "Body/Bottom/Purchase", "ShowPurchaseInfo");
        SocialButton(prefab, "Top/Close", "Close");
    }

    // The push notification switches: push messages, hearts, explores; close.
    static void PushNotifications(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.PushNotificationLayer>();
        SocialButton(prefab, "Body/Push/TogggleButton", "TogglePush");
        SocialButton(prefab, "Body/Heart/TogggleButton", "ToggleHeart");
        SocialButton(prefab, "Body/Explore/TogggleButton", "ToggleExplore");
        SocialButton(prefab, "Close", "Close");
    }

    // The coupons held: the slots of their list (seven, the kinds of coupon a user counts) and close.
    static void CouponInfo(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.CouponInfoLayer>();
        ItemSlots(MadeAt(prefab, "Body/Coupons").AddComponent<Zenletia.Support.ItemInfoListUI>(), 7);
        SocialButton(prefab, "Close", "Close");
    }

    // The language select: a button for each language, OK and close.
    static void LanguageSelect(GameObject prefab)
    {
        SocialButton(prefab, "Body/English", "SelectEnglish");
        SocialButton(prefab, "Body/Japanese", "SelectJapanese");
        SocialButton(prefab, "Body/Chinese", "SelectChinese");
        SocialButton(prefab, "Body/Ok", "Ok");
        SocialButton(prefab, "Top/Close", "Close");
    }

    // The player's marker on the map: a tap opens the player's profile.
    static void MyProfile(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.MyProfileItem>();
        Button(prefab, "ShowMyProfile", new Vector3(80f, 80f, 0f));
    }

    // WorldMapProfileLayer (the factory adds the layer): its picture, frame, nickname, heart, close, coupon and purchase buttons.
    static void Profile(GameObject prefab)
    {
        SocialButton(prefab, "PrifleButton/ProfilePicture", "OnProfilePictureClicked");
        SocialButton(prefab, "PrifleButton/ProfileFrame", "OnProfileFrameClicked");
        SocialButton(prefab, "Profile/Desc/Name_Box/EditButton", "OnProfileNameClicked");
        SocialButton(prefab, "Button/Friend/Send_Heart", "SendHeart");
        SocialButton(prefab, "Button/Friend/Request_Heart", "RequestHeart");
        SocialButton(prefab, "Title/Close", "Close");
        SocialButton(prefab, "Button/Coupon", "ShowCouponInfoLayer");
        SocialButton(prefab, "Button/Purchase", "ShowPurchaseInfoLayer");
    }

    // StageInfoLayer: its three grade stars, hidden until a cleared stage's grade shows them; its friend ranking: its
    // four rows (three friends, the player's own) and the backgrounds of the rows left empty, hidden until the layer
    // shows them; a tap on a friend's row opens the friend's profile; the swap button with its label, hidden until the
    // player's own row is the fourth: it shows that row (ShowMyRank), which re-points it to swap back.
    static void StageInfoRanking(GameObject prefab)
    {
        Zenletia.World.StageInfoLayer layer = prefab.AddComponent<Zenletia.World.StageInfoLayer>();
        layer.star = new GameObject[3];
        for (int i = 0; i < 3; i++) (layer.star[i] = Child(prefab, "Star" + (i + 1))).SetActive(false);
        RankingRows(MadeAt(prefab, "rankingExist"), out layer.ranks, out layer.backGroundBg);
        for (int i = 0; i < 3; i++) SocialButton(prefab, "rankingExist/Rank" + (i + 1), "ShowRank" + (i + 1) + "Profile");
        Replace(ref layer.swapButtonMessage, SocialButton(prefab, "swap", "ShowMyRank").GetComponent<UIButtonMessage>());
        Replace(ref layer.swapText, Child(layer.swap, "Text").AddComponent<UILabel>());
        layer.swap.SetActive(false);
    }

    // A stage's friend ranking under parent: its four rows "Rank1".. (three friends, the player's own) and the
    // backgrounds "Bg1".. of the rows left empty, hidden until the ranking shows them.
    static void RankingRows(GameObject parent, out GameObject[] ranks, out GameObject[] backGrounds)
    {
        ranks = new GameObject[4];
        backGrounds = new GameObject[3];
        for (int i = 0; i < 4; i++)
        {
            (ranks[i] = MadeAt(parent, "Rank" + (i + 1))).SetActive(false);
            if (i < 3) (backGrounds[i] = MadeAt(parent, "Bg" + (i + 1))).SetActive(false);
        }
    }

    // The list of pictures or frames: the cell its grid copies for each, a tap on a cell shows it; cancel.
    static void ProfileImageList(GameObject prefab)
    {
        Zenletia.World.WorldMapProfileImageListLayer layer = prefab.AddComponent<Zenletia.World.WorldMapProfileImageListLayer>();
        // Three pictures a row.
        layer.gridUi.maxPerLine = 3;
        GameObject cell = layer.referenceUi.gameObject;
        cell.name = "0";
        cell.transform.SetParent(layer.gridUi.transform, false);
        Button(cell, "OnClicked", new Vector3(150f, 150f, 0f));
        SocialButton(prefab, "Cancel", "OnCancelClicked");
    }

    // A picture or frame shown: wear it, or cancel.
    static void ProfileImageInfo(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.WorldMapProfileImageInfoLayer>();
        SocialButton(prefab, "equipBtnUi", "OnEquipClicked");
        SocialButton(prefab, "Cancel", "OnCancelClicked");
    }

    // The nickname editor: its input, OK and cancel.
    static void ProfileNickName(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.WorldMapProfileNickNameLayer>();
        SocialButton(prefab, "Ok", "OnOkClicked");
        SocialButton(prefab, "Cancel", "OnCancelClicked");
    }

    // StarRankingLayer (the factory adds the layer): the row each ranking's grid copies, with its heart button; close.
    static void StarRanking(GameObject prefab)
    {
        foreach (string panel in new[] { "CurrentRankingPanel", "LastRankingPanel" })
        {
            // One ranking a line, 125 high (StarRankingLayer's frameHeight).
            UIGrid grid = MadeAt(prefab, "BodyPanel/" + panel + "/Grid").AddComponent<UIGrid>();
            grid.arrangement = UIGrid.Arrangement.Vertical;
            grid.cellHeight = 125f;
            GameObject row = MadeAt(prefab, "BodyPanel/" + panel + "/Grid/0");
            row.AddComponent<Zenletia.World.StarRankingItem>();
            SocialButton(row, "sendButton", "SendHeart");
            // A dormant friend's wake-up button.
            SocialButton(row, "StarRanking/Button/RequestWakeUp", "ShowWakeUpPopup");
        }
        SocialButton(prefab, "Top/Close", "Close");
    }

    // The wake-up popup: the request's OK and cancel, the answer's OK.
    static void WakeUpPopup(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.DormantWakeUpPopupLayer>();
        SocialButton(prefab, "WakeUp/Button/Request/Ok", "RequestWakeUpOk");
        SocialButton(prefab, "WakeUp/Button/Request/Cancel", "RequestWakeUpCancel");
        SocialButton(prefab, "WakeUp/Button/Response/Ok", "RequestWakeUpOk");
    }

    // LineFriendLayer (the factory adds the layer): the row its grid copies, with the invite button; close.
    static void FriendList(GameObject prefab)
    {
        SocialButton(FriendRow<Zenletia.World.LineFriendItem>(prefab), "Invite", "Invite");
    }

    // A friend list's row "Body/FriendList/Grid/0" that its grid copies, one friend a line, 120 high (LineFriendLayer's
    // frameHeight), with its row's component; the list's close.
    static GameObject FriendRow<T>(GameObject prefab) where T : Component
    {
        UIGrid grid = MadeAt(prefab, "Body/FriendList/Grid").AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 120f;
        GameObject row = MadeAt(prefab, "Body/FriendList/Grid/0");
        row.AddComponent<T>();
        SocialButton(prefab, "Top/Close", "Close");
        return row;
    }

    // The popup after an invitation: OK.
    static void InvitePopup(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.RewardHeartPopupLayer>();
        SocialButton(prefab, "Ok", "Ok");
    }

    // The invitation's reward (diamonds, items): OK.
    static void InviteRewardPopup(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.RewardItemPopupLayer>();
        SocialButton(prefab, "Ok", "Ok");
    }

    // The question before a heart is sent to or asked of a friend: OK and cancel.
    static void HeartPopup(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.RequestItemPopupLayer>();
        SocialButton(prefab, "BtnOk", "Ok");
        SocialButton(prefab, "BtnCancel", "Cancel");
    }

    // A full notice: its picture (a tap opens its page) and close.
    static void FullNotice(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.Notice.EventNoticeFullLayer>();
        SocialButton(prefab, "Notice/Texture", "OnClickImage");
        SocialButton(prefab, "Close", "NoticeClose");
    }

    // The banner notices: the row its table copies for each banner (a tap shows the banner's full notice); close.
    static void BannerNotices(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.Notice.EventNoticeBannerLayer>();
        GameObject row = MadeAt(prefab, "BannerList/EventNoticeBannerItem");
        row.AddComponent<Zenletia.Notice.EventNoticeBannerItem>();
        row.AddComponent<BoxCollider>().size = new Vector3(600f, 150f, 0f);
        SocialButton(prefab, "Close", "BannerClose");
    }

    // GameFriend_Layer: the row its grid copies for each game friend, with its request's button; close.
    static void GameFriends(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.GameFriendLayer>();
        SocialButton(FriendRow<Zenletia.World.GameFriendItem>(prefab), "Button", "Request");
    }
}
