// The Player's part for the layers a stage in play and its result open: their prefabs, only what the game's code looks up.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterIngame()
    {
        // An in-game item's shop: a Buy button on each product's row, and Close.
        Placeholder.PrefabContents["InGameShopLayer"] = prefab => LayerButtons(prefab.AddComponent<Zenletia.Game.InGameShopLayer>(),
            "Body/Product1/Buy:Buy1", "Body/Product2/Buy:Buy2", "Body/Close:Close");
        // No pair left: the hammer's Buy, and Close.
        Placeholder.PrefabContents["NoMatchLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.Game.NoMatchLayer>(), "Body/Buy:Buy", "Body/Close:Close");
        // The friend ranking's rank up: a profile for each of the stage's three ranked players (the player and
        // two friends at most), each with its tween; the hands and the two platforms; the share button, Close.
        Placeholder.PrefabContents["ResultRankUpLayer"] = prefab =>
        {
            Zenletia.Game.ResultRankUpLayer layer = prefab.AddComponent<Zenletia.Game.ResultRankUpLayer>();
            layer.user = Profiles(prefab, 3);
            foreach (GameObject user in layer.user) user.AddComponent<TweenPosition>();
            layer.hand = new GameObject[5];
            for (int i = 0; i < layer.hand.Length; i++) layer.hand[i] = Child(prefab, "Hand" + (i + 1));
            layer.platform = new GameObject[2];
            for (int i = 0; i < layer.platform.Length; i++)
            {
                layer.platform[i] = Child(prefab, "Platform" + (i + 1));
                layer.platform[i].AddComponent<TweenPosition>();
            }
            Object.DestroyImmediate(layer.shareBtn);
            layer.shareBtn = LayerButton(prefab, "Share", "ShareRankUpTimeline");
            LayerButton(prefab, "Close", "Close");
        };
        // The friend met on the stage the clear opened: the friend's and the player's profiles, Share and Close.
        Placeholder.PrefabContents["ResultFriendLayer"] = prefab =>
        {
            Zenletia.Game.ResultFriendLayer layer = prefab.AddComponent<Zenletia.Game.ResultFriendLayer>();
            layer.user = Profiles(prefab, 2);
            Object.DestroyImmediate(layer.shareBtn);
            layer.shareBtn = LayerButton(prefab, "Share", "ShareFriendMessage");
            LayerButton(prefab, "Close", "Close");
        };
        // The fail with a recommended item: Close.
        Placeholder.PrefabContents["ResultFailShopLayer"] = prefab =>
            LayerButton(prefab.AddComponent<Zenletia.Game.ResultFailShopLayer>().gameObject, "Bottom/Close", "Close");
    }

    // The players' profiles "User1".. of a result layer, count of them.
    static GameObject[] Profiles(GameObject prefab, int count)
    {
        GameObject[] users = new GameObject[count];
        for (int i = 0; i < count; i++)
            (users[i] = Child(prefab, "User" + (i + 1))).AddComponent<Zenletia.UserProfileUI>();
        return users;
    }
}
