// Stand-in for the engine's particle system: it keeps its state (playing, loop, emission, emitted particles' lifetimes); nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        float aliveUntil;
        bool emissionEnabled = true;
        MinMaxCurve emissionRate = new MinMaxCurve(10f);

        public bool loop { get; set; } = true;

        public bool isPlaying { get { return playing; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren) foreach (ParticleSystem child in Children()) child.playing = true;
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (ParticleSystem child in Children()) child.playing = false;
        }

        // Alive while playing or while an emitted particle lives.
        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (playing || Time.time < aliveUntil) return true;
            if (withChildren) foreach (ParticleSystem child in Children()) if (child.playing || Time.time < child.aliveUntil) return true;
            return false;
        }

        public void Emit(EmitParams emitParams, int count)
        {
            if (count <= 0) return;
            // An unset startLifetime counts as zero here, so the particles are never alive. Unity
            // uses the system's own start lifetime for what the parameters leave unset.
            float until = Time.time + emitParams.startLifetime;
            if (until > aliveUntil) aliveUntil = until;
        }

        ParticleSystem[] Children()
        {
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        // Like the engine's modules: a handle whose changes go to the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return system.emissionRate; }
                set { system.emissionRate = value; }
            }
        }

        public struct MinMaxCurve
        {
            public float constantMax { get; set; }

            public MinMaxCurve(float constant) : this()
            {
                constantMax = constant;
            }
        }
    }
}
