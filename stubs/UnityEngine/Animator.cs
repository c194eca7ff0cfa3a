// Stand-in for the engine's Animator: keeps its state and parameters; each state plays for one second of simulated time.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float time;
        internal float stateSpeed;

        public float normalizedTime { get { return time; } }

        public float length { get { return 1f; } }

        public float speed { get { return stateSpeed; } }

        public bool loop { get { return false; } }

        public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }

        public bool IsName(string name) { return name == stateName || (stateName != null && stateName.EndsWith("." + name)); }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();

        string state = "";
        float elapsed;
        bool wasRunning;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        static Animator()
        {
            EngineLoop.BeforeFrame += TickAll;
        }

        public Animator()
        {
            all.Add(this);
        }

        public float speed { get; set; } = 1f;

        static void TickAll(float deltaTime)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToArray())
            {
                bool running = a.enabledRaw && a.gameObject != null && a.gameObject.activeInHierarchy;
                if (running && !a.wasRunning) a.elapsed = 0f;
                a.wasRunning = running;
                if (running) a.elapsed += deltaTime * a.speed;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            elapsed = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = state, time = elapsed, stateSpeed = speed };
        }

        public void SetTrigger(string name) { parameters[name] = true; }

        public void ResetTrigger(string name) { parameters.Remove(name); }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }

        public void SetInteger(string name, int value) { parameters[name] = value; }

        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }
    }
}
