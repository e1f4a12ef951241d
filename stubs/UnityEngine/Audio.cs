// Stand-in for Unity's engine: audio (nothing is heard), 2D colliders (held, no physics) and the
// Android Java bridge (only reached on Android, which this never is).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { _name = name ?? "", length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        /// <summary>True from Play until Stop or Pause.</summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }

        /// <summary>
        /// Plays nothing and leaves isPlaying unchanged, whereas Unity plays the clip once without
        /// stopping the current one.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var a = (AudioSource)src;
            clip = a.clip;
            volume = a.volume;
            loop = a.loop;
            mute = a.mute;
        }
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            radius = ((CircleCollider2D)src).radius;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Every member here but Dispose throws NotSupportedException, whereas Unity on Android
        /// creates and calls the Java object.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { throw new NotSupportedException("AndroidJavaObject: not on Android"); }

        protected AndroidJavaObject() { }

        public T GetStatic<T>(string fieldName) { throw new NotSupportedException("AndroidJavaObject: not on Android"); }
        public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException("AndroidJavaObject: not on Android"); }
        public void Call(string methodName, params object[] args) { throw new NotSupportedException("AndroidJavaObject: not on Android"); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new NotSupportedException("AndroidJavaClass: not on Android"); }
    }
}
