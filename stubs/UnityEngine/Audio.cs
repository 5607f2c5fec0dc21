// Stand-in for UnityEngine (engine not available here): audio sources and clips; no sound is made.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>
        /// The stream flag is ignored, and the clip holds no sample data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        // Playing lasts the clip's length (at this pitch) in unscaled time, or forever when looping.
        public bool isPlaying
        {
            get
            {
                // Only elapsed time is checked, so unlike Unity, disabling the source doesn't stop
                // it.
                float now = Time.unscaledTime;
                return playing && clip != null && (loop || now - startTime < clip.length / Math.Max(Math.Abs(pitch), 1e-3f));
            }
        }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
