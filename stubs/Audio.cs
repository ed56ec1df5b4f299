// Stand-in for the Unity engine: UnityEngine.AudioClip, AudioSource and AudioListener. Nothing is
// heard; sources keep their state (clip, volume, pitch, loop, isPlaying) and record what they were
// asked to play (playedClips, clipsPlayedAtPoint).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency;

        AudioClip() { }

        /// <summary>
        /// Any length, channel count or frequency is accepted here, whereas Unity rejects zero or
        /// negative values with an error.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }

        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
    }

    public sealed partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed partial class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> clipsPlayedAtPoint = new List<AudioClip>();

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;

        public readonly List<AudioClip> playedClips = new List<AudioClip>();

        bool m_Playing;
        double m_StartTime;
        double m_OneShotEnd;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        bool ClipPlaying
        {
            // A clip that does not loop counts as playing for its length in seconds whatever the
            // pitch, whereas in Unity the pitch sets the playback speed, so at pitch 2 the clip
            // ends in half that time.
            get { return m_Playing && m_Clip != null && (m_Loop || Time.s_Time - m_StartTime < m_Clip.length); }
        }

        public bool isPlaying { get { return ClipPlaying || Time.s_Time < m_OneShotEnd; } }

        public void Play()
        {
            playedClips.Add(m_Clip);
            m_Playing = true;
            m_StartTime = Time.s_Time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_OneShotEnd = 0;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            playedClips.Add(clip);
            m_OneShotEnd = Math.Max(m_OneShotEnd, Time.s_Time + clip.length);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            // Unity reads clip.length here (to time its temporary object), so a null clip throws.
            _ = clip.length;
            clipsPlayedAtPoint.Add(clip);
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        internal override void EngineDisable()
        {
            Stop();
        }
    }
}
