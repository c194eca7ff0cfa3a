// The Player's part for the worlds beside the map: the quest world, the grand prix and the magic tower, only what
// their managers look up.
using UnityEngine;
using Zenletia.MagicTower;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class Scenes
{
    static partial void RegisterWorlds()
    {
        USceneManager.RegisterScene("QuestWorld", QuestWorld);
        USceneManager.RegisterScene("GrandPrix", GrandPrix);
        USceneManager.RegisterScene("MagicTower", MagicTower);
        // Ingame holds the grand prix's race too (its header's racers).
        USceneManager.RegisterScene("Ingame", () => { Ingame(); GrandPrixRace(); });
        // The grand prix race's result: its next and retry buttons.
        Placeholder.PrefabContents["ResultGrandPrixLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Game.ResultGrandPrixLayer>();
            LayerButton(prefab, "Button/Next", "Close");
            LayerButton(prefab, "Button/Retry", "Retry");
        };
        // The grand prix's join layer: its ready button joins.
        Placeholder.PrefabContents["GrandPrixJoinLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.World.GrandPrixJoinLayer>();
            LayerButton(prefab, "Body/Ready", "MoveToGrandPrix").AddComponent<Zenletia.Common.Button>();
        };
        // The grand prix's all-clear: its OK.
        Placeholder.PrefabContents["GrandPrixAllClearLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.GrandPrix.GrandPrixAllClearLayer>(), "Body/Ok:OnClickOk");
        // The quest world's and the grand prix's stage gate.
        Placeholder.PrefabContents["StageGate"] = WorldStageGate;
        // The tower's reward layer: the tower's manager it tells to open the next area arrives with its
        // parameters (the layer holds none of its own); its close button.
        Placeholder.PrefabContents["MagicTowerResultRewardLayer"] = prefab =>
        {
            MagicTowerResultRewardLayer layer = prefab.AddComponent<MagicTowerResultRewardLayer>();
            Replace(ref layer._nextStageItem, null);
            LayerButtons(layer, "Close:OnClickClose");
        };
        // The tower's help: its close button.
        Placeholder.PrefabContents["MagicTowerHelpLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<MagicTowerHelpLayer>(), "Close:OnClickClose");
        // The tower's final reward preview: a popup (PopupLayer's parameters) with its OK and Cancel.
        Placeholder.PrefabContents["MagicTowerPopupLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.Common.PopupLayer>(), "Body/Ok:Ok", "Body/Cancel:Cancel");
        // Last period's grand prix reward in the World's popup queue: its OK button.
        Placeholder.PrefabContents["GrandPrixRewardResultLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.GrandPrix.GrandPrixRewardResultLayer>(), "Ok:OnClickOk");
    }

    // The quest world's stages, and its map's background parts.
    const int QuestStages = 15;
    const int QuestBackgrounds = 5;

    // QuestWorld: the UI root holds the QuestWorldManager (its Awake loads the menu, with the QuestWorldMenuManager)
    // and the map: the scroll panel with the stages' places (StagePanel/0 to 14, from the bottom up), the
    // backgrounds, the bear, the reward and clear animations; the map objects (the quest map's own, Normal and
    // Collabo per CollaboSetterForQuestWorld); the cut scene and the dim over the start.
    static void QuestWorld()
    {
        Persistent();
        GameObject root = UiRoot();
        root.AddComponent<CoinManager>();
        GameObject map = Child(root, "WorldMap");
        GameObject panel = Child(map, "WorldPanel");
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        GameObject world = Child(panel, "World");
        GameObject stagePanel = Child(world, "StagePanel");
        for (int i = 0; i < QuestStages; i++)
            Child(stagePanel, i.ToString()).transform.localPosition = new Vector3(i % 2 == 0 ? -150f : 150f, -540f + 160f * i, 0f);
        GameObject background = Child(world, "Background");
        for (int i = 1; i <= QuestBackgrounds; i++) Child(background, i.ToString()).AddComponent<UITexture>();
        Child(panel, "Bear");
        // The quest world's clear and a stage's clear reward: each shows one of its animations, a tap on which
        // closes the panel and goes on.
        GameObject clear = Child(panel, "Clear");
        Replace(ref RewardAnimation<Zenletia.Quest.RewardPetAnimation>(clear, "Pet").clear, clear);
        Replace(ref RewardAnimation<Zenletia.Quest.RewardCostumeAnimation>(clear, "Costume").clear, clear);
        Replace(ref RewardAnimation<Zenletia.Quest.RewardBoxAnimation>(clear, "RandomBox").clear, clear);
        Replace(ref RewardAnimation<Zenletia.Quest.RewardItemAnimation>(clear, "Item").clear, clear);
        GameObject stageClear = Child(panel, "StageClearReward");
        Replace(ref RewardAnimation<Zenletia.Quest.RewardPetAnimation>(stageClear, "Pet").clear, stageClear);
        Replace(ref RewardAnimation<Zenletia.Quest.RewardCostumeAnimation>(stageClear, "Costume").clear, stageClear);
        Replace(ref RewardAnimation<Zenletia.Quest.RewardItemAnimation>(stageClear, "Item").clear, stageClear);
        clear.SetActive(false);
        stageClear.SetActive(false);
        GameObject objects = Child(map, "WorldmapObjects");
        Child(objects, "1").AddComponent<Zenletia.Collabo.CollaboSetterForQuestWorld>();
        objects.transform.Find("1").gameObject.SetActive(false);
        Child(root, "CutScene").AddComponent<Zenletia.Quest.CutSceneAnimation>();
        Child(Child(root, "InitDim"), "Dim").AddComponent<UISprite>().gameObject.AddComponent<TweenAlpha>().to = 0f;
        root.AddComponent<Zenletia.Quest.QuestWorldManager>();
    }

    // The grand prix's stages and its map's background parts.
    const int GrandPrixStages = 8;
    const int GrandPrixBackgrounds = 4;

    // GrandPrix: the UI root holds the GrandPrixManager (its Awake loads the menu, with the GrandPrixMenuManager)
    // and the map: the scroll panel with the stages' places (StagePanel/0 to 7, from the bottom up), the
    // backgrounds and the bear; the cut scene and the dim over the start.
    static void GrandPrix()
    {
        Persistent();
        GameObject root = UiRoot();
        root.AddComponent<CoinManager>();
        GameObject panel = Child(Child(root, "WorldMap"), "WorldPanel");
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        GameObject world = Child(panel, "World");
        GameObject stagePanel = Child(world, "StagePanel");
        for (int i = 0; i < GrandPrixStages; i++)
            Child(stagePanel, i.ToString()).transform.localPosition = new Vector3(i % 2 == 0 ? -150f : 150f, -540f + 160f * i, 0f);
        GameObject background = Child(world, "Background");
        for (int i = 1; i <= GrandPrixBackgrounds; i++) Child(background, i.ToString()).AddComponent<UITexture>();
        Child(panel, "Bear");
        // The cut scene shows itself on the first visit; the dim is only for a failed start.
        GameObject cutScene = Child(root, "CutScene");
        cutScene.AddComponent<Zenletia.GrandPrix.GrandPrixCutSceneAnimation>();
        // Its three racers each play their clip once, one after the other.
        GameObject npc = Child(cutScene, "Npc");
        for (int i = 1; i <= 3; i++)
        {
            GameObject racer = Child(npc, "CutSceneNpc" + i);
            racer.AddComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "animation";
            racer.SetActive(false);
        }
        cutScene.SetActive(false);
        Child(root, "InitDim").SetActive(false);
        root.AddComponent<Zenletia.GrandPrix.GrandPrixManager>();
    }

    // The grand prix race in Ingame's header: the player's racer and the three others along the track, each
    // a body sprite on its first running frame (the race swaps the frame number at the end of the name).
    static void GrandPrixRace()
    {
        GameObject friends = GameObject.Find("UI Root").transform.Find("Header/GrandPrix/TimeBar/Friends").gameObject;
        string[] racers = { "My", "1", "2", "3" };
        string[] sprites = { "racer_user", "racer_npc_a", "racer_npc_b", "racer_npc_c" };
        for (int i = 0; i < racers.Length; i++)
        {
            GameObject racer = Child(friends, racers[i]);
            racer.AddComponent<TweenPosition>().enabled = false;
            UISprite body = Child(racer, "Body").AddComponent<UISprite>();
            body.spriteName = sprites[i] + "1";
            body.gameObject.AddComponent<TweenPosition>().enabled = false;
            racer.AddComponent<Zenletia.Game.GrandPrixRacer>();
        }
    }

    // A reward animation of the quest world, shown when its reward comes; a tap closes it.
    static T RewardAnimation<T>(GameObject panel, string name) where T : MonoBehaviour
    {
        GameObject go = Child(panel, name);
        T animation = go.AddComponent<T>();
        Button(go, "Close", new Vector3(400f, 400f, 0f));
        go.SetActive(false);
        return animation;
    }

    // The stage gate of the quest world and the grand prix: the gate's background and picture (Normal and Collabo
    // for the map kinds), its number, its grade marks (three grades; the grand prix's four ranks) and a tap that
    // opens its stage.
    static void WorldStageGate(GameObject prefab)
    {
        foreach (string part in new[] { "Background", "Gate" })
        {
            GameObject go = Child(prefab, part);
            go.AddComponent<UISprite>();
            Child(go, "Normal").AddComponent<UISprite>();
            Child(go, "Collabo").AddComponent<UISprite>();
        }
        Child(prefab, "Num").AddComponent<UILabel>();
        Zenletia.World.StageGate gate = prefab.AddComponent<Zenletia.World.StageGate>();
        gate.grades = Child(prefab, "Grade");
        for (int i = 1; i <= 4; i++) Child(gate.grades, i.ToString()).AddComponent<UISprite>().gameObject.SetActive(false);
        Button(prefab, "ShowStage", new Vector3(120f, 120f, 0f));
    }

    // The tower's floors per area (a page of the scroll) and the areas the scroll keeps at once.
    const int TowerFloorsPerArea = 3;
    const int TowerAreaGroups = 3;
    const int TowerAreaHeight = 600;

    // MagicTower: the UI root holds the MagicTowerUIManager with its menu, the scroll of areas (three groups the
    // wrap content moves over the pages, each of three floor buttons), the top's buttons and the intro's five moving parts.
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
        // The top's buttons: the final reward's preview, the help and the close back to the World.
        GameObject top = Child(root, "Top");
        Button(Child(top, "FinalReward"), "OnClickFinalRewardPreView", new Vector3(160f, 120f, 0f), root).transform.localPosition = new Vector3(-250f, 470f, 0f);
        Button(Child(top, "Help"), "OnClickHelp", new Vector3(100f, 100f, 0f), root).transform.localPosition = new Vector3(170f, 470f, 0f);
        Button(Child(top, "Close"), "OnClickClose", new Vector3(100f, 100f, 0f), root).transform.localPosition = new Vector3(290f, 470f, 0f);
        manager._tpIntroObj = new TweenPosition[5];
        for (int i = 0; i < manager._tpIntroObj.Length; i++) manager._tpIntroObj[i] = Child(root, "Intro" + (i + 1)).AddComponent<TweenPosition>();
    }
}
