// Stand-in for the engine's Animator: keeps its state; each state plays for one second of simulated time and
// fires the events of its clip (the controller's clip named as the state) at their times.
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

        // The controller a designer set, with the clips of its states.
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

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
                if (!running) continue;
                float from = a.elapsed;
                a.elapsed += deltaTime;
                a.FireEvents(from, a.elapsed);
            }
        }

        // The events of the state's clip whose time falls in [from, to), sent to the object's scripts as the engine does.
        void FireEvents(float from, float to)
        {
            if (runtimeAnimatorController == null) return;
            string playing = state;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            {
                if (clip.name != playing) continue;
                foreach (AnimationEvent e in clip.events)
                {
                    if (e.time < from || e.time >= to) continue;
                    gameObject.Deliver(e.functionName, e);
                    if (destroyed || state != playing || !gameObject.activeInHierarchy) return;
                }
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

    // A designer's animation clip: here only its name (the state that plays it) and its events.
    public class AnimationClip : Object
    {
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    // A designer's animator controller: the clips of its states.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
