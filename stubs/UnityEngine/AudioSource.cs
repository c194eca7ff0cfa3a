// Stand-in for the engine's audio source: it keeps its state (clip, volume, loop, mute, playing); there is no sound device.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        public void Pause() { playing = false; }

        // Fire and forget: nothing stays playing.
        public void PlayOneShot(AudioClip clip) { }
    }
}
