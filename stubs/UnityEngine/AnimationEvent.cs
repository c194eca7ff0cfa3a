// Stand-in for the engine's animation event: what an animation clip hands to the method it calls, and when.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string stringParameter { get; set; }

        // The method of the animated object's scripts that the event calls, at this time (seconds) into its clip.
        public string functionName { get; set; }

        public float time { get; set; }
    }
}
