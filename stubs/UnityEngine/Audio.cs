// Stand-in for the Unity engine (UnityEngine), not Unity's code: audio sources tell the host
// which clip starts; Resources loads text and .wav files from Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float length;
    }

    public enum AudioRolloffMode { Logarithmic }

    public class AudioSource : Component
    {
        private float playingUntil = float.NegativeInfinity;

        public AudioClip clip;
        public float volume = 1;
        /// <summary>Set by a level for a source that sounds all the time (its clip is not here).</summary>
        public bool loop;
        public float dopplerLevel = 1;
        public float maxDistance = 500;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying { get { return Time.time < playingUntil; } }

        public void Play()
        {
            if (clip == null) return;
            playingUntil = Time.time + clip.length;
            Host.Play(clip);
        }

        public void PlayOneShot(AudioClip clip) { Host.Play(clip); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Host.Play(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Host.Play(clip); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Resources/path.txt as a TextAsset or Resources/path.wav as an AudioClip; null when neither exists.</summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object found)) return found;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object result = null;
            if (File.Exists(file + ".txt"))
            {
                result = new TextAsset(File.ReadAllText(file + ".txt")) { name = path };
            }
            else if (File.Exists(file + ".wav"))
            {
                byte[] wav = File.ReadAllBytes(file + ".wav");
                int bytesPerSecond = BitConverter.ToInt32(wav, 28);
                result = new AudioClip { name = path, length = (wav.Length - 44) / (float)bytesPerSecond };
            }
            loaded[path] = result;
            return result;
        }
    }
}
