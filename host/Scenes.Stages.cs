// The Player's part for the stages: the prefabs of the stage screens, only what the game's code looks up.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterStages()
    {
        // The time-over layer: each offered time extension is a button (the first and second chance
        // lay out two, the third one).
        Placeholder.PrefabContents["TimeOverLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Game.TimeOverLayer>();
            LayerButton(prefab, "Body/Item/1/Item1", "SelectItem1");
            LayerButton(prefab, "Body/Item/1/Item2", "SelectItem2");
            LayerButton(prefab, "Body/Item/3/Item1", "SelectItem1");
        };
        // The episode's entry: its close button.
        Placeholder.PrefabContents["EpisodeLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.World.EpisodeLayer>();
            LayerButton(prefab, "background/close", "Close");
        };
        // The popup: its OK and Cancel buttons.
        Placeholder.PrefabContents["PopupLayer"] = prefab =>
        {
            prefab.AddComponent<Zenletia.Common.PopupLayer>();
            LayerButton(prefab, "Body/Ok", "Ok");
            LayerButton(prefab, "Body/Cancel", "Cancel");
        };
    }

    // A button of a layer's prefab at path: its area, and the message a click sends to the layer.
    static GameObject LayerButton(GameObject layer, string path, string functionName)
    {
        GameObject go = layer.transform.Find(path).gameObject;
        go.AddComponent<BoxCollider>().size = new Vector3(160f, 80f, 0f);
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        Object.DestroyImmediate(message.target);
        message.target = layer;
        message.functionName = functionName;
        return go;
    }
}
