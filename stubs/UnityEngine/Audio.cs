// A plain stand-in for the Unity engine, not the engine: audio that keeps time but makes no sound.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds (settable here so the host and tests can make clips).</summary>
        public float length { get; set; } = 1f;
    }

    /// <summary>Plays for its clip's length as time advances (a looping one keeps playing).</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused, m_Seen;
        float m_Time, m_Delay;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get => m_Time; set => m_Time = Math.Max(0f, value); }
        public bool isPlaying => m_Playing && !m_Paused && clip != null;

        /// <summary>From the start, or from where Pause left it.</summary>
        public void Play() { if (clip == null) return; if (!m_Paused) m_Time = 0f; m_Playing = true; m_Paused = false; m_Delay = 0f; }
        /// <summary>Playing (isPlaying) from now, its time starting after the delay.</summary>
        public void PlayDelayed(float delay) { Play(); m_Delay = Math.Max(0f, delay); }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }

        internal void Advance(float dt)
        {
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return;
            if (!m_Seen) { m_Seen = true; if (playOnAwake && clip != null && !m_Playing) { Play(); return; } }
            if (!isPlaying || AudioListener.pause) return;
            if (m_Delay > 0f) { m_Delay -= dt; if (m_Delay >= 0f) return; dt = -m_Delay; m_Delay = 0f; }
            m_Time += dt;
            if (m_Time < clip.length) return;
            if (loop && clip.length > 0) m_Time %= clip.length;
            else Stop();
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
