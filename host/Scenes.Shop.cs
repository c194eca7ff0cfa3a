// The shop's prefabs (ShopLayer, its product rows) and the other layers of the shop, lucky draws, missions,
// attendance and the mailbox: only what their code looks up.
using UnityEngine;
using Zenletia.World;

public static partial class Scenes
{
    static partial void RegisterShop()
    {
        Placeholder.PrefabContents["ShopLayer"] = ShopLayerPrefab;
        Placeholder.PrefabContents["ShopCoinItem_preb"] = prefab => ShopItem<ShopCoinItem>(prefab, prefab);
        Placeholder.PrefabContents["ShopGemItem_preb"] = prefab => ShopItem<ShopGemItem>(prefab, prefab);
        Placeholder.PrefabContents["ShopHeartItemPreb"] = prefab => ShopItem<ShopHeartItem>(prefab, prefab);
        Placeholder.PrefabContents["ShopSpadeItemPreb"] = prefab => ShopItem<ShopSpadeItem>(prefab, prefab);
        // A special offer's button is its "buy_button" child.
        Placeholder.PrefabContents["ShopSpecialItem_preb"] = prefab => ShopItem<ShopSpecialItem>(prefab, Child(prefab, "buy_button"));
        Placeholder.PrefabContents["PostLayer"] = PostLayerPrefab;
        Placeholder.PrefabContents["DailyMissionLayer"] = DailyMissionLayerPrefab;
    }

    // A button whose click sends its message to another object (the layer or row that owns it).
    static GameObject ButtonTo(GameObject go, GameObject receiver, string functionName)
    {
        Button(go, functionName, new Vector3(120f, 60f, 0f));
        go.GetComponent<UIButtonMessage>().target = receiver;
        return go;
    }

    // The shop: its tabs (the layer makes them radio buttons), its close button and the product lists of the body,
    // each a scroll view in its own panel. The lists are plain objects: the layer finds a row by its product id
    // and adds only the rows it finds none of.
    static void ShopLayerPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "Close");
        GameObject body = Child(prefab, "Body");
        foreach (string list in new[] { "GemList", "CoinList", "HeartList", "SpadeList", "SpecialList" })
        {
            GameObject go = new GameObject(list);
            go.transform.SetParent(body.transform, false);
            go.AddComponent<UIPanel>();
            go.AddComponent<UIScrollView>();
        }
    }

    // A product row: its component, and its buy button (the row itself or a child) that calls the row's Buy.
    static void ShopItem<T>(GameObject prefab, GameObject button) where T : Component
    {
        prefab.AddComponent<T>();
        ButtonTo(button, prefab, "Buy");
    }

    // The mailbox: its close button and the grid of posts, whose first row "0" is the template of the others.
    // A row's friend and gift buttons receive its post.
    static void PostLayerPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "OnClickClose");
        GameObject grid = Child(Child(Child(prefab, "Body"), "ScrollView"), "Grid");
        grid.AddComponent<UIGrid>();
        GameObject row = Child(grid, "0");
        PostItem item = row.AddComponent<PostItem>();
        ButtonTo(item.friendButton, row, "Receive");
        ButtonTo(item.giftButton, row, "Receive");
    }

    // The missions: the daily and weekly tabs, the two lists (plain scroll views with their grids: the layer fills
    // a list once, while it holds no row) and the row template, whose reward button calls the row's GetReward.
    static void DailyMissionLayerPrefab(GameObject prefab)
    {
        ButtonTo(Child(prefab, "Close"), prefab, "Close");
        GameObject tab = Child(prefab, "Tab");
        ButtonTo(Child(tab, "Daily"), prefab, "ShowDailyMission");
        ButtonTo(Child(tab, "Weekly"), prefab, "ShowWeeklyMission");
        GameObject contents = Child(prefab, "Contents");
        foreach (string kind in new[] { "Daily", "Weekly" })
        {
            GameObject list = new GameObject("MissionList");
            list.transform.SetParent(Child(contents, kind).transform, false);
            list.AddComponent<UIScrollView>();
            list.AddComponent<UIGrid>();
        }
        GameObject row = Child(contents, "MissionItem");
        row.AddComponent<DailyMissionItem>();
        ButtonTo(Child(row, "RewardButton"), row, "GetReward");
    }
}
