// Stand-in for the Unity engine: legacy Animation with named clips. Nothing is animated except an optional
// linear localPosition motion (clip.moveFrom/moveTo); time runs on the scaled clock and clip events call
// the named method on the object's behaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>
        /// Settable here, with a default of one second, whereas in Unity a clip's length is
        /// read-only and comes from its curves.
        /// </summary>
        public float length = 1f;
        public WrapMode wrapMode;
        public Vector3? moveFrom, moveTo;   // optional plain motion of localPosition over the clip

        public AnimationEvent[] events => m_Events.ToArray();

        public void AddEvent(AnimationEvent e)
        {
            int i = 0;
            while (i < m_Events.Count && m_Events[i].time <= e.time) i++;
            m_Events.Insert(i, e);
        }
    }

    public sealed class AnimationState
    {
        internal Animation m_Owner;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;
        public bool enabled;
        public float weight = 1f;

        public float length => clip.length;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }

        internal WrapMode Mode
        {
            get
            {
                WrapMode m = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_Owner.wrapMode;
                // PingPong is run here as Loop, so each cycle jumps back to the start instead of
                // playing backwards as in Unity.
                return m == WrapMode.PingPong ? WrapMode.Loop : (m == WrapMode.Default ? WrapMode.Once : m);
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        internal static readonly List<Animation> s_All = new List<Animation>();

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_ClipNames = new List<string>();
        List<AnimationState> m_States;
        readonly List<AnimationState> m_Queue = new List<AnimationState>();

        internal override void OnAttach() => s_All.Add(this);
        internal override void OnEngineEnable() { if (playAutomatically && clip != null) Play(); }
        internal override void OnEngineDisable() => Stop();

        List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new List<AnimationState>();
                for (int i = 0; i < m_Clips.Count; i++) Put(m_Clips[i], m_ClipNames[i]);
                if (clip != null && Find(clip.name) == null) Put(clip, clip.name);
                return m_States;
            }
        }

        void Put(AnimationClip c, string stateName)
        {
            AnimationState s = Find(stateName);
            if (s == null) m_States.Add(s = new AnimationState { m_Owner = this, name = stateName });
            s.clip = c;
        }

        AnimationState Find(string stateName)
        {
            foreach (AnimationState s in m_States) if (s.name == stateName) return s;
            return null;
        }

        public void AddClip(AnimationClip c, string newName)
        {
            m_Clips.Add(c);
            m_ClipNames.Add(newName);
            if (m_States != null) Put(c, newName);
        }

        public AnimationState this[string name] { get { _ = States; return Find(name); } }

        public int GetClipCount() => States.Count;

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) => this[name]?.enabled ?? false;

        public bool Play() => clip != null && Play(clip.name);

        // Stops the other states; the state's time is kept (a finished non-looping state was rewound to 0).
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Queue.Clear();
            foreach (AnimationState o in m_States)
                if (o != s && o.enabled) { o.enabled = false; o.time = 0f; }
            s.enabled = true;
            return true;
        }

        /// <summary>
        /// Both overloads here only call Play: the state starts at once at full weight and the
        /// other states stop, whereas Unity fades between them over fadeLength, which defaults to
        /// 0.3 seconds.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        /// <summary>
        /// Here Blend only enables the state, with no change to its weight, whereas Unity fades the
        /// state's weight towards a target weight over a fade length.
        /// </summary>
        public void Blend(string animation)
        {
            AnimationState s = this[animation];
            if (s != null) s.enabled = true;
        }

        // Starts once the playing non-looping states have ended; at once if none is playing.
        public AnimationState CrossFadeQueued(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return null;
            foreach (AnimationState o in States)
                if (o.enabled && o.Mode == WrapMode.Once)
                {
                    m_Queue.Add(s);
                    return s;
                }
            Play(animation);
            return s;
        }

        public void Stop()
        {
            m_Queue.Clear();
            foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States) { s.time = 0f; Sample(s); }
        }

        internal static void Step(float dt)
        {
            int n = s_All.Count;
            for (int i = 0; i < n; i++)
            {
                Animation a = s_All[i];
                if (!a.m_Destroyed && a.m_Enabled && a.m_GameObject.m_ActiveInHierarchy && a.m_States != null) a.Advance(dt);
            }
        }

        void Advance(float dt)
        {
            bool playing = false;
            for (int i = 0; i < m_States.Count; i++)
            {
                AnimationState s = m_States[i];
                if (!s.enabled) continue;
                Advance(s, dt);
                if (!Live()) return;
                playing |= s.enabled;
            }
            if (!playing && m_Queue.Count > 0)
            {
                var rest = new List<AnimationState>(m_Queue);
                rest.RemoveAt(0);
                Play(m_Queue[0].name);
                m_Queue.AddRange(rest);
            }
        }

        bool Live() => !m_Destroyed && m_Enabled && m_GameObject.m_ActiveInHierarchy;

        void Advance(AnimationState s, float dt)
        {
            float len = s.length, prev = s.time, next = prev + dt * s.speed;
            WrapMode mode = s.Mode;
            if (s.speed >= 0f)
            {
                if (next < len || (mode == WrapMode.Loop && len <= 0f)) { Fire(s, prev, next, false); s.time = next; }
                else if (mode == WrapMode.Loop)
                {
                    if (!Fire(s, prev, len, false)) return;
                    next %= len;
                    if (!Fire(s, 0f, next, false)) return;
                    s.time = next;
                }
                else
                {
                    if (!Fire(s, prev, len, true)) return;
                    End(s, len, mode);
                    return;
                }
            }
            else
            {
                if (next > 0f || (mode == WrapMode.Loop && len <= 0f)) { Fire(s, next, prev, false, true); s.time = next; }
                else if (mode == WrapMode.Loop)
                {
                    if (!Fire(s, 0f, prev, true, true)) return;
                    next = len + next % len;
                    if (!Fire(s, next, len, false, true)) return;
                    s.time = next;
                }
                else
                {
                    if (!Fire(s, 0f, prev, true, true)) return;
                    End(s, 0f, mode);
                    return;
                }
            }
            Sample(s);
        }

        // A non-looping state at its end: sampled there, then stopped and rewound (ClampForever holds the end).
        void End(AnimationState s, float at, WrapMode mode)
        {
            s.time = at;
            Sample(s);
            if (mode == WrapMode.ClampForever) return;
            s.enabled = false;
            s.time = 0f;
        }

        void Sample(AnimationState s)
        {
            AnimationClip c = s.clip;
            if (c == null || !c.moveFrom.HasValue || !c.moveTo.HasValue) return;
            float f = c.length > 0f ? Mathf.Clamp01(s.time / c.length) : 1f;
            transform.localPosition = Vector3.Lerp(c.moveFrom.Value, c.moveTo.Value, f);
        }

        // Events with from <= time < to (time <= to when inclusive), descending when reversed. False when the
        // animation or state was stopped by one of them.
        bool Fire(AnimationState s, float from, float to, bool inclusive, bool reverse = false)
        {
            List<AnimationEvent> ev = s.clip?.m_Events;
            if (ev == null || ev.Count == 0) return true;
            for (int k = 0; k < ev.Count; k++)
            {
                AnimationEvent e = ev[reverse ? ev.Count - 1 - k : k];
                bool hit = reverse ? (e.time > from || (inclusive && e.time >= from)) && e.time <= to
                                   : e.time >= from && (e.time < to || (inclusive && e.time <= to));
                if (!hit) continue;
                Send(e);
                if (!Live() || !s.enabled) return false;
            }
            return true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_Receivers = new Dictionary<(Type, string), MethodInfo>();

        void Send(AnimationEvent e)
        {
            bool any = false;
            List<Component> comps = m_GameObject.m_Components;
            for (int i = 0; i < comps.Count; i++)
            {
                if (!(comps[i] is MonoBehaviour b) || b.m_Destroyed) continue;
                MethodInfo m = Receiver(b.GetType(), e.functionName);
                if (m == null) continue;
                any = true;
                object[] args = null;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    args = new[] { pt == typeof(string) ? e.stringParameter : pt == typeof(float) ? e.floatParameter
                        : pt == typeof(int) ? e.intParameter : pt == typeof(AnimationEvent) ? (object)e : e.objectReferenceParameter };
                }
                try { m.Invoke(b, args); }
                catch (Exception ex) { Engine.LogException(ex, b.GetType().Name + "." + e.functionName + " (animation event)"); }
            }
            if (!any) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + m_GameObject.m_Name + "' has no receiver!");
        }

        static MethodInfo Receiver(Type t, string name)
        {
            if (s_Receivers.TryGetValue((t, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type k = t; k != null && m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (MethodInfo mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters) { m = mi; break; }
            s_Receivers[(t, name)] = m;
            return m;
        }
    }
}
