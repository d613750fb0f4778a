// Stand-in for Unity's Animator: parameters and a flat state list the host builds (no clips, no blending).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimatorController
    {
        public string defaultState;
        public List<AnimatorState> states = new List<AnimatorState>();
        public AnimatorController(string defaultState, params AnimatorState[] states) { this.defaultState = defaultState; this.states = states.ToList(); }
    }

    public class AnimatorState
    {
        public string name;
        public float length = 1;
        public string trigger;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public string[] events = new string[0];
        public AnimatorState(string name, float length = 1, string trigger = null) { this.name = name; this.length = length; this.trigger = trigger; }
        // A state with no trigger and no bools is only reached by Play.
        internal bool Holds(Animator a) =>
            (trigger != null || bools.Count > 0) && (trigger == null || a.triggers.Contains(trigger)) && bools.All(b => a.GetBool(b.Key) == b.Value);
    }

    public struct AnimatorStateInfo
    {
        public string name;
        public float normalizedTime, length;
        public bool IsName(string n) => name != null && (n == name || n == "Base Layer." + name);
    }

    public class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public AnimatorController controller;
        public float speed = 1;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] AnimatorState state;
        [NonSerialized] float time;
        [NonSerialized] bool stopped;

        public void SetBool(string n, bool v) => bools[n] = v;
        public bool GetBool(string n) => bools.TryGetValue(n, out var v) && v;
        public void SetFloat(string n, float v) => floats[n] = v;
        public float GetFloat(string n) => floats.TryGetValue(n, out var v) ? v : 0;
        public void SetTrigger(string n) => triggers.Add(n);
        public void ResetTrigger(string n) => triggers.Remove(n);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            name = state?.name, length = state?.length ?? 0, normalizedTime = state == null || state.length <= 0 ? 0 : time / state.length
        };

        AnimatorState Find(string n) => controller?.states.FirstOrDefault(s => s.name == n);

        // Like Play with Unity's default time: a state already playing is left as it is.
        public void Play(string stateName)
        {
            stopped = false;
            var s = Find(stateName);
            if (s != null && s != state) Enter(s);
        }

        public void Stop() => stopped = true;

        // On deactivation, as Unity's default (keepAnimatorControllerStateOnDisable off): back to the default state, parameters cleared.
        internal void Rewind() { state = null; time = 0; stopped = false; bools.Clear(); floats.Clear(); triggers.Clear(); }

        void Call(Action<StateMachineBehaviour, AnimatorStateInfo> f)
        {
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in state.behaviours.ToList())
                try { f(b, info); } catch (Exception e) { Engine.ReportException(e); }
        }

        void Enter(AnimatorState s)
        {
            if (state != null) Call((b, i) => b.OnStateExit(this, i, 0));
            state = s;
            time = 0;
            Call((b, i) => b.OnStateEnter(this, i, 0));
        }

        void Tick(float dt)
        {
            if (controller == null || stopped) return;
            if (state == null) { var d = Find(controller.defaultState); if (d == null) return; Enter(d); }
            if (state.name == controller.defaultState)
            {
                // Transitions here only leave the default state, at once, to the first listed
                // state whose trigger and bools hold; Unity's come from the controller's
                // transition graph, can leave any state and can blend over time.
                var next = controller.states.FirstOrDefault(s => s != state && s.Holds(this));
                if (next != null) { if (next.trigger != null) triggers.Remove(next.trigger); Enter(next); }
            }
            Call((b, i) => b.OnStateUpdate(this, i, 0));
            time += dt * speed;
            if (state.name != controller.defaultState && time >= state.length)
            {
                var ended = state;
                // A state's events are all sent when it reaches its length, and it then falls back
                // to the default; Unity fires each animation event at its own time in the clip.
                foreach (var ev in ended.events) if (this != null) gameObject.SendMessage(ev);
                if (state == ended && Find(controller.defaultState) is AnimatorState d) Enter(d);
            }
        }

        internal static void UpdateAll(float dt)
        {
            foreach (var go in Engine.Objects.ToList())
                if (go != null && go.activeInHierarchy)
                    foreach (var a in go.GetComponents<Animator>())
                        if (a != null && a.enabled && go.activeInHierarchy) a.Tick(dt);
        }
    }
}
