// The Player's part for battle: the "Battle" scene and the battle prefabs, only what the game's code looks up.
using UnityEngine;
using Zenletia.Battle;
using Zenletia.Common;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class Scenes
{
    static partial void RegisterBattle()
    {
        USceneManager.RegisterScene("Battle", Battle);
        Placeholder.PrefabContents["BattleRankUI"] = BattleRank;
        Placeholder.PrefabContents["BattleWaitingRoomUI"] = BattleWaitingRoom;
        Placeholder.PrefabContents["BattleReadyLayer"] = BattleReady;
        Placeholder.PrefabContents["TutorialPagesLayer"] = TutorialPages;
        Placeholder.PrefabContents["RequestBattlePopupLayer"] = RequestBattlePopup;
        // A player's slot in the waiting room: BattleWaitingRoomUI adds its BattleMatchingUserInfo itself.
        Placeholder.PrefabContents["BattleMatchingUserInfo"] = prefab => { };
        Placeholder.PrefabContents["WeeklyRewardLayer"] = WeeklyReward;
        Placeholder.PrefabContents["BattleRankingRewardLayer"] = LastWeekRanking;
        // Last week's team ranking's reward: its layer and its OK button.
        Placeholder.PrefabContents["BattleTeamRankingRewardLayer"] = TeamRankingReward;
        Placeholder.PrefabContents["BattleTeamRankingRewardPopup"] = prefab => LayerButton(prefab.AddComponent<Zenletia.World.BattleTeamRankingRewardPopup>().gameObject, Child(prefab, "OK"), "OnOkClicked");
        // Last week's battle reward: its layer, two reward slots (Reward/1, Reward/2) and its OK button.
        Placeholder.PrefabContents["BattleRankingRewardPopup"] = prefab => LayerButton(prefab.AddComponent<Zenletia.World.BattleRankingRewardPopup>().gameObject, Child(prefab, "OK"), "OnOK");
        // The team battle's info: its layer and its close button.
        Placeholder.PrefabContents["BattleTeamInfoLayer"] = prefab => LayerButton(prefab.AddComponent<BattleTeamInfoLayer>().gameObject, Child(prefab, "Close"), "Close");
        // The team rewards: its layer (its bands go under Body/Contents/Grid) and its close button.
        Placeholder.PrefabContents["BattleTeamRewardLayer"] = prefab => LayerButton(prefab.AddComponent<BattleTeamRewardLayer>().gameObject, Child(prefab, "Close"), "Close");
        // A row of the weekly rewards (WeeklyRewardLayer fills it in).
        Placeholder.PrefabContents["WeeklyRewardItem"] = prefab => prefab.AddComponent<WeeklyRewardItem>();
    }

    // Battle: the UI root with the lobby (BattleUIManager), which loads the rank screen and the waiting room into
    // itself, and the coins beside it (CoinManager finds its Header there).
    static void Battle()
    {
        Persistent();
        GameObject root = UiRoot();
        // The friends' hearts that the header's friend lists hand on to.
        root.AddComponent<HeartManager>();
        GameObject battle = Child(root, "Battle");
        battle.AddComponent<BattleUIManager>();
        battle.AddComponent<CoinManager>();
        // The header (BattleUIManager adds its Header): its buttons of the friend lists, to send or ask for spades
        // (hearts) and to ask for keys.
        GameObject header = Child(battle, "Header");
        LayerButton(header, MadeAt(header, "Top/Spade/Send"), "ShowSpade");
        LayerButton(header, MadeAt(header, "Top/Spade/Request"), "ShowRequestSpade");
        LayerButton(header, MadeAt(header, "Top/Key/Request"), "ShowRequestKey");
    }

    // The "BattleRankUI" prefab: the rank screen, inactive until BattleUIManager shows it (which loads the
    // rankings), its buttons, and its rank lists laid out one row a line.
    static void BattleRank(GameObject prefab)
    {
        prefab.AddComponent<BattleRankUI>();
        // The random battle button.
        Button(Child(Child(prefab, "Bottom"), "RandomBattle"), "PlayBattle", new Vector3(300f, 120f, 0f), prefab);
        // The items button (the battle's options).
        LayerButton(prefab, Child(Named(prefab, "Bottom"), "Item"), "ShowItem");
        GameObject contents = Child(prefab, "Contents");
        // The tabs of the friends, weekly and team rankings.
        GameObject tabs = Child(Child(Child(contents, "Frame"), "Top"), "Tab");
        LayerButton(prefab, Child(tabs, "Friends"), "SelectFriendsTab");
        LayerButton(prefab, Child(tabs, "Weekly"), "SelectWeeklyTab");
        LayerButton(prefab, Child(tabs, "Team"), "SelectTeamTab");
        foreach (string scroll in new[] { "FriendsScroll", "WeeklyScroll" })
            RankList(Child(contents, scroll), "Grid", "Row");
        // The team list's two grids: the scroll view takes the one of the chosen tab.
        GameObject team = Child(contents, "TeamScroll");
        RankList(team, "MyTeamGrid", "BattleUserInfo");
        RankGrid<BattleTeamRankingItem>(team, "TopTeamGrid", "BattleTeamUserInfo");
        // The team tab's tabs of the user's team and of the top teams.
        GameObject teamTabs = Child(Named(Named(contents, "Frame"), "Top"), "TeamTab");
        LayerButton(prefab, Child(teamTabs, "MyTeam"), "SelectMyTeamTab");
        LayerButton(prefab, Child(teamTabs, "TopTeam"), "SelectTopTeamTab");
        // The reward button, whose message the chosen tab sets (the weekly or the team rewards).
        LayerButton(prefab, Child(Named(Named(contents, "Frame"), "Top"), "RewardBtn"), "ShowWeeklyReward").AddComponent<UISprite>();
        prefab.SetActive(false);
    }

    // A rank list: a clipped scroll view over a grid of one row a line, whose first row (a player's ranking row) is the
    // pool's model.
    static void RankList(GameObject scroll, string gridName, string rowName)
    {
        scroll.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 600f, 700f);
        EndlessScrollView view = scroll.AddComponent<EndlessScrollView>();
        if (view.grid != null) Object.DestroyImmediate(view.grid.gameObject);
        if (view.item_origin != null) Object.DestroyImmediate(view.item_origin.gameObject);
        view.item_origin = RankGrid<BattleRankingItem>(scroll, gridName, rowName);
        view.grid = view.item_origin.transform.parent.GetComponent<UIGrid>();
        // The row's invite button.
        LayerButton(view.item_origin.gameObject, Child(view.item_origin.gameObject, "Invite"), "InviteBattle");
    }

    // A rank list's grid of one row a line and its first row, of the given row class.
    static T RankGrid<T>(GameObject scroll, string gridName, string rowName) where T : GridItemBase
    {
        GameObject grid = Child(scroll, gridName);
        UIGrid layout = grid.AddComponent<UIGrid>();
        layout.maxPerLine = 1;
        layout.cellWidth = 600f;
        layout.cellHeight = 120f;
        return Child(grid, rowName).AddComponent<T>();
    }

    // The "BattleReadyLayer" prefab (the game's LayerManagerFactory adds its BattleOptionUI): the buttons of a
    // random battle (one against one, one against four) and of a friend battle, each with the tween that brings it in,
    // and its close button.
    static void BattleReady(GameObject prefab)
    {
        GameObject buttons = Child(prefab, "Btns");
        GameObject random = Child(buttons, "BattleRandom");
        LayerButton(prefab, Child(random, "1_1"), "StartBattleOneVsOne").AddComponent<TweenScale>();
        LayerButton(prefab, Child(random, "1_4"), "StartBattleOneVsFour").AddComponent<TweenScale>();
        LayerButton(prefab, Child(Child(buttons, "BattleFriend"), "Ready"), "StartBattle").AddComponent<TweenScale>();
        LayerButton(prefab, Child(prefab, "Close"), "CloseBattle");
    }

    // A button of a layer's prefab that calls the layer's method.
    static GameObject LayerButton(GameObject layer, GameObject go, string functionName)
    {
        return Button(go, functionName, new Vector3(200f, 100f, 0f), layer);
    }

    // The "TutorialPagesLayer" prefab: its layer, two picture pages, the next and previous buttons and the close button.
    static void TutorialPages(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.Tutorial.TutorialPagesLayer>();
        GameObject pages = Child(prefab, "Pages");
        Child(pages, "Page1");
        Child(pages, "Page2");
        LayerButton(prefab, Child(prefab, "Next"), "Next");
        LayerButton(prefab, Child(prefab, "Prev"), "Prev");
        LayerButton(prefab, Child(prefab, "Close"), "Close");
    }

    // The "RequestBattlePopupLayer" prefab: its layer, an invitation's message and inviter, the OK and cancel buttons.
    static void RequestBattlePopup(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.RequestBattlePopupLayer>();
        LayerButton(prefab, Child(prefab, "BtnOk"), "Ok");
        LayerButton(prefab, Child(prefab, "BtnCancel"), "Cancel");
    }

    // The "BattleWaitingRoomUI" prefab: the waiting room, inactive until a match is sought; its cancel button.
    static void BattleWaitingRoom(GameObject prefab)
    {
        prefab.AddComponent<BattleWaitingRoomUI>();
        Button(Child(Child(prefab, "Title"), "Close"), "CancelInvitationBattle", new Vector3(80f, 80f, 0f), prefab);
        prefab.SetActive(false);
    }

    // The "WeeklyRewardLayer" prefab: its layer (its rows go under Body/Reward) and its close button.
    static void WeeklyReward(GameObject prefab)
    {
        prefab.AddComponent<WeeklyRewardLayer>();
        LayerButton(prefab, Child(prefab, "Close"), "Close");
    }

    // The "BattleRankingRewardLayer" prefab (the game's LayerManagerFactory adds its layer): the user's banner, the list
    // of last week's top players laid out one row a line, and its OK button.
    static void LastWeekRanking(GameObject prefab)
    {
        Child(prefab, "Banner").AddComponent<Zenletia.UserProfileUI>();
        GameObject list = Child(prefab, "List");
        list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 600f, 700f);
        EndlessScrollView view = list.AddComponent<EndlessScrollView>();
        if (view.grid != null) Object.DestroyImmediate(view.grid.gameObject);
        if (view.item_origin != null) Object.DestroyImmediate(view.item_origin.gameObject);
        view.item_origin = RankGrid<BattleLastRankingItem>(list, "Grid", "Row");
        view.grid = view.item_origin.transform.parent.GetComponent<UIGrid>();
        LayerButton(prefab, Child(prefab, "OK"), "OnOK");
    }

    // The "BattleTeamRankingRewardLayer" prefab: its layer, the team's and the player's reward slots, the list of the
    // top teams (a vertical scroll view whose wrap content recycles three rows, each with its reward slots) and its OK
    // button.
    static void TeamRankingReward(GameObject prefab)
    {
        BattleTeamRankingRewardLayer layer = prefab.AddComponent<BattleTeamRankingRewardLayer>();
        ItemSlots(layer.teamBonusRewardsUi, 2);
        ItemSlots(layer.rankingBonusrewardsUi, 2);
        GameObject list = Child(prefab, "List");
        list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 600f, 360f);
        layer.scrollUi = list.AddComponent<UIScrollView>();
        layer.scrollUi.movement = UIScrollView.Movement.Vertical;
        layer.wrapContentUi = Child(list, "Grid").AddComponent<UIWrapContent>();
        layer.wrapContentUi.itemSize = 120;
        for (int i = 0; i < 3; i++)
        {
            GameObject row = Child(layer.wrapContentUi.gameObject, "Row" + i);
            row.transform.localPosition = new Vector3(0f, -120f * i, 0f);
            ItemSlots(row.AddComponent<BattleTeamRankingRewardEntity>().rewardsUi, 2);
        }
        LayerButton(prefab, Child(prefab, "OK"), "OnOKClicked");
    }
}
