// The Player's part for the worlds beside the map: the quest world, the grand prix and the magic tower, only what
// their managers look up.
using UnityEngine;
using Zenletia.MagicTower;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class Scenes
{
    static partial void RegisterWorlds()
    {
        USceneManager.RegisterScene("MagicTower", MagicTower);
        // The tower's reward layer: the tower's manager it tells to open the next area arrives with its
        // parameters (the layer holds none of its own).
        Placeholder.PrefabContents["MagicTowerResultRewardLayer"] = prefab =>
        {
            MagicTowerResultRewardLayer layer = prefab.AddComponent<MagicTowerResultRewardLayer>();
            Replace(ref layer._nextStageItem, null);
        };
    }

    // The tower's floors per area (a page of the scroll) and the areas the scroll keeps at once.
    const int TowerFloorsPerArea = 3;
    const int TowerAreaGroups = 3;
    const int TowerAreaHeight = 600;

    // MagicTower: the UI root holds the MagicTowerUIManager with its menu, the scroll of areas (three groups the
    // wrap content moves over the pages, each of three floor buttons) and the intro's five moving parts.
    static void MagicTower()
    {
        Persistent();
        GameObject root = UiRoot();
        root.AddComponent<CoinManager>();
        Menu(Child(root, "Menu"));
        GameObject tower = Child(root, "Tower");
        tower.AddComponent<UIPanel>();
        UIScrollView scroll = tower.AddComponent<UIScrollView>();
        scroll.movement = UIScrollView.Movement.Vertical;
        GameObject content = Child(tower, "Areas");
        MagicTowerWrapContent wrap = content.AddComponent<MagicTowerWrapContent>();
        wrap.itemSize = TowerAreaHeight;
        MagicTowerUIManager manager = root.AddComponent<MagicTowerUIManager>();
        Replace(ref manager.scrollUi, scroll);
        Replace(ref manager.wrapContentUi, wrap);
        manager._itemGroupQueue = new MagicTowerItemGroup[TowerAreaGroups];
        for (int g = 0; g < TowerAreaGroups; g++)
        {
            GameObject area = Child(content, "Area" + (g + 1));
            area.transform.localPosition = new Vector3(0f, -TowerAreaHeight * g, 0f);
            MagicTowerItemGroup group = area.AddComponent<MagicTowerItemGroup>();
            group._magicTowerItemList = new MagicTowerItem[TowerFloorsPerArea];
            for (int i = 0; i < TowerFloorsPerArea; i++)
            {
                // The area's floors from the bottom up; a tap on one goes to OnClick.
                GameObject floor = Child(area, "Floor" + (i + 1));
                floor.transform.localPosition = new Vector3(0f, -200f * (TowerFloorsPerArea - 1 - i) + 200f, 0f);
                floor.AddComponent<BoxCollider>().size = new Vector3(200f, 160f, 0f);
                MagicTowerItem item = floor.AddComponent<MagicTowerItem>();
                item._clearStars = new UISprite[3];
                for (int s = 0; s < item._clearStars.Length; s++) item._clearStars[s] = Child(item._clear, "Star" + (s + 1)).AddComponent<UISprite>();
                group._magicTowerItemList[i] = item;
            }
            manager._itemGroupQueue[g] = group;
        }
        // The floor open for play is found when the floors are laid out.
        Replace(ref manager._nextStageItem, null);
        manager._tpIntroObj = new TweenPosition[5];
        for (int i = 0; i < manager._tpIntroObj.Length; i++) manager._tpIntroObj[i] = Child(root, "Intro" + (i + 1)).AddComponent<TweenPosition>();
    }
}
