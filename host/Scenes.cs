// The Player's part: the root objects and components each scene file would hold, only what the game's code looks up.
// Each area of the game registers its scenes and prefabs in a file of its own (Scenes.AREA.cs), through its Register method below.
using UnityEngine;
using Zenletia.Support;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class Scenes
{
    // The most stages one world of data/WorldMapNew holds.
    const int MaxStagesInWorld = 6;

    static readonly System.Collections.Generic.Dictionary<string, System.Type> layerKinds = new System.Collections.Generic.Dictionary<string, System.Type>();

    public static void Register()
    {
        USceneManager.RegisterScene(Player.BootScene, Boot);
        USceneManager.RegisterScene("Intro", Intro);
        USceneManager.RegisterScene("Loading", Loading);
        USceneManager.RegisterScene("World", World);
        USceneManager.RegisterScene("Ingame", Ingame);
        RegisterMenu();
        RegisterPlayerScenes();
        RegisterStages();
        RegisterWorlds();
        RegisterBattle();
        RegisterCollections();
        RegisterShop();
        RegisterSocial();
        RegisterIngame();
        Placeholder.PrefabContents["World"] = WorldSection;
        Placeholder.PrefabContents["Block"] = BoardBlock;
        Placeholder.PrefabContents["ResultClearLayer"] = ResultClear;
        // A cleared stage gate's grade: its three marks, as many shown as the grade.
        Placeholder.PrefabContents["StageGrade"] = prefab => { for (int i = 1; i <= 3; i++) Child(prefab, i.ToString()); };
        // The friends' marker beside a stage gate, made only where friends stand: its list of the friends there, folded
        // until a tap on the marker (its button) unfolds or folds it.
        Placeholder.PrefabContents["FriendProfile"] = prefab =>
        {
            Button(prefab, "ShowFriendList", new Vector3(60f, 60f, 0f)).transform.localPosition = new Vector3(-90f, 60f, 0f);
            Child(prefab, "List").SetActive(false);
        };
        // A newly opened stage's effect: its glow fades in and out (the gate opens between the two).
        Placeholder.PrefabContents["StageOpenEffect"] = prefab => Child(prefab, "Glow").AddComponent<TweenAlpha>().to = 0f;
        // The effect of a removed block: a sprite of the first effect atlas.
        Placeholder.PrefabContents["BlockDestroy"] = prefab =>
            prefab.AddComponent<UISprite>().atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("ingameblock", "Effect1Atlas");
        // A layer's prefab holds the layer of its name (PopupLayer, StageReady_Layer: StageReadyLayer...); the
        // others get theirs from the game's LayerManagerFactory, so a blank prefab holds none of itself.
        Placeholder.NotMadeOnLookup.Add(typeof(LayerManager));
        // The pool marks the objects it made itself.
        Placeholder.NotMadeOnLookup.Add(typeof(GameObjectPoolItem));
        foreach (System.Type t in typeof(LayerManager).Assembly.GetTypes())
            if (typeof(LayerManager).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(LayerManager)) layerKinds[t.Name] = t;
        Placeholder.OtherPrefabContents = prefab =>
        {
            System.Type kind;
            if (layerKinds.TryGetValue(prefab.name, out kind) || layerKinds.TryGetValue(prefab.name.Replace("_", ""), out kind)) prefab.AddComponent(kind);
        };
    }

    static partial void RegisterMenu();
    static partial void RegisterPlayerScenes();
    static partial void RegisterStages();
    static partial void RegisterWorlds();
    static partial void RegisterBattle();
    static partial void RegisterCollections();
    static partial void RegisterShop();
    static partial void RegisterSocial();
    static partial void RegisterIngame();

    // A blank object standing for what a designer laid out: it makes the children and widgets the code asks of it.
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = Placeholder.Make(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The child of that name that is already there (Transform.Find would make it on a blank object).
    static GameObject Named(GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
            if (child.name == name) return child.gameObject;
        return null;
    }

    // The object at a path under root, made where it isn't there yet (where the prefab does not hold it).
    static GameObject MadeAt(GameObject root, string path)
    {
        foreach (string name in path.Split('/')) root = Named(root, name) ?? Child(root, name);
        return root;
    }

    // A button as a designer sets one up: its area, and the message a click sends to the target (a layer,
    // row or menu that owns it), or to the object itself.
    static GameObject Button(GameObject go, string functionName, Vector3 size, GameObject target = null)
    {
        go.AddComponent<BoxCollider>().size = size;
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        Object.DestroyImmediate(message.target);
        message.target = target;
        message.functionName = functionName;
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
        // NGUI's UI camera: orthographic over the root's two units of height.
        camera.AddComponent<Camera>().orthographicSize = 1f;
        camera.AddComponent<UICamera>();
        // The layers' parent holds no layer of itself: the code loads each layer's prefab into it.
        GameObject layers = new GameObject("Layers");
        layers.transform.SetParent(root.transform, false);
        Child(Child(root, "Background"), "Background").AddComponent<UITexture>();
        SceneManager sceneManager = root.AddComponent<SceneManager>();
        // No first layer; the layers go under "Layers".
        Object.DestroyImmediate(Named(root, "initLayer"));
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
        // The friends' hearts (send, request) that the rankings and profiles hand on to.
        root.AddComponent<HeartManager>();
        // The dim that a tutorial raises over the layers.
        Child(root, "Dim").AddComponent<UIPanel>();
        GameObject world = Child(root, "World");
        // The map's scroll view, whose content is the grid of map sections.
        GameObject panel = Child(world, "WorldPanel");
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>();
        GameObject grid = Child(panel, "WorldGrid");
        Zenletia.World.WorldInitializer initializer = world.AddComponent<Zenletia.World.WorldInitializer>();
        Object.DestroyImmediate(initializer.worldPanel);
        Object.DestroyImmediate(initializer.worldGrid);
        initializer.worldPanel = panel;
        initializer.worldGrid = grid;
    }

    // The "World" prefab (a section of the map): a stage gate for each stage a world of the map data holds.
    static void WorldSection(GameObject prefab)
    {
        Zenletia.World.WorldItem item = prefab.AddComponent<Zenletia.World.WorldItem>();
        // A tap on the world's gate reaches it.
        item.gate.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 0f);
        item.stageGates = new Zenletia.World.StageGate[MaxStagesInWorld];
        for (int i = 0; i < item.stageGates.Length; i++)
        {
            item.stageGates[i] = Child(item.stageObj, "Stage" + (i + 1)).AddComponent<Zenletia.World.StageGate>();
            // A tap on the gate opens its stage.
            Button(item.stageGates[i].gameObject, "ShowStage", new Vector3(120f, 120f, 0f));
        }
    }

    // Ingame: the UI root with the GameManager (the board, header, footer, items; it adds the logic,
    // grid and timer itself).
    static void Ingame()
    {
        Persistent();
        GameObject root = UiRoot();
        root.AddComponent<CoinManager>();
        // The doors that close over the board between phases live among the layers.
        Child(Named(root, "Layers"), "DoorLayer").AddComponent<Zenletia.Game.DoorLayer>();
        // The board's first floor, laid out so the widest map (11 x 12 cells) sits in the middle of the screen.
        Child(Child(root, "BlockGrid"), "Floor1").transform.localPosition = new Vector3(-345f, 456f, 0f);
        // The board's backdrop (its Normal look, GameManager.SetSpecialStage): the collabo event's look beside it, switched by its CollaboSetter.
        Named(root, "Background").AddComponent<Zenletia.Collabo.CollaboSetter>();
        // The dim that the result's rank up raises over the layers.
        Child(root, "Dim").AddComponent<UIPanel>();
        // The bomb's effect shows only while a bomb goes off (an in-game purchase waits for it to end).
        MadeAt(root, "Effect/Bomb").SetActive(false);
        Child(root, "GameManager").AddComponent<Zenletia.Game.GameManager>();
    }

    // The "Block" prefab (a block of the board): its frame and images; the special parts (bonus, item, bomb,
    // destiny, treasure, mole, spirit feed) are attached by the game when it makes such a block.
    static void BoardBlock(GameObject prefab)
    {
        Zenletia.Model.Block block = prefab.AddComponent<Zenletia.Model.Block>();
        foreach (GameObject part in new GameObject[] { block.bonusBlock, block.itemBlock, block.bombBlock, block.destinyBlock,
            block.treasureBlock, block.moleBlock.gameObject, block.spiritFeedBlock })
            Object.DestroyImmediate(part);
        block.bonusBlock = block.itemBlock = block.bombBlock = block.destinyBlock = block.treasureBlock = block.spiritFeedBlock = null;
        block.moleBlock = null;
    }

    // The "ResultClearLayer" prefab: its three grade stars and their three particle effects; the stage's friend
    // ranking with its four rows and the backgrounds of the rows left empty, hidden until it shows them.
    static void ResultClear(GameObject prefab)
    {
        Zenletia.Game.ResultClearLayer layer = prefab.AddComponent<Zenletia.Game.ResultClearLayer>();
        Object.DestroyImmediate(layer.ranking);
        layer.ranking = Child(prefab, "Ranking");
        Zenletia.World.StageRanking ranking = layer.ranking.AddComponent<Zenletia.World.StageRanking>();
        RankingRows(layer.ranking, out ranking.ranks, out ranking.backGroundBg);
        layer.stars = new GameObject[3];
        layer.particles = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            layer.stars[i] = Child(prefab, "Star" + (i + 1));
            layer.stars[i].SetActive(false);
            layer.particles[i] = Child(prefab, "Particle" + (i + 1));
            layer.particles[i].SetActive(false);
        }
    }
}
