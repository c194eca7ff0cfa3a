// Stand-in for the engine's audio clip: an empty clip with a name (the sound files are missing).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }
}
