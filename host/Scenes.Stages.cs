// The Player's part for the stages: the prefabs of the stage screens, only what the game's code looks up.
using UnityEngine;
using Zenletia.Model;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static partial class Scenes
{
    static partial void RegisterStages()
    {
        USceneManager.RegisterScene("Tutorial", Tutorial);
        // The tutorial list: the item list's header opens it; its rows replay the item tutorials. The game-mode
        // list's and the trick list's headers open theirs: a row for each game mode, and for each trick that the
        // in-game tutorial layer or the Tutorial scene's boards show (the layer copies the ones the login names into the trick grid).
        Placeholder.PrefabContents["TutorialListLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Tutorial.TutorialListLayer>();
            LayerButton(prefab, "TutorialList/ItemTutorial/Contents/Background", "ScrollItemList");
            foreach (string item in new[] { "Hint", "Shuffle", "Hammer" })
                LayerButton(prefab, "TutorialList/ItemTutorial/Contents/Grid/" + item, "ShowItem" + item);
            const string modes = "TutorialList/GameModeTutorial/Contents/", tricks = modes + "TrickTutorial/Panel/Contents/";
            LayerButton(prefab, modes + "Background", "ScrollGameModeList");
            foreach (string mode in new[] { "BOSS_STAGE BossStage", "MISSION_BLOCK MissionBlockStage", "PHASES_STAGE PhasesStage" })
                LayerButton(prefab, modes + "Grid/" + mode.Split(' ')[0], "ShowGameMode" + mode.Split(' ')[1]);
            LayerButton(prefab, tricks + "Background", "ScrollTrickList");
            foreach (string trick in new[] { "TUTU_BLOCK TuTuBlock", "OCTOPUS_BLOCK OctopusBlock", "DESTINY_BLOCK DestinyBlock",
                "MOLE_BLOCK MoleBlock", "FIRE_CRACKER_BLOCK FireCrackerBlock", "RUNAWAY_TUTU_BLOCK RunawayTutuBlock",
                "JELLY_BLOCK JellyBlock", "GEAR_BLOCK GearBlock", "EXCLAMATION_MARK_BLOCK ExclamationMarkBlock", "STOP_BLOCK StopBlock",
                "KEY_BLOCK KeyBlock", "QUESTION_BLOCK QuestionBlock", "STONE_TRAP StoneTrap", "NUMBER_BLOCK NumberBlock", "BLINKING_BLOCK BlinkingBlock" })
                LayerButton(prefab, tricks + "TrickList/" + trick.Split(' ')[0], "ShowTrick" + trick.Split(' ')[1]);
        };
        // The time-over layer: each offered time extension is a button (the first and second chance
        // lay out two, the third one).
        Placeholder.PrefabContents["TimeOverLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Game.TimeOverLayer>();
            LayerButton(prefab, "Body/Item/1/Item1", "SelectItem1");
            LayerButton(prefab, "Body/Item/1/Item2", "SelectItem2");
            LayerButton(prefab, "Body/Item/3/Item1", "SelectItem1");
        };
        // The ready screen: its four item switches, each a button, and Close (back to the stage info).
        Placeholder.PrefabContents["StageReady_Layer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.World.StageReadyLayer>();
            LayerButton(prefab, "Close", "OnClickClose");
            for (int i = 1; i <= 4; i++)
            {
                GameObject item = prefab.transform.Find("Top/Item/Item" + i).gameObject;
                item.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 0f);
                item.AddComponent<Zenletia.World.UIOnOff>();
                item.AddComponent<EquipItemButton>();
            }
        };
        // An item's shop: a Buy button on each product's row, and Close.
        Placeholder.PrefabContents["ItemBuy_Layer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.World.ItemBuyLayer>();
            for (int i = 1; i <= 3; i++) LayerButton(prefab, "Body/Product" + i + "/Buy", "Buy" + i);
            LayerButton(prefab, "Body/Close", "Close");
        };
        // The start items' balloon: its animation (with the receiver of its clip's events) ends on "complete";
        // a slot per start item, shown as the game sets them.
        Placeholder.PrefabContents["EasyModeEffect"] = prefab =>
        {
            GameObject root = Child(prefab, "animationRoot");
            root.AddComponent<AnimationEventReceiver>();
            ClipEvents(root.AddComponent<Animator>(), "", (0.2f, "se1"), (2.5f, "complete"));
            GameObject items = root.transform.Find("balloon/Item/Item").gameObject;
            for (int i = 1; i <= 4; i++) Child(items, i.ToString()).SetActive(false);
            root.transform.Find("balloon/Item/FreeItem").gameObject.SetActive(false);
            GameObject free = Child(prefab, "FreeItem");
            free.AddComponent<UISprite>();
            free.AddComponent<TweenPosition>();
            free.AddComponent<TweenScale>();
            free.SetActive(false);
        };
        // The in-game tutorial: for each in-game tutorial type (and the boss stage's, which the tutorial list shows)
        // its two pages (only those: the layer pages on while the next one is there); a block type's block icon
        // (shown after a moment) and the first five's title; and the Prev, Next and OK buttons.
        Placeholder.PrefabContents["TutorialLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Game.TutorialLayer>();
            GameObject types = Plain(prefab, "Type");
            TutorialType[] blocks = { TutorialType.TUTU_BLOCK, TutorialType.OCTOPUS_BLOCK, TutorialType.DESTINY_BLOCK, TutorialType.MOLE_BLOCK,
                TutorialType.FIRE_CRACKER_BLOCK, TutorialType.RUNAWAY_TUTU_BLOCK, TutorialType.JELLY_BLOCK, TutorialType.GEAR_BLOCK, TutorialType.EXCLAMATION_MARK_BLOCK };
            foreach (TutorialType type in System.Enum.GetValues(typeof(TutorialType)))
            {
                if (!Zenletia.Support.ZenleTiaUtils.IsIngameTutorial(type) && type != TutorialType.BOSS_STAGE) continue;
                GameObject pages = Plain(types, type.ToString());
                for (int i = 1; i <= 2; i++) Plain(pages, i.ToString()).SetActive(false);
                int block = System.Array.IndexOf(blocks, type);
                if (block >= 0)
                {
                    GameObject top = Plain(pages, "Top");
                    if (block < 5) Plain(top, "Title");
                    Plain(Plain(top, "Icon"), "Block").SetActive(false);
                }
                pages.SetActive(false);
            }
            LayerButton(prefab, "Button/Prev", "Prev");
            LayerButton(prefab, "Button/Next", "Next");
            LayerButton(prefab, "Button/Ok", "Close");
        };
        // The gate-open screen (GateLayer): its buttons, and the gate tutorial it shows.
        Placeholder.PrefabContents["GateOpenLayer"] = prefab =>
        {
            Zenletia.World.GateLayer layer = prefab.AddComponent<Zenletia.World.GateLayer>();
            Object.DestroyImmediate(layer.tutorial);
            Object.DestroyImmediate(layer.nextWorldButton);
            Object.DestroyImmediate(layer.closeBtn);
            layer.tutorial = Child(prefab, "Tutorial");
            layer.tutorial.SetActive(false);
            Zenletia.World.GateTutorial tutorial = layer.tutorial.AddComponent<Zenletia.World.GateTutorial>();
            Object.DestroyImmediate(tutorial.gateLayer.gameObject);
            tutorial.gateLayer = layer;
            layer.nextWorldButton = LayerButton(prefab, "Buttons/NextWorld", "NextWorld");
            layer.closeBtn = LayerButton(prefab, "Buttons/Close", "Close");
            LayerButton(prefab, "Buttons/Tutorial", "ShowTutorial");
            LayerButton(prefab, "Buttons/OpenViaKey", "OpenViaKey");
            LayerButton(prefab, "Buttons/OpenViaProduct", "OpenViaProduct");
            LayerButton(prefab, "Buttons/OpenViaCoupon", "OpenViaCoupon");
        };
        // The market review: Review and Close.
        Placeholder.PrefabContents["MarketReview_Layer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.World.MarketReviewLayer>();
            LayerButton(prefab, "Body/Review", "Review");
            LayerButton(prefab, "Body/Close", "Close");
        };
        // A bonus block (the boss's too): its three pong effects, each with its tweens.
        Placeholder.PrefabContents["BlockBonus"] = prefab =>
        {
            Zenletia.Game.BlockBonus bonus = prefab.AddComponent<Zenletia.Game.BlockBonus>();
            bonus.effect = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                bonus.effect[i] = Child(prefab, "Effect" + (i + 1));
                bonus.effect[i].AddComponent<UISprite>();
                bonus.effect[i].AddComponent<TweenPosition>();
                bonus.effect[i].AddComponent<TweenAlpha>();
                bonus.effect[i].AddComponent<TweenScale>();
                bonus.effect[i].SetActive(false);
            }
        };
        // The minis running across the stage info: their front (normal or collabo) and a row of the user's minis,
        // from the one item the layer copies for each.
        Placeholder.PrefabContents["MiniMiniLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.MiniMini.MiniMiniLayer>();
            GameObject contents = prefab.transform.Find("Panel/Contents").gameObject;
            contents.AddComponent<TweenPosition>();
            UIGrid list = Plain(contents, "MiniMiniList").AddComponent<UIGrid>();
            list.cellWidth = 100f;
            GameObject item = Plain(list.gameObject, "MiniMiniItem");
            Plain(item, "Icon").AddComponent<UISprite>();
            item.AddComponent<TweenPosition>();
            item.AddComponent<Zenletia.MiniMini.MiniMiniItem>();
        };
        // The episode's entry: its close button.
        Placeholder.PrefabContents["EpisodeLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.World.EpisodeLayer>();
            LayerButton(prefab, "background/close", "Close");
        };
        // The alphabet collection's panel over a cleared stage: the OK of its step's reward.
        Placeholder.PrefabContents["BlockCollectionLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.Game.BlockCollectionLayer>(), "Reward/Ok:ReceiveReward");
        // A complete episode's reward: its OK. The special episode's notice (the World's popup queue): its close.
        Placeholder.PrefabContents["EpisodeRewardLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.World.EpisodeRewardLayer>(), "Body/Ok:OnClickOk");
        Placeholder.PrefabContents["EpisodeNoticeLayer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.World.EpisodeNoticeLayer>(), "background/close:Close");
        // The popup: its OK and Cancel buttons.
        Placeholder.PrefabContents["PopupLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Common.PopupLayer>();
            LayerButton(prefab, "Body/Ok", "Ok");
            LayerButton(prefab, "Body/Cancel", "Cancel");
        };
        // The random box (the master's gift, last week's star ranking's box) and the stage's arrival reward: their OK.
        Placeholder.PrefabContents["RandomBox_Layer"] = prefab =>
            LayerButtons(prefab.AddComponent<Zenletia.World.RandomBoxLayer>(), "Body/Ok:OnClickOk");
        Placeholder.PrefabContents["StageArriveLayer"] = prefab => LayerButton(prefab, "Body/Ok", "OnClickOk");
    }

    // A designer's object that holds only what it was given (a lookup of another child finds none).
    static GameObject Plain(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A button of a layer's prefab at path: its area, and the message a click sends to the layer.
    static GameObject LayerButton(GameObject layer, string path, string functionName)
    {
        return Button(layer.transform.Find(path).gameObject, functionName, new Vector3(160f, 80f, 0f), layer);
    }

    // Tutorial: the UI root with the TutorialManager and its practice boards under "Type", one for the basic
    // tutorial (NONE), each item's and each trick's the tutorial list replays here, each a few blocks in pairs of shapes.
    static void Tutorial()
    {
        Persistent();
        GameObject manager = Plain(UiRoot(), "TutorialManager");
        GameObject types = Plain(manager, "Type");
        TutorialBoard(types, TutorialType.NONE, new[] { 95, 289, 95, 289 });
        TutorialBoard(types, TutorialType.HINT, new[] { 53, 116, 116, 53 });
        TutorialBoard(types, TutorialType.SHUFFLE, new[] { 95, 53, 289, 53, 95, 289 });
        TutorialBoard(types, TutorialType.HAMMER, new[] { 116, 116 });
        TutorialBoard(types, TutorialType.KEY_BLOCK, new[] { 53, 95, 95, 53 });
        TutorialBoard(types, TutorialType.QUESTION_BLOCK, new[] { 116, 289, 289, 116 });
        TutorialBoard(types, TutorialType.STONE_TRAP, new[] { 95, 116, 95, 116 });
        TutorialBoard(types, TutorialType.NUMBER_BLOCK, new[] { 289, 53, 53, 289 });
        TutorialBoard(types, TutorialType.BLINKING_BLOCK, new[] { 53, 116, 116, 53 });
        manager.AddComponent<Zenletia.Tutorial.TutorialManager>();
    }

    // A practice board: a row of blocks (Block1...) of these shapes, each with its frame and image and the area a tap reaches.
    static void TutorialBoard(GameObject types, TutorialType type, int[] shapes)
    {
        GameObject board = Plain(types, type.ToString());
        for (int i = 0; i < shapes.Length; i++)
        {
            GameObject go = Plain(board, "Block" + (i + 1));
            go.transform.localPosition = new Vector3((i - (shapes.Length - 1) / 2f) * 69f, 0f, 0f);
            go.AddComponent<BoxCollider>().size = new Vector3(69f, 83f, 0f);
            Zenletia.Tutorial.TutorialBlock block = go.AddComponent<Zenletia.Tutorial.TutorialBlock>();
            block.frame = Plain(go, "frame").AddComponent<UISprite>();
            block.frame.spriteName = "ef_rt01_01";
            block.image = Plain(go, "image").AddComponent<UISprite>();
            block.image.spriteName = "oj_blockImage_" + shapes[i];
            block.shape = shapes[i];
        }
    }
}
