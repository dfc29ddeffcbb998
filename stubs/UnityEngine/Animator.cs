// Stand-in for the Unity engine (UnityEngine): Animator with host-defined trigger states and state machine behaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime, length;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // SetTrigger(t) starts the state set up for t at the next animator step (a running state exits first); the state
    // plays for length / (speed * its speed parameter) seconds of game time, its behaviours get OnStateUpdate each
    // frame and OnStateExit when it ends. Parameters and the running state are not copied by Instantiate.
    public class Animator : Behaviour
    {
        [Serializable]
        class State
        {
            public string trigger, speedParameter;
            public float length;
            public StateMachineBehaviour[] behaviours;
        }

        [SerializeField] List<State> m_States = new List<State>();
        public float speed = 1;
        Dictionary<string, object> m_Params;
        List<string> m_Triggers;
        State m_Current;
        float m_Time;
        Dictionary<string, object> P => m_Params ??= new Dictionary<string, object>();
        List<string> Triggers => m_Triggers ??= new List<string>();

        public void AddState(string trigger, float length, string speedParameter, params StateMachineBehaviour[] behaviours)
            => m_States.Add(new State { trigger = trigger, length = length, speedParameter = speedParameter, behaviours = behaviours });

        /// <summary>
        /// Any name is stored, and one never set reads as 0 or false, with no warning, while Unity
        /// logs a warning for a parameter the controller lacks.
        /// </summary>
        public void SetFloat(string name, float value) => P[name] = value;
        public float GetFloat(string name) => P.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetInteger(string name, int value) => P[name] = value;
        public int GetInteger(string name) => P.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetBool(string name, bool value) => P[name] = value;
        public bool GetBool(string name) => P.TryGetValue(name, out var v) && v is bool b && b;
        public void SetTrigger(string name) { if (!Triggers.Contains(name)) Triggers.Add(name); }
        public void ResetTrigger(string name) => Triggers.Remove(name);

        AnimatorStateInfo Info => new AnimatorStateInfo { normalizedTime = m_Time, length = m_Current.length };

        void Call(Action<StateMachineBehaviour, AnimatorStateInfo> f)
        {
            var info = Info;
            foreach (var b in m_Current.behaviours) if (b != null) SafeCall.Run(() => f(b, info));
        }

        void Exit()
        {
            Call((b, i) => b.OnStateExit(this, i, 0));
            m_Current = null;
        }

        void Step(float dt)
        {
            foreach (var t in Triggers.ToArray())
            {
                var s = m_States.Find(x => x.trigger == t);
                if (s == null) continue;
                Triggers.Remove(t);
                if (m_Current != null) Exit();
                m_Current = s; m_Time = 0;
                Call((b, i) => b.OnStateEnter(this, i, 0));
            }
            if (m_Current == null) return;
            float mul = m_Current.speedParameter != null && P.TryGetValue(m_Current.speedParameter, out var v) && v is float f ? f : 1;
            m_Time += m_Current.length > 0 ? dt * speed * mul / m_Current.length : 1;
            Call((b, i) => b.OnStateUpdate(this, i, 0));
            // The state ends once normalized time reaches 1 and the animator goes idle, where in
            // Unity a state without a transition stays and its normalized time keeps rising.
            if (m_Time >= 1) Exit();
        }

        internal static void StepAll()
        {
            foreach (var a in Object.FindObjectsOfType<Animator>())
                if (a != null && a.enabled && a.gameObject.activeInHierarchy) a.Step(Time.deltaTime);
        }
    }
}
