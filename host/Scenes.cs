// The Player's part: the root objects and components each scene file would hold, only what the game's code looks up.
using UnityEngine;
using Zenletia.Support;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static class Scenes
{
    // The most stages one world of data/WorldMapNew holds.
    const int MaxStagesInWorld = 6;

    public static void Register()
    {
        USceneManager.RegisterScene(Player.BootScene, Boot);
        USceneManager.RegisterScene("Intro", Intro);
        USceneManager.RegisterScene("Loading", Loading);
        USceneManager.RegisterScene("World", World);
        Placeholder.PrefabContents["World"] = WorldSection;
    }

    // A blank object standing for what a designer laid out: it makes the children and widgets the code asks of it.
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = Placeholder.Make(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The boot scene: CI with its logo Animator and line, the MainController, and the objects that live
    // through the whole run (SharedData, MapData).
    static void Boot()
    {
        GameObject root = new GameObject("CI");
        GameObject logo = Child(root, "Logo");
        Animator animator = logo.AddComponent<Animator>();
        CI ci = root.AddComponent<CI>();
        ci.valvadorAnimator = animator;
        ci.lineObject = Child(root, "Line");
        new GameObject("MainController").AddComponent(typeof(CI).Assembly.GetType("MainController"));
        // The object pool with the list of prefabs to pre-create that a designer set (none here).
        Child(null, "GameObjectPool").AddComponent<GameObjectPool>();
        Persistent();
    }

    // SharedData and MapData are scene objects that keep themselves across loads; a scene started
    // directly (--scene) gets them too. SharedData.gameServerHost points the game's API client at the server.
    static void Persistent()
    {
        if (Object.FindObjectOfType<SharedData>() == null)
        {
            new GameObject("SharedData").AddComponent<SharedData>().gameServerHost = Player.ServerUrl;
        }
        if (Object.FindObjectOfType<MapData>() == null) new GameObject("MapData").AddComponent<MapData>();
    }

    // "UI Root": the NGUI root with the game's SceneManager, its UI camera and the parent of its layers.
    static GameObject UiRoot()
    {
        GameObject root = Child(null, "UI Root");
        root.AddComponent<UIRoot>();
        GameObject camera = Child(root, "Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        GameObject layers = Child(root, "Layers");
        Child(Child(root, "Background"), "Background").AddComponent<UITexture>();
        SceneManager sceneManager = root.AddComponent<SceneManager>();
        // No first layer; the layers go under "Layers".
        Object.DestroyImmediate(sceneManager.initLayer.gameObject);
        sceneManager.initLayer = null;
        Object.DestroyImmediate(sceneManager.layerParent);
        sceneManager.layerParent = layers;
        return root;
    }

    // Intro: the UI root is the IntroObject (movie, background, login and download layers).
    static void Intro()
    {
        Persistent();
        GameObject root = UiRoot();
        IntroObject intro = root.AddComponent<IntroObject>();
        // The intro movie: four cuts, each an animation that tells the player when it has played out.
        Object.DestroyImmediate(intro.moviePlayer.gameObject);
        GameObject movie = Child(intro.gameObject, "IntroMoviePlayer");
        GameObject[] cuts = new GameObject[4];
        for (int i = 0; i < cuts.Length; i++)
        {
            cuts[i] = Child(movie, "Cut" + (i + 1));
            cuts[i].AddComponent<Animator>();
            cuts[i].AddComponent<IntroCutScene>().cutNo = i + 1;
        }
        intro.moviePlayer = movie.AddComponent<IntroMoviePlayer>();
        intro.moviePlayer.cuts = cuts;
    }

    // Loading: the UI root with the SceneMover (tips or the pet loadout, then the next scene).
    static void Loading()
    {
        Persistent();
        UiRoot().AddComponent<Zenletia.Loading.SceneMover>();
    }

    // World: the UI root with the WorldInitializer (map panel and grid, bear, notice popup, map objects).
    static void World()
    {
        Persistent();
        GameObject root = UiRoot();
        root.AddComponent<CoinManager>();
        Child(root, "World").AddComponent<Zenletia.World.WorldInitializer>();
    }

    // The "World" prefab (a section of the map): a stage gate for each stage a world of the map data holds.
    static void WorldSection(GameObject prefab)
    {
        Zenletia.World.WorldItem item = prefab.AddComponent<Zenletia.World.WorldItem>();
        item.stageGates = new Zenletia.World.StageGate[MaxStagesInWorld];
        for (int i = 0; i < item.stageGates.Length; i++)
            item.stageGates[i] = Child(item.stageObj, "Stage" + (i + 1)).AddComponent<Zenletia.World.StageGate>();
    }
}
