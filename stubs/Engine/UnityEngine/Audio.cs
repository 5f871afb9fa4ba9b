// Stand-in for UnityEngine.AudioSource, AudioClip and ParticleSystem: silent, invisible placeholders
// that keep their settings.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, playOnAwake = true;

        /// <summary>Silent: playing, stopping and pausing change nothing.</summary>
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1;
        public float time { get; private set; }

        /// <summary>Moves the effect's time on by t seconds (from 0 if restart).</summary>
        public void Simulate(float t, bool withChildren, bool restart) { time = (restart ? 0 : time) + t; }
    }
}
