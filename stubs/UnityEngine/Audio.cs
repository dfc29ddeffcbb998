// Stand-in for the Unity engine (UnityEngine): audio clips, sources and the listener; what plays is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        // Clip names in play order (Play, PlayOneShot, PlayClipAtPoint); read and cleared by the host.
        public static List<string> Played = new List<string>();
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        float m_Start = -1;

        public bool isPlaying => m_Start >= 0 && clip != null && (loop || Time.time - m_Start < clip.length);
        bool Can(AudioClip c) => c != null && enabled && gameObject.activeInHierarchy;
        public void Play() { if (Can(clip)) { m_Start = Time.time; Played.Add(clip.name); } }
        public void Stop() => m_Start = -1;
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { if (Can(c)) Played.Add(c.name); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1) { if (c != null) Played.Add(c.name); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }
}
