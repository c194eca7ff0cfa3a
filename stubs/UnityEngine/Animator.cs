// Stand-in for the engine's Animator: keeps its state; each state plays for one second of simulated time.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float time;

        public float normalizedTime { get { return time; } }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();

        string state = "";
        float elapsed;
        bool wasRunning;

        static Animator()
        {
            EngineLoop.BeforeFrame += TickAll;
        }

        public Animator()
        {
            all.Add(this);
        }

        static void TickAll(float deltaTime)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToArray())
            {
                bool running = a.enabledRaw && a.gameObject != null && a.gameObject.activeInHierarchy;
                if (running && !a.wasRunning) a.elapsed = 0f;
                a.wasRunning = running;
                if (running) a.elapsed += deltaTime;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            elapsed = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { time = elapsed };
        }
    }
}
