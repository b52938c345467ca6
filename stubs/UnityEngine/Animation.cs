// A plain stand-in for the Unity engine, not the engine: named clips whose states keep time and fire their events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public string stringParameter { get; set; } = "";
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        float m_Length;
        /// <summary>Seconds: the length set (settable here so the host and tests can make clips), at least up to its last event.</summary>
        public float length { get => Math.Max(m_Length, m_Events.Count == 0 ? 0f : m_Events.Max(e => e.time)); set => m_Length = value; }
        public float frameRate { get; set; } = 60f;
        public AnimationEvent[] events
        {
            get => m_Events.OrderBy(e => e.time).ToArray();
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
        }
        public void AddEvent(AnimationEvent evt) { if (evt != null) m_Events.Add(evt); }
        /// <summary>No curves are kept, so sampling moves nothing.</summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        internal bool m_Enabled;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get { float l = length; return l > 0 ? time / l : 0f; } set => time = value * length; }
        public float normalizedSpeed { get { float l = length; return l > 0 ? speed / l : 0f; } set => speed = value * length; }
        internal AnimationState Copy() => new AnimationState
        {
            name = name, clip = clip, m_Enabled = m_Enabled,
            time = time, speed = speed, layer = layer
        };
    }

    /// <summary>Plays named clips: the playing states advance with Time in the frame loop and fire their clips' events.</summary>
    public sealed class Animation : Behaviour, IEnumerable, IClonedComponent
    {
        List<AnimationState> m_States = new List<AnimationState>();
        List<string> m_Queue = new List<string>();
        AnimationClip m_Clip;
        bool m_Seen;

        public AnimationClip clip
        {
            get => m_Clip;
            set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }
        public bool playAutomatically { get; set; } = true;
        public AnimationCullingType cullingType { get; set; }
        public bool isPlaying => m_States.Any(s => s.m_Enabled);

        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();

        void IClonedComponent.OnCloned()
        {
            m_States = m_States.Select(s => s.Copy()).ToList();
            m_Queue = new List<string>(m_Queue);
            m_Seen = false;
        }

        // ---- clips ----
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null) return;
            AnimationState s = this[newName];
            if (s == null) { s = new AnimationState { name = newName }; m_States.Add(s); }
            s.clip = clip;
        }
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }

        // ---- playing ----
        /// <summary>The default clip. Like the engine, a state already playing is not restarted, and a finished one was rewound.</summary>
        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => m_Clip != null && Play(m_Clip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState o in m_States)
                if (!ReferenceEquals(o, s) && (mode == PlayMode.StopAll || o.layer == s.layer)) StopState(o);
            s.m_Enabled = true;
            return true;
        }
        /// <summary>Plays it once every playing state has finished.</summary>
        public AnimationState PlayQueued(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return null;
            // PlayQueued hands back the named state itself and queues the name, where Unity makes
            // and returns a separate copy of the state for each queued play.
            if (!isPlaying) Play(animation);
            else m_Queue.Add(animation);
            return s;
        }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.m_Enabled; }
        public void Stop() { foreach (AnimationState s in m_States) StopState(s); m_Queue.Clear(); }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) StopState(s); }
        static void StopState(AnimationState s) { s.m_Enabled = false; s.time = 0f; }

        // ---- the frame loop ----
        internal void Advance(float dt)
        {
            if (!m_Seen) { m_Seen = true; if (playAutomatically && m_Clip != null && !isPlaying) { Play(); return; } }
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Enabled || !m_States.Contains(s)) continue;
                float from = s.time, to = from + dt * s.speed, len = s.length;
                // No wrap mode is kept, so every state stops at its end; Unity would keep a clip
                // whose wrap mode is Loop playing from its start.
                bool ends = s.speed > 0 ? to >= len : s.speed < 0 && to <= 0;
                s.time = to;
                if (s.speed > 0 && s.clip != null && !FireEvents(s, from, to, ends)) continue;
                if (!s.m_Enabled || s.time != to) continue; // an event changed it
                if (ends) StopState(s);
            }
            if (m_Queue.Count > 0 && !isPlaying)
            {
                string next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Play(next);
            }
        }

        /// <summary>Fires the events with a time in [from, to) of the clip time (to included when the clip ends); false if an event changed the state.</summary>
        bool FireEvents(AnimationState s, float from, float to, bool ends)
        {
            foreach (AnimationEvent e in s.clip.events)
            {
                bool inside = e.time >= from && (e.time < to || (ends && e.time <= to));
                if (!inside) continue;
                Fire(e);
                if (m_Destroyed || !s.m_Enabled || s.time != to) return false;
            }
            return true;
        }

        void Fire(AnimationEvent e)
        {
            bool any = false;
            foreach (Component c in gameObject.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                System.Reflection.MethodInfo m = Engine.FindMethod(mb.GetType(), e.functionName, 0) ?? Engine.FindMethod(mb.GetType(), e.functionName, 1);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object[] args = new object[0];
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    // Only string and AnimationEvent parameters get a value, and an int, float or
                    // object parameter gets null; Unity passes the event's int, float or object
                    // parameter to such a receiver.
                    object v = pt == typeof(string) ? e.stringParameter
                        : pt == typeof(AnimationEvent) ? e
                        : (object)null;
                    args = new[] { v };
                }
                Engine.CallMethod(mb, m, args);
            }
            if (!any)
                Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
        }
    }
}
