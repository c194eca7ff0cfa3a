// The Player's own scenes (the developer scene BundleList) and the prefabs whose designer-made parts the engine
// stand-in plays (animation clips' events).
using UnityEngine;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class Scenes
{
    static partial void RegisterPlayerScenes()
    {
        Placeholder.PrefabContents["IngameChestBossBonusLayer"] = ChestBossBonus;
        USceneManager.RegisterScene("BundleList", BundleList);
    }

    // The developer scene "BundleList": the UI root with the BundleListUI (its labels, row template, scroll view
    // and grid made as it asks), its three options off (bundles loaded only, kept, no instances) and its buttons.
    static void BundleList()
    {
        GameObject root = Child(null, "UI Root");
        root.AddComponent<UIRoot>();
        GameObject camera = Child(root, "Camera");
        camera.AddComponent<Camera>().orthographicSize = 1f;
        camera.AddComponent<UICamera>();
        GameObject list = Child(root, "BundleList");
        BundleListUI ui = list.AddComponent<BundleListUI>();
        foreach (UIToggledObjects option in new[] { ui.loadAllAssetsOptionUI, ui.unloadBundleOptionUI, ui.createInstancesOptionUI })
        {
            GameObject on = Child(option.gameObject, "On");
            on.SetActive(false);
            option.activate.Add(on);
        }
        // A row is a button: its click loads or unloads its bundle. The rows lie one under another in the list,
        // above the buttons, a row's height apart.
        ui.bundleEntityReferenceUI.gameObject.AddComponent<BoxCollider>().size = new Vector3(600f, 60f, 0f);
        ui.gridUI.transform.SetParent(ui.scrollUI.transform, false);
        ui.gridUI.transform.localPosition = new Vector3(0f, 300f, 0f);
        ui.gridUI.arrangement = UIGrid.Arrangement.Vertical;
        ui.gridUI.cellHeight = 60f;
        foreach (string method in new[] { "OnLoadAll", "OnUnloadAll", "OnCheckLoadTime" })
        {
            Button(Child(list, method.Substring(2)), method, new Vector3(200f, 80f, 0f), list);
        }
    }

    // The clip events a designer set on an animator: each state's clip calls AnimationTrigger (the
    // AnimationEventReceiver's) with its string at its time; a state's clip is added beside the clips set before.
    static void ClipEvents(Animator animator, string state, params (float time, string trigger)[] events)
    {
        AnimationEvent[] list = new AnimationEvent[events.Length];
        for (int i = 0; i < events.Length; i++)
            list[i] = new AnimationEvent { time = events[i].time, functionName = "AnimationTrigger", stringParameter = events[i].trigger };
        RuntimeAnimatorController controller = animator.runtimeAnimatorController ?? (animator.runtimeAnimatorController = new RuntimeAnimatorController());
        controller.animationClips = new System.Collections.Generic.List<AnimationClip>(controller.animationClips) { new AnimationClip { name = state, events = list } }.ToArray();
    }

    // The "IngameChestBossBonusLayer" prefab: the chest's open clip hides the scene's figures, then closes the layer.
    static void ChestBossBonus(GameObject prefab)
    {
        GameObject box = Child(Child(prefab, "Center"), "TreasureBox");
        box.AddComponent<AnimationEventReceiver>();
        ClipEvents(box.AddComponent<Animator>(), "IngameChestBossBonusBoxOpen", (0.5f, "HideGameObject"), (0.9f, "Close"));
        prefab.AddComponent<IngameChestBossBonusLayer>();
    }
}
