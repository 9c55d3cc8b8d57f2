// Stand-in for the Unity engine (UnityEngine.dll): AudioSource, AudioClip and AudioListener: they keep what they are
// asked to play and for how long, no sound comes out.
namespace UnityEngine
{
    /// <summary>
    /// In Unity, length is read-only. Here it can be set.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized]
        private float playEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return loop ? !float.IsNegativeInfinity(playEnd) : Time.realtimeSinceStartup < playEnd; }
        }

        public void Play()
        {
            playEnd = clip == null ? float.NegativeInfinity : Time.realtimeSinceStartup + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null)
            {
                playEnd = System.Math.Max(playEnd, Time.realtimeSinceStartup + oneShot.length);
            }
        }

        public void Stop()
        {
            playEnd = float.NegativeInfinity;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
