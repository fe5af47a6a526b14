// Stand-in for UnityEngine's audio (Unity engine not rebuilt): AudioClip (silent, with a length) and AudioSource (playing state and time computed from Time.time; no sound out).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float m_Length;

        AudioClip()
        {
        }

        public float length { get { return m_Length; } }

        // As Unity; the clip is silent and lasts lengthSamples / frequency seconds
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float m_Volume = 1f;
        bool m_Loop;
        [NonSerialized] bool playing;
        [NonSerialized] float start; // Time.time at which the clip starts (after a delay)

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        // True from Play (also during a delay) until the clip ends, always while looping, until Stop
        public bool isPlaying
        {
            get { return playing && clip != null && clip.length > 0 && (m_Loop || Time.time < start + clip.length); }
        }

        // Position in the clip, in seconds
        public float time
        {
            get
            {
                if (!isPlaying || Time.time <= start)
                    return 0f;
                float t = Time.time - start;
                return m_Loop ? t % clip.length : t;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            start = Time.time + delay;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
