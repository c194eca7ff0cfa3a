// The Player's own scenes and the prefabs whose designer-made parts the engine stand-in plays (animation clips' events).
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterPlayerScenes()
    {
        Placeholder.PrefabContents["IngameChestBossBonusLayer"] = ChestBossBonus;
    }

    // The clip events a designer set on an animator: each state's clip calls AnimationTrigger (the
    // AnimationEventReceiver's) with its string at its time.
    static void ClipEvents(Animator animator, string state, params (float time, string trigger)[] events)
    {
        AnimationEvent[] list = new AnimationEvent[events.Length];
        for (int i = 0; i < events.Length; i++)
            list[i] = new AnimationEvent { time = events[i].time, functionName = "AnimationTrigger", stringParameter = events[i].trigger };
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = state, events = list } } };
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
