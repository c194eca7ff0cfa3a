// Stand-in for the engine's animation event: what an animation clip hands to the method it calls.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string stringParameter { get; set; }
    }
}
